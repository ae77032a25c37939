using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Data;
using System.Data.SqlCompactDatabase;
using System.Data.SqlServerCe;
using System.Xml;
using System.Collections;

namespace PelraVio.AppVSuite.DuplicateRootDetector
{
  /// <summary>
  /// This class manages a database of information about the duplicate root 
  /// folders on a single drive.
  /// </summary>
  public class Database: SqlCeDatabase
  {
    #region Member Variables

    /// <summary>
    /// Event handler for status changes.
    /// </summary>
    /// <param name="sender">Event initiator.</param>
    /// <param name="newStatus">Event arguments representing new status.</param>
    public delegate void StatusChangedEventHandler(object sender, SearchStatus newStatus);


    /// <summary>
    /// Status changed event handler
    /// </summary>
    public event StatusChangedEventHandler StatusChanged;

    #endregion Member Variables


    #region Constructor(s)

    /// <summary>
    /// Creates a new database object
    /// </summary>
    public Database()
    {
      this.DeleteFileOnDisposition = true;
      // No handler can be attached during construction, so the status raised inside
      // InitializeDataTables reaches no one.
      InitializeDataTables();
    }

    #endregion Constructor(s)


    #region Properties

    /// <summary>
    /// Gets the data table containing error information.
    /// </summary>
    public DataTable ErrorTable
    {
      get
      {
        DataTable errorTable = new DataTable();
        SqlCeDataAdapter adapter = new SqlCeDataAdapter("SELECT * FROM Errors", this.Connection);
        adapter.Fill(errorTable);
        adapter.Dispose();

        return errorTable;
      }
    }


    /// <summary>
    /// Gets the indication of whether this database includes errors.
    /// </summary>
    public bool HasErrors
    {
      get
      {
        SqlCeCommand cmd = this.Connection.CreateCommand();
        // COUNT(filePath) skips rows whose filePath is null.
        cmd.CommandText = "SELECT COUNT(filePath) AS FileCount FROM Errors";
        int errorCount = (int)cmd.ExecuteScalar();
        cmd.Dispose();

        return (errorCount > 0);
      }
    }


    /// <summary>
    /// Gets the number of SFT files that are in the database.
    /// </summary>
    public int SftFileCount
    {
      get
      {
        SqlCeCommand cmd = this.Connection.CreateCommand();
        cmd.CommandText = "SELECT COUNT(SftPath) FROM Files";
        int count = (int)cmd.ExecuteScalar();
        cmd.Dispose();

        return count;
      }
    }


    /// <summary>
    /// Gets the total size of all the SFT files encountered.
    /// </summary>
    public long TotalSftFileSize
    {
      get
      {
        SqlCeCommand cmd = this.Connection.CreateCommand();
        cmd.CommandText = "SELECT SUM(Size) FROM Files";
        long size = 0;
        object value = cmd.ExecuteScalar();

        // SUM over an empty table yields DBNull, so the size stays 0.
        if (value != DBNull.Value)
        {
          size = (long)value;
        }

        cmd.Dispose();

        return size;
      }
    }


    /// <summary>
    /// Gets a list of folder names that match duplicated root folders paths.
    /// </summary>
    public string[] DuplicatedRootFolderNames
    {
      get
      {
        List<string> rootNames;

        SqlCeCommand cmd = this.CreateCommand();
        // Innermost query: roots that occur in more than one row. Middle: the distinct (root,
        // path) pairs for those roots. Outer: roots with more than one distinct path. These are
        // only candidates; the loop below keeps those whose paths lie in more than one folder.
        cmd.CommandText = "SELECT DISTINCT RootFolder FROM Files WHERE (RootFolder IN (SELECT RootFolder FROM (" +
                                  "SELECT RootFolder, SftPath FROM Files AS Files_2 " +
                                  "GROUP BY RootFolder, SftPath " +
                                  "HAVING (RootFolder IN " +
                                    "(SELECT RootFolder FROM Files AS Files_1 " +
                                     "GROUP BY RootFolder HAVING (COUNT(RootFolder) > 1)))) AS derivedtbl_1 " +
                                  "GROUP BY RootFolder " +
                                  "HAVING (COUNT(RootFolder) <> 1))) ORDER BY RootFolder";
        SqlCeDataAdapter adapter = new SqlCeDataAdapter(cmd);
        DataTable rootFolderPaths = new DataTable("RootFolderPaths");
        adapter.Fill(rootFolderPaths);
        adapter.Dispose();

        rootNames = new List<string>();
        foreach (DataRow row in rootFolderPaths.Rows)
        {
          string rootName = (string)row["RootFolder"];

          cmd.CommandText = "SELECT DISTINCT SftPath FROM Files WHERE (RootFolder = @root)";
          // The same command is reused for every row, so the parameter from the previous pass is
          // removed first.
          cmd.Parameters.Clear();
          cmd.Parameters.AddWithValue("@root", rootName);
          adapter = new SqlCeDataAdapter(cmd);
          DataTable sftPaths = new DataTable("SFT");
          adapter.Fill(sftPaths);
          adapter.Dispose();

          List<string> folderNames = new List<string>();

          foreach (DataRow r in sftPaths.Rows)
          {
            string path = (string)r["SftPath"];
            string folderName = Path.GetDirectoryName(path);
            // look for a similar folder before adding the root
            CaseInsensitiveFind matcher = new CaseInsensitiveFind(folderName);
            // A folder is listed once however many SFT files it holds. For example, C:\A\x.sft and
            // C:\A\y.sft give one folder and are not reported, while C:\A\x.sft and D:\B\x.sft
            // give two.
            bool found = folderNames.Exists(matcher.Match);

            // if the folder is not in the list already, add it.
            if (!found)
            {
              folderNames.Add(folderName);
            }
          }

          // if there are more than 1 folder in the list, then there are duplicate
          // roots of the same name
          if (folderNames.Count > 1)
          {
            rootNames.Add(rootName);
          }

          sftPaths.Dispose();
        }

        rootFolderPaths.Dispose();
        cmd.Dispose();



        // turn back into string array and return
        // copy structure out of the list
        string[] roots = new string[rootNames.Count];
        rootNames.CopyTo(roots);

        return roots;
      }
    }


    /// <summary>
    /// Gets a list of package IDs whose SFT files are found in more than one folder.
    /// </summary>
    public Guid[] DuplicatedPackageIds
    {
      get
      {
        List<Guid> packageIds;

        SqlCeCommand cmd = this.CreateCommand();
        cmd.CommandText = "SELECT DISTINCT PackageId FROM Files WHERE (PackageId IN (SELECT PackageId FROM (" +
                                  "SELECT PackageId, SftPath FROM Files AS Files_2 " +
                                  "GROUP BY PackageId, SftPath " +
                                  "HAVING (PackageId IN " +
                                    "(SELECT PackageId FROM Files AS Files_1 " +
                                     "GROUP BY PackageId HAVING (COUNT(PackageId) > 1)))) AS derivedtbl_1 " +
                                  "GROUP BY PackageId " +
                                  "HAVING (COUNT(PackageId) <> 1))) ORDER BY PackageId";
        SqlCeDataAdapter adapter = new SqlCeDataAdapter(cmd);
        DataTable packageIdPaths = new DataTable("PackageIDs");
        adapter.Fill(packageIdPaths);
        adapter.Dispose();


        packageIds = new List<Guid>();
        foreach (DataRow row in packageIdPaths.Rows)
        {
          Guid packageId = (Guid)row["PackageId"];

          // Guid.ToString gives only hex digits and dashes, so the quoted literal is well-formed.
          cmd.CommandText = "SELECT DISTINCT SftPath FROM Files WHERE (PackageId = '" + packageId + "')";
          adapter = new SqlCeDataAdapter(cmd);
          DataTable sftPaths = new DataTable("SFT");
          adapter.Fill(sftPaths);
          adapter.Dispose();

          List<string> folderNames = new List<string>();
          
          foreach (DataRow r in sftPaths.Rows)
          {
            string path = (string)r["SftPath"];
            string folderName = Path.GetDirectoryName(path);
            // look for a similar folder before adding the package
            CaseInsensitiveFind matcher = new CaseInsensitiveFind(folderName);
            bool found = folderNames.Exists(matcher.Match);

            // if the folder is not in the list already, add it.
            if (!found)
            {
              folderNames.Add(folderName);
            }
          }

          // if there are more than 1 folder in the list, then the same
          // package exists in several folders
          if (folderNames.Count > 1)
          {
            packageIds.Add(packageId);
          }

          sftPaths.Dispose();
        }

        packageIdPaths.Dispose();
        cmd.Dispose();

        // turn back into array and return
        // copy structure out of the list
        Guid[] ids = new Guid[packageIds.Count];
        packageIds.CopyTo(ids);

        return ids;
      }
    }

    #endregion Properties


    #region Protected Methods
    
    /// <summary>
    /// Raises the StatusChanged event.
    /// </summary>
    /// <param name="newStatus">The new status.</param>
    protected virtual void OnStatusChanged(SearchStatus newStatus)
    {
      if (StatusChanged != null)
      {
        StatusChanged(this, newStatus);
      }
    }

    #endregion Protected Methods


    #region Public Methods

    /// <summary>
    /// Surveys the given directory for SFT files.
    /// </summary>
    /// <param name="folderPath">Full path to folder to be examined.</param>
    /// <remarks>
    /// This is a recursive method, calling itself.
    /// </remarks>
    public void SurveyDirectory(string folderPath)
    {
      // Folders that do not exist, including ones removed since their parent was listed, are
      // skipped without logging.
      if (!Directory.Exists(folderPath))
      {
        return;
      }

      OnStatusChanged(new SearchStatus("Examining " + folderPath + "."));

      DirectoryInfo rootFolder = new DirectoryInfo(folderPath);
      try
      {
        string sftPath;

        // select files
        using (SqlCeTransaction transaction = BeginTransaction())
        {
          using (SqlCeCommand cmdInsert = CreateCommand())
          {
            cmdInsert.CommandText = "INSERT INTO Files (SftPath, RootFolder, PackageId, Created, LastModified, Size) " +
                                                  "VALUES (@path, @root, @packageId, @created, @modified, @size);";
            cmdInsert.Parameters.Add("@path", SqlDbType.NVarChar, 255);
            cmdInsert.Parameters.Add("@root", SqlDbType.NVarChar, 255);
            cmdInsert.Parameters.Add("@packageId", SqlDbType.UniqueIdentifier);
            cmdInsert.Parameters.Add("@created", SqlDbType.DateTime);
            cmdInsert.Parameters.Add("@modified", SqlDbType.DateTime);
            cmdInsert.Parameters.Add("@size", SqlDbType.BigInt);

            // Only this folder's files are listed here; subfolders are handled by the recursion
            // below.
            foreach (FileInfo fileInfo in rootFolder.GetFiles("*.sft"))
            {
              sftPath = Path.Combine(rootFolder.FullName, fileInfo.Name);

              try
              {
                AppV.SftFile sftFile = new AppV.SftFile(sftPath);
                try
                {
                  cmdInsert.Parameters["path"].Value = sftPath;
                  cmdInsert.Parameters["root"].Value = sftFile.CompressedIndex.RootDirectory;
                  cmdInsert.Parameters["packageId"].Value = sftFile.Index.PackageId;
                  // Stored as local time, matching the Local mode used when the XML file is
                  // written.
                  cmdInsert.Parameters["created"].Value = sftFile.Smff.CreationTimeStamp.ToLocalTime();
                  cmdInsert.Parameters["modified"].Value = sftFile.Smff.ModificationTimeStamp.ToLocalTime();
                  // The size comes from the file system, not from the package contents.
                  cmdInsert.Parameters["size"].Value = new FileInfo(sftPath).Length;

                  cmdInsert.ExecuteNonQuery();
                }
                finally
                {
                  // Disposed even when the insert throws, so the SFT file is never left open.
                  sftFile.Dispose();
                }
              }
              catch (InvalidOperationException ioEx)
              {
                LogError(sftPath, ioEx.Message);
              }
              catch (PathTooLongException pathEx)
              {
                LogError(sftPath, pathEx.Message);
              }
              catch (FileNotFoundException fnEx)
              {
                // For example, "... The length of the path is 270 characters."
                StringBuilder message = new StringBuilder(fnEx.Message);
                message.Append(" The length of the path is ");
                message.Append(sftPath.Length);
                message.Append(" characters.");
                LogError(sftPath, message.ToString());
              }
              catch (IOException readEx)
              {
                LogError(sftPath, readEx.Message);
              }
            }
          }

          transaction.Commit();
        }

        // recurse through child folders
        IEnumerable<DirectoryInfo> subFolders = rootFolder.GetDirectories().Where((d) => 
                                     ((d.Attributes & FileAttributes.ReparsePoint) != FileAttributes.ReparsePoint));
        foreach (DirectoryInfo folder in subFolders)
        {
          SurveyDirectory(folder.FullName);
        }
      }
      catch (UnauthorizedAccessException unauthEx)
      {
        // Access denied while listing this folder is logged against the folder itself. Each
        // recursive call catches its own denial, so one denied child does not stop its siblings.
        LogError(folderPath, unauthEx.Message);
      }
    }


    /// <summary>
    /// Gets a table containing all the information for the SFT files in the indicated root folder.
    /// </summary>
    /// <param name="rootFolderName">Name of the root folder to retrieve data for.</param>
    /// <returns>
    /// Data table containing information about the SFT files in the given root folder.
    /// </returns>
    public DataTable GetSftInfoForRootFolder(string rootFolderName)
    {
      DataTable dt = new DataTable();
      SqlCeDataAdapter da = new SqlCeDataAdapter("SELECT * FROM Files WHERE (RootFolder = @root)", this.Connection);
      // A null name is matched as the empty string.
      da.SelectCommand.Parameters.AddWithValue("@root", rootFolderName ?? string.Empty);
      da.Fill(dt);
      da.Dispose();

      return dt;
    }


    /// <summary>
    /// Gets a data table of SFT files with a given package ID.
    /// </summary>
    /// <param name="packageId">ID of the package whose SFTs are sought.</param>
    /// <returns>
    /// Data table containing information about the SFT files with the given package ID.
    /// </returns>
    public DataTable GetSftInfoForPackageId(Guid packageId)
    {
      DataTable dt = new DataTable();
      SqlCeDataAdapter da = new SqlCeDataAdapter("SELECT * FROM Files WHERE (PackageId = '" + packageId.ToString() + "')", this.Connection);
      da.Fill(dt);
      da.Dispose();

      return dt;
    }


    /// <summary>
    /// Writes an XML file with the SFT information.
    /// </summary>
    /// <param name="filePath">File to create.</param>
    public void WriteXmlFile(string filePath)
    {
      // create the XML document
      XmlDocument doc = new XmlDocument();
      doc.AppendChild(doc.CreateXmlDeclaration("1.0", null, null));
      // {0:F} writes the full date and time in the current culture's format.
      doc.AppendChild(doc.CreateComment(String.Format("This file generated {0:F}.", DateTime.Now)));
      XmlElement root = doc.CreateElement("sftFiles");
      doc.AppendChild(root);

      SqlCeCommand cmd = this.CreateCommand();
      cmd.CommandText = "SELECT * FROM Files";
      DataTable data = new DataTable();
      SqlCeDataAdapter adapter = new SqlCeDataAdapter(cmd);
      adapter.Fill(data);
      adapter.Dispose();
      cmd.Dispose();


      for (int i = 0; i < data.Rows.Count; i++)
      {
        string path = (string)data.Rows[i]["SftPath"];
        string rootFolder = (string)data.Rows[i]["RootFolder"];
        // These casts throw if any of the columns is null. PackageId is not exported.
        DateTime created = (DateTime)data.Rows[i]["Created"];
        DateTime modified = (DateTime)data.Rows[i]["LastModified"];
        long size = (long)data.Rows[i]["Size"];

        XmlElement file = doc.CreateElement("file");
        XmlAttribute pathAtt = doc.CreateAttribute("path");
        pathAtt.Value = path;
        file.Attributes.Append(pathAtt);

        XmlAttribute rootAtt = doc.CreateAttribute("rootFolder");
        rootAtt.Value = rootFolder;
        file.Attributes.Append(rootAtt);

        XmlAttribute createdAtt = doc.CreateAttribute("created");
        createdAtt.Value = XmlConvert.ToString(created, XmlDateTimeSerializationMode.Local);
        file.Attributes.Append(createdAtt);

        XmlAttribute modifiedAtt = doc.CreateAttribute("modified");
        modifiedAtt.Value = XmlConvert.ToString(modified, XmlDateTimeSerializationMode.Local);
        file.Attributes.Append(modifiedAtt);

        XmlAttribute sizeAtt = doc.CreateAttribute("size");
        sizeAtt.Value = XmlConvert.ToString(size);
        file.Attributes.Append(sizeAtt);

        root.AppendChild(file);
      }

      data.Dispose();
      doc.Save(filePath);
    }

    #endregion Public Methods


    #region Private Methods

    /// <summary>
    /// Logs an error in the database.
    /// </summary>
    /// <param name="filePath">File causing the problem.</param>
    /// <param name="message">Error message.</param>
    private void LogError(string filePath, string message)
    {
      SqlCeCommand cmdError = this.CreateCommand();
      cmdError.CommandText = "INSERT INTO Errors (filePath, message) VALUES (@path, @message)";

      SqlCeParameter pathParam = cmdError.Parameters.Add("@path", SqlDbType.NVarChar, 255);
      // Paths over the 255-character column size are shortened to fit.
      pathParam.Value = (filePath.Length > pathParam.Size) ?
                        ConvertToEllipticalPath(filePath) :
                       filePath;


      SqlCeParameter msgParam = cmdError.Parameters.Add("@message", SqlDbType.NVarChar, 400);
      // Messages over 400 characters keep only their first 400.
      msgParam.Value = (message.Length > msgParam.Size) ?
                      message.Substring(0, msgParam.Size) :
                      message;

      // Runs the insert; the scalar result is ignored.
      cmdError.ExecuteScalar();
      cmdError.Dispose();
    }


    /// <summary>
    /// Returns an elliptical version of the path by replacing 
    /// the largest segment in the path with '...' until the 
    /// path is 255 characters or less. Where no folder is
    /// left to shorten, the end of the path is cut off.
    /// </summary>
    /// <param name="path">Path to reduce in size using ellipsis.</param>
    /// <returns>
    ///  A elliptical version of the path no longer than 255 characters.
    /// </returns>
    private string ConvertToEllipticalPath(string path)
    {

      // Splits on both separators. The rebuilt path uses only DirectorySeparatorChar, so an
      // alternate separator is replaced.
      string[] sections = path.Split(new char[] {Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar});

      while (path.Length > 255)
      {
        // The first section (drive or root) and the last (file name) are normally never replaced.
        // With only two sections, the second one is replaced.
        int largestIndex = 1;
        for (int i = 2; i < sections.Length - 1; i++)
        {
          if (sections[i].Length > sections[largestIndex].Length)
          {
            largestIndex = i;
          }
        }

        // Once the longest candidate is already "...", no further shortening is possible.
        if (largestIndex >= sections.Length || sections[largestIndex] == "...")
        {
          // 252 characters plus "..." gives exactly 255.
          return path.Substring(0, 252) + "...";
        }

        // For example, C:\Users\<300-character folder>\b\f.sft becomes C:\Users\...\b\f.sft.
        sections[largestIndex] = "...";

        // recreate the path
        StringBuilder elliptical = new StringBuilder();
        for (int i = 0; i < sections.Length; i++)
        {
          elliptical.Append(sections[i]);
          if (i < sections.Length - 1)
          {
            elliptical.Append(Path.DirectorySeparatorChar);
          }
        }

        path = elliptical.ToString();
      }

      return path;
    }


    /// <summary>
    /// Initializes the data tables in the database
    /// </summary>
    private void InitializeDataTables()
    {
      OnStatusChanged(new SearchStatus("Initializing database tables."));

      List<SqlCeColumn> data = new List<SqlCeColumn>();
      // The 255 and 400 sizes match the parameter sizes in SurveyDirectory and LogError. Only
      // LogError shortens values to fit.
      data.Add(new SqlCeColumn("SftPath", System.Data.SqlDbType.NVarChar, 255));
      data.Add(new SqlCeColumn("RootFolder", System.Data.SqlDbType.NVarChar, 255));
      data.Add(new SqlCeColumn("PackageId", System.Data.SqlDbType.UniqueIdentifier));
      data.Add(new SqlCeColumn("Created", System.Data.SqlDbType.DateTime));
      data.Add(new SqlCeColumn("LastModified", System.Data.SqlDbType.DateTime));
      data.Add(new SqlCeColumn("Size", System.Data.SqlDbType.BigInt));
      CreateTable("Files", data);
      // Rows from an earlier survey are removed so that counts and duplicates reflect this run
      // only.
      EmptyTable("Files");

      data.Clear();
      data.Add(new SqlCeColumn("filePath", System.Data.SqlDbType.NVarChar, 255));
      data.Add(new SqlCeColumn("message", System.Data.SqlDbType.NVarChar, 400));
      CreateTable("Errors", data);
      EmptyTable("Errors");
    }


    #endregion Private Methods

  } // class
} // namespace
