using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents a Root Container - this is basically just 
    ///     'Primary Directory List' on MSDN.
    /// </summary>
    public class RootDirectoryContainer: Container
    {
        /// <summary>
        ///     Requsite block object
        /// </summary>
        private StorageBlockInfoTable storageBlockTable;

        /// <summary>
        ///     Detailed directory storage reference
        /// </summary>
        private Collection<_DIRECTORY_STRUCT_PRIMARY> childDirectories;

        /// <summary>
        ///     Represents the Root Directory Container
        ///     - otherwise known as Primary Directory List
        /// </summary>
        /// <param name="fileReader">The reader for the '.cfs' file</param>
        public RootDirectoryContainer(BinaryReader fileReader)
            : base(fileReader)
        {
            // iniitalize collection
            this.childDirectories = new Collection<_DIRECTORY_STRUCT_PRIMARY>();
            // This stays null unless the header's storage type has the file-table bit. Callers
            // must check for null before use.
            this.storageBlockTable = null;

            // read the container - has to be called 
            this.ReadContainer(fileReader);
        }


        /// <summary>
        ///     Reads the directory container
        /// </summary>
        /// <param name="fileReader"></param>
        protected void ReadContainer(BinaryReader fileReader)
        {
            // The equiv of a _DIR_STRUCT_PRIMARY when we get first in to 
            // the Primary Container
            _DIRECTORY_STRUCT_PRIMARY primaryContainerStruct = new _DIRECTORY_STRUCT_PRIMARY(fileReader);

            // The file-table bit is tested first. When both bits are set, only the block table is
            // read and ChildDirectories stays empty. With neither bit set, nothing more is read.
            if ((this.Header.StorageType & DataStorageType.SCI_USES_FILE_TABLE) == DataStorageType.SCI_USES_FILE_TABLE)
            {
                // continue to read
                this.storageBlockTable = new StorageBlockInfoTable(fileReader);
            }
            else if ((this.Header.StorageType & DataStorageType.SCI_USES_STRUCURE_LIST) == DataStorageType.SCI_USES_STRUCURE_LIST)
            {
                // read in the directory structs
                this.ReadDirectoryStructs(fileReader);
            }
        }

        /// <summary>
        ///     Detailed reader for directory structs
        /// </summary>
        /// <param name="reader"></param>
        private void ReadDirectoryStructs(BinaryReader reader)
        {
            // read the first entry - we do this as a do-while because we need to check to see if 
            // the entry is valid by type (not _empty_).  This can be changed to have a while loop,
            // but an initial read is needed to get the ball rolling.
            do
            {
                // Because this is a do-while loop, at least one struct is read even if the stream
                // is already at its end. Reading then continues until the end of the stream, so
                // the list is taken to run to the end of the file.
                _DIRECTORY_STRUCT_PRIMARY directory = new _DIRECTORY_STRUCT_PRIMARY(reader);

                // Entries of type _empty_ are still read, which advances the stream, but they are
                // not kept. Positions in ChildDirectories therefore do not match slot positions in
                // the file.
                if (directory.StructureType != StructureTypeId._empty_)
                {
                    this.childDirectories.Add(directory);
                }
            }
            while (reader.BaseStream.Length > reader.BaseStream.Position);
        }

        /// <summary>
        ///     Gets the storage block table
        /// </summary>
        public StorageBlockInfoTable StorageBlockTable
        {
            get { return this.storageBlockTable; }
        }

        /// <summary>
        ///     Gets the child directories
        /// </summary>
        /// <remarks>
        ///     This really isn't a directory container, it's really a file container.
        /// </remarks>
        public Collection<_DIRECTORY_STRUCT_PRIMARY> ChildDirectories
        {
            get { return this.childDirectories; }
        }
    }
}
