namespace PelraVio.AppV
{
   /// <summary>
   /// Type of registry entry.
   /// </summary>
   public enum VirtualRegistryEntryType
   {
      /// <summary>
      /// Numbering starts at one, so a zero-filled entry type matches neither member.
      /// </summary>
      ParsedKey = 0x00000001,
      ParsedData = 0x00000002
   }
}
