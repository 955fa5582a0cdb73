using AppKit;
using Foundation;
using Jalmebex.PhonoWriter.Shared.Classes;
using Jalmebex.PhonoWriter.Shared.Windows;
using System;
using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Mac.Windows
{
    /// <summary>
    /// PhonoWriter's own editor window, a text provider like the spy
    /// </summary>
    [Register("MainWindowController")]
    public class MainWindowController : NSWindowController, IMainWindow
    {
        public event EventHandler<int> KeyDown;
        public event EventHandler<int> KeyUp;
        public event EventHandler<TextFoundArgs> TextFound;
        public event EventHandler<SeparatorFoundArgs> SeparatorFound;
        public event EventHandler PunctuationFound;

        public MainViewController View => ContentViewController as MainViewController;

        private PWTextView Editor => View.Editor;

        private string TextBeforeCaret => Editor.Value.Substring(0, (int)Editor.SelectedRange.Location);

        #region Constructors
        public MainWindowController(IntPtr handle)
            : base(handle)
        {
        }
        #endregion

        public override void WindowDidLoad()
        {
            base.WindowDidLoad();
            Editor.OnKeyDown += Editor_OnKeyDown;
            Editor.OnKeyUp += Editor_OnKeyUp;
            Editor.TextDidChange += Editor_TextDidChange;
        }

        #region IWindow
        public void Hide()
        {
            Window.OrderOut(this);
        }

        public void Show()
        {
            ShowWindow(this);
        }

        public void ShowDialog()
        {
            NSApplication.SharedApplication.RunModalForWindow(Window);
        }

        public void ToggleVisibility()
        {
            if (Window.IsVisible)
                Hide();
            else
                Show();
        }
        #endregion

        #region ITextProvider
        public void Activate()
        {
            NSApplication.SharedApplication.ActivateIgnoringOtherApps(true);
            Window.MakeKeyAndOrderFront(this);
            Window.MakeFirstResponder(Editor);
        }

        /// <summary>
        /// Replaces the word at the caret with the prediction followed by a space
        /// </summary>
        public void Apply(string text, string prediction)
        {
            var range = TextUtils.FindWordBoundaries(Editor.Value, Editor.SelectedRange);
            Editor.Value = Editor.Value.Remove((int)range.Location, (int)range.Length).Insert((int)range.Location, prediction + " ");
            Editor.SelectedRange = new NSRange(range.Location + prediction.Length + 1, 0);
            SeparatorFound?.Invoke(this, new SeparatorFoundArgs(prediction));
        }

        public void BlockKeys(List<int> keys)
        {
            Editor.BlockKeys(keys);
        }

        public void UnblockKeys(List<int> keys)
        {
            Editor.UnblockKeys(keys);
        }

        /// <summary>
        /// Text of the current sentence up to the caret
        /// </summary>
        public string GetCurrentSentence() => Default.CurrentSentence(TextBeforeCaret);

        /// <summary>
        /// Word before the one at the caret, in the current sentence
        /// </summary>
        public string GetPreviousWord() => Default.PreviousWord(TextBeforeCaret);
        #endregion

        private void Editor_OnKeyDown(object sender, NSKey key)
        {
            KeyDown?.Invoke(this, (int)key);
        }

        private void Editor_OnKeyUp(object sender, NSKey key)
        {
            KeyUp?.Invoke(this, (int)key);
        }

        private void Editor_TextDidChange(object sender, EventArgs e)
        {
            var text = Editor.Value;
            var caret = Editor.SelectedRange;
            var range = TextUtils.FindWordBoundaries(text, caret);

            if (range.Length > 0)
            {
                TextFound?.Invoke(this, new TextFoundArgs(text.Substring((int)range.Location, (int)range.Length), FetchTypeEnum.Accessibility));
            }
            else if (caret.Location > 0 && char.IsPunctuation(text[(int)caret.Location - 1]))
            {
                PunctuationFound?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                SeparatorFound?.Invoke(this, new SeparatorFoundArgs(GetPreviousWord()));
            }
        }
    }
}
