/*
 * Creates a uniquely named folder under the temp path and deletes it with all contents on Dispose;
 * the indexer turns a relative name into a full path inside it.
 */
using System;
using System.IO;

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	/// <summary>
	/// A temporary folder that goes away with the test.
	/// </summary>
	internal sealed class TestFolder : IDisposable
	{
		public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "drd-" + Guid.NewGuid().ToString("N"));

		public TestFolder()
		{
			Directory.CreateDirectory(Path);
		}

		public string this[string relativePath]
		{
			get
			{
				string full = System.IO.Path.Combine(Path, relativePath);
				// Creates any parent folders a nested name needs, never the file itself.
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(full));
				return full;
			}
		}

		public void Dispose()
		{
			Directory.Delete(Path, true);
		}
	}
}
