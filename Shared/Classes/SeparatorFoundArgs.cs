using System;

namespace Jalmebex.PhonoWriter.Shared.Classes
{
    /// <summary>
    /// A separator was typed after <see cref="PreviousWord"/>.
    /// </summary>
    public class SeparatorFoundArgs : EventArgs
    {
        public SeparatorFoundArgs(string previousWord)
        {
            PreviousWord = previousWord;
        }

        public string PreviousWord { get; }
    }
}
