using LanneTra.Sessions;
using LanneTra.Utils;
using LanneTra.Nodes.Storage;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Types;
using LanneTra.Nodes.Storage.NEMX;
using LanneTra.NativeWrappers;
using SessionsWrapper;
using LanneTra.Tasks.Helpers;
using UtilsLib.Generic;
using LanneTra.PluginContexts;
using dorlafen.Interfaces;

namespace LanneTra.Tasks.Helpers
{
    /// <summary>
    /// AttachOnly is pinned to 0; the others follow as EML = 1 through MHT = 5.
    /// </summary>
    public enum ExportOutputFormat: int
    {
        AttachOnly  = 0,

        EML,
        EMX,
        MSG,
        PST,
        MHT
    }
}
