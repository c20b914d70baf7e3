using Pelvitia.COBOL.Runtime.IO.FileControl;

namespace Pelvitia.COBOL.Runtime.IO.PrintFile
{
    /// <summary>
    /// Print file with FORMAT (organization X'7C'), created by FileInitialize.JMP5FINT.
    /// </summary>
    public sealed class FormatPrintFile : FMB1cm
    {
        public FormatPrintFile(byte[] fmb2, int fmb2offset, int code)
            : base(fmb2, fmb2offset, code)
        {
        }

        /// <summary>
        /// Length of the format name, a 32-bit length at offset 4 of the FMB2 extension, where the
        /// presentation file keeps its own (PresentationFile.fp2fmtl).
        /// </summary>
        internal int ff2fmtl
        {
            get { return System.BitConverter.ToInt32(fm1fmb2ref, fm1fmb2ofs + fm2fm2xd + 4); }
        }
    }
}
