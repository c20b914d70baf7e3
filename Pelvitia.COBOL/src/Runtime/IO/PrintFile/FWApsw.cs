using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Work area of a print file without FORMAT that goes to the printer driver (IO.GDIPrint).
    /// FileCommon.IOcmfwa creates it at OPEN when the output is not a text file.
    /// </summary>
    public sealed class FWApsw : FWAcom
    {
        public ushort fwxsttus;
        public char fwxcmdnm;

        /// <summary>
        /// Error of the last driver call: the system error code, the name of the call that failed,
        /// and the font that was not found (abend 365).
        /// </summary>
        public int fwsgdier;
        public string fwsgdiap;
        public string fwsfontn;

        /// <summary>
        /// Work area of the printer driver (IO.GDIPrint), made by its OPEN; the record as bytes
        /// and, for a program whose data is not in the ANSI code page, as text.
        /// </summary>
        public object fwsfwapsw;
        public byte[] fwsrecad;
        public string fwsrecau;

        internal FWApsw(ILI zailiref, FMB1cm zafmb1ref)
            : base(zailiref, zafmb1ref)
        {
        }
    }
}
