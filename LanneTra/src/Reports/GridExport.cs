using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LanneTra.Reports
{
    /// <summary>
    /// Writes rows of a grid to a CSV file: a header line with the column names, then one line a
    /// row, the columns in the order of their indices. Values are written as text, quoted.
    /// </summary>
    public class GridExport
    {
        private SortedDictionary<int, string> columnsNames;
        private List<object[]> rows = new List<object[]>();
        private int columnOffset;

        public GridExport(Dictionary<int, string> columnsNames)
        {
            this.columnsNames = new SortedDictionary<int, string>(columnsNames);
        }

        /// <summary>
        /// Added to a column index to find the column's value in a row.
        /// </summary>
        public int ColumnOffset
        {
            get { return columnOffset; }
            set { columnOffset = value; }
        }

        public void AddRow(object[] items)
        {
            rows.Add(items);
        }

        /// <summary>
        /// False when the file cannot be written.
        /// </summary>
        public bool GenerateFile(string path)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(path, false, Encoding.UTF8))
                {
                    writer.WriteLine(Line(new List<string>(columnsNames.Values)));
                    foreach (object[] items in rows)
                    {
                        List<string> values = new List<string>();
                        foreach (int index in columnsNames.Keys)
                        {
                            int i = index + columnOffset;
                            values.Add(i >= 0 && i < items.Length && items[i] != null ? items[i].ToString() : "");
                        }
                        writer.WriteLine(Line(values));
                    }
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static string Line(List<string> values)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < values.Count; i++)
            {
                if (i > 0)
                    sb.Append(',');
                sb.Append('"').Append(values[i].Replace("\"", "\"\"")).Append('"');
            }
            return sb.ToString();
        }
    }
}
