using System;
using System.Runtime.CompilerServices;
using static Pelvitia.COBOL.Runtime.Intrinsics.Globals;
using static Pelvitia.COBOL.Runtime.Intrinsics.Median;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    /// <summary>
    /// Pasp Class. This class defines the methods of the Pasp subprogram
    /// which is invoked from the JCL procedure.
    /// </summary>
    public sealed class Pasp
    {
        
        /// <summary>
        /// Private constructor to prevent implicit public constructor generation.
        /// </summary>
        private Pasp()
        {
        }// Pasp

        /// <summary>
        /// Value of the low byte of zaArg1Flg that selects copying each argument into ntmpbuf with
        /// its nibbles shifted, before conversion.
        /// </summary>
        internal const uint ZCCOMP6 = 1;
        /// <summary>
        /// Mask for the low nibble of a byte; it becomes the high nibble of the output byte.
        /// </summary>
        internal const byte ZCMASK = 0x0F;
        /// <summary>
        /// Mask for the high nibble of a byte; it is shifted down and carried into the next output
        /// byte to the left.
        /// </summary>
        internal const byte ZCMASKU = 0xF0;
        /// <summary>
        /// Low nibble put into the last byte of ntmpbuf after the shift, so the result ends with
        /// 0x0C in its low half.
        /// </summary>
        internal const byte ZCOR0C = 0x0c;
        
        /// <summary>
        /// JMP8PASP Method. Add argument to set of data for probability computations.
        /// The loop for each argument increment on this routine allows for a single
        /// entry in the IL instead of a loop. The integer to floating point decision
        /// is no longer resolved in advance because of changes made to support
        /// Recursion.
        /// </summary>
        /// <param name="zaili">The instance of the ILI object.</param>
        /// <param name="zaArg1">An instance of a COBOLData structure representing
        /// the underlying buffer, offset and length within that buffer for the passed data.</param>
        /// <param name="zaArg1Len">The size of the COBOL data element in bytes.</param>
        /// <param name="zaArg1Scale">The number of COBOL data decimal places.</param>
        /// <param name="zaArg1Nxt">The index to the next element in the list.</param>
        /// <param name="zaArg1Cnt">Number of arguments passed.</param>
        /// <param name="zaArg1Flg">Whether to change the sign and formmat of the encoded value: 
        /// 0 indicates no changes (default).
        /// 1 indicates the encoded value requires its sign and format changed i.e.
        /// change 0x1C to 0x0C.</param>
        /// <exception cref="Pelvitia.COBOL.Runtime.IntrinsicsInformation.IntrinsicArgumentOutsideOfBoundsException">
        /// The value of the intrinsic function argument was outside of the bounds of the declared category.</exception>
        /// <exception cref="Pelvitia.COBOL.Runtime.ConversionToUnsignableFormatException">
        /// The VALUE could not be converted into the DESTINATION due to the destination being 
        /// unsignable and the value being negatively valued.</exception>
        /// <exception cref="Pelvitia.COBOL.Runtime.DecimalPointingMismatchException">
        /// The decimal alignments for this numeric operation are not supported.
        /// </exception>
        /// <exception cref="Pelvitia.COBOL.Runtime.StateException">
        /// The process did not find any data from which to work.</exception>
        /// <exception cref="Pelvitia.COBOL.Runtime.DecimalArithmeticOutOfRangeException">
        /// The value of the input parameter could not be accommodated in the target field.
        /// </exception>
        public static void JMP8PASP(ILI zaili, COBOLData zaArg1, int zaArg1Len, int zaArg1Scale, int zaArg1Nxt,
            int zaArg1Cnt, uint zaArg1Flg)
        {
            double zaf;
            fixbuf zax;
            uint zai;
            int zan;
            byte zaSign;
            int zar;
            IntrinsicsInfo zaIntrInfo;
            COBOLData zaArg;
            zaArg = new COBOLData();
            int zajj;
            int zakk;
            int zaLen;
            byte zaTemp1;
            byte zaTemp2;
            // Holds one reformatted argument. It is 16 bytes, so with the reformat option
            // zaArg1Len must not be more than 15, or the backward copy runs below index 0.
            byte[] ntmpbuf = new byte[16];
            /*
             * Convert the `editted flag' to a byte.
             */
            zaSign = (byte)(zaArg1Flg & 0xFF);
            /*
             * If copying to a temporary buffer, set it and the length.
             */
            if (zaSign == ZCCOMP6)
            {
                // With the reformat option every argument is converted from ntmpbuf, so the
                // descriptor points there once, ahead of the loop.
                zaArg.Block = ntmpbuf;
                zaArg.Offset = 0;
                zaArg.Length = ntmpbuf.Length;
            }
            else
            {
                // Otherwise only Offset and Length change per argument inside the loop; the block
                // is the caller's.
                zaArg.Block = zaArg1.Block;
            }
            // Per-invocation state shared with Statistics and the result routines; every step
            // below reads and updates this same object.
            zaIntrInfo = (IntrinsicsInfo)zaili.ILIRCBA.RCBW8FAA;
            /*
             * Invert the decimal scaling because this input arg is an exponent.
             */
            zar = -zaArg1Scale;
            // Median, variance and present value need every value kept, not only running totals,
            // so a list sized for this call's arguments is added before any value is stored.
            if (zaIntrInfo.intr_int == INTR_MEDIAN
                || zaIntrInfo.intr_int == INTR_VARIANCE
                || zaIntrInfo.intr_int == INTR_PRESENT_VALUE)
            {
                if (zaIntrInfo.intr_typ == ZCBINA)
                {
                    // The new list is chained to any earlier one and receives the values by
                    // intr_pas index, from 0 to zaArg1Cnt - 1.
                    zaIntrInfo.intr_xlk = new fixbuf_list(zaArg1Cnt, zaIntrInfo.intr_xlk);
                }
                else
                {
                    zaIntrInfo.intr_flk = new double_list(zaArg1Cnt, zaIntrInfo.intr_flk);
                }
            }
            /*
             * Treat based on an integer versus a floating point target LIABLK.
             */
            byte xx;
            byte xx1;
            // The fixed-point and floating-point paths differ only in the converter and the
            // accumulator they call; a change to one loop must also be made to the other.
            if (zaIntrInfo.intr_typ == ZCBINA)
            {
                // zan walks the caller's block; each element starts zaArg1Nxt bytes after the one
                // before it.
                zan = zaArg1.Offset;
                for (zai = 0; zai < zaArg1Cnt; zai++)
                {
                    // A fresh fixbuf is needed for each argument because JMP8PACX may keep the
                    // reference, for example in intr_vX or in the stored list.
                    zax = new fixbuf();
                    /*
                     * Store the `argument counter', which the routines which make the
                     * statistical calculations will need.
                     */
                    zaIntrInfo.intr_pas = zai;
                    /*
                     * Check if the reformat option was selected.
                     */
                    if (zaSign == ZCCOMP6)
                    {
                        /*
                         * Clear the buffer.
                         */
                        ByteBlock.Set(ntmpbuf, 0x00, ntmpbuf.Length);
                        /*
                         * Initialise the temp-character offset and load it with the last character.
                         */
                        zaLen = ntmpbuf.Length;
                        // Output is filled from the right. zajj starts at the last byte, and one
                        // byte is written for each input byte.
                        zajj = zaLen - 1;
                        zaTemp2 = 0x00;
                        /*
                         * Run through the buffer backwards to copy to the decoded representation.
                         */
                        for (zakk = zaArg1Len - 1; zakk >= 0; zakk--)
                        {
                            // Shifting the whole value one nibble to the left: each input byte's
                            // low nibble becomes the high half of the output byte. For example,
                            // input 0x12 0x3C gives output ... 0x01 0x23 0xC0.
                            xx = (byte)(zaArg1.Block[zan + zakk] & ZCMASK);
                            xx = xx <<= 4;
                            ntmpbuf[zajj] = (byte)(xx | zaTemp2);
                            zajj--;
                            // The input byte's high nibble is kept in zaTemp2 and becomes the low
                            // half of the next output byte to the left.
                            xx1 = zaArg1.Block[zan + zakk];
                            zaTemp2 = (byte)(xx1 & ZCMASKU);
                            zaTemp2 >>= 4;
                        }
                        // If the leftmost input byte had a non-zero high nibble, it is written as
                        // one more byte, so no digit is lost.
                        if (zaTemp2 != 0x00)
                        {
                            ntmpbuf[zajj] = zaTemp2;
                            zajj--;
                        }
                        /*
                         * Map the sign onto the new representation.
                         */
                        xx1 = ntmpbuf[ntmpbuf.Length - 1];
                        // The last byte keeps its high half, which holds the last digit, and gets
                        // 0x0C in its low half. In the example 0xC0 becomes 0xCC.
                        zaTemp1 = (byte)(xx1 & ZCMASKU);
                        ntmpbuf[ntmpbuf.Length - 1] = (byte)(zaTemp1 | ZCOR0C);
                        /*
                         * Set the new length.
                         */
                        zaLen = ntmpbuf.Length;
                    }
                    else
                    {
                        // Without reformatting, each argument is read in place from the caller's
                        // block at the current offset.
                        zaArg.Offset = zan;
                        zaArg.Length = zaArg1.Length;
                        zaLen = zaArg1Len;
                    }
                    /*
                     * Call TypeConvert ILI directly to pass IntrinsicsInfo argument.
                     */
                    TypeConvert.JMP8PTOX(zaili.ILIRCBA, zaArg, zaLen, zar, zax);
                    /*
                     * JMP8PACX Method. Add a packed number to the internal
                     * statistics accumulators of the subprogram.
                     */
                    Statistics.JMP8PACX(zaili.ILIRCBA, zax);
                    /*
                     * Adjust the input offset.
                     */
                    zan += zaArg1Nxt;
                }
                // Fixed-point values have been accumulated; the floating-point loop below is for
                // the other type only.
                return;
            }
            // Same walk as the fixed-point loop, but each argument is converted to a double and
            // accumulated with JMP8PACF.
            zan = zaArg1.Offset;
            for (zai = 0; zai < zaArg1Cnt; zai++)
            {
                // This fixbuf is not used on the floating-point path.
                zax = new fixbuf();
                /*
                 * Store the `argument counter', which the routines which make the
                 * statistical calculations will need.
                 */
                zaIntrInfo.intr_pas = zai;
                /*
                 * Check if the reformat option was selected.
                 */
                if (zaSign == ZCCOMP6)
                {
                    /*
                     * Clear the buffer.
                     */
                    ByteBlock.Set(ntmpbuf, 0x00, ntmpbuf.Length);
                    /*
                     * Initialise the temp-character offset and load it with the last character.
                     */
                    zaLen = ntmpbuf.Length;
                    // Same nibble shift as in the fixed-point loop; the same 15-byte input limit
                    // applies.
                    zajj = zaLen - 1;
                    zaTemp2 = 0x00;
                    /*
                     * Run through the buffer backwards to copy to the decoded representation.
                     */
                    for (zakk = zaArg1Len - 1; zakk >= 0; zakk--)
                    {
                        // Low nibble to high half of this output byte, high nibble carried into
                        // the next byte to the left.
                        xx = (byte)(zaArg1.Block[zan + zakk] & ZCMASK);
                        xx = xx <<= 4;
                        ntmpbuf[zajj] = (byte)(xx | zaTemp2);
                        zajj--;
                        xx1 = zaArg1.Block[zan + zakk];
                        zaTemp2 = (byte)(xx1 & ZCMASKU);
                        zaTemp2 >>= 4;
                    }
                    // Writes out any high nibble still carried from the leftmost input byte.
                    if (zaTemp2 != 0x00)
                    {
                        ntmpbuf[zajj] = zaTemp2;
                        zajj--;
                    }
                    /*
                     * Map the sign onto the new representation.
                     */
                    xx1 = ntmpbuf[ntmpbuf.Length - 1];
                    // Sets 0x0C in the low half of the last byte, as in the fixed-point loop.
                    zaTemp1 = (byte)(xx1 & ZCMASKU);
                    ntmpbuf[ntmpbuf.Length - 1] = (byte)(zaTemp1 | ZCOR0C);
                    /*
                     * Set the new length.
                     */
                    zaLen = ntmpbuf.Length;
                }
                else
                {
                    // Reads in place at the current element offset.
                    zaArg.Offset = zan;
                    zaArg.Length = zaArg1.Length;
                    zaLen = zaArg1Len;
                }
                /*
                 * Call TypeConvert ILI directly to pass IntrinsicsInfo argument.
                 */
                TypeConvert.JMP8PTOF(zaili.ILIRCBA, zaArg, zaLen, zar, out zaf);
                /*
                 * JMP8PACF Method. Add a packed number to the internal
                 * statistics accumulators of the subprogram.
                 */
                Statistics.JMP8PACF(zaili.ILIRCBA, zaf);
                /*
                 * Adjust the input offset.
                 */
                zan += zaArg1Nxt;
            }
        }// JMP8PASP

        /// <summary>
        /// JMP8PASP Method. Add argument to set of data for probability computations.
        /// </summary>
        /// <param name="zaili">The instance of the ILI object.</param>
        /// <param name="zaArg1">The passed data.</param>
        /// <param name="zaArg1Len">The size of the COBOL data element in bytes.</param>
        /// <param name="zaArg1Scale">The number of COBOL data decimal places.</param>
        /// <param name="zaArg1Nxt">The index to the next element in the list.</param>
        /// <param name="zaArg1Cnt">Number of arguments passed.</param>
        public static void JMP8PASP
            (
            Pelvitia.COBOL.Runtime.ProgramControl.ILI zaili, 
            COBOLData zaArg1, 
            int zaArg1Len, 
            int zaArg1Scale, 
            int zaArg1Nxt,
            int zaArg1Cnt
            )
        {
            // A flag of 0 means no reformatting: every argument is read straight from
            // zaArg1.Block.
            Pasp.JMP8PASP(zaili, zaArg1, zaArg1Len, zaArg1Scale, zaArg1Nxt, zaArg1Cnt, 0);
        }// JMP8PASP

    }// Pasp
}
