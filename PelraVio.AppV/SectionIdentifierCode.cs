/*
 * Lists the 16-bit codes that identify kinds of sections, such as VFS mappings, fonts, and machine
 * or user registry data.
 */
namespace PelraVio.AppV
{
   public enum SectionIdentifierCode : ushort
   {
      MappingDataForVfsEntries            = 0x0000,
      VirtualRegistryData                 = 0x0001,
      Fonts                               = 0x0005,
      ListOfVfsSourcePaths                = 0x0006,
      NtObjectExclusionList               = 0x0007,
      VirtualRegistryDataMachine          = 0x0009,
      VirtualRegistryDataUser             = 0x000A,
      UniqueIdCopy                        = 0x000B
   }
}
