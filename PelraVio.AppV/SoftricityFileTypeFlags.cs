/*
 * Defines 16-bit flags for package file types; each nonzero value is a single bit, so types can be
 * combined.
 */
using System;

namespace PelraVio.AppV
{
   [Flags]
   public enum SoftricityFileTypeFlags : ushort
   {
      NOT_APPLICABLE = 0x0000,
      FILETYPE_APP_DATA = 0x0001,
      FILETYPE_APP_CONFIG = 0x0002,
      FILETYPE_USER_DATA = 0x0004,
      FILETYPE_USER_CONFIG = 0x0008,
      FILETYPE_PERMANENT = 0x0010,
      FILETYPE_OVERRIDE = 0x0020,
      FILETYPE_DELETED = 0x0040
   }
}
