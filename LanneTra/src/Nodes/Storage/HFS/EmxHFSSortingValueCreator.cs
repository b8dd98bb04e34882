/*
 * Supplies sort keys for HFS node lists. The creator stamps each value with the node type it was
 * built for. HFSSortingValue orders first by that type, putting HFSPlusFolderNode values before
 * any other type. Two values of the same type compare by their wrapped data. Equality and hash
 * codes treat dates by calendar day only.
 */
namespace LanneTra.Nodes.Storage.HFS
{
    using System;

    using UtilsLib.Utills;

    using LanneTra.NodesLogic;
    using LanneTra.NativeWrappers;

    /// <summary>
    /// Creates sorting values for HFS nodes.
    /// </summary>
    public class HFSSortingValueCreator: ISortingValueCreator
    {
        private Type nodeType;
        
        public HFSSortingValueCreator(Type nodeType)
        {
            this.nodeType = nodeType;
        }

        /// <summary>
        /// Sorting values must implement ISortingValue interface
        /// </summary>
        /// <param name="data">data uses to create sorting value</param>
        public IComparable CreateSortingValue(object data)
        {
            // Each sorting value carries the node type given to this creator.
            return new HFSSortingValue(nodeType, data);
        }
    }

	/// <summary>
	/// Sorting value of an HFS node.
	/// </summary>
	public class HFSSortingValue: IComparable, IValueKeeper
	{
        private Type nodeType;
        private object value;
        
		/// <summary>
		/// Forcible disallowed to instantiate this class
		/// </summary>
		internal HFSSortingValue(Type nodeType, object value)
		{
            this.nodeType = nodeType;
            this.value = value;
            
            // Null data is stored as "", so later comparisons and ToString always have an object.
            if (this.value == null)
            {
                this.value = "";
            }
		}
        
        ///<summary>IComparable method implemantation</summary>   
		public int CompareTo(object obj)
		{
            // Comparing with null or with any other type raises ArgumentException.
            HFSSortingValue sortingValue = obj as HFSSortingValue;
            if (sortingValue == null)
            {
                throw new ArgumentException();
            }
            
            // only folders has differ sorting behavior
            if (this.nodeType == sortingValue.NodeType)
            {
                if (this.value == null || sortingValue.value == null)
                {
                    throw new ArgumentException();
                }

                // When both sides have the same runtime type, that type's own ordering is used, so
                // numbers and dates sort by value.
                IComparable comparable = this.value as IComparable;
                
                // only compare using standard comparer when types are identic
                if (comparable != null && comparable.GetType() == sortingValue.value.GetType())
                {
                    return comparable.CompareTo(sortingValue.value);
                }
                else
                {
                    // Otherwise both sides compare as text: 10 against "9" compares "10" with "9",
                    // so 10 sorts first.
                    return this.value.ToString().CompareTo(sortingValue.value.ToString());
                }
            }
            else if (this.nodeType == typeof(HFSPlusFolderNode))
            {
                if (sortingValue.NodeType == typeof(HFSPlusFolderNode))
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // A non-folder sorts after a folder, and two different non-folder types count as
                // equal.
                if (sortingValue.NodeType == typeof(HFSPlusFolderNode))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
		}


        public override bool Equals(object obj)
        {
            // Null gives false, but a non-null object of another type raises ArgumentException.
            if (obj == null)
            {
                return false;
            }
            
            HFSSortingValue sortingValue = obj as HFSSortingValue;
            if (sortingValue == null)
            {
                throw new ArgumentException();
            }

            // Dates are equal when they fall on the same day, so 10:00 and 18:30 on one day are
            // Equal.
            if (this.value is DateTime && sortingValue.value is DateTime)
            {
                DateTime dt1 = (DateTime)this.value;
                DateTime d1 = dt1.Date;
                DateTime dt2 = (DateTime)sortingValue.value;
                return d1.Equals(dt2.Date);
            }

            // DateTimeCaster values are compared the same way, by the Date of their Value.
            if (this.value is DateTimeCaster && sortingValue.value is DateTimeCaster)
            {
                DateTime dt1 = ((DateTimeCaster)this.value).Value;
                DateTime d1 = dt1.Date;

                return d1.Equals(((DateTimeCaster)sortingValue.value).Value.Date);
            }

            return this.value.Equals(sortingValue.value);
        }


        /// <summary>
        /// Dates hash on the day only, so two DateTimes on the same day but at different times are
        /// Equal and give the same hash code.
        /// </summary>
        public override int GetHashCode()
        {
            if (this.value is DateTime)
                return ((DateTime)this.value).Date.GetHashCode();
            if (this.value is DateTimeCaster)
                return ((DateTimeCaster)this.value).Value.Date.GetHashCode();
            return this.value.GetHashCode();
        }


        public override string ToString()
        {
            return this.value.ToString();
        }
        
        public Type NodeType
        {
            get { return this.nodeType; }
        }

        /// <summary>
        /// Null input data reads back here as "".
        /// </summary>
        public object Value
        {
            get { return this.value; }
        }
	}
    
}
