/*
 * Packs eight flag bytes into one byte for a COBOL caller and stores it through the BYTE
 * reference. The lowest bit of each array element becomes one bit of the result, with element 0
 * landing in the most significant bit. Status 0 on success, 1 if anything throws.
 */
using System.Diagnostics.CodeAnalysis;
namespace Pelvitia.COBOL.Subroutines {
  [SuppressMessage("Reliability", "CA2013:Do not use ReferenceEquals with value types", Justification = "<Pending>")]
  public sealed class CBL_XF4 : Program {
    private CBL_XF4() { }

    [CBLRoutine("CBL_XF4", Returning = "STATUS-CODE", TypeName = "BINARY-LONG SIGNED")]
    [return: COBOLDataAttribute("{;3;;4;8:10:0;21}")]
    public static int Procedure([CBLRoutineParam("BYTE", TypeName = "BINARY-CHAR UNSIGNED")][COBOLDataAttribute("{;3;;1;0:3:0;19}")] ref byte zaByte,
                                [CBLRoutineParam("ARRAY", TypeName = "BINARY-CHAR UNSIGNED OCCURS 8")][COBOLDataAttribute("{;c0;;8{;3;;1;0:3:0;19;60;:1:8:0}}")] COBOLData zaArray) {
      try {
        byte temp = 0x00;
        // Each pass shifts left before adding the next bit, so array 1,0,0,0,0,0,0,1 yields 0x81.
        // Missing elements still shift in a 0, so a 3-element array 1,1,1 yields 0xE0.
        for (int i = 0; i < 8; i++) {
          temp <<= 1;
          if (zaArray.Length > i) { // To avoid reading past the end of the array
            temp = (byte)((temp) | ((zaArray.Block[zaArray.Offset + i]) & (0x01)));
          }
        }
        zaByte = temp;
        return (0);
      } catch {
        return (1);
      }
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }
}
