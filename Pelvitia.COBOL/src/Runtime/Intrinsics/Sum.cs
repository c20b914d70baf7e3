/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using           System;
using           Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// 5.11.6 SUM
    /// </summary>
    public sealed class Sum
    {
        private Sum ()
        {
        }

        #region Entry

        /// <summary>
        /// JMP8SUMI
        /// </summary>
        /// <param name="zaili"></param>
        /// <param name = "zaIntrType">zaIntrType</param>
        /// <returns>None</returns>
        /*----------------------------------------------------------------
         *    SUM Intrinsic Function Initial Processing
         *----------------------------------------------------------------
         *
         *	DESCRIPTION:
         *
         *	This routine is an entry of API named JMP8SUMI. Initial
         *	processing for LanreRo Sum(SUM) function is performed here.
         *
         *	INPUT:
         *       Intrinsics Type
         *
         *	OUTPUT:
         *       to intrinsics_info structure
         *
         */
        public static void JMP8SUMI (ILI zaili, uint zaIntrType)
        {
            // Code 0x9 marks this as SUM. intr_vX is allocated fresh so the running fixed-point
            // total starts from zero.
            IntrinsicsInfo intrinsics_info = new IntrinsicsInfo(0x9, zaIntrType);
            zaili.ILIRCBA.RCBW8FAA = intrinsics_info;
            // This must follow the store into RCBW8FAA only because the object is shared;
            // allocating it earlier would behave the same way.
            intrinsics_info.intr_vX 	= new fixbuf ();
        }
        #endregion Entry
    }
}
