/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// 5.11.1.5 MEDIAN
    /// </summary>
    public sealed class Median
    {
        private Median ()
        {
        }

        #region Function MEDIAN
        /// <summary>
        /// Entry point of MEDIAN Function
        /// </summary>
        /// <param name="zaili"></param>
        /// <param name="zaIntrType"></param>
        /// <returns>None</returns>
        /*----------------------------------------------------------
         *		Median intrinsic function initialization
         *----------------------------------------------------------
         *
         *	DESCRIPTION:
         *	This routine is the entry of API 'JMP8MEDI' for LanreRo
         *	MEDIAN function and it initializes
         *	'intrinsics_info' structure to be used with
         *	following routines.
         *
         *	INPUT:
         *	zaIntrType		Type of intrinsic function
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
        public static void JMP8MEDI (ILI zaili, uint zaIntrType)
        {
            // Code 0x2 marks this as MEDIAN. The gather routines keep every element in a list only
            // for codes 2, 7 and 10.
            IntrinsicsInfo	intrinsics_info = new IntrinsicsInfo(0x2, zaIntrType);

            zaili.ILIRCBA.RCBW8FAA = intrinsics_info;
            intrinsics_info.intr_vX	= new fixbuf ();
        }

        /// <summary>
        /// Calculate 'Median Function' for d float
        /// </summary>
        /// <param name="zarcb">System Work Area</param>
        /// <returns>None</returns>
        internal static
            void JMP8MEFF (RCB zarcb)
        {
            double t;
            uint i, j, n;
            bool even;

            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zarcb.RCBW8FAA;
            // "even" is true when the count is odd, the reverse of what the name says; the
            // branches below rely on this inverted meaning.
            if ((intrinsics_info.intr_cnt % 2) == 0)
                even = false;
            else
                even = true;

            // Example: with 5 elements n is 2, the middle index. With 4 elements n is 2, and the
            // median is the average of all[1] and all[2].
            n = intrinsics_info.intr_cnt / 2;
            double[] all = new double[intrinsics_info.intr_cnt];
            i = 0;
            // The lists are prepended by each gather call, so the table order is not kept. That
            // does not matter because the data is sorted next.
            for (double_list t1 = intrinsics_info.intr_flk; t1 != null; t1 = t1.cdr)
            {
                for (j = 0; j < t1.car.Length; j++)
                {
                    all[i] = t1.car[j];
                    i++;
                }
            }

            /* sort */
            for (i = 0; i <= n; i++)
                for (j = 0; j < (intrinsics_info.intr_cnt - 1) - i; j++)
                {
                    if (all[j] > all[j + 1])
                    {
                        t = all[j];
                        all[j] = all[j + 1];
                        all[j + 1] = t;
                    }
                }

            if (even) /* odd elements */
                intrinsics_info.intr_vF = all[n];
            else
                /* even elements */
                intrinsics_info.intr_vF = (all[n - 1] + all[n]) / 2;

            all = null;
            // The collected list is released after the result is taken.
            intrinsics_info.intr_flk = null;
        }

        /// <summary>
        /// Calculate 'Median Function' for d fixbuf
        /// </summary>
        /// <param name= "zarcb" >System Work Area</param>
        /// <returns>None</returns>
        internal static
            void JMP8MEFX (RCB zarcb)
        {
            fixbuf	t;
            uint	i, j, n;
            Boolean	even;

            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zarcb.RCBW8FAA;
            if ((intrinsics_info.intr_cnt % 2) == 0)
                even = false;
            else
                even = true;

            n = intrinsics_info.intr_cnt / 2;
            fixbuf[] all = new fixbuf[intrinsics_info.intr_cnt];
            i	= 0;
            for (fixbuf_list t1 = intrinsics_info.intr_xlk; t1 != null; t1 = t1.cdr)
            {
                for (j = 0; j < t1.car.Length; j++)
                {
                    all[i] = t1.car[j];
                    i++;
                }
            }

            /* sort */
            for (i = 0; i <= n; i++)
                for (j = 0; j < (intrinsics_info.intr_cnt - 1) - i; j++)
                {
                    // A swap happens only when JMP8CMPX returns 1, meaning all[j] is the greater
                    // value.
                    if (FixedPoint.JMP8CMPX (zarcb, all[j], all[j + 1]) == 1)
                    {
                        t = all[j];
                        all[j] = all[j + 1];
                        all[j + 1] = t;
                    }
                }

            if (even == true) /* odd elements */
                intrinsics_info.intr_vX	= all[n];
            else /* even elements */
            {
                // The sum is scaled by the fixbuf holding 5 with scale -1, which is 0.5. Example:
                // elements 3 and 4 sum to 7, and 7 × 0.5 gives 3.5.
                FixedPoint.JMP8ADDX (zarcb, all[n - 1], all[n], intrinsics_info.intr_vX);
                t		= new fixbuf ();
                t.b [0] = (uint)5;
                t.scl	= (int)-1;
                FixedPoint.JMP8MULX (zarcb, intrinsics_info.intr_vX, t, intrinsics_info.intr_vX);
            }
            all = null;
            intrinsics_info.intr_xlk	= null;
        }
        #endregion Function MEDIAN
    }
}
