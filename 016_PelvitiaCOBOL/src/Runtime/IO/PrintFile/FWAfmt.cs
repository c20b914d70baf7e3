using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Work area of a print file with FORMAT, created by FileCommon.IOcmfwa at OPEN.
    /// </summary>
    public sealed class FWAfmt : FWAcom
    {
        internal FWAfmt(ILI zailiref, FMB1cm zafmb1ref)
            : base(zailiref, zafmb1ref)
        {
        }
    }
}
