using System.Text;
using System.IO;

namespace PelraVio.AppV
{
    /// <remarks>
    /// This list is only present in 4.6 and newer packages...
    /// </remarks>
    class FontPathEntry
    {
        /// <summary>
        /// One variable-length record: five 32-bit header fields followed by the UTF-16 path.
        /// </summary>
        private int entrySize;
        private int entryBlockHeaderSize;
        private int entryFlags;
        private int pathOffset;
        private int pathSize;
        private string fontPath;

        /// <param name="dataStream">The data stream.</param>
        public FontPathEntry(MemoryStream dataStream)
        {
            ReadSection(dataStream);
        }

        /// <summary>
        /// Size of the total entry block.
        /// </summary>
        /// <value>
        /// Size of the entry including the EntrySize variable in bytes.
        /// </value>
        public int EntrySize
        {
            get
            {
                return entrySize;
            }
        }

        /// <summary>
        /// Gets the size of the entry block header.
        /// </summary>
        /// <value>The size of the entry block header.</value>
        public int EntryBlockHeaderSize
        {
            get { return entryBlockHeaderSize; }
        }

        /// <summary>
        /// Gets the offset of the variable data in the entry
        /// </summary>
        /// <value>The path offset.</value>
        public int PathOffset
        {
            get { return pathOffset; }
        }

        /// <summary>
        /// Gets the size of the path being abstracted
        /// </summary>
        /// <value>The size of the path.</value>
        public int PathSize
        {
            get { return pathSize; }
        }
        /// <summary>
        /// Gets the font path.
        /// </summary>
        /// <value>The font path name.</value>
        public string FontPath
        {
            get { return fontPath; }
        }

        /// <param name="dataStream">The data stream.</param>
        private void ReadSection(MemoryStream dataStream)
        {
            // The reader is not closed here, because closing it would also close the shared stream
            // that the list keeps reading from.
            BinaryReader fileReader = new BinaryReader(dataStream);
            entrySize = fileReader.ReadInt32();
            // An EntrySize of zero or less marks the end of the list. Only those 4 bytes are
            // consumed, and FontPath stays null.
            if (entrySize > 0)
            {
                entryBlockHeaderSize = fileReader.ReadInt32();
                entryFlags = fileReader.ReadInt32();
                pathOffset = fileReader.ReadInt32();
                pathSize = fileReader.ReadInt32();
                // The path is read from the bytes directly after the header. PathSize counts
                // bytes, so a PathSize of 20 gives 10 characters.
                fontPath = Encoding.Unicode.GetString(fileReader.ReadBytes(pathSize));
            }

        }
    }
}
