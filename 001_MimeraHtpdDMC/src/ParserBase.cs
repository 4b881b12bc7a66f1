/*
 * Provides the plate parsers with two shared helpers: reading a tab-separated file into rows of
 * tokens, and recognizing placeholder words that may fill a cell where no number parses.
 */
namespace Mimera.Htpd.DMC
{
    using System.Collections.Generic;
    using System.IO;

    public abstract class ParserBase
    {
        /// <summary>
        /// Matching against these words is ordinal and ignores case. The empty entry lets blank
        /// cells pass.
        /// </summary>
        private static readonly string[] safewords = { "#VALUE!", "PATH?", "#UNDEFINED", "NaN", "Blank", "", "Error" };
        protected static string[][] ReadLines(string fileName)
        {
            List<string[]> linesInFile = new List<string[]>();
            using (StreamReader sr = new StreamReader(fileName))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    // An empty line is kept as a single empty token, so the rows follow the file's
                    // lines one to one.
                    string[] lineToks = line.Split('\t');
                    linesInFile.Add(lineToks);
                }
            };
            return linesInFile.ToArray();

        }
        protected static bool ValidateSafeWord(string word)
        {
            bool isSafeword = false;
            foreach (var safeword in safewords)
            {
                if (word.Equals(safeword, System.StringComparison.OrdinalIgnoreCase))
                    isSafeword = true;
            }
            return isSafeword;
        }

    }

}
