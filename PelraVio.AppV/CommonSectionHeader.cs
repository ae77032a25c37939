using System;
using System.Text;

namespace PelraVio.AppV
{
    /// <summary>
    /// Fixed-size section header: four ASCII type characters, a 32-bit section size, and a revision
    /// byte.
    /// </summary>
    public class CommonSectionHeader
    {
        /// <summary>
        /// 4 type bytes + 4 size bytes + 1 revision byte = 9.
        /// </summary>
        public const byte HeaderSize = 9;

        private String typeIdentifier;
        private int sectionSize;
        private byte revision;

        /// <param name="headerData">The header data.</param>
        public CommonSectionHeader(Byte[] headerData)
        {
            byte[] type = new byte[4];
            Array.Copy(headerData, 0, type, 0, 4);
            // Upper-cased, so a type written as "abcd" or "ABCD" gives the same identifier.
            typeIdentifier = Encoding.ASCII.GetString(type).ToUpperInvariant();
            sectionSize = BitConverter.ToInt32(headerData, 0 + 4);
            // Read from the last byte, so it is byte 8 only when exactly HeaderSize bytes are
            // passed in.
            revision = headerData[headerData.Length - 1];
        }

        /// <summary>
        /// Gets the type identifier.
        /// </summary>
        /// <value>The type identifier.</value>
        public string TypeIdentifier
        {
            get { return typeIdentifier; }
        }

        /// <summary>
        /// Gets the size of the section.
        /// </summary>
        /// <value>The size of the section.</value>
        public int SectionSize
        {
            get { return sectionSize; }
        }

        /// <summary>
        /// Gets the revision.
        /// </summary>
        /// <value>The revision.</value>
        public byte Revision
        {
            get { return revision; }
        }
    }
}
