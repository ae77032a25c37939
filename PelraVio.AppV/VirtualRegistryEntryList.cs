using System;
using System.Collections.Generic;
using System.IO;
namespace PelraVio.AppV
{
    /// <summary>
    /// Represents the list of virtual-registry entry blocks in the file
    /// </summary>
    /// <remarks>Virtual registry entries that are lumped into the object list 
    /// are not in hierarchical order, and we can have multiple keys with 
    /// the same name/different values in a single file, so flattening them 
    /// is not an option.  
    /// 
    /// For example, the HKCR\.gls key may have an application/gls value entry
    /// and an entry named PerceivedType (Which is a String value data type with a value of "Document"). 
    /// 
    /// If we only took the last entry (PerceivedType, "Document")  we would break the .gls 
    /// file type association.</remarks>
    public class VirtualRegistryEntryList
    {
        /// <summary>
        /// The entries.
        /// </summary>
        private List<VirtualRegistryEntry> entryList;

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualRegistryEntryList"/> class.
        /// </summary>
        /// <param name="dataStream">The data stream.</param>
        public VirtualRegistryEntryList(MemoryStream dataStream)
        {
            entryList = new List<VirtualRegistryEntry>();
            ReadSection(dataStream);
        }

        /// <summary>
        /// List of virtual registry entries in the Registry Data section of the package
        /// </summary>
        /// <value><see cref="List{VirtualRegistryEntry}">The list of virtual registry entries</see></value>
        public List<VirtualRegistryEntry> ObjectList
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
            // Holds the most recent key. Value entries that follow are attached to it instead of
            // to the top-level list.
            VirtualRegistryEntry topEntry = null;
            VirtualRegistryEntry entry = null;
            do
            {
                // The parent is updated at the start of the next pass, so a key just read becomes
                // the parent of the values after it. Entries of other types never replace it.
                if (entry!= null && entry.EntryType == RegistryEntryType.Key)
                {
                    topEntry = entry;
                }
                entry = new VirtualRegistryEntry(dataStream);
                // The terminating entry (EntrySize of zero or less) is not stored, unlike in
                // NtObjectList.
                if (entry.EntrySize > 0)
                {
                    // Values seen before any key stay top-level, and keys are never nested. For
                    // example, Key A, x, y, Key B, z gives [A, B], with A holding x and y, and B
                    // holding z.
                    if (entry.EntryType == RegistryEntryType.Value && topEntry != null)
                    {
                        topEntry.ChildEntries.Add(entry);
                    }
                    else
                    {
                        entryList.Add(entry);
                    }
                }

            } while (entry.EntrySize > 0);
            // This also closes dataStream.
            fileReader.Close();
        }
    }
}
