/*
 * Abstract base for per-application spy handlers. SpyProcess collects the ProcessAttribute entries
 * of the concrete subclass, and every ISpyProcess member is left abstract for that subclass to
 * supply. ProcessesRegistry takes an instance of it as its fallback handler.
 */
using Jalmebex.PhonoWriter.Shared.Classes;
using System;

namespace Jalmebex.PhonoWriter.Shared.Services.SpyService.Processes
{
  public abstract class Default : SpyProcess, ISpyProcess
  {
    #region ISpyProcess
    public abstract string Click();

    public abstract string DoubleClick();

    public abstract string GetPreviousWord();

    public abstract void KeyDown(Object e);

    public abstract string KeyPress(Object e);

    public abstract string KeyUp(Object e);

    public abstract void MouseDown(Object e);

    public abstract void MouseMove(Object e);

    public abstract void MouseUp(Object e);

    public abstract void Replace(FetchTypeEnum fetchType, string text, string prediction);

    public abstract string Selection();
    #endregion
  }
}
