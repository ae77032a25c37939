using System.IO;
using System.Collections.Generic;

namespace PelraVio.AppV
{
   /// <summary>
   /// Contains <see cref="VfsSourcePathEntry"/> entries in a section belonging to a machine-wide application
   /// configuration package and defines the source of the mappings defined in a machine-wide application
   /// configuration package.  It will be present in all machine-wide application configuration packages,
   /// and there will only be one instance of this structure per package.
   /// See <seealso cref="MachineFeatureBlockList"/>.
   /// </summary>
   internal class VfsSourcePathList
   {
      #region Members

      private List<VfsSourcePathEntry>        mappingList;

      #endregion Members

      #region Construction

      /// <summary>
      /// Initializes an instance of this class.
      /// </summary>
      /// <param name="dataStream">Stream containing the binary data.</param>
      public VfsSourcePathList(MemoryStream dataStream)
      {
         // An empty stream leaves this list empty rather than null.
         this.mappingList = new List<VfsSourcePathEntry>();

         // This consumes dataStream to its end and then closes it. Pass a stream holding only this
         // section, positioned at its start.
         this.ReadSection(dataStream);
      }

      #endregion Construction

      #region Properties

      /// <summary>
      /// Returns the list of <see cref="VfsSourcePathEntry"/> structures.
      /// </summary>
      public List<VfsSourcePathEntry> MappingList { get { return this.mappingList; } }

      #endregion Properties

      #region Methods

      /// <summary>
      /// Fills the structure with the data from a Registry blob file.
      /// </summary>
      /// <param name="dataStream">Stream positioned at the start of section.</param>
      private void ReadSection(MemoryStream dataStream)
      {
         BinaryReader  fileReader;
    
         // Open a binary reader.
         fileReader = new BinaryReader(dataStream);

         // Keep running until we have run through all data.
         while ( fileReader.BaseStream.Position != fileReader.BaseStream.Length )
         {
            // Entries read from the same stream, so fileReader.BaseStream.Position reflects what
            // they consumed. Each entry must advance at least one byte or this loop never ends.
            VfsSourcePathEntry entry = new VfsSourcePathEntry(dataStream);
            this.mappingList.Add(entry);
         }

         // Closing the reader also closes dataStream, so the caller cannot reuse it afterwards.
         fileReader.Close();
      }

      #endregion Methods
   }
}
