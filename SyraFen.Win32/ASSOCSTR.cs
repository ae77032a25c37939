/*
 * Names the kinds of association strings the Shlwapi query can return, such as the friendly
 * document name looked up for extensions.
 */
namespace SyraFen.Win32
{
    public enum ASSOCSTR
    {
        /// <summary>
        /// Later members count up from 1 in order, so inserting or reordering any member shifts the
        /// numbers the native call receives.
        /// </summary>
        COMMAND = 1,
        EXECUTABLE,
        FRIENDLYDOCNAME,
        FRIENDLYAPPNAME,
        NOOPEN,
        SHELLNEWVALUE,
        DDECOMMAND,
        DDEIFEXEC,
        DDEAPPLICATION,
        DDETOPIC,
        INFOTIP,
        QUICKTIP,
        TILEINFO,
        CONTENTTYPE,
        DEFAULTICON,
        SHELLEXTENSION,
        DROPTARGET,
        DELEGATEEXECUTE,
        MAX
    }
}
