/*
 * Turns a run of compressed bytes from a reader into a BinaryReader over the fully inflated data
 * held in memory. GetDecompressedReader copies exactly compressedLength bytes into a MemoryStream
 * and wraps it in a SharpZipLib BZip2 or zlib inflater chosen by the method. It drains that
 * inflater into a second rewound MemoryStream and returns a reader over it. The caller closes that
 * reader.
 */
using System;
using System.IO;

namespace PelraVio.AppV
{
	internal static class Compression
	{
		/// <summary>
		/// For any method other than bzip2 or ZLib no inflater is created and null is returned,
		/// though the compressed bytes are still consumed from rd.
		/// </summary>
		public static BinaryReader GetDecompressedReader( BinaryReader rd, long compressedLength, CompressionMethod compressionType )
		{
			MemoryStream compressedData = GetBytesFromReader(rd, compressedLength);

			Stream inflatorStream = null;
			
			switch( compressionType ) {
				case CompressionMethod.bzip2:
					inflatorStream = new ICSharpCode.SharpZipLib.BZip2.BZip2InputStream(compressedData);
					break;
				case CompressionMethod.ZLib:
					inflatorStream = new ICSharpCode.SharpZipLib.Zip.Compression.Streams.InflaterInputStream(compressedData);
					break;
			}
			
			MemoryStream inflatedData = null;
			
			BinaryReader decompressedReader = null;
			if( inflatorStream != null ) {
				inflatedData = ReadStream(inflatorStream);
				inflatorStream.Close();
				inflatorStream.Dispose();
				decompressedReader = new BinaryReader(inflatedData);
			}

			compressedData.Close();
			compressedData.Dispose();
			
			return decompressedReader;
		}
		
		/// <summary>
		/// Copies one byte at a time; ReadByte throws EndOfStreamException if fewer than byteCount
		/// bytes remain. The stream is rewound so the inflater starts at its first byte.
		/// </summary>
		private static MemoryStream GetBytesFromReader(BinaryReader reader, long byteCount)
		{
			MemoryStream returnStream = new MemoryStream();
			
			while (byteCount > 0) {
				returnStream.WriteByte(reader.ReadByte());
				byteCount--;
			}
			
			returnStream.Seek(0, SeekOrigin.Begin);
			return returnStream;
		}
		
		/// <summary>
		/// Stops when Read returns 0, after a final zero-length Write, and rewinds so the returned
		/// stream reads from the start.
		/// </summary>
		private static MemoryStream ReadStream(Stream inflatorStream)
		{
			MemoryStream returnStream = new MemoryStream();
			Byte[] byteBuffer = new Byte[1024]; // size intuitively chosen
			int bytesRead;

			do {
				bytesRead = inflatorStream.Read(byteBuffer, 0, byteBuffer.Length);
				returnStream.Write(byteBuffer, 0, bytesRead);
			}while( bytesRead > 0 );

			returnStream.Seek(0, SeekOrigin.Begin);
			return returnStream;
		}
	}
	
}
