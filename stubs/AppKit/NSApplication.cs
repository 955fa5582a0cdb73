// Stands in for AppKit's NSApplication, its delegate and NSResponder: the main run loop, modal loops and the responder chain.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Threading;
using Foundation;

namespace AppKit
{
	/// <summary>
	/// The main thread's queue of work; before the application runs, work is done on the caller's thread
	/// </summary>
	internal static class MainLoop
	{
		private static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
		private static volatile bool _waiting;

		internal static Thread Thread;

		internal static bool Idle => Thread == null || _waiting && _queue.Count == 0;

		internal static void Post(Action action)
		{
			if (Thread == null)
				action();
			else
				_queue.Add(action);
		}

		internal static void Invoke(Action action)
		{
			if (Thread == null || Thread == Thread.CurrentThread)
			{
				action();
				return;
			}

			Exception error = null;
			using (var done = new ManualResetEventSlim())
			{
				_queue.Add(() =>
				{
					try { action(); }
					catch (Exception e) { error = e; }
					finally { done.Set(); }
				});
				done.Wait();
			}
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		/// <summary>
		/// Runs the queued work until the condition holds (a modal loop nests a call)
		/// </summary>
		internal static void Run(Func<bool> until)
		{
			while (!until())
			{
				_waiting = true;
				var got = _queue.TryTake(out var action, 50);
				_waiting = false;
				if (!got)
					continue;
				try { action(); }
				catch (Exception e) { Console.Error.WriteLine(e); }
			}
		}
	}

	/// <summary>
	/// Brings await continuations back to the main loop
	/// </summary>
	internal sealed class MainLoopContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

		public override void Send(SendOrPostCallback d, object state) => MainLoop.Invoke(() => d(state));

		public override SynchronizationContext CreateCopy() => this;
	}

	public partial class NSResponder : NSObject
	{
		public NSResponder() { }
		public NSResponder(IntPtr handle) : base(handle) { }
		public NSResponder(NSCoder coder) : base(coder) { }

		internal virtual NSResponder Next => null;

		public virtual void KeyDown(NSEvent theEvent) => Next?.KeyDown(theEvent);

		public virtual void KeyUp(NSEvent theEvent) => Next?.KeyUp(theEvent);

		public virtual void MouseDown(NSEvent theEvent) => Next?.MouseDown(theEvent);

		public virtual bool AcceptsFirstResponder() => false;

		public virtual bool BecomeFirstResponder() => true;

		public virtual bool ResignFirstResponder() => true;
	}

	public partial class NSApplicationDelegate : NSObject
	{
		public virtual void DidFinishLaunching(NSNotification notification) { }

		public virtual void WillTerminate(NSNotification notification) { }
	}

	public partial class NSAppearance : NSObject
	{
		public static readonly NSString NameAqua = new NSString("NSAppearanceNameAqua");

		public static NSAppearance GetAppearance(NSString name) => new NSAppearance();
	}

	public partial class NSApplication : NSResponder
	{
		private static bool _initialized;
		private readonly Stack<bool[]> _modals = new Stack<bool[]>();

		public static bool CheckForEventAndDelegateMismatches = true;

		public static NSApplication SharedApplication { get; } = new NSApplication();

		public NSApplicationDelegate Delegate { get; set; }

		public NSAppearance Appearance { get; set; }

		public static void Init()
		{
			if (_initialized)
				return;
			_initialized = true;
			Host.MapFrameworks();
		}

		/// <summary>
		/// Creates the delegate named by the main storyboard, finishes launching and runs the main loop on this thread
		/// </summary>
		public static void Main(string[] args)
		{
			Init();
			MainLoop.Thread = Thread.CurrentThread;
			SynchronizationContext.SetSynchronizationContext(new MainLoopContext());
			var storyboard = NSBundle.MainBundle.InfoDictionary["NSMainStoryboardFile"]?.Description ?? "Main";
			NSStoryboard.FromName(storyboard, null).LoadApplicationScene();
			MainLoop.Post(() =>
			{
				try { SharedApplication.Delegate?.DidFinishLaunching(new NSNotification(SharedApplication)); }
				finally { Host.Launched.Set(); }
			});
			Host.StartKeyboard();
			MainLoop.Run(() => false);
		}

		public nint RunModalForWindow(NSWindow window)
		{
			var stopped = new bool[1];
			_modals.Push(stopped);
			window.MakeKeyAndOrderFront(this);
			MainLoop.Run(() => stopped[0]);
			_modals.Pop();
			return (nint)NSModalResponse.Stop;
		}

		public void StopModal()
		{
			if (_modals.Count > 0)
				_modals.Peek()[0] = true;
		}

		public void Terminate(NSObject sender)
		{
			try { Delegate?.WillTerminate(new NSNotification(this)); }
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				Environment.Exit(1);
			}
			Environment.Exit(0);
		}

		public void ActivateIgnoringOtherApps(bool flag) => Host.Activate(Host.PhonoWriter);

		public void PreventWindowOrdering() { }

		/// <summary>
		/// Sends an action to its target, or along the responder chain of the key window up to the delegate when there is none
		/// </summary>
		internal static bool SendAction(string selector, NSObject target, NSObject sender)
		{
			if (target != null)
				return Selectors.Send(target, selector, sender);
			for (NSResponder r = NSWindow.Key?.FirstResponder ?? NSWindow.Key; r != null; r = r.Next)
				if (Selectors.Send(r, selector, sender))
					return true;
			return Selectors.Send(SharedApplication.Delegate, selector, sender);
		}
	}
}
