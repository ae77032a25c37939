using System;
using System.IO;
using System.Collections.ObjectModel;

namespace PelraVio.AppV
{
    /// <summary>
    ///     Represents the Storage Tables in the '.cds' file
    /// </summary>
    public class StorageBlockInfoTable : KeyedCollection<uint, StorageBlockInfo>
    {
        /// <summary>
        ///     Represents the Storage Block Table
        /// </summary>
        /// <param name="fileReader">The reader for the '.cfs' file</param>
        public StorageBlockInfoTable(BinaryReader fileReader)
            : base()
        {
           // read the file
           this.ReadContainer(fileReader);
        }

        /// <summary>
        ///     Return the allocation index as the key
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        protected override uint GetKeyForItem(StorageBlockInfo item)
        {
            return item.AllocationIndex;
        }


        /// <summary>
        ///     Processes the stream
        /// </summary>
        /// <param name="fileReader"></param>
        protected void ReadContainer(BinaryReader fileReader)
        {
            // Reads 8-byte pairs (index, count) until a terminator pair. With no terminator, the
            // read past the end of the stream throws EndOfStreamException.
            while (true)
            {
                UInt32 allocationIndex = fileReader.ReadUInt32();
                UInt32 blockCount = fileReader.ReadUInt32();

                // A (0, 0) pair ends the table.
                if (allocationIndex == 0 && blockCount == 0)
                {
                    // break when we hit the empty marker
                    break;
                }
                else if (allocationIndex == UInt32.MaxValue)
                {
                    // An index of UInt32.MaxValue ends the table only when its count is 0. With
                    // any other count the pair is skipped and reading goes on.
                    if (blockCount == 0)
                    {
                        // break when we hit the end marker
                        break;
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    // skip duplicates
                    if (this.Contains(allocationIndex))
                    {
                        // The first entry for an index wins. Add would throw ArgumentException on
                        // a repeated key, because the index is the collection key.
                        continue;
                    }

                    this.Add(new StorageBlockInfo(allocationIndex, blockCount));
                }
            }
        }
    }
}
