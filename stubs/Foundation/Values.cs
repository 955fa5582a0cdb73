// Stands in for Foundation's value classes: strings, numbers, arrays, dictionaries, URLs, ranges, locales, notifications, undo.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Foundation
{
	public partial class NSString : NSObject
	{
		protected string _value;

		public static readonly NSString Empty = new NSString("");

		public NSString(string value) { _value = value ?? ""; }

		public nint Length => _value.Length;

		public override string Description => _value;

		public override bool Equals(object obj) => obj is NSString s && s._value == _value;

		public override int GetHashCode() => _value.GetHashCode();

		public static implicit operator string(NSString value) => value?._value;

		public static explicit operator NSString(string value) => value == null ? null : new NSString(value);
	}

	public partial class NSMutableString : NSString
	{
		public NSMutableString(string value) : base(value) { }

		public void SetString(NSString value) => _value = value?.Description ?? "";

		internal void Replace(NSRange range, string text) => _value = _value.Remove((int)range.Location, (int)range.Length).Insert((int)range.Location, text);
	}

	public partial class NSAttributedString : NSObject
	{
		internal readonly NSMutableString _string = new NSMutableString("");

		public string Value => _string.Description;

		public nint Length => _string.Length;
	}

	public partial class NSMutableAttributedString : NSAttributedString
	{
		public NSMutableString MutableString => _string;
	}

	public partial class NSNumber : NSObject
	{
		private readonly double _number;

		public NSNumber(double value) { _number = value; }

		public float FloatValue => (float)_number;

		public override string Description => _number.ToString(CultureInfo.InvariantCulture);
	}

	public partial class NSArray : NSObject
	{
		internal readonly List<NSObject> _contents = new List<NSObject>();

		public T GetItem<T>(nuint index) where T : NSObject => (T)_contents[(int)index];
	}

	public partial class NSMutableArray : NSArray
	{
		public void Add(NSObject obj) => _contents.Add(obj);

		public void Insert(NSObject obj, nint index) => _contents.Insert((int)index, obj);

		public void RemoveObject(nint index) => _contents.RemoveAt((int)index);

		public void RemoveAllObjects() => _contents.Clear();
	}

	public partial class NSDictionary : NSObject
	{
		internal readonly Dictionary<NSObject, NSObject> _map = new Dictionary<NSObject, NSObject>();

		public NSObject this[NSObject key] => key != null && _map.TryGetValue(key, out var value) ? value : null;

		public NSObject this[NSString key] => this[(NSObject)key];

		public NSObject this[string key] => this[new NSString(key)];

		public static NSDictionary FromObjectsAndKeys(NSObject[] objects, NSObject[] keys)
		{
			var d = new NSDictionary();
			for (var i = 0; i < keys.Length; i++)
				d._map[keys[i]] = objects[i];
			return d;
		}
	}

	public partial class NSUrl : NSObject
	{
		public NSUrl(string path, bool isDir) { Path = System.IO.Path.GetFullPath(path); }

		public static NSUrl FromFilename(string path) => new NSUrl(path, false);

		public string Path { get; }
	}

	public struct NSRange
	{
		public nint Location;
		public nint Length;

		public NSRange(nint location, nint length)
		{
			Location = location;
			Length = length;
		}

		public override string ToString() => $"{{{Location}, {Length}}}";
	}

	public partial class NSLocale : NSObject
	{
		public NSLocale(string identifier) { Identifier = identifier; }

		public string Identifier { get; }

		public string LanguageCode => Identifier.Split('-', '_')[0];
	}

	public partial class NSNotification : NSObject
	{
		internal NSNotification(NSObject obj) { Object = obj; }

		public NSObject Object { get; }
	}

	public partial class NSUndoManager : NSObject
	{
		private readonly Stack<Action> _undos = new Stack<Action>();

		internal void Register(Action undo) => _undos.Push(undo);

		public void Undo()
		{
			if (_undos.Count > 0)
				_undos.Pop()();
		}
	}
}
