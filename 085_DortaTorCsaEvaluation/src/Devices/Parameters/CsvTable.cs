/*
 * Parses comma-separated text once, in the constructor, into one header line and a list of rows.
 * It then hands out cells converted to a requested type, found either by a header name (matched
 * without regard to case) or by column position.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.VisualBasic.FileIO;

namespace DortaTor.Csa.Evaluation.Devices.Parameters
{
    /// <summary>
    /// The comma separated text of a <see cref="CsvParameter"/> read as a table: the first line holds the column
    /// headers, the others the rows.
    /// </summary>
    public class CsvTable
    {
        private readonly string[] headers;
        private readonly List<string[]> rows = new List<string[]>();

        public CsvTable(string csvData)
        {
            using (var parser = new TextFieldParser(new StringReader(csvData ?? string.Empty)))
            {
                parser.SetDelimiters(",");
                parser.TextFieldType = FieldType.Delimited;
                // Null or empty text gives no headers and no rows, so any lookup by name then
                // throws KeyNotFoundException.
                this.headers = parser.EndOfData ? new string[0] : parser.ReadFields();
                while (!parser.EndOfData)
                {
                    this.rows.Add(parser.ReadFields());
                }
            }
        }

        public IEnumerable<string> ColumnsHeaders => this.headers;

        public int RowCount => this.rows.Count;

        public T GetCellData<T>(string columnHeader, int rowIndex)
        {
            // When headers repeat, FindIndex returns the first match, so later columns with the
            // same name can only be reached by number.
            var column = Array.FindIndex(this.headers, h => string.Equals(h, columnHeader, StringComparison.OrdinalIgnoreCase));
            if (column < 0)
            {
                throw new KeyNotFoundException("No column " + columnHeader);
            }

            return Convert<T>(this.rows[rowIndex][column]);
        }

        public IEnumerable<T> GetColumnDataByNumber<T>(int columnIndex) => this.rows.Select(r => Convert<T>(r[columnIndex])).ToList();

        /// <summary>
        /// ChangeType with the invariant culture reads "1.5" as 1.5 on any machine locale, and it
        /// throws on text that does not convert.
        /// </summary>
        private static T Convert<T>(string text) => (T)System.Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
    }
}
