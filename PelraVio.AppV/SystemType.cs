namespace PelraVio.AppV
{
   /// <summary>
   /// Corresponds to similarly named constant defined by Windows macro.
   /// </summary>
   public enum SystemType : short
   {
      /// <summary>
      /// Not in numeric order; zero names no member, so unset fields stay unnamed.
      /// </summary>
      VER_NT_DOMAIN_CONTROLLER                  = 0x0000002, // The system is a domain controller.
      VER_NT_SERVER                             = 0x0000003, // The system is a server.
      VER_NT_WORKSTATION                        = 0x0000001, // The system is a workstation.
   }
}
