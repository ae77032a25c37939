using System;
using System.Collections.Generic;
using System.Globalization;

namespace PelraVio.AppVSuite.DuplicateRootDetector
{
  /// <summary>
  /// Some extended file size functionality.
  /// </summary>
  public class FileSize
  {
    /// <summary>
    /// Returns a string containing a file size with an approparite postfix based on the culture for the UI.
    /// </summary>
    public static string AutoFormat(long number)
    {
      Single kbytes;
      SortedList<byte, string> sortedSuffix = new SortedList<byte, string>(4);
      sortedSuffix.Add(1, "KB");
      sortedSuffix.Add(2, "MB");
      sortedSuffix.Add(3, "GB");
      sortedSuffix.Add(4, "TB");
      // Walks from the largest unit down so the first divisor reached is the biggest that fits;
      // zero and negatives fall through to bytes.
      for (int i = sortedSuffix.Count - 1; i >= 0; i--)
      {
        // Key n gives 2^(10n): 1536 becomes 1.50 KB.
        long divisor = (long)Math.Pow(2, sortedSuffix.Keys[i] * 10);
        if (number >= divisor)
        {
          kbytes = (Single)number / (Single)divisor;
          return string.Format("{0} {1}", kbytes.ToString("N2", CultureInfo.CurrentUICulture),
                                         sortedSuffix.Values[i]);
        }
      }
      return string.Format("{0} bytes", number.ToString("N0", CultureInfo.CurrentUICulture));
    }
  } // class
} // namespace
