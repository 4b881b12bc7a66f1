/*
 * Parses one plate matrix from tab-separated text, given either as a string or as a whole file's
 * content, and checks the first non-empty line of a file for a SoftMax or Tecan marker. Both parse
 * entry points split the text into non-empty lines using the local ReadLines, which hides the base
 * file reader. Parse then checks the grid's shape and converts every cell with
 * ConverterProvider.ToSingle, accepting NaN only for safe words. The result holds a single matrix
 * under an empty wavelength key.
 */
#region

using Mimera.Htpd.MLC;

#endregion

namespace Mimera.Htpd.DMC
{
    using System;
    using System.Collections.Generic;
    using System.IO;

	/// <summary>
	/// Reads tab-separated plate data from text, and detects whether a file
	/// is in SoftMax or Tecan format.
	/// </summary>

	public sealed class ParserText : ParserBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Private constructor for parserText
        /// </summary>
        private ParserText()
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Parses plate data from input text as opposed to an input file
        /// </summary>
        /// <param name="textToParse"></param>
        /// <returns></returns>
        public static UVPlateData ParseFromText(string textToParse)
        {
            // Text with no non-empty lines reaches Parse with zero rows, and reading source[0]
            // there throws IndexOutOfRangeException instead of FormatException.
            return Parse(ReadLines(textToParse));
        }

        public static UVPlateData ParseFromFile(string fileName)
        {
            string filecontent;
            using (StreamReader rd = new StreamReader(fileName))
            {
                filecontent = rd.ReadToEnd();
            }

            string[][] dataLines = ReadLines(filecontent);

            // This check runs first because Parse reads source[0] to size the plate.
            if (dataLines.Length == 0)
                throw new FormatException();

            return Parse(dataLines);
        }


        /// <summary>
        /// Indicates whether or not a file is a SoftMax plate file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsSoftMaxFile(string fileName)
        {
            string text = "";
            using (StreamReader rd = new StreamReader(fileName))
            {
                // Empty lines are skipped, but a line holding only spaces counts as non-empty. If
                // the file has no non-empty line, text ends as null and the method returns false.
                while (text != null && text.Length == 0)
                    text = rd.ReadLine();
            }

            // The comparison is ordinal and case-sensitive.
            return text != null && text.Length >= 8 && text.Substring(0, 8).Equals("##BLOCKS");
        }

        /// <summary>
        /// Indicates whether or not a file is a Tecan plate file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsTecanFile(string fileName)
        {
            string text = "";
            using (StreamReader rd = new StreamReader(fileName))
            {
                while (text != null && text.Length == 0)
                    text = rd.ReadLine();
            }

            return text != null && text.Length >= 2 && text.Substring(0, 2).Equals("<>");

        }

        #endregion

        #region Private Methods
        private static UVPlateData Parse(string[][] source)
        {
            // Limits the grid to 8 lines and to 12 tokens in the first line. For example, 9 lines,
            // or a first line with 13 columns, is rejected before any cell is read.
            if (source.Length > 8 || (source.Length != 0 && source[0].Length > 12))
                throw new FormatException();

            int wellsAcross = -1;
            foreach (var line in source)
            {
                // The first line fixes the width. Any later line with a different token count
                // fails, for example one where a trailing tab adds an empty token.
                if (wellsAcross == -1)
                    wellsAcross = line.Length;

                if (line.Length != wellsAcross)
                   throw new FormatException();
               
             }

            UVPlateData returnData = new UVPlateData();              
            returnData.Name = "";
            // Example: 8 lines of 12 tokens give 96 wells.
            returnData.NumberOfWells = source.Length * source[0].Length;

            returnData.Wavelengths = new[] { "" };

            var tempMatrix = new float[source.Length][];

            for (int i = 0; i < source.Length; i++)
            {
                tempMatrix[i] = new float[source[i].Length];
                for (int j = 0; j < source[i].Length; j++)
                {
                    float currentOut = ConverterProvider.ToSingle(source[i][j]);
                    if (float.IsNaN(currentOut))
                    {
                        if (ValidateSafeWord(source[i][j]) == false)
                            throw new System.FormatException();
                    }
                    tempMatrix[i][j] = currentOut;
                }
            }
            returnData.AddMatrix("",tempMatrix);
            return returnData;
        }

        private static string[][] ReadLines(string data)
        {
            // Splitting on both '\r' and '\n' turns "\r\n" into an empty piece, which the
            // emptiness check drops along with blank lines.
            string[] linesInFile = data.Split('\r', '\n');
            var final = new List<string[]>();
            foreach (string line in linesInFile)
            {
                if (string.IsNullOrEmpty(line) == false)
                {
                    string[] toks = line.Split('\t');
                    final.Add(toks);
                }
            }
            return final.ToArray();
        }
        #endregion
    }
}
