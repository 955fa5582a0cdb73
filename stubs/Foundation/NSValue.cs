// Stands in for Foundation's NSValue as AXAPI reads CF objects through it, and the CF-layout parts of NSArray and NSNumber.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using CoreFoundation;

namespace Foundation
{
	public partial class NSValue : NSObject
	{
		private IntPtr _pointer;

		public static NSValue ValueFromPointer(IntPtr pointer) => new NSValue { _pointer = pointer };

		/// <summary>
		/// The object the pointer points to, as toll-free bridging gives it
		/// </summary>
		public NSObject NonretainedObjectValue => CFObject.ToObject(_pointer);
	}

	public partial class NSNumber
	{
		public bool BoolValue => _number != 0;
	}

	public partial class NSArray
	{
		public static T[] ArrayFromHandle<T>(IntPtr handle) where T : NSObject
		{
			if (handle == IntPtr.Zero || CFObject.Kind(handle) != CFObject.ArrayKind)
				return null;

			return Enumerable.Range(0, (int)CFObject.Count(handle))
				.Select(i => CFObject.ToObject(Marshal.ReadIntPtr(CFObject.Data(handle), i * IntPtr.Size)) as T)
				.ToArray();
		}
	}
}
