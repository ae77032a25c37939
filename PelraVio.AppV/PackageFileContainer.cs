/*
 * After the base Container header, reads a PackageFileInfo and then the data index table. The
 * order matters because each part reads from where the previous one stopped.
 */
using System.IO;

namespace PelraVio.AppV
{
	public class PackageFileContainer :Container
	{
		private PackageFileInfo packageFileInfo;
		private _SOFTFS_IND_FILE_BLOCK_ROOT_DATA dataIndexTable;
		
		public PackageFileContainer(BinaryReader fileReader) : base(fileReader)
		{
			ReadContainer(fileReader);
		}

		protected void ReadContainer(BinaryReader fileReader)
		{
			packageFileInfo = new PackageFileInfo(fileReader);
			dataIndexTable = new _SOFTFS_IND_FILE_BLOCK_ROOT_DATA(fileReader);
		}

		public PackageFileInfo PkgFileInfo
		{
			get{ return packageFileInfo; }
		}

		public _SOFTFS_IND_FILE_BLOCK_ROOT_DATA DataIndexTable
		{
			get{ return dataIndexTable; }
		}
	}
}
