namespace PelraVio.AppV
{
   /// <summary>
   /// Session references.
   /// </summary>
   public enum CSRINFO_FLAGS : uint
   {
      CSRINFO_DIRTY_STATE  = 0x1, // Corresponding package remains dirty as needed.
      CSRINFO_ACTIVITY_STATE = 0x2, // Indicates if package is currently in use.
      /// <summary>
      /// CLOSED is zero, so test it by equality, not by masking bits.
      /// </summary>
      CSRINFO_CLOSED = 0x0 // Corresponding package has been flushed, and is about to be deleted.
   }
}
