/*
 * Builds sort keys for EXT storage nodes that put folder nodes before other node types and order
 * nodes of the same type by their value. The creator only remembers the node type and wraps each
 * data object in an EXTSortingValue with it. A null value is stored as an empty string, so
 * comparing, hashing and ToString can use it. For equality, dates count as equal when they fall on
 * the same day.
 */
using System;
using LanneTra.NodesLogic;
using LanneTra.NativeWrappers;

namespace LanneTra.Nodes.Storage.EXT
{
    public class EXTSortingValueCreator : ISortingValueCreator
    {
        Type nodeType;

        public EXTSortingValueCreator(Type nodeType)
        {
            this.nodeType = nodeType;
        }

        public IComparable CreateSortingValue(object data)
        {
            return new EXTSortingValue(nodeType, data);
        }

        public class EXTSortingValue : IComparable, IValueKeeper
        {
            Type nodeType;
            private object value;

            internal EXTSortingValue(Type nodeType, object value)
            {
                this.nodeType = nodeType;
                this.value = value;
                if (this.value == null)
                {
                    this.value = "";
                }
            }

            /// <summary>
            /// Throws ArgumentException for anything that is not an EXTSortingValue. For the same
            /// node type, values of the same runtime type compare directly, so 5 comes before 12.
            /// Mixed types fall back to string order: int 12 and string "5" compare as "12" against
            /// "5", so 12 comes first.
            /// </summary>
            public int CompareTo(object obj)
            {
                EXTSortingValue sv = obj as EXTSortingValue;
                if (sv == null)
                {
                    throw new ArgumentException();
                }

                if (nodeType == sv.NodeType)
                {
                    if ((value == null) || (sv.value == null))
                    {
                        throw new ArgumentException();
                    }

                    IComparable ic = value as IComparable;
                    if ((ic != null) && (ic.GetType() == sv.value.GetType()))
                    {
                        return ic.CompareTo(sv.value);
                    }
                    else
                    {
                        return value.ToString().CompareTo(sv.value.ToString());
                    }
                }
                else
                {
                    // For different node types, an EXTFolderNode sorts before any other type, so a
                    // folder against a file gives -1; two different non-folder types give 0.
                    if (nodeType == typeof(EXTFolderNode))
                    {
                        if (sv.NodeType == typeof(EXTFolderNode))
                        {
                            return 0;
                        }
                        return -1;
                    }
                    else if (sv.NodeType == typeof(EXTFolderNode))
                    {
                        return 1;
                    }
                }
                return 0;
            }

            /// <summary>
            /// Null gives false, but any other object that is not an EXTSortingValue throws
            /// ArgumentException instead of returning false.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }

                EXTSortingValue sv = obj as EXTSortingValue;
                if (sv == null)
                {
                    throw new ArgumentException();
                }

                // DateTime and DateTimeCaster values match on calendar date alone, so 09:00 and
                // 17:30 of the same day are equal.
                if ((value is DateTime) && (sv.value is DateTime))
                {
                    return ((DateTime)value).Date.Equals(((DateTime)sv.value).Date);
                }
                if ((value is DateTimeCaster) && (sv.value is DateTimeCaster))
                {
                    return ((DateTimeCaster)value).Value.Date.Equals(((DateTimeCaster)sv.value).Value.Date);
                }

                return value.Equals(sv.value);
            }

            public override int GetHashCode()
            {
                // Dates hash on the day only, matching Equals.
                if (value is DateTime)
                    return ((DateTime)value).Date.GetHashCode();
                if (value is DateTimeCaster)
                    return ((DateTimeCaster)value).Value.Date.GetHashCode();
                return value.GetHashCode();
            }

            public override string ToString()
            {
                return value.ToString();
            }

            public Type NodeType
            {
                get
                {
                    return nodeType;
                }
            }

            public object Value
            {
                get
                {
                    return value;
                }
            }
        }
    }
}
