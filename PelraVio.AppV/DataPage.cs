using System;
using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents an App-V Data page as contained in the CPF file.
    /// </summary>
    internal class DataPage
    {
        /// <summary>
        ///     Reserved space for future implementation
        /// </summary>
        private byte[] reserved1;
        
        /// <summary>
        ///     Reserved space for future implementation
        /// </summary>
        private byte[] reserved2;

        /// <summary>
        ///     Specifies the offset from the begining of the file 
        ///     to the next page data structure.
        /// </summary>
        private UInt32 nextPageOffset;

        /// <summary>
        ///     Registry data.
        /// </summary>
        /// <remarks>
        ///     This will be of an undetermined length that needs to be accounted for
        ///     every time this page is read.  There's no way to 
        ///     easily read this.
        /// </remarks>
        private byte[] data;

        /// <summary>
        ///     Creates a new instance of DataPage taking the stream and the size of the data to read.
        /// </summary>
        /// <param name="fileReader">Reference to the stream</param>
        /// <param name="bytesToRead">The size of the data section we need to read.</param>
        public DataPage(BinaryReader fileReader, int bytesToRead)
        {
            // Everything is read eagerly here. With a full read, the reader ends bytesToRead + 12
            // bytes past where it started.
            this.ReadSection(fileReader, bytesToRead);
        }


        /// <summary>
        ///     Gets the data contained in this page.
        /// </summary>
        public byte[] Data
        {
            get
            {
                return this.data;
            }
        }

        /// <summary>
        ///     Gets the offset to the next data page.
        /// </summary>
        public UInt32 NextPageOffset
        {
            get
            {
                return this.nextPageOffset;
            }
        }

        /// <summary>
        ///     Reads the registry data section.
        /// </summary>
        /// <param name="fileReader">Reference to the stream</param>
        /// <param name="byteCount">The size of the registry section</param>
        /// <remarks>
        ///     We have to start at the reserved1 bytes and process the rest from there.
        /// </remarks>
        private void ReadSection(BinaryReader fileReader, int byteCount)
        {
            // Twelve fixed bytes precede the data: two 4-byte reserved blocks, then the next-page
            // offset. These reads must stay in front of the data read.
            this.reserved1 = fileReader.ReadBytes(4);
            this.reserved2 = fileReader.ReadBytes(4);
            this.nextPageOffset = fileReader.ReadUInt32();

            // byteCount covers only the data, not the 12 leading bytes. For example, byteCount 100
            // moves the reader 112 bytes. A negative byteCount throws on allocation.
            this.data = new byte[byteCount];
            // Stream.Read can fill fewer bytes than requested near the end of the stream. Any
            // unfilled tail of data then stays zero.
            fileReader.Read(this.data, 0, this.data.Length);
        }
    }
}
