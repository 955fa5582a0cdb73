// Stands in for Foundation's NSObject and the binding attributes (Register, Export, Action, Outlet, BaseType).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using AppKit;
using ObjCRuntime;

namespace Foundation
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }
		public RegisterAttribute(string name, bool isWrapper) : this(name) { }
		public string Name { get; }
	}

	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
	public class ExportAttribute : Attribute
	{
		public ExportAttribute(string selector) { Selector = selector; }
		public ExportAttribute(string selector, ArgumentSemantic semantic) : this(selector) { }
		public string Selector { get; }
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class ActionAttribute : ExportAttribute
	{
		public ActionAttribute(string selector) : base(selector) { }
	}

	[AttributeUsage(AttributeTargets.Property)]
	public sealed class OutletAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class)]
	public sealed class BaseTypeAttribute : Attribute
	{
		public BaseTypeAttribute(Type baseType) { }
	}

	[Register("NSObject")]
	public partial class NSObject : IDisposable
	{
		private static long _lastHandle = 0x10000;
		private Dictionary<string, Action> _observers;
		private HashSet<string> _changing;

		public NSObject() : this(IntPtr.Zero) { }

		public NSObject(IntPtr handle)
		{
			Handle = handle != IntPtr.Zero ? handle : (IntPtr)Interlocked.Add(ref _lastHandle, 16);
		}

		public NSObject(NSCoder coder) : this(IntPtr.Zero) { }

		public IntPtr Handle { get; protected set; }

		public virtual string Description => GetType().Name;

		public override string ToString() => Description;

		/// <summary>
		/// A number, from the numbers and booleans the code boxes
		/// </summary>
		public static NSObject FromObject(object value) => new NSNumber(Convert.ToDouble(value));

		public virtual void AwakeFromNib() { }

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing) => _observers = null;

		public void InvokeOnMainThread(Action action) => MainLoop.Invoke(action);

		public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

		public void WillChangeValue(string key) => (_changing ??= new HashSet<string>()).Add(key);

		/// <summary>
		/// Tells the bindings observing the key that its value changed
		/// </summary>
		public void DidChangeValue(string key)
		{
			if (_changing?.Remove(key) == true && _observers != null && _observers.TryGetValue(key, out var observers))
				observers();
		}

		internal void Observe(string key, Action changed)
		{
			_observers ??= new Dictionary<string, Action>();
			_observers[key] = _observers.TryGetValue(key, out var a) ? a + changed : changed;
		}
	}

	public partial class NSCoder : NSObject { }

	/// <summary>
	/// The Objective-C messaging the stand-in needs: selectors to [Export]/[Action] methods, keys to properties, outlets
	/// </summary>
	internal static class Selectors
	{
		private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(object target, string selector)
		{
			for (var t = target?.GetType(); t != null && selector != null; t = t.BaseType)
				foreach (var m in t.GetMethods(Members))
					if (m.GetCustomAttributes<ExportAttribute>(false).Any(e => e.Selector == selector))
						return m;
			return null;
		}

		internal static object Call(object target, string selector, params object[] args)
			=> Find(target, selector)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);

		/// <summary>
		/// Sends an action message; the sender is passed when the method takes it
		/// </summary>
		internal static bool Send(object target, string selector, object sender)
		{
			var m = Find(target, selector);
			if (m == null)
				return false;
			var p = m.GetParameters();
			m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, p.Length == 0 ? null : new[] { p[0].ParameterType.IsInstanceOfType(sender) ? sender : null }, null);
			return true;
		}

		internal static object Value(object o, string key)
		{
			key = key.StartsWith("self.") ? key.Substring(5) : key;
			for (var t = o?.GetType(); t != null; t = t.BaseType)
				foreach (var p in t.GetProperties(Members))
					if (p.GetCustomAttribute<ExportAttribute>()?.Selector == key || p.Name.Equals(key, StringComparison.OrdinalIgnoreCase))
						return p.GetValue(o);
			return null;
		}

		internal static void SetOutlet(object o, string name, object value)
		{
			for (var t = o.GetType(); t != null; t = t.BaseType)
				foreach (var p in t.GetProperties(Members))
					if (p.Name.Equals(name, StringComparison.OrdinalIgnoreCase) && p.CanWrite && p.PropertyType.IsInstanceOfType(value))
					{
						p.SetValue(o, value);
						return;
					}
		}
	}
}
