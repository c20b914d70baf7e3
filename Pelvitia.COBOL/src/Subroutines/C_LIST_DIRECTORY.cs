/*
 * Implements C$LIST_DIRECTORY, a handle-based directory walk in which each overload serves one
 * operation and checks its opcode. Open builds a DirectoryFileList from a formatted directory path
 * and a trimmed pattern, registers it with ObjectManagement and returns the handle. Next looks
 * that object up by handle and returns one name per call, files before directories; one overload
 * can also fill a file-information group through CopyOutput. Close removes the object. The
 * expected order is open, then next until it returns -1, then close.
 */
using System;
using System.IO;
using Pelvitia.COBOL.Runtime;

namespace Pelvitia.COBOL.Subroutines
{
    public sealed class C_LIST_DIRECTORY : Program
    {
        #region lifecycle methods
        private C_LIST_DIRECTORY() { }
        #endregion lifecycle methods

        #region public methods
        // LISTDIR-OPEN
        [CBLRoutine("C$LIST_DIRECTORY", Returning= "STATUS-CODE",
       TypeName= "PIC S9(9) COMP-5")]
        [AcRoutine]
        [return: COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure(
            [CBLRoutineParam("LISTDIR-OPEN",
            TypeName= "BINARY-SHORT SIGNED")] [COBOLData("{;3;;2;8:5:0;20}")] short zaopcode,
            [CBLRoutineParam("DIR-NAME ",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaDirname,
            [CBLRoutineParam("PATTERN",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaPattern)
        {
            // The argument shape already selects this overload, yet the opcode must still equal
            // the open code. A mismatch returns -1 without reading or writing any argument.
            if (zaopcode == (int)ListDir.ListDirOpenOpCode)
            {
                return LISTDIR_OPEN(zaDirname, zaPattern);
            }
            return -1;
        }

        // LISTDIR-NEXT - 1
        [CBLRoutine("C$LIST_DIRECTORY", Returning= "STATUS-CODE",
            TypeName= "PIC S9(4) COMP-5")]
        [AcRoutine]
        [return: COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure(
            [CBLRoutineParam("LISTDIR-NEXT",
            TypeName= "BINARY-SHORT SIGNED")] [COBOLData("{;3;;2;8:5:0;20}")] short zaopcode,
            [CBLRoutineParam("DIR-HANDLE",
            TypeName= "BINARY-LONG SIGNED")] [COBOLData("{;3;;4;8:10:0;21}")] int zaHandle,
            [CBLRoutineParam("FILENAME",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaFilename)
        {
            // This overload and the information overload share the get-next opcode; only the
            // parameter count chooses between them.
            if (zaopcode == (int)ListDir.ListDirGetNextOpCode)
            {
                return LISTDIR_NEXT_1(zaHandle, zaFilename);
            }
            return -1;
        }

        // LISTDIR-NEXTINFO - 2
        [CBLRoutine("C$LIST_DIRECTORY", Returning= "STATUS-CODE",
            TypeName= "PIC S9(9) COMP-5")]
        [AcRoutine]
        [return: COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure(
            [CBLRoutineParam("LISTDIR-NEXT",
            TypeName= "BINARY-SHORT SIGNED")] [COBOLData("{;3;;2;8:5:0;20}")] short zaopcode,
            [CBLRoutineParam("DIR-HANDLE",
            TypeName= "BINARY-LONG SIGNED")] [COBOLData("{;3;;4;8:10:0;21}")] int zaHandle,
            [CBLRoutineParam("FILENAME",
            TypeName= "PIC X(n)")] [COBOLData("{;82;;1;;;400}")] COBOLData zaFilename,
            [CBLRoutineParam("LISTDIR-FILE-INFORMATION",
            TypeName= "ListDir Group Item")] [COBOLData("{;c0;;57{;82;;1}{;c0;5;16{;82;5;4}{;82;9;2}{;82;11;2}{;82;13;2}{;82;15;2}{;82;17;2}{;82;19;2}}{;c0;21;16{;82;21;4}{;82;25;2}{;82;27;2}{;82;29;2}{;82;31;2}{;82;33;2}{;82;35;2}}{;c0;37;16{;82;37;4}{;82;41;2}{;82;43;2}{;82;45;2}{;82;47;2}{;82;49;2}{;82;51;2}}{;1;53;4;0:9:0;15}}")] COBOLData zaListInfo)
        {
            // Same opcode check as the name-only form. A mismatch leaves both the name and the
            // information group untouched.
            if (zaopcode == (int)ListDir.ListDirGetNextOpCode)
            {
                return LISTDIR_NEXT_2(zaHandle, zaFilename, zaListInfo);
            }
            return -1;
        }

        // LISTDIR-CLOSE
        [CBLRoutine("C$LIST_DIRECTORY", Returning= "STATUS-CODE",
            TypeName= "PIC S9(9) COMP-5")]
        [AcRoutine]
        [return: COBOLData("{;1;;4;8:9:0;15}")]
        public static int Procedure(
            [CBLRoutineParam("LISTDIR-CLOSE",
            TypeName= "BINARY-SHORT SIGNED")] [COBOLData("{;3;;2;8:5:0;20}")] short zaopcode,
            [CBLRoutineParam("DIR-HANDLE",
            TypeName= "BINARY-LONG SIGNED")] [COBOLData("{;3;;4;8:10:0;21}")] int zaHandle)
        {
            // A wrong opcode returns -1 and leaves the handle registered.
            if (zaopcode == (int)ListDir.ListDirCloseOpCode)
            {
                return LISTDIR_CLOSE(zaHandle);
            }
            return -1;
        }

        /// <summary>
        /// Fills the LISTDIR-FILE-INFORMATION group in a fixed order from the item's offset: type
        /// letter, creation time, last access time, modify time, then binary size. Each timestamp
        /// advances bufIndex by its encoded byte length, so field positions depend on the width
        /// ACCommons.ConvertDateTime produces.
        /// </summary>
        internal static int CopyOutput(COBOLData zaListInfo, string zaFileType, string zaCrtTimeinfo, string zaLstActimeInfo, string zaModTimeInfo, string zaFileSize)
        {
            try
            {
                Runtime.ProgramControl.RCB RCB = ObjectManagement.Instance.RCB;
                // The text encoding comes from the current program in the run control block.
                // Without one there is nothing to encode with, so the call fails before the output
                // is touched.
                if (RCB == null)
                {
                    return -1;
                }
                // The group is blanked first, so any byte not written below stays a space.
                Commons.FillCharToCbl(zaListInfo, 0, ' ');
                int bufIndex = zaListInfo.Offset;

                // file type (H/D/F/S) copy
                Buffer.BlockCopy(RCB.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(zaFileType), 0, zaListInfo.Block, bufIndex, ListDir.LISTDIR_FILETYPE_LENGTH);
                bufIndex += ListDir.LISTDIR_FILETYPE_LENGTH;

                // file creation time copy
                byte[] tmpBytes = RCB.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(zaCrtTimeinfo);
                Buffer.BlockCopy(tmpBytes, 0, zaListInfo.Block, bufIndex, tmpBytes.Length);
                bufIndex += tmpBytes.Length;

                // last access time copy
                tmpBytes = RCB.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(zaLstActimeInfo);
                Buffer.BlockCopy(tmpBytes, 0, zaListInfo.Block, bufIndex, tmpBytes.Length);
                bufIndex += tmpBytes.Length;

                // last Modify time copy
                tmpBytes = RCB.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(zaModTimeInfo);
                Buffer.BlockCopy(tmpBytes, 0, zaListInfo.Block, bufIndex, tmpBytes.Length);
                bufIndex += tmpBytes.Length;

                // file size copy
                tmpBytes = BitConverter.GetBytes(int.Parse(zaFileSize));
                Buffer.BlockCopy(tmpBytes, 0, zaListInfo.Block, bufIndex, tmpBytes.Length);

                return 0;
            }
            catch
            {
                return -1;
            }
        }

        public static void __Cancel()
        {
        }
        #endregion public methods

        #region private methods
        /// <summary>
        /// The invalid-handle sentinel is rejected before any lookup. Otherwise the result is 0
        /// only when ObjectManagement removes a list-directory object under that handle.
        /// </summary>
        private static int LISTDIR_CLOSE([COBOLData("{;1;;4;8:9:0;15}")] int zaHandle)
        {
            if (zaHandle == (int)ListDir.ListDirInvalidHandle)
            {
                return -1;
            }

            // del the object
            if (ObjectManagement.Instance.DelObject(ObjectManagement.ObjectType.LIST_DIRECTORY, zaHandle))
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Files are drained first, and the directory list is consulted only after GetNextFiles
        /// returns null, so every matching file comes before any subdirectory. When both lists are
        /// exhausted, an empty string goes into the name field and -1 marks the end.
        /// </summary>
        private static int LISTDIR_NEXT_1([COBOLData("{;1;;4;8:9:0;15}")] int zaHandle, [COBOLData("{;82;;1;;;400}")] COBOLData zaFilename)
        {
            try
            {

                DirectoryFileList command = ObjectManagement.Instance.GetObject(ObjectManagement.ObjectType.LIST_DIRECTORY, zaHandle) as DirectoryFileList;
                // An unknown or closed handle, or an object that is not a DirectoryFileList, makes
                // the cast null and ends the walk at once.
                if (command == null)
                {
                    Commons.CopyStrToCbl(string.Empty, zaFilename);
                    return -1;
                }

                // 1. file
                // 2. directory
                FileInfo obj = command.GetNextFiles();
                if (obj == null)  // file not found it means search directory
                {
                    DirectoryInfo objDir = command.GetNextDir();
                    if (objDir == null)  // file not found it means search directory
                    {
                        Commons.CopyStrToCbl(string.Empty, zaFilename);
                        return -1;
                    }
                    Commons.CopyStrToCbl(objDir.Name, zaFilename);
                }
                else
                {
                    Commons.CopyStrToCbl(obj.Name, zaFilename);
                }
            }
            catch
            {
                // An exception is reported exactly like the end of the listing: empty name, -1.
                Commons.CopyStrToCbl(string.Empty, zaFilename);
                return -1;
            }

            return 0;
        }


        /// <summary>
        /// Walks in the same order as LISTDIR_NEXT_1, and also collects the entry's timestamps,
        /// size and type for CopyOutput.
        /// </summary>
        private static int LISTDIR_NEXT_2([COBOLData("{;1;;4;8:9:0;15}")] int zaHandle,
            [COBOLData("{;82;;1;;;400}")] COBOLData zaFilename,
            [COBOLData("{;c0;;57{;82;;1}{;c0;5;16{;82;5;4}{;82;9;2}{;82;11;2}{;82;13;2}{;82;15;2}{;82;17;2}{;82;19;2}}{;c0;21;16{;82;21;4}{;82;25;2}{;82;27;2}{;82;29;2}{;82;31;2}{;82;33;2}{;82;35;2}}{;c0;37;16{;82;37;4}{;82;41;2}{;82;43;2}{;82;45;2}{;82;47;2}{;82;49;2}{;82;51;2}}{;1;53;4;0:9:0;15}}")] COBOLData zaListInfo)
        {
            string _fileCrtTime;
            string _fileLaTime;
            string _fileModTime;
            DateTime crtDateTime;
            DateTime laDateTime;
            DateTime modDateTime;
            string fileSize;
            string fileType;

            try
            {
                DirectoryFileList command = ObjectManagement.Instance.GetObject(ObjectManagement.ObjectType.LIST_DIRECTORY, zaHandle) as DirectoryFileList;
                if (command == null)
                {
                    Commons.CopyStrToCbl(string.Empty, zaFilename);
                    return -1;
                }

                // 1. file
                // 2. directory
                FileInfo obj = command.GetNextFiles();
                if (obj == null)  // file not found it means search directory
                {
                    System.IO.DirectoryInfo objDir = command.GetNextDir();
                    if (objDir == null)  // file not found it means search directory
                    {
                        Commons.CopyStrToCbl(string.Empty, zaFilename);
                        return -1;
                    }

                    Commons.CopyStrToCbl(objDir.Name, zaFilename);
                    crtDateTime = objDir.CreationTime;
                    laDateTime = objDir.LastAccessTime;
                    modDateTime = objDir.LastWriteTime;
                    // Directories report size "0" and type D; files report type F with their
                    // length.
                    fileSize = "0";
                    fileType = "D";
                }
                else
                {
                    Commons.CopyStrToCbl(obj.Name, zaFilename);
                    // The length is turned into text here only for CopyOutput to parse it back to
                    // int.
                    fileSize = ((int)obj.Length).ToString();
                    crtDateTime = obj.CreationTime;
                    laDateTime = obj.LastAccessTime;
                    modDateTime = obj.LastWriteTime;
                    fileType = "F";
                }
                // FileInfo and DirectoryInfo times are local times, and each one is formatted to
                // text before CopyOutput encodes it.
                _fileCrtTime = ACCommons.ConvertDateTime(crtDateTime);
                _fileLaTime = ACCommons.ConvertDateTime(laDateTime);
                _fileModTime = ACCommons.ConvertDateTime(modDateTime);
                // CopyOutput's status is not checked, so the entry counts as returned and 0
                // follows whether or not the group was filled.
                CopyOutput(zaListInfo, fileType, _fileCrtTime, _fileLaTime, _fileModTime, fileSize);
            }
            catch
            {
                Commons.CopyStrToCbl(string.Empty, zaFilename);
                return -1;
            }

            return 0;
        }


        /// <summary>
        /// Returns a handle when the directory holds at least one matching file or subdirectory. An
        /// empty listing or any exception returns -1 and registers nothing.
        /// </summary>
        private static int LISTDIR_OPEN([COBOLData("{;82;;1;;;400}")] COBOLData zaDirname, [COBOLData("{;82;;1;;;400}")] COBOLData zaPattern)
        {
            try
            {
                string szDirPath = ACCommons.FilePathFormatting(zaDirname);

                // Trailing spaces from the fixed-length COBOL field are removed so they do not
                // become part of the match pattern.
                string szPattern = Commons.CblToStr(zaPattern).TrimEnd();

                DirectoryFileList fileList = new DirectoryFileList(szDirPath, szPattern);
                if (fileList == null || ((fileList.zsfiles.Length == 0) && (fileList.zsdir.Length == 0)))
                {
                    return -1;
                }

                // The handle is whatever SetObject assigns. Callers pass it unchanged to the next
                // and close forms.
                return ObjectManagement.Instance.SetObject(ObjectManagement.ObjectType.LIST_DIRECTORY, fileList);
            }
            catch
            {
                return -1;
            }
        }
        #endregion private methods
    }
}
