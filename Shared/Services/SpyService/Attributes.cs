using System;

namespace Jalmebex.PhonoWriter.Shared.Services.SpyService
{
  /// <summary>
  /// Process: Defines a program name to handle.<br/>
  /// ClassNames: Defines program class names to hook for. This will ensure that for
  /// example Microsoft Office program will be handled only by the corresponding branch, but
  /// other software like google chrome will be handled by the default spy.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
  class ProcessAttribute : System.Attribute
  {
    private string _process;
    private string[] _classNames;
    #region Properties
    
    public string[] ClassNames
    {
      get { return _classNames; }
    }

    public string Process
    {
      get { return _process; }
    }
    
    #endregion

    public ProcessAttribute(string process) : this(process, new string[0])
    {
    }

    public ProcessAttribute(string process, string[] classNames)
    {
      _process = process;
      _classNames = classNames;
    }
  }
}
