/*
 * Drives program control for the COBOL runtime. A single PCB is created in the static constructor
 * and shared by every per-thread RCB, and JMP1GRCB hands each thread its RCB. JMP1PLAI builds the
 * LIA a program starts with. JMP1PLAN is called with a request code on program entry and exit:
 * code 0 first sets up the process environment under a lock and then the thread's run unit, and
 * entries and exits then push and pop ILI blocks on the RCB's stack. When the PCB reports a SQLCLR
 * host, locking and the shared RCBManager are bypassed.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl {
  using System ;
  using System.Text ;
  using System.Threading ;
  using System.Collections ;
  using System.Reflection ;

  /// <summary>
  /// プログラム制御機能クラス
  /// </summary>
  /// <remarks>
  /// プログラム制御機能クラスです。
  /// </remarks>
  public sealed class Management {

    /// <summary>
    /// The one PCB for the process; JMP1PCBD returns it and every RCB constructor stores it, so all
    /// threads share this settings object.
    /// </summary>
    static readonly PCB pcbsave ;

    /// <summary>
    /// Management型の静的コンストラクタ
    /// </summary>
    /// <remarks>
    /// 静的コンストラクタを呼び出します。
    /// </remarks>
    static Management() {
      // The PCB is built before any other static member can run; the code pages provider is then
      // registered so Encoding lookups can resolve code pages that .NET does not ship by default.
      pcbsave = new PCB() ;
      /* 未サポートのエンコード名に対応するためプロバイダを登録 */
      Encoding.RegisterProvider(CodePagesEncodingProvider.Instance) ;
    }
    /// <summary>
    /// Private because the class has only static members.
    /// </summary>
    private Management() {
    }

    /// <summary>
    /// JMP1PCBDCM(PCB共通情報を返す)メソッド
    /// </summary>
    /// <returns>PCB共通情報</returns>
    /// <remarks>
    /// PCB共通情報を返します。
    /// </remarks>
    internal static PCB JMP1PCBD() {
      return pcbsave ;
    }

    /// <summary>
    /// JMP1GRCB(RCB情報を返す)メソッド
    /// </summary>
    /// <param name="zacode">IN 動作コード</param>
    /// <returns>RCB</returns>
    /// <remarks>
    /// 動作コードを確認し以下の処理を行います。
    /// (1) 動作コードが0(要求)の場合
    ///     ・現在のスレッドにRCB情報が設定されているかの判定を行います。
    ///       設定されていない場合、RCB情報を生成しスレッドに設定を行います。
    ///     ・RCB情報の返却を行います。
    /// (2) それ以外の場合
    ///     ・実行時システムの論理エラーとしてメッセージを出力後、AB終了を行います。
    /// </remarks>
    internal static RCB JMP1GRCB(int zacode) {
      RCB zarcb = null ;			// 戻り値のRCB
      int domainid ;          // ドメインID
      int threadid ;          // スレッドID
      IComRCBManager rcbMgr ;   // RCBManager
      Assembly asm ;
      object obj ;

      // Domain and thread ids are read before any lock so either branch can stamp them on a new
      // RCB.
      domainid = Thread.GetDomainID() ;
      threadid = Thread.CurrentThread.ManagedThreadId ;

      // Outside SQLCLR the RCB is kept per thread by the RCBManager and the lookup runs under
      // static lock 52; under SQLCLR no manager or lock is used and nothing is kept between calls.
      if (!pcbsave.PCBBSQLCLR) {

      /* lock kaishi */
      StaticLock.JMP1SSYC(pcbsave, 1, 52) ;
      // Request 1 before the try takes lock 52 and request 3 in the finally releases it, so an
      // exception on any path still frees the lock.
      try {

      /* 任意RCB情報要素の設定 */

      /* RCBManagerの取得 */
      if (pcbsave.PCBWRCBM == null) {
        // The RCBManager is loaded by reflection on first use and cached in PCBWRCBM; doing this
        // inside the lock keeps two threads from each creating one.
        GetAssembly.JMP1ASMLOAD(pcbsave, "RCBManager", out asm) ;
        GetAssembly.JMP1CREATEOBJ(pcbsave, asm,
          "Pelvitia.COBOL.Runtime.ProgramControl.RCBManager", out obj) ;
        pcbsave.PCBWRCBM = obj ;
      }
      rcbMgr = (IComRCBManager)pcbsave.PCBWRCBM ;

      // Code 0 returns the thread's RCB and creates it if missing; code 1 returns the current RCB
      // without creating one, so it may be null; any other code abends with 9999.
      switch (zacode) {
        /* 要求の場合 */
        case 0:
          /* 現在のスレッドのRCB情報を取得。NULLの場合、設定する */
          zarcb = rcbMgr.CurrentRCB ;
          // On a thread's first request the new RCB gets this thread's ids and is stored through
          // CurrentRCB, so later calls from the same thread get the same object.
          if (zarcb == null) {
            zarcb = new RCB() ;
            zarcb.RCBWAPPDID = domainid ;
            zarcb.RCBWTHID = threadid ;
            /* 現在のスレッドに設定 */
            rcbMgr.CurrentRCB = zarcb ;
          }
          break ;
        /* 破棄の場合 */
        case 1:
          /* 現在のスレッドのRCB情報を取得 */
          zarcb = rcbMgr.CurrentRCB ;
          break ;
        /* 上記以外 */
        default:
          Abend.JMP1ABND(pcbsave, 9999, null) ;
          break ;
      }

      return zarcb ;

      /* lock shuuryou */
      } finally {
      StaticLock.JMP1SSYC(pcbsave, 3, 52) ;
      }

      } else {

      /* 任意RCB情報要素の設定 */
      switch (zacode) {
        /* 要求の場合 */
        case 0:
          /* RCBを生成 */
          zarcb = new RCB() ;
          // Under SQLCLR each code 0 call builds a fresh RCB that is stored nowhere, so two calls
          // give two distinct objects, and code 1 yields null.
          zarcb.RCBWAPPDID = domainid ;
          zarcb.RCBWTHID = threadid ;
          break ;
        case 1:
          /* 更新しない */
          zarcb = null ;
          break ;
        /* 上記以外 */
        default:
          Abend.JMP1ABND(pcbsave, 9999, null) ;
          break ;
      }
      return zarcb ;

      }
    }

    /// <summary>
    /// JMP1PLAI(LIAの取得)メソッド
    /// </summary>
    /// <param name="zaoption">IN  起動オプション配列</param>
    /// <param name="zacnttb">IN  領域数テーブル</param>
    /// <param name="zaprgnm">IN  プログラム名配列</param>
    /// <param name="zaclsnm">IN  クラス名</param>
    /// <param name="zatype">IN  型オブジェクト</param>
    /// <returns>LIA</returns>
    /// <remarks>
    /// 引数で渡された情報を使用しLIAを作成し返却します。
    /// </remarks>
    public static LIA JMP1PLAI(byte[] zaoption, object[] zacnttb, string[] zaprgnm, string zaclsnm,
      Type zatype) {
      // Byte 13 of the option array selects how the code region is found, so the array needs at
      // least 14 bytes. A value of 6 may carry a 16-bit codeset id in bytes 14 and 15, read in
      // machine byte order: with [13]=6, [14]=0x34 and [15]=0x12 on a little-endian machine the id
      // is 0x1234. If the array is shorter than 16 bytes, the id stays 0.
      var b = zaoption[13] ;
      CodeRegion ctype ;
      ushort application_codeset_cid = 0 ;
      if (b == 6 && zaoption.Length >= (13 + 1 + 2)) {
        application_codeset_cid = BitConverter.ToUInt16(zaoption, 13 + 1) ;
      }
      // A non-zero byte is validated together with the codeset id; a zero byte leaves the choice
      // to the program's Type.
      if (b != 0) {
        ctype = EnvironmentState.ValidateEnvironmentState(b, application_codeset_cid) ;
      } else {
        ctype = EnvironmentState.ValidateEnvironmentState(zatype) ;
      }
      return new LIA(zaoption, zacnttb, zaprgnm, zaclsnm, zatype, ctype) ;
    }

    /// <summary>
    /// JMP1PLAN(プログラム制御入口処理)メソッド
    /// </summary>
    /// <param name="zaili">IN  ILI</param>
    /// <param name="zacode">IN  制御要求コード</param>
    /// <returns>シグナルコード</returns>
    /// <remarks>
    /// プログラム制御入口の処理を行います。
    /// </remarks>
    public static int JMP1PLAN(ILI zaili, int zacode) {
      // The result tells the caller how it entered: 8 when this entry made it the thread's COBOL
      // main program, 16 when a main program was already active. Every other code falls through to
      // return 0.
      PCB zapcb = zaili.ILILIAA.LIAPCBA ;
      RCB zarcb = zaili.ILIRCBA ;
      string zarepn ;
      switch (zacode) {
        /* 実行単位の制御要求コードの場合 */
        case 0 :
          // Code 0 starts a run unit. The process-wide run environment, flagged by PCBBRENV, is
          // set up at most once. The run unit (the ILI stack and RCBBRUNT) is set up once per RCB.
          // Under SQLCLR the environment step is skipped.
          EnvironmentState.CheckQuota() ;
          // プログラムを実行してるスレッドかつ、実行単位制御がされていないかの判定
          if (zarcb.RCBBRUNT == false) {
            /* 実行環境制御の判定 */
            if (pcbsave.PCBBSQLCLR == false) {
              /* lock kaishi */
              StaticLock.JMP1SSYC(zapcb, 1, 8) ;
              // PCBBRENV is tested inside lock 8, so when two threads start run units together
              // only one runs yInitializeRunEnvironment; the other finds the flag set once it gets
              // the lock.
              try {
                /* 判定(まだ実行環境制御が初期化されていない場合) */
                if (zapcb.PCBBRENV == false) {
                  /* 実行環境制御の初期化処理を行う */
                  yInitializeRunEnvironment(zaili) ;
                }
              /* lock shuuryou */
              } finally {
              StaticLock.JMP1SSYC(zapcb, 3, 8) ;
              }
            }
            /* 実行単位制御の初期化処理を行う */
            yInitializeRunUnit(zaili) ;
          }
          /* COBOLメインプログラム開始処理(RCBにコピー) */
          if (zarcb.RCBBCOBM == false) {
            // Without an active main program, this ILI is first recorded as main; in both cases
            // yProgramEnter then pushes it and runs the product and DECIMAL checks.
            yCOBOLMainProgramEnter(zaili) ;
            yProgramEnter(zaili) ;
            return 8 ;
          }
          else {
            yProgramEnter(zaili) ;
            return 16 ;
          }
        /* 入口の制御要求コードの場合 */
        case 4 :
          // Code 4 does no initialisation, so it relies on an earlier code 0 on this RCB having
          // created the ILI stack.
          EnvironmentState.CheckQuota() ;
          /* COBOLメインプログラム開始処理(RCBにコピー) */
          if (zarcb.RCBBCOBM == false) {
            yCOBOLMainProgramEnter(zaili) ;
            yProgramEnter(zaili) ;
            return 8 ;
          }
          else {
            yProgramEnter(zaili) ;
            return 16 ;
          }
        /* プログラム持ち帰りの制御要求コードの場合 */
        case 8 :
          /* COBOLメインプログラム抜け処理(RCBにコピー) */
          yCOBOLMainProgramExit(zaili) ;
          // Leaving the main program clears the main ILI and RCBBCOBM before popping, so the next
          // entry on this RCB returns 8 again.
          yProgramExit(zaili) ;
          break;
        /* プログラム戻りの制御要求コードの場合 */
        case 16 :
          yProgramExit(zaili) ;
          break;
        /* 論理エラーの制御要求コードの場合 */
        case 36 :
          // Codes 36 and 32 build a message naming the program at index ILIPNMN, then abend with
          // code 2 or 12 respectively.
          zarepn = COBOLMessage.JMP1MESS(zarcb, 2, 2147483648u, null,
                    zaili.ILILIAA.LIAPGMA[zaili.ILIPNMN]) ;
          Abend.JMP1ABND(zarcb, 2, zarepn) ;
          break;
        /* システムエラーの制御要求コードの場合 */
        case 32 :
          zarepn = COBOLMessage.JMP1MESS(zarcb, 12, 0u, null,
                      zaili.ILILIAA.LIAPGMA[zaili.ILIPNMN]) ;
          Abend.JMP1ABND(zarcb, 12, zarepn) ;
          break;
        /* 上記以外の場合 */
        default :
          // Unknown request codes abend with 9999 against the PCB rather than the RCB.
          Abend.JMP1ABND(zapcb, 9999, null) ;
          break;
      }
      return 0 ;
    }

    /// <summary>
    /// JMP1PLAS(プログラムの強制終了)メソッド
    /// </summary>
    /// <param name="zaili">IN  ILI</param>
    /// <param name="zacode">IN  プログラム終了コード</param>
    /// <remarks>
    /// プログラムの強制終了を行います。
    /// </remarks>
    public static void JMP1PLAS(
#pragma warning disable IDE0060            
      ILI zaili,
#pragma warning restore IDE0060     
      int zacode) {
      // Never returns normally: it throws StopRunException with zacode in Programstatus, and zaili
      // is not used.
      throw new StopRunException("A STOP statement was executed."){Programstatus = zacode};
    }

    /// <summary>
    /// 実行環境制御初期化(yInitializeRunEnvironment)メソッド
    /// </summary>
    /// <param name="zaili">IN  ILI</param>
    /// <returns>int リターンコード</returns>
    /// <remarks>
    /// 実行環境制御初期化の処理を行います。
    /// </remarks>
    private static int yInitializeRunEnvironment(ILI zaili) {
      // Fills the shared PCB with the starting program's details. It then reads the COBOL
      // environment, options, command arguments and environment description in that order, and
      // finally the two lock timeouts; a Japanese code region sets the product flag.
      if (zaili.ILILIAA.LIACODEREGION == CodeRegion.Japanese) {
        zaili.ILIRCBA.RCBWPCBA.PCBBPROD = true ;
      }
      /* 起動プログラムの領域設定 */
      /* メソッドの場合はクラス名を設定 */
      if (zaili.ILILIAA.LIAMETHD == true) {
        // A method starts under its class name; any other program starts under the program name at
        // ILIPNMN.
        zaili.ILIRCBA.RCBWPCBA.PCBWSTNM
                               = zaili.ILILIAA.LIACLSA ;
      }
      /* その他の場合は1番目のプログラム名を設定 */ 
      else {
        zaili.ILIRCBA.RCBWPCBA.PCBWSTNM
                                = zaili.ILILIAA.LIAPGMA[zaili.ILIPNMN] ;
      }
      zaili.ILIRCBA.RCBWPCBA.PCBWMTYP = zaili.ILILIAA.LIATYPEO ;
      zaili.ILIRCBA.RCBWPCBA.PCBBMAIN = zaili.ILILIAA.LIAMAIN ;
      // The PCB takes its DECIMAL mode from this first program, and yProgramEnter compares every
      // later program against it.
      zaili.ILIRCBA.RCBWPCBA.PCBWDMIF = zaili.ILILIAA.LIADECMAL ;
      
      /* COBOL環境変数情報取得 */
      COBOLEnvironment.InitCOBOLEnvironment(zaili.ILIRCBA.RCBWPCBA) ;
      /* オプション解析処理 */
      AnalyzeOption.JMP1OPAL(zaili) ;
      /* コマンド引数の取得 */
      Gjobdate.JMP1GJDT(zaili.ILIRCBA.RCBWPCBA) ;
      /* 実行形式情報の解析を行う */
      AnalyzeEnvironment.JMP1ALEV(zaili.ILIRCBA.RCBWPCBA) ;
      /* PCBメンバ情報の設定 */
      string zaenvval ;
      // Both timeouts are given in seconds and stored in milliseconds, so 30 becomes 30000. A
      // value that Convert.ToInt32 cannot parse, or that is outside the int range, is ignored and
      // leaves the constructor's -1.
      zaenvval = COBOLEnvironment.JMP1GENV(zaili.ILILIAA.LIAPCBA,
                                      "@CBR_SYS_THREAD_TIMEOUT", 0) ;
      if (zaenvval != null) {
        try {
          int zalockt ;
          zalockt = Convert.ToInt32(zaenvval) ;
          zaili.ILILIAA.LIAPCBA.PCBWLKTM = zalockt * 1000 ;
        }
        catch {
        }
      }
      zaenvval = COBOLEnvironment.JMP1GENV(zaili.ILILIAA.LIAPCBA,
                                                     "@CBR_THREAD_TIMEOUT", 0) ;
      if (zaenvval != null) {
        try {
          int zalockt ;
          zalockt = Convert.ToInt32(zaenvval) ;
          zaili.ILILIAA.LIAPCBA.PCBWULKT = zalockt * 1000 ;
        }
        catch {
        }
      }
      
      // Set last, so if any step above throws, the flag stays false and a later code 0 call
      // repeats the whole setup.
      zaili.ILILIAA.LIAPCBA.PCBBRENV = true ;
      return 0 ;
    }

    /// <summary>
    /// 実行単位制御初期化(yInitializeRunUnit)メソッド
    /// </summary>
    /// <param name="zaili">IN  ILI</param>
    /// <returns>int リターンコード</returns>
    /// <remarks>
    /// 実行単位制御初期化の処理を行います。
    /// </remarks>
    private static int yInitializeRunUnit(ILI zaili) {
      // Each run unit gets a new ILI stack; RCBBRUNT stops later code 0 calls on this RCB from
      // replacing it.
      zaili.ILIRCBA.RCBWSILI = new Stack() ;
      zaili.ILIRCBA.RCBBRUNT = true ;
      return 0 ;
    }

    /// <summary>
    /// COBOLメインプログラム開始処理(yCOBOLMainProgramEnter)メソッド
    /// </summary>
    /// <param name="zaili">IN  ILI</param>
    /// <returns>int リターンコード</returns>
    /// <remarks>
    /// COBOLメインプログラム開始処理の処理をします。
    /// </remarks>
    private static int yCOBOLMainProgramEnter(ILI zaili) {
      /* プログラム制御情報ブロックへの設定 */
      zaili.ILIRCBA.RCBWPILI = zaili ;
      // RCBBCOBM makes later entries return 16 until code 8 clears it.
      zaili.ILIRCBA.RCBBCOBM = true ;
      return 0 ;
    }
    
    /// <summary>
    /// COBOLメインプログラム抜け処理(yCOBOLMainProgramExit)メソッド
    /// </summary>
    /// <param name="zaili">IN  ILI</param>
    /// <returns>int リターンコード</returns>
    /// <remarks>
    /// COBOLメインプログラム抜けの処理をします。
    /// </remarks>
    private static int yCOBOLMainProgramExit(ILI zaili) {
      zaili.ILIRCBA.RCBWPILI = null ;
      zaili.ILIRCBA.RCBBCOBM = false ;
      return 0 ;
    }

    /// <summary>
    /// プログラム開始処理(yProgramEnter)メソッド
    /// </summary>
    /// <param name="zaili">IN  ILI</param>
    /// <returns>int リターンコード</returns>
    /// <remarks>
    /// プログラム開始処理をします。
    /// <br>
    /// プログラム制御情報ブロックスタックcilistackに、ILIを設定。<br>
    /// </br>
    /// </remarks>
    private static int yProgramEnter(ILI zaili) {
      string zarepn ;
      string zahikrt = null;
      string zaprmin = null;
      string zaprmmf = null;
      /* スタックにプログラム制御情報ブロックを設定 */
      zaili.ILIRCBA.RCBWSILI.Push(zaili.ILIRCBA.RCBWCILI) ;
      // The previous current ILI has just been pushed (null for a run unit's first program), so
      // the caller lies beneath the program now running.
      zaili.ILIRCBA.RCBWCILI = zaili ;
      /* 製品違いの判定 */
      if (zaili.ILILIAA.LIAPCBA.PCBBACDM == false && zaili.ILILIAA.LIAPPRO == false) {
        // Abends with 72 when neither the PCB's PCBBACDM nor the program's LIAPPRO is set.
        zarepn = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 72, 0u, null,
                                       "PRODUCT-MISSMATCH") ;
        Abend.JMP1ABND(zaili.ILIRCBA, 72, zarepn) ;
      }

      /* プログラム起動時のDECIMALとENVのDECIMALのMIF/非MIFチェック */
      if ((zaili.ILILIAA.LIAPCBA.PCBWDMCK != "NOCHECK") &&
          (zaili.ILILIAA.LIAPCBA.PCBWDMIF != zaili.ILILIAA.LIADECMAL)) {
 
        // Unless PCBWDMCK is NOCHECK, a program whose DECIMAL mode differs from the environment's
        // ends in abend 75. A method is named with CLASS= and METHOD= using the name at ILIPNMN;
        // any other program is named with PGM= and the first program name.
        if (zaili.ILILIAA.LIAMETHD) {
          zahikrt = "CLASS=" + zaili.ILILIAA.LIACLSA + " METHOD=" + zaili.ILILIAA.LIAPGMA[(zaili.ILIPNMN)];
        } else {
          zahikrt = "PGM=" + zaili.ILILIAA.LIAPGMA[0];
        }
        // Modes 0, 1 and 2 map to labels and any other value leaves the label null. For example,
        // environment mode 1 against program mode 2 gives ENV-DECIMAL(MF) and PGM-DECIMAL(88).
        switch (zaili.ILILIAA.LIAPCBA.PCBWDMIF) {
          case 0: zaprmin = "ENV-DECIMAL(ELREREN)"; break;
          case 1: zaprmin = "ENV-DECIMAL(MF)"; break;
          case 2: zaprmin = "ENV-DECIMAL(88)"; break;
        }
        switch (zaili.ILILIAA.LIADECMAL) {
          case 0: zaprmmf = "PGM-DECIMAL(ELREREN)"; break;
          case 1: zaprmmf = "PGM-DECIMAL(MF)"; break;
          case 2: zaprmmf = "PGM-DECIMAL(88)"; break;
        }
        
        zarepn = COBOLMessage.JMP1MESS(zaili.ILIRCBA, 75, 2147483648u, null,
                            zahikrt, zaprmin, zaprmmf) ;
        Abend.JMP1ABND(zaili.ILIRCBA, 75, zarepn) ;
      }
      return 0 ;
    }

    /// <summary>
    /// プログラム戻り処理(yProgramExit)メソッド
    /// </summary>
    /// <param name="zaili">IN  ILI</param>
    /// <returns>int リターンコード</returns>
    /// <remarks>
    /// プログラム戻り処理をします。
    /// <br>
    /// プログラム制御情報ブロックスタックcilistackの先頭より、ILIを削除。<br>
    /// </br>
    /// </remarks>
    private static int yProgramExit(ILI zaili) {
      // Trace: entering A with nothing running pushes null and makes A current; entering B pushes
      // A and makes B current. Exiting B pops A back as current, and exiting A pops null.
      ILI zarcil = null;

      // If the exiting ILI is not current, the next stack entry is popped and must be that ILI, or
      // abend 9999 follows; the second pop then restores the caller. Pop on an empty stack throws
      // InvalidOperationException.
      if (!object.ReferenceEquals(zaili, zaili.ILIRCBA.RCBWCILI)) {
        zarcil = (ILI) zaili.ILIRCBA.RCBWSILI.Pop() ;
        if (!object.ReferenceEquals(zaili, zarcil)) {	
          Abend.JMP1ABND(pcbsave, 9999, null) ;
        }
      }

      /* スタックよりプログラム制御情報ブロックを削除 */
      zaili.ILIRCBA.RCBWCILI = (ILI) zaili.ILIRCBA.RCBWSILI.Pop() ;
      return 0 ;
    }
  }
}
