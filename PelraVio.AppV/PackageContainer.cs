/*
 * Parses a package record after the base Container header, reading every field in file order from
 * the reader's current position. The fields are the package GUID, last access time, four 64-bit
 * sizes, two percentages, version and a 128-byte UTF-16 name. Then come the directory version,
 * version GUID, several 32-bit lengths and counters, and flags. A storage block info table comes
 * last. Process later walks that table: it loads each referenced storage block into memory, parses
 * a PackageFileGuidTable from it and returns the reader to its earlier position.
 */
using System;
using System.IO;
using System.Text;
using System.Security.AccessControl;

namespace PelraVio.AppV
{
	public class PackageContainer :Container
	{
		private Guid packageGuid;
		private DateTime accessTime;
		private ulong packageSize;
		private ulong launchSize;
		private ulong cachedFileSize;
		private ulong cachedLaunchSize;
		private uint percentLaunch;
		private uint percentTotal;
		private uint packVersion;
		private string packageName;
		private uint dirVersion;
		private Guid packVersionGuid;
		private uint rank;
		private uint metadataLength;
		private uint securityDataLength;
		private uint serverBlockSize;
		private uint reference;
		private PackageFlags flags;
		private uint versionHistoryCount;
		private uint versionHistoryBufferIndex;
		private StorageBlockInfoTable storageBlockTable;

		public PackageContainer(BinaryReader fileReader) : base(fileReader)
		{
			storageBlockTable = null;
			ReadContainer(fileReader);
		}

		protected void ReadContainer(BinaryReader fileReader)
		{
			Byte[] bytes = fileReader.ReadBytes(16);
			packageGuid = new Guid(bytes);

			// The 8 bytes are always consumed.
			long pkgAccessTime = fileReader.ReadInt64();

			// An out-of-range FILETIME leaves accessTime at default(DateTime) rather than failing
			// the whole parse.
			try {
				accessTime = DateTime.FromFileTimeUtc(pkgAccessTime);
			}
			catch (ArgumentOutOfRangeException) {
			}

			packageSize = fileReader.ReadUInt64();
			launchSize = fileReader.ReadUInt64();
			cachedFileSize = fileReader.ReadUInt64();
			cachedLaunchSize = fileReader.ReadUInt64();
			percentLaunch = fileReader.ReadUInt32();
			percentTotal = fileReader.ReadUInt32();
			packVersion = fileReader.ReadUInt32();
			Byte[] packName;
			UnicodeEncoding unicodeEnc = new UnicodeEncoding();
			// The name field is a fixed 128 bytes, up to 64 UTF-16 characters, padded with NULs
			// that TrimEnd strips; "Foo" takes 6 bytes followed by 122 zero bytes.
			packName = fileReader.ReadBytes(128);
			packageName = unicodeEnc.GetString(packName).TrimEnd('\0');
			dirVersion = fileReader.ReadUInt32();
			bytes = fileReader.ReadBytes(16);
			packVersionGuid = new Guid(bytes);
			rank = fileReader.ReadUInt32();
			metadataLength = fileReader.ReadUInt32();
			securityDataLength = fileReader.ReadUInt32();
			serverBlockSize = fileReader.ReadUInt32();
			reference = fileReader.ReadUInt32();
			// The cast does not validate, so unknown flag bits are kept as they are.
			flags = (PackageFlags)fileReader.ReadUInt32();
			versionHistoryCount = fileReader.ReadUInt32();
			versionHistoryBufferIndex = fileReader.ReadUInt32();
			// The table must come last because it reads from wherever the fixed fields ended.
			storageBlockTable = new StorageBlockInfoTable(fileReader);
		}

		public Guid PackageGuid
		{
			get{ return packageGuid; }
		}

		public DateTime AccessTime
		{
			get{ return accessTime; }
		}

		public ulong PackageSize
		{
			get{ return packageSize; }
		}

		public ulong LaunchSize
		{
			get{ return launchSize; }
		}

		public ulong CachedFileSize
		{
			get{ return cachedFileSize; }
		}

		public ulong CachedLaunchSize
		{
			get{ return cachedLaunchSize; }
		}

		public uint PercentLaunch
		{
			get{ return percentLaunch; }
		}

		public uint PercentTotal
		{
			get{ return percentTotal; }
		}

		public uint PackageVersion
		{
			get{ return packVersion; }
		}

		public string PackageName
		{
			get{ return packageName; }
		}

		public uint DirVersion
		{
			get{ return dirVersion; }
		}

		public Guid PackageVersionGuid
		{
			get{ return packVersionGuid; }
		}

		public uint Rank
		{
			get{ return rank; }
		}

		public uint MetadataLength
		{
			get{ return metadataLength; }
		}

		public uint SecurityDataLength
		{
			get{ return securityDataLength; }
		}

		public uint ServerBlockSize
		{
			get{ return serverBlockSize; }
		}

		public uint Reference
		{
			get{ return reference; }
		}

		public PackageFlags Flags
		{
			get{ return flags; }
		}

		public uint VersionHistoryCount
		{
			get{ return versionHistoryCount; }
		}

		public uint VersionHistoryBufferIndex
		{
			get{ return versionHistoryBufferIndex; }
		}

		public StorageBlockInfoTable StorageBlockTable
		{
			get{ return storageBlockTable; }
		}

		/// <summary>
		/// The constructor always creates the table, so it is never null here. For each block,
		/// GetOffset gives its file position from the container and storage block sizes, and a
		/// result of -1 skips the block. Each block is read into a storageBlockSize buffer; a short
		/// read leaves zeros at the end. The saved position is restored at the end so the caller's
		/// sequential reading continues.
		/// </summary>
		public void Process(uint containerSize, uint storageBlockSize, BinaryReader fileReader)
		{
			long currentPosition = fileReader.BaseStream.Position;
			foreach (StorageBlockInfo storageBlock in storageBlockTable) {
				long position = storageBlock.GetOffset(containerSize, storageBlockSize);
				if (position != -1) {
					fileReader.BaseStream.Seek(position, SeekOrigin.Begin);

					Byte[] buffer = new Byte[storageBlockSize];
					int bytesInBuffer = fileReader.Read(buffer, 0, buffer.Length);

					MemoryStream dataStream = new MemoryStream(buffer, false);
					BinaryReader dataReader = new BinaryReader(dataStream); 

					PackageFileGuidTable fileGuidTable = new PackageFileGuidTable(dataReader);

					dataReader.Close();
					dataStream.Close();
					dataStream.Dispose();
				}
			}
			fileReader.BaseStream.Seek(currentPosition, SeekOrigin.Begin);
		}
	}
}
