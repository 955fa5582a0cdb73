/*
 * Platform-neutral base for the text spy. Subclasses watch the focused application and the input,
 * fill the current-text and process properties, and report through these events by calling the
 * On... methods. Apply inserts a chosen prediction into the focused application. The blocked-key
 * set and the modifier flags hold input state shared with the subclass.
 */
using Jalmebex.PhonoWriter.Core.Services.Log;
using Jalmebex.PhonoWriter.Shared.Classes;
using Jalmebex.PhonoWriter.Shared.Services.SpyService.Processes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Jalmebex.PhonoWriter.Shared.Services.SpyService
{
  /// <summary>
  /// Caret rectangle carried by CaretPositionFound; its units and origin are whatever the subclass
  /// fills in.
  /// </summary>
  public class SimpleRectArg : EventArgs
  {
    public float X {get; set;}
    public float Y {get; set;}
    public float Width {get; set;}
    public float Height {get; set;}

    public SimpleRectArg()
    {
    }
  }
  public abstract class SpyService : ITextProvider
  {
    #region Events
    public event EventHandler CurrentApplicationChanged;
    public event EventHandler<int> KeyDown;
    public event EventHandler<int> KeyUp;
    public event EventHandler<object> MouseUp;
    public event EventHandler<TextFoundArgs> TextFound;
    public event EventHandler<SeparatorFoundArgs> SeparatorFound;
    public event EventHandler PunctuationFound;
    public event EventHandler TogglePredictionWindowsRequested;
    
    /// <summary>
    /// Emitted when the caret position is found for the current editing
    /// application.
    /// </summary>
    public event EventHandler<SimpleRectArg> CaretPositionFound;
    /// <summary>
    /// Exceptions thrown by subscribers are caught and discarded, so a failing handler cannot break
    /// the subclass code that reports the caret.
    /// </summary>
    protected virtual void OnCaretPositionFound(SimpleRectArg e)
    {
      try
      {
        CaretPositionFound?.Invoke(this, e);
      }
      catch (Exception)
      {
      }
    }
    #endregion
    #region Public properties
    /// <summary>
    /// Key codes added through BlockKey and BlockKeys. Because this is a set, adding a key twice or
    /// removing an absent key changes nothing.
    /// </summary>
    public HashSet<int> BlockedKeys { get; private set; } = new HashSet<int>();
    public abstract Processes.Default DefaultProcess { get; protected set; }
    public bool IsCurrentProcessPhonoWriter { get; protected set; }
    public bool IsPaused { get; protected set; }
    #endregion
    #region Protected properties
    protected Log Log { get; }
    #endregion
    #region Predictions properties
    private ProcessesRegistry processes;

    public object CurrentApplication { get; protected set; }
    
    public FetchTypeEnum CurrentFetchType { get; protected set; }

    public int CursorOffset { get; protected set; }

    public string CurrentProcessName { get; protected set; }

    public string CurrentText { get; protected set; }

    public nint CurrentUIElement { get; protected set; }

    private int _phonowriterProcessId;

    private int _lastFocusedProcess;

    /// <summary>
    /// Modifier state returned by ShiftKeyIsDown, OptionKeyIsDown and CommandKeyIsDown. Nothing in
    /// this class writes these fields, so they are set from outside it.
    /// </summary>
    public bool ShiftIsDown = false;
    public bool OptionIsDown = false;
    public bool CommandIsDown = false;

    public abstract void GetTextPositionAsync();

    #endregion

    public SpyService()
    {
      // Reads App.Current.LogService, so the application object and its log service must exist
      // before any subclass is constructed.
      Log = new Log(App.Current.LogService, GetType().Name);

    }
    /// <summary>
    /// Activate brings the target forward, and after 100 ms the replacement runs on the main thread
    /// through DispatchToMain. The prediction gets a trailing space, so "bonjour" is inserted as
    /// "bonjour " and SeparatorFound reports "bonjour " as the previous word.
    /// </summary>
    public void Apply(string text, string prediction)
    {
      Activate();
      // Give text editors that react slowly to inputs some time
      // before the replacement.
      Task.Delay(100).ContinueWith(task =>
      {
        DispatchToMain(() =>
        {
          prediction = prediction + " ";
          Replace(prediction);
          OnSeparatorFound(prediction);
        });
      });
    }


    #region Abstract methods
    public abstract void Activate();

    protected abstract void DispatchToMain(Action action);
    public abstract void FocusLastWindow();
    public abstract string GetCurrentApplication();
    public abstract string GetPreviousWord();

    public abstract string GetCurrentSentence();

    protected abstract int GetWindowProcessId();

    protected abstract void Replace(string prediction);
    #endregion

    #region Public methods
    public void BlockKey(int key)
    {
      BlockedKeys.Add(key);
    }

    public void BlockKeys(List<int> keys)
    {
      foreach (var key in keys)
      {
        BlockKey(key);
      }
    }

    /// <summary>
    /// Each On... raiser uses a null-conditional call, so raising an event with no subscribers does
    /// nothing.
    /// </summary>
    protected void OnCurrentApplicationChanged()
    {
      CurrentApplicationChanged?.Invoke(this, new EventArgs());
    }

    protected void OnKeyDown(int key)
    {
      KeyDown?.Invoke(this, key);
    }

    protected void OnKeyUp(int key)
    {
      KeyUp?.Invoke(this, key);
    }

    /// <summary>
    /// Triggered when a punctuation mark is detected
    /// </summary>
    public void OnPunctuation()
    {
      PunctuationFound?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Called when the user press the shortcut for the prediction windows toggle.
    /// </summary>
    public void OnTogglePredictionWindowsRequested()
    {
      TogglePredictionWindowsRequested?.Invoke(this, new EventArgs());
    }

    /// <summary>
    /// Called when a word from one of the service is applied to
    /// notify all listeners that the current previous word has changed.
    /// </summary>
    public virtual void OnSeparatorFound(string previousWord)
    {
      SeparatorFound?.Invoke(this, new SeparatorFoundArgs(previousWord));
    }

    public void OnTextFound(string text, FetchTypeEnum fetchType)
    {
      TextFound?.Invoke(this, new TextFoundArgs(text, fetchType));
    }

    /// <summary>
    /// Pause and Resume only log and set IsPaused; acting on the flag is left to subclasses.
    /// </summary>
    public virtual void Pause()
    {
      Log.Info("Paused");
      IsPaused = true;
    }

    public virtual void Resume()
    {
      Log.Info("Resumed");
      IsPaused = false;
    }

    /// <summary>
    /// Stores the string from GetCurrentApplication in CurrentApplication, which is typed as
    /// object.
    /// </summary>
    public virtual void Start(bool limited)
    {
      Log.Info("Starting...");
      CurrentApplication = GetCurrentApplication();
    }

    public virtual void Stop()
    {
      Log.Info("Stopping...");
    }

    public void UnblockKey(int key)
    {
      BlockedKeys.Remove(key);
    }

    public void UnblockKeys(List<int> keys)
    {
      foreach (var key in keys)
      {
        UnblockKey(key);
      }
    }

    public bool ShiftKeyIsDown()
    {
      return ShiftIsDown;
    }

    public bool OptionKeyIsDown()
    {
      return OptionIsDown;
    }

    public bool CommandKeyIsDown()
    {
      return CommandIsDown;
    }

    public abstract bool IsUsingBufferFallBack();
    #endregion
  }
}
