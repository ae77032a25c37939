/*
 * Round-trips packages built by SftBuilder through the SftFile reader, checking each section's
 * fields, file extraction, and refusal of missing, unknown or truncated files. Each test works in
 * a TestFolder and opens the package in a using block, so the handle is released before the folder
 * is deleted. The theories repeat the reading and extraction checks for each compression method,
 * since the builder stores the index, block map and blocks differently for each.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Text;
using PelraVio.AppV;
using Xunit;

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	public class SftFileTests
	{
		[Theory]
		[InlineData(CompressionMethod.None)]
		[InlineData(CompressionMethod.bzip2)]
		[InlineData(CompressionMethod.ZLib)]
		public void PackageSectionsAreRead(CompressionMethod compression)
		{
			using (TestFolder folder = new TestFolder())
			{
				// Differential adds the DSFT header; two version GUIDs and two files give the
				// collections more than one element.
				SftBuilder builder = new SftBuilder { RootFolder = "MyApp", Compression = compression, Differential = true };
				builder.VersionGuids.Add(Guid.NewGuid());
				builder.VersionGuids.Add(Guid.NewGuid());
				// The file named OSGUARD.CP is the one FindOSGuardFileGuid is expected to return.
				Guid guard = builder.AddFile("OSGUARD.CP", new byte[] { 1, 2, 3 });
				builder.AddFile("readme.txt", new byte[250]);
				builder.Write(folder["app.sft"]);

				using (SftFile package = new SftFile(folder["app.sft"]))
				{
					Assert.Equal(guard, package.CompressedIndex.FindOSGuardFileGuid());

					Assert.Equal(4, package.Smff.PackageVersion);
					Assert.Equal(SftBuilder.Created, package.Smff.CreationTimeStamp);
					Assert.Equal(SftBuilder.Modified, package.Smff.ModificationTimeStamp);

					Assert.Equal(1500, package.Properties.Bitrate);
					Assert.Equal(7, package.Properties.StreamID);
					Assert.Equal(compression, package.Properties.CompressionType);
					Assert.Equal(65536, package.Properties.PackageBlockSize);

					Assert.Equal(builder.PackageId, package.Index.PackageId);
					Assert.Equal(7, package.Index.StreamIdentifier);
					// The builder's marker values check that each INDX field is read from its own
					// position.
					Assert.Equal(new int[] { 1, 2, 3, 4, 5 }, new int[] { package.Index.DirectoryMapVersion, package.Index.SecdMapSize, package.Index.DirectoryMapSize, package.Index.TotalFileDataSize, package.Index.BlockMapSize });
					Assert.Equal(new long[] { 6, 8, 9, 10 }, new long[] { package.Index.FeatureBlockOneDataSize, package.Index.DirectoryMapOffset, package.Index.FeatureBlockOneOffset, package.Index.BlockMapOffset });
					Assert.Equal(SftBuilder.Modified, package.Index.DirectoryMapModified);

					Assert.True(package.CompressedIndex.SecurityDescriptorsEnforced);
					SecdEntry descriptor = package.CompressedIndex.SecurityEntries.Single();
					Assert.Equal(1, descriptor.Index);
					Assert.Equal("O:BAG:BAD:(A;;FA;;;WD)", descriptor.RawSecurityDescriptor.GetSddlForm(AccessControlSections.All));
					Assert.Equal("MyApp", package.CompressedIndex.RootDirectory);
					DirectoryMapEntryCollection entries = package.CompressedIndex.DirectoryEntries;
					// The root folder entry plus the two files.
					Assert.Equal(3, entries.Count);
					DirectoryMapEntry readme = entries.FindChildItems(builder.RootId).Single(e => e.LongFileName == "readme.txt");
					Assert.Equal(EntryType.File, readme.EntryType);
					Assert.Equal(250, readme.Size);
					// readme.txt has more than eight characters, so the builder wrote readme~1.
					Assert.Equal("readme~1", readme.ShortFileName);
					Assert.Equal(SftBuilder.Created, readme.CreationTimestamp);

					Assert.Equal(compression, package.BlockMap.CompressionType);
					// One block for the 3-byte guard file and three for the 250-byte readme, in
					// the order the files were added.
					Assert.Equal(new int[] { 1, 3 }, package.BlockMap.BlockMapEntries.Select(e => e.DataBlockCount).ToArray());

					Assert.Equal(builder.VersionGuids, package.ContentDescription.VersionGuids);
					// The 4.2 entry, written second by the builder, is expected first.
					HistoryEntry4x first = Assert.IsType<HistoryEntry4x>(package.ContentDescription.HistoryEntries[0]);
					Assert.Equal(new Version(4, 2, 0, 3000), first.SequencerVersion);
					Assert.Equal("SEQ42", first.SequencerHostName);
					Assert.Equal(@"C:\Documents and Settings\user", first.SequencerUserDirectoryPath);
					HistoryEntry45 last = Assert.IsType<HistoryEntry45>(package.ContentDescription.LastHistoryEntry);
					Assert.Equal(new DateTime(2009, 6, 7, 8, 9, 10), last.ModifiedTimeStamp);
					Assert.Equal("admin", last.SequencerAccountName);
					Assert.Equal("11.0", last.SequencerMediaPlayerVersion);

					// The first and last of the ten DSFT longs 100 to 1000.
					Assert.Equal(100, package.DifferentialSft.SizeOldBlocksFB1);
					Assert.Equal(1000, package.DifferentialSft.OffsetOldBlocksFB2);
				}
			}
		}

		[Fact]
		public void PackageWithoutOsGuardOrDifferentialHeader()
		{
			using (TestFolder folder = new TestFolder())
			{
				// A default builder has no files and no DSFT section.
				new SftBuilder().Write(folder["plain.sft"]);
				using (SftFile package = new SftFile(folder["plain.sft"]))
				{
					Assert.Equal(Guid.Empty, package.CompressedIndex.FindOSGuardFileGuid());
					Assert.Null(package.DifferentialSft);
				}

				// 20 zero bytes: 12 reserved bytes, then a version count and a history count of 0,
				// so no history entry exists.
				ContentHeader noHistory = new ContentHeader(new BinaryReader(new MemoryStream(SftBuilder.Section("CONT", new byte[20]))));
				Assert.Null(noHistory.LastHistoryEntry);
			}
		}

		[Fact]
		public void MissingOrUnknownFilesAreRefused()
		{
			using (TestFolder folder = new TestFolder())
			{
				Assert.Throws<FileNotFoundException>(() => new SftFile(folder["missing.sft"]));
				// An unknown first section identifier; the error message is expected to name it.
				File.WriteAllBytes(folder["other.sft"], SftBuilder.Section("ABCD", new byte[4]));
				Assert.Contains("ABCD", Assert.Throws<InvalidOperationException>(() => new SftFile(folder["other.sft"])).Message);
				// Opening exclusively proves the failed constructor released its handle.
				File.Open(folder["other.sft"], FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
			}
		}

		[Theory]
		[InlineData(CompressionMethod.None)]
		[InlineData(CompressionMethod.bzip2)]
		[InlineData(CompressionMethod.ZLib)]
		public void FileIsExtractedFromItsDataBlocks(CompressionMethod compression)
		{
			using (TestFolder folder = new TestFolder())
			{
				byte[] content = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Range(0, 40).Select(i => "line " + i + "\n")));
				SftBuilder builder = new SftBuilder { Compression = compression };
				// Added first with no blocks, so notes.txt is not the first block map entry.
				builder.AddFile("empty.txt", new byte[0]);
				Guid id = builder.AddFile("notes.txt", content);
				builder.Write(folder["app.sft"]);

				using (SftFile package = new SftFile(folder["app.sft"]))
				{
					package.ExportDirectoryEntry(package.CompressedIndex.DirectoryEntries[id], folder["notes.txt"]);
					package.ExportDirectoryEntry(package.CompressedIndex.DirectoryEntries.FindRootEntry(), folder["root"]);
				}

				Assert.Equal(content, File.ReadAllBytes(folder["notes.txt"]));
				// Exporting the root directory entry is expected to give an empty file.
				Assert.Empty(File.ReadAllBytes(folder["root"]));
			}
		}

		[Fact]
		public void TruncatedPackages()
		{
			using (TestFolder folder = new TestFolder())
			{
				SftBuilder builder = new SftBuilder();
				Guid id = builder.AddFile("notes.txt", new byte[250]);
				builder.Write(folder["app.sft"]);
				byte[] whole = File.ReadAllBytes(folder["app.sft"]);

				// The last data block ends inside its fields: the export fails, but the output file is closed.
				File.WriteAllBytes(folder["cut.sft"], whole.Take(whole.Length - 60).ToArray());
				using (SftFile package = new SftFile(folder["cut.sft"]))
				{
					Assert.Throws<EndOfStreamException>(() => package.ExportDirectoryEntry(package.CompressedIndex.DirectoryEntries[id], folder["notes.txt"]));
					// Would throw if the failed export had left its output file open.
					File.Open(folder["notes.txt"], FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
				}

				// The file ends inside a section's header: the sections before it are still read.
				File.WriteAllBytes(folder["short.sft"], whole.Take(Encoding.ASCII.GetString(whole).IndexOf("CONT") + 6).ToArray());
				using (SftFile package = new SftFile(folder["short.sft"]))
				{
					// INDX precedes CONT, so it is still read.
					Assert.Equal(builder.PackageId, package.Index.PackageId);
				}
			}
		}
	}
}
