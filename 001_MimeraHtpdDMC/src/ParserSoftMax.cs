#region

using Mimera.Htpd.MLC;

#endregion

namespace Mimera.Htpd.DMC
{
    using System;

    public sealed class ParserSoftMax : ParserBase
    {
        #region Constructors and Destructors

        /// <summary>
        ///   Private Constructor for ParserSoftmax
        /// </summary>
        private ParserSoftMax()
        {
        }

        #endregion

        public static UVPlateData Parse(string fileName)
        {
            var uvPlateData = new UVPlateData();
            string[][] linesInFile = ReadLines(fileName);

            // Fixed cell positions on the second line hold the wavelength list (space-separated),
            // the plate size and the well count.
            string[] wavelengths = linesInFile[1][15].Split(' ');
            uvPlateData.Wavelengths = wavelengths;

            // The value in cell 20 sets the row count of each matrix and the value in cell 17 sets
            // its column count.
            int wellsPerColumn = Convert.ToInt32(linesInFile[1][20]);
            int wellsPerRow = Convert.ToInt32(linesInFile[1][17]);

            //set a few global values.
            uvPlateData.Name = linesInFile[1][1];
            uvPlateData.NumberOfWells = Convert.ToInt32(linesInFile[1][18]);

            //more varaibles we need to handle these bad boys
            int startWell = 2;
            // Every wavelength block starts on file line 4, side by side with the others.
            int startRow = 3;

            // this can consume and parse multiple blocks in this file.
            // in general we will process multiple wavelengths from the file.
			foreach(var wavelength in wavelengths)
			{
				float[][] matrix = new float[wellsPerColumn][];

				for (int i = 0; i < wellsPerColumn; i++)
				{
					matrix[i] = new float[wellsPerRow];
				}


				int currentColumn = 0;

				int currentRow = 0;

				for (int well = startWell; well < startWell + wellsPerRow; well++)
				{
					for (int row = startRow; row < startRow + wellsPerColumn; row++)
					{
						float currentOut = ConverterProvider.ToSingle(linesInFile[row][well]);
						if (float.IsNaN(currentOut))
						{
							if (ValidateSafeWord(linesInFile[row][well]) == false)
								throw new System.FormatException();
						}
						matrix[currentRow][currentColumn] = currentOut;
						currentRow++;
					}
					currentColumn++;
					currentRow = 0;
				}


				uvPlateData.AddMatrix(wavelength, matrix);

				// Each following block starts after the previous block's columns plus one
				// separator column; for example, with 12 columns, blocks begin at cells 2, 15 and
				// 28.
				startWell += wellsPerRow + 1;
				startRow = 3;
			}

            return uvPlateData;
        }
    }
}
