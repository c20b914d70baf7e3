/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using           System;
using           Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// 5.11.3 RANGE
    /// </summary>
    public sealed class Range
    {
        private Range ()
        {
        }

        #region Entry

        /// <summary>
        /// JMP8RNGI
        /// </summary>
        /// <param name="zaili"></param>
        /// <param name = "zaIntrType">zaIntrType</param>
        /// <returns>None</returns>
        /*----------------------------------------------------------------
         *	Range
         *----------------------------------------------------------------
         *
         *	DESCRIPTION:
         *	This routine is the entry of LanreRo RANGE function
         */
        public static void JMP8RNGI (ILI zaili, uint zaIntrType)
        {
            // Code 0x8 marks this as RANGE. No intr_vX is allocated and no element list is kept,
            // so only per-element accumulation through JMP8PACX or JMP8PACF applies.
            IntrinsicsInfo intrinsics_info = new IntrinsicsInfo(0x8, zaIntrType);
            zaili.ILIRCBA.RCBW8FAA = intrinsics_info;
        }
        #endregion Entry
    }
}
