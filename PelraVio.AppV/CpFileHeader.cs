namespace PelraVio.AppV
{
    using System;
    using System.IO;

    /// <summary>
    /// Content provider file header.
    /// </summary>
    public class CpFileHeader
    {
        #region Private Fields
        /// <summary>
        /// File identifier
        /// </summary>
        private int identifier;

        /// <summary>
        /// Offset of the first section
        /// </summary>
        private uint firstSectionOffset;

        /// <summary>
        /// Reserved for Microsoft
        /// </summary>
        private byte[] reserved1;

        /// <summary>
        /// Size of file header
        /// </summary>
        private int headerSize;

        /// <summary>
        /// Unique guid for this content provider file
        /// </summary>
        private Guid uniqueId;

        /// <summary>
        /// Count of all the sections in this file.
        /// </summary>
        private int sectionCount;

        /// <summary>
        /// Reserved for Microsoft
        /// </summary>
        private byte[] reserved2;

        /// <summary>
        /// Build of the required client
        /// </summary>
        private short requiredClientVersionBuild;

        /// <summary>
        /// Revision of the required client
        /// </summary>
        private short requiredClientVersionRevision;

        /// <summary>
        /// Minor of the required client
        /// </summary>
        private short requiredClientVersionMinor;

        /// <summary>
        /// Major of the required client
        /// </summary>
        private short requiredClientVersionMajor;

        /// <summary>
        /// Build of the sequencer
        /// </summary>
        private short sequencerVersionBuild;

        /// <summary>
        /// Revision of the sequencer
        /// </summary>
        private short sequencerVersionRevision;

        /// <summary>
        /// Minor of the sequencer
        /// </summary>
        private short sequencerVersionMinor;

        /// <summary>
        /// Major of the sequencer
        /// </summary>
        private short sequencerVersionMajor;

        /// <summary>
        /// Holds the reference to the binary reader
        /// </summary>
        private BinaryReader fileReader;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the CpFileHeader class.
        /// </summary>
        /// <param name="fileReader">File reader for the file containing this section.</param>
        public CpFileHeader(BinaryReader fileReader)
        {
            // The reader must already sit at the start of the header. Construction reads the whole
            // header at once and leaves the reader just past it.
            this.fileReader = fileReader;
            this.ReadSection();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the starting offset of the first CpSection
        /// </summary>
        public uint FirstSectionOffset
        {
            get { return this.firstSectionOffset; }
        }

        /// <summary>
        /// Gets the unique ID for this Content Provider
        /// </summary>
        public Guid UniqueId
        {
            get { return this.uniqueId; }
        }

        /// <summary>
        /// Gets the number of sections in the file header.
        /// </summary>
        public int SectionCount
        {
            get { return this.sectionCount; }
        }

        /// <summary>
        /// Gets the version of the AppV Client Required
        /// </summary>
        public Version RequiredClientVersion
        {
            get 
            { 
                // The fields are stored build, revision, minor, major, but Version takes major
                // first. Version rejects negative parts, so a stored value above 32767 (read back
                // as a negative short) makes this getter throw ArgumentOutOfRangeException.
                return new Version(this.requiredClientVersionMajor, this.requiredClientVersionMinor, this.requiredClientVersionBuild, this.requiredClientVersionRevision); 
            }
        }

        /// <summary>
        /// Gets the version of the sequencer the content provider was made on.
        /// </summary>
        public Version SequencerVersion
        {
            get 
            { 
                // Same ordering and negative-value rule as RequiredClientVersion.
                return new Version(this.sequencerVersionMajor, this.sequencerVersionMinor, this.sequencerVersionBuild, this.sequencerVersionRevision); 
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Reads a section from the stream
        /// </summary>
        private void ReadSection()
        {
            // Fixed 56-byte layout: 40 bytes of fields up to reserved2, then eight 16-bit version
            // parts. The order must match the file exactly, since moving one read shifts every
            // later value. A short stream makes BinaryReader throw EndOfStreamException.
            this.identifier = this.fileReader.ReadInt32();
            this.firstSectionOffset = this.fileReader.ReadUInt32();
            this.reserved1 = this.fileReader.ReadBytes(4);
            this.headerSize = this.fileReader.ReadInt32();
            byte[] idPieces = this.fileReader.ReadBytes(16);
            // At end of stream ReadBytes returns fewer than 16 bytes, and the Guid constructor
            // then throws ArgumentException. The first three Guid fields are taken little-endian
            // from these bytes.
            this.uniqueId = new Guid(idPieces);
            this.sectionCount = this.fileReader.ReadInt32();
            this.reserved2 = this.fileReader.ReadBytes(4);

            // The version parts are stored lowest first: build, revision, minor, major.
            this.requiredClientVersionBuild = this.fileReader.ReadInt16();
            this.requiredClientVersionRevision = this.fileReader.ReadInt16();
            this.requiredClientVersionMinor = this.fileReader.ReadInt16();
            this.requiredClientVersionMajor = this.fileReader.ReadInt16();

            this.sequencerVersionBuild = this.fileReader.ReadInt16();
            this.sequencerVersionRevision = this.fileReader.ReadInt16();
            this.sequencerVersionMinor = this.fileReader.ReadInt16();
            this.sequencerVersionMajor = this.fileReader.ReadInt16();
        }
        #endregion
    }
}
