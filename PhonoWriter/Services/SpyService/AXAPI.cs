/*
 * Wraps macOS Accessibility (AX) and CoreGraphics event functions through P/Invoke and adds
 * managed helpers that read and write attributes of UI elements. Each reading helper goes through
 * GetAttributePtr, which copies an attribute value from an element; the helper then converts the
 * returned CF object into a bool, string, rect or range and releases it. GetUIElementsFromPID
 * walks an application's element tree depth first and sets a shared static flag when an element's
 * role is in AcceptedElementTypes, after which no further recursion starts. TryGetCaretPosition
 * combines the selected text range with the bounds-for-range parameterized attribute to find the
 * caret on screen.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CoreFoundation;
using CoreGraphics;
using Foundation;
using Jalmebex.PhonoWriter.Core.Services.Log;

namespace Jalmebex.PhonoWriter.Mac.Services.SpyService;

public static class AXAPI
{
    /// <summary>
    /// Full framework paths are used as the DllImport library names; CFArrayGetValueAtIndex and
    /// CFRelease are also bound through the CoreGraphics path below.
    /// </summary>
    private const string ApplicationServices = "/System/Library/Frameworks/ApplicationServices.framework/ApplicationServices";
    private const string CoreGraphics = "/System/Library/Frameworks/CoreGraphics.framework/CoreGraphics";

    /// <summary>
    /// Attribute names held once as static CFString objects; helpers below take a string name, so
    /// these constants reach them through CFString's implicit conversion to string.
    /// </summary>
    public class AXAttributes
    {
        public static readonly CFString AXChildren = (CFString)"AXChildren";
        public static readonly CFString AXEnabled = (CFString)"AXEnabled";
        public static readonly CFString AXEnhancedUserInterface = (CFString)"AXEnhancedUserInterface";
        public static readonly CFString AXFocused = (CFString)"AXFocused";
        public static readonly CFString AXFocusedUIElement = (CFString)"AXFocusedUIElement";
        public static readonly CFString AXFrame = (CFString)"AXFrame";
        public static readonly CFString AXHelp = (CFString)"AXHelp";
        public static readonly CFString AXIdentifier = (CFString)"AXIdentifier";
        public static readonly CFString AXRole = (CFString)"AXRole";
        public static readonly CFString AXRoleDescription = (CFString)"AXRoleDescription";
        public static readonly CFString AXSelectedText = (CFString)"AXSelectedText";
        public static readonly CFString AXSelectedTextRange = (CFString)"AXSelectedTextRange";
        public static readonly CFString AXSubrole = (CFString)"AXSubrole";
        public static readonly CFString AXTitle = (CFString)"AXTitle";
        public static readonly CFString AXValue = (CFString)"AXValue";
        public static readonly CFString AXSelectedChildren = (CFString)"AXSelectedChildren";
        /// <summary>
        /// This names a parameterized attribute, so it is only passed to
        /// AXUIElementCopyParameterizedAttributeValue together with a range parameter, as in
        /// TryGetCaretPosition.
        /// </summary>
        public static readonly CFString AXBoundsForRangeParameterized = (CFString)"AXBoundsForRange";
        public static readonly CFString AXManualAccessibility = (CFString)"AXManualAccessibility";
    }

    /// <summary>
    /// Role names matching the values an element reports for its AXRole attribute.
    /// </summary>
    public class AXRoles
    {
        public static readonly CFString AXMenuBar = (CFString)"AXMenuBar";
        public static readonly CFString AXStaticText = (CFString)"AXStaticText";
        public static readonly CFString AXTextArea = (CFString)"AXTextArea";
        public static readonly CFString AXTextField = (CFString)"AXTextField";
        public static readonly CFString AXTextView = (CFString)"AXTextView";
        public static readonly CFString AXWebArea = (CFString)"AXWebArea";
        public static readonly CFString AXScrollArea = (CFString)"AXScrollArea";
        public static readonly CFString AXStartTextMarker = (CFString)"AXStartTextMarker";
        public static readonly CFString AXGroup = (CFString)"AXGroup";
    }
    

    [DllImport(ApplicationServices, EntryPoint = "AXAPIEnabled")]
    public static extern bool AXAPIEnabled();

    [DllImport(ApplicationServices, EntryPoint = "AXIsProcessTrusted")]
    public static extern bool AXIsProcessTrusted();

    [DllImport(ApplicationServices, EntryPoint = "AXIsProcessTrustedWithOptions")]
    public static extern bool AXIsProcessTrustedWithOptions(IntPtr options);

    [DllImport(ApplicationServices, EntryPoint = "AXUIElementCreateApplication")]
    public static extern IntPtr AXUIElementCreateApplication(int pid);

    [DllImport(ApplicationServices, EntryPoint = "AXUIElementCreateSystemWide")]
    public static extern IntPtr AXUIElementCreateSystemWide();

    /// <summary>
    /// AX functions return an AXError code, declared here as IntPtr, so callers compare ToInt32()
    /// with zero for success. A value written to pointer follows the Core Foundation Copy rule and
    /// must be released by the caller.
    /// </summary>
    [DllImport(ApplicationServices, EntryPoint = "AXUIElementCopyAttributeValue")]
    public static extern IntPtr AXUIElementCopyAttributeValue(IntPtr element, IntPtr attribute, ref IntPtr pointer);

    /// <summary>
    /// Copies at most maxValues entries, starting at index, into a new CFArray written to pointer.
    /// </summary>
    [DllImport(ApplicationServices, EntryPoint = "AXUIElementCopyAttributeValues")]
    public static extern IntPtr AXUIElementCopyAttributeValues(IntPtr element, IntPtr attribute, int index, int maxValues, ref IntPtr pointer);

    [DllImport(ApplicationServices, EntryPoint = "AXUIElementCopyAttributeNames")]
    public static extern IntPtr AXUIElementCopyAttributeNames(IntPtr element, ref IntPtr pointer);

    [DllImport(ApplicationServices, EntryPoint = "AXUIElementSetAttributeValue")]
    public static extern IntPtr AXUIElementSetAttributeValue(IntPtr element, IntPtr attribute, IntPtr value);

    /// <summary>
    /// The AXValueTypes argument must match the struct passed by ref; the created AXValue is owned
    /// by the caller.
    /// </summary>
    [DllImport(ApplicationServices, EntryPoint = "AXValueCreate")]
    public static extern IntPtr AXValueCreate(AXValueTypes valueType, ref bool boolValue);

    [DllImport(ApplicationServices, EntryPoint = "AXValueCreate")]
    public static extern IntPtr AXValueCreate(AXValueTypes valueType, ref CGRect cgRect);

    [DllImport(ApplicationServices, EntryPoint = "AXValueCreate")]
    public static extern IntPtr AXValueCreate(AXValueTypes valueType, ref CFRange cfRange);

    /// <summary>
    /// Fills the ref struct from an AXValue of the given type; callers initialise the struct first
    /// so it holds a defined value if nothing is written.
    /// </summary>
    [DllImport(ApplicationServices, EntryPoint = "AXValueGetValue")]
    public static extern IntPtr AXValueGetValue(IntPtr cfTypePtr, AXValueTypes valueType, ref bool boolValue);

    [DllImport(ApplicationServices, EntryPoint = "AXValueGetValue")]
    public static extern IntPtr AXValueGetValue(IntPtr cfTypePtr, AXValueTypes valueType, ref CGRect cgRect);

    [DllImport(ApplicationServices, EntryPoint = "AXValueGetValue")]
    public static extern IntPtr AXValueGetValue(IntPtr cfTypePtr, AXValueTypes valueType, ref CFRange cfRange);
    
    [DllImport(ApplicationServices, EntryPoint = "AXUIElementCopyParameterizedAttributeValue")]
    public static extern IntPtr
        AXUIElementCopyParameterizedAttributeValue(IntPtr element, IntPtr parameterizedAttribute,
            IntPtr parameter, ref IntPtr result);
    
    /// <summary>
    /// Follows the Get rule: the returned element is borrowed from the array and is not released by
    /// callers.
    /// </summary>
    [DllImport(CoreGraphics, EntryPoint = "CFArrayGetValueAtIndex")]
    public static extern IntPtr CFArrayGetValueAtIndex(IntPtr element, int index);
    
    [DllImport(CoreGraphics, EntryPoint = "CGEventGetIntegerValueField")]
    public static extern long CGEventGetIntegerValueField(IntPtr eventRef, int field);
    
    [DllImport(CoreGraphics, EntryPoint = "CGEventSourceCreate")]
    public static extern IntPtr CGEventSourceCreate(CGEventSourceStateID stateID);
    
    [DllImport(CoreGraphics, EntryPoint = "CGEventCreateKeyboardEvent")]
    public static extern IntPtr CGEventCreateKeyboardEvent(IntPtr source, ushort virtualKey, bool keyDown);
    
    [DllImport(CoreGraphics, EntryPoint = "CGEventPost")]
    public static extern void CGEventPost(CGEventTapLocation tap, IntPtr theEvent);
    
    [DllImport(CoreGraphics, EntryPoint = "CGEventPostToPSN")]
    public static extern void CGEventPostToPSN(IntPtr processSerialNumber, IntPtr theEvent);
    
    [DllImport(CoreGraphics, EntryPoint = "CGEventKeyboardSetUnicodeString")]
    public static extern void CGEventKeyboardSetUnicodeString(IntPtr theEvent, int stringLength, string unicodeString);
    
    [DllImport(CoreGraphics, EntryPoint = "CFRelease")]
    public static extern void CFRelease(IntPtr cf);

    /// <summary>
    /// Releases a CF object got from a Create or Copy function, if there is one
    /// </summary>
    public static void Release(IntPtr cf)
    {
        // CFRelease must not receive a null reference, so zero is skipped; callers can pass the
        // result of a failed copy without checking.
        if (cf != IntPtr.Zero)
            CFRelease(cf);
    }
    
    /// <summary>
    /// Role strings that mark the element the tree walk looks for; while the list is empty no role
    /// matches and the walk covers every element down to maxDepth.
    /// </summary>
    public static List<string> AcceptedElementTypes = new List<string>();
    public static Log _log;
    /// <summary>
    /// Reset by GetUIElementsFromPID and read by every recursive GetUIElementChildren call to stop
    /// descending once a match is seen.
    /// </summary>
    private static bool _targetElementFound = false;

    /// <summary>
    /// Implicit values 0 to 5 follow declaration order and are passed straight to AXValueCreate and
    /// AXValueGetValue, which identify the requested struct by these codes, so reordering changes
    /// the type requested.
    /// </summary>
    public enum AXValueTypes
    {
        IllegalType,
        CGPointType,
        CGSizeType,
        CGRectType,
        CFRangeType,
        AXErrorType
    }
    
    
    /// <summary>
    /// Values are passed directly to CGEventSourceCreate as the source state.
    /// </summary>
    public enum CGEventSourceStateID {
    	PrivateState = -1,
    	CombinedSessionState = 0,
    	HidSystemState = 1
    }

    /// <summary>
    /// Creates the application element for the process, walks it, and releases it in finally even
    /// when the walk throws; exceptions are discarded, and the outcome is recorded only in the
    /// static flag, not returned.
    /// </summary>
    public static void GetUIElementsFromPID(int pid, int maxDepth = 999)
    {
        _targetElementFound = false;
        
        var element = AXUIElementCreateApplication(pid);
            
        try
        {
            GetUIElementChildren(element, maxDepth);
        }
        catch (Exception)
        {
        }
        finally
        {
            Release(element);
        }
    }
    
    
    /// <summary>
    /// maxDepth counts levels including this element: with 3, the parent and its children (called
    /// with 2) recurse, while grandchildren (called with 1) have their role checked and their
    /// children copied but start no further calls.
    /// </summary>
    public static void GetUIElementChildren(IntPtr parentAXUIElementRef, int maxDepth = 999)
    {
        var pointer = IntPtr.Zero;
        // The error code is ignored; if the copy fails, pointer stays zero and the loop below is
        // skipped.
        _ = AXUIElementCopyAttributeValues(parentAXUIElementRef, AXAttributes.AXChildren.Handle, 0, 99999, ref pointer);

        // The role is checked on this element before any child is visited, so a match here stops
        // recursion into all of its children.
        var role = GetStringAttribute(parentAXUIElementRef, AXAttributes.AXRole);
        
        if (AcceptedElementTypes.Contains(role))
        {
            _targetElementFound = true;
        }

        // The managed array is used only for counting and iteration; each child is read from the
        // raw CFArray by index so it stays the borrowed AXUIElementRef handle.
        var rawChildren = NSArray.ArrayFromHandle<NSObject>(pointer);

        if (rawChildren != null)
        {
            var index = 0;

            foreach (var child in rawChildren)
            {
                // Borrowed from the children array, so it is not released here.
                var childElement = CFArrayGetValueAtIndex(pointer, index);
                
                var attributeNamesPtr = IntPtr.Zero;
                _ = AXUIElementCopyAttributeNames(childElement, ref attributeNamesPtr);

                // The flag is rechecked for every child, so after any descendant matches,
                // remaining siblings at every level are skipped rather than visited.
                if (rawChildren.Length > 0 && maxDepth > 1 && !_targetElementFound)
                    GetUIElementChildren(childElement, maxDepth - 1);
                
                Release(attributeNamesPtr);

                index++;
            }
        }

        // Releasing the array ends the lifetime of the borrowed child handles, which are not used
        // after the loop.
        Release(pointer);
    }


    /// <summary>
    /// A new CFString is built on each call; the result stays zero unless the copy writes a value,
    /// and callers must release a nonzero result.
    /// </summary>
    public static IntPtr GetAttributePtr(IntPtr axUIElementPtr, string attributeName)
    {
        var retVal = IntPtr.Zero;

        var attribute = new CFString(attributeName);
        _ = AXUIElementCopyAttributeValue(axUIElementPtr, attribute.Handle, ref retVal);

        return retVal;
    }

    /// <summary>
    /// Returns false when the attribute is missing or its object cannot be read as an NSNumber.
    /// </summary>
    public static bool GetBoolAttribute(IntPtr axUIElementPtr, string attributeName)
    {
        var pointer = GetAttributePtr(axUIElementPtr, attributeName);
        var value = NSValue.ValueFromPointer(pointer);

        if (value is null)
            return false;

        var retVal = false;

        try
        {
            retVal = ((NSNumber)value.NonretainedObjectValue).BoolValue;
        }
        catch
        {
            // ignore
        }

        Release(pointer);
        return retVal;
    }

    /// <summary>
    /// Returns a rect of all zeros when the frame is unavailable, since the rect is pre-set before
    /// AXValueGetValue.
    /// </summary>
    public static CGRect GetFrameAttribute(IntPtr axUIElementPtr)
    {
        var framePtr = GetAttributePtr(axUIElementPtr, AXAttributes.AXFrame);
        var retVal = new CGRect(0, 0, 0, 0);

        AXValueGetValue(framePtr, AXValueTypes.CGRectType, ref retVal);
        Release(framePtr);

        return retVal;
    }

    /// <summary>
    /// Returns a default CFRange (location 0, length 0) when the attribute cannot be read.
    /// </summary>
    public static CFRange GetRangeAttribute(IntPtr axUIElementPtr, string attributeName)
    {
        var rangePtr = GetAttributePtr(axUIElementPtr, attributeName);
        var retVal = new CFRange();

        AXValueGetValue(rangePtr, AXValueTypes.CFRangeType, ref retVal);
        Release(rangePtr);

        return retVal;
    }

    /// <summary>
    /// The object's Description supplies the text; a missing attribute or object gives an empty
    /// string.
    /// </summary>
    public static string GetStringAttribute(IntPtr axUIElementPtr, string attributeName)
    {
        var pointer = GetAttributePtr(axUIElementPtr, attributeName);
        var value = NSValue.ValueFromPointer(pointer);

        if (value is null || value.NonretainedObjectValue is null)
            return string.Empty;

        var retVal = value.NonretainedObjectValue.Description;
        Release(pointer);

        return retVal;
    }

    /// <summary>
    /// When warn is true, the AXTrustedCheckOptionPrompt option lets the system ask the user to
    /// grant accessibility access; the result tells whether the process is already trusted.
    /// </summary>
    public static bool IsProcessTrustedWithOptions(bool warn = true)
    {
        var keys = new NSObject[] { (NSString)"AXTrustedCheckOptionPrompt" };
        var values = new NSObject[] { NSObject.FromObject(warn) };

        var options = NSDictionary.FromObjectsAndKeys(values, keys);

        return AXIsProcessTrustedWithOptions(options.Handle);
    }

    /// <summary>
    /// The NSRange is converted to a CFRange and wrapped in an AXValue of CFRangeType before being
    /// set.
    /// </summary>
    public static void SetRangeAttribute(IntPtr axUIElementPtr, string attributeName, NSRange value)
    {
        var range = new CFRange(value.Location, value.Length);
        var rangePtr = AXValueCreate(AXValueTypes.CFRangeType, ref range);

        AXUIElementSetAttributeValue(axUIElementPtr, new CFString(attributeName).Handle, rangePtr);
    }

    public static void SetStringAttribute(IntPtr axUIElementPtr, string attributeName, string value)
    {
        AXUIElementSetAttributeValue(axUIElementPtr, new CFString(attributeName).Handle, new CFString(value).Handle);
    }

    /// <summary>
    /// Returns CGRect.Empty when the selection cannot be read, the bounds query fails, the bounds
    /// have zero height, or any exception is thrown.
    /// </summary>
    public static CGRect TryGetCaretPosition(IntPtr axUIElementPtr)
    {
        var retVal = CGRect.Empty;

        try
        {
            var rangePtr = IntPtr.Zero;
            _ = AXUIElementCopyAttributeValue(axUIElementPtr, AXAttributes.AXSelectedTextRange.Handle, ref rangePtr);

            var range = new CFRange();
            var rangeParameterPtr = IntPtr.Zero;

            AXValueGetValue(rangePtr, AXValueTypes.CFRangeType, ref range);
            Release(rangePtr);

            // An empty selection has no width to measure, so the character before the caret is
            // used: caret at location 5 with length 0 gives range (4, 1); at location 0 the range
            // (0, 0) is passed unchanged.
            if (range.Length <= 0 && range.Location > 0)
            {
                var newRange = new CFRange(range.Location - 1, 1);
                rangeParameterPtr = AXValueCreate(AXValueTypes.CFRangeType, ref newRange);
            }
            else
            {
                rangeParameterPtr = AXValueCreate(AXValueTypes.CFRangeType, ref range);
            }

            var boundsValuePtr = IntPtr.Zero;
            var result =
                AXUIElementCopyParameterizedAttributeValue(axUIElementPtr,
                    AXAttributes.AXBoundsForRangeParameterized.Handle,
                    rangeParameterPtr, ref boundsValuePtr);
            Release(rangeParameterPtr);

            // Zero is the AX success code; only then does boundsValuePtr hold a value to read and
            // release.
            if (result.ToInt32() == 0)
            {
                AXValueGetValue(boundsValuePtr, AXValueTypes.CGRectType, ref retVal);
                Release(boundsValuePtr);

                // A zero-height rect is treated as no usable position.
                if (retVal.Height == 0)
                    retVal = CGRect.Empty;
            }
        }
        catch (Exception)
        {
        }

        return retVal;
    }
}
