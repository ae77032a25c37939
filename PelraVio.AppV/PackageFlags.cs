using System;

namespace PelraVio.AppV
{
   /// <summary>
   /// This field contains a OR'ed combination of the flags defined below.
   /// </summary>
   [Flags]
   public enum PackageFlags : uint
   {
      /// <summary>
      /// Package metadata has been initialized successfully.
      /// </summary>
      PACKAGE_META_DATA_INITIALIZED = 0x00000001,
      /// <summary>
      /// Package metadata is invalid.
      /// </summary>
      PACKAGE_POPULATE_FAILED = 0x00000002,
      /// <summary>
      /// Package has an existing directory with the same name within a DirectoryNameCollisionDirectory.
      /// </summary>
      PACKAGE_NAME_COLLISION = 0x00000004,
      /// <summary>
      /// Package has no backing store.
      /// </summary>
      PACKAGE_PREALLOCATED = 0x00000008,
   }
}
