using System;

namespace PelraVio.AppV
{
   /// <summary>
   /// This field MUST be set to one or more of these
   /// values to reflect the type of this package.
   ///
   /// Presumably the type (s) of this package.  See <see cref="SoftricityFileTypeFlags"/> for more details.
   /// Not sure how this differs from <see cref="SoftricityFileTypeFlags"/>.

   /// See <seealso cref="SoftricityFileTypeFlags"/>.
   /// </summary>
   // Value Meaning
   // APPV_ATTR_PACKAGE
   // 
   // 0x0001
   // 
   // Writable application virtualized content in the VFS,
   // including writable VFS and writable registry content. Does not
   // include COM or other activation information contained in the
   // manifest.
   // 
   // APPV_ATTR_PACKAGE_GLOBAL
   // 
   // 0x0002
   // 
   // Non-writable application virtualized content in the VFS, including
   // non-writable VFS and non-writable registry content. Does not include
   // COM or other activation information contained in the manifest.
   // 
   // APPV_ATTR_USER
   // 
   // 0x0004
   // 
   // Writable application virtualized content in any user's Q drive.
   // 
   // APPV_ATTR_LOCAL_USER_CONFIG
   // 
   // 0x0008
   // 
   // Non-writable application virtualized content in any user's Q drive.
   // 
   // APPV_ATTR_PERMANENT_PACKAGE
   // 
   // 0x0010
   // 
   // Identifies a "permanent" package. The semantics of the other bits are
   // unchanged. For example, if APPV_ATTR_PERMANENT_PACKAGE and
   // APPV_ATTR_USER_CONFIG are set, this is a "permanent" USER_CONFIG
   // package.
   // 
   // APPV_ATTR_OVERRIDE
   // 
   // 0x0020
   // 
   // APPV_ATTR_DELETE
   // 
   // 0x0040
   // 
   // This attribute specifies a package that is to be deleted.
   [Flags]
   public enum AppVAttributes : short
   {
      /// <summary>
      /// None is zero, so HasFlag(None) returns true for every value; compare the whole value
      /// against None to detect an unset field.
      /// </summary>
      None                       = 0x0000,
      /// <summary>
      /// Stored as a 16-bit short, but every defined bit lies in the low byte, so the sign bit
      /// never comes into play.
      /// </summary>
      ApplicationData            = 0x0001,
      ApplicationConfiguration   = 0x0002,
      UserData                   = 0x0004,
      UserConfiguration          = 0x0008,
      /// <summary>
      /// Permanent adds to the type bits rather than replacing them, so mask it off before
      /// comparing the type.
      /// </summary>
      Permanent                  = 0x0010,
      Override                   = 0x0020
   }
}
