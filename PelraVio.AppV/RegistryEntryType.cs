namespace PelraVio.AppV
{
   /// <summary>
   /// A registry entry is either a key or an associated value.
   /// </summary>
   public enum RegistryEntryType
   {
      /// <summary>
      /// Numbering starts at one; a zeroed field matches neither key nor value.
      /// </summary>
      Key         = 0x00000001,
      Value       = 0x00000002
   }
}
