/*
 * Maps a process name to a spy handler and falls back to the instance stored under "Default". Set
 * records the name and creates a handler the first time that name is seen. Current returns that
 * handler, or the default one.
 */
using Jalmebex.PhonoWriter.Shared.Services.SpyService.Processes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Jalmebex.PhonoWriter.Shared.Services.SpyService
{
  internal class ProcessesRegistry
  {
    private string _process;
    IEnumerable<Type> _types = new List<Type>();
    Dictionary<string, ISpyProcess> _registry = new Dictionary<string, ISpyProcess>();

    public ISpyProcess Current
    {
      get
      {
        if (_registry.ContainsKey(_process))
        {
          return _registry[_process];
        }
        else
        {
          return _registry["Default"];
        }
      }
    }

    public ProcessesRegistry(Default defaultProcess)
    {

      _types = Assembly.GetExecutingAssembly().GetTypes()
          .Where(t => t.Namespace.StartsWith(defaultProcess.GetType().Namespace, StringComparison.Ordinal));

      _registry.Add("Default", defaultProcess);
      _process = "Default";
    }

    public void Set(string process)
    {
      _process = process;

      if (_registry.ContainsKey(process))
      {
        return;
      }

      try
      {
        // Single throws when no type in the scanned namespace declares this process, or when more
        // than one does; the catch then selects Default. A handler that is created is cached for
        // later Set calls.
        var type = _types.Single(s => s.GetCustomAttributes<ProcessAttribute>().Count(c => c.Process == process) > 0);
        _registry.Add(process, Activator.CreateInstance(type) as ISpyProcess);
      }
      catch
      {
        _process = "Default";
      }
    }
  }
}
