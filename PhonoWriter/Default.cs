using Jalmebex.PhonoWriter.Shared.Classes;
using Jalmebex.PhonoWriter.Shared.Services.SpyService.Processes;
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using AppKit;
using CoreGraphics;
using Foundation;
using Jalmebex.PhonoWriter.Mac.Services.SpyService;

namespace Jalmebex.PhonoWriter.Mac
{
    public class Default : Jalmebex.PhonoWriter.Shared.Services.SpyService.Processes.Default
    {
        private const string CoreGraphicsLibrary = "/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics";
        private const ushort DeleteKey = (ushort)NSKey.Delete;
        private static readonly char[] _sentenceEnds = { '.', '!', '?', '\n' };

        [DllImport(CoreGraphicsLibrary)]
        internal static extern CGEventFlags CGEventGetFlags(IntPtr eventRef);

        [DllImport(CoreGraphicsLibrary, CharSet = CharSet.Unicode)]
        private static extern void CGEventKeyboardGetUnicodeString(IntPtr eventRef, nint maxLength, out nint length, [Out] char[] chars);

        /// <summary>
        /// What was typed since the focus last moved, standing in for a text that can't be read
        /// </summary>
        private readonly StringBuilder _typingBuffer = new StringBuilder();

        public Default() : base()
        {

        }

        /// <summary>
        /// True when the last read fell back to the typing buffer
        /// </summary>
        public bool UsesTypingBuffer { get; private set; }

        /// <summary>
        /// Focused element of the frontmost application, to release once used
        /// </summary>
        public IntPtr FocusedElement
        {
            get
            {
                var systemWide = AXAPI.AXUIElementCreateSystemWide();
                var element = AXAPI.GetAttributePtr(systemWide, AXAPI.AXAttributes.AXFocusedUIElement);
                AXAPI.Release(systemWide);
                return element;
            }
        }

        #region ISpyProcess
        public override string Click() => CurrentWord(TextBeforeCaret());

        public override string DoubleClick() => Selection();

        public override string GetPreviousWord() => PreviousWord(TextBeforeCaret());

        /// <summary>
        /// Keeps the typing buffer in step with a key going to the focused element
        /// </summary>
        public override void KeyDown(object e)
        {
            var eventRef = (IntPtr)e;
            var key = AXAPI.CGEventGetIntegerValueField(eventRef, 9);
            var characters = KeyPress(e);

            if (key == DeleteKey)
            {
                if (_typingBuffer.Length > 0)
                    _typingBuffer.Length--;
            }
            else if (CGEventGetFlags(eventRef).HasFlag(CGEventFlags.Command) || key >= (long)NSKey.LeftArrow && key <= (long)NSKey.UpArrow)
            {
                // Shortcuts and arrows change the text or the caret in ways the buffer can't follow
                ClearTypingBuffer();
            }
            else if (key == (long)NSKey.Return || key == (long)NSKey.KeypadEnter)
            {
                _typingBuffer.Append('\n');
            }
            else if (characters.Length > 0 && !char.IsControl(characters[0]) && char.GetUnicodeCategory(characters[0]) != UnicodeCategory.PrivateUse)
            {
                _typingBuffer.Append(characters);
            }
        }

        /// <summary>
        /// Characters of a key event
        /// </summary>
        public override string KeyPress(object e)
        {
            var chars = new char[8];
            CGEventKeyboardGetUnicodeString((IntPtr)e, chars.Length, out var length, chars);
            return new string(chars, 0, (int)length);
        }

        /// <summary>
        /// Text before the caret once the key reached the application
        /// </summary>
        public override string KeyUp(object e) => TextBeforeCaret();

        public override void MouseDown(object e) => ClearTypingBuffer();

        public override void MouseMove(object e)
        {
            // Moving the pointer changes neither the text nor the caret
        }

        public override void MouseUp(object e) => ClearTypingBuffer();

        /// <summary>
        /// Replaces the word at the caret: through the element's selected text, or, when its text can't be read,
        /// by erasing the typed text and typing the prediction
        /// </summary>
        public override void Replace(FetchTypeEnum fetchType, string text, string prediction)
        {
            var element = FocusedElement;

            if (fetchType != FetchTypeEnum.TypingBuffer && TryRead(element, out var value, out var caret))
            {
                AXAPI.SetRangeAttribute(element, AXAPI.AXAttributes.AXSelectedTextRange, TextUtils.FindWordBoundaries(value, new NSRange(caret, 0)));
                AXAPI.SetStringAttribute(element, AXAPI.AXAttributes.AXSelectedText, prediction);
                AXAPI.Release(element);
                return;
            }

            AXAPI.Release(element);

            for (var i = 0; i < text.Length; i++)
                PostKey(DeleteKey, null);

            PostKey(0, prediction);
            _typingBuffer.Length -= Math.Min(text.Length, _typingBuffer.Length);
            _typingBuffer.Append(prediction);
        }

        public override string Selection()
        {
            var element = FocusedElement;
            var selection = AXAPI.GetStringAttribute(element, AXAPI.AXAttributes.AXSelectedText);
            AXAPI.Release(element);
            return selection;
        }
        #endregion

        public void ClearTypingBuffer()
        {
            _typingBuffer.Clear();
        }

        /// <summary>
        /// Text of the focused element before the caret, or the typing buffer when that text can't be read
        /// </summary>
        public string TextBeforeCaret()
        {
            var element = FocusedElement;
            UsesTypingBuffer = !TryRead(element, out var text, out var caret);
            AXAPI.Release(element);
            return UsesTypingBuffer ? _typingBuffer.ToString() : text.Substring(0, caret);
        }

        /// <summary>
        /// The sentence that ends the text
        /// </summary>
        public static string CurrentSentence(string text)
        {
            return text.Substring(text.LastIndexOfAny(_sentenceEnds) + 1).TrimStart();
        }

        /// <summary>
        /// The word that ends the text, empty after a separator
        /// </summary>
        public static string CurrentWord(string text)
        {
            var start = text.Length;

            while (start > 0 && !TextUtils.IsInvalidChar(text[start - 1]))
                start--;

            return text.Substring(start);
        }

        /// <summary>
        /// The word before the one that ends the text, in its last sentence
        /// </summary>
        public static string PreviousWord(string text)
        {
            var sentence = CurrentSentence(text);
            var end = sentence.Length - CurrentWord(sentence).Length;

            while (end > 0 && TextUtils.IsInvalidChar(sentence[end - 1]))
                end--;

            return CurrentWord(sentence.Substring(0, end));
        }

        private static bool TryRead(IntPtr element, out string text, out int caret)
        {
            var valuePtr = element == IntPtr.Zero ? IntPtr.Zero : AXAPI.GetAttributePtr(element, AXAPI.AXAttributes.AXValue);

            text = valuePtr == IntPtr.Zero ? null : NSValue.ValueFromPointer(valuePtr).NonretainedObjectValue?.Description;

            AXAPI.Release(valuePtr);

            caret = text == null ? 0 : (int)Math.Clamp(AXAPI.GetRangeAttribute(element, AXAPI.AXAttributes.AXSelectedTextRange).Location, 0, text.Length);

            return text != null;
        }

        private static void PostKey(ushort key, string characters)
        {
            foreach (var keyDown in new[] { true, false })
            {
                var eventRef = AXAPI.CGEventCreateKeyboardEvent(IntPtr.Zero, key, keyDown);

                if (characters != null)
                    AXAPI.CGEventKeyboardSetUnicodeString(eventRef, characters.Length, characters);

                AXAPI.CGEventPost(CGEventTapLocation.HID, eventRef);
                AXAPI.CFRelease(eventRef);
            }
        }
    }
}
