/*
 * Exposes C$COBFA_ERRNO as a parameterless COBOL routine. Procedure runs inside SRI_IO.Invoke,
 * which hands it an RCB, and returns the error code reported by the I/O object at
 * RCBWPCBA.PCBWACIOOBJ.
 */
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_COBFA_ERRNO : Program
    {
        private C_COBFA_ERRNO() { }

        [CBLRoutine("C$COBFA_ERRNO", Returning = "ERROR-CODE", TypeName = "BINARY-LONG SIGNED")]
        [AcRoutine()]
        [return : COBOLData("{;3;;4;8:10:0;21}")]
        public static int Procedure()
        {
            return SRI_IO.Invoke((RCB rcb) =>
            {
                return rcb.RCBWPCBA.PCBWACIOOBJ.C_COBFA_ERRNO();
            });
        }

        public static new void __Cancel() { }
    }
}
