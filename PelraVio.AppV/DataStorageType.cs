using System;

namespace PelraVio.AppV
{
   /// <summary>
   /// Members are single bits meant to be combined, so test them with a bitwise AND. NOT_APPLICABLE
   /// is zero, which makes HasFlag(NOT_APPLICABLE) true for every value and useless for detecting
   /// it.
   /// </summary>
   [Flags]
   public enum DataStorageType : ushort
   {
      /// <summary>
      /// Shall only be present as a value for DefaultvalueOfStorageFlags.
      /// </summary>
      NOT_APPLICABLE = 0x0000,
      /// <summary>
      /// The raw storage format indicates that the data of the node is stored linearly 
      /// in the opaque data chunk and is pointed to directly by its StoreFileOffset field.
      /// </summary>
      FORMAT_RAW = 0x0001,
      /// <summary>
      /// A storage block table follows the container header.
      /// </summary>
      SCI_USES_FILE_TABLE = 0x0002,
      /// <summary>
      /// A list of directory structures follows the container header.
      /// </summary>
      SCI_USES_STRUCURE_LIST = 0x0004,
      /// <summary>
      /// Used for data sizes no greater than 8 bytes and the data is stored in the location that the
      /// DataStoreStreamOffset is.
      /// </summary>
      FORMAT_INLINE = 0x0010,
      /// <summary>
      /// The block list storage format indicates that the data of the node is stored in blocks that are
      /// pointed to by a bookkeeping structure referred to as a block map.
      /// </summary>
      FORMAT_BLOCKMAP = 0x0020
   }
}
