// Stand-in for Elegant.Grid's cell styles: only what the code calls. Styles are looked up by their type, first on
// the column, then on the grid.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Elegant.Grid
{
    /// <summary>
    /// Base of all styles. A cell can be edited only while every style that applies to it allows it.
    /// </summary>
    public class CellStyle
    {
        private bool allowEdit = true;

        public bool AllowEdit
        {
            get { return allowEdit; }
            set { allowEdit = value; }
        }
    }

    /// <summary>
    /// Colours, font and alignment of a text cell, and the viewer that draws it instead of its text.
    /// Empty colours and a null font leave the grid's own look.
    /// </summary>
    public class TextCellStyle : CellStyle
    {
        public Color TextColor { get; set; }
        public Color HoveredTextColor { get; set; }
        public Color SelectedTextColor { get; set; }
        public Color SelectedHoveredTextColor { get; set; }
        public Color BackgroundColor { get; set; }
        public Color HoveredBackgroundColor { get; set; }
        public Font TextFont { get; set; }
        public StringTrimming TextTrimming { get; set; }
        public ContentAlignment TextAlignment { get; set; }
        /// <summary>
        /// An ICellContentViewer type; when set, an instance of it paints the cell.
        /// </summary>
        public Type CustomContentViewerType { get; set; }

        internal TextCellStyle Clone()
        {
            return (TextCellStyle)MemberwiseClone();
        }

        internal void ApplyTo(DataGridViewCellStyle style)
        {
            if (!TextColor.IsEmpty)
                style.ForeColor = TextColor;
            if (!SelectedTextColor.IsEmpty)
                style.SelectionForeColor = SelectedTextColor;
            if (!BackgroundColor.IsEmpty)
                style.BackColor = BackgroundColor;
            if (TextFont != null)
                style.Font = TextFont;
            if (TextAlignment != 0)
                style.Alignment = (DataGridViewContentAlignment)TextAlignment;
            style.WrapMode = DataGridViewTriState.False;
        }

        internal virtual string FormatValue(object value)
        {
            return value == null ? "" : value.ToString();
        }
    }

    /// <summary>
    /// Style of a drop-down cell.
    /// </summary>
    public class ComboBoxCellStyle : TextCellStyle
    {
        public ComboBoxStyle DropDownStyle { get; set; }
    }

    /// <summary>
    /// Style of a date cell: dates are shown in the Format given, CustomFormat for DateTimePickerFormat.Custom.
    /// </summary>
    public class DateTimeCellStyle : TextCellStyle
    {
        private DateTimePickerFormat format = DateTimePickerFormat.Long;

        public Font CalendarFont { get; set; }
        public string CustomFormat { get; set; }

        public DateTimePickerFormat Format
        {
            get { return format; }
            set { format = value; }
        }

        internal override string FormatValue(object value)
        {
            if (!(value is DateTime))
                return base.FormatValue(value);
            string pattern = format == DateTimePickerFormat.Custom ? CustomFormat :
                format == DateTimePickerFormat.Short ? "d" : format == DateTimePickerFormat.Time ? "T" : "D";
            return ((DateTime)value).ToString(pattern);
        }
    }

    /// <summary>
    /// Style of a column header; CustomContentViewerType draws the header.
    /// </summary>
    public class ColumnHeaderCellStyle : TextCellStyle
    {
    }

    /// <summary>
    /// Drop-down kinds; the list cannot be typed into.
    /// </summary>
    public enum ComboBoxStyle
    {
        DropDownList
    }

    /// <summary>
    /// Styles keyed by their type; adding a style replaces the one of the same type.
    /// </summary>
    public class CellStyleCollection
    {
        private readonly Dictionary<Type, CellStyle> styles = new Dictionary<Type, CellStyle>();

        public CellStyle this[Type type]
        {
            get
            {
                CellStyle style;
                styles.TryGetValue(type, out style);
                return style;
            }
        }

        public void Add(CellStyle style)
        {
            styles[style.GetType()] = style;
        }

        public void AddRange(CellStyle[] styles)
        {
            foreach (CellStyle style in styles)
                Add(style);
        }
    }
}
