/*
 * Reads three Int32 values from the stream's current position at construction, advancing it 12
 * bytes, and exposes the entry count and string table size.
 */
using System.IO;

namespace PelraVio.AppV
{
	internal class MachineVirtualRegistryDataHeader
	{
		private int reserved;
		private int entryCount;
		private int stringTableSize;
		
		public MachineVirtualRegistryDataHeader(BinaryReader streamReader)
		{
			reserved = streamReader.ReadInt32();
			entryCount = streamReader.ReadInt32();
			stringTableSize = streamReader.ReadInt32();
		}
		
		public int EntryCount
		{
			get{ return entryCount; }
		}
		
		public int StringTableSize
		{
			get{ return stringTableSize; }
		}
	}
}
