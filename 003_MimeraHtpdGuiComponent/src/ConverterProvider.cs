using System;
using System.Data;
using System.Globalization;

namespace Mimera.Htpd.Gui.Component
{
    /// <summary>
    /// Provides conversions between data matrices and data tables.
    /// </summary>
    public sealed class ConverterProvider
    {
        /// <summary>
        /// Only static members are exposed, so no instance is ever created outside this class.
        /// </summary>
        private ConverterProvider()
        {
            //no creation
        }

        #region Convert methods
        /// <summary>
        /// Convert a data matrix to a datatable that has a data grid view layout.
        /// </summary>
        /// <param name="matrix">The matrix to convert.</param>
        /// <param name="rows">The number of rows in the matrix.</param>
        /// <param name="columns">Teh number of columns in the matrix.</param>
        /// <returns>Datatable.</returns>
        public static DataTable ToDataTable(float[][] matrix, int rows, int columns)
        {
            // Row heads are on by default, so this overload produces a table whose first column
            // holds row letters.
            return ToDataTable(matrix, rows, columns, true);
        }
        
        /// <summary>
        /// Convert a data matrix to a datatable that has a data grid view layout.
        /// </summary>
        /// <param name="matrix">The matrix to convert.</param>
        /// <param name="rows">The number of rows in the matrix.</param>
        /// <param name="columns">Teh number of columns in the matrix.</param>
        /// <param name="addRowHead">If true, add a letter at the head of each row.</param>
        /// <returns>Datatable.</returns>
        public static DataTable ToDataTable(float[][] matrix, int rows, int columns, bool addRowHead)
        {
            DataTable dataTable = new DataTable("");
            // Invariant locale keeps the table's formatting and sorting the same on every machine.
            dataTable.Locale = CultureInfo.InvariantCulture;
            //---- to create header names
            if (addRowHead)
            {
                // A one-space name keeps the head column apart from the numeric column names "1",
                // "2", ...
                dataTable.Columns.Add(" "); // empty column name 
            }

            for (int y = 0; y < columns; y++)
            {
                // Column names are one-based: with 3 columns they are "1", "2" and "3".
                dataTable.Columns.Add((y + 1).ToString(CultureInfo.InvariantCulture));
            }

            //-----add caracter columns to each row match the datatable
            for (int x = 0; x < rows; x++)
            {
                DataRow row = dataTable.NewRow();
                if (addRowHead)
                {
                    //----------add the first column title 
                    string item = ((char)(0x41 +x)).ToString(CultureInfo.InvariantCulture);
                    // Row x is labelled by the letter 'A' + x, so row 0 gets "A" and row 2 gets
                    // "C".
                    row[0] = item;
                }

                //-----fill in available data in (array) into the datatable row
                if ((matrix != null) && (matrix.Length>x))
                {
                    // Each matrix row may hold at most `columns` values, since each value goes
                    // into its own table column. Matrix rows past `rows` are ignored, and missing
                    // matrix rows leave their table rows empty.
                    for (int i = 0; i < matrix[x].Length; i++)
                    {
                        float val = matrix[x][i];
                        // NaN cells are not written, so they stay DBNull in the table.
                        if (!float.IsNaN(val))
                        {
                            if (addRowHead)
                            {
                                row[i + 1] = val;
                            }
                            else
                            {
                                row[i] = val;
                            }
                        }
                    }
                }
                dataTable.Rows.Add(row);
            }

            
            return dataTable;
        }

        /// <summary>
        /// Convert an array of objects of a table, to point data.
        /// Should contain one space in the first element.
        /// </summary>
        /// <param name="values">The values to convert.</param>
        /// <returns></returns>
        public static float[] ToFloatArray(object[] values)
        {
            // The first element is the row head and is skipped, so the result is one shorter. At
            // least one element is required.
            float[] results = new float[values.Length -1];
            for (int i = 1; i < values.Length; i++)
            {
                float res;
                // Cells that don't parse become NaN, the reverse of ToDataTable leaving NaN cells
                // empty.
                if (float.TryParse(Convert.ToString(values[i], CultureInfo.InvariantCulture), NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out res))
                {
                    results[i-1] = res;
                }
                else
                {
                    results[i-1] = float.NaN;
                }
            }
            return results;
        }

        /// <summary>
        /// Creates a new float[][] with the sam sizes as the incomming array.
        /// </summary>
        /// <param name="obj">The object ro the base measurments from.</param>
        /// <returns></returns>
        public static float[][] ToFloatArray(object[][] obj)
        {
            // Only the shape is copied. Every value stays 0, whatever obj holds.
            float[][] ret = new float[obj.Length][];
            for (int i = 0; i < obj.Length; i++)
            {
                ret[i] = new float[obj[i].Length];
            }
            return ret;
        }
        #endregion


    }
}
