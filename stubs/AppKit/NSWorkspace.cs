// Stands in for AppKit's NSWorkspace and NSRunningApplication: PhonoWriter and the host's pretend editor, whichever is frontmost.
using System;
using Foundation;

namespace AppKit
{
	[Flags]
	public enum NSApplicationActivationOptions : ulong
	{
		ActivateIgnoringOtherApps = 2,
	}

	public partial class NSRunningApplication : NSObject
	{
		internal NSRunningApplication(string name, int processIdentifier)
		{
			LocalizedName = name;
			ProcessIdentifier = processIdentifier;
		}

		public static NSRunningApplication CurrentApplication { get; } = new NSRunningApplication(Host.PhonoWriter, Environment.ProcessId);

		public string LocalizedName { get; }

		public int ProcessIdentifier { get; }

		public bool Activate(NSApplicationActivationOptions options)
		{
			Host.Activate(LocalizedName);
			return true;
		}
	}

	public partial class NSWorkspaceApplicationEventArgs : EventArgs
	{
		internal NSWorkspaceApplicationEventArgs(NSRunningApplication application)
		{
			Application = application;
		}

		public NSRunningApplication Application { get; }
	}

	public partial class NSWorkspace : NSObject
	{
		public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();

		/// <summary>
		/// PhonoWriter, or the other application (the pretend editor), another process
		/// </summary>
		public NSRunningApplication FrontmostApplication => Host.Frontmost == Host.PhonoWriter ? NSRunningApplication.CurrentApplication : new NSRunningApplication(Host.Frontmost, Environment.ProcessId + 1);

		public static class Notifications
		{
			/// <summary>
			/// Calls the handler after each switch of the frontmost application, until the returned token is disposed
			/// </summary>
			public static NSObject ObserveDidActivateApplication(EventHandler<NSWorkspaceApplicationEventArgs> handler) => new Observer(handler);
		}

		private sealed class Observer : NSObject
		{
			private readonly Action<string> _activated;

			public Observer(EventHandler<NSWorkspaceApplicationEventArgs> handler)
			{
				_activated = name => handler(SharedWorkspace, new NSWorkspaceApplicationEventArgs(SharedWorkspace.FrontmostApplication));
				Host.FrontmostChanged += _activated;
			}

			protected override void Dispose(bool disposing)
			{
				Host.FrontmostChanged -= _activated;
				base.Dispose(disposing);
			}
		}
	}
}
