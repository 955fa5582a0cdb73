using System;
using AppKit;
using CoreFoundation;
using CoreGraphics;
using Foundation;
using Jalmebex.PhonoWriter.Shared.Classes;
using Jalmebex.PhonoWriter.Shared.Services.SpyService;

namespace Jalmebex.PhonoWriter.Mac.Services.SpyService;

/// <summary>
/// Watches the keys typed in other applications through an event tap and reads their focused text through the accessibility API.
/// </summary>
public class SpyService : Shared.Services.SpyService.SpyService
{
    /// <summary>
    /// Command+Option+P shows or hides the predictions window.
    /// </summary>
    private const int ToggleKey = 35;
    private const CGEventFlags ToggleModifiers = CGEventFlags.Command | CGEventFlags.Alternate;

    private readonly Default _process = new Default();
    private readonly CGEvent.CGEventTapCallback _tapCallback;
    private CFMachPort _tap;
    private NSObject _activationObserver;
    private NSRunningApplication _lastApplication;
    private string _lastTextBeforeCaret;

    public SpyService()
    {
        DefaultProcess = _process;
        _tapCallback = TapCallback;
    }

    public override Shared.Services.SpyService.Processes.Default DefaultProcess { get; protected set; }

    public override void Start(bool limited)
    {
        base.Start(limited);

        if (!AXAPI.IsProcessTrustedWithOptions())
            Log.Info("Accessibility access is not granted yet");

        _tap = CGEvent.CreateTap(CGEventTapLocation.Session, CGEventTapPlacement.HeadInsert, CGEventTapOptions.Default,
            CGEventMask.KeyDown | CGEventMask.KeyUp | CGEventMask.FlagsChanged, _tapCallback, IntPtr.Zero);

        // No tap without accessibility access
        if (_tap != null)
        {
            CFRunLoop.Main.AddSource(_tap.CreateRunLoopSource(), CFRunLoop.ModeCommon);
            CGEvent.TapEnable(_tap);
        }

        _activationObserver = NSWorkspace.Notifications.ObserveDidActivateApplication((sender, e) => ApplicationActivated(e.Application));
        ApplicationActivated(NSWorkspace.SharedWorkspace.FrontmostApplication);
    }

    public override void Stop()
    {
        base.Stop();
        _tap?.Invalidate();
        _tap = null;
        _activationObserver?.Dispose();
        _activationObserver = null;
    }

    public override void Activate()
    {
        FocusLastWindow();
    }

    public override void FocusLastWindow()
    {
        if (IsCurrentProcessPhonoWriter)
            _lastApplication?.Activate(NSApplicationActivationOptions.ActivateIgnoringOtherApps);
    }

    public override string GetCurrentApplication()
    {
        return NSWorkspace.SharedWorkspace.FrontmostApplication?.LocalizedName;
    }

    public override string GetCurrentSentence()
    {
        return Default.CurrentSentence(_process.TextBeforeCaret());
    }

    public override string GetPreviousWord()
    {
        return DefaultProcess.GetPreviousWord();
    }

    public override void GetTextPositionAsync()
    {
        DispatchToMain(() =>
        {
            var element = _process.FocusedElement;
            var bounds = AXAPI.TryGetCaretPosition(element);
            AXAPI.Release(element);

            if (bounds.Height > 0)
                OnCaretPositionFound(new SimpleRectArg { X = (float)bounds.X, Y = (float)bounds.Y, Width = (float)bounds.Width, Height = (float)bounds.Height });
        });
    }

    public override bool IsUsingBufferFallBack()
    {
        return _process.UsesTypingBuffer;
    }

    protected override void DispatchToMain(Action action)
    {
        NSApplication.SharedApplication.BeginInvokeOnMainThread(action);
    }

    protected override int GetWindowProcessId()
    {
        return NSWorkspace.SharedWorkspace.FrontmostApplication?.ProcessIdentifier ?? 0;
    }

    protected override void Replace(string prediction)
    {
        DefaultProcess.Replace(CurrentFetchType, CurrentText ?? string.Empty, prediction);
    }

    private void ApplicationActivated(NSRunningApplication application)
    {
        IsCurrentProcessPhonoWriter = GetWindowProcessId() == NSRunningApplication.CurrentApplication.ProcessIdentifier;
        CurrentProcessName = application?.LocalizedName;
        CurrentApplication = GetCurrentApplication();

        if (!IsCurrentProcessPhonoWriter)
            _lastApplication = application;

        _process.ClearTypingBuffer();
        _lastTextBeforeCaret = null;
        OnCurrentApplicationChanged();
    }

    /// <summary>
    /// Sees every key before the frontmost application; returning zero keeps the key from it
    /// </summary>
    private IntPtr TapCallback(IntPtr proxy, CGEventType type, IntPtr eventRef, IntPtr userInfo)
    {
        // The system disables a tap whose callback took too long, or on user input: it must be enabled again
        if (type == CGEventType.TapDisabledByTimeout || type == CGEventType.TapDisabledByUserInput)
        {
            CGEvent.TapEnable(_tap);
            return eventRef;
        }

        var flags = Default.CGEventGetFlags(eventRef);
        var key = (int)AXAPI.CGEventGetIntegerValueField(eventRef, 9);

        ShiftIsDown = flags.HasFlag(CGEventFlags.Shift);
        OptionIsDown = flags.HasFlag(CGEventFlags.Alternate);
        CommandIsDown = flags.HasFlag(CGEventFlags.Command);

        if (type == CGEventType.FlagsChanged)
            return eventRef;

        if (key == ToggleKey && (flags & ToggleModifiers) == ToggleModifiers)
        {
            if (type == CGEventType.KeyDown)
                OnTogglePredictionWindowsRequested();

            return IntPtr.Zero;
        }

        if (IsPaused || IsCurrentProcessPhonoWriter)
            return eventRef;

        var blocked = BlockedKeys.Contains(key);

        if (type == CGEventType.KeyDown)
        {
            OnKeyDown(key);

            if (!blocked)
                DefaultProcess.KeyDown(eventRef);
        }
        else
        {
            OnKeyUp(key);

            if (!blocked && !CommandIsDown)
                TextChanged(DefaultProcess.KeyUp(eventRef));
        }

        return blocked ? IntPtr.Zero : eventRef;
    }

    /// <summary>
    /// Tells what the text before the caret ends with: a word, a separator or a punctuation mark
    /// </summary>
    private void TextChanged(string textBeforeCaret)
    {
        // Keys that changed neither the text nor the caret (Escape, unused function keys…) tell nothing new
        if (textBeforeCaret == _lastTextBeforeCaret)
            return;

        _lastTextBeforeCaret = textBeforeCaret;
        CurrentFetchType = IsUsingBufferFallBack() ? FetchTypeEnum.TypingBuffer : FetchTypeEnum.Accessibility;
        CursorOffset = textBeforeCaret.Length;
        CurrentText = Default.CurrentWord(textBeforeCaret);

        if (textBeforeCaret.Length == 0)
            return;

        var last = textBeforeCaret[^1];

        if (char.IsWhiteSpace(last) || char.IsSeparator(last))
            OnSeparatorFound(GetPreviousWord());
        else if (char.IsPunctuation(last))
            OnPunctuation();
        else
            OnTextFound(CurrentText, CurrentFetchType);
    }
}
