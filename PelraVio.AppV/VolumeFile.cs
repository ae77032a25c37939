namespace PelraVio.AppV
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Instance of the AppV volume formatted file.
    /// </summary>
    public class VolumeFile : IDisposable
    {
        #region Private Fields

        /// <summary>
        /// File input stream to the AppV package file.
        /// </summary>
        private FileStream inputStream;

        /// <summary>
        /// Reader for the file.
        /// </summary>
        private BinaryReader fileReader;

        /// <summary>
        /// Primary Volume Container
        /// </summary>
        private VolumeContainer volumeContainerPrimary;

        /// <summary>
        /// Secondary Volume Container
        /// </summary>
        private VolumeContainer volumeContainerSecondary;

        /// <summary>
        /// Container Allocation Map
        /// </summary>
        private ContainerAllocationMap containerMap;

        /// <summary>
        /// Security Descriptors Container
        /// </summary>
        private SecurityDescriptorContainer securityDescriptors;

        /// <summary>
        /// Storage Allocation Map 
        /// </summary>
        private StorageAllocationMap storageAllocationMap;

        /// <summary>
        /// Root Directory 
        /// </summary>
        private RootDirectoryContainer rootDirectory;

        /// <summary>
        /// Table of containers for the AppV package
        /// </summary>
        private Collection<Container> containerTable;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeFile" /> class.
        /// </summary>
        /// <param name="filePath">File path to the AppV volume file</param>
        public VolumeFile(string filePath)
        {
            this.containerTable = new Collection<Container>();
            if (File.Exists(filePath))
            {
                int bytesRead = 0;
                this.inputStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                this.fileReader = new BinaryReader(this.inputStream, Encoding.UTF8);
                try
                {
                    uint containerBlockSize = 0;
                    uint storageBlockSize = 0;
                    VolumeContainer temp;
                    // Each VolumeContainer read consumes bytes from the reader. Reading continues
                    // until one reports a non-zero ContainerBlockSize or the stream ends.
                    while (this.fileReader.BaseStream.Position != this.fileReader.BaseStream.Length && containerBlockSize == 0)
                    {
                        temp = new VolumeContainer(this.fileReader);
                        containerBlockSize = temp.ContainerBlockSize;
                        storageBlockSize = temp.StorageBlockSize;
                    }

                    // Returning here does not throw. The instance keeps the file open with no
                    // containers loaded, so Dispose is still required.
                    if (containerBlockSize == 0)
                    {
                        return;
                    }

                    if (storageBlockSize == 0)
                    {
                        return;
                    }

                    // Seek to the beginning of the file.
                    this.fileReader.BaseStream.Seek(0, SeekOrigin.Begin);

                    int containerCount = 0;
                    // One container block per read, capped at the file length so a small file does
                    // not get a larger buffer.
                    byte[] tempData = new byte[Math.Min(containerBlockSize, this.fileReader.BaseStream.Length)];

                    // Only recognised container types count toward the limit of 16. Empty, package
                    // and link blocks are read past without counting.
                    while (this.fileReader.BaseStream.Position != this.fileReader.BaseStream.Length
                        && containerCount < 16)
                    {
                        // Reading the container data.
                        bytesRead = this.fileReader.Read(tempData, 0, tempData.Length);
                        MemoryStream tempEntryStream = new MemoryStream(tempData, false);
                        BinaryReader tempEntryReader = new BinaryReader(tempEntryStream);
                        CommonHeader ch = new CommonHeader(tempEntryReader);
                        // Rewinds so each container constructor parses from the block start,
                        // header included.
                        tempEntryReader.BaseStream.Seek(0, SeekOrigin.Begin);
                        switch (ch.TypeId)
                        {
                            case ContainerType.VOLUME_CONTAINER_P:
                                this.volumeContainerPrimary = new VolumeContainer(tempEntryReader);
                                containerCount++;
                                break;
                            case ContainerType.VOLUME_CONTAINER_S:
                                this.volumeContainerSecondary = new VolumeContainer(tempEntryReader);
                                containerCount++;
                                break;
                            case ContainerType.CONTAINER_ALLOCATION_MAP:
                                this.containerMap = new ContainerAllocationMap(tempEntryReader);
                                containerCount++;
                                break;

                            case ContainerType.SECURITY_DESCRIPTOR:
                                this.securityDescriptors = new SecurityDescriptorContainer(tempEntryReader);
                                containerCount++;
                                break;

                            case ContainerType.STORE_ALLOCATION_MAP:
                                this.storageAllocationMap = new StorageAllocationMap(tempEntryReader);
                                containerCount++;
                                break;

                            // Counted toward the limit but not parsed.
                            case ContainerType.CONTAINER_RESERVED:
                                containerCount++;
                                break;

                            case ContainerType.PACKAGE_DIRECTORY:
                                this.rootDirectory = new RootDirectoryContainer(tempEntryReader);
                                containerCount++;
                                break;

                            case ContainerType.CONTAINER_EMPTY:
                                break;
                            case ContainerType.CONTAINER_PACKAGE:
                                break;
                            case ContainerType.LINK_DATA:
                                break;
                        }

                        tempEntryReader.Close();
                        tempEntryStream.Close();
                        tempEntryStream.Dispose();
                    }

                    // containerMap is null when no allocation map block was read. The resulting
                    // exception goes through the catch below, which disposes and rethrows.
                    this.containerMap.Process(this.containerTable, containerBlockSize, storageBlockSize, this.fileReader);
                }
                catch
                {
                    // The caller never receives the instance when construction fails, so the
                    // streams are closed here before rethrowing.
                    this.Dispose();
                    throw;
                }
            }
            else
            {
                // Thrown before any stream is opened, so nothing needs disposing.
                throw new FileNotFoundException("The specified file could not be found.", filePath);
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the primary volume container.
        /// </summary>
        public VolumeContainer VolumeContainerPrimary
        {
            get { return this.volumeContainerPrimary; }
        }

        /// <summary>
        /// Gets the secondary volume container.
        /// </summary>
        public VolumeContainer VolumeContainerSecondary
        {
            get { return this.volumeContainerSecondary; }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns the Root Directories of the AppV Volume File
        /// </summary>
        /// <returns>
        /// Returns the Root Directories of the AppV Volume File
        /// </returns>
        public _DIRECTORY_STRUCT_PRIMARY[] GetRootDirectories()
        {
            // rootDirectory is null when no package directory block was read, and this line then
            // throws.
            _DIRECTORY_STRUCT_PRIMARY[] toReturn = new _DIRECTORY_STRUCT_PRIMARY[this.rootDirectory.ChildDirectories.Count];
            this.rootDirectory.ChildDirectories.CopyTo(toReturn, 0);
            return toReturn;
        }

        /// <summary>
        /// Returns the Child containers for the specified parent container index.
        /// </summary>
        /// <param name="parentContainerIndex">Parent Container Index</param>
        /// <returns>Child containers for the specified parent container index</returns>
        public Container[] GetChildContainers(uint parentContainerIndex)
        {
            List<Container> containers = new List<Container>();
            foreach (Container entry in this.containerTable)
            {
                if (entry.Header.ContainerIndex == parentContainerIndex)
                {
                    containers.Add(entry);
                }
            }

            // Returns an empty array, not null, when nothing matches.
            Container[] toReturn = new Container[containers.Count];
            containers.CopyTo(toReturn);
            return toReturn;
        }

        /// <summary>
        /// Returns the Container for the specified component index.
        /// </summary>
        /// <param name="containerIndex">Container index</param>
        /// <returns>Container for the specified component index</returns>
        public Container GetContainer(uint containerIndex)
        {
            // Returns the first match in table order, or null when none matches.
            Container found = null;
            foreach (Container entry in this.containerTable)
            {
                if (entry.Header.ContainerIndex == containerIndex)
                {
                    found = entry;
                    break;
                }
            }

            return found;
        }

        public void Dispose()
        {
            // Closing the reader also closes the stream it wraps. Closing the stream again is
            // harmless.
            this.fileReader.Close();
            this.inputStream.Close();
            this.inputStream.Dispose();
        }
        #endregion

    }
}
