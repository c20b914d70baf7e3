/*
 * Adds one 24-byte reserved text field, bytes 37 to 60, after the common control-record prefix.
 */
using System.Text;

namespace Pelvitia.COBOL.Runtime.IO.FileControl;
public sealed class CTLIIO : CTLICM
{
    public string ctliorsv;    //  Reserved
    public CTLIIO(COBOLData zarecord, FWAcom zafwaref) : base(zarecord, zafwaref)
    {
        ctliorsv = zafwaref.fwaencod_x.GetString(zarecord.Block, zarecord.Offset + 37, 24);
    }
}
