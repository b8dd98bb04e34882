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
    /// AttachOnly is pinned to 0; the others follow as EML = 1 through MHT = 5. Xml, Pff and Txt
    /// are formats the export wizard's pages know; no export plugin of the engine writes them, so
    /// ExportHelper refuses them.
    /// </summary>
    public enum ExportOutputFormat: int
    {
        AttachOnly  = 0,

        EML,
        EMX,
        MSG,
        PST,
        MHT,

        Xml,
        Pff,
        Txt,
        // the search wizard's formats that cannot be opened in the program
        COMMA_DELIMETED,
        HTML
    }
}
