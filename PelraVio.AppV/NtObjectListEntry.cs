/*
 * Reads one NT object list entry from the stream's current position. It first reads an Int32 entry
 * size. Only when that size is positive does it read four more Int32 fields and a UTF-16 object
 * name of NameSize bytes. Otherwise it stops after 4 bytes, with an empty name and zero fields.
 */
using System;
using System.IO;
using System.Text;

namespace PelraVio.AppV
{
	internal class NtObjectListEntry
	{
		private int entrySize;
		private int entryBlockHeaderSize;
		private int nameSize;
		private int nameOffset;
		private int reserved;
		private string objectName;
		
		public NtObjectListEntry(MemoryStream dataStream)
		{
			objectName = String.Empty;
			ReadSection(dataStream);
		}
		
		public int EntrySize
		{
			get{ return entrySize; }
		}
		
		public int EntryBlockHeaderSize
		{
			get{ return entryBlockHeaderSize ; }
		}
		
		public int NameSize
		{
			get{ return nameSize; }
		}
		
		public int NameOffset
		{
			get{ return nameOffset; }
		}
		
		public string ObjectName
		{
			get{ return objectName; }
		}

		
		private void ReadSection(MemoryStream dataStream)
		{
			// The reader is not closed, so the caller's stream stays open for reading the next
			// entry. The name is read right after the reserved field; NameOffset is only stored
			// and is not used to seek.
			BinaryReader dataReader = new BinaryReader(dataStream);
			
			entrySize = dataReader.ReadInt32();
			
			if (entrySize > 0) {
				entryBlockHeaderSize = dataReader.ReadInt32();
				nameSize = dataReader.ReadInt32();
				nameOffset = dataReader.ReadInt32();
				reserved = dataReader.ReadInt32();
				objectName = Encoding.Unicode.GetString(dataReader.ReadBytes(nameSize));
			}
		}
	}
}
