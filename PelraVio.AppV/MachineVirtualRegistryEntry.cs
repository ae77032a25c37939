using System;
using System.IO;
using Microsoft.Win32;

namespace PelraVio.AppV
{
   /// <summary>
   /// Entry with what corresponds to a registry key or value in a system-wide application configuration package.
   /// </summary>
   internal class MachineVirtualRegistryEntry
   {
      #region Members

      private Int32                       nameOffset;
      private Int32                       nameSize;

      private Int32                       valueDataOffset;
      private Int32                       valueDataSize;

      private Byte[]                      reserved1;
      private DateTime                    lastWrittenTimestamp;
      private Int32                       reserved2;
      private MachineRegistryEntryAttributes
                                          attributes;

      private RegistryEntryType           entryType;
      private Int32                       valueType;
      private Int32                       hasValues;
      private Int32                       reserved3;

      /// <summary>
      /// Offset from the beginning of this structure to this entry's parent entry.  0 if does not have a parent entry.
      /// </summary>
      private Int32                       pointerToParent;

      /// <summary>
      /// Offset from the beginning of this structure top its corresponding value entry.  0 if has no value.
      /// </summary>
      private Int32                       pointerToValue;

      /// <summary>
      /// Offset to the entry's child entry or subkey.  0 if has no subkey.
      /// </summary>
      private Int32                       pointerToChildKey;

      /// <summary>
      /// Offset to the entry's next entry or value.  0 if there are no more values or entries.
      /// </summary>
      private Int32                       pointerToNextKey;

      #endregion Members

      #region Construction

      /// <summary>
      /// Initializes an instance of this class.
      /// </summary>
      /// <param name="dataStream">Stream containing the binary data.</param>
      public MachineVirtualRegistryEntry(MemoryStream dataStream)
      {
         // Reads from the stream's current position and advances it by the fixed 72-byte entry, so
         // consecutive entries can be read from one stream.
         this.ReadSection(dataStream);
      }

      #endregion Construction

      #region Properties

      public Int32 NameOffset { get { return this.nameOffset; } }
      public Int32 NameSize { get { return this.nameSize; } }

      public Int32 ValueDataOffset { get { return this.valueDataOffset; } }
      public Int32 ValueDataSize { get { return this.valueDataSize; } }

      public DateTime LastWritten { get { return this.lastWrittenTimestamp; } }
      public MachineRegistryEntryAttributes Attributes { get { return this.attributes; } }

      public RegistryEntryType EntryType { get { return this.entryType; } }
      /// <summary>
      /// If value data present contains the type of data, otherwise 0.
      /// </summary>
      public RegistryValueKind ValueType
      {
         get
         {
            // Raw values that are not members of RegistryValueKind map to Unknown instead of an
            // undefined enum value.
            if ( Enum.IsDefined(typeof(RegistryValueKind), this.valueType) )
            {
               return (RegistryValueKind)this.valueType;
            }
            else
            {
               return RegistryValueKind.Unknown;
            }
         }
      }

      /// <summary>
      /// Only the exact value 1 counts as true.
      /// </summary>
      public bool HasValues { get { return (this.hasValues == 1); } }

      /// <summary>
      /// Offset from the beginning of this structure to this entry's parent entry.  0 if does not have a parent entry.
      /// </summary>
      public Int32 PointerToParent { get { return this.pointerToParent; } }

      /// <summary>
      /// Offset from the beginning of this structure top its corresponding value entry.  0 if has no value.
      /// </summary>
      public Int32 PointerToValue { get { return this.pointerToValue; } }

      /// <summary>
      /// Offset to the entry's child entry or subkey.  0 if has no subkey.
      /// </summary>
      public Int32 PointerToChildKey { get { return this.pointerToChildKey; } }

      /// <summary>
      /// Offset to the entry's next entry or value.  0 if there are no more values or entries.
      /// </summary>
      public Int32 PointerToNextKey { get { return this.pointerToNextKey; } }

      #endregion Properties

      #region Methods

      private void ReadSection(MemoryStream dataStream)
      {
         // The reader is not disposed, because disposing a BinaryReader also closes the
         // MemoryStream it wraps and the caller's stream would become unusable.
         BinaryReader streamReader = new BinaryReader(dataStream);

         // The layout is fixed at 72 bytes. If fewer remain, BinaryReader throws
         // EndOfStreamException and construction fails.
         this.nameOffset = streamReader.ReadInt32();
         this.nameSize = streamReader.ReadInt32();

         this.valueDataOffset = streamReader.ReadInt32();
         this.valueDataSize = streamReader.ReadInt32();

         this.reserved1 = streamReader.ReadBytes(8);

         // Stored as a FILETIME. A negative value makes FromFileTimeUtc throw
         // ArgumentOutOfRangeException.
         this.lastWrittenTimestamp = DateTime.FromFileTimeUtc(streamReader.ReadInt64());
         this.reserved2 = streamReader.ReadInt32();
         this.attributes = (MachineRegistryEntryAttributes)streamReader.ReadInt32();

         // The casts do not check that the values are defined members.
         this.entryType = (RegistryEntryType)streamReader.ReadInt32();
         this.valueType = streamReader.ReadInt32();
         this.hasValues = streamReader.ReadInt32();
         this.reserved3 = streamReader.ReadInt32();

         // The four links are stored as read, and nothing here follows or checks them.
         this.pointerToParent = streamReader.ReadInt32();
         this.pointerToValue = streamReader.ReadInt32();
         this.pointerToChildKey = streamReader.ReadInt32();
         this.pointerToNextKey = streamReader.ReadInt32();
      }

      #endregion Methods
   }
}
