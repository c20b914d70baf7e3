/*
 * Copies the first OPD1_L bytes of a COBOLData object's storage, starting at its Offset within its
 * Block, into OPD1 at OPD1_OFS. Lengths up to 8 are copied by unrolled byte assignments and longer
 * ones with Buffer.BlockCopy, so both paths produce the same byte sequence.
 */
using System;
using static System.Net.Mime.MediaTypeNames;

namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class Cvcbob
    {
        /// <summary>
        /// OPD2 must be a COBOLData, or the cast throws InvalidCastException. Both the source block
        /// past its offset and OPD1 past OPD1_OFS must hold OPD1_L bytes, otherwise the indexing or
        /// BlockCopy throws.
        /// </summary>
        public static void MoveObjectToCobol(object OPD2, byte[] OPD1, int OPD1_OFS, int OPD1_L)
        {

            COBOLData OPD2DT = (COBOLData)OPD2;

            byte[] OPD2_Blk = OPD2DT.Block;
            int OPD2_Ofs = OPD2DT.Offset;


            // A length of 0 copies nothing. A negative length reaches the default branch, where
            // BlockCopy rejects it with an exception.
            switch (OPD1_L)
            {
                case 0:
                    break;
                case 1:
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    break;
                case 2:
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    break;
                case 3:
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    break;
                case 4:
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    break;
                case 5:
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    break;
                case 6:
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    break;
                case 7:
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    break;
                case 8:
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    OPD1[OPD1_OFS++] = OPD2_Blk[OPD2_Ofs++];
                    // The eighth byte needs no increment, because both offsets are locals that are
                    // not read again.
                    OPD1[OPD1_OFS] = OPD2_Blk[OPD2_Ofs];
                    break;
                default:
                    // BlockCopy counts in bytes, which matches OPD1_L here because both arrays are
                    // byte arrays.
                    System.Buffer.BlockCopy(OPD2_Blk, OPD2_Ofs, OPD1, OPD1_OFS, OPD1_L);
                    break;
            }
        }
    }
}
