/*
 * Reads a block-map metadata section lazily. Every public getter calls ReadSection. On first use,
 * ReadSection parses an ID, version, bit count and compression method, then builds the
 * BlockMapEntry list either straight from the file or from a decompressed in-memory copy.
 * Afterwards it marks the section as read and restores the shared reader's position, so getters
 * can be called in any order. GetBlockMapEntry links a directory-map entry to its block-map entry
 * by comparing GUID bytes.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace PelraVio.AppV
{
	public class BlockMapHeader :HeaderMetadataSection
	{
		private Guid id;
		private int version;
		private byte numberOfBits;
		private CompressionMethod compressionType;
		private byte[] reserved;
		private int compressedSize;
		private int blockMapEntrySize;
		private System.Collections.Generic.List<BlockMapEntry> blockMapEntries;
		
		public BlockMapHeader(BinaryReader fileReader) : base(fileReader)
		{
		}
		
		public Guid ID
		{
			get{ ReadSection(); return id; }
		}
		
		public int Version
		{
			get{ ReadSection(); return version; }
		}
		
		public byte NumberOfBits
		{
			get{ ReadSection(); return numberOfBits; }
		}
		
		public int CompressedSize
		{
			get{ ReadSection(); return compressedSize; }
		}
		
		public int BlockMapEntryBlockSize
		{
			get{ ReadSection(); return blockMapEntrySize; }
		}
		
		public List<BlockMapEntry> BlockMapEntries
		{
			get{ ReadSection(); return blockMapEntries; }
		}
		
		public CompressionMethod CompressionType
		{
			get{ ReadSection(); return compressionType; }
		}

		/// <summary>
		/// Returns the first entry whose DirectoryEntryId equals the leading bytes of the directory
		/// entry's GUID, comparing only as many bytes as DirectoryEntryId holds. List.Find returns
		/// null when nothing matches. A DirectoryEntryId longer than 16 bytes makes
		/// ByteArraysAreEqual throw ArgumentException.
		/// </summary>
		public BlockMapEntry GetBlockMapEntry(DirectoryMapEntry mapEntry )
		{
			ReadSection();
			
			return blockMapEntries.Find(item => ByteArraysAreEqual(item.DirectoryEntryId, mapEntry.ID.ToByteArray(), item.DirectoryEntryId.Length));
		}
		
		protected override void ReadSection()
		{
			if( base.SectionHasBeenRead == true ) {
				return;
			}

			long filePos = FileReader.BaseStream.Position;
			// The section's own fields start right after the shared section header, so the seek
			// skips CommonSectionHeader.HeaderSize bytes from the section start.
			FileReader.BaseStream.Seek(base.StartPositionInFile + CommonSectionHeader.HeaderSize, SeekOrigin.Begin);
			
			byte[] guidBytes = FileReader.ReadBytes(16);
			id = new Guid(guidBytes);
			
			version = FileReader.ReadInt32();
			numberOfBits = FileReader.ReadByte();

			// Unknown compression codes fall back to None, which means the bytes that follow are
			// then read as an uncompressed entry list.
			byte valType = FileReader.ReadByte();
			if (Enum.IsDefined(typeof(CompressionMethod), (int)valType)) {
				compressionType = (CompressionMethod)valType;
			}
			else {
				compressionType = CompressionMethod.None;
			}
			
			// Uncompressed layout is an Int32 byte length followed by that many bytes of entries.
			// Compressed layout is 4 reserved bytes and an Int32 compressed length, then the
			// compressed bytes; the whole decompressed stream is parsed as entries.
			if( compressionType == CompressionMethod.None ) {
				blockMapEntrySize = FileReader.ReadInt32();
				ReadBlockMapEntries(FileReader, blockMapEntrySize);
			}
			else {
				reserved = FileReader.ReadBytes(4);
				compressedSize = FileReader.ReadInt32();
				
				BinaryReader decompressedReader = Compression.GetDecompressedReader(FileReader, compressedSize, compressionType);
				ReadBlockMapEntries(decompressedReader, decompressedReader.BaseStream.Length);
				decompressedReader.Close();
			}
			
			// The flag is set before seeking back, so later getters skip parsing and return the
			// cached fields.
			base.SectionHasBeenRead = true;
			
			FileReader.BaseStream.Seek(filePos, SeekOrigin.Begin);
		}

		/// <summary>
		/// Compares the first numElements bytes and throws ArgumentException if either array is
		/// shorter; numElements of 0 returns true.
		/// </summary>
		private static bool ByteArraysAreEqual(Byte[] left, Byte[] right, int numElements)
		{
			if (left.Length < numElements) {
				throw new ArgumentException("Left array not long enough.");
			}

			if (right.Length < numElements) {
				throw new ArgumentException("Right array not long enough");
			}
			
			for (int i = 0; i < numElements; ++i) {
				if( left[i] != right[i] ) {
					return false;
				}
			}
			
			return true;
		}

		/// <summary>
		/// Replaces any earlier list and reads entries until the bytes consumed since entry reach
		/// numberOfBytesToRead. The check runs only before each read, so the last entry can pass
		/// the limit: a limit of 100 with 40-byte entries yields three entries ending at 120. A
		/// limit of 0 gives an empty list.
		/// </summary>
		private void ReadBlockMapEntries(BinaryReader reader, long numberOfBytesToRead)
		{
			long startingOffset = reader.BaseStream.Position;
			
			blockMapEntries = new System.Collections.Generic.List<BlockMapEntry>();
			long currentPosition = 0;
			int bytesRead = 0;

			while (currentPosition < numberOfBytesToRead) {
				BlockMapEntry newEntry = new BlockMapEntry(reader);
				blockMapEntries.Add(newEntry);
				bytesRead += newEntry.DataBlockCount;
				currentPosition = reader.BaseStream.Position - startingOffset;
			}

		}
	}
}
