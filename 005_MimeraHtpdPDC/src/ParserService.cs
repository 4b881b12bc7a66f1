/*
 * Loads UVPlateData from text: raw strings go straight to the generic text parser, while files are
 * checked against two format-specific parsers first.
 */
using System;

using Mimera.Htpd.DMC;
using Mimera.Htpd.MLC;

namespace Mimera.Htpd.PDC
{
    public static class ParserService
    {
       
        public static UVPlateData LoadFromText(String text)
        {
            return ParserText.ParseFromText(text);
        }

        /// <summary>
        /// Uses a more spesific parser (like SoftMax) then the generic method
        /// </summary>
        public static UVPlateData LoadFromTextFile(string filePath)
        {
            // Checks run in order, and the first match wins.
            if (ParserText.IsSoftMaxFile(filePath))
                return ParserSoftMax.Parse(filePath);
            if (ParserText.IsTecanFile(filePath))
                return ParserTecan.Parse(filePath);
            return ParserText.ParseFromFile(filePath);
        }
    }
}
