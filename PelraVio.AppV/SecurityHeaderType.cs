namespace PelraVio.AppV
{
   /// <summary>
   /// Security descriptor header identifiers and values.
   /// </summary>
   public enum SecurityHeaderType : uint
   {
      /// <summary>
      /// A zero-filled header maps here, so unwritten space reads as absent.
      /// </summary>
      SPACE_IS_EMPTY = 0x00000000,   // NULL data. The security descriptor is not present or was deleted.
      SECURITY_ENTRY = 0x00000001,
      SECURITY_EMPTY = 0x00000002
   }
}
