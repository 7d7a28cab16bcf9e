using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace TextToDataTable
{
    public class ConvertToTable
    {
        /// <summary>
        /// Convert text file to a data table
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public DataTable convertToDataTable(String filePath)
        {
            // Tab is the only default delimiter; consecutive tabs yield empty fields rather than
            // being merged.
            char[] delimiter = { '\t' };
            return convertToDataTable(filePath, delimiter);
        } // convertToDataTable

        /// <summary>
        /// Convert text file to a data table
        /// Note: column names are defined by user
        /// </summary>
        /// <param name="filePath">The path to the file</param>
        /// <param name="delimiter">an array containing delimiters</param>
        /// <returns></returns>
        public DataTable convertToDataTable(String filePath, char[] delimiter)
        {
            String colPrefix = "c";
            return convertToDataTable(filePath, delimiter, colPrefix);
        } // convertToDataTable

        /// <summary>
        /// Convert text file to a data table
        /// Note: column names are defined by user
        /// </summary>
        /// <param name="filePath">The path to the file</param>
        /// <param name="delimiter">an array containing delimiters</param>
        /// <param name="colPrefix">column header prefix(eg c0,c1,c2...) </param>
        /// <returns></returns>
        public DataTable convertToDataTable(String filePath, char[] delimiter,String colPrefix)
        {
            DataTable dt = new DataTable();
            //Throws exception if file path is not provided 
            if (filePath == null)
            {
                throw new System.ArgumentNullException("File path is empty!");
            }
            try
            {
                // The whole file is split into memory before the table is built, so every line is
                // counted when sizing the columns.
                string[][] rows = File
                                  .ReadLines(filePath)
                                  .Select(element => element.Split(delimiter))
                                  .ToArray();

                // Max throws InvalidOperationException on an empty file, because there are no rows
                // to measure.
                int numberOfColumns = rows.Select(l => l.Count()).Max();
                /*
                 * Fill columns with prefixed titles
                 * */
                for (int i = 0; i < numberOfColumns; i++)
                {
                    // The default prefix gives names like c0, c1 and c2 for three fields.
                    DataColumn dataColumn = new DataColumn(colPrefix + i.ToString());
                    dt.Columns.Add(dataColumn);
                }
                /*
                 * Extract The data from array to the table
                 * */
                foreach (string[] contents in rows)
                {
                    DataRow dr = dt.NewRow();
                    dr.ItemArray = contents;
                    dt.Rows.Add(dr);
                }

            } // try
            catch (IOException)
            {
                throw;
            }
            return dt;
        }// convertToDataTable


        /// <summary>
        ///  Convert text file to a data table
        /// Note: column names are defined by the first row in the given file
        /// </summary>
        /// <param name="filePath">path to the file</param>
        /// <param name="delimiter"> an array containing delimiters</param>
        /// <returns></returns>
        public DataTable convertToDataTableWithColName(String filePath, char[] delimiter)
        {
            string[] colNames;
            return convertToDataTableWithColName(filePath, delimiter, out colNames);
        }
        /// <summary>
        ///  Convert text file to a data table
        /// Note: column names are defined by the first row in the given file
        /// </summary>
        /// <param name="filePath">path to the file</param>
        /// <param name="delimiter">an array containing delimiters</param>
        /// <param name="colNames">name of the columns</param>
        /// <returns></returns>
        public DataTable convertToDataTableWithColName(String filePath, char[] delimiter,out string[] colNames)
        {
            DataTable dt = new DataTable();
            //Throws exception if file path is not provided 
            if (filePath == null)
            {
                throw new System.ArgumentNullException("File path is empty!");
            }
            try
            {
                string[][] rows = File
                                    .ReadLines(filePath)
                                    .Select(element => element.Split(delimiter))
                                    .ToArray();

                // An empty file makes Max throw InvalidOperationException before any header is
                // read.
                int numberOfColumns = rows.Select(l => l.Count()).Max();
                string cName = null;
                List<string> colNameList = new List<string>();
                /*
                 * Fill the defined columns
                 * */
                for (int i = 0; i < numberOfColumns; i++)
                {   
                    // Column count comes from the first row only; for example, a header of 3
                    // fields and a data row of 5 gives 3 columns, and the wider row then fails.
                    if (i < rows[0].Count())
                    {
                        cName = rows[0][i];
                        colNameList.Add(cName);
                        // Two equal header fields make Columns.Add throw DuplicateNameException;
                        // an empty header field gets a default name from DataTable.
                        DataColumn dataColumn = new DataColumn(cName);
                        dt.Columns.Add(dataColumn);
                    } // if
                    
                } // for
                
                // The column names are reported even when the file has no data rows.
                colNames = colNameList.ToArray();

                /*
                 * The loop starts from 1 since collumn names are 
                 * extracted from the first row of the given file
                 * */
                for (int i = 1; i < rows.Count(); i++)
                {   // Extract The data from array to the table
                    DataRow dr = dt.NewRow();
                    // Data rows shorter than the header leave the missing cells null; rows longer
                    // than the header make the ItemArray assignment throw ArgumentException, since
                    // only as many columns exist as the first row has fields.
                    dr.ItemArray = rows[i];
                    dt.Rows.Add(dr);
                }

            } // try
            catch (IOException)
            {
                throw;
            }
            return dt;
        }

            /// <summary>
        /// Select table elements regarding a given condition
        /// </summary>
        /// <param name="table">The data table that will be modified based on conditions</param>
        /// <param name="condition">condition strign</param>
        /// <returns>the modified data table</returns>
        public DataTable selectTableWithConditions(DataTable table, string condition)
        {
            DataTable selectedTable = new DataTable();

            try
            {
                // DataTable.Select returns an empty array when nothing matches, and
                // CopyToDataTable throws InvalidOperationException on an empty sequence; the catch
                // turns that into returning the whole input table.
                selectedTable = table.Select(condition).CopyToDataTable();
            }

            catch(System.InvalidOperationException)
            {
                // The caller gets the same instance it passed in, not a copy, so changes to the
                // result also change the input table.
                selectedTable = table;
            }

            return selectedTable;
        }
    }
}
