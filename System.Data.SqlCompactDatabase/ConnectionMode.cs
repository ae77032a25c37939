using System.ComponentModel;
using System.Data.SqlServerCe;

namespace System.Data.SqlCompactDatabase
{
    #region Enums

    /// <summary>
    /// Specifies the <see cref="SqlCeConnection" /> mode.
    /// </summary>
    enum ConnectionMode
    {
        /// <summary>
        /// ReadOnly is declared first, so it has value zero and is what an unset or default
        /// ConnectionMode holds.
        /// </summary>
        [DisplayName("Read Only")]
        ReadOnly,

        [DisplayName("Read Write")]
        ReadWrite,

        [DisplayName("Exclusive")]
        Exclusive,

        /// <summary>
        /// Each label spells out the spaced words that the identifier cannot contain.
        /// </summary>
        [DisplayName("Shared Read")]
        SharedRead
    }

    #endregion
}
