using System;

namespace PelraVio.AppV
{
   /// <summary>
   /// Possible flags that could apply to a registry entry.
   /// </summary>
   [Flags]
   public enum RegistryEntryAttributes
   {
      /// <summary>
      /// Bits below 0x40 are unnamed; any unnamed bit makes ToString print a number.
      /// </summary>
      DeletedNode             = 0x00000040,
      VirtualNode             = 0x00000080,
      HasValue                = 0x00000400,
      VirtualValue            = 0x00001000,
      DeletedValue            = 0x00002000,
   }
}
