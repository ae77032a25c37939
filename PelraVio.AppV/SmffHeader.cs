/*
 * Lazily reads a package version and creation and modification times, stored as FILETIME values
 * just after the common section header. The first getter call parses all three and restores the
 * shared reader's position; later calls return the cached values.
 */
using System;
using System.IO;

namespace PelraVio.AppV
{
	public class SmffHeader :HeaderMetadataSection
	{
		private int packageVersion;
		private DateTime creationTimeStamp;
		private DateTime modificationTimeStamp;
		
		public SmffHeader(BinaryReader fileReader) : base(fileReader)
		{
		}
		
		public int PackageVersion
		{
			get{ ReadSection(); return packageVersion; }
		}
		
		public DateTime CreationTimeStamp
		{
			get{ ReadSection(); return creationTimeStamp; }
		}
		
		public DateTime ModificationTimeStamp
		{
			get{ ReadSection(); return modificationTimeStamp; }
		}

		protected override void ReadSection()
		{
			if( base.SectionHasBeenRead == true ) {
				return;
			}

			long filePos = FileReader.BaseStream.Position;
			FileReader.BaseStream.Seek(base.StartPositionInFile + CommonSectionHeader.HeaderSize, SeekOrigin.Begin);
			
			packageVersion = FileReader.ReadInt32();
			// An invalid FILETIME throws ArgumentOutOfRangeException before the flag is set, so
			// every later getter call reparses and throws again.
			creationTimeStamp = DateTime.FromFileTimeUtc(FileReader.ReadInt64());
			modificationTimeStamp = DateTime.FromFileTimeUtc(FileReader.ReadInt64());
			
			base.SectionHasBeenRead = true;
			
			FileReader.BaseStream.Seek(filePos, SeekOrigin.Begin);
		}
	}
}
