/*
 * Opens a directory search. It decodes the FILE-PATTERN group into a directory and a name pattern,
 * and applies the escape and wildcard rules chosen by FLAGS. It then builds a DirectoryFileList
 * for SEARCH-ATTRIBUTE and registers it with ObjectManagement, which returns the handle used by
 * CBL_DIR_SCAN_READ and CBL_DIR_SCAN_END. Every failure after the RCB check leaves the handle at
 * -1.
 */
using System;
using Pelvitia.COBOL;
using Pelvitia.COBOL.Subroutines;

namespace Pelvitia.COBOL.Subroutines;

/// <summary>
/// CBL_DIR_SCAN_START Function
/// </summary>
public sealed class CBL_DIR_SCAN_START : Program
{
    private CBL_DIR_SCAN_START()
    {
    }
    /// <summary>
    ///  CBL_DIR_SCAN_START call a cobol module
    /// </summary>
    /// <param name="zaHandle">File Handle</param>
    /// <param name="zaPattern">File Name</param>
    /// <param name="zaSearchAttribute">Search based on Files or Directory or file with directory</param>
    /// <param name="zaFlag">File Name Pattern</param>
    /// <returns>0 - The routine executed normally. completion.
    ///      1 - Unable to start the search
    ///      2 - The search handle specified in FILE-HANDLE is invalid
    ///      3 - No more matches available
    ///      127 - Some other error has occurred </returns>
    [CBLRoutine("CBL_DIR_SCAN_START", Returning = "STATUS-CODE", TypeName = "PIC S9(9) COMP-5")]
    [return: COBOLData("{;1;;4;8:9:0;15}")]
    public static int Procedure([CBLRoutineParam("FILE-HANDLE", TypeName = "BINARY-LONG SIGNED")][COBOLData("{;3;;4;8:10:0;21}")] ref int zaHandle, [CBLRoutineParam("FILE-PATTERN", TypeName = "CBL_DIR_SCAN_START Group Item")][COBOLDataAttribute(@"{;c1;;3{;1;;2;0:4:0;15}{;82;2;1;;;a0;:1:1:1}}")] COBOLData zaPattern, [CBLRoutineParam("SEARCH-ATTRIBUTE", TypeName = "PIC 9(4) COMP-5")][ByValue][COBOLData("{;1;;2;0:4:0;15}")] short zaSearchAttribute, [CBLRoutineParam("FLAGS", TypeName = "PIC 9(4) COMP-5")][ByValue][COBOLData("{;1;;2;0:4:0;15}")] short zaFlag)
    {
        try
        {
            var zsRCB = ObjectManagement.Instance.RCB;
            if (zsRCB == null)
            {
                return CBLCommons.CBL_DIR_SCAN_OTHER_ERROR;
            }

            System.Int32 zsIndex = 0;
            System.String zsDir;
            System.String zsPattern;
            DirectoryFileList dirPath = null;

            // The group begins with a 2-byte length, read in the host's byte order, followed by
            // the pattern text.
            byte[] length = new byte[2];
            System.Array.Copy(zaPattern.Block!, zaPattern.Offset, length, 0, 2);
            System.Int16 zsNameLen = BitConverter.ToInt16(length, 0);

            byte[] arr = new byte[zaPattern.Length - 2];
            System.Array.Copy(zaPattern.Block!, zaPattern.Offset + 2, arr, 0, zaPattern.Length - 2);

            string str = zsRCB.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(arr);
            System.Int32 zsPatternLength = str.Length;
            // A length of 0 means the text ends at the first NUL. With no NUL, IndexOf gives -1,
            // Substring throws and the catch returns 127. A length larger than the decoded text
            // throws the same way.
            if (zsNameLen == 0)
            {
                var zsIndexof = str.IndexOf('\0');
                str = str.Substring(0, zsIndexof);
            }
            else
            {
                str = str.Substring(0, zsNameLen);
            }

            if (zsNameLen < 0 || zsNameLen > str.Length)//data validation
            {
                zaHandle = -1;
                return CBLCommons.CBL_DIR_SCAN_UNABLE_START_SEARCH;
            }

            // Everything before the last backslash or slash is the directory. Without one, the
            // current directory is searched.
            if (str.IndexOfAny(new[] { '\\', '/' }) >= 0)
            {
                zsIndex = str.LastIndexOfAny(new[] { '\\', '/' });

                zsDir = str.Substring(0, zsIndex);
                zsPattern = str.Substring((zsIndex + 1));
            }
            else
            {
                zsDir = System.IO.Directory.GetCurrentDirectory();
                zsPattern = str;
            }

            // FLAGS 1 forbids * and ? and then strips ! escapes. FLAGS 2 allows wildcards but
            // forbids !. FLAGS 3 allows both. Any other value forbids wildcards and leaves ! as a
            // literal. Each rejection returns 1.
            switch (zaFlag)
            {
                case CBLCommons.ESCAPE_PATTERN:
                    {
                        if (zsPattern.Contains(@"*") || zsPattern.Contains(@"?"))
                        {
                            zaHandle = -1;
                            return CBLCommons.CBL_DIR_SCAN_UNABLE_START_SEARCH;
                        }
                        zsPattern = FormatEscapePatternString(zsPattern);
                        break;
                    }
                case CBLCommons.WILD_CHAR:
                    {
                        if (zsPattern.Contains(@"!"))
                        {
                            zaHandle = -1;
                            return CBLCommons.CBL_DIR_SCAN_UNABLE_START_SEARCH;
                        }
                        break;
                    }
                case CBLCommons.ESCAPE_AND_WILD_CHAR:
                    {
                        zsPattern = FormatEscapePatternString(zsPattern);
                        break;
                    }
                default:
                    {
                        if (zsPattern.Contains(@"*") || zsPattern.Contains(@"?"))
                        {
                            zaHandle = -1;
                            return CBLCommons.CBL_DIR_SCAN_UNABLE_START_SEARCH;
                        }
                        break;
                    }
            }
            int zsStatus = 0;
            // Trailing spaces are trimmed before searching. The constructor reports 3 when nothing
            // matches and 1 for an unknown search attribute; either way the caller gets that
            // status with handle -1.
            dirPath = new DirectoryFileList(zsDir, zsPattern.TrimEnd(), zaSearchAttribute, ref zsStatus);

            if (zsStatus != 0 || dirPath == null)
            {
                zaHandle = -1;
                return zsStatus;
            }

            // A handle of -1 from SetObject is reported as status 2.
            zaHandle = ObjectManagement.Instance.SetObject(ObjectManagement.ObjectType.LIST_DIRECTORY, dirPath);
            if (zaHandle == -1)
            {
                return CBLCommons.CBL_DIR_SCAN_INVALID_SEARCH_HANDLE;

            }
            else
            {
                return CBLCommons.CBL_DIR_SCAN_SUCCESS;
            }

        }
        catch
        {
            // Exceptions such as the DirectoryNotFoundException from GetFiles or GetDirectories
            // for a missing directory return 127.
            zaHandle = -1;
            return CBLCommons.CBL_DIR_SCAN_OTHER_ERROR;
        }

    }

    /// <summary>
    /// Trims the pattern, then drops each ! and keeps the character after it: a!*b becomes a*b, !!
    /// becomes !, and a trailing lone ! disappears.
    /// </summary>
    internal static System.String FormatEscapePatternString(System.String zaPattern)
    {
        zaPattern = zaPattern.Trim();
        int i = 0;
        char[] arr = zaPattern.ToCharArray();
        System.Text.StringBuilder zsFormatedString = new System.Text.StringBuilder();
        while (i < arr.Length)
        {
            if (arr[i] == '!')
            {
                if (i + 1 < arr.Length)
                {
                    zsFormatedString.Append(arr[i + 1]);
                    i++;
                }
            }
            else
            {
                zsFormatedString.Append(arr[i]);
            }
            i++;
        }
        zaPattern = zsFormatedString.ToString();
        return zaPattern;
    }

    public static void __Cancel()
    {
    }
}
