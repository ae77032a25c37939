/*
 * Constructs the object from a binary reader, handing it to the protected ReadContainer method
 * inside the constructor.
 */
using System.IO;

namespace PelraVio.AppV
{
   /// <summary>
   ///  Composite State References.
   /// </summary>
   public class CSRInfoDeprecated
   {
      public CSRInfoDeprecated(BinaryReader fileReader)
      {
         this.ReadContainer(fileReader);
      }

      protected void ReadContainer(BinaryReader fileReader)
      {
      }
   }
}
