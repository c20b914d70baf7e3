/*
 * Exposes C$COBFA_STAT as a parameterless COBOL routine. Inside SRI_IO.Invoke it asks the I/O
 * object reached through the given RCB's RCBWPCBA.PCBWACIOOBJ for its status code and returns it
 * unchanged.
 */
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_COBFA_STAT : Program
    {
        private C_COBFA_STAT() { }

        [CBLRoutine("C$COBFA_STAT", Returning = "STATUS-CODE", TypeName = "BINARY-LONG SIGNED")]
        [AcRoutine()]
        [return : COBOLData("{;3;;4;8:10:0;21}")]
        public static int Procedure()
        {
            return SRI_IO.Invoke((RCB rcb) =>
            {
                return rcb.RCBWPCBA.PCBWACIOOBJ.C_COBFA_STAT();
            });
        }

        public static new void __Cancel() { }
    }
}
