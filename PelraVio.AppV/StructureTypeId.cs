namespace PelraVio.AppV
{
   /// <summary>
   /// Structure type identifiers used in containers. Currently, some are overloaded or
   /// multi-defined -- these overrides are listed last.
   /// </summary>
   public enum StructureTypeId : uint
   {
      /// <summary>
      /// No structure: a zero identifier
      /// </summary>
      _empty_ = 0x00000000,
      /// <summary>
      /// Package file
      /// </summary>
      PACKAGE_FILE = 0x00000001,
      /// <summary>
      /// Package directory
      /// </summary>
      PACKAGE_DIRECTORY = 0x00000002,
      /// <summary>
      /// Working file, shadow copy
      /// </summary>
      RUN_FILE = 0x00000003,
      /// <summary>
      /// Working directory, shadow copy
      /// </summary>
      RUN_DIRECTORY = 0x00000004,
      /// <summary>
      /// Deleted package
      /// </summary>
      PACKAGE_DELETED = 0x00000005,
      /// <summary>
      /// Data was deleted: RegionHeader, RegionFooter, StructureDescriptor, Container, RegistryKeyMappingBlock (overloaded?)
      /// </summary>
      CONTAINER_EMPTY = 0x00000008,
      /// <summary>
      /// Link/Defragmentation/Spacing Container is a spacing node which, in this case, is a presumed doubly linked list.
      /// Handles indirection mapping for another Package Directory
      /// </summary>
      LINK_DATA = 0x0000000d
   }
}
