/*
 * Reads a delimited text file into a DataTable, either with generated column names or with the
 * first line as the header, and filters a table by a condition expression. The shorter overloads
 * fill in a tab delimiter and the prefix "c" and then delegate to the full versions. Each read
 * loads and splits all lines before building columns and rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace TextToDataTable
{
    public class ConvertToTable
    {
        //Convert file data to DataTable with tab delimiter
        public DataTable convertToDataTable(string filePath)
        {
            char[] delimiter = { '\t' };
            return convertToDataTable(filePath, delimiter);
        }

        //Convert file data to DataTable with given delimiter character
        public DataTable convertToDataTable(string filePath, char[] delimiter)
        {
            string colPrefix = "c";
            return convertToDataTable(filePath, delimiter, colPrefix);
        }

        //Convert file data to DataTable with given delimiter character and column prefix
        public DataTable convertToDataTable(string filePath, char[] delimiter, string colPrefix)
        {
            DataTable dataTable = new DataTable();

            if (filePath == null) throw new ArgumentNullException("File path is empty!");
            try
            {
                // Each line is split on any of the delimiter characters; adjacent delimiters yield
                // empty fields, which still count as columns.
                string[][] lines = File.ReadLines(filePath).Select(element => element.Split(delimiter)).ToArray();

                // The column count is the field count of the longest line. An empty file has no
                // lines, so Max throws InvalidOperationException, which the IOException handler
                // does not catch.
                for (int i = 0; i < lines.Select(l => l.Count()).Max(); i++)
                {
                    // With prefix "c" and a longest line of 3 fields, the columns are c0, c1 and
                    // c2.
                    DataColumn col = new DataColumn(colPrefix + i);
                    dataTable.Columns.Add(col);
                }
                foreach (string[] line in lines)
                {
                    DataRow row = dataTable.NewRow();
                    // A line with fewer fields than there are columns leaves the remaining columns
                    // unset.
                    row.ItemArray = line;
                    dataTable.Rows.Add(row);
                }
            }
            catch (IOException)
            {
                // Rethrows I/O failures unchanged, keeping their stack trace.
                throw;
            }
            return dataTable;
        }

        //Convert file data into data table with first line as column-name
        public DataTable convertToDataTableWithColName(string filePath, char[] delimiter)
        {
            string[] colNames;
            return convertToDataTableWithColName(filePath, delimiter, out colNames);
        }

        //Convert file data into data table with first line as column-name out string[] colNames - column names
        public DataTable convertToDataTableWithColName(string filePath, char[] delimiter, out string[] colNames)
        {
            DataTable dataTable = new DataTable();

            if (filePath == null) throw new ArgumentNullException("File path is empty!");
            try
            {
                string[][] lines = File.ReadLines(filePath).Select(element => element.Split(delimiter)).ToArray();

                int maxColCount = lines.Select(l => l.Count()).Max();
                string colName = null;
                List<string> colNameList = new List<string>();

                for (int i = 0; i < maxColCount; i++)
                {
                    // Columns come only from the header line, so extra fields get no column, and a
                    // data line longer than the header makes the ItemArray assignment throw.
                    // Duplicate header names make Columns.Add throw.
                    if (i < lines[0].Count())
                    {
                        colName = lines[0][i];
                        colNameList.Add(colName);
                        DataColumn col = new DataColumn(colName);
                        dataTable.Columns.Add(col);
                    }
                }
                colNames = colNameList.ToArray();

                // Starts at 1 to skip the header line.
                for (int j = 1; j < lines.Count(); j++)
                {
                    DataRow row = dataTable.NewRow();
                    row.ItemArray = lines[j];
                    dataTable.Rows.Add(row);
                }
            }
            catch (IOException)
            {
                throw;
            }
            return dataTable;
        }

        //Filter DataTable records based on conditions
        public DataTable selectTableWithConditions(DataTable table, string condition)
        {
            DataTable filteredTable = new DataTable();
            try
            {
                // CopyToDataTable throws InvalidOperationException when no rows match, so an empty
                // match returns the original table unfiltered rather than an empty table.
                filteredTable = table.Select(condition).CopyToDataTable<DataRow>();
            }
            catch (InvalidOperationException)
            {
                filteredTable = table;
            }
            return filteredTable;
        }
    }
}
