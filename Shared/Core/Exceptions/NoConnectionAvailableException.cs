using System;

namespace Jalmebex.PhonoWriter.Core.Exceptions
{
    /// <summary>
    /// Thrown when a remote service is not configured or can't be reached.
    /// </summary>
    public class NoConnectionAvailableException : Exception
    {
        public NoConnectionAvailableException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }
}
