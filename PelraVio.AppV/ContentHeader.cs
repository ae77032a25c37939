namespace PelraVio.AppV
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Content header containing the package version guids and the history entries.
    /// </summary>
    public class ContentHeader : HeaderMetadataSection
    {
        #region Private Variables
        /// <summary>
        /// Reserved for Microsoft.
        /// </summary>
        private byte[] reserved;

        /// <summary>
        /// Count of the number of version guids.
        /// </summary>
        private int versionGuidCount;

        /// <summary>
        /// Count of the number of history entries there are for the package.
        /// </summary>
        private int historyEntryCount;

        /// <summary>
        /// Version GUIDs that identify the version packages.
        /// </summary>
        private List<Guid> versionGuids;

        /// <summary>
        /// History entries tracking when the packages were saved, and on what OS versions/hosts.
        /// </summary>
        private List<HistoryEntry> historyEntries;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ContentHeader"/> class.
        /// </summary>
        /// <param name="fileReader">File reader containing the data for this header.</param>
        public ContentHeader(BinaryReader fileReader)
            : base(fileReader)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets a list of version guids for the packages.
        /// </summary>
        public List<Guid> VersionGuids
        {
            get 
            {
                this.ReadSection();
                return this.versionGuids;
            }
        }

        /// <summary>
        /// Gets a list of all the history entries for the package.
        /// </summary>
        public List<HistoryEntry> HistoryEntries
        {
            get 
            {
                this.ReadSection();
                return this.historyEntries; 
            }
        }

        /// <summary>
        /// Gets the most recent history entry, or null when there is none.
        /// </summary>
        public HistoryEntry LastHistoryEntry
        {
            get
            {
                this.ReadSection();
                // Returns null for an empty list. After sorting, this is the greatest entry by
                // HistoryEntry's ordering, not necessarily the last one stored in the file.
                return this.historyEntries.Count == 0 ? null : this.historyEntries[this.historyEntries.Count - 1];
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the section from the file.
        /// </summary>
        protected override void ReadSection()
        {
            if (this.SectionHasBeenRead)
            {
                return;
            }

            long fileStreamReaderLocation = this.FileReader.BaseStream.Position;
            // Skips the common section header to reach this section's own fields.
            this.FileReader.BaseStream.Seek(this.StartPositionInFile + CommonSectionHeader.HeaderSize, SeekOrigin.Begin);

                // Reserved For Future Use
            this.reserved = this.FileReader.ReadBytes(12);
            
                this.versionGuidCount = this.FileReader.ReadInt32();
                this.historyEntryCount = this.FileReader.ReadInt32();
                long remainingBytes = this.FileReader.BaseStream.Length - this.FileReader.BaseStream.Position;
                // Capacity is capped by the bytes left. For example, a count of 1,000,000 with 320
                // bytes left reserves 20 slots. A negative count makes the capacity negative, and
                // the List constructor throws ArgumentOutOfRangeException.
                this.versionGuids = new List<Guid>((int)Math.Min(this.versionGuidCount, remainingBytes / 16));

                for (int index = 0; index < this.versionGuidCount; index++)
                {
                    // Near the end of the stream ReadBytes returns fewer than 16 bytes, and the
                    // Guid constructor then throws.
                    byte[] guidPieces = this.FileReader.ReadBytes(16);
                    this.versionGuids.Add(new Guid(guidPieces));
                }
                
                remainingBytes = this.FileReader.BaseStream.Length - this.FileReader.BaseStream.Position;
                // Same cap as for the GUIDs, at 20 bytes per entry. For example, 100 bytes left
                // reserves 5 slots.
                this.historyEntries = new List<HistoryEntry>((int)Math.Min(this.historyEntryCount, remainingBytes / 20));

                for (int index = 0; index < this.historyEntryCount; index++)
                {
                    Version tempVersion = HistoryEntry.GetHistoryEntryVersion(this.FileReader);
                    // Versions below 4 end the loop, so historyEntries may hold fewer than
                    // historyEntryCount items.
                    if (tempVersion.Major >= 4)
                    {
                        if (tempVersion.Minor >= 5)
                        {
                            this.historyEntries.Add(new HistoryEntry45(this.FileReader));
                        }
                        else
                        {
                            this.historyEntries.Add(new HistoryEntry4x(this.FileReader));
                        }
                    }
                    else
                    {
                        // The entry is not consumed, so no further entries can be read.
                        break;
                    }
                }

                // Sorting uses HistoryEntry's comparison, which defines what LastHistoryEntry
                // returns.
                this.historyEntries.Sort();
                // Set only after a full parse, so a read that throws is retried on the next
                // access.
                this.SectionHasBeenRead = true;

            this.FileReader.BaseStream.Seek(fileStreamReaderLocation, SeekOrigin.Begin);
        }
        #endregion
    }
}
