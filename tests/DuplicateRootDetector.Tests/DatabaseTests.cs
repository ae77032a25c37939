/*
 * Runs Database.SurveyDirectory over folders of .sft files written by SftBuilder. It checks the
 * file counts, the total size, the duplicated root folders and package IDs, and the row tables. It
 * also checks the XML export and the error log for files that can't be read. Test parallelization
 * is switched off for the whole test assembly, so these tests run one at a time, as do those that
 * share the settings and the display.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	public class DatabaseTests
	{
		/// <summary>
		/// The libc symlink call makes symbolic links and returns 0 on success, so these tests need
		/// a Unix-like system.
		/// </summary>
		[DllImport("libc")]
		private static extern int symlink(string target, string link);

		[Fact]
		public void SurveyDirectoryFindsDuplicatedRootFoldersAndPackageIds()
		{
			using (TestFolder folder = new TestFolder())
			using (Database db = new Database())
			{
				Guid shared = Guid.NewGuid();
				// Three spellings of one root folder spread over a and b/deeper, two of them
				// sharing a package ID; the .txt file is no package.
				new SftBuilder { RootFolder = "OFFICE", PackageId = shared }.Write(folder["a/office.sft"]);
				new SftBuilder { RootFolder = "office", PackageId = shared }.Write(folder["b/deeper/office.sft"]);
				new SftBuilder { RootFolder = "Office" }.Write(folder["b/deeper/other.sft"]);
				new SftBuilder { RootFolder = "VIEWER" }.Write(folder["a/viewer.sft"]);
				new SftBuilder { RootFolder = "VIEWER" }.Write(folder["a/viewer2.sft"]);
				File.WriteAllText(folder["a/notes.txt"], "not a package");

				db.SurveyDirectory(folder.Path);

				// Five .sft files; the text file is skipped. The total is five times one file's
				// length, which the test takes to be the same for every SftBuilder file.
				Assert.Equal(5, db.SftFileCount);
				Assert.Equal(5 * new FileInfo(folder["a/office.sft"]).Length, db.TotalSftFileSize);
				// Only office is expected: its three spellings match without regard to case and
				// lie in two folders, while the two VIEWER files, both in a, are not listed.
				string[] roots = db.DuplicatedRootFolderNames;
				Assert.Single(roots);
				Assert.Equal("office", roots[0], StringComparer.OrdinalIgnoreCase);
				Assert.Equal(new Guid[] { shared }, db.DuplicatedPackageIds);
				Assert.False(db.HasErrors);

				DataTable office = db.GetSftInfoForRootFolder("Office");
				Assert.Equal(3, office.Rows.Count);
				// In a DataTable filter LIKE uses * as its wildcard; of the two rows sharing the
				// package ID, this picks the one from a.
				DataRow row = db.GetSftInfoForPackageId(shared).Select("SftPath LIKE '*a/office.sft'")[0];
				// The row holds local times, so the builder's UTC times are converted before
				// comparing.
				Assert.Equal(SftBuilder.Created.ToLocalTime(), (DateTime)row["Created"]);
				Assert.Equal(SftBuilder.Modified.ToLocalTime(), (DateTime)row["LastModified"]);
				Assert.Equal(new FileInfo(folder["a/office.sft"]).Length, (long)row["Size"]);
			}
		}

		[Fact]
		public void AnEmptySurveyHasNoSizeAndNoDuplicates()
		{
			using (TestFolder folder = new TestFolder())
			using (Database db = new Database())
			{
				db.SurveyDirectory(folder.Path);
				// A folder that doesn't exist must neither throw nor add anything.
				db.SurveyDirectory(Path.Combine(folder.Path, "missing"));

				Assert.Equal(0, db.SftFileCount);
				Assert.Equal(0L, db.TotalSftFileSize);
				Assert.Empty(db.DuplicatedRootFolderNames);
				Assert.Empty(db.DuplicatedPackageIds);
			}
		}

		[Fact]
		public void AllDataIsWrittenToXml()
		{
			using (TestFolder folder = new TestFolder())
			using (Database db = new Database())
			{
				new SftBuilder { RootFolder = "EDITOR" }.Write(folder["editor.sft"]);
				db.SurveyDirectory(folder.Path);

				db.WriteXmlFile(folder["all.xml"]);

				XmlDocument doc = new XmlDocument();
				doc.Load(folder["all.xml"]);
				XmlElement file = (XmlElement)doc.SelectSingleNode("/sftFiles/file");
				Assert.Single(doc.SelectNodes("/sftFiles/file"));
				Assert.Equal(folder["editor.sft"], file.GetAttribute("path"));
				Assert.Equal("EDITOR", file.GetAttribute("rootFolder"));
				// The XML attributes carry the times in UTC, unlike the local times in the rows.
				Assert.Equal(SftBuilder.Created, XmlConvert.ToDateTime(file.GetAttribute("created"), XmlDateTimeSerializationMode.Utc));
				Assert.Equal(SftBuilder.Modified, XmlConvert.ToDateTime(file.GetAttribute("modified"), XmlDateTimeSerializationMode.Utc));
				Assert.Equal(new FileInfo(folder["editor.sft"]).Length.ToString(), file.GetAttribute("size"));
			}
		}

		[Fact]
		public void UnreadableFilesAreLoggedAsErrors()
		{
			using (TestFolder folder = new TestFolder())
			using (Database db = new Database())
			{
				new SftBuilder().Write(folder["good.sft"]);
				File.WriteAllText(folder["bad.sft"], "Hello, this is only text.");
				// A 250-character name plus ".sft" and the folder path make a path longer than 255
				// characters.
				File.WriteAllText(folder[new string('x', 250) + ".sft"], "Hello, this is only text.");
				byte[] whole = File.ReadAllBytes(folder["good.sft"]);
				// Keeps the file up to 15 bytes past where the ASCII text CIDX begins, so it
				// breaks off partway through.
				File.WriteAllBytes(folder["cut.sft"], whole.Take(Encoding.ASCII.GetString(whole).IndexOf("CIDX") + 15).ToArray());
				Assert.Equal(0, symlink(folder["nowhere"], folder["dead.sft"]));
				// A link from inside the folder back to the folder itself; the expected counts
				// show it adds neither a file nor an error row.
				Assert.Equal(0, symlink(folder.Path, folder["loop"]));

				db.SurveyDirectory(folder.Path);

				Assert.Equal(1, db.SftFileCount);
				Assert.True(db.HasErrors);
				DataTable errors = db.ErrorTable;
				// One row each for bad, cut, the long name and the dead link.
				Assert.Equal(4, errors.Rows.Count);
				Assert.Single(errors.Select("filePath LIKE '*cut.sft'"));
				File.Open(folder["cut.sft"], FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();
				// The long path is shortened to exactly 255 characters, with "/.../" replacing its
				// middle.
				Assert.Contains("/.../xxx", (string)errors.Select("Len(filePath) = 255").Single()["filePath"]);
				DataRow bad = errors.Select("filePath LIKE '*bad.sft'")[0];
				Assert.Equal(folder["bad.sft"], bad["filePath"]);
				// The message quotes the file's opening characters, expected as HELL.
				Assert.Contains("HELL", (string)bad["message"]);
				Assert.Contains("The length of the path is", (string)errors.Select("filePath LIKE '*dead.sft'")[0]["message"]);
			}
		}
	}
}
