namespace PelraVio.AppV
{
   /// <summary>
   /// The type of node is used for validation checks.
   /// The data of a node accordingly depends on its type.
   /// </summary>
   public enum EntryType
   {
      /// <summary>
      /// Numbering starts at one, so a default(EntryType) of zero matches no member.
      /// </summary>
      File = 1,
      DirectoryEntry = 2
   }
}
