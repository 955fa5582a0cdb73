namespace Jalmebex.PhonoWriter.Shared.Windows
{
    /// <summary>
    /// A window of the application as the shared code drives it.
    /// </summary>
    public interface IWindow
    {
        void Dispose();
        void Hide();
        void Show();

        /// <summary>
        /// Shows the window modally, returns when it is closed.
        /// </summary>
        void ShowDialog();
        void ToggleVisibility();
    }
}
