/*
 * Turns each WRITE on a line-printer file into GDI calls on the printer device context held in the
 * shared FWApswGDI block. ywrotsqa is the entry point and reads fm1stprm to decide whether the
 * record is text to advance and print or a CCTL control record. For text it keeps a line counter
 * (fwslinct) and a vertical position in device dots (fwsyofst); when either passes the FCB line
 * count or the page depth, ydefpage, ycorpage or ycfcbpag ends the page and, when an overlay is
 * active, starts the next page and draws the overlay again. Control records go to ywrotctl, which
 * builds a DEVMODE, may register an overlay or a scale with the driver through yhpfovlp, and then
 * has yputcntl end the document, recreate the DC and start a new document. yputfovl loads and
 * draws overlay files, and yioerr turns internal codes into COBOL I/O errors. The first WRITE runs
 * a one-time setup guarded by fwsflag1 0x10, so the other methods assume it has already run.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.IO.PrintFile;

namespace Pelvitia.COBOL.Runtime.IO.GDIPrint
{
    /// <summary>
    /// Writes line-printer report records to a Windows printer DC through GDI, advancing pages by
    /// FCB channel or line count and applying I1/S1 control records; all state lives in the
    /// FWApswGDI block reached through zafm1cma.fm1fwa.
    /// </summary>
    public sealed class NonFormat5PGIO
    {
        /* from zcovdllm.h */
        private const string ZCOVDLIBMN     =   "F5FHOVLD.dll";

        private const int LCTRUE            =    0;
        private const int LCFALSE           =   -1;

        /// <summary>
        /// Win32 error numbers; in the methods shown, ERROR_OUT_OF_PAPER is used only as the case
        /// label for a return code of 28 in ywrotsqa's two return-code switches.
        /// </summary>
        private const int ERROR_SUCCESS     =   0;
        private const int ERROR_SECTOR_NOT_FOUND =  27;
        private const int ERROR_DISK_FULL        = 112;
        private const int ERROR_OUT_OF_PAPER     =  28;

        /// <summary>
        /// Negative results from EndPage, tested by value in the switch statements of ydefpage,
        /// ycorpage and ycfcbpag to choose the runtime code that yioerr reports.
        /// </summary>
        private const int SP_ERROR          =  -1;
        private const int SP_APPABORT       =  -2;
        private const int SP_USERABORT      =  -3;
        private const int SP_OUTOFDISK      =  -4;
        private const int SP_OUTOFMEMORY    =  -5;

        /// <summary>
        /// TA_TOP and TA_BOTTOM are the SetTextAlign modes picked by zgpibit1 0x80. TRANSPARENT is
        /// the SetBkMode value set again after every page or DC change, so the background of a text
        /// cell is not painted and any overlay under it stays visible.
        /// </summary>
        private const int TA_TOP            = 0;
        private const int TA_BOTTOM         = 8;
        private const int EMR_TRANSPARENTBLT = 116;
        private const int TRANSPARENT       = 1;

        /// <summary>
        /// DeviceCapabilities indexes. DC_PAPERS returns the paper numbers as 16-bit values,
        /// DC_PAPERNAMES returns names in 64-character slots, and DC_DUPLEX returns 1 when the
        /// driver can print on both sides.
        /// </summary>
        private const Int16 DC_PAPERS       = 2;
        /// <summary>
        /// GetDeviceCaps indexes. LOGPIXELSY becomes fwsprdpi, the dots per inch used in every
        /// vertical calculation. The PHYSICALOFFSET values become fwsxline and fwsyline, the
        /// unprintable margins that are subtracted when binding offsets are in use.
        /// </summary>
        private const int LOGPIXELSX        = 88;  /* Logical pixels/inch in X                 */
        private const int LOGPIXELSY        = 90;  /* Logical pixels/inch in Y                 */
        private const int PHYSICALOFFSETX   = 112; /* Physical Printable Area x margin         */
        private const int PHYSICALOFFSETY   = 113; /* Physical Printable Area y margin         */
        /// <summary>
        /// DEVMODE paper codes. They are used when an I1 record names one of the built-in sizes A3,
        /// A4, A5, B4, B5 or LTR, or when the default size byte fwsppsize selects one.
        /// </summary>
        private const Int16 DMPAPER_A3      = 8;   /* A3 297 x 420 ﾐﾘ                     */
        private const Int16 DMPAPER_A4      = 9;   /* A4 210 x 297 ﾐﾘ                     */
        private const Int16 DMPAPER_A5      = 11;  /* A5 148 x 210 ﾐﾘ                     */
        private const Int16 DMPAPER_B4      = 12;  /* B4                                  */
        private const Int16 DMPAPER_B5      = 13;  /* B5                                  */
        private const Int16 DMPAPER_LETTER  = 1;   /* Letter 8 1/2 x 11  inch            */
        /// <summary>
        /// DEVMODE duplex modes that ywrotctl sets from the I1 side field: F gives simplex, H
        /// horizontal, V vertical, and B chooses from the binding edge and the orientation.
        /// </summary>
        private const Int16 DMDUP_SIMPLEX   = 1;   /* Non duplex                               */
        private const Int16 DMDUP_VERTICAL  = 2;   /* Vertical duplex                          */
        private const Int16 DMDUP_HORIZONTAL= 3;   /* Horizontal duplex                        */
        private const int DM_COLOR          = 2048;   /* Color                                 */
        private const int DM_DEFAULTSOURCE  = 512;   /* Input bin                                */
        private const Int16 DMCOLOR_COLOR   = 2;   /* Color                                    */
        /// <summary>
        /// Orientation values written into fwsindma.dmOrientation from the I1 form field or, when
        /// printer defaults apply, from fwsprform.
        /// </summary>
        private const Int16 DMORIENT_PORTRAIT  = 1;   /* Portrait                              */
        private const Int16 DMORIENT_LANDSCAPE = 2;   /* Landscape                             */
        private const Int16 DC_DUPLEX          = 7;   /* Duplex supported                      */

        /// <summary>
        /// DocumentProperties mode bits. yputcntl passes DM_IN_BUFFER | DM_OUT_BUFFER (8 | 2),
        /// which merges fwsindma into fwsmydma without showing the driver's dialog.
        /// </summary>
        private const int DM_UPDATE         =  1;  /* Retrieve the changed DEVMODE values      */
        private const int DM_COPY           =  2;  /* Retrieve the original DEVMODE.           */
        private const int DM_PROMPT         =  4;  /* Display the driver's dialog box          */
        private const int DM_MODIFY         =  8;  /* Modify without prompting                 */
        private const int DM_IN_BUFFER      =  8;  /* specifying input buffer                  */
        private const int DM_IN_PROMPT      =  4;  /* specifying display a driver dialog box   */
        private const int DM_OUT_BUFFER     =  2;  /* specifying DEVMODE retrival              */
        private const Int16 DC_PAPERNAMES   =  16; /* Paper names                              */
        /// <summary>
        /// Registry access masks built from the standard rights. KEY_READ works out to 0x20019, and
        /// because SYNCHRONIZE (0x100000) is not one of its bits, KEY_EXECUTE has the same value.
        /// </summary>
        private const uint HKEY_CURRENT_USER  = 0x80000001u;
        private const uint KEY_ENUMERATE_SUB_KEYS = 0x0008u;
        private const uint READ_CONTROL = 0x00020000u;
        private static uint KEY_READ    = STANDARD_RIGHTS_READ | KEY_QUERY_VALUE | KEY_ENUMERATE_SUB_KEYS | KEY_NOTIFY;
        private const uint SYNCHRONIZE  = 0x00100000u;
        private static uint KEY_EXECUTE = KEY_READ & ~SYNCHRONIZE;
        private const uint STANDARD_RIGHTS_READ = 0x00020000u;
        private const uint KEY_QUERY_VALUE  =   0x0001u;
        private const uint KEY_NOTIFY = 0x0010u;
        private const uint REG_SZ = 1u;

        /* from zlengenv.h */
        private const byte ZCFNTTBL     =  8;
        /// <summary>
        /// Runtime error codes from 96 to 100. Each has its own message in yioerr, and ZCSYSTEM
        /// also formats the saved Win32 error and API name into fm1insch.
        /// </summary>
        private const int  ZCDUPLFT     = 96;
        private const int  ZCDDMISS     = 97;
        private const int  ZCGETMAN     = 98;
        private const int  ZCSYSTEM     = 99;
        private const int  ZCSYSBUG     = 100;

        /* from zclibcon.h*/
        private const byte ZCLIBMDL     =    50; /* 80 行モデル */
        private const byte ZCF1CTPP     =  0xe0; /* b1110 0000 */
        private const byte ZCF2CTPP     =  0xe0; /* b1110 0000 */
        private const byte ZCADVUP      =  0x30; /* b0011 0000 */
        private const byte ZCADVDOW     =  0x07; /* b0000 0111 */
        private const byte ZCOVLPR1     = 0x00;
        private const byte ZCOVLPR2     = 0x04;
        /// <summary>
        /// ZCOVLALL (8) is the function code that every caller here passes to yputfovl. Code 4
        /// (ZCOVLPR2) would skip the work-area and load step, and code 0 returns right after
        /// loading without drawing.
        /// </summary>
        private const ushort ZCOVLALL      = 8; /* FCB/FOVLダウンロード */
        private const byte ZCERROR      =  99; /* エラー            */
        private const int ZCPNAMEL      =  64;
        /// <summary>
        /// Prefix of the environment variable that maps the four-character document code of an I1
        /// record to the document name passed to StartDoc.
        /// </summary>
        private const string ZCDCNAME   = "@CBR_DocumentName_";
        private const int ZCPPRIDL      =  2;
        /// <summary>
        /// Length of the paper-name variable prefix, which is 14 characters.
        /// </summary>
        private static int ZCPPSZLN     = "@PRN_FormName_".Length;
        private const int ZCHFSIZE      =  32765; /* ﾌﾟﾘﾝﾀのﾊﾞｯﾌｧｻｲｽﾞ最大値　*/

        private const string ZCREGKEY = "Software\\Pelvitia\\COBOL\\RTS_ENVIRONMENT\\PRINTER_MODE";
        private const string ZCFMDLMN     =   "F5FHOVDG.DLL";
        /// <summary>
        /// Work buffer sizes for the overlay library. Each node in the save-sequence and work-1
        /// lists gets 65504 bytes, and each node in the work-2 list gets 4096 bytes.
        /// </summary>
        private const int ZC64KARA = 65504;
        private const int ZC4KAREA        =  4096;
        /// <summary>
        /// Scale codes. yhpfovlp uses the same values 6, 4 and 1 as literals when it chooses a
        /// driver scale from the form field.
        /// </summary>
        private const int PR_SCALE_100    = 6;
        private const int PR_SCALE_NON    = 0;
        private const int PR_SCALE_LP     = 1;
        private const int PR_SCALE_70     = 2;
        private const int PR_SCALE_80     = 4;

        /// <summary>
        /// Option values for the overlay library. FOP_SAVESEQ and FOP_WORK1 select which work-area
        /// count foprint_getwork1 returns.
        /// </summary>
        private const int FOP_NORMAL    =  0;
        private const byte FOP_NOTINSTRUCT  = 0;  /* 1ﾊﾞｲﾄ目   ｶﾗｰ／ﾓﾉｸﾛ情報が指定されていない */
        private const byte FOP_COLOR        = 1;  /* 1ﾊﾞｲﾄ目   ｶﾗｰ情報                      */
        private const byte FOP_MONO         = 2;  /* 1ﾊﾞｲﾄ目   ﾓﾉｸﾛ情報                      */
        private const byte FOR_OVD          = 1;  /* 2ﾊﾞｲﾄ目   OVLファイルの作成方法         */
        private const byte FOR_GROUP        = 2;  /* 2ﾊﾞｲﾄ目   OVLファイルの作成方法         */
        private const byte FOP_DRAFT        = 0;  /* 9ﾊﾞｲﾄ目   ﾄﾞﾗﾌﾄ印刷             */
        private const byte FOP_QUALITY      = 1;  /* 9ﾊﾞｲﾄ目   品質印刷               */
        private const byte FOP_HATCHDEFAULT = 0;  /* 10ﾊﾞｲﾄ目  使用しない             */
        private const byte FOP_TRANSPARENTHATCH   = 2;  /* 10ﾊﾞｲﾄ目   透過             */
        private const byte FOP_DEVICEDPI    = 1;  /* 11ﾊﾞｲﾄ目  デバイス固有ﾄﾞｯﾄ密度使用する    */
        private const int FOP_SAVESEQ   = 1;
        private const int FOP_WORK1     = 2;

        /// <summary>
        /// GDI page and document calls. Callers treat a negative result as failure and read
        /// Marshal.GetLastWin32Error right after the call, which SetLastError = true makes valid.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int StartPage (
            IntPtr             hDC
        );

        [DllImport("gdi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int SetBkMode (
            IntPtr               hdc,
            int                  iBkMode
        );

        [DllImport("gdi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static uint SetTextAlign (
            IntPtr               hdc,
            UInt32               fMode
        );

        [DllImport("gdi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int StartDoc (
            IntPtr            hdc,
            [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFO lpdi
        );

        /// <summary>
        /// GetDeviceCaps returns an int in Win32. Declaring it uint lets the results go straight
        /// into the unsigned dpi and margin fields.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static uint GetDeviceCaps(
                IntPtr               hdc,
                int                  nIndex
        );

        /// <summary>
        /// Three bindings of the same DeviceCapabilities export that differ only in the output
        /// argument: none for the count query, a short buffer for DC_PAPERS, and a char buffer for
        /// DC_PAPERNAMES.
        /// </summary>
        [DllImport("winspool.drv", EntryPoint = "DeviceCapabilities", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int DeviceCapabilities1(
            string               pDevice,
            string               pPort,
            Int16                fwCapability,
            int                  pOutput,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevMode
        );

        [DllImport("winspool.drv", EntryPoint = "DeviceCapabilities", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static unsafe extern int DeviceCapabilities2(
            string               pDevice,
            string               pPort,
            Int16                fwCapability,
            Int16*               pOutput,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevMode
        );

        [DllImport("winspool.drv", EntryPoint = "DeviceCapabilities", CharSet = CharSet.Auto, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static unsafe extern int DeviceCapabilities3(
            string               pDevice,
            string               pPort,
            Int16                fwCapability,
            char*                pOutput,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevMode
        );

        [DllImport("gdi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int EndPage (
            IntPtr                hdc
        );

        [DllImport("gdi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int EndDoc(
            IntPtr                hdc
        );

        [DllImport("gdi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int DeleteDC(
            IntPtr             hdc
        );

        /// <summary>
        /// CreateDC with the WINSPOOL driver and a DEVMODE. yputcntl calls it after DeleteDC to
        /// rebuild the printer DC with the merged settings.
        /// </summary>
        [DllImport("gdi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static IntPtr CreateDC (
            string                 lpszDriver,
            string                 lpszDevice,
            IntPtr                 lpszOutput,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE lpInitData
        );

        [DllImport("winspool.drv", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int DocumentProperties (
            IntPtr              hWnd,
            IntPtr              hPrinter,
            string              pDeviceName,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevModeOutput,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE pDevModeInput,
            int                 fMode
        );

        /* OVL 印刷用 */

        [DllImport("F3EWLOVL.DLL", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static unsafe extern bool Pr_SetOverlay(
            string              lpPrinterName,
            string              lpOverlayName,
            ref OVL_OFFSET_INFO lpOverlayOffset,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE lpDevMode,
            int                 *lperrinf
        );

        /// <summary>
        /// Overlay and scale registration calls that work on a DEVMODE. yhpfovlp treats a false
        /// result from any of them as ZCDDMISS.
        /// </summary>
        [DllImport("F3EWLOVL.DLL", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static unsafe extern bool Pr_ClearOverlay(
            string              lpPrinterName,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE lpDevMode,
            int                 *lperrinf
        );

        [DllImport("F3EWLOVL.DLL", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static unsafe extern bool Pr_SetScale(
            string              lpPrinterName,
            int                 lpScale,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE lpDevMode,
            int                 *lperrinf
        );

        [DllImport("F3EWLOVL.DLL", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private static unsafe extern bool Pr_ClearScale(
            string              lpPrinterName,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] DEVMODE lpDevMode,
            int                 *lperrinf
        );

        [DllImport("advapi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int RegOpenKeyEx(
            uint                 hKey,
            string               lpSubKey,
            uint                 ulOptions,
            uint                 samDesired,
            IntPtr               phkResult
        );

        [DllImport("advapi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int RegQueryValueEx(
            IntPtr               hKey,
            string               lpValueName,
            int                  lpReserved,
            uint                 lpType,
            string               lpData,
            int                  lpcbData
        );

        [DllImport("advapi32.dll", SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int RegCloseKey(
            IntPtr               hKey
        );

        /* OVL 印刷用 F5FHOVLD.DLL */

        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static unsafe int fogetreadsize(
                string               filename,
                int*                 psize,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);

        /// <summary>
        /// Overlay-file routines, all cdecl. yputfovl calls fogetreadsize for the buffer size,
        /// foreadd33 to read the file into fwsprbk2, fogetid for a color identifier, and foprintgdi
        /// to draw the overlay on the DC.
        /// </summary>
        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static unsafe int fogetid(
                byte                 number,
                byte*                filname,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK2 prpara2p);

        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int foreadd33(
                 byte kind,
                 [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap,
                 [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK2 prpara2p);

        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static Int16 foprint_getdpi(
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK2 prpara2p);

        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static Int16 foprintdch(
                [MarshalAs(UnmanagedType.LPStr)] string    data,
                UInt16               dpi,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);

        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int fovditofm(
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_WORKPARA pworkpr,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK2 prpara2p);

        /// <summary>
        /// Loads the conversion library named by the first argument for the given sequence type
        /// ('G' for GDI). yputfovl turns a nonzero result into ZCSYSBUG and an exception into 102.
        /// </summary>
        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private static unsafe extern int foprintload(
                string fname,
                char cnvmode,
                int *errinf,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);

        /// <summary>
        /// These return the number of work areas the library needs, or a negative value, which
        /// yputfovl reports as ZCGETMAN.
        /// </summary>
        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int foprint_getwork1(
                int wkind,
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);

        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int foprint_getwork2(
                [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);

        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int fosethatch (
            Char hatchbuffer,
            UInt16 bufferlength,
            UInt16 length,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);

        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static Int16 foprintove1(
            Char data,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap);

        [DllImport(ZCOVDLIBMN, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        [SuppressUnmanagedCodeSecurity]
        private extern static int foprintgdi(
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK prparap,
            [In, Out, MarshalAs(UnmanagedType.LPStruct)] FOPR_PARABLK2 prpara2p);


        /// <summary>
        /// The class is never instantiated; every member is static.
        /// </summary>
        private NonFormat5PGIO()
        {
        }

        /// <summary>
        /// Three unsigned fields that describe an FCB. ywrotsqa, ydefpage and ywrotctl each build
        /// their own local instance instead of sharing one.
        /// </summary>
        internal struct ZLDFLFCB
        {
            internal UInt32 zlfcblpi;
            internal UInt32 zlfcblnm;
            internal UInt32 zlfcbsiz;
            internal ZLDFLFCB(UInt32 zslpi,UInt32 zslnm,UInt32 zssiz)
            {
                zlfcblpi = zslpi;
                zlfcblnm = zslnm;
                zlfcbsiz = zssiz;
            }
        }

        internal struct ZGPPRNME
        {
            internal char[] zgpprnam;
            internal ZGPPRNME(int zsint)
            {
                zgpprnam = new char[zsint];
            }
        }

        /// <summary>
        /// Binding offsets passed by reference to Pr_SetOverlay. yhpfovlp fills dwBOffsetX and
        /// dwBOffsetY in 1/7200-inch units and leaves the six reserved ints at the zero that new()
        /// gives them.
        /// </summary>
        internal struct OVL_OFFSET_INFO
        {
            internal int dwBOffsetX;
            internal int dwBOffsetY;
            internal int dwReserve1;
            internal int dwReserve2;
            internal int dwReserve3;
            internal int dwReserve4;
            internal int dwReserve5;
            internal int dwReserve6;
        }

        /// <summary>
        /// Line number for each channel of the built-in 66-line FCB, indexed from 1. Channel 9 is
        /// the last line (66), so it is deliberately out of ascending order.
        /// </summary>
        private static readonly UInt32[] zlfcbchl
            = new UInt32[]{  0,      /* ﾀﾞﾐ-(1始まり)   */
                             4,      /* ﾁｬﾈﾙ1         */
                            10,      /* ﾁｬﾈﾙ2         */
                            16,      /* ﾁｬﾈﾙ3         */
                            22,      /* ﾁｬﾈﾙ4         */
                            28,      /* ﾁｬﾈﾙ5         */
                            34,      /* ﾁｬﾈﾙ6         */
                            40,      /* ﾁｬﾈﾙ7         */
                            46,      /* ﾁｬﾈﾙ8         */
                            66,      /* ﾁｬﾈﾙ9         */
                            52,      /* ﾁｬﾈﾙ10        */
                            58,      /* ﾁｬﾈﾙ11        */
                            64       /* ﾁｬﾈﾙ12        */
                          };

        /// <summary>
        /// Entry point for one WRITE. fm1stprm[1] bits 0x30 pick the mode (0x10 = CCTL control
        /// record, 0x00/0x30 = ADVANCING), bit 0x08 means print before advancing, and the low three
        /// bits pick the advance kind (1/5 channel, 0/6 line count). Returns 0, or a nonzero code
        /// after the error has already been reported.
        /// </summary>
        internal static int ywrotsqa (ILI zaili, FMB1cm zafm1cma)
        {
        	DOCINFO	docInfo;		/* DOCINFO構造宣言	 	*/
        	// Built-in FCB: 6 lines per inch, 66 lines per page, page length 110 in tenths of an
        	// inch (11 inches).
        	ZLDFLFCB zs_dfl_fcb = new ZLDFLFCB(6, 66, 110);
        	int	zalngtho, zalngth;	    /* ﾚｺｰﾄﾞ長格納域        	*/
        	// i and j index the FCB tables from 1, because element 0 of each table holds the line
        	// count.
        	uint i, j;
        	// On the built-in line-unit path, zovrflw carries the dots that went past the page
        	// depth onto the next page.
        	int zovrflw;                /* ﾍﾟｰｼﾞ溢れ量 */
        	int	zrtrnval;		        /* ﾒｿｯﾄﾞ戻り値		        	*/
        	int	zrtnval;
        	uint hr_count;              /* 行数 */
        	byte hr_n;                  /* ﾁｬﾈﾙ番号 */
            string zfntfile;            /* FCBﾌｧｲﾙ名 */
            string wk_tempnam;          /* FCB名編集作業域 */
            // fcbadr is the per-line LPI table and fwschla the per-line channel table currently in
            // force, taken from either the user FCB or the built-in 66-line FCB.
            byte[] fcbadr;
            byte[] fwschla;
            // nlin is the number of lines measured from the top, idx is the 1-dot-per-line
            // correction, and u is the first line summed when an overline resumes.
            uint nlin, idx, u, zi;
            // lineP is a local that starts at 0 on every call. Only the eager StartPage in the
            // first-WRITE setup sets it to 1, so it can only affect the first WRITE.
            int lineP;			        /* 印字行位置とﾍﾟｰｼﾞ溢れの判定 */
            // Each method that takes zafm1cma reaches the shared printer state through this same
            // cast: fm1fwa to FWApsw, then its fwsfwapsw to the GDI block.
            FWApswGDI fwsgdi = (FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw;

            lineP = 0;
        	zrtrnval = 0;
        	hr_n = 0;
        	hr_count = 0;
        	zfntfile = null;
        	wk_tempnam = null;
	        // The maximum record length is compared with the current record length below to catch
	        // oversize PUT records.
	        zalngtho	=	zafm1cma.fm2maxrl;  /* 最大レコード長を取り出す */
        	// fm1crecl is the length of the record being written now.
        	zalngth		=	zafm1cma.fm1crecl;

        /*---------------------------------*/
        /*  WRITE AFTER 後のエラー          */
        /*---------------------------------*/
           	if ( (((FWApsw)zafm1cma.fm1fwa).fwasttus & 0x40) != 0 ) {
            	// Status bit 0x40 is set by yioerr on an out-of-disk EndPage, so every later WRITE
            	// fails right away.
            	FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "S-WRITE AFTER NO SPACE");
            	// After the message is set, JMP5IOER raises the I/O error with code 0x100, the
            	// code this method uses for every record-level error. The method then returns -1
            	// without touching the DC.
            	FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
            	return -1;
            }

        /*---------------------------------*/
        /*  レコード長エラー               */
        /*---------------------------------*/
	        if( ((zafm1cma.fm2flag2 & 0x08) != 0) && (zalngth > zalngtho) )
	        {
                // Reached only when fm2flag2 0x08 asks for the length check and the record is
                // longer than fm2maxrl. With the flag clear, an oversize record goes on to be
                // printed.
                FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "EXCEED PUT RECORD LENGTH");
                FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
		        return -1;
	        }

	        // zgpibit1 0x40 selects the path that computes the Y position from the FCB table in
	        // one step; the else branch accumulates per-line heights and uses the page-overflow
	        // checks.
	        if( (fwsgdi.fwsprtfa.zgpibit1 & 0x40) != 0 )
	        {
	            // fwsflag1 0x10 marks the one-time setup as done. It runs on the first WRITE only.
	            if( (fwsgdi.fwsflag1 & 0x10) == 0 )
	            {
					// A CCTL record skips StartDoc here because ywrotctl/yputcntl recreates the DC
					// and starts its own document.
					if( (zafm1cma.fm1stprm[1] & 0x30) != 0x10 ) {
		        		/*---------------------------*/
		        		/* STARTDOCの呼出し	         */
		        		/*---------------------------*/
	    		   		docInfo = new DOCINFO();
	        			// 20 is the size of the 32-bit DOCINFO layout; this line and the one in
	        			// the line-unit branch must stay the same.
	        			docInfo.cbSize		= 20;				/* 構造体のサイズを設定		*/
	        			// The document name is the one from the print attributes when zgpibit1
	        			// 0x10 says one was given, and otherwise the program ID kept in FWApsw.
	        			if( (fwsgdi.fwsprtfa.zgpibit1 & 0x10) != 0 )
	        				docInfo.lpszDocName = fwsgdi.fwsprtfa.zgpidocn;		/* 文書名指定あり				*/
	        			else
	            			docInfo.lpszDocName	= ((FWApsw)zafm1cma.fm1fwa).fwapgmid;	/* 文書名指定なし				*/

	        			// A negative result is reported as ZCSYSTEM. Before that, the last Win32
	        			// error and the API name are stored, so yioerr can build its FDBK text
	        			// from them.
	        			zrtnval		= StartDoc(fwsgdi.fwshdc, docInfo); /* 文書印刷を開始				*/
	        			if( zrtnval < 0 ) {
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "StartDoc";
                            zrtrnval = ZCSYSTEM;
                            yioerr(zaili, zafm1cma, zrtrnval);
		    				return zrtrnval;
	        			}
	        			// fwsflag2 0x20 records that a document is open, so yputcntl knows it must
	        			// call EndDoc before deleting the DC.
	        			fwsgdi.fwsflag2         |= 0x20;		/*StartDoc()状態となった		*/
		        		// A page is opened eagerly only when an overlay is named and is not
		        		// registered in the driver DEVMODE (zgpibit1 0x08); the overlay has to be
		        		// drawn on the page before any text.
		        		if( fwsgdi.fwsprtfa.zgpiovln != null &&
		        			(fwsgdi.fwsprtfa.zgpibit1 & 0x08) == 0 ) {
	            		/*------------------------------------------*/
	            		/* StartPage()の呼出し        	            */
	            		/*------------------------------------------*/
	            		zrtnval = StartPage(fwsgdi.fwshdc); /* 印刷を開始       */
	            		if( zrtnval < 0 ) {
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "StartPage";
                            zrtrnval = ZCSYSTEM;
                            yioerr(zaili, zafm1cma, zrtrnval);
		    				return zrtrnval;
	            		}
	            		// zgpipcnt counts started pages; its parity decides which binding margin
	            		// applies on duplex sheets.
	            		fwsgdi.fwsprtfa.zgpipcnt ++;		/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
	            		// fwsflag1 0x08 means a page is open. EndPage is called only while it is
	            		// set.
	            		fwsgdi.fwsflag1 |= 0x08;			/*印刷開始済み状態とする	*/
						// lineP = 1 stops the first channel skip from ejecting the page that was
						// just opened.
						lineP = 1;
	            		SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
	            		// zgpibit1 0x80 selects top-aligned text; otherwise text sits on its
	            		// baseline at the bottom of the line cell. The same choice is repeated
	            		// after every page and DC change because the DC state is reset.
	            		if ( ((fwsgdi.fwsprtfa.zgpibit1) & 0x80) != 0) {
							SetTextAlign(fwsgdi.fwshdc, TA_TOP);
	            		} else {
							SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);
	            		}
	            		// zrtrnval is cleared so that the check below sees only the result of the
	            		// overlay call.
	            		zrtrnval = 0;
	            		/* 登録済みのオーバーレイをダウンロード               */
	            		zrtrnval = yputfovl(zaili, zafm1cma,fwsgdi.fwsprtfa.zgpiovln,ZCOVLALL);
	            		if( zrtrnval != 0 ) {
                            yioerr(zaili, zafm1cma, zrtrnval);
	            			return zrtrnval;
						}
	            		// fwsfovl remembers the overlay, so each page-break method draws it again
	            		// on every later page.
	            		fwsgdi.fwsfovl = fwsgdi.fwsprtfa.zgpiovln;
		        		}
                    }

                    /* 物理ﾏｰｼﾞﾝ計算 */
                    fwsgdi.fwsxline = GetDeviceCaps(fwsgdi.fwshdc, PHYSICALOFFSETX);
                    fwsgdi.fwsyline = GetDeviceCaps(fwsgdi.fwshdc, PHYSICALOFFSETY);

					// The X and Y offsets start at 0. Y is rebuilt below from the FCB, and X is
					// set from the binding offset on every WRITE.
					fwsgdi.fwsxofst = 0;
					fwsgdi.fwsyofst = 0;

		            /*-----------------------------*/
		            /* 初期情報(FCBﾊﾟﾗﾒｰﾀ)を得る   */
		            /*-----------------------------*/
					fwsgdi.fwsfcb66[0] = 66;
					// Element 0 holds the 66-line count. The ByteBlock.Set call is given the value
					// 6 for every element from index 1 on, so the built-in table reads as a
					// uniform 6 LPI.
					ByteBlock.Set (fwsgdi.fwsfcb66, 1, (byte)6, fwsgdi.fwsfcb66.Length - 1);
					// fwschl14 maps line number to channel number, with 0 meaning no channel;
					// element 0 is the line count. The positions match zlfcbchl.
					fwsgdi.fwschl14[0] = (byte)66;
					fwsgdi.fwschl14[4] = (byte)1;
					fwsgdi.fwschl14[10] = (byte)2;
					fwsgdi.fwschl14[16] = (byte)3;
					fwsgdi.fwschl14[22] = (byte)4;
					fwsgdi.fwschl14[28] = (byte)5;
					fwsgdi.fwschl14[34] = (byte)6;
					fwsgdi.fwschl14[40] = (byte)7;
					fwsgdi.fwschl14[46] = (byte)8;
					fwsgdi.fwschl14[66] = (byte)9;
					fwsgdi.fwschl14[52] = (byte)10;
					fwsgdi.fwschl14[58] = (byte)11;
					fwsgdi.fwschl14[64] = (byte)12;

					// The variable named by @DefaultFCB_Name holds the name of a second variable,
					// and the value of that second variable is the FCB file passed to ycnvfcb.
					wk_tempnam = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, "@DefaultFCB_Name", 0);
                    // The default FCB name is used only if it is at most seven characters (the
                    // length of "FCBXXXX").
                    if( wk_tempnam != null && wk_tempnam.Length < "FCBXXXX".Length+1)
                    {
						zfntfile = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, wk_tempnam, 0);
					    if( zfntfile != null ) {
					        // The two 200-byte tables are allocated once and kept in fwsdfcda and
					        // fwsdchla. ywrotctl uses them again when an I1 record gives a blank
					        // FCB name.
					        if (fwsgdi.fwsdfcda == null)
                            {
						    	try {
		            		    	fwsgdi.fwsdfcda = new byte[200];
        							fwsgdi.fwsdchla = new byte[200];
        						} catch (Exception e) {
		                    		// An allocation failure is reported as ZCGETMAN, and the
		                    		// exception is kept in fm1excep.
		                    		zrtrnval = ZCGETMAN;
                                    zafm1cma.fm1excep = e;
                                    yioerr(zaili, zafm1cma, zrtrnval);
						    		zfntfile = null;
						    		if (fwsgdi.fwsdfcda != null) {
						    			fwsgdi.fwsdfcda = null;
						    		}
		                    		return zrtrnval;
		            			}
		            		}
					        // ycnvfcb fills the per-line LPI and channel tables and returns the
					        // page length in tenths of an inch; a negative result means the FCB
					        // could not be read.
					        zrtnval = PrintFileCommon.ycnvfcb(zfntfile, ref fwsgdi.fwsdfcda, ref fwsgdi.fwsdchla);
		            		if( zrtnval < 0 ) {
		                		// On a read failure the allocated tables are dropped as well, so
		                		// fwsdfcda is null again and the next attempt allocates them anew.
		                		zrtrnval = ZCDUPLFT;
                                yioerr(zaili, zafm1cma, zrtrnval);
						        zfntfile = null;
						        fwsgdi.fwsdfcda = null;
						        fwsgdi.fwsdchla = null;
		                		return zrtrnval;
		            		}
		            		// fwspplen keeps the page length in tenths of an inch so that fwspagdt
		            		// can be recomputed when the dpi changes, as ywrotctl does.
		            		fwsgdi.fwspplen = zrtnval;
						    zfntfile = null;
					        // fwsflag1 0x20 means a user FCB is active; fwsfcda/fwschnla then hold
					        // the tables used for paging.
					        fwsgdi.fwsflag1 |= 0x20;
					        fwsgdi.fwsfcda = fwsgdi.fwsdfcda;
					        fwsgdi.fwschnla = fwsgdi.fwsdchla;
					    }
                    }
                    // From here on, the page depth and the tables used for the rest of setup
                    // follow the user FCB when one was loaded, and the built-in FCB otherwise.
                    if( (fwsgdi.fwsflag1 & 0x20) != 0 ) {
		            	// Page depth in device dots: tenths of an inch × dpi / 10, for example 110
		            	// × 600 / 10 = 6600. The product is computed in long to avoid overflow.
		            	fwsgdi.fwspagdt = (UInt32)(fwsgdi.fwspplen * (long)fwsgdi.fwsprdpi / 10);
					    fcbadr = fwsgdi.fwsdfcda;
					    fwschla = fwsgdi.fwsdchla;
		            } else {
		            	// Built-in depth is 110 × dpi / 10, for example 110 × 300 / 10 = 3300 dots
		            	// at 300 dpi.
		            	fwsgdi.fwspagdt = zs_dfl_fcb.zlfcbsiz * fwsgdi.fwsprdpi / 10;
					    fcbadr = fwsgdi.fwsfcb66;
					    fwschla = fwsgdi.fwschl14;
		            }
/*
 * 行間隔＝ｼﾝｸﾞﾙ ｽﾍﾟｰｼﾝｸﾞ初期行計算
 */
                    for( i=1;i<=fwschla[0];i++ ) {
                        // Finds the first line that carries channel 1. If no line does, i ends at
                        // the line count + 1.
                        if( fwschla[i]==1 ) {
                            break;
                        }
                    }
                    fwsgdi.fwslinct = i;
					// With top alignment the text origin is the top of the line, so one line fewer
					// is counted and no 1-dot correction is made; bottom alignment counts the line
					// itself and subtracts 1 dot per line.
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 ) {
		            	nlin = fwsgdi.fwslinct - 1;
		            	idx  = 0;
					} else {
					    nlin = fwsgdi.fwslinct;
					    idx  = 1;
		            }
                    // Checks whether every line has the same LPI so the offset can be computed in
                    // one multiplication.
                    for( i=2;i<=fcbadr[0];i++ )
                    {
                        if( fcbadr[1] != fcbadr[i] )
                        {
			            	break;
                        }
                    }
                    // In the uniform branch, reading the LPI at index fwslinct gives the same
                    // value as index 1, because every entry is equal.
                    if( i>fcbadr[0] )
                    {
                       	// Uniform LPI: lines × (7200 / lpi) gives 1/7200-inch units, then
                       	// converted to dots. For example, 6 lines at 6 LPI and 600 dpi = 6 × 1200
                       	// × 600 / 7200 − 1 = 599.
                       	fwsgdi.fwsyofst = (uint)(nlin * (7200/fcbadr[fwsgdi.fwslinct]) * fwsgdi.fwsprdpi / 7200 - idx);
                    }
                    else
                    {
                        // At 600 dpi with bottom alignment, a 6-LPI line adds 7200 / 6 × 600 /
                        // 7200 − 1 = 99 dots and an 8-LPI line adds 900 × 600 / 7200 − 1 = 74.
                        for( i=1;i<=nlin;i++ )
                        {
							// Mixed LPI: adds each line's height in dots, and subtracts idx for
							// each line.
							fwsgdi.fwsyofst += (uint)(7200/fcbadr[i] * fwsgdi.fwsprdpi / 7200 - idx);
		            	}
					}

               		/*-----------------------------*/
                    /* ｵﾌｾｯﾄｸﾘｱ                     */
		            /*-----------------------------*/
					fwsgdi.fwswidth = 0;
					fwsgdi.fwsofstx = 0;
					fwsgdi.fwsofsty = 0;
                    // Clears the use-offset flag; a later I1 record with a binding width sets it
                    // again.
                    fwsgdi.fwsflag1 &= unchecked((byte)~0x01);
                    // The setup flag is set only after every step above has succeeded. An early
                    // return leaves it clear, so the next WRITE runs the whole setup again.
                    fwsgdi.fwsflag1 |= 0x10;
                }

			    // The X origin is recomputed on every write from the binding offset, minus the
			    // physical margin and the back-side margin when they apply.
			    fwsgdi.fwsxofst = fwsgdi.fwsofstx;
               	if( (fwsgdi.fwsflag1 & 0x01) != 0 )
					fwsgdi.fwsxofst -= fwsgdi.fwsxline;
				// zgpibit1 0x01 means an I1 record turned on duplex. Only then do the odd and even
				// back-side offsets apply.
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0 ) {
            		// Duplex parity: with a page already open, the current page count is used;
            		// otherwise the next page (count + 1) is used, unless a forced page (zgpibit3
            		// 0x80) is pending. zgpibit3 0x40 applies the back-side offset on odd pages,
            		// 0x20 on even pages.
            		if( ((fwsgdi.fwsflag1 & 0x08) != 0)
            		||  (((fwsgdi.fwsflag1 & 0x08) == 0) && ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0)) ) {
						if( (fwsgdi.fwsprtfa.zgpipcnt % 2) == 1 ) {
				        	if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 )
			                	fwsgdi.fwsxofst-= fwsgdi.fwsofsbx;
	                    }
	                    else if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			              	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
						}
					}
            		else {
						// For example, with no page open, no forced page pending and zgpipcnt 2,
						// the next page is 3, which is odd, so fwsofsbx is subtracted only if
						// zgpibit3 0x40 is set.
						if( ((fwsgdi.fwsprtfa.zgpipcnt + 1) % 2) == 1 ) {
				        	if ( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 )
			                  	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
	                    }
	                    else if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			              	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
						}
	          		}
	      		}
	      		// Resets the per-record character counters used by NonFormat5PGCH.ywrotlin.
	      		fwsgdi.fwsprtfa.zgpibcpi = 0;				/*印字済み文字数をクリア */
		    	fwsgdi.fwsprtfa.zgpichrn = 1;				/*印字文字列番号を初期化 */
		    	fwsgdi.fwsprtfa.zgpimcpi &= unchecked((byte)~0x80);
                // u is the first line counted when an overline resumes: the current line with top
                // alignment, and the line below it with bottom alignment.
                if ( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 ) {
					u = fwsgdi.fwslinct;
				} else {
					u = fwsgdi.fwslinct+1;
				}
/*
 * ページ制御の処理 -- ADVANCING指定
 */
	    		if( ((zafm1cma.fm1stprm[1] & 0x30) == 0x00)
				||   (zafm1cma.fm1stprm[1] & 0x30) == 0x30 )
				{
                	// For BEFORE ADVANCING the line is printed first, at the current position, and
                	// the advance follows.
                	if( (zafm1cma.fm1stprm[1] & 0x08) != 0 ) {
                		// zgpibit1 0x20 (overline, set by yputcntl) restores the line and Y offset
                		// saved before the DC was recreated, so that printing continues at channel
                		// 1.
                		if( (fwsgdi.fwsprtfa.zgpibit1 & 0x20) != 0 ) {
			            	fwsgdi.fwslinct = fwsgdi.fwsprtfa.zgpilcsv;
			            	fwsgdi.fwsyofst = fwsgdi.fwsprtfa.zgpiyosv;
		            		if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 ) {
		            			u = fwsgdi.fwslinct;
		            		} else {
		            			u = fwsgdi.fwslinct+1;
		            		}
			            	// The saved line and offset are used once and then cleared.
			            	fwsgdi.fwsprtfa.zgpilcsv = 0;
			            	fwsgdi.fwsprtfa.zgpiyosv = 0;
			        	}
                		// Types 5 and 6 and mode 0x30 advance without printing a line.
                		if( ((zafm1cma.fm1stprm[1] & 0x30) != 0x30) &&
                    			((zafm1cma.fm1stprm[1] & 0x07) != 5) &&
                    			((zafm1cma.fm1stprm[1] & 0x07) != 6) ) {

	                		/*---------------------*/
		                	/* 印刷情報の作成      */
    		                /*---------------------*/
							zrtrnval = NonFormat5PGCH.ywrotlin(zaili, zafm1cma);
			        	}
		        	}

					// When the BEFORE print failed, the advance is skipped entirely; the switch
					// below still reports the error.
					if( zrtrnval == 0 ) {
			        // Types 1 and 5 skip to a channel, and types 0 and 6 advance by a line count.
			        // Any other type advances one line, in the final else branch below.
			        if( ((zafm1cma.fm1stprm[1] & 0x07) == 1) || ((zafm1cma.fm1stprm[1] & 0x07) == 5))
			            /* 挿入ﾁｬﾈﾙ形式 */
			        {
						if( (zafm1cma.fm1stprm[1] & 0x07) == 5 ) {
							hr_n = 1;
						} else {
			                // fm1stprm[3] holds the channel number; type 5 always means channel 1.
			                hr_n=zafm1cma.fm1stprm[3];
						}
			        } else if( ((zafm1cma.fm1stprm[1] & 0x07) == 0) ||	/*LINE行数形式 */
						   ((zafm1cma.fm1stprm[1] & 0x07) == 6) ) {
		                // Bytes 2–3 of fm1stprm hold the line count as a little-endian UInt16.
		                hr_count = BitConverter.ToUInt16(zafm1cma.fm1stprm, 2);
		            }

/*
 *    ページ制御部
 */
				    if( ( fwsgdi.fwsflag1 & 0x20) != 0 ){
				    	// Paging uses the user FCB tables when fwsflag1 0x20 is set and the
				    	// built-in 66-line tables otherwise. Both keep the line count in element
				    	// 0.
				    	fcbadr = fwsgdi.fwsfcda;
				    	fwschla = fwsgdi.fwschnla;
				    } else {
				    	fcbadr = fwsgdi.fwsfcb66;
				    	fwschla = fwsgdi.fwschl14;
				    }
				    if( ((zafm1cma.fm1stprm[1] & 0x07) == 1) ||
				    	((zafm1cma.fm1stprm[1] & 0x07) == 5) ) {
                        // Finds the first line that carries the requested channel. i is then that
                        // line, or the line count + 1 if no line has the channel.
                        for(i =1;i<=fwschla[0];i++)
                        {
                            if(fwschla[i]==hr_n)
                            {
                                break;
                            }
                        }
                        // If the channel is not in the FCB, it is treated as a single-line
                        // advance.
                        if( i>fwschla[0] )
                        {
							fwsgdi.fwslinct++;
					    	if ( fwsgdi.fwslinct  > fwschla[0] ) {
					        	// ycorpage ends the page and sets fwslinct back to its start line.
					        	// Any nonzero result ends the WRITE with -1.
					        	zrtrnval = ycorpage(zaili,zafm1cma,fcbadr); /*改ページ認識制御*/
					            if( zrtrnval != 0 ) {
                		    		return -1;	/* 改ページエラー */
					            }
					    	}
                        }
                        else
                        {
		                  	// Looks for the channel below the current line; if it is found, the
		                  	// advance stays on this page.
		                  	for (j=fwsgdi.fwslinct + 1; j<=fwschla[0] ; j++) {
		                     	if (fwschla[j]==hr_n) break;
                            }
                            if( j>fwschla[0] )	/* 現位置以降に挿入テーブルが無い */
                            {
								// Right after a fresh page (lineP) the skip to the channel reuses
								// that page instead of ejecting a blank one.
								if( lineP == 1 ) {
									/*　ｵｰﾊﾞｰﾗｲﾝ印刷を行なっていたら改ページしない */
									lineP = 0;
								} else {
				                	zrtrnval = ycorpage(zaili,zafm1cma,fcbadr); /* 改ページ認識制御 */
				                    if( zrtrnval!=0 ) {
                			    		return -1;	/* 改ページエラー */
				                    }
				                }
				                // i is the first line that carries the channel, so the position
				                // moves to it on the new page.
				                fwsgdi.fwslinct=i;
			                }
			                else	/* 現位置以降に挿入テーブルがある */
			                {
			                	fwsgdi.fwslinct=j;
			                }
						}
					} else if( ((zafm1cma.fm1stprm[1] & 0x07) == 0) ||
				    		   ((zafm1cma.fm1stprm[1] & 0x07) == 6) ) {
							// A count of 0 leaves fwslinct unchanged, so the record prints on the
							// same line as the previous one.
							if( hr_count > 0 ) {
					    		fwsgdi.fwslinct += hr_count;
					    		if( fwsgdi.fwslinct > fcbadr[0] ) {	/*改ページ認識*/
	        	        			// Keeps the overflow past the page end so the position carries
	        	        			// onto the next page; for example, line 64 + 5 on 66 lines
	        	        			// lands on line 3.
	        	        			zi = fwsgdi.fwslinct - fcbadr[0];
					        		zrtrnval = ycorpage(zaili,zafm1cma,fcbadr); /*改ページ認識制御*/
					            	if( zrtrnval!=0 ) {
			            				return -1;	/* 改ページエラー */
				            		}
				            		// This overwrites the start line that ycorpage set with the
				            		// carried-over position.
				            		fwsgdi.fwslinct = zi;	/* 現在の位置へ戻す */
								}
							}
					} else {
						// Any other advance type moves one line down, with a page break once the
						// line count is passed.
						fwsgdi.fwslinct++;
					    if ( fwsgdi.fwslinct  > fwschla[0] ) {
					        zrtrnval = ycorpage(zaili,zafm1cma,fcbadr);	/* 改ページ認識制御 */
					        if( zrtrnval!=0 ) {
                			    return -1;	/* 改ページエラー */
					        }
						}
					}

					/*----------------*/
					/* ﾌﾟﾘﾝﾀのYｵﾌｾｯﾄ計算 */
					/*----------------*/
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 ) {
		            	nlin = fwsgdi.fwslinct - 1;
		            	idx  = 0;
					} else {
					    nlin = fwsgdi.fwslinct;
					    idx  = 1;
		            }
					// The uniform-LPI test is repeated on every WRITE because a CCTL record can
					// switch fwsfcda to a different FCB.
					for( i=2;i<=fcbadr[0];i++ ) {
						if( fcbadr[1] != fcbadr[i] )
					   		break;
					}
                    if( i>fcbadr[0] )
                    {
                		// fwsflag1 0x40 (the LP form) forces 8 LPI whatever the FCB says: 7200 / 8
                		// = 900 units per line.
                		if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
                 			fwsgdi.fwsyofst = nlin * 7200 / 8 * fwsgdi.fwsprdpi / 7200 - idx;
                 		} else {
				    		fwsgdi.fwsyofst = nlin * 7200 / fcbadr[1] * fwsgdi.fwsprdpi / 7200 - idx;
						}
				    	// The binding offset and back-side offset are added only when an I1
				    	// binding width set fwsflag1 0x01; the physical margin is removed so
				    	// positions count from the paper edge.
				    	if ( ( fwsgdi.fwsflag1 & 0x01) != 0 ) {
				    		fwsgdi.fwsyofst += fwsgdi.fwsofsty;
						   	fwsgdi.fwsyofst -= fwsgdi.fwsyline;
							if( (fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0 ) {
	            				if( ((fwsgdi.fwsflag1 & 0x08) != 0)
	            				||  (((fwsgdi.fwsflag1 & 0x08) == 0) && ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0)) ) {
							      	if( (fwsgdi.fwsprtfa.zgpipcnt % 2) == 1 ) {
							      		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 )
			                             	fwsgdi.fwsyofst-= fwsgdi.fwsofsby;
							      	} else if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			                           		fwsgdi.fwsyofst-= fwsgdi.fwsofsby;
									}
				          		} else {
							      	if( ((fwsgdi.fwsprtfa.zgpipcnt + 1) % 2) == 1 ) {
							      		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 )
			                             	fwsgdi.fwsyofst-= fwsgdi.fwsofsby;
							      	} else if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			                           		fwsgdi.fwsyofst-= fwsgdi.fwsofsby;
									}
				          		}
				      		}
				      	}
                    }
                    else
                    {
                        /*
                         * オーバーライン印刷中
                         */
					    if( (fwsgdi.fwsprtfa.zgpibit1 & 0x20) != 0 ){
						    // While overlining, counting starts one line earlier so the line that
						    // was restored is measured again.
						    u--;
			            }
			            // Unlike the uniform branch, this one adds onto the current fwsyofst and
			            // sums only the lines from u down to nlin, so it relies on the previous
			            // value being the position of line u − 1.
			            if ( nlin > 0) {
					    	if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				            	for( i=u;i<=nlin;i++ ) {
				            		// 900 is 7200 / 8, the height of one 8-LPI line in 1/7200-inch
				            		// units. At 600 dpi each line adds 75 − idx dots.
				            		fwsgdi.fwsyofst += 900 * fwsgdi.fwsprdpi / 7200 - idx;
				            	}
					    	} else {
			                	for( i=u;i<=nlin;i++ ) {
			                		fwsgdi.fwsyofst += (uint)(7200/fcbadr[i] * fwsgdi.fwsprdpi / 7200 - idx);
			                    }
				            }
                        }
                    }

				    // Without bit 0x08, the record is printed after the advance, at the new
				    // position.
				    if( ( ((zafm1cma.fm1stprm[1] & 0x08)==0) &&
					 ( (zafm1cma.fm1stprm[1] & 0x30) != 0x30) ) &&
				         ((zafm1cma.fm1stprm[1] & 0x07) != 5) &&
				         ((zafm1cma.fm1stprm[1] & 0x07) != 6) ) {

		                zrtrnval = NonFormat5PGCH.ywrotlin(zaili, zafm1cma);
		            }
					}

				    /*------------*/
				    /* ｵｰﾊﾞﾗｲﾝ印刷ｸﾘｱ */
				    /*------------*/
				    fwsgdi.fwsprtfa.zgpibit1 &= unchecked((byte)~0x20);

				    /*------------*/
				    /* 復帰コード */
				    /*------------*/
                    switch (zrtrnval) {
                	// Maps return codes from ywrotlin to messages. 28 is reused by that callee to
                	// mean a missing font, not paper.
                	case 0:
            	        break;
                	case ZCSYSTEM:
                	// ZCSYSTEM and 101 go through yioerr, which builds the FDBK text. The other
                	// codes get their message here.
                	case 101:
                	    yioerr(zaili, zafm1cma, zrtrnval);
                	    break;
                	case 16:
            	        FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "OBJECT VALUE OF DEPENDING IS OVER");
            	        FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
            	        break;
                	case 20:
            	        FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "EPA ORDER LENGTH IS GREATER THAN RECORD LEN");
            	        FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
            	        break;
                	case ERROR_OUT_OF_PAPER:
            	        FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "FONT IS NOT FOUND IN PRT ATTRIBUTE OF FILE");
            	        FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
            	        break;
                    default:
            	        // An unknown code raises the I/O error without a message of its own.
            	        FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
                	    break;
                    }
				}

/*
 * ページ制御の処理 -- 行単位
 */
			} else {
				// Line-unit path: the Y offset is built up one line at a time, and fwspagdt is
				// checked so that it forces a page break when the page runs out.
				if ( (fwsgdi.fwsflag1 & 0x10) == 0 ) {
		        	// The line-unit setup mirrors the table path. StartDoc is called unless this
		        	// is a CCTL record, and a page is opened eagerly when an overlay is named but
		        	// not registered in the driver.
		        	if( (zafm1cma.fm1stprm[1] & 0x30) != 0x10 ) {
	        			/*---------------------------*/
	        			/* STARTDOCの呼出し	         */
	        			/*---------------------------*/
	        			docInfo = new DOCINFO();
	        			docInfo.cbSize		= 20;				/* 構造体のサイズを設定		*/
	        			if( ( (fwsgdi.fwsprtfa.zgpibit1 & 0x10) != 0 ) )
	        				docInfo.lpszDocName = fwsgdi.fwsprtfa.zgpidocn;		/* 文書名指定あり				*/
	        			else
	            			docInfo.lpszDocName	= ((FWApsw)zafm1cma.fm1fwa).fwapgmid;	/* 文書名指定なし				*/

		        		zrtnval		= StartDoc(fwsgdi.fwshdc, docInfo);/*文書印刷を開始	*/
	            		if( zrtnval < 0 ) {
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "StartDoc";
                            zrtrnval = ZCSYSTEM;
                            yioerr(zaili, zafm1cma, zrtrnval);
		    				return zrtrnval;
	            		}
	            		fwsgdi.fwsflag2         |= 0x20;		/*StartDoc()状態となった		*/
		        		if( fwsgdi.fwsprtfa.zgpiovln != null &&
		        			(fwsgdi.fwsprtfa.zgpibit1 & 0x08) == 0 ) {
	            			/*-----------------------------------------*/
	            			/* StartPage()の呼出し        	            */
	            			/*-----------------------------------------*/
	            			zrtnval = StartPage(fwsgdi.fwshdc);/*印刷を開始	*/
	            			if( zrtnval < 0 ) {
		    					((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    					((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "StartPage";
                            	zrtrnval = ZCSYSTEM;
                            	yioerr(zaili, zafm1cma, zrtrnval);
		    					return zrtrnval;
	            			}
	            			fwsgdi.fwsprtfa.zgpipcnt ++;		/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
	            			fwsgdi.fwsflag1 |= 0x08;			/*印刷開始済み状態とする	*/
							lineP = 1;
		            		SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
		            		if (((fwsgdi.fwsprtfa.zgpibit1) & 0x80) != 0) {
								SetTextAlign(fwsgdi.fwshdc, TA_TOP);
		            		} else {
								SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);
	            			}
		            		zrtrnval = 0;
		            		/* 登録済みのオーバーレイをダウンロード               */
		            		zrtrnval = yputfovl(zaili, zafm1cma, fwsgdi.fwsprtfa.zgpiovln, ZCOVLALL);
		            		if( zrtrnval != 0 ) {
                            	yioerr(zaili, zafm1cma, zrtrnval);
		            			return zrtrnval;
							}
		            		fwsgdi.fwsfovl = fwsgdi.fwsprtfa.zgpiovln;
				    	}
			    	}
                    /* 物理ﾏｰｼﾞﾝ計算 */
					fwsgdi.fwsflag1 |= 0x10;
                    fwsgdi.fwsxline = GetDeviceCaps(fwsgdi.fwshdc, PHYSICALOFFSETX);
                    fwsgdi.fwsyline = GetDeviceCaps(fwsgdi.fwshdc, PHYSICALOFFSETY);

					// The Y offset is built up from zero below by adding line heights down to the
					// start line.
					fwsgdi.fwsxofst = 0;
					fwsgdi.fwsyofst = 0;

		            /*-----------------------------*/
		            /* 初期情報(FCBﾊﾟﾗﾒｰﾀ)を得る   */
		            /*-----------------------------*/
					wk_tempnam = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, "@DefaultFCB_Name", 0);
                    // No length check here, unlike the table path; any default FCB name is looked
                    // up.
                    if( wk_tempnam != null) {
					    zfntfile = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, wk_tempnam, 0);
					    if( zfntfile != null ) {
					        // Here the user-FCB flag is set as soon as the variable resolves, and
					        // it is cleared again if allocation or reading fails.
					        fwsgdi.fwsflag1 |= 0x20;
					    }
                    }
                    if( (fwsgdi.fwsflag1 & 0x20) != 0 ) {
					    if( fwsgdi.fwsdfcda == null)
					    {
						    try {
		            			fwsgdi.fwsdfcda = new byte[200];
		            		} catch (Exception e) {
						    	// Clearing 0x20 on failure makes the later WRITEs, which skip
						    	// setup, use the built-in FCB.
						    	fwsgdi.fwsflag1 &= unchecked((byte)~0x20);
		                		zrtrnval = ZCGETMAN;
                                zafm1cma.fm1excep = e;
                                yioerr(zaili, zafm1cma, zrtrnval);
		                		return zrtrnval;
		            		}
						    try {
		            			fwsgdi.fwsdchla = new byte[200];
		            		} catch (Exception e) {
						    	fwsgdi.fwsflag1 &= unchecked((byte)~0x20);
		                		zrtrnval = ZCGETMAN;
                                zafm1cma.fm1excep = e;
                                yioerr(zaili, zafm1cma, zrtrnval);
		                		return zrtrnval;
		            		}
					    }
					    // Same FCB reader as the table path. The page length it returns, in tenths
					    // of an inch, drives fwspagdt.
					    zrtnval = PrintFileCommon.ycnvfcb(zfntfile, ref fwsgdi.fwsdfcda, ref fwsgdi.fwsdchla);
		            	if( zrtnval < 0 )
		            	{
						    fwsgdi.fwsflag1 &= unchecked((byte)~0x20);
		            		zrtrnval = ZCDUPLFT;
                            yioerr(zaili, zafm1cma, zrtrnval);
		            		return zrtrnval;
		            	}
		            	// For example, a 120-tenths (12-inch) FCB at 300 dpi gives 120 × 300 / 10
		            	// = 3600 dots.
		            	fwsgdi.fwspagdt = (UInt32)(zrtnval * (long)fwsgdi.fwsprdpi / 10);
		            	fwsgdi.fwspplen = zrtnval;
					    // No 1-dot correction per line is made on this path, and the height of the
					    // channel 1 line itself is included.
					    for( i=1;i<=fwsgdi.fwsdchla[0];i++)
					    {
	                        // Adds each line's height (dpi / lpi) up to the channel 1 line, so
	                        // printing starts there; for example, at 600 dpi and 6 LPI each line
	                        // is 100 dots.
	                        fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsdfcda[i];
		                    if( fwsgdi.fwsdchla[i] == 1 )
		                    {
		                        break;
		                    }
					    }
					    // If channel 1 is missing, i ends at the line count + 1 and the height of
					    // the whole page has been added.
					    fwsgdi.fwslinct = i;
			            fwsgdi.fwsfcda = fwsgdi.fwsdfcda;
			            fwsgdi.fwschnla = fwsgdi.fwsdchla;
		            } else {
		            	fwsgdi.fwspagdt = zs_dfl_fcb.zlfcbsiz * fwsgdi.fwsprdpi / 10;
				        // Built-in FCB: channel 1 is on line 4, so 600 × 4 / 6 = 400 dots at 600
				        // dpi.
				        fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi * zlfcbchl[1] / zs_dfl_fcb.zlfcblpi;
						// fwslinct becomes 4, the channel 1 line of the built-in FCB.
						fwsgdi.fwslinct = zlfcbchl[1];
					}
	                fwsgdi.fwswidth = 0;
	                fwsgdi.fwsofstx = 0;
		            fwsgdi.fwsofsty = 0;
					fwsgdi.fwsflag1 &= unchecked((byte)~0x01);
					if( zfntfile != null ) {
						zfntfile = null;
					}
				}

	            /*-----------------------------*/
                /* 印刷始めのｵﾌｾｯﾄ設定        */
	            /*-----------------------------*/
			    fwsgdi.fwsxofst = 0;
			    // X is rebuilt from the binding offset on every WRITE.
			    fwsgdi.fwsxofst = fwsgdi.fwsxofst + fwsgdi.fwsofstx;
               	// The physical margin is removed only when the origin is already past the binding
               	// offset, which keeps X from going negative.
               	if( (fwsgdi.fwsflag1 & 0x01) != 0 )
              	  	if( (fwsgdi.fwsxofst > fwsgdi.fwsofstx) )
						fwsgdi.fwsxofst -= fwsgdi.fwsxline;
				// Same odd and even back-side rule as the table path: the page count is used while
				// a page is open, and the next page's count otherwise.
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0 ) {
		            if( ((fwsgdi.fwsflag1 & 0x08) != 0)
		            ||  (((fwsgdi.fwsflag1 & 0x08) == 0) && ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0)) ) {
			    	   	if( (fwsgdi.fwsprtfa.zgpipcnt % 2) == 1 ) {
			    			if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 )
			                   	fwsgdi.fwsxofst-= fwsgdi.fwsofsbx;
			    		} else {
			    			if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 )
			                   	fwsgdi.fwsxofst-= fwsgdi.fwsofsbx;
			    		}
		            } else {
			        	// For example, with no page open, no forced page pending and zgpipcnt 0,
			        	// the next page is 1, which is odd, so zgpibit3 0x40 decides whether
			        	// fwsofsbx is subtracted.
			        	if ( ((fwsgdi.fwsprtfa.zgpipcnt + 1) % 2) == 1 ) {
			        		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 )
			                   	fwsgdi.fwsxofst-= fwsgdi.fwsofsbx;
			    		} else {
			    			if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 )
			                   	fwsgdi.fwsxofst-= fwsgdi.fwsofsbx;
				        }
				    }
		        }

				if( (zafm1cma.fm1stprm[1] & 0x30) == 0x00
				||  (zafm1cma.fm1stprm[1] & 0x30) == 0x30 ) {
		            // BEFORE ADVANCING prints first. Unlike the table path, no saved overline
		            // position is restored here.
		            if ( ((zafm1cma.fm1stprm[1] & 0x08) != 0) &&
		                ((zafm1cma.fm1stprm[1] & 0x30) != 0x30) &&
			            ((zafm1cma.fm1stprm[1] & 0x07) != 5) &&
			            ((zafm1cma.fm1stprm[1] & 0x07) != 6) )
			        {
	                	/*---------------------*/
	                	/* 印刷情報の作成      */
	                	/*---------------------*/
                		zrtrnval = NonFormat5PGCH.ywrotlin (zaili, zafm1cma);
			    	}
			    	if( zrtrnval == 0 ) {
				    if( ((zafm1cma.fm1stprm[1] & 0x07) == 1) ||
				    	((zafm1cma.fm1stprm[1] & 0x07) == 5) ) {
				        if( (zafm1cma.fm1stprm[1] & 0x07) == 5 ) {
		                    hr_n = 1;
						} else {
			                hr_n=zafm1cma.fm1stprm[3];
						}
				    } else if( ((zafm1cma.fm1stprm[1] & 0x07) == 0) ||
				    		   ((zafm1cma.fm1stprm[1] & 0x07) == 6) ) {
				    	hr_count = BitConverter.ToUInt16(zafm1cma.fm1stprm, 2);
				    }
			    	/*-----------------*/
			    	/* ﾌﾟﾘﾝﾀのYｵﾌｾｯﾄ計算 */
			    	/*-----------------*/
				    if( ( fwsgdi.fwsflag1 & 0x20) != 0 ){
				    // On the user-FCB line-unit path, each line's height comes from fwsfcda, and
				    // passing either the line count or fwspagdt calls ycfcbpag.
				    if( ((zafm1cma.fm1stprm[1] & 0x07) == 1) ||
				    	((zafm1cma.fm1stprm[1] & 0x07) == 5) ) {
                        for(i=1;i<=fwsgdi.fwschnla[0];i++)
                        {
                            if(fwsgdi.fwschnla[i]==hr_n)
                            {
                                break;
                            }
                        }
                        if( i>fwsgdi.fwschnla[0] )
                        {
							// A channel missing from the FCB gives a one-line advance, as on the
							// table path.
							fwsgdi.fwslinct++;
					    	if ( fwsgdi.fwslinct  > fwsgdi.fwschnla[0] ) {
					        	zrtrnval = ycfcbpag(zaili,zafm1cma); /*改ページ認識制御*/
					        	if( zrtrnval!=0 ) {
					        	    return -1;
                                }
					    	}
					    	// In the LP form every line is dpi / 8 dots, for example 75 at 600
					    	// dpi, whatever the FCB says.
					    	if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				            	fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
						    } else {
			                	// Otherwise a line's height is dpi divided by its LPI, for example
			                	// 600 / 6 = 100 dots.
			                	fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[fwsgdi.fwslinct];
							}
					 	    // An advance that passes the page depth forces a page break even when
					 	    // lines remain, and then the line is placed on the new page.
					 	    if( fwsgdi.fwspagdt < fwsgdi.fwsyofst) {
					            zrtrnval = ycfcbpag(zaili,zafm1cma); /*改ページ認識制御*/
					            if( zrtrnval!=0 ) {
				    	        	return -1;
                                }
					    		// After the break, the height of the current line is added again
					    		// on top of the page-start offset that ycfcbpag set.
					    		if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				            		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
						    	} else {
			                		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[fwsgdi.fwslinct];
			                    }
					    	}
                        }
                        else
                        {
		                  	for (j=fwsgdi.fwslinct + 1;j<=fwsgdi.fwschnla[0] ; j++) {
		                     	if (fwsgdi.fwschnla[j]==hr_n) break;
                            }
                            if( j>fwsgdi.fwschnla[0] )
                            {
								if( lineP == 1 ) {
									/*　ｵｰﾊﾞｰﾗｲﾝ印刷を行なっていたら改ページしない */
									lineP = 0;
								} else if( (fwsgdi.fwsflag1 & 0x08) != 0 ) {
					            	// A page is ended here only while one is open.
					            	zrtrnval = ycfcbpag(zaili,zafm1cma); /*改ページ認識制御*/
				            		if( zrtrnval!=0 ) {
								    	return -1;
                                    }
                                }
			                	// On a fresh page with Y still 0, the first line's height is added
			                	// so text aligned to the bottom has room.
			                	if( fwsgdi.fwsyofst == 0) {
									if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
									  	fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
									} else {
						            	fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[1];
									}
								}
			                    // The walk starts one line below the current line. If ycfcbpag
			                    // ran, the current line is the new page's start line.
			                    fwsgdi.fwslinct = fwsgdi.fwslinct + 1;
			                    // Walks line by line to the target channel line, adding each
			                    // height in turn.
			                    while (fwsgdi.fwslinct <= i){
				            		if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				            			fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
						    		} else {
			                			fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[fwsgdi.fwslinct];
			                    	}
			                    	fwsgdi.fwslinct ++;
			                    }
				                // The walk leaves fwslinct one past i, so it is set back to the
				                // channel line.
				                fwsgdi.fwslinct=i;
			                }
			                else
			                {
			                	if( fwsgdi.fwslinct == 1) {
									if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
									  	fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
									} else {
						            	fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[1];
									}
								}
			                    fwsgdi.fwslinct = fwsgdi.fwslinct + 1;
			                    while (fwsgdi.fwslinct <= j){
				            		if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				            			fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
						    		} else {
			                			fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[fwsgdi.fwslinct];
			                    	}
			                    	fwsgdi.fwslinct ++;
			                    }
			                    fwsgdi.fwslinct = j;
			                }
						}
					} else if((zafm1cma.fm1stprm[1] & 0x07) == 0 ||
				    	      (zafm1cma.fm1stprm[1] & 0x07) == 6) {
					    if( hr_count > 0) {
					        for (i=1; i<=hr_count ; i++) {
					            fwsgdi.fwslinct = fwsgdi.fwslinct + 1;
					            if ( fwsgdi.fwslinct  > fwsgdi.fwsfcda[0]) {
        		            		zrtrnval = ycfcbpag(zaili,zafm1cma); /*改ページ認識制御*/
		                    		if( zrtrnval!=0 ) {
								    	return -1;
		                    		}
					            }
				            	if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				            		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
						    	} else {
			                		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[fwsgdi.fwslinct];
			                    }
					 	    	if( fwsgdi.fwspagdt < fwsgdi.fwsyofst) {
				            		zrtrnval = ycfcbpag(zaili,zafm1cma); /*改ページ認識制御*/
				            		if( zrtrnval!=0 ) {
							    		return -1;
                                    }
					    			if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				            			fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
						    		} else {
			                			fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[fwsgdi.fwslinct];
			                    	}
				    			}
					    	}
				    	}
				    } else {
					    // A plain one-line advance that makes the same two checks, the line count
					    // and then the page depth.
					    fwsgdi.fwslinct ++;
					    if ( fwsgdi.fwslinct  > fwsgdi.fwsfcda[0] ) {
					        zrtrnval = ycfcbpag(zaili,zafm1cma); /*改ページ認識制御*/
					        if( zrtrnval!=0 ) {
							    return -1;
                            }
					    }
					    if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				            fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
						} else {
			                fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[fwsgdi.fwslinct];
			            }
					 	if( fwsgdi.fwspagdt < fwsgdi.fwsyofst) {
					        zrtrnval = ycfcbpag(zaili,zafm1cma); /*改ページ認識制御*/
					        if( zrtrnval!=0 ) {
							    return -1;
                            }
					    	if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				            	fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
						    } else {
			                	fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / fwsgdi.fwsfcda[fwsgdi.fwslinct];
			                }
					   	}
					}
				    } else if( ((zafm1cma.fm1stprm[1] & 0x07) == 1) ||
				    	((zafm1cma.fm1stprm[1] & 0x07) == 5) ) {
				    	/* 既定のFCB(66行)でﾁｬﾈﾙ指定 */
				    	if( fwsgdi.fwslinct >= zlfcbchl[hr_n] ) {
							// Built-in FCB with a channel: if the position is already at or below
							// the channel line, the page is broken, except for the first skip
							// after the eager page.
							if( lineP == 1 ) {
								lineP = 0;
							} else {
				            	zrtrnval = ydefpage(zaili,zafm1cma); /*改ページ*/
				            	if( zrtrnval!=0 ) {
							    	return -1;
                                }
							}
				    	}
				    	// Line 1 is treated as 0 so that the delta below counts the full distance
				    	// to the channel line.
				    	if( fwsgdi.fwslinct == 1 ) {
				    		fwsgdi.fwslinct = 0;
				    	}
				    	if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				    		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi * (zlfcbchl[hr_n] - fwsgdi.fwslinct) / 8;
				    	} else {
				    		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi * (zlfcbchl[hr_n] - fwsgdi.fwslinct) / zs_dfl_fcb.zlfcblpi;
				    	}
				    	fwsgdi.fwslinct = zlfcbchl[hr_n];
				    } else if( ((zafm1cma.fm1stprm[1] & 0x07) == 0) ||
				    		   ((zafm1cma.fm1stprm[1] & 0x07) == 6) ) {
				    	/* 既定のFCB(66行)で行数指定 */
				    	if( hr_count > 0 ) {
					    	if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
					    		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi * hr_count / 8;
					    	} else {
					    		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi * hr_count / zs_dfl_fcb.zlfcblpi;
					    	}
					    	if( fwsgdi.fwspagdt < fwsgdi.fwsyofst ) {
					    		// Dots past the page end; they are added to the new page's start
					    		// and turned back into lines.
					    		zovrflw = (int)(fwsgdi.fwsyofst - fwsgdi.fwspagdt);
				            	zrtrnval = ydefpage(zaili,zafm1cma); /*改ページ*/
				            	if( zrtrnval!=0 ) {
							    	return -1;
                                }
                                // After ydefpage resets the page, the overflow is added onto the
                                // new start. For example, with 100 dots over and a start offset of
                                // 0, Y becomes 100.
                                fwsgdi.fwsyofst = (uint)(fwsgdi.fwsyofst + zovrflw);
						    	if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
						    		// Converts the overflow dots back to lines at one line height;
						    		// for example, 200 dots at 600 dpi and 6 LPI = 2 lines.
						    		fwsgdi.fwslinct = (uint)(fwsgdi.fwslinct + zovrflw / (fwsgdi.fwsprdpi / 8));
						    	} else {
						    		fwsgdi.fwslinct = (uint)(fwsgdi.fwslinct + zovrflw / (fwsgdi.fwsprdpi / zs_dfl_fcb.zlfcblpi));
						    	}
					    	} else {
					    		// Without overflow, the line counter simply moves by hr_count.
					    		fwsgdi.fwslinct = fwsgdi.fwslinct + hr_count;
					    	}
				    	}
				    } else {
				    	fwsgdi.fwslinct ++;
				    	if( fwsgdi.fwslinct > zs_dfl_fcb.zlfcblnm ) {
			            	zrtrnval = ydefpage(zaili,zafm1cma); /*改ページ*/
			            	if( zrtrnval!=0 ) {
						    	return -1;
                            }
				    	}
				    	if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
				    		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
				    	} else {
				    		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / zs_dfl_fcb.zlfcblpi;
				    	}
				    	if( fwsgdi.fwspagdt < fwsgdi.fwsyofst ) {
			            	zrtrnval = ydefpage(zaili,zafm1cma); /*改ページ*/
			            	if( zrtrnval!=0 ) {
						    	return -1;
                            }
					    	if ( ( fwsgdi.fwsflag1 & 0x40) != 0 ) {
					    		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / 8;
					    	} else {
					    		fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsprdpi / zs_dfl_fcb.zlfcblpi;
					    	}
				    	}
				    }

					if( ((zafm1cma.fm1stprm[1]& 0x08)==0) &&
				 		( (zafm1cma.fm1stprm[1]& 0x30) != 0x30) &&
		         		((zafm1cma.fm1stprm[1] & 0x07) != 5) &&
		         		((zafm1cma.fm1stprm[1] & 0x07) != 6) )
					{
						zrtrnval = NonFormat5PGCH.ywrotlin(zaili, zafm1cma);
	      			}
			    	}

		      		fwsgdi.fwsprtfa.zgpibit1 &= unchecked((byte)~0x20);		/*ｵｰﾊﾞﾗｲﾝ印刷ｸﾘｱ	*/

	      		    /*------------*/
				    /* 復帰コード */
				    /*------------*/
                    switch (zrtrnval) {
                	// Same return-code mapping as the table path.
                	case 0:
            	        break;
                	case ZCSYSTEM:
                	case 101:
                	    yioerr(zaili, zafm1cma, zrtrnval);
                	    break;
                	case 16:
            	        FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "OBJECT VALUE OF DEPENDING IS OVER");
            	        FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
            	        break;
                	case 20:
            	        FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "EPA ORDER LENGTH IS GREATER THAN RECORD LEN");
            	        FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
            	        break;
                	case ERROR_OUT_OF_PAPER:
            	        FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "FONT IS NOT FOUND IN PRT ATTRIBUTE OF FILE");
            	        FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
            	        break;
                	default:
            	        FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
                	    break;
                    }
                }
			}
/*
 * CCTL指定
 */
		if( (zafm1cma.fm1stprm[1] & 0x30) == 0x10 )
		{
            // CCTL records (I1/S1) change printer settings instead of printing text.
            zrtrnval = ywrotctl(zaili, zafm1cma);
		    if (zrtrnval != 0) {
        	    // Codes ZCDUPLFT (96) and above are runtime errors; smaller codes index the CCTL
        	    // conversion message table, and the program abends with 340.
        	    if (zrtrnval >= ZCDUPLFT) {
                    yioerr(zaili, zafm1cma, zrtrnval);
                    return zrtrnval;
                } else {
        	        FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "CONVERT ERROR IN CCTL");
                    // The CCTL code indexes PrintFileCommon.zlctler, and the entry found is used
                    // as the insert text shown with the message.
                    zafm1cma.fm1insch = PrintFileCommon.zlctler[zrtrnval].ToString();
        	        zrtrnval = FileCommon.JMP5IOER (zaili, 0x300, zafm1cma);
        	        // A CCTL conversion error is raised with code 0x300 instead of the 0x100 used
        	        // for record errors, and is followed by an abend with code 340.
        	        Abend.JMP1ABND (zaili.ILILIAA.LIAPCBA, 340, (string)null);
        	    }
		    }
		}

		((FWApsw)zafm1cma.fm1fwa).fwacmdnm	=	'W';

		// fwacmdnm is set to 'W' for the WRITE. Errors from ywrotlin have already been raised
		// through JMP5IOER in the switches above, and the method still reaches this return of 0
		// after them.
		return 0;
        }

        /*
         ydefpage() -- 既定FCBでの改ページ
        */
        private static int ydefpage (ILI zaili, FMB1cm zafm1cma)
        {
        	// Ends the current page for the built-in FCB and moves the position back to the top.
        	// The next page is started here only when an overlay has to be drawn again; otherwise
        	// no StartPage is issued and fwsflag1 0x08 stays clear. When no page is open or an
        	// overline is pending, the method does nothing and returns 0.
        	int	zrtrnval;
            int zrtnval;
            ZLDFLFCB zs_dfl_fcb = new ZLDFLFCB(6, 66, 110);
            FWApswGDI fwsgdi;

        	zrtrnval	=	0;

        	fwsgdi = (FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw;
        /*----------------------------------*/
		/* 現行ﾍﾟｰｼﾞを終了させる            */
		/*----------------------------------*/
            if( (fwsgdi.fwsflag1 & 0x08) != 0 &&
                                 (fwsgdi.fwsprtfa.zgpibit1 & 0x20) == 0 ) {
                zrtnval = EndPage(fwsgdi.fwshdc); /* 印刷を終了 */
	            if( zrtnval < 0 ) {
					// Spooler codes map to runtime codes: abort → 24 (abend), out of disk → 12,
					// out of memory → ZCGETMAN, otherwise a GDI error with its last-error value.
					switch (zrtnval) {
					case SP_APPABORT:
						zrtrnval = 24;
						break;
					case SP_USERABORT:
						zrtrnval = 24;
						break;
					case SP_OUTOFDISK:
						zrtrnval = 12;
						break;
					case SP_OUTOFMEMORY:
						zrtrnval = ZCGETMAN;
						break;
					case SP_ERROR:
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "EndPage";
						zrtrnval = ZCSYSTEM;
						break;
					}
					// Every EndPage failure is reported before returning. Code 24 makes yioerr
					// abend the program.
					yioerr(zaili, zafm1cma, zrtrnval);
					// Returns -1 instead of the code; ywrotsqa tests only for a nonzero result.
					return -1;
	            }
	            fwsgdi.fwsflag1	&= unchecked((byte)~0x08); /*印刷開始済み状態解除*/
				SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 )
					SetTextAlign(fwsgdi.fwshdc, TA_TOP);
				else
					SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);

		    	fwsgdi.fwslinct = 1;	/* 開始行位置を先頭行からにする */
				fwsgdi.fwsxofst = 0;
				fwsgdi.fwsyofst = 0;
				fwsgdi.fwsxofst = fwsgdi.fwsxofst + fwsgdi.fwsofstx;
				fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsofsty;
				if( (fwsgdi.fwsflag1 & 0x01) != 0 ) {
					if( (fwsgdi.fwsxofst > fwsgdi.fwsofstx) )
						fwsgdi.fwsxofst -= fwsgdi.fwsxline;
					if( (fwsgdi.fwsyofst > fwsgdi.fwsofsty) )
						fwsgdi.fwsyofst -= fwsgdi.fwsyline;
                }
				// Because fwsflag1 0x08 was cleared above, the next-page parity (zgpipcnt + 1) is
				// used unless a forced page is pending, and both the X and Y back-side offsets are
				// applied.
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0 ) {
            		if( ((fwsgdi.fwsflag1 & 0x08) != 0)
            		||  (((fwsgdi.fwsflag1 & 0x08) == 0) && ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0)) ) {
				    	if( (fwsgdi.fwsprtfa.zgpipcnt % 2) == 1 ) {
				    		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
			                   	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			                   	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
			                }
				    	} else {
				    		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			                   	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			                   	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
			                }
				    	}
	                } else {
			        	if( ((fwsgdi.fwsprtfa.zgpipcnt+1) % 2) == 1 ) {
				    		if ( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
			                  	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			                  	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
			                }
				    	} else {
				    		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			                  	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			                  	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
						    }
					    }
				    }
				}

				// fwsflag1 0x80 (cut form) starts continued pages two lines down; for example, 2 ×
				// 600 / 6 = 200 dots.
				if( (fwsgdi.fwsflag1 & 0x80) != 0 ) {
					if( (fwsgdi.fwsflag1 & 0x40) != 0 ) {
						// LP form: two 8-LPI lines, for example 600 × 2 / 8 = 150 dots at 600 dpi.
						fwsgdi.fwsyofst = fwsgdi.fwsyofst + (fwsgdi.fwsprdpi * 2 / 8);
					} else {
						fwsgdi.fwsyofst = fwsgdi.fwsyofst + (fwsgdi.fwsprdpi * 2 / zs_dfl_fcb.zlfcblpi);
					}
					fwsgdi.fwslinct = 2;	/* 継続ﾍﾟｰｼﾞは2行目から印刷する */
				}

/*--------------------------------------*/
/* ｵｰﾊﾞｰﾚｲは、EndPageで消えるためここで */
/* 再登録する                           */
/*--------------------------------------*/
				if( fwsgdi.fwsfovl != null && fwsgdi.fwsovlpa != null
						&& fwsgdi.fwsprtsq == 'G') {
		            // A pending forced page is spent as a blank page (StartPage + EndPage) so that
		            // the duplex front and back stay aligned.
		            if ( (fwsgdi.fwsprtfa.zgpibit3 & 0x80)!= 0 ) {/* 強制ﾍﾟｰｼﾞがあった場合	*/
	            		if( yadvpage(fwsgdi.fwshdc) == -1 ) {
                            ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                            ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "yadvpage";
		            		yioerr(zaili, zafm1cma, ZCSYSTEM);
		            		return -1;
		            	}
		                // The blank page counts toward parity like any other page.
		                fwsgdi.fwsprtfa.zgpipcnt ++;	/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
		                // The forced page is used once; later breaks do not insert another.
		                fwsgdi.fwsprtfa.zgpibit3 &= unchecked((byte)~0x80);
		            }
	            	/*------------------------------------------*/
	            	/* StartPage()の呼出し        	            */
	            	/*------------------------------------------*/
	                zrtnval = StartPage(fwsgdi.fwshdc); /* 印刷を開始 */
	                if( zrtnval < 0 ) {
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "StartPage";
                        zrtrnval = ZCSYSTEM;
                        yioerr(zaili, zafm1cma, zrtrnval);
	                    return -1;
	                }
				    fwsgdi.fwsprtfa.zgpipcnt ++;		/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
				    fwsgdi.fwsflag1 |= 0x08;			/*印刷開始済み状態とする	*/

					SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 )
						SetTextAlign(fwsgdi.fwshdc, TA_TOP);
					else
						SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);

	                /* 登録済みのオーバーレイをダウンロード               */
	                zrtrnval = yputfovl(zaili, zafm1cma, fwsgdi.fwsfovl, ZCOVLALL);
		        }
	     	}

            // The result of yputfovl is passed back as it is, and ywrotsqa turns any nonzero value
            // into -1.
            return zrtrnval;
        }

        /*
         ycorpage() -- 改ページ

          入力:     FCB先頭アドレス

          出力:      0    : 正常終了
                    96-   : エラー
	*/
        private static int ycorpage(ILI zaili, FMB1cm zafm1cma, byte[] zafcbadr)
        {
		int	zrtrnval;
		int	zrtnval;
        FWApswGDI fwsgdi;

		    	zrtrnval	=	0;

		    	fwsgdi = (FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw;
/*
	 * 前ページの終了
	 */
            if ( (fwsgdi.fwsflag1 & 0x08) != 0 &&
                                 (fwsgdi.fwsprtfa.zgpibit1 & 0x20) == 0 ) {
                zrtnval = EndPage(fwsgdi.fwshdc); /* 印刷を終了 */
	            if( zrtnval < 0 ) {
					switch (zrtnval) {
					case SP_APPABORT:
						zrtrnval = 24;
						break;
					case SP_USERABORT:
						zrtrnval = 24;
						break;
					case SP_OUTOFDISK:
						zrtrnval = 12;
						break;
					case SP_OUTOFMEMORY:
						zrtrnval = ZCGETMAN;
						break;
					case SP_ERROR:
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "EndPage";
						zrtrnval = ZCSYSTEM;
						break;
					}
					yioerr(zaili, zafm1cma, zrtrnval);
        		   	// Unlike ydefpage, this returns the mapped code itself.
        		   	return zrtrnval;
	            }
	            fwsgdi.fwsflag1	&= unchecked((byte)~0x08); /*印刷開始済み状態解除*/
				SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 )
					SetTextAlign(fwsgdi.fwshdc, TA_TOP);
				else
					SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);

		    	fwsgdi.fwslinct = 1;	/* 開始行位置を先頭行からにする */
				fwsgdi.fwsxofst = fwsgdi.fwsofstx;
				fwsgdi.fwsyofst = fwsgdi.fwsofsty;
				// The margins are removed whenever fwsflag1 0x01 is set, which matches the Y
				// formula ywrotsqa uses on the table path.
				if( (fwsgdi.fwsflag1 & 0x01) != 0 ) {
					fwsgdi.fwsxofst -= fwsgdi.fwsxline;
					fwsgdi.fwsyofst -= fwsgdi.fwsyline;
                }
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0 ) {
            		if( ((fwsgdi.fwsflag1 & 0x08) != 0)
            		||  (((fwsgdi.fwsflag1 & 0x08) == 0) && ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0)) ) {
				    	if( (fwsgdi.fwsprtfa.zgpipcnt % 2) == 1 ) {
			    			if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
				                fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
				                fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
				            }
				    	} else {
				    		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
		                    	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
		                    	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
					        }
					    }
	                } else {
			        	if( ((fwsgdi.fwsprtfa.zgpipcnt + 1) % 2) == 1 ) {
				    		if ( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
			    	      		fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			    	      		fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
			                }
				    	} else {
				    		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			        	      	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			        	      	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
						    }
					    }
				    }
				}

			    // Cut form: resumes at line 2 for 6 or 8 LPI and line 3 otherwise, which keeps the
			    // same physical skip.
			    if( (fwsgdi.fwsflag1 & 0x80) != 0 )	/* 優先改ページ制御要求あり */
				{
			    	if( (fwsgdi.fwsflag1 & 0x40) != 0 ) {
			    		fwsgdi.fwslinct = 2;	/* 開始行位置を CH2から開始する */
			    	} else if( (zafcbadr[1] == 6) || (zafcbadr[1] == 8) ) {
			    		fwsgdi.fwslinct = 2;	/* 開始行位置を CH2から開始する */
		    		} else {
					    fwsgdi.fwslinct = 3;	/* 開始行位置を CH3から開始する */
		    		}
				}
/*--------------------------------------*/
/* ｵｰﾊﾞｰﾚｲは、EndPageで消えるためここで */
/* 再登録する                           */
/*--------------------------------------*/
				if( fwsgdi.fwsfovl != null && fwsgdi.fwsovlpa != null
						&& fwsgdi.fwsprtsq == 'G') {
		            if ( (fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0 )/* 強制ﾍﾟｰｼﾞがあった場合	*/
		            {
	            		if( yadvpage(fwsgdi.fwshdc) == -1) {
                            ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                            ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "yadvpage";
		            		yioerr(zaili, zafm1cma, ZCSYSTEM);
		            		return -1;
		            	}
		                fwsgdi.fwsprtfa.zgpipcnt ++;	/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
		                fwsgdi.fwsprtfa.zgpibit3 &= unchecked((byte)~0x80);
		            }
	            	/*------------------------------------------*/
	            	/* StartPage()の呼出し        	            */
	            	/*------------------------------------------*/
	                zrtnval = StartPage(fwsgdi.fwshdc); /* 印刷を開始 */
	                if( zrtnval < 0 ) {
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "StartPage";
                        zrtrnval = ZCSYSTEM;
                        yioerr(zaili, zafm1cma, zrtrnval);
		        	   	return zrtrnval;
	                }
				    fwsgdi.fwsprtfa.zgpipcnt ++;		/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
				    fwsgdi.fwsflag1 |= 0x08;			/*印刷開始済み状態とする	*/

					SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 )
						SetTextAlign(fwsgdi.fwshdc, TA_TOP);
					else
						SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);

	                /* 登録済みのオーバーレイをダウンロード               */
	                zrtrnval = yputfovl(zaili, zafm1cma,fwsgdi.fwsfovl, ZCOVLALL);
		        }
			}
		    // Returns 0 or the code from yputfovl.
		    return zrtrnval;
        }

        /*
         ycfcbpag() -- FCB指定時の改ページ

          出力:      0    : 正常終了
                    96-   : エラー
	*/
        private static int ycfcbpag(ILI zaili, FMB1cm zafm1cma)
        {
		int	zrtrnval;
		int	zrtnval;
        FWApswGDI fwsgdi;

		    	zrtrnval	=	0;

		    	fwsgdi = (FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw;
/*
	 * 前ページの終了
	 */
            if ( (fwsgdi.fwsflag1 & 0x08) != 0 &&
                                 (fwsgdi.fwsprtfa.zgpibit1 & 0x20) == 0 ) {
                zrtnval = EndPage(fwsgdi.fwshdc); /* 印刷を終了 */
	            if( zrtnval < 0 ) {
					switch (zrtnval) {
					case SP_APPABORT:
						zrtrnval = 24;
						break;
					case SP_USERABORT:
						zrtrnval = 24;
						break;
					case SP_OUTOFDISK:
						zrtrnval = 12;
						break;
					case SP_OUTOFMEMORY:
						zrtrnval = ZCGETMAN;
						break;
					case SP_ERROR:
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "EndPage";
						zrtrnval = ZCSYSTEM;
						break;
					}
					yioerr(zaili, zafm1cma, zrtrnval);
        		   	return zrtrnval;
	            }
	            fwsgdi.fwsflag1	&= unchecked((byte)~0x08); /*印刷開始済み状態解除*/
				SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 )
					SetTextAlign(fwsgdi.fwshdc, TA_TOP);
				else
					SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);

		    	fwsgdi.fwslinct = 1;	/* 開始行位置を先頭行からにする */
				fwsgdi.fwsxofst = 0;
				fwsgdi.fwsyofst = 0;
				fwsgdi.fwsxofst = fwsgdi.fwsxofst + fwsgdi.fwsofstx;
				fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsofsty;
				if( (fwsgdi.fwsflag1 & 0x01) != 0 ) {
					if( (fwsgdi.fwsxofst > fwsgdi.fwsofstx) )
						fwsgdi.fwsxofst -= fwsgdi.fwsxline;
					if( (fwsgdi.fwsyofst > fwsgdi.fwsofsty) )
						fwsgdi.fwsyofst -= fwsgdi.fwsyline;
                }
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0 ) {
            		if( ((fwsgdi.fwsflag1 & 0x08) != 0)
            		||  (((fwsgdi.fwsflag1 & 0x08) == 0) && ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0)) ) {
				    	if( (fwsgdi.fwsprtfa.zgpipcnt % 2) == 1 ) {
			    			if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
				                fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
				                fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
				            }
				    	} else {
				    		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
		                    	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
		                    	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
					        }
					    }
	                } else {
			        	if( ((fwsgdi.fwsprtfa.zgpipcnt + 1) % 2) == 1 ) {
				    		if ( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
			    	      		fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			    	      		fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
			                }
				    	} else {
				    		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			        	      	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			        	      	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
						    }
					    }
				    }
				}

				if ( (fwsgdi.fwsflag1 & 0x80) != 0 ) {
					if( (fwsgdi.fwsflag1 & 0x40) != 0 ) {
						// At 600 dpi this adds 150 dots for LP, 200 dots for 6 LPI, 150 dots for 8
						// LPI, and for 4 LPI three lines: 600 × 3 / 4 = 450 dots.
						fwsgdi.fwsyofst = (fwsgdi.fwsyofst + (fwsgdi.fwsprdpi * 2 / 8));
						fwsgdi.fwslinct = 2;	/* 継続ﾍﾟｰｼﾞは2行目から印刷する */
					} else if( (fwsgdi.fwsfcda[1] == 6) || (fwsgdi.fwsfcda[1] == 8) ) {
						fwsgdi.fwsyofst = (fwsgdi.fwsyofst + (fwsgdi.fwsprdpi * 2 / fwsgdi.fwsfcda[1]));
						fwsgdi.fwslinct = 2;	/* 継続ﾍﾟｰｼﾞは2行目から印刷する */
					} else {
						fwsgdi.fwsyofst = (fwsgdi.fwsyofst + (fwsgdi.fwsprdpi * 3 / fwsgdi.fwsfcda[1]));
						fwsgdi.fwslinct = 3;	/* 継続ﾍﾟｰｼﾞは3行目から印刷する */
					}
				}
/*--------------------------------------*/
/* ｵｰﾊﾞｰﾚｲは、EndPageで消えるためここで */
/* 再登録する                           */
/*--------------------------------------*/
				if( fwsgdi.fwsfovl != null && fwsgdi.fwsovlpa != null
						&& fwsgdi.fwsprtsq == 'G') {
		            if ( (fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0 )/* 強制ﾍﾟｰｼﾞがあった場合	*/
		            {
	            		if( yadvpage(fwsgdi.fwshdc) == -1) {
                            ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                            ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "yadvpage";
		            		yioerr(zaili, zafm1cma, ZCSYSTEM);
		            		return -1;
		            	}
		                fwsgdi.fwsprtfa.zgpipcnt ++;	/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
		                fwsgdi.fwsprtfa.zgpibit3 &= unchecked((byte)~0x80);
		            }
	            	/*------------------------------------------*/
	            	/* StartPage()の呼出し        	            */
	            	/*------------------------------------------*/
	                zrtnval = StartPage(fwsgdi.fwshdc); /* 印刷を開始 */
	                if( zrtnval < 0 ) {
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "StartPage";
                        zrtrnval = ZCSYSTEM;
                        yioerr(zaili, zafm1cma, zrtrnval);
		        	   	return zrtrnval;
	                }
				    fwsgdi.fwsprtfa.zgpipcnt ++;		/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
				    fwsgdi.fwsflag1 |= 0x08;			/*印刷開始済み状態とする	*/

					SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 )
						SetTextAlign(fwsgdi.fwshdc, TA_TOP);
					else
						SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);

	                /* 登録済みのオーバーレイをダウンロード               */
	                zrtrnval = yputfovl(zaili, zafm1cma,fwsgdi.fwsfovl, ZCOVLALL);
	                // Only codes of 96 and above are errors here; 0 and smaller codes pass through
	                // to the caller.
	                if( zrtrnval != 0 && zrtrnval >= ZCDUPLFT) {
                        yioerr(zaili, zafm1cma, zrtrnval);
                        return zrtrnval;
	                }
		        }
			}
		    return zrtrnval;
        }

        /*
         ywrotctl() -- CCTL処理

         出力:      0    : 正常終了
        */
        private static unsafe int ywrotctl(ILI zaili, FMB1cm zafm1cma)
        {
            // Applies an I1 or S1 control record. For I1 it checks the fields, copies the default
            // DEVMODE into fwsindma and overwrites the copies, FCB, orientation, scale, paper,
            // source, duplex, cut form and binding offsets. Both record kinds then restart the
            // document through yputcntl and draw the overlay. Returns 0 or a code: below 96 it is
            // a CCTL message index, and 96 or above a runtime error.
            int    zartnval;                /* ﾒｿｯﾄﾞ値             */
            int    zrtnval;
            int    zcctlrc;                 /* CCTL解析結果        */
            int    i;
            // populat is a binding width or origin shift converted to device dots.
            uint   populat;                 /* 綴じ代等の印刷位置 */
            string tmpstr;                  /* 用紙名環境変数名   */
            string wk_tempnam;              /* 用紙名             */
            string zadockey;                /* 文書名環境変数名   */
            string zadocnam;                /* 印刷ドキュメント名 */
            string wk_tempfn;               /* FCB名              */
            int    retp;
            int    papercnt;                /* 用紙数             */
            short[] papers;                 /* 用紙番号一覧       */
            char[]  papernames;             /* 用紙名一覧         */
            // nametop is the start of the current 64-character slot in papernames, and nameidx is
            // the scan position inside that slot.
            int    nameidx, nametop;
            string papername;
            ZLDFLFCB zs_dfl_fcb = new ZLDFLFCB(6, 66, 110);
            // zadvptr receives the parsed record; an I1 record is read through both CTLICM and
            // CTLII, and an S1 record through CTLIS.
            object zadvptr;

		    FWApswGDI fwsgdi = (FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw;
		    zartnval = 0;
		    nameidx = 0;
		    nametop = 0;
		    zadvptr = null;
		    zadocnam = null;
		    papers = null;
		    papernames = null;
		    papername = null;
            // JMP5CCTL parses the record into zadvptr (CTLII or CTLIS); a nonzero result is a
            // message index.
            zcctlrc = PrintFileCommon.JMP5CCTL (zaili.ILIRCBA.RCBWPCBA, zafm1cma.fm1record, zafm1cma.fm1crecl, ref zadvptr, zafm1cma.fm1fwa);
            if ( zcctlrc != 0 ) return zcctlrc;
		    /*-----------------------------------------------------------------*/
		    /* 制御文 I1                                                       */
		    /*-----------------------------------------------------------------*/
		    if((zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset] == 0x49) &&
		    (zafm1cma.fm1record.Block[(zafm1cma.fm1record.Offset)+(1)] == 0x31))
		    {
                // The first two bytes 0x49 0x31 select an I1 record; the branch below handles 0x53
                // 0x31, an S1 record.
                zartnval = 0;
		    	// A nonblank ctliifid is rejected with code 6.
		    	if(((CTLICM)zadvptr).ctliifid != "        ") {
		    		zartnval = 6;
		    		return zartnval;
		    	}
		    	// ctliim '1' means the record carries the full I1 field set, and only then are the
		    	// size and document fields checked.
		    	if(((CTLICM)zadvptr).ctliim == '1') {
		            if(((CTLII)zadvptr).ctliisiz != "   ")
		            {
		                tmpstr =  "@PRN_FormName_";
		                tmpstr += ((CTLII)zadvptr).ctliisiz;
						wk_tempnam = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, tmpstr, 0);
		                // A paper size must resolve through @PRN_FormName_ or be one of the
		                // built-in names; otherwise code 21.
		                if( wk_tempnam == null && ((CTLII)zadvptr).ctliisiz != ("A3 ") && ((CTLII)zadvptr).ctliisiz != ("A4 ") && ((CTLII)zadvptr).ctliisiz != ("A5 ") && ((CTLII)zadvptr).ctliisiz != ("B4 ") && ((CTLII)zadvptr).ctliisiz != ("B5 ") && ((CTLII)zadvptr).ctliisiz != ("LTR"))
		                {  /* 用紙名の環境変数なし */
		                	zartnval = 21;
		                	return zartnval;
		                }
		            }
		            // A document code must resolve through @CBR_DocumentName_ followed by the
		            // code, or the record is rejected with code 30.
		            if(((CTLII)zadvptr).ctliidoc != "    ")
		            {
		                zadockey =  ZCDCNAME;
		                zadockey += ((CTLII)zadvptr).ctliidoc;
						zadocnam = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, zadockey, 0);
		                if( zadocnam == null ) {
		                    zartnval = 30;
		                    return zartnval;
		                }
		            }
		        }

                /***** デフォルトＤＥＶモードをコピー *****/
				fwsgdi.fwsindma = fwsgdi.fwsdvdma.Clone();

     			 /***** CopyCount         *****/
     			 if( ((CTLICM)zadvptr).ctliic == 0) {
					// A copy count of 0 becomes 1.
					fwsgdi.fwsindma.dmCopies = (Int16)1;
				} else {
					fwsgdi.fwsindma.dmCopies = (Int16)((CTLICM)zadvptr).ctliic;
				}

     			 /***** FCB name & Get page size *****/
     			if(((CTLICM)zadvptr).ctliifcb == ("    ")) {
					// A blank FCB name falls back to the default FCB loaded by the first WRITE, if
					// there is one, and to the built-in page depth otherwise. fwsfcbnm is cleared,
					// so the next named FCB is always reloaded.
					fwsgdi.fwsfcbnm = null;
                    if (fwsgdi.fwsdfcda != null)
                    {
                        fwsgdi.fwspagdt = (uint)(fwsgdi.fwspplen * (long)fwsgdi.fwsprdpi / 10);
					    fwsgdi.fwsfcda = fwsgdi.fwsdfcda;
					    fwsgdi.fwschnla = fwsgdi.fwsdchla;
					    fwsgdi.fwsflag1 |= 0x20;
					}
                    else
                    {
		            	fwsgdi.fwspagdt = zs_dfl_fcb.zlfcbsiz * fwsgdi.fwsprdpi / 10;
						fwsgdi.fwsflag1 &= unchecked((byte)~0x20);
					}
     			}
     			else
     			{
	    			/* FCB名が指定された */
		    		if( ((CTLICM)zadvptr).ctliifcb != fwsgdi.fwsfcbnm) {
			    		// The FCB file is read only when the name differs from the last one. A
			    		// repeated name keeps the tables and page depth already set.
			    		fwsgdi.fwsfcbnm = ((CTLICM)zadvptr).ctliifcb;

	    		    	// The variable looked up is FCB followed by the record's FCB name.
	    		    	wk_tempfn = "FCB";
	    			    wk_tempfn += ((CTLICM)zadvptr).ctliifcb;

	        			wk_tempfn = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, wk_tempfn, 0);
				        // A name 2048 characters or longer is treated as an invalid FCB.
				        if (wk_tempfn == null || wk_tempfn.Length >= 2048)
        				{
			        		zartnval = ZCDUPLFT;
			                  	return zartnval;
        				}
			    	    if( fwsgdi.fwsifcda == null)
					    {
						    try {
                                    fwsgdi.fwsifcda = new byte[200];
                            } catch (Exception e) {
                                zartnval = ZCGETMAN;
                                zafm1cma.fm1excep = e;
                                return zartnval;
                            }
						    try {
                                    fwsgdi.fwsichla = new byte[200];
                            } catch (Exception e) {
						    	if (fwsgdi.fwsifcda != null) {
						    		fwsgdi.fwsifcda = null;
						    	}
                                zafm1cma.fm1excep = e;
                                zartnval = ZCGETMAN;
                                return zartnval;
                            }
	               		}
	               		// These tables are kept apart from the default ones, so a later blank FCB
	               		// name switches back to the default tables.
	               		zrtnval = PrintFileCommon.ycnvfcb(wk_tempfn, ref fwsgdi.fwsifcda, ref fwsgdi.fwsichla);
	               		if( zrtnval < 0 )
	               		{
	               			zartnval = ZCDUPLFT;
		               		return zartnval;
		            	}
			            fwsgdi.fwspagdt = (uint)(zrtnval * (long)fwsgdi.fwsprdpi / 10);
	    	    	}
		            fwsgdi.fwsfcda = fwsgdi.fwsifcda;
			        fwsgdi.fwschnla = fwsgdi.fwsichla;
		            fwsgdi.fwsflag1 |= 0x20;
	            }

     			 if( ((CTLICM)zadvptr).ctliim == '1') {
     			   // Orientation and paper are taken from the record only when both fields are
     			   // filled; otherwise the printer defaults (fwschdef 0x80) apply.
     			   if( ((CTLII)zadvptr).ctliipfm != "  " && ((CTLII)zadvptr).ctliisiz != "   ")
     			   {
     			    /***** 用紙方向 ******/
     			    if( ((CTLII)zadvptr).ctliipfm == "P ") {
     			        /* Portrait.    */
     			        fwsgdi.fwsindma.dmOrientation = DMORIENT_PORTRAIT;
     			        // fwsflag1 0x40, the 8-LPI LP form, is cleared by every form value except
     			        // LP.
     			        fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			    } else if( ((CTLII)zadvptr).ctliipfm == "L ") {
     			        /* Landscape.    */
     			        fwsgdi.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
     			        fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			    } else if( ((CTLII)zadvptr).ctliipfm == "PZ") {
     			        /* Portrait.    */
     			        fwsgdi.fwsindma.dmOrientation = DMORIENT_PORTRAIT;
     			        // The Z forms set dmScale to 80 percent; LP sets the 8-LPI flag.
     			        fwsgdi.fwsindma.dmScale = 80;
     			        fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			    } else if( ((CTLII)zadvptr).ctliipfm == "LZ") {
     			        /* Landscape.    */
     			        fwsgdi.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
     			        fwsgdi.fwsindma.dmScale = 80;
     			        fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			    } else if( ((CTLII)zadvptr).ctliipfm == "LP") {
     			        /* Landscape.    */
     			        fwsgdi.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
     			        fwsgdi.fwsflag1 |= 0x40;
     			    } else if( ((CTLII)zadvptr).ctliipfm == "" ) {
     			        if((fwsgdi.fwschdef & 0x80) != 0)
     			        {
     			            switch(fwsgdi.fwsprform & 0xff)
     			            {
     			            /* Portrait.    */
     			            case 0x80:
     			                fwsgdi.fwsindma.dmOrientation = DMORIENT_PORTRAIT;
     			                fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			                break;
     			            /* Landscape.   */
     			            case 0x40:
     			                fwsgdi.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
     			                fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			                break;
     			            /* Portrait.    */
     			            case 0x20:
     			                fwsgdi.fwsindma.dmOrientation = DMORIENT_PORTRAIT;
     			                fwsgdi.fwsindma.dmScale = 80;
     			                fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			                break;
     			            /* Landscape.   */
     			            case 0x10:
     			                fwsgdi.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
     			                fwsgdi.fwsindma.dmScale = 80;
     			                fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			                break;
     			            /* Landscape.    */
     			            case 0x08:
     			                fwsgdi.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
     			                fwsgdi.fwsflag1 |= 0x40;
     			                break;
     			            default:
     			                fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			                break;
     			            }
     			        } else {
     			        	fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
     			        }
     			    }

     			    /***** 用紙名から用紙番号を得る *****/
     			    tmpstr =  "@PRN_FormName_";
     			    // @PRN_FormName_ followed by the size code names a variable that holds the
     			    // driver's paper name. When that variable exists, the paper number comes from
     			    // the driver's list instead of the built-in codes.
     			    tmpstr += ((CTLII)zadvptr).ctliisiz;
					wk_tempnam = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, tmpstr, 0);
		            if (wk_tempnam != null)
		            {
		                // First call, with no buffer, returns the number of papers. Each paper
		                // name takes ZCPNAMEL (64) characters, so the name buffer is count × 64.
		                retp = DeviceCapabilities1(fwsgdi.fwsprtyp, fwsgdi.fwsprpot, DC_PAPERS, 0, null);
		                if( retp <= 0 ) {
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "DeviceCapabilities";
		                	zartnval = ZCSYSTEM;
		                	return zartnval;
		                }
		                papercnt = retp;
		                try {
		                	// Twice the paper count is allocated, which leaves spare room for the
		                	// paper numbers.
		                	papers = new short[2 * retp];
		                } catch (Exception e) {
		                	zartnval = ZCGETMAN;
		                	zafm1cma.fm1excep = e;
		                	return zartnval;
		                }
		                try {
		                	papernames = new char[ZCPNAMEL * retp];
		                } catch (Exception e) {
		                	zafm1cma.fm1excep = e;
		                	zartnval = ZCGETMAN;
		                	return zartnval;
		                }
		                // Each array is pinned only for the duration of its call, so the driver
		                // can write into it.
		                fixed (short* ppaper = &papers[0]) {
		                	retp = DeviceCapabilities2(fwsgdi.fwsprtyp, fwsgdi.fwsprpot, DC_PAPERS, ppaper, null);
		                }
		                if( retp < 0 ) {
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "DeviceCapabilities";
		                	zartnval = ZCSYSTEM;
		                	return zartnval;
		                }
		                fixed (char* pname = &papernames[0]) {
		                	retp = DeviceCapabilities3(fwsgdi.fwsprtyp, fwsgdi.fwsprpot, DC_PAPERNAMES, pname, null);
		                }
		                if( retp < 0 ) {
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
		    				((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "DeviceCapabilities";
		                	zartnval = ZCSYSTEM;
		                	return zartnval;
		                }
		                for( i = 0; i <= papercnt - 1; i++ ) {
		                	// Names are NUL-padded into fixed 64-character slots; a name that
		                	// fills its slot with no terminator would run into the next slot.
		                	for( nameidx = nametop; papernames[nameidx] != 0; nameidx++ ) {
		                		papername += papernames[nameidx].ToString();
		                	}
		                	// The comparison is exact and case-sensitive against the value of the
		                	// variable.
		                	if( wk_tempnam == papername ) {
		                		break;
		                	}
		                	nametop += ZCPNAMEL;
		                	papername = null;
		                }
		                // No matching driver paper name → code 21.
		                if( i < papercnt ) {
		                	// The number list and the name list come back in the same order, so
		                	// name slot i gives number i.
		                	fwsgdi.fwsindma.dmPaperSize = papers[i];
		                } else {
		                	zartnval = 21;
		                	return zartnval;
		                }
                    }
                    else
                    {
		    	 	// Built-in size codes are three characters long; two-letter names carry a
		    	 	// trailing blank.
		    	 	if(((CTLII)zadvptr).ctliisiz == ("A3 ")) {
     			        fwsgdi.fwsindma.dmPaperSize = DMPAPER_A3;
     			    } else if(((CTLII)zadvptr).ctliisiz == ("A4 ")) {
     			        fwsgdi.fwsindma.dmPaperSize = DMPAPER_A4;
     			    } else if(((CTLII)zadvptr).ctliisiz == ("A5 ")) {
     			        fwsgdi.fwsindma.dmPaperSize = DMPAPER_A5;
     			    } else if(((CTLII)zadvptr).ctliisiz == ("B4 ")) {
     			        fwsgdi.fwsindma.dmPaperSize = DMPAPER_B4;
     			    } else if(((CTLII)zadvptr).ctliisiz == ("B5 ")) {
     			        fwsgdi.fwsindma.dmPaperSize = DMPAPER_B5;
     			    } else if(((CTLII)zadvptr).ctliisiz == ("LTR")) {
     			        fwsgdi.fwsindma.dmPaperSize = DMPAPER_LETTER;
     			    } else {
     			    	// Any other size falls back to fwsppsize when printer defaults apply, and
     			    	// 0x02 uses the printer's own paper number fwsppid. With neither,
     			    	// dmPaperSize stays as copied from the default DEVMODE.
     			    	if ((fwsgdi.fwschdef & 0x80) != 0) {
     			    		switch (fwsgdi.fwsppsize & 0xff) {
     			    		case 0x80:
     			    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_A3;
     			    			break;
     			    		case 0x40:
     			    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_A4;
     			    			break;
     			    		case 0x20:
     			    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_A5;
     			    			break;
     			    		case 0x10:
     			    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_B4;
     			    			break;
     			    		case 0x08:
     			    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_B5;
     			    			break;
     			    		case 0x04:
     			    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_LETTER;
     			    			break;
     			    		case 0x02:
     			    		    fwsgdi.fwsindma.dmPaperSize = fwsgdi.fwsppid;
     			    			break;
     			    		}
     			    	}
     			    }
                    }
     			 } else {
     			 	// Without ctliim '1', orientation and paper come only from the printer
     			 	// defaults, and only when fwschdef 0x80 is set.
     			 	if ((fwsgdi.fwschdef & 0x80) != 0) {
     			 		/***** 用紙方向 ******/
     			    	switch (fwsgdi.fwsprform & 0xff) {
     			    	/* Portrait.    */
     			   		case 0x80:
     		    	        fwsgdi.fwsindma.dmOrientation = DMORIENT_PORTRAIT;
     		    	        fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
             				break;
     		    		/* Landscape.   */
     		    		case 0x40:
     		    	        fwsgdi.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
     		    	        fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
             				break;
     			    	/* Portrait.    */
     			   		case 0x20:
     		    	        fwsgdi.fwsindma.dmOrientation = DMORIENT_PORTRAIT;
     		    	        fwsgdi.fwsindma.dmScale = 80;
     		    	        fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
             				break;
     		    		/* Landscape.   */
     		    		case 0x10:
     		    	        fwsgdi.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
     		    	        fwsgdi.fwsindma.dmScale = 80;
     		    	        fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
             				break;
     		    		/* Landscape.    */
     		    		case 0x08:
     		    	        fwsgdi.fwsindma.dmOrientation = DMORIENT_LANDSCAPE;
     		    	        fwsgdi.fwsflag1 |= 0x40;
             				break;
     			    	default:
     		    	        fwsgdi.fwsflag1 &= unchecked((byte)~0x40);
             				break;
     			    	}

     	    			/***** 用紙サイズ ******/
     			 		switch (fwsgdi.fwsppsize & 0xff) {
     			  		case 0x80:
     		    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_A3;
     			    		break;
     			    	case 0x40:
     		    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_A4;
     			    		break;
     			    	case 0x20:
     		    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_A5;
     			    		break;
     			    	case 0x10:
     		    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_B4;
     			    		break;
     			    	case 0x08:
     		    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_B5;
     			    		break;
     			    	case 0x04:
     		    	        fwsgdi.fwsindma.dmPaperSize = DMPAPER_LETTER;
     			   		    break;
     			    	case 0x02:
     		    	        fwsgdi.fwsindma.dmPaperSize = fwsgdi.fwsppid;
     			    		break;
     			    	}
     			    }
     			 }

     			 /***** 給紙口が"INITIAL"なら既定値 *****/
				if ( (fwsgdi.fwsprtfa.zgpicmpt & 0x80) != 0) {
     			    fwsgdi.fwsindma.dmDefaultSource = (Int16)0;
				}
     			 /***** BINDING ******/
     			 if( ((CTLII)zadvptr).ctliibd[0] != ' ')
     			 {
     			 	// Binding sides: portrait front/back, then landscape front/back, each one of
     			 	// L/R/U/D.
     			 	fwsgdi.fwsbndpf = ((CTLII)zadvptr).ctliibd[0];
     			 	fwsgdi.fwsbndpb = ((CTLII)zadvptr).ctliibd[1];
     			 	fwsgdi.fwsbndlf = ((CTLII)zadvptr).ctliibd[2];
     			 	fwsgdi.fwsbndlb = ((CTLII)zadvptr).ctliibd[3];
     			 }

     			 /***** DUPLEX設定値 *****/
     			 if( ((CTLII)zadvptr).ctliisid != ' ')
     			 {
     			 	// F forces simplex and clears the duplex flag, so binding and offsets follow
     			 	// the single-sided rules.
     			 	if( ((CTLII)zadvptr).ctliisid == 'F' )
     			 	{
     			 		fwsgdi.fwsindma.dmDuplex = DMDUP_SIMPLEX;
		            	fwsgdi.fwsprtfa.zgpibit1 &= unchecked((byte)~0x01);
     			 	}
		            else
		            {
		                // Duplex is used only when the driver reports DC_DUPLEX = 1; otherwise the
		                // job falls back to simplex.
		                retp = DeviceCapabilities1(fwsgdi.fwsprtyp,fwsgdi.fwsprpot,DC_DUPLEX,0,null);
		                if( retp == 1 )
		                {
         					switch(((CTLII)zadvptr).ctliisid)
         					{
         					case 'B':
         					    if(((CTLII)zadvptr).ctliipfm == "P " ||
         					       ((CTLII)zadvptr).ctliipfm == "PZ")
         					    {
         					        // Binding on the long edge (left/right for portrait, up/down
         					        // for landscape) selects vertical duplex; any other edge
         					        // selects horizontal.
         					        if(fwsgdi.fwsbndpf == 'L' || fwsgdi.fwsbndpf == 'R')
         					        {
         					            fwsgdi.fwsindma.dmDuplex = DMDUP_VERTICAL;
         					        }
         					        else
         					        {
         					            fwsgdi.fwsindma.dmDuplex = DMDUP_HORIZONTAL;
         					        }
         					    }
         					    else if(((CTLII)zadvptr).ctliipfm == "L " ||
         					       ((CTLII)zadvptr).ctliipfm == "LZ" ||
         					       ((CTLII)zadvptr).ctliipfm == "LP")
         					    {
         					        if(fwsgdi.fwsbndlf == 'U' || fwsgdi.fwsbndlf == 'D')
         					        {
         					            fwsgdi.fwsindma.dmDuplex = DMDUP_VERTICAL;
         					        }
         					        else
         					        {
         					            fwsgdi.fwsindma.dmDuplex = DMDUP_HORIZONTAL;
         					        }
         					    }
         					    else if(fwsgdi.fwsindma.dmOrientation == DMORIENT_PORTRAIT)
         					    {
         					        // With a blank or unrecognised form field, the orientation
         					        // already in fwsindma decides the duplex mode.
         					        if(fwsgdi.fwsbndpf == 'L' || fwsgdi.fwsbndpf == 'R')
         					        {
         					            fwsgdi.fwsindma.dmDuplex = DMDUP_VERTICAL;
         					        }
         					        else
         					        {
         					            fwsgdi.fwsindma.dmDuplex = DMDUP_HORIZONTAL;
         					        }
         					    }
         					    else
         					    {
         					        if(fwsgdi.fwsbndlf == 'U' || fwsgdi.fwsbndlf == 'D')
         					        {
         					            fwsgdi.fwsindma.dmDuplex = DMDUP_VERTICAL;
         					        }
         					        else
         					        {
         					            fwsgdi.fwsindma.dmDuplex = DMDUP_HORIZONTAL;
         					        }
         					    }
         					    break;
         					case 'H':
         					    fwsgdi.fwsindma.dmDuplex = DMDUP_HORIZONTAL;
         					    break;
         					case 'V':
         					    fwsgdi.fwsindma.dmDuplex = DMDUP_VERTICAL;
         					    break;
         					}
     			            /*************************************/
     			            /* ｺﾋﾟｰ部数は1とする                  */
     			            /*************************************/
     			            fwsgdi.fwsindma.dmCopies = (Int16)1;
     			            // A print start other than F or blank forces the first page to a back
     			            // side through a pending blank page.
     			            if( ((CTLII)zadvptr).ctliipst != 'F' && ((CTLII)zadvptr).ctliipst != ' ') {
     			               fwsgdi.fwsprtfa.zgpibit3 |= 0x80;
     			            }
		                    // zgpibit1 0x01 turns on the back-side offset logic in ywrotsqa, the
		                    // page-break methods and yputfovl.
		                    fwsgdi.fwsprtfa.zgpibit1 |= 0x01;
     			        }
					    else
					    {
		            		// A driver without duplex support gets simplex even if the record
		            		// asked for B, H or V.
		            		fwsgdi.fwsindma.dmDuplex = DMDUP_SIMPLEX;
		            		fwsgdi.fwsprtfa.zgpibit1 &= unchecked((byte)~0x01);
		            	}
		    		}
				}

				/***** カット指定*****/
     				if (((CTLII)zadvptr).ctliipra == 'L' &&
         				((((CTLII)zadvptr).ctliisiz == ("A4 ") && (((CTLII)zadvptr).ctliipfm == ("LP")
         				|| ((CTLII)zadvptr).ctliipfm == ("LZ"))) || (((CTLII)zadvptr).ctliisiz == ("B4 ") &&
         				(((CTLII)zadvptr).ctliipfm == ("L ") || ((CTLII)zadvptr).ctliipfm == ("LZ"))))) {
      					// A cut form applies to A4 with the LP or LZ form, or to B4 with the L or
      					// LZ form, when ctliipra is 'L'. The page depth shrinks by the lines that
      					// the page breaks skip at the top.
      					fwsgdi.fwsflag1 |= 0x80;
           				if( (fwsgdi.fwsflag1 & 0x20) != 0 ) {
           					if( (fwsgdi.fwsflag1 & 0x40) != 0 ) {
			            		fwsgdi.fwspagdt -= fwsgdi.fwsprdpi * 2 / 8;
					    	} else if( (fwsgdi.fwsfcda[1] == 6) || (fwsgdi.fwsfcda[1] == 8) ) {
                				// At 600 dpi and 6 LPI, 600 × 2 / 6 = 200 dots are removed, so a
                				// 6600-dot page becomes 6400.
                				fwsgdi.fwspagdt -= (fwsgdi.fwsprdpi * 2 / fwsgdi.fwsfcda[1]);
					    	} else {
                				// Other rates remove three lines, for example 600 × 3 / 4 = 450
                				// dots at 4 LPI.
                				fwsgdi.fwspagdt -= (fwsgdi.fwsprdpi * 3 / fwsgdi.fwsfcda[1]);
					    	}
					    } else {
				    		if( (fwsgdi.fwsflag1 & 0x40) != 0 ) {
			            		fwsgdi.fwspagdt -= fwsgdi.fwsprdpi * 2 / 8;
					    	} else {
                				fwsgdi.fwspagdt -= (fwsgdi.fwsprdpi * 2 / zs_dfl_fcb.zlfcblpi);
                    		}
                    	}
     				} else {
					    // Any other combination clears the cut-form flag.
					    fwsgdi.fwsflag1 &= unchecked((byte)~0x80);
					}

     			 /***** 綴じ代 *****/
     			 if( ((CTLII)zadvptr).ctliiwid != 9999) {
     			    // 9999 means no binding width. The width is in 1/1440 inch; × 5 gives 1/7200
     			    // inch, and × dpi / 7200 gives dots. For example, 720 (half an inch) at 600
     			    // dpi gives 720 × 5 × 600 / 7200 = 300 dots.
     			    populat = (uint)(((CTLII)zadvptr).ctliiwid * 5 * (long)fwsgdi.fwsprdpi / 7200);
		            // Both parity bits are cleared first, and only the binding cases below set
		            // them again.
		            fwsgdi.fwsprtfa.zgpibit3 &= unchecked((byte)~0x40);
		            fwsgdi.fwsprtfa.zgpibit3 &= unchecked((byte)~0x20);
					if( ((CTLII)zadvptr).ctliipfm == "P " ||
         					 ((CTLII)zadvptr).ctliipfm == "PZ")
					{
					    // A front binding on the left or top puts the whole width on that side of
					    // every page through fwsofstx or fwsofsty.
					    switch(fwsgdi.fwsbndpf)
					    {
         				case 'L':
         					fwsgdi.fwsofstx	= populat;
         					fwsgdi.fwsofsty = 0;
         					break;
         				case 'U':
         					fwsgdi.fwsofsty	= populat;
         					fwsgdi.fwsofstx = 0;
         					break;
         				case 'R':
         					// A right or bottom front binding gets an offset only on duplex with a
         					// left or top back binding, and sets zgpibit3 0x40 to apply it on odd
         					// pages.
         					if( ((fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0)
                                && (fwsgdi.fwsbndpb == 'L') )
                            {
         					    fwsgdi.fwsofstx	= populat;
           						fwsgdi.fwsprtfa.zgpibit3 |= 0x40;
           					}
           					else
           					{
         					    fwsgdi.fwsofstx	= 0;
           					}
         					fwsgdi.fwsofsty = 0;
         					break;
         				case 'D':
         					if( ((fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0)
                                && (fwsgdi.fwsbndpb == 'U') )
                            {
         					    fwsgdi.fwsofsty	= populat;
           						fwsgdi.fwsprtfa.zgpibit3 |= 0x40;
           					}
           					else
           					{
				         		fwsgdi.fwsofsty	= 0;
           					}
         					fwsgdi.fwsofstx = 0;
         					break;
					    }
					    switch(fwsgdi.fwsbndpb)
					    {
         				// The back margin applies to even pages (zgpibit3 0x20) only when front
         				// and back bind on opposite sides.
         				case 'R':
         					if(fwsgdi.fwsbndpf == 'L')
         					{
         					   	fwsgdi.fwsofsbx	= populat;
           						fwsgdi.fwsprtfa.zgpibit3 |= 0x20;
           					}
           					else
           					{
         					    fwsgdi.fwsofsbx	= 0;
           					}
         					fwsgdi.fwsofsby = 0;
         					break;
         				case 'D':
         					if(fwsgdi.fwsbndpf == 'U')
         					{
         					   	fwsgdi.fwsofsby	= populat;
           						fwsgdi.fwsprtfa.zgpibit3 |= 0x20;
           					}
           					else
           					{
				         		fwsgdi.fwsofsby	= 0;
           					}
         					fwsgdi.fwsofsbx = 0;
         					break;
         				// L and U back bindings set the back offset without setting a parity bit
         				// themselves.
         				case 'L':
         					fwsgdi.fwsofsbx	= populat;
         					fwsgdi.fwsofsby = 0;
         					break;
         				case 'U':
         					fwsgdi.fwsofsby	= populat;
         					fwsgdi.fwsofsbx = 0;
         					break;
					    }
					}
					else
					{
					    // Forms other than P and PZ use the landscape binding fields under the
					    // same rules.
					    switch(fwsgdi.fwsbndlf)
					    {
         				case 'L':
         					fwsgdi.fwsofstx	= populat;
         					fwsgdi.fwsofsty = 0;
         					break;
         				case 'U':
         					fwsgdi.fwsofsty	= populat;
         					fwsgdi.fwsofstx = 0;
         					break;
         				case 'R':
         					if( ((fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0)
                                && (fwsgdi.fwsbndlb == 'L') )
                            {
         					    fwsgdi.fwsofstx	= populat;
           						fwsgdi.fwsprtfa.zgpibit3 |= 0x40;
           					}
           					else
           					{
         					    fwsgdi.fwsofstx	= 0;
           					}
         					fwsgdi.fwsofsty = 0;
         					break;
         				case 'D':
         					if( ((fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0)
                                && (fwsgdi.fwsbndlb == 'U') )
                            {
         					    fwsgdi.fwsofsty	= populat;
           						fwsgdi.fwsprtfa.zgpibit3 |= 0x40;
           					}
           					else
           					{
				         		fwsgdi.fwsofsty	= 0;
           					}
         					fwsgdi.fwsofstx = 0;
         					break;
					    }
					    switch(fwsgdi.fwsbndlb)
					    {
         				case 'R':
         					if(fwsgdi.fwsbndlf == 'L')
         					{
         					   	fwsgdi.fwsofsbx	= populat;
           						fwsgdi.fwsprtfa.zgpibit3 |= 0x20;
           					}
           					else
           					{
         					    fwsgdi.fwsofsbx	= 0;
           					}
         					fwsgdi.fwsofsby = 0;
         					break;
         				case 'D':
         					if(fwsgdi.fwsbndlf == 'U')
         					{
         					   	fwsgdi.fwsofsby	= populat;
           						fwsgdi.fwsprtfa.zgpibit3 |= 0x20;
           					}
           					else
           					{
				         		fwsgdi.fwsofsby	= 0;
           					}
         					fwsgdi.fwsofsbx = 0;
         					break;
         				case 'L':
         					fwsgdi.fwsofsbx	= populat;
         					fwsgdi.fwsofsby = 0;
         					break;
         				case 'U':
         					fwsgdi.fwsofsby	= populat;
         					fwsgdi.fwsofsbx = 0;
         					break;
					    }
					}
     			    if( ((CTLII)zadvptr).ctliipfm == "P " ||
         			 ((CTLII)zadvptr).ctliipfm == "PZ")
     			    {
     			    	// Extra print-origin shifts, converted the same way; portrait uses
     			    	// ctliipro[0..1] and landscape uses [2..3].
     			    	populat = (uint)(((CTLII)zadvptr).ctliipro[0] * 5 * (long)fwsgdi.fwsprdpi / 7200);
		    	        fwsgdi.fwsofstx += populat;
     			    	populat = (uint)(((CTLII)zadvptr).ctliipro[1] * 5 * (long)fwsgdi.fwsprdpi / 7200);
		    	        fwsgdi.fwsofsty += populat;
		    	    }
     			    else if( ((CTLII)zadvptr).ctliipfm == "L " ||
         				    ((CTLII)zadvptr).ctliipfm == "LZ")
     			    {
     			    	populat = (uint)(((CTLII)zadvptr).ctliipro[2] * 5 * (long)fwsgdi.fwsprdpi / 7200);
		    	        fwsgdi.fwsofstx += populat;
     			    	populat = (uint)(((CTLII)zadvptr).ctliipro[3] * 5 * (long)fwsgdi.fwsprdpi / 7200);
		    	        fwsgdi.fwsofsty += populat;
		    	    }
		            // fwsflag1 0x01 makes the text, overlay and page-break code add these offsets
		            // and remove the physical margins.
		            fwsgdi.fwsflag1 |= 0x01;
		    	} else {
				    // With width 9999 the front offsets and the use-offset flag are cleared, while
				    // fwsofsbx and fwsofsby keep their earlier values.
				    fwsgdi.fwsofstx = 0;
				    fwsgdi.fwsofsty = 0;
				    fwsgdi.fwsflag1 &= unchecked((byte)~0x01);
				}
     			}
     			/***** 設定したDEVMODEにオーバーレイを登録 *****/
				if ((fwsgdi.fwsprtfa.zgpibit1 & 0x08) != 0) {
				    // zgpibit1 0x08 selects driver registration: the overlay and scale are written
				    // into fwsindma before yputcntl merges it and creates the new DC.
				    zartnval = yhpfovlp(zaili, zafm1cma, fwsgdi.fwsindma, zadvptr);
				    if (zartnval != 0) {
				    	return zartnval;
				    }
				}

                /* 制御文に従いドキュメントを開始し直す */
                zartnval = yputcntl(zaili, zafm1cma, zadvptr, zadocnam);
				if (zartnval != 0) {
					return zartnval;
				}

				// Without driver registration, the overlay is loaded and drawn through the GDI
				// library instead.
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x08) == 0) {
	            	// A failure here becomes the method's result; fwsfovl is still updated before
	            	// the return.
	            	zartnval = yputfovl(zaili, zafm1cma, ((CTLICM)zadvptr).ctliifov, ZCOVLALL);
	            }
	            /* 変更後の地紋名を次の印刷ページにもち越す*/
				fwsgdi.fwsfovl = ((CTLICM)zadvptr).ctliifov;
            }
		    else if((zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset] == 0x53) &&
		    (zafm1cma.fm1record.Block[(zafm1cma.fm1record.Offset)+(1)] == 0x31))
		    	/* 制御文 S1 */
		    {
                // An S1 record only changes the overlay. No DEVMODE field is touched, so the
                // fwsindma built by the last I1 record is used again.
                zartnval = 0;
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x08) != 0) {
					    zartnval = yhpfovlp(zaili, zafm1cma, fwsgdi.fwsindma, zadvptr);
					    if( zartnval != 0 )
					    {
					    	return zartnval;
					    }
					}

                /* 制御文に従いドキュメントを開始し直す */
                zartnval = yputcntl(zaili, zafm1cma, zadvptr, zadocnam);
				if( zartnval != 0 ) {
					return zartnval;
				}

				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x08) == 0) {
	            	// Only the first overlay name of the S1 record is used.
	            	zartnval = yputfovl(zaili, zafm1cma, ((CTLIS)zadvptr).ctlisfov[0], ZCOVLALL);
	            }
	            /* 変更後の地紋名を次の印刷ページにもち越す*/
				fwsgdi.fwsfovl = ((CTLIS)zadvptr).ctlisfov[0];
            }
            return zartnval;
        }

        /*
         yputcntl() -- 制御文に従い印刷ドキュメントを開始し直す

          出力:      0    : 正常終了
                    99    : GDIエラー
	*/
        private static int yputcntl(ILI zaili, FMB1cm zafm1cma, object zaobjref, string zadocnam)
        {
            // Restarts the print job under new settings. It ends the open page, sets the overline
            // flag and saves where the next line should go, ends the document, deletes the DC,
            // merges fwsindma into fwsmydma, creates a new DC, reads dpi and margins again and
            // calls StartDoc. A page is started here only when the control record names an
            // overlay.
            int zartnval;           /* ﾒｿｯﾄﾞ値                  */
            int zrtnval;
            uint    i;
            uint    FCBLine;        /* FCBの指定行格納域        */
            uint    nlin;
            uint    MaxlpiIdx;
            byte[]  fcbadr;         /* FCBアドレス格納域        */
            byte[]  fwschla;
            DOCINFO    docInfo;     /* DOCINFO構造宣言	 	*/
            FWApswGDI fwsgdi;

            zartnval = 0;

            fwsgdi = (FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw;
		    /*------------------------------------------------------------------*/
		    /* 出力前にEndPageコールして最後の行を表示させる                     */
		    /*------------------------------------------------------------------*/
			if( (fwsgdi.fwsflag1 & 0x08) != 0 )
			{
				// The open page is flushed so its last line is output under the old settings.
				EndPage(fwsgdi.fwshdc);
				fwsgdi.fwsflag1 &= unchecked((byte)~0x08);	/*印刷開始済み状態解除		*/
			}

            // Page parity restarts with the new document.
            fwsgdi.fwsprtfa.zgpipcnt = 0;

				SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
				if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 )
					SetTextAlign(fwsgdi.fwshdc, TA_TOP);
				else
					SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);

		            // The position and the X and Y offsets restart at the binding offsets, as in
		            // the page-break methods.
		            fwsgdi.fwslinct = 1;	/* 開始行位置を先頭行からにする */
			    	fwsgdi.fwsxofst = 0;
			    	fwsgdi.fwsyofst = 0;
					fwsgdi.fwsxofst = fwsgdi.fwsxofst + fwsgdi.fwsofstx;
					fwsgdi.fwsyofst = fwsgdi.fwsyofst + fwsgdi.fwsofsty;
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x40) != 0) {
						if( (fwsgdi.fwsflag1 & 0x01) != 0) {
			           		fwsgdi.fwsxofst -= fwsgdi.fwsxline;
			           		fwsgdi.fwsyofst -= fwsgdi.fwsyline;
			           	}
                	} else if( (fwsgdi.fwsflag1 & 0x01) != 0) {
						if( (fwsgdi.fwsxofst > fwsgdi.fwsofstx) )
							fwsgdi.fwsxofst -= fwsgdi.fwsxline;
						if( (fwsgdi.fwsyofst > fwsgdi.fwsofsty) )
							fwsgdi.fwsyofst -= fwsgdi.fwsyline;
                	}
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0) {
            			if( ((fwsgdi.fwsflag1 & 0x08) != 0)
            			||  (((fwsgdi.fwsflag1 & 0x08) == 0) && ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0)) ) {
			        		if( (fwsgdi.fwsprtfa.zgpipcnt % 2) == 1 ) {
				        		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
			                      	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			                      	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
			                    }
	        				} else {
				        		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			                      	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			                      	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
			                    }
			        		}
						}
				    	else {
			        		if( ((fwsgdi.fwsprtfa.zgpipcnt + 1) % 2) == 1 )
							{
				        		if ( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
			                      	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			                      	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
			                    }
				        	}
							else
							{
				        		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			                      	fwsgdi.fwsxofst -= fwsgdi.fwsofsbx;
			                      	fwsgdi.fwsyofst -= fwsgdi.fwsofsby;
			                    }
			        		}
			    		}
					}

			// Overline: the next WRITE takes its position from the values saved below.
			fwsgdi.fwsprtfa.zgpibit1 |= 0x20;	/* ｵｰﾊﾞﾗｲﾝ印刷 */

			// Only the table path saves the channel 1 position for the overline.
			if( (fwsgdi.fwsprtfa.zgpibit1 & 0x40) != 0)
			{
				if( (fwsgdi.fwsflag1 & 0x20) != 0 )
				{
					fcbadr = fwsgdi.fwsfcda;
					fwschla  = fwsgdi.fwschnla;
				} else {
					fcbadr = fwsgdi.fwsfcb66;
					fwschla  = fwsgdi.fwschl14;
				}

				/* 先頭行(ﾁｬﾈﾙ1)の位置を退避 */
				for( FCBLine=1;FCBLine<=fwschla[0];FCBLine++ ) {
					if( fwschla[FCBLine] == 1 )
						break;
				}
				// zgpilcsv and zgpiyosv are read back by ywrotsqa when overlining.
				fwsgdi.fwsprtfa.zgpilcsv = FCBLine;
                if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 ) {
                    nlin = FCBLine - 1;
		            MaxlpiIdx = 0;
                } else {
                    nlin = FCBLine;
		            MaxlpiIdx = 1;
                }
				for( i=2;i<=FCBLine;i++ ) {
					if( fcbadr[1] != fcbadr[i] )
						break;
				}
				if( i>FCBLine ) {
					if( (fwsgdi.fwsflag1 & 0x40) != 0 ) {
						fwsgdi.fwsprtfa.zgpiyosv = nlin * 7200 / 8 * fwsgdi.fwsprdpi / 7200 - MaxlpiIdx;
	            	} else {
						fwsgdi.fwsprtfa.zgpiyosv = nlin * 7200 / fcbadr[1] * fwsgdi.fwsprdpi / 7200 - MaxlpiIdx;
					}
		    		if( (fwsgdi.fwsflag1 &  0x01) != 0) {
			    		fwsgdi.fwsprtfa.zgpiyosv += fwsgdi.fwsofsty;
			    		fwsgdi.fwsprtfa.zgpiyosv -= fwsgdi.fwsyline;
						if( (fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0) {
			            	if( ((fwsgdi.fwsflag1 & 0x08) != 0)
			            	||  (((fwsgdi.fwsflag1 & 0x08) == 0) && ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0)) ) {
						      	if( (fwsgdi.fwsprtfa.zgpipcnt % 2) == 1 ) {
						      		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 )
			                         	fwsgdi.fwsprtfa.zgpiyosv -= fwsgdi.fwsofsby;
						      	} else {
						      		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 )
			                         	fwsgdi.fwsprtfa.zgpiyosv -= fwsgdi.fwsofsby;
				                }
					      	} else {
						      	if( ((fwsgdi.fwsprtfa.zgpipcnt + 1) % 2) == 1 ) {
						      		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 )
			                         	fwsgdi.fwsprtfa.zgpiyosv -= fwsgdi.fwsofsby;
						      	} else {
						      		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 )
			                         	fwsgdi.fwsprtfa.zgpiyosv -= fwsgdi.fwsofsby;
				                }
					      	}
					 	}
					}
				}
                else if ( (fwsgdi.fwsflag1 & 0x40) != 0 ) {
                	for( i=1;i<=nlin;i++ ) {
                		fwsgdi.fwsprtfa.zgpiyosv += 900 * fwsgdi.fwsprdpi / 7200 - MaxlpiIdx;
                	}
				} else {
        			for( i=1;i<=nlin;i++ ) {
                		fwsgdi.fwsprtfa.zgpiyosv += (uint)(7200/fcbadr[i] * fwsgdi.fwsprdpi / 7200 - MaxlpiIdx);
            		}
	            }
            }

            // EndDoc runs only when an earlier StartDoc succeeded, which fwsflag2 0x20 records.
            if( (fwsgdi.fwsflag2 & 0x20) != 0 )
            {
                 zrtnval = EndDoc(fwsgdi.fwshdc); /* 文書印刷を終了 */
        		 if( zrtnval < 0 ) {
    				 ((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
    				 ((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "EndDoc";
            		 return ZCSYSTEM;
			     }
			     fwsgdi.fwsflag2         &= unchecked((byte)~0x20);
            }

	        /*
	         * DeviceContext終了
	         */
	        zrtnval = DeleteDC(fwsgdi.fwshdc);
	        // DeleteDC signals failure by returning 0, unlike the page calls, which return
	        // negative values.
	        if( zrtnval == 0 ) {
    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "DeleteDC";
            	return ZCSYSTEM;
	        }
	   		// Merges fwsindma into fwsmydma through the driver, which is then used for CreateDC.
	   		if (DocumentProperties(IntPtr.Zero,fwsgdi.fwsphndl,fwsgdi.fwsprtyp,fwsgdi.fwsmydma,fwsgdi.fwsindma,DM_IN_BUFFER | DM_OUT_BUFFER) < 0 ) {
    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "DocumentProperties";
                return ZCSYSTEM;
	   		}
			// The new DC replaces fwshdc. Every later GDI call uses it, and yputfovl passes it to
			// the overlay library as prthdc.
			fwsgdi.fwshdc = CreateDC("WINSPOOL", fwsgdi.fwsprtyp,
								  IntPtr.Zero,
								  fwsgdi.fwsmydma);
            if( fwsgdi.fwshdc == IntPtr.Zero ) {
    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "CreateDC";
            	return ZCSYSTEM;
            }
			SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
			if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 )
				SetTextAlign(fwsgdi.fwshdc, TA_TOP);
			else
				SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);
        	// Resolution and margins may differ under the new paper or scale, so they are read
        	// again.
        	fwsgdi.fwsprdpi = GetDeviceCaps(fwsgdi.fwshdc, LOGPIXELSY);
        	fwsgdi.fwspxdpi = GetDeviceCaps(fwsgdi.fwshdc, LOGPIXELSX);

        	/* 物理ﾏｰｼﾞﾝ計算 */
        	fwsgdi.fwsxline = GetDeviceCaps(fwsgdi.fwshdc, PHYSICALOFFSETX);
        	fwsgdi.fwsyline = GetDeviceCaps(fwsgdi.fwshdc, PHYSICALOFFSETY);

			docInfo = new DOCINFO();
			docInfo.cbSize		= 20;				/* 構造体のサイズを設定		*/
		// The document name comes from the I1 document code when one is given, then from the print
		// attributes, and otherwise the program ID.
		if((zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset] == 0x49) &&
			(zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset + 1] == 0x31) &&
			(((CTLICM)zaobjref).ctliim == '1') &&
			(((CTLII)zaobjref).ctliidoc != "    ")) {
		        	docInfo.lpszDocName = zadocnam;		/* 文書名指定あり			*/
		} else if( (fwsgdi.fwsprtfa.zgpibit1 & 0x10) != 0 ) {
		        	docInfo.lpszDocName = fwsgdi.fwsprtfa.zgpidocn;		/* 文書名指定あり				*/
		} else {
	    	    docInfo.lpszDocName	= ((FWApsw)zafm1cma.fm1fwa).fwapgmid;	/* 文書名指定なし				*/
		}

		zrtnval = StartDoc(fwsgdi.fwshdc, docInfo); /* 文書印刷を開始				*/
			if( zrtnval < 0 ) {
    			((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
    			((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "StartDoc";
            	return ZCSYSTEM;
			}
			fwsgdi.fwsflag2         |= 0x20;	/*StartDoc()状態となった		*/

			// A page is started at once only when the control record names an overlay, so the
			// overlay can be drawn before any text.
			if((fwsgdi.fwsflag1 & 0x08) == 0) {
		    	if(((zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset] == 0x49) &&
		    			(zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset + 1] == 0x31) &&
						((CTLICM)zaobjref).ctliifov != "    ") ||
						((zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset] == 0x53) &&
						(zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset + 1] == 0x31) &&
					 ((CTLIS)zaobjref).ctlisfov[0] != "    ")) {
					// A pending forced page is output as a blank page before the overlay page is
					// started.
					if ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0) {
						if( yadvpage(fwsgdi.fwshdc) == -1 ) {
                            ((FWApsw)zafm1cma.fm1fwa).fwsgdier = Marshal.GetLastWin32Error();
                            ((FWApsw)zafm1cma.fm1fwa).fwsgdiap = "yadvpage";
                            return ZCSYSTEM;
						}
						fwsgdi.fwsprtfa.zgpipcnt ++;		/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
						fwsgdi.fwsprtfa.zgpibit3	&= unchecked((byte)~0x80);
					}
					zrtnval = StartPage(fwsgdi.fwshdc);
					if (zrtnval < 0) {
    					((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
    					((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "StartPage";
						return ZCSYSTEM;
					}

					fwsgdi.fwsprtfa.zgpipcnt ++;		/*開始済みﾍﾟｰｼﾞｶｳﾝﾀﾌﾟﾗｽ	*/
					fwsgdi.fwsflag1 |= 0x08;			/*印刷開始済み状態とする	*/
					SetBkMode(fwsgdi.fwshdc, TRANSPARENT);
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x80) != 0 )
						SetTextAlign(fwsgdi.fwshdc, TA_TOP);
					else
						SetTextAlign(fwsgdi.fwshdc, TA_BOTTOM);
					if((fwsgdi.fwsflag1 & 0x04) != 0) {
						fwsgdi.fwsflag1 &= unchecked((byte)~0x04);
					}
		        }
		    }

            // Returns 0. The GDI failures above return ZCSYSTEM directly without calling yioerr,
            // and ywrotsqa reports any code of 96 or more.
            return zartnval;
        }

        /*
         yputfovl() -- OVL印刷関数

          入力:     ｵｰﾊﾞｰﾚｲ名

          出力:      0    : 正常終了
                    96-   : エラー
        */
        private static unsafe int yputfovl(ILI zaili, FMB1cm zafm1cma, string zafovlnm, ushort zaovlfnc)
        {
            // Makes sure the overlay library is loaded and its work areas exist, then builds the
            // overlay file path from FOVLDIR, FOVLTYPE, the overlay name and OVD_SUFFIX. It reads
            // the file into fwsprbk2 and draws it on the current DC through foprintgdi. Returns 0
            // or a runtime error code.
            int    zrtrnval;			  /* ﾒｿｯﾄﾞ戻り値格納域 */
            string fovlpath;              /* OVERLAY file PATH名 */
            string dllname;               /* 変換DLL名 */
            int        zfovlpl, zfovlps, zfovlpd;/* 作業用添字         */
            string fovlsfx;               /* OVERLAY種別 */
            string ovdsfx;                /* OVERLAY file SUFFIX */
            byte[] colorid;               /* 色識別子 */
            int    errinf;
            int    ws_result;
            // buf holds the node being built, buf2 its data buffer, and buf3 the previous node,
            // whose nextpara is filled in once the next node exists.
            IntPtr buf = IntPtr.Zero;
            IntPtr buf2 = IntPtr.Zero;
            IntPtr buf3 = IntPtr.Zero;
            FOPR_WORKPARA tmppara,tmppara2;

            FWApswGDI fwsgdi;

		    fwsgdi = (FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw;
		    ws_result = 0;
		    // fwsflag1 0x02 turns overlay output off entirely.
		    if( (fwsgdi.fwsflag1 & 0x02) != 0 )
        	{
         		return 0;
        	}

            zfovlps   = 0;
            zfovlpd   = 0;
            zfovlpl   = 0;
            zrtrnval  = 0;
            errinf    = 0;
			tmppara = new FOPR_WORKPARA();
			tmppara2 = new FOPR_WORKPARA();

            if( zaovlfnc != ZCOVLPR2)       /* 非印刷時以外は作業域を取得する */
            {
				// Work areas are set up once per file and kept in fwsovlpa for the life of the
				// printer handle.
				if( fwsgdi.fwsovlpa == null) {
					// 'G' selects GDI output; the page-break methods draw the overlay again only
					// when fwsprtsq is 'G'.
					fwsgdi.fwsprtsq = 'G';
					try {
		            	fwsgdi.fwsovlpa = new FOPR_PARABLK();
		            } catch (Exception e) {
                        zafm1cma.fm1excep = e;
		            	return ZCGETMAN;
		            }
			        dllname = ZCFMDLMN;
			        try {
			        	// foprintload can throw, for example when the library DLL cannot be found,
			        	// and that becomes code 102.
			        	zrtrnval = foprintload(dllname,fwsgdi.fwsprtsq,&errinf,fwsgdi.fwsovlpa);
			        } catch (Exception e) {
			        	zafm1cma.fm1excep = e;
			        	fwsgdi.fwsovlpa = null;
			        	return 102;
			        }
					if( zrtrnval != 0 ) {
						fwsgdi.fwsovlpa = null;
						return ZCSYSBUG;
					}

				    /* 作業域の数を求める */
				    zrtrnval = foprint_getwork1(FOP_SAVESEQ,fwsgdi.fwsovlpa);
				    if( zrtrnval < 0 ) {
				        return ZCGETMAN;
				    }

				    if( zrtrnval > 0) {
				        zfovlps = zrtrnval;
				        // fwsbflst keeps every data buffer pointer, indexed from 0, with zslstnum
				        // holding the count built so far.
				        fwsgdi.fwsbflst = new ZSWLT(zfovlps);
				        // Builds the linked list of FOPR_WORKPARA nodes, each with a 64 KB buffer;
				        // each node is marshalled with its buffer, and again once the next one is
				        // linked to it.
				        for (zfovlpl = 1;zfovlpl<=zfovlps;zfovlpl++) {
				            try {
				                buf = Marshal.AllocCoTaskMem(Marshal.SizeOf(tmppara));
                                Marshal.StructureToPtr(tmppara, buf, false);
				            } catch (Exception e) {
				                zafm1cma.fm1excep = e;
				        	    return ZCGETMAN;
				            }
				            if (zfovlpl == 1) {
                               fwsgdi.fwsseqpa = buf;
                            } else {
                               tmppara2.nextpara = buf;
                               // Once the next node exists, the previous node is marshalled again
                               // with nextpara set, which links the unmanaged chain.
                               Marshal.StructureToPtr(tmppara2, buf3, false);
                            }
                            try {
				                buf2 = Marshal.AllocHGlobal(ZC64KARA);
                            }  catch (Exception e) {
				                zafm1cma.fm1excep = e;
				        	    return ZCGETMAN;
				            }
                            fwsgdi.fwsbflst.zsprtsqa[zfovlpl-1] = buf2;
					        tmppara.pwork = buf2;
                            Marshal.StructureToPtr(tmppara, buf, false);
					        tmppara2 = tmppara;
					        buf3 = buf;
							fwsgdi.fwsbflst.zslstnum = (UInt32)zfovlpl;
				        }
					}

				    // The work-1 list is built the same way but is headed by fwsovlpa.pwork1
				    // instead of fwsseqpa.
				    zrtrnval = foprint_getwork1(FOP_WORK1,fwsgdi.fwsovlpa);
					if( zrtrnval < 0 ) {
					    return ZCGETMAN;
					}
					if( zrtrnval > 0 ) {
					    zfovlps = zrtrnval;
                        for (zfovlpl = 1; zfovlpl <= zfovlps; zfovlpl++) {
						    tmppara = new FOPR_WORKPARA();
                            try {
                                buf = Marshal.AllocCoTaskMem(Marshal.SizeOf(tmppara));
                            } catch (Exception e) {
                                zafm1cma.fm1excep = e;
                                return ZCGETMAN;
                            }
                            if (zfovlpl == 1) {
                                fwsgdi.fwsovlpa.pwork1 = buf;
                            } else {
                               tmppara2.nextpara = buf;
                               Marshal.StructureToPtr(tmppara2, buf3, false);
                            }
                            try {
						        buf2 = Marshal.AllocHGlobal(ZC64KARA);
                            }  catch (Exception e) {
                                zafm1cma.fm1excep = e;
                                return ZCGETMAN;
                            }
					        tmppara.pwork = buf2;
                            Marshal.StructureToPtr(tmppara, buf, false);
					        tmppara2 = tmppara;
					        buf3 = buf;
					    }
                    }

				    // The work-2 list uses 4 KB buffers and is headed by pwork2.
				    zrtrnval = foprint_getwork2(fwsgdi.fwsovlpa);
					if( zrtrnval < 0 ) {
					    return ZCGETMAN;
					}
					if (zrtrnval > 0) {
						/* 固定実行領域 */
						zfovlps = zrtrnval;
                        for (zfovlpl = 1; zfovlpl <= zfovlps; zfovlpl++) {
						    tmppara = new FOPR_WORKPARA();
                            try {
                                buf = Marshal.AllocCoTaskMem(Marshal.SizeOf(tmppara));
                            } catch (Exception e) {
                                zafm1cma.fm1excep = e;
                                return ZCGETMAN;
                            }
                            if (zfovlpl == 1) {
                                fwsgdi.fwsovlpa.pwork2 = buf;
                            } else {
                               tmppara2.nextpara = buf;
                               Marshal.StructureToPtr(tmppara2, buf3, false);
                            }
                            try {
						        buf2 = Marshal.AllocHGlobal(ZC4KAREA);
                            } catch (Exception e) {
                                zafm1cma.fm1excep = e;
                                return ZCGETMAN;
                            }
					        tmppara.pwork = buf2;
                            Marshal.StructureToPtr(tmppara, buf, false);
					        tmppara2 = tmppara;
					        buf3 = buf;
					    }
					}
				}

                /***** OVERLAY名の決定 *****/
                if(zafovlnm == "    ") {
                	// A blank name falls back to the overlay named in the print attributes; with
                	// neither, there is nothing to draw.
                	if( fwsgdi.fwsprtfa.zgpiovln != null) {
		            	zafovlnm = fwsgdi.fwsprtfa.zgpiovln;
					} else {
						/* OVERLAY名がなければ終了 */
		            	return 0;
					}
			    }

				fovlpath = null;
			    // The path is built as FOVLDIR + type prefix + overlay name + suffix; printer
			    // profile entries take precedence over environment variables. A directory ending
			    // in ':' is a drive letter and gets no backslash.
			    zfovlps = COBOLEnvironment.JMP1GPPS (zaili.ILIRCBA.RCBWPCBA, "PrintInformation", "FOVLDIR", out fovlpath, fwsgdi.fwsprtif, 3);
             	if( zfovlps>0 && (fovlpath[zfovlps-1] != ':') ) {
			        fovlpath += "\\";
			        zfovlps++;
			    }
			    if( zfovlps <= 0 ) { /*「FOVLDIR」が無かったら環境変数を読む*/
			        fovlpath = null;
					fovlpath = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, "FOVLDIR", 0);
					if( fovlpath != null && fovlpath[fovlpath.Length -1] != ':' ) {
		                fovlpath += "\\";
		                zfovlps = fovlpath.Length + 1;
			        }
			        if( fovlpath == null ) {
			        	zfovlps = 0;
			        }
			    }
			    // For example, a FOVLDIR of X:\OVL, no FOVLTYPE and no OVD_SUFFIX give
			    // X:\OVL\KOL5ABCD.OVD for the overlay ABCD.
			    zfovlpl = COBOLEnvironment.JMP1GPPS (zaili.ILIRCBA.RCBWPCBA, "PrintInformation", "FOVLTYPE", out fovlsfx, fwsgdi.fwsprtif, 3);
			    if( zfovlpl <= 0 ) { /*「FOVLTYPE」が無かったら環境変数を読む*/
					fovlsfx = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, "FOVLTYPE", 0);
					// With no FOVLTYPE the prefix defaults to "KOL5"; the value NONE, in any case,
					// means no prefix.
					if( fovlsfx == null ) {
			            fovlpath += "KOL5";
						zfovlpd = zfovlps + 4;
					} else {
			            // NONE is matched without regard to case and only as exactly four letters,
			            // so none or None drops the prefix while NONE1 is used as the prefix.
			            if( fovlsfx.Length == 4 && ((fovlsfx[0] == 'N' || fovlsfx[0] == 'n')
			            			&& (fovlsfx[1] == 'O' || fovlsfx[1] == 'o')
			            			&& (fovlsfx[2] == 'N' || fovlsfx[2] == 'n')
			            			&& (fovlsfx[3] == 'E' || fovlsfx[3] == 'e')) ) {
				            zfovlpd = zfovlps;
	            		} else {
			                fovlpath += fovlsfx;
			                zfovlpd = zfovlps + fovlsfx.Length;
	            		}
	            	}
				} else {
			        if( zfovlpl == 4 && ((fovlsfx[0] == 'N' || fovlsfx[0] == 'n')
			            			&& (fovlsfx[1] == 'O' || fovlsfx[1] == 'o')
			            			&& (fovlsfx[2] == 'N' || fovlsfx[2] == 'n')
			            			&& (fovlsfx[3] == 'E' || fovlsfx[3] == 'e')) ) {
				            zfovlpd = zfovlps;
			        } else {
			            fovlpath += fovlsfx;
			            zfovlpd = zfovlps + zfovlpl;
			        }
			    }
				/* +地紋名 */
			    if( zafovlnm != null ) {
			        fovlpath += zafovlnm;
			        zfovlpd += zafovlnm.Length;
			    }
				ovdsfx = null;
				zfovlpl = COBOLEnvironment.JMP1GPPS (zaili.ILIRCBA.RCBWPCBA, "PrintInformation", "OVD_SUFFIX", out ovdsfx, fwsgdi.fwsprtif, 3);
			    if( zfovlpl <= 0 ) {
					ovdsfx = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, "OVD_SUFFIX", 0);
					// Default suffix ".OVD"; NONE leaves only a trailing dot here.
					if( ovdsfx == null ) { /* OVD_SUFFIXがなかったら、.OVD */
				        ovdsfx = ".OVD";
				    } else {
				        if( ovdsfx.Length == 4 && ((ovdsfx[0] == 'N' || ovdsfx[0] == 'n')
				        				&& (ovdsfx[1] == 'O' || ovdsfx[1] == 'o')
				        				&& (ovdsfx[2] == 'N' || ovdsfx[2] == 'n')
				        				 && (ovdsfx[3] == 'E' || ovdsfx[3] == 'e')) ) {
					        ovdsfx = ".";
		            	} else {
				            ovdsfx = "." + ovdsfx;
		        	    }
		            }
		        } else {
			        if( zfovlpl == 4 && ((ovdsfx[0] == 'N' || ovdsfx[0] == 'n')
			        				&& (ovdsfx[1] == 'O' || ovdsfx[1] == 'o')
			        				&& (ovdsfx[2] == 'N' || ovdsfx[2] == 'n')
			        				 && (ovdsfx[3] == 'E' || ovdsfx[3] == 'e')) ) {
				        ovdsfx = ".";
			        } else {
				        ovdsfx = "." + ovdsfx;
		            }
				}
			    fovlpath += ovdsfx;

	            /*---------------------------*/
		        /* OVERLAY情報獲得           */
		        /*---------------------------*/
				if ( fwsgdi.fwsprbk2.d33buffer != IntPtr.Zero ) {	/*　以前よりセットされていたら解放 */
    				// The buffer from the previous overlay is freed before a new one is read, so
    				// only one file buffer is held at a time.
    				Marshal.FreeHGlobal(fwsgdi.fwsprbk2.d33buffer);
    				fwsgdi.fwsprbk2.d33buffer = IntPtr.Zero;
				}
				/* ファイルサイズの獲得 */
        		zrtrnval = fogetreadsize(fovlpath, &ws_result, fwsgdi.fwsovlpa);
        		if( zrtrnval < 0) {
        		    zrtrnval = ZCDDMISS;
        		    return zrtrnval;
        		}

				// The buffer is exactly the size that fogetreadsize reported. d33size and fname
				// tell foreadd33 where to read into and which file to read.
				fwsgdi.fwsprbk2.d33buffer =  Marshal.AllocHGlobal(ws_result);
				if(fwsgdi.fwsprbk2.d33buffer == IntPtr.Zero) {
        		    zrtrnval = ZCGETMAN;
        		    return zrtrnval;
        		}
                fwsgdi.fwsprbk2.d33size = (uint)ws_result;
                fwsgdi.fwsprbk2.fname = fovlpath;
				// foreadd33 is called with kind 3 here, and ovdkind is tested after the read.
				zrtrnval = foreadd33(3,fwsgdi.fwsovlpa,fwsgdi.fwsprbk2);
				if (zrtrnval < 0) {
        		    zrtrnval = ZCDDMISS;
        		    return zrtrnval;
        		}

        		/* 色識別子付きのOVERLAY */
        		if( fwsgdi.fwsprbk2.ovdkind == 2) {
        			// For ovdkind 2, fogetid fills an 8-byte identifier. It is decoded with the
        			// runtime's default encoding, placed into the path before the suffix, and the
        			// renamed file is read with kind 1.
        			colorid = new byte[8];
        			fixed (byte* pcolor = colorid) {
        	        	zrtrnval = fogetid((byte)1,pcolor,fwsgdi.fwsovlpa,fwsgdi.fwsprbk2);
        	        }
        		    if( zrtrnval < 0) {
        		        zrtrnval = ZCDDMISS;
        		        return zrtrnval;
        		    }
        		    fovlpath = fovlpath.Substring(0, zfovlps - 1) + Pelvitia.COBOL.Runtime.Environment.Encoding.Default.GetString(colorid);
        		    fovlpath += ovdsfx;
        		    fwsgdi.fwsprbk2.fname = fovlpath;
					zrtrnval = foreadd33(1,fwsgdi.fwsovlpa,fwsgdi.fwsprbk2);
					if (zrtrnval < 0)
					{
						zrtrnval = ZCDDMISS;
						return zrtrnval;
					}
			    }
	        	// Function code 0 loads the file without drawing it.
	        	if( zaovlfnc == 0) {
	        		return 0;
				}
        	}

			if( zafovlnm == "    ") {
				return 0;
			}

		    if( fwsgdi.fwsprtsq == 'G')		/* GDI		*/
		    {
				// The library draws on the DC current at this moment, which yputcntl may have
				// replaced since the last call.
				fwsgdi.fwsovlpa.prthdc = fwsgdi.fwshdc;
				// zgpibit2 3 follows the DEVMODE color setting; 0 leaves color unspecified, 1
				// selects color, 2 selects mono.
				if ( fwsgdi.fwsprtfa.zgpibit2 == 0x3){
					if( ((fwsgdi.fwsdvdma.dmFields & DM_COLOR) != 0) &&
					(fwsgdi.fwsdvdma.dmColor == DMCOLOR_COLOR) ) {
					    fwsgdi.fwsovlpa.colormode	= (int)0X0001;	/*ｶﾗｰ*/
					} else {
					    fwsgdi.fwsovlpa.colormode	= (int)0X0002;	/*ﾓﾉｸﾛ*/
					}
				} else if ( fwsgdi.fwsprtfa.zgpibit2 == 0){				/*ｶﾗｰ／ﾓﾉｸﾛ未指定*/
				    fwsgdi.fwsovlpa.colormode	= (int)0X0000;
				} else if ( fwsgdi.fwsprtfa.zgpibit2 == 0x1){			/*ｶﾗｰ*/
				    fwsgdi.fwsovlpa.colormode	= (int)0X0001;	/*ｶﾗｰ*/
				}else if ( fwsgdi.fwsprtfa.zgpibit2 == 0x2){		/*ﾓﾉｸﾛ*/
				    fwsgdi.fwsovlpa.colormode	= (int)0X0002;	/*ﾓﾉｸﾛ*/
				}
				// zgpibit4 0x80 selects quality line drawing and 0x40 transparent hatching; the
				// values match FOP_QUALITY and FOP_TRANSPARENTHATCH.
				if( (fwsgdi.fwsprtfa.zgpibit4 & 0x80) != 0) {
					fwsgdi.fwsovlpa.lineQuality = 0X0001;							/* ドラフト:0  品質:1 */
				} else {
					fwsgdi.fwsovlpa.lineQuality = 0X0000;
				}
				if( (fwsgdi.fwsprtfa.zgpibit4 & 0x40) != 0) {
					fwsgdi.fwsovlpa.transparent = 0X0002;
				} else {
					fwsgdi.fwsovlpa.transparent = 0X0000;
				}
				// Overlay origin follows the binding offsets only when zgpibit4 0x20 is set; the
				// same parity rule applies as for text.
				if( (fwsgdi.fwsprtfa.zgpibit4 & 0x20) != 0) {
				if( (fwsgdi.fwsflag1 & 0x01) != 0 ) {	/** use offset **/
					// Same origin as the text: the binding offset minus the physical margin, for
					// example 300 − 50 = 250 dots.
					fwsgdi.fwsovlpa.x = (short)(fwsgdi.fwsofstx - fwsgdi.fwsxline);
					fwsgdi.fwsovlpa.y = (short)(fwsgdi.fwsofsty - fwsgdi.fwsyline);
					if( (fwsgdi.fwsprtfa.zgpibit1 & 0x01) != 0) {
            			if( ((fwsgdi.fwsflag1 & 0x08) != 0)
            			||  (((fwsgdi.fwsflag1 & 0x08) == 0) && ((fwsgdi.fwsprtfa.zgpibit3 & 0x80) != 0)) ) {
				        	if( (fwsgdi.fwsprtfa.zgpipcnt % 2) == 1 ) {
				        		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
					            	fwsgdi.fwsovlpa.x -= (short)fwsgdi.fwsofsbx;
					            	fwsgdi.fwsovlpa.y -= (short)fwsgdi.fwsofsby;
					            }
	        				} else {
				        		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
					            	fwsgdi.fwsovlpa.x -= (short)fwsgdi.fwsofsbx;
					            	fwsgdi.fwsovlpa.y -= (short)fwsgdi.fwsofsby;
				            	}
			        		}
						}
						else
						{
			        		if( ((fwsgdi.fwsprtfa.zgpipcnt + 1) % 2) == 1 ) {
				        		if ( (fwsgdi.fwsprtfa.zgpibit3 & 0x40) != 0 ) {
					            	fwsgdi.fwsovlpa.x -= (short)fwsgdi.fwsofsbx;
					            	fwsgdi.fwsovlpa.y -= (short)fwsgdi.fwsofsby;
		               			}
	    					} else {
				        		if( (fwsgdi.fwsprtfa.zgpibit3 & 0x20) != 0 ) {
			                      	fwsgdi.fwsovlpa.x -= (short)fwsgdi.fwsofsbx;
			                      	fwsgdi.fwsovlpa.y -= (short)fwsgdi.fwsofsby;
				           		}
			        		}
			    		}
					}
				} else {
					fwsgdi.fwsovlpa.x = 0;
					fwsgdi.fwsovlpa.y = 0;
				}
				} else {
					fwsgdi.fwsovlpa.x = 0;
					fwsgdi.fwsovlpa.y = 0;
				}

				// A negative result is reported as ZCSYSTEM, with foprintgdi recorded as the
				// failing call.
				if( (zrtrnval = foprintgdi(fwsgdi.fwsovlpa,fwsgdi.fwsprbk2)) < 0) {
    				((FWApsw)zafm1cma.fm1fwa).fwsgdier 	= Marshal.GetLastWin32Error();
    				((FWApsw)zafm1cma.fm1fwa).fwsgdiap 	= "foprintgdi";
            		return ZCSYSTEM;
				}
			}
		    // fwsflag1 0x04 records that an overlay was drawn; yputcntl clears it on its next
		    // page.
		    fwsgdi.fwsflag1 |= 0x04;	/*実行済み*/

		    return 0;
        }

        /*
         yhpfovlp() -- ドライバへのOVL印刷用ﾌﾟﾛﾊﾟﾃｨの設定

          出力:      0    : 正常終了
                    97    : 登録失敗
        */
        private static unsafe int yhpfovlp(ILI zaili, FMB1cm zafm1cma, DEVMODE zadevmod, object zactlobj)
        {
            // Registers or clears an overlay and a print scale inside the given DEVMODE through
            // the overlay library, so the driver draws them. The overlay name, scale code and
            // binding offsets come from the I1 or S1 record. Returns 0 or ZCDDMISS.
            int    zrtrnval;            /* ﾒｿｯﾄﾞ戻り値格納域 */
            string fovlpath, fovlpath_atw;     /* OVERLAY PATH名 */
            int        zfovlpl, zfovlps;/* 作業用添字         */
            int   zxoset;          /* 拡大縮小指定       */
            string zaovlynm;      /* 地紋印刷名 */
            bool   zaweresult;   /* ﾒｿｯﾄﾞ結果 */
            OVL_OFFSET_INFO zaovloffs;
            FWApswGDI fwsgdi;

            int          errinf;

            zxoset = 0;
            zfovlps = 0;
            zfovlpl = 0;
            zaovlynm = null;
            zaweresult = false;
            zaovloffs = new OVL_OFFSET_INFO();
            zrtrnval = 0;
            errinf = 0;
		    fwsgdi = (FWApswGDI)((FWApsw)zafm1cma.fm1fwa).fwsfwapsw;

			if( zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset] == 0x49 &&
			    zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset+1] == 0x31  ) {
				// ctliim '0' takes only the overlay name, with no scale and no offsets.
				if( ((CTLICM)zactlobj).ctliim == '0' ) {
					zaovlynm = ((CTLICM)zactlobj).ctliifov;
					zxoset = 0;
					zaovloffs.dwBOffsetX = 0;
					zaovloffs.dwBOffsetY = 0;
				} else {
					zaovlynm = ((CTLICM)zactlobj).ctliifov;
					if( ((CTLII)zactlobj).ctliipfm == "P " ||
					 ((CTLII)zactlobj).ctliipfm == "L " ) {
						// Scale codes: 6 = 100 percent (clears scaling), 4 = 80 percent, 1 = LP.
						zxoset = 6;
					}
					else if( ((CTLII)zactlobj).ctliipfm == "PZ" ||
					 ((CTLII)zactlobj).ctliipfm == "LZ" )
					{
						zxoset = 4;
					}
					else if( ((CTLII)zactlobj).ctliipfm == "LP" ) {
						zxoset = 1;
					} else {
						// Any other form value leaves the scale untouched (code 0).
						zxoset = 0;
					}
					// Offsets are passed only for duplex records that have a binding width, and
					// they come from the print-origin shift fields.
					if( (((CTLII)zactlobj).ctliisid == 'B' ||
					    ((CTLII)zactlobj).ctliisid == 'H' ||
					    ((CTLII)zactlobj).ctliisid == 'V') &&
					    ((CTLII)zactlobj).ctliiwid != 9999 )
					{
						if( ((CTLII)zactlobj).ctliipfm == "P " ||
						 ((CTLII)zactlobj).ctliipfm == "PZ") {
							zaovloffs.dwBOffsetX = ((CTLII)zactlobj).ctliipro[0];
							zaovloffs.dwBOffsetY = ((CTLII)zactlobj).ctliipro[1];
						}
						else {
							zaovloffs.dwBOffsetX = ((CTLII)zactlobj).ctliipro[2];
							zaovloffs.dwBOffsetY = ((CTLII)zactlobj).ctliipro[3];
						}

						// Record offsets are in 1/1440-inch units; ×5 converts them to 1/7200 inch
						// for the driver.
						zaovloffs.dwBOffsetX = zaovloffs.dwBOffsetX * 5;
						// For example, 1440 (one inch) becomes 7200.
						zaovloffs.dwBOffsetY = zaovloffs.dwBOffsetY * 5;
					} else {
						zaovloffs.dwBOffsetX = 0;
						zaovloffs.dwBOffsetY = 0;
					}
			    }
			} else if( zafm1cma.fm1record.Block[zafm1cma.fm1record.Offset] == 0x53 &&
					   zafm1cma.fm1record.Block[(zafm1cma.fm1record.Offset)+(1)] == 0x31 ) {
				zaovlynm = ((CTLIS)zactlobj).ctlisfov[0];
				zxoset = 0;
				zaovloffs.dwBOffsetX = 0;
				zaovloffs.dwBOffsetY = 0;
			}

			/* オーバーレイ名がなければドライバのプロパティから取得する */
			if( zaovlynm == "    " && fwsgdi.fwsprtfa.zgpiovln != null) {
				zaovlynm = fwsgdi.fwsprtfa.zgpiovln;
			}

			// Unlike yputfovl, no file is read here; only the built path is handed to the driver.
			if( zaovlynm != "    ") {
				/* 登録*/
				fovlpath = null;
			    zfovlps = COBOLEnvironment.JMP1GPPS (zaili.ILIRCBA.RCBWPCBA, "PrintInformation", "FOVLDIR", out fovlpath, fwsgdi.fwsprtif, 3);
             	if( zfovlps>0 && (fovlpath[zfovlps-1] != ':') ) {
			        fovlpath += "\\";
			        zfovlps++;
			    }
			    if( zfovlps <= 0 ) { /*「FOVLDIR」が無かったら環境変数を読む*/
			        fovlpath = null;
					fovlpath = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, "FOVLDIR", 0);
					if( fovlpath != null ) {
			            zfovlps = fovlpath.Length;
			            if( fovlpath[zfovlps -1] != ':' ) {
			                fovlpath += "\\";
			                zfovlps++;
						}
					} else {
			            zfovlps = 0;
			        }
			    }

				fovlpath_atw = null;
			    zfovlpl = COBOLEnvironment.JMP1GPPS (zaili.ILIRCBA.RCBWPCBA, "PrintInformation", "FOVLTYPE", out fovlpath_atw, fwsgdi.fwsprtif, 3);
			    if( zfovlpl <= 0 ) { /*「FOVLTYPE」が無かったら環境変数を読む*/
			        fovlpath_atw = null;
					fovlpath_atw = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, "FOVLTYPE", 0);
					if( fovlpath_atw == null ) {
			            fovlpath += "KOL5";
					} else {
			            if( !(fovlpath_atw.Length == 4 && ((fovlpath_atw[0] == 'N' || fovlpath_atw[0] == 'n')
			            			&& (fovlpath_atw[1] == 'O' || fovlpath_atw[1] == 'o')
			            			&& (fovlpath_atw[2] == 'N' || fovlpath_atw[2] == 'n')
			            			&& (fovlpath_atw[3] == 'E' || fovlpath_atw[3] == 'e'))) ) {
			                fovlpath += fovlpath_atw;
			            }
			        }
			    } else {
			        if( !(zfovlpl == 4 && ((fovlpath_atw[0] == 'N' || fovlpath_atw[0] == 'n')
			            			&& (fovlpath_atw[1] == 'O' || fovlpath_atw[1] == 'o')
			            			&& (fovlpath_atw[2] == 'N' || fovlpath_atw[2] == 'n')
			            			&& (fovlpath_atw[3] == 'E' || fovlpath_atw[3] == 'e'))) ) {
			            fovlpath += fovlpath_atw;
			        }
			    }
				fovlpath += zaovlynm;

				fovlpath_atw = null;
				zfovlpl = COBOLEnvironment.JMP1GPPS (zaili.ILIRCBA.RCBWPCBA, "PrintInformation", "OVD_SUFFIX", out fovlpath_atw, fwsgdi.fwsprtif, 3);
			    if( zfovlpl <= 0 ) {
					fovlpath_atw = COBOLEnvironment.JMP1GENV (zaili.ILIRCBA.RCBWPCBA, "OVD_SUFFIX", 0);
					if( fovlpath_atw == null ) { /* OVD_SUFFIXがなかったら、.OVD */
				        fovlpath_atw = ".OVD";
				    } else {
				        if( fovlpath_atw.Length == 4 && ((fovlpath_atw[0] == 'N' || fovlpath_atw[0] == 'n')
				        				&& (fovlpath_atw[1] == 'O' || fovlpath_atw[1] == 'o')
				        				&& (fovlpath_atw[2] == 'N' || fovlpath_atw[2] == 'n')
				        				 && (fovlpath_atw[3] == 'E' || fovlpath_atw[3] == 'e')) ) {
					        // Unlike yputfovl, NONE here gives no suffix at all.
					        fovlpath_atw = "";
		            	} else {
				            fovlpath_atw = "." + fovlpath_atw;
		        	    }
		            }
		        } else {
			        if( zfovlpl == 4 && ((fovlpath_atw[0] == 'N' || fovlpath_atw[0] == 'n')
			        				&& (fovlpath_atw[1] == 'O' || fovlpath_atw[1] == 'o')
			        				&& (fovlpath_atw[2] == 'N' || fovlpath_atw[2] == 'n')
			        				 && (fovlpath_atw[3] == 'E' || fovlpath_atw[3] == 'e')) ) {
				        fovlpath_atw = "";
			        } else {
				        fovlpath_atw = "." + fovlpath_atw;
		            }
				}
			    fovlpath += fovlpath_atw;

				/* 登録実行 */
				zaweresult = Pr_SetOverlay(fwsgdi.fwsprtyp, fovlpath, ref zaovloffs, zadevmod, &errinf);
				if( zaweresult == false ) {
					zrtrnval = ZCDDMISS;
                    return zrtrnval;
				}
				// zgpibit1 0x04 records the registration, so that a later record with no overlay
				// name clears it.
				fwsgdi.fwsprtfa.zgpibit1 |= 0x04;	/* OVL登録済み */

			} else if( (fwsgdi.fwsprtfa.zgpibit1 & 0x04) != 0) {
				/* 登録されているオーバーレイ印刷を解除 */
					zaweresult = Pr_ClearOverlay(fwsgdi.fwsprtyp, zadevmod, &errinf);
					if( zaweresult == false ) {
						zrtrnval = ZCDDMISS;
                    	return zrtrnval;
					}
					fwsgdi.fwsprtfa.zgpibit1 &= unchecked((byte)~0x04);		/* OVL登録フラグ落とし */
			}

			// Scale 6 clears any registered scale, 4 and 1 register one, and 0 leaves the DEVMODE
			// scale as it is.
			if( zxoset != 0 ) {
				if( zxoset == 6 ) {
					/* 解除 */
					zaweresult = Pr_ClearScale(fwsgdi.fwsprtyp, zadevmod, &errinf);
					fwsgdi.fwsprtfa.zgpibit1 &= unchecked((byte)~0x02);		/* SCALE登録フラグ落とし */
				} else {
					zaweresult = Pr_SetScale(fwsgdi.fwsprtyp, zxoset, zadevmod, &errinf);
					fwsgdi.fwsprtfa.zgpibit1 |= 0x02;	/* SCALE登録済み */
				}
				if( zaweresult == false ) {
					zrtrnval = ZCDDMISS;
                	return zrtrnval;
				}
			}

	    	return zrtrnval;
        }

        /*
         yioerr() -- エラー処理

         入力: zartnval  復帰コード

         出力:      -1
        */
        private static int yioerr(ILI zaili, FMB1cm zafm1cma, int zartnval)
        {
		    // Turns a runtime code into an I/O error. Negative codes get a generic physical-error
		    // message, known codes get their own message or status, and every path ends with -1,
		    // raising JMP5IOER with 0x100 on the way. Code 12 also sets the status bit that makes
		    // later WRITEs fail.
		    int zartnho;            /*  96:FCBﾌｧｲﾙ未定義
				                97:OVLﾌｧｲﾙ不正
				                98:ﾒﾓﾘ獲得不可
				                99:GDIｴﾗｰ
		                      */

		    zartnho = zartnval;

            if (zartnho < 0) {
        	    FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "PHYSICAL I/O ERROR AT TEXT FILE");
        	    FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);
        	    return -1;
            }

		    switch( zartnho ) {
		    case ZCGETMAN:
        	    FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "NOSTORAGE FOR MEMORY SPACE");
        	    break;
		    case ZCDUPLFT:
        	    FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "INVALID FCB");
        	    break;
		    case ZCDDMISS:
        	    FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "INVALID FOVL");
        	    break;
		    case 12:
        	    FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "NO SPACE AT TEXT FILE");
                ((FWApsw)zafm1cma.fm1fwa).fwasttus |= 0x40;
        	    break;
            case 24:
        	    // Code 24, from a spooler abort, ends the program with abend code 0.
        	    Abend.JMP1ABND (zaili.ILILIAA.LIAPCBA, 0, (string)null);
                break;
            case ZCSYSBUG:
        	    FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "I/O ERROR LOAD");
                break;
            case 101:
        	    FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "CONVERT I-O ERROR");
                break;
            case 102:
        	    FileCommon.IOerror (zaili.ILIRCBA, zafm1cma, "SPECIFIED FUNCTION IS NOT SUPPORT AT I-O");
                break;
		    case ZCSYSTEM:
                // ZCSYSTEM sets fm1intfs to 4 and status bit 0x01, and shows the Win32 error in
                // hex with the failing API; for example, a last error of 1800 appears as
                // FDBK=708(StartDoc).
                zafm1cma.fm1intfs = 4;
                zafm1cma.fm1sttu1 |= 0x01;
                zafm1cma.fm1insch = "FDBK="+ ((FWApsw)zafm1cma.fm1fwa).fwsgdier.ToString("x") + "(" + ((FWApsw)zafm1cma.fm1fwa).fwsgdiap + ")";
                break;
		    default:
        	    // Any other code gets the fixed text FDBK=101.
        	    zafm1cma.fm1insch = "FDBK=101";
                zafm1cma.fm1intfs = 4;
                zafm1cma.fm1sttu1 |= 0x01;
                break;
            }
            FileCommon.JMP5IOER (zaili, 0x100, zafm1cma);

            return -1;
	    }


        /// <summary>
        /// Emits a blank page to satisfy a forced duplex side. Returns -1 if either call fails.
        /// </summary>
        private static int yadvpage(IntPtr zahdc)
        {

	        // Nothing is drawn between the two calls, so that side of the sheet stays empty.
	        // Callers read GetLastWin32Error afterwards, which reflects whichever call failed.
	        if( StartPage(zahdc) < 0 ) {
		        return -1;
	        }
	        if( EndPage(zahdc) < 0 ) {
		        return -1;
	        }
            return 0;
        }
    }
}
