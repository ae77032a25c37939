namespace SyraFen.Win32
{
    /// <summary>
    /// Options to specify the flags values for the Shlwapi methods
    /// </summary>
    public enum ASSOCF
    {
        INIT_NOREMAPCLSID = 0x1,
        INIT_BYEXENAME = 0x2,
        /// <summary>
        /// Shares the value 0x2 with INIT_BYEXENAME, so both names mean one flag.
        /// </summary>
        OPEN_BYEXENAME = 0x2,
        INIT_DEFAULTTOSTAR = 0x4,
        INIT_DEFAULTTOFOLDER = 0x8,
        NOUSERSETTINGS = 0x10,
        NOTRUNCATE = 0x20,
        VERIFY = 0x40,
        REMAPRUNDLL = 0x80,
        NOFIXUPS = 0x100,
        IGNOREBASECLASS = 0x200,
        INIT_IGNOREUNKNOWN = 0x400
    }
}
