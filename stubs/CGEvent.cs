// Stands in for CoreGraphics' event taps (CGEvent.CreateTap) and the CGEvent enumerations the spy and AXAPI use.
using System;
using CoreFoundation;

namespace CoreGraphics
{
	public enum CGEventType : uint
	{
		KeyDown = 10,
		KeyUp = 11,
		FlagsChanged = 12,
		TapDisabledByTimeout = 0xFFFFFFFE,
		TapDisabledByUserInput = 0xFFFFFFFF,
	}

	[Flags]
	public enum CGEventMask : ulong
	{
		KeyDown = 1 << 10,
		KeyUp = 1 << 11,
		FlagsChanged = 1 << 12,
	}

	[Flags]
	public enum CGEventFlags : ulong
	{
		Shift = 0x20000,
		Control = 0x40000,
		Alternate = 0x80000,
		Command = 0x100000,
	}

	public enum CGEventTapLocation
	{
		HID,
		Session,
	}

	public enum CGEventTapPlacement
	{
		HeadInsert,
	}

	public enum CGEventTapOptions
	{
		Default,
	}

	public sealed class CGEvent
	{
		/// <summary>
		/// Sees an event before the application; returns the event to pass on, or zero to swallow it.
		/// </summary>
		public delegate IntPtr CGEventTapCallback(IntPtr tapProxyEvent, CGEventType eventType, IntPtr eventRef, IntPtr userInfo);

		public static CFMachPort CreateTap(CGEventTapLocation location, CGEventTapPlacement place, CGEventTapOptions options, CGEventMask mask, CGEventTapCallback cback, IntPtr data)
		{
			var port = new CFMachPort { Callback = cback, Mask = mask, UserInfo = data, Enabled = true };

			lock (CFMachPort.Taps)
				CFMachPort.Taps.Add(port);

			return port;
		}

		public static void TapEnable(CFMachPort machPort)
		{
			machPort.Enabled = true;
		}
	}
}
