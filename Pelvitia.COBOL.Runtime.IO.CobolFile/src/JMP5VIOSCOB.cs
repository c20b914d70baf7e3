using System;
using System.Runtime.InteropServices;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileSystem
{
    /// <summary>
    /// The default record file driver, used for every file assigned without a file system
    /// suffix. RecordFileCommon loads it from this assembly and keeps one object per PCB. It
    /// turns the ACBX and RPLX requests of the record classes into file manager messages, built
    /// and scanned through MiddleFrame; one file manager session serves all files of the driver.
    /// The record travels in the unmanaged buffer rxcrecad of the RPLX; the driver copies it
    /// from and to the record area, except for line sequential files, whose class does that.
    /// </summary>
    public sealed class JMP5VIOSCOB : JMP5VIOSC, IComFileDriver
    {
        /// <summary>
        /// ACBX attributes and the organisation codes they stand for.
        /// </summary>
        private static readonly string[] ZCTATRIB = { "ESDS", "RRDS", "KSDS", "TEXT" };
        private static readonly byte[] ZCTATRIBi = { ACBX.ZCOESDS, ACBX.ZCORRDS, ACBX.ZCOKSDS, ACBX.ZCOTEXT };

        /// <summary>
        /// event_CLS, passed by the VWA finalizer to close the session.
        /// </summary>
        private const int ZCCLSENV = 0xff;

        /// <summary>
        /// ACBX macrf bits of the access mode.
        /// </summary>
        private const uint ZCMACSEQ = 0x10000000;
        private const uint ZCMACDIR = 0x04000000;

        /// <summary>
        /// Wait for the file manager mutex without a time limit; 258 reports a time-out.
        /// </summary>
        private const int ZCMUWAIT = -1;
        private const int ZCMUTOUT = 258;

        /// <summary>
        /// Codes for an exchange with the file manager that failed: the mutex timed out or failed,
        /// no session, or a message that did not fit. Open and close use their own codes.
        /// </summary>
        private const int ZCEROCSY = 32553;
        private const int ZCEROCTO = 32552;
        private const int ZCERIOSY = 32545;
        private const int ZCERIOTO = 32544;
        /// <summary>
        /// An open or close that failed on an operating system error.
        /// </summary>
        private const int ZCEROCPE = 32546;

        /// <summary>
        /// The work area of the session: request buffer and session handle.
        /// </summary>
        private readonly VWA zavwa = new VWA();

        /// <summary>
        /// One request to the file manager: its function code and parameters, and what the
        /// response brought back.
        /// </summary>
        private sealed class FMREQ
        {
            internal readonly uint fmfunc;
            internal int[] fmntyp = new int[12];
            internal uint[] fmnval = new uint[12];
            internal int fmncnt;
            internal int[] fmstyp = new int[2];
            internal byte[][] fmsval = new byte[2][];
            internal int fmscnt;
            internal NativeFrame.zgfmkinf[] fmkeys;

            internal int fmerror;
            internal int fminfo;
            internal uint fmhandle;
            internal uint fmreclen;
            internal bool fmrlset;
            internal uint fmrecnum;
            internal bool fmrnset;
            internal uint fmmaxrl;
            internal uint fmflags;

            internal FMREQ(uint zafunc)
            {
                fmfunc = zafunc;
            }

            internal void ynum(int zatype, uint zavalue)
            {
                fmntyp[fmncnt] = zatype;
                fmnval[fmncnt++] = zavalue;
            }

            internal void ystr(int zatype, byte[] zavalue)
            {
                fmstyp[fmscnt] = zatype;
                fmsval[fmscnt++] = zavalue;
            }
        }

        /******************************************************************************/
        /*                                                                            */
        /*  JMP5VIOS  ------ event_CLS of the VWA                                     */
        /*                                                                            */
        /******************************************************************************/
        internal static int JMP5VIOS(VWA zavwaa, int zafunccd)
        {
            // Only the session close is asked of this entry; it ends the file manager session
            // with every file still open in it.
            if (zafunccd == ZCCLSENV && zavwaa.vw6ceit != 0)
            {
                MiddleFrame.TermFileManager(zavwaa.vw6ceit);
                zavwaa.vw6ceit = 0;
            }
            return (0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YGENACB  ------ event_GENacb                                              */
        /*                                                                            */
        /******************************************************************************/
        public override int ygenacb(RCB zarcba, ACBX zaacbxa)
        {
            zaacbxa.a_flsys = 0;
            zaacbxa.a_flinf = ACBX.ZC_NOINF;
            zaacbxa.a_infst = 0;
            zaacbxa.a_rectyp = ACBX.ZC_FIXL;
            zaacbxa.a_kydup = ACBX.ZC_KYUNQ;
            zaacbxa.a_kyrkp = 0;
            zaacbxa.a_kylen = 0;
            zaacbxa.a_kytyp = 0;
            zaacbxa.a_lrecl = 0;
            zaacbxa.a_recln = 0;
            zaacbxa.a_bufsz = 0;
            zaacbxa.a_endrba = 0;
            zaacbxa.a_syscl = 0;
            // An attribute outside the table leaves the organisation codes at 0, so the TSTacb
            // test of the record class reports the file as not of its organisation.
            for (int zaloop = 0; zaloop < ZCTATRIB.Length; zaloop++)
            {
                if (zaacbxa.axratrb == ZCTATRIB[zaloop])
                {
                    zaacbxa.axcatrb = ZCTATRIB[zaloop];
                    zaacbxa.axrorgcd = ZCTATRIBi[zaloop];
                    zaacbxa.axcorgcd = ZCTATRIBi[zaloop];
                    break;
                }
            }
            return (0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YGENRPL  ------ event_GENrpl                                              */
        /*                                                                            */
        /******************************************************************************/
        public override int ygenrpl(RCB zarcba, RPLX zarplxa)
        {
            // The record buffer the file manager reads into and writes from. It holds the whole
            // record area, which may be longer than the maximum record length, and is freed when
            // the file is closed or its open fails.
            int zabufln = zarplxa.rxrareal;
            if (zarplxa.rxrareaa.Block != null && zarplxa.rxrareaa.Length > zabufln)
            {
                zabufln = zarplxa.rxrareaa.Length;
            }
            if (zabufln < 1)
            {
                zabufln = 1;
            }
            zarplxa.r_bufad = Marshal.AllocHGlobal(zabufln);
            zarplxa.r_bufln = zabufln;
            zarplxa.r_areasz = zabufln;
            zarplxa.rxcrecad = zarplxa.r_bufad;
            return (0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YOPNSYS  ------ event_OPEN                                                */
        /*                                                                            */
        /******************************************************************************/
        public override int yopnsys(RCB zarcba, ACBX zaacbxa)
        {
            uint zamacrf = zaacbxa.axrmacrf;
            uint zamacex = zaacbxa.axrmacex;
            uint zaoflag = 0;
            byte zaorgcd = MiddleFrame.FMFO_SEQUENTIAL;
            byte zadelim = MiddleFrame.FMRD_BINARY_SEQUENTIAL;
            FMREQ zareq = new FMREQ(MiddleFrame.FM_OPEN);

            zaacbxa.axcerror = 0;
            zaacbxa.axcpherr = 0;
            zaacbxa.axcrmern = 0;
            switch (zaacbxa.axcorgcd)
            {
                case ACBX.ZCORRDS:
                    zaorgcd = MiddleFrame.FMFO_RELATIVE;
                    break;
                case ACBX.ZCOKSDS:
                    zaorgcd = MiddleFrame.FMFO_INDEXED;
                    break;
                case ACBX.ZCOTEXT:
                    zadelim = MiddleFrame.FMRD_LINE_SEQUENTIAL;
                    break;
            }

            // Open mode: IN is INPUT, OUT with RST is OUTPUT (kept, not emptied, with EXT as well:
            // ,,MOD), OUT with EXT is EXTEND, both I-O.
            // Without CRE the file must exist already.
            if ((zamacrf & ACBX.ZCMACIN) != 0)
            {
                zaoflag |= MiddleFrame.FMOF_READ_OPERATIONS_ALLOWED;
            }
            if ((zamacrf & ACBX.ZCMACOUT) != 0)
            {
                zaoflag |= MiddleFrame.FMOF_WRITE_OPERATIONS_ALLOWED;
            }
            if ((zamacrf & ACBX.MCMACOMD) == ACBX.MCMACOMD)
            {
                zaoflag |= MiddleFrame.FMOF_REWRITE_OPERATIONS_ALLOWED | MiddleFrame.FMOF_DELETE_OPERATIONS_ALLOWED;
            }
            else if ((zamacrf & ACBX.ZCMACOUT) != 0 && (zamacrf & ACBX.ZCMACRST) != 0 && (zamacex & ACBX.ZCMACEXT) == 0)
            {
                zaoflag |= MiddleFrame.FMOF_FORCE_FILE_TO_BE_EMPTY;
            }
            if ((zamacex & ACBX.ZCMACEXT) != 0)
            {
                zaoflag |= MiddleFrame.FMOF_WRITE_EXTEND;
            }
            if ((zamacex & ACBX.ZCMACCRE) == 0)
            {
                zaoflag |= MiddleFrame.FMOF_FILE_MUST_EXIST;
            }
            if ((zamacex & ACBX.ZCMACVAR) != 0)
            {
                zaoflag |= MiddleFrame.FMOF_VARIABLE_LENGTH_RECORDS;
            }
            if ((zamacex & ACBX.ZCMACEXC) != 0)
            {
                zaoflag |= MiddleFrame.FMOF_LOCK_FILE;
            }
            if ((zamacrf & ZCMACSEQ) != 0)
            {
                zaoflag |= MiddleFrame.FMOF_SEQUENTIAL_ACCESS;
            }
            if ((zamacrf & ZCMACDIR) != 0)
            {
                zaoflag |= MiddleFrame.FMOF_RANDOM_ACCESS;
            }

            byte[] zaflnm = new byte[zaacbxa.axcflnml];
            Array.Copy(zaacbxa.a_flnm, zaflnm, zaacbxa.axcflnml);
            zareq.ynum(MiddleFrame.FM_ORGANIZATION, zaorgcd);
            zareq.ystr(MiddleFrame.FM_USER_FILE_NAME, zaflnm);
            // The block's axrminln is left 0 for this driver; the minimum a variable-length record
            // must have is the program's.
            zareq.ynum(MiddleFrame.FM_MIN_REC_LENGTH, (uint)(zaacbxa.axrminln != 0 ? zaacbxa.axrminln : zaacbxa.axrfmba.fm2minrl));
            zareq.ynum(MiddleFrame.FM_MAX_REC_LENGTH, (uint)zaacbxa.axrlrecl);
            zareq.ynum(MiddleFrame.FM_REC_DELIMITER, zadelim);
            zareq.ynum(MiddleFrame.FM_OPEN_FLAGS, zaoflag);
            if (zaorgcd == MiddleFrame.FMFO_INDEXED)
            {
                zareq.fmkeys = ykeydesc((IndexedFile)zaacbxa.axrfmba);
            }

            int zaretcd = ysend(zareq, IntPtr.Zero, true);
            if (zaretcd == 0 && zareq.fmerror != 0)
            {
                // An operating system error keeps its number in axcrmern.
                zaretcd = zareq.fmerror;
                if (zaretcd < 0)
                {
                    zaacbxa.axcrmern = -zaretcd;
                    zaretcd = ZCEROCPE;
                }
            }
            if (zaretcd != 0)
            {
                zaacbxa.axcerror = zaretcd;
                return (-1);
            }

            // The attributes of the file as opened; the record class checks them against its own.
            zaacbxa.axcfldes = (nint)zareq.fmhandle;
            zaacbxa.a_flinf = ACBX.ZC_FLINF;
            zaacbxa.a_infst = (byte)(zaacbxa.a_infst | 1);
            zaacbxa.a_lrecl = (int)zareq.fmmaxrl;
            zaacbxa.a_recln = (int)zareq.fmmaxrl;
            zaacbxa.a_rectyp = (zareq.fmflags & MiddleFrame.FMOF_VARIABLE_LENGTH_RECORDS) != 0 ? ACBX.ZC_VARL : ACBX.ZC_FIXL;
            zaacbxa.a_bufsz = zaacbxa.axrrplxa != null ? zaacbxa.axrrplxa.r_bufln : 0;
            zaacbxa.a_syscl = 1;
            // Info 32516 on a successful open: the file did not exist and was created. The
            // TSTacb CREATE test of the record class looks for this bit.
            if (zareq.fminfo == RPLX.VCFNOREC)
            {
                zaacbxa.axcacbxs = (byte)(zaacbxa.axcacbxs | 16);
            }
            return (0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YCLSSYS  ------ event_CLOSE                                               */
        /*                                                                            */
        /******************************************************************************/
        public override int yclssys(RCB zarcba, ACBX zaacbxa, PCB zapcba)
        {
            int zaretcd = 0;

            zaacbxa.axcerror = 0;
            if (zaacbxa.a_syscl == 1)
            {
                FMREQ zareq = new FMREQ(MiddleFrame.FM_CLOSE);
                zareq.ynum(MiddleFrame.FM_FILE_HANDLE, (uint)zaacbxa.axcfldes);
                zaretcd = ysend(zareq, IntPtr.Zero, true);
                if (zaretcd == 0 && zareq.fmerror != 0)
                {
                    zaretcd = zareq.fmerror > 0 ? zareq.fmerror : ZCEROCPE;
                }
            }
            yfreebuf(zaacbxa);
            zaacbxa.axcfldes = 0;
            zaacbxa.a_syscl = 2;
            if (zaretcd != 0)
            {
                zaacbxa.axcerror = zaretcd;
                return (-1);
            }
            return (0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YIDXSYS  ------ event_ADDIND                                              */
        /*                                                                            */
        /******************************************************************************/
        public override int yidxsys(RCB zarcba, ACBX zaacbxa)
        {
            // An alternate key works on the file opened by its base block, so it takes the
            // base's handle and attributes; its own key is fetched again by yshwkey.
            ACBX zabase = zaacbxa.axrbacbx;
            zaacbxa.axcfldes = zabase.axcfldes;
            zaacbxa.a_flsys = zabase.a_flsys;
            zaacbxa.a_sysvl = zabase.a_sysvl;
            zaacbxa.a_flinf = zabase.a_flinf;
            zaacbxa.a_infst = (byte)(zabase.a_infst & ~2);
            zaacbxa.a_rectyp = zabase.a_rectyp;
            zaacbxa.a_lrecl = zabase.a_lrecl;
            zaacbxa.a_recln = zabase.a_recln;
            zaacbxa.a_bufsz = zabase.a_bufsz;
            zaacbxa.a_syscl = 1;
            return (0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YSHWFILE  ------ event_SHWacb/file                                        */
        /*                                                                            */
        /******************************************************************************/
        public override int yshwfile(int zafunccd, RCB zarcba, ACBX zaacbxa)
        {
            if ((zaacbxa.axcacbxs & 192) == 128)
            {
                ylogerr(21L, zarcba, zaacbxa);
            }
            switch (zafunccd)
            {
                case ZCSFRECT:
                    zaacbxa.axcsarea = zaacbxa.a_rectyp;
                    break;
                case ZCSFLREC:
                    zaacbxa.axcsarea = zaacbxa.a_lrecl;
                    break;
                case ZCSFENDR:
                    zaacbxa.axcsarea = zaacbxa.a_endrba;
                    break;
                case ZCSFBUFS:
                    zaacbxa.axcsarea = zaacbxa.a_bufsz;
                    break;
            }
            return (0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YSHWKEY  ------ event_SHWacb/key                                          */
        /*                                                                            */
        /******************************************************************************/
        public override int yshwkey(int zafunccd, RCB zarcba, ACBX zaacbxa)
        {
            // The file manager refuses to open a file whose keys differ from the program's, so
            // the key of an open file is the one of its key information block.
            if ((zaacbxa.a_infst & 2) != 2)
            {
                IndexedFile.fk1kyinf zakyinf = zaacbxa.axrkyinf;
                zaacbxa.a_kyrkp = (short)zakyinf.fk1reckd;
                zaacbxa.a_kylen = zakyinf.fk1reckl;
                zaacbxa.a_kydup = (zakyinf.fk1flag & IndexedFile.FC2DPLFG) != 0 ? ACBX.ZC_KYDUP : ACBX.ZC_KYUNQ;
                zaacbxa.a_kytyp = 0;
                zaacbxa.a_infst = (byte)(zaacbxa.a_infst | 2);
            }
            switch (zafunccd)
            {
                case ZCSKRKP:
                    zaacbxa.axcsarea = zaacbxa.a_kyrkp;
                    break;
                case ZCSKKLN:
                    zaacbxa.axcsarea = zaacbxa.a_kylen;
                    break;
                case ZCSKKTY:
                    zaacbxa.axcsarea = zaacbxa.a_kytyp;
                    break;
            }
            return (0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YSHWOCER  ------ event_SHWacb                                             */
        /*                                                                            */
        /******************************************************************************/
        public override int yshwocer(RCB zarcba, ACBX zaacbxa, PCB zapcba)
        {
            // The open and close requests leave their code in axcerror; nothing is left to fetch.
            return (0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YSHWIOER  ------ event_SHWrpl                                             */
        /*                                                                            */
        /******************************************************************************/
        public override int yshwioer(RCB zarcba, RPLX zarplxa)
        {
            // The I/O requests leave their code in rxciortn and a physical error in the
            // axcpherr of the RPLX's block; nothing is left to fetch.
            return (0);
        }

        public override int ygetreclen(RCB zarcb, ACBX zaacbxa)
        {
            return (zaacbxa.axrrplxa != null ? zaacbxa.axrrplxa.rxcrecle : 0);
        }

        public override long ygetrelnum(RCB zarcb, ACBX zaacbxa)
        {
            return (zaacbxa.axrrplxa != null ? zaacbxa.axrrplxa.rxcrrn : 0);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  override_zcseterr / override_zcsetfdb  ------ unknown errors              */
        /*                                                                            */
        /******************************************************************************/
        public override int override_zcseterr(RCB zarcb, FMB1cm zafmb1ref, ACBX zsacbxa)
        {
            zafmb1ref.fm1insch = "ERFLD=" + zsacbxa.axcerror.ToString() +
                (zsacbxa.axcrmern != 0 ? "(" + zsacbxa.axcrmern.ToString() + ")" : "");
            return (FileCommon.C9031001OPCLaERROR);
        }

        public override int override_zcsetfdb(RCB zarcb, FMB1cm zafmb1ref, ACBX zsacbxa)
        {
            zafmb1ref.fm1insch = "FDBK=" + zsacbxa.axcerror.ToString();
            return (FileCommon.C9032001IOaERROR);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  override_zcclsunt  ------ event_CLSUNT                                    */
        /*                                                                            */
        /******************************************************************************/
        public override int override_zcclsunt(RCB zarcba, ACBX zsacbxa)
        {
            int zaretcd = 0;
            if (zsacbxa.axrbacbx == null)
            {
                zaretcd = yclssys(zarcba, zsacbxa, zarcba.RCBWPCBA);
            }
            else
            {
                zsacbxa.axcerror = zsacbxa.axrbacbx.axcerror;
            }
            if (zaretcd >= 0)
            {
                zsacbxa.axcerror = 0;
            }
            return (zaretcd);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  override_zcunlock  ------ event_UNLOCK                                    */
        /*                                                                            */
        /******************************************************************************/
        public override int override_zcunlock(RCB zarcba, ACBX zsacbxa)
        {
            int zaretcd = 0;
            if (zsacbxa.a_syscl == 1)
            {
                FMREQ zareq = new FMREQ(MiddleFrame.FM_UNLOCK);
                zareq.ynum(MiddleFrame.FM_FILE_HANDLE, (uint)zsacbxa.axcfldes);
                zaretcd = ysend(zareq, IntPtr.Zero, false);
                if (zaretcd == 0)
                {
                    zaretcd = zareq.fmerror;
                }
            }
            zsacbxa.axcerror = zaretcd;
            return (zaretcd);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  override_open_after_ERROR                                                 */
        /*                                                                            */
        /******************************************************************************/
        public override void override_open_after_ERROR(ACBX zaacbxa)
        {
            // The file is not open, and no close will come to free its record buffers.
            yfreebuf(zaacbxa);
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YREDSYS  ------ READ                                                      */
        /*                                                                            */
        /******************************************************************************/
        public int YREDSYS(PCB zapcbref, RPLX zarplxa)
        {
            uint zafunc;
            if ((zarplxa.rxroptcd & RPLX.ZCOPTDIR) != 0)
            {
                zafunc = MiddleFrame.FM_READ_RANDOM;
            }
            else if ((zarplxa.rxroptcd & RPLX.ZCOPTBWD) != 0)
            {
                zafunc = MiddleFrame.FM_READ_PREVIOUS;
            }
            else
            {
                zafunc = MiddleFrame.FM_READ_NEXT;
            }
            FMREQ zareq = yiobeg(zafunc, zarplxa);
            zareq.ynum(MiddleFrame.FM_READ_FLAGS, yrdflag(zarplxa));
            if (zafunc == MiddleFrame.FM_READ_RANDOM)
            {
                ykeyarg(zareq, zarplxa, false);
            }
            return (yioend(zareq, zarplxa, false, true));
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YWRTSYS  ------ WRITE                                                     */
        /*                                                                            */
        /******************************************************************************/
        public int YWRTSYS(PCB zapcbref, RPLX zarplxa)
        {
            uint zafunc = (zarplxa.rxroptcd & RPLX.ZCOPTDIR) != 0 ? MiddleFrame.FM_WRITE_RANDOM : MiddleFrame.FM_WRITE_NEXT;
            FMREQ zareq = yiobeg(zafunc, zarplxa);
            zareq.ynum(MiddleFrame.FM_REC_LENGTH, (uint)zarplxa.rxrrecle);
            if (zafunc == MiddleFrame.FM_WRITE_RANDOM)
            {
                ykeyarg(zareq, zarplxa, false);
            }
            if (zarplxa.rxracbxa.axcorgcd == ACBX.ZCOTEXT && (zarplxa.rxrmodcb & RPLX.ZCMADV) != 0)
            {
                uint zaadvflg = yadvflag(zarplxa);
                if (zaadvflg != 0)
                {
                    zareq.ynum(MiddleFrame.FM_ADV_FLAGS, zaadvflg);
                }
            }
            return (yioend(zareq, zarplxa, true, false));
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YRWTSYS  ------ REWRITE                                                   */
        /*                                                                            */
        /******************************************************************************/
        public int YRWTSYS(PCB zapcbref, RPLX zarplxa)
        {
            // The current-record option rewrites the record last read; otherwise the record is
            // found by its relative number or primary key.
            uint zafunc = (zarplxa.rxroptex & RPLX.ZCOPTCUR) != 0 ? MiddleFrame.FM_REWRITE_LAST : MiddleFrame.FM_REWRITE_RANDOM;
            FMREQ zareq = yiobeg(zafunc, zarplxa);
            zareq.ynum(MiddleFrame.FM_REC_LENGTH, (uint)zarplxa.rxrrecle);
            if (zafunc == MiddleFrame.FM_REWRITE_RANDOM)
            {
                ykeyarg(zareq, zarplxa, false);
            }
            return (yioend(zareq, zarplxa, true, false));
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YDELSYS  ------ DELETE                                                    */
        /*                                                                            */
        /******************************************************************************/
        public int YDELSYS(PCB zapcbref, RPLX zarplxa)
        {
            uint zafunc = (zarplxa.rxroptex & RPLX.ZCOPTCUR) != 0 ? MiddleFrame.FM_DELETE_LAST : MiddleFrame.FM_DELETE_RANDOM;
            FMREQ zareq = yiobeg(zafunc, zarplxa);
            if (zafunc == MiddleFrame.FM_DELETE_RANDOM)
            {
                ykeyarg(zareq, zarplxa, false);
            }
            return (yioend(zareq, zarplxa, false, false));
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YSTRSYS  ------ START                                                     */
        /*                                                                            */
        /******************************************************************************/
        public int YSTRSYS(PCB zapcbref, RPLX zarplxa)
        {
            uint zaoptcd = zarplxa.rxroptcd;
            uint zaoptex = zarplxa.rxroptex;
            uint zaposflg;
            if ((zaoptcd & RPLX.ZCOPTKEQ) != 0)
            {
                // A reversed START on an equal key begins at the last of the duplicates.
                zaposflg = MiddleFrame.FMPF_EQUAL;
                if ((zaoptcd & RPLX.ZCOPTBWD) != 0)
                {
                    zaposflg |= MiddleFrame.FMPF_EQ_LAST_DUPLICATE;
                }
            }
            else if ((zaoptcd & RPLX.ZCOPTKGE) != 0)
            {
                zaposflg = MiddleFrame.FMPF_GREATER_EQUAL;
            }
            else if ((zaoptex & RPLX.ZCOPTKGR) != 0)
            {
                zaposflg = MiddleFrame.FMPF_GREATER;
            }
            else if ((zaoptex & RPLX.ZCOPTKLE) != 0)
            {
                zaposflg = MiddleFrame.FMPF_LESS_EQUAL;
            }
            else if ((zaoptex & RPLX.ZCOPTKLS) != 0)
            {
                zaposflg = MiddleFrame.FMPF_LESS;
            }
            else
            {
                zaposflg = MiddleFrame.FMPF_FIRST;
            }
            FMREQ zareq = yiobeg(MiddleFrame.FM_POS_RANDOM, zarplxa);
            zareq.ynum(MiddleFrame.FM_POSITION_FLAGS, zaposflg);
            ykeyarg(zareq, zarplxa, true);
            return (yioend(zareq, zarplxa, false, false));
        }

        /******************************************************************************/
        /*                                                                            */
        /*  YRDINSQH / YWROTSQH  ------ BSAM read and write                           */
        /*                                                                            */
        /******************************************************************************/
        public int yrdinsqh(ILI zaili, RecordSequentialFile zafmb1ref)
        {
            return (ybsamerr(zaili, zafmb1ref));
        }

        public int ywrotsqh(ILI zaili, RecordSequentialFile zafmb1ref)
        {
            return (ybsamerr(zaili, zafmb1ref));
        }

        public int yrdinsqh(ILI zaili, LineSequentialFile zafmb1ref)
        {
            return (ybsamerr(zaili, zafmb1ref));
        }

        public int ywrotsqh(ILI zaili, LineSequentialFile zafmb1ref)
        {
            return (ybsamerr(zaili, zafmb1ref));
        }

        /// <summary>
        /// The record classes take their BSAM path only for a block with the BSAM bit
        /// (axcflag 0x80), which this driver never sets: it has no BSAM mode, and says so.
        /// </summary>
        private static int ybsamerr(ILI zaili, FMB1cm zafmb1ref)
        {
            FileCommon.IOerror(zaili.ILIRCBA, zafmb1ref, "SPECIFIED FUNCTION IS NOT SUPPORT");
            FileCommon.JMP5IOER(zaili, 256, zafmb1ref);
            return (-1);
        }

        /******************************************************************************/
        /*  Requests                                                                  */
        /******************************************************************************/

        /// <summary>
        /// Starts an I/O request: the file handle of the base block, the size of the record
        /// buffer, and for an indexed file the key of reference, which is the number of the
        /// RPLX's block.
        /// </summary>
        private static FMREQ yiobeg(uint zafunc, RPLX zarplxa)
        {
            ACBX zaacbxa = zarplxa.rxracbxa;
            ACBX zabase = zaacbxa.axrbacbx ?? zaacbxa;
            FMREQ zareq = new FMREQ(zafunc);
            zareq.ynum(MiddleFrame.FM_FILE_HANDLE, (uint)zabase.axcfldes);
            zareq.ynum(MiddleFrame.FM_MAX_REC_LENGTH, (uint)zarplxa.r_bufln);
            if (zaacbxa.axcorgcd == ACBX.ZCOKSDS)
            {
                zareq.ynum(MiddleFrame.FM_POSITION, (uint)ykeyno(zaacbxa));
            }
            return (zareq);
        }

        /// <summary>
        /// Sends an I/O request, with the record area copied to the record buffer before it
        /// (zaput) or from the buffer after it (zaget). A failure leaves its code in rxciortn,
        /// or for a physical error its negative number in axcpherr, and returns it; success
        /// leaves the info code (32514 duplicate key follows, 32550 record truncated) in
        /// rxciortn, the record length in rxcrecle and the relative number in rxcrrn.
        /// </summary>
        private int yioend(FMREQ zareq, RPLX zarplxa, bool zaput, bool zaget)
        {
            ACBX zaacbxa = zarplxa.rxracbxa;
            ACBX zabase = zaacbxa.axrbacbx ?? zaacbxa;
            bool zatext = zaacbxa.axcorgcd == ACBX.ZCOTEXT;
            COBOLData zarec = zarplxa.rxrareaa;

            zaacbxa.axcpherr = 0;
            if (zaput && !zatext && zarec.Block != null)
            {
                Marshal.Copy(zarec.Block, zarec.Offset, zarplxa.rxcrecad,
                    Math.Min(zarplxa.r_bufln, zarec.Block.Length - zarec.Offset));
            }
            int zaretcd = ysend(zareq, zarplxa.rxcrecad, false);
            if (zaretcd == 0)
            {
                zaretcd = zareq.fmerror;
            }
            if (zaretcd != 0)
            {
                if (zaretcd < 0)
                {
                    zaacbxa.axcpherr = (short)(-zaretcd);
                }
                zarplxa.rxciortn = zaretcd;
                zabase.axcerror = zaretcd;
                return (zaretcd);
            }
            zarplxa.rxciortn = zareq.fminfo;
            if (zareq.fmrlset)
            {
                zarplxa.rxcrecle = (int)zareq.fmreclen;
            }
            if (zareq.fmrnset)
            {
                zarplxa.rxcrrn = (int)zareq.fmrecnum;
            }
            if (zaget && !zatext && zarec.Block != null)
            {
                Marshal.Copy(zarplxa.rxcrecad, zarec.Block, zarec.Offset,
                    Math.Min(Math.Min(zarplxa.rxcrecle, zarplxa.r_bufln), zarec.Block.Length - zarec.Offset));
            }
            return (0);
        }

        /// <summary>
        /// Adds the record's key to a request: the relative number for a relative file, the key
        /// of reference taken from the record area for an indexed file. For START the key is cut
        /// to the length the statement compares (rxrkeyle).
        /// </summary>
        private void ykeyarg(FMREQ zareq, RPLX zarplxa, bool zagener)
        {
            ACBX zaacbxa = zarplxa.rxracbxa;
            if (zaacbxa.axcorgcd == ACBX.ZCORRDS)
            {
                zareq.ynum(MiddleFrame.FM_REC_NUMBER, zarplxa.rxrarg);
                return;
            }
            if (zaacbxa.axcorgcd != ACBX.ZCOKSDS)
            {
                return;
            }
            int zakeyno = ykeyno(zaacbxa);
            IndexedFile zaidxf = (IndexedFile)zaacbxa.axrfmba;
            IndexedFile.fk1kyinf zakey = zaidxf.fk1kyld[zakeyno];
            COBOLData zarec = zarplxa.rxrareaa;
            byte[] zakeyv = new byte[zakey.fk1reckl];
            if (zakey.fk1sknum <= 1)
            {
                Buffer.BlockCopy(zarec.Block, zarec.Offset + zakey.fk1reckd, zakeyv, 0, zakey.fk1reckl);
            }
            else
            {
                ymoveky(zarec, zakeyv, zakeyno, zaidxf);
            }
            if (zagener && zarplxa.rxrkeyle > 0 && zarplxa.rxrkeyle < zakeyv.Length)
            {
                Array.Resize(ref zakeyv, zarplxa.rxrkeyle);
            }
            zareq.ystr(MiddleFrame.FM_KEY_VALUE, zakeyv);
        }

        /// <summary>
        /// The number of a block in its file's table: 0 for the primary key, 1 and up for the
        /// alternate keys.
        /// </summary>
        private static int ykeyno(ACBX zaacbxa)
        {
            int zakeyno = Array.IndexOf(zaacbxa.axrfmba.fm1fwa.fwaacbx, zaacbxa);
            return (zakeyno < 0 ? 0 : zakeyno);
        }

        /// <summary>
        /// The key description of an indexed file, primary key first: one entry per key segment,
        /// a segment longer than 255 bytes split in parts.
        /// </summary>
        private static NativeFrame.zgfmkinf[] ykeydesc(IndexedFile zaidxf)
        {
            System.Collections.Generic.List<NativeFrame.zgfmkinf> zalist = new System.Collections.Generic.List<NativeFrame.zgfmkinf>();
            foreach (IndexedFile.fk1kyinf zakey in zaidxf.fk1kyld)
            {
                byte zadupflg = (zakey.fk1flag & IndexedFile.FC2DPLFG) != 0 ? MiddleFrame.FMKEYF_DUPLICATES_ALLOWED : (byte)0;
                int zasegcnt = zakey.fk1sknum <= 1 ? 1 : zakey.fk1sknum;
                for (int zaseg = 0; zaseg < zasegcnt; zaseg++)
                {
                    int zaofs = zakey.fk1sknum <= 1 ? zakey.fk1reckd : zakey.fk1sklad[zaseg].fk1skeyd;
                    int zalen = zakey.fk1sknum <= 1 ? zakey.fk1reckl : zakey.fk1sklad[zaseg].fk1sklen;
                    do
                    {
                        NativeFrame.zgfmkinf zapart;
                        int zapartln = Math.Min(zalen, 255);
                        zalen -= zapartln;
                        zapart.zgfmklng = (byte)zapartln;
                        zapart.zgfmkflg = zadupflg;
                        if (zalen > 0 || zaseg + 1 < zasegcnt)
                        {
                            zapart.zgfmkflg |= MiddleFrame.FMKEYF_NOT_LAST_SEGMENT;
                        }
                        zapart.zgfmkols = (byte)(zaofs & 0xff);
                        zapart.zgfmkoms = (byte)((zaofs >> 8) & 0xff);
                        zaofs += zapartln;
                        zalist.Add(zapart);
                    } while (zalen > 0);
                }
            }
            return (zalist.ToArray());
        }

        /// <summary>
        /// The lock a READ asks for. Only a read for update locks: with automatic locking the
        /// one record read, with manual locking a record read WITH LOCK, kept until UNLOCK or
        /// CLOSE. WITH NO LOCK never locks.
        /// </summary>
        private static uint yrdflag(RPLX zarplxa)
        {
            ACBX zabase = zarplxa.rxracbxa.axrbacbx ?? zarplxa.rxracbxa;
            if ((zarplxa.rxroptcd & RPLX.ZCOPTUPD) == 0 || (zarplxa.rxroptex & RPLX.ZCOPTNLK) != 0)
            {
                return (MiddleFrame.FMRF_RECORD_SHOULD_NOT_BE_LOCKED);
            }
            if ((zabase.axrmacex & ACBX.ZCMACMAN) != 0)
            {
                return ((zarplxa.rxroptex & RPLX.ZCOPTLCK) != 0 ? MiddleFrame.FMRF_LOCK_PERMANENT : MiddleFrame.FMRF_RECORD_SHOULD_NOT_BE_LOCKED);
            }
            if ((zabase.axrmacex & ACBX.ZCMACAUT) != 0)
            {
                return (0);
            }
            return (MiddleFrame.FMRF_RECORD_SHOULD_NOT_BE_LOCKED);
        }

        /// <summary>
        /// The advancing of a line sequential WRITE: 0 for none, else the FMAF flags with the
        /// line count in bits 8-23.
        /// </summary>
        private static uint yadvflag(RPLX zarplxa)
        {
            int zaadvfun = zarplxa.rxradvcd & RPLX.MCADVFUN;
            uint zaadvflg;
            if (zaadvfun == RPLX.ZCADVNON)
            {
                return (0);
            }
            if (zaadvfun == RPLX.ZCADVPAG)
            {
                zaadvflg = MiddleFrame.FMAF_PAGE_SLEW;
            }
            else
            {
                zaadvflg = MiddleFrame.FMAF_COUNTED_LINES | ((uint)zarplxa.rxradvno << 8);
            }
            if ((zarplxa.rxradvcd & RPLX.MCAFTBEF) == RPLX.ZCADVBEF)
            {
                zaadvflg |= MiddleFrame.FMAF_SLEW_AFTER_PRINT;
            }
            return (zaadvflg);
        }

        /// <summary>
        /// Frees the record buffers of a block and of the alternate-key blocks that hang on it.
        /// </summary>
        private static void yfreebuf(ACBX zaacbxa)
        {
            FWAcom zafwa = zaacbxa.axrfmba.fm1fwa;
            if (zafwa == null || zafwa.fwarplx == null)
            {
                return;
            }
            foreach (RPLX zarplxa in zafwa.fwarplx)
            {
                if (zarplxa != null && zarplxa.r_bufad != IntPtr.Zero &&
                    (zarplxa.rxracbxa == zaacbxa || (zarplxa.rxracbxa != null && zarplxa.rxracbxa.axrbacbx == zaacbxa)))
                {
                    Marshal.FreeHGlobal(zarplxa.r_bufad);
                    zarplxa.r_bufad = IntPtr.Zero;
                    zarplxa.rxcrecad = IntPtr.Zero;
                    zarplxa.r_bufln = 0;
                }
            }
        }

        /// <summary>
        /// One exchange with the file manager, under its mutex: opens the session if need be,
        /// builds the request in the VWA's buffer, calls the file manager with the record
        /// buffer and scans the response into zareq. Returns 0, or the code of a failed
        /// exchange (zaopncl: of an open or close).
        /// </summary>
        private unsafe int ysend(FMREQ zareq, IntPtr zarecad, bool zaopncl)
        {
            int zaerrcd;

            if (MiddleFrame.LockMuObject(ZCMUWAIT, out zaerrcd) == 0)
            {
                if (zaerrcd == ZCMUTOUT)
                {
                    return (zaopncl ? ZCEROCTO : ZCERIOTO);
                }
                return (zaopncl ? ZCEROCSY : ZCERIOSY);
            }
            try
            {
                if (zavwa.vw6ceit == 0)
                {
                    zavwa.vw6ceit = MiddleFrame.InitFileManager();
                    if (zavwa.vw6ceit == 0)
                    {
                        return (zaopncl ? ZCEROCSY : ZCERIOSY);
                    }
                    MiddleFrame.SetPoolSize(zavwa.vw6ceit, (uint)ZCBPSZMX);
                }
                zavwa.vw1flsys = (byte)zareq.fmfunc;
                uint zamsglen = (uint)zavwa.vw6fmmsg.Length;
                // The buffer stays pinned from the first Bld call to the last Scan call, since
                // the file manager keeps its address between them.
                fixed (byte* zpmsg = zavwa.vw6fmmsg)
                {
                    MiddleFrame.InitReqMsgBuild(zpmsg, (int)zamsglen);
                    bool zabldok = MiddleFrame.BldNumParm(MiddleFrame.FM_REQ_FUNC_CODE, zareq.fmfunc) != 0;
                    for (int zaloop = 0; zaloop < zareq.fmncnt; zaloop++)
                    {
                        zabldok &= MiddleFrame.BldNumParm(zareq.fmntyp[zaloop], zareq.fmnval[zaloop]) != 0;
                    }
                    for (int zaloop = 0; zaloop < zareq.fmscnt; zaloop++)
                    {
                        zabldok &= MiddleFrame.BldStrParm(zareq.fmstyp[zaloop], (uint)zareq.fmsval[zaloop].Length, zareq.fmsval[zaloop]) != 0;
                    }
                    if (zareq.fmkeys != null)
                    {
                        zabldok &= MiddleFrame.BldStrParm(MiddleFrame.FM_KEY_DESCRIPTION,
                            (uint)(zareq.fmkeys.Length * sizeof(NativeFrame.zgfmkinf)), zareq.fmkeys) != 0;
                    }
                    if (!zabldok ||
                        MiddleFrame.FileManager(zavwa.vw6ceit, zarecad, zpmsg, zamsglen, null) < 0 ||
                        MiddleFrame.InitMsgScan(zpmsg, MiddleFrame.FMMT_RESP_MSG, zamsglen) == 0)
                    {
                        return (zaopncl ? ZCEROCSY : ZCERIOSY);
                    }
                    if (MiddleFrame.ScanErrOrInfoCode(MiddleFrame.FM_ERROR_RESP_CODE, out zareq.fmerror) == 0)
                    {
                        zareq.fmerror = 0;
                    }
                    if (MiddleFrame.ScanErrOrInfoCode(MiddleFrame.FM_INFO_RESP_CODE, out zareq.fminfo) == 0)
                    {
                        zareq.fminfo = 0;
                    }
                    zareq.fmhandle = yscannum(MiddleFrame.FM_FILE_HANDLE, out _);
                    zareq.fmreclen = yscannum(MiddleFrame.FM_REC_LENGTH, out zareq.fmrlset);
                    zareq.fmrecnum = yscannum(MiddleFrame.FM_REC_NUMBER, out zareq.fmrnset);
                    zareq.fmmaxrl = yscannum(MiddleFrame.FM_MAX_REC_LENGTH, out _);
                    zareq.fmflags = yscannum(MiddleFrame.FM_OPEN_FLAGS, out _);
                }
            }
            finally
            {
                MiddleFrame.UnlockMuObject(out zaerrcd);
            }
            return (0);
        }

        /// <summary>
        /// A numeric parameter of the response being scanned; 0 when it is not there.
        /// </summary>
        private static uint yscannum(int zatype, out bool zafound)
        {
            uint zalength = 0;
            long zavalptr = 0;
            ulong zavalue = 0;
            zafound = MiddleFrame.ScanParmType(zatype, ref zalength, ref zavalptr, ref zavalue) != 0;
            return (zafound ? (uint)zavalue : 0);
        }
    }
}

//------------------------------END OF FILE---------------------------------
