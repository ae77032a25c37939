namespace PelraVio.AppV
{
    using System.IO;
    using System.Text;

    /// <summary>
    /// A history entry from an App-V version 4.5/5.0 package.
    /// </summary>
    public class HistoryEntry45 : HistoryEntry
    {
        #region Private Fields
        /// <summary>
        /// Length in bytes of the version of the .Net framework that was installed on the host machine at time of save.
        /// </summary>
        private int dotNetVersionSize;

        /// <summary>
        /// Length in bytes of the internet explorer version that was installed on the host machine at time of save.
        /// </summary>
        private int internetExplorerVersionSize;

        /// <summary>
        /// Length in bytes of the media player version that was installed on the host machine at time of save.
        /// </summary>
        private int mediaPlayerVersionSize;

        /// <summary>
        /// Account name performing the save operation.
        /// </summary>
        private string accountName;

        /// <summary>
        /// Host name of the machine performing the save.
        /// </summary>
        private string hostName;

        /// <summary>
        /// System directory the save started from.
        /// </summary>
        private string systemDirectoryPath;

        /// <summary>
        /// Windows directory the save started from.
        /// </summary>
        private string windowsDirectoryPath;

        /// <summary>
        /// User directory the save started from.
        /// </summary>
        private string userDirectoryPath;

        /// <summary>
        /// The version of the .NET Framework that was installed on the host machine at time of save.
        /// </summary>
        private string dotNetVersion;

        /// <summary>
        /// The version of internet explorer that was installed on the host machine at time of save.
        /// </summary>
        private string internetExplorerVersion;

        /// <summary>
        /// The version of media player that was installed on the host machine at time of save.
        /// </summary>
        private string mediaPlayerVersion;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the HistoryEntry45 class.
        /// </summary>
        /// <param name="fileReader">File reader containing this history entry.</param>
        public HistoryEntry45(BinaryReader fileReader)
            : base(fileReader)
        {
            // The base constructor has already read its part of the entry. These three byte
            // lengths follow it directly and size only the last three strings.
            this.dotNetVersionSize = fileReader.ReadInt32();
            this.internetExplorerVersionSize = fileReader.ReadInt32();
            this.mediaPlayerVersionSize = fileReader.ReadInt32();

            // The strings are UTF-16 little-endian and are read back to back in this fixed order,
            // so reordering these lines changes which text lands in which field. Lengths are in
            // bytes, so a size of 10 gives 5 characters. The first five lengths come from
            // base-class properties.
            this.accountName = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(fileReader, this.SequencerAccountNameSize));
            this.hostName = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(fileReader, this.SequencerHostNameSize));
            this.systemDirectoryPath = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(fileReader, this.SequencerSystemDirectoryPathSize));
            this.windowsDirectoryPath = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(fileReader, this.SequencerWindowsDirectoryPathSize));
            this.userDirectoryPath = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(fileReader, this.SequencerUserDirectoryPathSize));
            this.dotNetVersion = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(fileReader, this.dotNetVersionSize));
            this.internetExplorerVersion = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(fileReader, this.internetExplorerVersionSize));
            this.mediaPlayerVersion = UnicodeEncoding.Unicode.GetString(ReadAvailableBytes(fileReader, this.mediaPlayerVersionSize));
        }
        #endregion

        /// <summary>
        /// Reads up to the given number of bytes, limited to what remains in the stream.
        /// </summary>
        /// <param name="fileReader">File reader to read from.</param>
        /// <param name="count">Number of bytes requested.</param>
        /// <returns>The bytes read.</returns>
        private static byte[] ReadAvailableBytes(BinaryReader fileReader, int count)
        {
            // Length and Position need a seekable stream; otherwise they throw
            // NotSupportedException. Clamping means a truncated entry yields short or empty
            // strings instead of an exception. For example, with 6 bytes left and a count of 20, 6
            // bytes are read and every later string is empty. Max(..., 0) covers a Position set
            // beyond Length.
            long remaining = fileReader.BaseStream.Length - fileReader.BaseStream.Position;
            // The cast to int cannot overflow, because the result never exceeds count. A negative
            // count still reaches ReadBytes, which throws ArgumentOutOfRangeException.
            return fileReader.ReadBytes((int)System.Math.Min(count, System.Math.Max(remaining, 0L)));
        }

        #region Public Properties
        /// <summary>
        /// Gets the host machine name for the host that performed the save.
        /// </summary>
        public string SequencerHostName
        { 
            get
            {
                return this.hostName;
            }
        }

        /// <summary>
        /// Gets the account name for the account that performed the save.
        /// </summary>
        public string SequencerAccountName
        { 
            get
            {
                return this.accountName;
            }
        }

        /// <summary>
        /// Gets the system directory path of where the save was performed.
        /// </summary>
        public string SequencerSystemDirectoryPath
        { 
            get
            {
                return this.systemDirectoryPath;
            }
        }

        /// <summary>
        /// Gets the windows directory path of where the save was performed.
        /// </summary>
        public string SequencerWindowsDirectoryPath 
        { 
            get
            {
                return this.windowsDirectoryPath;
            }
        }

        /// <summary>
        /// Gets the user directory path of where the save was performed.
        /// </summary>
        public string SequencerUserDirectoryPath 
        { 
            get
            {
                return this.userDirectoryPath;
            }
        }

        /// <summary>
        /// Gets the version of internet explorer on the host machine at time of save.
        /// </summary>
        public string SequencerInternetExplorerVersion 
        { 
            get 
            { 
                return this.internetExplorerVersion; 
            }
        }

        /// <summary>
        /// Gets the version of media player on the host machine at time of save.
        /// </summary>
        public string SequencerMediaPlayerVersion 
        { 
            get
            {
                return this.mediaPlayerVersion;
            }
        }

        /// <summary>
        /// Gets the version of .Net framework on the host machine at time of save.
        /// </summary>
        public string SequencerDotNetVersion 
        {
            get 
            { 
                return this.dotNetVersion; 
            }
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Returns a string representation of the class.
        /// </summary>
        /// <returns>Date/Time/Username/Host Name</returns>
        public override string ToString()
        {
            // ToLocalTime leaves a Local-kind value unchanged and treats an Unspecified one as
            // UTC. "G" uses the current culture's general date/time pattern. A null name prints as
            // empty text.
            return string.Format("[{0:G}] {1} on {2}", this.ModifiedTimeStamp.ToLocalTime(), this.SequencerAccountName, this.SequencerHostName);
        }
        #endregion
    }
}
