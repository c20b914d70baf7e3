/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using           System;
using           Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// 5.11.7 MIDRANGE function
    /// </summary>
    public sealed class Midrange
    {
        private Midrange ()
        {
        }

        #region Function MIDRANGE

        /// <summary>
        /// Entry point of MIDRANGE Function
        /// </summary>
        /// <param name="zaili"></param>
        /// <param name="zaIntrType"></param>
        /// <returns></returns>
        /*----------------------------------------------------------
         *	Minimum/Maximum Function initialization
         *----------------------------------------------------------
	     *
         *	DESCRIPTION:
         *	This routine is the entry of API 'JMP8MDRI' for LanreRo
         *	MIDRANGE function (MIN/MAX) and it initializes
         *	'intrinsics_info' structure to be used with
         *	following routines.
         *
         *	INPUT:
         *	zaIntrType		Type of intrinsic function
         *							MIN 2
         *							MAX 3
         *
         *	GLOBALS EXPLICITLY ASSIGNED:
         *	intrinsics_info
         *		->intr_vX
         *		->intr_fln
         *		->intr_vF
         *		->intr_xln
         *		->intr_cnt
         *		->intr_flk
         *		->intr_pas
         *		->intr_int
         *		->intr_typ
         *		->sterm
         */
        public static void JMP8MDRI(ILI zaili, uint zaIntrType)
        {
            // Code 0x3 marks this as MIDRANGE in intr_int. No intr_vX is allocated here, unlike
            // MEAN or SUM.
            IntrinsicsInfo intrinsics_info = new IntrinsicsInfo(0x3, zaIntrType);
            // Every later gather and end routine reads its state from RCBW8FAA, so this replaces
            // any state left by an earlier call.
            zaili.ILIRCBA.RCBW8FAA = intrinsics_info;
        }

        #endregion Function MIDRANGE
    }
}
