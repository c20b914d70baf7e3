/*
 * Decodes a control record that lists a variable number of TO_FORM values: a three-digit count at
 * bytes 6 to 8 past Offset sizes the array, and each value is four encoded bytes.
 */
using System.Text;

namespace Pelvitia.COBOL.Runtime.IO.FileControl;

public sealed class CTLIS
{
    public char ctlisrid1;    // Resource Tape ID char 1
    public char ctlisrid2;    // Resource Tape ID char 2
    public char ctlism;    // I/O macro type: I=INPUT, O=OUTPUT
    public char ctlisrsv1;    // Reserved
    public char ctlisrsv2;    // Reserved
    public char ctlisrsv3;    // Reserved
    public int ctlisn;    // Number of TO_FORMs
    public string[] ctlisfov;     // TO_FORM value
    public CTLIS(COBOLData zarecord, FWAcom zafwaref)
    {
        ctlisrid1 = (char)zarecord.Block[zarecord.Offset + 0];
        ctlisrid2 = (char)zarecord.Block[zarecord.Offset + 1];
        ctlism = (char)zarecord.Block[zarecord.Offset + 2];
        ctlisrsv1 = (char)zarecord.Block[zarecord.Offset + 3];
        ctlisrsv2 = (char)zarecord.Block[zarecord.Offset + 4];
        ctlisrsv3 = (char)zarecord.Block[zarecord.Offset + 5];
        ctlisn = 0;
        // Each count byte minus 48 is one digit, so "002" gives 2.
        for (int i = 0; i < 3; i++)
        {
            ctlisn *= 10;
            ctlisn += zarecord.Block[zarecord.Offset + 6 + i] - 48;
        }
        ctlisfov = new string[ctlisn];
        // Value i starts at byte 9 + 4i, so a count of 2 reads bytes 9-12 and 13-16; a count of 0
        // leaves the array empty.
        for (int i = 0; i <= (ctlisn - 1); i++)
        {
            ctlisfov[i] = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 9 + (i * 4), 4);
        }
    }
}
