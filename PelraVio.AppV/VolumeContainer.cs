/*
 * Parses volume metadata after the base Container header: version, flags, container and storage
 * block sizes, maximum file size and creation time. A label follows in a fixed 50-byte UTF-16
 * field. The constructor sets defaults of 512, 4096 and "AppVirt"; the block sizes are always
 * overwritten from the file. The default label survives only when the stored length exceeds the
 * bytes read.
 */
using System;
using System.IO;
using System.Text;

namespace PelraVio.AppV
{
	public class VolumeContainer :Container
	{
		private uint volumeVersion;
		private CSRINFO_FLAGS flags;
		private uint csrBlockSize;
		private uint stBlockSize;
		private uint fileSize;
		private DateTime creationTime;
		private uint volumeLabelLength;
		private string volumeLabel;
		
		public VolumeContainer(BinaryReader fileReader) : base(fileReader)
		{
			this.csrBlockSize = 512;
			this.stBlockSize = 4096;
			this.volumeLabel = "AppVirt"; 
			ReadContainer(fileReader);
		}

		protected void ReadContainer(BinaryReader fileReader)
		{
			volumeVersion = fileReader.ReadUInt32();

			uint f = fileReader.ReadUInt32();
			// Enum.IsDefined accepts only a named value, so an unknown value or a combination of
			// flags leaves flags at its default.
			if (Enum.IsDefined(typeof(CSRINFO_FLAGS), f)) {
				flags = (CSRINFO_FLAGS)f;
			}

			csrBlockSize = fileReader.ReadUInt32();
			stBlockSize = fileReader.ReadUInt32();
			fileSize = fileReader.ReadUInt32();

			long timestamp = fileReader.ReadInt64();
			creationTime = DateTime.FromFileTimeUtc(timestamp);

			volumeLabelLength = fileReader.ReadUInt32();
			
			byte[] volumeLabelBytes;
			UnicodeEncoding unicodeEnc = new UnicodeEncoding();
			volumeLabelBytes = fileReader.ReadBytes(50);
			// The length is in bytes, so 14 decodes 7 characters; the full 50-byte field is
			// consumed either way. The check uses the actual array length because ReadBytes
			// returns fewer bytes at end of stream.
			if ( volumeLabelLength <= volumeLabelBytes.Length ) {
				volumeLabel = unicodeEnc.GetString(volumeLabelBytes, 0, (int)volumeLabelLength);
			}
		}

		public uint VolumeVersion
		{
			get{ return volumeVersion; }
		}
		
		public CSRINFO_FLAGS Flags
		{
			get{ return flags; }
		}
		
		public uint ContainerBlockSize
		{
			get{ return csrBlockSize; }
		}
		
		public uint StorageBlockSize
		{
			get{ return stBlockSize; }
		}
		
		public uint MaxVolumeSize
		{
			get{ return fileSize; }
		}

		public DateTime CreationTime
		{
			get{ return creationTime; }
		}
		
		public string VolumeLabel
		{
			get{ return volumeLabel; }
		}
	}
}
