/*
 * Implements the RANDOM intrinsic on a seed kept in RCBWSEED of the run's RCB. JMP8RNIB sets the
 * seed from the argument, or marks it with the top bit when the argument is negative. JMP8RANB
 * draws words from JMP0RAND, scales them down by repeated division and stores the result at the
 * destination's scale, or reports message 0x387 if the seed was marked. JMP0RAND is the generator
 * step and keeps the seed within 31 bits.
 */
namespace Pelvitia.COBOL.Runtime.Intrinsics;

using Pelvitia.COBOL.Runtime.ProgramControl;
using System;

public sealed class Random
{
    private Random()
    {
    }

    /// <summary>
    /// Weight of one 16-bit word when the stored result is reread as a number.
    /// </summary>
    private const int ZC2BYTE = (int)65536;
    private const double ZCFLT1 = (double)1;
    private const double ZCFLT10 = (double)10;

    public static void JMP8RANB(ILI zaili, COBOLData zaDest, int zaDestLen, int zaDestScale)
    {
        int zaDestScl;
        fixbuf zlbas;
        int zlk;
        fixbuf zltx;
        uint zlrand;
        short zlDestBytes;
        ushort zlNumber;
        double rval2, zlten;
        int zliLoop1Final;
        short zlipwr1, zlipwr2;

        RCB zlrcb = zaili.ILIRCBA;

        zaDestScl = -zaDestScale;
        zlDestBytes = (short)zaDestLen;
        zlDestBytes /= 2;
        zltx = new fixbuf();

        // The top bit is set only by JMP8RNIB for a negative argument, since JMP0RAND keeps 31
        // bits; the seed is reset to 0 and the result is all zeros.
        if ((zlrcb.RCBWSEED & 0x80000000L) != 0)
        {
            COBOLMessage.JMP1MESS(zaili.ILIRCBA, 0x387, 0, null, new[] { "RANDOM" });
            zlrcb.RCBWSEED = 0;
            ByteBlock.Set(zaDest.Block, zaDest.Offset, 0, zaDestLen);
            return;
        }

        // One 15-bit draw per 16-bit destination word (zaDestLen / 2 words, e.g. 4 for an 8-byte
        // item).
        for (zlk = 0; zlk < zlDestBytes; zlk++)
        {
            zltx.b[zlk] = (uint)(JMP0RAND(ref zlrcb.RCBWSEED) & 0x7fff);
        }
        // A further draw supplies bit 0x8000 for every word but the last, shifting left to bring a
        // new bit into that position each time.
        zlrand = (uint)JMP0RAND(ref zlrcb.RCBWSEED);
        for (zlk = 0; zlk < zlDestBytes - 1; zlk++)
        {
            zltx.b[zlk] |= zlrand & 0x8000;
            zlrand <<= 1;
        }

        zlbas = new fixbuf();
        zlbas.b[0] = (uint)0x8000;
        // The first pass divides by 0x8000 held in b[0]; each later pass divides by the value with
        // b[1] 1 and b[0] 0.
        for (zlk = 0; zlk < zlDestBytes; zlk++)
        {
            FixedPoint.JMP8DIVX(zaili.ILIRCBA, zltx, zlbas, zltx);
            zlbas.b[0] = (uint)0;
            zlbas.b[1] = (uint)1;
        }
        TypeConvert.JMP8XTOB(zaili.ILIRCBA, zltx, zaDest, zaDestLen, zaDestScl);

        // Rereads the stored words as a number (word i weighted by 65536 to the power i, read in
        // machine byte order) and divides by 10 per scale digit. A result of exactly 1 is replaced
        // by zeros, so 1 is never returned; for example, a 4-byte item of scale 2 with words 100
        // and 0 reads as 1.0.
        rval2 = (double)0;
        for (zlipwr2 = 0; zlipwr2 < zlDestBytes; zlipwr2++)
        {
            zlten = (double)1;
            for (zlipwr1 = zlipwr2; zlipwr1 > 0; zlipwr1--)
            {
                zlten *= ZC2BYTE;
            }
            zlNumber = BitConverter.ToUInt16(zaDest.Block, zaDest.Offset + 2 * zlipwr2);
            rval2 += zlten * zlNumber;
        }
        for (zlipwr2 = 0, zliLoop1Final = zaDestScale; zlipwr2 < zliLoop1Final; zlipwr2++)
        {
            rval2 /= ZCFLT10;
        }

        if (rval2 == ZCFLT1)
        {
            for (zlipwr2 = 0; zlipwr2 < zlDestBytes; zlipwr2++)
            {
                zaDest.Block[zaDest.Offset + 2 * zlipwr2] = 0;
                zaDest.Block[zaDest.Offset + 2 * zlipwr2 + 1] = 0;
            }
        }
    }
    /*************************************************************************/
    /****************        JMP8RNIB Subroutine.       **********************/
    /*************************************************************************/
    /*  FUNCTION:                                                            */
    /*      This subroutine passes an initial value to the random number     */
    /*      generator.                                                       */
    /*  INPUT:                                                               */
    /*      none                                                             */
    /*  OUTPUT:                                                              */
    /*      none                                                             */
    /*  MODULE STRUCTURE.                                                    */
    /*  JMP8RNIB                    COBOL RANDOM intrinsic function          */
    /*                              runtime entry point.                     */
    /*************************************************************************/

    public static void JMP8RNIB(ILI zaili, COBOLData zaArg1, int zaArg1Len)
    {
        RCB zlrcb = zaili.ILIRCBA;
        short zlLen = (short)zaArg1Len;
        int lptr = zaArg1.Offset + zlLen - 1;

        // A set top bit in the argument's last byte marks the seed with 0x80000000, which JMP8RANB
        // reports. Otherwise 2- and 4-byte arguments are taken as they are, and any other length
        // uses its first 4 bytes with the top bit cleared.
        if (((sbyte)(zaArg1.Block[lptr] & 0x80)) != 0)
        {
            zlrcb.RCBWSEED = BitConverter.ToInt32(BitConverter.GetBytes(0x80000000), 0);
        }
        else if (zlLen == 2)
        {
            zlrcb.RCBWSEED = BitConverter.ToInt16(zaArg1.Block, zaArg1.Offset);
        }
        else if (zlLen == 4)
        {
            zlrcb.RCBWSEED = BitConverter.ToInt32(zaArg1.Block, zaArg1.Offset);
        }
        else
        {
            zlrcb.RCBWSEED = (int)(BitConverter.ToUInt32(zaArg1.Block, zaArg1.Offset) & 0x7fffffff);
        }
    }

    /// <summary>
    /// Widens the short to int so that a negative value still trips the sign test, then takes the
    /// 4-byte path.
    /// </summary>
    public static void JMP8RNIB(ILI zaili, ref short zaArg1, int zaArg1Len)
    {
        COBOLData zlBlock;

        zlBlock.Block = BitConverter.GetBytes((int)zaArg1);
        zlBlock.Offset = 0;
        zlBlock.Length = 4;
        JMP8RNIB(zaili, zlBlock, 4);
    }

    public static void JMP8RNIB(ILI zaili, ref int zaArg1, int zaArg1Len)
    {
        COBOLData zlBlock;

        zlBlock.Block = BitConverter.GetBytes(zaArg1);
        zlBlock.Offset = 0;
        zlBlock.Length = 4;
        JMP8RNIB(zaili, zlBlock, 4);
    }

    /// <summary>
    /// Passes all 8 bytes of the long with the caller's length, which selects the byte tested for
    /// the sign and the branch taken.
    /// </summary>
    public static void JMP8RNIB(ILI zaili, ref long zaArg1, int zaArg1Len)
    {
        COBOLData zlBlock;

        zlBlock.Block = BitConverter.GetBytes(zaArg1);
        zlBlock.Offset = 0;
        zlBlock.Length = 8;
        JMP8RNIB(zaili, zlBlock, zaArg1Len);
    }

    /*************************************************************************/
    /*  FUNCTION:                                                            */
    /*      This subroutine generates a random number based on the seed      */
    /*      previously generated.                                            */
    /*  INPUT:                                                               */
    /*      none                                                             */
    /*  OUTPUT:                                                              */
    /*      none                                                             */
    /*  MODULE STRUCTURE.                                                    */
    /*  JMP8RANB                    COBOL RANDOM intrinsic function          */
    /*                              runtime entry point.                     */
    /*************************************************************************/
    private static int JMP0RAND(ref int zaseed)
    {
        // Linear congruential step in unchecked int arithmetic, masked to 31 bits so the seed
        // stays in 0..0x7FFFFFFF; from seed 0 the next seed is 12345.
        zaseed = (((zaseed * 1103515245) + 12345) & 0x7fffffff);
        return zaseed;
    }
}
