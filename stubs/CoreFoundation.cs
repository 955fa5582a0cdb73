// Stands in for CoreFoundation's CFString, CFRange, CFMachPort and CFRunLoop, with the CF object layout shared with native/ApplicationServices.c.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CoreGraphics;
using Foundation;

namespace CoreFoundation
{
	/// <summary>
	/// A CF object in native memory: int kind, int reference count, long count, double number, pointer to the payload.
	/// </summary>
	internal static class CFObject
	{
		public const int StringKind = 1, NumberKind = 2, ArrayKind = 3;

		public static int Kind(IntPtr handle) => Marshal.ReadInt32(handle);
		public static long Count(IntPtr handle) => Marshal.ReadInt64(handle, 8);
		public static double Number(IntPtr handle) => BitConverter.Int64BitsToDouble(Marshal.ReadInt64(handle, 16));
		public static IntPtr Data(IntPtr handle) => Marshal.ReadIntPtr(handle, 24);

		/// <summary>
		/// The object a CF object bridges to: NSString, NSNumber (others keep their handle only).
		/// </summary>
		public static NSObject ToObject(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				return null;

			return Kind(handle) switch
			{
				StringKind => new NSString(Marshal.PtrToStringUni(Data(handle), (int)Count(handle))),
				NumberKind => new NSNumber(Number(handle)),
				_ => new NSObject(handle),
			};
		}
	}

	public class CFString
	{
		private static readonly ConcurrentDictionary<string, IntPtr> _handles = new ConcurrentDictionary<string, IntPtr>();
		private readonly string _value;

		public CFString(string value)
		{
			_value = value;
			Handle = _handles.GetOrAdd(value, Create);
		}

		/// <summary>
		/// Strings are immutable: one native copy per text, kept for the process's life.
		/// </summary>
		public IntPtr Handle { get; }

		private static IntPtr Create(string value)
		{
			var handle = Marshal.AllocHGlobal(32 + value.Length * 2);
			Marshal.WriteInt32(handle, CFObject.StringKind);
			Marshal.WriteInt32(handle, 4, -1);
			Marshal.WriteInt64(handle, 8, value.Length);
			Marshal.WriteIntPtr(handle, 24, handle + 32);
			Marshal.Copy(value.ToCharArray(), 0, handle + 32, value.Length);
			return handle;
		}

		public override string ToString() => _value;

		public static explicit operator CFString(string value) => new CFString(value);

		public static implicit operator string(CFString value) => value?._value;
	}

	public struct CFRange
	{
		public long Location;
		public long Length;

		public CFRange(long location, long length)
		{
			Location = location;
			Length = length;
		}
	}

	/// <summary>
	/// An event tap's port: its tap sees keys once its run loop source is scheduled and it is enabled.
	/// </summary>
	public class CFMachPort
	{
		internal static readonly List<CFMachPort> Taps = new List<CFMachPort>();

		internal CGEvent.CGEventTapCallback Callback;
		internal CGEventMask Mask;
		internal IntPtr UserInfo;
		internal bool Enabled;
		internal bool Scheduled;

		public CFRunLoopSource CreateRunLoopSource() => new CFRunLoopSource(this);

		public void Invalidate()
		{
			lock (Taps)
				Taps.Remove(this);
		}
	}

	public class CFRunLoopSource
	{
		internal readonly CFMachPort Port;

		internal CFRunLoopSource(CFMachPort port)
		{
			Port = port;
		}
	}

	public class CFRunLoop
	{
		public static readonly NSString ModeCommon = new NSString("kCFRunLoopCommonModes");

		public static CFRunLoop Main { get; } = new CFRunLoop();

		public void AddSource(CFRunLoopSource source, NSString mode) => source.Port.Scheduled = true;
	}
}
