/*
 * Holds the data the SQL runtime passes between calls: statement and host-variable descriptors,
 * environment records at application-domain, thread and object level, connections, per-cursor
 * units, block-fetch buffers, and a lookup from CLR type names to DbType. The three environment
 * records derive from SqlBaseInfo, so each carries its own connection count, current connection,
 * default connection name and Hashtable of connections. A SqlCnn holds its ADO.NET connection,
 * transaction and command plus an atsSqlUnits table. A SqlUnit holds its reader, table, adapter
 * and a BlockCursorFetch, whose pinned GCHandle buffers are freed by that object's own Dispose,
 * not by the unit's. The types are public-field records that other code fills in and reads.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Data.Odbc;

using Pelvitia.COBOL.Interfaces;
using Pelvitia.COBOL.Runtime.OmeLib;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL
{
//*******************************************
//*		C# SQL (SQLStatement)
//*******************************************
public sealed class SqlString
{
	public uint
		SqlTipb;

	public string
		SqlStatementString;

	public SqlString (uint SqlTipb, string SqlStatementString)
	{
		this.SqlTipb				= SqlTipb;
		this.SqlStatementString	= SqlStatementString;
	}
}
}

namespace Pelvitia.COBOL.Runtime.SQL
{
/// <summary>
/// Pairs a SqlString with the SqlFor* settings: a flag, a loop count and a host variable given both
/// as a number and as a COBOLData item.
/// </summary>
public sealed class SqlStatement
{
	public SqlString
		SqlTipbStatementString;

	public byte
		SqlForFlag;

	public uint
		SqlForLoopCount;

	public uint
		SqlForHostVarTipb;

	public COBOLData
		SqlForHostVarCOBOL;

	/// <summary>
	/// ZCFORNOT is zero, while ZCFORCON (0x80) and ZCFORVAR (0xC0) both set the top bit, so telling
	/// the last two apart needs a test of the whole byte or of bit 0x40, not of 0x80 alone.
	/// </summary>
	public const byte
		ZCFORNOT	= 0x00;

	public const byte
		ZCFORCON	= unchecked((byte)0x80);	// 0x80

	public const byte
		ZCFORVAR	= unchecked((byte)0xC0);	// 0xc0

	/// <summary>
	/// Statement codes the dispatcher (SQLControl.JMP9SQLI) tells apart by name; the values are
	/// the statement codes of SqlConst.
	/// </summary>
	public const uint
		CNNCT		= SqlConst.ZCCONNEC,
		STCNCT		= SqlConst.ZCSETCON,
		DSCNCT		= SqlConst.ZCDISCON,
		PREPR		= SqlConst.ZCPREPAR,
		EXECT		= SqlConst.ZCEXECUT,
		CALL		= SqlConst.ZCCALL,
		OPEN		= SqlConst.ZCOPEN,
		CLOSE		= SqlConst.ZCCLOSE,
		FETCH		= SqlConst.ZCFETCH,
		CLSBNK		= SqlConst.ZCCOMMIT,
		RLBBNK		= SqlConst.ZCROLLBA;

	/// <summary>
	/// Stores the given references as they are; the SqlString object is shared with the caller, not
	/// copied, so later changes to its fields show through this statement.
	/// </summary>
	public SqlStatement (
		SqlString	SqlTipbStatementString,
		byte		SqlForFlag,
		uint		SqlForLoopCount,
		uint		SqlForHostVarTipb,
		COBOLData	SqlForHostVarCOBOL)
	{
		this.SqlTipbStatementString	= SqlTipbStatementString;

		this.SqlForFlag				= SqlForFlag;

		this.SqlForLoopCount		= SqlForLoopCount;

		this.SqlForHostVarTipb		= SqlForHostVarTipb;

		this.SqlForHostVarCOBOL		= SqlForHostVarCOBOL;
	}
}
}


//*******************************************
//*		C# SQL (HostVar)
//*******************************************
namespace Pelvitia.COBOL.Runtime.SQL
{
/// <summary>
/// Identifies one host variable by number, together with an indicator number and a signed relative
/// offset; SqlHostVarFlag holds one of the two byte constants declared below, 0x00 or 0x80.
/// </summary>
public sealed class SqlHostVar
{
	public byte						// 00:入力
		SqlHostVarFlag;				// 80:出力

	public uint
		SqlHostVarNumber;

	public uint
		SqlIndicatorNumber;

	public int
		SqlIndicatorRelOffset;
		
	public const byte
		ZCINVRF		= 0x00,
		ZCOUTVRF	= unchecked((byte)0x80);

	public SqlHostVar (byte SqlHostVarFlag, uint SqlHostVarNumber, uint SqlIndicatorNumber, int SqlIndicatorRelOffset)
	{
		this.SqlHostVarFlag			= SqlHostVarFlag;

		this.SqlHostVarNumber		= SqlHostVarNumber;

		this.SqlIndicatorNumber		= SqlIndicatorNumber;

		this.SqlIndicatorRelOffset	= SqlIndicatorRelOffset;
	}
}
}

namespace Pelvitia.COBOL.Runtime.SQL
{
public sealed class SqlSUHostVar
{
	public uint
		SqlTipb;

	public COBOLData
		SqlHostVarCOBOL;

	public SqlSUHostVar (uint SqlTipb, COBOLData SqlHostVarCOBOL)
	{
		this.SqlTipb				= SqlTipb;
		this.SqlHostVarCOBOL		= SqlHostVarCOBOL;
	}
}
}



//*******************************************
//*		C# SQL (Environment)
//*******************************************
namespace Pelvitia.COBOL.Runtime.SQL
{
//*******************************************
//*		C# SQL UNIT環境情報クラス
//*******************************************
public sealed class SqlUnitInfo
{

	/// <summary>
	/// Typed as object, so every reader must cast it to whatever type the writer stored; the
	/// constructor leaves it null until something assigns it.
	/// </summary>
	public object SqlLibraryInfo;

	public SqlUnitInfo()
	{
		SqlLibraryInfo = null;
	}
}
}

namespace Pelvitia.COBOL.Runtime.SQL
{
public sealed class SqlCommonInfo
{
	public uint
		SqlCommonInfoKind;

	public uint
		SqlTipb;

	public COBOLData
		SqlHostVarCOBOL;
	
	/// <summary>
	/// Connection-group kinds run 1 to 6 and the system-group kinds below run 1 to 7, so one number
	/// has two meanings (3 is both ZCUSER and ZCSQLCOD); a SqlCommonInfoKind value only makes sense
	/// together with the group being handled.
	/// </summary>
	public const int 
		ZCSQLSRV	= 1,
		ZCCONNAM	= 2,
		ZCUSER		= 3,
		ZCDEFAUL	= 4,
		ZCALL		= 5,
		ZCCURREN	= 6;

	/// <summary>
	/// Declared as int while SqlCommonInfoKind is uint; because they are positive constants, C#
	/// converts them implicitly, so a comparison such as kind == ZCSQLSTT compiles without a cast.
	/// </summary>
	public const int 
		ZCSQLSTT	= 1,
		ZCSQLMSG	= 2,
		ZCSQLCOD	= 3,
		ZCPROGRM	= 4,
		ZCCLASS		= 5,
		ZCSQLERD	= 6,
		ZCSQLERA	= 7;

	/// <summary>
	/// Names the dispatcher uses for the kinds of the connection group (CONNECT TO DEFAULT,
	/// DISCONNECT ALL) and of the system group (SQLSTATE, message, SQLCODE, SQLERRD).
	/// </summary>
	public const int
		SQL_CONNECTION_DEFAULT		= ZCDEFAUL,
		SQL_CONNECTION_ALL			= ZCALL,
		SQL_SYSTEM_EARLIER			= ZCSQLSTT,
		SQL_SYSTEM_GENERAL_PURPOSE	= ZCSQLMSG,
		SQL_CURRENT_SERVER			= ZCSQLCOD,
		SQL_SYSTEM_TRIE				= ZCSQLERD;

	public SqlCommonInfo (
		uint SqlCommonInfoKind,
		uint SqlTipb,
		COBOLData SqlHostVarCOBOL)
	{
		this.SqlCommonInfoKind	= SqlCommonInfoKind;
		this.SqlTipb				= SqlTipb;
		this.SqlHostVarCOBOL		= SqlHostVarCOBOL;
	}
}


//*******************************************
//*		C# SQL 基本情報クラス
//*******************************************
public class SqlBaseInfo
{
	public int
		atsCnnCount;

	public SqlCnn
		atsCurrenctCnn;

	public string
		atsDefaultCnnName;

	/// <summary>
	/// A non-generic Hashtable, so keys and values come back as object and need casts; the field
	/// initializer gives each SqlAppDomainInfo, SqlThreadInfo and SqlObjectInfo its own separate
	/// table.
	/// </summary>
	public System.Collections.Hashtable
		atsSqlCnns		= new System.Collections.Hashtable();
}


//*******************************************
//*		C# SQL プログラム実行環境情報クラス
//*******************************************
public sealed class SqlAppDomainInfo: SqlBaseInfo
{
    /// <summary>
    /// HandleRef pairs the raw handle with a managed wrapper object and keeps that wrapper from
    /// being collected while the handle is passed to native calls.
    /// </summary>
    public System.Runtime.InteropServices.HandleRef
		asOdbcHenv;

	public string
		asOdbcIFName, 
		asCnnScope;

	public bool
		asSqlclrMessageTraceFlg;

	// ADO.NETプロバイダ拡張支援ライブラリオブジェクト
	public IComAdonetExtension
		asAdonetExtensionObj = null;

	// ADO.NET専用データベース種別毎インスタンス登録リスト
	public System.Collections.Generic.Dictionary<string, IComDatabaseDriver>
        asAsmObjList   = new System.Collections.Generic.Dictionary<string, IComDatabaseDriver>();

	/// <summary>
	/// SqlCnn re-exports only the application and thread values of these ZCSCP* strings, so
	/// object-instance and method scope must be named through ZCSCPOBJ and ZCSCPMTD directly.
	/// </summary>
	public const string
		ZCSCPPRO	= "APPLICATION_DOMAIN";
	public const string
		ZCSCPTRD	= "THREAD";
	public const string
		ZCSCPOBJ	= "OBJECT_INSTANCE";
	public const string
		ZCSCPMTD	= "METHOD";

    /// <summary>接続一覧でODBCコンフィグレーションオプションの設定が有りか.</summary>
	public bool
		asFirstLoadingODBC = true;

    /// <summary>接続一覧でADO.NETコンフィグレーションオプションの設定が有りか.</summary>
	public bool
		asFirstLoadingADONET = true;

    /// <summary>プロバイダ名登録アセンブリ</summary>
    public System.Collections.Generic.List<string> RegisteredProviders { get; set; } = new System.Collections.Generic.List<string>();
}
}


namespace Pelvitia.COBOL.Runtime.SQL
{
//*******************************************
//*		C# SQL スレッド環境情報クラス
//*******************************************
public sealed class SqlThreadInfo: SqlBaseInfo
{
	public string
		tsSqlString;

	/// <summary>
	/// Fixed buffers created once per thread record: 12 bytes for the state, 4 for the code and
	/// 1024 for the message; anything written into them must fit these lengths.
	/// </summary>
	public byte[]
		tsSqlState		= new byte[12],
		tsSqlCode		= new byte[4],
		tsSqlMsg		= new byte[1024];

	/// <summary>
	/// Default GCHandle values are unallocated. SqlThreadInfo has no Dispose, so the code that
	/// allocates these handles must also call Free. It should check IsAllocated first, because Free
	/// on an unallocated handle throws.
	/// </summary>
	public GCHandle
		tsInHostVar,
		tsOutHostVar,
		tsIndicator,
		tsReturnVar;

	public IntPtr
		tsSqlErary		= System.IntPtr.Zero;

	public GCHandle
		tsRetInd;

	public uint
		tsStatementCode;

	/// <summary>オブジェクト</summary>
	/// <remarks>キャストして使用する必要あり</remarks>
	public IComDatabaseDriver asAsmObject;

	/// <summary>カーソル処理を定義するときに生成される実行クラスを特定するための定数</summary>
	/// <remarks>[SELECT]</remarks>
	public const uint ZC_CURSOR_SELECT = 1;
	/// <summary>カーソル処理を定義するときに生成される実行クラスを特定するための定数</summary>
	/// <remarks>[UPDATE]</remarks>
	public const uint ZC_CURSOR_UPDATE = 2;
	/// <summary>カーソル処理を定義するときに生成される実行クラスを特定するための定数</summary>
	/// <remarks>[DELETE]</remarks>
	public const uint ZC_CURSOR_DELETE = 3;
	/// <summary>カーソル処理を定義するときに生成される実行クラスを特定するための定数</summary>
	/// <remarks>[CALL]</remarks>
	public const uint ZC_CURSOR_CALL = 4;
}
}

namespace Pelvitia.COBOL.Runtime.SQL
{
/// <summary>
/// Adds no members; as a separate type it lets object-level information be told apart from
/// application-domain and thread information while sharing every SqlBaseInfo field.
/// </summary>
public sealed class SqlObjectInfo : SqlBaseInfo
{
}
}

namespace Pelvitia.COBOL.Runtime.SQL
{
//*******************************************
//*		C# SQL 接続情報クラス
//*******************************************
public sealed class SqlCnn : System.IDisposable
{
	public string
		atsAccessMode;

	/// <summary>
	/// Values for atsAccessMode and for the connection scope of SqlAppDomainInfo.asCnnScope.
	/// </summary>
	public const string
		ACCESS_MODE_ADONET		= SqlConst.ZC_ACCESS_ADONET,
		ACCESS_MODE_ODBC		= SqlConst.ZC_ACCESS_ODBC,
		SCOPE_TYPE_APPLICATION	= SqlAppDomainInfo.ZCSCPPRO,
		SCOPE_TYPE_THREAD		= SqlAppDomainInfo.ZCSCPTRD;

	/// <summary>
	/// Dispose below releases only the command, transaction and connection; this ODBC handle and
	/// the entries of atsSqlUnits are left for other code to release.
	/// </summary>
	public System.Runtime.InteropServices.HandleRef
		atsOdbcHdbc;


	public string
		atsCnnName,
		atsServerName,
		atsDataSourceName,
		atsUserID,
		atsPassword;

	public object
		atsDynamicLock;

	public ICobolSqlProviderInfo
		atsDataProvider;

	public System.Data.Common.DbProviderFactory
		atsProviderFactory;

	public System.Data.Common.DbConnection
		atsSqlConnect;

	public System.Data.Common.DbTransaction
		atsSqlTran;

	public System.Data.Common.DbCommand
		atsSqlCommand;

	public string
		atsDatabaseName,
		atsDatabaseVersion;

	private bool
		atsYukonOrMore, atsMarsOpt; 

	public bool
		atsDefaultConnFlg;

	public bool
		atsDisconnectFlag = true;

	public string
		atsDateTimeFormat;

    /// <summary>
    /// SortedDictionary keeps keys in ascending order, so keys 3, 1, 2 added in that order are
    /// iterated as 1, 2, 3.
    /// </summary>
    public System.Collections.Generic.SortedDictionary<uint, uint>
		atsSqlStmtOptions = new System.Collections.Generic.SortedDictionary<uint,uint>();
	public System.Collections.Generic.SortedDictionary<uint, uint>
		atsSqlOpeOptions = new System.Collections.Generic.SortedDictionary<uint,uint>();

	public System.Collections.Hashtable
		atsSqlUnits		= new System.Collections.Hashtable();
	/// <summary>ADO.NET設定カーソル種別用マッピングオブジェクト</summary>
	public SettingCursorTypeMapping
		atsStmOptionsList = new SettingCursorTypeMapping();

	/// <summary>トランザクション中に発行される制御文の制御情報格納ハッシュ</summary>
	public TransactCursorBehavior
		atsTransactCursorBehavior = new TransactCursorBehavior();

	/// <summary>(ADO.NET)ストアドプロシジャ定義情報キャッシュ用</summary>
	public System.Collections.Generic.Dictionary<string, SqlStoredProcedureCacheData>
		atsStoredProcedureCacheData = null;

	/// <summary>(ADO.NET|SQLServer)ストアドプロシジャ定義リスト</summary>
	public System.Collections.Generic.List<string>
		atsStoredProcedureNameList = null;

	/// <summary>(ADO.NET|SQLServer)分散トランザクションが存在しているのかを特定するフラグ true=分散トランザクション実行中</summary>
	/// <remarks>SqlCnnのみで使用する</remarks>
	public bool
		atsDistributedTransaction;

	/// <summary>YUKON 以上</summary>
	public bool IsYukonOrMore
	{
		get { return atsYukonOrMore; }
		set { atsYukonOrMore = value; }
	}

	/// <summary>有効な MARS を使用</summary>
	public bool IsMarsOpt
	{
		get { return atsMarsOpt; }
		set { atsMarsOpt = value; }
	}

	/// <summary>
	/// Every field without an initializer keeps its default, so strings and ADO.NET objects start
	/// null; atsStoredProcedureCacheData and atsStoredProcedureNameList are also null and must be
	/// created before use.
	/// </summary>
	public SqlCnn ()
	{
	}
		
	//--------------------
	// IDisposable::Dispose
	//--------------------
	public void Dispose ()
	{
		// コマンドオブジェクト削除
		if (atsSqlCommand != null)
		{
			// The command and the transaction both belong to the connection, so they are released
			// first and the connection last.
			atsSqlCommand.Dispose ();
		}
		// コネクション解除
		if (atsSqlTran != null)
		{
			atsSqlTran.Dispose (); 
		}
		// Fields are not set to null afterwards, so after Dispose a non-null check no longer shows
		// whether an object is usable.
		if (atsSqlConnect != null)
		{
			atsSqlConnect.Dispose ();
		}
	}
}

//*******************************************
//*		C# SQL 接続文追加オプション管理情報
//*******************************************
public sealed class SqlStmtOption
{
	public bool
		tsFlag;

	public uint
		tsKind;

	public uint
		tsParamValue;

	public const int
		ZCMAXSTMTOPTION		= 3;
}
}

namespace Pelvitia.COBOL.Runtime.SQL
{
/// <summary>ストアドプロシジャ定義情報キャッシュ用クラス</summary>
public sealed class SqlStoredProcedureCacheData
{
	/// <summary>ストアドプロシジャのパラメータ情報</summary>
	public System.Collections.ArrayList zsParameterListInfo;
	/// <summary>ストアドプロシジャの戻り値の有無 true=定義、false=戻り値無し</summary>
	public bool zsRetVar;

	/// <summary>
	/// Keeps the caller's ArrayList itself, not a copy, so later changes to that list are visible
	/// in the cached entry.
	/// </summary>
	public SqlStoredProcedureCacheData		(	System.Collections.ArrayList	zsStoredProcedureParameters,
												bool							zsReturnVal)
	{
		zsParameterListInfo	= zsStoredProcedureParameters;
		zsRetVar			= zsReturnVal;
	}
}
}

namespace Pelvitia.COBOL.Runtime.SQL
{
//*******************************************
//*		C# SQL SQLBlockCurosr情報管理クラス
//*******************************************
public sealed class BlockCursorFetch : System.IDisposable
{
	/// <summary>
	/// Starts true, and Dispose sets it back to true, so a disposed BlockCursorFetch looks like one
	/// that has not fetched yet.
	/// </summary>
	public bool
		csFirstFetchFlg = true;
	public GCHandle
		csGetFetchNum;
	/// <summary>
	/// Dispose resets csCurrentNum to 0 but leaves csArraySize and csHostBinaryList as they are.
	/// </summary>
	public int
		csCurrentNum,
		csArraySize;
	public GCHandle
		csCursorFetchData,
		csCursorFetchIndi,
		csRowStatusPtr;
	public System.Collections.ArrayList
		csHostBinaryList = new System.Collections.ArrayList();

	/// <summary>インスタンス破棄</summary>
	public void Dispose ()
	{
		csFirstFetchFlg = true;
		csCurrentNum = 0;

		// 配列バッファ開放
		if (csCursorFetchData.IsAllocated)
		{
			csCursorFetchData.Free();
		}

		// 配列インジケータ用バッファ開放
		if (csCursorFetchIndi.IsAllocated)
		{
			csCursorFetchIndi.Free();
		}
		
		// フェッチ済行数格納領域をCOBOLに返すのに使用した配列バッファ開放
		if (csGetFetchNum.IsAllocated)
		{
			csGetFetchNum.Free();
		}
		
		// 各行のフェッチ結果(成功/失敗するなど)を格納する配列の領域開放
		if (csRowStatusPtr.IsAllocated)
		{
			csRowStatusPtr.Free();
		}
	}
}

/// <summary>ADO.NET設定可能オプションのカーソル種別ごとマッピングのOdbcオプションマッピングの定義用ディクショナリ<br />
///		Odbcオプションをキーとし、ADO.NET設定値を値とする
/// </summary>
public class OdbcOptionMapping : System.Collections.Generic.SortedDictionary<int, uint> {}

/// <summary>ADO.NET設定可能オプションのカーソル種別ごとマッピングキー<br />
///		カーソル種別をキーとし、OdbcオプションマッピングObject を値とする
/// </summary>
public class SettingCursorTypeMapping : System.Collections.Generic.Dictionary<int, OdbcOptionMapping> {}

/// <summary>カーソル制御情報格納ハッシュ定義<br />
///		文種別をキーとし、設定値を値とする
///	</summary>
public class CursorBehaviorInfo : System.Collections.Generic.SortedDictionary<short, uint> {}

/// <summary>トランザクション中に発行される制御文の制御情報格納ハッシュの定義<br />
///		検索条件をキーとし、設定値を値とする
/// </summary>
/// <remarks>検索条件[SELECT専用(true/false)]</remarks>
public class TransactCursorBehavior : System.Collections.Generic.Dictionary<bool, CursorBehaviorInfo> {}
}

namespace Pelvitia.COBOL.Runtime.SQL
{
//*******************************************
//*		C# SQL SQLUnit管理クラス
//*******************************************
public sealed class SqlUnit : System.IDisposable
{
	public System.Runtime.InteropServices.HandleRef
		atsOdbcHdbc,
		atsOdbcHstmt;

	public string
		atsCursorName;

	/// <summary>
	/// Meant to hold one of the ZC* states declared below, which run from 1 to 4; 0 has no name
	/// here, and the constructor stores whatever value it is given.
	/// </summary>
	public uint
		atsCursorPrepareState;

	public bool
		atsProgramDefine;

	public string
		atsProgramName;

	public System.Data.Common.DbDataAdapter
		atsDataAdapter;

	public System.Data.DataTable
		atsDataTable;

	public System.Data.DataRow
		atsDataRow;

	public int
		atsDataIndex;

	public System.Data.Common.DbCommand
		atsSqlCommand;

	public string[]
		atsPrimaryKey;
	
	public int
		atsDataRowLines;

	public System.Type[]
		atsDataType;

	public System.Data.Common.DbDataReader
		atsDataReader;

	public bool
		 atsUpdateOKFlg;

	public int
		atsFORUPDATEFlg;

	// for ODBC use parameter
	public int
		atsOdbcCursorType;

	public int
		atsCursorType;

	/// <summary>
	/// Created by the constructor, but SqlUnit.Dispose does not call its Dispose, so its pinned
	/// buffers must be freed through this object separately.
	/// </summary>
	public BlockCursorFetch
		atsBlockCursorFetch;

	public bool
		atsBlockFetchCursorUpdateFlg;

	public System.Runtime.InteropServices.HandleRef
		atsCursorStmt;
	public bool
		atsCursorTranClose;


	public const uint
		ZCSTATEMENTPREPARE = 1;

	public const uint
		ZCCURSORSTATICOPENED = 2;

	public const uint
		ZCCURSORDYNAMICOPENED = 3;

	public const uint
		ZCCURSORPREPARECLOSED = 4;

	//カーソル位置情報
	/// <summary>for ADO.NET use parameter</summary>
	/// <remarks>[BEFORE(現在地-1)位置]</remarks>
	public int
		atsBeforeNextPos;

	/// <summary>for ADO.NET use parameter</summary>
	/// <remarks>[先頭行(この次の行で使用する値)位置]</remarks>
	public int
		atsFetchPriorPos;

	/// <summary>
	/// Sets the other fields to the defaults they would already have; atsOdbcCursorType,
	/// atsUpdateOKFlg, atsBlockFetchCursorUpdateFlg, atsCursorStmt and atsCursorTranClose are not
	/// assigned and keep theirs.
	/// </summary>
	public SqlUnit ( 
		System.Runtime.InteropServices.HandleRef atsOdbcHdbc,
		System.Runtime.InteropServices.HandleRef atsOdbcHstmt,
		string atsCursorName,
		uint atsCursorPrepareState,
		bool atsProgramDefine,
		string atsProgramName)
	{
		this.atsOdbcHdbc					= atsOdbcHdbc;
		this.atsOdbcHstmt					= atsOdbcHstmt;
		this.atsCursorName					= atsCursorName;
		this.atsCursorPrepareState		= atsCursorPrepareState;
		this.atsProgramDefine				= atsProgramDefine;
		this.atsProgramName				= atsProgramName;
		this.atsDataAdapter				= null;
		this.atsDataTable					= null;
		this.atsDataRow					= null;
		this.atsDataIndex					= 0;
		this.atsSqlCommand				= null;
		this.atsPrimaryKey				= null;
		this.atsDataRowLines				= 0;
		this.atsDataType					= null;
		this.atsDataReader				= null;
		this.atsFORUPDATEFlg				= 0;
		this.atsBlockCursorFetch			= new BlockCursorFetch();
		this.atsCursorType				= 0;
		this.atsBeforeNextPos				= 0;
		this.atsFetchPriorPos				= 0;
	}

	//--------------------
	// IDisposable::Dispose
	//--------------------
	public void Dispose ()
	{
		// コマンドオブジェクト削除
		if (atsSqlCommand != null)
		{
			// The references are kept after disposal, so once Dispose has run these fields still
			// point at disposed objects.
			atsSqlCommand.Dispose ();
		}
		// データリーダ削除
		if (atsDataReader != null)
		{
			atsDataReader.Dispose ();
		}
		// データテーブル削除
		if (atsDataTable != null)
		{
			atsDataTable.Dispose ();
		}
		if (atsDataRow != null)
		{
			atsDataRow = null;
		}
		// データアダプタ削除(UPDATEだけだと元のプロパティを参照して削除しないため追加)
		if (atsDataAdapter != null)
		{
			if (atsDataAdapter.SelectCommand != null)
			{
				atsDataAdapter.SelectCommand.Dispose ();
			}
			if (atsDataAdapter.UpdateCommand != null)
			{
				atsDataAdapter.UpdateCommand.Dispose ();
			}
			if (atsDataAdapter.DeleteCommand != null)
			{
				atsDataAdapter.DeleteCommand.Dispose ();
			}
			// データアダプタ削減
			atsDataAdapter.Dispose ();
		}
		atsDataIndex = 0;
	}
}

//*******************************************
//*		C# SQL SQLプロシージャ管理クラス
//*******************************************
public sealed class SqlProcParam
{
	public short
		zsParamType;
	public bool
		zsParamExp;

	public SqlProcParam (short zsParamType, bool zsParamExp)
	{
		this.zsParamType = zsParamType;
		this.zsParamExp = zsParamExp;
	}
}

}

namespace Pelvitia.COBOL.Runtime.SQL
{
/// <summary>
/// string型からデータベース型への変換クラス
/// </summary>
internal static class DataTableToDbType
{
    /// <summary>
    /// readonly fixes only the reference, and the dictionary itself stays mutable. Keys match
    /// Type.Name of CLR types: typeof(int).Name is "Int32", which maps to DbType.Int32. Lookup is
    /// case-sensitive, and a missing name throws with the indexer but returns false with
    /// TryGetValue.
    /// </summary>
    public static readonly System.Collections.Generic.Dictionary<string, System.Data.DbType> zsDbTypeTbl;
	
	/// <summary>
	/// Runs once, before the first access to zsDbTypeTbl; Add throws on a repeated key, so each
	/// type name appears exactly once.
	/// </summary>
	static DataTableToDbType()
	{
        zsDbTypeTbl = new System.Collections.Generic.Dictionary<string, System.Data.DbType>();

		zsDbTypeTbl.Add("Boolean",	System.Data.DbType.Boolean);
		zsDbTypeTbl.Add("Byte",		System.Data.DbType.Byte);
		// Char maps to fixed-length ANSI string and TimeSpan to Time; these are the only two
		// entries whose DbType name differs from the key.
		zsDbTypeTbl.Add("Char",		System.Data.DbType.AnsiStringFixedLength);
		zsDbTypeTbl.Add("DateTime", System.Data.DbType.DateTime);
		zsDbTypeTbl.Add("Decimal",  System.Data.DbType.Decimal);
		zsDbTypeTbl.Add("Double",	System.Data.DbType.Double);
		zsDbTypeTbl.Add("Int16",	System.Data.DbType.Int16);
		zsDbTypeTbl.Add("Int32",	System.Data.DbType.Int32);
		zsDbTypeTbl.Add("Int64",	System.Data.DbType.Int64);
		zsDbTypeTbl.Add("SByte",	System.Data.DbType.SByte);
		zsDbTypeTbl.Add("Single",	System.Data.DbType.Single);
		zsDbTypeTbl.Add("String",	System.Data.DbType.String);
		zsDbTypeTbl.Add("TimeSpan", System.Data.DbType.Time);
		zsDbTypeTbl.Add("UInt16",	System.Data.DbType.UInt16);
		zsDbTypeTbl.Add("UInt32",	System.Data.DbType.UInt32);
		zsDbTypeTbl.Add("UInt64",	System.Data.DbType.UInt64);
	}
}

}
