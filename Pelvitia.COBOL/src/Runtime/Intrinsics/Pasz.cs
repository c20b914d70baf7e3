using System.Runtime.CompilerServices;
using static Pelvitia.COBOL.Runtime.Intrinsics.Globals;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
   /// <summary>
    /// Pasz Class. This class defines the methods of the Pasz subprogram
    /// which is invoked from the JCL procedure.
    /// </summary>
    public sealed class Pasz
    {
        /// <summary>
        /// Private constructor to prevent implicit public constructor generation.
        /// </summary>
        private Pasz()
        {
        }// Pasz

        /// <summary>
        /// JMP8PASZ Method. Add argument to set of data for probability computations.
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
        /// <param name="zaArg1SignTyp">Data encoding has trailing sign type
        /// (0)-none (1)-over (2)-separate.</param>
        /// <param name="zaArg1Nxt">The index to the next element in the list.</param>
        /// <param name="zaArg1Cnt">Number of arguments passed.</param>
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
        public static void JMP8PASZ(ILI zaili, COBOLData zaArg1,
                int zaArg1Len, int zaArg1Scale, uint zaArg1SignTyp, int zaArg1Nxt, int zaArg1Cnt)
        {
            double zaf;
            fixbuf zax;
            uint zai;
            int zan;
            byte zaSignTyp;
            int zar;
            IntrinsicsInfo zaIntrInfo;
            COBOLData zaArg;
            zaArg = new COBOLData();
            // Zoned arguments are always read in place, so only Offset and Length change per
            // element.
            zaArg.Block = zaArg1.Block;
            // Same shared state object that Pasp updates; both routines feed the same
            // accumulators.
            zaIntrInfo = (IntrinsicsInfo)zaili.ILIRCBA.RCBW8FAA;
            /*
             * Invert the decimal scaling because this input arg is an exponent.
             */
            zar = -zaArg1Scale;
            // Only the low byte of the sign type is passed on to the converters.
            zaSignTyp = (byte)(zaArg1SignTyp & 0xFF);
            // These functions need each value kept, so a list for this call's arguments is chained
            // ahead of any earlier list before values are stored by intr_pas.
            if (zaIntrInfo.intr_int == INTR_MEDIAN
                || zaIntrInfo.intr_int == INTR_VARIANCE
                || zaIntrInfo.intr_int == INTR_PRESENT_VALUE)
            {
                // The list type must match intr_typ, because JMP8PACX stores into intr_xlk and
                // JMP8PACF stores into intr_flk.
                if (zaIntrInfo.intr_typ == ZCBINA)
                {
                    zaIntrInfo.intr_xlk = new fixbuf_list(zaArg1Cnt, zaIntrInfo.intr_xlk);
                }
                else {
                    zaIntrInfo.intr_flk = new double_list(zaArg1Cnt, zaIntrInfo.intr_flk);
                }
            }

            /*
             * Treat based on an integer versus a floating point target LIABLK.
             */
            if (zaIntrInfo.intr_typ == ZCBINA)
            {
               // Element i starts at zaArg1.Offset + i * zaArg1Nxt.
               zan = zaArg1.Offset;
                for (zai = 0; zai < zaArg1Cnt; zai++)
                {
                    // Fresh buffer per argument, because the accumulator may keep this reference.
                    zax = new fixbuf();
                    /*
                     * Store the `argument counter', which the routines which make the
                     * statistical calculations will need.
                     */
                    zaIntrInfo.intr_pas = zai;
                    // intr_pas must be set before accumulating; it is the slot index used for the
                    // list functions.
                    zaArg.Offset = zan;
                    zaArg.Length = zaArg1.Length;
                    /*
                     * Call TypeConvert ILI directly to pass IntrinsicsInfo argument.
                     */
                    TypeConvert.JMP8ZTOX(zaili.ILIRCBA, zaArg, zaArg1Len, zar,
                    zaSignTyp, zax);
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
                // The fixed-point result is complete; the floating-point path below is not run.
                return;
            }
            // Floating-point path: the same element walk, accumulating doubles.
            zan = zaArg1.Offset;
            for (zai = 0; zai < zaArg1Cnt; zai++)
            {
                /*
                 * Store the `argument counter', which the routines which make the
                 * statistical calculations will need.
                 */
                zaIntrInfo.intr_pas = zai;
                // Points the shared descriptor at the current element before conversion.
                zaArg.Offset = zan;
                zaArg.Length = zaArg1.Length;
                /*
                 * Call TypeConvert ILI directly to pass IntrinsicsInfo argument.
                 */
                TypeConvert.JMP8ZTOF(zaili.ILIRCBA, zaArg, zaArg1Len, zar,
                zaSignTyp, out zaf);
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
        }// JMP8PASZ
    }// Pasz
}
