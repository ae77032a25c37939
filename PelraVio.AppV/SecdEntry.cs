/*
 * Lazily parses a security descriptor section. On first access any getter seeks past the common
 * section header and reads an Int16 index between two 8-byte reserved fields, then an Int32 size.
 * When the size is positive it builds a RawSecurityDescriptor from that many bytes, then restores
 * the reader's position.
 */
using System;
using System.IO;
using System.Security.AccessControl;

namespace PelraVio.AppV
{
	public class SecdEntry :HeaderMetadataSection
	{
		private byte[] reserved1; //len 8 bytes
		private short index;
		private byte[] reserved2; //len 8 bytes
		private int size;
		private RawSecurityDescriptor rawDescriptor;
		
		public SecdEntry(BinaryReader fileReader) : base(fileReader)
		{
		}
		
		public short Index
		{
			get{ ReadSection(); return index; }
		}
		
		public int Size
		{
			get{ ReadSection(); return size; }
		}

		public RawSecurityDescriptor RawSecurityDescriptor
		{
			get{ ReadSection(); return rawDescriptor; }
		}
		
		protected override void ReadSection()
		{
			if( base.SectionHasBeenRead == true ) {
				return;
			}

			long filePos = FileReader.BaseStream.Position;
			FileReader.BaseStream.Seek(StartPositionInFile + CommonSectionHeader.HeaderSize, SeekOrigin.Begin);
			
			reserved1 = FileReader.ReadBytes(8);
			index = FileReader.ReadInt16();
			reserved2 = FileReader.ReadBytes(8);
			size = FileReader.ReadInt32();
			rawDescriptor = null;
			
			// A size of 0 or less leaves the descriptor null. If RawSecurityDescriptor throws on
			// bad bytes, the flag is never set and the position is not restored, so the next
			// getter call tries again.
			if (size > 0) {
				byte[] rawDescriptorArray = FileReader.ReadBytes(size);
				rawDescriptor = new RawSecurityDescriptor( rawDescriptorArray, 0 );
			}
			
			
			base.SectionHasBeenRead = true;
			
			FileReader.BaseStream.Seek(filePos, SeekOrigin.Begin);
		}
	}
	
}
