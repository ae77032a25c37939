using System;
using System.Collections.ObjectModel;

namespace PelraVio.AppV
{
    /// <summary>
    /// Represents the root directory in a virtual file system.
    /// </summary>
    /// <remarks>
    /// Blocks of storage in the packages virtual hard drive are arranged to be sized so that blocks can 
    /// be locked & unlocked from memory at run-time - so App-V keeps the entries in an entry block at the end of the file. 
    /// Each entry in the directory map has an index that is associated with a storage block. 
    /// 
    /// Prior to the release of App-V 4.2, the directory index had a one-to-one association with the 
    /// block storage index. This allowed sequential indexes to be used to access both the storage blocks, 
    /// and the entries in the directory. 
    /// </remarks>
    public class DirectoryMapEntryCollection: KeyedCollection<Guid,DirectoryMapEntry>
    {
        /// <summary>
        /// The guid assigned to a parent id for the root entry. 
        /// </summary>
        private Guid RootDirectoryEntryParentGuid = new Guid("FFFFFFFF-FFFF-FFFF-FFFF-FFFFFFFFFFFF");

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectoryMapEntryCollection"/> class.
        /// </summary>
        internal DirectoryMapEntryCollection():base()
        {

        }

        /// <summary>
        /// Returns the root entry in the collection. 
        /// </summary>
        /// <returns>The root entry if one exists; 
        /// <see langword="null"/> otherwise.</returns>
        public DirectoryMapEntry FindRootEntry()
        {
            // Linear scan that returns the first entry whose parent is the all-FF guid, or null
            // when none matches or the collection is empty.
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ParentID == RootDirectoryEntryParentGuid)
                {
                    return this[i];
                }
            }
            return null;
        }
        /// <summary>
        /// Finds the child entries for a directory map entry
        /// </summary>
        /// <param name="parentItemGuid">The guid to look for in the parent item guide field.</param>
        /// <returns>A collection with items whose parentID matches the parent item guid.</returns>
        public DirectoryMapEntryCollection FindChildItems(Guid parentItemGuid)
        {
            // The result is keyed by ID, as this collection is, so Add cannot meet a duplicate key
            // here.
            DirectoryMapEntryCollection collection = new DirectoryMapEntryCollection();
            for (int i = 0; i < Count; i++)
            {
                if (this[i].ParentID == parentItemGuid)
                {
                    collection.Add(this[i]);
                }
            }
            return collection;
        }
        /// <summary>
        /// Sorts a directory entry map collection such that folders appear before files, and items are in alphabetical order.
        /// </summary>
        public void Sort()
        {
            // There currently is no need to make this recursive; soapvsr sorts the items in the directory map
            // before they are written to the file.
            BubbleSort();
        }
        /// <summary>
        /// Gets the key for item.
        /// </summary>
        /// <param name="item">The item.</param>
        protected override Guid GetKeyForItem(DirectoryMapEntry item)
        {
            // Entries are keyed by ID, so adding a second entry with an existing ID throws
            // ArgumentException.
            return item.ID;
        }
        /// <summary>
        /// Sorts a <see cref="DirectoryMapEntryCollection"/> using a bubble sort algorithm. 
        /// </summary>
        private void BubbleSort()
        {
            // Each outer pass bubbles the largest remaining entry up to index i. Directories rank
            // before files, and entries of the same type are ordered by name.
            for (int i = this.Count - 1; i >= 0; i--)
            {
                for (int j = 1; j <= i; j++)
                {
                    if (this[j - 1].EntryType != this[j].EntryType)
                    {
                        // Only a file followed by a directory is swapped; a directory before a
                        // file is already in order.
                        if (this[j].EntryType == EntryType.DirectoryEntry)
                        {
                            SwapEntries(j - 1, j);
                        }
                    }
                    else
                    {
                        // Ignores case and uses the current culture, so "b.txt" and "B.TXT" stay
                        // in their existing order.
                        if (string.Compare(this[j - 1].LongFileName, this[j].LongFileName, true) > 0)
                        {
                            SwapEntries(j - 1, j);
                        }
                    }
                }
            }

        }
        /// <summary>
        /// Swaps two entries in a <see cref="DirectoryMapEntryCollection"/>.
        /// </summary>
        /// <param name="left">The index of the left-hand entry in the collection.</param>
        /// <param name="right">The index of the right-hand entry in the collection.</param>
        private void SwapEntries(int left, int right)
        {
            DirectoryMapEntry dirEntryLeft = this[left];
            DirectoryMapEntry dirEntryRight = this[right];
            // The higher index is removed first so that the lower index still points at the left
            // entry.
            RemoveAt(right);
            RemoveAt(left);  // this is the left, need to get rid of it, then put it items back
            // Both entries are removed before reinsertion because the keyed lookup would reject
            // re-adding an ID that is still present.
            InsertItem(left, dirEntryRight);
            InsertItem(right, dirEntryLeft);
        }
    }
}
