using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Work area of a record sequential file.
    /// </summary>
    public sealed class FWAve : FWAcom
    {
        /// <summary>
        /// 0x8000 the next record position is defined, 0x4000 the last request left a position,
        /// 0x0800 the OPTIONAL file did not exist at OPEN.
        /// </summary>
        public ushort fwxsttus;

        /// <summary>
        /// fwacmdnm of the statement before the current one.
        /// </summary>
        internal char fwxcmdnm;

        /// <summary>
        /// Position argument, reset at OPEN.
        /// </summary>
        public int fwearg;

        internal FWAve(ILI zailiref, FMB1cm zafmb1ref)
            : base(zailiref, zafmb1ref)
        {
        }
    }
}
