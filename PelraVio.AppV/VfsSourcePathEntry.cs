namespace PelraVio.AppV
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Source path describing the directory entry's original location
    /// </summary>
    internal class VfsSourcePathEntry
    {
        #region Private Fields
        /// <summary>
        /// Size of the entry.
        /// </summary>
        private int entrySize;

        /// <summary>
        /// Size of the block header for this entry.
        /// </summary>
        private int entryBlockHeaderSize;

        /// <summary>
        /// Reserved for Microsoft.
        /// </summary>
        private int reserved;

        /// <summary>
        /// Number of sub-entries for this directory entry path.
        /// </summary>
        private int subEntryCount;

        /// <summary>
        /// Offset of the source path.
        /// </summary>
        private int nameOffset;

        /// <summary>
        /// Length of source path, in bytes.
        /// </summary>
        private int nameSize;

        /// <summary>
        /// Offset of the 8.3 short name.
        /// </summary>
        private int shortNameOffset;

        /// <summary>
        /// Length of short (8.3) source path, in bytes.
        /// </summary>
        private int shortNameSize;

        /// <summary>
        /// Short file name.
        /// </summary>
        private string shortFileName;

        /// <summary>
        /// Long File Name
        /// </summary>
        private string longFileName;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the VfsSourcePathEntry class.
        /// </summary>
        /// <param name="dataStream">Memory stream containing the individual source path.</param>
        public VfsSourcePathEntry(MemoryStream dataStream)
        {
            // GetString over zero bytes also returns an empty string, so both names are never null
            // after construction.
            this.shortFileName = string.Empty;
            this.longFileName = string.Empty;
            this.ReadSection(dataStream);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the short file name.
        /// </summary>
        public string ShortFileName
        {
            get { return this.shortFileName; }
        }

        /// <summary>
        /// Gets the long file name.
        /// </summary>
        public string LongFileName
        {
            get { return this.longFileName; }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads the section from the data stream.
        /// </summary>
        /// <param name="dataStream">Memory stream containing the individual source path.</param>
        private void ReadSection(MemoryStream dataStream)
        {
            // Reading starts at the stream's current position. The reader is not disposed, because
            // disposing a BinaryReader closes the underlying stream, which belongs to the caller.
            BinaryReader reader = new BinaryReader(dataStream);
            // This is a fixed 32-byte header of eight 32-bit fields. ReadInt32 throws
            // EndOfStreamException if the stream is shorter.
            this.entrySize = reader.ReadInt32();
            this.entryBlockHeaderSize = reader.ReadInt32();
            this.reserved = reader.ReadInt32();
            this.subEntryCount = reader.ReadInt32();
            this.nameOffset = reader.ReadInt32();
            this.nameSize = reader.ReadInt32();
            this.shortNameOffset = reader.ReadInt32();
            this.shortNameSize = reader.ReadInt32();

            // The offset fields are not used to seek. Both names are read in sequence right after
            // the header, short name first, so the data must be laid out in that order. Both sizes
            // count bytes of UTF-16 text.
            this.shortFileName = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(reader, this.shortNameSize));
            this.longFileName = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(reader, this.nameSize));
        }

        /// <summary>
        /// Reads up to the given number of bytes, limited to what remains in the stream.
        /// </summary>
        /// <param name="reader">Reader to read from.</param>
        /// <param name="count">Number of bytes requested.</param>
        /// <returns>The bytes read.</returns>
        private static byte[] ReadAvailableBytes(BinaryReader reader, int count)
        {
            // This clamps to what remains, so a truncated stream yields a shorter or empty name
            // instead of an exception. For example, with 4 bytes left and a short-name size of 12,
            // 4 bytes are read and the long name is then empty. A negative size still throws from
            // ReadBytes.
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            return reader.ReadBytes((int)Math.Min(count, Math.Max(remaining, 0L)));
        }
        #endregion
    }
}
