/*
 * Backs the COBOL file-system routines: creating, deleting and changing directories; deleting,
 * renaming and copying files; reporting a file's size and last-write time; and resolving a name
 * that starts with an environment variable against that variable's ';'-separated list of paths.
 * The routines that take COBOLData first fetch the run unit's control block with JMP1GRCB(1) and
 * decode the field with its LIAENCODING_X encoding. They then pass the text through
 * CBL_PARSEFILENAME and reject empty names or names over 255 characters before touching System.IO.
 * Numbers exchanged with COBOL are big-endian, byte-reversed on little-endian hosts both when read
 * and when written. CBL_LOCATE handles the field layout and hands the search to CBL_LOCATE_ROOT.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Pelvitia.COBOL.Subroutines {
  public static class FileRoutines {

    /// <summary>
    /// This function trims leading spaces from the given string and cuts it at the first NUL character,
    /// or also at the first space if the zaIsSpaceMentioned flag is true. Trailing spaces are dropped,
    /// as the Windows file system drops them from a name.
    /// </summary>
    /// <param name="zaInputString">Input String</param>
    /// <param name="zaIsSpaceMentioned">Flag to specify whether search for Space character is to be done or not</param>
    /// <returns>String after spaces are removed may be partial string</returns>
    public static string CBL_PARSEFILENAME(string zaInputString, bool zaIsSpaceMentioned) {
      string retString = zaInputString;
      char[] searchChars = new char[] {' ', (char)0x00 };
      int pos = -1;

      // Callers test the decoded text for null before calling, so only the empty string is
      // short-circuited here.
      if (retString == "") {
        return retString;
      }
      retString = retString.TrimStart(' ');

      // Worked example: "  A B \0x" with the flag false is cut at the NUL to "A B " and trimmed to
      // "A B". With the flag true, the cut falls at the first space after the leading trim, giving
      // "A".
      if (zaIsSpaceMentioned) {
        pos = retString.IndexOfAny(searchChars);
      } else {
        pos = retString.IndexOf(((char)0x00));
      }


      if (pos >= 0) {
        retString = retString.Substring(0, pos);
      }

      // Leading spaces were removed before the search, so they never become the cut point;
      // trailing spaces left before a NUL are removed here.
      return retString.TrimEnd(' ');
    }

    /// <summary>
    /// Checks whether the @CBR_READ_DIR environment variable is set to "FJ"
    /// </summary>
    /// <returns>
    /// 1: The variable is set to "FJ"<br />
    /// 0: Otherwise
    /// </returns>
    public static short CBL_YFJENV() {
      String envChar = null;

      envChar = System.Environment.GetEnvironmentVariable("@CBR_READ_DIR");

      // Returns 1 only for exactly "FJ": the comparison is ordinal and case-sensitive, and an
      // unset variable gives null, which returns 0.
      if ((envChar != null) && envChar.Equals("FJ")) {
        return 1;
      }

      return 0;
    }

    /// <summary>
    /// Runs one directory or file operation on a name taken from a COBOL field: code 1 creates a
    /// directory, 2 deletes a directory, 3 makes it the process's current directory, and 4 deletes
    /// a file. Returns 0 on success. Returns -1 when the control block or name is unusable, the
    /// target already exists for 1, the target is missing for 2 and 4, or System.IO throws. Any
    /// other code does nothing and returns 0.
    /// </summary>
    [SuppressMessage("Maintainability", "MA0051:Method is too long")]
    public static short CBL_CREATE_DELETE_CHANGE(Int32 zaConvertType, COBOLData zaString, Boolean zaOpFlag) {
      Pelvitia.COBOL.Runtime.ProgramControl.RCB rcb;
      string param1 = null;

      rcb = Runtime.ProgramControl.Management.JMP1GRCB(1);

      if (rcb == null) {
        return (-1);
      }

      // The whole field is decoded, padding included; CBL_PARSEFILENAME then drops the padding,
      // and zaOpFlag decides whether an embedded space also ends the name.
      param1 = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaString.Block, zaString.Offset, zaString.Length);

      if (param1 == null) {
        return (-1);
      }
      param1 = CBL_PARSEFILENAME(param1, zaOpFlag);

      // The 255 limit counts characters after trimming, so a 300-byte field holding a 20-character
      // name passes.
      if ((param1 == "") || (param1.Length > 255)) {
        return (-1);
      }

      try {
        switch (zaConvertType) {
          case 1:
            //CBL_CREATE command
            if (System.IO.Directory.Exists(param1)) {
              return (-1);
            }
            // CreateDirectory also creates any missing parent directories, so "a\b\c" succeeds
            // when only "a" exists.
            System.IO.Directory.CreateDirectory(param1);
            break;

          case 2:
            //CBL_DELETE
            if (System.IO.Directory.Exists(param1)) {
              // The non-recursive Delete throws when the directory is not empty, and the catch
              // below turns that into -1.
              System.IO.Directory.Delete(param1);
            } else {
              return (-1);
            }
            break;

          case 4:
            //Delete file
            if (System.IO.File.Exists(param1)) {
              System.IO.File.Delete(param1);
            } else {
              return (-1);
            }
            break;

          case 3:
            //CBL_CHANGE_DIR
            System.IO.Directory.SetCurrentDirectory(param1);
            break;
        }
      } catch {
        return (-1);
      }

      return (0);
    }

    /// <summary>
    /// Renames (code 5) or copies (code 6) a file. Both names are decoded and trimmed under the
    /// same zaOpFlag, and each is checked for emptiness and the 255-character limit. Returns 0 on
    /// success and -1 on any failure; other codes do nothing and return 0.
    /// </summary>
    [SuppressMessage("Maintainability", "MA0051:Method is too long")]
    public static short CBL_RENAME_COPY(Int32 zaConvertType, COBOLData zaSourceString, COBOLData zaDestString, Boolean zaOpFlag) {
      Pelvitia.COBOL.Runtime.ProgramControl.RCB rcb;
      string param1 = null;
      string param2 = null;

      rcb = Runtime.ProgramControl.Management.JMP1GRCB(1);
      if (rcb == null) {
        return (-1);
      }
      param1 = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaSourceString.Block, zaSourceString.Offset, zaSourceString.Length);
      param2 = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaDestString.Block, zaDestString.Offset, zaDestString.Length);

      if ((param1 == null) || (param2 == null)) {
        return (-1);
      }
      param1 = CBL_PARSEFILENAME(param1, zaOpFlag);
      param2 = CBL_PARSEFILENAME(param2, zaOpFlag);

      if ((param1 == "") || (param1.Length > 255)) {
        return (-1);
      }
      if ((param2 == "") || (param2.Length > 255)) {
        return (-1);
      }

      try {
        switch (zaConvertType) {
          case 5:
            // The two-argument File.Move does not overwrite, so an existing destination throws and
            // returns -1, unlike the copy below.
            System.IO.File.Move(param1, param2);
            break;

          case 6:
            // Passing true lets the copy replace an existing destination file.
            System.IO.File.Copy(param1, param2, true);
            break;
        }
      } catch {
        return (-1);
      }

      return (0);
    }

    /// <summary>
    /// Writes a file's size and last-write time into the details field as big-endian binary. The
    /// layout is an 8-byte size at the field's offset, then 2-byte day, month, year, hour, minute,
    /// second and hundredths of a second, 22 bytes in all. Returns -1 before writing anything when
    /// the name is unusable or names no file, and 0 after writing.
    /// </summary>
    [SuppressMessage("Maintainability", "MA0051:Method is too long")]
    public static short CBL_CHECK_FILE(COBOLData zaFileName, COBOLData zaFileDetails, Boolean zaOpFlag) {
      Pelvitia.COBOL.Runtime.ProgramControl.RCB rcb;
      string param1 = null;
      byte[] buff = null; //Temporary holding buffr to write each short or word

      rcb = Runtime.ProgramControl.Management.JMP1GRCB(1);
      if (rcb == null) {
        return (-1);
      }

      param1 = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaFileName.Block, zaFileName.Offset, zaFileName.Length);

      if (param1 == null) {
        return (-1);
      }
      param1 = CBL_PARSEFILENAME(param1, zaOpFlag);

      if ((param1 == "") || (param1.Length > 255)) {
        return (-1);
      }

      try {
        // File.Exists is false for a directory, so a directory name returns -1 like a missing
        // file.
        if (!System.IO.File.Exists(param1)) {
          return (-1);
        }
      } catch {
        return (-1);
      }

      // The writes below are outside any try block, so the details field must hold at least 22
      // bytes from its offset or the exception reaches the caller.
      FileInfo fi = new FileInfo(param1);
      int bufferptr = zaFileDetails.Offset;

      // On a little-endian host the 8 bytes are reversed to put the most significant byte first,
      // so a size of 1000 is written as 00 00 00 00 00 00 03 E8.
      buff = BitConverter.GetBytes(fi.Length);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaFileDetails.Block, bufferptr, buff.Length);
      bufferptr += buff.Length; //move buffer pointer to next value/pos

      // LastWriteTime is in local time; each part is cast to Int16 so it occupies two bytes, for
      // example day 5 as 00 05.
      buff = BitConverter.GetBytes((Int16)fi.LastWriteTime.Day);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaFileDetails.Block, bufferptr, buff.Length);
      bufferptr += buff.Length; //move buffer pointer to next value/pos

      buff = BitConverter.GetBytes((Int16)fi.LastWriteTime.Month);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaFileDetails.Block, bufferptr, buff.Length);
      bufferptr += buff.Length; //move buffer pointer to next value/pos

      buff = BitConverter.GetBytes((Int16)fi.LastWriteTime.Year);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaFileDetails.Block, bufferptr, buff.Length);
      bufferptr += buff.Length; //move buffer pointer to next value/pos

      buff = BitConverter.GetBytes((Int16)fi.LastWriteTime.Hour);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaFileDetails.Block, bufferptr, buff.Length);
      bufferptr += buff.Length; //move buffer pointer to next value/pos

      buff = BitConverter.GetBytes((Int16)fi.LastWriteTime.Minute);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaFileDetails.Block, bufferptr, buff.Length);
      bufferptr += buff.Length; //move buffer pointer to next value/pos

      buff = BitConverter.GetBytes((Int16)fi.LastWriteTime.Second);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaFileDetails.Block, bufferptr, buff.Length);
      bufferptr += buff.Length; //move buffer pointer to next value/pos

      // Milliseconds are cut to hundredths by integer division, so 987 ms is written as 98.
      buff = BitConverter.GetBytes((Int16)(fi.LastWriteTime.Millisecond / 10));
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaFileDetails.Block, bufferptr, buff.Length);

      return 0;
    }

    #region CBL_LOCATE
    /// <summary>
    /// Resolves a file name, possibly starting with $VAR, through CBL_LOCATE_ROOT and writes the
    /// results back to the COBOL fields. The real-file field is a 2-byte big-endian size followed
    /// by a text area. The user mode, existence flag and path flag are 2-byte big-endian values.
    /// Setup failures return 255 and leave every output field untouched; otherwise the outputs are
    /// written and the status from CBL_LOCATE_ROOT is returned.
    /// </summary>
    [SuppressMessage("Maintainability", "MA0051:Method is too long")]
    public static short CBL_LOCATE(COBOLData zaFileName, COBOLData zaUserMode, COBOLData zaRealFile, COBOLData zaExistFlag, COBOLData zaPathFlag, Boolean zaOpFlag) {
      Pelvitia.COBOL.Runtime.ProgramControl.RCB rcb;
      short userMode = 0, realFileSize = 0;
      short existFlag = 0, pathFlag = 0;
      string fileName = null;
      string realFile = null;
      byte[] buff = null;

      rcb = Runtime.ProgramControl.Management.JMP1GRCB(1);
      if (rcb == null) {
        return ((short)255);
      }

      fileName = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaFileName.Block, zaFileName.Offset, zaFileName.Length);
      // The text after the 2-byte size prefix is decoded because mode 2 continues from the path a
      // previous call left there.
      realFile = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaRealFile.Block, zaRealFile.Offset + 2, zaRealFile.Length - 2);

      if (fileName == null) {
        return ((short)255);
      }
      fileName = CBL_PARSEFILENAME(fileName, zaOpFlag);

      if ((fileName == "") || (fileName.Length > 255)) {
        return ((short)255);
      }

      if (realFile == null) {
        return ((short)255);
      }

      //Convert the 2 byte to short value for user mode parameter
      buff = new byte[2];
      // The first two bytes of the user-mode field are read big-endian, so bytes 00 02 give mode
      // 2.
      Buffer.BlockCopy(zaUserMode.Block, zaUserMode.Offset, buff, 0, buff.Length);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      userMode = BitConverter.ToInt16(buff, 0);

      //Convert the 2 byte to short value for real file size parameter
      Buffer.BlockCopy(zaRealFile.Block, zaRealFile.Offset, buff, 0, buff.Length);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      realFileSize = BitConverter.ToInt16(buff, 0);

      //Process the logic by calling CBL_LOCATE_ROOT private function 
      Int16 retVal = CBL_LOCATE_ROOT(fileName, userMode, realFileSize, ref realFile, ref existFlag, ref pathFlag);

      //Copy the path string in real file buffer
      byte[] buffer = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(realFile);
      // buff.Length is 2 here, so the text area is the field length minus the prefix. The area is
      // filled with spaces first so a shorter path leaves none of the previous text behind.
      string spaceString = new string(' ', zaRealFile.Length - buff.Length);
      byte[] spaceBytes = rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(spaceString);
      Buffer.BlockCopy(spaceBytes, 0, zaRealFile.Block, (zaRealFile.Offset + buff.Length), Math.Min(spaceBytes.Length, zaRealFile.Length - buff.Length));
      // The encoded path is then copied over the spaces and truncated to the area; the 2-byte
      // prefix is left as it was.
      Buffer.BlockCopy(buffer, 0, zaRealFile.Block, (zaRealFile.Offset + buff.Length), Math.Min(buffer.Length, zaRealFile.Length - buff.Length));

      //Copy area for output for Existence parameter
      buff = BitConverter.GetBytes(existFlag);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaExistFlag.Block, zaExistFlag.Offset, buff.Length);

      //Copy area for output for PathFlag parameter
      buff = BitConverter.GetBytes(pathFlag);
      if (BitConverter.IsLittleEndian) {
        Array.Reverse(buff);
      }
      Buffer.BlockCopy(buff, 0, zaPathFlag.Block, zaPathFlag.Offset, buff.Length);

      return retVal;
    }
    //Root function performs required actions as described in COBOL Dev Guide
    [SuppressMessage("Maintainability", "MA0051:Method is too long")]
    public static short CBL_LOCATE_ROOT(string zaFileName, Int16 zaUserMode, Int16 zaRealFileSize, ref string zaRealFileBuff, ref Int16 zaExistFlag, ref Int16 zaPathFlag) {
      // The search returns 0 when a path was produced, 1 when the named environment variable is
      // unset, 2 when mode 2 finds no entry after the previous one, 3 when the produced path is
      // longer than zaRealFileSize, and 255 for an invalid mode or any exception. Exist flag 3
      // means the path opened for reading; path flag 1 means the path came from the environment
      // variable.
      Int32 currentIndex = 0, pos = 0;
      FileStream fs = null;
      int firstMatchEnvPathPos = 0, firstMatchedEnvEndPos = 0;
      int filePathStartPos = 0;
      string eValue = null; // This will contain Environment Variable string

      string currValue = null, firstMatchVar = null, localVar = null;

      try {

        // The caller has rejected empty names, so index 0 exists; a name without a leading '$' is
        // used as it is.
        if (zaFileName[0] != '$') {
          zaExistFlag = 0;
          zaPathFlag = 0;

          // A 90-character name against a size of 80 returns 3 before anything is written to the
          // buffer.
          if ((short)zaFileName.Length > zaRealFileSize) {
            return 3;
          }

          // The buffer is set before the mode check, so a mode other than 0 returns 255 with the
          // name already in it.
          zaRealFileBuff = zaFileName;

          //Only user mode 0 is valid for a file name without environment variable
          if (zaUserMode != 0) {
            return 255;
          }

          try {
            // Opening for read with ReadWrite sharing tests that the file exists and is readable
            // even while another process has it open. A failure returns 0 with the exist flag left
            // at 0.
            fs = File.Open(zaFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
          } catch { return 0; }
          zaExistFlag = 3;
          fs.Close();

        } else {
          //File name with Environment Variable
          pos = zaFileName.IndexOf('\\');

          string envname = zaFileName.Substring(1, pos - 1);

          filePathStartPos = pos;
          eValue = Environment.GetEnvironmentVariable(envname);
          if (eValue == null) {
            zaExistFlag = 0;
            zaPathFlag = 0;
            return 1;
          }
          // The appended NUL ends the last entry the same way ';' ends the others, so each loop
          // below can treat both as terminators.
          eValue += "\0";

          switch (zaUserMode) {
            //If User Mode is 0 search env value from begining
            case 0:
              // Mode 0 tries each entry in turn. With DATA = "C:\x;D:\y", the ';' at index 4
              // builds "C:\x\a.txt" from Substring(0, 4). If that fails to open, currentIndex
              // becomes 6, and the NUL at index 9 builds "D:\y\a.txt" from Substring(5, 4).
              // currentIndex stays one past the start of the current entry, which the loop
              // condition and the substring both rely on.
              currentIndex = 1; //Begining index of environment variable value
              for (int eValueIndex = 0; (eValueIndex < eValue.Length) && (eValue[currentIndex] != 0x00); eValueIndex++) {
                if ((eValue[eValueIndex] == ';') || (eValue[eValueIndex] == 0x00)) {

                  currValue = "";
                  currValue = eValue.Substring(currentIndex - 1, eValueIndex - (currentIndex - 1));
                  currValue += zaFileName.Substring(filePathStartPos);

                  fs = null;
                  try {
                    fs = File.Open(currValue, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                  } catch {
                    // Only the first entry's candidate is remembered; mode 0 returns it with exist
                    // flag 0 when no entry opens.
                    if (currentIndex == 1) {
                      localVar = "";
                      localVar = currValue;
                    }
                    currentIndex = eValueIndex + 2;
                    continue;
                  }

                  // The length limit is checked only for a path that opened, and 3 is returned
                  // without changing the buffer.
                  if ((short)currValue.Length > zaRealFileSize) {
                    return 3;
                  }
                  zaRealFileBuff = "";
                  zaRealFileBuff = currValue;
                  zaExistFlag = 3;
                  zaPathFlag = 1;
                  fs.Close();
                  return 0;
                }
              }

              //Found value is not valid so return not found status
              if ((short)localVar.Length > zaRealFileSize) {
                return 3;
              }
              zaRealFileBuff = localVar;
              zaExistFlag = 0;
              zaPathFlag = 1;
              return 0;
            //If User mode is 1, return first possible environment value
            case 1:
              // Mode 1 returns the first entry plus the suffix without testing the file, e.g.
              // "C:\x\a.txt" for the example above. If no terminator is reached, as with a
              // one-character value, the switch breaks and the method returns 0 without setting
              // any output.
              currentIndex = 1; //Begining index of environment variable value
              for (int eValueIndex = 0; (eValueIndex < eValue.Length) && (eValue[currentIndex] != 0x00); eValueIndex++) {
                if ((eValue[eValueIndex] == ';') || (eValue[eValueIndex] == 0x00)) {
                  localVar = "";
                  localVar = eValue.Substring(0, eValueIndex);
                  localVar += zaFileName.Substring(filePathStartPos);

                  if ((short)localVar.Length > zaRealFileSize) {
                    return 3;
                  }
                  zaRealFileBuff = "";
                  zaRealFileBuff = localVar;
                  zaExistFlag = 0;
                  zaPathFlag = 1;
                  return 0;
                }
              }

              break;
            //If User mode is 2, return the path that follows the one given in the real file buffer
            case 2:
              // Mode 2 continues a search: the directory part of the path left in the buffer
              // (everything before its last backslash) is looked up among the entries, and the
              // entry after it is returned. With the buffer "C:\x\a.txt", "C:\x" matches the first
              // entry and the next terminator yields "D:\y\a.txt". A buffer path without a
              // backslash makes Substring throw, returning 255.
              currValue = "";
              currValue = zaRealFileBuff;
              if (currValue != null) {
                firstMatchEnvPathPos = currValue.LastIndexOf("\\");
                localVar = "";
                localVar = currValue.Substring(0, firstMatchEnvPathPos);
              }

              currentIndex = 0; //Begining index of environment variable value

              for (int eValueIndex = 0; (eValueIndex < eValue.Length) && (eValue[currentIndex] != 0x00); eValueIndex++) {
                if ((eValue[eValueIndex] == ';') || (eValue[eValueIndex] == 0x00)) {
                  currValue = "";
                  // One trailing backslash is dropped from the entry so "C:\x\" still matches
                  // "C:\x".
                  if (eValue[eValueIndex - 1] == '\\') {
                    currValue = eValue.Substring(currentIndex, (eValueIndex - 1) - currentIndex);
                  } else {
                    currValue = eValue.Substring(currentIndex, eValueIndex - currentIndex);
                  }

                  //For matched first time, get final value
                  if (firstMatchedEnvEndPos == 1) {
                    firstMatchVar = "";
                    firstMatchVar = currValue;
                    firstMatchVar += zaFileName.Substring(filePathStartPos);

                    if ((short)firstMatchVar.Length > zaRealFileSize) {
                      return 3;
                    }

                    zaRealFileBuff = "";
                    zaRealFileBuff = firstMatchVar;
                    zaExistFlag = 0;
                    zaPathFlag = 1;
                    return 0;
                  }

                  if (currValue.Equals(localVar)) {
                    firstMatchedEnvEndPos = 1;
                  }
                  currentIndex = eValueIndex + 1;
                }
              }

              //If variable part does not match then return 2
              zaExistFlag = 0;
              zaPathFlag = 0;
              return 2;

            default:
              return 255;

          }
        }
      } catch {
        return 255;
      }
      return 0;
    }
    #endregion CBL_LOCATE
  }
}
