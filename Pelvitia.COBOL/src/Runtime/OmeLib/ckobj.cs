/*
 * Fills a destination with OPD1_L bytes, taken either from a source field or from a fallback
 * immediate. The choice depends on the result of cbclsj.CBCLSJ on the source, checked against OPD4
 * with the OPINF_CLS code. A result of zero copies from OPD2. Any other result expands imm0..imm2
 * through imm.ImmToBytes to OPD3_L bytes and copies from the start of that array. Both branches
 * unroll copies of up to eight bytes and send longer ones to Buffer.BlockCopy.
 */
using System;
using System.Runtime.CompilerServices;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class ckobj
    {
        /// <summary>
        /// Only the check uses OPD2_L and OPD4, and in both branches the copy length comes from
        /// OPD1_L alone. The source from OPD2_OFS, and the expanded immediate from index 0, must
        /// each hold at least OPD1_L bytes.
        /// </summary>
        public static void CKOBJD(byte[] OPD1, int OPD1_OFS, int OPD1_L,
                      byte[] OPD2, int OPD2_OFS, int OPD2_L,
                      UInt64 imm0, UInt64 imm1, UInt64 imm2,
                      int OPD3_L,
                      byte[] OPD4, int OPD4_OFS, int OPD4_L,
                      int OPINF_CLS)
        {
            // A zero result keeps the source value as it stands, and its first OPD1_L bytes are
            // copied unchanged.
            if (cbclsj.CBCLSJ(OPD2, OPD2_OFS, OPD2_L, OPD4, OPD4_OFS, OPD4_L, OPINF_CLS) == 0)
            {
                // Lengths 1 to 8 are copied byte by byte, with both offsets advancing and the
                // final byte written without an increment. A length of 0 copies nothing.
                switch (OPD1_L)
                {
                    case 0:
                        break;
                    case 1:
                        OPD1[OPD1_OFS] = OPD2[OPD2_OFS];
                        break;
                    case 2:
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS] = OPD2[OPD2_OFS];
                        break;
                    case 3:
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS] = OPD2[OPD2_OFS];
                        break;
                    case 4:
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS] = OPD2[OPD2_OFS];
                        break;
                    case 5:
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS] = OPD2[OPD2_OFS];
                        break;
                    case 6:
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS] = OPD2[OPD2_OFS];
                        break;
                    case 7:
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS] = OPD2[OPD2_OFS];
                        break;
                    case 8:
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS++] = OPD2[OPD2_OFS++];
                        OPD1[OPD1_OFS] = OPD2[OPD2_OFS];
                        break;
                    default:
                        // Longer lengths go to Buffer.BlockCopy, which throws if either array is
                        // too short or the length is negative.
                        System.Buffer.BlockCopy(OPD2, OPD2_OFS, OPD1, OPD1_OFS, OPD1_L);
                        break;
                }
            }
            else
            {
                // A nonzero result takes the fallback value from three 64-bit words expanded to
                // OPD3_L bytes. The copy reads from index 0, so an OPD1_L larger than OPD3_L runs
                // past the end of the array.
                byte[] imm3 = imm.ImmToBytes(new UInt64[] { imm0, imm1, imm2 }, OPD3_L);

                // The same unrolled copy is used here, so the destination gets the leading OPD1_L
                // bytes of the expanded value.
                switch (OPD1_L)
                {
                    case 1:
                        OPD1[OPD1_OFS] = imm3[0];
                        break;
                    case 2:
                        OPD1[OPD1_OFS++] = imm3[0];
                        OPD1[OPD1_OFS] = imm3[1];
                        break;
                    case 3:
                        OPD1[OPD1_OFS++] = imm3[0];
                        OPD1[OPD1_OFS++] = imm3[1];
                        OPD1[OPD1_OFS] = imm3[2];
                        break;
                    case 4:
                        OPD1[OPD1_OFS++] = imm3[0];
                        OPD1[OPD1_OFS++] = imm3[1];
                        OPD1[OPD1_OFS++] = imm3[2];
                        OPD1[OPD1_OFS] = imm3[3];
                        break;
                    case 5:
                        OPD1[OPD1_OFS++] = imm3[0];
                        OPD1[OPD1_OFS++] = imm3[1];
                        OPD1[OPD1_OFS++] = imm3[2];
                        OPD1[OPD1_OFS++] = imm3[3];
                        OPD1[OPD1_OFS] = imm3[4];
                        break;
                    case 6:
                        OPD1[OPD1_OFS++] = imm3[0];
                        OPD1[OPD1_OFS++] = imm3[1];
                        OPD1[OPD1_OFS++] = imm3[2];
                        OPD1[OPD1_OFS++] = imm3[3];
                        OPD1[OPD1_OFS++] = imm3[4];
                        OPD1[OPD1_OFS] = imm3[5];
                        break;
                    case 7:
                        OPD1[OPD1_OFS++] = imm3[0];
                        OPD1[OPD1_OFS++] = imm3[1];
                        OPD1[OPD1_OFS++] = imm3[2];
                        OPD1[OPD1_OFS++] = imm3[3];
                        OPD1[OPD1_OFS++] = imm3[4];
                        OPD1[OPD1_OFS++] = imm3[5];
                        OPD1[OPD1_OFS] = imm3[6];
                        break;
                    case 8:
                        OPD1[OPD1_OFS++] = imm3[0];
                        OPD1[OPD1_OFS++] = imm3[1];
                        OPD1[OPD1_OFS++] = imm3[2];
                        OPD1[OPD1_OFS++] = imm3[3];
                        OPD1[OPD1_OFS++] = imm3[4];
                        OPD1[OPD1_OFS++] = imm3[5];
                        OPD1[OPD1_OFS++] = imm3[6];
                        OPD1[OPD1_OFS] = imm3[7];
                        break;
                    // A zero length leaves the destination untouched, even though the immediate
                    // has already been expanded.
                    case 0:
                        break;
                    default:
                        System.Buffer.BlockCopy(imm3, 0, OPD1, OPD1_OFS, OPD1_L);
                        break;
                }
            }
        }
    }
}
