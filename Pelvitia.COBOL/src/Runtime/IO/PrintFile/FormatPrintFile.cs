using Pelvitia.COBOL.Runtime.IO.FileControl;

namespace Pelvitia.COBOL.Runtime.IO.PrintFile
{
    /// <summary>
    /// Print file with FORMAT (organization X'7C'), created by FileInitialize.JMP5FINT. Its
    /// OPEN, WRITE and CLOSE are the presentation file's: the records go with their format
    /// name to the form print driver.
    /// </summary>
    public sealed class FormatPrintFile : PresentationFile
    {
        public FormatPrintFile(byte[] fmb2, int fmb2offset, int code)
            : base(fmb2, fmb2offset, code)
        {
        }

        /// <summary>
        /// Length of the format name, as the presentation file keeps it (fp2fmtl).
        /// </summary>
        internal int ff2fmtl
        {
            get { return fp2fmtl; }
        }
    }
}
