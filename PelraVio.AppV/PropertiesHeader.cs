using System;
using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    /// PROP section, parsed lazily: its fields are read from the shared reader on first property
    /// access.
    /// </summary>
    public class PropertiesHeader: HeaderMetadataSection 
    {
        private int bitrate;
        private byte[] reserved1;
        private int streamId;
        private CompressionMethod compressionType;
        private int packageBlockSize;
        private byte[] reserved2;

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertiesHeader"/> class.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        public PropertiesHeader(BinaryReader fileReader): base(fileReader) 
        {
        }

        /// <summary>
        /// Gets the bitrate.
        /// </summary>
        /// <value>The bitrate.</value>
        public int Bitrate
        {
            // Each getter calls ReadSection, which reads the section only once and is a no-op
            // afterwards.
            get { ReadSection(); return bitrate; }
        }

        /// <summary>
        /// Gets the stream ID.
        /// </summary>
        /// <value>The stream ID.</value>
        public int StreamID
        {
            get { ReadSection(); return streamId; }
        }

        /// <summary>
        /// Gets the type of the compression.
        /// </summary>
        /// <value>The type of the compression.</value>
        public CompressionMethod CompressionType
        {
            get { ReadSection(); return compressionType; }
        }

        /// <summary>
        /// Gets the size of the package block.
        /// </summary>
        /// <value>The size of the package block.</value>
        public int PackageBlockSize
        {
            get { ReadSection(); return packageBlockSize; }
        }
        /// <summary>
        /// Reads the section.
        /// </summary>
        protected override void ReadSection()
        {
            if (SectionHasBeenRead) return;
  
            // The reader is shared with other sections, so its position is restored after this
            // out-of-order read.
            long originalPos = FileReader.BaseStream.Position;

            // Seek past the 9-byte section header
            FileReader.BaseStream.Seek(StartPositionInFile + CommonSectionHeader.HeaderSize, SeekOrigin.Begin);

            // Layout after the header: bitrate, 4 reserved bytes, stream ID, compression, block
            // size and 4 reserved bytes, 24 bytes in all.
            bitrate = FileReader.ReadInt32() ;
            reserved1 = FileReader.ReadBytes(4);
            streamId = FileReader.ReadInt32();
            int compression = FileReader.ReadInt32();
            // An unknown compression value falls back to None rather than holding an undefined
            // enum value.
            if (Enum.IsDefined(typeof(CompressionMethod), compression))
            {
                compressionType = (CompressionMethod)compression;
            }
            else
            {
                compressionType = CompressionMethod.None;
            }
            packageBlockSize = FileReader.ReadInt32();
            reserved2 = FileReader.ReadBytes(4);

            SectionHasBeenRead = true;

            FileReader.BaseStream.Seek(originalPos, SeekOrigin.Begin);
        }
    }
}
