using System;
using System.IO;
using Microsoft.Win32;
using System.Collections.Generic;
using PelraVio.AppV;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents a registry entry in the '.cfs' file
    /// </summary>
    public class VirtualRegistryEntry
    {
        #region Data members

        /// <summary>
        ///     A 32 bit integer that specifies the 
        ///     size in bytes of this registry entry struct
        /// </summary>
        private int entrySize;

        /// <summary>
        ///     Length in bytes starting from entryBlock_Size to the end
        ///     of the registry block.
        /// </summary>
        private int entryBlockHeaderSize;

        /// <summary>
        ///     Identifies The registry entry type
        /// </summary>
        private RegistryEntryType entryType;

        /// <summary>
        ///     Integer32 representing an offset to the 
        ///     registry entry name as measured from the beginning
        ///     of the block to the beginning of the name.
        /// </summary>
        private int nameOffset;

        /// <summary>
        ///     The length of the name data in bytes.
        /// </summary>
        private int nameSize;

        /// <summary>
        ///     Integer32 representing an offset to the 
        ///     registry entry data as measured from the beginning
        ///     of the block to the beginning of the data.
        /// </summary>
        private int dataOffset;

        /// <summary>
        ///     In bytes; if the REG_ENTRY_HasValue bit is set in attribs, then
        ///     this refers to the arbitrarily-sized data block for this reg value.
        ///     The effective data size is given by this field - 
        ///     the value field is {DataLen}D bytes in length.
        ///     Unused if REG_ENTRY_HasValue bit is not set.
        /// </summary>
        private int dataLength;

        /// <summary>
        ///     Entry attributes
        /// </summary>
        private RegistryEntryAttributes attributes;

        /// <summary>
        ///     64-bit FILETIME timestamp
        /// </summary>
        private DateTime lastWriteTimestamp;

        /// <summary>
        ///     If the reg entry has a value attached, this enumeration
        ///     will determine which value list to check.
        /// </summary>
        private int valueType;

        /// <summary>
        ///     Indicates whether the registry entry has been 
        ///     virtualized (1) or not (0)
        /// </summary>
        private int virtualize;

        /// <summary>
        /// This is read as the last fixed 32-bit field, directly before the name.
        /// </summary>
        private VirtualRegistryEntryType flags;

        /// <summary>
        ///     Name of the registry entry
        /// </summary>
        private string name;

        /// <summary>
        ///     Child entries or value for the registry entry
        /// </summary>
        private VirtualRegistryEntryValue valueData;

        /// <summary>
        ///     Collection of registry entry values.
        /// </summary>
        private List<VirtualRegistryEntry> childValues;

        #endregion


        /// <summary>
        ///     Creates a new registry entry from the data in the supplied stream
        /// </summary>
        /// <param name="dataStream"></param>
        public VirtualRegistryEntry(MemoryStream dataStream)
        {
            // we must set this to null at first so that the
            // ReadSection() method knows to create the collection 
            // when appropriate
            this.childValues = null;
            // Parsing starts at dataStream's current position and leaves the stream just past this
            // entry's value bytes.
            this.ReadSection(dataStream);
        }

        public RegistryEntryAttributes Attributes
        {
            get
            {
                return this.attributes;
            }
        }

        public DateTime LastWrittenTimestamp
        {
            get
            {
                return this.lastWriteTimestamp;
            }
        }

        public bool Virtualize
        {
            get
            {
                // Only exactly 1 counts as virtualized. Any other stored value reads as false.
                return this.virtualize == 1;
            }
        }

        public VirtualRegistryEntryType Flags
        {
            get
            {
                return this.flags;
            }
        }

        /// <summary>
        ///     An 32 bit integer that specifies the 
        ///     size in bytes of this block.
        /// </summary>
        /// /// <remarks>
        ///     Zero indicates no more entries in the list and is the empty 
        ///     marker terminating the block list.
        /// </remarks>
        public int EntrySize
        {
            get
            {
                return this.entrySize;
            }
        }

        /// <summary>
        ///     Name of the registry entry
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        ///     Gets the registry entry type.
        /// </summary>
        public RegistryEntryType EntryType
        {
            get
            {
                return this.entryType;
            }
        }

        /// <summary>
        ///     Attempts to get the value type of the registry entry.  
        ///     Returns RegistryValueKind.Unknown for unsupported types.
        /// </summary>
        public RegistryValueKind ValueType
        {
            get
            {
                // RegistryValueKind has int as its underlying type, so the raw int can be tested
                // directly. For example, 4 maps to DWord, 7 to MultiString and 11 to QWord, while
                // 5 is not defined and maps to Unknown.
                if (Enum.IsDefined(typeof(RegistryValueKind), this.valueType))
                {
                    return (RegistryValueKind)valueType; // safe conversion
                }
                else
                {
                    return RegistryValueKind.Unknown; // return unknown if we don't know
                }
            }
        }

        /// <summary>
        ///     Gets a Windows-specific representation of the value kind
        /// </summary>
        public string ValueTypeAsWindowsString
        {
            get
            {
                // Unknown, None and any other kind fall through to the "Unknown" string below.
                switch (this.ValueType)
                {
                    case RegistryValueKind.Binary:
                        {
                            return "REG_BINARY";
                        }

                    case RegistryValueKind.DWord:
                        {
                            return "REG_DWORD";
                        }

                    case RegistryValueKind.ExpandString:
                        {
                            return "REG_EXPAND_SZ";
                        }

                    case RegistryValueKind.MultiString:
                        {
                            return "REG_MULTI_SZ";
                        }

                    case RegistryValueKind.QWord:
                        {
                            return "REG_QWORD";
                        }

                    case RegistryValueKind.String:
                        {
                            return "REG_SZ";
                        }
                }

                return "Unknown"; // only return unknown if we don't know
            }
        }

        /// <summary>
        ///     Gets a reference to the registry entry value data
        /// </summary>
        public VirtualRegistryEntryValue Value
        {
            get
            {
                return this.valueData;
            }
        }

        /// <summary>
        ///     Gets a list of child values
        /// </summary>
        public List<VirtualRegistryEntry> ChildEntries
        {
            get
            {
                // For a Value this returns null. For a Key it returns the list, which ReadSection
                // only creates empty. If the size read was zero or less, childValues was never
                // created and this is also null.
                if (this.entryType == RegistryEntryType.Value)
                {
                    return null; // we only have child values on Key
                }

                return this.childValues;
            }
        }

        /// <summary>
        ///     Reads the registry entry.
        /// </summary>
        /// <param name="dataStream">An in-memory representation of the data 
        ///     section in the CFS file</param>
        private void ReadSection(MemoryStream dataStream)
        {
            // This reader is never closed, so dataStream stays open for the caller to read the
            // following entries.
            BinaryReader r = new BinaryReader(dataStream);

            // A size of zero or less marks the end of the list. Only these 4 bytes are consumed,
            // every other field keeps its default, and Name is null.
            this.entrySize = r.ReadInt32();

            // have to check for end of list
            if (this.entrySize > 0)
            {
                // The fixed part is eleven 32-bit fields and one 64-bit timestamp: 4×11 + 8 = 52
                // bytes before the name. The order of the reads below must match it.
                this.entryBlockHeaderSize = r.ReadInt32();
                this.entryType = (RegistryEntryType)r.ReadInt32();

                if (this.entryType == RegistryEntryType.Key)
                {
                    this.childValues = new List<VirtualRegistryEntry>();
                }
                else
                {
                    this.childValues = null;
                }

                // nameOffset and dataOffset are stored but not used for seeking. The name is read
                // directly after the fixed fields, and the value directly after the name.
                this.nameOffset = r.ReadInt32();
                // nameSize is in bytes of UTF-16 text. For example, 10 bytes give 5 characters,
                // and a terminating zero is kept if it is counted.
                this.nameSize = r.ReadInt32();
                this.dataOffset = r.ReadInt32();
                // Exactly dataLength bytes are always consumed, even when HasValue is clear. This
                // keeps the stream aligned for the next entry. A negative length makes ReadBytes
                // throw.
                this.dataLength = r.ReadInt32();
                this.attributes = (RegistryEntryAttributes)r.ReadInt32();

                // FromFileTimeUtc returns Kind Utc. A negative or out-of-range value throws
                // ArgumentOutOfRangeException.
                this.lastWriteTimestamp = DateTime.FromFileTimeUtc(r.ReadInt64());

                this.valueType = r.ReadInt32();
                this.virtualize = r.ReadInt32();
                this.flags = (VirtualRegistryEntryType)r.ReadInt32();

                // read the entry name
                this.name = System.Text.Encoding.Unicode.GetString(
                    r.ReadBytes(this.nameSize));

                // read the entry value
                // Note: we don't know what to do with the entry if we don't know what the type is, 
                // so we skip the whole thing.  The entry stream will be advanced to the end no matter 
                // what, so we don't risk skipping anything else if we don't read this part correctly.
                byte[] rawData = r.ReadBytes(this.dataLength);

                // we only get the value data if the HasValue bit is set
                if ((this.attributes & RegistryEntryAttributes.HasValue) == RegistryEntryAttributes.HasValue)
                {
                    // Only the string kinds, Binary and DWord create a value. QWord, Unknown and
                    // every other kind leave Value null even when HasValue is set.
                    switch (this.ValueType)
                    {
                        // string 
                        case RegistryValueKind.String:
                        // ExpandString and MultiString share the plain string value class with
                        // String.
                        case RegistryValueKind.ExpandString:
                        case RegistryValueKind.MultiString:
                            {
                                this.valueData = new VirtualRegistryEntryStringValue(rawData);
                                break;
                            }

                        // binary data
                        case RegistryValueKind.Binary:
                            {
                                this.valueData = new VirtualRegistryEntryBinaryValue(rawData);
                                break;
                            }

                        // I only know that a value of 4 is a dword, but I don't know how to determine if it's qword
                        case RegistryValueKind.DWord: 
                            {
                                // Only kind 4 reaches this case. QWord, which is 11, is not
                                // matched.
                                this.valueData = new VirtualRegistryEntryDWordValue(rawData);
                                break;
                            }
                    }
                }
            }
        }
    }
}
