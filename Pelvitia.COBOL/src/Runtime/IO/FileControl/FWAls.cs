using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.FileControl
{
    /// <summary>
    /// Work area of a line sequential file, also of a print file written as text.
    /// </summary>
    public sealed class FWAls : FWAcom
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
        /// 0x80: trailing blanks are removed from the records written (@CBR_TRAILING_BLANK_RECORD).
        /// </summary>
        public byte fwslsinf;

        /// <summary>
        /// 0x80: a record has been written, so a page eject before the next one is significant.
        /// </summary>
        public byte fwsffodr;

        internal FWAls(ILI zailiref, FMB1cm zafmb1ref)
            : base(zailiref, zafmb1ref)
        {
        }
    }
}
