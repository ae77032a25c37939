using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents the guesstimated _BLOCK_MAP_ENTRY
    /// </summary>
    public class BlockMapEntry
    {
        #region Data members


        /// <summary>
        ///     Unknown - it's related to the ID of the item to expunge or something,
        ///     because it has the GUID at the beginning.
        /// </summary>
        private byte[] directoryEntryId;

        /// <summary>
        ///     How many integers exist in offsetList
        /// </summary>
        private int dataBlockCount;

        /// <summary>
        ///     The list of offsets
        /// </summary>
        private int[] offsetList;

        #endregion Data members

        /// <summary>
        ///     Creates a new instance of BlockMapEntry and reads it from the stream
        /// </summary>
        /// <param name="fileReader">The file stream reader</param>
        public BlockMapEntry(BinaryReader fileReader)
        {
            // The four ID bytes come first and the 32-bit count second. The reads must follow the
            // file layout exactly, or every later field in the stream shifts.
            this.directoryEntryId = fileReader.ReadBytes(4);
            // The count is used as read. A negative value makes the array allocation throw, and a
            // count of zero gives an empty Offsets array with nothing more consumed.
            this.dataBlockCount = fileReader.ReadInt32();

            // now we read in the number of offsets indicated in the 
            // dataBlockCount property

            this.offsetList = new int[this.dataBlockCount];

            // read the n unknown integers
            for (int i = 0; i < this.dataBlockCount; i++)
            {
                // Each offset is a little-endian 32-bit value. Running out of stream here throws
                // EndOfStreamException before the entry is complete.
                this.offsetList[i] = fileReader.ReadInt32();
            }
        }

        /// <summary>
        ///     Gets the entry block ID
        /// </summary>
        public byte[] DirectoryEntryId
        {
            get
            {
                return this.directoryEntryId;
            }
        }

        /// <summary>
        ///     Gets the number of data blocks in the entry
        /// </summary>
        public int DataBlockCount
        {
            get
            {
                return this.dataBlockCount;
            }
        }

        /// <summary>
        ///     Gets the list of offsets.
        /// </summary>
        public int[] Offsets
        {
            get
            {
                return this.offsetList;
            }
        }
    }
}
