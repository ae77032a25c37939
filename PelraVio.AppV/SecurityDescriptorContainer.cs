using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents a Security Descriptor Container
    /// </summary>
    public class SecurityDescriptorContainer: Container
    {
        /// <summary>
        ///     Requsite block object
        /// </summary>
        private StorageBlockInfoTable storageBlockTable;

        /// <summary>
        ///     Represents the 'Security Descriptor' Container
        /// </summary>
        /// <param name="fileReader">The reader for the '.cfs' file</param>
        public SecurityDescriptorContainer(BinaryReader fileReader)
            : base(fileReader)
        {
            // null initialize
            this.storageBlockTable = null;

            // read the container - has to be called 
            this.ReadContainer(fileReader);
        }

        /// <summary>
        ///     Reads the container 
        /// </summary>
        /// <param name="fileReader">The stream reader for the '.cfs' file</param>
        protected void ReadContainer(BinaryReader fileReader)
        {
            // This is the same bit test as RootDirectoryContainer, and the file table wins when
            // both bits are set. With neither bit set, nothing past the header is read and
            // StorageBlockTable stays null.
            if ((this.Header.StorageType & DataStorageType.SCI_USES_FILE_TABLE) == DataStorageType.SCI_USES_FILE_TABLE)
            {
                // continue to read
                this.storageBlockTable = new StorageBlockInfoTable(fileReader);
            }
            else if ((this.Header.StorageType & DataStorageType.SCI_USES_STRUCURE_LIST) == DataStorageType.SCI_USES_STRUCURE_LIST)
            {
                // structure lists are not read for this container
            }
        }

        /// <summary>
        ///     Gets the storage block table
        /// </summary>
        public StorageBlockInfoTable StorageBlockTable
        {
            // This is null unless the header's storage type has the file-table bit.
            get { return this.storageBlockTable; }
        }
    }
}
