/*
 * Lists the kinds of mount source. The int values follow declaration order, so inserting a member
 * shifts the values of those after it.
 */
using UtilsLib.Generic;
using LanneTra.Utils;
using System.Security;
using UtilsLib.PropertyUtils;
using LanneTra.NodesLogic;
using LanneTra.Model;
using LanneTra.NativeWrappers;
using LanneTra.Nodes.Types;

namespace LanneTra.Nodes.Storage
{
    /// <summary>
    /// Positional from FilePath = 0.
    /// </summary>
    public enum MountSourceType: int
    {
        FilePath,
        DrivePath,
        FolderDrive,
        FolderStandAlone
    }
}
