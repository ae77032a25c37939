using System;
using System.IO;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Captures the package GUID as stored in the .cfs file.
    /// </summary>
    internal class UniqueIDCopy
    {
        /// <summary>
        ///     The package ID
        /// </summary>
        private Guid id;

        /// <summary>
        ///     Creates a new instance of UniqueIDCopy
        /// </summary>
        /// <param name="dataStream">The open file stream.</param>
        public UniqueIDCopy(MemoryStream dataStream)
        {
            this.ReadSection(dataStream);
        }

        /// <summary>
        ///     Gets the package ID as a GUID
        /// </summary>
        public Guid ID
        {
            get
            {
                return this.id;
            }
        }
        
        /// <summary>
        ///     Reads the data section
        /// </summary>
        /// <param name="dataStream">The stream containing the section data</param>
        private void ReadSection(MemoryStream dataStream)
        {
            BinaryReader r = new BinaryReader(dataStream);

            byte [] data = r.ReadBytes(16);
            // Fewer than 16 remaining bytes makes the Guid constructor throw ArgumentException.
            // The first three groups are taken as little-endian.
            this.id = new Guid(data);

            // Closing the BinaryReader also closes dataStream, so the caller's MemoryStream cannot
            // be read after this constructor returns.
            r.Close();
        }
    }
}
