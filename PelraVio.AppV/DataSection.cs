/*
 * Parses a fixed section header when constructed: an Int16 id, 26 reserved bytes, size, first page
 * offset and next section offset, read from the reader's current position. GetSectionData later
 * rebuilds the section payload by following a chain of DataPage records. The stored reader is
 * moved by that call and its position is not restored.
 */
using System;
using System.IO;

namespace PelraVio.AppV
{
	internal class DataSection
	{
		private SectionIdentifierCode sectionId;
		private Byte[] reserved;
		private int sectionSize;
		
		private uint firstPageOffset;
		private uint nextSectionOffset;
		private BinaryReader fileReader;
		
		public DataSection(BinaryReader fileReader)
		{
			this.fileReader = fileReader;
			ReadSection();
		}
		
		public SectionIdentifierCode SectionType
		{
			get { return sectionId; }
		}
		
		public uint FirstPageOffset
		{
			get{ return firstPageOffset; }
		}
		
		public uint NextSectionOffset
		{
			get{ return nextSectionOffset; }
		}
		
		public int SectionSize
		{
			get{ return sectionSize; }
		}

		/// <summary>
		/// Asks each page for min(1024, remaining) bytes until sectionSize bytes are copied; a size
		/// of 2500 reads 1024, 1024, then 452. A next-page offset of UInt32.MaxValue leaves the
		/// position unchanged. Because this is a do-while loop, one page is read even when
		/// sectionSize is 0.
		/// </summary>
		public MemoryStream GetSectionData()
		{
			MemoryStream dataStream = new MemoryStream();
				
			fileReader.BaseStream.Seek(firstPageOffset, SeekOrigin.Begin);

			int countDown = sectionSize;

			do {
				DataPage dataPage = new DataPage(fileReader, Math.Min(1024, countDown));
				
				dataStream.Write(dataPage.Data, 0, dataPage.Data.Length);
				countDown -= dataPage.Data.Length;
				
				if( dataPage.NextPageOffset != UInt32.MaxValue ) {
					fileReader.BaseStream.Seek(dataPage.NextPageOffset, SeekOrigin.Begin);
				}
				
			} while( countDown > 0 );

			dataStream.Seek(0, SeekOrigin.Begin);
			return dataStream;			
		}

		private void ReadSection()
		{
			UInt16 fileSectionId = fileReader.ReadUInt16();
			
			// An unrecognised id leaves sectionId at its default value, but the remaining fields
			// are still read.
			if( Enum.IsDefined(typeof(SectionIdentifierCode), fileSectionId ) ) {
				sectionId = (SectionIdentifierCode)fileSectionId;
			}
			
			reserved = fileReader.ReadBytes(26);
			sectionSize = fileReader.ReadInt32();
			firstPageOffset = fileReader.ReadUInt32();
			nextSectionOffset = fileReader.ReadUInt32();
		}
	}
	
}
