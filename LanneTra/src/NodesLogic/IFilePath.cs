using UtilsLib.Generic;
using dorlafen.Interfaces;
using dorlafen.Interfaces.CaseDB;
using LanneTra.NodesLogic;

namespace LanneTra.NodesLogic
{
    /// <summary>
    /// IsFile tells whether FilePath names a file rather than a folder.
    /// </summary>
    public interface IFilePath
    {
        string FilePath { get; }

        bool   IsFile { get; }
    }
}
