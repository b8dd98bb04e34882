using System;

namespace LanneTra.NativeWrappers
{
    /// <summary>
    /// Occurs when service is missing.
    /// </summary>
    public class AgentIsMissingException : System.Exception
    {
        /// <summary>
        /// Creates the exception
        /// </summary>
        /// <param name="message">exception message</param>
        public AgentIsMissingException(string message)
            : base(message)
        {
        }
        /// <summary>
        /// Creates the exception
        /// </summary>
        /// <param name="message">exception message</param>
        /// <param name="inner">Inner exception object</param>
        public AgentIsMissingException( string message, System.Exception inner )
            : base( message, inner )
        {
        }
    }
}
