/*
 * Runs COBOL SORT and MERGE statements by driving a sort engine object that is loaded once and
 * cached in the PCB. JMP6SOMG is called at the start of a statement, at its end and at end of
 * input, and the bits of sm0flag1 choose which of these it does. At the start it builds a SWAcm
 * work area, takes the engine's lock, fills the parameter and key blocks from the SMB fields and
 * calls cbsopen. JMP6RELS, JMP6MRGP and JMP6RETN then pass records to the engine and back through
 * the shared buffer swarecar, with sm0mgfno and sm0crecl carrying file numbers and lengths between
 * calls. Every failure ends in JMP6MESS, which sets sm0stats to SM0ERROR, builds the message and
 * abends unless SM1F_STA is set.
 */
using System;
using System.Reflection;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.Sort;
using System.Runtime.InteropServices;

//*1------------------------------------------------------------------*
//*1   * TITLE      : SORT/MERGE補正           ZGBSRTAD(←ZGBSRTCB) *
//*1   * FUNCTION   : SORT・MERGE命令の実行補正モジュール            *
//*1   * PROCESSING : 新版ソート／マージ操作                        *
//*1------------------------------------------------------------------*

namespace Pelvitia.COBOL.Runtime.Sort
{
	/// <summary>
	/// SORT/MERGE 文の代行ロード・モジュールです。
	/// </summary>

	public sealed class Sort : SMB0cm
	{
		// sm0flag1 bits
		private const byte SM0F_REL       = 2;
		/// <summary>
		/// SM0F_FAL is set whenever a step fails. While SM0F_SWAC_INIT is clear, it sends the next
		/// JMP6SOMG call into the termination branch.
		/// </summary>
		private const byte SM0F_FAL       = 4;
		/// <summary>
		/// SM0F_SWAC_INIT selects the start branch of JMP6SOMG, and that branch clears it.
		/// </summary>
		private const byte SM0F_SWAC_INIT = 8;
		/// <summary>
		/// SM0F_MNT is set whenever an error has been passed to JMP6MESS. The termination branch
		/// copies it into zpstafg, so a run that already failed does not have its status reset to
		/// normal.
		/// </summary>
		private const byte SM0F_MNT       = 32;
		/// <summary>
		/// SM0F_SWA_DON is set when setup begins and cleared in the termination branch. A second
		/// start while it is still set is error 96, and a termination call that finds it clear
		/// returns 0 at once.
		/// </summary>
		private const byte SM0F_SWA_DON   = 64;
		/// <summary>
		/// SM0F_SRT chooses SORT handling (cbsput/cbsget) when set and MERGE handling (cbsmrge)
		/// when clear.
		/// </summary>
		private const byte SM0F_SRT       = 128;

		// sm0flag2 bits
		private const byte SM0F_PFR       = 128;

		// swamuecd codes
		private const int SWAMNETR = 128;
		/// <summary>
		/// These are the swamuecd codes returned by cbslock and cbsunlk. After a failed lock, 128
		/// becomes error 95, 258 becomes 94 and any other code becomes 93.
		/// </summary>
		private const int SWAMUWT  = 258;

		/// <summary>
		/// SORT/MERGE 文の代行ロード・モジュールです。
		/// <param name = "smb1_bin"> プログラム固有の入力バイナリ </param>
		/// </summary>

		public Sort(COBOLData smb1_bin) : base(smb1_bin)
		{
			// sm0smb1p keeps the same input that the base constructor received.
			sm0smb1p = smb1_bin;
		}

		/// <summary>
		/// Dispatches on sm0flag1 in a fixed order: SM0F_SWAC_INIT is tested first, then SM0F_FAL,
		/// then SM0F_REL. Every error path jumps to JMP6SOMG_114, where a result other than 0 or 1,
		/// or a non-zero swaerrcd, is reported through JMP6MESS. The returned zpbkno is 0 on
		/// success, the cbsopen, cbsput, cbsmrge or cbsclse result when one of those ran, 92 on an
		/// allocation failure, or 2 when sm0erfmb is set at termination.
		/// </summary>
		public int JMP6SOMG(ILI zpliap)
		{
			Assembly zpbkbsrt = null;
			// The loaded "Sort" assembly is asked to create an instance of this class name, and
			// the object is used as the IComSortDriver.
			string zpwclgbs = "Pelvitia.COBOL.Runtime.Sort.ZGBSRTAD";
			SWAcm zpswatw;
			int zpbkinv;
			int zpbkno;
			int zpppgm1;
			IComSortDriver zpwzgbsrt = null;
			uint zpclskls;
			bool zpstafg = false;
			byte zpperms;
			Object zpprogn;
			string zpwbscmmsg = null;

			// ============================================================= *
			// ==  CHECK SORT EXECUTING DYNAMICALY                          == *
			// ============================================================= *
			if ( zpliap.ILILIAA.LIAPCBA.PCBBSQLCLR == true )
			{
				// When PCBBSQLCLR is set, the statement is refused with message 170 and an abend.
				// The return 0 is reached only if JMP1ABND returns.
				zpwbscmmsg = COBOLMessage.JMP1MESS( zpliap.ILILIAA.LIAPCBA, 170, 0x80000000u, (Exception)null, new string[] { "SORT/MERGE" } );
				Abend.JMP1ABND(zpliap.ILILIAA.LIAPCBA, 170, zpwbscmmsg);


				return 0 ;
			}

			zpbkno = 0;
			zpswatw = sm0swapt;

			if ((sm0flag1 & SM0F_SWAC_INIT) != 0)
			{
				// A start that comes while a previous run is still set up is not executed. It
				// records error 96 and sets SM0F_FAL, so the exit path reports it and a later
				// termination call can tear down the old run.
				if ((sm0flag1 & SM0F_SWA_DON) != 0)
				{
					if (zpswatw != null)
						zpswatw.swaerrcd = 96;
					sm0flag1 |= SM0F_FAL;
				}
				else
				{
					// SWA_DON is set before any work that can fail, so a failure after this point
					// still leads the termination branch to clean up. SWAC_INIT is cleared so that
					// a repeated call does not start setup again.
					sm0flag1 |= SM0F_SWA_DON;
					sm0flag1 = (byte)(sm0flag1 & ~SM0F_SWAC_INIT);

					try
					{
						zpswatw = sm0swapt = new SWAcm();
					}
					catch
					{
						// zpbkno 92 reaches JMP6MESS, which reads the cleared sm0swapt and reports
						// 92.
						sm0swapt = null;
						zpbkno = 92 ;
						goto JMP6SOMG_114;
					}

					// SWAPRLG stays set until cbsopen succeeds, at which point it is cleared. The
					// termination branch calls cbsclse only when the flag is clear, so a run that
					// never opened is not closed.
					zpswatw.swastfn     |= SWAcm.SWASTFNC.SWAPRLG;

					// A null driver in the PCB means no engine has been created yet, so the
					// assembly is loaded under the static lock taken below.
					zpwzgbsrt = (IComSortDriver)zpliap.ILILIAA.LIAPCBA.PCBGBSRT;
					zpbkinv = 0;

					if( zpwzgbsrt == null)
					{
						try
						{
							// A result of -1 becomes 94, and any other non-zero result becomes 93.
							// Only 0 marks the lock as held (SWALKSRD). While swalkst is held, the
							// finally block makes the matching call with 4, and C# runs that block
							// on every exit, including the gotos inside the try.
							zpbkinv = StaticLock.JMP1SSYC(zpliap.ILILIAA.LIAPCBA, 2, 22, out zpswatw.errcodex);
							if (zpbkinv == -1)
							{
								zpswatw.swalkst         = SWAcm.SWALKST.SWANOLKS;
								zpswatw.swaerrcd        = 94 ;
								goto JMP6SOMG_114;
							}

							if (zpbkinv == 0)
							{
								zpswatw.swalkst         = SWAcm.SWALKST.SWALKSRD;
							}
							else
							{
								zpswatw.swalkst         = SWAcm.SWALKST.SWANOLKS;
								zpswatw.swaerrcd        = 93 ;
								goto JMP6SOMG_114;
							}

							// The PCB is checked again once the lock is held, so a driver stored
							// by another caller in the meantime is not created a second time.
							if (zpliap.ILILIAA.LIAPCBA.PCBGBSRT == null)
							{
								// --- SORTの実行が始めてなら、DLLロード
								GetAssembly.JMP1ASMLOAD(zpliap.ILILIAA.LIAPCBA, "Sort", out zpbkbsrt);

								// --- Load用のクラス名で、ユーザープログラムをインスタンス化　
								GetAssembly.JMP1CREATEOBJ(zpliap.ILILIAA.LIAPCBA, zpbkbsrt, zpwclgbs, out zpprogn);

								//--- 使い回し用にPCBに持つ
								zpwzgbsrt = (IComSortDriver)zpprogn;
								// The driver is cached in the PCB before Initial_ZGBSRTAD runs.
								// That method receives this object and can set sm0swapt.swaerrcd,
								// which is read right after.
								zpliap.ILIRCBA.RCBWPCBA.PCBGBSRT = zpwzgbsrt;
								zpwzgbsrt.Initial_ZGBSRTAD(zpliap.ILILIAA.LIAPCBA, this);

								// swaerrcd 97 means the engine could not be loaded. zglibnm gets
								// the engine's library name, or "" when it returns null. zgsyscd
								// gets "" when CheckBS_PSREG is true; otherwise it gets the error
								// code as 8 hex digits, so 0x1F becomes "0000001f". JMP6MESS
								// prints both in its SM0DLERR case. Clearing the cached driver
								// makes the next SORT try the load again.
								if (sm0swapt.swaerrcd == 97)	// ローディングエラーの場合
								{
									// ロードに失敗した場合
									string zpdllname;
									zpdllname = zpwzgbsrt.GetSortDllName();
									if( zpdllname == null )
									{
										sm0swapt.zglibnm = "";
									}else{
										sm0swapt.zglibnm = zpdllname;
									}
									if( zpwzgbsrt.CheckBS_PSREG())
									{
										sm0swapt.zgsyscd = "";
									}else{
										zpclskls = zpwzgbsrt.GetSortBserrCode();
										sm0swapt.zgsyscd = zpclskls.ToString("x8");
									}

									zpliap.ILIRCBA.RCBWPCBA.PCBGBSRT = null;
									zpwzgbsrt   = null;
									goto JMP6SOMG_114;           // エラーメッセージを出す
								}
							}
						}
						finally
						{
							if (SWAcm.SWALKST.SWALKSRD == zpswatw.swalkst)
							{
								zpbkinv = 0;
								zpbkinv = StaticLock.JMP1SSYC(zpliap.ILIRCBA.RCBWPCBA, 4, 22, out zpswatw.errcodex);
								zpswatw.swalkst         = SWAcm.SWALKST.SWANOLKS;
							}
						}

						// zpbkinv now holds the result of the release call in the finally block,
						// or 0 when no lock was held. A failed release is reported like a failed
						// acquire: -1 becomes 94 and anything else non-zero becomes 93.
						if (zpbkinv == -1)
						{
							zpswatw.swaerrcd        = 94 ;
							goto JMP6SOMG_114;
						}
						if (zpbkinv != 0)
						{
							zpswatw.swaerrcd        = 93 ;
							goto JMP6SOMG_114;
						}
					}

					// swamlst is marked held before cbslock, and it stays held for any non-zero
					// return. The unlock calls after open, at termination and in JMP6MESS run only
					// while it is held.
					zpswatw.swamuecd        = 0 ;
					zpswatw.swamlst         = SWAcm.SWAMLST.SWAMLSRD;
					// A zero return from cbslock means the lock was not obtained.
					if( zpwzgbsrt.cbslock( zpliap.ILIRCBA.RCBWPCBA.PCBWLKTM, out zpswatw.swamuecd) == 0 )
					{
						zpswatw.swamlst         = SWAcm.SWAMLST.SWANOMLK;
						switch( zpswatw.swamuecd)
						{
							case SWAMNETR:	// - RECURSIVE CALL 95
								zpswatw.swaerrcd    = 95 ;
								goto JMP6SOMG_114;
							case SWAMUWT:	// - SORT IN USE    94
								zpswatw.swaerrcd    = 94 ;
								goto JMP6SOMG_114;
							default:
								zpswatw.swaerrcd    = 93 ;
								goto JMP6SOMG_114;
						}
					}

					// A task memory block is used only when CheckBS_PWSRT is true and
					// CheckBS_BSRECM is false. In every other case fix_bsrec is IntPtr.Zero.
					if( zpwzgbsrt.CheckBS_PWSRT() == true && zpwzgbsrt.CheckBS_BSRECM() == false )
					{
						sm0swapt.fix_bsrec = zpwzgbsrt.GetTaskMem( this );
					}else{
						sm0swapt.fix_bsrec = IntPtr.Zero;
					}
					// With SM1F_FIX set, every record has the maximum length, so sm0crecl is fixed
					// here for all the RELEASE copies that follow.
					if ((sm1flag & SMB1flag.SM1F_FIX) != 0)
						sm0crecl        = sm1maxrl;

					// Errors from an earlier run are forgotten. A non-null sm0erfmb at termination
					// turns into result 2 and a FILE= message.
					sm0flag1        = (byte)(sm0flag1 & ~SM0F_MNT);
					sm0erfmb        = null;

					zpswatw.swabsprm.rec_len        = sm1maxrl ;
					try
					{
						// This single buffer of sm1maxrl bytes carries every record between the
						// COBOL areas and the engine for the whole run.
						zpswatw.swarecar    = new byte[ sm1maxrl ] ;
					}
					catch
					{
						zpbkno = 92        ;		// error
						goto JMP6SOMG_114;      /* EXIT PARAGRAPH */
					}

					// With SM2F_IRC set, a SORT starts with input_string 0. A MERGE always takes
					// sm2usfno, because the SRT-clear block below overrides this choice. For
					// example, a MERGE with IRC set still gets sm2usfno.
					if ((sm2flag & SMB2flag.SM2F_IRC) != 0)
					{
						zpswatw.swabsprm.input_string   = 0        ;
					}
					else
					{
						zpswatw.swabsprm.input_string   = sm2usfno ;
					}

					zpswatw.swabsprm.input_recno    = 0        ;
					// For a MERGE, sm0mgfno starts at file 0 before any record is passed.
					if ((sm0flag1 & SM0F_SRT) == 0)
					{
						sm0mgfno        = 0        ;
						zpswatw.swabsprm.input_string   = sm2usfno ;
					}

					if ((sm0flag1 & SM0F_SRT) != 0)
					{ 
						// SORT runs get function 115 together with fileoprat 19, and MERGE runs
						// get function 109. Neither value is used anywhere else in this code.
						zpswatw.swabsprm.function       = 115      ;  
						zpswatw.swabsprm.fileoprat      = 19       ;
					}  
					else
					{
						zpswatw.swabsprm.function       = 109      ;
					}

					// recform is 102 when SM1F_FIX is set and 118 otherwise.
					if ((sm1flag & SMB1flag.SM1F_FIX) != 0)
					{
					    zpswatw.swabsprm.recform = 102;
					}
					else
					{
						zpswatw.swabsprm.recform = 118;
					}

					// SM2F_EQL sets bit 1 of optionfunc and leaves the other bits alone.
					if ((sm2flag & SMB2flag.SM2F_EQL) != 0)
						zpswatw.swabsprm.optionfunc     |= 1       ;

					zpswatw.swabsprm.msglevel       = 1        ;

					// With CheckBS_PWSRT, cdmode is 237 when either the national or the
					// alphanumeric encoding is Environment.Encoding.Default by reference, and 240
					// otherwise. Without it, cdmode is 237. A key of type SM2C_ALO or SM2C_ATO can
					// later overwrite this from LIADECMAL (0, 1 or 2), and the last such key wins.
					if( zpwzgbsrt.CheckBS_PWSRT() )
					{
					    if (ReferenceEquals(zpliap.ILILIAA.LIAENCODING_N, Environment.Encoding.Default) ||
					        ReferenceEquals(zpliap.ILILIAA.LIAENCODING_X, Environment.Encoding.Default))
					    {
					        zpswatw.swabsprm.cdmode = 237;
					    }
					    else
					    {
					        zpswatw.swabsprm.cdmode = 240;
					    }
					}else{
					    zpswatw.swabsprm.cdmode = 237;
					}

					zpswatw.swabsprm.memory_size    = 0        ;

					// The first non-zero value among sm0smsiz, PCBWSMSZ and sm1smsiz is used as
					// the memory size. For example, with sm0smsiz 0 and PCBWSMSZ 65536,
					// memory_size becomes 65536 whatever sm1smsiz holds. When all three are 0,
					// memory_size stays 0.
					if( zpwzgbsrt.CheckBS_PWSRT())
					{
						zpclskls    = 0 ;
						if( sm0smsiz != 0 )
						{
							zpclskls = (uint)sm0smsiz;
						}else if( zpliap.ILILIAA.LIAPCBA.PCBWSMSZ != 0 )
						{
							zpclskls = (uint)zpliap.ILILIAA.LIAPCBA.PCBWSMSZ;
						}else if( sm1smsiz != 0)
						{
							zpclskls = (uint)sm1smsiz;
						}

						if( zpclskls > 0 )
						{
							zpswatw.swabsprm.memory_size = (IntPtr)zpclskls;
						}
					}

					zpswatw.swabsprm.memory_addr    = 0        ;
					zpswatw.swabsprm.recoprat       = 3        ;

					// KEY-AREA 位置指定
					zpswatw.swabskey.entry_no       = sm2keyno    ;

					try
					{
						// An entry count that cannot be allocated lands in the catch and is
						// reported as 92.
						zpswatw.swabskey.key_entry  = new SWAcm.BSKEY[ (long)zpswatw.swabskey.entry_no ] ;
					}
					catch
					{
						zpbkno = 92        ;		// error
						goto JMP6SOMG_114;       /* EXIT PARAGRAPH */
					}

					for (zpppgm1 = 0; zpppgm1 < sm2keyno; zpppgm1++)
					{

						// sm2kypos counts from 1, and the engine takes 0-based offsets, so a key
						// at position 5 is passed as 4.
						zpswatw.swabskey.key_entry[ zpppgm1 ].key_position       = (int)( sm2kypos( zpppgm1 ) - 1 ) ;
						zpswatw.swabskey.key_entry[ zpppgm1 ].key_length         = sm2kylen( zpppgm1 ) ;

						//* SET ASCENDING/DESCENDING
						SMB2kyseq zpppgmz = sm2kyseq(zpppgm1);
						// SM2C_ASC maps to 16, SM2C_DSC to 32, and every other listed sequence to
						// 255. A sequence that is not listed leaves key_order as it was.
						switch( zpppgmz )
						{
							case SMB2kyseq.SM2C_ASC:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 16        ;
								break;   
							case SMB2kyseq.SM2C_DSC:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 32        ;
								break;
							case SMB2kyseq.SM2C_JBS:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
							case SMB2kyseq.SM2C_JSK:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
							case SMB2kyseq.SM2C_JON:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
							case SMB2kyseq.SM2C_JKN:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
							case SMB2kyseq.SM2C_CBS:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
							case SMB2kyseq.SM2C_CHS:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
							case SMB2kyseq.SM2C_CDY:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
							case SMB2kyseq.SM2C_KBS:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
							case SMB2kyseq.SM2C_KHO:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
							case SMB2kyseq.SM2C_KJA:
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_order  = 255       ;
								break;
						}

						// There are two mapping tables. Without CheckBS_PWSRT, the CH1 to CH6 keys
						// get 161, and JED and JPN choose 161 or 213 from the national encoding.
						// With it, CH keys take zplskan from the alphanumeric encoding, and JED
						// and JPN take zpssskzn.
						if( zpwzgbsrt.CheckBS_PWSRT() == false )
						{
							//* SET DATA TYPE WITH COBOL FILE KEY TYPE
							SMB2kyatr                 zpppgmq = sm2kyatr(zpppgm1);
							switch( zpppgmq )
							{
								case SMB2kyatr.SM2C_CH1:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 161       ;
									break;
								case SMB2kyatr.SM2C_CH2:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 161       ;
									break;
								case SMB2kyatr.SM2C_CH3:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 161       ;
									break;
								case SMB2kyatr.SM2C_CH4:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 161       ;
									break;
								case SMB2kyatr.SM2C_CH5:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 161       ;
									break;
								case SMB2kyatr.SM2C_CH6:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 161       ;
									break;
								case SMB2kyatr.SM2C_ZDL:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 162       ;
									break;
								case SMB2kyatr.SM2C_ALO:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 165       ;
									switch(zpliap.ILILIAA.LIADECMAL)
									{
										case 0  : zpswatw.swabsprm.cdmode = 237;	// EBCDIC
											break;
										case 1  : zpswatw.swabsprm.cdmode = 238;	// SJIS
											break;
										case 2  : zpswatw.swabsprm.cdmode = 239;	// JEF
											break;
									}
									break;
								case SMB2kyatr.SM2C_ATO:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 162       ;
									switch(zpliap.ILILIAA.LIADECMAL)
									{
										case 0  : zpswatw.swabsprm.cdmode = 237;	// EBCDIC
											break;
										case 1  : zpswatw.swabsprm.cdmode = 238;	// SJIS
											break;
										case 2  : zpswatw.swabsprm.cdmode = 239;	// JEF
											break;
									}
									break;
								case SMB2kyatr.SM2C_ALS:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 163       ;
									break;
								case SMB2kyatr.SM2C_ATS:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 164       ;
									break;
								case SMB2kyatr.SM2C_PDL:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 197       ;
									break;
								case SMB2kyatr.SM2C_PDU:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 175       ;
									break;
								case SMB2kyatr.SM2C_SB5:
									//* SET NUMBER AND SIGNED
									if( ( sm2kysgn(zpppgm1) & SMB2kysgn.SM2S_SGN ) != 0)
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 199       ;
									else
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 173       ;
									break;
								case SMB2kyatr.SM2C_FB1:
									//* SET NUMBER AND SIGNED
									if( ( sm2kysgn(zpppgm1) & SMB2kysgn.SM2S_SGN ) != 0)
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 194       ;
									else
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 198       ;
									break;
								case SMB2kyatr.SM2C_FB2:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 194       ;
									break;
								case SMB2kyatr.SM2C_FL1:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 195       ;
									break;
								case SMB2kyatr.SM2C_FL2:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 195       ;
									break;
								case SMB2kyatr.SM2C_BIT:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 193       ;
									break;
								case SMB2kyatr.SM2C_BOL:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 255       ;
									break;
								case SMB2kyatr.SM2C_JED:
									if( ReferenceEquals(zpliap.ILILIAA.LIAENCODING_N, Environment.Encoding.Default) )
									{
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 161       ;
									}
									else
									{
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 213       ;
									}
									break;
								case SMB2kyatr.SM2C_VAR:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 255       ;
									break;
								case SMB2kyatr.SM2C_JPN:
									if( ReferenceEquals(zpliap.ILILIAA.LIAENCODING_N, Environment.Encoding.Default) )
									{
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 161       ;
									}
									else
									{
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 213       ;
									}
									break;
								case SMB2kyatr.SM2C_CHI:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 255       ;
									break;
								case SMB2kyatr.SM2C_KUR:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 255       ;
									break;
							}
						}
						else
						{
							byte zplskan;
							byte zpssskzn;

							if (ReferenceEquals(zpliap.ILILIAA.LIAENCODING_X, Environment.Encoding.Default))
							{
							    // zplskan is 161 when the alphanumeric encoding is
							    // Environment.Encoding.Default by reference, and 215 otherwise.
							    zplskan = 161;
							}
							else
							{
							    zplskan = 215;
							}

							// zpssskzn is chosen the same way from the national encoding: 161 or
							// 213.
							if (ReferenceEquals(zpliap.ILILIAA.LIAENCODING_N, Environment.Encoding.Default))
							{
							    zpssskzn = 161;
							}
							else
							{
							    zpssskzn = 213;
							}

							//* SET DATA TYPE WITH COBOL FILE KEY TYPE
							SMB2kyatr                 zpppgmq = sm2kyatr(zpppgm1);
							switch( zpppgmq )
							{
								case SMB2kyatr.SM2C_CH1:
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = zplskan;
									break;
								case SMB2kyatr.SM2C_CH2:
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = zplskan;
									break;
								case SMB2kyatr.SM2C_CH3:
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = zplskan;
									break;
								case SMB2kyatr.SM2C_CH4:
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = zplskan;
									break;
								case SMB2kyatr.SM2C_CH5:
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = zplskan;
									break;
								case SMB2kyatr.SM2C_CH6:
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = zplskan;
									break;
								case SMB2kyatr.SM2C_ZDL:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 162       ;
									break;
								case SMB2kyatr.SM2C_ALO:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 165       ;
									switch(zpliap.ILILIAA.LIADECMAL)
									{
										case 0  : zpswatw.swabsprm.cdmode = 237;	// EBCDIC
											break;
										case 1  : zpswatw.swabsprm.cdmode = 238;	// SJIS
											break;
										case 2  : zpswatw.swabsprm.cdmode = 239;	// JEF
											break;
									}
									break;
								case SMB2kyatr.SM2C_ATO:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 162       ;
									switch(zpliap.ILILIAA.LIADECMAL)
									{
										case 0  : zpswatw.swabsprm.cdmode = 237;	// EBCDIC
											break;
										case 1  : zpswatw.swabsprm.cdmode = 238;	// SJIS
											break;
										case 2  : zpswatw.swabsprm.cdmode = 239;	// JEF
											break;
									}
									break;
								case SMB2kyatr.SM2C_ALS:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 163       ;
									break;
								case SMB2kyatr.SM2C_ATS:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 164       ;
									break;
								case SMB2kyatr.SM2C_PDL:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 197       ;
									break;
								case SMB2kyatr.SM2C_PDU:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 175       ;
									break;
								case SMB2kyatr.SM2C_SB5:
									//* SET NUMBER AND SIGNED
									if( ( sm2kysgn(zpppgm1) & SMB2kysgn.SM2S_SGN ) != 0)
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 199       ;
									else
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 173       ;
									break;
								case SMB2kyatr.SM2C_FB1:
									//* SET NUMBER AND SIGNED
									if( ( sm2kysgn(zpppgm1) & SMB2kysgn.SM2S_SGN ) != 0)
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 194       ;
									else
										zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 198       ;
									break;
								case SMB2kyatr.SM2C_FB2:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 194       ;
									break;
								case SMB2kyatr.SM2C_FL1:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 195       ;
									break;
								case SMB2kyatr.SM2C_FL2:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 195       ;
									break;
								case SMB2kyatr.SM2C_BIT:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 193       ;
									break;
								case SMB2kyatr.SM2C_BOL:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 255       ;
									break;
								case SMB2kyatr.SM2C_JED:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = zpssskzn  ;
									break;
								case SMB2kyatr.SM2C_VAR:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 255       ;
									break;
								case SMB2kyatr.SM2C_JPN:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = zpssskzn  ;
									break;
								case SMB2kyatr.SM2C_CHI:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 255       ;
									break;
								case SMB2kyatr.SM2C_KUR:
									zpswatw.swabskey.key_entry[ zpppgm1 ].key_type   = 255       ;
									break;
							}
						}

						//* SET DBCS FILE FLAG
						if( sm0cvtad.Block != null )
						{
							SMB2kyatr zpssscfq = sm2kyatr( zpppgm1 );
							if (((byte)zpssscfq == 129 || (byte)zpssscfq == 130) ||
									(zpssscfq == SMB2kyatr.SM2C_CH3) ||
									(zpssscfq == SMB2kyatr.SM2C_CH6))
								zpswatw.swabskey.key_entry[ zpppgm1 ].key_type = 202;
						}

					}

					zpswatw.swabsopt.sum_addr=0;

					// The same fixed value is passed as the first argument of both cbsopen and
					// cbsclse.
					IntPtr zpstrpter = (IntPtr) 286261248;

					// Every parameter block is passed by ref, and the work area itself is passed
					// by ref as well, so the engine can change swaerrcd and the other fields
					// directly.
					zpbkno = zpwzgbsrt.cbsopen(zpstrpter,
					                    ref zpswatw.swabsfun,
					                    ref zpswatw.swabsprm,
					                    ref zpswatw.swabsrec,
					                    ref zpswatw.swabskey,
					                    IntPtr.Zero,
					                    ref zpswatw.swabsopt,
					                    sm0cvtad,
					                    ref zpswatw );

					// A failed open sets SM0F_FAL so that the next JMP6SOMG call tears the run
					// down. At the exit label, the non-zero zpbkno leads to JMP6MESS.
					if( zpbkno != 0 )
					{
						zpswatw.swaerrcd    = zpbkno;
						sm0flag1        |= SM0F_FAL;
					}
					else
					{
						// swaexcnd controls which calls are allowed after open. JMP6RELS accepts
						// records only when it is 12, and JMP6RETN reads only when it is 4.
						if( (sm2flag & SMB2flag.SM2F_IRC) != 0 )
						{
							zpswatw.swaexcnd        = 12        ;
						}
						else if( (sm2flag & SMB2flag.SM2F_ORC) != 0 )
						{
							zpswatw.swaexcnd        = 4         ;
						}

						if( ( sm1flag & SMB1flag.SM1F_STA ) != 0)
						{
							sm0stats                = SMB0stats.SM0NORML    ;
						}

						//* OPEN ON
						sm0flag2        = (byte)(sm0flag2 & ~SM0F_PFR);
						if( ( sm0flag1 & SM0F_SRT ) == 0 &&  (sm2flag & SMB2flag.SM2F_IRC) == 0)
						{
							sm0flag2        |= SM0F_PFR;
						}

						// Clearing SWAPRLG marks the open as complete, which lets the termination
						// branch call cbsclse.
						zpswatw.swastfn &= ~SWAcm.SWASTFNC.SWAPRLG;

						// With both CheckBS_PWSRT and CheckBS_THRSF true, the driver lock is
						// released right after open. swamlst is marked free even when the unlock
						// fails, so termination does not try again. A failure becomes 94 for code
						// 258 and 93 otherwise.
						if( zpwzgbsrt.CheckBS_PWSRT() && zpwzgbsrt.CheckBS_THRSF() && 
						    zpswatw.swamlst == SWAcm.SWAMLST.SWAMLSRD )
						{
							zpperms = zpwzgbsrt.cbsunlk( out zpswatw.swamuecd );
							zpswatw.swamlst = SWAcm.SWAMLST.SWANOMLK;
							if( zpperms == 0)
							{
								if( zpswatw.swamuecd == SWAMUWT )
								{
									zpswatw.swaerrcd = 94;
								}else{
									zpswatw.swaerrcd = 93;
								}
							}
						}
					}
				}
			}
			else if ((sm0flag1 & SM0F_FAL) != 0)
			{
				// Nothing was set up for this run, so there is nothing to close and no message is
				// given.
				if ( ( sm0flag1 & SM0F_SWA_DON ) == 0 )
				{
					return 0;
				}

				// The MNT bit is saved in zpstafg before it is cleared. This stops the exit path
				// from setting the status back to normal after an error that has already been
				// reported.
				sm0flag1      = (byte)(sm0flag1 & ~SM0F_SWA_DON);
				if( ( sm0flag1 & SM0F_MNT ) != 0 )
				{
					zpstafg = true ;
				}

				sm0flag1        = (byte)(sm0flag1 & ~SM0F_MNT);
				sm0flag1        = (byte)(sm0flag1 & ~SM0F_FAL);
				if( zpswatw != null )
				{
					// SWAEPLG makes the exit path drop sm0swapt, so the next start builds a new
					// work area.
					zpswatw.swastfn |= SWAcm.SWASTFNC.SWAEPLG;
				}

				zpwzgbsrt = (IComSortDriver)zpliap.ILIRCBA.RCBWPCBA.PCBGBSRT;
				// cbsclse is skipped when there is no work area, when swaerrcd is -2 or 92, or
				// while SWAPRLG shows the open never finished. Its result goes into zpbkno and is
				// checked at the exit label.
				if (sm0swapt != null && zpswatw.swaerrcd != -2 && zpswatw.swaerrcd != 92 && (zpswatw.swastfn & SWAcm.SWASTFNC.SWAPRLG) == 0)
				{
					IntPtr zpstrpter = (IntPtr) (286261248);

					zpbkno = zpwzgbsrt.cbsclse(zpstrpter,
									 ref zpswatw.swabsfun,
									 ref zpswatw.swabsprm,
									 ref zpswatw.swabsrec,
									 ref zpswatw);
				}

				if( zpswatw != null )
				{
					// The error from the run has already been reported, so swaerrcd is reset here.
					// After this, only a failed unlock can set a new code: 94 for 258, otherwise
					// 93.
					zpswatw.swaerrcd = 0;
					if( zpswatw.swamlst == SWAcm.SWAMLST.SWAMLSRD )
					{
						zpperms = zpwzgbsrt.cbsunlk( out zpswatw.swamuecd);
						zpswatw.swamlst = SWAcm.SWAMLST.SWANOMLK;
						if( zpperms == 0)
						{
							if( zpswatw.swamuecd == SWAMUWT)
							{
								zpswatw.swaerrcd = 94 ;
								goto JMP6SOMG_114;
							}
							zpswatw.swaerrcd    = 93 ;
							goto JMP6SOMG_114;
						}
					}
				}

				// A pending sm0erfmb turns into result 2, which JMP6MESS reports with the FILE=
				// text in its default case. Only the other branch calls Final_SWAcm here.
				if (sm0erfmb != null)
				{
					zpbkno = 2 ;
				}
				else
				{
					zpwzgbsrt = (IComSortDriver)zpliap.ILIRCBA.RCBWPCBA.PCBGBSRT;
					if( zpwzgbsrt != null )
					{
						zpwzgbsrt.Final_SWAcm( ref zpswatw );
					}
				}

			}
			else if( ( sm0flag1 & SM0F_REL ) != 0 )
			{
				// This branch handles end of input. It sends one final call to the engine carrying
				// status 17.
				sm0flag1        = (byte)(sm0flag1 & ~SM0F_MNT);

				// Status 17 tells the engine that the input has ended: all of it for a SORT, the
				// input file named in sm0mgfno for a MERGE. Status 16 is used in RELEASE.
				zpswatw.swabsrec.rec_status     = 17       ;

				zpwzgbsrt = (IComSortDriver)zpliap.ILIRCBA.RCBWPCBA.PCBGBSRT;

				// ByteBlock.Copy takes the destination first, as its use after cbsget in JMP6RETN
				// shows. Here rec_len bytes of sm0sraad are copied into swarecar before the call.
				ByteBlock.Copy(zpswatw.swarecar, 0, sm0sraad.Block, sm0sraad.Offset, (int)zpswatw.swabsprm.rec_len);
				if( ( sm0flag1 & SM0F_SRT ) != 0 )
				{
					zpbkno = zpwzgbsrt.cbsput( ref zpswatw.swabsrec, ref zpswatw.swarecar, ref zpswatw );
				}
				else
				{
					// For a MERGE, the result is kept in swartncd, and sm0mgfno takes the file
					// number that the engine returns in mgrec_string.
					zpbkno = zpwzgbsrt.cbsmrge( ref zpswatw.swabsrec, ref zpswatw.swarecar, ref zpswatw );

					zpswatw.swartncd        = zpbkno    ;
					sm0mgfno                = zpswatw.swabsrec.mgrec_string ; // pass nr

					// A successful call with a non-null mgrec_addr leaves a merged record waiting.
					// swamrgost 1 makes the next JMP6RETN hand that record out.
					if( ( zpbkno == 0 ) && 
					    (zpswatw.swabsrec.mgrec_addr != IntPtr.Zero))
					{
						zpswatw.swamrgost       = 1        ;
					}else{
						zpswatw.swamrgost       = 0;
					}
				}

				// REL is cleared so this end-of-input step runs once. SM2F_ORC sets swaexcnd to 4,
				// which lets JMP6RETN read.
				sm0flag1        = (byte)(sm0flag1 & ~SM0F_REL);
				if( (sm2flag & SMB2flag.SM2F_ORC) != 0 )
				{
					zpswatw.swaexcnd        = 4        ;
				}
			}
		JMP6SOMG_114:;

			// Results 0 and 1 count as success. Any other result is copied into swaerrcd unless a
			// code is already there. For example, a cbsopen result of 5 with swaerrcd already 5
			// leaves it unchanged, and then the error is reported.
			if (zpbkno != 0 && zpbkno != 1 )
			{
				if (zpswatw != null && zpswatw.swaerrcd == 0)
				{
					zpswatw.swaerrcd    = zpbkno ;
				}
				sm0flag1        |= SM0F_MNT;
				JMP6MESS(zpliap);
			}
			else
			{
				if( zpswatw != null )
				{
					// A zero zpbkno can still come with an error code, such as 93 to 96 set by the
					// lock handling, and that code is reported here.
					if( zpswatw.swaerrcd != 0 )
					{
						sm0flag1        |= SM0F_MNT;
						JMP6MESS( zpliap );
					}
					else if( ( sm1flag & SMB1flag.SM1F_STA ) != 0 && !zpstafg )
					{
						sm0stats        = SMB0stats.SM0NORML   ;
					}
				}
			}
			// SWAEPLG is set only in the termination branch, so the work area is released only
			// after termination.
			if( zpswatw != null && ( zpswatw.swastfn & SWAcm.SWASTFNC.SWAEPLG ) != 0 )
			{
				sm0swapt    = null;
			}

			return zpbkno;

		} // JMP6SOMG

		/// <summary>
		/// For a MERGE, the record goes to JMP6MRGP. For a SORT, the result is -1 when SM1F_STA is
		/// set and an earlier error is recorded, 98 when swaexcnd is not 12, and otherwise the
		/// cbsput result. Both refusals go through the same error path as engine failures.
		/// </summary>
		public int JMP6RELS(ILI zpliap, COBOLData zpirecp)
		{
			SWAcm   zpswabuf;
			int     zppbksty;
			IComSortDriver zpwzgbsrt;

			if( ( sm0flag1 & SM0F_SRT ) == 0 )
			{
				return JMP6MRGP (zpliap, zpirecp);
			}

			_ = zpliap.ILIRCBA;
			zpswabuf = sm0swapt;

			// MNT is cleared at the start of each call and is set again only if this call reports
			// an error.
			sm0flag1        = (byte)(sm0flag1 & ~SM0F_MNT);
			if( ( sm1flag & SMB1flag.SM1F_STA ) !=0 && sm0stats == SMB0stats.SM0ERROR )
			{
				zppbksty    = -1 ;
			}
			else if( zpswabuf.swaexcnd != 12 )
			{
				zppbksty    = 98 ;
			}
			else
			{
				// sm0crecl bytes of the caller's record are copied into swarecar and passed with
				// status 16, which marks a normal record as opposed to the 17 sent at end of
				// input.
				zpswabuf.swabsrec.rec_len = sm0crecl ;
				zpswabuf.swabsrec.rec_status = 16     ;
				zpwzgbsrt = (IComSortDriver)zpliap.ILIRCBA.RCBWPCBA.PCBGBSRT;

				ByteBlock.Copy(zpswabuf.swarecar, 0, zpirecp.Block, zpirecp.Offset, (int)zpswabuf.swabsrec.rec_len);
				zppbksty = zpwzgbsrt.cbsput( ref zpswabuf.swabsrec, ref zpswabuf.swarecar, ref zpswabuf );
			}
			// swaerrcd is tested as well as the result, because the engine can set it through the
			// ref work area while still returning 0 or 1. Setting FAL sends the next JMP6SOMG call
			// into termination.
			if( ( zppbksty != 0 && zppbksty != 1 ) || zpswabuf.swaerrcd != 0 )
			{
				if( zpswabuf.swaerrcd == 0 )
				{
					zpswabuf.swaerrcd = zppbksty;
				}
				sm0flag1 |= SM0F_MNT;
				sm0flag1 |= SM0F_FAL;
				JMP6MESS( zpliap );
			}else{
				if( ( sm1flag & SMB1flag.SM1F_STA ) != 0 )
				{
					sm0stats = SMB0stats.SM0NORML;
				}
			}
			return zppbksty;
		} // JMP6RELS

		/// <summary>
		/// Returns 2 when a record has been copied to sm0sraad, and 0 on end of data or error.
		/// During a MERGE, it returns 1 while input files still need records.
		/// </summary>
		public int JMP6RETN( ILI zpliap )
		{
			SWAcm   zpswabuf;
			int     zppbksty;
			int     zppbkwin = 0;

			if ( ( sm0flag1 & SM0F_SRT ) == 0 )
			{
				// The first sm2usfno calls of a MERGE each return 1 and set sm0mgfno to 0, 1, 2
				// and so on. For example, with three files the first three calls give files 0, 1
				// and 2. After that, each call hands out the buffered merged record and returns 2,
				// or returns 0 once cbsmrge has returned 1, or returns 1 otherwise.
				if (sm0swapt.swamrgist < sm2usfno )
				{
					sm0swapt.swamrgist++;
					sm0mgfno = sm0swapt.swamrgist - 1;
					return 1;
				}
				else
				{
					if ( sm0swapt.swamrgost == 1)
					{
						sm0swapt.swamrgost = 0;
						sm0crecl = (int)sm0swapt.swabsrec.mgrec_len;
						ByteBlock.Copy(sm0sraad.Block, sm0sraad.Offset, sm0swapt.swarecar, 0, sm0crecl);
						return 2;
					}
					else if (sm0swapt.swamrgost == 0)
					{
						if (sm0swapt.swartncd == 1)
							return 0;
						else
							return 1;
					}
				}
			}

			IComSortDriver zpwzgbsr;
			_ = zpliap.ILIRCBA;
			zpswabuf = sm0swapt;
			zppbkwin = 0;

			sm0flag1        = (byte)(sm0flag1 & ~SM0F_MNT);
			// For a SORT, the result is -1 when SM1F_STA is set and an earlier error is recorded,
			// 4 when the end has already been reached, 99 when swaexcnd is not 4, and otherwise
			// the cbsget result. Any value other than 0 or 1 is reported as an error.
			if( ( sm1flag & SMB1flag.SM1F_STA ) != 0 && sm0stats == SMB0stats.SM0ERROR )
			{
				zppbksty    = -1 ;
			} 
			else if( zpswabuf.swaexcnd == 1 )
			{
				zppbksty            = 4 ;
			}
			else if( zpswabuf.swaexcnd != 4 )
			{
				zppbksty            = 99 ;
			}
			else
			{
				zpwzgbsr = (IComSortDriver)zpliap.ILIRCBA.RCBWPCBA.PCBGBSRT;
				zppbksty = zpwzgbsr.cbsget( ref zpswabuf.swabsrec, ref zpswabuf.swarecar, ref zpswabuf );

				if( zppbksty != 0 && zppbksty != 1 )
				{
					zppbkwin = 0 ;
				}
				else if( zppbksty == 1 )
				{
					// cbsget returning 1 means no more records. Setting swaexcnd to 1 makes a
					// further RETURN fail with 4.
					zpswabuf.swaexcnd           = 1 ;
					zppbkwin    = 0 ;
				}
				else
				{
					// The record is copied into sm0sraad, and its length is kept in sm0crecl for
					// the caller.
					ByteBlock.Copy(sm0sraad.Block, sm0sraad.Offset, zpswabuf.swarecar, 0, (int)zpswabuf.swabsrec.rec_len);
					zppbkwin    = 2 ;

					sm0crecl                    = (int)zpswabuf.swabsrec.rec_len ;
				}
			}
			if( ( zppbksty != 0 && zppbksty != 1 ) || zpswabuf.swaerrcd != 0 )
			{
				if( zpswabuf.swaerrcd == 0 )
				{
					zpswabuf.swaerrcd = zppbksty;
				}
				sm0flag1 |= SM0F_MNT;
				sm0flag1 |= SM0F_FAL;
				JMP6MESS( zpliap );
			}
			else
			{
				if( ( sm1flag & SMB1flag.SM1F_STA ) != 0 )
				{
					sm0stats = SMB0stats.SM0NORML;
				}
			}
			return zppbkwin;
		} // JMP6RETN

		/// <summary>
		/// Feeds one record to a MERGE. Unlike JMP6RELS, it does not check swaexcnd. Its result is
		/// the cbsmrge return, or -1 when SM1F_STA is set and an earlier error is recorded.
		/// </summary>
		public int JMP6MRGP(ILI zpliap, COBOLData zpirecp)
		{
			SWAcm zpswabuf;
			int zppbksty;
			IComSortDriver zpwzgbsr;

			_ = zpliap.ILIRCBA;
			zpswabuf    = sm0swapt;
			zppbksty    = 0 ;

			sm0flag1    = (byte)(sm0flag1 & ~SM0F_MNT);
			if( ( sm1flag & SMB1flag.SM1F_STA ) != 0 && sm0stats == SMB0stats.SM0ERROR )
			{
				zppbksty = -1 ;
			}
			else
			{
				zpswabuf.swabsrec.rec_len    = sm0crecl ;
				zpswabuf.swabsrec.rec_status = 16     ;

				zpwzgbsr = (IComSortDriver)zpliap.ILIRCBA.RCBWPCBA.PCBGBSRT;

				ByteBlock.Copy(zpswabuf.swarecar, 0, zpirecp.Block, zpirecp.Offset, (int)zpswabuf.swabsrec.rec_len);
				zppbksty =  zpwzgbsr.cbsmrge( ref zpswabuf.swabsrec, ref zpswabuf.swarecar, ref zpswabuf );

				// sm0mgfno becomes the file from which the engine wants its next record, and
				// JMP6RETN reports this to the caller.
				sm0mgfno = zpswabuf.swabsrec.mgrec_string; // pass nr

				// A result of 1 is stored in swartncd, and JMP6RETN then returns 0 once no merged
				// record is waiting. Otherwise swamrgost records whether mgrec_addr points to a
				// record that is ready.
				if (zppbksty == 1)
				{
					zpswabuf.swartncd = zppbksty;
				}
				else
				{
					zpswabuf.swartncd = 0;
					if( zpswabuf.swabsrec.mgrec_addr != IntPtr.Zero )
					{
						zpswabuf.swamrgost = 1        ;
					}else{
						zpswabuf.swamrgost = 0;
					}
				}
			}
			// This uses the same error rule as JMP6RELS. An error sets both MNT and FAL so that
			// termination follows.
			if( ( zppbksty != 0 && zppbksty != 1 ) || zpswabuf.swaerrcd != 0 )
			{
				if( zpswabuf.swaerrcd == 0 )
				{
					zpswabuf.swaerrcd = zppbksty ;
				}
				sm0flag1 |= SM0F_MNT;
				sm0flag1 |= SM0F_FAL;
				JMP6MESS( zpliap );
			}
			else
			{
				if( ( sm1flag & SMB1flag.SM1F_STA ) != 0 )
				{
					sm0stats = SMB0stats.SM0NORML;
				}
			}
			return zppbksty;
		} // JMP6MRGP

		/// <summary>
		/// ERROR: SORTエラー時の処理
		/// </summary>

		public int JMP6MESS(ILI zpliap)
		{
			int         zppbkino;
			string      zpongmsg;
			string      zpchavar;
			PCB         zpbkpcb;
			IComSortDriver zpwzgbsr = null;

			zpbkpcb     = zpliap.ILIRCBA.RCBWPCBA;
			var zpbkrcb = zpliap.ILIRCBA;

			sm0stats    = SMB0stats.SM0ERROR;

			if ((sm1flag & SMB1flag.SM1F_STA) != 0)
			{
				zpchavar = "I";
			}
			else
			{
				zpchavar = "U";
			}

			SWAcm zpswatw = sm0swapt;

			// The error code is taken from the current work area. When there is none, the code is
			// 92.
			zppbkino = zpswatw == null ? 92 : zpswatw.swaerrcd;

			string[] zpmsgprm = new string[5];
			zpmsgprm[0] = zpchavar;

			// The code is cast through short to SMB0stats to pick the message number. The lock
			// cases add ABANDONED, TIMEOUT or the raw code as the second parameter.
			switch ((SMB0stats)(short)zppbkino)
			{
				case SMB0stats.SM0GETER:
					zpongmsg = COBOLMessage.JMP1MESS(zpbkrcb.RCBWPCBA, 600, 0, (Exception)null, zpmsgprm);
					break;
				case SMB0stats.SM0RLSER:
					zpongmsg = COBOLMessage.JMP1MESS(zpbkrcb.RCBWPCBA, 608, 0, (Exception)null, zpmsgprm);
					break;
				case SMB0stats.SM0RTNER:
					zpongmsg = COBOLMessage.JMP1MESS(zpbkrcb.RCBWPCBA, 609, 0, (Exception)null, zpmsgprm);
					break;
				case SMB0stats.SM0ATEND:
					zpongmsg = COBOLMessage.JMP1MESS(zpbkrcb.RCBWPCBA, 612, 0, (Exception)null, zpmsgprm);
					break;
				case SMB0stats.SM0STDER:
					zpongmsg = COBOLMessage.JMP1MESS(zpbkrcb.RCBWPCBA, 614, 0, (Exception)null, zpmsgprm);
					break;
				case SMB0stats.SM0LKABN:
					zpmsgprm[1] = "ABANDONED";
					zpongmsg = COBOLMessage.JMP1MESS(zpbkrcb.RCBWPCBA, 615, 0, (Exception)null, zpmsgprm);
					break;
				case SMB0stats.SM0LKTIM:
					zpmsgprm[1] = "TIMEOUT";
					zpongmsg = COBOLMessage.JMP1MESS(zpbkrcb.RCBWPCBA, 615, 0, (Exception)null, zpmsgprm);
					break;
				case SMB0stats.SM0LKOTH:
					// The StaticLock code in errcodex takes precedence over the driver's swamuecd.
					var errcd = zpswatw.errcodex==null ? zpswatw.swamuecd.ToString(): zpswatw.errcodex.ToString();
					zpmsgprm[1] = "CODE=" + errcd;
					zpongmsg = COBOLMessage.JMP1MESS(zpbkrcb.RCBWPCBA, 615, 0, (Exception)null, zpmsgprm);
					break;
				case SMB0stats.SM0DLERR:
					zpmsgprm[1] = zpswatw.zglibnm;
					zpmsgprm[2] = "CODE=" + zpswatw.zgsyscd;
					zpongmsg = COBOLMessage.JMP1MESS(zpbkrcb.RCBWPCBA, 613, 0, (Exception)null, zpmsgprm);
					break;
				default:
					// Code 2 prints the file id from sm0erfmb, decoded with the alphanumeric
					// encoding. Any other code prints errdetail as 8 hex digits.
					if (zppbkino == 2)  // コンバート・ファイルの場合
					{
						var str = zpliap.ILILIAA.LIAENCODING_X.GetString(sm0erfmb.fm1fileid.Block, sm0erfmb.fm1fileid.Offset, sm0erfmb.fm1fileid.Length);
						zpmsgprm[1] = "FILE=" + str;
					}
					else
					{
						zpmsgprm[1] = "CODE=" + zpswatw.swabsrec.errdetail.ToString("x8");
					}
					zpongmsg = COBOLMessage.JMP1MESS(zpliap.ILIRCBA.RCBWPCBA, 601, 0, (Exception)null, zpmsgprm);
					break;
			}

			// The job abends only when SM1F_STA is clear, or when the code is 95 whatever the flag
			// says. Before the abend, a held driver lock is released and Final_SWAcm runs. With
			// SM1F_STA set and any other code, the method returns and leaves sm0stats at SM0ERROR.
			if ((sm1flag & SMB1flag.SM1F_STA) == 0 || (short)zppbkino == 95)
			{
				zpwzgbsr = (IComSortDriver)zpbkpcb.PCBGBSRT;
				if( zpwzgbsr != null && zpswatw != null)
				{
					if( zpswatw.swamlst == SWAcm.SWAMLST.SWAMLSRD )
					{
						zpwzgbsr.cbsunlk(out zpswatw.swamuecd );
						zpswatw.swamlst = SWAcm.SWAMLST.SWANOMLK;
					}
				}

				zpwzgbsr = (IComSortDriver)zpbkpcb.PCBGBSRT;
				if( zpwzgbsr != null )
				{
					zpwzgbsr.Final_SWAcm( ref zpswatw );
				}

				// SM0ATEND and SM0DLERR have no case in this switch, so they abend with 601 while
				// still carrying the message text built above.
				switch ((SMB0stats)(short)zppbkino)
				{
					case SMB0stats.SM0GETER:
						Abend.JMP1ABND(zpliap.ILILIAA.LIAPCBA, 600, zpongmsg);
						break;
					case SMB0stats.SM0RLSER:
						Abend.JMP1ABND(zpliap.ILILIAA.LIAPCBA, 608, zpongmsg);
						break;
					case SMB0stats.SM0RTNER:
						Abend.JMP1ABND(zpliap.ILILIAA.LIAPCBA, 609, zpongmsg);
						break;
					case SMB0stats.SM0STDER:
						Abend.JMP1ABND(zpliap.ILILIAA.LIAPCBA, 614, zpongmsg);
						break;
					case SMB0stats.SM0LKABN:
						Abend.JMP1ABND(zpliap.ILILIAA.LIAPCBA, 615, zpongmsg);
						break;
					case SMB0stats.SM0LKTIM:
						Abend.JMP1ABND(zpliap.ILILIAA.LIAPCBA, 615, zpongmsg);
						break;
					case SMB0stats.SM0LKOTH:
						Abend.JMP1ABND(zpliap.ILILIAA.LIAPCBA, 615, zpongmsg);
						break;
					default:
						Abend.JMP1ABND(zpliap.ILILIAA.LIAPCBA, 601, zpongmsg);
						break;
				}

			}

			// 0 is returned whenever JMP1ABND returns, including when no abend was requested.
			return 0 ;

		} // JMP6MESS
	}

}
