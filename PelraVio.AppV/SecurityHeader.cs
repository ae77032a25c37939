using System;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents a 'SD Security Header' metadata section of a 
    ///     Security Descriptor Container as defined on MSDN
    /// </summary>
    public class _SECURITY_HDR
    {
        /// <summary>
        ///     SECURITY_TYPEID - identifies the type of the record.  
        /// </summary>
        private SecurityHeaderType typeId;

        /// <summary>
        ///     The length in bytes of the security entry record, 
        ///     including the security header.
        /// </summary>
        private UInt32 entryLength;

        /// <summary>
        ///     The length in bytes of the actual data stored in the security entry record.
        /// </summary>
        private UInt32 dataLength;

        /// <summary>
        ///     Constructor
        /// </summary>
        public _SECURITY_HDR()
        {

        }

        /// <summary>
        ///     Gets the security type
        /// </summary>
        public SecurityHeaderType Type
        {
            get
            {
                return this.typeId;
            }
        }

        /// <summary>
        ///     Gets the entry length
        /// </summary>
        public UInt32 EntryLength
        {
            get
            {
                // EntryLength includes the header, while DataLength counts only the stored data.
                // For example, an entry length of 40 with a data length of 28 leaves 12 bytes that
                // are not data.
                return this.entryLength;
            }
        }

        /// <summary>
        ///     Gets the data length
        /// </summary>
        public UInt32 DataLength
        {
            get
            {
                // This is never larger than EntryLength for a well-formed record, since the entry
                // also holds the header.
                return this.dataLength;
            }
        }
    }
}
