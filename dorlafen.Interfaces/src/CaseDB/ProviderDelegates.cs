using System;

namespace dorlafen.Interfaces.CaseDB
{
    /// <summary>
    /// Receives an error that a provider met while it worked on its own.
    /// </summary>
    public delegate void ProcessExceptionDelegate(Exception ex);

    /// <summary>
    /// Reports how far a NIST import has read; clearing _continue stops it.
    /// </summary>
    public delegate void NISTProgressDelegate(long pos, long fileSize, ref bool _continue);

    /// <summary>
    /// Reports a line of a NIST file that could not be imported.
    /// </summary>
    public delegate void NISTErrorDelegate(string errorMessage);
}
