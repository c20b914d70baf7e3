/*
 * Holds the status, flag, search-attribute and entry-attribute values shared by the directory-scan
 * routines, plus a byte-order helper.
 */
using System;
namespace Pelvitia.COBOL.Subroutines;
internal static class CBLCommons
{
    public const int INVALID_HANDLE = -1;

    public const int CBL_DIR_SCAN_SUCCESS = 0;
    public const int CBL_DIR_SCAN_UNABLE_START_SEARCH = 1;
    public const int CBL_DIR_SCAN_INVALID_SEARCH_HANDLE = 2;
    public const int CBL_DIR_SCAN_SEARCH_FINISHED = 3;
    public const int CBL_DIR_SCAN_OTHER_ERROR = 127;

    public const short ESCAPE_PATTERN = 0x0001;
    public const short WILD_CHAR = 0x0002;
    public const short ESCAPE_AND_WILD_CHAR = 0x0003;

    public const short SEARCH_FILE = 0x0001;
    public const short SEARCG_DIRECTORY = 0x0002;
    public const short SEARCH_FILE_DIR = 0x0003;

    public const short FILE_EXIST = 0x0001;
    public const short DIR_EXIST = 0x0002;
    public const short READ_PERMISSIBLE = 0x0008;
    public const short WRITE_PERMISSIBLE = 0x0010;
    public const short HIDDEN = 0x0020;

    /// <summary>
    /// Reverses the bytes unconditionally and reads the first four, so on a little-endian host a
    /// four-byte field is read big-endian: 00 00 01 02 gives 258.
    /// </summary>
    internal static uint CblToUInt(COBOLData zaData)
    {
        byte[] inpdata = Commons.CblToBytes(zaData);
        System.Array.Reverse(inpdata);
        return BitConverter.ToUInt32(inpdata, 0);
    }
}
