/*
 * Converts an alphanumeric or numeric-display source into a national (double-byte) destination,
 * one wide character per source character. A setting read through JMP1GENV picks two mode flags
 * that decide how a few special characters map, and the item's code type picks the path. For UCS-2
 * code types the source is re-encoded with Encoding.Convert into a char buffer, mapped in place
 * through the Unicode table, padded and written back. Other code types map each source byte
 * through a byte-indexed table straight into the destination and pad with LIABLKN. Sign bits in
 * zaflag let a sign byte be skipped or an embedded sign be rebuilt as a plain digit.
 */
namespace Pelvitia.COBOL.Runtime.Intrinsics;

using Pelvitia.COBOL.Runtime.ProgramControl;
using System;
using System.Text;

/// <summary>
/// Holds only static tables and one static entry point; the private constructor keeps it from being
/// instantiated.
/// </summary>
public sealed class National
{
    private National()
    {
    }
    /// <summary>
    /// Bit masks tested against the low byte of zaflag: 0x80 marks a signed item, 0x20 a leading
    /// sign and 0x40 a sign held in its own byte; with 0x40 clear the sign shares a digit's byte.
    /// </summary>
    private const byte ZCSGNON = (byte)128;
    private const byte ZCSGNLED = (byte)32;
    private const byte ZCSGNSEP = (byte)64;
    private const ushort ZCDBCS = 65535;

    /// <summary>
    /// Name passed to JMP1GENV to read the mode setting that decides zlmode and zlmode3 below.
    /// </summary>
    private const string zlCBRNTN = "@CBR_FUNCTION_NATIONAL";

    /// <summary>
    /// Cap on the setting's length; only lengths 5, 6 and 11 select anything, so the cap just
    /// bounds zlk.
    /// </summary>
    private const int ZCMAXVL = 1024;
    /// <summary>
    /// ZCMODE1/ZCMODE2 are compared with zlmode and ZCMODE3/ZCMODE4 with zlmode3; the two pairs
    /// share the values 0 and 1, so each switch must test only its own variable.
    /// </summary>
    private const uint ZCMODE1 = (uint)0;
    private const uint ZCMODE2 = (uint)1;
    private const uint ZCMODE3 = (uint)0;
    private const uint ZCMODE4 = (uint)1;
    private const int LCTRUE = 0;
    private const int LCFALSE = -1;

    /// <summary>
    /// Unicode table for the UCS-2 path, 160 entries: a character c in 0x20..0x7E is looked up at c
    /// - 0x20 ('A', 0x41, reads index 33) and a half-width character in U+FF61..U+FF9F at c -
    /// 0xFF00 (U+FF61 reads index 97), so indices 95 and 96 are never reached.
    /// </summary>
    private static readonly char[] zlcnvtbu = new char[]
    {
        (char)0x3000, (char)0xFF01, (char)0x201D, (char)0xFF03, (char)0xFF04, (char)0xFF05, (char)0xFF06, (char)0x2019, (char)0xFF08,
        (char)0xFF09, (char)0xFF0A, (char)0xFF0B, (char)0xFF0C, (char)0xFF0D, (char)0xFF0E, (char)0xFF0F, (char)0xFF10, (char)0xFF11,
        (char)0xFF12, (char)0xFF13, (char)0xFF14, (char)0xFF15, (char)0xFF16, (char)0xFF17, (char)0xFF18, (char)0xFF19, (char)0xFF1A,
        (char)0xFF1B, (char)0xFF1C, (char)0xFF1D, (char)0xFF1E, (char)0xFF1F, (char)0xFF20, (char)0xFF21, (char)0xFF22, (char)0xFF23,
        (char)0xFF24, (char)0xFF25, (char)0xFF26, (char)0xFF27, (char)0xFF28, (char)0xFF29, (char)0xFF2A, (char)0xFF2B, (char)0xFF2C,
        (char)0xFF2D, (char)0xFF2E, (char)0xFF2F, (char)0xFF30, (char)0xFF31, (char)0xFF32, (char)0xFF33, (char)0xFF34, (char)0xFF35,
        (char)0xFF36, (char)0xFF37, (char)0xFF38, (char)0xFF39, (char)0xFF3A, (char)0xFF3B, (char)0xFFE5, (char)0xFF3D, (char)0xFF3E,
        (char)0xFF3F, (char)0xFF40, (char)0xFF41, (char)0xFF42, (char)0xFF43, (char)0xFF44, (char)0xFF45, (char)0xFF46, (char)0xFF47,
        (char)0xFF48, (char)0xFF49, (char)0xFF4A, (char)0xFF4B, (char)0xFF4C, (char)0xFF4D, (char)0xFF4E, (char)0xFF4F, (char)0xFF50,
        (char)0xFF51, (char)0xFF52, (char)0xFF53, (char)0xFF54, (char)0xFF55, (char)0xFF56, (char)0xFF57, (char)0xFF58, (char)0xFF59,
        (char)0xFF5A, (char)0xFF5B, (char)0xFF5C, (char)0xFF5D, (char)0xFF5E, (char)0x00FF, (char)0xFF60, (char)0x3002, (char)0x300C,
        (char)0x300D, (char)0x3001, (char)0x30FB, (char)0x30F2, (char)0x30A1, (char)0x30A3, (char)0x30A5, (char)0x30A7, (char)0x30A9,
        (char)0x30E3, (char)0x30E5, (char)0x30E7, (char)0x30C3, (char)0x30FC, (char)0x30A2, (char)0x30A4, (char)0x30A6, (char)0x30A8,
        (char)0x30AA, (char)0x30AB, (char)0x30AD, (char)0x30AF, (char)0x30B1, (char)0x30B3, (char)0x30B5, (char)0x30B7, (char)0x30B9,
        (char)0x30BB, (char)0x30BD, (char)0x30BF, (char)0x30C1, (char)0x30C4, (char)0x30C6, (char)0x30C8, (char)0x30CA, (char)0x30CB,
        (char)0x30CC, (char)0x30CD, (char)0x30CE, (char)0x30CF, (char)0x30D2, (char)0x30D5, (char)0x30D8, (char)0x30DB, (char)0x30DE,
        (char)0x30DF, (char)0x30E0, (char)0x30E1, (char)0x30E2, (char)0x30E4, (char)0x30E6, (char)0x30E8, (char)0x30E9, (char)0x30EA,
        (char)0x30EB, (char)0x30EC, (char)0x30ED, (char)0x30EF, (char)0x30F3, (char)0x309B, (char)0x309C
    };

    /// <summary>
    /// Byte-indexed table of 256 entries for code type LIAACP when zlmode is 0; each entry is the
    /// two-byte output written high byte first, and 0xFFFF marks a byte that begins a two-byte
    /// character, which is copied through unchanged.
    /// </summary>
    private static readonly char[] zlcnvtbl = new char[]
    {
        (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140,
        (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140,
        (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140,
        (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140,
        (char)0x8140, (char)0x8149, (char)0x8168, (char)0x8194, (char)0x8190, (char)0x8193, (char)0x8195, (char)0x8166,
        (char)0x8169, (char)0x816A, (char)0x8196, (char)0x817B, (char)0x8143, (char)0x817C, (char)0x8144, (char)0x815E,
        (char)0x824F, (char)0x8250, (char)0x8251, (char)0x8252, (char)0x8253, (char)0x8254, (char)0x8255, (char)0x8256,
        (char)0x8257, (char)0x8258, (char)0x8146, (char)0x8147, (char)0x8183, (char)0x8181, (char)0x8184, (char)0x8148,
        (char)0x8197, (char)0x8260, (char)0x8261, (char)0x8262, (char)0x8263, (char)0x8264, (char)0x8265, (char)0x8266,
        (char)0x8267, (char)0x8268, (char)0x8269, (char)0x826A, (char)0x826B, (char)0x826C, (char)0x826D, (char)0x826E,
        (char)0x826F, (char)0x8270, (char)0x8271, (char)0x8272, (char)0x8273, (char)0x8274, (char)0x8275, (char)0x8276,
        (char)0x8277, (char)0x8278, (char)0x8279, (char)0x816D, (char)0x818F, (char)0x816E, (char)0x814F, (char)0x8151,
        (char)0x8165, (char)0x8281, (char)0x8282, (char)0x8283, (char)0x8284, (char)0x8285, (char)0x8286, (char)0x8287,
        (char)0x8288, (char)0x8289, (char)0x828A, (char)0x828B, (char)0x828C, (char)0x828D, (char)0x828E, (char)0x828F,
        (char)0x8290, (char)0x8291, (char)0x8292, (char)0x8293, (char)0x8294, (char)0x8295, (char)0x8296, (char)0x8297,
        (char)0x8298, (char)0x8299, (char)0x829A, (char)0x816F, (char)0x8162, (char)0x8170, (char)0x8160, (char)0x8140,
        (char)0x8140, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0x8140, (char)0x8142, (char)0x8175, (char)0x8176, (char)0x8141, (char)0x8145, (char)0x8392, (char)0x8340,
        (char)0x8342, (char)0x8344, (char)0x8346, (char)0x8348, (char)0x8383, (char)0x8385, (char)0x8387, (char)0x8362,
        (char)0x815C, (char)0x8341, (char)0x8343, (char)0x8345, (char)0x8347, (char)0x8349, (char)0x834A, (char)0x834C,
        (char)0x834E, (char)0x8350, (char)0x8352, (char)0x8354, (char)0x8356, (char)0x8358, (char)0x835A, (char)0x835C,
        (char)0x835E, (char)0x8360, (char)0x8363, (char)0x8365, (char)0x8367, (char)0x8369, (char)0x836A, (char)0x836B,
        (char)0x836C, (char)0x836D, (char)0x836E, (char)0x8371, (char)0x8374, (char)0x8377, (char)0x837A, (char)0x837D,
        (char)0x837E, (char)0x8380, (char)0x8381, (char)0x8382, (char)0x8384, (char)0x8386, (char)0x8388, (char)0x8389,
        (char)0x838A, (char)0x838B, (char)0x838C, (char)0x838D, (char)0x838F, (char)0x8393, (char)0x814A, (char)0x814B,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0x8140, (char)0x8140, (char)0x8140
    };

    /// <summary>
    /// Indexed like zlcnvtbl and chosen when zlmode is 1; it differs from zlcnvtbl only at byte
    /// 0x60 and byte 0xB0.
    /// </summary>
    private static readonly char[] zlcnvtb2 = new char[]
    {
        (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140,
        (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140,
        (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140,
        (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140, (char)0x8140,
        (char)0x8140, (char)0x8149, (char)0x8168, (char)0x8194, (char)0x8190, (char)0x8193, (char)0x8195, (char)0x8166,
        (char)0x8169, (char)0x816A, (char)0x8196, (char)0x817B, (char)0x8143, (char)0x817C, (char)0x8144, (char)0x815E,
        (char)0x824F, (char)0x8250, (char)0x8251, (char)0x8252, (char)0x8253, (char)0x8254, (char)0x8255, (char)0x8256,
        (char)0x8257, (char)0x8258, (char)0x8146, (char)0x8147, (char)0x8183, (char)0x8181, (char)0x8184, (char)0x8148,
        (char)0x8197, (char)0x8260, (char)0x8261, (char)0x8262, (char)0x8263, (char)0x8264, (char)0x8265, (char)0x8266,
        (char)0x8267, (char)0x8268, (char)0x8269, (char)0x826A, (char)0x826B, (char)0x826C, (char)0x826D, (char)0x826E,
        (char)0x826F, (char)0x8270, (char)0x8271, (char)0x8272, (char)0x8273, (char)0x8274, (char)0x8275, (char)0x8276,
        (char)0x8277, (char)0x8278, (char)0x8279, (char)0x816D, (char)0x818F, (char)0x816E, (char)0x814F, (char)0x8151,
        (char)0x814D, (char)0x8281, (char)0x8282, (char)0x8283, (char)0x8284, (char)0x8285, (char)0x8286, (char)0x8287,
        (char)0x8288, (char)0x8289, (char)0x828A, (char)0x828B, (char)0x828C, (char)0x828D, (char)0x828E, (char)0x828F,
        (char)0x8290, (char)0x8291, (char)0x8292, (char)0x8293, (char)0x8294, (char)0x8295, (char)0x8296, (char)0x8297,
        (char)0x8298, (char)0x8299, (char)0x829A, (char)0x816F, (char)0x8162, (char)0x8170, (char)0x8160, (char)0x8140,
        (char)0x8140, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0x8140, (char)0x8142, (char)0x8175, (char)0x8176, (char)0x8141, (char)0x8145, (char)0x8392, (char)0x8340,
        (char)0x8342, (char)0x8344, (char)0x8346, (char)0x8348, (char)0x8383, (char)0x8385, (char)0x8387, (char)0x8362,
        (char)0x815B, (char)0x8341, (char)0x8343, (char)0x8345, (char)0x8347, (char)0x8349, (char)0x834A, (char)0x834C,
        (char)0x834E, (char)0x8350, (char)0x8352, (char)0x8354, (char)0x8356, (char)0x8358, (char)0x835A, (char)0x835C,
        (char)0x835E, (char)0x8360, (char)0x8363, (char)0x8365, (char)0x8367, (char)0x8369, (char)0x836A, (char)0x836B,
        (char)0x836C, (char)0x836D, (char)0x836E, (char)0x8371, (char)0x8374, (char)0x8377, (char)0x837A, (char)0x837D,
        (char)0x837E, (char)0x8380, (char)0x8381, (char)0x8382, (char)0x8384, (char)0x8386, (char)0x8388, (char)0x8389,
        (char)0x838A, (char)0x838B, (char)0x838C, (char)0x838D, (char)0x838F, (char)0x8393, (char)0x814A, (char)0x814B,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF,
        (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0xFFFF, (char)0x8140, (char)0x8140, (char)0x8140
    };

    /// <summary>
    /// Converts zabytlen bytes at zabytdat into the zadbllen-byte national item at zadbldat. zaili
    /// supplies the code type, encodings, pad settings and abend context, and the low byte of
    /// zaflag carries the sign bits. Only zadbldat is written; the source is only read.
    /// </summary>
    public static void JMP8NTNL(ILI zaili, COBOLData zabytdat, int zabytlen, COBOLData zadbldat, int zadbllen, uint zaflag)
    {
        // zloutmb/zlpzoc1 walk the source bytes and zloutnt/zlpzoc2 the destination bytes; the ACP
        // path indexes the shared arrays through these offsets directly.
        byte[] zloutmb = zabytdat.Block;
        int zloutmbp = zabytdat.Offset;
        byte[] zloutnt = zadbldat.Block;
        int zloutntp = zadbldat.Offset;

        // GetBytes returns the machine byte order, so on little-endian hosts [0] is the low byte,
        // which holds the sign bits.
        byte zlflag = BitConverter.GetBytes(zaflag)[0];
        string zlbuf;
        int zlk, result;
        char[] zlcnvtb;
        int zlresult;
        string zlresultd;
        char zlscwc = ' ';

        // Defaults when the setting is absent or unrecognised: zlmode 0 (MODE1 behaviour) and
        // zlmode3 1 (MODE4 behaviour).
        byte zlmode = 0;
        byte zlmode3 = 1;
        // Set when a digit rebuilt from an embedded sign already sits in the work buffer, so the
        // mapping pass must start at index 0 and cover one extra character.
        bool zleven = false;
        // Counts national characters produced on the UCS-2 path; padding continues from this
        // index.
        int zlj = 0;
        int zllength;

        // A null value is treated as length -1, so it falls into the default-mode branch below.
        zlbuf = COBOLEnvironment.JMP1GENV(zaili.ILILIAA.LIAPCBA, zlCBRNTN, 0);
        if (zlbuf != null)
        {
            zlk = zlbuf.Length;
        }
        else
        {
            zlk = -1;
        }
        if (ZCMAXVL < zlk)
        {
            zlk = ZCMAXVL;
        }

        // Lengths 1 to 4, 7 to 10 and over 11 keep the defaults. For example, "MODE2" (5
        // characters) sets zlmode 1, while "MODE2,MODE3" (11) also sets zlmode3 0, but only for
        // UCS-2 code types.
        if (0 >= zlk)
        {
            zlmode = 0;
        }
        else if (5 > zlk)
        {
            zlmode = 0;
        }
        else if (5 == zlk)
        {
            result = zlbuf.CompareTo("MODE2");
            if (0 == result)
            {
                zlmode = 1;
            }
            else
            {
                // Any other five-character value, MODE1 included, leaves mode 0.
                result = zlbuf.CompareTo("MODE1");
                zlmode = 0;
            }
        }
        else
        {
            // The MODE3/MODE4 suffix is honoured only when national data is UCS-2 (code types
            // LIAUCS2 and LIAACPUCS2); with LIAACP just the first mode is read.
            if ((LIA.LIAACPUCS2 == zaili.ILILIAA.LIACODE) || (LIA.LIAUCS2 == zaili.ILILIAA.LIACODE))
            {
                // A six-character value can set only the second flag: ",MODE3" gives zlmode3 0,
                // anything else gives 1, and zlmode stays 0.
                if (6 == zlk)
                {
                    zlmode = 0;
                    result = zlbuf.CompareTo(",MODE3");
                    if (0 == result)
                    {
                        zlmode3 = 0;
                    }
                    else
                    {
                        zlmode3 = 1;
                    }
                }
                else if (11 == zlk)
                {
                    // The four eleven-character combinations; an unmatched value falls through to
                    // the MODE1,MODE4 result.
                    result = zlbuf.CompareTo("MODE2,MODE3");
                    if (0 == result)
                    {
                        zlmode = 1;
                        zlmode3 = 0;
                    }
                    else
                    {
                        result = zlbuf.CompareTo("MODE2,MODE4");
                        if (0 == result)
                        {
                            zlmode = 1;
                            zlmode3 = 1;
                        }
                        else
                        {
                            result = zlbuf.CompareTo("MODE1,MODE3");
                            if (0 == result)
                            {
                                zlmode = 0;
                                zlmode3 = 0;
                            }
                            else
                            {
                                zlmode = 0;
                                zlmode3 = 1;
                            }
                        }
                    }
                }
            }
            else
            {
                zlmode = 0;
            }
        }

        // The two byte-indexed tables serve only code type LIAACP (national data in the code
        // page); the others use the Unicode table.
        if (LIA.LIAACP == zaili.ILILIAA.LIACODE)
        {
            if (1 == zlmode)
            {
                zlcnvtb = zlcnvtb2;
            }
            else
            {
                zlcnvtb = zlcnvtbl;
            }
        }
        else
        {
            // Every code type other than LIAACP gets the Unicode table, including the UCS-2 types
            // handled by the first branch below.
            zlcnvtb = zlcnvtbu;
        }

        // zllmult is the number of source bytes still to convert and shrinks as sign bytes are
        // consumed; zllslen is the destination size in bytes.
        uint zllmult = (uint)zabytlen;
        uint zllslen = (uint)zadbllen;
        uint zlgcnt, zlwcnt;

        int zlpzoc1 = zloutmbp;

        int zlpzoc2 = zloutntp;

        /* Determine type of external data representation and process */
        if ((LIA.LIAACPUCS2 == zaili.ILILIAA.LIACODE) || (LIA.LIAUCS2 == zaili.ILILIAA.LIACODE))
        {
            // UTFuwork starts as the destination's current contents decoded with LIAENCODING_N;
            // converted characters overwrite its front, and the rest is padded before the buffer
            // is written back.
            char[] UTFuwork = zaili.ILILIAA.LIAENCODING_N.GetChars(zadbldat.Block, zadbldat.Offset, zadbllen);
            int sptr = 0;
            // Each source byte needs two destination bytes: 5 source bytes into an 8-byte item
            // gives 10 > 8 and abends with code 9999 before any conversion.
            if (zllmult * 2 > zllslen)
            {
                Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 9999, null);
            }

            if (zllmult > 0)
            {
                if ((zlflag & ZCSGNON) != 0)
                {
                    // A separate sign byte is dropped: a leading one by stepping past it, a
                    // trailing one by shortening the length so the conversion stops before it.
                    if ((zlflag & ZCSGNSEP) != 0)
                    {
                        /* SEPARATE */
                        if ((zlflag & ZCSGNLED) != 0)
                        {
                            zlpzoc1++; /* skip sign */
                        }
                        zllmult--;
                    }
                    else
                    {
                        /* embedded */
                        if ((zlflag & ZCSGNLED) != 0)
                        {
                            // Embedded leading sign: the first byte's low nibble is rebuilt as an
                            // ASCII digit (low nibble 5 gives '5') in UTFuwork[0], and sptr
                            // becomes 1 so the converted text lands after it.
                            UTFuwork[sptr++] = (char)((zloutmb[zlpzoc1] & 0x0f) | 0x30);
                            zlpzoc1++;
                            zllmult--;
                        }
                        else
                        {
                            /* trailing */
                            UTFuwork[sptr + zllmult - 1] = (char)((zloutmb[zlpzoc1 + zllmult - 1] & 0x0f) | 0x30);
                            // The digit rebuilt from the last byte now sits at the final character
                            // position; shortening the length keeps the conversion from
                            // overwriting it.
                            zllmult--;
                        }

                        zleven = true;
                    }
                }

                // Becomes the count of converted bytes (two per UTF-16 character) and bounds the
                // mapping loops.
                uint workCnt = zllmult;
                /* convert character attribute data */
                if (zllmult > 0)
                {
                    byte[] output = null;
                    try
                    {
                        // Re-encodes the remaining source bytes from LIAENCODING_X to
                        // LIAENCODING_N; a failure abends with code 0x56, carrying the exception's
                        // message.
                        output = Encoding.Convert(zaili.ILILIAA.LIAENCODING_X, zaili.ILILIAA.LIAENCODING_N, zloutmb, zlpzoc1, (int)zllmult);

                    }
                    catch (Exception ex)
                    {
                        Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 0x56, COBOLMessage.JMP1MESS(zaili.ILIRCBA, 0x56, 0, ex, Msgid.U, ex.Message), ex);
                    }

                    if (output != null)
                    {
                        // The byte count is capped at the work buffer's size in bytes, and the
                        // copy places the converted text at character sptr, after a rebuilt
                        // leading digit if there is one.
                        workCnt = (uint)((UTFuwork.Length * 2 <= output.Length) ? UTFuwork.Length * 2 : output.Length);
                        ByteBlock.Copy(UTFuwork, sptr * 2, output, 0, (int)workCnt);
                        // 0 means the converted text is in place; -1 (no output) leads to the 0x56
                        // abend below, with the value shown in hex.
                        zlresult = 0;
                    }
                    else
                    {
                        zlresult = -1;
                    }

                    if (0 != zlresult)
                    {
                        zlresultd = string.Format("0x{0:x}", zlresult);
                        Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA, 0x56, COBOLMessage.JMP1MESS(zaili.ILIRCBA, 0x56, 0, null, Msgid.U, zlresultd));
                    }
                }
                // The extra 2 bytes count the rebuilt digit as one more character, and resetting
                // sptr starts the mapping at the buffer's front. Example: an embedded leading sign
                // with 3 source bytes converts 2 bytes into 4, workCnt becomes 6, and three
                // characters are mapped from index 0.
                if (zleven)
                {
                    workCnt += 2;
                    sptr = 0;
                }
                // Each case walks workCnt / 2 characters in place. The MODE3 variants (zlmode3 0)
                // give '-' and '~' fixed replacements and keep '~' out of the table lookup, while
                // MODE4 sends '~' through the table. The MODE1 variants also give '`' and U+FF70
                // fixed replacements before the table is tried. Characters outside 0x20..0x7E and
                // U+FF61..U+FF9F stay as converted.
                switch ((uint)zlmode)
                {
                    case ZCMODE2:
                        switch ((uint)zlmode3)
                        {
                            case ZCMODE3:
                                while (zlj < workCnt / 2)
                                {
                                    if (('-' == UTFuwork[sptr + zlj]))
                                    {
                                        UTFuwork[sptr + zlj] = '−';
                                    }
                                    else if ('~' == UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = '〜';
                                    else if (' ' <= UTFuwork[sptr + zlj] && '~' > UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = zlcnvtb[UTFuwork[sptr + zlj] - 0x20];
                                    else if (0xFF61 <= UTFuwork[sptr + zlj] && 0xFF9F >= UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = zlcnvtb[UTFuwork[sptr + zlj] - 0xFF00 + 0x00];
                                    zlj++;
                                }
                                break;
                            case ZCMODE4:
                                while (zlj < workCnt / 2)
                                {
                                    if (' ' <= UTFuwork[sptr + zlj] && '~' >= UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = zlcnvtb[UTFuwork[sptr + zlj] - 0x20];
                                    else if (0xFF61 <= UTFuwork[sptr + zlj] && 0xFF9F >= UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = zlcnvtb[UTFuwork[sptr + zlj] - 0xFF00 + 0x00];
                                    zlj++;
                                }
                                break;
                        }
                        break;
                    case ZCMODE1:
                        switch ((uint)zlmode3)
                        {
                            case ZCMODE3:
                                while (zlj < workCnt / 2)
                                {
                                    if ('-' == UTFuwork[sptr + zlj])
                                    {
                                        UTFuwork[sptr + zlj] = '−';
                                    }
                                    else if ('~' == UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = '〜';
                                    else if ('`' == UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = '‘';
                                    else if (0xFF70 == UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = '―';
                                    else if (' ' <= UTFuwork[sptr + zlj] && '~' > UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = zlcnvtb[UTFuwork[sptr + zlj] - 0x20];
                                    else if (0xFF61 <= UTFuwork[sptr + zlj] && 0xFF9F >= UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = zlcnvtb[UTFuwork[sptr + zlj] - 0xFF00];
                                    zlj++;
                                }
                                break;
                            case ZCMODE4:
                                while (zlj < workCnt / 2)
                                {
                                    if ('`' == UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = '‘';
                                    else if (0xFF70 == UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = '―';
                                    else if (' ' <= UTFuwork[sptr + zlj] && '~' >= UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = zlcnvtb[UTFuwork[sptr + zlj] - 0x20];
                                    else if (0xFF61 <= UTFuwork[sptr + zlj] && 0xFF9F >= UTFuwork[sptr + zlj]) UTFuwork[sptr + zlj] = zlcnvtb[UTFuwork[sptr + zlj] - 0xFF00];
                                    zlj++;
                                }
                                break;
                        }
                        break;
                }
            }

            // When LIABASP is false the pad character is U+3000 instead of an ASCII space.
            if (!zaili.ILILIAA.LIABASP)
            {
                zlscwc = '\u3000';
            }
            // Pads from the last produced character to the end of the item, counted in two-byte
            // characters: a 10-byte item holding 3 converted characters gets 2 pad characters.
            zllength = zadbllen / 2;
            while (zllength > zlj)
            {
                UTFuwork[sptr + zlj++] = zlscwc;
            }

            // The whole work buffer, converted text plus padding, is copied back over the
            // destination's zadbllen bytes.
            ByteBlock.Copy(zadbldat.Block, zadbldat.Offset, UTFuwork, 0, zadbllen);
        }
        else
        {
            // On the byte-table path, zlgcnt counts source bytes consumed and zlwcnt destination
            // bytes written, while zlpzoc1 and zlpzoc2 move through the arrays.
            zlgcnt = 0;
            zlwcnt = 0;

            // An item shorter than one two-byte character gets no conversion; only the padding
            // step below can touch it.
            if ((zllmult > 0) && (zllslen > 1))
            {
                // Only a separate sign byte is removed here (a leading one is skipped, a trailing
                // one is excluded by the length); embedded signs are handled as digits below.
                if (((zlflag & ZCSGNON) != 0) && ((zlflag & ZCSGNSEP) != 0))
                {
                    if ((zlflag & ZCSGNLED) != 0)
                    {
                        zlpzoc1++; /* skip sign */
                    }

                    zllmult--;
                }

                if (zllmult > 0)
                {
                    /* convert character attribute data */
                    if ((zlflag & ZCSGNON) != 0 && (zlflag & ZCSGNSEP) == 0 && (zlflag & ZCSGNLED) != 0)
                    {
                        // Embedded leading sign: the first byte's low nibble is made into an ASCII
                        // digit and looked up in the table, and its two-byte form is written high
                        // byte first.
                        zloutnt[zlpzoc2] = (byte)(zlcnvtb[(byte)(zloutmb[zlpzoc1] & 0x0f) | 0x30] >> 8);
                        zloutnt[zlpzoc2 + 1] = (byte)(zlcnvtb[(byte)(zloutmb[zlpzoc1] & 0x0f) | 0x30] & 0x00ff);
                        zlpzoc1++;
                        zlgcnt++;
                        zlpzoc2 += 2;
                        zlwcnt += 2;
                    }

                    // The loop stops one byte short of the end, so a lead byte in the last
                    // position is never paired with a byte outside the source; the last byte is
                    // handled after the loop.
                    uint zllast = zllmult - 1;
                    while (zlgcnt < zllast)
                    {
                        // A 0xFFFF entry marks the first byte of a two-byte character: both bytes
                        // are copied as they are and count as one output character.
                        if (zlcnvtb[zloutmb[zlpzoc1]] == 0xffff)
                        {
                            zloutnt[zlpzoc2] = zloutmb[zlpzoc1];
                            zloutnt[zlpzoc2 + 1] = zloutmb[zlpzoc1 + 1];
                            zlpzoc1 += 2;
                            zlgcnt += 2;
                        }
                        else
                        {
                            // Single-byte character: the table value is written high byte first.
                            zloutnt[zlpzoc2] = (byte)(zlcnvtb[zloutmb[zlpzoc1]] >> 8);
                            zloutnt[zlpzoc2 + 1] = (byte)(zlcnvtb[zloutmb[zlpzoc1]] & 0x00ff);
                            zlpzoc1++;
                            zlgcnt += 1;
                        }
                        zlpzoc2 += 2;
                        zlwcnt += 2;
                    }
                    // Runs only when exactly one source byte is left. Example: with 3 bytes laid
                    // out lead, trail, single, the loop consumes 2 and the single byte is mapped
                    // here; laid out single, lead, trail, the loop consumes all 3 and this is
                    // skipped.
                    if (zlgcnt == zllmult - 1)
                    {
                        // Embedded trailing sign: the last byte becomes the digit of its low
                        // nibble.
                        if ((zlflag & ZCSGNON) != 0 && (zlflag & ZCSGNSEP) == 0 && (zlflag & ZCSGNLED) == 0)
                        {
                            zloutnt[zlpzoc2] = (byte)(zlcnvtb[(zloutmb[zlpzoc1] & 0xf) | 0x30] >> 8);
                            zloutnt[zlpzoc2 + 1] = (byte)(zlcnvtb[(zloutmb[zlpzoc1] & 0xf) | 0x30] & 0x00ff);
                            zlpzoc1++;
                            zlgcnt += 1;
                            zlpzoc2 += 2;
                            zlwcnt += 2;
                        }
                        else if (zlcnvtb[zloutmb[zlpzoc1]] == 0xffff)
                        {
                            // A lead byte with no partner is replaced by the LIABLKN blank;
                            // zlpzoc1 stays put because no more source bytes are read.
                            zloutnt[zlpzoc2] = zaili.ILILIAA.LIABLKN[0];
                            zloutnt[zlpzoc2 + 1] = zaili.ILILIAA.LIABLKN[1];
                            zlgcnt += 1;
                            zlpzoc2 += 2;
                            zlwcnt += 2;
                        }
                        else
                        {
                            zloutnt[zlpzoc2] = (byte)(zlcnvtb[zloutmb[zlpzoc1]] >> 8);
                            zloutnt[zlpzoc2 + 1] = (byte)(zlcnvtb[zloutmb[zlpzoc1]] & 0x00ff);
                            zlpzoc1++;
                            zlgcnt += 1;
                            zlpzoc2 += 2;
                            zlwcnt += 2;
                        }
                    }
                }
            }

            // The guard keeps the unsigned zllslen - 1 from wrapping to a huge limit for an empty
            // item. Pairs are written while a full pair still fits: a 7-byte item with 2 bytes
            // written gets pairs at 2 and 4, and its odd last byte is left as it was.
            if (zllslen != 0)
            {
                uint zlslast = zllslen - 1;
                while (zlwcnt < zlslast)
                {
                    zloutnt[zlpzoc2] = zaili.ILILIAA.LIABLKN[0];
                    zloutnt[zlpzoc2 + 1] = zaili.ILILIAA.LIABLKN[1];
                    zlpzoc2 += 2;
                    zlwcnt += 2;
                }
            }
        }
    }
}
