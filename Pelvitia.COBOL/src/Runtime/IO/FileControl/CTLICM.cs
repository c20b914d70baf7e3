/*
 * Decodes the fixed 37-byte common prefix of a control record in a COBOLData block, counted from
 * its Offset; CTLII and CTLIIO extend it from byte 37 on. Text goes through the FWAcom encoding,
 * single characters are raw byte values, and counts are three decimal digits, each byte minus 48.
 */
using System.Text;

namespace Pelvitia.COBOL.Runtime.IO.FileControl;

public class CTLICM
{
    public char ctliirid1;    // Resource Tape ID char 1 
    public char ctliirid2;    // Resource Tape ID char 2
    public char ctliim;    // I/O macro type: I=INPUT, O=OUTPUT, S=SYSIN, T=SYSOUT, E=SYSERR
    public string ctliifov;     // TO_FORM value
    public int ctliir;    // Remaining records
    public int ctliic;    // Created record
    public string ctliifcb;     // FCB name
    public string ctliifid;     // File identifier
    public string ctliicmd;     // Macro code
    public int ctliis;    // Spilled record
    public byte ctliit;    // Spilled on tape if ON
    public string ctliifrm;     // FORM value

    /// <summary>
    /// Byte layout past Offset: 3-6 TO_FORM, 7-9 remaining, 10-12 created, 13-16 FCB, 17-24 file
    /// id, 25-28 macro code, 29-31 spilled, 32 tape digit, 33-36 FORM.
    /// </summary>
    public CTLICM(COBOLData zarecord, FWAcom zafwaref)
    {
        ctliirid1 = (char)zarecord.Block[zarecord.Offset];
        ctliirid2 = (char)zarecord.Block[zarecord.Offset + 1];
        ctliim = (char)zarecord.Block[zarecord.Offset + 2];
        ctliifov = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 3, 4);
        ctliifcb = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 13, 4);
        ctliicmd = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 25, 4);
        ctliifid = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 17, 8);
        ctliic = 0;
        // Created is parsed first because the remaining count falls back to it.
        for (int i = 0; i < 3; i++)
        {
            ctliic *= 10;
            ctliic += zarecord.Block[zarecord.Offset + 10 + i] - 48;
        }
        // Remaining is read only for a non-blank TO_FORM; a parsed 0 takes the created count, so
        // "000" with "120" created gives 120.
        if (ctliifov != "    ")
        {
            ctliir = 0;
            for (int i = 0; i < 3; i++)
            {
                ctliir *= 10;
                ctliir += zarecord.Block[zarecord.Offset + 7 + i] - 48;
            }
            if (ctliir == 0)
                ctliir = ctliic;
        }
        else
            ctliir = 0;
        // Spilled count and tape digit are read only for a non-blank macro code; the tape byte is
        // one digit, so '1' gives 1.
        if (ctliicmd != "    ")
        {
            ctliis = 0;
            for (int i = 0; i < 3; i++)
            {
                ctliis *= 10;
                ctliis += zarecord.Block[zarecord.Offset + 29 + i] - 48;
            }
            ctliit = (byte)(zarecord.Block[zarecord.Offset + 32] - 48);
        }
        else
        {
            ctliis = 0;
            ctliit = 0;
        }
        ctliifrm = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 33, 4);
    }
}
