namespace PelraVio.AppV
{
    /// <summary>
    ///     Base class for the value in a registry entry
    /// </summary>
    public abstract class VirtualRegistryEntryValue
    {
        /// <summary>
        ///     The raw data for the value
        /// </summary>
        /// <remarks>
        ///     We don't know how to represent the entry data
        ///     yet (ASCII, Unicode, etc) so we delay by placing
        ///     it in a byte[].  We also don't know how to read 
        ///     "64-bit numbers" so there is also that.
        /// </remarks>
        private byte[] rawValue;

        /// <summary>
        ///     Constructor - just initializes the value
        /// </summary>
        /// <param name="rawData">Raw byte[] data to store</param>
        public VirtualRegistryEntryValue(byte[] rawData)
        {
            // The caller's array reference is stored without copying. Later changes to that array
            // show through RawValue, and null is stored as is.
            this.rawValue = rawData;
        }

        /// <summary>
        ///     Gets the value in raw form
        /// </summary>
        /// <remarks>
        ///     This is protected so it will get inherited but 
        ///     will also be assessible to the classes that inherit
        ///     from VirtualRegistryEntryValue
        /// </remarks>
        protected byte[] RawValue
        {
            get
            {
                // Subclasses receive this same array instance, not a copy.
                return rawValue;
            }
        }
    }
}
