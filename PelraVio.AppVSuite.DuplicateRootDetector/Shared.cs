/*
 * Resolves a per-user stylesheet folder under the roaming application data directory and seeds it
 * with a built-in default stylesheet. Callers run PrepareStylesheetRepository before relying on
 * DefaultStyleSheetPath existing on disk.
 */
using PelraVio.AppVSuite.DuplicateRootDetector.Properties;
using System;
using System.IO;

namespace PelraVio.AppVSuite.DuplicateRootDetector
{
    /// <summary>
    /// Static class for functions that are shared between GUI functions and backroom functions
    /// </summary>
    public static class Shared
    {
        /// <summary>
        /// stylesheet repository (where the stylesheet files are kept)
        /// </summary>
        public static string StylesheetRepositoryFolderPath
        {
            get
            {
                // The path is rebuilt on every get, one folder level per Combine call, so nothing
                // is cached and nothing is created here.
                string completeRepositoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Bellavex Community College");
                completeRepositoryPath = Path.Combine(completeRepositoryPath, "App-V Suite");
                completeRepositoryPath = Path.Combine(completeRepositoryPath, "Duplicate Root Detector");
                completeRepositoryPath = Path.Combine(completeRepositoryPath, "Stylesheets");

                return completeRepositoryPath;
            }
        }

        public static void PrepareStylesheetRepository()
        {
            string repository_location = StylesheetRepositoryFolderPath;
            if (!Directory.Exists(repository_location))
            {
                Directory.CreateDirectory(repository_location);
            }

            // The default file is written only when it is absent, so an existing copy, including
            // one the user edited, is never overwritten.
            if (Directory.Exists(repository_location) && !File.Exists(DefaultStyleSheetPath))
            {
                //save the default stylesheet file.  
                StreamWriter sw = new StreamWriter(DefaultStyleSheetPath, false);
                // The text comes from the embedded default_stylesheet resource.
                sw.Write(Properties.Resources.default_stylesheet);
                sw.Close();
                sw.Dispose();
            }
        }

        public static string DefaultStyleSheetPath
        {
            get
            {
                // Derived from the repository path on each call, so it always points inside that
                // folder.
                return Path.Combine(StylesheetRepositoryFolderPath, "Default Stylesheet.xsl");
            }
        }
    }
}
