/*
 * Builds a small .cp file byte by byte and checks that CpFile reads back its header, its section
 * table and the entries of its virtual registry, and that it refuses a file that is missing or cut
 * short. WriteCpFile lays out every section's bytes through SftBuilder.Bytes. It then chains the
 * sections and their 1024-byte pages with offsets it computes as it writes. The shared UniqueId
 * ties the header, the UniqueIdCopy section and the assertions together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using PelraVio.AppV;
using Xunit;

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	public class CpFileTests
	{
		/// <summary>
		/// One value per test run; it goes into the file header and the UniqueIdCopy section, and
		/// HeaderAndVirtualRegistryAreRead expects it back from Header.UniqueId.
		/// </summary>
		private static readonly Guid UniqueId = Guid.NewGuid();

		/// <summary>
		/// UTF-16 little-endian takes two bytes a character, so every length taken from the result
		/// is a byte count: "Name" gives 8.
		/// </summary>
		private static byte[] Unicode(string text)
		{
			return Encoding.Unicode.GetBytes(text);
		}

		/// <summary>
		/// Writes one registry record: a fixed part of 52 bytes (eleven ints and one 8-byte file
		/// time), then the name, then the data; the first int is the whole record's length, and the
		/// name and data offsets count from the record's start.
		/// </summary>
		private static void RegistryEntry(BinaryWriter w, RegistryEntryType type, string name, RegistryValueKind kind, byte[] data)
		{
			byte[] nameBytes = Unicode(name);
			// For "Name" with "Hello\0" the name is 8 bytes and the data 12, so the record length
			// is 52 + 8 + 12 = 72 and the data starts at offset 60.
			w.Write(52 + nameBytes.Length + data.Length); w.Write(52); w.Write((int)type);
			w.Write(52); w.Write(nameBytes.Length); w.Write(52 + nameBytes.Length); w.Write(data.Length);
			// The HasValue flag is set only when there is data, so the key records, written with
			// empty data, carry 0 here.
			w.Write((int)(data.Length > 0 ? RegistryEntryAttributes.HasValue : 0)); w.Write(SftBuilder.Modified.ToFileTimeUtc());
			w.Write((int)kind); w.Write(1); w.Write(0);
			w.Write(nameBytes); w.Write(data);
		}

		/// <summary>
		/// Writes a .cp file: its header, then each section's header and its data in pages of at most 1024 bytes.
		/// </summary>
		private static void WriteCpFile(string path)
		{
			Dictionary<SectionIdentifierCode, byte[]> sections = new Dictionary<SectionIdentifierCode, byte[]>();
			// Each key record is followed by the value records under it; the test expects the five
			// values under the first key and none under "Empty".
			sections[SectionIdentifierCode.VirtualRegistryData] = SftBuilder.Bytes(w =>
			{
				RegistryEntry(w, RegistryEntryType.Key, @"MACHINE\SOFTWARE\Vendor", RegistryValueKind.Unknown, new byte[0]);
				RegistryEntry(w, RegistryEntryType.Value, "Name", RegistryValueKind.String, Unicode("Hello\0"));
				RegistryEntry(w, RegistryEntryType.Value, "Path", RegistryValueKind.ExpandString, Unicode("%SFT_MNT%\\App\0"));
				// The multi-string data has a small fixed head before the UTF-16 text; the text
				// ends in a double null, and the reader is expected to drop the last one:
				// "a\0b\0\0" comes back as "a\0b\0".
				RegistryEntry(w, RegistryEntryType.Value, "List", RegistryValueKind.MultiString, SftBuilder.Bytes(m => { m.Write((ushort)257); m.Write(2); m.Write(0); m.Write(2); m.Write(Unicode("a\0b\0\0")); }));
				// 0x89ABCDEF has its top bit set, so it reads back as 2309737967 only if the DWORD
				// is treated as unsigned.
				RegistryEntry(w, RegistryEntryType.Value, "Count", RegistryValueKind.DWord, BitConverter.GetBytes(0x89ABCDEFu));
				// 1200 bytes is more than one 1024-byte page, so this record makes the section
				// cross a page boundary; byte i holds i mod 256, so the last one, index 1199, is
				// 175.
				RegistryEntry(w, RegistryEntryType.Value, "Blob", RegistryValueKind.Binary, Enumerable.Range(0, 1200).Select(i => (byte)i).ToArray());
				RegistryEntry(w, RegistryEntryType.Key, @"MACHINE\SOFTWARE\Empty", RegistryValueKind.Unknown, new byte[0]);
				// A zero where the next record's length would stand ends the list.
				w.Write(0);
			});
			sections[SectionIdentifierCode.MappingDataForVfsEntries] = SftBuilder.Bytes(w =>
			{
				// The record's head is 32 bytes (eight ints); the source text sits at offset 32
				// and the target right after it, at 32 + source length.
				byte[] source = Unicode(@"Q:\App\VFS\CSIDL_WINDOWS"), target = Unicode("%CSIDL_WINDOWS%");
				w.Write(32 + source.Length + target.Length); w.Write(32); w.Write(target.Length); w.Write(32 + source.Length); w.Write(source.Length); w.Write(32); w.Write(0); w.Write(0);
				w.Write(source); w.Write(target);
			});
			sections[SectionIdentifierCode.Fonts] = SftBuilder.Bytes(w => { byte[] font = Unicode(@"Q:\App\font.ttf"); w.Write(20 + font.Length); w.Write(20); w.Write(0); w.Write(20); w.Write(font.Length); w.Write(font); w.Write(0); });
			sections[SectionIdentifierCode.ListOfVfsSourcePaths] = SftBuilder.Bytes(w => { byte[] name = Unicode("CSIDL_WINDOWS"), shortName = Unicode("CSIDL_~1"); w.Write(32 + name.Length + shortName.Length); w.Write(32); w.Write(0); w.Write(0); w.Write(32 + shortName.Length); w.Write(name.Length); w.Write(32); w.Write(shortName.Length); w.Write(shortName); w.Write(name); });
			sections[SectionIdentifierCode.NtObjectExclusionList] = SftBuilder.Bytes(w => { byte[] name = Unicode(@"\BaseNamedObjects\Mutex"); w.Write(20 + name.Length); w.Write(20); w.Write(name.Length); w.Write(20); w.Write(0); w.Write(name); w.Write(0); });
			sections[SectionIdentifierCode.VirtualRegistryDataMachine] = SftBuilder.Bytes(w =>
			{
				byte[] name = Unicode("Version"), value = Unicode("1.0\0");
				w.Write(0); w.Write(1); w.Write(name.Length + value.Length);
				w.Write(0); w.Write(name.Length); w.Write(name.Length); w.Write(value.Length); w.Write(new byte[8]); w.Write(SftBuilder.Modified.ToFileTimeUtc());
				w.Write(0); w.Write(0); w.Write((int)RegistryEntryType.Value); w.Write((int)RegistryValueKind.String); w.Write(1); w.Write(0); w.Write(-1); w.Write(-1); w.Write(-1); w.Write(-1);
				w.Write(name); w.Write(value);
			});
			sections[SectionIdentifierCode.VirtualRegistryDataUser] = SftBuilder.Bytes(w => { RegistryEntry(w, RegistryEntryType.Key, @"USER\Software\Vendor", RegistryValueKind.Unknown, new byte[0]); w.Write(0); });
			sections[SectionIdentifierCode.UniqueIdCopy] = UniqueId.ToByteArray();

			using (BinaryWriter w = new BinaryWriter(File.Create(path)))
			{
				// The fixed header fields add up to 56 bytes (four ints, a 16-byte GUID, two ints
				// and eight shorts), matching the 56 written in it; the first section therefore
				// begins at offset 56.
				w.Write(0x4650); w.Write(56u); w.Write(0); w.Write(56); w.Write(UniqueId.ToByteArray()); w.Write(sections.Count); w.Write(0);
				// Two versions, each written as build, revision, minor, major: 3000, 1, 5, 4 is
				// expected as 4.5.3000.1 and 2900, 2, 6, 4 as 4.6.2900.2.
				foreach (short part in new short[] { 3000, 1, 5, 4, 2900, 2, 6, 4 }) w.Write(part);

				int done = 0;
				foreach (KeyValuePair<SectionIdentifierCode, byte[]> section in sections)
				{
					long start = w.BaseStream.Position;
					// Each section head is 40 bytes: the ushort code, 26 zero bytes, the data
					// length, the offset of its data just past the head, and the offset of the
					// next section.
					w.Write((ushort)section.Key); w.Write(new byte[26]); w.Write(section.Value.Length); w.Write((uint)(start + 40));
					// Every page adds a 12-byte head, and the page count rounds up: a 1500-byte
					// section takes 2 pages, so the next section starts at start + 40 + 1500 + 24.
					long nextSection = start + 40 + section.Value.Length + 12 * ((section.Value.Length + 1023) / 1024);
					// The last section gets uint.MaxValue as its next offset.
					w.Write(++done == sections.Count ? uint.MaxValue : (uint)nextSection);
					for (int offset = 0; offset < section.Value.Length; offset += 1024)
					{
						int length = Math.Min(1024, section.Value.Length - offset);
						// The page head is two zero ints followed by the next page's offset.
						// Position + 4 skips that offset field itself, so the offset points just
						// past this page's data, where the next page head starts. The last page
						// gets uint.MaxValue.
						w.Write(0); w.Write(0);
						w.Write(offset + length < section.Value.Length ? (uint)(w.BaseStream.Position + 4 + length) : uint.MaxValue);
						w.Write(section.Value, offset, length);
					}
				}
			}
		}

		[Fact]
		public void HeaderAndVirtualRegistryAreRead()
		{
			using (TestFolder folder = new TestFolder())
			{
				WriteCpFile(folder["osguard.cp"]);

				using (CpFile file = new CpFile(folder["osguard.cp"]))
				{
					Assert.Equal(UniqueId, file.Header.UniqueId);
					// Eight sections are written, and the header stores that count.
					Assert.Equal(8, file.Header.SectionCount);
					Assert.Equal(new Version(4, 5, 3000, 1), file.Header.RequiredClientVersion);
					Assert.Equal(new Version(4, 6, 2900, 2), file.Header.SequencerVersion);

					List<VirtualRegistryEntry> keys = file.VirtualRegistry.ObjectList;
					Assert.Equal(new string[] { @"MACHINE\SOFTWARE\Vendor", @"MACHINE\SOFTWARE\Empty" }, keys.Select(k => k.Name).ToArray());
					Assert.Empty(keys[1].ChildEntries);
					List<VirtualRegistryEntry> values = keys[0].ChildEntries;
					Assert.Equal(new string[] { "REG_SZ", "REG_EXPAND_SZ", "REG_MULTI_SZ", "REG_DWORD", "REG_BINARY" }, values.Select(v => v.ValueTypeAsWindowsString).ToArray());
					Assert.Equal("Hello", values[0].Value.ToString());
					Assert.Equal("%SFT_MNT%\\App", values[1].Value.ToString());
					Assert.Equal("a\0b\0", values[2].Value.ToString());
					Assert.Equal("2309737967", values[3].Value.ToString());
					Assert.StartsWith("{00, 01, 02, ", values[4].Value.ToString());
					Assert.EndsWith(", 175}", values[4].Value.ToString());
					// Every registry record is written with SftBuilder.Modified as its time, and
					// the test expects it back unchanged.
					Assert.Equal(SftBuilder.Modified, values[0].LastWrittenTimestamp);
					Assert.True(values[0].Virtualize);
					Assert.Null(values[0].ChildEntries);
				}
			}
		}

		[Fact]
		public void MissingOrTruncatedCpFileIsRefused()
		{
			// A missing file must raise FileNotFoundException rather than some later error.
			Assert.Throws<FileNotFoundException>(() => new CpFile(Path.Combine(Path.GetTempPath(), "no-such-file.cp")));
			using (TestFolder folder = new TestFolder())
			{
				// Forty zero bytes are shorter than the 56-byte header, so reading must run off
				// the end.
				File.WriteAllBytes(folder["cut.cp"], new byte[40]);
				Assert.Throws<EndOfStreamException>(() => new CpFile(folder["cut.cp"]));
				// Opening with FileShare.None fails if the CpFile that threw still holds the file
				// open.
				File.Open(folder["cut.cp"], FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
			}
		}
	}
}
