using System;

namespace PelraVio.AppV
{
   /// <summary>
   /// Describes the attributes associated with a VFS path in a configuration package.
   /// </summary>
   [Flags]
   public enum VirtualizedPathAttributes
   {
      /// <summary>
      /// No member is zero; a path with neither bit set prints as 0.
      /// </summary>
      Directory      = 0x00000004,
      Deleted        = 0x00000008
   }
}
