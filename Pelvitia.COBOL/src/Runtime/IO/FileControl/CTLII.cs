/*
 * Extends the common control-record prefix with printing parameters read from bytes 37 to 99 past
 * Offset, so the record must hold at least 100 bytes. Short codes are decoded with the FWAcom
 * encoding, flag characters are raw bytes, and WIDTH and the four PRINTRULE values are four-digit
 * decimal fields with a blank default.
 */
using System.Text;

namespace Pelvitia.COBOL.Runtime.IO.FileControl;

public sealed class CTLII : CTLICM
{
    public string ctliixt1;     // Data control chararacter EXTENTION 1
    public string ctliixt2;     // Data control chararacter EXTENTION 2
    public string ctliixt3;      // Data control chararacter EXTENTION 3
    public string ctliixt4;      // Data control chararacter EXTENTION 4
    public char ctliilod;    // Data control character ACTION value
    public char ctliiofs;    // Data control character OFFSET value
    public string ctliipfm;     // PAGEFORMAT value
    public string ctliisiz;     // COPYSIZE value
    public string ctliihop;     // PRINTOPTION value
    public string ctliistk;     // PAGESTACK value
    public char ctliisid;    // RECORDSIDE value
    public char ctliipst;    // RESETPAGING value
    public char ctliipra;    // PRINTALIGN value
    public char[] ctliibd;    // BACKSPACE value
    public int ctliiwid;    // WIDTH value
    public int[] ctliipro;    // PRINTRULE value
    public string ctliidoc;     // DOCOUNT value
    public string ctliinrv;     // NORECVAR value
    /// <summary>
    /// The base constructor runs first and fills the fields from bytes 0 to 36.
    /// </summary>
    public CTLII(COBOLData zarecord, FWAcom zafwaref) : base(zarecord, zafwaref)
    {
        // Four 4-byte extension strings occupy bytes 37 to 52.
        ctliixt1 = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 37, 4);
        ctliixt2 = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 41, 4);
        ctliixt3 = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 45, 4);
        ctliixt4 = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 49, 4);
        // Bytes 53 to 66 hold, in this fixed order, ACTION, OFFSET, PAGEFORMAT of two bytes,
        // COPYSIZE of three, PRINTOPTION of two, PAGESTACK of two, then RECORDSIDE, RESETPAGING
        // and PRINTALIGN as single bytes.
        ctliilod = (char)zarecord.Block[zarecord.Offset + 53];
        ctliiofs = (char)zarecord.Block[zarecord.Offset + 54];
        ctliipfm = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 55, 2);
        ctliisiz = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 57, 3);
        ctliihop = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 60, 2);
        ctliistk = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 62, 2);
        ctliisid = (char)zarecord.Block[zarecord.Offset + 64];
        ctliipst = (char)zarecord.Block[zarecord.Offset + 65];
        ctliipra = (char)zarecord.Block[zarecord.Offset + 66];
        // BACKSPACE keeps its four raw bytes, 67 to 70, as characters without decoding.
        ctliibd = new char[4];
        ctliibd[0] = (char)zarecord.Block[zarecord.Offset + 67];
        ctliibd[1] = (char)zarecord.Block[zarecord.Offset + 68];
        ctliibd[2] = (char)zarecord.Block[zarecord.Offset + 69];
        ctliibd[3] = (char)zarecord.Block[zarecord.Offset + 70];
        // If any of the four WIDTH bytes, 71 to 74, is not a blank (32), all four are read as
        // decimal digits, so "0132" gives 132; only four blanks select the default 9999.
        if (zarecord.Block[zarecord.Offset + 71] != 32 || zarecord.Block[zarecord.Offset + 72] != 32
            || zarecord.Block[zarecord.Offset + 73] != 32 || zarecord.Block[zarecord.Offset + 74] != 32)
        {
            ctliiwid = 0;
            for (int i = 0; i < 4; i++)
            {
                ctliiwid *= 10;
                ctliiwid += zarecord.Block[zarecord.Offset + 71 + i] - 48;
            }
        }
        else
            ctliiwid = 9999;
        // PRINTRULE holds four 4-byte numeric groups starting at 75, 79, 83 and 87, each parsed by
        // the same rule as WIDTH: all blanks give 9999, otherwise four digits.
        ctliipro = new int[4];
        if (zarecord.Block[zarecord.Offset + 75] != 32 || zarecord.Block[zarecord.Offset + 76] != 32
            || zarecord.Block[zarecord.Offset + 77] != 32 || zarecord.Block[zarecord.Offset + 78] != 32)
        {
            ctliipro[0] = 0;
            for (int i = 0; i < 4; i++)
            {
                ctliipro[0] *= 10;
                ctliipro[0] += zarecord.Block[zarecord.Offset + 75 + i] - 48;
            }
        }
        else
            ctliipro[0] = 9999;
        // Second group, bytes 79 to 82.
        if (zarecord.Block[zarecord.Offset + 79] != 32 || zarecord.Block[zarecord.Offset + 80] != 32
            || zarecord.Block[zarecord.Offset + 81] != 32 || zarecord.Block[zarecord.Offset + 82] != 32)
        {
            ctliipro[1] = 0;
            for (int i = 0; i < 4; i++)
            {
                ctliipro[1] *= 10;
                ctliipro[1] += zarecord.Block[zarecord.Offset + 79 + i] - 48;
            }
        }
        else
            ctliipro[1] = 9999;
        // Third group, bytes 83 to 86.
        if (zarecord.Block[zarecord.Offset + 83] != 32 || zarecord.Block[zarecord.Offset + 84] != 32
            || zarecord.Block[zarecord.Offset + 85] != 32 || zarecord.Block[zarecord.Offset + 86] != 32)
        {
            ctliipro[2] = 0;
            for (int i = 0; i < 4; i++)
            {
                ctliipro[2] *= 10;
                ctliipro[2] += zarecord.Block[zarecord.Offset + 83 + i] - 48;
            }
        }
        else
            ctliipro[2] = 9999;
        // Fourth group, bytes 87 to 90, ends the numeric area.
        if (zarecord.Block[zarecord.Offset + 87] != 32 || zarecord.Block[zarecord.Offset + 88] != 32 
            || zarecord.Block[zarecord.Offset + 89] != 32 || zarecord.Block[zarecord.Offset + 90] != 32)
        {
            ctliipro[3] = 0;
            for (int i = 0; i < 4; i++)
            {
                ctliipro[3] *= 10;
                ctliipro[3] += zarecord.Block[zarecord.Offset + 87 + i] - 48;
            }
        }
        else
            ctliipro[3] = 9999;
        // DOCOUNT takes bytes 91 to 94 and NORECVAR the last five, 95 to 99.
        ctliidoc = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 91, 4);
        ctliinrv = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 95, 5);
    }
}
