namespace Jalmebex.PhonoWriter.Shared.Classes
{
    /// <summary>
    /// How the text of a <see cref="TextFoundArgs"/> was read.
    /// </summary>
    public enum FetchTypeEnum
    {
        /// <summary>Read from the focused element through the accessibility API.</summary>
        Accessibility,
        /// <summary>Rebuilt from the typed keys, the element can't be read.</summary>
        TypingBuffer,
        /// <summary>A separator was typed.</summary>
        Separator
    }
}
