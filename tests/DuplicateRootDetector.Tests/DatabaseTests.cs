using System;
using System.Data;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelraVio.AppVSuite.DuplicateRootDetector.Tests
{
	public class DatabaseTests
	{
		[Fact]
		public void SurveyDirectoryFindsDuplicatedRootFoldersAndPackageIds()
		{
			using (TestFolder folder = new TestFolder())
			using (Database db = new Database())
			{
				Guid shared = Guid.NewGuid();
				new SftBuilder { RootFolder = "OFFICE", PackageId = shared }.Write(folder["a/office.sft"]);
				new SftBuilder { RootFolder = "office", PackageId = shared }.Write(folder["b/deeper/office.sft"]);
				new SftBuilder { RootFolder = "Office" }.Write(folder["b/deeper/other.sft"]);
				new SftBuilder { RootFolder = "VIEWER" }.Write(folder["a/viewer.sft"]);
				new SftBuilder { RootFolder = "VIEWER" }.Write(folder["a/viewer2.sft"]);
				File.WriteAllText(folder["a/notes.txt"], "not a package");

				db.SurveyDirectory(folder.Path);

				Assert.Equal(5, db.SftFileCount);
				Assert.Equal(5 * new FileInfo(folder["a/office.sft"]).Length, db.TotalSftFileSize);
				string[] roots = db.DuplicatedRootFolderNames;
				Assert.Single(roots);
				Assert.Equal("office", roots[0], StringComparer.OrdinalIgnoreCase);
				Assert.Equal(new Guid[] { shared }, db.DuplicatedPackageIds);
				Assert.False(db.HasErrors);

				DataTable office = db.GetSftInfoForRootFolder("Office");
				Assert.Equal(3, office.Rows.Count);
				DataRow row = db.GetSftInfoForPackageId(shared).Select("SftPath LIKE '*a/office.sft'")[0];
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
				db.SurveyDirectory(Path.Combine(folder.Path, "missing"));

				Assert.Equal(0, db.SftFileCount);
				Assert.Equal(0L, db.TotalSftFileSize);
				Assert.Empty(db.DuplicatedRootFolderNames);
				Assert.Empty(db.DuplicatedPackageIds);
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

				db.SurveyDirectory(folder.Path);

				Assert.Equal(1, db.SftFileCount);
				Assert.True(db.HasErrors);
				DataTable errors = db.ErrorTable;
				Assert.Single(errors.Rows);
				Assert.Equal(folder["bad.sft"], errors.Rows[0]["filePath"]);
				Assert.Contains("HELL", (string)errors.Rows[0]["message"]);
			}
		}
	}
}
