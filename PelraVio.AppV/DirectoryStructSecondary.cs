using System;
using System.IO;
using System.Text;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Provides detailed information about the container.
    /// </summary>
    public class _DIRECTORY_STRUCT_SECONDARY
    {
        /// <summary>
        ///     The primary identifier for each file structure
        /// </summary>
        private StructureTypeId structureType;

        /// <summary>
        ///     Total length of the secondary directory structure
        /// </summary>
        private uint dirDataLen;

        /// <summary>
        ///     The offset from the beginning of the container to the directory's structure.
        /// </summary>
        private uint dirDataOffset;

        /// <summary>
        ///     Identifies the container holding the directory struct 
        ///     that we are trying to identify
        /// </summary>
        private uint containerIndex;

        /// <summary>
        ///     Identifies the virtual directory group
        /// </summary>
        private uint primaryGroupId;

        /// <summary>
        ///     The 8.3 file name length (usually 0)
        /// </summary>
        private ushort shortNameLength;

        /// <summary>
        ///     The long file name length
        /// </summary>
        private ushort fileNameLength;

        /// <summary>
        ///     The 8.3 file name
        /// </summary>
        private string shortName;

        /// <summary>
        ///     The long file name
        /// </summary>
        private string fileName;

        /// <summary>
        ///     Reads a _DIR_STRUCT_SECONDARY from the BinaryStreamReader
        /// </summary>
        /// <param name="fileReader"></param>
        public _DIRECTORY_STRUCT_SECONDARY(BinaryReader fileReader)
        {
            this.ReadContainer(fileReader);
        }

        /// <summary>
        ///     Reads the struct
        /// </summary>
        /// <param name="fileReader"></param>
        protected void ReadContainer(BinaryReader fileReader)
        {
            // Unlike the primary reader, there is no remaining-length check here. With fewer than
            // 4 bytes left, ReadUInt32 throws EndOfStreamException.
            UInt32 structId = fileReader.ReadUInt32();

            // check for end of structure
            if (structId == 0)
            {
                return;
            }

            // An unknown id leaves structureType at its default while the rest is still read.
            if (Enum.IsDefined(typeof(StructureTypeId), structId))
            {
                this.structureType = (StructureTypeId)structId;
            }

            // Fields are read straight from the shared stream, so the bytes consumed follow the
            // name lengths, not dirDataLen. That is 24 fixed bytes, 26 for the short name, then 2
            // × fileNameLength, e.g. 60 bytes for a 5-character name.
            this.dirDataLen = fileReader.ReadUInt32();
            this.dirDataOffset = fileReader.ReadUInt32();
            this.containerIndex = fileReader.ReadUInt32();
            this.primaryGroupId = fileReader.ReadUInt32();
            this.shortNameLength = fileReader.ReadUInt16();
            this.fileNameLength = fileReader.ReadUInt16();

            byte[] strData;
            // Lengths differ from the primary struct: shortNameLength counts ASCII bytes, while
            // fileNameLength counts UTF-16 characters and no terminator is read.
            System.Text.ASCIIEncoding asciiEncoding = new ASCIIEncoding();

            // read the 8.3 short file name
            // NOTE:  This seems to not be used in most cases
            strData = fileReader.ReadBytes(26);
            // A shortNameLength above 26 leaves shortName null. The full 26-byte slot is consumed
            // either way.
            if (this.shortNameLength <= strData.Length)
                this.shortName = asciiEncoding.GetString(strData, 0, this.shortNameLength);

            // read the long file name
            strData = fileReader.ReadBytes(this.fileNameLength * 2);
            // A short read at end of stream leaves fileName null rather than decoding a partial
            // name.
            if (this.fileNameLength * 2 <= strData.Length)
                this.fileName = Encoding.Unicode.GetString(strData, 0, this.fileNameLength * 2);
        }

        /// <summary>
        ///     Gets the StructureTypeId
        /// </summary>
        public StructureTypeId StructureType
        {
            get
            {
                return this.structureType;
            }
        }

        /// <summary>
        ///     Gets the total length of the secondary directory structure
        /// </summary>
        public uint DirDataLen
        {
            get
            {
                return this.dirDataLen;
            }
        }

        /// <summary>
        ///     The offset from the beginning of the container to the directory's structure.
        /// </summary>
        public uint DirDataOffset
        {
            get
            {
                return this.dirDataOffset;
            }
        }

        /// <summary>
        ///     Identifies the container holding the directory struct 
        ///     that we are trying to identify.
        /// </summary>
        public uint ContainerIndex
        {
            get
            {
                return this.containerIndex;
            }
        }

        /// <summary>
        ///     Identifies the virtual directory group
        /// </summary>
        public uint PrimaryGroupId
        {
            get
            {
                return this.primaryGroupId;
            }
        }

        /// <summary>
        ///     Gets the short (8.3 file format) name
        /// </summary>
        public string ShortName
        {
            get
            {
                return this.shortName;
            }
        }

        /// <summary>
        ///     Gets the long file name
        /// </summary>
        public string LongName
        {
            get
            {
                return this.fileName;
            }
        }
    }
}
