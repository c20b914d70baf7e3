/*
 * Shared helpers for moving text and bytes between COBOL data items and .NET strings, using the
 * encoding of the current run control block. Decoding stops at the first NUL, and encoding goes
 * through a fill-then-copy step that pads or truncates to the item's length. The helpers that need
 * the encoding return empty results, or leave the item alone, when no run control block exists.
 * The constants hold descriptor literals, readable type names and three status codes.
 */
namespace Pelvitia.COBOL.Subroutines;

using System;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

internal static class Commons
{
    #region ConstValue

    public const string CA_PICX_ANY = "{;82;;1;;;400}";
    public const string CA_BINARY_CHAR = "{;3;;1;0:3:0;19}";
    public const string CA_BINARY_CHAR_8 = "{;c0;;8{;3;;1;0:3:0;19;60;:1:8:0}}";
    public const string CA_BINARY_SHORT = "{;3;;2;8:5:0;20}";
    public const string CA_BINARY_LONG = "{;3;;4;8:10:0;21}";
    public const string CA_PIC9_4_COMP5 = "{;1;;2;0:4:0;15}";
    public const string CA_PICS9_9_COMP5 = "{;1;;4;8:9:0;15}";
    public const string CA_COMP1 = "{;10;;4;0:21:0;3}";
    public const string CA_FILE_INFO = "{;c0;;12{FILE-SIZE;1;;4;0:8:0;15}{;1;4;4;0:8:0;15}{;1;8;4;0:8:0;15}}";
    public const string CA_LISTDIR_INFO = "{;c0;;57{;82;;1}{;c0;5;16{;82;5;4}{;82;9;2}{;82;11;2}{;82;13;2}{;82;15;2}{;82;17;2}{;82;19;2}}{;c0;21;16{;82;21;4}{;82;25;2}{;82;27;2}{;82;29;2}{;82;31;2}{;82;33;2}{;82;35;2}}{;c0;37;16{;82;37;4}{;82;41;2}{;82;43;2}{;82;45;2}{;82;47;2}{;82;49;2}{;82;51;2}}{;1;53;4;0:9:0;15}}";
    public const string CA_POINTER = "{;87;;4;;11}";
    public const string CA_SHORT = "{;1;;2;8:4:0;15}";
    public const string CA_PATTERN = "{;c1;;3{;1;;2;0:4:0;15}{;82;2;1;;;a0;:1:1:1}}";
    public const string CA_ENTRY = "{;c1;;25{;1;;2;0:4:0;15}{;c1;2;23{;1;2;2;0:4:0;15}{;1;4;2;0:2:0;15}{;1;6;2;0:2:0;15}{;1;8;2;0:2:0;15}{;1;10;2;0:2:0;15}{;1;12;2;0:2:0;15}{;1;14;2;0:2:0;15}{;1;16;2;0:1:0;15}{SIZ;1;18;4;0:8:0;15}{;c1;22;3{;1;22;2;0:2:0;15}{;82;24;1;;;a0;:1:1:1}}}}";
    public const string TN_PICX_ANY = "PIC X(n)";
    public const string TN_BINARY_CHAR = "BINARY-CHAR UNSIGNED";
    public const string TN_BINARY_CHAR_8 = "BINARY-CHAR UNSIGNED OCCURS 8";
    public const string TN_BINARY_SHORT = "BINARY-SHORT SIGNED";
    public const string TN_BINARY_LONG = "BINARY-LONG SIGNED";
    public const string TN_PIC9_4_COMP5 = "PIC 9(4) COMP-5";
    public const string TN_PICS9_9_COMP5 = "PIC S9(9) COMP-5";
    public const string TN_COMP1 = "COMP-1";
    public const string TN_FILE_GROUP_INFO = "FileInfo Group Item";
    public const string TN_LIST_GROUP_INFO = "ListDir Group Item";
    public const string TN_POINTER = "USAGE POINTER";
    public const string TN_ENTRY = "CBL_DIR_SCAN_READ Group Item";
    public const string TN_PATTERN = "CBL_DIR_SCAN_START Group Item";
    public const int SUBROUTINE_SUCCESS = 0;
    public const int SUBROUTINE_ERROR = 1;
    public const int SUBROUTINE_FAILURE = -1;

    #endregion
    #region CblToStr

    /// <summary>
    /// Decodes the whole item and cuts at the first NUL, so the bytes "AB", NUL, "CD" give "AB";
    /// any trailing padding before a NUL is kept. Any exception becomes a COBOLRuntimeException
    /// when throwiferror is true, and an empty string otherwise.
    /// </summary>
    internal static string CblToStr(COBOLData zaData, bool throwiferror = true)
    {
        try
        {
            RCB wrcb = ObjectManagement.Instance.RCB;
            if (wrcb == null)
            {
                return String.Empty;
            }

            string result = wrcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaData.Block, zaData.Offset, zaData.Length);
            if (result == null || result == String.Empty)
            {
                return String.Empty;
            }

            int slen = result.IndexOf('\x0');
            if (slen >= 0)
            {
                result = result.Substring(0, slen);
            }

            return result;
        }
        catch (Exception)
        {
            if (throwiferror)
            {
                throw new COBOLRuntimeException();
            }

            return String.Empty;
        }
    }
    #endregion
    #region CblToBytes
    /// <summary>
    /// Returns an independent copy of the item's bytes, so a later change on either side does not
    /// affect the other.
    /// </summary>
    internal static byte[] CblToBytes(COBOLData zaData)
    {
        byte[] cond = new byte[zaData.Length];
        Array.Copy(zaData.Block, zaData.Offset, cond, 0, zaData.Length);
        return cond;
    }
    #endregion
    #region FillCharToCbl

    /// <summary>
    /// Each char is cast straight to a byte, keeping only its low eight bits and bypassing the run
    /// encoding. Filling starts at zaStart, counted from the item's start, and runs to the item's
    /// end.
    /// </summary>
    internal static void FillCharToCbl(COBOLData zaData, int zaStart = 0, Char zaFillChar = ' ')
    {
        for (int i = zaStart; i < zaData.Length; i++)
        {
            zaData.Block[zaData.Offset + i] = (byte)zaFillChar;
        }
    }
    #endregion
    #region StrToBytes

    /// <summary>
    /// An empty array comes back both for null or empty input and when there is no run control
    /// block.
    /// </summary>
    internal static byte[] StrToBytes(string zaInString)
    {
        if (string.IsNullOrEmpty(zaInString))
        {
            return (new byte[0]);
        }

        RCB wrcb = ObjectManagement.Instance.RCB;
        if (wrcb == null)
        {
            return (new byte[0]);
        }

        return (wrcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(zaInString));
    }
    #endregion
    #region CopyStrToCbl

    internal static void CopyStrToCbl(string zaInString, COBOLData zaOutCobol, bool zaBehindJustified = false, char zaFillChar = ' ')
    {
        // Null or empty input blanks the whole item with the fill character, while an absent run
        // control block leaves the item untouched.
        if (string.IsNullOrEmpty(zaInString))
        {
            FillCharToCbl(zaOutCobol, 0, zaFillChar);
            return;
        }
        RCB wrcb = ObjectManagement.Instance.RCB;
        if (wrcb == null)
        {
            return;
        }

        byte[] wInBytes = wrcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(zaInString);
        CopyBytesToCbl(wInBytes, zaOutCobol, zaBehindJustified, zaFillChar);
    }
    #endregion
    #region CopyBytesToCbl

    /// <summary>
    /// The item is padded first, so any bytes not overwritten keep the fill character. Text is left
    /// aligned by default: "ABCDEFG" into a 5-byte item gives "ABCDE", and "ABC" gives "ABC" plus
    /// two fills.
    /// </summary>
    internal static void CopyBytesToCbl(byte[] zaInBytes, COBOLData zaOutCobol, bool zaBehindJustified = false, char zaFillChar = ' ')
    {
        FillCharToCbl(zaOutCobol, 0, zaFillChar);
        int wLen = Math.Min(zaInBytes.Length, zaOutCobol.Length);
        int wSourceIndex = 0;
        int wOutIndex = zaOutCobol.Offset;
        // Right alignment shifts the start when the item is longer ("ABC" into 5 bytes gives two
        // fills then "ABC"). Otherwise it skips the leading input bytes ("ABCDEFG" gives "CDEFG").
        if (zaBehindJustified)
        {
            if (zaOutCobol.Length > zaInBytes.Length)
            {
                wOutIndex += (zaOutCobol.Length - zaInBytes.Length);
            }
            else
            {
                wSourceIndex = (zaInBytes.Length - zaOutCobol.Length);
            }
        }
        Array.Copy(zaInBytes, wSourceIndex, zaOutCobol.Block, wOutIndex, wLen);
    }
    #endregion
}
