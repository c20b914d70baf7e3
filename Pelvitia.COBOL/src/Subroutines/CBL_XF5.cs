/*
 * Unpacks one byte into up to eight bytes of a COBOL array, most significant bit first, each byte
 * set to 1 or 0; the status returned is 0, or 1 if any exception is thrown.
 */
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.Environment;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class CBL_XF5 : Pelvitia.COBOL.Program
    {
        private CBL_XF5()
        {
        }

        [global::Pelvitia.COBOL.CBLRoutine("CBL_XF5", Returning = "STATUS-CODE", TypeName = "BINARY-LONG SIGNED")]
        [return: global::Pelvitia.COBOL.COBOLData("{;3;;4;8:10:0;21}")]
        public static int Procedure([global::Pelvitia.COBOL.CBLRoutineParam("BYTE", TypeName = "BINARY-CHAR UNSIGNED"), global::Pelvitia.COBOL.COBOLData("{;3;;1;0:3:0;19}")] ref byte zaByte, [global::Pelvitia.COBOL.CBLRoutineParam("ARRAY", TypeName = "BINARY-CHAR UNSIGNED OCCURS 8"), global::Pelvitia.COBOL.COBOLData("{;c0;;8{;3;;1;0:3:0;19;60;:1:8:0}}")] global::Pelvitia.COBOL.COBOLData zaArray)
        {
            try
            {
                byte tempByte = zaByte;
                for (int i = 0; i < 8; i++)
                {
                    // An array shorter than eight items gets only the leading bits.
                    if (zaArray.Length <= i)
                    {
                        break;
                    }
                    // Example: 0xA0 gives 1,0,1,0,0,0,0,0; each pass tests bit 7, and the shift
                    // drops the top bit because tempByte stays a byte.
                    zaArray.Block[zaArray.Offset + i] = (byte)((tempByte & 128) != 0 ? 1 : 0);
                    tempByte <<= 1;
                }
                return 0;
            }
            catch
            {
                return 1;
            }
        }

        public static new void __Cancel()
        {
        }

    }
}
