using System;
using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Shared.Classes
{
    /// <summary>
    /// A source of typed text (the spy on other applications, the editor window).
    /// </summary>
    public interface ITextProvider
    {
        event EventHandler<TextFoundArgs> TextFound;
        event EventHandler<SeparatorFoundArgs> SeparatorFound;
        event EventHandler PunctuationFound;

        /// <summary>
        /// Gives the focus back to the provider's text.
        /// </summary>
        void Activate();

        /// <summary>
        /// Replaces the typed <paramref name="text"/> with the <paramref name="prediction"/>.
        /// </summary>
        void Apply(string text, string prediction);

        void BlockKeys(List<int> keys);
        void UnblockKeys(List<int> keys);

        string GetCurrentSentence();
        string GetPreviousWord();
    }
}
