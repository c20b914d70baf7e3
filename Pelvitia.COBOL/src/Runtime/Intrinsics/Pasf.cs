/*
    DESCRIPTION:
    This file defines an interface to LanreRo Runtime intrinsic functions.
*/
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// intrinsic PASF(A) parameter arguments is ANOF
    /// </summary>
    public sealed class Pasf
    {
        /// <summary>
        /// Format flag 1 selects a 4-byte COMP-1 element. Any other value is read as an 8-byte
        /// COMP-2.
        /// </summary>
        private const	byte ZCCOMP_1 = 1;

        private Pasf ()
        {
        }

        /// <summary>
        /// Max/Min Element Intrinsic Function
        /// ARG1: float , double
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Nxt">Arg1Nxt</param>
        /// <param name="zaArg1Cnt">Arg1Cnt)</param>
        /// <param name="zaArg1Flg">Format</param>
        /// <returns>None</returns>
        /*
         * The format flag distinguishes COMP-1 (single) from COMP-2 (double).
         * INPUT:
         *	zarcb	RCB Pointer
         *	zaArg1	Argument
         *	zaArg1Nxt	Next Address
         *	zaArg1Cnt	Array Length
         *	zaArg1Flg	Format
         * INPUT / OUTPUT:
         *	intrinsics_info
         *		intr_flk
         *		intr_cnt
         *		intr_pas
         *		intr_int
         *		intr_typ
	 */
        public static void JMP8PASF(ILI zaili,
                        COBOLData zaArg1, int zaArg1Nxt, int zaArg1Cnt, uint zaArg1Flg)
        {
            fixbuf	t1;
            int	i, curr;
            byte flag;
            double t2 = 0.0;
            IntrinsicsInfo intrinsics_info = (IntrinsicsInfo)zaili.ILIRCBA.RCBW8FAA;
	        flag = (byte) ( zaArg1Flg & (uint)0xFF );

            // A rejected PRESENT-VALUE rate makes the whole table be skipped.
            if (intrinsics_info.intr_int == 7) /* JMP8PVFF */
            {
                if (intrinsics_info.intr_err == 0)
                    return;
            }
            // Elements are kept in a list only for MEDIAN, VARIANCE and PRESENT-VALUE, because
            // those compute again at the end.
            if ((intrinsics_info.intr_int == 2) /* JMP8MEFF */
             || (intrinsics_info.intr_int == 10) /* JMP8VAFF */
             || (intrinsics_info.intr_int == 7)) /* JMP8PVFF */
            {
                if (intrinsics_info.intr_typ == 0)
                    intrinsics_info.intr_xlk	= new fixbuf_list (zaArg1Cnt, intrinsics_info.intr_xlk);
                else
                    intrinsics_info.intr_flk	= new double_list (zaArg1Cnt, intrinsics_info.intr_flk);
            }
            if (intrinsics_info.intr_typ == 0)	/* Fixed point */
            {
                // curr walks the byte offset of each element using stride zaArg1Nxt, starting at
                // the caller's offset.
                curr = zaArg1.Offset;
                for (i = 0; i < zaArg1Cnt; i++)
                {
                    t1			= new fixbuf ();
                    intrinsics_info.intr_pas = (uint)i;

                    if ( flag == ZCCOMP_1 )
                    {
                        // A single is widened to double before JMP8FTOX, so the fixbuf reflects
                        // the exact binary value of the single rather than its decimal form.
                        t2	  = BitConverter.ToSingle(
                                  zaArg1.Block,curr);
                        TypeConvert.JMP8FTOX(zaili.ILIRCBA, t2, t1);
                    }
                    else
                    {
                        TypeConvert.JMP8FTOX(zaili.ILIRCBA, 
                                             BitConverter.ToDouble(
                                               zaArg1.Block,curr),t1);
                    }

                    Statistics.JMP8PACX (zaili.ILIRCBA, t1);
                    curr += zaArg1Nxt;
                }
            }
            else			/* Floating point */
            {
                curr = zaArg1.Offset;
                for (i = 0; i < zaArg1Cnt; i++)
                {
                    // This fixbuf is allocated but not used on the floating path.
                    t1			= new fixbuf ();
                    intrinsics_info.intr_pas	= (uint) i;

                    // A single is widened to double before accumulation, so later arithmetic runs
                    // in double precision.
                    if ( flag == ZCCOMP_1 ) 
                    {
                        t2 = BitConverter.ToSingle(zaArg1.Block, curr);
                        Statistics.JMP8PACF(zaili.ILIRCBA, t2);
                    }
                    else
                    {
                        Statistics.JMP8PACF(zaili.ILIRCBA, 
                                            BitConverter.ToDouble(
                                               zaArg1.Block, curr));
                    }
                    curr += zaArg1Nxt;
                }
            }
        }

        /// <summary>
        /// Max/Min Element Intrinsic Function
        /// ARG1: single
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Nxt">Arg1Nxt</param>
        /// <param name="zaArg1Cnt">Arg1Cnt)</param>
        /// <param name="zaArg1Flg">Format</param>
        /// <returns>None</returns>
        public static void JMP8PASF(ILI zaili,
                        ref float zaArg1, int zaArg1Nxt, int zaArg1Cnt, uint zaArg1Flg)
        {
    		COBOLData	ibArg1;

			ibArg1			= new COBOLData();
			// The block is exactly 4 bytes, which matches flag ZCCOMP_1. Any other flag would read
			// 8 bytes from it.
			ibArg1.Block	= System.BitConverter.GetBytes(zaArg1);
			ibArg1.Offset	= 0;
			ibArg1.Length	= ibArg1.Block.Length;

			JMP8PASF(zaili, ibArg1,zaArg1Nxt, zaArg1Cnt, zaArg1Flg);
        }


        /// <summary>
        /// Max/Min Element Intrinsic Function
        /// ARG1: double
        /// </summary>
        /// <param name="zaili">ILI</param>
        /// <param name="zaArg1">Argument</param>
        /// <param name="zaArg1Nxt">Arg1Nxt</param>
        /// <param name="zaArg1Cnt">Arg1Cnt)</param>
        /// <param name="zaArg1Flg">Format</param>
        /// <returns>None</returns>
        public static void JMP8PASF(ILI zaili,
                        ref double zaArg1, int zaArg1Nxt, int zaArg1Cnt, uint zaArg1Flg)
        {
    		COBOLData	ibArg1;

			ibArg1			= new COBOLData();
			// The block is 8 bytes and needs a flag other than ZCCOMP_1 to be read as a double.
			ibArg1.Block	= System.BitConverter.GetBytes(zaArg1);
			ibArg1.Offset	= 0;
			ibArg1.Length	= ibArg1.Block.Length;

			JMP8PASF(zaili, ibArg1,zaArg1Nxt, zaArg1Cnt, zaArg1Flg);
		}
    }
}
