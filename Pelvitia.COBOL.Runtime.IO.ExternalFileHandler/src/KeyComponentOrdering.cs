using System;
namespace Pelvitia.COBOL.Runtime.IO.ExternalFileHandler
{
   /// <summary>
    /// ORDER flags for the key of an indexed file. These are coexistable.
    /// </summary>
    [Flags]
    public enum KeyComponentOrdering : byte
    {
        /// <summary>
        /// Duplicates are stored in storing order. Cannot specified flags of primary key.
        /// </summary>
        DuplicatesInOrder = 0x80,
        /// <summary>
        /// True when descending.
        /// </summary>
        Descending = 0x40,
    };
}
