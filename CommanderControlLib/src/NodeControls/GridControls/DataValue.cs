using System;

namespace CommanderControlLib.NodeControls.GridControls
{
    /// <summary>
    /// The value of one grid cell together with the grid item of its row. Rows sort by the values,
    /// and the cell shows the value's text.
    /// </summary>
    public class DataValue : IComparable, IDisposable
    {
        protected BaseGridItem gridItem;
        protected object data;

        public DataValue(BaseGridItem gridItem, object data)
        {
            this.gridItem = gridItem;
            this.data = data;
        }

        public BaseGridItem GridItem
        {
            get { return gridItem; }
        }

        public object Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Values of the same type compare by themselves, others by their text; an empty value
        /// sorts first.
        /// </summary>
        public int CompareTo(object obj)
        {
            DataValue other = obj as DataValue;
            object otherData = other != null ? other.data : obj;
            if (data == null || otherData == null)
                return (data == null ? 0 : 1) - (otherData == null ? 0 : 1);
            IComparable comparable = data as IComparable;
            if (comparable != null && data.GetType() == otherData.GetType())
                return comparable.CompareTo(otherData);
            return string.Compare(ToString(), other != null ? other.ToString() : otherData.ToString(), StringComparison.CurrentCulture);
        }

        public override string ToString()
        {
            return data == null ? "" : data.ToString();
        }

        /// <summary>
        /// Drops the links to the row and its value.
        /// </summary>
        public virtual void Dispose()
        {
            gridItem = null;
            data = null;
        }
    }
}
