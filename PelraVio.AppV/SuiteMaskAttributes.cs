using System;

namespace PelraVio.AppV
{
   /// <summary>
   /// A set of bit flags defining all of the suite types that are available on the system.
   /// </summary>
   [Flags]
   public enum SuiteMaskAttributes
   {
      /// <summary>
      /// These are OR-ed together, so test each bit with a mask rather than comparing the whole
      /// value.
      /// </summary>
      VER_SUITE_SMALLBUSINESS                   = 0x00000001, // Microsoft Small Business Server was once installed on the system, but may have been upgraded to another version of Windows. Refer to the Remarks section for more information about this bit flag.
      VER_SUITE_ENTERPRISE                      = 0x00000002, // Windows Server 2003, Enterprise Edition is installed. See VER_SUITE_DATACENTER for Windows Server 2003, Datacenter Edition.
      VER_SUITE_BACKOFFICE                      = 0x00000004, // Microsoft Visual Studio .NET Enterprise Edition, which includes Microsoft Visual Studio Analyzer and Microsoft Visual Basic Scripting Edition (VBScript), is installed.
      /// <summary>
      /// Bit 0x0008 has no member, so this value steps from 0x04 to 0x10.
      /// </summary>
      VER_SUITE_TERMINAL                        = 0x00000010, // Terminal Services is installed. This value is always set.
      VER_SUITE_SMALLBUSINESS_RESTRICTED        = 0x00000020, // Microsoft Small Business Server is installed with the restrictive client license in force. Refer to the Remarks section for more information about this bit flag.
      VER_SUITE_EMBEDDEDNT                      = 0x00000040, // Windows XP Embedded is installed.
      VER_SUITE_DATACENTER                      = 0x00000080, // Windows Server 2003, Datacenter Edition is installed. See VER_SUITE_ENTERPRISE for Windows Server 2003, Enterprise Edition.
      VER_SUITE_SINGLEUSERTS                    = 0x00000100, // Terminal Services is installed in remote administration mode
      VER_SUITE_PERSONAL                        = 0x00000200, // Windows XP Home Edition is installed
      VER_SUITE_BLADE                           = 0x00000400, // Windows Server 2003, Web Edition is installed.
      /// <summary>
      /// Bits 0x0800 and 0x1000 are also unnamed. A mask containing them makes ToString print a
      /// number: 0x0810 prints as 2064.
      /// </summary>
      VER_SUITE_STORAGE_SERVER                  = 0x00002000, // Windows Storage Server 2003 R2 or Windows Storage Server 2003 is installed.
      VER_SUITE_COMPUTE_SERVER                  = 0x00004000, // Windows Server 2003, Compute Cluster Edition is installed.
      VER_SUITE_WH_SERVER                       = 0x00008000, // Windows Home Server is installed.
   }
}
