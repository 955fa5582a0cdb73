using System;

using Foundation;
using AppKit;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register ("StringsComboBox")]
	public class StringsComboBox : NSComboBox
	{
		public StringsComboBox (IntPtr handle) : base (handle)
		{
			UsesDataSource = true;
			Editable = false;
		}

		public void Select(string value)
		{
			var ds = (StringsComboBoxDataSource)DataSource;

			if (ds.Items.Contains(value))
			{
				SelectItem(ds.Items.IndexOf(value));
			}
			else
			{
				SelectItem(0);
			}
		}

		public string SelectedValue
		{
			get
			{
				if (DataSource == null || SelectedIndex < 0)
				{
					return "";
				}

				var ds = (DataSource as StringsComboBoxDataSource);

				return ds.Items[(int)SelectedIndex];
			}
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
