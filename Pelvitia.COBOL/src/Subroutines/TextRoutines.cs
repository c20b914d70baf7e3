using System;
using System.Diagnostics.CodeAnalysis;
namespace Pelvitia.COBOL.Subroutines {
  /// <summary>
  /// Code 1 upper-cases and code 2 lower-cases; any other code returns -1.
  /// </summary>
  public static class TextRoutines {

    [SuppressMessage("Maintainability", "MA0051:Method is too long")]
    public static short CBR_UPPER_LOWER(Int32 zaConvertType, COBOLData zaString, Int16 zaStringLength) {
      Pelvitia.COBOL.Runtime.ProgramControl.RCB rcb;
      string param1 = null;
      string resArg = null;
      byte[] buff = null;

      // A zero or negative length returns success and changes nothing.
      if (zaStringLength <= 0) {
        return 0;
      }


      if (zaString.Length < zaStringLength) {
        return (-1);
      }

      rcb = Runtime.ProgramControl.Management.JMP1GRCB(1);
      if (rcb == null) {
        return (-1);
      }

      param1 = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaString.Block, zaString.Offset, zaStringLength);
      if ((param1 == null) || (param1 == "")) {
        return (-1);
      }

      int nullPos = -1;
      // Text after a NUL is dropped, so only the part before it is converted and written back.
      nullPos = param1.IndexOf('\u0000');
      if (nullPos >= 0) {
        param1 = param1.Substring(0, nullPos);
      }

      // A shorter string is accepted only if its encoded byte count still reaches the length, so a
      // NUL inside the field ends in -1.
      if (param1.Length < zaStringLength) {
        if (rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetByteCount(param1) < zaStringLength) {
          return (-1);
        }
      }

      try {
        switch (zaConvertType) {
          case 1:
            resArg = param1.ToUpper();
            break;
          case 2:
            resArg = param1.ToLower();
            break;
          default:
            return (-1);
        }
      } catch {
        return (-1);
      }

      buff = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(resArg);
      // A case change that alters the byte count (longer would overrun the length, shorter would
      // leave old bytes after it) returns -1 and leaves the field as it was.
      if (buff.Length != zaStringLength) {
        return (-1);
      }
      Buffer.BlockCopy(buff, 0, zaString.Block, zaString.Offset, buff.Length);

      return 0;
    }
  }
}
