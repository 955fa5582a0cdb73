using System;
using System.Collections.Generic;

namespace Jalmebex.PhonoWriter.Shared.Services.SpyService
{
  public class SpyProcess
  {
    private List<string> _classNames;
    private List<string> _processes;

    #region Properties

    /// <summary>
    /// List of class names this processor intercepts
    /// </summary>
    public List<string> ClassNames { get { return _classNames; } }

    /// <summary>
    /// List of processes this processor intercepts.
    /// <br/>
    /// For each entry on this list, ClassNames will be filtered so
    /// applications with same process name will be intercepted only if
    /// the class that has focus is part of it ClassNames.
    /// </summary>
    public List<string> Processes { get { return _processes; } }
    #endregion

    public SpyProcess()
    {
      _classNames = new List<string>();
      _processes = new List<string>();

      // GetType() is the runtime subclass, so each subclass's own ProcessAttribute entries fill
      // these lists.
      var attributes = (ProcessAttribute[])Attribute.GetCustomAttributes(GetType(), typeof(ProcessAttribute));

      // One process entry is added per attribute, and the class names are appended in order,
      // without removing duplicates.
      foreach (var attr in attributes)
      {
        _classNames.AddRange(attr.ClassNames);
        _processes.Add(attr.Process);
      }
    }
  }
}
