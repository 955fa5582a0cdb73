using System;
using System.Collections.Generic;
using CoreGraphics;
using Foundation;
using AppKit;
using Jalmebex.PhonoWriter.Mac;

namespace Jalmebex.PhonoWriter.Mac
{
	[Register("PWTextView")]
	public class PWTextView : NSTextView
	{
		HashSet<int> BlockedKeys = new HashSet<int>();

        /// <summary>
        /// Keydown event that calls a callback if a key not found in blocked list is pressed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="key">The keycode of the current pressed key</param>
        public event EventHandler<NSKey> OnKeyDown;

        /// <summary>
        /// Keyup event that calls a callback when a key is released
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="key">The keycode of the released key</param>
        public event EventHandler<NSKey> OnKeyUp;

        public PWTextView(IntPtr handle) : base(handle)
		{
            AllowsUndo = true;
		}

        /// <summary>
        /// Add keys to a black list, they'll be ignored if pressed
        /// e.g. the arrow keys
        /// </summary>
        /// <param name="keys">List of key codes</param>
        public void BlockKeys(List<int> keys)
        {
            keys.ForEach(e => BlockedKeys.Add(e));
        }

        public void SetGlobalFont(NSFont font)
        {
            Font = font;
            SetFont(font, new NSRange(0, TextStorage.Length));
        }

		public void Undo()
		{
			GetUndoManager(this).Undo();
		}

        [Export("changeFont:")]
        public void ChangeFont(NSFontManager sender)
        {
			SetGlobalFont(NSFontManager.SharedFontManager.SelectedFont);
        }

        /// <summary>
        /// By default, the NSTextView can't listen to certain key events, for this reason we created this callback
        /// </summary>
        /// <param name="theEvent"></param>
        public override void KeyDown(NSEvent theEvent)
        {
            var isBlocked = BlockedKeys.Contains(theEvent.KeyCode);

            OnKeyDown?.Invoke(this, (NSKey)theEvent.KeyCode);

            if (isBlocked)
            {
                return;
            }

            base.KeyDown(theEvent);
        }

        public override void KeyUp(NSEvent theEvent)
        {
            OnKeyUp?.Invoke(this, (NSKey)theEvent.KeyCode);

            base.KeyUp(theEvent);
        }

        /// <summary>
        /// Remove keys from the black list, they'll be free and trigger base events
        /// </summary>
        /// <param name="keys">List of key codes</param>
        public void UnblockKeys(List<int> keys)
        {
            keys.ForEach(e => BlockedKeys.Remove(e));
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
