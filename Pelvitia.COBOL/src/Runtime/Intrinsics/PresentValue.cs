/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// 5.11.8 PRESENT-VALUE function
    /// </summary>
    public sealed class PresentValue
    {
        /// <summary>
        /// This class holds only static entry points.
        /// </summary>
        private PresentValue ()
        {
        }

        #region Function PRESENT-VALUE
        /// <summary>
        /// Entry point of PRESENT-VALUE Function
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaintl">Intrinsics Function Type</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <returns>None</returns>
        /*----------------------------------------------------------
         *		Present Value Intrinsic function(INTERNAL)
         *----------------------------------------------------------
	 *
         *	DESCRIPTION:
         *	Calculate Present Value with Binary/Packed decimal.
         *
         *
         *	INPUT:
         *	zarcb	RCB Pointer
         *	zaintl	Intrinsic Type
         *	zaArg1	Argument Area
         *	zaArg1Len	Digit Number
         *	zaArg1Scale	Scale Number
         */
        public static void JMP8PVIB(ILI zaili, uint zaintl,
            COBOLData zaArg1, int zaArg1Len, int zaArg1Scale)
        {
            double d;
            fixbuf t1	= new fixbuf();

            // The scale is negated before being passed to JMP8BTOX. Example: a scale of 2 becomes
            // -2, so 150 is read as 1.50.
            int scale	= -zaArg1Scale;
            // Code 0x7 marks this as PRESENT-VALUE. The gather routines skip every table when
            // intr_err is 0.
            IntrinsicsInfo intrinsics_info = new IntrinsicsInfo(0x7, zaintl);
            zaili.ILIRCBA.RCBW8FAA = intrinsics_info;
            intrinsics_info.intr_vX = new fixbuf();

            TypeConvert.JMP8BTOX (zaili.ILIRCBA, zaArg1, zaArg1Len, scale, t1);

            // The rate is stored as the discount factor 1/(1+d). Example: d = 0.25 gives 0.8.
            if (intrinsics_info.intr_typ == 1)	/* Floating point */
            {
                TypeConvert.JMP8XTOF (zaili.ILIRCBA, t1, out d); /* d = (double) t1 */
                // A rate of -1 or below makes 1+d zero or negative. intr_err is set to 0 so that
                // the gather routines ignore all the data that follows.
                if (d <= -1.0)
                {
                    intrinsics_info.intr_err = 0;
                    return;
                }
                intrinsics_info.intr_err = 1;
                intrinsics_info.intr_vF = 1.0 / (d+1.0);
            }
            else				/* Fixed point */
            {
                JMP8CPTX (zaili.ILIRCBA, t1);
            }
        }

        /// <summary>
        /// Call PRESENT-VALUE Function with zaArg1 as USAGE type of the table handing is BINARY SHORT.
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaintl">Intrinsics Function Type</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <returns>None</returns>
        /// <!--
        /// ((DEFINE_INT_FUNC_MACRO
        ///   (NAME B_PRESENTVALUE)
        ///   (TYPE ARG_BINARY_2)))
        /// -->
        public static void JMP8PVIB(ILI zaili, uint zaintl,
            ref short zaArg1, int zaArg1Len, int zaArg1Scale)
        {
            // The binary overloads wrap the value and route it to the COBOLData form, so all
            // integer widths share one path.
            COBOLData	cobol_data = CreateCOBOLData.Argument (zaArg1);
            JMP8PVIB (zaili, zaintl, cobol_data, zaArg1Len, zaArg1Scale);
        }

        /// <summary>
        /// Call PRESENT-VALUE Function with zaArg1 as USAGE type of the table handing is BINARY.
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaintl">Intrinsics Function Type</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <returns>None</returns>
        /// <!--
        /// ((DEFINE_INT_FUNC_MACRO
        ///   (NAME J_PRESENTVALUE)
        ///   (TYPE ARG_BINARY_4)))
        /// -->
        public static void JMP8PVIB(ILI zaili, uint zaintl,
            ref int zaArg1, int zaArg1Len, int zaArg1Scale)
        {
            COBOLData	cobol_data = CreateCOBOLData.Argument (zaArg1);
            JMP8PVIB (zaili, zaintl, cobol_data, zaArg1Len, zaArg1Scale);
        }

        /// <summary>
        /// Call PRESENT-VALUE Function with zaArg1 as USAGE type of the table handing is BINARY LONG.
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaintl">Intrinsics Function Type</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <returns>None</returns>
        /// <!--
        /// ((DEFINE_INT_FUNC_MACRO
        ///   (NAME N_PRESENTVALUE)
        ///   (TYPE ARG_BINARY_8)))
        /// -->
        public static void JMP8PVIB(ILI zaili, uint zaintl,
            ref long zaArg1, int zaArg1Len, int zaArg1Scale)
        {
            COBOLData	cobol_data = CreateCOBOLData.Argument (zaArg1);
            JMP8PVIB (zaili, zaintl, cobol_data, zaArg1Len, zaArg1Scale);
        }

        /// <summary>
        /// Present Value Intrinsic function(FLOAT)
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zasitl">Intrinsics Function Type</param>
        /// <param name="zaArg1">Argument</param>
        /// <returns>None</returns>
        /*----------------------------------------------------------
         *		Present Value Intrinsic function(FLOAT)
         *----------------------------------------------------------
         *
         *	DESCRIPTION:
         *	Calculate Present Value with float.
         *
         *
         *	INPUT:
         *	zarcb	RCB Pointer
         *	zasitl	Intrinsic Type
         *	zaArg1	Argument Area
         */
        public static void JMP8PVIF (ILI zaili, uint zasitl, COBOLData zaArg1)
        {
            // The eight bytes at Offset are read in the host byte order.
            double	t = BitConverter.ToDouble (zaArg1.Block, zaArg1.Offset);
            JMP8PVIF (zaili, zasitl, ref t);
        }

        /// <summary>
        /// Call PRESENT-VALUE Function with zaArg1 as a double value
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaintl">Intrinsics Function Type</param>
        /// <param name="zaArg1">Argument</param>
        /// <returns>None</returns>
        public static void JMP8PVIF (ILI zaili, uint zaintl, ref double zaArg1)
        {
            fixbuf t1	= new fixbuf ();

            IntrinsicsInfo intrinsics_info = new IntrinsicsInfo(0x7, zaintl);
            intrinsics_info.intr_vX = new fixbuf ();
            // The info is stored before the branch, so the PASx routines find it even when the
            // rate is rejected.
            zaili.ILIRCBA.RCBW8FAA = intrinsics_info;
            if (intrinsics_info.intr_typ == 1)
            {
                if (zaArg1 <= -1.0)
                {
                    intrinsics_info.intr_err = 0;
                    return;
                }
                intrinsics_info.intr_err = 1;
                intrinsics_info.intr_vF = 1.0 / (zaArg1+1.0);
            }
            else
            {
                TypeConvert.JMP8FTOX (zaili.ILIRCBA, zaArg1, t1);
                JMP8CPTX (zaili.ILIRCBA, t1);
            }
        }

        /// <summary>
        /// Calculate Fixed point value
        /// </summary>
        /// <param name="zarcb">RCB</param>
        /// <param name="x">x</param>
        /// <returns>None</returns>
        /*----------------------------------------------
         *	Performs Present Value intrinsic function
         *----------------------------------------------
         *
         *	DESCRIPTION:
         *
         *	Computes 1 / (x + 1) in fixed point and stores it
         *	as the rate of PRESENT-VALUE.
         *
	 *	INPUT:
         *	zarcb	RCB Pointer
         *	x	Fixed point data
         */
        private static
            void JMP8CPTX (RCB zarcb, fixbuf x)
        {
            fixbuf	t1, t2;
            int	i;
            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zarcb.RCBW8FAA;
            t1	= new fixbuf ();
            // t1 holds the constant 1. It is used both for computing x+1 and as the numerator of
            // the division.
            t1.b [0] = (uint)1;

            t2  = new fixbuf ();
            FixedPoint.JMP8ADDX (zarcb, x, t1, t2);

            // A result with all 12 words equal to zero means x = -1, so the division is refused.
            for (i = 0; i < 12; i++)
            {
                if (t2.b [i] != 0)
                    break;
            }
            if (i >= 12)
            {
                intrinsics_info.intr_err = 0;
                return;
            }

            // The top bit of word 11 is taken as the sign. A negative x+1, meaning x below -1, is
            // rejected the same way as the float path.
            if ((t2.b [11] & 0x8000) != 0)
            {
                intrinsics_info.intr_err = 0;
                return;
            }
            intrinsics_info.intr_err = 1;
            FixedPoint.JMP8DIVX (zarcb, t1, t2, intrinsics_info.intr_vX);
        }

        /// <summary>
        /// PRESENT-VALUE function (float) end_calc.
        /// </summary>
        /// <param name="zarcb">RCB</param>
        /// <returns>None</returns>
        /*----------------------------------------------------------
         *				End PRESENT-VALUE function/float
         *----------------------------------------------------------
         *
         *	DESCRIPTION:
         *	Ends calculation of PRESENT-VALUE with float input and creates the result
         *	as d float in its argument.
         *
         *	INPUT:
         *	zarcb	RCB Pointer
         *
         */
        internal static
            void JMP8PVFF (RCB zarcb)
        {
            // PVFF and PVFX share the accumulation rule t = (t + a) × v, applied from the last
            // element back to the first, so the first element is discounted once and the last by
            // the highest power of v.
            double t;
            int i;
            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zarcb.RCBW8FAA;
            t = 0.0;
            double_list dl_p = intrinsics_info.intr_flk;
            // The lists are held newest first, so the most recently gathered table is processed
            // first, and each list is walked from its last element.
            while (dl_p != null)
            {
                for (i = dl_p.car.Length - 1; i >= 0; i--)
                {
                    t += dl_p.car[i];
                    t *= intrinsics_info.intr_vF;
                }
                dl_p = dl_p.cdr;
            }
            // The list is released and the result replaces the rate in intr_vF, so intr_vF means
            // the rate before this call and the total after it.
            intrinsics_info.intr_flk = null;
            intrinsics_info.intr_vF = t;
        }

        /// <summary>
        /// PRESENT-VALUE function (fixed point) end_calc.
        /// </summary>
        /// <param name="zarcb"></param>
        /// <returns>None</returns>
        /*----------------------------------------------------------
         *				End PRESENT-VALUE function/fixedpoint
         *----------------------------------------------------------
         *
         *	DESCRIPTION:
         *	Ends calculation of PRESENT-VALUE with fixed point input, and creates
         *	the result as a fixed point data in its argument.
         *
	 *	INPUT:
         *	zarcb	RCB Pointer
         */
        internal static
            void JMP8PVFX (RCB zarcb)
        {
            fixbuf t;
            int i;
            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zarcb.RCBW8FAA;
            t = new fixbuf ();
            fixbuf_list fl_p = intrinsics_info.intr_xlk;
            while (fl_p != null)
            {
                for (i = fl_p.car.Length - 1; i >= 0; i--)
                {
                    // Example: with v = 0.5 and elements 10 then 20, t becomes (0+20)×0.5 = 10,
                    // then (10+10)×0.5 = 10.
                    FixedPoint.JMP8ADDX (zarcb, t, fl_p.car [i], t);
                    FixedPoint.JMP8MULX (zarcb, t, intrinsics_info.intr_vX, t);
                }
                fl_p = fl_p.cdr;
            }
            intrinsics_info.intr_xlk = null;
            // The result overwrites the rate buffer.
            intrinsics_info.intr_vX = t;
        }

        /// <summary>
        /// Present Value Intrinsic function(INTERNAL)
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaintl">Intrinsics Function Type</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <returns>None</returns>
        /*----------------------------------------------------------
         *		Present Value Intrinsic function(INTERNAL)
         *----------------------------------------------------------
	 *
         *	DESCRIPTION:
         *	Calculate Present Value with Display.
         *
         *
         *	INPUT:
         *	zarcb	RCB Pointer
         *	zaintl	Intrinsic Type
         *	zaArg1	Argument Area
         *	zaArg1Len	Digit Number
         *	zaArg1Scale	Scale Number
         */
        public static void JMP8PVID(ILI zaili, uint zaintl,
            COBOLData zaArg1, int zaArg1Len, int zaArg1Scale)
        {
            fixbuf t1 = new fixbuf ();
            double d;
            int scale = -zaArg1Scale;

            IntrinsicsInfo intrinsics_info = new IntrinsicsInfo(0x7, zaintl);
            zaili.ILIRCBA.RCBW8FAA = intrinsics_info;
            intrinsics_info.intr_vX = new fixbuf ();

            // The display digits are converted straight to double. For the fixed path, that double
            // is converted back to fixbuf, so precision is limited to the precision of a double.
            TypeConvert.JMP8DTOF (zaili.ILIRCBA, zaArg1, zaArg1Len, scale, out d);

            if (intrinsics_info.intr_typ == 1)	/* Floating point */
            {
                if (d <= -1.0)
                {
                    intrinsics_info.intr_err = 0;
                    return;
                }
                intrinsics_info.intr_err = 1;
                intrinsics_info.intr_vF = 1.0 / (d+1.0);
            }
            else				/* Fixed point */
            {
                TypeConvert.JMP8FTOX (zaili.ILIRCBA, d, t1);
                JMP8CPTX (zaili.ILIRCBA, t1);
            }
        }
        #endregion Function PRESENT-VALUE
    }
}
