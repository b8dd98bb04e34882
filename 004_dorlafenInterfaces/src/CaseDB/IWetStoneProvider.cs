using System;

namespace dorlafen.Interfaces.CaseDB
{
    /// <summary>
    /// A hash database that view records and hash nodes read from.
    /// </summary>
    public interface IWetStoneProvider : IDisposable
    {
    }
}
