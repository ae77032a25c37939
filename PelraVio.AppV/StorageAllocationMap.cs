using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    /// Provides access to storage (block allocation) within an App-V block. 
    /// </summary>
    /// <remarks>
    /// 
    /// A StorageAllocationMap, or SAM, contains a pointer, sized to match the storage blocks 
    /// within a file - so in the case of an AppV 4.0 package the StorageBlockTable will have 
    /// 524,288 byte entries - each with a long array for the 64bit offsets, and an integer 
    /// length - such that each entry represents 512Kb of storage within the virtual drive of an 
    /// App-V package. 
    /// </remarks>
    public class StorageAllocationMap : Container
    {
        private uint blockCount;
        private uint mapLength;
        private StorageBlockInfoTable storageBlockTable;

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageAllocationMap"/> class.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        public StorageAllocationMap(BinaryReader fileReader): base(fileReader) 
        {
            // The base constructor has already run with the same reader, so the fields below are
            // read from wherever Container left the stream.
            storageBlockTable = null;
            ReadContainer(fileReader);
        }

        /// <summary>
        /// Reads the container.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        protected void ReadContainer(BinaryReader fileReader)
        {
            // The order must match the file: block count, map length, then the block table.
            // BinaryReader always reads little-endian.
            blockCount = fileReader.ReadUInt32();
            mapLength = fileReader.ReadUInt32();
            storageBlockTable = new StorageBlockInfoTable(fileReader);
        }

        /// <summary>
        /// Gets the block count.
        /// </summary>
        /// <value>The block count.</value>
        public uint BlockCount
        {
            get { return blockCount; }
        }

        /// <summary>
        /// Gets or sets the length of the map.
        /// </summary>
        /// <value>The length of the map.</value>
        public uint MapLength
        {
            get { return mapLength; }
            // Changing MapLength does not re-read or resize StorageBlockTable.
            set { mapLength = value; }
        }
        /// <summary>
        /// Gets the storage block table.
        /// </summary>
        /// <value>The storage block table.</value>
        public StorageBlockInfoTable StorageBlockTable
        {
            get
            {
                return storageBlockTable;
            }
        }
    }
}
