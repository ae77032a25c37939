/*
 * Reads one VFS mapping entry from the current position of a memory stream. Eight 32-bit fields
 * come first: sizes, the two path sizes and offsets, then flags and attributes. The package path
 * and the virtualized path follow directly as UTF-16 text. Reading is purely sequential, so the
 * stored offset fields play no part in where the paths are read.
 */
using System;
using System.Text;
using System.IO;

namespace PelraVio.AppV
{
    class VfsMappingListEntry
    {
        #region Private member fields
        private int entrySize;
        private int entryBlockHeaderSize;
        private int virtualizedPathSize;
        private int virtualizedPathOffset;
        private int packagePathSize;
        private int packagePathOffset;
        private PathAttribute pathFlags;
        private VirtualizedPathAttributes attributes;
        private string sourcePath;
        private string targetPath;
        #endregion

        #region De- constructors
        /// <param name="dataStream">The data stream.</param>
        public VfsMappingListEntry(MemoryStream dataStream)
        {
            sourcePath = String.Empty;
            targetPath = String.Empty;
            ReadSection(dataStream);
        }
        #endregion

        #region Test service methods
        public string SourcePath
        {
            get { return sourcePath; }
        }
        public string TargetPath
        {
            get { return targetPath; }
        }
        public PathAttribute Flags
        {
            get { return pathFlags; }
        }
        public VirtualizedPathAttributes Attributes
        {
            get { return attributes; }
        }
        #endregion
        #region Core methods
        /// <param name="dataStream">The data stream.</param>
        private void ReadSection(MemoryStream dataStream)
        {
            // The reader is not closed, so dataStream stays open and sits just past this entry,
            // ready for the next entry to be read.
            BinaryReader fileReader = new BinaryReader(dataStream);
            entrySize = fileReader.ReadInt32();
            entryBlockHeaderSize = fileReader.ReadInt32();
            virtualizedPathSize = fileReader.ReadInt32();
            virtualizedPathOffset = fileReader.ReadInt32();
            packagePathSize = fileReader.ReadInt32();
            packagePathOffset = fileReader.ReadInt32();
            pathFlags = (PathAttribute)fileReader.ReadInt32();
            attributes = (VirtualizedPathAttributes)fileReader.ReadInt32();
            // The package path is read first, even though its size field comes after the
            // virtualized one. The sizes are byte counts, so 8 bytes give 4 characters.
            sourcePath = Encoding.Unicode.GetString(fileReader.ReadBytes(packagePathSize));
            targetPath = Encoding.Unicode.GetString(fileReader.ReadBytes(virtualizedPathSize));
        }
        #endregion
    }
}
