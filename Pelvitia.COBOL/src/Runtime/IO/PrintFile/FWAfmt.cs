using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Work area of a print file with FORMAT, created by FileCommon.IOcmfwa at OPEN: the one of
    /// a presentation file, whose OPEN, WRITE and CLOSE it takes.
    /// </summary>
    public sealed class FWAfmt : FWAps
    {
        internal FWAfmt(ILI zailiref, FMB1cm zafmb1ref)
            : base(zailiref, zafmb1ref)
        {
        }
    }
}
