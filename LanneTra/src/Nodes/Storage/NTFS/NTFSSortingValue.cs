/*
 * Builds sort keys for NTFS tree nodes. The creator stamps each raw datum with one fixed node type
 * and wraps it in an NTFSSortingValue. Keys of the same node type are ordered by their data: the
 * data's IComparable is used when both data share a runtime type, and their string forms are used
 * otherwise. Keys of different node types rank attribute nodes first, then folders, then every
 * other type. Equality and hashing treat DateTime and DateTimeCaster data by calendar day only.
 */
using System;
using LanneTra.NativeWrappers;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage.NTFS
{
    /// <summary>
    /// Sorting value creator
    /// </summary>
    public class NTFSSoringValueCreator : ISortingValueCreator
    {
        /// <summary>
        /// Copied onto each value this creator makes; it picks the rank used by
        /// NTFSSortingValue.CompareTo.
        /// </summary>
        Type nodeType;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nodeType">type of sorted nodes: folder or file</param>
        public NTFSSoringValueCreator(Type nodeType)
        {
            this.nodeType = nodeType;
        }

        #region ISortingType Members

        /// <summary>
        /// ISortingType.CreateSortingValue
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public IComparable CreateSortingValue(object data)
        {
            return new NTFSSortingValue(nodeType, data);
        }

        #endregion
    }

    /// <summary>
    /// Sorting value
    /// </summary>
    public class NTFSSortingValue : IComparable, IValueKeeper
    {
        Type nodeType;
        object value;

        internal NTFSSortingValue(Type nodeType, object value)
        {
            this.nodeType = nodeType;
            this.value = value;

            // Null data become an empty string, so CompareTo, Equals, GetHashCode and ToString can
            // call methods on value without a null check.
            if (this.value == null)
            {
                this.value = "";
            }
        }

        #region IComparable Members

        /// <summary>
        /// IComparable.CompareTo
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            // Only another NTFSSortingValue is comparable; anything else, null included, raises
            // ArgumentException.
            NTFSSortingValue val = obj as NTFSSortingValue;
            if (val == null)
            {
                throw new ArgumentException();
            }

            if (this.nodeType == val.NodeType)
            {
                if (this.value == null || val.value == null)
                {
                    throw new ArgumentException();
                }
                // Typed comparison is used only when runtime types match; otherwise the ToString
                // forms decide. For example, an int 9 against a long 10 compares "9" with "10" and
                // puts 10 first.
                if (this.value is IComparable && this.value.GetType() == val.value.GetType())
                {
                    return ((IComparable)this.value).CompareTo(val.value);
                }
                else
                {
                    return this.value.ToString().CompareTo(val.value.ToString());
                }
            }
            else if (this.nodeType == typeof(NTFSAttributeNode))
            {
                if (val.NodeType == typeof(NTFSAttributeNode))
                {
                    return 0;
                }
                else if (val.NodeType == typeof(NTFSFolderNode))
                {
                    // Ranks run attribute < folder < other, and the returned magnitude is the rank
                    // distance. An attribute against a folder gives -1, and against a node of any
                    // third type gives -2.
                    return -1;
                }
                else
                {
                    return -2;
                }
            }
            else if (this.nodeType == typeof(NTFSFolderNode))
            {
                if (val.NodeType == typeof(NTFSAttributeNode))
                {
                    return 1;
                }
                else if (val.NodeType == typeof(NTFSFolderNode))
                {
                    return 0;
                }
                else
                {
                    // A folder against a node that is neither an attribute nor a folder comes
                    // first.
                    return -1;
                }
            }
            else
            {
                // Remaining node types rank last: 2 after an attribute key, 1 after a folder key,
                // and 0 against another type of the same rank.
                if (val.NodeType == typeof(NTFSAttributeNode))
                {
                    return 2;
                }
                else if (val.NodeType == typeof(NTFSFolderNode))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }

        #endregion

        /// <summary>
        /// Object.Equals
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // Null is unequal; a non-null object of another type throws ArgumentException rather
            // than returning false.
            if (obj == null)
            {
                return false;
            }

            NTFSSortingValue soringValue = obj as NTFSSortingValue;
            if (soringValue == null)
            {
                throw new ArgumentException();
            }

            // DateTime data are equal by day, so 09:00 and 23:59 on the same date match, while
            // CompareTo still orders them by time.
            if (value is DateTime && soringValue.value is DateTime)
            {
                return ((DateTime)value).Date.Equals(((DateTime)soringValue.value).Date);
            }

            // DateTimeCaster data are compared the same way, through the Date of their Value.
            if (value is DateTimeCaster && soringValue.value is DateTimeCaster)
            {
                return ((DateTimeCaster)value).Value.Date.Equals(((DateTimeCaster)soringValue.value).Value.Date);
            }

            // Other data use their own Equals; the node type is ignored.
            return value.Equals(soringValue.value);
        }

        /// <summary>
        /// Object.GetHashCode()
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // Dates hash on the day only, matching Equals.
            if (value is DateTime)
            {
                return ((DateTime)value).Date.GetHashCode();
            }

            // Day-only hashing mirrors Equals, keeping equal keys in the same bucket.
            if (value is DateTimeCaster)
            {
                return ((DateTimeCaster)value).Value.Date.GetHashCode();
            }

            return value.GetHashCode();
        }

        /// <summary>
        /// Object.ToString
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return value.ToString();
        }

        #region IValueKeeper Members

        /// <summary>
        /// IValueKeeper.NodeType
        /// </summary>
        public Type NodeType
        {
            get { return this.nodeType; }
        }

        /// <summary>
        /// IValueKeeper.Value
        /// </summary>
        public object Value
        {
            get { return this.value; }
        }

        #endregion
    }
}
