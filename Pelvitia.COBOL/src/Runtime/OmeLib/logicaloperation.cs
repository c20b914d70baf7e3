/*
 * Combines byte areas bit by bit with AND, OR or XOR and writes OPD1_L result bytes to OPD1. Each
 * operation takes either a second byte area or a string immediate, which CONVCOB.StringToGetBytes
 * turns into bytes. Only OPD1_L sets the count; the other length arguments are never read.
 */
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class logicaloperation
    {
        /// <summary>
        /// Result byte i comes from OPD2[OPD2_OFS + i] and OPD3[OPD3_OFS + i], so both sources need
        /// OPD1_L bytes from their offsets.
        /// </summary>
        public static void ANDEB(byte[] OPD1, int OPD1_OFS, int OPD1_L,
                         byte[] OPD2, int OPD2_OFS, int OPD2_L,
                         byte[] OPD3, int OPD3_OFS, int OPD3_L)
        {
            for (int i = 0; i < OPD1_L; i++)
            {
                OPD1[OPD1_OFS++] = (byte)(OPD2[OPD2_OFS++] & OPD3[OPD3_OFS++]);
            }
        }

        public static void ANDEBimm(byte[] OPD1, int OPD1_OFS, int OPD1_L,
                            byte[] OPDX, int OPDX_OFS, int OPDX_L,
                            string OPDimm)
        {
            // The buffer holds two bytes per character and is indexed from 0 in step with OPD1, so
            // OPD1_L must not exceed twice OPDimm.Length.
            byte[] imm = new byte[OPDimm.Length * 2];
            COBOL.Runtime.OmeLib.CONVCOB.StringToGetBytes(imm, OPDimm);

            for (int i = 0; i < OPD1_L; i++)
            {
                OPD1[OPD1_OFS++] = (byte)(OPDX[OPDX_OFS++] & imm[i]);
            }
        }

        public static void OREB(byte[] OPD1, int OPD1_OFS, int OPD1_L,
                         byte[] OPD2, int OPD2_OFS, int OPD2_L,
                         byte[] OPD3, int OPD3_OFS, int OPD3_L)
        {
            for (int i = 0; i < OPD1_L; i++)
            {
                OPD1[OPD1_OFS++] = (byte)(OPD2[OPD2_OFS++] | OPD3[OPD3_OFS++]);
            }
        }

        public static void OREBimm(byte[] OPD1, int OPD1_OFS, int OPD1_L,
                            byte[] OPDX, int OPDX_OFS, int OPDX_L,
                            string OPDimm)
        {
            byte[] imm = new byte[OPDimm.Length * 2];
            COBOL.Runtime.OmeLib.CONVCOB.StringToGetBytes(imm, OPDimm);

            for (int i = 0; i < OPD1_L; i++)
            {
                OPD1[OPD1_OFS++] = (byte)(OPDX[OPDX_OFS++] | imm[i]);
            }
        }

        public static void XOREB(byte[] OPD1, int OPD1_OFS, int OPD1_L,
                          byte[] OPD2, int OPD2_OFS, int OPD2_L,
                          byte[] OPD3, int OPD3_OFS, int OPD3_L)
        {
            for (int i = 0; i < OPD1_L; i++)
            {
                // Only the low four bits of OPD3 take part, so the high four bits of OPD2 pass
                // through unchanged: 0x35 with 0xF7 gives 0x35 ^ 0x07 = 0x32.
                OPD1[OPD1_OFS++] = (byte)((OPD2[OPD2_OFS++]) ^ ((OPD3[OPD3_OFS++]) & 0x0F));
            }
        }

        public static void XOREBimm(byte[] OPD1, int OPD1_OFS, int OPD1_L,
                            byte[] OPDX, int OPDX_OFS, int OPDX_L,
                            string OPDimm)
        {
            byte[] imm = new byte[OPDimm.Length * 2];
            COBOL.Runtime.OmeLib.CONVCOB.StringToGetBytes(imm, OPDimm);

            for (int i = 0; i < OPD1_L; i++)
            {
                // The same low-four-bit mask as XOREB is applied here, to each converted immediate
                // byte.
                OPD1[OPD1_OFS++] = (byte)((OPDX[OPDX_OFS++]) ^ ((imm[i]) & 0x0F));
            }
        }
    }
}
