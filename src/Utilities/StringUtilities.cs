/*
 * Small string helpers: an integer parse with a fallback value, and a file-size formatter.
 */
using System;

namespace DorriTia.Utilities
{
    public class StringUtilities
    {
        private StringUtilities() { }

        public static int StrToInt(string value, int defaultValue)
        {
            int i;
            if (!int.TryParse(value, out i))
            {
                i = defaultValue;
            }
            return i;
        }

        public static string FileSizeToString(long size)
        {
            if (Math.Abs(size) < 1024)
            {
              return size.ToString() + " bytes";
            }
            else
            {
              //Result in KB

              System.Globalization.NumberFormatInfo numberformat = (System.Globalization.NumberFormatInfo)System.Threading.Thread.CurrentThread.CurrentCulture.NumberFormat.Clone();
              numberformat.NumberDecimalDigits = 0;
              // Sizes of 1024 and up are rounded up to whole KB in the current culture with no
              // decimals, so 1500 gives 2 KB. A negative size rounds toward zero.
              return (Math.Ceiling(size / (double)1024)).ToString("n", numberformat) + " KB";
            }
        }
    }
}
