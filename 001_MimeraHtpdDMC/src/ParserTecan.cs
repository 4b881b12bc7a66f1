#region

using Mimera.Htpd.MLC;

#endregion

namespace Mimera.Htpd.DMC
{
    using System;
    using System.Globalization;

    public sealed class ParserTecan : ParserBase
    {
        private ParserTecan()
        {
        }

        /// <summary>
        /// Parse Function that is compatible with results from a Tecan spectrophotometer
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static UVPlateData Parse(string fileName)
        {                      

        // Layout expected: a matrix whose first non-empty row is the column header; every row
        // after it is a data row with its label in column 0.
        var uvPlateData = new UVPlateData();
            string[][] linesInFile = ReadLines(fileName);        

            //Skipping anything on line one, we want it on second line
            int firstColumn = 1;
            //1.) Find the first non-empty line, this is the start of our matrix, call it Y
            int firstRow = 0;
            // A file with no lines, or with only blank lines, runs past the end here and throws
            // IndexOutOfRangeException.
            while (string.IsNullOrEmpty(linesInFile[firstRow][0]))
                firstRow++;
            //2.) The following number of lines is our Y
            int yDim = linesInFile.Length - (firstRow+1);
            //3.) The non-empty columns count is our X

            int tempX=0;                  
           
            if (linesInFile.Length != 0)
            {
                // The width is the index of the last header cell that parses as an unsigned
                // integer, so headers 1 to 12 in cells 1 to 12 give 12 columns.
                for (int colIdx = firstColumn; colIdx < linesInFile[firstRow].Length; colIdx++)
                {
	                int tempCurrentOut;
	                if (Int32.TryParse(linesInFile[firstRow][colIdx], NumberStyles.None, CultureInfo.InvariantCulture, out tempCurrentOut))
	                {
		                tempX = colIdx;
	                }
                }
            }

            uvPlateData.Name = "";
            uvPlateData.NumberOfWells = yDim * tempX;
            var tempMatrix = new float[yDim][];
           for (int i = 0; i < yDim; i++)
                tempMatrix[i] = new float[tempX];           

            int x = 0;
            int y = 0;

            for (int col = firstColumn; col < firstColumn + tempX; col++)
            {
                for (int row = firstRow + 1; row < firstRow + 1 + yDim; row++)
                {
                    // Assumes every data row after the header has at least tempX + 1 cells;
                    // shorter rows throw IndexOutOfRangeException.
                    float currentOut = ConverterProvider.ToSingle(linesInFile[row][col]);
                    if (float.IsNaN(currentOut))
                    {   
                        if (ValidateSafeWord(linesInFile[row][col]) == false) 
                                                    throw new System.FormatException();
                    }
                    // Data is stored as [row][column], even though the loop walks column by
                    // column.
                    tempMatrix[y][x] = currentOut;
                    y++;
                }
                x++;
                y = 0;
            }

            uvPlateData.AddMatrix("",tempMatrix);
            return uvPlateData;
        }
    }
}
