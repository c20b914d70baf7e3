using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using Pelvitia.COBOL;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Subroutines {
	/// <summary>
	/// Shared constants and helpers for the AC-style subroutines. Op codes, flags and error codes
	/// here are numeric contracts with calling programs, so their values must not change.
	/// </summary>
	internal static class ACCommons {
		public const int INVALID_HANDLE = -1;
		public const int INVALID_OP_CODE = -1;
		public const int FILE_MAKE_SUCCESS = 0;
		public const int FILE_MAKE_ERROR = -1;
		public const int FILE_READ_ERROR = 0;
		public const int FILE_START_SUCCESS = 0;
		public const int FILE_START_ERROR = -1;

		// Op code for AC FILE-SEQ
		// File control function
		public const int ZC_S_OPEN_FUNCTION		= 1;		//open the file .
		public const int ZC_S_CLOSE_FUNCTION	= 2;		//close the file .
		public const int ZC_S_MAKE_FUNCTION		= 3;
		// File operation function
		public const int ZC_S_READ_FUNCTION		= 4;		//read sequentially .
		public const int ZC_S_WRITE_FUNCTION	= 5;		//write additional(only variable file) .
		public const int ZC_S_REWRITE_FUNCTION	= 6;		//rewrite record .
		public const int ZC_S_SEEK_FUNCTION	 = 7;		//specific position from the head .

		// Op code for AC FILE-RAND
		// File control function
		public const int ZC_R_OPEN_FUNCTION 	= 1;		//open the file .
		public const int ZC_R_CLOSE_FUNCTION 	= 2;		//close the file .
		public const int ZC_R_MAKE_FUNCTION 	= 3;
		// File operation function
		public const int ZC_R_READ_FUNCTION 	= 4;		//random read .
		public const int ZC_R_NEXT_FUNCTION 	= 5;		//the next record read .
		public const int ZC_R_PREVIOUS_FUNCTION = 6;		//the previous record read .
		public const int ZC_R_START_FUNCTION 	= 7;		//file start(with the high reference) .
		public const int ZC_R_WRITE_FUNCTION 	= 8;		//random write .
		public const int ZC_R_REWRITE_FUNCTION 	= 9;		//rewrite record .
		public const int ZC_R_DELETE_FUNCTION 	= 10;		//delete record .
		public const int ZC_R_UNLOCK_FUNCTION 	= 11;		//release the record lock .

		// rand func(start)
		public const int ZC_F_EQUALS		= 0;		//compare complete record .
		public const int ZC_F_NOT_LESS		= 1;		//Greater than or equal .
		public const int ZC_F_GREATER		= 2;		//more .
		public const int ZC_F_LESS		= 3;		//smaller .
		public const int ZC_F_NOT_GREATER	= 4;		//Less than or equal .



		// Op code for file handler functions
		public const int ZC_I_OPEN_FUNCTION								= 1;
		public const int ZC_I_CLOSE_FUNCTION							= 2;
		public const int ZC_I_MAKE_FUNCTION								= 3;
		public const int ZC_I_INFO_FUNCTION								= 4;
		// MAIN
		public const int ZC_I_READ_FUNCTION								= 5;
		public const int ZC_I_NEXT_FUNCTION								= 6;
		public const int ZC_I_PREVIOUS_FUNCTION							= 7;
		public const int ZC_I_START_FUNCTION							= 8;
		public const int ZC_I_WRITE_FUNCTION							= 9;
		public const int ZC_I_REWRITE_FUNCTION							= 10;
		public const int ZC_I_DELETE_FUNCTION							= 11;
		public const int ZC_I_UNLOCK_FUNCTION							= 12;
		public const int ZC_I_REMOVE_FUNCTION							= 13;
		public const int ZC_I_FLUSH_FUNCTION							= 14;
		public const int ZC_I_EXECUTE_FUNCTION							= 15;
		public const int ZC_I_START_TRANSACTION_FUNCTION				= 16;
		public const int ZC_I_COMMIT_TRANSACTION_FUNCTION				= 17;
		public const int ZC_I_ROLLBACK_FUNCTION							= 18;
		public const int ZC_I_RECOVER_FUNCTION							= 19;
		public const int ZC_I_IN_TRANSACTION_FUNCTION					= 21;

		// Extended Funcitons
		public const int ZC_GET_LOGICAL_PARAMS							= -1;
		public const int ZC_GET_PHYSICAL_PARAMS							= -2;
		public const int ZC_GET_COMMENT									= -3;
		public const int ZC_GET_RECORD_COUNT							= -4;
		public const int ZC_GET_COLLATING_SEQUENCE						= -5;
		public const int ZC_GET_LOCK_COUNT								= -6;
		public const int ZC_GET_SEGMENT_COUNT							= -7;
		public const int ZC_GET_SEGMENT_INFO							= -8;
		public const int ZC_GET_FILE_SIZE								= -9;
		public const int ZC_GET_VERSION_NUMBER							= -10;
		public const int ZC_GET_DELETED_COUNT							= -11;
		public const int ZC_GET_OS_FILE_DESCRIPTOR						= -12;

		// MAIN
		public const int ZC_S_FINPUT		=	0;		//read only(OPEN INPUT)
		public const int ZC_S_FOUTPUT		=	1;		//write only(OPEN OUTPUT)
		public const int ZC_S_FIO		=	2;		//read & write(OPEN I-O)
		public const int ZC_S_FEXTEND		=	3;		//add-write(OPEN EXTEND)
		// Exclusive mode .
		public const int ZC_S_FMULTI_LOCK	=	16;		//multi-lock mode. (OPEN OUTPUT LOCK, OPEN I-O LOCK, OPEN EXTEND LOCK,
		// Share mode  .
		public const int ZC_S_FREAD_LOCK	=	256;		//shared read-only (OPEN INPUT LOCK)
		public const int ZC_S_FWRITE_LOCK	=	512;		//shared write-only(OPEN OUTPUT LOCK)
		public const int ZC_S_FMASS_UPDATE	=	1536;		//large degree of freedom mode (OPEN I-O EXTEND LOCK)
		// Option .
		public const int ZC_S_FTRANS		=	16384;		//trans mode
		public const int ZC_S_FBULK_ADDITION	=	34304;		//bulk mode (OPEN EXTEND BULK-ADDITION)

		// Record type
		public const int ZC_S_FIXED		= -1;		//fixed .
		public const int ZC_S_VAR_COUNT	= -2;		//variable byte column .
		public const int ZC_S_LINE		= -3;		//line sequential .
		public const int ZC_S_PRINT		= -4;		//print file (type line).
		// Character code set (automatically character conversion without specifying code)
		public const int ZC_S_ASCII		= -10;		//ASCII character .
		public const int ZC_S_UCS2		= -20;		//UCS-2 character .
		//     Disused(Micro Focus Language)
		public const int ZC_S_UCS2BE		= -30;		//UCS-2 BE character .
		//     Disused(Micro Focus Language)
		public const int ZC_S_UCS2LE		= -40;		//UCS-2 LE character .
		public const int ZC_S_UTF8		= -50;		//UTF-8 character .

		// The lock mode .
		public const short ZC_F_DEFAULT_LOCK	= 0;		//default lock .
		public const short ZC_F_LOCK	= 1;		//record lock  .
		public const short ZC_F_NO_LOCK	= 2;		//not lock   .

		//the error code
		// AC Error Code
		public const short ZC_E_NO_ERR		= 0;		//no error .
		public const short ZC_E_SYS_ERR		= 1;		//system error .
		public const short ZC_E_PARAM_ERR	= 2;		//parameter error .
		public const short ZC_E_TOO_MANY_FILES	= 3;		//file info is FULL .
		public const short ZC_E_MODE_CLASH	= 4;		//The open-mode competes .
		public const short ZC_E_REC_LOCKED	= 5;		//record is LOCKED.
		public const short ZC_E_BROKEN	= 6;		//the interruption is generated .
		public const short ZC_E_DUPLICATE	= 7;		//the recording for the identical reference is the object when .
		public const short ZC_E_NOT_FOUND	= 8;		//the object record is not . . However, you should pay attention to dependence to IOOP.
		public const short ZC_E_UNDEF_RECORD	= 9;		//the undefined record is included . 
		public const short ZC_E_DISK_FULL	= 10;		//disk area full .
		public const short ZC_E_FILE_LOCKED	= 11;		//image is locked .
		public const short ZC_E_REC_CHANGED	= 12;		//the record (the object record when the update and the deletion are requested) changed .
		public const short ZC_E_MISMATCH	= 13;		//file type mismatch: is not file specified with operation .
		public const short ZC_E_NO_MEMORY	= 14;		//memory exhausted .
		public const short ZC_E_MISSING_FILE	= 15;		//the file does not exist in the folder of the object .
		public const short ZC_E_PERMISSION	= 16;		//there is no entry authority to the image .
		public const short ZC_E_NO_SUPPORT	= 17;		//the manipulation is not supported . In the close-time error, the exclusive setting that do not lack that it fails the file lock to be generated in at the time of start is . 
		public const short ZC_E_NO_LOCKS	= 18;		//resource starvation: the lock number of sheets that can obtain does not exist. 
		public const short ZC_E_INTERFACE	= 19;		//the interface error is generated .
		public const short ZC_E_LICENSE_ERR	= 20;		//license error has been generated .
		public const short ZC_E_UNKNOWN_ERR	= 21;		//the outbreak error code is an unknown error . If the error code that occurs by the new specifications is detected in execution of object applications, the error code is displayed as the unknown error . 
		// warning status(AC warning code) .
		public const short ZC_W_NO_SUPPORT	= 100;		//the function that is not supported is executed . 
		public const short ZC_W_DUP_OK	= 101;		//a record can be duplicated if . 
		//AGS op code
		public const int ZC_AGS_CREATE_SERVER = 1;
		public const int ZC_AGS_ACCEPT = 2;
		public const int ZC_AGS_CREATE_CLIENT = 3;
		public const int ZC_AGS_CLOSE = 4;
		public const int ZC_AGS_WRITE = 5;
		public const int ZC_AGS_READ = 6;
		public const int ZC_AGS_FLUSH = 7;
		public const int ZC_AGS_EMPTY = 8;
		public const int ZC_AGS_GETHOSTNAME = 9;
		public const int ZC_AGS_LAST_ERROR = 10;
		public const int ZC_AGS_NEXT_READ = 11;
		public const int ZC_AGS_REMOTE_NAME = 12;
		public const int ZC_AGS_REMOTE_ADDR = 13;
		public const int ZC_AGS_READ_LINE = 14;
		//AREGEXP op code
		public const int ZC_AREGEXP_GET_LEVEL = 1;
		public const int ZC_AREGEXP_COMPILE = 2;
		public const int ZC_AREGEXP_MATCH = 3;
		public const int ZC_AREGEXP_RELEASE_MATCH = 4;
		public const int ZC_AREGEXP_RELEASE = 5;
		public const int ZC_AREGEXP_NUMGROUPS = 6;
		public const int ZC_AREGEXP_GETMATCH = 7;
		public const int ZC_AREGEXP_LAST_ERROR = 20;
		//Constant for AREGEXP_MATCH
		public const int ZC_AREGEXP_LV_NONE = 0;
		public const int ZC_AREGEXP_LV_WINDOWS = 1;
		public const int ZC_AREGEXP_LV_POSIX = 2;
		public const int ZC_AREGEXP_LV_NET = 3;

		public const short ZC_AREGEXP_ERROR_NO_ERROR = 0;
		public const short ZC_AREGEXP_ERROR_NO_MEMORY = 1;
		public const short ZC_AREGEXP_ERROR_BRACE_EXPECTED = 2;
		public const short ZC_AREGEXP_ERROR_PAREN_EXPECTED = 3;
		public const short ZC_AREGEXP_ERROR_BRACKET_EXPECTED = 4;
		public const short ZC_AREGEXP_ERROR_UNEXPECTED = 5;
		public const short ZC_AREGEXP_ERROR_EMPTY_RANGE = 6;
		public const short ZC_AREGEXP_ERROR_INVALID_GROUP = 7;
		public const short ZC_AREGEXP_ERROR_INVALID_RANGE = 8;
		public const short ZC_AREGEXP_ERROR_EMPTY_REPEATOP = 9;
		public const short ZC_AREGEXP_ERROR_INVALID_INPUT = 10;
		public const short ZC_AREGEXP_ERROR_INVALID_HANDLE = 11;
		public const short ZC_AREGEXP_ERROR_INVALID_ARGUMENT = 12;
		public const short ZC_AREGEXP_ERROR_INVALID_CALL_SEQ = 13;
		public const short ZC_AREGEXP_ERROR_NO_MATCH = 14;


		//AC_SYSTEM Flags
		public const int ZC_SYSTEM_FLAG_NOOPT = 0;
		public const int ZC_SYSTEM_FLAG_ASYNC = 0x01;
		public const int ZC_SYSTEM_FLAG_NO_IO = 0x02;
		public const int ZC_SYSTEM_FLAG_MAXIMIZED = 0x04;
		public const int ZC_SYSTEM_FLAG_MINIMIZED = 0x08;
		public const int ZC_SYSTEM_FLAG_CAMPATIBILLITY = 0x10;
		public const int ZC_SYSTEM_FLAG_HIDDEN = 0x20;
		public const int ZC_SYSTEM_FLAG_SHELL = 0x40;
		public const int ZC_SYSTEM_FLAG_DESKTOP = 0x80;
		public const int ZC_SYSTEM_FLAG_INHERIT_HANDLES = 0x100;

		//AC_REGEXP flags
		public const int ZC_AREGEXP_COMPILE_NOOPT = 0;
		public const int ZC_AREGEXP_COMPILE_IGNORECASE = 0x1;

		public const byte LISTDIR_OPEN = 1;
		public const byte LISTDIR_NEXT = 2;
		public const byte LISTDIR_CLOSE = 3;

		/// <summary>
		/// MAX_HEXLEN caps the hex text at 8 digits, which is 4 bytes of data.
		/// </summary>
		public const int JUSTTIFY_INPUT_SPACES = -2;
		public const int MAX_HEXLEN = 8;


		internal static bool SpaceAllowedInFilename() {
			return ObjectManagement.Instance.SpaceAllowedInFilename();
		}
		/// <summary>
		/// When the runtime does not allow spaces in file names, the path is cut at the first
		/// space; a leading space (index 0) leaves it unchanged. Trailing spaces are dropped, as
		/// the Windows file system drops them from a name.
		/// </summary>
		internal static string FilePathFormatting(String zaFilepath)
		{
			string lastParamFile = zaFilepath;
			if (!SpaceAllowedInFilename())
			{
				int endOfValue = lastParamFile.IndexOf(' ');
				if (endOfValue > 0)
				{
					lastParamFile = lastParamFile.Substring(0, endOfValue);
				}
			}

			return lastParamFile.TrimEnd(' ');
		}

		internal static string FilePathFormatting(COBOLData zaFilepath)
		{
			return FilePathFormatting(Commons.CblToStr(zaFilepath, true));
		}


		/// <summary>
		/// Runs an operating-system command and returns its exit code, 0 when started
		/// asynchronously, or -1 on a rejected flag, an empty command, a display command or any
		/// exception.
		/// </summary>
		internal static int RunCommand(COBOLData zaCommand, short zaFlag)
		{
			// NO_IO, compatibility and desktop modes are rejected outright and return -1 without
			// starting anything.
			if ((zaFlag & (ZC_SYSTEM_FLAG_NO_IO | ZC_SYSTEM_FLAG_CAMPATIBILLITY | ZC_SYSTEM_FLAG_DESKTOP)) != 0)
				return -1;

			try
			{
				String ZcommStr = Commons.CblToStr(zaCommand, true);
				ZcommStr = ZcommStr.Trim();
				if (ZcommStr == String.Empty)
					return -1;

				// Commands beginning with "@[DISPLAY]:" in any case are refused and never run.
				if (ZcommStr.StartsWith("@[DISPLAY]:", StringComparison.InvariantCultureIgnoreCase))
					return -1;

				using (Process p = new Process())
				{
					// Inherit: the child uses this process's input/output; nothing here would read
					// or close redirected pipes.
					if ((zaFlag & ZC_SYSTEM_FLAG_INHERIT_HANDLES) != 0)
					{
						p.StartInfo.RedirectStandardError = false;
						p.StartInfo.RedirectStandardInput = false;
						p.StartInfo.RedirectStandardOutput = false;
					}

					// Check For Window state
					if ((zaFlag & ZC_SYSTEM_FLAG_MAXIMIZED) != 0)
					{
						p.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
						p.StartInfo.UseShellExecute = true;
					}
					else if ((zaFlag & ZC_SYSTEM_FLAG_MINIMIZED) != 0)
					{
						p.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
						p.StartInfo.UseShellExecute = true;
					}
					else if ((zaFlag & ZC_SYSTEM_FLAG_HIDDEN) != 0)
					{
						p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
						p.StartInfo.UseShellExecute = true;
					}
					else
					{
						p.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
						p.StartInfo.UseShellExecute = false;
					}

					// In shell mode the whole command is passed to the interpreter named by
					// COMSPEC with /C, which runs it and then exits. Where COMSPEC is not set, as
					// on Unix, the system shell runs it with -c.
					if ((zaFlag & ZC_SYSTEM_FLAG_SHELL) != 0)
					{
						string zaComspec = Environment.GetEnvironmentVariable("COMSPEC");
						p.StartInfo.FileName = zaComspec ?? "/bin/sh";
						p.StartInfo.Arguments = zaComspec != null ? " /C " + ZcommStr : "-c \"" + ZcommStr.Replace("\"", "\\\"") + "\"";
					}
					else
					{
						//Call Start first arg
						string[] zaArgArray = ZcommStr.Split(' ');
						StringBuilder sbfilename = new StringBuilder(zaArgArray[0]);
						int zaIndex = 1;
						if (zaArgArray[0].StartsWith("\"") && !zaArgArray[0].EndsWith("\""))
						{
							while (zaIndex < zaArgArray.Length)
							{
								sbfilename.Append(' ');
								sbfilename.Append(zaArgArray[zaIndex++]);
								if (zaArgArray[zaIndex - 1].EndsWith("\""))
									break;
							}
						}
						p.StartInfo.FileName = sbfilename.ToString();
						StringBuilder arguments = new StringBuilder();
						// The remaining words are joined again with single spaces, so runs of
						// spaces between arguments collapse to one.
						while (zaIndex < zaArgArray.Length)
						{
							arguments.Append(zaArgArray[zaIndex++]);
							if (zaIndex < zaArgArray.Length)
								arguments.Append(' ');
						}
						p.StartInfo.Arguments = arguments.ToString();
					}
					//Start process
					if (!p.Start())
					{
						return -1;
					}
					if ((zaFlag & ZC_SYSTEM_FLAG_ASYNC) != 0)
					{
						return 0;
					}

					// In synchronous mode this blocks until the child ends.
					p.WaitForExit();
					return p.ExitCode;
				}
			}
			catch
			{
				return -1;
			}
		}

		/// <summary>
		/// Counts leading and trailing 0x20 bytes. It returns false for an all-space or empty
		/// array, and in that case the trailing count stays 0. The backward scan cannot underflow,
		/// because at least one non-space byte exists.
		/// </summary>
		public static bool calculate_space(byte[] zaInputBytes, ref int zaleadingspace, ref int zatrailingspace)
		{
			byte space = 0x20;
			int index = 0;
			int length = zaInputBytes.Length;
			zaleadingspace = 0;
			zatrailingspace = 0;
			for (; index < length && zaInputBytes[index] == space; index++) ;
			zaleadingspace = index;
			if (length == zaleadingspace)
			{
				return false;
			}
			else
			{
				index = length - 1;
				for (; zaInputBytes[index] == space; index--) ;
				zatrailingspace = length - index - 1;
				return true;
			}
		}
		/// <summary>
		/// Returns the formatted directory path, or the current directory when the value is blank,
		/// or an empty string on any error.
		/// </summary>
		public static string Retrieve_Dirname(COBOLData zaDirName)
		{
			Int32 zawspn = 0;
			try
			{
				string zadirpath = Commons.CblToStr(zaDirName, true);
				zadirpath = FilePathFormatting(zadirpath);
				//First check for null characters
				if (string.IsNullOrWhiteSpace(zadirpath))
				{
					zawspn = 1;
				}

				if (zawspn == 1)
				{
					return Directory.GetCurrentDirectory();
				}
				else
				{
					return zadirpath;
				}
			}
			catch
			{
				return string.Empty;
			}
		}

		internal static String ConvertDatestring(DateTime zadt) {
			return ConvertDateInt(zadt).ToString();
		}

		/// <summary>
		/// Packs a date as yyyyMMdd, e.g. 2024-03-05 gives 20240305.
		/// </summary>
		internal static int ConvertDateInt(DateTime zadt) {
			return (zadt.Year * 100 + zadt.Month) * 100 + zadt.Day;
		}

		/// <summary>
		/// Packs a time as HHmmss followed by hundredths of a second, e.g. 13:04:05.250 gives
		/// 13040525.
		/// </summary>
		internal static int ConvertTimeInt(DateTime zadt) {
			return ((zadt.Hour * 100 + zadt.Minute) * 100 + zadt.Second) * 100 + zadt.Millisecond / 10;
		}

		internal static String ConvertDateTime(DateTime zadt) {
			// The time (HHMMSShh) takes the last 8 digits, after the date.
			return (ConvertDateInt(zadt) * 100000000L + ConvertTimeInt(zadt)).ToString();
		}

		/// <summary>
		/// Decodes hex digits into text using the runtime's alphanumeric encoding. Every non-hex
		/// character becomes '0', and only the first 8 digits are used.
		/// </summary>
		internal static String ConvHexToAscii(String zaHexstring) {
			try {
				String zahexstr = zaHexstring;
				for (int i = 0; i < zahexstr.Length; ++i) {
					char c = zahexstr[i];
					if (!Uri.IsHexDigit(c))
						zaHexstring = zaHexstring.Replace(c, '0');
				}

				// With an odd length, the Substring call for the final digit throws, and the catch
				// returns an empty string, which callers treat as a failure.
				int zailen = (zaHexstring.Length > MAX_HEXLEN)?MAX_HEXLEN:zaHexstring.Length;
				byte[] zaibyte = new byte[zailen / 2];
				for (int i = 0; i < zailen; i += 2) {
					string zaitmp = zaHexstring.Substring(i, 2);
					zaibyte[i / 2] = Convert.ToByte(Convert.ToInt32(zaitmp, 16));
				}

				RCB rcb = ObjectManagement.Instance.RCB;
				if (rcb == null)
					return String.Empty;

				// NUL bytes become spaces so that padded values trim cleanly.
				return (rcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(zaibyte)).Replace('\0', ' ').Trim();
			}
			catch {
				return string.Empty;
			}
		}

		/// <summary>
		/// Encodes each byte of the field as two uppercase hex digits and keeps at most the first
		/// 8, e.g. "AB" gives "4142". A field whose text is empty emits 0x20 ("20") for every byte.
		/// </summary>
		internal static String ConvAsciitoHex(COBOLData zaAsciiString) {
			try {
				byte[] zaibytes = Commons.CblToBytes(zaAsciiString);
				String zailstr = Commons.CblToStr(zaAsciiString, true);
				StringBuilder zaitempsb = new StringBuilder();
				foreach (byte b in zaibytes) {
					if (string.IsNullOrEmpty(zailstr))
						zaitempsb.AppendFormat("{0:X2}", (byte)ACCommons.ZC_SYSTEM_FLAG_HIDDEN);
					else
						zaitempsb.AppendFormat("{0:X2}", b);
				}
				if (zaitempsb.Length >= MAX_HEXLEN)
					return zaitempsb.ToString().Substring(0, MAX_HEXLEN);
				else
					return zaitempsb.ToString();
			}
			catch {
				return string.Empty;
			}
		}
	}
}
