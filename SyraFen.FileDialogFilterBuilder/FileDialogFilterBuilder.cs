/*
 * Builds the filter string a file dialog expects, made of "label|patterns" groups joined by '|'.
 * Callers set the two flags and add extensions; reading FilterString then looks up each stored
 * extension's friendly name through Win32.Shlwapi.GetFriendlyName. Extensions that share a name
 * are gathered into one ExtensionDescription keyed by that name, an "All Files" group may be
 * appended, and ExtensionDescriptionCollection formats the result. Nothing is cached, so each read
 * repeats the lookups and reflects the current flags and extensions.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Collections.Generic;

namespace SyraFen
{
    public class FileDialogFilterBuilder
    {
        /// <summary>
        /// Trimmed extensions in the order they were added, with duplicates kept; "*" is never
        /// stored here and turns on includeAllFiles instead.
        /// </summary>
        private List<String> extensions;
        private bool showExtensions;
        private bool includeAllFiles;

        public FileDialogFilterBuilder()
        {
            showExtensions = true;
            includeAllFiles = false;

            extensions = new List<string>();
        }

        public bool ShowExtensions
        {
            get { return showExtensions; }
            set { showExtensions = value; }
        }

        public bool IncludeAllFiles
        {
            get { return includeAllFiles; }
            set { includeAllFiles = value; }
        }

        public string FilterString
        {
            get
            {
                ExtensionDescriptionCollection extensionDescriptions = new ExtensionDescriptionCollection();
                extensionDescriptions.ShowExtensions = showExtensions;

                // Groups keep the order in which each description first appears, so the first
                // extension added fixes a group's position.
                foreach (string extension in extensions)
                {
                    string description = Win32.Shlwapi.GetFriendlyName(extension);

                    // Extensions whose names map to the same description share one group; for
                    // example "txt" then ".log", both named D, give one group D holding
                    // "*.txt;*.log".
                    if (extensionDescriptions.Contains(description))
                        extensionDescriptions[description].AddExtension(extension);
                    else
                    {
                        ExtensionDescription extensionDescription = new ExtensionDescription(description);
                        extensionDescription.AddExtension(extension);

                        extensionDescriptions.Add(extensionDescription);
                    }
                }

                // The "All Files" group is skipped when some group already holds "*", so it is
                // added at most once and always comes last.
                if (includeAllFiles == true && extensionDescriptions.ContainsExtension("*") == false)
                {
                    ExtensionDescription extensionDescription = new ExtensionDescription("All Files");
                    extensionDescription.AddExtension("*");

                    extensionDescriptions.Add(extensionDescription);
                }

                return extensionDescriptions.ToString();
            }
        }

        /// <summary>
        /// The extension must be non-null because Trim is called on it. Surrounding whitespace is
        /// removed first, so " * " also sets IncludeAllFiles rather than being stored.
        /// </summary>
        public void AddExtension(string extension)
        {
            extension = extension.Trim();

            if (String.Compare(extension, "*", StringComparison.InvariantCultureIgnoreCase) == 0)
                includeAllFiles = true;
            else
                extensions.Add(extension);
        }
    }

    /// <summary>
    /// Groups are keyed by Description through GetKeyForItem, which lets the builder merge
    /// extensions into an existing group by using Contains and the indexer with a description.
    /// </summary>
    class ExtensionDescriptionCollection : KeyedCollection<string, ExtensionDescription>
    {
        private bool showExtensions;

        internal ExtensionDescriptionCollection()
        {
            showExtensions = true;
        }

        public bool ShowExtensions
        {
            get { return showExtensions; }
            set { showExtensions = value; }
        }

        /// <summary>
        /// Each group yields its description, then optionally its patterns in parentheses with ';'
        /// shown as ", ", then '|' and the raw pattern list. Groups are joined by '|' with no
        /// trailing separator, for example "D (*.txt, *.log)|*.txt;*.log" with ShowExtensions on.
        /// An empty collection gives an empty string.
        /// </summary>
        public override string ToString()
        {
            StringBuilder results = new StringBuilder();

            for (int i = 0; i < this.Count; i++)
            {
                results.Append(this[i].Description);

                if (showExtensions == true)
                {
                    results.Append(" (");
                    results.Append(this[i].ExtensionList.Replace(";", ", "));
                    results.Append(")");
                }

                results.Append('|');
                results.Append(this[i].ExtensionList);

                if (i < this.Count - 1)
                    results.Append('|');
            }

            return results.ToString();
        }

        /// <summary>
        /// True as soon as any group matches under ExtensionDescription.ContainsExtension.
        /// </summary>
        public bool ContainsExtension(string extension)
        {
            for (int i = 0; i < this.Count; i++)
            {
                if (this[i].ContainsExtension(extension) == true)
                    return true;
            }

            return false;
        }

        protected override string GetKeyForItem(ExtensionDescription item)
        {
            return item.Description;
        }
    }

    class ExtensionDescription
    {
        private string description;
        private List<string> extensions;

        public ExtensionDescription(string description)
        {
            this.description = description;
            extensions = new List<string>();
        }

        public string Description
        {
            get { return description; }
        }

        public string FriendlyName
        {
            get { return description; }
        }

        public string ExtensionList
        {
            get
            {
                // Leading dots are trimmed before "*." is prefixed, so "txt" and ".txt" both
                // become "*.txt". Patterns are joined by ';' with no trailing separator, and a
                // group with no extensions gives an empty string.
                StringBuilder list = new StringBuilder();

                for (int i = 0; i < extensions.Count; i++)
                {
                    list.Append("*.");
                    list.Append(extensions[i].TrimStart('.'));

                    if (i < extensions.Count - 1)
                        list.Append(';');
                }

                return list.ToString();
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is ExtensionDescription)
            {
                ExtensionDescription other = obj as ExtensionDescription;
                // Compares descriptions only, ignoring case; the extension lists are not compared.
                return String.Compare(this.Description, other.Description, true) == 0;
            }

            return false;
        }

        public void AddExtension(string extension)
        {
            extensions.Add(extension);
        }

        /// <summary>
        /// Matches a stored value, ignoring case, against the argument or the argument with a
        /// leading dot. So a stored ".TXT" matches "txt", while a stored "txt" does not match
        /// ".txt".
        /// </summary>
        public bool ContainsExtension(string extension)
        {
            for (int i = 0; i < extensions.Count; i++)
            {
                if (String.Compare(extensions[i], extension, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return true;
                else if (String.Compare(extensions[i], "." + extension, StringComparison.InvariantCultureIgnoreCase) == 0)
                    return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
