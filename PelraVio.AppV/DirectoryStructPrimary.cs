using System;
using System.IO;
using System.Text;

namespace PelraVio.AppV
{
    // Familiar Directory Structues like FAT, UFS, Reiser, and NTFS
    // all use 2 data structures. One is for directory enumeration, and
    // the other is a directory map entry which has the name of the file or
    // folder, the file or folder attribution bitmask, security information, and
    // and offset to the data block (in our case a storage allocation map index).

    // plus - AFAIK, directory structures only use on string format in their steady
    // state (NTFS uses Unicode, FAT is a short name [8.3]).

    public class _DIRECTORY_STRUCT_PRIMARY
    {
        #region Fields
        /// <summary>
        /// The structure type ID.
        /// </summary>
        /// <value>The structure type ID (must always be <see cref="StructureTypeId.Directory"/>).</value>
        private StructureTypeId structureType;
        /// <summary>
        /// Length of the directory information
        /// </summary>
        /// <value>Length of the directory information (includes all bytes from object type to null file name terminator).</value>
        private uint dirDataLen;
        /// <summary>
        /// Offset to the directory data.
        /// </summary>
        /// <value>File offset (to absolute file position).</value>
        private uint dirDataOffset;
        /// <summary>
        /// Index into the directory map of the entry.
        /// </summary>
        /// <value>The index of the directory map entry associated with this directory data.</value>
        private uint containerIndex;
        /// <summary>
        /// Owner ID.
        /// </summary>
        /// <value>Always set to the object type, which is always 3 for directories.</value>
        private uint ownerId;
        /// <summary>
        /// Reserved.
        /// </summary>
        private byte[] reserved;
        /// <summary>
        /// When the file system object was created.
        /// </summary>
        /// <value>FILETIME representing the UTC file creation instant.</value>
        private DateTime creationTime;
        /// <summary>
        /// When the item was last modifed.
        /// </summary>
        /// <value>FILETIME representing the UTC modification instant.</value>
        private DateTime modificationTime;
        /// <summary>
        /// When the item was last accessed.
        /// </summary>
        /// <value>FILETIME representing UTC last access instant.</value>
        private DateTime accessTime;
        /// <summary>
        /// Size of the container allocated for this directory entry.
        /// </summary>
        /// <value>The container length (in 8.3 bytes).</value>
        private ulong allocationLength;
        /// <summary>
        /// Size of the actual container occupied by this file.
        /// </summary>
        /// <value>The container valid data length (in 8.3 bytes).</value>
        private ulong validDataLength;
        /// <value> The length of the file / folder on the server
        /// (e.g. the physical file size)</value>
        private ulong softDataLength;
        private uint primaryGroupId;
        /// <summary>
        /// Attributions of the file or folder (see (documentation of) <see cref="System.IO.FileAttributes"/> enumeration
        /// for a list of file attribute values).
        /// </summary>
        /// <value>The attribute flags (see above for detail).</value>
        private FileAttributes fileAttributes;
        /// <value>SoftricityFileTypeFlags</value>
        private SoftricityFileTypeFlags softricityFileTypeFlags;
        /// <summary>
        /// Length of the object's name (in bytes).
        /// </summary>
        /// <value>The size of the short name in bytes.</value>
        private ushort shortNameLength;
        /// <summary>
        /// Length of the file name (in bytes).
        /// </summary>
        /// <value>The size of the name in bytes.</value>
        private ushort fileNameLength;
        /// <summary>
        /// The short (8.3) name of the entry.
        /// </summary>
        /// <value>The short (8.3) name of the entry.</value>
        private string shortName;
        /// <summary>
        /// The name of the file.
        /// </summary>
        /// <value>The name of the file.</value>
        private string fileName;
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="_DIRECTORY_STRUCT_PRIMARY"/> struct.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        public _DIRECTORY_STRUCT_PRIMARY(BinaryReader fileReader)
        {
            // Parsing happens once, here, and there are no setters. A zero structure id leaves
            // every field at its default, with null names and DateTime.MinValue times.
            ReadContainer(fileReader);
        }
        #endregion

        #region Class methods
        /// <summary>
        /// Sorts the array.
        /// </summary>
        /// <param name="array">The array.</param>
        /// <returns>The sorted array.</returns>
        public static _DIRECTORY_STRUCT_PRIMARY[] SortArray(_DIRECTORY_STRUCT_PRIMARY[] array)
        {
            // In-place insertion sort: the same array is reordered and returned. Elements shift
            // only while strictly greater, so entries that compare equal keep their original
            // order. Arrays of length 0 or 1 come back unchanged.
            for (int i = 1; i < array.Length; i++)
            {
                _DIRECTORY_STRUCT_PRIMARY value = array[i];

                int j;
                for (j = i; j > 0 && array[j - 1].IsGreaterThan(value); j--)
                {
                    array[j] = array[j - 1];
                }

                array[j] = value;
            }

            return array;
        }

        /// <summary>
        /// Determines whether [is greater than] [the specified other struct].
        /// </summary>
        /// <param name="otherStruct">The other struct.</param>
        /// <returns>
        /// 	<c>true</c> if [is greater than] [the specified other struct]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsGreaterThan(_DIRECTORY_STRUCT_PRIMARY otherStruct)
        {
            bool returnValue = false;
            // Directories order before files regardless of name. Two entries of the same kind
            // order by long name, invariant and case-insensitive, and string.Compare puts a null
            // name before any other.
            if ((Attributes & FileAttributes.Directory) == FileAttributes.Directory &&
                (otherStruct.Attributes & FileAttributes.Directory) != FileAttributes.Directory)
            {
                returnValue = false;
            }
            else if ((Attributes & FileAttributes.Directory) != FileAttributes.Directory &&
                    (otherStruct.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
            {
                returnValue = true;
            }
            else
            {
                returnValue = (string.Compare(LongName, otherStruct.LongName, StringComparison.InvariantCultureIgnoreCase) > 0);
            }
            return returnValue;
        }
        #endregion

        #region Service methods
        /// <summary>
        /// Reads the container.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        protected void ReadContainer(BinaryReader fileReader)
        {
            uint structId = 0;
            // The id is read only when at least 4 bytes remain; with length 100, position 97 is
            // past 96 and fails. Otherwise the stream moves to its end so a caller looping until
            // end of stream stops, and the id stays 0.
            if (!(fileReader.BaseStream.Position > fileReader.BaseStream.Length - 4))
            {
                structId = fileReader.ReadUInt32();
            }
            else
            {
                fileReader.BaseStream.Seek(0, SeekOrigin.End);
            }
            // An id of zero marks the end of the entries, or too little data, and the object keeps
            // its defaults.
            if (structId == 0) return;

            // An unknown id leaves structureType at its default, but the entry is still parsed.
            if (Enum.IsDefined(typeof(StructureTypeId), structId))
            {
                structureType = (StructureTypeId)structId;
            }

            dirDataLen = fileReader.ReadUInt32();

            // dirDataLen counts the id and length fields just read, hence the minus 8. Buffering
            // the rest moves the outer stream to the next entry however many bytes the fields
            // below use. A dirDataLen under 8 makes the count negative, and ReadBytes throws.
            byte[] tmpData = fileReader.ReadBytes((int)dirDataLen - 8);
            MemoryStream memStream = new MemoryStream(tmpData, false);
            BinaryReader memReader = new BinaryReader(memStream);

            // The fixed part of the buffer is 4 × 4 + 3 × 8 + 3 × 8 + 4 + 4 + 2 + 2 + 2 = 78
            // bytes, followed by the names.
            dirDataOffset = memReader.ReadUInt32();
            containerIndex = memReader.ReadUInt32();
            ownerId = memReader.ReadUInt32();
            reserved = memReader.ReadBytes(4);
            Int64 tmpTime = memReader.ReadInt64();
            // FromFileTimeUtc throws for negative or out-of-range values. Each catch leaves that
            // time at DateTime.MinValue instead of failing the whole entry.
            try
            {
                creationTime = DateTime.FromFileTimeUtc(tmpTime);
            }
            catch (ArgumentOutOfRangeException) { }
            tmpTime = memReader.ReadInt64();
            try
            {
                modificationTime = DateTime.FromFileTimeUtc(tmpTime);
            }
            catch (ArgumentOutOfRangeException) { }
            tmpTime = memReader.ReadInt64();
            try
            {
                accessTime = DateTime.FromFileTimeUtc(tmpTime);
            }
            catch (ArgumentOutOfRangeException) { }
            allocationLength = memReader.ReadUInt64();
            validDataLength = memReader.ReadUInt64();
            softDataLength = memReader.ReadUInt64();
            primaryGroupId = memReader.ReadUInt32();

            // Cast without checking, so bits outside the defined FileAttributes values are kept.
            fileAttributes = (FileAttributes)memReader.ReadInt32();

            softricityFileTypeFlags = (SoftricityFileTypeFlags)memReader.ReadUInt16();

            shortNameLength = memReader.ReadUInt16();
            fileNameLength = memReader.ReadUInt16();

            byte[] nameBuffer;
            System.Text.UnicodeEncoding enc = new System.Text.UnicodeEncoding();
            // The short name sits in a fixed 26-byte slot whatever its length. shortNameLength
            // counts UTF-16 bytes, so at most 13 characters fit, and a larger length leaves
            // shortName null.
            nameBuffer = memReader.ReadBytes( 26 );
            if (shortNameLength <= nameBuffer.Length)
                shortName = enc.GetString(nameBuffer,0,shortNameLength);

            // fileNameLength counts bytes and is followed by a 2-byte UTF-16 terminator that is
            // read but not decoded. A 5-character name gives fileNameLength 10 and reads 12 bytes.
            // If fewer than fileNameLength bytes remain, fileName stays null.
            nameBuffer = memReader.ReadBytes( fileNameLength + 2 );
            if (fileNameLength <= nameBuffer.Length)
                fileName = enc.GetString(nameBuffer,0,fileNameLength);

            memReader.Close();
            memStream.Close();
            memStream.Dispose();
        }
        #endregion

        /// <summary>
        /// Gets the type of the structure.
        /// </summary>
        /// <value>The type of the structure.</value>
        public StructureTypeId StructureType
        {
            get { return structureType; }
        }

        /// <summary>
        /// Gets the length of the dir data.
        /// </summary>
        /// <value>The length of the dir data.</value>
        public UInt32 DirDataLen
        {
            get { return dirDataLen; }
        }

        /// <summary>
        /// Gets the dir data offset.
        /// </summary>
        /// <value>The dir data offset.</value>
        public UInt32 DirDataOffset
        {
            get { return dirDataOffset; }
        }

        /// <summary>
        /// Gets the index of the container.
        /// </summary>
        /// <value>The index of the container.</value>
        public UInt32 ContainerIndex
        {
            get { return containerIndex; }
        }

        /// <summary>
        /// Gets the owner id.
        /// </summary>
        /// <value>The owner id.</value>
        public UInt32 OwnerId
        {
            get { return ownerId; }
        }

        /// <summary>
        /// Gets the creation time.
        /// </summary>
        /// <value>The creation time.</value>
        public DateTime CreationTime
        {
            get { return creationTime; }
        }
        /// <summary>
        /// Gets the modification time.
        /// </summary>
        /// <value>The modification time.</value>
        public DateTime ModificationTime
        {
            get { return modificationTime; }
        }
        /// <summary>
        /// Gets the access time.
        /// </summary>
        /// <value>The access time.</value>
        public DateTime AccessTime
        {
            get { return accessTime; }
        }
        /// <summary>
        /// Gets the length of the allocation.
        /// </summary>
        /// <value>The length of the allocation.</value>
        public UInt64 AllocationLength
        {
            get { return allocationLength; }
        }
        /// <summary>
        /// Gets the length of the valid data.
        /// </summary>
        /// <value>The length of the valid data.</value>
        public UInt64 ValidDataLength
        {
            get { return validDataLength; }
        }

        /// <summary>
        /// Gets the Length of the file / directory
        /// </summary>
        /// <value>The length of the file / directory in bytes.</value>
        public UInt64 FileSizeOnServer
        {
            get { return softDataLength; }
        }

        /// <summary>
        /// Gets the primary group id.
        /// </summary>
        /// <value>The primary group id.</value>
        public UInt32 PrimaryGroupId
        {
            get { return primaryGroupId; }
        }

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <value>The attributes.</value>
        public FileAttributes Attributes
        {
            get { return fileAttributes; }
        }

        public SoftricityFileTypeFlags SoftricityFlags
        {
            get { return softricityFileTypeFlags; }
        }
        /// <summary>
        /// Gets the short name.
        /// </summary>
        /// <value>The short (8.3) name.</value>
        public string ShortName
        {
            get { return shortName; }
        }
        /// <summary>
        /// Gets the long name.
        /// </summary>
        /// <value>The long name.</value>
        public string LongName
        {
            get { return fileName; }
        }

    }
}
