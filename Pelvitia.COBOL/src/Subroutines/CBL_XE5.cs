/*
 * Sounds the console beep for a COBOL caller and reports the outcome as a status code: 0 when
 * Console.Beep returns normally, and 1 when it throws, with the exception discarded.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace Pelvitia.COBOL.Subroutines {
  [SuppressMessage("Reliability", "CA2013:Do not use ReferenceEquals with value types", Justification = "<Pending>")]
  public sealed class CBL_XE5 : Program {
    private CBL_XE5() { }

    [CBLRoutine("CBL_XE5", Returning = "STATUS-CODE", TypeName = "BINARY-LONG SIGNED")]
    [return: COBOLDataAttribute("{;3;;4;8:10:0;21}")]
    public static int Procedure() {
      try {
        Console.Beep();
      } catch {
        return (1);
      }
      return (0);
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }
}
