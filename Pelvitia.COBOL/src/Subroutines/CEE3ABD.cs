/*
 * Ends the whole process with the caller's abend code as its exit code, through a COBOL-callable
 * routine that reports failure in its status return.
 */
using Pelvitia.COBOL;

namespace Pelvitia.COBOL.Subroutines {
  public sealed class CEE3ABD : Program {

    private CEE3ABD() {
    }

    [CBLRoutine("CEE3ABD", Returning = "CALL-STATUS", TypeName = "BINARY-LONG SIGNED")]
    [return: COBOLDataAttribute("{;3;;4;8:10:0;21}")]
    public static int Procedure(
      [CBLRoutineParam("ABDCODE", TypeName = "PIC S9(9) BINARY")
      ] [COBOLDataAttribute("{;2;;4;8:9:0;1}")] COBOLData zaAbcode,
      [CBLRoutineParam("TIMING", TypeName = "PIC S9(9) BINARY")
      ] [COBOLDataAttribute("{;2;;4;8:9:0;1}")] COBOLData zaClean_up
    ) {
      try {
        // The binary COBOL field is converted to a 32-bit integer, which becomes the process exit
        // code.
        System.Environment.Exit(LE_COMMON.CblToInt32(zaAbcode));
        return 0;
      } catch (System.Exception) {
        // If conversion or exiting throws, the caller gets -1 and keeps running.
        return -1;
      }
    }
  }
}
