namespace PelraVio.AppV
{
    using System.IO;

    /// <summary>
    /// Metadata section in the App-V Sft file.
    /// </summary>
    public abstract class HeaderMetadataSection
    {
        /// <summary>
        /// Offset in the file for the beginning of this section.
        /// </summary>
        private long startPositionInFile;

        /// <summary>
        /// Common header containing the type and size for this section.
        /// </summary>
        private CommonSectionHeader commonHeader;

        /// <summary>
        /// Tracks whether the section has been read yet.
        /// </summary>
        private bool sectionHasBeenRead;

        /// <summary>
        /// Reader for the file containing the sections.
        /// </summary>
        private BinaryReader fileReader;

        /// <summary>
        /// Reads the section from the file.
        /// </summary>
        protected abstract void ReadSection();

        /// <summary>
        /// Initializes a new instance of the HeaderMetadataSection class.
        /// </summary>
        /// <param name="fileReader">File reader for reading the specific section.</param>
        protected HeaderMetadataSection(BinaryReader fileReader)
        {
            this.fileReader = fileReader;
            this.sectionHasBeenRead = false;
            // The start is captured before the header is read, so subclasses can seek back to it
            // and skip CommonSectionHeader.HeaderSize bytes to reach their own fields.
            this.startPositionInFile = fileReader.BaseStream.Position;
            this.commonHeader = null;

            // The header is read only when more than HeaderSize bytes remain after the start. With
            // exactly HeaderSize bytes left it is skipped and CommonHeader stays null.
            if(!((fileReader.BaseStream.Length - (this.startPositionInFile + 1)) < CommonSectionHeader.HeaderSize))
            {
                this.commonHeader = new CommonSectionHeader(fileReader.ReadBytes(CommonSectionHeader.HeaderSize));
            }
            
            // Leaves the reader at the next section's start, or at the end of the stream when no
            // header was read, so sections can be built one after another from one reader.
            fileReader.BaseStream.Seek(this.commonHeader == null ? fileReader.BaseStream.Length : this.startPositionInFile + this.commonHeader.SectionSize, SeekOrigin.Begin);
        }

        /// <summary>
        /// Gets the start position in file.
        /// </summary>
        protected long StartPositionInFile
        {
            get { return this.startPositionInFile; }
        }

        /// <summary>
        /// Gets the section's common header.
        /// </summary>
        protected CommonSectionHeader CommonHeader
        {
            get { return this.commonHeader; }
        }

        /// <summary>
        /// Gets the file reader to read the sections from the file.
        /// </summary>
        protected BinaryReader FileReader
        {
            get { return this.fileReader; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the section has been read yet.
        /// </summary>
        protected bool SectionHasBeenRead
        {
            get
            {
                return this.sectionHasBeenRead;
            }

            set
            {
                this.sectionHasBeenRead = value;
            }
        }
    }
}
