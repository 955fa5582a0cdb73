using System;
using AppKit;
using Foundation;
using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Mac
{
	public class RangeComboBoxDataSource : NSComboBoxDataSource
	{
		private List<int> items = new List<int>();

		public RangeComboBoxDataSource(int length)
		{
			for (int i = 0; i < length; i++)
			{
				items.Add(i);
			}
		}

		public RangeComboBoxDataSource(int start, int end)
		{
			for (int i = start; i <= end; i++)
			{
				items.Add(i);
			}
		}

		public RangeComboBoxDataSource(List<int> list)
		{
			items = list;
		}

		public RangeComboBoxDataSource(int[] list)
		{
			items = new List<int>(list);
		}

		public override nint IndexOfItem(NSComboBox comboBox, string value)
		{
			if (!int.TryParse(value, out int ivalue))
				return -1;
			return items.FindIndex(i => i == ivalue);
		}

		public override nint ItemCount(NSComboBox comboBox)
		{
			return items.Count;
		}

		public override NSObject ObjectValueForItem(NSComboBox comboBox, nint index)
		{
			return NSNumber.FromObject(items[(int)index]);
		}
	}
}
