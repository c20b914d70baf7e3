using Pelvitia.COBOL.Runtime.IO.PrintFile;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Work area of a presentation file (and, as FWAfmt, of a print file with FORMAT). It holds
    /// the print group handed to the form and presentation print driver, built from the file
    /// block when the area is created at OPEN.
    /// </summary>
    public class FWAps : FWAcom
    {
        public char fwxcmdnm;

        public PSCA fwppsca;

        /// <summary>
        /// Package named by @CBR_PSFILE_ followed by the kind of the file.
        /// </summary>
        public string fwppkg;

        /// <summary>
        /// Value of the environment variable named like the file, and its length.
        /// </summary>
        public string fwpcfla;
        public int fwpcfll;

        internal FWAps(ILI zailiref, FMB1cm zafmb1ref)
            : base(zailiref, zafmb1ref)
        {
            fwppsca = new PSCA(zailiref, zafmb1ref);
        }
    }
}
