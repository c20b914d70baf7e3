/*
 * Declares op-code enums, return and error codes, and numeric limits for file, directory,
 * text-case and byte-stream routines, along with character-coding and operating-system flag
 * values. No member holds state; each is a compile-time constant, so changing a value alters every
 * place that compares against it.
 */
namespace Pelvitia.COBOL.Subroutines
{
	internal enum FILE_ROUTINES
	{
		/// <summary>
		/// Values start at 1, so a zeroed int maps to no member.
		/// </summary>
		CREATE_DIR = 1,
		DELETE_DIR = 2,
		CHANGE_DIR = 3,
		DELETE_FILE = 4,
		RENAME_FILE = 5,
		COPY_FILE = 6
	};

	internal enum TEXT_ROUTINES
	{
		UPPER = 1,
		LOWER = 2
	}

	/// <summary>
	/// Op-codes (those of ACCommons) and limits of C$LIST-DIRECTORY. They are int constants, not
	/// an enum, because the file-type length is added to a buffer offset.
	/// </summary>
	internal static class ListDir
	{
		/// <summary>
		/// These take the ACCommons constants at compile time, so each op-code here equals its
		/// ACCommons value.
		/// </summary>
		internal const int ListDirOpenOpCode = ACCommons.LISTDIR_OPEN;
		internal const int ListDirGetNextOpCode = ACCommons.LISTDIR_NEXT;
		internal const int ListDirCloseOpCode = ACCommons.LISTDIR_CLOSE;
		/// <summary>
		/// LISTDIR-OPEN returns -1 when nothing matches, so -1 is never a handle.
		/// </summary>
		internal const int ListDirInvalidHandle = -1;
		/// <summary>
		/// The file type is one character: "D" or "F".
		/// </summary>
		internal const int LISTDIR_FILETYPE_LENGTH = 1;
	}

	internal enum BYTESTREAM_ROUTINES
	{
		CREATE = 1,
		OPEN = 2,
		CLOSE = 3,
		FLUSH = 4
	};

	internal enum CBL_LOCATE_FILE_RETURN_CODES : short
	{
		CBL_LOCATE_FILE_ENV_VAR_NOT_FOUND = 1,
		CBL_LOCATE_FILE_NEXT_PATH_NOT_FOUND = 2,
		CBL_LOCATE_FILE_EXPANDED_PATH_NAME_LONGER = 3,
		CBL_LOCATE_FILE_OTHER_ERROR = 255
	}

	/// <summary>
	/// Inverted from the usual convention: zero means true and -1 means false.
	/// </summary>
	internal enum ReturnFlag
	{
		LE_FALSE = -1,
		LE_TRUE = 0
	};

	internal enum BYTESTREAMEXCEPTION : short
	{
		/// <summary>
		/// 00 is just 0. PERMANENT_ERROR and FILE_NOT_FOUND both equal 30, so a status of 30 alone
		/// cannot tell them apart.
		/// </summary>
		READ_DATA_SHORT = 00,
		READ_AT_END = 10,
		PERMANENT_ERROR = 30,
		FILE_NOT_FOUND = 30,
		WRITE_LIMIT = 34,
		OTHER_ERROR = 90
	}

	internal enum OS_CHAR_CODING_FLAG : short
	{
		OS_CHAR_CODING_IS_ASCII = 0,
		OS_CHAR_CODING_IS_SHIFT_JIS = 1,
		OS_CHAR_CODING_IS_EUC = 2
	}

	internal enum OS_DBCS_FLAG : short
	{
		OS_DBCS_IS_NOT_SUPPORTED = 0,
		OS_DBCS_IS_SUPPORTED = 1
	}

	/// <summary>
	/// These are Windows code page numbers: 932 for Shift_JIS, 20127 for US-ASCII and 20932 for
	/// EUC-JP.
	/// </summary>
	internal enum OS_ENCODING_NAME_CODEPAGE
	{
		OS_ENCODING_IS_SHIFTJIS = 932,
		OS_ENCODING_IS_ASCII = 20127,
		OS_ENCODING_IS_EUC = 20932
	}

	internal enum OS_NAME_FLAG : short
	{
		OS_IS_UNIX = 0x80,
		OS_IS_WIN_32_NT = 0x83
	}

	internal static class SubroutinesCommon
	{
		// General
		internal const int CBL_FAIL = -1;
		internal const int CBL_SUCCESS = 0;
		internal const int PATHMAX = 255;
		internal const int CBL_ZERO = 0;

		// Remarks section
		internal const int HANDLE_ERROR = -1;
		/// <summary>
		/// These repeat the values of the matching BYTESTREAMEXCEPTION members as plain ints.
		/// </summary>
		internal const int READ_AT_END = 10;
		internal const int READ_DATA_SHORT = 0;
		internal const int WRITE_LIMIT = 34;
		/// <summary>
		/// UNIT_ERROR, ACCESS_MODE_ERROR and EXCLUSIVE_MODE_ERROR equal CBL_FAIL's -1, as does
		/// HANDLE_ERROR, so the number alone does not say which check failed.
		/// </summary>
		internal const int UNIT_ERROR = -1;
		internal const int ACCESS_MODE_ERROR = -1;
		internal const int EXCLUSIVE_MODE_ERROR = -1;
		internal const int FILE_NAME_LENGTH_ERROR = 90;
		/// <summary>
		/// 65535 is 0xFFFF, the largest unsigned 16-bit value.
		/// </summary>
		internal const int CBL_ACCESS_BYTES = 65535;

		// CBL_COPY_FILE
		internal const int NUMBER_ERROR = -1;
		internal const int FLAG_ERROR = -1;

		// CBL_JOIN_FILE_NAME
		internal const int MAX_JOIN_PATH = 1200;
		internal const int SPLIT_JOIN_ERROR = 4;
		internal const int SPLIT_JOIN_JOINED_NAME_BUFFER_OVERFLOW = 1;

		// CBL_TEXT_CASE
		internal const short SPACE_TERMINATED = 0;
		internal const short CONVERT_TO_UPPER_CASE = 1;
		internal const short NULL_TERMINATED = 2;

		// CBL_WILD_CHAR
		internal const short WILD_CHAR_IN_FILENAME = 1;
		internal const short WILD_CHAR_IN_PATH = 2;

		/// <summary>
		/// Each mask is one bit, so they combine: 0x0003 has both set.
		/// </summary>
		internal const short MASK_NULL_END = 0x0002;
		internal const short MASK_ALPHABET = 0x0001;

		internal const int FILEMAX = 0xff;

        internal const string ENV_VAR_NAME = "@CBR_READ_DIR";
        internal const string ENV_VAR_VALUE = "FJ";
        internal const short MAXDRIVELENGTH = 1;

        internal const char NULLCHAR = '\0';
        internal const byte NULLBYTE = 0x0;
        internal const byte MASKBYTE = 0xff;
	}
}
