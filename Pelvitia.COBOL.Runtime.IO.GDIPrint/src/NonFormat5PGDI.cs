/*
 * Opens a printer through Windows GDI for a print file, prints to it and closes it again. OPEN
 * (yobswind) builds a GDI work area and hangs it on fm1fwa.fwsfwapsw, where every later call finds
 * it. It then works out printer and port from the DD value, win.ini or a print information file
 * (ygetprti), fetches the driver's DEVMODE and applies paper, orientation and scale to it
 * (ygetppsz). Last it creates the device context and picks the faces the printer offers, with
 * NonFormat5PGCH's EnumFonts callback filling an Enumpsw that yenum copies over. ycbsechk marks
 * the file failed on a nonzero OPEN result, yoaferr releases what a failed OPEN left, and ycbswind
 * ends page and document and frees every handle.
 */
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace Pelvitia.COBOL.Runtime.IO.GDIPrint
{
    /// <summary>
    /// Holds no fields of its own: each call gets the file's control block and reaches its state
    /// through the work area, so one instance can serve any number of files.
    /// </summary>
    public sealed class NonFormat5PGDI : IComGDIPrintDriver
    {
        public const string ZCMPWPMN = "F3EWLOVL.DLL";
        /// <summary>
        /// Library the three overlay imports below bind to; DllImport resolves it at the first call
        /// to one of them, so it has to be present only when that call is made.
        /// </summary>
        private const string ZCOVDLIBMN = "F5FHOVLD.dll";
        private const int LCTRUE = 0x0000;
        /// <summary>
        /// Works out to -(0 + 1) = -1, the false value paired with LCTRUE's 0.
        /// </summary>
        private const int LCFALSE = -(LCTRUE + 0x0001);
        /// <summary>
        /// Win32 error codes in hex: 0x1B is 27, 0x70 is 112, 0x1C is 28.
        /// </summary>
        private const int ERROR_SECTOR_NOT_FOUND = 0x001B;
        private const int ERROR_DISK_FULL = 0x0070;
        private const int ERROR_OUT_OF_PAPER = 0x001C;
        /// <summary>
        /// Spooler results of the GDI print calls; ygetppsz also treats a JMP1GPPS result equal to
        /// SP_OUTOFDISK, -4, like an absent value.
        /// </summary>
        private const int SP_ERROR = (-1);
        private const int SP_APPABORT = (-2);
        private const int SP_USERABORT = (-3);
        private const int SP_OUTOFDISK = (-4);
        private const int SP_OUTOFMEMORY = (-5);
        /// <summary>
        /// Passed to SetTextAlign by yobswind: with TA_TOP the y given to a text call is the top of
        /// the character cell, with TA_BOTTOM its bottom.
        /// </summary>
        private const int TA_TOP = 0;
        private const int TA_BOTTOM = 8;
        /// <summary>
        /// DocumentProperties modes: DM_OUT_BUFFER (2) makes the driver write its DEVMODE to the
        /// output argument, DM_IN_BUFFER (8) makes it merge the input DEVMODE first; yobswind ORs
        /// them to 10 for the final merge.
        /// </summary>
        private const int DM_COPY = 2;
        private const int DM_MODIFY = 8;
        private const int DM_IN_BUFFER = DM_MODIFY;
        private const int DM_OUT_BUFFER = DM_COPY;
        /// <summary>
        /// SetBkMode value that leaves the background behind drawn text unpainted, so characters
        /// printed over a page or overlay do not blank what lies under them.
        /// </summary>
        private const int TRANSPARENT = 1;
        private const int LOGPIXELSX = 88;    /* Logical pixels/inch in X */
        private const int LOGPIXELSY = 90;    /* Logical pixels/inch in Y */
        /// <summary>
        /// DeviceCapabilities queries: DC_PAPERS returns paper ids as 16-bit values, DC_PAPERNAMES
        /// returns names in fixed 64-character slots; without an output buffer both return only the
        /// count.
        /// </summary>
        private const short DC_PAPERS = 2;
        private const short DC_PAPERNAMES = 16;
        /// <summary>
        /// Windows DEVMODE paper codes that ygetppsz stores in dmPaperSize for the sizes A3, A4,
        /// A5, B4, B5 and LTR of the print information file.
        /// </summary>
        private const short DMPAPER_A3 = 8;
        private const short DMPAPER_A4 = 9;
        private const short DMPAPER_A5 = 11;
        private const short DMPAPER_B4 = 12;
        private const short DMPAPER_B5 = 13;
        private const short DMPAPER_LETTER = 1;
        /// <summary>
        /// dmOrientation values that ygetppsz sets from the first letter of PRTFORM.
        /// </summary>
        private const short DMORIENT_PORTRAIT = 1;
        private const short DMORIENT_LANDSCAPE = 2;
        private const byte ZCUNSPOT = 3;
        private const byte ZCLOAD = 4;
        /// <summary>
        /// Returned by ygetprti when the FONT( option of the DD value is not closed by a
        /// parenthesis.
        /// </summary>
        private const byte ZCFNTTBL = 8;
        /// <summary>
        /// OPEN results: ZCPRFMER and ZCSIZEER for a bad or lone PRTFORM or PAPERSIZE, ZCDUPLFT
        /// when no usable face exists, ZCDDMISS when win.ini names no default printer, ZCGETMAN
        /// when a buffer cannot be allocated and ZCSYSTEM when a system call fails.
        /// </summary>
        private const byte ZCPRFMER = 94;
        private const byte ZCSIZEER = 95;
        private const byte ZCDUPLFT = 96;
        private const byte ZCDDMISS = 97;
        private const byte ZCGETMAN = 98;
        private const byte ZCSYSTEM = 99;
        private const byte ZCSYSBUG = 100;
        private const byte ZCLIBMDL = 50;
        private const byte ZCF1CTPP = 0xE0;
        private const byte ZCF2CTPP = 0xE0;
        private const byte ZCADVUP = 48;
        private const byte ZCADVDOW = 7;
        private const byte ZCOVLPR1 = 0;
        private const byte ZCOVLPR2 = 4;
        private const byte ZCOVLALL = 8;
        /// <summary>
        /// Close result for a failed EndPage, EndDoc or DeleteDC; it has the same value, 99, as
        /// ZCSYSTEM.
        /// </summary>
        private const byte ZCERROR = 99;
        /// <summary>
        /// Face names yobswind may pick, each paired with the same name prefixed by '@'; which one
        /// a printer gets is decided by the order of the tests in yobswind and the bits the font
        /// callback set.
        /// </summary>
        private const string zsmincho = "\uFF8C\uFF9F\uFF98\uFF80\uFF6F\u660E\u671D";
        private const string zstminch = "@\uFF8C\uFF9F\uFF98\uFF80\uFF6F\u660E\u671D";
        private const string zsgothic = "\u30B4\u30B7\u30C3\u30AF";
        private const string zstgothi = "@\u30B4\u30B7\u30C3\u30AF";
        private const string zsminc31 = "\u660E\u671D";
        private const string zstmin31 = "@\u660E\u671D";
        private const string zsmsminc = "\uFF2D\uFF33 \u660E\u671D";
        private const string zstmsmin = "@\uFF2D\uFF33 \u660E\u671D";
        private const string zsmsgoth = "\uFF2D\uFF33 \u30B4\u30B7\u30C3\u30AF";
        private const string zstmsgot = "@\uFF2D\uFF33 \u30B4\u30B7\u30C3\u30AF";
        /// <summary>
        /// Put in slot 0 when only the second EnumFonts pass reports a face, and left in fwsfontn
        /// when OPEN finds no face at all.
        /// </summary>
        private const string zscourie = "Courier New";
        private const string ZCMOCSDF = "@CBR_PrintModeDefault";
        private const string ZCANK = "X";
        private const byte ZCANKDEF = 1;
        /// <summary>
        /// Buffer sizing for ygetppsz: two shorts and 64 chars for each paper the driver reports,
        /// so 10 papers take 20 shorts and 640 chars.
        /// </summary>
        private const int ZCPPRIDL = 2;
        private const int ZCPNAMEL = 64;

        /// <summary>
        /// Signature of the EnumFonts callback; NonFormat5PGCH.JMP5ENUM matches it and gets, as its
        /// last argument, the Enumpsw that yobswind passes by ref to EnumFonts, so what it records
        /// reaches yobswind's zaenum.
        /// </summary>
        public delegate int CallBack(LOGFONT zalogfnt, TEXTMETRIC zatxtmet, int zafnttyp, ref Enumpsw zafwaa);

        /// <summary>
        /// ANSI form writing bytes into a buffer the caller pins, which is why yprofile turns the
        /// result into a string with an encoding afterwards.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Ansi, ExactSpelling = false)]
        private static extern unsafe int GetProfileString(String lpAppName, String lpKeyName, String lpDefault, byte* lpReturnedString, Int32 nSize);
        [SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", SetLastError = true, ExactSpelling = false)]
#pragma warning disable IDE1006 // Naming Styles
        private static extern int MulDiv(int nNumber, int nNumerator, int nDenominator);
#pragma warning restore IDE1006 // Naming Styles
        [SuppressUnmanagedCodeSecurity, DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Auto, ExactSpelling = false)]
        private static extern System.IntPtr LoadLibrary([MarshalAs(UnmanagedType.LPTStr)] string lpFileName);
        /// <summary>
        /// The imports set SetLastError, so Marshal.GetLastWin32Error read right after a failing
        /// call (ysyserr, ygetppsz, ycbsechk) reports that call's error code.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport("winspool.drv", SetLastError = true, ExactSpelling = false, CharSet = CharSet.Auto)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPTStr)] string pPrinterName, out IntPtr phPrinter, [MarshalAs(UnmanagedType.LPTStr)] string pDefault);
        /// <summary>
        /// DEVMODE goes by pointer in both directions: a null argument sends a null pointer, and an
        /// object passed in comes back holding what the driver wrote into it.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport("winspool.drv", SetLastError = true, ExactSpelling = false, CharSet = CharSet.Ansi)]
        private static extern int DocumentProperties(IntPtr hWnd, IntPtr hPrinter, [MarshalAs(UnmanagedType.LPStr)] string pDeviceName, [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevModeOutput, [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevModeInput, int fMode);
        /// <summary>
        /// Takes the merged DEVMODE as its initialization data, so the paper, orientation and scale
        /// that ygetppsz set apply to the device context it returns.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true, ExactSpelling = false)]
        private static extern IntPtr CreateDC([MarshalAs(UnmanagedType.LPStr)] string lpszDriver, [MarshalAs(UnmanagedType.LPStr)] string lpszDevice, IntPtr lpszOutput, [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE lpInitData);
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true, ExactSpelling = false)]
        private static extern int SetBkMode(IntPtr hdc, int iBkMode);
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true, ExactSpelling = false)]
        private static extern uint SetTextAlign(IntPtr hdc, uint fMode);
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true)]
        private static extern uint GetDeviceCaps(IntPtr hdc, int nIndex);
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true, ExactSpelling = false)]
        private static extern IntPtr CreateFont(int nHeight, int nWidth, int nEscapement, int nOrientation, int fnWeight, int fdwItalic, int fdwUnderline, int fdwStrikeOut, int fdwCharSet, int fdwOutputPrecision, int fdwClipPrecision, int fdwQuality, int fdwPitchAndFamily, [MarshalAs(UnmanagedType.LPTStr)] string lpszFace);
        /// <summary>
        /// Returns false for an invalid handle or an object still selected into a device context;
        /// the callers here ignore the result and zero the field either way.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true, ExactSpelling = false)]
        private static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// EndPage and EndDoc return a value above zero on success and a negative SP_ code on
        /// failure; ycbswind tests them for below zero.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true, ExactSpelling = false)]
        private static extern int EndPage(IntPtr hdc);
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true, ExactSpelling = false)]
        private static extern int EndDoc(IntPtr hdc);
        /// <summary>
        /// DeleteDC returns zero on failure, which ycbswind tests instead of a sign.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true, ExactSpelling = false)]
        private static extern int DeleteDC(IntPtr hdc);
        [SuppressUnmanagedCodeSecurity, DllImport("winspool.drv", SetLastError = true, ExactSpelling = false)]
        private static extern bool ClosePrinter(IntPtr hPrinter);
        /// <summary>
        /// With a null face name the callback gets one font for each face; with a face name it gets
        /// that face's fonts; each call carries the same lParam.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport("gdi32.dll", SetLastError = true, ExactSpelling = false)]
        private static extern int EnumFonts(IntPtr hdc, [MarshalAs(UnmanagedType.LPStr)] string lpFaceName, CallBack lpFontFunc, ref Enumpsw lParam);
        /// <summary>
        /// Three imports of the one DeviceCapabilities entry point that differ only in the output
        /// argument: an int 0 to ask the count, a short pointer for paper ids and a char pointer
        /// for names. CharSet.Auto picks the wide form, so a name slot holds 64 UTF-16 units.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = false, EntryPoint = "DeviceCapabilities")]
        private static extern int DeviceCapabilities1([MarshalAs(UnmanagedType.LPTStr)] string pDevice, [MarshalAs(UnmanagedType.LPTStr)] string pPort, short fwCapability, int pOutput, [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevMode);
        [SuppressUnmanagedCodeSecurity, DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = false, EntryPoint = "DeviceCapabilities")]
        private static extern unsafe int DeviceCapabilities2([MarshalAs(UnmanagedType.LPTStr)] string pDevice, [MarshalAs(UnmanagedType.LPTStr)] string pPort, short fwCapability, short* pOutput, [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevMode);
        [SuppressUnmanagedCodeSecurity, DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Auto, ExactSpelling = false, EntryPoint = "DeviceCapabilities")]
        private static extern unsafe int DeviceCapabilities3([MarshalAs(UnmanagedType.LPTStr)] string pDevice, [MarshalAs(UnmanagedType.LPTStr)] string pPort, short fwCapability, char* pOutput, [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevMode);
        /// <summary>
        /// Overlay entry points using the C calling convention; of these, the shown code calls only
        /// foprintdelete, on close, to release the block in fwsovlpa.
        /// </summary>
        [SuppressUnmanagedCodeSecurity, DllImport(NonFormat5PGDI.ZCOVDLIBMN, SetLastError = true, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "foprintovcm0")]
#pragma warning disable IDE1006 // Naming Styles
        private static extern Int16 foprintovcm0(Char data, [In, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);
#pragma warning restore IDE1006 // Naming Styles
        [SuppressUnmanagedCodeSecurity, DllImport(NonFormat5PGDI.ZCOVDLIBMN, SetLastError = true, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "foprintovcl")]
#pragma warning disable IDE1006 // Naming Styles
        private static extern Int16 foprintovcl(Char data, [In, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);
#pragma warning restore IDE1006 // Naming Styles
        [SuppressUnmanagedCodeSecurity, DllImport(NonFormat5PGDI.ZCOVDLIBMN, SetLastError = true, ExactSpelling = false, CallingConvention = CallingConvention.Cdecl, EntryPoint = "foprintdelete")]
#pragma warning disable IDE1006 // Naming Styles
        private static extern Int16 foprintdelete([In, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);
#pragma warning restore IDE1006 // Naming Styles

        // end of imports

        public NonFormat5PGDI()
        {
            // Default constructor.
        }

        /// <summary>
        /// OPEN: makes the work area and opens the printer. The printer is the one PRTNAME:name
        /// names in the DD value (or in PRTOUT of the print information file); a port (LPTn:,
        /// COMn:) or no name takes the default printer of the profile. It takes the driver's
        /// DEVMODE, sets the paper of the print information, creates the device context and
        /// finds the faces the printer has: the built-in ones, else Courier New. The page position
        /// and the default FCB are set by the first WRITE. It returns 0 or the code of the check
        /// that failed; a failing system call is named in fwsgdiap with its error in fwsgdier.
        /// </summary>
        public int yobswind(ILI zaili, FMB1cm zafm1cma)
        {
            // A check before the driver failed (the file may even be open): nothing is opened.
            if ((zafm1cma.fm1sttu2 & 0x04) != 0)
            {
                return 0;
            }
            // The common work area built by the file layer; its GDI part is created fresh on each
            // OPEN and hung on fwsfwapsw, where all other methods of this class look it up.
            Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw zafwa = (Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)zafm1cma.fm1fwa;
            FWApswGDI zawastrp = new FWApswGDI();
            zafwa.fwsfwapsw = zawastrp;
            // Record buffer and per-position int array, both sized one above the maximum record
            // length: 137 entries for an fm2maxrl of 136.
            zafwa.fwsrecad = new byte[zafm1cma.fm2maxrl + 1];
            zawastrp.fwspicha = new int[zafm1cma.fm2maxrl + 1];
            // PCBGPGDI is made once per PCB and shared by every file opened through it. The null
            // test repeats under lock 34 so that two OPENs racing here create only one PGDI, and
            // finally releases the lock even if the constructor throws.
            PCB zapcb = zaili.ILIRCBA.RCBWPCBA;
            if (zapcb.PCBGPGDI == null)
            {
                StaticLock.JMP1SSYC(zapcb, StaticLock.SLKLOCKUSER, 34, out Exception _);
                try
                {
                    if (zapcb.PCBGPGDI == null)
                    {
                        zapcb.PCBGPGDI = new PGDI();
                    }
                }
                finally
                {
                    StaticLock.JMP1SSYC(zapcb, StaticLock.SLKUNLOCKUSER, 34, out Exception _);
                }
            }

            /* Printer and port */
            String zaportnm = null;
            // With fm2fiinf 2 the name stays null and ygetprti takes both print information file
            // and font table from the environment. Otherwise the file id bytes are decoded with
            // the run's encoding and, for fm2fiinf 0, passed through JMP1GENV.
            if (zafm1cma.fm2fiinf != 2)
            {
                zaportnm = zaili.ILILIAA.LIAENCODING_X.GetString(zafm1cma.fm1fileid.Block, zafm1cma.fm1fileid.Offset, zafm1cma.fm1fileid.Length);
                if (zafm1cma.fm2fiinf == 0)
                {
                    zaportnm = COBOLEnvironment.JMP1GENV(zapcb, zaportnm, 0);
                }
            }
            // The length travels with the name because ygetprti scans by it and may replace both
            // with the PRTOUT value of the print information file.
            int zapotnml = (zaportnm == null) ? 0 : zaportnm.Length;
            // A nonzero result here is ZCFNTTBL, returned before any printer is touched.
            int zartn = ygetprti(zaili, zafm1cma, ref zaportnm, ref zapotnml);
            if (zartn != 0)
            {
                return zartn;
            }
            // Only the text before the first comma names the destination; the options after it
            // were already read by ygetprti. A null or empty name gives an empty destination,
            // which falls to the default printer.
            String zadest = (zaportnm == null) ? "" : zaportnm.Split(',')[0];
            // Prefix test ignoring case: both prtname:P1 and PRTNAME:P1 give printer P1, whose
            // port is the second field of its value under win.ini [devices], or null if that value
            // has fewer than two fields.
            if (zadest.Length >= 8 && String.Compare(zadest, 0, "PRTNAME:", 0, 8, StringComparison.OrdinalIgnoreCase) == 0)
            {
                zawastrp.fwsprtyp = zadest.Substring(8);
                String[] zadevice = yprofile("devices", zawastrp.fwsprtyp);
                zawastrp.fwsprpot = (zadevice.Length > 1) ? zadevice[1] : null;
            }
            else
            {
                // The profile's device is "printer,driver,port".
                String[] zadevice = yprofile("windows", "device");
                // yprofile returns one empty field when the key is absent, so an empty first field
                // means no default printer is set and OPEN ends with ZCDDMISS.
                if (zadevice[0].Length == 0)
                {
                    return ZCDDMISS;
                }
                zawastrp.fwsprtyp = zadevice[0];
                // A port such as LPT1: written as the destination wins over the third field of the
                // profile entry; with neither, the port stays null.
                zawastrp.fwsprpot = (zadest.Length > 0) ? zadest : (zadevice.Length > 2) ? zadevice[2] : null;
            }
            // From here fwsphndl holds an open printer handle that ycbswind or yoaferr must close;
            // a failure returns ZCSYSTEM with the error saved by ysyserr.
            if (!OpenPrinter(zawastrp.fwsprtyp, out zawastrp.fwsphndl, null))
            {
                return ysyserr(zafwa, "OpenPrinter");
            }

            /* DEVMODE of the driver, the paper, the device context */
            zawastrp.fwsdvdma = new DEVMODE();
            zawastrp.fwsindma = new DEVMODE();
            zawastrp.fwsmydma = new DEVMODE();
            // Both copies start as the driver's current DEVMODE: fwsdvdma is kept as fetched,
            // fwsindma is the one ygetppsz edits. ygetppsz needs fwsindma filled and fwsprtyp and
            // fwsprpot set, so it has to run after these calls and not before.
            if (DocumentProperties(IntPtr.Zero, zawastrp.fwsphndl, zawastrp.fwsprtyp, zawastrp.fwsdvdma, null, DM_OUT_BUFFER) < 0
                || DocumentProperties(IntPtr.Zero, zawastrp.fwsphndl, zawastrp.fwsprtyp, zawastrp.fwsindma, null, DM_OUT_BUFFER) < 0)
            {
                return ysyserr(zafwa, "DocumentProperties");
            }
            // A paper error ends OPEN with the printer handle open but no device context made yet.
            zartn = ygetppsz(zaili, zafm1cma);
            if (zartn != 0)
            {
                return zartn;
            }
            // Merges the edited fwsindma into fwsmydma so the driver validates orientation, scale
            // and paper; the device context is built from this result, not from fwsindma itself.
            if (DocumentProperties(IntPtr.Zero, zawastrp.fwsphndl, zawastrp.fwsprtyp, zawastrp.fwsmydma, zawastrp.fwsindma, DM_IN_BUFFER | DM_OUT_BUFFER) < 0)
            {
                return ysyserr(zafwa, "DocumentProperties");
            }
            // The WINSPOOL driver with the printer name and the merged DEVMODE; a zero handle is
            // the failure value and ends OPEN with ZCSYSTEM.
            zawastrp.fwshdc = CreateDC("WINSPOOL", zawastrp.fwsprtyp, IntPtr.Zero, zawastrp.fwsmydma);
            if (zawastrp.fwshdc == IntPtr.Zero)
            {
                return ysyserr(zafwa, "CreateDC");
            }
            // Resolution read back from the new device context, vertical into fwsprdpi and
            // horizontal into fwspxdpi, for instance 600 each on a 600 dpi printer.
            zawastrp.fwsprdpi = GetDeviceCaps(zawastrp.fwshdc, LOGPIXELSY);
            zawastrp.fwspxdpi = GetDeviceCaps(zawastrp.fwshdc, LOGPIXELSX);
            SetBkMode(zawastrp.fwshdc, TRANSPARENT);
            // Bit 0x80 of zgpibit1 in fwsprtfa chooses TA_TOP; without it text is placed by the
            // bottom of its cell.
            SetTextAlign(zawastrp.fwshdc, ((zawastrp.fwsprtfa.zgpibit1 & 0x80) != 0) ? (uint)TA_TOP : (uint)TA_BOTTOM);

            /* Faces: the built-in ones, else Courier New; then the fonts of each face */
            Enumpsw zaenum = new Enumpsw();
            // zaenum carries the state between the listings: fwsflag3 bit 0x80 is set before the
            // second one and fwsfnccd before each per-face one.
            CallBack zaproc = NonFormat5PGCH.JMP5ENUM;
            EnumFonts(zawastrp.fwshdc, null, zaproc, ref zaenum);
            // When the first listing set no bit in fwsfntfg or fwsfntf2, a second listing runs
            // with fwsflag3 bit 0x80 set; its outcome is read through fwsflag2 bit 0x40, which
            // puts Courier New in slot 0.
            if (zaenum.fwsfntfg == 0 && zaenum.fwsfntf2 == 0)
            {
                zaenum.fwsflag3 |= 0x80;
                EnumFonts(zawastrp.fwshdc, null, zaproc, ref zaenum);
            }
            // Four slots: 0 and 1 are one family and its '@' form, 2 and 3 a second family and its
            // '@' form. Within a slot the first set bit wins, fwsfntfg before fwsfntf2; e.g.
            // fwsfntfg 0 with fwsfntf2 0xA0 gives slot 0 zsmsminc, slot 2 zsmsgoth, slots 1 and 3
            // null.
            String[] zaface = {
                ((zaenum.fwsfntfg & 0x80) != 0) ? zsmincho : ((zaenum.fwsfntf2 & 0x80) != 0) ? zsmsminc : ((zaenum.fwsfntf2 & 0x08) != 0) ? zsminc31 : ((zaenum.fwsflag2 & 0x40) != 0) ? zscourie : null,
                ((zaenum.fwsfntfg & 0x40) != 0) ? zstminch : ((zaenum.fwsfntf2 & 0x40) != 0) ? zstmsmin : ((zaenum.fwsfntf2 & 0x04) != 0) ? zstmin31 : null,
                ((zaenum.fwsfntfg & 0x20) != 0) ? zsgothic : ((zaenum.fwsfntf2 & 0x20) != 0) ? zsmsgoth : null,
                ((zaenum.fwsfntfg & 0x10) != 0) ? zstgothi : ((zaenum.fwsfntf2 & 0x10) != 0) ? zstmsgot : null };
            // Without slot 0 or slot 2 there is no face to print with: fwsfontn gets the Courier
            // New name and OPEN ends with ZCDUPLFT, with printer handle and device context still
            // in the work area.
            if (zaface[0] == null && zaface[2] == null)
            {
                zafwa.fwsfontn = zscourie;
                return ZCDUPLFT;
            }
            // Slots left null are not listed again, so only faces that were selected get their
            // fonts collected.
            for (int zaface1 = 0; zaface1 < 4; zaface1++)
            {
                if (zaface[zaface1] != null)
                {
                    // fwsfnccd tells the callback which slot it is listing: 4, 8, 12 and 16 for
                    // slots 0 to 3.
                    zaenum.fwsfnccd = 4 * (zaface1 + 1);
                    EnumFonts(zawastrp.fwshdc, zaface[zaface1], zaproc, ref zaenum);
                }
            }
            // Copies the callback's results into the work area; it must come before ycrtsize,
            // which reads the LOGFONT arrays yenum fills.
            yenum(zafwa, zaenum);
            // A face that does not scale gets a font of each size now (yslct*), one that scales
            // gets its fonts as they are used.
            if (zaface[0] != null)
            {
                // fwsfntf3 bits 0x08, 0x04, 0x02 and 0x01 mark slots 0 to 3 as present, and close
                // deletes a slot's handles only while its bit is set. A clear fwsfntyp bit, 0x80
                // down to 0x10, means the face does not scale, so its twelve sizes are made now.
                zawastrp.fwsfntf3 |= 0x08;
                if ((zawastrp.fwsfntyp & 0x80) == 0)
                    (zawastrp.fwshm035, zawastrp.fwshm045, zawastrp.fwshm053, zawastrp.fwshm060, zawastrp.fwshm070, zawastrp.fwshm090, zawastrp.fwshm105, zawastrp.fwshm120, zawastrp.fwshm140, zawastrp.fwshm180, zawastrp.fwshm210, zawastrp.fwshm240) = ycrtsize(zafm1cma, zawastrp.fwsmlgft);
            }
            if (zaface[1] != null)
            {
                zawastrp.fwsfntf3 |= 0x04;
                if ((zawastrp.fwsfntyp & 0x40) == 0)
                    (zawastrp.fwstm035, zawastrp.fwstm045, zawastrp.fwstm053, zawastrp.fwstm060, zawastrp.fwstm070, zawastrp.fwstm090, zawastrp.fwstm105, zawastrp.fwstm120, zawastrp.fwstm140, zawastrp.fwstm180, zawastrp.fwstm210, zawastrp.fwstm240) = ycrtsize(zafm1cma, zawastrp.fwstmlgf);
            }
            if (zaface[2] != null)
            {
                zawastrp.fwsfntf3 |= 0x02;
                if ((zawastrp.fwsfntyp & 0x20) == 0)
                    (zawastrp.fwshg035, zawastrp.fwshg045, zawastrp.fwshg053, zawastrp.fwshg060, zawastrp.fwshg070, zawastrp.fwshg090, zawastrp.fwshg105, zawastrp.fwshg120, zawastrp.fwshg140, zawastrp.fwshg180, zawastrp.fwshg210, zawastrp.fwshg240) = ycrtsize(zafm1cma, zawastrp.fwsglgft);
            }
            if (zaface[3] != null)
            {
                zawastrp.fwsfntf3 |= 0x01;
                if ((zawastrp.fwsfntyp & 0x10) == 0)
                    (zawastrp.fwstg035, zawastrp.fwstg045, zawastrp.fwstg053, zawastrp.fwstg060, zawastrp.fwstg070, zawastrp.fwstg090, zawastrp.fwstg105, zawastrp.fwstg120, zawastrp.fwstg140, zawastrp.fwstg180, zawastrp.fwstg210, zawastrp.fwstg240) = ycrtsize(zafm1cma, zawastrp.fwstglgf);
            }
            return 0;
        }

        /// <summary>
        /// The fonts of a face that does not scale in the twelve sizes (points x 10), made as a
        /// WRITE makes one of a size (NonFormat5PGCH.ycrtfont).
        /// </summary>
        private static (IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr) ycrtsize(FMB1cm zafm1cma, LOGFONT[] zalogfnt)
        {
            // Sizes in tenths of a point, 3.5 to 24; entry 6 is 105, i.e. 10.5 points, and its
            // handle lands in the caller's field ending in 105, so this order must match the order
            // of the tuple targets.
            ushort[] zasize = { 35, 45, 53, 60, 70, 90, 105, 120, 140, 180, 210, 240 };
            IntPtr[] zahfont = new IntPtr[12];
            for (int zasize1 = 0; zasize1 < 12; zasize1++)
            {
                // The handle comes back through out into the entry of the same index; close
                // deletes only nonzero handles, so an entry left zero is skipped there.
                NonFormat5PGCH.ycrtfont(zafm1cma, zalogfnt, zasize[zasize1], 0, 0, 0, out zahfont[zasize1]);
            }
            return (zahfont[0], zahfont[1], zahfont[2], zahfont[3], zahfont[4], zahfont[5], zahfont[6], zahfont[7], zahfont[8], zahfont[9], zahfont[10], zahfont[11]);
        }

        /// <summary>
        /// A value of the profile (win.ini) split at its commas; an empty one when there is none.
        /// </summary>
        private static unsafe String[] yprofile(String zasection, String zakey)
        {
            // 1024 bytes bounds the value; GetProfileString cuts a longer one short to fit.
            byte[] zabuffer = new byte[1024];
            int zalength;
            fixed (byte* zabufp = &zabuffer[0])
            {
                // An absent key yields the default empty string and length 0, so the split returns
                // one empty field rather than an empty array, which yobswind relies on when it
                // reads field 0.
                zalength = GetProfileString(zasection, zakey, "", zabufp, zabuffer.Length);
            }
            // The count excludes the terminating zero, so only the value's bytes are decoded;
            // P1,winspool,LPT1: splits into three fields.
            return Encoding.Default.GetString(zabuffer, 0, zalength).Split(',');
        }

        /// <summary>
        /// A system call failed: its error and name go to the work area for the message.
        /// </summary>
        private static int ysyserr(Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw zafwa, String zaname)
        {
            // Has to be read before any other interop call, since the next import that sets the
            // last error replaces it.
            zafwa.fwsgdier = Marshal.GetLastWin32Error();
            zafwa.fwsgdiap = zaname;
            return ZCSYSTEM;
        }

        /// <summary>
        /// Error path of OPEN: reports the error through JMP5IOER with code 0x0100 and calls Abend
        /// with 551 when that returns 0. Then, if the work area exists and fm1sttu2 bit 0x08 is
        /// set, it deletes the up-front fonts, device context and printer handle and drops the
        /// references OPEN made. It returns -1.
        /// </summary>
        public int yoaferr(ILI zaili, FMB1cm zafm1cma)
        {
            if (FileCommon.JMP5IOER(zaili, 0x0100, zafm1cma) == 0)
            {
                Abend.JMP1ABND(zaili.ILIRCBA, 551, null);
            }
            // Bit 0x08 of fm1sttu2 gates the whole release; ycbsechk clears it when OPEN failed,
            // so after that call this method releases nothing.
            if ((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa) != null && (zafm1cma.fm1sttu2 & 0x08) != 0)
            {
                FWApswGDI zawastrp = (FWApswGDI)(((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsfwapsw);
                // Only fonts made up front are deleted here: the slot must be flagged in fwsfntf3
                // and its face must not scale (fwsfntyp bit clear). Each handle is zeroed after
                // DeleteObject so a later pass over the same work area skips it.
                if ((zawastrp.fwsfntyp & 0x80) == 0x00 && (zawastrp.fwsfntf3 & 0x08) != 0x00)
                {
                    if (zawastrp.fwshm035 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm035);
                        zawastrp.fwshm035 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm045 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm045);
                        zawastrp.fwshm045 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm053 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm053);
                        zawastrp.fwshm053 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm060 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm060);
                        zawastrp.fwshm060 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm070 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm070);
                        zawastrp.fwshm070 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm090 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm090);
                        zawastrp.fwshm090 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm105 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm105);
                        zawastrp.fwshm105 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm120 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm120);
                        zawastrp.fwshm120 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm140 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm140);
                        zawastrp.fwshm140 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm180 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm180);
                        zawastrp.fwshm180 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm210 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm210);
                        zawastrp.fwshm210 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm240 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm240);
                        zawastrp.fwshm240 = System.IntPtr.Zero;
                    }
                }
                // Slot 1 follows the same rule with fwsfntyp bit 0x40 and fwsfntf3 bit 0x04.
                if ((zawastrp.fwsfntyp & 0x40) == 0x00 && (zawastrp.fwsfntf3 & 0x04) != 0x00)
                {
                    if (zawastrp.fwstm035 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm035);
                        zawastrp.fwstm035 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm045 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm045);
                        zawastrp.fwstm045 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm053 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm053);
                        zawastrp.fwstm053 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm060 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm060);
                        zawastrp.fwstm060 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm070 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm070);
                        zawastrp.fwstm070 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm090 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm090);
                        zawastrp.fwstm090 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm105 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm105);
                        zawastrp.fwstm105 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm120 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm120);
                        zawastrp.fwstm120 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm140 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm140);
                        zawastrp.fwstm140 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm180 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm180);
                        zawastrp.fwstm180 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm210 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm210);
                        zawastrp.fwstm210 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm240 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm240);
                        zawastrp.fwstm240 = System.IntPtr.Zero;
                    }
                }
                // Slot 2 follows the same rule with fwsfntyp bit 0x20 and fwsfntf3 bit 0x02.
                if ((zawastrp.fwsfntyp & 0x20) == 0x00 && (zawastrp.fwsfntf3 & 0x02) != 0x00)
                {
                    if (zawastrp.fwshg035 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg035);
                        zawastrp.fwshg035 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg045 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg045);
                        zawastrp.fwshg045 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg053 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg053);
                        zawastrp.fwshg053 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg060 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg060);
                        zawastrp.fwshg060 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg070 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg070);
                        zawastrp.fwshg070 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg090 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg090);
                        zawastrp.fwshg090 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg105 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg105);
                        zawastrp.fwshg105 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg120 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg120);
                        zawastrp.fwshg120 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg140 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg140);
                        zawastrp.fwshg140 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg180 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg180);
                        zawastrp.fwshg180 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg210 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg210);
                        zawastrp.fwshg210 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg240 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg240);
                        zawastrp.fwshg240 = System.IntPtr.Zero;
                    }
                }
                // Slot 3 is gated on fwsfntyp bit 0x10 and on bit 0x01 of fwsfntfg.
                if ((zawastrp.fwsfntyp & 0x10) == 0x00 && (zawastrp.fwsfntfg & 0x01) != 0x00)
                {
                    if (zawastrp.fwstg035 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg035);
                        zawastrp.fwstg035 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg045 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg045);
                        zawastrp.fwstg045 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg053 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg053);
                        zawastrp.fwstg053 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg060 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg060);
                        zawastrp.fwstg060 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg070 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg070);
                        zawastrp.fwstg070 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg090 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg090);
                        zawastrp.fwstg090 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg105 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg105);
                        zawastrp.fwstg105 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg120 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg120);
                        zawastrp.fwstg120 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg140 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg140);
                        zawastrp.fwstg140 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg180 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg180);
                        zawastrp.fwstg180 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg210 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg210);
                        zawastrp.fwstg210 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg240 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg240);
                        zawastrp.fwstg240 = System.IntPtr.Zero;
                    }
                }
                // The device context is deleted and the printer closed only if OPEN got that far;
                // both fields are zeroed. The DEVMODE copies, LOGFONT arrays and other references
                // are then dropped for the garbage collector.
                if (zawastrp.fwshdc != System.IntPtr.Zero)
                {
                    NonFormat5PGDI.DeleteDC(zawastrp.fwshdc);
                    zawastrp.fwshdc = System.IntPtr.Zero;
                }
                if (zawastrp.fwsphndl != System.IntPtr.Zero)
                {
                    NonFormat5PGDI.ClosePrinter(zawastrp.fwsphndl);
                    zawastrp.fwsphndl = System.IntPtr.Zero;
                }
                if (zawastrp.fwsdvdma != null)
                {
                    zawastrp.fwsdvdma = null;
                }
                if (zawastrp.fwsmydma != null)
                {
                    zawastrp.fwsmydma = null;
                }
                if (zawastrp.fwsindma != null)
                {
                    zawastrp.fwsindma = null;
                }
                if (zawastrp.fwsmlgft != null)
                {
                    zawastrp.fwsmlgft = null;
                }
                if (zawastrp.fwstmlgf != null)
                {
                    zawastrp.fwstmlgf = null;
                }
                if (zawastrp.fwsglgft != null)
                {
                    zawastrp.fwsglgft = null;
                }
                if (zawastrp.fwstglgf != null)
                {
                    zawastrp.fwstglgf = null;
                }
                if (zawastrp.fwspicha != null)
                {
                    zawastrp.fwspicha = null;
                }
                if (zawastrp.fwsprbk2 != null)
                {
                    zawastrp.fwsprbk2 = null;
                }
                if (zawastrp.fwsprtfa != null)
                {
                    zawastrp.fwsprtfa = null;
                }
            }
            return -1;
        }

        /// <summary>
        /// CLOSE, for a file whose fm1sttu2 bit 0x04 is clear: ends an open page, drops the overlay
        /// block, ends the document, then deletes the fonts of every slot flagged in fwsfntf3, the
        /// device context and the printer handle, and frees the buffers. It returns 0, or ZCERROR
        /// when EndPage, EndDoc or DeleteDC failed; a failure does not stop the later releases.
        /// </summary>
        public int ycbswind(ILI zaili, FMB1cm zafm1cma)
        {
            int zarecode = 0;
            if ((zafm1cma.fm1sttu2 & 0x04) == 0)
            {
                FWApswGDI zawastrp = (FWApswGDI)(((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsfwapsw);
                /* Start Page Data */
                if ((zawastrp.fwsflag1 & 0x08) != 0)
                {
                    if (NonFormat5PGDI.EndPage(zawastrp.fwshdc) < 0)
                    {
                        zarecode = ZCERROR;
                    }
                    zawastrp.fwsflag1 = (byte)(zawastrp.fwsflag1 & ~0x08);
                }
                /* End Page Data */
                if (zawastrp.fwsovlpa != null)
                {
                    NonFormat5PGDI.foprintdelete(zawastrp.fwsovlpa);
                    zawastrp.fwsovlpa = null;
                }
                /* Start Document */
                if ((zawastrp.fwsflag2 & 0x20) != 0)
                {
                    if (NonFormat5PGDI.EndDoc(zawastrp.fwshdc) < 0)
                    {
                        zarecode = ZCERROR;
                    }
                    zawastrp.fwsflag2 = (byte)(zawastrp.fwsflag2 & ~0x20);
                }
                /* End Document */
                if ((zawastrp.fwsfntf3 & 0x08) != 0)
                {
                    if (zawastrp.fwshm035 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm035);
                        zawastrp.fwshm035 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm045 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm045);
                        zawastrp.fwshm045 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm053 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm053);
                        zawastrp.fwshm053 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm060 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm060);
                        zawastrp.fwshm060 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm070 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm070);
                        zawastrp.fwshm070 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm090 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm090);
                        zawastrp.fwshm090 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm105 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm105);
                        zawastrp.fwshm105 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm120 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm120);
                        zawastrp.fwshm120 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm140 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm140);
                        zawastrp.fwshm140 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm180 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm180);
                        zawastrp.fwshm180 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm210 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm210);
                        zawastrp.fwshm210 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshm240 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshm240);
                        zawastrp.fwshm240 = System.IntPtr.Zero;
                    }
                }
                if ((zawastrp.fwsfntf3 & 0x04) != 0)
                {
                    if (zawastrp.fwstm035 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm035);
                        zawastrp.fwstm035 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm045 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm045);
                        zawastrp.fwstm045 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm053 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm053);
                        zawastrp.fwstm053 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm060 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm060);
                        zawastrp.fwstm060 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm070 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm070);
                        zawastrp.fwstm070 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm090 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm090);
                        zawastrp.fwstm090 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm105 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm105);
                        zawastrp.fwstm105 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm120 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm120);
                        zawastrp.fwstm120 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm140 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm140);
                        zawastrp.fwstm140 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm180 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm180);
                        zawastrp.fwstm180 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm210 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm210);
                        zawastrp.fwstm210 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstm240 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstm240);
                        zawastrp.fwstm240 = System.IntPtr.Zero;
                    }
                }
                if ((zawastrp.fwsfntf3 & 0x02) != 0)
                {
                    if (zawastrp.fwshg035 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg035);
                        zawastrp.fwshg035 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg045 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg045);
                        zawastrp.fwshg045 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg053 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg053);
                        zawastrp.fwshg053 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg060 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg060);
                        zawastrp.fwshg060 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg070 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg070);
                        zawastrp.fwshg070 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg090 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg090);
                        zawastrp.fwshg090 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg105 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg105);
                        zawastrp.fwshg105 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg120 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg120);
                        zawastrp.fwshg120 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg140 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg140);
                        zawastrp.fwshg140 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg180 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg180);
                        zawastrp.fwshg180 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg210 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg210);
                        zawastrp.fwshg210 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwshg240 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwshg240);
                        zawastrp.fwshg240 = System.IntPtr.Zero;
                    }
                }
                if ((zawastrp.fwsfntf3 & 0x01) != 0)
                {
                    if (zawastrp.fwstg035 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg035);
                        zawastrp.fwstg035 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg045 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg045);
                        zawastrp.fwstg045 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg053 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg053);
                        zawastrp.fwstg053 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg060 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg060);
                        zawastrp.fwstg060 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg070 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg070);
                        zawastrp.fwstg070 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg090 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg090);
                        zawastrp.fwstg090 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg105 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg105);
                        zawastrp.fwstg105 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg120 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg120);
                        zawastrp.fwstg120 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg140 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg140);
                        zawastrp.fwstg140 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg180 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg180);
                        zawastrp.fwstg180 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg210 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg210);
                        zawastrp.fwstg210 = System.IntPtr.Zero;
                    }
                    if (zawastrp.fwstg240 != System.IntPtr.Zero)
                    {
                        NonFormat5PGDI.DeleteObject(zawastrp.fwstg240);
                        zawastrp.fwstg240 = System.IntPtr.Zero;
                    }
                }
                // The device context goes after the fonts and after EndDoc; a zero return from
                // DeleteDC is its failure value and sets ZCERROR, but the field is zeroed anyway.
                if (zawastrp.fwshdc != System.IntPtr.Zero)
                {
                    if (NonFormat5PGDI.DeleteDC(zawastrp.fwshdc) == 0)
                    {
                        zarecode = ZCERROR;
                    }
                    zawastrp.fwshdc = System.IntPtr.Zero;
                }
                if (zawastrp.fwsphndl != System.IntPtr.Zero)
                {
                    NonFormat5PGDI.ClosePrinter(zawastrp.fwsphndl);
                    zawastrp.fwsphndl = System.IntPtr.Zero;
                }
                if (zawastrp.fwsdvdma != null)
                {
                    zawastrp.fwsdvdma = null;
                }
                if (zawastrp.fwsmydma != null)
                {
                    zawastrp.fwsmydma = null;
                }
                if (zawastrp.fwsindma != null)
                {
                    zawastrp.fwsindma = null;
                }
                if (zawastrp.fwsmlgft != null)
                {
                    zawastrp.fwsmlgft = null;
                }
                if (zawastrp.fwstmlgf != null)
                {
                    zawastrp.fwstmlgf = null;
                }
                if (zawastrp.fwsglgft != null)
                {
                    zawastrp.fwsglgft = null;
                }
                if (zawastrp.fwstglgf != null)
                {
                    zawastrp.fwstglgf = null;
                }
                // fwsfcda and fwschnla are dropped here as well; yoaferr leaves them alone.
                if (zawastrp.fwsfcda != null)
                {
                    zawastrp.fwsfcda = null;
                }
                if (zawastrp.fwschnla != null)
                {
                    zawastrp.fwschnla = null;
                }
                if (zawastrp.fwspicha != null)
                {
                    zawastrp.fwspicha = null;
                }
                // d33buffer is unmanaged memory released with FreeHGlobal, so it must come from
                // Marshal.AllocHGlobal; it is zeroed before the block that holds it is dropped.
                if (zawastrp.fwsprbk2 != null && zawastrp.fwsprbk2.d33buffer != System.IntPtr.Zero)
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(zawastrp.fwsprbk2.d33buffer);
                    zawastrp.fwsprbk2.d33buffer = System.IntPtr.Zero;
                }
                if (zawastrp.fwsprbk2 != null)
                {
                    zawastrp.fwsprbk2 = null;
                }
                if (zawastrp.fwsprtfa != null)
                {
                    zawastrp.fwsprtfa = null;
                }
            }
            return zarecode;
        }

        /// <summary>
        /// Checks OPEN's result code: nonzero marks the file failed and returns -1, zero returns 0
        /// and changes nothing.
        /// </summary>
        public int ycbsechk(ILI zaili, int zaocrtn, FMB1cm zafm1cma)
        {
            if (zaocrtn != 0)
            {
                // Sets fm1intfs to 0x02 and fm1sttu1 bit 0x01, adds bits 0x04 and 0x40 to fm1sttu2
                // and clears 0x08. With 0x04 set a later yobswind returns at once and ycbswind
                // releases nothing; with 0x08 clear yoaferr releases nothing.
                zafm1cma.fm1intfs = 0x02;
                zafm1cma.fm1sttu2 |= 0x04;
                zafm1cma.fm1sttu2 |= 0x40;
                zafm1cma.fm1sttu2 = (byte)(zafm1cma.fm1sttu2 & ~0x08);
                zafm1cma.fm1sttu1 |= 0x01;
                // The calling thread's last Win32 error goes into fm1insch as text, so error 5
                // gives ERFLD=5; it is whatever the last import that sets the error left, not
                // necessarily the call behind zaocrtn.
                int zawork2 = Marshal.GetLastWin32Error();
                zafm1cma.fm1insch = "ERFLD=" + zawork2;
                return -1;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Fills the work area's print information file name (fwsprtif) and font table (fwsfnttb)
        /// with their lengths, then swaps the destination for PRTOUT of that file. With fm2fiinf
        /// other than 2 both come from ,INF( and ,FONT( options after a double comma in the name,
        /// the font table falling back to the environment; with 2 both come from the environment.
        /// Returns 0, or ZCFNTTBL.
        /// </summary>
        internal static int ygetprti(ILI zaili, FMB1cm zafm1cma, ref String zaportnm, ref int zapotnml)
        {
            FWApswGDI zawastrp = (FWApswGDI)(((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsfwapsw);
            /* Printer Information Initiali    */
            zawastrp.fwsprtif = null;
            // Reset first; the later tests go by the lengths, so 0 means no file or no table.
            zawastrp.fwsprtil = 0;
            /* Printer Font Table Initiali    */
            zawastrp.fwsfnttb = null;
            zawastrp.fwsfnttl = 0;
            int zawrk0801;
            if (zafm1cma.fm2fiinf != 2)
            {
                /* Seek Port Name Infomation */
                for (zawrk0801 = 0; zawrk0801 < zapotnml; zawrk0801++)
                {
                    // Only the first ,, starts the option scan, and its second comma may open the
                    // first option. In LPT1:,,INF(a.inf),FONT(b.tbl) the pair sits at 5 and 6,
                    // INF( follows index 6, and FONT( follows the comma after a.inf).
                    if (zaportnm[zawrk0801] == ',' && zaportnm[zawrk0801 + 1] == ',')
                    {
                        var zawrk0902 = zawrk0801 + 1;
                        for (; zawrk0902 < zapotnml; zawrk0902++)
                        {
                            // Option names match only in upper case; the value runs up to a
                            // closing parenthesis, a NUL or the end of the name.
                            if (zaportnm[zawrk0902] == ',' && zaportnm[zawrk0902 + 1] == 'I' && zaportnm[zawrk0902 + 2] == 'N' && zaportnm[zawrk0902 + 3] == 'F' && zaportnm[zawrk0902 + 4] == '(')
                            {
                                var zawrk09022 = zawrk0902 + ",INF(".Length;
                                var zawrk0902w = 0;
                                char[] ZZ = new char[1024];
                                while (zawrk09022 < zapotnml)
                                {
                                    if (zaportnm[zawrk09022] == ')' || zaportnm[zawrk09022] == 0x00)
                                    {
                                        break;
                                    }
                                    ZZ[zawrk0902w] = zaportnm[zawrk09022];
                                    zawrk09022++;
                                    zawrk0902w++;
                                }
                                byte[] ZZShiftJis = new byte[1024];
                                var encoding = Encoding.UTF8;
                                ZZShiftJis = encoding.GetBytes(ZZ, 0, zawrk0902w);

                                zawastrp.fwsprtif = encoding.GetString(ZZShiftJis);
                                zawastrp.fwsprtil = zawrk0902w;
                                // The scan resumes at the closing parenthesis and the loop step
                                // moves past it, so the next option has to start with a comma
                                // right after it.
                                zawrk0902 = zawrk09022;
                            }
                            else if (zaportnm[zawrk0902] == ',' && zaportnm[zawrk0902 + 1] == 'F' && zaportnm[zawrk0902 + 2] == 'O' && zaportnm[zawrk0902 + 3] == 'N' && zaportnm[zawrk0902 + 4] == 'T' && zaportnm[zawrk0902 + 5] == '(')
                            {
                                var zawrk09022 = zawrk0902 + ",FONT(".Length;
                                var zawrk0902w = 0;
                                char[] ZZ = new char[1024];
                                while (zawrk09022 < zapotnml)
                                {
                                    if (zaportnm[zawrk09022] == ')' || zaportnm[zawrk09022] == 0x00)
                                    {
                                        break;
                                    }
                                    ZZ[zawrk0902w] = zaportnm[zawrk09022];
                                    zawrk09022++;
                                    zawrk0902w++;
                                }
                                zawastrp.fwsfnttb = new String(ZZ, 0, zawrk0902w);
                                // Unlike INF, a FONT value not closed by a parenthesis is rejected
                                // with ZCFNTTBL.
                                if (zaportnm[zawrk09022] != ')')
                                {
                                    /* Printer Font Table Port format Error */
                                    return ZCFNTTBL;
                                }
                                else
                                {
                                    zawastrp.fwsfnttl = zawrk0902w;
                                }
                                zawrk0902 = zawrk09022;
                            }
                        }
                        // The break ends the outer scan after the first ,, whether or not an
                        // option was found there.
                        break;
                    }
                }
                // With no FONT option the table comes from @CBR_PrintFontTable; on this branch no
                // fallback is taken for the information file.
                if (0 >= zawastrp.fwsfnttl)
                {
                    /* Load Printer Font Table from Environment File */
                    zawrk0801 = 0;
                    zawastrp.fwsfnttb = COBOLEnvironment.JMP1GENV(zaili.ILIRCBA.RCBWPCBA, "@CBR_PrintFontTable", 0x00);
                    if (zawastrp.fwsfnttb != null)
                    {
                        zawastrp.fwsfnttl = zawastrp.fwsfnttb.Length;
                    }
                    else
                    {
                        zawastrp.fwsfnttl = 0;
                    }
                }
            }
            else
            {
                /* Load Printer Information from Environment File */
                zawrk0801 = 0;
                // With fm2fiinf 2 there is no name to scan, so both values come from their
                // environment keys.
                zawastrp.fwsprtif = COBOLEnvironment.JMP1GENV(zaili.ILIRCBA.RCBWPCBA, "@CBR_PrintInfoFile", 0x00);
                if (zawastrp.fwsprtif != null)
                {
                    zawastrp.fwsprtil = zawastrp.fwsprtif.Length;
                }
                else
                {
                    zawastrp.fwsprtil = 0;
                }
                /* Load Printer Font Table from Environment File */
                zawrk0801 = 0;
                zawastrp.fwsfnttb = COBOLEnvironment.JMP1GENV(zaili.ILIRCBA.RCBWPCBA, "@CBR_PrintFontTable", 0x00);
                if (zawastrp.fwsfnttb != null)
                {
                    zawastrp.fwsfnttl = zawastrp.fwsfnttb.Length;
                }
                else
                {
                    zawastrp.fwsfnttl = 0;
                }
            }
            /* Load Printer Information from Environment File */
            String zawork;
            // When an information file is named, its PrintInformation PRTOUT value, if longer than
            // zero, becomes the destination yobswind parses, replacing the DD value and its
            // length.
            if (zawastrp.fwsprtil > 0)
            {
                zawrk0801 = 0;
                zawrk0801 = COBOLEnvironment.JMP1GPPS(zaili.ILIRCBA.RCBWPCBA, "PrintInformation", "PRTOUT", out zawork, zawastrp.fwsprtif, 0x0003);
                if (zawrk0801 > 0)
                {
                    zaportnm = zawork;
                    zapotnml = zawrk0801;
                }
            }
            return 0;
        }

        /// <summary>
        /// Reads PAPERSIZE and PRTFORM from the PrintInformation section of the information file,
        /// checks them, and sets orientation and scale in fwsindma and the paper: a named form
        /// matched against the driver's paper names, else a built-in code. Returns 0 when nothing
        /// is set, ZCPRFMER or ZCSIZEER for a bad or lone value, ZCSYSTEM for a failing
        /// DeviceCapabilities and ZCGETMAN for a failed allocation.
        /// </summary>
        internal static unsafe int ygetppsz(ILI zaili, FMB1cm zafm1cma)
        {
            int zawrk08, zawrk09;
            short[] zawpapers = null;
            char[] zawpaperns = null;
            String zawork, zawork2, zawppsnm;
            int zapapercnt, zapapernms;
            zapapercnt = 0;
            zapapernms = 0;

            FWApswGDI zawastma = (FWApswGDI)(((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsfwapsw);
            /* Get Page Size Format(Form Name and Form Type) */
            zawrk08 = COBOLEnvironment.JMP1GPPS(zaili.ILIRCBA.RCBWPCBA, "PrintInformation", "PAPERSIZE", out zawork, zawastma.fwsprtif, 0x0003);
            zawrk09 = COBOLEnvironment.JMP1GPPS(zaili.ILIRCBA.RCBWPCBA, "PrintInformation", "PRTFORM", out zawork2, zawastma.fwsprtif, 0x0003);
            // Results are lengths: both 0, or SP_OUTOFDISK's -4, mean nothing to apply, and any
            // other negative result also ends with 0, the driver's paper left as fetched.
            if (zawrk08 == 0 || zawrk08 == SP_OUTOFDISK)
            {
                if (zawrk09 == 0 || zawrk09 == SP_OUTOFDISK)
                {
                    return 0;
                }
            }
            if (zawrk08 < 0 || zawrk09 < 0)
            {
                return 0;
            }
            // One without the other is an error: a size without a form gives ZCPRFMER, a form
            // without a size gives ZCSIZEER.
            if (zawrk08 > 0 && zawrk09 <= 0)
            {
                /* PrintingFormType invalid  */
                return ZCPRFMER;
            }
            else if (zawrk08 <= 0 && zawrk09 > 0)
            {
                /* PrintingFormName invalid */
                return ZCSIZEER;
            }
            // Accepted forms are P and L of length one and PZ, LZ and LP of length two; anything
            // else gives ZCPRFMER.
            switch (zawrk09)
            {
                case 1:
                    switch (zawork2[0])
                    {
                        case 'P':
                        case 'L':
                            break;
                        default:
                            /* PrintingFormType invalid  */
                            return ZCPRFMER;
                    }
                    break;
                case 2:
                    switch (zawork2[0])
                    {
                        case 'P':
                            switch (zawork2[1])
                            {
                                case 'Z':
                                    break;
                                default:
                                    /* PrintingFormType invalid  */
                                    return ZCPRFMER;
                            }
                            break;
                        case 'L':
                            switch (zawork2[1])
                            {
                                case 'Z':
                                case 'P':
                                    break;
                                default:
                                    /* PrintingFormType invalid  */
                                    return ZCPRFMER;
                            }
                            break;
                        default:
                            /* PrintingFormType invalid  */
                            return ZCPRFMER;
                    }
                    break;
                default:
                    /* PrintingFormType invalid  */
                    return ZCPRFMER;
            }
            // Sizes longer than three characters give ZCSIZEER before any lookup.
            if (zawrk08 > 3)
            {
                /* PrintingFormName invalid */
                return ZCSIZEER;
            }
            /* Page Size Format Check (Paper Size)   */
            zawppsnm = null;
            // An environment entry @PRN_FormName_ followed by the size, e.g. @PRN_FormName_A4,
            // turns the size into a named form; only without one must the size be A3, A4, A5, B4,
            // B5 or LTR.
            zawppsnm = COBOLEnvironment.JMP1GENV(zaili.ILIRCBA.RCBWPCBA, ("@PRN_FormName_") + (zawork), 0x00);
            if (zawppsnm == null)
            {
                switch (zawrk08)
                {
                    case 2:
                        switch (zawork[0])
                        {
                            case 'A':
                                switch (zawork[1])
                                {
                                    case '3':
                                    case '4':
                                    case '5':
                                        break;
                                    default:
                                        /* Paper Size invalid */
                                        return ZCSIZEER;
                                }
                                break;
                            case 'B':
                                switch (zawork[1])
                                {
                                    case '4':
                                    case '5':
                                        break;
                                    default:
                                        /* Paper Size invalid */
                                        return ZCSIZEER;
                                }
                                break;
                            default:
                                /* Paper Size invalid */
                                return ZCSIZEER;
                        }
                        // Combination rules for two-letter forms: A3 rejects PZ, LZ and LP, while
                        // A5 and B5 reject LP; PAPERSIZE A3 with PRTFORM LZ gives ZCPRFMER, A4
                        // with LP passes.
                        if (zawrk09 == 2)
                        {
                            switch (zawork[0])
                            {
                                case 'A':
                                    switch (zawork[1])
                                    {
                                        case '3':
                                            switch (zawork2[0])
                                            {
                                                case 'P':
                                                    switch (zawork2[1])
                                                    {
                                                        case 'Z':
                                                        case 'L':
                                                            /* PrintingFormType invalid  */
                                                            return ZCPRFMER;
                                                        default:
                                                            break;
                                                    }
                                                    break;
                                                case 'L':
                                                    switch (zawork2[1])
                                                    {
                                                        case 'Z':
                                                        case 'P':
                                                            /* PrintingFormType invalid  */
                                                            return ZCPRFMER;
                                                        default:
                                                            break;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                            break;
                                        case '5':
                                            switch (zawork2[0])
                                            {
                                                case 'L':
                                                    switch (zawork2[1])
                                                    {
                                                        case 'P':
                                                            /* PrintingFormType invalid  */
                                                            return ZCPRFMER;
                                                        default:
                                                            break;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                case 'B':
                                    switch (zawork[1])
                                    {
                                        case '5':
                                            switch (zawork2[0])
                                            {
                                                case 'L':
                                                    switch (zawork2[1])
                                                    {
                                                        case 'P':
                                                            /* PrintingFormType invalid  */
                                                            return ZCPRFMER;
                                                        default:
                                                            break;
                                                    }
                                                    break;
                                                default:
                                                    break;
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case 3:
                        switch (zawork[0])
                        {
                            case 'L':
                                switch (zawork[1])
                                {
                                    case 'T':
                                        switch (zawork[2])
                                        {
                                            case 'R':
                                                break;
                                            default:
                                                /* Paper Size invalid */
                                                return ZCSIZEER;
                                        }
                                        break;
                                    default:
                                        /* Paper Size invalid */
                                        return ZCSIZEER;
                                }
                                break;
                            default:
                                /* Paper Size invalid */
                                return ZCSIZEER;
                        }
                        break;
                    default:
                        /* Paper Size invalid */
                        return ZCSIZEER;
                }
            }
            /* Check PaperOrientation Flag Values */
            zawastma.fwsflag1 = (byte)(zawastma.fwsflag1 & ~0x40);
            /* Check CR/LF Characters  */
            zawastma.fwschdef |= 0x80;
            /* Check Printer for Paper Information */
            switch (zawrk09)
            {
                // Orientation from PRTFORM: L landscape, P portrait, PZ portrait and LZ landscape
                // both at a dmScale of 80 percent, LP landscape with fwsflag1 bit 0x40. fwsprform
                // records the choice as 0x40, 0x80, 0x20, 0x10 or 0x08 in that order; fwsflag1 bit
                // 0x40 was cleared and fwschdef bit 0x80 set just before.
                case 1:
                    switch (zawork2[0])
                    {
                        case 'L':
                            zawastma.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
                            zawastma.fwsprform |= 0x40;
                            break;
                        case 'P':
                            zawastma.fwsindma.dmOrientation = DMORIENT_PORTRAIT;
                            zawastma.fwsprform |= 0x80;
                            break;
                    }
                    break;
                case 2:
                    switch (zawork2[0])
                    {
                        case 'P':
                            switch (zawork2[1])
                            {
                                case 'Z':
                                    zawastma.fwsindma.dmOrientation = DMORIENT_PORTRAIT;
                                    zawastma.fwsindma.dmScale = 80;
                                    zawastma.fwsprform |= 0x20;
                                    break;
                            }
                            break;
                        case 'L':
                            switch (zawork2[1])
                            {
                                case 'Z':
                                    zawastma.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
                                    zawastma.fwsindma.dmScale = 80;
                                    zawastma.fwsprform |= 0x10;
                                    break;
                                case 'P':
                                    zawastma.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
                                    zawastma.fwsflag1 |= 0x40;
                                    zawastma.fwsprform |= 0x08;
                                    break;
                            }
                            break;
                    }
                    break;
            }
            zawpapers = null;
            zawpaperns = null;
            zawork2 = null;
            // A named form is looked up in the driver: DC_PAPERS without a buffer returns the
            // count, then the ids and the 64-character names are fetched into buffers sized from
            // it.
            if (zawppsnm != null)
            {
                /* Check Papers on Printer */
                zawrk09 = NonFormat5PGDI.DeviceCapabilities1(zawastma.fwsprtyp, zawastma.fwsprpot, DC_PAPERS, 0, null);
                // A count of zero or below counts as a driver failure, with the error and call
                // name saved as ysyserr would save them.
                if (zawrk09 <= 0)
                {
                    /* Driver funcion error */
                    ((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsgdier = Marshal.GetLastWin32Error();
                    ((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsgdiap = "DeviceCapabilities";
                    return ZCSYSTEM;
                }
                zapapercnt = zawrk09;
                /* Allocate Buffer for DC_PAPERS parameter */
                try
                {
                    // A failed allocation is caught, kept in fm1excep for the caller and answered
                    // with ZCGETMAN.
                    zawpapers = new short[ZCPPRIDL * zawrk09];
                }
                catch (Exception zaex)
                {
                    zafm1cma.fm1excep = zaex;
                    /* Memory allocation error */
                    return ZCGETMAN;
                }
                /* Allocate Buffer for DC_PAPERNAMES parameter */
                try
                {
                    zawpaperns = new char[ZCPNAMEL * zawrk09];
                }
                catch (Exception zaex)
                {
                    zawpapers = null;
                    zafm1cma.fm1excep = zaex;
                    /* Memory allocation error */
                    return ZCGETMAN;
                }
                /* Check support PaperName and PaperId */
                fixed (short* zawpappt = &zawpapers[0])
                {
                    // Ids go into the pinned short buffer; a negative result is a driver failure
                    // and returns ZCSYSTEM.
                    zawrk09 = NonFormat5PGDI.DeviceCapabilities2(zawastma.fwsprtyp, zawastma.fwsprpot, DC_PAPERS, zawpappt, null);
                }
                if (zawrk09 < 0)
                {
                    ((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsgdier = Marshal.GetLastWin32Error();
                    ((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsgdiap = "DeviceCapabilities";
                    zawpapers = null;
                    zawpaperns = null;
                    /* Driver funcion error */
                    return ZCSYSTEM;
                }
                fixed (char* zawpappz = &zawpaperns[0])
                {
                    // Names go into the pinned char buffer, one 64-unit slot per paper in the same
                    // order as the ids.
                    zawrk09 = NonFormat5PGDI.DeviceCapabilities3(zawastma.fwsprtyp, zawastma.fwsprpot, DC_PAPERNAMES, zawpappz, null);
                }
                if (zawrk09 < 0)
                {
                    ((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsgdier = Marshal.GetLastWin32Error();
                    ((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafm1cma.fm1fwa)).fwsgdiap = "DeviceCapabilities";
                    zawpapers = null;
                    zawpaperns = null;
                    /* Driver funcion error */
                    return ZCSYSTEM;
                }
                // Name i starts at i times 64 and ends at its NUL; with three papers names start
                // at 0, 64 and 128, and a match on the second leaves index 1, whose id becomes
                // dmPaperSize. The comparison is exact and case-sensitive.
                for (zawrk08 = 0; zawrk08 <= zapapercnt - 1; zawrk08++)
                {
                    for (zawrk09 = zapapernms; zawpaperns[zawrk09] != 0x0000; zawrk09++)
                    {
                        // Starting from null works because string concatenation treats null as
                        // empty.
                        zawork2 += ((Char)(zawpaperns[zawrk09])).ToString();
                    }
                    if (zawppsnm == zawork2)
                    {
                        /* Form Name Matched */
                        break;
                    }
                    else
                    {
                        zapapernms = zapapernms + ZCPNAMEL;
                        zawork2 = null;
                    }
                }
                // The index reaches the count only when no name matched, which gives ZCSIZEER.
                if (zawrk08 < zapapercnt)
                {
                    /* Make Page Size Format DEVMODE structure */
                    zawastma.fwsindma.dmPaperSize = zawpapers[zawrk08];
                    // fwsppsize bit 0x02 marks a named form; fwsppid and fwsppname keep the
                    // matched id and name beside the DEVMODE value.
                    zawastma.fwsppsize |= 0x02;
                    zawastma.fwsppid = zawpapers[zawrk08];
                    zawastma.fwsppname = zawppsnm;
                }
                else
                {
                    zawpapers = null;
                    zawpaperns = null;
                    /* PrintingFormName invalid */
                    return ZCSIZEER;
                }
            }
            else
            {
                // Without a named form the size maps to a Windows paper code and a bit of
                // fwsppsize: A3 0x80, A4 0x40, A5 0x20, B4 0x10, B5 0x08, LTR 0x04.
                switch (zawrk08)
                {
                    case 2:
                        /* Check Predefined Paper Size*/
                        if (zawork[0] == 'A' && zawork[1] == '3')
                        {
                            /* A3 */
                            zawastma.fwsindma.dmPaperSize = DMPAPER_A3;
                            zawastma.fwsppsize |= 0x80;
                        }
                        else if (zawork[0] == 'A' && zawork[1] == '4')
                        {
                            /* A4 */
                            zawastma.fwsindma.dmPaperSize = DMPAPER_A4;
                            zawastma.fwsppsize |= 0x40;
                        }
                        else if (zawork[0] == 'A' && zawork[1] == '5')
                        {
                            /* A5 */
                            zawastma.fwsindma.dmPaperSize = DMPAPER_A5;
                            zawastma.fwsppsize |= 0x20;
                        }
                        else if (zawork[0] == 'B' && zawork[1] == '4')
                        {
                            /* B4 */
                            zawastma.fwsindma.dmPaperSize = DMPAPER_B4;
                            zawastma.fwsppsize |= 0x10;
                        }
                        else if (zawork[0] == 'B' && zawork[1] == '5')
                        {
                            /* B5 */
                            zawastma.fwsindma.dmPaperSize = DMPAPER_B5;
                            zawastma.fwsppsize |= 0x08;
                        }
                        break;
                    case 3:
                        /* Check Predefined Paper Size*/
                        if (zawork[0] == 'L' && zawork[1] == 'T' && zawork[2] == 'R')
                        {
                            /* LTR */
                            zawastma.fwsindma.dmPaperSize = DMPAPER_LETTER;
                            zawastma.fwsppsize |= 0x04;
                        }
                        break;
                }
            }
            zawpapers = null;
            zawpaperns = null;
            return 0;
        }

        /// <summary>
        /// Copies the findings of the EnumFonts passes from zaenumpsw into the work area: flags,
        /// font types and the LOGFONTs of the four face slots. Entry 0 of a slot takes the face's
        /// default LOGFONT when one was found; for a face that does not scale, entries 0 to 11 are
        /// then overwritten with twelve fixed LOGFONTs, which ycrtsize reads, so each array needs
        /// at least twelve entries.
        /// </summary>
        private void yenum(FWAcom zafwaa, Enumpsw zaenumpsw)
        {
            int zawrk08;
            FWApswGDI zaastrp = (FWApswGDI)(((Pelvitia.COBOL.Runtime.IO.FileControl.FWApsw)(zafwaa)).fwsfwapsw);
            zaastrp.fwsfnccd = zaenumpsw.fwsfnccd;
            zaastrp.fwsfntyp = zaenumpsw.fwsfntyp;
            zaastrp.fwsufnt1 = zaenumpsw.fwsufnt1;
            zaastrp.fwsufnt2 = zaenumpsw.fwsufnt2;
            zaastrp.fwsufnt3 = zaenumpsw.fwsufnt3;
            zaastrp.fwsufnt4 = zaenumpsw.fwsufnt4;
            zaastrp.fwsflag2 = zaenumpsw.fwsflag2;
            zaastrp.fwsflag3 = zaenumpsw.fwsflag3;
            zaastrp.fwsfntfg = zaenumpsw.fwsfntfg;
            zaastrp.fwsfntf2 = zaenumpsw.fwsfntf2;
            // fwsfntf3 is copied here, but yobswind ORs its slot bits in afterwards, so its final
            // value is not the callback's alone.
            zaastrp.fwsfntf3 = zaenumpsw.fwsfntf3;
            zaastrp.fwsftype = zaenumpsw.fwsftype;
            /* Set Font Information for Defaults */
            if (zaenumpsw.fwsmlgft != null)
            {
                zaastrp.fwsmlgft[0] = zaenumpsw.fwsmlgft;
            }
            if (zaenumpsw.fwstmlgf != null)
            {
                zaastrp.fwstmlgf[0] = zaenumpsw.fwstmlgf;
            }
            if (zaenumpsw.fwsglgft != null)
            {
                zaastrp.fwsglgft[0] = zaenumpsw.fwsglgft;
            }
            if (zaenumpsw.fwstglgf != null)
            {
                zaastrp.fwstglgf[0] = zaenumpsw.fwstglgf;
            }
            /* Set Record Of the Font Type is Supported */
            if ((zaastrp.fwsfntyp & 0x80) == 0)
            {
                // Fields 01 to 12 fill indices 0 to 11 in order; 01 replaces any default stored at
                // index 0 above.
                zawrk08 = 0;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft01;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft02;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft03;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft04;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft05;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft06;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft07;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft08;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft09;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft10;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft11;
                zaastrp.fwsmlgft[zawrk08++] = zaenumpsw.fwsmlgft12;
            }
            if ((zaastrp.fwsfntyp & 0x40) == 0)
            {
                zawrk08 = 0;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf01;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf02;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf03;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf04;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf05;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf06;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf07;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf08;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf09;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf10;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf11;
                zaastrp.fwstmlgf[zawrk08++] = zaenumpsw.fwstmlgf12;
            }
            if ((zaastrp.fwsfntyp & 0x20) == 0)
            {
                zawrk08 = 0;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft01;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft02;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft03;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft04;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft05;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft06;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft07;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft08;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft09;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft10;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft11;
                zaastrp.fwsglgft[zawrk08++] = zaenumpsw.fwsglgft12;
            }
            if ((zaastrp.fwsfntyp & 0x10) == 0)
            {
                zawrk08 = 0;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf01;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf02;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf03;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf04;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf05;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf06;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf07;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf08;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf09;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf10;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf11;
                zaastrp.fwstglgf[zawrk08++] = zaenumpsw.fwstglgf12;
            }
        }

        /// <summary>
        /// Hands the call unchanged to NonFormat5PGIO.ywrotsqa, which works on the work area that
        /// OPEN built.
        /// </summary>
        public int ywrotsqa(ILI zaili, FMB1cm zafm1cma)
        {
            return NonFormat5PGIO.ywrotsqa(zaili, zafm1cma);
        }
    }
}
