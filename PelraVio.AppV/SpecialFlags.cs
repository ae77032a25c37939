using System;

namespace PelraVio.AppV
{
   /// <summary>
   /// Values in probable use which have several occurrences throughout the specification,
   /// so are only listed once here.
   /// </summary>
   public enum SpecialFlags : uint
   {
      /// <summary>
      /// A truncated version of <see cref="GUID"/> in the file header.
      /// </summary>
      INVALID_VOLUME_ID = 0xFFFFFFFF,

      /// <summary>
      /// A truncated version of <see cref="GUID"/> in the container headers.
      /// The term "Master Root" is used to refer to the parent of the package directory containing the package ID.
      /// </summary>
      INVALID_PACKAGE_ID = 0xFFFFFFFF,

      /// <summary>
      /// Reserved, must be set to this value.
      /// </summary>
      INVALID_CSR_INDEX = 0xFFFFFFFF,

      /// <summary>
      /// Indicates the end of a StringList object. This value MUST be present after each FontMetaData.String,
      /// RegistryKeyMappingBlock.FirstEntry, RegistryEntry.Name, DirectoryEntry.Name.SchemaId, and RegistryEntry.Value.Data object.
      /// </summary>
      SOFTFS_END_OF_BLOCK = 0xFFFFFFFF
   }
}
