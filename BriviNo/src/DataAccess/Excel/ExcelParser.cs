/*
 * Reads worksheets of an Excel workbook into DataTables through OLE DB, picking the provider from
 * the file extension. An instance builds one connection in its constructor, and the first call to
 * the instance GetSheet opens it; it stays open until Dispose. The static GetSheet instead opens
 * and disposes its own connection for each call. Both paths go through the private GetSheet, which
 * selects the whole sheet, drops leading rows and then drops every row whose cells are all empty.
 * The class also hands a workbook to Process.Start and checks a row's approval status.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace BriviNo.DataAccess.Excel
{
    public class ExcelParser : IDisposable
    {
        private readonly OleDbConnection _connection;
        private const string ColumnName_Status = "Approval Status";

        /// <summary>
        /// Only builds the connection without opening it. A missing file or an unsupported
        /// extension makes GetConnectionString throw, and that exception is wrapped here with the
        /// file name.
        /// </summary>
        public ExcelParser(string fileName, string password = null)
        {
            try
            {
                Console.WriteLine("Open excel connection for file " + fileName);
                _connection = new OleDbConnection(GetConnectionString(fileName));
            }
            catch (Exception exp)
            {
                throw new Exception("Error during reading excel file " + fileName + " (Code: " + exp.ToString() + ")", exp.InnerException);
            }
        }

        /// <summary>
        /// The extension match is case-sensitive, so ".XLSX" reaches the default branch and throws.
        /// .xlsx and .xlsm use the ACE 12.0 provider and .xls uses Jet 4.0. HDR=YES makes the first
        /// sheet row supply the column names rather than data.
        /// </summary>
        private static string GetConnectionString(string fileName)
        {
            string connectionString;
            if (File.Exists(fileName))
            {
                switch (Path.GetExtension(fileName))
                {
                    case ".xlsx": connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + fileName + ";Extended Properties='Excel 12.0 XML;HDR=YES;'"; break;
                    case ".xlsm": connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Mode=Read;Data Source=" + fileName + ";Extended Properties='Excel 12.0 Macro; HDR=YES;'"; break;
                    case ".xls": connectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + fileName + ";Extended Properties='Excel 8.0;HDR=YES;'"; break;
                    default: throw new Exception("File " + fileName + " is not in correct format");
                }
            }
            else throw new Exception("File " + fileName + " not found.");
            return connectionString;
        }

        static string SanitizeSheetName(string sheetName)
        {
            // Excel sheet names never contain brackets, so removing them cannot alter a valid name
            return (sheetName ?? string.Empty).Replace("[", string.Empty).Replace("]", string.Empty);
        }

        /// <summary>
        /// firstRowIdx counts from 1 among the data rows below the header. For example, 3 removes
        /// two rows (i = 1 and 2), while 0 or 1 removes none. The blank-row filter then runs, and
        /// because CopyToDataTable throws when no rows are left, an all-blank sheet ends in the
        /// catch block.
        /// </summary>
        static System.Data.DataTable GetSheet(OleDbConnection connection, string sheetName, uint firstRowIdx = 1)
        {
            var result = new System.Data.DataTable(sheetName);

            // Opening only a closed connection lets repeated instance calls reuse the same open
            // connection.
            if (connection.State == ConnectionState.Closed)
            {
                try
                {
                    connection.Open();
                    Console.WriteLine("Excel connection is ready for read/write of file = " + connection.DataSource);
                }
                catch (Exception exp)
                {
                    throw new Exception("Error during connection opening of file = " + connection.DataSource, exp.InnerException);
                }
            }
            Console.WriteLine("Start reading excel sheet " + sheetName);
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                // The "[name$]" form tells the Excel OLE DB provider to read the whole worksheet
                // with that name.
                using (var adapter = new OleDbDataAdapter("Select * from [" + SanitizeSheetName(sheetName) + "$]", connection))
                {
                    adapter.Fill(result);
                    //drop not needed rows
                    for (int i = 1; i < firstRowIdx; i++)
                    {
                        result.Rows.RemoveAt(0);
                    }
                    result = result.Rows.Cast<DataRow>()
                        .Where(row => !row.ItemArray.All(field => field is System.DBNull || field is string text && string.IsNullOrWhiteSpace(text)))
                        .CopyToDataTable();
                };
            }
            catch (Exception exp)
            {
                Console.WriteLine("Error during reading excel sheet " + sheetName + " (Code: " + exp.ToString() + ")");
                throw new Exception(exp.Message, exp.InnerException);
            }
            finally
            {
                // Prints the elapsed time in seconds with four decimals, so 1234.5 ms prints as
                // "1.2345".
                Console.WriteLine("Finished reading excel sheet " + sheetName + ", Duration = " + (sw.Elapsed.TotalMilliseconds / 1000.0).ToString("F4"));
            }
            return result;
        }

        public System.Data.DataTable GetSheet(string sheetName, uint firstRowIdx = 1)
        {
            return GetSheet(_connection, sheetName, firstRowIdx);
        }

        /// <summary>
        /// The using block disposes the per-call connection even when reading throws.
        /// </summary>
        public static System.Data.DataTable GetSheet(string sheetName, string path, string password = null, uint firstRowIdx = 1)
        {
            DataTable result = new DataTable();
            using (var connection = new OleDbConnection(GetConnectionString(path)))
            {
                result = GetSheet(connection, sheetName, firstRowIdx);
                connection.Close();
            }
            return result;
        }

        /// <summary>
        /// Only checks that the path is non-empty and exists, then passes it to Process.Start
        /// without waiting for the started process.
        /// </summary>
        public static void UpdateWorkbook(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new System.ArgumentNullException(nameof(path));
            }
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("File " + path + " not found.");
            }

            Process.Start(path);
        }

        /// <summary>
        /// Any value other than exactly "Pending" counts as approved, including "pending" and an
        /// empty cell, because Field&lt;string&gt; returns null for DBNull. A table without the
        /// column throws.
        /// </summary>
        public static bool IsApproved(DataRow row)
        {
            return (row.Field<string>(ColumnName_Status) != "Pending");
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// The disposedValue flag makes repeated Dispose calls close and dispose the connection
        /// only once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (this._connection.State != ConnectionState.Closed)
                    {
                        this._connection.Close();
                    }

                    this._connection.Dispose();
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
