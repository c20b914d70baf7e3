/*
 * Holds the state of one thread's run: a link to the shared PCB, the ILI stack, the current and
 * main program ILIs, and the run unit flags. Management creates RCBs in JMP1GRCB and updates them
 * on every program entry and exit.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl {
  using System ;
  using System.Collections ;
  using System.Collections.Generic ;
  using System.Reflection ;

  /// <summary>
  /// RCB[実行環境制御機能]クラス
  /// </summary>
  /// <remarks>
  /// RCBクラスは実行単位情報を定義し、処理を行います。
  /// <br>
  /// 実行環境とは、１スレッドのことです。
  /// </br>
  /// </remarks>
  public class RCB {
    /* ----定数定義開始---- */
    internal readonly char RCBWRCB1 ;            /* 共通識別子１ */
    internal readonly char RCBWRCB2 ;            /* 共通識別子２ */
    internal readonly char RCBWRCB3 ;            /* 共通識別子３ */
    /* ----定数定義終了---- */

    public PCB RCBWPCBA ;               /* PCBアドレス */
    /// <summary>
    /// True while a COBOL main program is active; an entry returns 8 when it is false and 16 when
    /// it is true.
    /// </summary>
    internal bool RCBBCOBM ;            /* メインプログラム起動判定域 */
    /// <summary>
    /// Set once the run unit's ILI stack exists, so a later start request keeps that stack.
    /// </summary>
    internal bool RCBBRUNT ;            /* 実行単位判定域 */
    internal bool RCBBOTFG ;            /* SIG-56発生時の処理有効判定域 */
    internal bool RCBBINFG ;            /* SIG-55発生時の処理有効判定域 */
    internal uint RCBWARGN ;            /* ｺﾏﾝﾄﾞ行引数の参照位置 */
    internal string RCBWENVN ;          /* 環境名 */
    /// <summary>
    /// Set on the first entry into a main program and cleared by exit request 8.
    /// </summary>
    internal ILI RCBWPILI ;             /* メインプログラムのILI */
    public ILI RCBWCILI ;               /* プログラム制御情報ブロックアドレス */
    /// <summary>
    /// Created by run unit setup; each entry pushes the caller's ILI here and each exit pops it
    /// back into RCBWCILI.
    /// </summary>
    internal Stack RCBWSILI ;           /* プログラム制御情報ブロックアドレス保管Stackオブジェクト */
    internal Hashtable RCBWEXDT ;       /* ﾃﾞｰﾀｽﾍﾟｰｽ属性ﾃｰﾌﾞﾙ */
    internal Hashtable RCBWEXFL ;       /* EXPORTファイル格納情報 */
    internal Object RCBWFWAA ;          /* スレッド専用ワークのトップ域 */
    public Object RCBGVISE ;            /* Visual Studio連携情報 */
    public IntPtr RCBGCMPB ;            /* Runtime_CompileMessage */
    internal Object RCBW8FAA ;          /* UTF-8 Call要求のワークアドレス情報 */
    public Object RCBWODBC ;            /* ODBC処理オブジェクト */
    public int RCBWAPPDID ;             /* アプリケーションのドメインID */
    public int RCBWTHID ;               /* アプリケーションのスレッドID */
    /* プロセス内アセンブリ保存テーブル */
    internal Dictionary<string, Assembly> RCBWASMM ;
    public int RCBWSEED ;               /* Random関数のSEED定義情報 */
    /* SQLCLR Responseset格納領域 */
    internal bool RCBBSQLRSET ;

    /// <summary>
    /// RCBクラスのデフォルトコンストラクタ
    /// </summary>
    /// <remarks>
    /// RCBクラスのオブジェクトインスタンスへの初期設定を行います。
    /// </remarks>
    internal RCB() {
      RCBWRCB1 = 'R' ;
      RCBWRCB2 = 'C' ;
      RCBWRCB3 = 'B' ;
      // Every RCB refers to the same PCB held by Management.
      RCBWPCBA = Management.JMP1PCBD() ;
      RCBBCOBM = false ;
      RCBBRUNT = false ;
      RCBBOTFG = false ;
      RCBBINFG = false ;
      // The command line argument position starts at 1.
      RCBWARGN = 1 ;
      RCBWENVN = null ;
      RCBWPILI = null ;
      RCBWCILI = null ;
      RCBWSILI = null ;
      RCBWEXDT = null ;
      RCBWEXFL = null ;
      RCBWFWAA = null ;
      RCBGVISE = null ;
      RCBGCMPB = IntPtr.Zero ;
      RCBW8FAA = null ;
      RCBWODBC = null ;
      // Stays -1 until JMP1GRCB stamps the creating thread's domain and thread ids.
      RCBWAPPDID = -1 ;
      RCBWTHID = -1 ;
      RCBWASMM = new Dictionary<string, Assembly>() ;
      RCBWSEED = 0 ;

      /* SQLCLR Responseset */
      RCBBSQLRSET = false;
    }
  }
}
