namespace PelraVio.AppV
{
   /// <summary>
   /// Compression methods and values stored in <see cref="RegionHeader"/> field.
   /// </summary>
   public enum CompressionMethod
   {
      /// <summary>
      /// Casting an unlisted stored code yields an unnamed value; check it with Enum.IsDefined.
      /// </summary>
      None = 0x00000000,
      bzip2 = 0x00000084,
      ZLib = 0x00000088,
   }
}
