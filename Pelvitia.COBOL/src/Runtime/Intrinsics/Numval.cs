/*
 * Parses a display string (NUMVAL, or NUMVAL-C when a grouping byte is given) and stores its value
 * as binary at the destination. JMP8PRPS skips leading spaces, a sign and a currency string and
 * returns where the digits begin. The main loop builds the digits into a fixbuf while counting
 * places after the decimal point. JMP8PSPS then checks what follows. Any broken rule sends control
 * to yerrmes, which issues message 0x388 and zeroes the destination.
 */
namespace Pelvitia.COBOL.Runtime.Intrinsics;

using Pelvitia.COBOL.Runtime.ProgramControl;

public sealed class Numval
{
    private Numval()
    {
    }

    private const int ZCXSIZE = (int)12;
    /// <summary>
    /// At most 18 digits are accepted; zero digits or more than 18 is an error.
    /// </summary>
    private const int diglim = 18;

    /// <summary>
    /// zadecimal is the decimal-point byte and zacomma the grouping byte, 0 when grouping is not
    /// allowed; zadestscl is negated before reaching JMP8XTOB. Example with '.' and ',': " -1,234.5
    /// " skips past the '-', builds 12345 with zlscl -1, finds only spaces after, and stores
    /// -1234.5 at the destination's scale.
    /// </summary>
    public static void JMP8NVCB(ILI zaili, COBOLData zaarg1, int zaarg1len, COBOLData zacs, int zacslen, uint zadecimal, uint zacomma, COBOLData zadest, int zadestlen, int zadestscl)
    {
        byte zlmar;
        byte zlzmc;
        int zlk;
        int zlneg;
        int zlsignon;
        int zllo;
        int zldigcnt;
        int zlscl;
        int zldcmcnt;
        fixbuf zlxb1 = new fixbuf();
        fixbuf zlxb2 = new fixbuf();
        int zlscalarg;

        zlscalarg = (-zadestscl);
        zlmar = (byte)zadecimal;
        zlzmc = (byte)zacomma;
        zlsignon = 0;
        zlneg = 0;
        if (JMP8PRPS(zaili.ILIRCBA, zaarg1, zaarg1len, zacs, zacslen, out zlk, out zlsignon, out zlneg) != 0)
        {
            yerrmes(zaili.ILIRCBA, zlzmc, zadest, zadestlen);
            return;
        }

        zldigcnt = 0;
        zldcmcnt = 0;
        zlscl = 0;
        fixbuf.Clear(zlxb1);
        fixbuf.Clear(zlxb2);
        // Remembers where the digits start, so a grouping byte in that position is rejected.
        zllo = zlk;
        while (zlk < zaarg1len)
        {
            if ((zaarg1.Block[zaarg1.Offset + zlk] >= 0x30) && (zaarg1.Block[zaarg1.Offset + zlk] <= 0x39))
            {
                // Builds the integer digit by digit in zlxb1: JMP8MX10, then JMP8ADDX of the digit
                // placed in zlxb2.
                FixedPoint.JMP8MX10(zaili.ILIRCBA, zlxb1);
                zlxb2.b[0] = (uint)((uint)zaarg1.Block[zaarg1.Offset + zlk] & 0x0f);
                FixedPoint.JMP8ADDX(zaili.ILIRCBA, zlxb1, zlxb2, zlxb1);
                zldigcnt += 1;
                // Each digit after the decimal point lowers the scale by one; the total is applied
                // to zlxb1.scl once parsing ends.
                if (0 != zldcmcnt)
                {
                    zlscl--;
                }
            }
            else if (zaarg1.Block[zaarg1.Offset + zlk] == zlmar)
            {
                // A second decimal point is an error.
                if (0 != zldcmcnt)
                {
                    yerrmes(zaili.ILIRCBA, zlzmc, zadest, zadestlen);
                    return;
                }
                else
                {
                    zldcmcnt = 1;
                }
            }
            else if (zaarg1.Block[zaarg1.Offset + zlk] == zlzmc)
            {
                // A grouping byte is rejected in the first digit position, after the decimal
                // point, or whenever no grouping byte is configured (a 0x00 byte is then what
                // matches).
                if ((zlk == zllo) || (0 != zldcmcnt) || (0 == zlzmc))
                {
                    yerrmes(zaili.ILIRCBA, zlzmc, zadest, zadestlen);
                    return;
                }
                else if ((zlk == (zaarg1len - 1)) || (zaarg1.Block[zaarg1.Offset + zlk + 1] < 0x30 ||
                            zaarg1.Block[zaarg1.Offset + zlk + 1] > 0x39))
                {
                    // It must also be followed by a digit, so a trailing ',' or ",." fails.
                    yerrmes(zaili.ILIRCBA, zlzmc, zadest, zadestlen);
                    return;
                }
            }
            else
            {
                // Any other byte ends the number; JMP8PSPS decides whether what follows is
                // allowed.
                break;
            }
            zlk++;
        }
        if (0 == zldigcnt || zldigcnt > diglim)
        {
            yerrmes(zaili.ILIRCBA, zlzmc, zadest, zadestlen);
            return;
        }
        // zlk now points past the number; a trailing sign may set zlneg only if no leading sign
        // was seen.
        if (JMP8PSPS(zaili.ILIRCBA, zaarg1, zaarg1len, ref zlk, zlsignon, ref zlneg) != 0)
        {
            yerrmes(zaili.ILIRCBA, zlzmc, zadest, zadestlen);
            return;
        }
        zlxb1.scl += (sbyte)zlscl;
        if (0 != zlneg)
        {
            FixedPoint.JMP8NEGX(zaili.ILIRCBA, zlxb1);
        }
        TypeConvert.JMP8XTOB(zaili.ILIRCBA, zlxb1, zadest, zadestlen, zlscalarg);
        return;
    }

    /************************************************************************/
    /*  NUMVAL error message.                                               */
    /************************************************************************/
    private static void yerrmes(RCB zarcb, byte zacomma, COBOLData zadest, int zadestlen)
    {
        // Names the function in message 0x388 according to whether a grouping byte was given, then
        // fills all zadestlen bytes with zero as the result.
        if (zacomma == 0)
        {
            COBOLMessage.JMP1MESS(zarcb, 0x388, 0, null, new[] { "NUMVAL" });
        }
        else
        {
            COBOLMessage.JMP1MESS(zarcb, 0x388, 0, null, new[] { "NUMVAL-C" });
        }

        for (int zlj = 0; zlj < zadestlen; zlj++)
        {
            zadest.Block[zadest.Offset + zlj] = 0;
        }
    }

    /************************************************************************/
    /* NUMVAL pre-processor                                                */
    /************************************************************************/
    private static int JMP8PRPS(RCB zarcb, COBOLData zas, int zalen, COBOLData zacrncy, int zacslen, out int zak, out int zasignon, out int zaneg)
    {
        // Consumes, in order, leading spaces, one '+' or '-' with the spaces after it, and the
        // currency string with the spaces after it, leaving zak on the first byte of the number.
        // It returns 0 in every case, so all checks of the number come later.
        zasignon = 0;
        zaneg = 0;
        zak = 0;

        while (zak < zalen)
        {
            if (zas.Block[zas.Offset + zak] != (byte)' ')
            {
                break;
            }
            zak = zak + 1;
        }

        if (zak < zalen)
        {
            if ((zas.Block[zas.Offset + zak] == (byte)'-') || (zas.Block[zas.Offset + zak] == (byte)'+'))
            {
                zasignon = 1;
                if (zas.Block[zas.Offset + zak] == (byte)'-')
                {
                    zaneg = 1;
                }
                zak = zak + 1;
                while (zak < zalen)
                {
                    if (zas.Block[zas.Offset + zak] != (byte)' ')
                    {
                        break;
                    }
                    zak = zak + 1;
                }
            }
        }

        if (0 != zacslen)
        {
            // The currency string matches only when at least one byte follows it: "$5" with
            // currency "$" matches since 0 + 1 < 2, but "$" alone does not.
            if (zak + zacslen < zalen &&
               ByteBlock.Compare(zas.Block, zas.Offset + zak, zacrncy.Block, zacrncy.Offset, zacslen) == 0)
            {
                zak = zak + zacslen;
                while (zak < zalen)
                {
                    if (zas.Block[zas.Offset + zak] != (byte)' ')
                    {
                        break;
                    }
                    zak = zak + 1;
                }
            }
        }
        return 0;
    }

    /************************************************************************/
    /* NUMVAL post-processor                                               */
    /************************************************************************/
    private static int JMP8PSPS(RCB zarcb, COBOLData zas, int zalen, ref int zak, int zasignon,
                                ref int zaneg)
    {
        /* Look for trailing sign */
        while (zak < zalen && zas.Block[zas.Offset + zak] == (byte)' ')
        {
            zak = zak + 1;
        }

        // Without a leading sign, the first non-space byte after the number, if any, must be '+',
        // '-', "CR" or "DB"; "CR" and "DB" mean negative and any other byte fails, so "12 CR"
        // gives -12.
        if (0 == zasignon && zak < zalen)
        {
            byte checkValue = zas.Block[zas.Offset + zak];
            switch (checkValue)
            {
                case (byte)'+':
                    {
                        zaneg = 0;
                        zak = zak + 1;
                        break;
                    }
                case (byte)'-':
                    {
                        zaneg = 1;
                        zak = zak + 1;
                        break;
                    }
                case (byte)'C':
                    {
                        if (zak < zalen - 1 &&
                            zas.Block[zas.Offset + zak + 1] == (byte)'R')
                        {
                            zaneg = 1;
                            zak = zak + 2;
                        }
                        else
                        {
                            return 1;
                        }
                        break;
                    }
                case (byte)'D':
                    {
                        if (zak < zalen - 1 &&
                            zas.Block[zas.Offset + zak + 1] == (byte)'B')
                        {
                            zaneg = 1;
                            zak = zak + 2;
                        }
                        else
                        {
                            return 1;
                        }
                        break;
                    }
                default: return 1;
            }
        }

        /* Something after the sign */
        while (zak < zalen)
        {
            if (zas.Block[zas.Offset + zak++] != (byte)' ')
            {
                return 1;
            }
        }
        return 0;
    }
}
