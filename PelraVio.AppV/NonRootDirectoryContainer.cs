/*
 * Reads a directory container after the base Container parses its header. The header's storage
 * type flags choose between reading a storage block table and reading an inline list of directory
 * structures to the end of the stream. Process later visits each block in that table, reads one
 * storage block from the file and appends the directory structures in it to the same child list.
 * It then restores the file position.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;

namespace PelraVio.AppV
{
	public class NonRootDirectoryContainer :Container
	{
		private StorageBlockInfoTable storageBlockTable;
		private Collection<_DIRECTORY_STRUCT_PRIMARY> childDirectories;
		
		public NonRootDirectoryContainer(BinaryReader fileReader) : base(fileReader)
		{
			childDirectories = new Collection<_DIRECTORY_STRUCT_PRIMARY>();
			storageBlockTable = null;
			ReadContainer(fileReader);
		}

		protected void ReadContainer(BinaryReader fileReader)
		{
			// The file-table flag is checked first, so if both flags are set only the table is
			// read. If neither is set, nothing is read and StorageBlockTable stays null.
			if ((Header.StorageType & DataStorageType.SCI_USES_FILE_TABLE) == DataStorageType.SCI_USES_FILE_TABLE) {
				storageBlockTable = new StorageBlockInfoTable(fileReader);
			}
			else if ((Header.StorageType & DataStorageType.SCI_USES_STRUCURE_LIST) == DataStorageType.SCI_USES_STRUCURE_LIST) {
				ReadDirectoryStructs(fileReader);
			}
		}

		/// <summary>
		/// Always reads at least one structure, then continues while bytes remain, skipping entries
		/// whose type is _empty_. On the file reader this runs to the end of the whole file, not
		/// just this container.
		/// </summary>
		private void ReadDirectoryStructs(BinaryReader reader)
		{
			 do {
				_DIRECTORY_STRUCT_PRIMARY dirStruct = new _DIRECTORY_STRUCT_PRIMARY(reader);

				if (dirStruct.StructureType != StructureTypeId._empty_) {
					childDirectories.Add(dirStruct);
				}
			} while (reader.BaseStream.Length > reader.BaseStream.Position);
		}

		/// <summary>
		/// Contains information about where in the .sft file the data associated with the directory are stored.
		/// </summary>
		public StorageBlockInfoTable StorageBlockTable
		{
			get{ return storageBlockTable; }
		}

		/// <summary>
		/// The directories associated with this branch of the directory tree.
		/// </summary>
		public _DIRECTORY_STRUCT_PRIMARY[] ChildDirectories
		{
			// Returns a copy, so callers cannot change the internal collection.
			get {
				_DIRECTORY_STRUCT_PRIMARY [] array = new _DIRECTORY_STRUCT_PRIMARY[childDirectories.Count];
				childDirectories.CopyTo(array, 0);
				return array;
			}
		}

		/// <summary>
		/// Call only when the header carried the file-table flag; otherwise storageBlockTable is
		/// null. GetOffset turns each block into a file position from the container and storage
		/// block sizes, and -1 means the block is skipped. A short read leaves the rest of the
		/// buffer zeroed, and the whole buffer is still parsed.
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

					ReadDirectoryStructs(dataReader);

					dataReader.Close();
					dataStream.Close();
					dataStream.Dispose();
				}
			}
			fileReader.BaseStream.Seek(currentPosition, SeekOrigin.Begin);
		}
	}
}
