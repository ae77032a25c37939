using System;
using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    ///     This is really only useful for expanding files in the virtual filesystem
    /// </summary>
    /// <remarks>
    ///     Hard to tell
    /// </remarks>
    public class _SOFTFS_IND_FILE_BLOCK_ROOT_DATA
    {
        /// <summary>
        ///     The actual file data
        /// </summary>
        private UInt32[] fileDataTable;

        /// <summary>
        ///     Indirection table
        /// </summary>
        private UInt32 indirectionTableIndex;

        /// <summary>
        ///     "Double" Indirection table
        /// </summary>
        private UInt32 doubleIndirectionTableIndex;

        /// <summary>
        ///     "Triple" Indirection table
        /// </summary>
        private UInt32 tripleIndirectionTableIndex;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="fileReader">The .cfs file</param>
        public _SOFTFS_IND_FILE_BLOCK_ROOT_DATA(BinaryReader fileReader)
        {
            // The layout is fixed: 20 direct 32-bit entries, then three indirection indices. That
            // is 23 values, or 92 bytes.
            this.fileDataTable = new UInt32[20];
            for (int i = 0; i < this.fileDataTable.Length; i++)
            {
                fileDataTable[i] = fileReader.ReadUInt32();
            }

            // The order is single, then double, then triple. Reordering these reads would swap the
            // three values.
            this.indirectionTableIndex = fileReader.ReadUInt32();
            this.doubleIndirectionTableIndex = fileReader.ReadUInt32();
            this.tripleIndirectionTableIndex = fileReader.ReadUInt32();
        }

        /// <summary>
        ///     The file data table
        /// </summary>
        public UInt32[] FileDataTable
        {
            // This returns the internal array itself, so changes made by a caller alter this
            // object.
            get
            {
                return this.fileDataTable;
            }
        }

        /// <summary>
        ///     Indicates whether there is an value in the indirection table
        /// </summary>
        public UInt32 IndirectionTableIndex
        {
            get
            {
                return this.indirectionTableIndex;
            }
        }

        /// <summary>
        ///     Indicates whether there is an value in the double indirection table
        /// </summary>
        public UInt32 DoubleIndirectionTableIndex
        {
            get
            {
                return this.doubleIndirectionTableIndex;
            }
        }

        /// <summary>
        ///     Indicates whether there is an value in the triple indirection table
        /// </summary>
        public UInt32 TripleIndirectionTableIndex
        {
            get
            {
                return this.tripleIndirectionTableIndex;
            }
        }
    }

    /// <summary>
    ///     Represents a _ContainerRunFile in the '.cfs' file
    /// </summary>
    public class RunFileContainer : Container
    {
        /// <summary>
        ///     The data index table
        /// </summary>
        private _SOFTFS_IND_FILE_BLOCK_ROOT_DATA dataIndexTable;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="fileReader">The reader for the '.cfs' file</param>
        public RunFileContainer(BinaryReader fileReader)
            : base(fileReader)
        {
            // read the container - has to be called 
            this.ReadContainer(fileReader);
        }

        /// <summary>
        ///     Reads the container 
        /// </summary>
        /// <param name="fileReader">The stream reader for the '.cfs' file</param>
        protected void ReadContainer(BinaryReader fileReader)
        {
            // This is read straight after the 90-byte common header without looking at
            // StorageType, so every run-file container is parsed with this layout.
            dataIndexTable = new _SOFTFS_IND_FILE_BLOCK_ROOT_DATA(fileReader);
        }

        /// <summary>
        ///     Gets the data index table (may not be applicable)
        /// </summary>
        public _SOFTFS_IND_FILE_BLOCK_ROOT_DATA DataIndexTable
        {
            get
            {
                return dataIndexTable;
            }
        }
    }

}
