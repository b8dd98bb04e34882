/*
 * String constants only, with no behaviour. The first four name property fields by key, and the
 * Attr_ group, per its region, keys a PropertyBag when a NodeView is created.
 */
using System;
using LanneTra.NodesLogic;
using LanneTra.Nodes.Types;
using LanneTra.Resources;
using LanneTra.Tasks;

namespace LanneTra.Nodes.Storage.OLEStorage
{
    public class Names
    {
        public const string PropertyName = "property_name";
        public const string PropertyId = "property_id";
        public const string PropertyVarType = "property_var_type";
        public const string PropertyStrValue = "property_string_value";

        #region String keys for PropertyBag (for creating NodeView)
        /// <summary>
        /// Unlike the first group, each of these values equals its constant name without the Attr_
        /// prefix.
        /// </summary>
        public const string Attr_PropertySetFMTID = "PropertySetFMTID";
        public const string Attr_PropertySetName = "PropertySetName";
        public const string Attr_PropertyName = "PropertyName";
        public const string Attr_PropertyVarType = "PropertyVarType";
        #endregion
    }
}
