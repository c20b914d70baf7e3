/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using           System;
using           Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// 5.11.8.2 VARIANCE
    /// </summary>
    public sealed class Variance
    {
        /// <summary>
        /// This class holds only static entry points.
        /// </summary>
        private Variance ()
        {
        }

        #region Function VARIANCE

        /// <summary>
        /// Calculate 'VARIANCE' for d float
        /// </summary>
        /// <param name="zarcb">System Work Area</param>
        /// <returns>None</returns>
        /*
         *	variance function (float/financial)
         * INPUT:
         *      intrinsics_info->intr_typ
         *      intrinsics_info->intr.vF
         * OUTPUT:
         *      intrinsics_info->intr.vF
         */
        internal static
            void JMP8VAFF (RCB zarcb)
        {
            double	t, xn;
            int	i;
            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zarcb.RCBW8FAA;
            // On entry intr_vF holds the running sum, and this step turns it into the mean. A
            // count of zero gives NaN.
            intrinsics_info.intr_vF /= intrinsics_info.intr_cnt;
            t = 0.0;
            /* compute summary of diff */
            for (double_list dl_p = intrinsics_info.intr_flk; dl_p != null; dl_p = dl_p.cdr)
            {
                /* intr_fln might not be always less than previous sub-list */
                for (i = 0; i < dl_p.car.Length; i++)
                {
                    // Variance is computed in two passes: the squared deviations from the mean are
                    // summed over the kept elements.
                    xn = dl_p.car [i] - intrinsics_info.intr_vF;
                    t += xn * xn;
                }
            }
            intrinsics_info.intr_flk = null;
            // Dividing by intr_cnt gives the population variance, not the sample variance.
            // Example: 2, 4 and 6 give a mean of 4 and (4+0+4)/3 ≈ 2.667.
            intrinsics_info.intr_vF = t / intrinsics_info.intr_cnt;
        }

        /// <summary>
        /// VARIANCE function (fixed point) end_calc.
        /// </summary>
        /// <param name="zarcb">RCB</param>
        /// <returns>None</returns>
        /*
         *	variance function (fixedpoint/financial)
         * INPUT:
         *      intrinsics_info->intr_vX
         *      intrinsics_info->intr_cnt
         *      intrinsics_info->intr_fln
         *      intrinsics_info->intr_flk
         * OUTPUT:
         *      intrinsics_info->intr_vX
         */
        internal static
            void JMP8VAFX (RCB zarcb)
        {
            fixbuf	t, cnt, xn;
            uint	i;
            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zarcb.RCBW8FAA;
            /* cnt = (fixbuf) intrinsics_info->intr_cnt */
            cnt = new fixbuf ();
            // The count is split into 16-bit words to build a fixbuf. This implies each word of b
            // holds 16 bits, so 70000 becomes 4464 and 1.
            cnt.b[0] = intrinsics_info.intr_cnt & 0xffff;
            cnt.b[1] = (intrinsics_info.intr_cnt >> 16);
            // Dividing in place turns the running sum in intr_vX into the mean before the
            // deviations are taken.
            FixedPoint.JMP8DIVX (zarcb, intrinsics_info.intr_vX, cnt, intrinsics_info.intr_vX);
            /* compute summary of diff */
            t = new fixbuf ();
            for (fixbuf_list fl_p = intrinsics_info.intr_xlk; fl_p != null; fl_p = fl_p.cdr)
            {
                for (i = 0; i < fl_p.car.Length; i++)
                {
                    // A fresh xn is created for each element because SUBX, MULX and ADDX write
                    // their results into the buffer they are given.
                    xn = new fixbuf ();
                    FixedPoint.JMP8SUBX (zarcb, fl_p.car [i], intrinsics_info.intr_vX, xn);
                    FixedPoint.JMP8MULX (zarcb, xn, xn, xn);
                    FixedPoint.JMP8ADDX (zarcb, t, xn, t);
                }
            }
            intrinsics_info.intr_xlk = null;
            // The final division writes into intr_vX, replacing the mean with the variance.
            FixedPoint.JMP8DIVX (zarcb, t, cnt, intrinsics_info.intr_vX);
        }

        /// <summary>
        /// Entry point of VARIANCE Function
        /// </summary>
        /// <param name="zaili"></param>
        /// <param name="zaIntrType"></param>
        /// <returns></returns>
        /*------------------------------------------------------------
         *	Variance initialization
         *------------------------------------------------------------
	 *
         *	DESCRIPTION:
         *	This routine is an entry of API 'JMP8VARI' for LanreRo
         * VARIANCE function (VARIANCE).
         *
         *	INPUT:
	         *	zaIntrType	Intrinsic Type
         *
         *	Globals:
         *	intrinsics_info
         *		->intr_vF
         *		->intr_flk
         *		->intr_fln
         *		->intr_vX
         *		->intr_xlk
         *		->intr_xln
         *		->intr_cnt
         *		->intr_typ
         *		->intr_int
         *		->intr_pas
         */
        public static void JMP8VARI(ILI zaili, uint zaIntrType)
        {
            // The value read here is overwritten on the next line, so any earlier state is
            // discarded.
            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zaili.ILIRCBA.RCBW8FAA;
            // Code 0xa (10) marks this as VARIANCE, which the gather routines treat as keeping
            // each element.
            intrinsics_info = new IntrinsicsInfo(0xa, zaIntrType);
            zaili.ILIRCBA.RCBW8FAA  = intrinsics_info;
            intrinsics_info.intr_vX = new fixbuf ();
        }
        #endregion Function VARIANCE
    }
}
