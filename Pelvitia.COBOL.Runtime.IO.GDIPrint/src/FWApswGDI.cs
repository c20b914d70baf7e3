using System;
using System.Runtime.InteropServices;

namespace Pelvitia.COBOL.Runtime.IO.GDIPrint
{
    /// <summary>
    /// Work area of a print file open on a printer (FWApsw.fwsfwapsw), made by the OPEN
    /// (NonFormat5PGDI.yobswind): the printer, its DEVMODE copies and device context, the
    /// print information, the fonts of the four faces (base and gothic, upright and rotated,
    /// each in twelve sizes), the page position and the FCB tables.
    /// </summary>
    internal sealed class FWApswGDI
    {
        /// <summary>Printer name, port, printer handle, device context and resolution (dpi).</summary>
        internal string fwsprtyp;
        internal string fwsprpot;
        internal IntPtr fwsphndl;
        internal IntPtr fwshdc;
        internal uint fwsprdpi;
        internal uint fwspxdpi;

        /// <summary>DEVMODE of the driver, the one the file asks for, and the merged one.</summary>
        internal DEVMODE fwsdvdma;
        internal DEVMODE fwsindma;
        internal DEVMODE fwsmydma;

        /// <summary>
        /// Print information file and font table (@CBR_PrintInfoFile, @CBR_PrintFontTable or the
        /// INF( and FONT( options of the port), paper size, form and channel default.
        /// </summary>
        internal string fwsprtif;
        internal int fwsprtil;
        internal string fwsfnttb;
        internal int fwsfnttl;
        internal byte fwsppsize;
        internal byte fwsprform;
        internal short fwsppid;
        internal string fwsppname;
        internal byte fwschdef;
        internal ZGPRTINF fwsprtfa = new ZGPRTINF();

        /// <summary>
        /// fwsflag1: 0x01 binding offsets, 0x02 no overlay, 0x04, 0x08 page started, 0x10 first
        /// WRITE done, 0x20 user FCB, 0x40 LP form (8 LPI), 0x80 cut form. fwsflag2: 0x20
        /// document started, 0x40 Courier New found, 0x80 font types mixed. fwsflag3: 0x80 look
        /// for Courier New only.
        /// </summary>
        internal byte fwsflag1;
        internal byte fwsflag2;
        internal byte fwsflag3;

        /// <summary>
        /// Font enumeration results (see Enumpsw) and the logical fonts of the four faces.
        /// fwsfntf3 0x08, 0x04, 0x02, 0x01: the face is ready (base, rotated base, gothic,
        /// rotated gothic).
        /// </summary>
        internal int fwsfnccd;
        internal byte fwsfntyp;
        internal byte fwsfntfg;
        internal byte fwsfntf2;
        internal byte fwsfntf3;
        internal int fwsftype;
        internal string fwsufnt1, fwsufnt2, fwsufnt3, fwsufnt4;
        internal LOGFONT[] fwsmlgft = new LOGFONT[12];
        internal LOGFONT[] fwstmlgf = new LOGFONT[12];
        internal LOGFONT[] fwsglgft = new LOGFONT[12];
        internal LOGFONT[] fwstglgf = new LOGFONT[12];

        /// <summary>Font handles of a face that does not scale, one per size (points x 10).</summary>
        internal IntPtr fwshm035, fwshm045, fwshm053, fwshm060, fwshm070, fwshm090, fwshm105, fwshm120, fwshm140, fwshm180, fwshm210, fwshm240;
        internal IntPtr fwstm035, fwstm045, fwstm053, fwstm060, fwstm070, fwstm090, fwstm105, fwstm120, fwstm140, fwstm180, fwstm210, fwstm240;
        internal IntPtr fwshg035, fwshg045, fwshg053, fwshg060, fwshg070, fwshg090, fwshg105, fwshg120, fwshg140, fwshg180, fwshg210, fwshg240;
        internal IntPtr fwstg035, fwstg045, fwstg053, fwstg060, fwstg070, fwstg090, fwstg105, fwstg120, fwstg140, fwstg180, fwstg210, fwstg240;

        /// <summary>
        /// Position on the page in dots: current line, X and Y, page depth, physical margins,
        /// binding offsets (front and back), width, and the widths of the characters drawn.
        /// </summary>
        internal uint fwslinct;
        internal uint fwsxofst;
        internal uint fwsyofst;
        internal uint fwspagdt;
        internal int fwspplen;
        internal uint fwsxline;
        internal uint fwsyline;
        internal uint fwsofstx;
        internal uint fwsofsty;
        internal uint fwsofsbx;
        internal uint fwsofsby;
        internal uint fwswidth;
        internal int[] fwspicha;

        /// <summary>
        /// FCB tables (lines per inch of each line, channel of each line; element 0 the line
        /// count): the built-in 66 lines, the default FCB, the one of an I1 record, the one in
        /// use, and its name.
        /// </summary>
        internal byte[] fwsfcb66 = new byte[67];
        internal byte[] fwschl14 = new byte[67];
        internal byte[] fwsdfcda;
        internal byte[] fwsdchla;
        internal byte[] fwsifcda;
        internal byte[] fwsichla;
        internal byte[] fwsfcda;
        internal byte[] fwschnla;
        internal string fwsfcbnm;

        /// <summary>Binding edges of the front and back page ('L', 'R', 'U', 'D').</summary>
        internal char fwsbndpf, fwsbndpb, fwsbndlf, fwsbndlb;

        /// <summary>
        /// Overlay: its name, the engine's parameter blocks, output mode ('G' GDI), the chain of
        /// work areas and the saved sequence area.
        /// </summary>
        internal string fwsfovl;
        internal FOPR_PARABLK fwsovlpa;
        internal FOPR_PARABLK2 fwsprbk2 = new FOPR_PARABLK2();
        internal char fwsprtsq;
        internal ZSWLT fwsbflst;
        internal IntPtr fwsseqpa;
    }

    /// <summary>
    /// What the font enumeration callback (NonFormat5PGCH.JMP5ENUM) fills, passed as its lParam.
    /// fwsfnccd is the pass: 0 looks for the faces (fwsfntfg, fwsfntf2, fwsflag2 0x40 and, for the
    /// user fonts fwsufnt1-4, fwsfntf3 0x80-0x10), 4, 8, 12 and 16 keep the logical fonts of the
    /// base, rotated base, gothic and rotated gothic face: one for a scalable face (fwsfntyp bit
    /// set), up to twelve sizes otherwise.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct Enumpsw
    {
        public int fwsfnccd;
        public byte fwsfntyp;
        public byte fwsflag2;
        public byte fwsflag3;
        public byte fwsfntfg;
        public byte fwsfntf2;
        public byte fwsfntf3;
        public int fwsftype;
        public string fwsufnt1, fwsufnt2, fwsufnt3, fwsufnt4;
        public int fwsmlgfu, fwstmlgu, fwsglgfu, fwstglgu;
        public LOGFONT fwsmlgft, fwstmlgf, fwsglgft, fwstglgf;
        public int fwsmlgftcnt, fwstmlgfcnt, fwsglgftcnt, fwstglgfcnt;
        public LOGFONT fwsmlgft01, fwsmlgft02, fwsmlgft03, fwsmlgft04, fwsmlgft05, fwsmlgft06, fwsmlgft07, fwsmlgft08, fwsmlgft09, fwsmlgft10, fwsmlgft11, fwsmlgft12;
        public LOGFONT fwstmlgf01, fwstmlgf02, fwstmlgf03, fwstmlgf04, fwstmlgf05, fwstmlgf06, fwstmlgf07, fwstmlgf08, fwstmlgf09, fwstmlgf10, fwstmlgf11, fwstmlgf12;
        public LOGFONT fwsglgft01, fwsglgft02, fwsglgft03, fwsglgft04, fwsglgft05, fwsglgft06, fwsglgft07, fwsglgft08, fwsglgft09, fwsglgft10, fwsglgft11, fwsglgft12;
        public LOGFONT fwstglgf01, fwstglgf02, fwstglgf03, fwstglgf04, fwstglgf05, fwstglgf06, fwstglgf07, fwstglgf08, fwstglgf09, fwstglgf10, fwstglgf11, fwstglgf12;
    }

    /// <summary>
    /// The overlay work areas handed to the overlay engine: their number and addresses.
    /// </summary>
    internal sealed class ZSWLT
    {
        internal uint zslstnum;
        internal IntPtr[] zsprtsqa;

        internal ZSWLT(int zanumber)
        {
            zsprtsqa = new IntPtr[zanumber];
        }
    }
}
