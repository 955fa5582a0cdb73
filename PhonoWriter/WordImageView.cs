using System;
using System.IO;

using Foundation;
using AppKit;
using CoreGraphics;
using Jalmebex.PhonoWriter.Core.Database.Models;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register ("WordImageView")]
	public class WordImageView : NSImageView
	{
		private Word _word;

		public Word Word
		{
			get
			{
				return _word;
			}
			set
			{
				SetWord(value);
			}
		}

		public WordImageView (IntPtr handle) : base (handle)
		{
		}

		void SetWord(Word word)
		{
			_word = word;

			Image = null;
			if (_word != null)
			{
				var image = _word.GetImage();

				if (image != null)
				{
					string imagePath = string.Empty;

					if (image.IsUpdated)
					{
						imagePath = Path.Combine(App.Current.Constants.IMAGES_CUSTOM_PATH, image.FileName);
					}
					else
					{
						imagePath = Path.Combine(App.Current.Constants.IMAGES_PATH, image.FileName);
					}

					if (File.Exists(imagePath))
					{
						Image = new NSImage(imagePath);
					}
				}
			}
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
