using System.Collections.Generic;
using System.IO;

namespace PelraVio.AppV
{
    class FontPathEntryList
    {
        /// <summary>
        /// The entries.
        /// </summary>
        private List<FontPathEntry> entryList;

        /// <summary>
        /// Initializes a new instance of the <see cref="FontPathEntryList"/> class.
        /// </summary>
        /// <param name="dataStream">The data stream.</param>
        public FontPathEntryList(MemoryStream dataStream)
        {
            entryList = new List<FontPathEntry>();
            ReadSection(dataStream);
        }

        /// <summary>
        /// List of font path entries in the package
        /// </summary>
        /// <value><see cref="List{FontPathEntry}">The list of font path entries</see></value>
        public List<FontPathEntry> EntryList
        {
            get
            {
                return entryList;
            }
        }

        /// <summary>
        /// Reads the section.
        /// </summary>
        /// <param name="dataStream">The data stream.</param>
        private void ReadSection(MemoryStream dataStream)
        {
            BinaryReader fileReader = new BinaryReader(dataStream);
            FontPathEntry entry;
            // The terminating entry (EntrySize of zero or less) is added as well, so the list
            // always has at least one item, and the last item has a null FontPath.
            do
            {
                entry = new FontPathEntry(dataStream);
                entryList.Add(entry);

            } while (entry.EntrySize > 0);
            // Closing the reader also closes dataStream, so the caller cannot reuse the stream
            // after construction.
            fileReader.Close();
        }
    }
}
