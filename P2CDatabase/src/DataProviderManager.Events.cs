/*
 * Passes processing exceptions, import progress and error messages on to subscribers; each raiser
 * does nothing when no handler is attached.
 */
using System;

using dorlafen.Interfaces.CaseDB;


namespace P2CDatabase
{
    public partial class DataProviderManager
    {
        public event ProcessExceptionDelegate ProcessException;
        public event NISTProgressDelegate NISTProgress;
        public event NISTErrorDelegate NISTError;

        partial void RaiseProcessException(Exception ex)
        {
            // The event is copied to a local before the null check, so a handler removed on
            // another thread in between cannot make the call fail.
            ProcessExceptionDelegate handler = ProcessException;
            if (handler != null)
            {
                handler(ex);
            }
        }

        partial void RaiseNISTProgress(long pos, long fileSize, ref bool _continue)
        {
            NISTProgressDelegate handler = NISTProgress;
            if (handler != null)
            {
                // A handler can change _continue through the reference; with no subscriber it
                // keeps the caller's value.
                handler(pos, fileSize, ref _continue);
            }
        }

        partial void RaiseNISTError(string errorMessage)
        {
            NISTErrorDelegate handler = NISTError;
            if (handler != null)
            {
                handler(errorMessage);
            }
        }
    }
}
