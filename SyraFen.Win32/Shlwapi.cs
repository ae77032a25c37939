using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SyraFen.Win32
{
    /// <summary>
    /// Encapsulates the methods exposed by the Shlwapi.dll
    /// </summary>
    public class Shlwapi
    {
        [DllImport("shlwapi.dll", EntryPoint = "AssocQueryString", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern uint AssocQueryString(ASSOCF flags, ASSOCSTR str, string pszAssoc, string pszExtra, [Out] StringBuilder pszOut, [In, Out] ref uint pcchOut);

        /// <summary>
        /// Returns the friendly display name from that registry's key value name for a given extension.
        /// </summary>
        /// <param name="extension">The extension to lookup. This can include a dot or not.</param>
        /// <returns>The friendly display name of the extension.</returns>
        public static string GetFriendlyName(string extension)
        {
            uint length = 0;

            // This function requires the extension to have a dot at the start
            if (!extension.StartsWith(".", StringComparison.Ordinal))
            {
                // Both "xsl" and ".xsl" are accepted as input.
                extension = "." + extension;
            }

            // Query for the length of the string
            AssocQueryString(ASSOCF.VERIFY, ASSOCSTR.FRIENDLYDOCNAME, extension, null, null, ref length);

            // Initialise a new StringBuilder that will hold the friendly name
            StringBuilder friendlyName = new StringBuilder((int)length);

            // Retrieve the friendlyname
            AssocQueryString(ASSOCF.VERIFY, ASSOCSTR.FRIENDLYDOCNAME, extension, null, friendlyName, ref length);

            // Convert to string and return
            return friendlyName.ToString();
        }
    }
}
