using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace PelraVio.AppV
{
    /// <summary>
    /// Index section holding a security descriptor subsection followed by a directory map
    /// subsection. Both are decoded with the compression method passed to the constructor.
    /// </summary>
    public class CompressedIndexHeader: HeaderMetadataSection 
    {
        private byte[] reserved;
        private int compressionType;
        private bool securityDescriptorsEnforced;
        private int securityDescriptorSubsectionSize;
        private int directoryMapSectionSize;
        private List<SecdEntry> securityEntries;
        private DirectoryMapEntryCollection directoryMapEntries;
        private CompressionMethod compressionUsed;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CompressedIndexHeader"/> class.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        /// <param name="compressionInUse">The compression in use.</param>
        public CompressedIndexHeader(BinaryReader fileReader,CompressionMethod compressionInUse): base(fileReader) 
        {
            // Selects how ReadSection decodes both subsections. The compression field read from
            // the section is not consulted for this.
            compressionUsed = compressionInUse;
        }
        /// <summary>
        /// Gets a value indicating whether [security descriptors enforced].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [security descriptors enforced]; otherwise, <c>false</c>.
        /// </value>
        public bool SecurityDescriptorsEnforced
        {
            get { ReadSection(); return securityDescriptorsEnforced; }
        }

        /// <summary>
        /// Gets the size of the security descriptor subsection.
        /// </summary>
        /// <value>The size of the security descriptor subsection.</value>
        public int SecurityDescriptorSubsectionSize
        {
            get { ReadSection(); return securityDescriptorSubsectionSize; }
        }

        /// <summary>
        /// Gets the size of the directory map section.
        /// </summary>
        /// <value>The size of the directory map section.</value>
        public int DirectoryMapSectionSize
        {
            get { ReadSection(); return directoryMapSectionSize; }
        }

        /// <summary>
        /// Gets the security entries.
        /// </summary>
        /// <value>The security entries.</value>
        public List<SecdEntry> SecurityEntries
        {
            get { ReadSection(); return securityEntries; }
        }
        /// <summary>
        /// Gets the directory entries.
        /// </summary>
        /// <value>The directory entries.</value>
        public DirectoryMapEntryCollection DirectoryEntries
        {
            get { ReadSection(); return directoryMapEntries; }
        }

        /// <summary>
        /// Gets the name of the root directory.
        /// </summary>
        /// <value>The name of the root directory.</value>
        public string RootDirectory
        {
            get 
            {
                // Goes through DirectoryEntries so the section is loaded before the root entry is
                // searched.
                DirectoryMapEntry dme = DirectoryEntries.FindRootEntry();
                return dme.LongFileName;
            }
        }

        /// <summary>
        /// Finds the OS guard file guid.
        /// </summary>
        public Guid FindOSGuardFileGuid()
        {
            ReadSection();
            // Only direct children of the root are searched, with an ordinal case-insensitive name
            // match. Guid.Empty is returned when there is no such file.
            DirectoryMapEntry rootDirEntry = directoryMapEntries.FindRootEntry();
            DirectoryMapEntryCollection entries = directoryMapEntries.FindChildItems(rootDirEntry.ID);
            for (int i = 0; i < entries.Count; i++)
            {
                if (string.Compare(entries[i].LongFileName, "osguard.cp", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return entries[i].ID;
                }
            }
            return Guid.Empty;
        }
        /// <summary>
        /// Reads the section.
        /// </summary>
        protected override void ReadSection()
        {

            if (SectionHasBeenRead) return;
  
            long originalPos = FileReader.BaseStream.Position;

            // Seek past the 9-byte section header
            FileReader.BaseStream.Seek(StartPositionInFile + CommonSectionHeader.HeaderSize, SeekOrigin.Begin);

            // Both collections are created before any reads, because the entry readers clear and
            // fill them.
            securityEntries = new List<SecdEntry>();
            directoryMapEntries = new DirectoryMapEntryCollection();
            compressionType = 0;
            securityDescriptorsEnforced = true;

            // Fixed part after the common header is 16 bytes: a 4-byte compression value, a 1-byte
            // flag, 3 reserved bytes and two 4-byte subsection sizes.
            compressionType = FileReader.ReadInt32();
            // Any byte other than 1 means descriptors are not enforced.
            securityDescriptorsEnforced = FileReader.ReadByte() == 1 ? true : false;
            reserved = FileReader.ReadBytes(3);
            securityDescriptorSubsectionSize = FileReader.ReadInt32();
            directoryMapSectionSize = FileReader.ReadInt32();
            // Order matters: both readers consume from the current position, and the security
            // subsection lies before the directory map.
            ReadSecurityDescriptorEntries(FileReader,compressionUsed);
            ReadDirectoryEntries(FileReader,compressionUsed);

            SectionHasBeenRead = true;

            // Restores the caller's position so the lazy read does not disturb other users of the
            // shared reader.
            FileReader.BaseStream.Seek(originalPos, SeekOrigin.Begin);
        }

        /// <summary>
        /// Reads the stream.
        /// </summary>
        /// <param name="inflatorStream">The inflator stream.</param>
        private static MemoryStream ReadStream(Stream inflatorStream)
        {
            // Drains the decompressing stream in 100-byte chunks until Read returns 0. The result
            // is rewound so parsing starts at offset 0.
            MemoryStream memStream = new MemoryStream();
            byte[] readBuffer = new byte[100];
            long bytesReadTotal = 0;
            int bytesRead = inflatorStream.Read(readBuffer, 0, readBuffer.Length);
            while (bytesRead > 0)
            {
                bytesReadTotal += bytesRead;
                memStream.Write(readBuffer, 0, bytesRead);
                bytesRead = inflatorStream.Read(readBuffer, 0, readBuffer.Length);
            }
            memStream.Seek(0, SeekOrigin.Begin);
            return memStream;
        }

        /// <summary>
        /// Fills a memory stream with the specified number of bytes from a file stream. 
        /// </summary>
        /// <param name="fileReader">The BinaryReader connected to the file that contains the bytes we need to copy.</param>
        /// <param name="byteCount">The number of bytes to copy into the MemoryStream.</param>
        private static MemoryStream GetBytesFromFile(BinaryReader fileReader, int byteCount)
        {
            // Copies exactly byteCount bytes, so the decompressor cannot read past the subsection.
            // ReadByte throws EndOfStreamException if the file ends first.
            MemoryStream memStream = new MemoryStream();
            // copy the required number of bytes into the memory stream...
            for (int i = 0; i < byteCount; i++)
            {
                memStream.WriteByte(fileReader.ReadByte());
            }
            memStream.Seek(0, SeekOrigin.Begin);
            return memStream;
        }
        /// <summary>
        /// Reads the inflated directory entries.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="numberOfBytes">The number of bytes.</param>
        private void ReadDirectoryEntries(BinaryReader reader, long numberOfBytes)
        {
            // Cleared so that a repeated read does not append duplicate entries.
            directoryMapEntries.Clear(); // make sure this is done before we start...
            long startPos = reader.BaseStream.Position;
            long bytesRead = 0;
            
            // Whole entries are read until the consumed count reaches numberOfBytes, so the last
            // entry may overrun it. A count of 0 or less reads nothing.
            while (bytesRead < numberOfBytes)
            {
                DirectoryMapEntry dirEntry = new DirectoryMapEntry(reader);
                directoryMapEntries.Add(dirEntry);
                bytesRead = reader.BaseStream.Position - startPos;
            }
        }
        /// <summary>
        /// Reads the directory entries.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        /// <param name="compression">The compression.</param>
        private void ReadDirectoryEntries(BinaryReader fileReader, CompressionMethod compression)
        {
            // Compression values other than the three handled read nothing and leave the
            // collection empty.
            switch (compression)
            {
                // THE None case is here for completeness, but should NEVER occur if we are using a COMPRESSED header...
                case CompressionMethod.None:
                    {
                        // Without compression, the subsection size is the raw byte count to parse.
                        ReadDirectoryEntries(fileReader,directoryMapSectionSize);
                        break;
                    }
                case CompressionMethod.bzip2:
                    {
                        // The header size is the compressed length. Parsing is bounded by the
                        // decompressed length instead, for example 300 compressed bytes inflating
                        // to 1200.
                        MemoryStream memStream = GetBytesFromFile(fileReader,directoryMapSectionSize);
                        BZip2InputStream bz2Stream = new BZip2InputStream(memStream);
                        // now iterate over reader into a third memory stream output stream...
                        MemoryStream outStream = ReadStream(bz2Stream);

                        bz2Stream.Close();
                        bz2Stream.Dispose();
                        memStream.Close();
                        memStream.Dispose();
                        BinaryReader inflatedMapReader = new BinaryReader(outStream);
                        ReadDirectoryEntries(inflatedMapReader, outStream.Length);
                        break;
                    }
                case CompressionMethod.ZLib:
                    {
                        MemoryStream memStream = GetBytesFromFile(fileReader, directoryMapSectionSize);
                        InflaterInputStream zlibStream = new InflaterInputStream(memStream);
                        // now iterate over reader into a third memory stream output stream...
                        MemoryStream outStream = ReadStream(zlibStream);

                        zlibStream.Close();
                        zlibStream.Dispose();
                        memStream.Close();
                        memStream.Dispose();

                        BinaryReader inflatedMapReader = new BinaryReader(outStream);
                        ReadDirectoryEntries(inflatedMapReader, outStream.Length);
                        break;
                    }
            }
        }

        /// <summary>
        /// Reads the inflated security entries.
        /// </summary>
        /// <param name="reader">The reader.</param>
        /// <param name="numberOfBytes">The number of bytes.</param>
        private void ReadSecurityDescriptorEntries(BinaryReader reader, long numberOfBytes)
        {
            // Cleared so that a repeated read does not append duplicate entries.
            securityEntries.Clear(); // make sure this is done before we start...
            long startPos = reader.BaseStream.Position;
            long bytesRead = 0;

            // Whole entries are read until the consumed count reaches numberOfBytes, so the last
            // entry may end past the limit.
            while (bytesRead < numberOfBytes)
            {
                SecdEntry secEntry = new SecdEntry(reader);
                securityEntries.Add(secEntry);
                bytesRead = reader.BaseStream.Position - startPos;
            }
        }

        /// <summary>
        /// Reads the security descriptor entries.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        /// <param name="compression">The compression.</param>
        private void ReadSecurityDescriptorEntries(BinaryReader fileReader, CompressionMethod compression)
        {
            // Compression values other than the three handled read nothing, do not advance the
            // reader and leave the list empty.
            switch (compression)
            {
                // THE None case is here for completeness, but should NEVER occur if we are using a COMPRESSED header...
                case CompressionMethod.None:
                    {
                        ReadSecurityDescriptorEntries(fileReader, securityDescriptorSubsectionSize);
                        break;
                    }
                case CompressionMethod.bzip2:
                    {
                        // The compressed length comes from the header. The decompressed length
                        // bounds the entry loop.
                        MemoryStream memStream = GetBytesFromFile(fileReader, securityDescriptorSubsectionSize);
                        BZip2InputStream bz2Stream = new BZip2InputStream(memStream);
                        // now iterate over reader into a third memory stream output stream...
                        MemoryStream outStream = ReadStream(bz2Stream);

                        bz2Stream.Close();
                        bz2Stream.Dispose();
                        memStream.Close();
                        memStream.Dispose();
                        
                        BinaryReader inflatedMapReader = new BinaryReader(outStream);
                        ReadSecurityDescriptorEntries(inflatedMapReader, outStream.Length);
                        break;
                    }
                case CompressionMethod.ZLib:
                    {
                        MemoryStream memStream = GetBytesFromFile(fileReader, securityDescriptorSubsectionSize);
                        InflaterInputStream zlibStream = new InflaterInputStream(memStream);
                        // now iterate over reader into a third memory stream output stream...
                        MemoryStream outStream = ReadStream(zlibStream);

                        zlibStream.Close();
                        zlibStream.Dispose();
                        memStream.Close();
                        memStream.Dispose();
                        
                        BinaryReader inflatedMapReader = new BinaryReader(outStream);
                        ReadSecurityDescriptorEntries(inflatedMapReader, outStream.Length);
                        break;
                    }
            }

        }
    }
}
