/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using           System;
using           Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// 5.11.1.4 MEAN
    /// </summary>
    public sealed class Mean
    {
        private Mean ()
        {
        }

        #region Function MEAN

        /// <summary>
        /// Entry point of MEAN Function
        /// </summary>
        /// <param name = "zaili"></param>
        /// <param name = "zaIntrType"></param>
        /// <returns>None</returns>
        /*----------------------------------------------------------
         *              Mean intrinsic function initialization
         *----------------------------------------------------------
         *
         *       DESCRIPTION:
         *       This routine is the entry of API 'JMP8MENI' for LanreRo
         *       MEAN function and it initializes
         *       'intrinsics_info' structure to be used with
         *       following routines.
         *
         *       INPUT:
         *       zaIntrType              Type of intrinsic function
         *
         *       GLOBALS EXPLICITLY ASSIGNED:
         *       intrinsics_info
         *               ->intr_vX
         *               ->intr_fln
         *               ->intr_vF
         *               ->intr_xln
         *               ->intr_cnt
         *               ->intr_flk
         *               ->intr_pas
         *               ->intr_int
         *               ->intr_typ
         *               ->sterm
         */
        public static void JMP8MENI (ILI zaili, uint zaIntrType)
        {
            // Code 0x1 marks this as MEAN.
            IntrinsicsInfo intrinsics_info = new IntrinsicsInfo(0x1, zaIntrType);
            zaili.ILIRCBA.RCBW8FAA = intrinsics_info;
            // intr_vX is allocated after the info is stored. Because the object is shared by
            // reference, later readers of RCBW8FAA still see the new buffer.
            intrinsics_info.intr_vX = new fixbuf();
        }

        #endregion Function MEAN
    }
}
