/*
 * Holds the settings and driver handles that the runtime shares across all threads of the process;
 * Management creates a single instance and every RCB points at it. The constructor gives each
 * field its default and detects a SQLCLR host through SqlContextAdapter. In a normal host it also
 * builds the static and dynamic lock tables, reads @CBR_RUNTIME_LOCK and tries to preload the
 * cloud driver. Other fields are filled later, by run environment setup and by drivers loaded on
 * demand.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl {
  using System;
  using System.IO ;
  using System.Text ;
  using System.Threading ;
  using System.Collections;
  using System.Collections.Generic ;
  using System.Reflection ;

  /// <summary>
  /// PCB[共通情報管理機能]クラス
  /// </summary>
  /// <remarks>
  /// PCBクラスは共通情報を定義し、処理を行います。
  /// </remarks>
  public sealed class PCB {
    /// <summary>
    /// Number of event log destinations; it sizes each of the five per-destination arrays built in
    /// the constructor.
    /// </summary>
    private static readonly int DSPDSTNUM = 3 ;

    /* ----定数定義開始---- */
    internal readonly char PCBWPCB1 ;            /* 共通識別子１ */
    internal readonly char PCBWPCB2 ;            /* 共通識別子２ */
    internal readonly char PCBWPCB3 ;            /* 共通識別子３ */
    /// <summary>
    /// Set true at the end of Management's run environment setup and tested again under lock 8, so
    /// later run units skip that setup.
    /// </summary>
    internal bool PCBBRENV ;            /* 実行環境制御済み判定域 */
    /// <summary>
    /// Static lock table from StaticLock.InitializeStaticLock; null under SQLCLR, where
    /// Management's entry paths take no static lock.
    /// </summary>
    internal Mutex[] PCBWSSYC ;      /* Mutex */
    internal int PCBWSSYCOF ;        /* Mutex使用フラグ */

    /// <summary>
    /// Dynamic lock table from DynamicLock.InitializeDynamicLock; null under SQLCLR.
    /// </summary>
    internal ArrayList PCBWDSYC ;	/* DynamicLockオブジェクト保管場所 */
    /// <summary>
    /// RCBManager instance, loaded by reflection on the first non-SQLCLR JMP1GRCB call and reused
    /// afterwards; it stays null under SQLCLR.
    /// </summary>
    internal object PCBWRCBM;       /* RCBManagerオブジェクト保管場所 */
    /* StaticLock.JMP1SSYC request codes and the lock index of the SQL connection control */
    public const int LOCK = StaticLock.SLKLOCK ;
    public const int UNLOCK = StaticLock.SLKUNLOCK ;
    public const int SYNC_SQL_CONTROL = StaticLock.LKY0060 ;
    /* ----定数定義終了---- */

    /* ----実行環境関連設定情報---- */
    /* OS */
    public bool PCBBOS ;
    /* 日本語製品 */
    public bool PCBBPROD ;
    /* 任意プロダクト一致判定 */
    internal readonly bool PCBBACDM ;
    /* TRACE指定フラグと登録桁数 */
    internal bool PCBBTRC ;
    internal int PCBWTRCN ;
    /* CALL-CHECK指定の有無と登録桁数 */
    internal bool PCBBCHK ;
    internal int PCBWCHKN ;
    /* CALL-CHECK BINARY-ZERO指定の有無と登録桁数 */
    internal bool PCBBCHKN ;
    internal int PCBWCHKNBO ;
    internal bool PCBBCHKBO ;
    internal bool PCBBCHKNBO ;
    /* CALL-CHECK NUMERIC-SIGNED指定の有無と登録桁数 */
    internal int PCBWCHKNNU ;
    internal bool PCBBCHKNU ;
    internal bool PCBBCHKNNU ;
    /* CALL-CHECK SIGN-ZONED指定の有無 */
    internal bool PCBBCHKS ;
    /* スイッチ状態 */
    internal byte PCBWSWCH ;
    /* プログラム種別 */
    public Type PCBWMTYP ;
    /* 起動が言語のメインプログラムかの判定域 */
    internal bool PCBBMAIN ;
    /* メッセージ出力の抑制情報 */
    internal bool PCBBMESS ;
    /*  sysdebg ファイル情報 */
    internal FileStream PCBWDSFS ;
    internal FileStream PCBWACFS ;
    internal StreamWriter PCBWDSSW ;
    internal StreamReader PCBWACSR ;
    /* ﾌﾟﾛｸﾞﾗﾑの各ﾖﾘｭｰﾑ文ｵﾌﾟｼｮﾝ(color付)の抑制情報 */
    internal bool PCBBFLOT ;
    internal bool PCBBFLIN ;
    /* click動作 */
    internal bool PCBBOTFG ;
    internal bool PCBBINFG ;
    /* click割当名 */
    internal string PCBWDDOT ;
    internal string PCBWDDIN ;
    /* ｺﾏﾝﾄﾞ行引数の参照領域を再度取得後、退避 */
    internal bool PCBBARG ;
    /* ｺﾏﾝﾄﾞ行引数の登録領域数 */
    internal int PCBWARGN ;
    /* WORKING-STORAGEの登録エラー時のエラー番号 */
        internal int PCBWERRI ;
    /* 環境変数の登録状態、メッセージ番号 */
    internal bool PCBBEVLG ;
    internal string PCBWEVMN ;
    /* コマンドラインオプションの処理位置 */
    internal string[] PCBWCMDL ;
    /* 起動オプション用POSIX */
    internal string[] PCBWGOPT ;
    /* 固定ファイルのファイル名 */
    internal string PCBWERFL ;
    /* ロックタイムアウト時間 */
    public int PCBWLKTM ;
    /* メインプログラムプログラム名領域 */
    internal string PCBWCBRN ;
    /* 構成情報識別ﾊﾝﾄﾞﾙ */
    internal object PCBWFWAA ;
    /* ソースコードのCEIT情報 */
    internal uint PCBWCEIT ;
    /* VSAMのI-Oドライバ */
    public Object PCBWVIOS ;
    /* ODBCドライバ */
    public Object PCBWODBC ;
    /* 数値コード取得用情報 */
    internal bool PCBBENCS ;
    internal bool PCBBDLQT ;
    /* 文字コード判定情報 */
    /* 8bit文字チェック */
    internal bool PCBBESCTCHK ;
    /* 8bit文字登録状態 */
    internal bool PCBBESCT ;
    /* プログラム名称 */
    internal string PCBWSTNM ;
    internal string PCBWBASED ;
    /* バイトデータ文字列変換用文字ｺｰﾄﾞ内部テーブル */
    internal Hashtable[] PCBWCBRH ;
    internal Hashtable PCBGDYNA ;
    internal Hashtable PCBGDYNA2 ;
    /* GDI情報 */
    public Object PCBGPGDI ;
    /* .Net拡張資源依存性情報 */
    internal Object PCBGXSPS ;
    /* ﾃﾞｰﾀｽﾍﾟｰｽ属性ﾃｰﾌﾞﾙ */
    internal Hashtable PCBWEXDT ;
    /* 外部文字コード判定情報 */
    internal string PCBWEXCK ;
    /* sysdebgデフォルトファイルコード */
    internal Encoding PCBWMOFC ;
    /* DYNAMIC-START要素数最大値 */
    internal int PCBWSMSZ ;

    internal object PCBGBSRT ;

    /* EXPORT/IMPORTファイル保存場所ﾃｰﾌﾞﾙ */
    internal Hashtable PCBWEXFL ;
    /* データリンク情報 */
    internal Hashtable PCBWDTLC ;
    /* スレッドロック待ちタイムアウト */
    internal int PCBWULKT ;
    /* Visual Studio連携情報 */
    public Object PCBWVISE ;
    /*SQLCLR製品判定域 */
    public bool PCBBSQLCLR ;

    /* プロセス内アセンブリ保存テーブル */
    internal Dictionary<string, Assembly> PCBWASMM ;

    /* BASED属性変数検査用エキセプション保存情報 */
    internal System.Exception PCBWBASEDEXP ;

    /* コマンド引数エキセプションリスト格納システム情報 */
    internal System.Exception PCBWARGEXP ;

    /* Compiler制御文（CALL-CONV）ローカル実行判定情報 */
    internal bool PCBBCBRLOCAL ;

    /* 受入れドライバ情報 */
    internal Assembly PCBWACPAHD ;
    internal IComAcceptConsole PCBWACPIOBJ ;

    /* 表示ドライバ情報 */
    internal Assembly PCBWDSPAHD ;
    internal IComDisplayConsole PCBWDSPIOBJ ;

    /* メッセージ表示ドライバ情報 */
    internal Assembly PCBWMESSAHD ;
    internal IComMessageConsole PCBWMESSIOBJ ;
    // SetBreak/SetBreak +/SetBreak- receive switch
    internal bool PCBBCNSSYS;

    /* データファイル接続ドライバ情報 */
    internal Assembly PCBWFRMAHD;
    internal Assembly PCBWBTRVAHD;
    internal Assembly PCBWRDMAHD;
    internal Assembly PCBWEXFHAHD;

    internal IComFileDriver PCBWFRMOBJ ;

    /* ファイルユーティリティドライバ情報 */
    internal Assembly PCBWFUTYAHD ;
    internal IComFileUtilityDriver PCBWFUTYOBJ ;

    /* GDI印刷ドライバ情報 */
    internal Assembly PCBWGPRTAHD ;
    internal IComGDIPrintDriver PCBWGPRTOBJ ;

    /* ME/Formプリンタ接続ドライバ情報 */
    internal Assembly PCBWMPRTAHD ;
    internal IComMeFtPrintDriver PCBWMPRTOBJ ;

    /* テスト支援ドライバ接続ドライバ情報 */
    internal Assembly PCBWTOAHD ;
    internal IComTestOptions PCBWTOIOBJ ;

    /* -testオプション設定済み判定 */
    internal bool PCBBTODEV ;

    /* java連携時のエラー情報 */
    internal int PCBWTOSSERR ;
    internal bool PCBBTOSSOUT ;

    /* java連携時の出力割り込み判定域 */
    internal bool PCBBTOSHORTMESS ;

    /* 起動ユーザ日付時間 */
    internal string PCBWGJDT ;

    /* メッセージ出力抑止最大登録行数 */
    internal int PCBWMLCN ;

    /* メッセージ１行あたりの登録文字数 */
    internal int PCBWMLEL ;

    /* メッセージ出力ドライバの初期化済み判定域 */
    internal bool PCBBMESSOBJINIT ;

    /* メッセージ出力ドライバの初期化エラー情報 */
    internal System.Exception PCBWMESSOBJEXP ;
    /* デフォルトファイル出力持越し判定情報 */
    internal bool PCBBCFUM;

    /* DECIMAL判定情報 */
    internal string PCBWDMCK ;    /* DECIMAL CHECK/NOCHECK */
    /// <summary>
    /// Environment setup copies the first program's DECIMAL mode here. Each later program entry
    /// compares its own mode against it unless PCBWDMCK is NOCHECK, and a mismatch ends in abend
    /// 75.
    /// </summary>
    internal int    PCBWDMIF ;          /* ENV-DECIMAL(0:ELREREN,1:MF,2:88) */
    internal bool   PCBBCFDC ;

    /* Runtime_CompileMessage */
    public IntPtr PCBGCMPB ;

    /* PRDB情報 */
    internal Assembly PCBWPRDBAHD;
    internal IComPrdbconnectorDriver PCBWPRDBOBJ;
    public Hashtable PCBWPRDB;

    /* Eventlogオプション有効判定情報 */
    internal bool[] PCBWDSPEVFLG;

    /* イベントログ出力例外退避 */
    internal System.Exception[] PCBWDSPLOCALOUTEXCEPTION;
    internal System.Exception[] PCBWDSPREMOTEOUTEXCEPTION;

    /* Eventlogオプションメッセージ番号情報 */
    internal string[] PCBWDSPEVMN;

    /* Eventlogオプションメッセージ出力レベル情報 */
    internal int[] PCBWDSPEVLV;

    /* NEXTRelease情報 */
    public Assembly PCBWNEXFAHD;

    /* Azureドライバ情報 */
    public bool PCBBAZURE;
    /// <summary>
    /// Set only by the constructor's preload, and only when the loaded driver reports itself
    /// available; otherwise PCBBAZURE stays false and both handles stay null.
    /// </summary>
    public Assembly PCBWAZRAHD;
    public IComAzureDriver PCBWAZROBJ;

    /* LinkageSection初期値代入停止情報 */
    public int PCBWLSSTAS;
    public string PCBWLSSTRG;
    public System.Exception PCBWLSGEXP;

    /* 互換ドライバ情報 */
    internal Assembly PCBWACIOAHD;
    internal IComCompatibleADriver PCBWACIOOBJ;
    internal Assembly PCBWLEHPAHD;
    internal IComCompatibleLEDriver PCBWLEHPOBJ;

    /* CBLF */
    internal Dictionary<IntPtr, FileStream> PCBWCBLF;

    /* 画面I/O状態判定情報 */
    public int PCBWCVST;
    
    /* ACCEPT-CONVERSION NOCONVERSION指定判定域 */
    public bool PCBBCOFM;

    /* Compiler Manual（ANS）互換情報 */
    public bool PCBBACMP;

    /// <summary>
    /// PCBクラスのデフォルトコンストラクタ
    /// </summary>
    /// <remarks>
    /// PCBクラスのオブジェクトインスタンスへの初期設定を行います。
    /// </remarks>
    public PCB() {
      /* 定数の設定 */
      PCBWPCB1 = 'P' ;
      // The three readonly identifier characters spell P, C, B, as RCB's spell R, C, B.
      PCBWPCB2 = 'C' ;
      PCBWPCB3 = 'B' ;

      PCBBRENV = false ;

      /* ----実行環境関連設定情報---- */
      /* SQLCLR製品判定域 */
      if (SqlContextAdapter.IsAvailable) {
        // Decided once here. Management reads this flag to choose between its locked,
        // shared-manager paths and its lock-free SQLCLR paths.
        PCBBSQLCLR = true ;
      } else {
        PCBBSQLCLR = false ;
      }
      PCBWASMM = new Dictionary<string, Assembly>() ;
      // Under SQLCLR neither lock table is built and the RCBManager slot stays null. Elsewhere
      // both lock tables are created here, before any run unit can request a lock.
      if (PCBBSQLCLR) {
          PCBWSSYCOF = 0 ;
          PCBWSSYC = null ;
          PCBWDSYC = null ;
          PCBWRCBM = null ;
          PCBWTOAHD = null;
          PCBWTOIOBJ = null;
          PCBBTODEV = false;
          PCBWTOSSERR = 0;
          PCBBTOSSOUT = false;
          PCBBTOSHORTMESS = false;
      } else {
          PCBWSSYCOF = 0 ;
          PCBWSSYC = StaticLock.InitializeStaticLock() ;
          PCBWDSYC = DynamicLock.InitializeDynamicLock() ;
          PCBBCBRLOCAL = false;
          PCBWTOAHD = null;
          PCBWTOIOBJ = null;
          PCBBTODEV = false;
          PCBWTOSSERR = 0;
          PCBBTOSSOUT = false;
          PCBBTOSHORTMESS = false;
      }

      PCBBTRC = false ;
      PCBWTRCN = 0 ;
      PCBBCHK = false ;
      PCBBCHKBO = false ;
      PCBBCHKNU = false ;
      PCBWCHKN = 0 ;
      PCBWCHKNBO = 0 ;
      PCBWCHKNNU = 0 ;
      PCBBCHKN = false ;
      PCBBCHKS = false ;
      PCBWSWCH = 0 ;

      PCBWMTYP = null ;
      PCBBMAIN = false ;
      PCBBMESS = false ;
      PCBWDSFS = null ;
      PCBWACFS = null ;
      PCBWDSSW = null ;
      PCBWACSR = null ;

      PCBBFLOT = false ;
      PCBBFLIN = false ;

      PCBBOTFG = false ;
      PCBBINFG = false ;
      PCBWDDOT = null ;
      PCBWDDIN = null ;

      PCBWARGN = 0 ;
      PCBWERRI = 0 ;
      PCBBEVLG = false ;
      PCBWEVMN = null ;

      PCBWCMDL = null ;
      PCBWGOPT = null ;
      PCBWERFL = null ;
      // Stays -1 unless environment setup finds @CBR_SYS_THREAD_TIMEOUT, whose seconds it stores
      // as milliseconds.
      PCBWLKTM = -1 ;
      PCBWCBRN = null ;

      PCBWFWAA = null ;
      PCBWCEIT = 0 ;

      PCBWVIOS = null ;
      PCBWODBC = null ;

      PCBBENCS = false ;
      PCBBDLQT = false ;

      PCBBESCTCHK = false ;
      PCBBESCT = false ;
      PCBBARG = false ;

      PCBWSTNM = null ;
      PCBWBASED = null ;
      PCBGDYNA = null ;
      PCBGDYNA2 = null ;

      PCBBACDM = false ;

      PCBGPGDI = null ;

      PCBGXSPS = null ;
      PCBWEXDT = null;
      PCBWEXCK = null ;
      PCBWMOFC = null ;

      PCBWBASEDEXP = null ;

      PCBWARGEXP = null ;

      // PCBBOS is true only when the platform ID is Win32NT, the ID that NT-based Windows reports.
      if (System.Environment.OSVersion.Platform == System.PlatformID.Win32NT) {
          PCBBOS = true;
      } else {
          PCBBOS = false;
      }

      PCBBPROD = false ;

      PCBWSMSZ = 0 ;

      PCBGBSRT = null ;

      PCBWEXFL = null ;
      PCBWDTLC = null ;

      // Stays -1 unless @CBR_THREAD_TIMEOUT supplies a value in seconds, which is stored as
      // milliseconds.
      PCBWULKT = -1 ;

      PCBWVISE = null ;

      /* 受入れドライバ情報 */
      PCBWACPAHD = null;
      PCBWACPIOBJ = null;

      /* 表示ドライバ情報 */
      PCBWDSPAHD = null;
      PCBWDSPIOBJ = null;
      /* メッセージ表示ドライバ情報 */
      PCBWMESSAHD = null;
      PCBWMESSIOBJ = null;

      PCBBCNSSYS = false;
      
      PCBWCBRH = null ;

      PCBWFRMAHD = null;
      PCBWBTRVAHD = null;
      PCBWRDMAHD = null;
      PCBWEXFHAHD = null;
      PCBWFRMOBJ = null;

      PCBWFUTYAHD = null;
      PCBWFUTYOBJ = null;

      PCBWGPRTAHD = null;
      PCBWGPRTOBJ = null;

      PCBWMPRTAHD = null;
      PCBWMPRTOBJ = null;

      PCBWGJDT = null ;

      // The message suppression line count and characters per line both start at 1, not 0.
      PCBWMLCN = 1 ;
      PCBWMLEL = 1 ;

      PCBBMESSOBJINIT = false ;

      PCBWMESSOBJEXP = null ;

      PCBBCFUM = false;
      
      // DECIMAL checking is on by default with environment mode 0; only the exact value NOCHECK
      // turns off the check made on program entry.
      PCBWDMCK = "CHECK" ;
      PCBWDMIF = 0 ;
      PCBBCFDC = false;
      PCBGCMPB = IntPtr.Zero ;

      /* PRDB情報 */
      PCBWPRDBAHD = null;
      PCBWPRDBOBJ = null;
      PCBWPRDB = null;

      // One slot per destination, indexes 0 to 2: the flags start false, and the saved exceptions
      // and message numbers start null.
      PCBWDSPEVFLG = new bool[DSPDSTNUM] ;
      PCBWDSPEVFLG[0] = false;
      PCBWDSPEVFLG[1] = false;
      PCBWDSPEVFLG[2] = false;

      PCBWDSPLOCALOUTEXCEPTION = new System.Exception[DSPDSTNUM] ;
      PCBWDSPLOCALOUTEXCEPTION[0] = null;
      PCBWDSPLOCALOUTEXCEPTION[1] = null;
      PCBWDSPLOCALOUTEXCEPTION[2] = null;

      PCBWDSPREMOTEOUTEXCEPTION = new System.Exception[DSPDSTNUM] ;
      PCBWDSPREMOTEOUTEXCEPTION[0] = null;
      PCBWDSPREMOTEOUTEXCEPTION[1] = null;
      PCBWDSPREMOTEOUTEXCEPTION[2] = null;

      PCBWDSPEVMN = new string[DSPDSTNUM] ;
      PCBWDSPEVMN[0] = null;
      PCBWDSPEVMN[1] = null;
      PCBWDSPEVMN[2] = null;

      PCBWDSPEVLV = new int[DSPDSTNUM] ;
      // Each destination's event log output level starts at 1.
      PCBWDSPEVLV[0] = 1;
      PCBWDSPEVLV[1] = 1;
      PCBWDSPEVLV[2] = 1;

      /* NEXTRelease情報 */
      PCBWNEXFAHD = null;

      /* Azureドライバ情報 */
      PCBBAZURE = false;
      PCBWAZRAHD = null ;
      PCBWAZROBJ = null;

      /* LinkageSection初期値代入停止情報 */
      PCBWLSSTAS = 0;
      PCBWLSSTRG = null;
      PCBWLSGEXP = null;

      /* 互換ドライバ情報 */
      PCBWACIOAHD = null;
      PCBWACIOOBJ = null;
      PCBWLEHPAHD = null;
      PCBWLEHPOBJ = null;

      /* CBLF */
      PCBWCBLF = new Dictionary<IntPtr, FileStream>() ;

      PCBWCVST = 0;

      PCBBCOFM = false;

      PCBBACMP = false;

      /* Mutex-Lock制御の利用 */
      if (!PCBBSQLCLR) {
        // Runs after every field has its default, so the environment lookup, which receives this
        // object, sees a fully defaulted PCB.
        string zaenvval ;
        zaenvval = COBOLEnvironment.JMP1GENV(this, "@CBR_RUNTIME_LOCK", 0) ;
        // Only the exact, case-sensitive value MUTEX changes the lock flag; null or any other
        // value leaves it at 0.
        if (zaenvval != null && zaenvval == "MUTEX") {
          PCBWSSYCOF = 1 ;
        }

        // AzureServices予備ロード
        try {
          Assembly zahmod;
          Exception zaexp;
          // The cloud driver is optional. The assembly load and the object creation must each
          // return 0, and the driver must report IsAvailable, before any Azure field is set. Any
          // exception, such as a failed cast to IComAzureDriver, is swallowed and leaves PCBBAZURE
          // false.
          if (GetAssembly.JMP1ASMLOADR(this, "CloudServices", out zahmod,
              out zaexp) == 0) {
            object zaamod;
            if (GetAssembly.JMP1CREATEOBJR(this, zahmod,
                "Pelvitia.COBOL.Runtime.ProgramControl.CloudServices", out zaamod,
                out zaexp) == 0) {
              IComAzureDriver wamod = (IComAzureDriver)zaamod;
              if (wamod.IsAvailable) {
                PCBBAZURE = true;
                PCBWAZRAHD = zahmod;
                PCBWAZROBJ = wamod;
              }
            }
          }
        }
        catch {}
      }
    }
  }
}
