using System;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents a DWORD-type registry value (UInt32)
    /// </summary>
    internal class VirtualRegistryEntryDWordValue : VirtualRegistryEntryValue
    {
        public VirtualRegistryEntryDWordValue(byte[] rawData)
            : base(rawData)
        {

        }

        /// <summary>
        ///     Gets the value of the number
        /// </summary>
        public long Value
        {
            get
            {
                // Reads the first four bytes in machine byte order and ignores any extra bytes. It
                // throws if RawValue holds fewer than four bytes. Widening to long keeps values
                // above Int32.MaxValue positive.
                return BitConverter.ToUInt32(RawValue, 0);
            }
        }

        /// <summary>
        ///     Gets a string representation of the value
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
 	        return this.Value.ToString();
        }
    }
}
