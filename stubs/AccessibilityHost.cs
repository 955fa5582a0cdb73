// Stands in for macOS's accessibility side on the host: keys through the event taps, the pretend editor's text area (native/ApplicationServices.c), AXAPI's frameworks mapped to it.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using CoreFoundation;
using CoreGraphics;

namespace AppKit
{
	public static partial class Host
	{
		private const string Library = "ApplicationServices";

		private static readonly HashSet<Assembly> _mapped = new HashSet<Assembly>();

		[DllImport(Library)]
		private static extern IntPtr CGEventCreateKeyboardEvent(IntPtr source, ushort key, bool keyDown);

		[DllImport(Library)]
		private static extern void CGEventKeyboardSetUnicodeString(IntPtr eventRef, int length, string characters);

		[DllImport(Library)]
		private static extern void CGEventSetFlags(IntPtr eventRef, CGEventFlags flags);

		[DllImport(Library)]
		private static extern void CGEventPost(CGEventTapLocation tap, IntPtr eventRef);

		[DllImport(Library)]
		private static extern void CFRelease(IntPtr cf);

		[DllImport(Library)]
		private static extern IntPtr AXStandInText(out long length);

		[DllImport(Library)]
		private static extern void AXStandInSetReadable(bool readable);

		/// <summary>
		/// Whether the pretend editor's text area gives its text (value, selection) to the accessibility API
		/// </summary>
		public static bool OtherApplicationReadable { set => AXStandInSetReadable(value); }

		/// <summary>
		/// The pretend editor's text
		/// </summary>
		public static string OtherApplicationText()
		{
			var text = AXStandInText(out var length);
			return length == 0 ? string.Empty : Marshal.PtrToStringUni(text, (int)length);
		}

		/// <summary>
		/// A key down typed into the pretend editor
		/// </summary>
		private static void TypeInOtherApplication(ushort key, string characters)
		{
			var eventRef = KeyEvent(key, characters, true, 0);
			CGEventPost(CGEventTapLocation.HID, eventRef);
			CFRelease(eventRef);
		}

		/// <summary>
		/// Gives the key to every enabled tap; true when one swallowed it. A modifier key (no characters) changes the flags
		/// </summary>
		private static bool ThroughTaps(ushort key, string characters, bool keyDown, CGEventFlags flags)
		{
			var type = characters.Length == 0 ? CGEventType.FlagsChanged : keyDown ? CGEventType.KeyDown : CGEventType.KeyUp;
			var eventRef = KeyEvent(key, characters, keyDown, flags);
			CFMachPort[] taps;

			lock (CFMachPort.Taps)
				taps = CFMachPort.Taps.ToArray();

			try
			{
				foreach (var tap in taps)
					if (tap.Enabled && tap.Scheduled && tap.Mask.HasFlag((CGEventMask)(1UL << (int)type)) && tap.Callback(IntPtr.Zero, type, eventRef, tap.UserInfo) == IntPtr.Zero)
						return true;

				return false;
			}
			finally
			{
				CFRelease(eventRef);
			}
		}

		/// <summary>
		/// What macOS does to the event taps when a callback takes too long: disables them and tells their callbacks
		/// </summary>
		public static void TimeOutTaps()
		{
			CFMachPort[] taps;

			lock (CFMachPort.Taps)
				taps = CFMachPort.Taps.ToArray();

			foreach (var tap in taps)
			{
				tap.Enabled = false;
				tap.Callback(IntPtr.Zero, CGEventType.TapDisabledByTimeout, IntPtr.Zero, tap.UserInfo);
			}
		}

		private static IntPtr KeyEvent(ushort key, string characters, bool keyDown, CGEventFlags flags)
		{
			var eventRef = CGEventCreateKeyboardEvent(IntPtr.Zero, key, keyDown);
			CGEventKeyboardSetUnicodeString(eventRef, characters.Length, characters);
			CGEventSetFlags(eventRef, flags);
			return eventRef;
		}

		/// <summary>
		/// AXAPI imports Apple's frameworks by their macOS paths: the assemblies built on this stand-in find its library there instead
		/// </summary>
		internal static void MapFrameworks()
		{
			AppDomain.CurrentDomain.AssemblyLoad += (sender, e) => MapFrameworks(e.LoadedAssembly);

			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				MapFrameworks(assembly);
		}

		private static void MapFrameworks(Assembly assembly)
		{
			var stubs = typeof(Host).Assembly;

			lock (_mapped)
				if (!Array.Exists(assembly.GetReferencedAssemblies(), a => a.Name == stubs.GetName().Name) || !_mapped.Add(assembly))
					return;

			NativeLibrary.SetDllImportResolver(assembly, (name, importer, path) =>
				name.StartsWith("/System/Library/Frameworks/", StringComparison.Ordinal) ? NativeLibrary.Load(Library, stubs, null) : IntPtr.Zero);
		}
	}
}
