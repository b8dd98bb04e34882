using System;

using UtilsLib;
using LanneTra.NativeWrappers;
using SessionsWrapper;

using dorlafen.Interfaces;
using System.Security.AccessControl;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Storage;
using LanneTra.Utils;
using UtilsLib.PropertyUtils;
using LanneTra.Nodes;
using LanneTra.Sessions;
using UtilsLib.Generic;
using dorlafen.Interfaces.CaseDB;

namespace LanneTra.PluginContexts
{
    /// <summary>
    /// Context for a plugin call: the URL being processed, the user context and the native handle
    /// Self.
    /// </summary>
    public interface IContext
    {
        string URL{get;}

        UserContext UserContext{get;}

        IntPtr Self{get;}

        bool PassiveMode {get;}
    }
}
