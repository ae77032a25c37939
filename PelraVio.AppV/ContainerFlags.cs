using System;

namespace PelraVio.AppV
{
   /// <summary>
   /// Flags felds that appear repeatedly in structures that follow.
   /// This documentation automatically condenses duplicative values and creates a single listing.
   /// </summary>
   [Flags]
   public enum ContainerFlags : uint
   {
      /// <summary>
      /// Shall only occur as a flags field for default values.
      /// </summary>
      NOT_APPLICABLE = 0x00000000,  //CONTAINER_DIRECTORY.tagContainerFilesystemState
      /// <summary>
      /// This file has been file verified.  That process compares each packaged file with the
      /// original one in the source file system and throws an error in these don't match.
      /// </summary>
      FILE_VERIFIED = 0x00000001,   //CONTAINER_DIRECTORY.tagContainerFilesystemState
      /// <summary>
      /// Set on any container corresponding to a VFS directory in a sequence numbered package.  It has been suggested
      /// all containers have this attribute one way or another, either here or container flags.
      /// </summary>
      LOCKED = 0x00000002,   //CONTAINER_DIRECTORY.tagContainerFilesystemState (meaning unknown, if parent’s state is LOCKED, descendant’s state is LOCKED. [BAD entry within this spec])
      /// <summary>
      /// Bit 0x4 has no member, so this value skips from 0x2 to 0x8. Because this is a Flags enum,
      /// any unnamed bit makes ToString print the number: 0x0C prints as 12.
      /// </summary>
      NOTIFY_LAUNCH_DATA_REMOVED = 0x00000008,  //CONTAINER_DIRECTORY.tagContainerFilesystemState (mpeaning unknown)
      PACKAGE_FILE_MODIFIED = 0x00000010,       //CONTAINER_DIRECTORY.tagContainerFilesystemState
      /// <summary>
      /// This item is part of a contiguous extent of containers that correspond to a directory,
      /// where the remainder of the directory can be found in following extents interspersed with other data.
      /// If finding a child node that is not within the current extent, continue in another.
      /// </summary>
      PACKAGE_FILE = 0x00000020,    //CONTAINER_DIRECTORY.tagContainerFilesystemState
      /// <summary>
      /// "Allocation" refers to the file data in the package (what may be physically present), not the
      /// containers we have been reviewing.
      /// </summary>
      ALLOC_MASK_DIRTY = 0x00000040,   //CONTAINER_DIRECTORY.tagContainerFilesystemState
      /// <summary>
      /// Bits 0x100 through 0x800 have no member, so the next value jumps to 0x1000.
      /// </summary>
      DATA_DIRTY = 0x00000080,  //CONTAINER_DIRECTORY.tagContainerFilesystemState (cannot find, wasn't here last time)
      /// <summary>
      /// NOT_APPLICABLE is zero, so HasFlag(NOT_APPLICABLE) is always true; test for it by
      /// equality.
      /// </summary>
      MODIFIED_ACL_PERSISTED = 0x00001000,     //CONTAINER_DIRECTORY.tagContainerFilesystemState
   }
}
