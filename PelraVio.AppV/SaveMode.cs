namespace PelraVio.AppV
{
   /// <summary>
   /// This enumeration identifies the type of save operation requested by the client.
   /// </summary>
   public enum SaveMode
   {
      /// <summary>
      /// Save is zero, so it is the value of any field left unset.
      /// </summary>
      Save = 0,
      SaveAs = 1,
      SaveAsNewPackage = 2
   }
}
