using System.Text;
using Pelvitia.COBOL.Runtime.IO.FileSystem;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Work area of an open file (FWA), common part. FileCommon.IOcmfwa creates the one that fits
    /// the organization at OPEN and drops it at CLOSE; the file block holds it in fm1fwa.
    /// </summary>
    public abstract class FWAcom
    {
        /// <summary>
        /// Access control blocks and request blocks of the file, with the same numbering: one per
        /// key of an indexed file (0 the prime key, then the alternate keys), one per file of a
        /// CONCAT list, otherwise one. RecordFileCommon fills them at OPEN.
        /// </summary>
        public ACBX[] fwaacbx;
        public RPLX[] fwarplx;

        /// <summary>
        /// The file's own driver when fm1coflg is not 0; the COBOL file system is PCBWFRMOBJ.
        /// </summary>
        public JMP5VIOSC fwaovios;

        /// <summary>
        /// Status bits: 0x20 AT END reached (FW_ATEND), 0x40 no space left (FW_NOSPAC).
        /// </summary>
        public byte fwasttus;

        /// <summary>
        /// Letter of the last statement that completed ('O', 'C', 'R', 'W', 'U', 'D', 'S'); 'E'
        /// while a statement is in progress.
        /// </summary>
        public char fwacmdnm;

        /// <summary>
        /// Number of the ACBX of a CONCAT list that is being read.
        /// </summary>
        public int fwacacbn;

        /// <summary>
        /// The ASSIGN name as text: the environment variable name (fm2fiinf 0) or the file name.
        /// </summary>
        public string fwaflid;

        /// <summary>
        /// The open mode the file was opened with.
        /// </summary>
        public byte fwaopnmd;

        /// <summary>
        /// Name of the program that opened the file.
        /// </summary>
        public string fwapgmid;

        /// <summary>
        /// Forward and backward links of the chain of work areas on the RCB or the PCB.
        /// </summary>
        public FWAcom fwafchn;
        public FWAcom fwabchn;

        /// <summary>
        /// Encoding of the program's alphanumeric data.
        /// </summary>
        public Encoding fwaencod_x;

        internal FWAcom(ILI zailiref, FMB1cm zafmb1ref)
        {
            int zwblkn = 1;
            if ((zafmb1ref.fm2flag1 & 0xFC) == 0x60)
            {
                zwblkn = ((IndexedFile)zafmb1ref).fk2altkn + 1;
            }
            else if ((zafmb1ref.fm1flflg & 0x40) != 0)
            {
                zwblkn = zafmb1ref.fm1conct;
            }
            fwaacbx = new ACBX[zwblkn];
            fwarplx = new RPLX[zwblkn];

            fwaencod_x = zailiref.ILILIAA.LIAENCODING_X;
            fwaopnmd = zafmb1ref.fm1omode;
            if (zafmb1ref.fm1fileid.Block != null)
            {
                fwaflid = fwaencod_x.GetString(zafmb1ref.fm1fileid.Block, zafmb1ref.fm1fileid.Offset,
                    zafmb1ref.fm1fileid.Length);
            }
            if (zailiref.ILILIAA.LIAPGMA != null && zailiref.ILILIAA.LIAPGMA.Length > 0)
            {
                fwapgmid = zailiref.ILILIAA.LIAPGMA[0];
            }
        }
    }
}
