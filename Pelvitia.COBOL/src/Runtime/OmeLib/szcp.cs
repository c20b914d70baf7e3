/*
 * Tests whether the first OPD2N minus OPD3IMM nibbles of a byte field are all zero, returning 0
 * when they are and 1 otherwise. SZCP_IMM converts a string operand to bytes and hands it to SZCP
 * at offset 0.
 */
using System;
namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class szcp
    {
        public static Int32 SZCP_IMM(string OPD2S, Int32 OPD2_L, Int32 OPD2N, Int32 OPD2B, Int32 OPD3IMM)
        {
            Int32 s2len = OPD2S.Length*2;

            // The buffer is at least OPD2_L long, so SZCP can index the whole field even when the
            // converted string is shorter.
            byte[] strEbcBuf = new byte[s2len > OPD2_L ? s2len : OPD2_L];

            CONVCOB.StringToGetBytes(strEbcBuf, (string)OPD2S);

            return SZCP(strEbcBuf, 0, OPD2_L, OPD2N, OPD2B, OPD3IMM);
        }

        static unsafe public Int32 SZCP(byte[] OPD2, Int32 OPD2_OFS, Int32 OPD2_L, Int32 OPD2N, Int32 OPD2B, Int32 OPD3IMM)
        {
            // Scanning starts OPD2_L minus OPD2B bytes into the field, which skips any bytes ahead
            // of the last OPD2B bytes.
            Int32 wbseg = OPD2_L - OPD2B + 1 - 1;
            Int32 oseg = OPD2_OFS + wbseg;
            Int32 ind2 = 0;
            byte vl_test = 0;

            Int32 OPD2Nl = OPD2N - OPD3IMM;
            bool wbopd2sd = false;
            // OPD2N and OPD2Nl have the same parity exactly when OPD3IMM is even, and then the
            // final checked byte contributes only its high nibble.
            if ((((OPD2N & 1) == 0) && ((OPD2Nl & 1) == 0)) ||
                (((OPD2N & 1) != 0) && ((OPD2Nl & 1) != 0)))
            {
                wbopd2sd = true;
            }

            // ind2 is OPD2B minus half of OPD3IMM rounded up, which is the number of bytes to
            // inspect; for example, OPD2B 3 with OPD3IMM 2 or 1 gives 2, and with OPD3IMM 3 gives
            // 1.
            if ((OPD3IMM & 1) == 0)
            {
                ind2 = OPD2B - (OPD3IMM >> 1);
            }
            else
            {
                ind2 = OPD2B - (OPD3IMM >> 1) - 1;
            }

            // Zero len. always considered equal
            if (ind2 == 0)
            {
                return (0);
            }

            // OPD2N even. Check even byte separately
            if ((OPD2N & 1) == 0)
            {
                // With an even OPD2N only the first byte's low nibble is tested, and if just one
                // nibble was to be checked the result is already decided.
                if ((byte)(OPD2[oseg++] & 0x0F) != 0x00)
                    return (1);

                if (OPD2Nl == 1)
                    return ((int)0);
            }

            // Trace with OPD2N 5, OPD3IMM 2, OPD2B 3, OPD2_L 3 and no offset: oendv is 1, so byte
            // 0 must be 0x00 and byte 1 is tested only in its high nibble, three nibbles in all.
            Int32 oendv = OPD2_OFS + ind2 + wbseg - 1;
            // check all leading bytes
            while (oseg < oendv)
            {
                if (OPD2[oseg++] != 0x00)
                    return (1);
            }

            if (wbopd2sd)
                vl_test = (byte)(OPD2[oseg] & 0xF0);
            else
                vl_test = (byte)(OPD2[oseg]);

            if (vl_test != 0x00)
                return (1);

            return ((int)0);
        }
    }
}
