using System;
using System.IO;

using System.Collections.ObjectModel;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents a Container Allocation Map container
    /// </summary>
    /// <remarks>
    ///     This type of container is very nebulous - the MSDN pseudocode 
    ///     is't really accurate at all, so use caution when trying to pull 
    ///     data out of this container.
    /// </remarks>
    public class ContainerAllocationMap : Container
    {
        /// <summary>
        ///     Indicates how many blocks the map consists of.
        /// </summary>
        private UInt32 blockCount;
        
        /// <summary>
        ///     Specifies the index allocation bit map length in bytes.
        /// </summary>
        private UInt32 mapLength;
        
        /// <summary>
        ///     The collection of storage block entries
        /// </summary>
        private StorageBlockInfoTable storageBlockTable;

        /// <summary>
        ///     Constructor to read a ContainerAllocationMap from a stream
        /// </summary>
        /// <param name="fileReader">The stream that we are reading from</param>
        public ContainerAllocationMap(BinaryReader fileReader)
            : base(fileReader)
        {
            // The base constructor has already read the common header. The fields specific to this
            // container are read immediately afterwards from the same position.
            this.storageBlockTable = null;
            this.ReadContainer(fileReader);
        }
        
        /// <summary>
        ///     Read the container
        /// </summary>
        /// <param name="fileReader"></param>
        protected void ReadContainer(BinaryReader fileReader)
        {
            // Two 32-bit values come first, followed directly by the storage block table.
            blockCount = fileReader.ReadUInt32();
            mapLength = fileReader.ReadUInt32();

            //  This isn't the bitmap, but I don't know how to process the BitMap yet
            //  so we are going to have to input the entries.
            this.storageBlockTable = new StorageBlockInfoTable(fileReader);
        }

        /// <summary>
        ///     Gets the block count
        /// </summary>
        public UInt32 BlockCount
        {
            get
            {
                return this.blockCount;
            }
        }

        /// <summary>
        ///     Gets or sets the map length - this needs to be set to 0.  
        ///     The length is calculated at run-time by the server.
        /// </summary>
        public UInt32 MapLength
        {
            get
            {
                return this.mapLength;
            }
            // The assigned value is ignored, and mapLength always becomes 0.
            set
            {
                // Seed value should be 0 (this is a hint that it is calculated)
                // This is set by server by looking at the actual amount of blocks
                this.mapLength = 0;
            }
        }

        /// <summary>
        ///     Gets the map of the container (unknown)
        /// </summary>
        public StorageBlockInfoTable StorageBlockTable
        {
            get
            {
                return this.storageBlockTable;
            }
        }

        /// <param name="containerTable"></param>
        /// <param name="containerSize"></param>
        /// <param name="storageBlockSize"></param>
        /// <param name="fileReader"></param>
        public void Process(Collection<Container> containerTable, UInt32 containerSize, UInt32 storageBlockSize, BinaryReader fileReader)
        {
            // For each storage block record that has a location, reads BlockCount consecutive
            // blocks of storageBlockSize bytes. Each block is split into containerSize-byte slots,
            // and recognised non-empty containers are added to containerTable. This moves
            // fileReader's position and does not restore it.
            int blocksMapped = 0;
            int containersImported = 0;
            long foundAtOffset;

            // process all of the blocks in the storage table
            foreach (StorageBlockInfo block in this.storageBlockTable)
            {
                // start reading the blocks from blockcount pointer
                blocksMapped = 0;
                containersImported = 0;

                // -1 means the record has no location in the file, and the record is skipped.
                foundAtOffset = block.GetOffset(containerSize, storageBlockSize);
                if (foundAtOffset != -1)
                {
                    // go to the scription block in the file
                    fileReader.BaseStream.Seek(foundAtOffset, SeekOrigin.Begin);

                    // process the storage blocks from here and extract the containers
                    while (blocksMapped < block.BlockCount)
                    {
                        // Go to where the storage block is
                        byte[] storageSectionTable = new byte[storageBlockSize];

                        // read the entire storage block into memory
                        int bytesRead = fileReader.Read(storageSectionTable, 0 , storageSectionTable.Length);
                        // Read-only view over this block's bytes. Each container slot is sliced
                        // from it.
                        MemoryStream memStream = new MemoryStream(storageSectionTable, false);
                        BinaryReader memReader = new BinaryReader(memStream);
                        blocksMapped++;

                        // process all the containers within this block
                        for (long containerMappedCount = 0; containerMappedCount < memReader.BaseStream.Length; containerMappedCount += containerSize)
                        {
                            // read the container from the in-memory section
                            byte[] container = new byte[containerSize];
                            memReader.Read(container, 0, container.Length);

                            MemoryStream containerMemStream = new MemoryStream(container, false);
                            BinaryReader containerMemReader = new BinaryReader(containerMemStream);
                            // Reads only the common header to learn the type. The slot is rewound
                            // before the typed constructor parses it again.
                            CommonHeader header = new CommonHeader(containerMemReader);

                            // identify the container type and add to the local collection
                            // if it is not empty
                            if (header.TypeId != ContainerType.CONTAINER_EMPTY)
                            {
                                containersImported++;
                                // The typed container constructors expect to start at the common
                                // header.
                                containerMemReader.BaseStream.Seek(0, SeekOrigin.Begin);

                                switch (header.TypeId)
                                {
                                    // goes at beginning 
                                    case ContainerType.PACKAGE_DIRECTORY:
                                    // Goes at the end
                                    case ContainerType.RUN_DIRECTORY:
                                        {
                                            NonRootDirectoryContainer directoryContainer 
                                                = new NonRootDirectoryContainer(containerMemReader);

                                            // Directories without a storage block table are added
                                            // without expansion.
                                            if (directoryContainer.StorageBlockTable != null)
                                            {
                                                // It's important to call Process() after we create the folder because
                                                // it is recursive.
                                                directoryContainer.Process(containerSize, storageBlockSize, fileReader);
                                            }

                                            containerTable.Add(directoryContainer);
                                            break;
                                        }

                                    // Goes at the Begining
                                    case ContainerType.CONTAINER_PACKAGE:
                                        {
                                            PackageContainer packageContainer 
                                                = new PackageContainer(containerMemReader);

                                            containerTable.Add(packageContainer);
                                            break;
                                        }
                                    case ContainerType.RUN_FILE:
                                        {
                                            RunFileContainer runFile = new RunFileContainer(containerMemReader);
                                            containerTable.Add(runFile);
                                            break;
                                        }
                                    case ContainerType.PACKAGE_FILE:
                                        {
                                            PackageFileContainer packageFile
                                                = new PackageFileContainer(containerMemReader);
                                            containerTable.Add(packageFile);
                                            break;
                                        }
                                    case ContainerType.CONTAINER_EMPTY:
                                        {
                                            // this will happen...
                                            break;
                                        }
                                    // Deleted, reserved and security descriptor containers are
                                    // recognised but never added to containerTable.
                                    case ContainerType.PACKAGE_DELETED:
                                        {
                                            // maybe not next time
                                            break;
                                        }
                                    case ContainerType.CONTAINER_RESERVED:
                                        {
                                            // let's hope not
                                            break;
                                        }
                                    case ContainerType.SECURITY_DESCRIPTOR:
                                        {
                                            // should get this at startup
                                            break;
                                        }
                                }
                            }

                            containerMemReader.Close();
                            containerMemStream.Close();
                            containerMemStream.Dispose();
                        }

                        // cleanup
                        memReader.Close();
                        memStream.Close();
                        memStream.Dispose();
                    }
                }
            }
        }
    }
}
