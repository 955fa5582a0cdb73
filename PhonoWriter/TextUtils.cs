using System;
using System.Linq;
using Foundation;

namespace Jalmebex.PhonoWriter.Mac
{
	public class TextUtils
	{
		public static NSRange FindWordBoundaries(string text, NSRange position)
		{

			if (position.Location < 0)
			{
				position.Location = 0;
			}

			NSRange wordRange = new NSRange(position.Location, 0);

			var isMatch = false;
			while (wordRange.Location > 0 && !isMatch)
			{
				var t = text[(int)wordRange.Location-1];
				isMatch = IsInvalidChar(t);

				if (!isMatch)
				{
					wordRange.Location--;
				}
			}

			isMatch = false;
			while (wordRange.Location + wordRange.Length < text.Length && !isMatch)
			{
				var t = text[(int)(wordRange.Location + wordRange.Length)];
				isMatch = IsInvalidChar(t);

				if (!isMatch)
				{
					wordRange.Length++;
				}
			}

			return wordRange;

		}

		public static bool IsInvalidChar(char c)
		{
			return char.IsWhiteSpace(c) || char.IsSeparator(c) || char.IsPunctuation(c);
		}
	}
}
