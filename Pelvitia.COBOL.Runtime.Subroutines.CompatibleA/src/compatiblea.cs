/*
 * Implements three opcode-driven file I/O families over cobfa, I_IO, R_IO and S_IO, plus a small
 * object-handle table and a cached filename setting. Each public overload accepts only the opcodes
 * that fit its parameter list and hands them to a private static worker. Other opcodes record
 * status 2 through ObjectManagement.Instance, and exceptions record status 21; both return that
 * opcode's usual failure value. The open workers register each new handle's min and max record
 * lengths and an extend flag through SetFileInfo, the close workers remove them, and write and
 * GetFileWriteLen read them back in between. The C_ methods return the recorded status and cobfa's
 * own errno and stat.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using Pelvitia.COBOL.CobolFileAccess;
using Pelvitia.COBOL.Subroutines;

namespace Pelvitia.COBOL.Runtime.Subroutines
{
	/// <summary>
	/// A ドライバのインスタンスクラス
	/// </summary>
	internal sealed class CompatibleA : Pelvitia.COBOL.Runtime.ProgramControl.IComCompatibleADriver
	{
		/************
		 *構造体定義*
		 ************/
		// ファイルの情報を保持する構造体
		private struct FileInfo
		{
			// 読み込んだ最短レコード長
			public int min;
			// 読み込んだ最長レコード長
			public int max;
			// RELATIVE/INDEX拡張子ファイル
			public bool is_RI_extend_file;
		}


		/***************
		 *            *
		 *CompatibleA*
		 *            *
		 ***************/

		// コンストラクタ
		public CompatibleA()
		{
			// The tables start null and are built on first use by FileReclensInitialize and
			// ObjectsInitialize, so every accessor calls one of those before touching them. The
			// filename setting is read on the first SpaceAllowedInFilename call, not here, and the
			// answer starts as true.
			spase_allow_is_checked = false;
			spase_allow = true;
			rcbadr = null;
			file_errno = 0;
			rexexp_errno = 0;
			file_infos = null;
			object_number = null;
			objects = null;
		}

		// ファイル名にスペースを許可している場合はtrueを返す
		public bool SpaceAllowedInFilename()
		{
			// The setting is looked up once per instance, and later calls return the cached
			// answer. A change to the environment value after the first call is not seen.
			if( spase_allow_is_checked )
			{
				return spase_allow;
			}
			try
			{
				// Going through the RCB property also fetches the calling thread's RCB. Any
				// exception from that lookup or from JMP1GENV lands in the catch below.
				string setting =
					Pelvitia.COBOL.Runtime.ProgramControl.COBOLEnvironment
					.JMP1GENV(
						RCB.RCBWCILI.ILILIAA.LIAPCBA,
						"@CBR_AC_FILENAME_SPACES",
						0);

				// Only an exact 0, off, false or no, in any letter case, turns spaces off. For
				// example "OFF" gives false, while "disabled" or an empty string gives true. A
				// null setting makes IsMatch throw, which the catch turns into true.
				System.Text.RegularExpressions.Regex regex_notallow =
					new System.Text.RegularExpressions.Regex(
						"^(0|off|false|no)$",
						System.Text.RegularExpressions.RegexOptions.IgnoreCase
					);

				if( regex_notallow.IsMatch( setting ) )
				{
					spase_allow = false;
				}
				else
				{
					spase_allow = true;
				}
			}
			catch
			{
				// Any failure while reading or matching the setting defaults to allowing spaces.
				spase_allow = true;
			}
			// The value is marked as checked on both paths, so a failed lookup is not retried on
			// later calls.
			spase_allow_is_checked = true;
			return spase_allow;
		}

		// RCBを返す
		public Pelvitia.COBOL.Runtime.ProgramControl.RCB RCB
		{
			get
			{
				// The driver is kept in the PCB and shared by every thread, while each thread
				// has its own run unit: the RCB is the calling thread's, fetched on every call.
				rcbadr =
					Pelvitia.COBOL.Runtime.ProgramControl.Management
					.JMP1GRCB( 1 );
				// rcbadr is overwritten on every get and is not read anywhere else in this class.
				return rcbadr;
			}
		}


		/**************
		 *           *
		 *内部サブ関数*
		 *           *
		 **************/

		// file_errno の設定
		public void SetFileErrno( Int16 zaErrno )
		{
			// This is the status of the last file call: the workers set 0 on success and a nonzero
			// code on failure. The static workers report through
			// ObjectManagement.Instance.SetFileErrno rather than through this field directly.
			file_errno = zaErrno;
		}

		// file_errno の取得
		public Int16 GetFileErrno()
		{
			return file_errno;
		}

		// rexexp_errno の設定
		public void SetRegexpErrno( Int16 zaErrno )
		{
			// SetObject sets this to 1 when a REGEX or MATCH table has no free key left.
			rexexp_errno = zaErrno;
		}

		// rexexp_errno の取得
		public Int16 GetRegexpErrno()
		{
			return rexexp_errno;
		}

		// file_reclens の初期化
		private void FileReclensInitialize()
		{
			// Every per-handle accessor calls this first, so none of them sees a null table, even
			// if no file was ever opened.
			if( file_infos == null )
			{
				file_infos = new Dictionary<int, FileInfo>();
			}
		}

		// ハンドルに対するプログラム上のファイル情報の登録
		public void SetFileInfo( int zaHandle, int zamin, int zamax, bool za_ri_extend = false )
		{
			FileReclensInitialize();
			FileInfo zafileinfo;
			zafileinfo.min = zamin;
			zafileinfo.max = zamax;
			zafileinfo.is_RI_extend_file = za_ri_extend;
			// Indexer assignment replaces any entry already stored for the handle instead of
			// throwing as Add would. Reopening under a reused handle number therefore overwrites
			// the old lengths.
			file_infos[zaHandle] = zafileinfo;
		}

		// ハンドルに対する最長レコード長の情報を削除
		public void RemoveFileReclen( int zaHandle )
		{
			FileReclensInitialize();
			// Removing a handle that was never registered is a no-op.
			file_infos.Remove( zaHandle );
		}

		// ハンドルに対する次に書き込むレコード長サイズを標準ファイルバージョン1の取得結果というかたちで返す
		public int GetFileWriteLen( int zaHandle, int zaCobfaReclen )
		{
			FileReclensInitialize();
			if( file_infos.ContainsKey( zaHandle ) == false )
			{
				// Handles with no registered info fall back to the caller-supplied length plus
				// one.
				return zaCobfaReclen + 1;
			}
			if( file_infos[zaHandle].max == file_infos[zaHandle].min )
			{
				// When min equals max, the registered max wins over the passed length. For
				// example, info (80, 80) with zaCobfaReclen 50 returns 81, while info (0, 80) with
				// 50 returns 51.
				return file_infos[zaHandle].max + 1;
			}
			return ( zaCobfaReclen + 1 );
		}

		// ハンドルに対する判定をDR標準ファイルバージョン1として判定
		public bool GetExtendFlag( int zaHandle )
		{
			FileReclensInitialize();

			if( file_infos.ContainsKey( zaHandle ) == false )
			{
				// Handles with no registered info count as not extended.
				return false;
			}
			return file_infos[zaHandle].is_RI_extend_file;
		}

		// objects newを行ったオブジェクトを格納する入れ物を初期化する
		private void ObjectsInitialize( Pelvitia.COBOL.Subroutines.ObjectManagement.ObjectType zaType )
		{
			if( objects == null )
			{
				// object_number and objects are created together, so a non-null objects means the
				// counters exist. The counter array has three slots indexed by the type's integer
				// value, so SetObject works only for types valued 0, 1 or 2.
				object_number = new int[3] { 0, 0, 0 };
				objects = new Dictionary<Pelvitia.COBOL.Subroutines.ObjectManagement.ObjectType, Dictionary<int, object>>();
			}
			if( objects.ContainsKey( zaType ) == false )
			{
				// Each type gets its own key space, so the same number can be in use under two
				// different types.
				objects[zaType] = new Dictionary<int, object>();
			}
		}

		// オブジェクトを格納する
		public int SetObject( Pelvitia.COBOL.Subroutines.ObjectManagement.ObjectType zaType, object zaObject )
		{
			ObjectsInitialize( zaType );
			int typenum = (int)zaType;
			// The counter holds the next internal key to try. It wraps to 0 at Int32.MaxValue, so
			// the largest stored key is MaxValue - 1 and the returned handle, key plus one, cannot
			// overflow.
			if( object_number[typenum] == Int32.MaxValue )
			{
				//最大値に行っていた場合0に設定
				object_number[typenum] = 0;
			}
			int oldnumber = object_number[typenum];
			// The loop probes forward from the counter past keys still in use. For example, with
			// keys 0 to 2 taken and the counter at 1, it probes 1, 2 and 3 and stores the object
			// at 3.
			while( objects[zaType].ContainsKey( object_number[typenum] ) )
			{
				object_number[typenum]++;
				if( object_number[typenum] == Int32.MaxValue )
				{
					//最大値に行っていた場合0に設定
					object_number[typenum] = 0;
				}
				//値が戻ったら絶対に無い理論上有りえないエラー
				if( oldnumber == object_number[typenum] )
				{
					// Coming back to the starting number means the probe went all the way round.
					// REGEX and MATCH tables also set regex errno 1, and every type returns -1.
					if( zaType == Pelvitia.COBOL.Subroutines.ObjectManagement.ObjectType.REGEX ||
						zaType == Pelvitia.COBOL.Subroutines.ObjectManagement.ObjectType.MATCH )
					{
						this.SetRegexpErrno( (Int16)1 );
					}
					return -1;
				}
			}
			// The object is stored under the internal key, and the handle given out is that key
			// plus one, so handles start at 1. For example, the first object of a type is stored
			// at key 0 and returned as handle 1, and the counter then moves to 1.
			objects[zaType].Add( object_number[typenum], zaObject );
			int ret = ++object_number[(int)zaType];
			return ret;
		}

		// オブジェクトが存在するかの判定
		public bool ObjectExist( Pelvitia.COBOL.Subroutines.ObjectManagement.ObjectType zaType, int zaHandle )
		{
			ObjectsInitialize( zaType );
			// Handles are 1-based, so handle n is looked up at key n - 1, and handle 0 is never
			// found. The check also creates an empty table for a type seen for the first time.
			return objects[zaType].ContainsKey( zaHandle - 1 );
		}

		// オブジェクトの取得
		public object GetObject( Pelvitia.COBOL.Subroutines.ObjectManagement.ObjectType zaType, int zaHandle )
		{
			if( ObjectExist( zaType, zaHandle ) == false )
			{
				// An unknown handle gives null rather than throwing, and a stored null cannot be
				// told apart from a missing entry.
				return null;
			}
			return objects[zaType][zaHandle - 1];
		}

		// オブジェクトの削除
		public bool DelObject( Pelvitia.COBOL.Subroutines.ObjectManagement.ObjectType zaType, int zaHandle )
		{
			if( ObjectExist( zaType, zaHandle ) == false )
			{
				return false;
			}
			// Freeing the key lets a later SetObject probe reuse it once the counter comes round
			// to it.
			objects[zaType].Remove( zaHandle - 1 );
			return true;
		}


		/********
		 *      *
		 *opcode*
		 *      *
		 ********/

		// オペコード範囲外エラー返却値
		private static int OpCodeErrorReturnI( int zaOpCode )
		{
			switch( zaOpCode )
			{
			case 1: return -1;
			case 2: return 1;
			case 3: return -1;
			case 4: return 1;
			case 5: return 0;
			case 6: return 0;
			case 7: return 0;
			case 8: return 1;
			case 9: return 1;
			case 10: return 1;
			case 11: return 1;
			case 12: return 1;
			case 13: return 1;
			default: return -1;
			}
		}

		// オペコード範囲外エラー設定
		private static int OpCodeErrorI( int zaOpCode )
		{
			// Status 2 is also set for an opcode that is valid but sent to the wrong overload. For
			// example, opcode 5 with only a handle sets status 2 and returns 0.
			ObjectManagement.Instance.SetFileErrno( (short)2 );
			return OpCodeErrorReturnI( zaOpCode );
		}

		// 例外発生時のエラー設定
		private static int ExceptionErrorI( int zaOpCode )
		{
			// Exceptions from the workers become status 21 with the same per-opcode failure value,
			// so callers get a return code instead of the exception.
			ObjectManagement.Instance.SetFileErrno( (short)21 );
			return OpCodeErrorReturnI( zaOpCode );
		}

		// IO# [#close,#unlock]
		public int I_IO( Int16 zaOpCode, int zaFileHandle )
		{
			try
			{
				// Each I_IO overload dispatches only the opcodes whose arguments match its
				// parameters and sends the rest to OpCodeErrorI.
				switch( zaOpCode )
				{
				case 2: return I_IO_2_CLOSE( zaFileHandle );
				case 12: return I_IO_12_UNLOCK( zaFileHandle );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#remove]
		public int I_IO( Int16 zaOpCode, COBOLData zaName )
		{
			try
			{
				switch( zaOpCode )
				{
				case 13: return I_IO_13_REMOVE( zaName );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#delete,#next,#previous]
		public int I_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord )
		{
			try
			{
				switch( zaOpCode )
				{
				// Opcodes 6 and 7 are also dispatched by the four-argument overload; this one uses
				// the workers' default lock flag of 0.
				case 6: return I_IO_6_NEXT( zaFileHandle, zaRecord );
				case 7: return I_IO_7_PREVIOUS( zaFileHandle, zaRecord );
				case 11: return I_IO_11_DELETE( zaFileHandle, zaRecord );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#open]
		public int I_IO( Int16 zaOpCode, COBOLData zaName, Int16 zaMode )
		{
			try
			{
				switch( zaOpCode )
				{
				case 1: return I_IO_1_OPEN( zaName, zaMode );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#open]
		public int I_IO( Int16 zaOpCode, COBOLData zaName, Int16 zaMode, COBOLData zaLParms )
		{
			try
			{
				switch( zaOpCode )
				{
				case 1: return I_IO_1_OPEN( zaName, zaMode, zaLParms );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#info]
		public int I_IO( Int16 zaOpCode, int zaFileHandle, Int16 zaMode, COBOLData zaResult )
		{
			try
			{
				switch( zaOpCode )
				{
				case 4: return I_IO_4_INFO( zaFileHandle, zaMode, zaResult );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#read,#next,#previous,#start,#write,#rewrite]
		public int I_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord, Int16 zaKeyNumOrSizeOrLockFlag )
		{
			try
			{
				switch( zaOpCode )
				{
				// The fourth argument depends on the opcode: it is the key number for read and
				// start, the lock flag for next and previous, and the record size for write and
				// rewrite.
				case 5: return I_IO_5_READ( zaFileHandle, zaRecord, zaKeyNumOrSizeOrLockFlag );
				case 6: return I_IO_6_NEXT( zaFileHandle, zaRecord, zaKeyNumOrSizeOrLockFlag );
				case 7: return I_IO_7_PREVIOUS( zaFileHandle, zaRecord, zaKeyNumOrSizeOrLockFlag );
				case 8: return I_IO_8_START( zaFileHandle, zaRecord, zaKeyNumOrSizeOrLockFlag );
				case 9: return I_IO_9_WRITE( zaFileHandle, zaRecord, zaKeyNumOrSizeOrLockFlag );
				case 10: return I_IO_10_REWRITE( zaFileHandle, zaRecord, zaKeyNumOrSizeOrLockFlag );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#read,#start]
		public int I_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord, Int16 zaKeyNum, Int16 zaSizeOrLockMode )
		{
			try
			{
				switch( zaOpCode )
				{
				// Read takes a key number and then a lock flag. Start takes a key number and then
				// a key size, and runs in mode 1.
				case 5: return I_IO_5_READ( zaFileHandle, zaRecord, zaKeyNum, zaSizeOrLockMode );
				case 8: return I_IO_8_START( zaFileHandle, zaRecord, zaKeyNum, zaSizeOrLockMode );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#start]
		public int I_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord, Int16 zaKeyNum, Int16 zaSize, Int16 zaMode )
		{
			try
			{
				switch( zaOpCode )
				{
				case 8: return I_IO_8_START( zaFileHandle, zaRecord, zaKeyNum, zaSize, zaMode );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#make]
		public int I_IO( Int16 zaOpCode, COBOLData zaName, COBOLData zaComment, COBOLData zaPParms, COBOLData zaLParms, COBOLData zaKeys )
		{
			try
			{
				switch( zaOpCode )
				{
				case 3: return I_IO_3_MAKE( zaName, zaComment, zaPParms, zaLParms, zaKeys );
				default: return OpCodeErrorI( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorI( zaOpCode );
			}
		}
		// IO# [#transaction]
		public int I_IO( Int16 zaOpCode, COBOLData zaName, COBOLData zaComment, COBOLData zaPParms, COBOLData zaLParms, COBOLData zaKeys, COBOLData zaTrans )
		{
			// The transaction argument is dropped and the call is handled as a plain make.
			return I_IO( zaOpCode, zaName, zaComment, zaPParms, zaLParms, zaKeys );
		}

		// IO# SUBROUTINE #rewrite
		private static int I_IO_10_REWRITE( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaSize )
		{
			// zeroだったら再度RECLENGTHを取得する
			int size = zaSize;
			// A size of 0 is replaced by di_recsize from indexinfo's dictionary info, which is
			// requested with mode 0.
			if( size == 0 )
			{
				cobfa.fa_dictinfo dictinfo = new cobfa.fa_dictinfo();
				cobfa.indexinfo( zaFileHandle, ref dictinfo, 0 );
				size = dictinfo.di_recsize;
			}

			// The record goes to cobfa as a byte array built from the COBOL item.
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			if( cobfa.rewkey( zaFileHandle, bRecord, size ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}
			// On success the status comes from FileCommons.SetFileErrnoWithDupKey rather than a
			// plain 0, which is what delete and unlock set.
			FileCommons.SetFileErrnoWithDupKey();
			return 0;
		}

		// IO# SUBROUTINE #delete
		private static int I_IO_11_DELETE( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );
			if( cobfa.delkey( zaFileHandle, bRecord ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			return 0;
		}

		// IO# SUBROUTINE #unlock
		private static int I_IO_12_UNLOCK( int zaFileHandle )
		{
			if( cobfa.release( zaFileHandle ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			return 0;
		}

		// IO# SUBROUTINE #remove
		private static int I_IO_13_REMOVE( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName )
		{
			// The name goes through the same path formatting as open and make, so all three look
			// at the same file.
			string filepath = ACCommons.FilePathFormatting( zaName );
			// ファイルが存在するか視鎖
			if( File.Exists( filepath ) == false )
			{
				// A missing file reports status 15, the same code the open workers use.
				ObjectManagement.Instance.SetFileErrno( 15 );
				return 1;
			}

			// ファイルの形式を確認
			int zaFileHandle = cobfa.open( filepath, 339, null, 0 );
			// Before deleting, the file is opened through cobfa, and below its first key
			// description is read. The file is deleted only when both steps succeed.
			if( zaFileHandle == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				// ファイルロックの例外を変換する
				if( ObjectManagement.Instance.GetFileErrno() == 11 )
				{
					// For remove, a cobfa failure that maps to status 11 is reported as 16, the
					// same code used when File.Delete fails.
					ObjectManagement.Instance.SetFileErrno( 16 );
				}
				return 1;
			}

			cobfa.fa_keydesc keydesc = new cobfa.fa_keydesc();
			// k_part is sized to 254 before indexinfo fills it, the same part limit that the make
			// parser enforces.
			keydesc.k_part = new cobfa.fa_keypart[254];

			// 確認に成功したら既存ファイルを削除する
			if( cobfa.indexinfo( zaFileHandle, ref keydesc, 1 ) == 0 )
			{
				// The probe handle is closed first, so cobfa no longer holds the file when
				// File.Delete runs.
				cobfa.close( zaFileHandle );
				try
				{
					File.Delete( filepath );
				}
				catch
				{
					// Any exception from File.Delete, such as access being denied, becomes status
					// 16.
					ObjectManagement.Instance.SetFileErrno( 16 );
					return 1;
				}

				ObjectManagement.Instance.SetFileErrno( (Int16)0 );
				return 0;
			}
			// 確認に失敗した場合、アクセス中の可能性があるため属していたエラー
			ObjectManagement.Instance.SetFileErrno( 13 );
			// When the key description cannot be read, status 13 is set and the probe handle is
			// still closed before returning.
			cobfa.close( zaFileHandle );
			return 1;
		}

		// IO# SUBROUTINE #open
		private static int I_IO_1_OPEN( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName, Int16 zaMode )
		{
			// Opening without the little parameters skips every parameter check. The default
			// COBOLData is never read, because zaLParmsCheck is false.
			return I_IO_1_OPEN( zaName, zaMode, default(COBOLData), false );
		}
		// IO# SUBROUTINE #open
		private static int I_IO_1_OPEN( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName, Int16 zaMode, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaLParms, bool zaLParmsCheck = true )
		{
			string filepath = ACCommons.FilePathFormatting( zaName );
			// The file is checked up front, so a missing file gives status 15 rather than whatever
			// cobfa would report.
			if( File.Exists( filepath ) == false )
			{
				ObjectManagement.Instance.SetFileErrno( 15 );
				return -1;
			}

			// These stay 0 when no parameters are given and are read only on the checked path.
			int lparms_min = 0;
			int lparms_max = 0;
			int lparms_keycount = 0;

			// リトルパラメータのチェックを行う場合のみ
			if( zaLParmsCheck )
			{
				// リトルパラメータの文字列チェック
				string[] sparm =
				Commons.CblToStr( zaLParms, true ).Split( new char[] { ',' } );
				// The parameters are "max,min,keys" in that order. For example, "80,80,1" passes,
				// while "80,20" or "80,20,1,2" fail with status 2.
				if( sparm.Length != 3 )
				{
					ObjectManagement.Instance.SetFileErrno( 2 );
					return -1;
				}
				if( int.TryParse( sparm[0], out lparms_max ) == false ||
					int.TryParse( sparm[1], out lparms_min ) == false ||
					int.TryParse( sparm[2], out lparms_keycount ) == false )
				{
					ObjectManagement.Instance.SetFileErrno( 2 );
					return -1;
				}
				// 取得パラメータの文字列範囲を確認
				if( lparms_max <= 0 || lparms_max > 32760 || lparms_min <= 0 || lparms_min > lparms_max )
				{
					ObjectManagement.Instance.SetFileErrno( 2 );
					return -1;
				}
				// The key count must be between 1 and 126, matching the 126-slot key array that
				// SetKeyList builds.
				if( lparms_keycount <= 0 || lparms_keycount > 126 )
				{
					ObjectManagement.Instance.SetFileErrno( 2 );
					return -1;
				}
			}

			ulong initflag = 336;
			// SetOpenFlag merges the mode into the base flags 336. An unknown mode gives status 2
			// before the file is touched.
			if( FileCommons.SetOpenFlag( ref initflag, zaMode ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}

			int tmp_fh;

			// ファイルの形式を確認
			tmp_fh = cobfa.open( filepath, 337, null, 0 );

			// This first open with flags 337 is a probe used only to read the file's dictionary
			// and key descriptions. The real open comes later with the computed flags.
			if( tmp_fh == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return -1;
			}

			int reclen;
			if( zaLParmsCheck )
			{
				// リトルパラメータとの値チェック
				cobfa.fa_dictinfo tmp_dictinfo = new cobfa.fa_dictinfo();
				cobfa.indexinfo( tmp_fh, ref tmp_dictinfo, 0 );
				// The parameters must agree with the file: max must equal di_recsize, the key
				// count must equal di_nkeys, and when max equals min the file's flags must include
				// 65536. For example, "80,80,2" against a file of 80-byte records with 2 keys
				// passes only if that flag is set. Min is used only in that last test.
				if( lparms_max != tmp_dictinfo.di_recsize ||
					lparms_keycount != tmp_dictinfo.di_nkeys ||
					( lparms_max == lparms_min && ( tmp_dictinfo.di_flags & 65536 ) == 0 ) )
				{
					cobfa.close( tmp_fh );
					ObjectManagement.Instance.SetFileErrno( 2 );
					return -1;
				}
			}

			cobfa.fa_dictinfo dictinfo = new cobfa.fa_dictinfo();
			// The dictionary info is read again here because the path without parameters needs it
			// too.
			if( cobfa.indexinfo( tmp_fh, ref dictinfo, 0 ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				cobfa.close( tmp_fh );
				return -1;
			}

			// The file's own flags are merged into the open flags, and min becomes the record size
			// when 65536 ended up set, otherwise 0. For example, di_recsize 80 with that flag
			// registers (80, 80), so GetFileWriteLen then returns 81.
			reclen = dictinfo.di_recsize;
			initflag |= (ulong)dictinfo.di_flags;
			int min =
				( ( initflag & 65536 ) != 0 ) ? reclen : 0;

			// 属性取得
			cobfa.fa_keylist keys = null;
			// A key list is built only for the modes SetKeyList accepts. Otherwise keys stays null
			// and the real open gets no key list.
			if( SetKeyList( ref keys, zaMode, tmp_fh, dictinfo.di_nkeys ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				cobfa.close( tmp_fh );
				return -1;
			}
			// The probe handle is closed before the real open, just as it is on each failure path
			// above.
			cobfa.close( tmp_fh );

			// 本来のオープンを行う
			tmp_fh = cobfa.open( filepath, (int)initflag, keys, reclen );
			if( tmp_fh == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return -1;
			}

			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			// ハンドルとプログラム上のレコード長を指定
			bool extend = ( ( initflag & 4 ) == 4 );
			// Flag value 4 in the final flags sets the extend flag stored with the handle.
			// I_IO_9_WRITE and R_IO_8_WRITE check that flag to send writes to
			// FileCommons.ExtendWrite.
			ObjectManagement.Instance.SetFileInfo( tmp_fh, min, reclen, extend );
			return tmp_fh;
		}

		/// <summary>
		/// This copies each of the open file's key descriptions into a new key list, but only for
		/// modes whose remainder modulo 16 is 1. For example, mode 17 copies, while mode 2 returns
		/// 0 and leaves the list as it was passed in.
		/// </summary>
		private static int SetKeyList( ref cobfa.fa_keylist zaKeyList, Int16 zaMode, int zaFileHandle, int zaKeyNum )
		{
			Int16 i_O_MODE = 16;
			// OPEN I-O を指定した場合のみ
			if( zaMode % i_O_MODE != 1 )
			{
				return 0;
			}

			zaKeyList = new cobfa.fa_keylist();
			// The array always has 126 slots, and only the first zaKeyNum of them are filled.
			zaKeyList.kl_key = new cobfa.fa_keydesc[126];
			zaKeyList.kl_nkeys = zaKeyNum;

			cobfa.fa_keydesc zaKeyDesc = new cobfa.fa_keydesc();
			zaKeyDesc.k_part = new cobfa.fa_keypart[254];

			for( int i = 0; i < zaKeyNum; i++ )
			{
				// indexinfo mode 0 is used for dictionary info, so key i is requested as 1 + i.
				// The first failure stops the copy and returns -1.
				if( cobfa.indexinfo( zaFileHandle, ref zaKeyDesc, 1 + i ) == -1 )
				{
					return -1;
				}
				// zaKeyDesc is reused for every key, so each list entry gets its own fa_keydesc
				// and its own 254-slot part array.
				zaKeyList.kl_key[i] = new cobfa.fa_keydesc();
				zaKeyList.kl_key[i].k_flags = zaKeyDesc.k_flags;
				zaKeyList.kl_key[i].k_nparts = zaKeyDesc.k_nparts;
				zaKeyList.kl_key[i].k_part = new cobfa.fa_keypart[254];
				for( int j = 0; j < zaKeyDesc.k_nparts; j++ )
				{
					zaKeyList.kl_key[i].k_part[j] = new cobfa.fa_keypart();
					zaKeyList.kl_key[i].k_part[j] = zaKeyDesc.k_part[j];
				}
			}

			return 0;
		}

		// IO# SUBROUTINE #close
		private static int I_IO_2_CLOSE( int zaFileHandle )
		{
			if( cobfa.close( zaFileHandle ) == -1 )
			{
				// A failed close reports status 2 rather than cobfa's mapped code and keeps the
				// handle's registered info.
				ObjectManagement.Instance.SetFileErrno( 2 );
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( 0 );
			// After a successful close, the handle's registered lengths and extend flag are
			// removed.
			ObjectManagement.Instance.RemoveFileReclen( zaFileHandle );
			return 0;
		}

		// IO# SUBROUTINE #make
		private static int I_IO_3_MAKE( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaComment, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaPParms, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaLParms, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaKeys )
		{
			string name = ACCommons.FilePathFormatting( zaName );
			string lparms = Commons.CblToStr( zaLParms, true );
			// Both the name and the parameters are required; if either is empty, the result is
			// status 2 and nothing is created.
			if( name == string.Empty || lparms == string.Empty )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}

			int def_min, def_max, def_keycount;
			string[] sparm =
				lparms.Split( new char[] { ',' } );
			// The parameters use the same "max,min,keys" format and ranges as the checked open
			// path.
			if( sparm.Length != 3 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			if( int.TryParse( sparm[0], out def_max ) == false ||
				int.TryParse( sparm[1], out def_min ) == false ||
				int.TryParse( sparm[2], out def_keycount ) == false )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			if( def_max <= 0 || def_max > 32760 || def_min <= 0 || def_min > def_max )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			if( def_keycount <= 0 || def_keycount > 126 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}

			// 鍵情報部を作成する
			cobfa.fa_keylist defkeylist = null;
			// zaKeys holds the key layout, and a malformed layout gives status 2 with no file
			// created.
			if( SetKeyList( ref defkeylist, def_keycount, zaKeys ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}

			// ファイルのオープンを行う
			ulong initflag = 338;
			// Equal min and max add 65536; otherwise 131072 is added. For example, "80,80,1"
			// creates with 338 | 65536, and "80,20,1" with 338 | 131072.
			if( def_min == def_max )
			{
				initflag |= 65536;
			}
			else
			{
				initflag |= 131072;
			}

			// The file is created with max as its record length and with the key list built from
			// zaKeys.
			int tmp_fh = cobfa.open( name, (int)initflag, defkeylist, def_max );
			if( tmp_fh == -1 )
			{
				// 既存ファイルが存在していた場合専用のエラー
				if( cobfa.errno() == 114 )
				{
					// Only cobfa errno 114 gets status 15; every other failure goes through the
					// general mapping.
					ObjectManagement.Instance.SetFileErrno( 15 );
					return -1;
				}
				FileCommons.SetFileErrnoFromCobfa();
				return -1;
			}
			ObjectManagement.Instance.SetFileErrno( 0 );
			// The new file is closed at once, and make returns 0 rather than a handle, so callers
			// open the file separately.
			cobfa.close( tmp_fh );
			return 0;
		}

		/// <summary>
		/// This parses a flat list of numbers. Each key is given as its part count, a duplicate
		/// flag, and then a length and start for each part. For example, with two keys,
		/// "1,0,10,0,2,1,4,10,6,20" gives key 1 with one part (10, 0) and key 2, which allows
		/// duplicates, with parts (4, 10) and (6, 20).
		/// </summary>
		private static int SetKeyList( ref cobfa.fa_keylist zaKeyList, int zaKeyCount, COBOLData zaKeys )
		{
			string[] sparm =
				Commons.CblToStr( zaKeys, true ).Split( new char[] { ',' } );
			// Fewer than four numbers cannot describe even one key with one part.
			if( sparm.Length < 4 )
			{
				return -1;
			}

			int[] parms = new int[sparm.Length];
			try
			{
				for( int i = 0; i < sparm.Length; i++ )
				{
					// Every field must parse as an integer, and one bad field rejects the whole
					// list.
					if( int.TryParse( sparm[i], out parms[i] ) == false )
					{
						return -1;
					}
				}

				zaKeyList = new cobfa.fa_keylist();
				zaKeyList.kl_nkeys = zaKeyCount;
				zaKeyList.kl_key = new cobfa.fa_keydesc[126];

				int nowcount = 0;
				for( int i = 0; i < zaKeyCount; i++ )
				{
					zaKeyList.kl_key[i] = new cobfa.fa_keydesc();

					// Each key needs between 1 and 254 parts, matching the 254-slot part array.
					if( parms[nowcount] <= 0 || parms[nowcount] > 254 )
					{
						return -1;
					}
					zaKeyList.kl_key[i].k_nparts = parms[nowcount++];

					int flag = parms[nowcount++];
					switch( flag )
					{
					// Duplicate flag 0 becomes k_flags 1 and flag 1 becomes k_flags 2. I_IO_4_INFO
					// maps k_flags 2 back to 1, so the flag round-trips.
					case 0: zaKeyList.kl_key[i].k_flags = 1; break;
					case 1: zaKeyList.kl_key[i].k_flags = 2; break;
					default: return -1;
					}

					zaKeyList.kl_key[i].k_part = new cobfa.fa_keypart[254];
					for( int j = 0; j < zaKeyList.kl_key[i].k_nparts; j++ )
					{
						zaKeyList.kl_key[i].k_part[j] = new cobfa.fa_keypart();
						// Each part takes its length first and then its start, and both are
						// narrowed to Int16.
						zaKeyList.kl_key[i].k_part[j].kp_leng = (Int16)parms[nowcount++];
						zaKeyList.kl_key[i].k_part[j].kp_start = (Int16)parms[nowcount++];
					}
				}

				// 余裕がある場合は駄目鍵情報
				if( nowcount != parms.Length )
				{
					// Leftover numbers mean the layout does not fit zaKeyCount. For example, key
					// count 1 with "1,0,10,0,5" fails.
					return -1;
				}
			}
			catch
			{
				// Running out of numbers throws IndexOutOfRangeException, which is caught here and
				// returned as -1. For example, key count 2 with "1,0,10,0" ends this way.
				return -1;
			}

			return 0;
		}

		/// <summary>
		/// zaMode chooses the text written to zaResult. Mode -1 gives dictionary info, -2 to -10
		/// give fixed text with status 17, and 0 or more give that key's layout. Every failure
		/// returns 1 and leaves zaResult untouched.
		/// </summary>
		private static int I_IO_4_INFO( int zaFileHandle, Int16 zaMode, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaResult )
		{
			string result;

			switch( zaMode )
			{
			case -1:	// ブロック情報
				cobfa.fa_dictinfo dictinfo = new cobfa.fa_dictinfo();
				if( cobfa.indexinfo( zaFileHandle, ref dictinfo, 0 ) == -1 )
				{
					FileCommons.SetFileErrnoFromCobfa();
					return 1;
				}
				// The record size is written in five digits, then a fixed 00000, then the key
				// count in three digits. For example, size 80 with 2 keys gives "00080,00000,002".
				result = string.Format( "{0:D5},00000,{1:D3}", dictinfo.di_recsize, dictinfo.di_nkeys );
				ObjectManagement.Instance.SetFileErrno( 0 );
				break;

			case -2:	// 処理系依存情報
				// 値判明漏れ
				result = "00,00000,00,000,0";
				// Modes -2 to -10 return 0 with placeholder text of a fixed shape while setting
				// status 17, so callers see success together with a nonzero status.
				ObjectManagement.Instance.SetFileErrno( 17 );
				break;
			case -3:	// 処理系依存情報
				// 値判明漏れ
				result = string.Empty;
				ObjectManagement.Instance.SetFileErrno( 17 );
				break;
			case -4:	// 処理系依存情報
				// 値判明漏れ
				result = "0000000000";
				ObjectManagement.Instance.SetFileErrno( 17 );
				break;
			case -5:	// 処理系依存情報
				// 値判明漏れ
				result = string.Empty;
				ObjectManagement.Instance.SetFileErrno( 17 );
				break;
			case -6:	// 処理系依存情報
				// 値判明漏れ
				result = "0";
				ObjectManagement.Instance.SetFileErrno( 17 );
				break;
			case -7:	// 処理系依存情報
				// 値判明漏れ
				result = "00000,00000";
				ObjectManagement.Instance.SetFileErrno( 17 );
				break;
			case -8:	// 処理系依存情報
				// 値判明漏れ
				result = string.Empty;
				ObjectManagement.Instance.SetFileErrno( 17 );
				break;
			case -9:	// 処理系依存情報
				// 値判明漏れ
				result = "000000000000000";
				ObjectManagement.Instance.SetFileErrno( 17 );
				break;
			case -10:	// 処理系依存情報
				// 値判明漏れ
				result = "000";
				ObjectManagement.Instance.SetFileErrno( 17 );
				break;

			default:	// 鍵の記述
				if( zaMode < 0 )
				{
					// Modes below -10 reach the default branch and are rejected here with status
					// 2.
					ObjectManagement.Instance.SetFileErrno( 2 );
					return 1;
				}
				cobfa.fa_keydesc cobfakeydesc = new cobfa.fa_keydesc();
				cobfakeydesc.k_part = new cobfa.fa_keypart[254];
				// Callers number keys from 0, and indexinfo numbers them from 1, so mode 0 asks
				// indexinfo for key 1.
				if( cobfa.indexinfo( zaFileHandle, ref cobfakeydesc, zaMode + 1 ) == -1 )
				{
					FileCommons.SetFileErrnoFromCobfa();
					return 1;
				}

				// The output has the same per-key shape that SetKeyList parses for make, but
				// zero-padded. For example, a two-part key allowing duplicates with parts (4, 10)
				// and (6, 20) gives "02,1,004,00010,006,00020".
				int dups = ( cobfakeydesc.k_flags == 2 ) ? 1 : 0;
				StringBuilder sb =
					new StringBuilder()
					.AppendFormat( "{0:D2},{1}", cobfakeydesc.k_nparts, dups );
				for( int i = 0; i < cobfakeydesc.k_nparts; i++ )
				{
					sb.AppendFormat(
						",{0:D3},{1:D5}",
						cobfakeydesc.k_part[i].kp_leng,
						cobfakeydesc.k_part[i].kp_start );
				}
				ObjectManagement.Instance.SetFileErrno( 0 );
				result = sb.ToString();
				break;
			}
			// Only the success paths reach this copy.
			Commons.CopyStrToCbl( result, zaResult, false );
			return 0;
		}

		// IO# SUBROUTINE #read
		private static int I_IO_5_READ(
			int zaFileHandle,
			[COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord,
			Int16 zaKeynum,
			Int16 zaLockFlag = 0 )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			uint initflag =
				( 5u );
			// Base flag 5 is combined with the lock flag. An unknown lock flag gives status 2 and
			// a return of 0.
			if( FileCommons.SetReadLockFlag( ref initflag, zaLockFlag ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 0;
			}

			// Callers number keys from 0, so rdkey gets zaKeynum + 1. Every failure returns 0, so
			// 0 is the caller's failure signal.
			if( cobfa.rdkey( zaFileHandle, (int)initflag, bRecord, null, zaKeynum + 1 ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 0;
			}
			FileCommons.SetFileErrnoWithDupKey();

			// The buffer is copied back into zaRecord only after a successful read, so the record
			// is unchanged when a read fails.
			Commons.CopyBytesToCbl( bRecord, zaRecord, false );

			// On success the length comes from FileCommons.GetIndexFileWriteLen for this handle.
			return FileCommons.GetIndexFileWriteLen( zaFileHandle );
		}

		// IO# SUBROUTINE #next
		private static int I_IO_6_NEXT( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaLockFlag = 0 )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			uint initflag =
				( 1u );
			if( FileCommons.SetReadLockFlag( ref initflag, zaLockFlag ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 0;
			}

			// Next and previous both call rdnext; only the base flag differs, 1 for next and 2 for
			// previous.
			if( cobfa.rdnext( zaFileHandle, (int)initflag, bRecord ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 0;
			}
			FileCommons.SetFileErrnoWithDupKey();

			Commons.CopyBytesToCbl( bRecord, zaRecord, false );

			return FileCommons.GetIndexFileWriteLen( zaFileHandle );
		}

		// IO# SUBROUTINE #previous
		private static int I_IO_7_PREVIOUS( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaLockFlag = 0 )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			uint initflag =
				( 2u );
			if( FileCommons.SetReadLockFlag( ref initflag, zaLockFlag ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 0;
			}

			if( cobfa.rdnext( zaFileHandle, (int)initflag, bRecord ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 0;
			}
			ObjectManagement.Instance.SetFileErrno( (Int16)0 );

			Commons.CopyBytesToCbl( bRecord, zaRecord, false );

			return FileCommons.GetIndexFileWriteLen( zaFileHandle );
		}

		// IO# SUBROUTINE #start
		private static int I_IO_8_START( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaKeynum, Int16 zaKeysize )
		{
			// Start with a key size runs in mode 1.
			Int16 zaMode = 1;

			return I_IO_8_START( zaFileHandle, zaRecord, zaKeynum, zaKeysize, zaMode );
		}
		/// <summary>
		/// Start without a key size uses key size 0 and mode 1.
		/// </summary>
		private static int I_IO_8_START( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaKeynum )
		{
			Int16 zaKeysize = 0;
			Int16 zaMode = 1;

			return I_IO_8_START( zaFileHandle, zaRecord, zaKeynum, zaKeysize, zaMode );
		}
		private static int I_IO_8_START( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaKeynum, Int16 zaKeysize, Int16 zaMode )
		{
			uint initflag;
			// Modes 0 to 4 map to base flags 5, 7, 6, 8 and 9; for example, mode 2 passes 6 to
			// stkey. Any other mode gives status 2 and returns 1 before the record is read.
			switch( zaMode )
			{
			case 0:
				initflag =
					( 5u );
				break;
			case 1:
				initflag =
					( 7u );
				break;
			case 2:
				initflag =
					( 6u );
				break;
			case 3:
				initflag =
					( 8u );
				break;
			case 4:
				initflag =
					( 9u );
				break;
			default:
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 1;
			}

			byte[] bRecord = Commons.CblToBytes( zaRecord );
			// The key number is shifted by one here, as in read.
			if( cobfa.stkey( zaFileHandle, (int)initflag, bRecord, null, zaKeynum + 1, zaKeysize ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			return 0;
		}

		// IO# SUBROUTINE #write
		private static int I_IO_9_WRITE( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaSize )
		{
			// zeroだったら再度RECLENGTHを取得する
			int size = zaSize;
			// As in rewrite, a size of 0 is replaced by the file's di_recsize.
			if( size == 0 )
			{
				cobfa.fa_dictinfo dictinfo = new cobfa.fa_dictinfo();
				cobfa.indexinfo( zaFileHandle, ref dictinfo, 0 );
				size = dictinfo.di_recsize;
			}

			// CORBIC連結の場合、読む属性があるものとして処理を行う
			if( ObjectManagement.Instance.GetExtendFlag( zaFileHandle ) )
			{
				// Handles registered with the extend flag go to FileCommons.ExtendWrite with the
				// caller's zaSize, and the wrkey path below is skipped.
				return FileCommons.ExtendWrite( zaFileHandle, zaRecord, zaSize );
			}

			byte[] bRecord = Commons.CblToBytes( zaRecord );

			if( cobfa.wrkey( zaFileHandle, bRecord, size ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}
			FileCommons.SetFileErrnoWithDupKey();
			return 0;
		}

		// コンストラクタを含むメンバ変数
		private bool spase_allow_is_checked;
		/// <summary>
		/// This is the cached answer of SpaceAllowedInFilename, valid only once
		/// spase_allow_is_checked is true.
		/// </summary>
		private bool spase_allow;
		/// <summary>
		/// This holds the last RCB fetched by the RCB property.
		/// </summary>
		private Pelvitia.COBOL.Runtime.ProgramControl.RCB rcbadr;
		/// <summary>
		/// This is the status of the last file call, 0 on success.
		/// </summary>
		private Int16 file_errno;
		private Int16 rexexp_errno;
		/// <summary>
		/// This maps each cobfa handle to its registered lengths and extend flag, and is null until
		/// first use.
		/// </summary>
		private Dictionary<int, FileInfo> file_infos;
		/// <summary>
		/// This is the next internal key to try for each ObjectType, indexed by the type's integer
		/// value.
		/// </summary>
		private int[] object_number;
		/// <summary>
		/// These are the stored objects for each type, keyed by handle minus one.
		/// </summary>
		private Dictionary<Pelvitia.COBOL.Subroutines.ObjectManagement.ObjectType, Dictionary<int, object>> objects;



		/********
		 *      *
		 *cオペ*
		 *      *
		 ********/

		// C系のサブファクションコール
		public int C_F_ERRNO()
		{
			try
			{
				// If reading the status throws, 21 is returned, the same code the opcode families
				// use for exceptions.
				return Pelvitia.COBOL.Subroutines.ObjectManagement.Instance.GetFileErrno();
			}
			catch
			{
				return 21;
			}
		}
		public int C_COBFA_ERRNO()
		{
			// cobfa's errno and stat are passed through unmapped, whereas C_F_ERRNO returns the
			// mapped status.
			return Pelvitia.COBOL.CobolFileAccess.cobfa.errno();
		}
		public int C_COBFA_STAT()
		{
			return Pelvitia.COBOL.CobolFileAccess.cobfa.stat();
		}


		/********
		 *      *
		 *rオペ*
		 *      *
		 ********/

		// オペコード範囲外エラー返却値
		private static int OpCodeErrorReturnR( int zaOpCode )
		{
			switch( zaOpCode )
			{
			case 1: return -1;
			case 2: return 1;
			case 3: return -1;
			case 4: return 0;
			case 5: return 0;
			case 6: return 0;
			case 7: return -1;
			case 8: return 1;
			case 9: return 1;
			case 10: return 1;
			case 11: return 1;
			default: return -1;
			}
		}
		// オペコード範囲外エラー設定
		private static int OpCodeErrorR( int zaOpCode )
		{
			ObjectManagement.Instance.SetFileErrno( (Int16)2 );
			return OpCodeErrorReturnR( zaOpCode );
		}
		// 例外発生時のエラー設定
		private static int ExceptionErrorR( int zaOpCode )
		{
			ObjectManagement.Instance.SetFileErrno( (Int16)21 );
			return OpCodeErrorReturnR( zaOpCode );
		}

		public int R_IO( Int16 zaOpCode, int zaFileHandle )
		{
			try
			{
				// Each R_IO overload dispatches only the opcodes matching its parameters; any
				// other opcode sets status 2 and returns that opcode's failure value.
				switch( zaOpCode )
				{
				case 2: return R_IO_2_CLOSE( zaFileHandle );
				case 11: return R_IO_11_UNLOCK( zaFileHandle );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, COBOLData zaName )
		{
			try
			{
				switch( zaOpCode )
				{
				case 3: return R_IO_3_MAKE( zaName );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, COBOLData zaName, COBOLData zaLParms )
		{
			try
			{
				switch( zaOpCode )
				{
				case 3: return R_IO_3_MAKE( zaName, zaLParms );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord )
		{
			try
			{
				switch( zaOpCode )
				{
				case 5: return R_IO_5_NEXT( zaFileHandle, zaRecord );
				case 6: return R_IO_6_PREVIOUS( zaFileHandle, zaRecord );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord, Int16 zaLockMode )
		{
			try
			{
				switch( zaOpCode )
				{
				case 5: return R_IO_5_NEXT( zaFileHandle, zaRecord, zaLockMode );
				case 6: return R_IO_6_PREVIOUS( zaFileHandle, zaRecord, zaLockMode );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, int zaFileHandle, int zaKeyVal )
		{
			try
			{
				switch( zaOpCode )
				{
				case 10: return R_IO_10_DELETE( zaFileHandle, zaKeyVal );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord, int zaKeyVal )
		{
			try
			{
				switch( zaOpCode )
				{
				case 4: return R_IO_4_READ( zaFileHandle, zaRecord, zaKeyVal );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, int zaFileHandle, ref int zaKeyVal, Int16 zaMode )
		{
			try
			{
				switch( zaOpCode )
				{
				// zaKeyVal is passed by ref so start can return the record number it is positioned
				// on.
				case 7: return R_IO_7_START( zaFileHandle, ref zaKeyVal, zaMode );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, COBOLData zaName, Int16 zaMode, Int16 zaMaxRecSize, Int16 zaMinRecSize )
		{
			try
			{
				switch( zaOpCode )
				{
				case 1: return R_IO_1_OPEN( zaName, zaMode, zaMaxRecSize, zaMinRecSize );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord, int zaLengthOrKeyVal, int zaKeyValOrLockMode )
		{
			try
			{
				switch( zaOpCode )
				{
				// Write and rewrite read the third value as a length narrowed to Int16 and the
				// fourth as the record number. Read takes them the other way round: the record
				// number first, then the lock flag.
				case 8: return R_IO_8_WRITE( zaFileHandle, zaRecord, (Int16)zaLengthOrKeyVal, zaKeyValOrLockMode );
				case 9: return R_IO_9_REWRITE( zaFileHandle, zaRecord, (Int16)zaLengthOrKeyVal, zaKeyValOrLockMode );
				case 4: return R_IO_4_READ( zaFileHandle, zaRecord, zaLengthOrKeyVal, (Int16)zaKeyValOrLockMode );
				default: return OpCodeErrorR( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorR( zaOpCode );
			}
		}
		public int R_IO( Int16 zaOpCode, COBOLData zaName, COBOLData zaLParms, Int16 zaBlocks )
		{
			// The block count is dropped.
			return R_IO( zaOpCode, zaName, zaLParms );
		}
		public int R_IO( Int16 zaOpCode, COBOLData zaName, Int16 zaMode, Int16 zaMaxRecSize, Int16 zaMinRecSize, Int16 zaBlocks )
		{
			// The block count is dropped, and the call goes to the five-argument open.
			return R_IO( zaOpCode, zaName, zaMode, zaMaxRecSize, zaMinRecSize );
		}

		// ファイルの削除を行う
		private static int R_IO_10_DELETE( int zaFileHandle, int zaKeyval )
		{
			// The record is addressed only by its number through delrec, with no record buffer.
			if( cobfa.delrec( zaFileHandle, (uint)zaKeyval ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( 0 );
			return 0;
		}

		private static int R_IO_11_UNLOCK( int zaFileHandle )
		{
			// Unlock works the same way in every family; a success sets status 0 directly.
			if( cobfa.release( zaFileHandle ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			return 0;
		}

		private static int R_IO_1_OPEN( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName, Int16 zaMode, Int16 zaMaxRecsize, Int16 zaMinRecsize )
		{
			string filepath = ACCommons.FilePathFormatting( zaName );
			if( File.Exists( filepath ) == false )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)15 );
				return -1;
			}

			// The record sizes come straight from the caller rather than from the file. Max must
			// be between 1 and 32760, and min must be at least 1 and not above max.
			if( zaMaxRecsize <= 0 || zaMaxRecsize > 32760 || zaMinRecsize <= 0 || zaMaxRecsize < zaMinRecsize )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}

			ulong initflag = 288;
			// SetOpenFlag merges the mode into base flags 288, and an unknown mode gives status 2.
			if( FileCommons.SetOpenFlag( ref initflag, zaMode ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}

			if( zaMaxRecsize != zaMinRecsize )
			{
				initflag |= 131072;
			}

			// The file is opened with max as its record length.
			int filehandle = cobfa.open( filepath, (int)initflag, null, zaMaxRecsize );

			if( filehandle == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return -1;
			}

			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			// ハンドルとプログラム上のレコード長を指定
			bool extend = ( ( initflag & 4 ) == 4 );
			// The caller's min and max are registered as given for this handle, together with the
			// extend flag taken from flag value 4.
			ObjectManagement.Instance.SetFileInfo( filehandle, zaMinRecsize, zaMaxRecsize, extend );
			return filehandle;
		}

		private static int R_IO_2_CLOSE( int zaFileHandle )
		{
			if( cobfa.close( zaFileHandle ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( 0 );
			ObjectManagement.Instance.RemoveFileReclen( zaFileHandle );
			return 0;
		}

		private static int R_IO_3_MAKE( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName )
		{
			string filepath = ACCommons.FilePathFormatting( zaName );
			uint initflag = 290;

			// The file is created with flags 290 and record length 32760. Any open failure is
			// reported as status 15 without consulting cobfa's error.
			int filehandle = cobfa.open( filepath, (int)initflag, null, 32760 );
			if( filehandle == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( 15 );
				return -1;
			}
			ObjectManagement.Instance.SetFileErrno( 0 );
			cobfa.close( filehandle );
			return 0;
		}

		private static int R_IO_3_MAKE( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaLParms )
		{
			// リトルパラメータの文字列チェック
			string lparm_str = Commons.CblToStr( zaLParms, true );
			// The "max,min" parameters are only validated. For example, "80,40" passes and "80"
			// fails. A valid pair still creates the file exactly as the one-argument form does.
			if( lparm_str == string.Empty )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			string[] sparm =
				lparm_str.Split( new char[] { ',' } );
			if( sparm.Length != 2 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			int lparms_min, lparms_max;
			if( int.TryParse( sparm[0], out lparms_max ) == false ||
				int.TryParse( sparm[1], out lparms_min ) == false )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}

			// 取得パラメータの文字列範囲を確認
			if( lparms_max <= 0 || lparms_max > 32760 || lparms_min <= 0 || lparms_min > lparms_max )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}

			// 文字列パラメータを展開して元のファイル作成動作にフォールバックする
			return R_IO_3_MAKE( zaName );
		}

		private static int R_IO_4_READ( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, int zaKeyval, Int16 zaLockFlag = 0 )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			uint initflag =
				( 5u );
			if( FileCommons.SetReadLockFlag( ref initflag, zaLockFlag ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 0;
			}

			// Reads by record number through rdrec with base flag 5. Failures return 0, and
			// success returns the length from FileCommons.GetFileWriteLen.
			if( cobfa.rdrec( zaFileHandle, (int)initflag, bRecord, (uint)zaKeyval ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 0;
			}

			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			Commons.CopyBytesToCbl( bRecord, zaRecord, false );

			return FileCommons.GetFileWriteLen( zaFileHandle );
		}

		private static int R_IO_5_NEXT( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaLockFlag = 0 )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			uint initflag =
				( 1u );
			if( FileCommons.SetReadLockFlag( ref initflag, zaLockFlag ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 0;
			}

			if( cobfa.rdnext( zaFileHandle, (int)initflag, bRecord ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 0;
			}

			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			Commons.CopyBytesToCbl( bRecord, zaRecord, false );
			return FileCommons.GetFileWriteLen( zaFileHandle );
		}

		private static int R_IO_6_PREVIOUS( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaLockFlag = 0 )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			uint initflag =
				( 2u );
			if( FileCommons.SetReadLockFlag( ref initflag, zaLockFlag ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 0;
			}

			if( cobfa.rdnext( zaFileHandle, (int)initflag, bRecord ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 0;
			}

			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			Commons.CopyBytesToCbl( bRecord, zaRecord, false );
			return FileCommons.GetFileWriteLen( zaFileHandle );
		}

		private static int R_IO_7_START( int zaFileHandle, ref int zaKeyval, Int16 zaMode )
		{
			uint initflag;
			// Record numbers of zero or below are sent to strec as 0.
			uint keyval =
				(uint)( zaKeyval > 0 ? zaKeyval : 0 );
			switch( zaMode )
			{
			case 0:
				initflag =
					( 5u );
				break;
			case 1:
				initflag =
					( 7u );
				break;
			case 2:
				initflag =
					( 6u );
				break;
			case 3:
				initflag =
					( 8u );
				break;
			case 4:
				initflag =
					( 9u );
				break;
			default:
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return -1;
			}
			if( cobfa.strec( zaFileHandle, (int)initflag, keyval ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return -1;
			}
			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			// On success, the current record number from recnum is written back to the caller; on
			// failure zaKeyval keeps its value.
			zaKeyval = (int)cobfa.recnum();
			return 0;
		}

		private static int R_IO_8_WRITE( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaSize, int zaKeyval )
		{
			// CORBIC連結の場合、読む属性があるものとして処理を行う
			if( ObjectManagement.Instance.GetExtendFlag( zaFileHandle ) )
			{
				// Extended handles skip the size and record-number checks below and go straight to
				// ExtendWrite.
				return FileCommons.ExtendWrite( zaFileHandle, zaRecord, zaSize );
			}

			// 入力エラーチェック
			if( zaSize < 0 || zaKeyval < -1 || zaKeyval == 0 )
			{
				// The size must not be negative, and the record number must be -1 or positive.
				// Zero and values below -1 give status 2.
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 1;
			}

			byte[] bRecord = Commons.CblToBytes( zaRecord );

			// ファイル内の最大値まで持っていくために一回全アクセス試行
			if( zaKeyval == -1 )
			{
				// A record number of -1 means the record is written after the last one. The
				// current position is saved so it can be restored after probing.
				uint keyval = cobfa.recnum();
				// A start with flag 9 at uint.MaxValue is tried first. When it succeeds, recnum
				// plus one becomes the record number; for example, recnum 41 gives 42.
				if( cobfa.strec( zaFileHandle, 9, uint.MaxValue ) == -1 )
				{
					FileCommons.SetFileErrnoFromCobfa();
					// Nothing at or after record 0 means the file is empty, so the first record is 1.
					if( cobfa.strec( zaFileHandle, 7, 0 ) != -1 )
					{
						// A successful start with flag 7 at 0 means the first failure was not an
						// empty file. The saved position is restored and the write fails with the
						// status already set from the first start.
						cobfa.strec( zaFileHandle, 5, keyval );
						return 1;
					}
					zaKeyval = 1;
				}
				else
				{
					// 再度IO#readに相当する呼び出しを行った状態に戻しながら最大値 + 1 を用意
					zaKeyval = (int)cobfa.recnum() + 1;
				}
				// In both the found and the empty case, the saved position is restored with flag 5
				// before writing.
				cobfa.strec( zaFileHandle, 5, keyval );
			}

			// The record is written at the explicit or computed record number with the caller's
			// size.
			if( cobfa.wrrec( zaFileHandle, bRecord, zaSize, (uint)zaKeyval ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}

			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			return 0;
		}

		private static int R_IO_9_REWRITE( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaSize, int zaKeyval )
		{
			// 入力エラーチェック
			if( zaSize < 0 || zaKeyval < -1 || zaKeyval == 0 )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 1;
			}

			byte[] bRecord = Commons.CblToBytes( zaRecord );

			// Rewrite addresses the record by number through rewrec, with the same input checks as
			// write.
			if( cobfa.rewrec( zaFileHandle, bRecord, zaSize, (uint)zaKeyval ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			return 0;
		}

		/********
		 *      *
		 *sオペ*
		 *      *
		 ********/

		// オペコード範囲外エラー返却値
		private static int OpCodeErrorReturnS( int zaOpCode )
		{
			// These are the failure values for the S family by opcode. Open and make (1, 3) give
			// -1, read (4) gives 0, and close, write and rewrite (2, 5, 6) give 1. Opcode 7 and
			// unknown opcodes give -1, and no S_IO overload dispatches 7.
			switch( zaOpCode )
			{
			case 1: return -1;
			case 2: return 1;
			case 3: return -1;
			case 4: return 0;
			case 5: return 1;
			case 6: return 1;
			case 7: return -1;
			default: return -1;
			}
		}
		// オペコード範囲外エラー設定
		private static int OpCodeErrorS( int zaOpCode )
		{
			// ファイルエラーは別途指定したものを返すようにするためその他のエラー
			ObjectManagement.Instance.SetFileErrno( (Int16)2 );
			return OpCodeErrorReturnS( zaOpCode );
		}
		// 例外発生時のエラー設定
		private static int ExceptionErrorS( int zaOpCode )
		{
			ObjectManagement.Instance.SetFileErrno( (Int16)21 );
			return OpCodeErrorReturnS( zaOpCode );
		}

		public int S_IO( Int16 zaOpCode, int zaFileHandle )
		{
			try
			{
				switch( zaOpCode )
				{
				case 2: return S_IO_2_CLOSE( zaFileHandle );
				default: return OpCodeErrorS( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorS( zaOpCode );
			}
		}
		public int S_IO( Int16 zaOpCode, COBOLData zaName )
		{
			try
			{
				switch( zaOpCode )
				{
				// Make without parameters passes 2 as the complete open flags.
				case 3: return S_IO_3_MAKE( zaName, 2 );
				default: return OpCodeErrorS( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorS( zaOpCode );
			}
		}
		public int S_IO( Int16 zaOpCode, COBOLData zaName, COBOLData zaLParms )
		{
			try
			{
				switch( zaOpCode )
				{
				case 3: return S_IO_3_MAKE( zaName, zaLParms );
				default: return OpCodeErrorS( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorS( zaOpCode );
			}
		}
		public int S_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord )
		{
			try
			{
				switch( zaOpCode )
				{
				case 4: return S_IO_4_READ( zaFileHandle, zaRecord );
				default: return OpCodeErrorS( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorS( zaOpCode );
			}
		}
		public int S_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord, Int16 zaSizeOrLockFlag )
		{
			try
			{
				switch( zaOpCode )
				{
				// The fourth value is a size for write and rewrite and a lock flag for read.
				case 5: return S_IO_5_WRITE( zaFileHandle, zaRecord, zaSizeOrLockFlag );
				case 6: return S_IO_6_REWRITE( zaFileHandle, zaRecord, zaSizeOrLockFlag );
				case 4: return S_IO_4_READ( zaFileHandle, zaRecord, zaSizeOrLockFlag );
				default: return OpCodeErrorS( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorS( zaOpCode );
			}
		}
		public int S_IO( Int16 zaOpCode, COBOLData zaName, Int16 zaMode, Int16 zaRecSize, Int16 zaType )
		{
			try
			{
				switch( zaOpCode )
				{
				case 1: return S_IO_1_OPEN( zaName, zaMode, zaRecSize, zaType );
				default: return OpCodeErrorS( zaOpCode );
				}
			}
			catch
			{
				return ExceptionErrorS( zaOpCode );
			}
		}
		public int S_IO( Int16 zaOpCode, int zaFileHandle, COBOLData zaRecord, Int16 zaRecSize, Int16 zaCrcntrl )
		{
			// zaCrcntrl is dropped.
			return S_IO( zaOpCode, zaFileHandle, zaRecord, zaRecSize );
		}
		public int S_IO( Int16 zaOpCode, COBOLData zaName, Int16 zaMode, Int16 zaRecSize, Int16 zaType, Int16 zaBlocking )
		{
			// Blocking is dropped.
			return S_IO( zaOpCode, zaName, zaMode, zaRecSize, zaType );
		}
		public int S_IO( Int16 zaOpCode, COBOLData zaName, Int16 zaMode, Int16 zaRecSize, Int16 zaType, Int16 zaBlocking, Int16 zaPadding )
		{
			// Blocking and padding are dropped.
			return S_IO( zaOpCode, zaName, zaMode, zaRecSize, zaType );
		}
		public int S_IO( Int16 zaOpCode, COBOLData zaName, Int16 zaMode, Int16 zaRecSize, Int16 zaType, Int16 zaBlocking, Int16 zaPadding, COBOLData zaPipeName )
		{
			// Blocking, padding and the pipe name are dropped, and the call goes to the
			// five-argument open.
			return S_IO( zaOpCode, zaName, zaMode, zaRecSize, zaType );
		}

		// IO# SUBROUTINE #open
		private static int S_IO_1_OPEN( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName, Int16 zaMode, Int16 zaRecsize, Int16 zaType )
		{
			string filepath = ACCommons.FilePathFormatting( zaName );
			if( File.Exists( filepath ) == false )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)15 );
				return -1;
			}

			ulong initflag = (ulong)( 0 );
			if( FileCommons.SetOpenFlag( ref initflag, zaMode ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			// SetOpenTypeFlag adds flags derived from the type code, and an unsupported type gives
			// status 2.
			if( SetOpenTypeFlag( ref initflag, zaType ) != 0 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			// Type -1 registers min equal to the record size, and every other type registers min
			// 0. For example, type -1 with size 80 registers (80, 80). The extend flag is left at
			// false.
			int min =
				( zaType == -1 ) ? zaRecsize : 0;

			// The file is opened with the caller's record size and no key list.
			int tmp_fh = cobfa.open( filepath, (int)initflag, null, zaRecsize );

			if( tmp_fh == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return -1;
			}

			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			ObjectManagement.Instance.SetFileInfo( tmp_fh, min, zaRecsize );
			return tmp_fh;
		}

		/// <summary>
		/// A negative type code is split into its last digit and its tens. For example, -23 gives
		/// -3 and -20, adding 64, 131072 and 67108864, while -10 fails because its last digit is 0.
		/// </summary>
		internal static int SetOpenTypeFlag( ref ulong zaInitFlag, Int16 zaType )
		{
			Int16 i_O_TYPE = 10;

			// 下段側の設定
			int right = zaType % i_O_TYPE;
			switch( right )
			{
			// A last digit of -1 adds 48 and 65536, -2 adds 48 and 131072, and -3 and -4 both add
			// 64 and 131072. Zero and positive digits are rejected.
			case -1:
				zaInitFlag |= 48;
				zaInitFlag |= 65536;
				break;
			case -2:
				zaInitFlag |= 48;
				zaInitFlag |= 131072;
				break;
			case -3:
			case -4:
				zaInitFlag |= 64;
				zaInitFlag |= 131072;
				break;
			default:
				return -1;
			}

			// 上段側の設定
			int left = zaType / i_O_TYPE * i_O_TYPE;
			// A tens value of 0 adds nothing, and -10 to -50 each add one fixed value; anything
			// else is rejected. Flags from the digit step stay in zaInitFlag on rejection, and the
			// callers then return without using them.
			switch( left )
			{
			case 0:
				break;
			case -10:
				zaInitFlag |= 16777216;
				break;
			case -20:
				zaInitFlag |= 67108864;
				break;
			case -30:
				zaInitFlag |= 134217728;
				break;
			case -40:
				zaInitFlag |= 100663296;
				break;
			case -50:
				zaInitFlag |= 33554432;
				break;
			default:
				return -1;
			}

			return 0;
		}

		private static int S_IO_2_CLOSE( int zaFileHandle )
		{
			if( cobfa.close( zaFileHandle ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( 0 );
			ObjectManagement.Instance.RemoveFileReclen( zaFileHandle );
			return 0;
		}

		private static int S_IO_3_MAKE( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName, int zaOpenFlag = 2 )
		{
			// Creates the file with the given flags and record length 32760, and closes the new
			// handle at once.
			int tmp_fh = cobfa.open(
				ACCommons.FilePathFormatting( zaName ),
				zaOpenFlag,
				null,
				32760 );
			if( tmp_fh == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				// 既存ファイルが存在していた場合専用のエラー
				if( ObjectManagement.Instance.GetFileErrno() == 11 )
				{
					// For make, a cobfa failure that maps to status 11 is reported as 15.
					ObjectManagement.Instance.SetFileErrno( 15 );
				}
				return -1;
			}
			ObjectManagement.Instance.SetFileErrno( 0 );
			cobfa.close( tmp_fh );
			return 0;
		}

		private static int S_IO_3_MAKE( [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaName, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaLParms )
		{
			// リトルパラメータの文字列チェック
			string[] sparm =
				Commons.CblToStr( zaLParms, true ).Split( new char[] { ',' } );
			// Three comma fields are required, but only the first two are parsed: a size between 1
			// and 32760 and a type code. For example, "80,-1,x" passes.
			if( sparm.Length != 3 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			int lparms_min, lparms_type;
			if( int.TryParse( sparm[0], out lparms_min ) == false ||
				int.TryParse( sparm[1], out lparms_type ) == false )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			// 取得パラメータの文字列範囲を確認
			if( lparms_min <= 0 || lparms_min > 32760 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}
			// The type code's flags are added to base 2. The size only gates the call and is not
			// passed on, so the file is created with 32760 like the plain form.
			ulong initflag = (ulong)( 2 );
			if( SetOpenTypeFlag( ref initflag, (short)lparms_type ) != 0 )
			{
				ObjectManagement.Instance.SetFileErrno( 2 );
				return -1;
			}

			return S_IO_3_MAKE( zaName, (int)initflag );
		}

		private static int S_IO_4_READ(
			int zaFileHandle,
			[COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord,
			Int16 zaLockFlag = 0 )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			uint initflag =
				( 1u );
			if( FileCommons.SetReadLockFlag( ref initflag, zaLockFlag ) == -1 )
			{
				ObjectManagement.Instance.SetFileErrno( (Int16)2 );
				return 0;
			}

			// A sequential read always uses rdnext with base flag 1 plus any lock flag.
			if( cobfa.rdnext( zaFileHandle, (int)initflag, bRecord ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 0;
			}

			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			Commons.CopyBytesToCbl( bRecord, zaRecord, false );

			return FileCommons.GetFileWriteLen( zaFileHandle );
		}

		private static int S_IO_5_WRITE( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaSize )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			// A sequential write appends through wrnext with the caller's size.
			if( cobfa.wrnext( zaFileHandle, bRecord, zaSize ) == -1 )
			{
				FileCommons.SetFileErrnoFromCobfa();
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			return 0;
		}

		private static int S_IO_6_REWRITE( int zaFileHandle, [COBOLDataAttribute("{;82;;1;;;400}")] COBOLData zaRecord, Int16 zaSize )
		{
			byte[] bRecord = Commons.CblToBytes( zaRecord );

			if( cobfa.rewcurr( zaFileHandle, bRecord, zaSize ) == -1 )
			{
				// cobfa errno 112 from rewcurr is reported as status 9; other failures use the
				// general mapping.
				if( cobfa.errno() == 112 )
				{
					ObjectManagement.Instance.SetFileErrno( 9 );
				}
				else
				{
					FileCommons.SetFileErrnoFromCobfa();
				}
				return 1;
			}
			ObjectManagement.Instance.SetFileErrno( (Int16)0 );
			return 0;
		}
	}
}
