using System.IO;
using System.Text;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Provides information about how the file was sequenced
    /// </summary>
    public class HistoryEntry4x : HistoryEntry
    {
        #region Members

        /// <summary>
        ///     The name fo the account used to sequence the file
        /// </summary>
        private string accountName;

        /// <summary>
        ///     The hostname that was being sequenced on
        /// </summary>
        private string hostName;

        /// <summary>
        ///     The system directory when sequencing
        /// </summary>
        private string systemDirectoryPath;

        /// <summary>
        ///     The windows directory when sequencing
        /// </summary>
        private string windowsDirectoryPath;
        /// <summary>
        /// This holds the user/profile directory, the fifth and last string read by the
        /// constructor.
        /// </summary>
        private string userDirectoryPath;

        #endregion Members

        /// <summary>
        ///     Constructor for the history entry
        /// </summary>
        /// <param name="fileReader">A reference to the open file stream</param>
        /// <remarks>The reader is updated to the end of stream after it is completed</remarks>
        public HistoryEntry4x(BinaryReader fileReader)
            : base(fileReader)
        {
            // The base constructor has already consumed its own fields. These five fixed-size
            // fields follow in this exact order. Each size is a byte count decoded as UTF-16LE, so
            // 2 bytes make one character. Nothing trims trailing zero characters, so padded names
            // keep them.
            this.accountName = Encoding.Unicode.GetString(fileReader.ReadBytes(SequencerAccountNameSize));
            this.hostName = Encoding.Unicode.GetString(fileReader.ReadBytes(SequencerHostNameSize));
            this.systemDirectoryPath = Encoding.Unicode.GetString(fileReader.ReadBytes(SequencerSystemDirectoryPathSize));
            this.windowsDirectoryPath = Encoding.Unicode.GetString(fileReader.ReadBytes(SequencerWindowsDirectoryPathSize));
            this.userDirectoryPath = Encoding.Unicode.GetString(fileReader.ReadBytes(SequencerUserDirectoryPathSize));
        }

        /// <summary>
        ///     Gets the name of the host that was used to sequence the package
        /// </summary>
        public string SequencerHostName
        {
            get
            {
                return hostName;
            }
        }

        /// <summary>
        ///     Gets the name of the user that was used to seqeunce the file
        /// </summary>
        public string SequencerAccountName
        {
            get
            {
                return this.accountName;
            }
        }

        /// <summary>
        ///     Gets the "system directory" that was present when the file was sequenced
        /// </summary>
        public string SequencerSystemDirectoryPath
        {
            get
            {
                return this.systemDirectoryPath;
            }
        }

        /// <summary>
        ///     Gets the "windows directory" that was present when the file was sequenced
        /// </summary>
        public string SequencerWindowsDirectoryPath
        {
            get
            {
                return this.windowsDirectoryPath;
            }
        }

        /// <summary>
        ///     Gets the "user/profile directory" that was present when the file was 
        ///     sequenced
        /// </summary>
        public string SequencerUserDirectoryPath
        {
            get
            {
                return this.userDirectoryPath;
            }
        }

        /// <summary>
        ///     Gets the string representation of the history entry
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // ToLocalTime treats a timestamp of Kind Unspecified as UTC. "G" formats with the
            // current culture. Any untrimmed trailing zero characters in the account or host name
            // also appear in this output.
            return string.Format("[{0:G}] {1} on {2}",
                                  this.ModifiedTimeStamp.ToLocalTime(),
                                  this.SequencerAccountName,
                                  this.SequencerHostName);
        }
    }
}
