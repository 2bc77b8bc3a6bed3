/*
 * Reads a delimited text file into a DataTable and writes an AFDataSet's table back out in the
 * same layout. Both directions get the separator from GetDelimiter, which uses the document
 * preference when one is set and a comma otherwise. Write ends every field, the last one included,
 * with the separator, and Read trims trailing separators before splitting. Fields are neither
 * quoted nor escaped, so Split breaks a line at every separator it contains. Framework exceptions
 * from reading, parsing and file access are rethrown as AFException with the original as inner
 * exception.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using IxlaRia.Kernel.Types.Exceptions;
using IxlaRia.Kernel.Types.Preferences;
using IxlaRia.Kernel.Types.DataSets;

namespace IxlaRia.Kernel.Utilities
{
    /// <summary>
    /// Utility Class for Handling CSV Files
    /// </summary>
    public class CsvHandler
    {
        /// <summary>
        /// Read CSV File
        /// </summary>
        /// <param name="filePath">The File Path.</param>
        public static DataTable Read(string filePath)
        {
            try
            {
                // The separator is read once per call, so the header and all rows are split with
                // the same character.
                var delimiter = GetDelimiter();
                var dataTable = new DataTable();

                // A null filePath makes the StreamReader constructor throw ArgumentNullException,
                // an empty one ArgumentException, and a missing file or folder
                // FileNotFoundException or DirectoryNotFoundException, each wrapped by the catches
                // below.
                using (var reader = new StreamReader(filePath))
                {
                    // The first line is taken as the header; every column is typed as string, and
                    // a repeated header name makes Add throw DuplicateNameException. An empty file
                    // makes ReadLine return null, so Split fails before any column is added. The
                    // trailing delimiter that Write puts on every line is dropped.
                    string[] headers = reader.ReadLine().TrimEnd(delimiter).Split(delimiter);
                    foreach (var header in headers)
                    {
                        dataTable.Columns.Add(header, typeof(string));
                    }

                    while (!reader.EndOfStream)
                    {
                        // TrimEnd removes every trailing separator, not just one, so trailing
                        // empty fields vanish: with a comma, "1,2,," becomes "1,2" and yields two
                        // values. An empty line yields one empty string.
                        var rows = reader.ReadLine().TrimEnd(delimiter).Split(delimiter);
                        var row = dataTable.NewRow();
                        // Columns that get no value keep DBNull. A line with more fields than the
                        // header makes row[i] throw IndexOutOfRangeException, which is not among
                        // the wrapped types.
                        for (int i = 0; i < rows.Length; i++)
                        {
                            row[i] = rows[i];
                        }
                        dataTable.Rows.Add(row);
                    }
                }

                return dataTable;
            }
            catch (ArgumentNullException ex)
            {
                // ArgumentNullException and FileNotFoundException/DirectoryNotFoundException
                // derive from ArgumentException and IOException, so they have to be caught before
                // those base types.
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (FileNotFoundException ex)
            {
                throw new AFException(ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new AFException(ex);
            }
            catch (IOException ex)
            {
                throw new AFException(ex);
            }
            catch (OutOfMemoryException ex)
            {
                throw new AFException(ex);
            }
            catch (DuplicateNameException ex)
            {
                throw new AFException(ex);
            }
            catch (InvalidExpressionException ex)
            {
                throw new AFException(ex);
            }
            catch (ObjectDisposedException ex)
            {
                throw new AFException(ex);
            }
            catch (OverflowException ex)
            {
                throw new AFException(ex);
            }
            catch (ConstraintException ex)
            {
                throw new AFException(ex);
            }
            catch (NoNullAllowedException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Writes and export CSV File from data present in AF
        /// </summary>
        /// <param name="dataSet">The dataset.</param>
        /// <param name="filePath">The File Path.</param>
        public static void Write(AFDataSet dataSet, string filePath)
        {
            try
            {
                DataTable table = dataSet.GetDataTable();
                var delimiter = GetDelimiter();

                var sb = new StringBuilder();

                // Each name is followed by the separator, so columns A and B give the header
                // "A,B," with a comma.
                foreach (DataColumn column in table.Columns)
                {
                    sb.Append(column.ColumnName);
                    sb.Append(delimiter);
                }
                sb.AppendLine();

                foreach (DataRow row in table.Rows)
                {
                    // ItemArray follows column order, and DBNull.Value.ToString() is empty, so
                    // null cells are written as empty fields.
                    foreach (var column in row.ItemArray)
                    {
                        sb.Append(column.ToString());
                        sb.Append(delimiter);
                    }
                    sb.AppendLine();
                }

                // The whole text is built in memory first, and WriteAllText replaces any existing
                // file at filePath.
                File.WriteAllText(filePath, sb.ToString());
            }
            catch (ArgumentOutOfRangeException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentNullException ex)
            {
                throw new AFException(ex);
            }
            catch (ArgumentException ex)
            {
                throw new AFException(ex);
            }
            catch (PathTooLongException ex)
            {
                throw new AFException(ex);
            }
            catch (DirectoryNotFoundException ex)
            {
                throw new AFException(ex);
            }
            catch (IOException ex)
            {
                throw new AFException(ex);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new AFException(ex);
            }
            catch (NotSupportedException ex)
            {
                throw new AFException(ex);
            }
            catch (System.Security.SecurityException ex)
            {
                throw new AFException(ex);
            }
        }

        /// <summary>
        /// Returns the Delimiter Value for the CSV File
        /// </summary>
        private static char GetDelimiter()
        {
            object delimiterValue;
            // Start with an preset delimiter value from IxlaRia Document Preferences
            if (IxlaRia.IxlaRiaDoc.TryGetPreferenceValue(AFPreferenceKey.CSVDelimiter, out delimiterValue))
            {
                // A stored string must be exactly one character, otherwise Convert.ToChar throws
                // FormatException, which Read and Write do not wrap.
                return Convert.ToChar(delimiterValue, IxlaRia.CI);
            }
            return ',';
        }
    }
}
