/*
 * Provides COBOL-callable runtime routines as sealed Program classes, each with a private
 * constructor, a static Procedure described by CBLRoutine attributes and an empty __Cancel. The
 * logic routines walk two byte ranges in step and store the result in the second range, or in the
 * only range for CBL_NOT. They return 0, or -1 if an exception stops them partway, with the
 * earlier bytes already changed. CBL_GET_OS_INFO writes platform facts into a parameter block as
 * big-endian integers, CBL_YIELD_RUN_UNIT yields the thread, and the case routines delegate to
 * TextRoutines.CBR_UPPER_LOWER.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Pelvitia.COBOL.Subroutines {
  /// <summary>
  /// Bitwise AND: byte i of data-name-2 becomes its own value AND byte i of data-name-1, for i from
  /// 0 to length - 1, so 0xF0 with 0x3C gives 0x30. A length of zero or less changes nothing and
  /// returns 0.
  /// </summary>
  public sealed class CBL_AND : Program {
    private CBL_AND() { }

    [CBLRoutine("CBL_AND", Returning = "status-code", TypeName = "PIC S9(4) COMP-5")]
    [return: COBOLDataAttribute("{;1;;2;8:4:0;15}")]
    public static short Procedure([CBLRoutineParam("data-name-1", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName1,
                                  [CBLRoutineParam("data-name-2", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName2,
                                  [CBLRoutineParam("length", TypeName = "PIC S9(9) COMP-5")][ByValue][COBOLDataAttribute("{;1;;4;8:9:0;15}")] int zaLength) {
      try {
        for (int i = 0; i < zaLength; i++) {
          zaDataName2.Block[zaDataName2.Offset + i] &= zaDataName1.Block[zaDataName1.Offset + i];
        }
      } catch {
        return (-1);
      }
      return (0);
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }

  /// <summary>
  /// Bitwise OR into data-name-2 byte by byte, so 0xF0 with 0x0F gives 0xFF; data-name-1 is only
  /// read.
  /// </summary>
  public sealed class CBL_OR : Program {
    private CBL_OR() { }

    [CBLRoutine("CBL_OR", Returning = "status-code", TypeName = "PIC S9(4) COMP-5")]
    [return: COBOLDataAttribute("{;1;;2;8:4:0;15}")]
    public static short Procedure([CBLRoutineParam("data-name-1", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName1,
                                  [CBLRoutineParam("data-name-2", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName2,
                                  [CBLRoutineParam("length", TypeName = "PIC 9(9) COMP-5")][ByValue][COBOLDataAttribute("{;1;;4;0:9:0;15}")] int zaLength) {
      try {
        for (int i = 0; i < zaLength; i++) {
          zaDataName2.Block[zaDataName2.Offset + i] |= zaDataName1.Block[zaDataName1.Offset + i];
        }
      } catch {
        return (-1);
      }
      return (0);
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }

  /// <summary>
  /// Bitwise XOR into data-name-2, so 0xFF with 0x0F gives 0xF0; applying it twice with the same
  /// data-name-1 restores the original.
  /// </summary>
  public sealed class CBL_XOR : Program {
    private CBL_XOR() { }

    [CBLRoutine("CBL_XOR", Returning = "status-code", TypeName = "PIC S9(4) COMP-5")]
    [return: COBOLDataAttribute("{;1;;2;8:4:0;15}")]
    public static short Procedure([CBLRoutineParam("data-name-1", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName1,
                                  [CBLRoutineParam("data-name-2", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName2,
                                  [CBLRoutineParam("length", TypeName = "PIC 9(9) COMP-5")][ByValue][COBOLDataAttribute("{;1;;4;0:9:0;15}")] int zaLength) {
      try {
        for (int i = 0; i < zaLength; i++) {
          zaDataName2.Block[zaDataName2.Offset + i] ^= zaDataName1.Block[zaDataName1.Offset + i];
        }
      } catch {
        return (-1);
      }
      return (0);
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }

  /// <summary>
  /// Inverts each of the first length bytes of data-name-1 in place by XOR with 0xFF, so 0x0F
  /// becomes 0xF0.
  /// </summary>
  public sealed class CBL_NOT : Program {
    private CBL_NOT() { }

    [CBLRoutine("CBL_NOT", Returning = "status-code", TypeName = "PIC S9(4) COMP-5")]
    [return: COBOLDataAttribute("{;1;;2;8:4:0;15}")]
    public static short Procedure([CBLRoutineParam("data-name-1", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName1,
                                  [CBLRoutineParam("length", TypeName = "PIC 9(9) COMP-5")][ByValue][COBOLDataAttribute("{;1;;4;0:9:0;15}")] int zaLength) {
      byte xorVal = (byte)0xff;
      try {
        for (int i = 0; i < zaLength; i++) {
          zaDataName1.Block[zaDataName1.Offset + i] ^= xorVal;
        }
      } catch {
        return (-1);
      }
      return (0);
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }

  /// <summary>
  /// Bitwise equivalence into data-name-2: each result bit is 1 where the two inputs agree.
  /// </summary>
  public sealed class CBL_EQ : Program {
    private CBL_EQ() { }


    [CBLRoutine("CBL_EQ", Returning = "status-code", TypeName = "PIC S9(4) COMP-5")]
    [return: COBOLDataAttribute("{;1;;2;8:4:0;15}")]
    public static short Procedure([CBLRoutineParam("data-name-1", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName1,
                                  [CBLRoutineParam("data-name-2", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName2,
                                  [CBLRoutineParam("length", TypeName = "PIC 9(9) COMP-5")][ByValue][COBOLDataAttribute("{;1;;4;0:9:0;15}")] int zaLength) {
      byte val = (byte)0xff;
      byte notOfFirst = 0x00;

      try {
        for (int i = 0; i < zaLength; i++) {
          // XOR with the inverse of data-name-1 equals the inverse of (a XOR b). With a = 0xF0 and
          // b = 0xC0, NOT a is 0x0F, and 0xC0 XOR 0x0F gives 0xCF, set exactly at the bits where a
          // and b match.
          notOfFirst = (byte)(zaDataName1.Block[zaDataName1.Offset + i] ^ val);
          zaDataName2.Block[zaDataName2.Offset + i] ^= notOfFirst;

        }
      } catch {
        return (-1);
      }
      return (0);
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }

  /// <summary>
  /// Bitwise implication into data-name-2: a result bit is 0 only where data-name-1 has 1 and
  /// data-name-2 has 0.
  /// </summary>
  public sealed class CBL_IMP : Program {
    private CBL_IMP() { }

    [CBLRoutine("CBL_IMP", Returning = "status-code", TypeName = "PIC S9(4) COMP-5")]
    [return: COBOLDataAttribute("{;1;;2;8:4:0;15}")]
    public static short Procedure([CBLRoutineParam("data-name-1", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName1,
                                  [CBLRoutineParam("data-name-2", TypeName = "Arbitrary item of data")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaDataName2,
                                  [CBLRoutineParam("length", TypeName = "PIC 9(9) COMP-5")][ByValue][COBOLDataAttribute("{;1;;4;0:9:0;15}")] int zaLength) {
      byte val = (byte)0xff;
      byte eqRslt = 0x00, andRslt = 0x00;

      try {
        for (int i = 0; i < zaLength; i++) {
          // a AND (a XOR b) equals a AND NOT b, and inverting that gives NOT a OR b. With a = 0xF0
          // and b = 0xC0: a XOR b = 0x30, a AND 0x30 = 0x30, and 0x30 XOR 0xFF = 0xCF.
          eqRslt = (byte)(zaDataName1.Block[zaDataName1.Offset + i] ^ zaDataName2.Block[zaDataName2.Offset + i]);
          andRslt = (byte)(zaDataName1.Block[zaDataName1.Offset + i] & eqRslt);

          zaDataName2.Block[zaDataName2.Offset + i] = (byte)(andRslt ^ val);

        }
      } catch {
        return (-1);
      }
      return (0);
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }

  public sealed class CBL_GET_OS_INFO : Program {

    /// <summary>
    /// Constructor
    /// </summary>
    private CBL_GET_OS_INFO() { }

    [CBLRoutine("CBL_GET_OS_INFO", Returning = "status-code", TypeName = "PIC S9(4) COMP-5")]
    [SuppressMessage("Maintainability", "MA0051:Method is too long")]
    [return: COBOLDataAttribute("{;1;;2;8:4:0;15}")]
    public static short Procedure([CBLRoutineParam("parameter-block", TypeName = "(group)")][COBOLDataAttribute("{;c0;;20{;2;;2;0:4:0;1}{;2;2;2;0:4:0;1}{;2;4;4;0:9:0;1}{;2;8;2;0:4:0;1}{;2;10;2;0:4:0;1}{;2;12;2;0:4:0;1}{;2;14;2;0:4:0;1}{;2;16;4;0:9:0;1}}")] COBOLData zaParamsBlock) {
      short osSystemType = 0; // OS platform
      short is2ByteCharMode = 0; // Checks whether current mode is single or double byte mode
      short isEteMode = 0; // ETE mode
      short ccidslocalecodepage = 0; // Current CCSID/localcode page
      short iscodesetsame = 0; //code set type
      Int32 isLittleEndian = 0;
      Int32 osVersion = 0;

      byte[] buff = new byte[2];   // 2 byte buffer to hold short values, initialized to 2 byte size
      int bufferOffset = 0;   // Value which stores the buffer traveller which handles all buffer containing content

      OperatingSystem osName = Environment.OSVersion;
      try {
        // Only Windows NT-family platforms are handled; any other returns -1 before the block is
        // written.
        if (osName.Platform == PlatformID.Win32NT) {
          osSystemType = 131; // 16#83
          // Major goes into the top byte, minor into the next byte and build into the low 16 bits:
          // version 10.0.19045 gives 10 * 16777216 + 19045 = 167791205.
          osVersion = (osName.Version.Major * 65536 * 256) + (osName.Version.Minor * 65536) + (osName.Version.Build);
        } else {
          return -1; // exit with return null
        }
        // The double-byte flag is set when the current culture's ANSI code page is not
        // single-byte; a failure to load that encoding returns -1.
        if (!System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage).IsSingleByte) {
          is2ByteCharMode = 1;
        }
        ccidslocalecodepage = (short)Pelvitia.COBOL.Runtime.Environment.Encoding.Default.CodePage;
        // The ETE flag depends on the runtime's default encoding being code page 932.
        if (ccidslocalecodepage == 932) {
          isEteMode = 1;
        }
        iscodesetsame = 0;
        isLittleEndian = 0;
        // After these resets, the code-set, byte-order and code-page fields are always written as
        // 0; the code page was needed only for the test above.
        ccidslocalecodepage = 0;

      } catch { return -1; }

      // Implementation logic: As Byte Buffers can only be converted in to a single type at a time it is required to convert each time
      //                       Hence convert each unit 
      buff = new byte[2]; //short buffer is used to convert all short values
      // Writing starts 2 bytes into the block, leaving its first two bytes as the caller set them.
      // From there the layout is: offset 2 OS type (2 bytes), 4 version (4), 8 double-byte flag
      // (2), 10 ETE flag (2), 12 code page (2), 14 code-set flag (2), 16 byte-order flag (4), 20
      // bytes in all.
      bufferOffset = zaParamsBlock.Offset;
      bufferOffset += buff.Length;

      // Each value is converted, reversed to big-endian on little-endian hosts, and copied; the OS
      // type 131 is written as 00 83.
      buff = BitConverter.GetBytes(osSystemType);
      if (BitConverter.IsLittleEndian) Array.Reverse(buff);
      Buffer.BlockCopy(buff, 0, zaParamsBlock.Block, bufferOffset, buff.Length);//for prev value
      bufferOffset += buff.Length; // save last buff value to continue writing to next byte

      buff = BitConverter.GetBytes(osVersion);
      if (BitConverter.IsLittleEndian) Array.Reverse(buff);
      Buffer.BlockCopy(buff, 0, zaParamsBlock.Block, bufferOffset, buff.Length);
      bufferOffset += buff.Length;

      buff = BitConverter.GetBytes(is2ByteCharMode);
      if (BitConverter.IsLittleEndian) Array.Reverse(buff);
      Buffer.BlockCopy(buff, 0, zaParamsBlock.Block, bufferOffset, buff.Length);
      bufferOffset += buff.Length;

      buff = BitConverter.GetBytes(isEteMode);
      if (BitConverter.IsLittleEndian) Array.Reverse(buff);
      Buffer.BlockCopy(buff, 0, zaParamsBlock.Block, bufferOffset, buff.Length);
      bufferOffset += buff.Length;

      buff = BitConverter.GetBytes(ccidslocalecodepage);
      if (BitConverter.IsLittleEndian) Array.Reverse(buff);
      Buffer.BlockCopy(buff, 0, zaParamsBlock.Block, bufferOffset, buff.Length);
      bufferOffset += buff.Length;

      buff = BitConverter.GetBytes(iscodesetsame);
      if (BitConverter.IsLittleEndian) Array.Reverse(buff);
      Buffer.BlockCopy(buff, 0, zaParamsBlock.Block, bufferOffset, buff.Length);
      bufferOffset += buff.Length;

      buff = BitConverter.GetBytes(isLittleEndian);
      if (BitConverter.IsLittleEndian) Array.Reverse(buff);
      Buffer.BlockCopy(buff, 0, zaParamsBlock.Block, bufferOffset, buff.Length);
      bufferOffset += buff.Length;

      return 0;
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }

  /// <summary>
  /// Thread.Yield offers the rest of the time slice to another ready thread; its result, whether a
  /// switch happened, is ignored and 0 is returned.
  /// </summary>
  public sealed class CBL_YIELD_RUN_UNIT : Program {
    private CBL_YIELD_RUN_UNIT() { }

    [CBLRoutine("CBL_YIELD_RUN_UNIT", Returning = "status-code")]
    public static int Procedure() {
      try {
        Thread.Yield();
      } catch {
        return -1;
      }
      return 0;
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }

  /// <summary>
  /// A plain holder of thirteen 2-byte fields with no logic; a new instance has every field at 0.
  /// </summary>
  public class SPLIT_JOIN_PARM {

    public short SPLIT_JOIN_PARMS_LENG;             //S9(04) BINARY Input
    public short SPLIT_JOIN_FLAGS_1;                //S9(04) BINARY Input
    public short SPLIT_JOIN_FLAGS_2;                //S9(04) BINARY Outut
    public short SPLIT_JOIN_PATHNAME_START;         //S9(04) BINARY Output
    public short SPLIT_JOIN_PATHNAME_LENG;          //S9(04) BINARY Output
    public short SPLIT_JOIN_BASENAME_START;         //S9(04) BINARY Output
    public short SPLIT_JOIN_BASENAME_LENG;          //S9(04) BINARY Output
    public short SPLIT_JOIN_EXTENSION_START;        //S9(04) BINARY Output
    public short SPLIT_JOIN_EXTENSION_LENG;         //S9(04) BINARY Output
    public short SPLIT_JOIN_TOTAL_LENG;             //S9(04) BINARY Output
    public short SPLIT_JOIN_SPLIT_FIELD_LENG;       //S9(04) BINARY Output
    public short SPLIT_JOIN_JOIN_FIELD_LENG;        //S9(04) BINARY Output
    public short SPLIT_JOIN_DRIVE_INFO_LENG;        //S9(04) BINARY Output

    public SPLIT_JOIN_PARM() { }
  }

  /// <summary>
  /// Upper-cases the first length bytes of the string in place by passing TEXT_ROUTINES.UPPER to
  /// CBR_UPPER_LOWER, which uses the current culture's ToUpper. Length 0 or less returns 0 and
  /// changes nothing. It returns -1 if the field is shorter than length, the text is empty or ends
  /// early at a NUL, or the case change alters the encoded byte count.
  /// </summary>
  public sealed class CBL_TOUPPER : Program {
    private CBL_TOUPPER() { }


    [CBLRoutine("CBL_TOUPPER", Returning = "status-code", TypeName = "PIC S9(4) COMP-5")]
    [return: COBOLDataAttribute("{;1;;2;8:4:0;15}")]
    public static short Procedure([CBLRoutineParam("string", TypeName = "PIC X(n)")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaString,
                                  [CBLRoutineParam("length", TypeName = "PIC 9(4) COMP-5")][ByValue][COBOLDataAttribute("{;1;;2;0:4:0;15}")] short zaStringLength) {
      return TextRoutines.CBR_UPPER_LOWER((int)TEXT_ROUTINES.UPPER, zaString, zaStringLength);
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }

  /// <summary>
  /// Works like CBL_TOUPPER but passes TEXT_ROUTINES.LOWER, so the same length, NUL and byte-count
  /// checks apply.
  /// </summary>
  public sealed class CBL_TOLOWER : Program {
    private CBL_TOLOWER() { }

    [CBLRoutine("CBL_TOLOWER", Returning = "status-code", TypeName = "PIC S9(4) COMP-5")]
    [return: COBOLDataAttribute("{;1;;2;8:4:0;15}")]
    public static short Procedure([CBLRoutineParam("string", TypeName = "PIC X(n)")][COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaString,
                                  [CBLRoutineParam("length", TypeName = "PIC 9(4) COMP-5")][ByValue][COBOLDataAttribute("{;1;;2;0:4:0;15}")] short zaStringLength) {
      return TextRoutines.CBR_UPPER_LOWER((int)TEXT_ROUTINES.LOWER, zaString, zaStringLength);
    }

    public static void __Cancel() {
      // We don't have anything to do here at the moment
    }
  }
}
