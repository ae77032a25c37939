/*
 * Builds a list of VfsMappingListEntry records by parsing the given memory stream from its current
 * position to its end. Each entry's constructor reads directly from that stream.
 */
using System.IO;
using System.Collections.Generic;

namespace PelraVio.AppV
{
	internal class VfsMappingList
	{
		private List<VfsMappingListEntry> mappingList;

		public VfsMappingList(MemoryStream dataStream)
		{
			mappingList = new List<VfsMappingListEntry>();
			ReadSection(dataStream);
		}
		
		public List<VfsMappingListEntry> MappingList
		{
			get{ return mappingList; }
		}
		
		private void ReadSection(MemoryStream dataStream)
		{
			BinaryReader dataReader = new BinaryReader(dataStream);
			
			while (dataReader.BaseStream.Position != dataReader.BaseStream.Length) {
				VfsMappingListEntry mappedItem = new VfsMappingListEntry(dataStream);
				mappingList.Add(mappedItem);
			}
			
			// Closing the BinaryReader also closes dataStream, so the caller cannot read it
			// afterwards.
			dataReader.Close();
		}
	}
}
