/*
 * Lazily parses a differential header section made of ten Int64 sizes and offsets followed by 32
 * reserved bytes. Every getter calls ReadSection, which does the work only once. It saves the
 * shared reader's position, seeks past the common section header, reads the fields in fixed order,
 * sets the read flag and seeks back. The caller's position is unchanged, and the properties can be
 * read in any order.
 */
using System;
using System.IO;

namespace PelraVio.AppV
{
	public class DifferentialSftHeader :HeaderMetadataSection
	{
		private long sizeOldBlocksFB1;
		private long sizeOldBlocksFB2;
		private long sizeNewBlocksFB1;
		private long sizeNewBlocksFB2;
		private long offsetNewBlocksFB1;
		private long offsetNewBlocksFB2;
		private long sizeFB1;
		private long sizeFB2;
		private long offsetOldBlocksFB1;
		private long offsetOldBlocksFB2;
		private Byte[] reserved;
		
		public DifferentialSftHeader(BinaryReader fileReader) : base(fileReader)
		{
		}

		public long SizeOldBlocksFB1
		{
			get{ ReadSection(); return sizeOldBlocksFB1; }
		}
		
		public long SizeOldBlocksFB2
		{
			get{ ReadSection(); return sizeOldBlocksFB2; }
		}
		
		public long SizeNewBlocksFB1
		{
			get{ ReadSection(); return sizeNewBlocksFB1; }
		}
		
		public long SizeNewBlocksFB2
		{
			get{ ReadSection(); return sizeNewBlocksFB2; }
		}
		
		public long OffsetNewBlocksFB1
		{
			get{ ReadSection(); return offsetNewBlocksFB1; }
		}
		
		public long OffsetNewBlocksFB2
		{
			get{ ReadSection(); return offsetNewBlocksFB2; }
		}
		
		public long SizeFB1
		{
			get{ ReadSection(); return sizeFB1; }
		}
		
		public long SizeFB2
		{
			get{ ReadSection(); return sizeFB2; }
		}
		
		public long OffsetOldBlocksFB1
		{
			get{ ReadSection(); return offsetOldBlocksFB1; }
		}
		
		public long OffsetOldBlocksFB2
		{
			get{ ReadSection(); return offsetOldBlocksFB2; }
		}

		
		protected override void ReadSection()
		{
			if( base.SectionHasBeenRead == true ) {
				return;
			}

			long filePos = FileReader.BaseStream.Position;
			// The read order must match the on-disk order. In that order the old-block offsets
			// come last, after both FB sizes, rather than next to the old-block sizes, so moving
			// any line assigns values to the wrong properties.
			FileReader.BaseStream.Seek(StartPositionInFile + CommonSectionHeader.HeaderSize, SeekOrigin.Begin);
			
			sizeOldBlocksFB1 = FileReader.ReadInt64();
			sizeOldBlocksFB2 = FileReader.ReadInt64();
			sizeNewBlocksFB1 = FileReader.ReadInt64();
			sizeNewBlocksFB2 = FileReader.ReadInt64();
			offsetNewBlocksFB1 = FileReader.ReadInt64();
			offsetNewBlocksFB2 = FileReader.ReadInt64();
			sizeFB1 = FileReader.ReadInt64();
			sizeFB2 = FileReader.ReadInt64();
			offsetOldBlocksFB1 = FileReader.ReadInt64();
			offsetOldBlocksFB2 = FileReader.ReadInt64();
			// The 32 reserved bytes are read only to complete the fixed layout; nothing after them
			// is read here.
			reserved = FileReader.ReadBytes(32);

			
			// Marking the section read here makes later getter calls return the cached values
			// without touching the stream.
			base.SectionHasBeenRead = true;
			
			FileReader.BaseStream.Seek(filePos, SeekOrigin.Begin);
		}
	}
}
