using System;
using System.Text;

namespace PelraVio.AppV
{
   /// <summary>
   /// Encapsulates associated registry key value in a machine or user configuration file.  The value's data are
   /// raw binary data belonging to a REG_BINARY registry key.
   /// </summary>
   internal class VirtualRegistryEntryBinaryValue : VirtualRegistryEntryValue
   {
      public VirtualRegistryEntryBinaryValue(Byte[] rawData)
         : base(rawData)
      {
      }

      public override String ToString()
      {
         StringBuilder buffer = new StringBuilder("{");

         // An empty value prints as {}.
         for (int inx=0; inx<this.RawValue.Length; inx++)
         {
            // The format "00" is decimal padded to two digits, not hex: bytes 10, 255, 7 give {10,
            // 255, 07}.
            buffer.Append(this.RawValue[inx].ToString("00"));
            if (inx < this.RawValue.Length -1)
            {
               buffer.Append(", ");
            }
         }

         buffer.Append("}");

         return buffer.ToString();
      }
   }
}
