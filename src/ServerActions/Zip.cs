/*
 * Wraps SharpZipLib to pack one byte array as a single named zip entry and to read a named entry
 * back out. Both byte-array methods return null for null data or an empty entry name; the stream
 * overload of UnZipIt does the actual reading.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace ServerActions {
	public static class Zip {
		public static byte[] ZipIt( byte[] data, string entryName ) {
			if( data == null || string.IsNullOrEmpty( entryName ) ) {
				return null;
			}
			using( var destStream = new MemoryStream() ) {
				using( var outputStream = new ZipOutputStream( destStream ) ) {
					// 9 is the highest compression level.
					outputStream.SetLevel( 9 );

					var entry = new ZipEntry( entryName );
					entry.DateTime = DateTime.Now;

					outputStream.PutNextEntry( entry );

					outputStream.Write( data, 0, data.Length );
					// Finish writes the archive's central directory, so the bytes are complete
					// before ToArray; MemoryStream.ToArray still works after Close.
					outputStream.Finish();
					outputStream.Close();

					byte[] zipData = destStream.ToArray();

					destStream.Close();
					return zipData;
				}
			}
		}

		public static byte[] UnZipIt( byte[] data, string entryName ) {
			if( data == null || string.IsNullOrEmpty( entryName ) ) {
				return null;
			}

			var sourceData = new MemoryStream( data );

			MemoryStream dataStream = UnZipIt( sourceData, entryName );
			sourceData.Close();
			if( dataStream == null ) {
				return null;
			}

			byte[] dataBytes = dataStream.ToArray();

			dataStream.Close();
			return dataBytes;
		}

		/// <summary>
		/// Scans entries in order and returns the first whose name matches exactly. Returns null if
		/// none matches or a read throws; the returned stream's position is at its end.
		/// </summary>
		public static MemoryStream UnZipIt( MemoryStream data, string entryName ) {
			if( data == null || string.IsNullOrEmpty( entryName ) ) {
				return null;
			}
			
			using( var inputStream = new ZipInputStream( data ) ) {
				ZipEntry entry;
				while( (entry = inputStream.GetNextEntry()) != null ) {
					if( entry.Name != entryName ) {
						continue;
					}
					int bufferLength = 2048;
					byte[] buffer = new byte[ bufferLength ];
					int size = bufferLength;

					var outputStream = new MemoryStream();

					while( true ) {
						// When the entry size is known, each read is capped at it; a 500-byte
						// entry is read 500 bytes at a time.
						if( entry.Size >= 0 && size > entry.Size ) {
							size = (int)entry.Size;
						}
						try {
							bufferLength = inputStream.Read( buffer, 0, size );
						} catch( Exception e ) {
							Debug.LogWarning( e.Message );
							return null;
						}
						
						if( bufferLength > 0 ) {
							outputStream.Write( buffer, 0, bufferLength );
						} else {
							break;
						}
					}
					return outputStream;
				}
			}
			return null;
		}
	}
}
