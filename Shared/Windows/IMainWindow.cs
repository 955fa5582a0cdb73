using System;
using Jalmebex.PhonoWriter.Shared.Classes;

namespace Jalmebex.PhonoWriter.Shared.Windows
{
    /// <summary>
    /// The editor window, itself a text provider.
    /// </summary>
    public interface IMainWindow : IWindow, ITextProvider
    {
        event EventHandler<int> KeyDown;
        event EventHandler<int> KeyUp;
    }
}
