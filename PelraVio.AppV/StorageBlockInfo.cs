using System;

namespace PelraVio.AppV
{
    /// <summary>
    /// Provides access to storage blocks in a virtual file system.
    /// </summary>
    /// <remarks>
    /// Represents the virtual file system blocks in an App-V package. 
    /// 
    /// These blocks can be locked in & unlocked from memory at run time. 
    /// </remarks>
    public struct StorageBlockInfo
    {
        /// <summary>
        /// This is a mutable struct, so setting a property on a copy leaves the table's entry
        /// unchanged.
        /// </summary>
        private uint allocationIndex;
        private uint blockCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageBlockInfo"/> structure.
        /// </summary>
        /// <param name="allocationIndex">Index of the allocation.</param>
        /// <param name="blockCount">The block count.</param>
        public StorageBlockInfo(uint allocationIndex,uint blockCount)
        {
            this.allocationIndex = allocationIndex;
            this.blockCount = blockCount;
        }

        /// <summary>
        /// Gets or sets the index of the allocation.
        /// </summary>
        /// <value>The index of the allocation.</value>
        public uint AllocationIndex
        {
            get { return allocationIndex; }
            set { allocationIndex = value; }
        }

        /// <summary>
        /// Gets or sets the block count.
        /// </summary>
        /// <value>The block count.</value>
        public uint BlockCount
        {
            get { return blockCount; }
            set { blockCount = value; }
        }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        /// <param name="containerSize">Size of the container.</param>
        /// <param name="storageBlockSize">Size of the storage block.</param>
        public long GetOffset(uint containerSize, uint storageBlockSize) 
        {
            // Both values zero marks an unused entry. The -1 sentinel tells callers to skip it. An
            // entry with index 0 but a nonzero count still maps to an offset.
            if (blockCount == 0 && allocationIndex == 0)
                return -1;
            
            // Computed in long, so large uint inputs cannot overflow. Example: containerSize 4,
            // storageBlockSize 8192, allocationIndex 3 gives 16×4 + 3×8192 = 24640. blockCount
            // does not affect the offset.
            return 16L * containerSize + (long)allocationIndex * storageBlockSize;
        }
        /// <summary>
        /// Returns a <see cref="System.String"></see> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"></see> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return string.Format("alloc index: {0}, block count: {1}",allocationIndex, blockCount);
        }
    }
}
