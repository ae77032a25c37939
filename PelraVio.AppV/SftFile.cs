namespace PelraVio.AppV
{
    using System;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Represents an App-V SFT package.
    /// </summary>
    public class SftFile : IDisposable
    {
        #region Private Fields
        /// <summary>
        /// Containers Differential sft header info
        /// </summary>
        private DifferentialSftHeader dsft;

        /// <summary>
        /// SMFF Header 
        /// </summary>
        private SmffHeader smff;

        /// <summary>
        /// Package properties header
        /// </summary>
        private PropertiesHeader prop;

        /// <summary>
        /// Index Header
        /// </summary>
        private IndexHeader indx;

        /// <summary>
        /// Compressed Index Header
        /// </summary>
        private CompressedIndexHeader cidx;

        /// <summary>
        /// Block map header
        /// </summary>
        private BlockMapHeader bmap;

        /// <summary>
        /// Content header
        /// </summary>
        private ContentHeader cont;

        /// <summary>
        /// File input stream to the AppV package file.
        /// </summary>
        private FileStream inputStream;

        /// <summary>
        /// Reader for the file.
        /// </summary>
        private BinaryReader reader;

        /// <summary>
        /// Offset into the file for where the data blocks start.
        /// </summary>
        private long dataSectionStart;
        #endregion
        #region Public Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SftFile" /> class.
        /// </summary>
        /// <param name="filePath">File path to the AppV .sft file</param>
        public SftFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                // FileShare.Read lets other readers open the package at the same time.
                this.inputStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                // The reader stays open for the object's lifetime, because the sections read
                // lazily through it and GetDataBlock seeks on it.
                this.reader = new BinaryReader(this.inputStream, Encoding.ASCII);

                try
                {
                    ASCIIEncoding ascii = new ASCIIEncoding();

                    // Loop through the byte array appropriately until every identifier is found.
                    while (!(this.reader.PeekChar() == -1))
                    {
                        // Read the Identifier of the next Header/Section
                        byte[] identifierBytes = this.reader.ReadBytes(4);
                        // Identifiers are upper-cased, so section names match regardless of case.
                        string identifierName = ascii.GetString(identifierBytes).ToUpperInvariant();
                        // Rewinds the 4 identifier bytes so each section constructor reads its own
                        // full header. The loop relies on each constructor leaving the stream at
                        // the next section, otherwise it would not advance.
                        this.reader.BaseStream.Seek(-4, SeekOrigin.Current);

                        switch (identifierName)
                        {
                            // DIFFERENTIAL SFT HEADER
                            case "DSFT":
                                this.dsft = new DifferentialSftHeader(this.reader);
                                break;

                            // Version Table
                            case "SMFF":
                                this.smff = new SmffHeader(this.reader);
                                break;

                            // Properties
                            case "PROP":
                                this.prop = new PropertiesHeader(this.reader);
                                break;

                            // Index
                            case "INDX":
                                this.indx = new IndexHeader(this.reader);
                                break;

                            case "CIDX":
                                // Needs the compression type from PROP, so PROP must come before
                                // CIDX in the file. Otherwise prop is null and the catch below
                                // disposes the reader and rethrows.
                                this.cidx = new CompressedIndexHeader(this.reader, this.prop.CompressionType);
                                break;

                            // Block Map
                            case "BMAP":
                                this.bmap = new BlockMapHeader(this.reader);
                                break;

                            // Content Description
                            case "CONT":
                                this.cont = new ContentHeader(this.reader);
                                break;

                            // Data
                            // Do not parse, too big, but store the location of where it starts.
                            case "DATA":
                                // Stores the position of the DATA identifier itself, so
                                // GetDataBlock offsets count from there. Jumping to the end stops
                                // the loop, and any section after DATA is not parsed.
                                this.dataSectionStart = this.reader.BaseStream.Position;
                                this.reader.BaseStream.Seek(0, SeekOrigin.End);
                                break;

                            default:
                                // Any unrecognized identifier aborts construction.
                                throw new InvalidOperationException(string.Format("Unknown section identifier \"{0}\" in {1}.", identifierName, filePath));
                        }
                    }
                }
                catch
                {
                    // A failed construction closes the file before rethrowing, since the caller
                    // never receives an object to dispose.
                    this.Dispose();
                    throw;
                }
            }
            else
            {
                throw new FileNotFoundException("The specified file could not be found.", filePath);
            }
        }

        /// <summary>
        /// Deallocates the input stream.
        /// </summary>
        public void Dispose()
        {
            this.reader.Close();
            this.inputStream.Close();
            this.inputStream.Dispose();
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the smff metadata.
        /// </summary>
        public SmffHeader Smff
        {
            get
            {
                return this.smff;
            }
        }

        /// <summary>
        /// Gets the differential SFT header, or null when the package has none.
        /// </summary>
        public DifferentialSftHeader DifferentialSft
        {
            get
            {
                return this.dsft;
            }
        }

        /// <summary>
        /// Gets the properties for the package.
        /// </summary>
        public PropertiesHeader Properties
        {
            get
            {
                return this.prop;
            }
        }

        /// <summary>
        /// Gets the index map entries.
        /// </summary>
        public IndexHeader Index
        {
            get
            {
                return this.indx;
            }
        }

        /// <summary>
        /// Gets the compressed index map entries
        /// </summary>
        public CompressedIndexHeader CompressedIndex
        {
            get
            {
                return this.cidx;
            }
        }

        /// <summary>
        /// Gets the block map.
        /// </summary>
        public BlockMapHeader BlockMap
        {
            get
            {
                return this.bmap;
            }
        }

        /// <summary>
        /// Gets the content information.
        /// </summary>
        public ContentHeader ContentDescription
        {
            get
            {
                return this.cont;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Returns the data block from the SFT file for the specified byte offset.
        /// </summary>
        /// <param name="offset">Offset to seek to from the beginning of the data section.</param>
        /// <returns>Data block at the specified offset.</returns>
        public DataBlock GetDataBlock(int offset)
        {
            // Block offsets are relative to the DATA section start. For example, a start of 1000
            // and an offset of 64 read the block at 1064.
            this.reader.BaseStream.Seek(this.dataSectionStart, SeekOrigin.Begin);
            this.reader.BaseStream.Seek(offset, SeekOrigin.Current);
            return new DataBlock(this.reader);
        }

        /// <summary>
        /// Pulls the specified file from the package and saves it out to the path location specified.
        /// </summary>
        /// <param name="entry">Directory map entry designating which file/folder to pull.</param>
        /// <param name="path">Path to save the directory entry to.</param>
        public void ExportDirectoryEntry(DirectoryMapEntry entry, string path)
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps others from
            // opening it while it is being written.
            FileStream toWriteTo = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
            BinaryWriter writer = new BinaryWriter(toWriteTo);
            try
            {
                BlockMapEntry blockMap = this.bmap.GetBlockMapEntry(entry);

                // With no block map entry, the output is left as an empty file.
                if (blockMap != null)
                {
                    // Blocks are written in the order of the Offsets array, each decompressed with
                    // the package-wide compression type.
                    for (int index = 0; index < blockMap.Offsets.Length; index++)
                    {
                        DataBlock tempBlock = this.GetDataBlock(blockMap.Offsets[index]);
                        tempBlock.WriteBytesToFile(writer, this.prop.CompressionType);
                    }
                }
            }
            finally
            {
                // Closes the output even when a block read fails, which leaves a partially written
                // file.
                writer.Close();
                toWriteTo.Close();
            }
        }
        #endregion
    }
}
