using System;

namespace Pelvitia.COBOL.Runtime.IO.FileControl;

/// <summary>
/// One printer character attribute entry, read at a given table offset. Bytes 2 and 3 are skipped.
/// </summary>
public sealed class ECPMDTBL
{
    public byte pmchratr;   // International Character Set Code
    public byte pmfntflg;   // Font flag
    public short pmchrsiz;  // Character size: Max height in 1/720 inch
    public short pmchrpic;  // Character spacing: Width in 1/720 inch
    public short pmfontnn;  // Font number: 1 to n
    public short pmchrang;  // Character angle: 0 degrees or 90 degrees
    public byte pmchrzom;   // Character expansion rate: 1 no expansion, 2 expansion
    public byte pmchrmag;   // Character magnification: Not used
    internal const byte ZCPMMOCS = 0x01;
    internal const byte ZCPMSOCS = 0x02;
    internal const byte ZCFNTFLG = 0x80;

    public ECPMDTBL(byte[] zaPrtAtrTable, int zaPrtAtrOffset)
    {
        pmchratr = zaPrtAtrTable[zaPrtAtrOffset];
        pmfntflg = zaPrtAtrTable[zaPrtAtrOffset + 1];
        // BitConverter reads using the byte order of the machine it runs on, so tables stored in a
        // different byte order come out wrong.
        pmchrsiz = System.BitConverter.ToInt16(zaPrtAtrTable, zaPrtAtrOffset + 4);
        pmchrpic = System.BitConverter.ToInt16(zaPrtAtrTable, zaPrtAtrOffset + 6);
        pmfontnn = System.BitConverter.ToInt16(zaPrtAtrTable, zaPrtAtrOffset + 8);
        pmchrang = System.BitConverter.ToInt16(zaPrtAtrTable, zaPrtAtrOffset + 10);
        // The byte reads need the entry to span at least 14 bytes from the offset.
        pmchrzom = zaPrtAtrTable[zaPrtAtrOffset + 12];
        pmchrmag = zaPrtAtrTable[zaPrtAtrOffset + 13];
    }
}
