using System;
using System.IO;
using System.Text;

namespace PelraVio.AppV
{
    /// <summary>
    ///     The Common Header Container struct as defined in the Common Header Container table
    /// </summary>
    public class CommonHeader
    {
        /// <summary>
        ///     A SCI_TYPE type signed 32 bit integer that specifies 
        ///     the type, size, and layout of the container header.
        ///     
        ///     This member can be one of the following values:
        ///         
        ///         SCI_CID_DIRECTORY	
        ///         SCI_CID_PACKAGE	
        ///         SCI_CID_RUNFILE	
        ///         SCI_CID_PACKAGEFILE	
        ///         SCI_CID_EMPTY	
        ///         SCI_CID_DELETED	
        ///         SCI_CID_RESERVED 
        ///         SCI_CID_SECD	
        ///     
        ///     Seed value should be 1.	
        /// </summary>
        private ContainerType typeId;

        /// <summary>
        ///     Contains the version of the App-V file format.  
        ///     For all App-V file formats that are defined in this protocol, 
        ///     the version number is set to 1.
        /// </summary>
        private UInt32 version;

        /// <summary>
        ///     This value is updated on each container write.
        /// </summary>
        private UInt32 generationId;

        /// <summary>
        ///     The primary directory number (call it a compiled ID).
        /// </summary>
        /// <remarks>Not sure what this is.  Seed value should be 0.</remarks>
        private UInt32 primaryDirectoryId;

        /// <summary>
        ///     The virtual file system file globally unique identifier.  
        ///     Seed value should be Guid.Empty.
        /// </summary>
        private Guid fileGuid;

        /// <summary>
        ///     The package identifier.  
        ///     Seed value should be 0.
        /// </summary>
        private UInt32 packageId;

        /// <summary>
        ///     The declared name for this container
        /// </summary>
        private string typeName;

        /// <summary>
        ///     The size in bytes of the _INFO structure at the container eof.  
        ///     Seed value should be four times the size of the CommonHeader.
        /// </summary>
        private UInt32 infoDataLength;

        /// <summary>
        ///     Right now, all the checksums are "DBJH" - apparently not
        ///     the real checksums.
        /// </summary>
        private String checkSum;

        /// <summary>
        ///     The _MD_DATA data index. The seed value is 0.
        /// </summary>
        /// <remarks>
        ///     Not sure what this is - it's set to zero in all cases
        /// </remarks>
        private UInt32 metadataIndex;

        /// <summary>
        ///     The _PD_DATA Data index. The seed value is 0.
        /// </summary>
        private UInt32 packageDataIndex;

        /// <summary>
        ///     Links the container to a particular data struct or block of SD_OBJ.
        /// </summary>
        /// <remarks>
        ///     I think this indicates where in the file tables this data
        ///     comes from.
        /// </remarks>
        private UInt32 containerIndex;

        /// <summary>
        ///     Ensures that all containers are unique. This is an incrementing index.
        /// </summary>
        private UInt32 containerFlushIndex;

        /// <summary>
        ///      Eight hexadecimal digits (0 - 9 and A - F) 
        ///      that correspond to the security descriptor container. 
        ///      This value is set when the security descriptor container is updated.
        /// </summary>
        private String securityDescriptorIndex;

        /// <summary>
        ///     These bits represent the three data-storage methods that are possible: 
        ///     table structure style, list structure style, or empty.
        /// </summary>
        private DataStorageType dataStorageType;

        /// <summary>
        ///     Two byte reserved space
        /// </summary>
        private byte[] reserved;

        /// <summary>
        ///     Denotes special properties of this container block 
        ///     and its contained data organization
        /// </summary>
        private ContainerFlags flags;

        /// <summary>
        ///     More flags
        /// </summary>
        private SoftricityFileTypeFlags softricityFileTypeFlags;

        /// <summary>
        ///     Constructor - reads the header from the stream
        /// </summary>
        /// <param name="binaryStreamReader">The file stream for reading</param>
        public CommonHeader(BinaryReader binaryStreamReader)
            : this()
        {
            // The private constructor runs first and sets reserved to two zero bytes.
            // ReadContainer then replaces that array with the two bytes from the stream.
            this.ReadContainer(binaryStreamReader);
        }

        /// <summary>
        ///     Private constructor
        /// </summary>
        private CommonHeader()
        {
            // set the reserved space
            reserved = new byte[2];
            for (int i = 0; i < reserved.Length; i++)
            {
                reserved[i] = 0;
            }
        }

        /// <summary>
        ///     Gets the Type (Container) ID
        /// </summary>
        public ContainerType TypeId
        {
            get
            {
                return this.typeId;
            }
        }

        /// <summary>
        ///     Gets the os-version present when compiling
        /// </summary>
        public UInt32 Version
        {
            get
            {
                return this.version;
            }
        }

        /// <summary>
        ///     Gets the generation Id.
        /// </summary>
        /// <remarks>
        ///     This value is updated on each container write.
        /// </remarks>
        public UInt32 GenerationID
        {
            get
            {
                return this.generationId;
            }
        }

        /// <summary>
        ///     Gets the package identifier
        /// </summary>
        /// <remarks>
        ///     This value seemingly is used to identify files as being in
        ///     a specific package.
        /// </remarks>
        public UInt32 PrimaryDirectoryID
        {
            get
            {
                return this.primaryDirectoryId;
            }
        }

        /// <summary>
        ///     Gets the virtual file system file GUID for this file
        /// </summary>
        public Guid FileGuid
        {
            get
            {
                return this.fileGuid;
            }
        }

        /// <summary>
        ///     Gets the PackageID
        /// </summary>
        public uint PackageID
        {
            get
            {
                return this.packageId;
            }
        }

        /// <summary>
        ///     Gets the typename/name of the container
        /// </summary>
        public String TypeName
        {
            get
            {
                return this.typeName;
            }
        }

        /// <summary>
        ///     Gets the size in bytes of the _INFO structure in the 
        ///     container EOF
        /// </summary>
        public UInt32 InfoDataLength
        {
            get
            {
                return this.infoDataLength;
            }
        }

        /// <summary>
        ///     Gets the checksum for the container
        /// </summary>
        public String CheckSum
        {
            get
            {
                return this.checkSum;
            }
        }

        /// <summary>
        ///     Gets the _MD_DATA data index.
        /// </summary>
        public UInt32 MetadataIndex
        {
            get
            {
                return this.metadataIndex;
            }
        }

        /// <summary>
        ///     Gets the _PD_DATA data index.
        /// </summary>
        public UInt32 PackageDataIndex
        {
            get
            {
                return this.packageDataIndex;
            }
        }

        /// <summary>
        ///     Links the container to a particular data struct or block of SD_OBJ.
        /// </summary>
        /// <remarks>
        ///     I think this indicates where in the file tables this data
        ///     comes from.
        /// </remarks>
        public UInt32 ContainerIndex
        {
            get
            {
                return this.containerIndex;
            }
        }

        /// <summary>
        ///     Gets the flush index (can this be used as a date stamp?)
        /// </summary>
        /// <remarks>
        ///     Ensures that all containers are unique. This is an incrementing index.
        /// </remarks>
        public UInt32 ContainerFlushIndex
        {
            get
            {
                return this.containerFlushIndex;
            }
        }

        /// <summary>
        ///      Eight hexadecimal digits (0 - 9 and A - F) 
        ///      that correspond to the security descriptor container. 
        ///      This value is set when the security descriptor container is updated.
        /// </summary>
        public String SecurityDescriptorIndex
        {
            get
            {
                return this.securityDescriptorIndex;
            }
        }

        /// <summary>
        ///     Gets the storage type indicator
        /// </summary>
        public DataStorageType StorageType
        {
            get
            {
                return this.dataStorageType;
            }
        }

        /// <summary>
        ///     Gets the setup flags setting
        /// </summary>
        public ContainerFlags Flags
        {
            get
            {
                return this.flags;
            }
        }

        /// <summary>
        ///     Gets the file type flags
        /// </summary>
        public SoftricityFileTypeFlags SoftricityFlags
        {
            get
            {
                return this.softricityFileTypeFlags;
            }
        }

        /// <summary>
        ///     Reads the container
        /// </summary>
        /// <param name="streamReader">The BinaryReader stream for the file</param>
        protected void ReadContainer(BinaryReader streamReader)
        {
            // 32 bit unsigned integer
            UInt32 data = streamReader.ReadUInt32();
            // The cast does not validate. A number with no matching ContainerType member is kept
            // as that raw number.
            this.typeId = (ContainerType)data;

            // 32 bit unsigned integer
            this.version = streamReader.ReadUInt32();

            // 32 bit
            this.generationId = streamReader.ReadUInt32();

            // 32 bit
            this.primaryDirectoryId = streamReader.ReadUInt32();

            // Declared once and reused for both 16-bit fields further down.
            UInt16 uShort;

            // read the 16 byte Guid
            byte[] bytes = streamReader.ReadBytes(16);
            // Guid(byte[]) takes the first three groups as little-endian, so the text form differs
            // from a plain hex dump of the bytes. Fewer than 16 bytes at the end of the stream
            // makes this constructor throw ArgumentException.
            fileGuid = new System.Guid(bytes);

            // 32 bit unsigned integer
            this.packageId = streamReader.ReadUInt32();

            // read the 16 byte Typename
            System.Text.ASCIIEncoding asciiCoding = new ASCIIEncoding();
            // The name is a fixed 16-byte field. Nothing trims it, so padding bytes such as
            // trailing zeros stay in the string. ASCIIEncoding turns bytes above 0x7F into '?'.
            bytes = streamReader.ReadBytes(16);
            typeName = asciiCoding.GetString(bytes);

            // 32 bit
            this.infoDataLength = streamReader.ReadUInt32();

            // read the 4 byte char[]
            bytes = streamReader.ReadBytes(4);
            // These four bytes are decoded as ASCII text, not read as a number.
            checkSum = asciiCoding.GetString(bytes);

            // 32 bit
            this.metadataIndex = streamReader.ReadUInt32();

            // 32 bit
            this.packageDataIndex = streamReader.ReadUInt32();

            // 32 bit
            this.containerIndex = streamReader.ReadUInt32();

            // 32 bit
            this.containerFlushIndex = streamReader.ReadUInt32();

            // read 4 bytes
            bytes = streamReader.ReadBytes(4);
            // Also decoded as four ASCII characters rather than as an integer.
            securityDescriptorIndex = asciiCoding.GetString(bytes);

            // read the 16 bit DataStorageType
            uShort = streamReader.ReadUInt16();
            // The cast is unchecked. RootDirectoryContainer and SecurityDescriptorContainer test
            // bits of this value to decide how the rest of their container is parsed.
            this.dataStorageType = (DataStorageType)uShort;

            // read the 2 byte reserved
            this.reserved = streamReader.ReadBytes(2);

            // 32 bit
            data = streamReader.ReadUInt32();
            // This 32-bit value is cast unchecked, so unnamed bits are kept as they are.
            this.flags = (ContainerFlags)data;

            // 16 bit
            uShort = streamReader.ReadUInt16();
            // This is the last header field. The header consumes
            // 4+4+4+4+16+4+16+4+4+4+4+4+4+4+2+2+4+2 = 90 bytes, and the reader is left at the
            // first byte after it.
            this.softricityFileTypeFlags = (SoftricityFileTypeFlags)uShort;
        }
    }
}
