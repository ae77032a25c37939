/*
 * Builds a complete .sft package in memory, section by section, and writes it to disk so reader
 * tests can compare each parsed field with a known value. Callers set the public fields, add files
 * with AddFile, then call Write. Write emits the optional DSFT header, then SMFF, PROP, INDX,
 * CIDX, BMAP, CONT and finally DATA. Bytes runs a writing callback against a memory buffer,
 * Section wraps a body in the 9-byte common header, and Compress applies the chosen method to
 * SECD, the directory map, each data block and the block map. Files feeds the directory map, block
 * map and data area alike, so the three agree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Text;
using ICSharpCode.SharpZipLib.BZip2;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;
using PelraVio.AppV;

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	/// <summary>
	/// Writes small App-V 4.x .sft packages, field by field in the order the readers read them.
	/// </summary>
	internal class SftBuilder
	{
		/// <summary>
		/// Fixed UTC times used for every timestamp except the history entries, so tests can
		/// compare read-back values with these fields.
		/// </summary>
		public static readonly DateTime Created = new DateTime(2010, 3, 4, 5, 6, 7, DateTimeKind.Utc);
		public static readonly DateTime Modified = new DateTime(2011, 8, 9, 10, 11, 12, DateTimeKind.Utc);

		public string RootFolder = "ROOTDIR";
		/// <summary>
		/// New per builder; RootId is the root folder's directory map ID and the parent of every
		/// file entry.
		/// </summary>
		public Guid PackageId = Guid.NewGuid();
		public Guid RootId = Guid.NewGuid();
		public CompressionMethod Compression = CompressionMethod.None;
		/// <summary>
		/// When true, the package starts with a DSFT section; otherwise it begins with SMFF.
		/// </summary>
		public bool Differential;
		public List<Guid> VersionGuids = new List<Guid>();

		/// <summary>
		/// The files in the root folder: name, ID and content, written as data blocks of at most 100 bytes.
		/// </summary>
		public List<Tuple<string, Guid, byte[]>> Files = new List<Tuple<string, Guid, byte[]>>();

		/// <summary>
		/// Returns the generated ID so tests can look the entry up; the order files are added in
		/// sets their order in the directory map, block map and data area.
		/// </summary>
		public Guid AddFile(string name, byte[] content)
		{
			Guid id = Guid.NewGuid();
			Files.Add(Tuple.Create(name, id, content));
			return id;
		}

		public void Write(string path)
		{
			using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
			{
				if (Differential)
				{
					// Ten longs 100, 200, ... 1000 and 32 zero bytes; the test reads the first as
					// SizeOldBlocksFB1 and the last as OffsetOldBlocksFB2.
					writer.Write(Section("DSFT", Bytes(w => { for (long i = 1; i <= 10; i++) w.Write(i * 100); w.Write(new byte[32]); })));
				}
				writer.Write(Section("SMFF", Bytes(w => { w.Write(4); w.Write(Created.ToFileTimeUtc()); w.Write(Modified.ToFileTimeUtc()); })));
				writer.Write(Section("PROP", Bytes(w => { w.Write(1500); w.Write(0); w.Write(7); w.Write((int)Compression); w.Write(65536); w.Write(0); })));
				writer.Write(Section("INDX", Bytes(w =>
				{
					// The numbers 1 to 10 here (apart from the stream identifier 7) are distinct
					// markers rather than real sizes or offsets, so a field read from the wrong
					// position fails its assertion.
					w.Write(7);
					w.Write(PackageId.ToByteArray());
					for (int i = 1; i <= 5; i++) w.Write(i);
					w.Write(6L);
					w.Write(new byte[8]);
					w.Write(8L); w.Write(9L); w.Write(10L);
					w.Write(Created.ToFileTimeUtc()); w.Write(Modified.ToFileTimeUtc());
				})));

				// SECD keeps its own 9-byte header and is compressed whole, header included; it
				// holds one descriptor with index 1, stored as its byte length and then its binary
				// form.
				byte[] secd = Compress(Section("SECD", Bytes(w =>
				{
					RawSecurityDescriptor descriptor = new RawSecurityDescriptor("O:BAG:BAD:(A;;FA;;;WD)");
					byte[] binary = new byte[descriptor.BinaryLength];
					descriptor.GetBinaryForm(binary, 0);
					w.Write(new byte[8]); w.Write((short)1); w.Write(new byte[8]); w.Write(binary.Length); w.Write(binary);
				})));
				// The directory map has no section header: the root entry comes first with the
				// all-ones GUID as parent, then one entry per file with RootId as parent and the
				// content length as size.
				byte[] map = Compress(Bytes(w =>
				{
					WriteEntry(w, RootId, new Guid("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF"), RootFolder, EntryType.DirectoryEntry, 0);
					foreach (Tuple<string, Guid, byte[]> file in Files) WriteEntry(w, file.Item2, RootId, file.Item1, EntryType.File, file.Item3.Length);
				}));
				// The SECD and map lengths come before the two blobs so a reader can split them;
				// without compression they equal the raw lengths.
				writer.Write(Section("CIDX", Bytes(w => { w.Write((int)Compression); w.Write((byte)1); w.Write(new byte[3]); w.Write(secd.Length); w.Write(map.Length); w.Write(secd); w.Write(map); })));

				// Block sections collect here first because the block map needs each block's
				// offset before DATA is written.
				MemoryStream blocks = new MemoryStream();
				byte[] blockMap = Bytes(w =>
				{
					foreach (Tuple<string, Guid, byte[]> file in Files)
					{
						List<int> offsets = new List<int>();
						// 250 bytes gives blocks at starts 0, 100 and 200 holding 100, 100 and 50
						// bytes; an empty file gives no block and a count of 0.
						for (int start = 0; start < file.Item3.Length; start += 100)
						{
							byte[] data = new byte[Math.Min(100, file.Item3.Length - start)];
							Array.Copy(file.Item3, start, data, 0, data.Length);
							byte[] stored = Compress(data);
							// Offsets count from the start of DATA, whose 9-byte header precedes
							// the first block: the first is at 9, and after an uncompressed
							// 100-byte block (a 145-byte section) the next is at 154.
							offsets.Add(9 + (int)blocks.Length);
							byte[] block = Section("BLCK", Bytes(b => { b.Write(new byte[10]); b.Write(file.Item2.ToByteArray()); b.Write((short)1); b.Write(start); b.Write((ushort)data.Length); b.Write((ushort)stored.Length); b.Write(stored); }));
							blocks.Write(block, 0, block.Length);
						}
						// Only the first four bytes of the file ID start a block map entry, then
						// the block count and the offsets.
						w.Write(file.Item2.ToByteArray(), 0, 4);
						w.Write(offsets.Count);
						foreach (int offset in offsets) w.Write(offset);
					}
				});
				byte[] storedMap = Compress(blockMap);
				writer.Write(Section("BMAP", Bytes(w =>
				{
					w.Write(Guid.NewGuid().ToByteArray()); w.Write(2); w.Write((byte)32); w.Write((byte)Compression);
					// An uncompressed map stores one length; a compressed one stores four zero
					// bytes and then its compressed length.
					if (Compression == CompressionMethod.None) { w.Write(blockMap.Length); }
					else { w.Write(new byte[4]); w.Write(storedMap.Length); }
					w.Write(storedMap);
				})));

				writer.Write(Section("CONT", Bytes(w =>
				{
					// The history count 2 matches the two WriteHistory calls below.
					w.Write(new byte[12]); w.Write(VersionGuids.Count); w.Write(2);
					foreach (Guid version in VersionGuids) w.Write(version.ToByteArray());
					// The 4.5 entry is written first; the test expects the 4.2 entry at index 0
					// and the 4.5 entry as LastHistoryEntry.
					WriteHistory(w, 5, new DateTime(2009, 6, 7, 8, 9, 10), new string[] { "admin", "SEQ45", "C:\\WINDOWS\\system32", "C:\\WINDOWS", "C:\\Users\\admin", "2.0", "8.0", "11.0" });
					WriteHistory(w, 2, new DateTime(2008, 1, 2, 3, 4, 5), new string[] { "user", "SEQ42", "C:\\WINDOWS\\system32", "C:\\WINDOWS", "C:\\Documents and Settings\\user" });
				})));

				// DATA gets its header by hand because its body is the already built block stream;
				// the size follows Section's rule.
				writer.Write(Encoding.ASCII.GetBytes("DATA"));
				writer.Write(9 + (int)blocks.Length);
				writer.Write((byte)1);
				writer.Write(blocks.ToArray());
			}
		}

		/// <summary>
		/// Writes a sequencer history entry: 4.5 entries carry three more strings than 4.x ones.
		/// </summary>
		private static void WriteHistory(BinaryWriter w, int sequencerMinor, DateTime time, string[] strings)
		{
			// Every length written below is a UTF-16 byte count; callers pass five strings for a
			// 4.x entry or eight for 4.5, as indexes 5 to 7 are read whenever there are more than
			// five.
			byte[][] encoded = Array.ConvertAll(strings, s => Encoding.Unicode.GetBytes(s));
			// 4, the minor number, 0 and 3000 are read back as the sequencer version
			// 4.minor.0.3000.
			w.Write(0); w.Write(4); w.Write(sequencerMinor); w.Write(0); w.Write(3000);
			w.Write(encoded[0].Length);
			w.Write(5); w.Write(1); w.Write(2600); w.Write(2);
			w.Write((short)3); w.Write((short)0); w.Write((short)0); w.Write((short)1);
			for (int i = 0; i < 9; i++) w.Write(i);
			// Eight shorts in Windows SYSTEMTIME order: year, month, day of week, day, hour,
			// minute, second, milliseconds.
			foreach (int part in new int[] { time.Year, time.Month, (int)time.DayOfWeek, time.Day, time.Hour, time.Minute, time.Second, 0 }) w.Write((short)part);
			for (int i = 1; i <= 4; i++) w.Write(encoded[i].Length);
			w.Write(0); w.Write(0); w.Write(0); w.Write(1); w.Write(0); w.Write(0);
			w.Write((byte)0);
			w.Write(1);
			if (strings.Length > 5)
			{
				w.Write(encoded[5].Length); w.Write(encoded[6].Length); w.Write(encoded[7].Length);
			}
			foreach (byte[] value in encoded) w.Write(value);
		}

		private static void WriteEntry(BinaryWriter w, Guid id, Guid parent, string name, EntryType type, int size)
		{
			byte[] longName = Encoding.Unicode.GetBytes(name);
			// Names over eight characters become their first six characters plus ~1, so readme.txt
			// gives readme~1.
			byte[] shortName = Encoding.Unicode.GetBytes(name.Length > 8 ? name.Substring(0, 6) + "~1" : name);
			w.Write(1); w.Write(id.ToByteArray()); w.Write(parent.ToByteArray());
			w.Write((short)longName.Length); w.Write((short)shortName.Length);
			w.Write((int)type); w.Write(size); w.Write(new byte[4]);
			w.Write((int)(type == EntryType.DirectoryEntry ? FileAttributes.Directory : FileAttributes.Normal)); w.Write((short)0); w.Write(new byte[8]);
			w.Write(Created.ToFileTimeUtc()); w.Write(Modified.ToFileTimeUtc()); w.Write(Modified.ToFileTimeUtc());
			w.Write((short)0);
			w.Write(longName); w.Write(shortName);
		}

		/// <summary>
		/// Returns the input array itself when Compression is None.
		/// </summary>
		private byte[] Compress(byte[] data)
		{
			if (Compression == CompressionMethod.None)
			{
				return data;
			}
			MemoryStream output = new MemoryStream();
			Stream compressor = Compression == CompressionMethod.bzip2 ? (Stream)new BZip2OutputStream(output) : new DeflaterOutputStream(output);
			compressor.Write(data, 0, data.Length);
			// Closing flushes the last compressed data; ToArray still works on the closed
			// MemoryStream.
			compressor.Close();
			return output.ToArray();
		}

		/// <summary>
		/// Puts the common section header (identifier, size with the header, revision) before a body.
		/// </summary>
		internal static byte[] Section(string identifier, byte[] body)
		{
			// The size includes the 9-byte header (4 identifier bytes, the int size, the revision
			// byte), so a 20-byte body is recorded as 29.
			return Bytes(w => { w.Write(Encoding.ASCII.GetBytes(identifier)); w.Write(9 + body.Length); w.Write((byte)1); w.Write(body); });
		}

		internal static byte[] Bytes(Action<BinaryWriter> write)
		{
			MemoryStream stream = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(stream);
			write(writer);
			writer.Flush();
			return stream.ToArray();
		}
	}
}
