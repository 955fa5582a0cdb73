namespace Jalmebex.PhonoWriter.Shared.Windows
{
    /// <summary>
    /// Shows the progress of a long task (database migration).
    /// </summary>
    public interface IProgressionWindow : IWindow
    {
        void Update(double progression, string message);
    }
}
