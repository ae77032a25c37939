namespace PelraVio.AppV
{
    using System;
    using System.IO;
    using System.Linq;

    /// <summary>
    /// Data block that contains the data to stream.
    /// </summary>
    public class DataBlock : HeaderMetadataSection
    {
        #region Private Variables
        /// <summary>
        /// Reserved by Microsoft
        /// </summary>
        private byte[] reserved;

        /// <summary>
        /// An entry in the Index that maps the offset to the block of data in the BMAP offsets
        /// </summary>
        private Guid directoryEntryId;

        /// <summary>
        /// Feature block number of the data block
        /// </summary>
        private short featureBlockNumber;

        /// <summary>
        /// Data offset of the data block
        /// </summary>
        private int dataOffset;

        /// <summary>
        /// Inflated data size of data block
        /// </summary>
        private ushort dataSize;

        /// <summary>
        /// Physical data size of data block
        /// </summary>
        private ushort physicalDataSize;

        /// <summary>
        /// Where the actual data starts
        /// </summary>
        private long startPositionOfData;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DataBlock"/> class.
        /// </summary>
        /// <param name="fileReader">File reader that at least contains this data block.</param>
        public DataBlock(BinaryReader fileReader)
            : base(fileReader)
        {
            // -1 marks that the header fields have not been read yet. ReadSection replaces it with
            // the real data position, so anything that seeks to it must call ReadSection first.
            this.startPositionOfData = -1;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the identifier for the directory.
        /// </summary>
        public Guid DirectoryEntryId
        {
            get
            {
                // Every getter forces the one-time lazy read of the header, so the first access
                // moves the shared reader and then restores its position.
                this.ReadSection();
                return this.directoryEntryId;
            }
        }

        /// <summary>
        /// Gets the feature block number.
        /// </summary>
        public short FeatureBlockNumber
        {
            get
            {
                this.ReadSection();
                return this.featureBlockNumber;
            }
        }

        /// <summary>
        /// Gets the data offset.
        /// </summary>
        public int DataOffset
        {
            get
            {
                this.ReadSection();
                return this.dataOffset;
            }
        }

        /// <summary>
        /// Gets the size of the data inside the data block.
        /// </summary>
        public int DataSize
        {
            get
            {
                // The stored size is a ushort, so 65536 cannot be written directly, and the
                // property returns int to carry it. A stored 0 gives 65536; a stored 4096 gives
                // 4096.
                this.ReadSection();
                if (this.dataSize == 0)
                {
                    // A size of zero stands for a full 64KB block
                    return 65536;
                }

                return this.dataSize;
            }
        }

        /// <summary>
        /// Gets the size of the data as it resides on the physical file.
        /// </summary>
        public int PhysicalDataSize
        {
            get
            {
                this.ReadSection();
                if (this.physicalDataSize == 0)
                {
                    // A size of zero stands for a full 64KB block
                    return 65536;
                }

                return this.physicalDataSize;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Writes the bytes for this data block to the file.
        /// </summary>
        /// <param name="fileWriter">File writer for the file to write.</param>
        /// <param name="compression">Tells whether to uncompress the bytes.</param>
        public void WriteBytesToFile(BinaryWriter fileWriter, CompressionMethod compression)
        {
            this.ReadSection();
            // ReadSection must run first, or this would seek to -1. The reader stays wherever this
            // copy leaves it and is not restored.
            this.FileReader.BaseStream.Seek(this.startPositionOfData, SeekOrigin.Begin);

            if (compression != CompressionMethod.None)
            {
                // The decompressor is limited to the on-disk byte count. The inflated output
                // length comes from the decompressed stream itself.
                BinaryReader compressedReader = Compression.GetDecompressedReader(this.FileReader, this.PhysicalDataSize, compression);

                byte[] buffer = new byte[1024];
                int n = -1;

                do
                {
                    // A read of 0 ends the loop, and the 0-byte Write before the check writes
                    // nothing.
                    n = compressedReader.Read(buffer, 0, buffer.Length);
                    fileWriter.Write(buffer, 0, n);
                }
                while (n > 0);

                compressedReader.Close();
            }
            else
            {
                // Copies exactly PhysicalDataSize bytes in chunks of at most 1024, so 65536 bytes
                // take 64 reads. The loop stops early if the stream ends first.
                int bytesRemaining = this.PhysicalDataSize;
                byte[] buffer = new byte[1024];
                int n = -1;

                do
                {
                    n = this.FileReader.Read(buffer, 0, Math.Min(buffer.Length, bytesRemaining));
                    bytesRemaining -= n;
                    fileWriter.Write(buffer, 0, n);
                }
                while (n > 0 && bytesRemaining > 0);
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads all of the section except for the data.
        /// </summary>
        protected override void ReadSection()
        {
            if (this.SectionHasBeenRead)
            {
                return;
            }

            // The position is saved and restored so that reading a property does not disturb a
            // caller walking the same stream.
            long fileStreamReaderLocation = this.FileReader.BaseStream.Position;
            this.FileReader.BaseStream.Seek(this.StartPositionInFile + CommonSectionHeader.HeaderSize, SeekOrigin.Begin);

            // 10 Bytes Reserved
            this.reserved = this.FileReader.ReadBytes(10);
            byte[] guidEntryData = this.FileReader.ReadBytes(16);
            this.directoryEntryId = new Guid(guidEntryData);

            // Field order here is the on-disk layout: 10 + 16 + 2 + 4 + 2 + 2 = 36 bytes after the
            // common header, and the data begins right after them.
            this.featureBlockNumber = this.FileReader.ReadInt16();
            this.dataOffset = this.FileReader.ReadInt32();
            this.dataSize = this.FileReader.ReadUInt16();
            this.physicalDataSize = this.FileReader.ReadUInt16();

            // Captured before the position is restored, since it is the reader's position just
            // past the fixed fields.
            this.startPositionOfData = this.FileReader.BaseStream.Position;

            // Set only after every field is read, so a read that throws leaves the flag clear and
            // the next access tries again.
            this.SectionHasBeenRead = true;

            this.FileReader.BaseStream.Seek(fileStreamReaderLocation, SeekOrigin.Begin);
        }
        #endregion
    }
}
