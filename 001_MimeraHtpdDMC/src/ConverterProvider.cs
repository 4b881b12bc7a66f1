#region

using System;
using System.Globalization;

#endregion

namespace Mimera.Htpd.DMC
{
    public static class ConverterProvider
    {
        public static float ToSingle(object value)
        {
            float result;
            bool parseStatus;

            // Calling ToString on a null value throws NullReferenceException. Example: "2,5" takes
            // this branch and gives 2.5, while "2.5" takes the invariant branch and also gives
            // 2.5.
            if (value.ToString().IndexOf(',') > -1)
            {
                var numberFormatInfo = new NumberFormatInfo();
                numberFormatInfo.NumberDecimalSeparator = ",";
                parseStatus = Single.TryParse(value.ToString(), NumberStyles.Float, numberFormatInfo,
                   out result);
            }
            else
            {
                parseStatus = Single.TryParse(value.ToString(), NumberStyles.Float,
                   NumberFormatInfo.InvariantInfo,
                   out result);
            }

            // The text "NaN" parses successfully to NaN under invariant settings, so a NaN result
            // alone does not show whether parsing failed.
            if (parseStatus == false)
            {
                result = Single.NaN;
            }
            return result;
        }

        public static double ToDouble(object value)
        {
            double result;
            bool parseStatus;

            if (value.ToString().IndexOf(',') > -1)
            {
                var numberFormatInfo = new NumberFormatInfo();
                numberFormatInfo.NumberDecimalSeparator = ",";
                parseStatus = Double.TryParse(value.ToString(), NumberStyles.Float, numberFormatInfo,
                   out result);
            }
            else
            {
                parseStatus = Double.TryParse(value.ToString(), NumberStyles.Float,
                   NumberFormatInfo.InvariantInfo,
                   out result);
            }

            if (parseStatus == false)
            {
                result = Double.NaN;
            }
            return result;
        }
  
    }
}
