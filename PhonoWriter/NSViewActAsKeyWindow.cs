/*
 * A view that never takes focus or a first click, and on mouse down cancels the window reordering
 * AppKit would otherwise perform, so clicking it leaves the window order unchanged.
 */
using AppKit;
using Foundation;
using System;

namespace Jalmebex.PhonoWriter.Mac
{
    [Register("NSViewFirstMouse")]
    public class NSViewFirstMouse : NSView
    {
        #region Constructors
        
        public NSViewFirstMouse (IntPtr handle) : base (handle)
        {
        }
        #endregion

        public override bool AcceptsFirstMouse(NSEvent theEvent)
        {
            return false;
        }

        public override bool BecomeFirstResponder()
        {
            return false;
        }

        public override bool AcceptsFirstResponder()
        {
            return false;
        }

        /// <summary>
        /// Returning true delays ordering until MouseDown, where PreventWindowOrdering cancels it;
        /// base MouseDown is not called, so the event is not passed on.
        /// </summary>
        public override bool ShouldDelayWindowOrderingForEvent(NSEvent theEvent)
        {
            return true;
        }

        public override void MouseDown(NSEvent theEvent)
        {
            NSApplication.SharedApplication.PreventWindowOrdering();
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
