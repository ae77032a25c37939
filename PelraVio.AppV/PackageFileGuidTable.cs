using System;
using System.Collections.ObjectModel;
using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    /// Provides access to the list of guids used to restore uninstalled applications (in an App-V 4.5 package).
    /// </summary>
    public class _PACKAGE_FILE_GUID_INFO
    {
        /// <summary>
        /// On-disk record: a 16-byte GUID followed by a 4-byte index, 20 bytes in all.
        /// </summary>
        private Guid fileGuid;
        private UInt32 index;
        #region De- constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="_PACKAGE_FILE_GUID_INFO"/> class.
        /// </summary>
        public _PACKAGE_FILE_GUID_INFO()
        {
            fileGuid = Guid.Empty;
            index = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="_PACKAGE_FILE_GUID_INFO"/> class.
        /// </summary>
        /// <param name="binaryStreamReader">The binary stream reader.</param>
        public _PACKAGE_FILE_GUID_INFO(BinaryReader binaryStreamReader): this() 
        {
            ReadContainer(binaryStreamReader);
        }
        #endregion
        #region Service methods
        /// <summary>
        /// Reads the container.
        /// </summary>
        /// <param name="streamReader">The stream reader.</param>
        protected void ReadContainer(BinaryReader streamReader)
        {
            // The GUID is read only when at least 16 bytes remain. Otherwise the stream jumps to
            // its end so the caller's loop stops, and the GUID stays Guid.Empty from this().
            if(!(streamReader.BaseStream.Position > streamReader.BaseStream.Length-16))
            {
                Byte[] guidBytes = streamReader.ReadBytes(16);
                fileGuid = new Guid(guidBytes);
            }
            else
            {
                streamReader.BaseStream.Seek(0, SeekOrigin.End);
            }
            // Same rule for the index: with fewer than 4 bytes left it stays 0 and the stream
            // moves to its end.
            if(!(streamReader.BaseStream.Position > streamReader.BaseStream.Length-4))
                index = streamReader.ReadUInt32();
            else
                streamReader.BaseStream.Seek(0, SeekOrigin.End);
        }

        #endregion
        /// <summary>
        /// Gets the file guid.
        /// </summary>
        /// <value>The file guid.</value>
        public Guid FileGuid
        {
            get { return fileGuid; }
        }

        /// <summary>
        /// Gets the index.
        /// </summary>
        /// <value>The index.</value>
        public UInt32 Index
        {
            get { return index; }
        }
        /// <summary>
        /// Returns a <see cref="System.String"></see> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"></see> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("_PACKAGE_FILE_GUID_INFO: Index = {0}, GUID = {1}",index,fileGuid);
        }

    }

    /// <summary>
    /// A collection of PackageFileGuidInfo objects /
    /// </summary>
    public class PackageFileGuidTable: KeyedCollection<Guid,_PACKAGE_FILE_GUID_INFO>
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PackageFileGuidTable"/> class.
        /// </summary>
        /// <param name="fileReader">The file reader.</param>
        public PackageFileGuidTable(BinaryReader fileReader) : base()
        {
            ReadContainer(fileReader);
        }
        #endregion

        /// <summary>
        /// When implemented in a derived class, extracts the key from the specified element.
        /// </summary>
        /// <param name="item">The element from which to extract the key.</param>
        /// <returns>
        /// The key for the specified element.
        /// </returns>
        protected override Guid GetKeyForItem(_PACKAGE_FILE_GUID_INFO item)
        {
            // Entries are keyed by file GUID, so the table can be indexed by GUID.
            return item.FileGuid;
        }

        /// <summary>
        /// Reads the container.
        /// </summary>
        /// <param name="fileReader">The FileReader.</param>
        protected void ReadContainer(BinaryReader fileReader)
        {
            // Runs at least once. An empty stream yields one entry with an empty GUID, which is
            // then dropped.
            do
            {
                _PACKAGE_FILE_GUID_INFO guidInfo = new _PACKAGE_FILE_GUID_INFO(fileReader);
                // Empty GUIDs come from padding, zero-filled buffers or a truncated trailing
                // record. KeyedCollection.Add throws ArgumentException on a repeated GUID, which
                // ends the read.
                if (!guidInfo.FileGuid.Equals(Guid.Empty)) 
                {
                    this.Add(guidInfo);
                }
            }
            while (fileReader.BaseStream.Length > fileReader.BaseStream.Position);
        }
    }
}
