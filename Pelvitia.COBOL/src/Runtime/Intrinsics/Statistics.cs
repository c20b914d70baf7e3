using System.Runtime.CompilerServices;
using static Pelvitia.COBOL.Runtime.Intrinsics.Globals;
using static Pelvitia.COBOL.Runtime.Intrinsics.Variance;
using static Pelvitia.COBOL.Runtime.Intrinsics.FixedPoint;
using static Pelvitia.COBOL.Runtime.Intrinsics.Median;
using static Pelvitia.COBOL.Runtime.Intrinsics.PresentValue;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.Intrinsics
{
    ///<summary>
    /// Statistics Class. This class defines the methods of the Statistics supporting
    /// subprogram which s invoked from COBOL-85 compiled inline and from the Intrinsics
    /// ILI module.
    ///</summary>
    public sealed class Statistics
    {
        /// <summary>
        /// Private constructor to prevent implicit public constructor generation.
        /// </summary>
        private Statistics()
        {
        }// Statistics

        /// <summary>JMP8FRSF Method. Compute the function result for Floating
        /// point arguments (enterprise IL only).</summary>
        /// <param name="zarcb">The RCB holding the intrinsics information.</param>
        internal static void JMP8FRSF(ProgramControl.RCB zarcb)
        {
            IntrinsicsInfo zaIntrInfo;
            zaIntrInfo = (IntrinsicsInfo)zarcb.RCBW8FAA;
            switch (zaIntrInfo.intr_int)
            {
                case INTR_MEAN:
                    {
                        // When no arguments were counted, the result is double.MaxValue, so there
                        // is no division by zero.
                        if (zaIntrInfo.intr_cnt != 0)
                        {
                            zaIntrInfo.intr_vF = zaIntrInfo.intr_vF / zaIntrInfo.intr_cnt;
                        }
                        else
                        {
                            zaIntrInfo.intr_vF = double.MaxValue;
                        }
                        break;
                    }
                case INTR_MEDIAN:
                    {
                        JMP8MEFF(zarcb);
                        break;
                    }
                case INTR_RANGE:
                    {
                        // Range is highest minus lowest: intr_vF2 holds the maximum and intr_vF
                        // the minimum.
                        zaIntrInfo.intr_vF = zaIntrInfo.intr_vF2 - zaIntrInfo.intr_vF;
                        break;
                    }
                case INTR_MIDRANGE:
                    {
                        // For example, 2 and 10 give 0.5 * 12 = 6.
                        zaIntrInfo.intr_vF = (0.5 * (zaIntrInfo.intr_vF2 + zaIntrInfo.intr_vF));
                        break;
                    }
                case INTR_VARIANCE:
                    {
                        JMP8VAFF(zarcb);
                        break;
                    }
                case INTR_PRESENT_VALUE:
                    {
                        JMP8PVFF(zarcb);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        } // JMP8FRSF

        /// <summary>JMP8FRSX Method. Compute the function result for
        /// fixed point arguments (pure IL only).</summary>
        /// <param name="zarcb">The RCB holding the intrinsics information.</param>
        internal static void JMP8FRSX(ProgramControl.RCB zarcb)
        {
            fixbuf zaxz = new fixbuf();
            IntrinsicsInfo zaIntrInfo;
            zaIntrInfo = (IntrinsicsInfo)zarcb.RCBW8FAA;
            switch (zaIntrInfo.intr_int)
            {
                case INTR_MEAN:
                    {
                        /*
                         * Convert the number of arguments to fit our binary type.
                         */
                        fixbuf.Clear(zaxz);
                        // The argument count is put into the first two words of the fixed-point
                        // divisor, 16 bits each. For example, a count of 70000 gives b[0] = 4464
                        // and b[1] = 1.
                        zaxz.b[0] = zaIntrInfo.intr_cnt & 0xffff;
                        zaxz.b[1] = zaIntrInfo.intr_cnt >> 16;

                        /*
                         * Divide the sum by the number of arguments.
                         */
                        FixedPoint.JMP8DIVX(zarcb, zaIntrInfo.intr_vX, zaxz,
                        zaIntrInfo.intr_vX);
                        break;
                    }
                case INTR_MEDIAN:
                    {
                        JMP8MEFX(zarcb);
                        break;
                    }
                case INTR_RANGE:
                    {
                        FixedPoint.JMP8SUBX(zarcb, zaIntrInfo.intr_vX2, 
                        zaIntrInfo.intr_vX, zaIntrInfo.intr_vX);
                        break;
                    }
                case INTR_MIDRANGE:
                    {
                        fixbuf zaxz2 = new fixbuf();
                        FixedPoint.JMP8ADDX(zarcb, zaIntrInfo.intr_vX,
                        zaIntrInfo.intr_vX2, zaIntrInfo.intr_vX);
                        // 5 with scale -1 stands for 0.5, so (min + max) is halved in fixed point.
                        zaxz2.b[0] = 5;
                        zaxz2.scl = -1;
                        FixedPoint.JMP8MULX(zarcb, zaIntrInfo.intr_vX,
                        zaxz2, zaIntrInfo.intr_vX);
                        break;
                    }
                case INTR_VARIANCE:
                    {
                        JMP8VAFX(zarcb);
                        break;
                    }
                case INTR_PRESENT_VALUE:
                    {
                        JMP8PVFX(zarcb);
                        break;
                    }   
                default:
                    {
                        break;
                    }
            }
        }// JMP8FRSX

        /// <summary>JMP8PACF Method. Pack a number for statistical evaluation
        /// (Floating point).</summary>
        /// <param name="zarcb">The RCB holding the intrinsics information.</param>
        /// <param name="zaf">A `floating' point value.</param>
        internal static void JMP8PACF(ProgramControl.RCB zarcb, double zaf)
        {
            IntrinsicsInfo zaIntrInfo;
            zaIntrInfo = (IntrinsicsInfo)zarcb.RCBW8FAA;
            switch (zaIntrInfo.intr_int)
            {
                case 0:
                    {
                        /*
                         * Maximum: replace the value kept so far when the new one is
                         * larger and remember its position.
                         */
                        if (zaIntrInfo.intr_cnt++ == 0 || zaf > zaIntrInfo.intr_vF)
                        {
                            zaIntrInfo.intr_vF = zaf;
                            zaIntrInfo.intr_ord = (int)zaIntrInfo.intr_cnt;
                        }
                        break;
                    }
                case INTR_MEAN:
                    {
                        /*
                         * Increment the counter and continue.
                         */
                        zaIntrInfo.intr_cnt++;
                        // Mean adds to the sum as well; intr_cnt is kept only for the later
                        // division.
                        goto case INTR_SUM;
                    }
                case INTR_SUM:
                    {
                        zaIntrInfo.intr_vF += zaf;
                        break;
                    }
                case INTR_VARIANCE:
                    {
                        zaIntrInfo.intr_vF += zaf;
                        // Variance keeps a running sum and also stores each value in the list,
                        // like median.
                        goto case INTR_MEDIAN;
                    }
                case INTR_MEDIAN:
                case INTR_PRESENT_VALUE:
                    {
                        /*
                         * Store an array of all the input values.
                         */
                        zaIntrInfo.intr_flk.car[zaIntrInfo.intr_pas] = zaf;
                        zaIntrInfo.intr_cnt++;
                        break;
                    }
                case INTR_MIDRANGE:
                case INTR_RANGE:
                    {
                        /*
                         * Compare the fields to see which is larger; replace the
                         * highest value encountered so far.
                         */
                        if (zaIntrInfo.intr_cnt == 0 || zaf > zaIntrInfo.intr_vF2)
                        {
                            zaIntrInfo.intr_vF2 = zaf;
                        }
                        goto case 4;
                    }
                case 4:
                    {
                        /*
                         * Minimum: replace the value kept so far when the new one is
                         * smaller and remember its position.
                         */
                        if (zaIntrInfo.intr_cnt++ == 0 || zaf < zaIntrInfo.intr_vF)
                        {
                            zaIntrInfo.intr_vF = zaf;
                            zaIntrInfo.intr_ord = (int)zaIntrInfo.intr_cnt;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }// JMP8PACF

        /// <summary>JMP8PACX Method. Pack a number for statistical evaluation
        /// (Fixed point).</summary>
        /// <param name="zarcb">The RCB holding the intrinsics information.</param>
        /// <param name="zax">An `int' point value.</param>
        internal static void JMP8PACX(ProgramControl.RCB zarcb, fixbuf zax)
        {
            IntrinsicsInfo zaIntrInfo;
            zaIntrInfo = (IntrinsicsInfo)zarcb.RCBW8FAA;
            switch (zaIntrInfo.intr_int)
            {
                case INTR_MEAN:
                    {
                        /*
                         * Increment the counter and continue.
                         */
                        zaIntrInfo.intr_cnt++;
                        // Mean also adds to the fixed-point sum.
                        goto case INTR_SUM;
                    }
                case INTR_SUM:
                    {
                        FixedPoint.JMP8ADDX(zarcb, zaIntrInfo.intr_vX, zax,
                        zaIntrInfo.intr_vX);
                        break;
                    }
                case INTR_VARIANCE:
                    {
                        FixedPoint.JMP8ADDX(zarcb, zaIntrInfo.intr_vX, zax,
                        zaIntrInfo.intr_vX);
                        // Variance sums the value, then also stores it in the list.
                        goto case INTR_MEDIAN;
                    }
                case INTR_MEDIAN:
                case INTR_PRESENT_VALUE:
                    {
                        /*
                         * Store an array of all the input values.
                         */
                        zaIntrInfo.intr_xlk.car[zaIntrInfo.intr_pas] = zax;
                        zaIntrInfo.intr_cnt++;
                        break;
                    }
                case 0:
                    {
                        /*
                         * Maximum: replace the value kept so far when the new one is
                         * larger and remember its position.
                         */
                        if (zaIntrInfo.intr_cnt++ == 0 
                        || FixedPoint.JMP8CMPX(zarcb, zax, zaIntrInfo.intr_vX) > 0)
                        {
                            zaIntrInfo.intr_vX = zax;
                            zaIntrInfo.intr_ord = (int)zaIntrInfo.intr_cnt;
                        }
                        break;
                    }
                case INTR_MIDRANGE:
                case INTR_RANGE:
                    {
                        /*
                         * Compare the fields to see which is larger; replace the
                         * highest value encountered so far.
                         */
                        if (zaIntrInfo.intr_cnt == 0
                        || FixedPoint.JMP8CMPX(zarcb, zax, zaIntrInfo.intr_vX2) > 0)
                        {
                            zaIntrInfo.intr_vX2 = zax;
                        }
                        goto case 4;
                    }
                case 4:
                    {
                        /*
                         * Minimum: replace the value kept so far when the new one is
                         * smaller and remember its position.
                         */
                        if (zaIntrInfo.intr_cnt++ == 0
                        || FixedPoint.JMP8CMPX(zarcb, zax, zaIntrInfo.intr_vX) < 0)
                        {
                            zaIntrInfo.intr_vX = zax;
                            zaIntrInfo.intr_ord = (int)zaIntrInfo.intr_cnt;
                        }
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }// JMP8PACX
    }// Statistics
}
