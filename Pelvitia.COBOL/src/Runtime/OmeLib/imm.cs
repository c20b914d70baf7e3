/*
 * Builds a byte area from the trailing elements of a UInt64 array, and raises integers to
 * non-negative powers by repeated multiplication.
 */
using System;


namespace Pelvitia.COBOL.Runtime.OmeLib
{
    public static class imm
    {
        // IMM0, IMM1, IMM2, IMM3
        public static byte[] ImmToBytes(UInt64[] OPDI_VAL, Int32 OPDI_L)
        {
            Byte[] COBBytes = new Byte[OPDI_L];

            // Index of the first uint64 value used.
            Int32 iImmStart = OPDI_VAL.Length - (((OPDI_L + 7) >> 3));

            // Write position in the byte area.
            Int32 iCobPos = 0;

            //extra byte
            Int32 iRem = (OPDI_L & 7);
            // For OPDI_L = 10, the last two array elements are used: the first supplies 2 bytes at
            // position 0, and the last supplies 8 bytes at position 2.
            if (iRem > 0)
            {
                CONVCOB.ConvU8ToCobol_BE2(OPDI_VAL[iImmStart++], COBBytes, iCobPos, iRem);
                iCobPos += iRem;
            }

            Int32 iImmMax = OPDI_VAL.Length;

            while (iImmStart < iImmMax)
            {
                CONVCOB.ConvU8ToCobol_BE2(OPDI_VAL[iImmStart], COBBytes, iCobPos, 8);

                iImmStart++;
                iCobPos += 8;
            }

            return COBBytes;
        }

        public static long Pow(long x, long y)
        {
            Int64 retVal;
            Int64 preVal = x;
            if (y == 0)
            {
                return 1;
            }
            else if (y > 0)
            {
                // For Pow(3, 3), the loop runs twice and x goes 9, 27. A negative y skips the loop
                // and returns x unchanged.
                for (retVal = 1; retVal < y; retVal++)
                    x = x * preVal;
            }

            return x;
        }

    }
}
