/*
 * A generic form of the folder-first sort key, with the folder node type given as FolderNodeType.
 * The creator pairs each data object with the node type it was built for. Values of FolderNodeType
 * sort before other types. Values of the same type compare by value, or by string when their
 * runtime types differ. Dates are equal when they fall on the same day, and a null value is kept
 * as an empty string.
 */
using System;
using LanneTra.NodesLogic;

namespace LanneTra.Nodes.Storage
{
    public class GenSortingValueCreator<FolderNodeType> : ISortingValueCreator where FolderNodeType: StorageFolderNode
    {
        Type nodeType;
		public GenSortingValueCreator(Type nodeType)
        {
            this.nodeType = nodeType;
        }

        public IComparable CreateSortingValue(object data)
        {
            return new GenSortingValue<FolderNodeType>(nodeType, data);
        }
    }

	public class GenSortingValue<FolderNodeType> : IComparable, IValueKeeper where FolderNodeType: StorageFolderNode
	{
		Type nodeType;
		private object value;
		
		internal GenSortingValue(Type nodeType, object value)
		{
			this.nodeType = nodeType;
			this.value = value;
			if (this.value == null)
			{
				this.value = "";
			}
		}

		public int CompareTo(object obj)
		{
			GenSortingValue<FolderNodeType> sv = obj as GenSortingValue<FolderNodeType>;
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
				// typeof(FolderNodeType) is the exact type; because types are compared with ==, a
				// subclass of the folder type counts as a non-folder here.
				if (nodeType == typeof(FolderNodeType))
				{
					if (sv.NodeType == typeof(FolderNodeType))
					{
						return 0;
					}
					return -1;
				}
				else if (sv.NodeType == typeof(FolderNodeType))
				{
					return 1;
				}
			}
			// Two different node types that are not folders compare as 0, so the sort decides
			// their relative order.
			return 0;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			// Any non-null argument of another type throws ArgumentException, including a
			// GenSortingValue with a different FolderNodeType.
			GenSortingValue<FolderNodeType> sv = obj as GenSortingValue<FolderNodeType>;
			if (sv == null)
			{
				throw new ArgumentException();
			}

			if ((value is DateTime) && (sv.value is DateTime))
			{
				return ((DateTime)value).Date.Equals(((DateTime)sv.value).Date);
			}
			if ((value is LanneTra.NativeWrappers.DateTimeCaster) && (sv.value is LanneTra.NativeWrappers.DateTimeCaster))
			{
				return ((LanneTra.NativeWrappers.DateTimeCaster)value).Value.Date.Equals(((LanneTra.NativeWrappers.DateTimeCaster)sv.value).Value.Date);
			}

			return value.Equals(sv.value);
		}

		public override int GetHashCode()
		{
			// Dates hash on the day only, matching Equals.
			if (value is DateTime)
				return ((DateTime)value).Date.GetHashCode();
			if (value is LanneTra.NativeWrappers.DateTimeCaster)
				return ((LanneTra.NativeWrappers.DateTimeCaster)value).Value.Date.GetHashCode();
			return value.GetHashCode();
		}

		public override String ToString()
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

		public Object Value
		{
			get
			{
				return value;
			}
		}

	}
}
