/*
 * Constructs the object by passing the given binary reader to ReadContainer during construction.
 */
using System.IO;

namespace PelraVio.AppV
{
   public class CSRDataDeprecated
   {
      public CSRDataDeprecated(BinaryReader fileReader)
      {
         this.ReadContainer(fileReader);
      }

      protected void ReadContainer(BinaryReader fileReader)
      {
      }
   }
}
