using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Processes an App-V formatted .cp file
    /// </summary>
    public class CpFile : IDisposable
    {
        #region Members

        /// <summary>
        ///     Header information about the .cp file
        /// </summary>
        private CpFileHeader header;

        /// <summary>
        ///     The mapping informatino - used internally
        /// </summary>
        private VfsMappingList vfsMappingList;

        /// <summary>
        ///     The collection of registry entries
        /// </summary>
        private VirtualRegistryEntryList virtualRegistryData;

        /// <summary>
        ///     List of excluded fonts
        /// </summary>
        private FontPathEntryList fontPathList;

        /// <summary>
        ///     COntains information about the path of each
        ///     file in the virtual file system.
        /// </summary>
        private VfsSourcePathList vfsSourcePathList;

        /// <summary>
        ///     Contains information about the NT objects that have been excluded.
        /// </summary>
        private NtObjectList excludedObjectsList;

        private MachineVirtualRegistryData virtualMachineRegistryData;

        private VirtualRegistryEntryList virtualUserRegistryData;

        private UniqueIDCopy uniqueIdCopySection;

        /// <summary>
        ///     Collection of data sections that have been detected
        /// </summary>
        private List<DataSection> dataSections;

        /// <summary>
        ///     Internal stream reader
        /// </summary>
        private FileStream inputStream;

        /// <summary>
        ///     Internal file reader
        /// </summary>
        private BinaryReader reader;

        #endregion

        /// <summary>
        ///     Creates a new instance of CpFile and opens the stream
        /// </summary>
        /// <param name="filePath">Path to the .CX file</param>
        public CpFile(string filePath)
        {
            // Created before the file check, so the list is never null on a constructed instance.
            this.dataSections = new List<DataSection>();

            if (File.Exists(filePath))
            {
                this.inputStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // ASCII is the encoding PeekChar uses to decode the first byte.
                this.reader = new BinaryReader(this.inputStream, System.Text.Encoding.ASCII);

                try
                {
                    // PeekChar returns -1 for an empty file. All section fields then stay null.
                    if (reader.PeekChar() != -1)
                    {
                        // read the header
                        header = new CpFileHeader(this.reader);

                        // now we need to get each section
                        UInt32 nextSectionOffset = this.header.FirstSectionOffset;
                        // UInt32.MaxValue ends the chain. Each section supplies the absolute
                        // offset of the next one.
                        while (nextSectionOffset != UInt32.MaxValue)
                        {
                            reader.BaseStream.Seek(nextSectionOffset, SeekOrigin.Begin);
                            DataSection section = new DataSection(reader);

                            // add this to the internal tracking list
                            this.dataSections.Add(section);

                            // track the offset to the next section
                            nextSectionOffset = section.NextSectionOffset;

                            // initialize the data stream objects
                            switch (section.SectionType)
                            {
                                case SectionIdentifierCode.UniqueIdCopy:
                                    this.uniqueIdCopySection = new UniqueIDCopy(section.GetSectionData());
                                    break;

                                case SectionIdentifierCode.NtObjectExclusionList:
                                    this.excludedObjectsList = new NtObjectList(section.GetSectionData());
                                    break;

                                case SectionIdentifierCode.MappingDataForVfsEntries:
                                    this.vfsMappingList = new VfsMappingList(section.GetSectionData());
                                    break;

                                case SectionIdentifierCode.ListOfVfsSourcePaths:
                                    this.vfsSourcePathList = new VfsSourcePathList(section.GetSectionData());
                                    break;

                                case SectionIdentifierCode.VirtualRegistryData:
                                    this.virtualRegistryData = new VirtualRegistryEntryList(section.GetSectionData());
                                    break;
                            
                                case SectionIdentifierCode.VirtualRegistryDataUser:
                                    this.virtualUserRegistryData = new VirtualRegistryEntryList(section.GetSectionData());
                                    break;

                                case SectionIdentifierCode.VirtualRegistryDataMachine:
                                    this.virtualMachineRegistryData = new MachineVirtualRegistryData(section.GetSectionData());
                                    break;

                                case SectionIdentifierCode.Fonts:
                                    this.fontPathList = new FontPathEntryList(section.GetSectionData());
                                    break;
                            }
                        }
                    }
                }
                finally
                {
                    // close the reader and file stream
                    reader.Close();
                    inputStream.Close();
                    inputStream.Dispose();
                }
            }
            else
            {
                // Thrown before any stream is opened, so nothing needs closing.
                throw new FileNotFoundException("The specified file could not be found.", filePath);
            }
        }

        /// <summary>
        ///     Gets the header
        /// </summary>
        public CpFileHeader Header
        {
            get
            {
                return this.header;
            }
        }

        /// <summary>
        ///     Gets the registry data list
        /// </summary>
        public VirtualRegistryEntryList VirtualRegistry
        {
            get
            {
                return this.virtualRegistryData;
            }
        }

        #region IDisposable implementation

        /// <summary>
        ///     Disposes of the resources used during reading
        /// </summary>
        public void Dispose()
        {
            // The constructor already closed both objects. Closing a closed BinaryReader or
            // FileStream again has no effect.
            reader.Close();
            inputStream.Close();
            inputStream.Dispose();
        }

        #endregion
    }
}
