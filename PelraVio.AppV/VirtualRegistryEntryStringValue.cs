/*
 * Decodes a registry string value's raw bytes as UTF-16 text, using a special layout for
 * multi-string values.
 */
using System;
using System.Text;

namespace PelraVio.AppV
{
	internal class VirtualRegistryEntryStringValue :VirtualRegistryEntryValue
	{
		private int offsetCount;
		private int[] offsets;
		
		public VirtualRegistryEntryStringValue(byte[] rawData) : base(rawData)
		{
			offsetCount = 0;
			offsets = new int[offsetCount];
		}
		
		public int OffsetCount
		{
			get{ return offsetCount; }
		}

		/// <summary>
		/// A first UInt16 of 257 marks the multi-string layout: an Int32 count at byte 2, that many
		/// Int32 offsets from byte 6, then the text. A count of 2 reads offsets at bytes 6 and 10
		/// and decodes from byte 14. Both branches leave out the final 2 bytes. OffsetCount stays 0
		/// until this method runs.
		/// </summary>
		public override string ToString ()
		{
			UInt16 flags = 0;
			UInt16 multiString = 257;
			
			if( RawValue.Length >= 2 * sizeof(UInt16) ) {
				flags = BitConverter.ToUInt16(RawValue, 0);
			}

			if( flags == multiString ) {
				offsetCount = BitConverter.ToInt32(RawValue, sizeof(UInt16));
				offsets = new int[offsetCount];

				int i;
				
				for (i = 3 * sizeof(UInt16); i < 3 * sizeof(UInt16) + sizeof(Int32) * offsetCount; i += sizeof(Int32)) {
					offsets[(i - 3 * sizeof(UInt16)) / sizeof(Int32)] = BitConverter.ToInt32(RawValue, i);
				}
				
				return Encoding.Unicode.GetString(RawValue, i, RawValue.Length - i - sizeof(UInt16));
			}
			else {
				return Encoding.Unicode.GetString(RawValue, 0, RawValue.Length - sizeof(UInt16));
			}
		}

	}
}
