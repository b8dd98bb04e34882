using System;
using SessionsWrapper;
using LanneTra.Utils;
using LanneTra.NativeWrappers;
using UtilsLib.Generic;
using LanneTra.PluginContexts;
using dorlafen.Interfaces;

namespace LanneTra.Tasks.Helpers
{
    public delegate void ErrorDelegate(Exception ex);

    public delegate void AcquisitionDelegate(string url, string path);

    /// <summary>
    /// Markers in an acquisition stream. A folder opens with acBeginFolder and closes with
    /// acEndFolder; each stream is read as begin, one or more blocks, then end.
    /// </summary>
    public enum AcquisitionMarker: int
    {
        acBeginFolder = 0,
        acBeginStreamAcquiring,
        acAddStreamBlock,
        acEndStreamAcquiring,
        acEndFolder
    }
}
