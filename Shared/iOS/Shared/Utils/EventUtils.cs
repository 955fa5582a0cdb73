/*
 * Removes every handler from a plain or generic EventHandler field passed by ref, then sets the
 * field to null so the caller's field has no subscribers; a null field is left untouched.
 */
using System;

namespace Jalmebex.PhonoWriter.iOS.Shared.Utils
{
    public static class EventUtils
    {
        public static void UnregisterAllEvents(ref EventHandler eventHandler)
        {
            if (eventHandler == null) return;

            // GetInvocationList returns a copied array, so removing handlers from the delegate
            // inside this loop is allowed.
            foreach (var del in eventHandler.GetInvocationList())
            {
                eventHandler -= del as EventHandler;
            }

            eventHandler = null;
        }

        public static void UnregisterAllEvents<T>(ref EventHandler<T> eventHandler)
        {
            if (eventHandler == null) return;

            foreach (var del in eventHandler.GetInvocationList())
            {
                eventHandler -= del as EventHandler<T>;
            }

            eventHandler = null;
        }
    }
}
