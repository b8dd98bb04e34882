/*
 * Exception type that only passes a message and inner exception to Exception.
 */
using System;

namespace dorlafen.Interfaces.CaseDB
{
    public class DiscEmptyException : Exception
    {
        public DiscEmptyException(String message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
