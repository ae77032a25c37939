namespace PelraVio.AppV
{
    using System;
    using System.IO;

    /// <summary>
    /// An entry containing information about the metadata save of this package.
    /// </summary>
    public abstract class HistoryEntry : IComparable
    {
        #region Private Fields
        /// <summary>
        /// Size in bytes of this entry and all strings described by the metadata.
        /// </summary>
        private int size;

        /// <summary>
        /// Major version of the sequencer running the save.
        /// </summary>
        private int sequencerVersionMajor;

        /// <summary>
        /// Minor version of the sequencer running the save.
        /// </summary>
        private int sequencerVersionMinor;

        /// <summary>
        /// Revision of the sequencer.
        /// </summary>
        private int sequencerVersionRevision;

        /// <summary>
        /// Build number of the sequencer.
        /// </summary>
        private int sequencerVersionBuild;

        /// <summary>
        /// Length in bytes of the account name that performed the save.
        /// </summary>
        private int accountNameSize;

        /// <summary>
        /// Major version of the Windows OS when this package was saved.
        /// </summary>
        private int windowsVersionMajor;

        /// <summary>
        /// Minor version of the Windows OS when this package was saved.
        /// </summary>
        private int windowsVersionMinor;

        /// <summary>
        /// Windows build of the OS when the package was saved.
        /// </summary>
        private int windowsVersionBuild;

        /// <summary>
        /// Type of platform running.
        /// </summary>
        private int platformId;

        /// <summary>
        /// Major version of the service pack.
        /// </summary>
        private short servicePackVersionMajor;

        /// <summary>
        /// Minor version of the service pack.
        /// </summary>
        private short servicePackVersionMinor;

        /// <summary>
        /// Mask of installed suites on the OS when the save was performed.
        /// </summary>
        private SuiteMaskAttributes suiteMask;

        /// <summary>
        /// Type of system platform The OS is running.
        /// </summary>
        private SystemType systemType;

        /// <summary>
        /// Architecture type of the OS when the save took place.
        /// </summary>
        private int processor;

        /// <summary>
        /// Processor family of the host machine when the package was saved.
        /// </summary>
        private int processorFamily;

        /// <summary>
        /// Size of the page.
        /// </summary>
        private int pageSize;

        /// <summary>
        /// Lowest address accessible to an application.
        /// </summary>
        private int minimumAddress;

        /// <summary>
        /// Highest address accessible to an application.
        /// </summary>
        private int maximumAddress;

        /// <summary>
        /// Mask of active processors on the system.
        /// </summary>
        private int processorMask;

        /// <summary>
        /// Number of processors on the system.
        /// </summary>
        private int numberOfProcessors;

        /// <summary>
        /// Processor Level
        /// </summary>
        private int processorLevel;

        /// <summary>
        /// Processor Revision
        /// </summary>
        private int processorRevision;

        /// <summary>
        /// Modified Time Stamp Component - Year
        /// </summary>
        private short modificationTimeStampYear;

        /// <summary>
        /// Modified Time Stamp Component - Month
        /// </summary>
        private short modificationTimeStampMonth;

        /// <summary>
        /// Modified Time Stamp Component - Weekday
        /// </summary>
        private short modificationTimeStampWeekday;

        /// <summary>
        /// Modified Time Stamp Component - Day
        /// </summary>
        private short modificationTimeStampDay;

        /// <summary>
        /// Modified Time Stamp Component - Hour
        /// </summary>
        private short modificationTimeStampHour;

        /// <summary>
        /// Modified Time Stamp Component - Minute
        /// </summary>
        private short modificationTimeStampMinute;

        /// <summary>
        /// Modified Time Stamp Component - Second
        /// </summary>
        private short modificationTimeStampSecond;

        /// <summary>
        /// Modified Time Stamp Component - Millisecond
        /// </summary>
        private short modificationTimeStampMillisecond;

        /// <summary>
        /// Length in bytes of the host machine name.
        /// </summary>
        private int hostNameSize;

        /// <summary>
        /// Length in bytes of the system directory path.
        /// </summary>
        private int systemDirectoryPathSize;

        /// <summary>
        /// Length in bytes of the windows directory path.
        /// </summary>
        private int windowsDirectoryPathSize;

        /// <summary>
        /// Length in bytes of the user directory path.
        /// </summary>
        private int userDirectoryPathSize;

        /// <summary>
        /// Whether the save was performed in the normal session or a second one
        /// </summary>
        private bool lastBoot;

        /// <summary>
        /// Reserved 1
        /// </summary>
        private int reserved1;

        /// <summary>
        /// Reserved 2
        /// </summary>
        private int reserved2;

        /// <summary>
        /// Whether the remote desktop service was on.
        /// </summary>
        private bool remoteDesktop;

        /// <summary>
        /// Whether terminal service was on.
        /// </summary>
        private bool terminalServices;

        /// <summary>
        /// Reserved 3
        /// </summary>
        private int reserved3;

        /// <summary>
        /// Whether the save was performed in upgrade mode.
        /// </summary>
        private bool upgradeMode;

        /// <summary>
        /// A type of save performed.
        /// </summary>
        private SaveMode saveMode;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="HistoryEntry"/> class.
        /// </summary>
        /// <param name="fileReader">File reader containing this history entry.</param>
        protected HistoryEntry(BinaryReader fileReader)
        {
            // Fields are read in file order, and this order is the layout. The constructor
            // consumes 145 bytes in all: 30 four-byte integers (120), 12 two-byte values (24) and
            // one byte (1). The account, host and directory strings that Size also counts are not
            // read here, so the reader is left just before them.
            this.size = fileReader.ReadInt32();
            this.sequencerVersionMajor = fileReader.ReadInt32();
            this.sequencerVersionMinor = fileReader.ReadInt32();
            this.sequencerVersionRevision = fileReader.ReadInt32();
            this.sequencerVersionBuild = fileReader.ReadInt32();
            // Only the stored length of the account name is read here. Subclasses see it through
            // SequencerAccountNameSize.
            this.accountNameSize = fileReader.ReadInt32();
            this.windowsVersionMajor = fileReader.ReadInt32();
            this.windowsVersionMinor = fileReader.ReadInt32();
            this.windowsVersionBuild = fileReader.ReadInt32();
            this.platformId = fileReader.ReadInt32();
            this.servicePackVersionMajor = fileReader.ReadInt16();
            this.servicePackVersionMinor = fileReader.ReadInt16();
            // The suite mask and system type are stored as 16-bit values, unlike the 32-bit fields
            // around them. The casts do not check that the value is a defined member.
            this.suiteMask = (SuiteMaskAttributes)fileReader.ReadInt16();
            this.systemType = (SystemType)fileReader.ReadInt16();
            this.processor = fileReader.ReadInt32();
            this.processorFamily = fileReader.ReadInt32();
            this.pageSize = fileReader.ReadInt32();
            this.minimumAddress = fileReader.ReadInt32();
            this.maximumAddress = fileReader.ReadInt32();
            this.processorMask = fileReader.ReadInt32();
            this.numberOfProcessors = fileReader.ReadInt32();
            this.processorLevel = fileReader.ReadInt32();
            this.processorRevision = fileReader.ReadInt32();
            // The eight timestamp parts are 16-bit. Weekday is read to keep the layout, but
            // ModifiedTimeStamp does not use it.
            this.modificationTimeStampYear = fileReader.ReadInt16();
            this.modificationTimeStampMonth = fileReader.ReadInt16();
            this.modificationTimeStampWeekday = fileReader.ReadInt16();
            this.modificationTimeStampDay = fileReader.ReadInt16();
            this.modificationTimeStampHour = fileReader.ReadInt16();
            this.modificationTimeStampMinute = fileReader.ReadInt16();
            this.modificationTimeStampSecond = fileReader.ReadInt16();
            this.modificationTimeStampMillisecond = fileReader.ReadInt16();
            // These four lengths, like the account name size, are taken as stored. Nothing here
            // checks them against Size.
            this.hostNameSize = fileReader.ReadInt32();
            this.systemDirectoryPathSize = fileReader.ReadInt32();
            this.windowsDirectoryPathSize = fileReader.ReadInt32();
            this.userDirectoryPathSize = fileReader.ReadInt32();
            // True when the stored value is 0, so any nonzero value reads as false.
            this.lastBoot = fileReader.ReadInt32() == 0;
            this.reserved1 = fileReader.ReadInt32();
            this.reserved2 = fileReader.ReadInt32();
            // Only the exact value 1 counts as true, here and on the next line. A stored 0, 2 or
            // any other value gives false.
            this.remoteDesktop = fileReader.ReadInt32() == 1;
            this.terminalServices = fileReader.ReadInt32() == 1;
            this.reserved3 = fileReader.ReadInt32();
            // Upgrade mode is a single byte, so the save mode that follows begins at byte 141 of
            // the entry rather than on a four-byte boundary.
            this.upgradeMode = fileReader.ReadByte() == 1;
            // The cast does not check that the value is a defined SaveMode.
            this.saveMode = (SaveMode)fileReader.ReadInt32();
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the version of the sequencer that performed the save.
        /// </summary>
        public Version SequencerVersion
        {
            get
            {
                // Built on each access. Version throws ArgumentOutOfRangeException if any stored
                // component is negative.
                return new Version(this.sequencerVersionMajor, this.sequencerVersionMinor, this.sequencerVersionRevision, this.sequencerVersionBuild);
            }
        }

        /// <summary>
        /// Gets the version of Windows when the save was performed.
        /// </summary>
        public Version WindowsVersion
        {
            get
            {
                // Three-part version. The same rule on negative components applies.
                return new Version(this.windowsVersionMajor, this.windowsVersionMinor, this.windowsVersionBuild);
            }
        }

        /// <summary>
        /// Gets the service pack version when the save was performed.
        /// </summary>
        public Version ServicePackVersion
        {
            get
            {
                // The 16-bit service pack parts widen to int, and negative values make Version
                // throw.
                return new Version(this.servicePackVersionMajor, this.servicePackVersionMinor);
            }
        }

        /// <summary>
        /// Gets the date and time this history entry was created.
        /// </summary>
        public DateTime ModifiedTimeStamp
        {
            // Rebuilt on each call, with weekday ignored. A stored month of 0 or any other
            // out-of-range part makes DateTime throw ArgumentOutOfRangeException, and that also
            // surfaces through CompareTo.
            get
            { 
                // NOTE: Timestamp is recorded in UTC time and converted to local time here.
                return new DateTime(this.modificationTimeStampYear, this.modificationTimeStampMonth, this.modificationTimeStampDay, this.modificationTimeStampHour, this.modificationTimeStampMinute, this.modificationTimeStampSecond, this.modificationTimeStampMillisecond, DateTimeKind.Utc).ToLocalTime(); 
            }
        }

        /// <summary>
        /// Gets the mode this save was performed on.
        /// </summary>
        public SaveMode Save
        {
            get
            {
                return this.saveMode;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the terminal services (RDP) was active at time of save.
        /// </summary>
        public bool TerminalServices
        {
            get
            {
                return this.terminalServices;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the remote desktop client was running at time of save.
        /// </summary>
        public bool RemoteDesktop
        {
            get
            {
                return this.remoteDesktop;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this save was performed during a normal boot.
        /// </summary>
        public bool LastBootNormal
        {
            // True when the stored value was 0.
            get
            {
                return this.lastBoot;
            }
        }

        /// <summary>
        /// Gets the product suites installed on the host system at time of save.
        /// </summary>
        public SuiteMaskAttributes SequencerProductSuite
        {
            get
            {
                return this.suiteMask;
            }
        }

        /// <summary>
        /// Gets the platform Id of the machine at time of save.
        /// </summary>
        public int SequencerPlatformId 
        {
            get
            {
                return this.platformId;
            }
        }

        /// <summary>
        /// Gets the system type of the sequencer/host machine at time of save.
        /// </summary>
        public SystemType SequencerSystemType 
        { 
            get
            {
                return this.systemType;
            }
        }

        /// <summary>
        /// Gets the processor family of the host/sequencer machine for this save.
        /// </summary>
        public int SequencerProcessorFamily 
        { 
            get
            {
                return this.processorFamily; 
            }
        }

        /// <summary>
        /// Gets the operating system page size of the host/sequencer machine for this save.
        /// </summary>
        public int SequencerPageSize
        {
            get
            {
                return this.pageSize;
            }
        }

        /// <summary>
        /// Gets the minimum address of the host/sequencer machine for this save.
        /// </summary>
        public int SequencerMinimumAddress 
        { 
            get
            {
                return this.minimumAddress;
            }
        }

        /// <summary>
        /// Gets the maximum address of the host/sequencer machine for this save.
        /// </summary>
        public int SequencerMaximumAddress 
        { 
            get
            {
                return this.maximumAddress; 
            }
        }

        /// <summary>
        /// Gets the processor mask of the host/sequencer machine for this save.
        /// </summary>
        public int SequencerProcessorMask 
        { 
            get
            {
                return this.processorMask; 
            }
        }

        /// <summary>
        /// Gets the number of processors of the host/sequencer machine for this save.
        /// </summary>
        public int SequencerNumberOfProcessors 
        { 
            get
            {
                return this.numberOfProcessors;
            }
        }

        /// <summary>
        /// Gets the processor level of the host/sequencer machine for this save.
        /// </summary>
        public int SequencerProcessorLevel 
        { 
            get 
            { 
                return this.processorLevel; 
            }
        }

        /// <summary>
        /// Gets the processor revision of the host/sequencer machine for this save.
        /// </summary>
        public int SequencerProcessorRevision 
        { 
            get
            { 
                return this.processorRevision; 
            }
        }

        /// <summary>
        /// Gets a value indicating whether the package was upgraded during this save.
        /// </summary>
        public bool PackageWasUpgraded 
        { 
            get 
            {
                return this.upgradeMode;
            }
        }

        /// <summary>
        /// Gets the size of the name of the account performing the save.
        /// </summary>
        protected int SequencerAccountNameSize 
        { 
            // Stored lengths as read from the file. Subclasses use them to read the strings that
            // follow the fixed fields.
            get 
            { 
                return this.accountNameSize;
            }
        }

        /// <summary>
        /// Gets the size of the name of the host machine.
        /// </summary>
        protected int SequencerHostNameSize 
        { 
            get 
            { 
                return this.hostNameSize;
            }
        }

        /// <summary>
        /// Gets the size of the system directory path where the system was initially saved from.
        /// </summary>
        protected int SequencerSystemDirectoryPathSize 
        {
            get 
            { 
                return this.systemDirectoryPathSize; 
            }
        }

        /// <summary>
        /// Gets the size of the windows installation directory path where the system was initially saved from.
        /// </summary>
        protected int SequencerWindowsDirectoryPathSize 
        { 
            get
            {
                return this.windowsDirectoryPathSize;
            }
        }

        /// <summary>
        /// Gets the size of the user directory path where the system was initially created.
        /// </summary>
        protected int SequencerUserDirectoryPathSize 
        { 
            get
            {
                return this.userDirectoryPathSize;
            }
        }
        #endregion

        /// <summary>
        /// Examines the version information embedded in the file.
        /// </summary>
        /// <param name="fileReader">File Reader to parse history entry from.</param>
        /// <returns>Returns the version for the current history entry</returns>
        public static Version GetHistoryEntryVersion(BinaryReader fileReader)
        {
            // Read 5 integers.
            byte[] data = fileReader.ReadBytes(20);
            // Peeks without consuming anything. The 20 bytes cover Size and the four version
            // parts, and the seek back returns the reader to where it started so the entry can
            // then be read in full.
            fileReader.BaseStream.Seek(-20, SeekOrigin.Current);
            
            // Offset 0 holds Size and is skipped, so the parts sit at 4, 8, 12 and 16. If fewer
            // than 20 bytes were read, the array is shorter and BitConverter throws. BitConverter
            // follows host byte order while BinaryReader always reads little-endian, so the two
            // agree only on little-endian hosts.
            int sequencerMajor = BitConverter.ToInt32(data, 4);
            int sequencerMinor = BitConverter.ToInt32(data, 8);
            int sequencerRevision = BitConverter.ToInt32(data, 12);
            int sequencerBuild = BitConverter.ToInt32(data, 16);

            // Uses the same component order as SequencerVersion, so both give equal results for
            // the same entry.
            return new Version(sequencerMajor, sequencerMinor, sequencerRevision, sequencerBuild);
        }

        #region Override Methods
        /// <summary>
        /// Compares this entry to another history entry
        /// </summary>
        /// <param name="obj">Object to compare to.</param>
        /// <returns>A 32-bit signed integer that indicates whether this instance precedes, follows, or appears in the same position in the sort order as the value parameter.</returns>
        public int CompareTo(object obj)
        {
            // Entries sort by their local ModifiedTimeStamp, oldest first, and equal stamps return
            // 0.
            HistoryEntry tempEntry = obj as HistoryEntry;
            if (tempEntry == null)
            {
                // Null and objects of any other type are both rejected with ArgumentException
                // rather than ordered.
                throw new ArgumentException();
            }

            return this.ModifiedTimeStamp.CompareTo(tempEntry.ModifiedTimeStamp);
        }
        #endregion
    }
}
