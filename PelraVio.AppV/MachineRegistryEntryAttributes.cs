using System;

namespace PelraVio.AppV
{
   /// <summary>
   /// Describes the attributes associated with a Machine virtual registry entry in a configuration package.
   /// </summary>
   [Flags]
   public enum MachineRegistryEntryAttributes
   {
      /// <summary>
      /// There is no zero member, so an entry with no attributes prints as 0.
      /// </summary>
      ValueDataPresent   = 0x00000004,
      OverrideLocalKey   = 0x00000010,
      DeletedKey         = 0x00000020,
      Reserved1          = 0x00000040,
      Reserved2          = 0x00000080
   }
}
