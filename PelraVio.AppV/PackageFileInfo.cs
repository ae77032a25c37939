/*
 * Reads two consecutive UInt32 values, a feature set block index and then a block count, from the
 * reader's current position during construction, and exposes them unchanged. The reader ends 8
 * bytes further on.
 */
using System.IO;

namespace PelraVio.AppV
{
	public class PackageFileInfo
	{
		private uint featureSetBlockIndex;
		private uint featureSetBlockCount;
		
		public PackageFileInfo(BinaryReader fileReader)
		{
			ReadContainer(fileReader);
		}
		
		protected void ReadContainer(BinaryReader fileReader)
		{
			featureSetBlockIndex = fileReader.ReadUInt32();
			featureSetBlockCount = fileReader.ReadUInt32();
		}

		public uint FeatureSetBlockIndex
		{
			get{ return featureSetBlockIndex; }
		}

		public uint FeatureSetBlockCount
		{
			get{ return featureSetBlockCount; }
		}
	}
}
