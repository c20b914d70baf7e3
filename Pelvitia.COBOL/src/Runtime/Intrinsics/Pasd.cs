/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// intrinsic PASD(A) parameter arguments is ANOD
    /// </summary>
    public sealed class Pasd
    {
        private Pasd ()
        {
        }

        /// <summary>
        /// MAX/MIN Element Intrinsic function (Display)
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Len">Digits</param>
        /// <param name="zaArg1Scale">Scale</param>
        /// <param name="zaArg1Nxt">Arg1Nxt</param>
        /// <param name="zaArg1Cnt">Arg1Cnt)</param>
        /// <returns>None</returns>
        /*
     * INPUT:
     *	zaArg1	Argument
     *	zaArg1Len	Digit number
     *	zaArg1Scale	Scale number
     *	zaArg1Nxt	Next Address
     *	zaArg1Cnt	Array Length
     * INPUT/OUTPUT:
     *	intrinsics_info
     *		intr_xln
     *		intr_flk
     *		intr_pas
     *		intr_int
     *		intr_typ
     */
        public static void JMP8PASD(ILI zaili,
                        COBOLData zaArg1, int zaArg1Len, int zaArg1Scale,
                        int zaArg1Nxt, int zaArg1Cnt)
        {
            fixbuf	t1;
            double	t2;
            int	i, scale;
            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zaili.ILIRCBA.RCBW8FAA;
            COBOLData locArg1 = new COBOLData();
	        // As in PASB, only the Block is shared and the offset walk stays local.
	        locArg1.Block = zaArg1.Block;
            scale		= 0 - zaArg1Scale;

            // A rejected PRESENT-VALUE rate turns the call into a no-op.
            if (intrinsics_info.intr_int == 7) /* JMP8PVID */
            {
                if (intrinsics_info.intr_err == 0)
                    return;
            }
            // For codes 2, 10 and 7, one list node per table is pushed newest first to keep the
            // elements for the end-of-calculation pass.
            if ((intrinsics_info.intr_int == 2) /* JMP8MEDI */
             || (intrinsics_info.intr_int == 10) /* JMP8VARI */
             || (intrinsics_info.intr_int == 7) ) /* JMP8PVID */
                if (intrinsics_info.intr_typ == 0)
                    intrinsics_info.intr_xlk = new fixbuf_list (zaArg1Cnt, intrinsics_info.intr_xlk);
                else
                    intrinsics_info.intr_flk = new double_list (zaArg1Cnt, intrinsics_info.intr_flk);

            if (intrinsics_info.intr_typ == 0)	/* Fixed point */
            {
                locArg1.Offset = zaArg1.Offset;
                for (i = 0; i < zaArg1Cnt; i++)
                {
                    t1			= new fixbuf ();
                    intrinsics_info.intr_pas = (uint)i;

                    locArg1.Length = zaArg1.Length;

                    // The fixed-point path goes from display to double to fixbuf, so values pass
                    // through double precision.
                    TypeConvert.JMP8DTOF (zaili.ILIRCBA, locArg1, zaArg1Len, scale, out t2);
                    TypeConvert.JMP8FTOX (zaili.ILIRCBA, t2, t1);
                    Statistics.JMP8PACX (zaili.ILIRCBA, t1);
                    locArg1.Offset += zaArg1Nxt;
                }
            }
            else		/* Floating point */
            {
                locArg1.Offset = zaArg1.Offset;
                for (i = 0; i < zaArg1Cnt; i++)
                {
                    intrinsics_info.intr_pas = (uint)i;
                    locArg1.Length = zaArg1.Length;
                    // The floating path passes the double straight on without any fixbuf step.
                    TypeConvert.JMP8DTOF (zaili.ILIRCBA, locArg1, zaArg1Len, scale, out t2);
                    Statistics.JMP8PACF (zaili.ILIRCBA, t2);
                    locArg1.Offset += zaArg1Nxt;
                }
            }
        }
    }
}
