namespace PelraVio.AppV
{
   public enum PathAttribute
   {
      /// <summary>
      /// Not marked Flags, so the OR of both values, 3, has no name.
      /// </summary>
      VirtualizedPath = 0x00000001,                 // Indicates that the provided value MUST be the virtualized file system path.
      PackagePath = 0x00000002                     // Indicates that the provided value MUST be the path within the package itself.
   }
}
