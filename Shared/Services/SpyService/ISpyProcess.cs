using Jalmebex.PhonoWriter.Shared.Classes;

namespace Jalmebex.PhonoWriter.Shared.Services.SpyService
{
  /// <summary>
  /// What the spy asks of the handler of the current process.
  /// </summary>
  public interface ISpyProcess
  {
    string Click();
    string DoubleClick();
    string GetPreviousWord();
    void KeyDown(object e);
    string KeyPress(object e);
    string KeyUp(object e);
    void MouseDown(object e);
    void MouseMove(object e);
    void MouseUp(object e);
    void Replace(FetchTypeEnum fetchType, string text, string prediction);
    string Selection();
  }
}
