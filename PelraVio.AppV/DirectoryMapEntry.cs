/*
 * Reads one directory-map record from the reader's current position in its constructor and leaves
 * the reader just past it; the properties return the stored values. The layout is a version, its
 * own and its parent's GUID, two name lengths in bytes, type, size, attributes, three FILETIME
 * timestamps and a security descriptor offset. The long and short names follow as UTF-16.
 * BlockMapHeader.GetBlockMapEntry uses the ID to find the matching block-map entry.
 */
using System;
using System.IO;
using System.Text;

namespace PelraVio.AppV
{
	public class DirectoryMapEntry
	{
		private int version;
		private Guid id;
		private Guid parentId;
		private short longFileNameSize;
		private short shortFileNameSize;
		private EntryType entryType;
		private int size;
		private Byte[] reserved1; // length 4
		private FileAttributes fileSystemAttributes;
		private AppVAttributes appVAttributes;
		private Byte[] reserved2; // length 8
		private DateTime creationTimestamp;
		private DateTime modificationTimestamp;
		private DateTime lastAccessedTimestamp;
		private short securityDescriptorOffset;
		private string longFileName;
		private string shortFileName;
		
		public DirectoryMapEntry(BinaryReader fileReader)
		{
			version = fileReader.ReadInt32();
			
			Byte[] bytes = fileReader.ReadBytes(16);
			id = new Guid(bytes);
			
			bytes = fileReader.ReadBytes(16);
			parentId = new Guid(bytes);
			
			// These sizes are byte counts, not character counts: a 5-character name takes 10
			// bytes. A negative value makes ReadBytes throw ArgumentOutOfRangeException.
			longFileNameSize = fileReader.ReadInt16();
			shortFileNameSize = fileReader.ReadInt16();
			entryType = (EntryType) fileReader.ReadInt32();
			size = fileReader.ReadInt32();
			
			reserved1 = fileReader.ReadBytes(4);
			fileSystemAttributes = (FileAttributes) fileReader.ReadInt32();
			appVAttributes = (AppVAttributes) fileReader.ReadInt16();
			
			reserved2 = fileReader.ReadBytes(8);
			
			// FromFileTimeUtc throws ArgumentOutOfRangeException for negative or too-large values,
			// and nothing here catches it, so one bad timestamp aborts the whole record.
			long timestamp = fileReader.ReadInt64();
			creationTimestamp = DateTime.FromFileTimeUtc(timestamp);
			
			timestamp = fileReader.ReadInt64();
			modificationTimestamp = DateTime.FromFileTimeUtc(timestamp);
			
			timestamp = fileReader.ReadInt64();
			lastAccessedTimestamp = DateTime.FromFileTimeUtc(timestamp);
			
			securityDescriptorOffset = fileReader.ReadInt16();
			
			byte[] fileNameBytes;
			// UnicodeEncoding defaults to little-endian UTF-16. The names are not trimmed, so any
			// trailing NUL characters stay in the strings.
			UnicodeEncoding unicodeEnc = new UnicodeEncoding();
			
			
			fileNameBytes = fileReader.ReadBytes(longFileNameSize);
			longFileName = unicodeEnc.GetString(fileNameBytes);

			fileNameBytes = fileReader.ReadBytes(shortFileNameSize);
			shortFileName = unicodeEnc.GetString(fileNameBytes);
		}
		
		public int Version
		{
			get{ return version; }
		}
		
		public Guid ID
		{
			get{ return id; }
		}
		
		public Guid ParentID
		{
			get{ return parentId; }
		}
		
		public EntryType EntryType
		{
			get{ return entryType; }
		}
		
		public int Size
		{
			get{ return size; }
		}
		
		public FileAttributes FileSystemAttributes
		{
			get{ return fileSystemAttributes; }
		}

		public AppVAttributes AppVAttributes
		{
			get{ return appVAttributes; }
		}
		
		public DateTime CreationTimestamp
		{
			get{ return creationTimestamp; }
		}
		
		public DateTime ModificationTimestamp
		{
			get{ return modificationTimestamp; }
		}
		
		public DateTime LastAccessedTimestamp
		{
			get{ return lastAccessedTimestamp; }
		}
		
		public short SecurityDescriptorOffset
		{
			get{ return securityDescriptorOffset; }
		}
		
		public string LongFileName
		{
			get{ return longFileName; }
		}
		
		public string ShortFileName
		{
			get{ return shortFileName; }
		}
	}
}
