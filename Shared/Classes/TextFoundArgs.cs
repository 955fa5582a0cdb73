using System;

namespace Jalmebex.PhonoWriter.Shared.Classes
{
    /// <summary>
    /// The word being typed, found by a text provider.
    /// </summary>
    public class TextFoundArgs : EventArgs
    {
        public TextFoundArgs(string text, FetchTypeEnum fetchType)
        {
            Text = text;
            FetchType = fetchType;
        }

        public string Text { get; }

        public FetchTypeEnum FetchType { get; }
    }
}
