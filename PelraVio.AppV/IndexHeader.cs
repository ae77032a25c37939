using System;
using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents the IndexHeaderStruct in the Index (.cds) file
    /// </summary>
    public class IndexHeader : HeaderMetadataSection
    {
        /// <summary>
        ///     Stream identifier
        /// </summary>
        private int streamId;

        /// <summary>
        ///     currently 16 bytes, probably just a GUID
        ///     points to the 0x1E of sequencer in some modes?
        /// </summary>
        private Guid packageId;

        /// <summary>
        ///     The DMAP version
        /// </summary>
        private int directoryMapVersion;

        /// <summary>
        ///     SECD map size
        /// </summary>
        private int secdMapSize;

        /// <summary>
        ///     DMAP size
        /// </summary>
        private int directoryMapSize;
        /// <summary>
        /// Read between DirectoryMapSize and FeatureBlockOneDataSize. ReadSection shows the full
        /// order.
        /// </summary>
        private int totalFileDataSize;
        private int blockMapSize;

        /// <summary>
        ///     int64
        ///     
        ///     header size (size of this header)
        ///         note: great if you want to find start of a bit of data
        /// </summary>
        private Int64 featureBlockOneDataSize;

        /// <summary>
        ///     08 bytes (allocation index | blocks)
        ///     
        ///         low dword = allocation / offset index into 16,384-byte blocks
        ///         high dword = block count
        ///     
        ///         main directory structure (self)
        ///         identical to what is in the Package object list
        /// </summary>
        private byte[] secdOffset;

        /// <summary>
        ///     int64
        ///     Header offset to the begining of the directory map
        /// </summary>
        private Int64 directoryMapOffset;
        private Int64 featureBlockOneOffset;

        /// <summary>
        ///     int64
        ///     offset to 'block map' technology to stream application data
        /// </summary>
        private Int64 blockMapOffset;

        /// <summary>
        ///     FILETIME format
        /// </summary>
        private DateTime directoryMapCreationTimestamp;

        /// <summary>
        ///     FILETIME format
        /// </summary>
        private DateTime directoryMapModificationTimestamp;

        /// <summary>
        ///     Creates a new instance of IndexHeader and reads it from the stream
        /// </summary>
        /// <param name="fileReader"></param>
        public IndexHeader(BinaryReader fileReader)
            : base(fileReader)
        {
        }

        /// <summary>
        ///     Gets the stream identifier
        /// </summary>
        /// <value>It is unknown what the expected value should be.</value>
        public int StreamIdentifier
        {
		    // Every getter calls ReadSection first. Only the first call touches the stream, and
		    // later calls return the cached fields.
		    get
            {
                this.ReadSection();
                return this.streamId;
            }
        }

        /// <summary>
        ///     Gets the package ID
        /// </summary>
        public Guid PackageId
        {
		    get
            {
                this.ReadSection();
                return this.packageId;
            }
        }

        /// <summary>
        ///     Gets the DMAP version
        /// </summary>
        public int DirectoryMapVersion
        {
            get
            {
                this.ReadSection();
                return this.directoryMapVersion;
            }
        }

        /// <summary>
        ///     Gets the SECD map size
        /// </summary>
        public int SecdMapSize
        {
            get
            {
                this.ReadSection();
                return this.secdMapSize;
            }
        }

        /// <summary>
        ///     Gets the DMAP size
        /// </summary>
        public int DirectoryMapSize
        {
            get
            {
                this.ReadSection();
                return this.directoryMapSize;
            }
        }


        public int TotalFileDataSize
        {
            get
            {
                this.ReadSection();
                return this.totalFileDataSize;
            }
        }

        public int BlockMapSize
        {
            get
            {
                this.ReadSection();
                return this.blockMapSize;
            }
        }

        public Int64 FeatureBlockOneDataSize
        {
            get
            {
                this.ReadSection();
                return this.featureBlockOneDataSize;
            }
        }

        /// <summary>
        ///     Gets the header offset to the begining of the directory map
        /// </summary>
        public Int64 DirectoryMapOffset
        {
            get
            {
                this.ReadSection();
                return this.directoryMapOffset;
            }
        }

        public Int64 FeatureBlockOneOffset
        {
            get
            {
                this.ReadSection();
                return this.featureBlockOneOffset;
            }
        }

        /// <summary>
        ///     offset to 'block map' technology to stream application data
        /// </summary>
        public Int64 BlockMapOffset
        {
            get
            {
                this.ReadSection();
                return this.blockMapOffset;
            }
        }

        /// <summary>
        ///     Gets the timestamp of when the directory map was created
        /// </summary>
        public DateTime DirectoryMapCreated
        {
            get
            {
                this.ReadSection();
                return this.directoryMapCreationTimestamp;
            }
        }

        /// <summary>
        ///     Gets the timestamp of when the directory map was last modified
        /// </summary>
        public DateTime DirectoryMapModified
        {
            get
            {
                this.ReadSection();
                return this.directoryMapModificationTimestamp;
            }
        }

        /// <summary>
        ///     Reads the header starting from the 10th byte in the section
        ///     starting from the Common Header
        /// </summary>
        protected override void ReadSection()
        {
            // return if this has already been processed
            if (this.SectionHasBeenRead)
                return;

            // get the previous position so we can set it back later
            long previousPosition = this.FileReader.BaseStream.Position;
            // Skips the common header already read by the base constructor. The fields below take
            // 96 bytes from here. The position is restored afterwards because the base constructor
            // has already moved the reader to the next section, and callers rely on that.
            FileReader.BaseStream.Seek(this.StartPositionInFile + CommonSectionHeader.HeaderSize, SeekOrigin.Begin);

            // If any read below throws, for example EndOfStreamException on a short stream,
            // SectionHasBeenRead stays false and the position is not restored, so the next getter
            // starts over.
            this.streamId = this.FileReader.ReadInt32();
            byte[] guidStorage = this.FileReader.ReadBytes(16);
            // Guid(byte[]) treats the first four bytes and the next two pairs as little-endian, so
            // the printed form differs from the raw byte order.
            this.packageId = new Guid(guidStorage);
            this.directoryMapVersion = FileReader.ReadInt32();
            this.secdMapSize = FileReader.ReadInt32();
            this.directoryMapSize = FileReader.ReadInt32();

            this.totalFileDataSize = FileReader.ReadInt32();
            this.blockMapSize = FileReader.ReadInt32();
            this.featureBlockOneDataSize = FileReader.ReadInt64();
            // Kept as raw bytes with no getter, and the two dwords are not split.
            this.secdOffset = FileReader.ReadBytes(8);
            this.directoryMapOffset = FileReader.ReadInt64();
            this.featureBlockOneOffset = FileReader.ReadInt64();
            this.blockMapOffset = FileReader.ReadInt64();
            // FILETIME values become UTC DateTime values. A negative value makes FromFileTimeUtc
            // throw ArgumentOutOfRangeException.
            this.directoryMapCreationTimestamp = DateTime.FromFileTimeUtc(FileReader.ReadInt64());
            this.directoryMapModificationTimestamp = DateTime.FromFileTimeUtc(FileReader.ReadInt64());

            // mark the section as having been processed
            this.SectionHasBeenRead = true;

            // return back to where we started from
            FileReader.BaseStream.Seek(previousPosition, SeekOrigin.Begin);
        }
    }
}
