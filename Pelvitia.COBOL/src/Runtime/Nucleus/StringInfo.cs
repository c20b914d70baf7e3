using System;

namespace Pelvitia.COBOL.Runtime.Nucleus
{
    /// <summary>
    /// COBOL STRING info
    /// </summary>
    public sealed class StringInfo
    {
        /// <summary>
        /// Send item descriptor for the CSV STRING routine. JMP2STRN reads BaseItemNumber rows of
        /// Csvitmlref, each holding flags, decimal digits, offset and length, relative to
        /// StringData.
        /// </summary>
        internal COBOLData StringData;
        internal int ArrayNumber;
        internal int BaseItemNumber;
        internal int[,] Csvitmlref;

        /// <summary>
        /// Set STRING info
        /// <para>
        /// Use when COBOLDATA_JMP2STRN.
        /// </para>
        /// </summary>
        /// <param name="zastdata">Data address</param>
        /// <param name="zaarraynum">Array number</param>
        /// <param name="zaitemnum">Base item number</param>
        /// <param name="zaitmlref">STRING item list</param>
        public StringInfo(COBOLData zastdata, int zaarraynum, int zaitemnum, int[,] zaitmlref)
        {
            StringData = zastdata;
            ArrayNumber = zaarraynum;
            BaseItemNumber = zaitemnum;
            Csvitmlref = zaitmlref;
        }
    }
}
