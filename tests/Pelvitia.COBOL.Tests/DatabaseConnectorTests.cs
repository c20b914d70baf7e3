using System;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Subroutines;
using Xunit;
using static Pelvitia.COBOL.Tests.CompiledProgram;

namespace Pelvitia.COBOL.Tests
{
    /// <summary>
    /// Database connector sessions (COB_PRDB_*), called by a compiled program; the runtime
    /// loads the connector by name from the application folder.
    /// </summary>
    public class DatabaseConnectorTests
    {
        private static class PRDBPROG
        {
            private static readonly LIA lia = Describe("PRDBPROG", typeof(PRDBPROG));

            internal static void Procedure(Action<ILI> body)
            {
                Run.In(lia, body);
            }
        }

        /// <summary>
        /// START, SET, TRAN, AUTH and END act on the session named; a session never started or
        /// already ended is refused (-201).
        /// </summary>
        [Fact]
        public void SessionsStartSwitchAndEnd()
        {
            PRDBPROG.Procedure(ili =>
            {
                RCB rcb = Management.JMP1GRCB(1);
                COBOLData first = Data("SESSION-A".PadRight(30)), second = Data("SESSION-B".PadRight(30));
                COBOLData unknown = Data("SESSION-X".PadRight(30));
                Assert.Equal(0, COB_PRDB_START.Procedure(first));
                IntPtr a = rcb.RCBGCMPB;
                Assert.Equal(0, COB_PRDB_START.Procedure(second));
                Assert.NotEqual(a, rcb.RCBGCMPB);
                Assert.Equal(-1, COB_PRDB_START.Procedure(first));
                Assert.Equal(0, COB_PRDB_SET.Procedure(first));
                Assert.Equal(a, rcb.RCBGCMPB);
                Assert.Equal(0, COB_PRDB_TRAN.Procedure(first, 0));
                Assert.Equal(-201, COB_PRDB_TRAN.Procedure(unknown, 0));
                COBOLData error = Item(17);
                Assert.Equal(-201, COB_PRDB_AUTH.Procedure(unknown, Item(532), error));
                Assert.Equal(-201, BitConverter.ToInt32(error.Block, 0));

                Assert.Equal(0, COB_PRDB_END.Procedure(first));
                Assert.Equal(IntPtr.Zero, rcb.RCBGCMPB);
                Assert.Equal(-201, COB_PRDB_END.Procedure(first));
                Assert.Equal(-201, COB_PRDB_TRAN.Procedure(first, 0));
                Assert.Equal(-201, COB_PRDB_SET.Procedure(first));
                Assert.Equal(0, COB_PRDB_END.Procedure(second));
            });
        }
    }
}
