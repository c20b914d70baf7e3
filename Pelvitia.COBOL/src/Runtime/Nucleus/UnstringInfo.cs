using System;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
    /// <summary>
    /// COBOL UNSTRING information
    /// </summary>
    public sealed class UnstringInfo
    {
        /// <summary>
        /// Receiving item descriptor for the UNSTRING counterpart, with the same layout as
        /// StringInfo: a data area, an array number, a count of base items, and the item list rows
        /// describing each field.
        /// </summary>
        internal COBOLData UnstringData;
        internal int ArrayNumber;
        internal int BaseItemNumber;
        internal int[,] Csvitmlref;

        /// <summary>
        /// Set UNSTRING info
        /// <para>
        /// Use when COBOLDATA_JMP2UNSTRN.
        /// </para>
        /// </summary>
        /// <param name="zaunstdata">Data address</param>
        /// <param name="zaarraynum">Array number</param>
        /// <param name="zaitemnum">Base item number</param>
        /// <param name="zaitmlref">UNSTRING item list</param>
        public UnstringInfo(COBOLData zaunstdata, int zaarraynum, int zaitemnum, int[,] zaitmlref)
        {
            UnstringData = zaunstdata;
            ArrayNumber = zaarraynum;
            BaseItemNumber = zaitemnum;
            Csvitmlref = zaitmlref;
        }
    }
}
