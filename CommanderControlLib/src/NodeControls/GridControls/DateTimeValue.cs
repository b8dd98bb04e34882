using System;

namespace CommanderControlLib.NodeControls.GridControls
{
    /// <summary>
    /// A date cell, shown in the configured date and time format; any other value shows as it is.
    /// </summary>
    public class DateTimeValue : DataValue
    {
        public DateTimeValue(BaseGridItem gridItem, object data)
            : base(gridItem, data)
        {
        }

        public override string ToString()
        {
            if (data is DateTime)
                return ((DateTime)data).ToString(Common.Config.DateTimeFormat);
            return base.ToString();
        }
    }
}
