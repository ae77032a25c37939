using System.Collections.Generic;
using System.IO;

namespace PelraVio.AppV
{
    class NtObjectList
    {
        private List<NtObjectListEntry> objectList;

        /// <param name="dataStream">The data stream.</param>
        public NtObjectList(MemoryStream dataStream)
        {
            objectList = new List<NtObjectListEntry>();
            ReadSection(dataStream);
        }

        /// <summary>
        /// List of NT Objects
        /// </summary>
        /// <value><see cref="List{NtObjectListEntry}">List of NT objects</see></value>
        public List<NtObjectListEntry> ObjectList
        {
            get
            {
                return objectList;
            }
        }

        /// <summary>
        /// Reads the section.
        /// </summary>
        /// <param name="dataStream">The data stream.</param>
        private void ReadSection(MemoryStream dataStream)
        {
            BinaryReader fileReader = new BinaryReader(dataStream);
            NtObjectListEntry entry;
            // Reads until an entry has an EntrySize of zero or less. That terminating entry is
            // added to the list too.
            do
            {
                entry = new NtObjectListEntry(dataStream);
                objectList.Add(entry);

            } while (entry.EntrySize > 0);
            // Closing the reader also closes dataStream for the caller.
            fileReader.Close();
        }
    }
}
