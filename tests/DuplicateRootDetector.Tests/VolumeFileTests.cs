/*
 * Writes a small volume file by hand and checks what the VolumeFile reader finds in it: volume
 * header fields, root directories, child structures, package data and file containers. WriteVolume
 * lays down sixteen 512-byte containers and then three 4096-byte storage blocks, using Container
 * for each container's common header, Table for index tables and Structure for directory records.
 * The other tests read a secondary directory record and a far block offset directly, and check
 * that a missing or too short volume is refused with its handle released.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using PelraVio.AppV;
using Xunit;

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	public class VolumeFileTests
	{
		private const int ContainerSize = 512;
		private const int StorageBlockSize = 4096;

		/// <summary>
		/// A container: the common header, then its body, in one container block.
		/// </summary>
		private static byte[] Container(ContainerType type, uint index, DataStorageType storage, Action<BinaryWriter> body)
		{
			// Each container fills exactly 512 bytes: header and body go into a zero-filled block,
			// and a body pushing past 512 bytes would make CopyTo throw.
			byte[] block = new byte[ContainerSize];
			SftBuilder.Bytes(w =>
			{
				w.Write((uint)type); w.Write(1u); w.Write(2u); w.Write(3u); w.Write(Guid.NewGuid().ToByteArray()); w.Write(4u);
				// The type's enum name, padded or cut to exactly 16 ASCII characters.
				w.Write(Encoding.ASCII.GetBytes(type.ToString().PadRight(16).Substring(0, 16)));
				w.Write(0u); w.Write(new byte[4]); w.Write(0u); w.Write(0u); w.Write(index); w.Write(0u); w.Write(new byte[4]);
				w.Write((ushort)storage); w.Write(new byte[2]); w.Write(0u); w.Write((ushort)0);
				body(w);
			}).CopyTo(block, 0);
			return block;
		}

		private static void Table(BinaryWriter w, params uint[] allocationIndexAndCount)
		{
			// The given values, then eight zero bytes; with no values only the zeros remain.
			foreach (uint value in allocationIndexAndCount) w.Write(value);
			w.Write(0L);
		}

		private static void Structure(BinaryWriter w, StructureTypeId type, uint containerIndex, string name)
		{
			byte[] longName = Encoding.Unicode.GetBytes(name);
			byte[] shortName = Encoding.Unicode.GetBytes(name.ToUpperInvariant());
			// The size is the two leading uints (8), 104 bytes of fixed fields through the 26-byte
			// short name buffer, the UTF-16 long name and a 2-byte terminator: MyApp gives 8 + 104
			// + 10 + 2 = 124.
			w.Write((uint)type); w.Write((uint)(8 + 104 + longName.Length + 2));
			w.Write(0u); w.Write(containerIndex); w.Write(0u); w.Write(new byte[4]);
			w.Write(SftBuilder.Created.ToFileTimeUtc()); w.Write(SftBuilder.Modified.ToFileTimeUtc()); w.Write(SftBuilder.Modified.ToFileTimeUtc());
			w.Write(4096UL); w.Write(1000UL); w.Write(1000UL); w.Write(0u); w.Write((int)FileAttributes.Normal); w.Write((ushort)0);
			w.Write((ushort)shortName.Length); w.Write((ushort)longName.Length);
			// The upper-cased short name must fit 26 bytes, 13 characters.
			byte[] shortBuffer = new byte[26];
			shortName.CopyTo(shortBuffer, 0);
			w.Write(shortBuffer); w.Write(longName); w.Write((ushort)0);
		}

		private static void WriteVolume(string path)
		{
			using (BinaryWriter file = new BinaryWriter(File.Create(path)))
			{
				Action<BinaryWriter> volume = w =>
				{
					// Version 3, flags 1, the two block sizes, a 1 MiB maximum size and the
					// creation time.
					w.Write(3u); w.Write(1u); w.Write((uint)ContainerSize); w.Write((uint)StorageBlockSize); w.Write(1048576u); w.Write(SftBuilder.Created.ToFileTimeUtc());
					byte[] label = Encoding.Unicode.GetBytes("AppVolume");
					// The label is a byte length, then UTF-16 text padded to 50 bytes; AppVolume
					// takes 18.
					w.Write((uint)label.Length); w.Write(label); w.Write(new byte[50 - label.Length]);
				};
				file.Write(Container(ContainerType.VOLUME_CONTAINER_P, 0, 0, volume));
				file.Write(Container(ContainerType.VOLUME_CONTAINER_S, 1, 0, volume));
				file.Write(Container(ContainerType.CONTAINER_ALLOCATION_MAP, 2, 0, w => { w.Write(8u); w.Write(0u); Table(w, 0, 2); }));
				file.Write(Container(ContainerType.SECURITY_DESCRIPTOR, 3, DataStorageType.SCI_USES_FILE_TABLE, w => Table(w, 2, 1)));
				file.Write(Container(ContainerType.STORE_ALLOCATION_MAP, 4, 0, w => { w.Write(3u); w.Write(0u); Table(w, 0, 1, 1, 1, 2, 1); }));
				file.Write(Container(ContainerType.PACKAGE_DIRECTORY, 5, DataStorageType.SCI_USES_STRUCURE_LIST, w =>
				{
					// The root directory lists itself under the name \ and then the two root
					// folders.
					Structure(w, StructureTypeId.PACKAGE_DIRECTORY, 5, "\\");
					Structure(w, StructureTypeId.PACKAGE_DIRECTORY, 20, "MyApp");
					Structure(w, StructureTypeId.PACKAGE_DIRECTORY, 21, "Tools");
				}));
				// Reserved containers 6 to 15 fill the container area to 16 × 512 = 8192 bytes,
				// where storage blocks begin.
				for (int i = 6; i < 16; i++) file.Write(Container(ContainerType.CONTAINER_RESERVED, (uint)i, 0, w => { }));

				byte[] storage = new byte[StorageBlockSize];
				// Four 512-byte containers share the first storage block; the package file body is
				// 7, 2 and then 1 to 23, while the run file body is 101 to 123 with no leading
				// pair, which is why the test reads 1, 23 and 121.
				new byte[][]
				{
					Container(ContainerType.PACKAGE_DIRECTORY, 20, DataStorageType.SCI_USES_STRUCURE_LIST, w => Structure(w, StructureTypeId.PACKAGE_FILE, 30, "app.exe")),
					Container(ContainerType.PACKAGE_DIRECTORY, 21, DataStorageType.SCI_USES_FILE_TABLE, w => Table(w, 2, 1)),
					Container(ContainerType.PACKAGE_FILE, 30, 0, w => { w.Write(7u); w.Write(2u); for (uint i = 1; i <= 23; i++) w.Write(i); }),
					Container(ContainerType.RUN_FILE, 30, 0, w => { for (uint i = 101; i <= 123; i++) w.Write(i); }),
				}.SelectMany(c => c).ToArray().CopyTo(storage, 0);
				file.Write(storage);

				// The second block of the same map entry, read after directory 21 has read its own block
				storage = new byte[StorageBlockSize];
				// Package metadata: access time, size 5000, launch percentage 75 and a 128-byte
				// zero-padded UTF-16 name, then an empty table.
				Container(ContainerType.CONTAINER_PACKAGE, 40, 0, w =>
				{
					w.Write(Guid.Empty.ToByteArray()); w.Write(SftBuilder.Modified.ToFileTimeUtc());
					w.Write(5000UL); w.Write(2000UL); w.Write(4000UL); w.Write(1500UL); w.Write(75u); w.Write(80u); w.Write(2u);
					byte[] name = new byte[128];
					Encoding.Unicode.GetBytes("MyApp Package").CopyTo(name, 0);
					w.Write(name); w.Write(1u); w.Write(Guid.Empty.ToByteArray());
					for (int i = 0; i < 8; i++) w.Write((uint)i);
					Table(w);
				}).CopyTo(storage, 0);
				file.Write(storage);

				storage = new byte[StorageBlockSize];
				// A bare structure record with no container header; the test expects it as the
				// only child of Tools.
				SftBuilder.Bytes(w => Structure(w, StructureTypeId.PACKAGE_FILE, 31, "tool.dll")).CopyTo(storage, 0);
				file.Write(storage);
			}
		}

		[Fact]
		public void VolumeContainersDirectoriesAndFilesAreRead()
		{
			using (TestFolder folder = new TestFolder())
			{
				WriteVolume(folder["volume.fsd"]);

				using (VolumeFile volume = new VolumeFile(folder["volume.fsd"]))
				{
					Assert.Equal(3u, volume.VolumeContainerPrimary.VolumeVersion);
					Assert.Equal(CSRINFO_FLAGS.CSRINFO_DIRTY_STATE, volume.VolumeContainerPrimary.Flags);
					Assert.Equal((uint)StorageBlockSize, volume.VolumeContainerPrimary.StorageBlockSize);
					Assert.Equal(1048576u, volume.VolumeContainerPrimary.MaxVolumeSize);
					Assert.Equal("AppVolume", volume.VolumeContainerSecondary.VolumeLabel);
					Assert.Equal(SftBuilder.Created, volume.VolumeContainerSecondary.CreationTime);

					_DIRECTORY_STRUCT_PRIMARY[] roots = volume.GetRootDirectories();
					// The self entry named \ is expected to be left out.
					Assert.Equal(new string[] { "MyApp", "Tools" }, roots.Select(r => r.LongName).ToArray());
					Assert.Equal("MYAPP", roots[0].ShortName);
					Assert.Equal(20u, roots[0].ContainerIndex);
					Assert.Equal(SftBuilder.Created, roots[0].CreationTime);

					NonRootDirectoryContainer myApp = Assert.IsType<NonRootDirectoryContainer>(volume.GetContainer(roots[0].ContainerIndex));
					_DIRECTORY_STRUCT_PRIMARY app = myApp.ChildDirectories.Single();
					Assert.Equal("app.exe", app.LongName);
					Assert.Equal(StructureTypeId.PACKAGE_FILE, app.StructureType);
					// Directory 21 has no inline structure, so its child comes from the record in
					// the third storage block.
					NonRootDirectoryContainer tools = Assert.IsType<NonRootDirectoryContainer>(volume.GetContainer(21));
					Assert.Equal("tool.dll", tools.ChildDirectories.Single().LongName);

					PackageContainer package = Assert.IsType<PackageContainer>(volume.GetContainer(40));
					Assert.Equal("MyApp Package", package.PackageName);
					Assert.Equal(5000UL, package.PackageSize);
					Assert.Equal(75u, package.PercentLaunch);
					Assert.Equal(SftBuilder.Modified, package.AccessTime);

					// Both containers with index 30 come back, package file first and run file
					// second, in storage order.
					Container[] files = volume.GetChildContainers(app.ContainerIndex);
					PackageFileContainer packageFile = Assert.IsType<PackageFileContainer>(files[0]);
					Assert.Equal(7u, packageFile.PkgFileInfo.FeatureSetBlockIndex);
					Assert.Equal(1u, packageFile.DataIndexTable.FileDataTable[0]);
					Assert.Equal(23u, packageFile.DataIndexTable.TripleIndirectionTableIndex);
					RunFileContainer runFile = Assert.IsType<RunFileContainer>(files[1]);
					Assert.Equal(121u, runFile.DataIndexTable.IndirectionTableIndex);
					// An index with no container gives null rather than an exception.
					Assert.Null(volume.GetContainer(99));
				}
			}
		}

		[Fact]
		public void SecondaryStructureNamesAndFarBlockOffsetsAreRead()
		{
			byte[] data = SftBuilder.Bytes(w =>
			{
				// Container index 30 is the fourth uint; the 7 is the character count of app.exe,
				// whose UTF-16 text of 14 bytes follows the empty 26-byte short name.
				w.Write((uint)StructureTypeId.PACKAGE_FILE); w.Write(0u); w.Write(0u); w.Write(30u); w.Write(0u);
				w.Write((ushort)0); w.Write((ushort)7); w.Write(new byte[26]); w.Write(Encoding.Unicode.GetBytes("app.exe"));
			});
			_DIRECTORY_STRUCT_SECONDARY secondary = new _DIRECTORY_STRUCT_SECONDARY(new BinaryReader(new MemoryStream(data)));
			Assert.Equal("app.exe", secondary.LongName);
			Assert.Equal(30u, secondary.ContainerIndex);

			// The expected offset is 8192 + 4294967296 = 4294975488, beyond 32 bits.
			Assert.Equal(16L * 512 + 8192L * 524288, new StorageBlockInfo(8192, 1).GetOffset(512, 524288));
		}

		[Fact]
		public void MissingOrTruncatedVolumeFileIsRefused()
		{
			Assert.Throws<FileNotFoundException>(() => new VolumeFile(Path.Combine(Path.GetTempPath(), "no-such-volume.fsd")));
			using (TestFolder folder = new TestFolder())
			{
				// 100 bytes is shorter than the first 512-byte container.
				File.WriteAllBytes(folder["cut.fsd"], new byte[100]);
				Assert.Throws<EndOfStreamException>(() => new VolumeFile(folder["cut.fsd"]));
				// Would throw if the failed constructor had left the file open.
				File.Open(folder["cut.fsd"], FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
			}
		}
	}
}
