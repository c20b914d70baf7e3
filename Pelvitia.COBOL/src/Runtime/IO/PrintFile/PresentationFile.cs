/*
 * Drives a presentation file through open, close, read and write. Each step fills the request area
 * in the file work area (FWAps.fwppsca), calls an LCLMain driver entry (qfdlopenp, qfdlclse,
 * qfdlread or qfdlwrte) and turns the driver's answer into file status and error reports. Every
 * public entry clears the status fields, runs a precheck against the bits of fm1opnst and
 * fm1omode, calls the driver, checks the result and runs a completion step. Before a read or
 * write, ysetctl copies the program's fp1 data areas into fresh control blocks, and after the call
 * yrsetctl copies the driver's answers back. In fm1opnst, bit 0x08 is set when an open or close
 * begins and blocks later requests until it is cleared, bit 0x80 marks the file open and bit 0x40
 * is the lock a close can leave behind.
 */
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.IO.FileControl;

namespace Pelvitia.COBOL.Runtime.IO.PrintFile {
	public class PresentationFile : FMB1cm {
		//PSFILE

		public COBOLData fp1fmt;			//PBA
		public COBOLData fp1grp;			//PBA
		public COBOLData fp1symd;			//PBA
		public COBOLData fp1pmod;			//PBA
		public COBOLData fp1unit;			//PBA
		public COBOLData fp1sfunc;			//PBA
		public COBOLData fp1dest1;			//PBA
		public COBOLData fp1dest2;			//PBA
		public COBOLData fp1dest3;			//PBA
		public COBOLData fp1ptime;			//PBA
		public COBOLData fp1mgcls;			//PBA
		public COBOLData fp1mgown;			//PBA
		public COBOLData fp1sess;			//PBA
		public COBOLData fp1endky;			//PBA
		public COBOLData fp1mgmod;			//PBA
		public COBOLData fp1mgcd;			//PBA
		public COBOLData fp1mgsq;			//PBA
		public COBOLData fp1dstctl;			//PBA
		public COBOLData fp1prctl;			//PBA
		public COBOLData fp1fmc1;			//PBA
		public COBOLData fp1fmc2;			//PBA

		public COBOLData[] fp1svdlst; //AC3.1

        //FMB2 definitions.


		//
		// FMB2 FLAG1
		//
		internal const byte	MSKF2KOF = 0xfc;	// AC4.1
		/// <summary>
		/// In these flag masks BIT0 is the most significant bit, so BIT0 is 0x80 and BIT7 is 0x01.
		/// </summary>
		internal const byte	FC2SA	= 0x80;								// BIT0
		internal const byte	FC2MCON	= 0x40;								// BIT1
		internal const byte	FC2SDEST = 0x20;							// BIT2
		internal const byte	FC2GROUP = 0x10;							// BIT3
		internal const byte	FC2DEST	= 0xf0;								// BIT4-7

		/// <summary>
		/// Destination types are whole values from 0x00 up to 0x80 rather than single flags.
		/// </summary>
		internal const byte	FC2OMIT	= 0x00;								// destination omit
		internal const byte	FC2DSP	= 0x10;								// display device
		internal const byte	FC2PRT	= 0x20;								// printer
		internal const byte	FC2APL	= 0x30;								// application
		internal const byte	FC2CMD	= 0x40;								// system command
		internal const byte	FC2TRM	= 0x50;								// terminal
		internal const byte	FC2ACM	= 0x60;								// alarm
		internal const byte	FC2WST	= 0x70;								// word status terminal
		internal const byte	FC2XAP	= unchecked((byte)0x80);			// user defined destination type


		//
		// FMB2 FLAG2
		//
		internal const byte FC2FS2	=	0x80;							// BIT0

		//
		// FMB2 FLAG3
		//
		internal const byte	FC2FMT	= 0x40;								// BIT1
		internal const byte	FC2GRP	= 0x20;								// BIT2
		internal const byte	FC2DEST1 = 0x80;							// BIT0
		internal const byte	FC2DEST2 = 0x40;							// BIT1
		internal const byte	FC2DEST3 = 0x20;							// BIT2
		internal const byte	FC2DCNTL = 0x10;							// BIT3
		internal const byte	FC2EKEY	= 0x08;								// BIT4
		internal const byte	FC2MCLAS = 0x04;							// BIT5
		internal const byte	FC2MCODE = 0x02;							// BIT6
		internal const byte	FC2MMODE = 0x01;							// BIT7


		//
		// FMB2 FLAG4
		//

		internal const byte FC2MOWNR =	0x80;							// BIT0
		internal const byte FC2PCNTL	= 0x40;							// BIT1
		internal const byte FC2PMODE	= 0x20;							// BIT2
		internal const byte	FC2PTIME	= 0x10;							// BIT3
		internal const byte	FC2SFUNC	= 0x08;							// BIT4
		internal const byte	FC2SCNTL	= 0x04;							// BIT5
		internal const byte	FC2UCNTL	= 0x02;							// BIT6
		internal const byte	FC2FCNTL	= 0x01;							// BIT7

		private const int		LCTRUE	= 0;
		private const int		LCFALSE	= -1;

		/// <summary>
		/// Prefix of the environment variable name that yobeenv builds; the KNDLENG characters of
		/// fp1symd are appended to it.
		/// </summary>
		private const string ZCENVDST = "@CBR_PSFILE_";

		/// <summary>
		/// All handling of the control block is left to the base class; fm1fmb2ref, fm1fmb2ofs and
		/// fm2fm2xd, used by the properties below, are inherited.
		/// </summary>
		public PresentationFile(byte[] fmb2,
												int fmb2offset,
												int code)
			: base(fmb2,
				 fmb2offset, code) {
		}

		/// <summary>
		/// The fp2 properties read the extension block at fm1fmb2ofs + fm2fm2xd in fm1fmb2ref on
		/// every access: bytes 0 to 3 are single bytes, and seven 32-bit lengths follow from +4 in
		/// steps of 4.
		/// </summary>
		internal byte fp2dest {
			get { return fm1fmb2ref[fm1fmb2ofs + fm2fm2xd]; }
		}

		internal byte fp2flag1 {
			get { return fm1fmb2ref[fm1fmb2ofs + fm2fm2xd + 1]; }
		}

		internal byte fp2flag2 {
			get { return fm1fmb2ref[fm1fmb2ofs + fm2fm2xd + 2]; }
		}

		internal byte fp2flag3 {
			get { return fm1fmb2ref[fm1fmb2ofs + fm2fm2xd + 3]; }
		}

		internal int fp2fmtl {
			// BitConverter uses the host's byte order, so on a little-endian host the bytes 0x50
			// 0x00 0x00 0x00 at +4 give a format length of 80.
			get { return System.BitConverter.ToInt32( fm1fmb2ref , fm1fmb2ofs + fm2fm2xd +  4 ); }
		}

		internal int fp2pctll {
			get { return System.BitConverter.ToInt32( fm1fmb2ref , fm1fmb2ofs + fm2fm2xd +  8 ); }
		}

		internal int fp2unitl {
			get { return System.BitConverter.ToInt32( fm1fmb2ref , fm1fmb2ofs + fm2fm2xd + 12 ); }
		}

		internal int fp2mgcdl {
			get { return System.BitConverter.ToInt32( fm1fmb2ref , fm1fmb2ofs + fm2fm2xd + 16 ); }
		}

		internal int fp2dstcl {
			get { return System.BitConverter.ToInt32( fm1fmb2ref , fm1fmb2ofs + fm2fm2xd + 20 ); }
		}

		internal int fp2fmc1l {
			get { return System.BitConverter.ToInt32( fm1fmb2ref , fm1fmb2ofs + fm2fm2xd + 24 ); }
		}

		internal int fp2fmc2l {
			get { return System.BitConverter.ToInt32( fm1fmb2ref , fm1fmb2ofs + fm2fm2xd + 28 ); }
		}


		/// <summary>
		/// After yobefmb, each step runs only while bit 0x04 of fm1sttu2 is still clear, so once
		/// that bit is set the remaining steps are skipped.
		/// </summary>
		public override int JMP5OPEN(ILI zaili) {
			yobefmb(zaili);

			if((this.fm1sttu2 & 0x04) == 0) {
				yobefwa(zaili);
			}

			if((this.fm1sttu2 & 0x04) == 0) {
				yobeenv(zaili);
			}


			int		linrt = 0;

			// yfsset later reads pscafunc to choose between open/close and I/O wording, so it is
			// set before the driver call.
			if((this.fm1sttu2 & 0x04) == 0) {
				((FWAps)(this.fm1fwa)).fwppsca.pscafunc = "OPEN";
				// qfdlopenp takes the whole FWAps, while close, read and write pass only its
				// fwppsca.
				linrt = LCLMain.qfdlopenp(zaili.ILIRCBA,
										(FWAps)(this.fm1fwa));
			}

			if((this.fm1sttu2 & 0x04) == 0) {
				yobsechk(zaili, linrt);
			}

			int linrt0;
			// Bit 0x40 of fm1sttu2 picks the completion: clear runs yoaffmb, which marks the file
			// open; set runs yoaferr, which reports the failure and may release the work area.
			if((this.fm1sttu2 & 0x40) == 0) {
				linrt0 = yoaffmb(zaili);
			} else {
				linrt0 = yoaferr(zaili);
			}

			return linrt0;
		}

		/// <summary>
		/// Clears the per-call status. It then rejects an open in this order: while an open or
		/// close is blocked (0x08), while the file is already open (0x80), and after a locking
		/// close (0x40).
		/// </summary>
		private int yobefmb(ILI zaili) {
			this.fm1sttu1 = 0;
			this.fm1sttu2 = 0;
			this.fm1intfs = 0;
			this.fm1insch = null;
			this.fm1excep = null;



			// The four status bytes are set to '0' first, so a call rejected before the driver
			// runs shows '0000' rather than the previous call's code.
			if(this.fm1fs2data!.Block != null) {
				this.fm1fs2data.Block[this.fm1fs2data.Offset] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 1] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 2] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 3] = (byte)'0';
			}

			if((this.fm1opnst & 0x08) != 0) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"BLOCKED OPEN");
				return (int)LCLDB.LCPCERR;
			}

			if((this.fm1opnst & 0x80) != 0) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"DUPLICATE OPEN");

				// On a duplicate open the requested mode is kept in fm1omod2, and fm1omode is put
				// back to the mode of the open already in force, taken from the existing work
				// area.
				this.fm1omod2 = this.fm1omode;
				this.fm1omode = ((FWAps)(this.fm1fwa)).fwaopnmd;
				return (int)LCLDB.LCPCERR;
			}

			if((this.fm1opnst & 0x40) != 0) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"LOCKED OPEN");
				return (int)LCLDB.LCPCERR;
			}

			return (int)LCLDB.LCPCOK;
		}

		/// <summary>
		/// Obtains the file work area through IOcmfwa with LCPFWAN; a negative result is an error.
		/// </summary>
		private int yobefwa(ILI zaili) {
			int		wkrcd = FileCommon.IOcmfwa(zaili,
											this,
											(int)LCLDB.LCPFWAN);
			// With bit 0x40 of fm1sttu2 clear, any negative code is reported as lack of storage.
			// With it set, only LCPGERR and LCPGBUS are reported, as a sync error or a timeout.
			if((wkrcd < 0) &&
			((this.fm1sttu2 & 0x40) == 0)) {
				FileCommon.IOerror(	zaili.ILIRCBA,
									this,
									"NOSTORAGE FOR FWA");
				return (int)LCLDB.LCPCERR;
			}

			if((wkrcd < 0) &&
			((this.fm1sttu2 & 0x40) != 0)) {
				switch(wkrcd) {
				case (int)LCLMain.LCPGERR:
					FileCommon.IOerror(	zaili.ILIRCBA,
										this,
										"THREAD_SYNC ERROR OPEN/CLOSE");
					return (int)LCLDB.LCPCERR;
				case (int)LCLMain.LCPGBUS:
					FileCommon.IOerror(	zaili.ILIRCBA,
										this,
										"THREAD_SYNC TIMEOUT OPEN/CLOSE");
					return (int)LCLDB.LCPCERR;
				}
			}

			// Setting 0x08 marks the open as under way; yoaffmb clears it, and yoaferr clears it
			// when it releases the work area.
			this.fm1opnst |= 0x08;
			return (int)LCLDB.LCPCOK;
		}


		/// <summary>
		/// Makes sure the shared XSPS object exists on the RCBWPCBA block and attaches it to the
		/// request area. It then reads two environment values, one for the package name and one
		/// keyed by the file id.
		/// </summary>
		private int yobeenv(ILI zaili) {

			string	wkenvs;

			int error00 = (int)LCLDB.LCPCOK;
			// Double-checked creation: the unlocked test skips the lock once XSPS exists, and the
			// second test under the lock stops two threads from each creating one.
			if(zaili.ILIRCBA.RCBWPCBA.PCBGXSPS == null) {
				int linrt = StaticLock.JMP1SSYC(
							zaili.ILIRCBA.RCBWPCBA,
							(int)Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.SYSYNLOK,
							(int)LCLMain.DRIVERSYNID,
							out System.Exception genexcep);
				// If the lock cannot be taken, nothing is created and LCPCERR is returned at once.
				if((linrt < 0) &&
				((this.fm1sttu2 & 0x04) == 0)) {
					if(linrt == (int)LCLMain.LCPGERR) {
						FileCommon.IOerror(	zaili.ILIRCBA,
											this,
											"THREAD_SYNC ERROR OPEN/CLOSE");
					} else if(linrt == (int)LCLMain.LCPGBUS) {
						FileCommon.IOerror(	zaili.ILIRCBA,
											this,
											"THREAD_SYNC TIMEOUT OPEN/CLOSE");
					}
					error00 = (int)LCLDB.LCPCERR;
					return (int)LCLDB.LCPCERR;
				}
				// The finally block releases the lock on every path out of the try, including when
				// construction throws.
				try {

					if(zaili.ILIRCBA.RCBWPCBA.PCBGXSPS == null) {
						try {
							XSPS	xspsWork = new XSPS();
							zaili.ILIRCBA.RCBWPCBA.PCBGXSPS =
								(object)xspsWork;
						} catch(System.Exception exception0) {
							this.fm1excep = exception0;
							FileCommon.IOerror(	zaili.ILIRCBA,
												this,
												"NOSTORAGE FOR PARAMETER AREA");
							error00 = (int)LCLDB.LCPCERR;
						}
					}
				} finally {
					linrt = 0;
					linrt = StaticLock.JMP1SSYC(
								zaili.ILIRCBA.RCBWPCBA,
								(int)Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.SYSYNFRE,
								(int)LCLMain.DRIVERSYNID,
								out genexcep);
				}
				// A creation error is returned ahead of any failure to release the lock.
				if(error00 != (int)LCLDB.LCPCOK) {
					return error00;
				}
				// A failed release is reported only while bit 0x04 of fm1sttu2 is still clear.
				if((this.fm1sttu2 & 0x04) == 0) {
					if((linrt < 0) &&
					((this.fm1sttu2 & 0x04) == 0)) {
						if(linrt == (int)LCLMain.LCPGERR) {
							FileCommon.IOerror(	zaili.ILIRCBA,
												this,
												"THREAD_SYNC ERROR OPEN/CLOSE");
						} else if(linrt == (int)LCLMain.LCPGBUS) {
							FileCommon.IOerror(	zaili.ILIRCBA,
												this,
												"THREAD_SYNC TIMEOUT OPEN/CLOSE");
						}
						return (int)LCLDB.LCPCERR;
					}
				}
			}
			((FWAps)(this.fm1fwa)).fwppsca.pscawkobj =
				(XSPS)zaili.ILIRCBA.RCBWPCBA.PCBGXSPS!;

			// The variable name is ZCENVDST followed by the first KNDLENG bytes of fp1symd,
			// decoded with the program's encoding.
			wkenvs = ZCENVDST + zaili.ILILIAA.LIAENCODING_X.GetString(
					this.fp1symd!.Block,
					this.fp1symd.Offset,
					LCLMain.KNDLENG);

			string? wkenvv = COBOLEnvironment.JMP1GENV(
													zaili.ILILIAA.LIAPCBA,
													wkenvs,
													LCLMain.XSENLIN);
			// fwppkg changes only when the variable exists; otherwise it keeps its earlier value.
			if(wkenvv != null) {
				((FWAps)(this.fm1fwa)).fwppkg = wkenvv;

			}

			((FWAps)(this.fm1fwa)).fwppsca.pscanama = this.fm1fwa!.fwaflid;
			// The file id itself serves as a second variable name. Its value goes to fwpcfla and
			// its length to fwpcfll, or null and 0 when it is unset.
			wkenvv = COBOLEnvironment.JMP1GENV(
														zaili.ILILIAA.LIAPCBA,
														((FWAps)(this.fm1fwa)).fwppsca.pscanama,
														LCLMain.XSENLIN);
			if(wkenvv == null) {
				((FWAps)(this.fm1fwa)).fwpcfla = null;
				((FWAps)(this.fm1fwa)).fwpcfll = 0;
			} else {
				((FWAps)(this.fm1fwa)).fwpcfla = wkenvv;
				((FWAps)(this.fm1fwa)).fwpcfll = wkenvv.Length;
			}

			return (int)LCLDB.LCPCOK;
		}


		/// <summary>
		/// Publishes the driver's four-character return code in the file status area and keeps any
		/// driver exception. It then routes errors: LCPGERR from the driver goes to yioerror, and
		/// any other result goes to yfsset when the code does not begin with '00'.
		/// </summary>
		private int yobsechk(ILI zaili,
							int zaocrtn) {
			if(this.fm1fs2data!.Block != null) {
				this.fm1fs2data.Block[this.fm1fs2data.Offset] =
					(byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 1] =
					(byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[1];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 2] =
					(byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[2];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 3] =
					(byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[3];
			}

			// A driver exception replaces fm1excep only when one was returned; fm1excep was nulled
			// at the start of the call.
			if(((FWAps)(this.fm1fwa)).fwppsca.pscaexcp != null) {
				this.fm1excep = ((FWAps)(this.fm1fwa)).fwppsca.pscaexcp;
			}

			if(zaocrtn == LCLMain.LCPGERR) {
				this.yioerror(zaili);
			} else {
				// For example, a code of '0000' reports nothing, while '0400' or '1000' calls
				// yfsset.
				if((((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0] != '0') ||
				(((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[1] != '0')) {
					this.yfsset(zaili);
				}
			}

			return (int)LCLDB.LCPCOK;
		}


		/// <summary>
		/// Completes a good open. If fm1intfs was raised, JMP5IOER is called, and a non-zero answer
		/// leads to Abend.JMP1ABND with code 554.
		/// </summary>
		private int yoaffmb(ILI zaili) {
			if(this.fm1intfs != 0) {
				if(FileCommon.JMP5IOER(zaili,
										(int)LCLDB.LCPISTA,
										this) != 0) {
					Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA,
								554,
								null);
				}
			}

			// Marks the file open, records 'O' as the last command and clears the in-progress bit
			// 0x08 set by yobefwa.
			this.fm1opnst |= 0x80;
			((FWAps)(this.fm1fwa)).fwacmdnm = 'O';
			this.fm1opnst &= unchecked((byte)(~0x08));

			return (int)LCLDB.LCPCOK;
		}

		/// <summary>
		/// Completes a failed open; here a zero answer from JMP5IOER, the opposite of yoaffmb,
		/// leads to abend 554.
		/// </summary>
		private int yoaferr(
						ILI zaili) {
			if(FileCommon.JMP5IOER(zaili,
									(int)LCLDB.LCPISTA,
									this) == 0) {
				Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA,
								554,
								null);
			}

			// The work area is released only when bit 0x08 of fm1sttu2 is set. Otherwise fm1opnst
			// keeps 0x08, and yobefmb, yrbelerr and ywbelerr reject later requests as blocked or
			// unusable.
			if((this.fm1sttu2 & 0x08) != 0) {
				FileCommon.IOcmfwa(zaili,
									this,
									(int)LCLDB.LCPFWAD);

				this.fm1fwa = null;
				this.fm1opnst &= unchecked((byte)(~0x08));
			}

			// Always LCPCERR, which JMP5OPEN hands back to its caller.
			return (int)LCLDB.LCPCERR;
		}

		/// <summary>
		/// Closes in the same four stages as JMP5OPEN. The last command letter is saved in fwxcmdnm
		/// and replaced by 'E' for the call, and ycaffmb later sets 'C'.
		/// </summary>
		public override int JMP5CLOS(ILI zaili) {
			ycbefmb(zaili);

			int		linrt = 0;

			if((this.fm1sttu2 & 0x04) == 0) {
				((FWAps)(this.fm1fwa)).fwxcmdnm = ((FWAps)(this.fm1fwa)).fwacmdnm;
				((FWAps)(this.fm1fwa)).fwacmdnm = 'E';

				((FWAps)(this.fm1fwa)).fwppsca.pscafunc = "CLOS";
				linrt = LCLMain.qfdlclse(zaili.ILIRCBA,
										((FWAps)(this.fm1fwa)).fwppsca);
			}

			if((this.fm1sttu2 & 0x04) == 0) {
				ycbsechk(zaili, linrt);
			}


			if((this.fm1sttu2 & 0x40) == 0) {
				ycaffmb(zaili);
			} else {
				ycaferr(zaili);
			}

			// The result of ycaffmb or ycaferr is not passed on; failures reach the caller through
			// the status area and the error routines.
			return (int)LCLDB.LCPCOK;
		}


		/// <summary>
		/// Applies the same reset as yobefmb. It then rejects a close while an open or close is
		/// blocked, or when the file is not open or has no work area; success sets 0x08 until the
		/// completion step deals with it.
		/// </summary>
		private int ycbefmb(ILI zaili) {
			this.fm1sttu1 = 0;
			this.fm1sttu2 = 0;
			this.fm1intfs = 0;
			this.fm1insch = null;
			this.fm1excep = null;

			if(this.fm1fs2data!.Block != null) {
				this.fm1fs2data.Block[this.fm1fs2data.Offset] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 1] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 2] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 3] = (byte)'0';
			}

			if((this.fm1opnst & 0x08) != 0) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"BLOCKED CLOSE");
				return (int)LCLDB.LCPCERR;
			}

			if(((this.fm1opnst & 0x80) == 0) ||
			(this.fm1fwa == null)) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"DUPLICATE CLOSE");
				return (int)LCLDB.LCPCERR;
			}

			this.fm1opnst |= 0x08;
			return (int)LCLDB.LCPCOK;
		}


		/// <summary>
		/// Applies the same handling as yobsechk to the close request: publish the code, keep the
		/// exception, then yioerror or yfsset.
		/// </summary>
		private int ycbsechk(ILI zaili,
							int zaocrtn) {
			if(this.fm1fs2data!.Block != null) {
				this.fm1fs2data.Block[this.fm1fs2data.Offset] =
					(byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 1] =
					(byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[1];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 2] =
					(byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[2];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 3] =
					(byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[3];
			}

			if(((FWAps)(this.fm1fwa)).fwppsca.pscaexcp != null) {
				this.fm1excep = ((FWAps)(this.fm1fwa)).fwppsca.pscaexcp;
			}

			if(zaocrtn == LCLMain.LCPGERR) {
				this.yioerror(zaili);
			} else {
				if((((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0] != '0') ||
				(((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[1] != '0')) {
					this.yfsset(zaili);
				}
			}

			return (int)LCLDB.LCPCOK;
		}


		/// <summary>
		/// Completes a good close, using abend code 555 where yoaffmb uses 554.
		/// </summary>
		private int ycaffmb(ILI zaili) {
			if(this.fm1intfs != 0) {
				if(FileCommon.JMP5IOER(zaili,
										(int)LCLDB.LCPISTA,
										this) != 0) {
					Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA,
								555,
								null);
				}
			}

			// If bit 0x08 of fm1stprm[1] is set, the close also sets lock bit 0x40, after which
			// yobefmb rejects later opens with LOCKED OPEN.
			if((this.fm1stprm[1] & 0x08) != 0) {
				this.fm1opnst |= 0x40;
			}

			((FWAps)(this.fm1fwa)).fwacmdnm = 'C';
			// 0x08 is held while IOcmfwa releases the work area; then 0x08 and the open bit 0x80
			// are both cleared and the open mode is reset to 0.
			this.fm1opnst |= 0x08;
			FileCommon.IOcmfwa(zaili,
								this,
								(int)LCLDB.LCPFWAD);

			this.fm1fwa = null;
			this.fm1opnst &= unchecked((byte)(~0x08));
			this.fm1opnst &= unchecked((byte)(~0x80));
			this.fm1omode = 0;

			return (int)LCLDB.LCPCOK;
		}

		/// <summary>
		/// Completes a failed close and always returns LCPCERR unless the quiet NOT-OPENED case
		/// applies.
		/// </summary>
		private int ycaferr(
						ILI zaili) {
			int			dumrt = 0;

			if(this.fm1fwa != null) {
				// Bit 0x01 of pscafflg decides the outcome: clear leaves 0x08 set so the file
				// stays blocked, while set records in dumrt that the file is to be treated as
				// closed.
				if((((FWAps)(this.fm1fwa)).fwppsca.pscafflg & 
					(int)0x01) == 0) {
					this.fm1opnst |= 0x08;
				} else {
					dumrt = 1;
				}

				FileCommon.IOcmfwa(zaili,
									this,
									(int)LCLDB.LCPFWAD);

				this.fm1fwa = null;

			} else {
				// With no work area and PCBBCFDC set, closing a file whose fm1insch reads
				// NOT-OPENED is accepted quietly with LCPCOK.
				if(zaili.ILILIAA.LIAPCBA.PCBBCFDC) {
					if(this.fm1insch == "NOT-OPENED") {
						return (int)LCLDB.LCPCOK;
					}
				}
			}
			if(FileCommon.JMP5IOER(zaili,
									(int)LCLDB.LCPISTA,
									this) == 0) {
				Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA,
								555,
								null);
			}

			// For dumrt the same state changes as in ycaffmb are made: the optional lock, the open
			// and blocked bits cleared, and mode 0.
			if(dumrt != 0) {
				if((this.fm1stprm[1] & 0x08) != 0) {
					this.fm1opnst |= 0x40;
				}

				this.fm1opnst &= unchecked((byte)(~0x08));
				this.fm1opnst &= unchecked((byte)(~0x80));
				this.fm1omode = 0;
			}

			return (int)LCLDB.LCPCERR;
		}

		/// <summary>
		/// Closes only when a work area exists and no open or close is blocked; otherwise it does
		/// nothing and returns 0.
		/// </summary>
		public override int JMP5CLSI(ILI zaili) {
			int			linrt = 0;

			if((this.fm1fwa != null) &&
			((this.fm1opnst & 0x08) == 0)) {
				linrt = this.JMP5CLOS(zaili);
			}

			return linrt;
		}

		/// <summary>
		/// Clears the per-call status, then yrbelerr checks that the file can be read. On
		/// rejection, JMP5IOER gets the error and LCPCERR is returned without touching the work
		/// area.
		/// </summary>
		public override int JMP5READ(ILI zaili) {
			this.fm1sttu1 = 0;
			this.fm1sttu2 = 0;
			this.fm1intfs = 0;
			this.fm1insch = null;
			this.fm1excep = null;

			if(this.yrbelerr(zaili) != 0) {
				FileCommon.JMP5IOER(zaili,
									(int)LCLDB.LCPISTA,
									this);
				return (int)LCLDB.LCPCERR;
			}
			((FWAps)(this.fm1fwa)).fwxcmdnm =
				((FWAps)(this.fm1fwa)).fwacmdnm;
			((FWAps)(this.fm1fwa)).fwacmdnm = 'E';




			// The previous command letter is kept in fwxcmdnm, and 'E' stands until a successful
			// yread sets 'R'.
			return this.yread(zaili);
		}

		/// <summary>
		/// A read is allowed only with open mode 1 or 2. Both failure texts put into fm1insch are
		/// ten characters long: 'OPEN-MODE ' with its trailing space, and 'NOT-OPENED'.
		/// </summary>
		private int yrbelerr(ILI zaili) {
			if(this.fm1fs2data!.Block != null) {
				this.fm1fs2data.Block[this.fm1fs2data.Offset] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 1] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 2] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 3] = (byte)'0';
			}

			if((this.fm1opnst & 0x08) != 0) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
				return (int)LCLDB.LCPCERR;
			}

			if((this.fm1opnst & 0x80) == 0x80) {
				if((this.fm1omode != 1) &&
				(this.fm1omode != 2)) {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"INVALID OPEN MODE FOR READ/START");
					this.fm1insch = "OPEN-MODE ";
					return (int)LCLDB.LCPCERR;
				}
			} else {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"INVALID OPEN MODE FOR READ/START");
				this.fm1insch = "NOT-OPENED";
				return (int)LCLDB.LCPCERR;
			}

			return (int)LCLDB.LCPCOK;
		}


		/// <summary>
		/// New control blocks are built for every read, so nothing from an earlier request is
		/// passed to the driver again; ysetctl then fills them from the fp1 fields.
		/// </summary>
		private int yread(ILI zaili) {
			((FWAps)(this.fm1fwa)).fwppsca.pscacba1 = new PSCA.CBA1(
																zaili);
			((FWAps)(this.fm1fwa)).fwppsca.pscacba2 = new byte[128];
			((FWAps)(this.fm1fwa)).fwppsca.pscaedta = new PSCA.XECI();
			this.ysetctl(zaili,
						ref ((FWAps)(this.fm1fwa)).fwppsca.pscacba1,
						((FWAps)(this.fm1fwa)).fwppsca.pscacba2,
						ref ((FWAps)(this.fm1fwa)).fwppsca.pscaedta);

			((FWAps)(this.fm1fwa)).fwppsca.pscareca = this.fm1record;
			((FWAps)(this.fm1fwa)).fwppsca.pscafunc = "READ";

			// The record area fm1record goes to the driver as pscareca and is taken back from
			// pscareca after the call.
			int		linrt = LCLMain.qfdlread(zaili.ILIRCBA,
											((FWAps)(this.fm1fwa)).fwppsca);
			if(this.fm1fs2data!.Block != null) {
				this.fm1fs2data.Block[this.fm1fs2data.Offset] = (byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 1] = (byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[1];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 2] = (byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[2];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 3] = (byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[3];
			}

			if(((FWAps)(this.fm1fwa)).fwppsca.pscaexcp != null) {
				this.fm1excep = ((FWAps)(this.fm1fwa)).fwppsca.pscaexcp;
			}

            // yrsetctl runs before the result is judged, so the program's control fields are
            // updated even when the read fails.
            this.yrsetctl(zaili,
					ref ((FWAps)(this.fm1fwa)).fwppsca.pscacba1,
					((FWAps)(this.fm1fwa)).fwppsca.pscacba2,
					ref ((FWAps)(this.fm1fwa)).fwppsca.pscaedta);

			if(linrt == LCLMain.LCPGERR) {
				this.yioerror(zaili);

				FileCommon.JMP5IOER(zaili,
									 (int)LCLDB.LCPISTA,
									 this);
				return (int)LCLDB.LCPCERR;
			}else{

				// A code that does not begin with '00' is reported through yfsset and JMP5IOER,
				// but only a first character other than '0' fails the read. For example, '0400' is
				// reported and the record is still taken, while '1000' returns LCPCERR.
				if((((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0] != '0') ||
				(((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[1] != '0')) {
					this.yfsset(zaili);

					FileCommon.JMP5IOER(zaili,
									(int)LCLDB.LCPISTA,
									this);
					if(((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0] != '0') {
						return (int)LCLDB.LCPCERR;
					}
				}
			}

			this.fm1record = ((FWAps)(this.fm1fwa)).fwppsca.pscareca;


			// When bit 0x08 of fm2flag2 is set, the length the driver returns in pscarlen becomes
			// the current record length.
			if((this.fm2flag2 & 0x08) != 0) {
				this.fm1crecl = ((FWAps)(this.fm1fwa)).fwppsca.pscarlen;
			}



			((FWAps)(this.fm1fwa)).fwacmdnm = 'R';

			return (int)LCLDB.LCPCOK;
		}



		/// <summary>
		/// Follows the same pattern as JMP5READ: reset, precheck with ywbelerr, save the command
		/// letter, then ywrite, which finishes with 'W'.
		/// </summary>
		public override int JMP5WRIT(ILI zaili) {
			this.fm1sttu1 = 0;
			this.fm1sttu2 = 0;
			this.fm1intfs = 0;
			this.fm1insch = null;
			this.fm1excep = null;

			if(this.ywbelerr(zaili) != 0) {
				FileCommon.JMP5IOER(zaili,
									(int)LCLDB.LCPISTA,
									this);
				return (int)LCLDB.LCPCERR;
			}
			((FWAps)(this.fm1fwa)).fwxcmdnm =
				((FWAps)(this.fm1fwa)).fwacmdnm;
			((FWAps)(this.fm1fwa)).fwacmdnm = 'E';



			return this.ywrite(zaili);
		}

		/// <summary>
		/// Unlike a read, a write is refused only in open mode 1; any other mode of an open file
		/// passes.
		/// </summary>
		private int ywbelerr(ILI zaili) {
			if(this.fm1fs2data!.Block != null) {
				this.fm1fs2data.Block[this.fm1fs2data.Offset] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 1] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 2] = (byte)'0';
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 3] = (byte)'0';
			}

			if((this.fm1opnst & 0x08) != 0) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
				return (int)LCLDB.LCPCERR;
			}

			if((this.fm1opnst & 0x80) == 0x80) {
				if(this.fm1omode == 1) {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"INVALID OPEN MODE FOR WRITE");
					this.fm1insch = "OPEN-MODE ";
					return (int)LCLDB.LCPCERR;
				}
			} else {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"INVALID OPEN MODE FOR WRITE");
				this.fm1insch = "NOT-OPENED";
				return (int)LCLDB.LCPCERR;
			}

			return (int)LCLDB.LCPCOK;
		}

		/// <summary>
		/// With bit 0x08 of fm2flag2 set, the record may not be longer than fm2maxrl: for a limit
		/// of 80, a length of 81 is refused and 80 passes. A negative length is refused in every
		/// case.
		/// </summary>
		private int ywrite(ILI zaili) {
			if((this.fm2flag2 & 0x08) != 0) {
				if(this.fm1crecl > this.fm2maxrl) {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"EXCEED PUT RECORD LENGTH");
					FileCommon.JMP5IOER(zaili,
										(int)LCLDB.LCPISTA,
										this);
					return (int)LCLDB.LCPCERR;
				}
			}
			if((this.fm1crecl < 0)) {
				FileCommon.IOerror(	zaili.ILIRCBA,
									this,
									"INVALID RECLEN");
				FileCommon.JMP5IOER(zaili,
									(int)LCLDB.LCPISTA,
									this);
				return (int)LCLDB.LCPCERR;
			}

			((FWAps)(this.fm1fwa)).fwppsca.pscacba1 = new PSCA.CBA1(
																zaili);
			((FWAps)(this.fm1fwa)).fwppsca.pscacba2 = new byte[128];
			((FWAps)(this.fm1fwa)).fwppsca.pscaedta = new PSCA.XECI();

			this.ysetctl(zaili,
						ref ((FWAps)(this.fm1fwa)).fwppsca.pscacba1,
						((FWAps)(this.fm1fwa)).fwppsca.pscacba2,
						ref ((FWAps)(this.fm1fwa)).fwppsca.pscaedta);

			((FWAps)(this.fm1fwa)).fwppsca.pscareca = this.fm1record;
			((FWAps)(this.fm1fwa)).fwppsca.pscarlen = this.fm1crecl;

			((FWAps)(this.fm1fwa)).fwppsca.pscafunc = "WRIT";

			int		linrt = LCLMain.qfdlwrte(zaili.ILIRCBA,
											((FWAps)(this.fm1fwa)).fwppsca);
			if(this.fm1fs2data!.Block != null) {
				this.fm1fs2data.Block[this.fm1fs2data.Offset] = (byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 1] = (byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[1];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 2] = (byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[2];
				this.fm1fs2data.Block[this.fm1fs2data.Offset + 3] = (byte)((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[3];
			}

			if(((FWAps)(this.fm1fwa)).fwppsca.pscaexcp != null) {
				this.fm1excep = ((FWAps)(this.fm1fwa)).fwppsca.pscaexcp;
			}

			this.yrsetctl(zaili,
					ref ((FWAps)(this.fm1fwa)).fwppsca.pscacba1,
					((FWAps)(this.fm1fwa)).fwppsca.pscacba2,
					ref ((FWAps)(this.fm1fwa)).fwppsca.pscaedta);

			// Error handling matches yread, so a code whose first character is '0' still ends in
			// LCPCOK after being reported.
			if(linrt == LCLMain.LCPGERR) {
				this.yioerror(zaili);

				FileCommon.JMP5IOER(zaili,
										(int)LCLDB.LCPISTA,
										this);
				return (int)LCLDB.LCPCERR;
			}else{
				if((((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0] != '0') ||
				(((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[1] != '0')) {
					this.yfsset(zaili);

					FileCommon.JMP5IOER(zaili,
						(int)LCLDB.LCPISTA,
						this);
					if(((FWAps)(this.fm1fwa)).fwppsca.pscacba1.pcbartcd[0] != '0') {
						return (int)LCLDB.LCPCERR;
					}
				}
			}

			((FWAps)(this.fm1fwa)).fwacmdnm = 'W';

			return (int)LCLDB.LCPCOK;
		}

		/// <summary>
		/// Fills the request from each fp1 item that has a Block. pcbarecd, pcbaset1 and pcbaset2
		/// are set whether or not their items are given.
		/// </summary>
		private int ysetctl(ILI	zaili,
								ref PSCA.CBA1 zapcba1a,
								byte[] zapcba2a,
								ref PSCA.XECI zaxecia) {

			// pcbarecd is ' ' when a format is given and does not start with a space, and '2'
			// otherwise, so a format of '  ABC' gives '2' just as no format does.
			if((this.fp1fmt!.Block != null) &&
			(this.fp1fmt.Block[this.fp1fmt.Offset] != (byte)'\x20')) {
				zapcba1a.pcbarecd = ' ';
			} else {
				zapcba1a.pcbarecd = '2';
			}

			if(this.fp1sess!.Block != null) {
				// Single-byte items pass their first byte as one char.
				zapcba1a.pcbasesn = (char)this.fp1sess.Block[this.fp1sess.Offset];
			}

			if(this.fp1mgcls!.Block != null) {
				zapcba1a.pcbaprty = (char)this.fp1mgcls.Block[this.fp1mgcls.Offset];
			}

			// The kind text is the first KNDLENG bytes of fp1symd, decoded with the program's
			// encoding.
			if(this.fp1symd!.Block != null) {
				zapcba1a.pcbakind = zaili.ILILIAA.LIAENCODING_X.GetString(
											this.fp1symd.Block,
											this.fp1symd.Offset,
											LCLMain.KNDLENG);
			}

			if(this.fp1mgmod!.Block != null) {
				zapcba1a.pcbamsgc = (char)this.fp1mgmod.Block[this.fp1mgmod.Offset];
			}

			if(this.fp1endky!.Block != null) {
				zapcba1a.pcbasegm = (char)this.fp1endky.Block[this.fp1endky.Offset];
			}

			if(this.fp1dest1!.Block != null) {
				zapcba1a.pcbanam1 = this.fp1dest1;
			}

			if(this.fp1dest2!.Block != null) {
				zapcba1a.pcbanam2 = this.fp1dest2;
			}

			if(this.fp1dest3!.Block != null) {
				zapcba1a.pcbanam3 = this.fp1dest3;
			}

			// pcbaset1 is '1' when the code length equals XSCDMAX, '2' with pcbarcdl holding the
			// length otherwise, and '0' when no code is given.
			if(this.fp1mgcd!.Block != null) {
				zapcba1a.pcbarcd = this.fp1mgcd;
				if(this.fp2mgcdl == LCLMain.XSCDMAX) {
					zapcba1a.pcbaset1 = '1';
				} else {
					zapcba1a.pcbaset1 = '2';
					zapcba1a.pcbarcdl = this.fp2mgcdl;
				}
			} else {
				zapcba1a.pcbaset1 = '0';
			}

			// pcbaset2 is '1' with the owner byte in pcbadlk2 when given, and '0' otherwise.
			if(this.fp1mgown!.Block != null) {
				zapcba1a.pcbadlk2 = (char)this.fp1mgown.Block[this.fp1mgown.Offset];
				zapcba1a.pcbaset2 = '1';
			} else {
				zapcba1a.pcbaset2 = '0';
			}


			if(this.fp1ptime!.Block != null) {
				zapcba1a.pcbaprtm = this.fp1ptime;
			}

			if(this.fp1mgsq!.Block != null) {
				zapcba1a.pcbamgsq = this.fp1mgsq;
			}

			// Items of variable length pass their data together with the length read from the
			// extension block.
			if(this.fp1dstctl!.Block != null) {
				zapcba1a.pcbaldia = this.fp1dstctl;
				zapcba1a.pcbaldil = this.fp2dstcl;
			}

			if(this.fp1fmc1!.Block != null) {
			    zapcba1a.pcbauifa = this.fp1fmc1;
				zapcba1a.pcbauifl = this.fp2fmc1l;
			}

			if(this.fp1fmc2!.Block != null) {
				zapcba1a.pcbaiifa = this.fp1fmc2;
				zapcba1a.pcbaiifl = this.fp2fmc2l;
			}

			// fp2pctll bytes move between fp1prctl and the 128-byte second control area, and
			// pscacbl2 records how many.
			if(this.fp1prctl!.Block != null) {
				ByteBlock.Copy(
						zapcba2a,
						0,
						this.fp1prctl.Block,
						this.fp1prctl.Offset,
						this.fp2pctll);
				((FWAps)(this.fm1fwa)).fwppsca.pscacbl2 = this.fp2pctll;
			}

			if(this.fp1pmod!.Block != null) {
				zaxecia.xeciproc = this.fp1pmod;
			}

			// Bit 0x10 of fm2flag4 chooses how the group is passed: clear passes the data area as
			// an id, while set reads its first four bytes as a 32-bit number in host byte order.
			if(this.fp1grp!.Block != null) {
				if((this.fm2flag4 & 0x10) == 0) {
					zaxecia.xecigpid = this.fp1grp;
				} else {
					zaxecia.xecignum = System.BitConverter.ToInt32( this.fp1grp.Block , this.fp1grp.Offset );
				}
			}

			if(this.fp1fmt!.Block != null) {
				zaxecia.xecifid = this.fp1fmt;
				// A format id longer than XSFIDMAX is also passed as text trimmed of leading and
				// trailing spaces. For example, '  FORM01  ' with a length of 10 gives 'FORM01'
				// and xecifidl 6.
				if(this.fp2fmtl > LCLMain.XSFIDMAX) {
					zaxecia.xecifida = zaili.ILILIAA.LIAENCODING_X.GetString(
											this.fp1fmt.Block,
											this.fp1fmt.Offset,
											this.fp2fmtl);
					zaxecia.xecifida = zaxecia.xecifida.TrimStart(' ');	// AC2.5
					zaxecia.xecifida = zaxecia.xecifida!.TrimEnd(' ');
					zaxecia.xecifidl = zaxecia.xecifida.Length;
				}
			}

			if(this.fp1sfunc!.Block != null) {
				zaxecia.xeciaid = this.fp1sfunc;
			}

			if(this.fp1unit!.Block != null) {
				zaxecia.xeciucna = this.fp1unit;
				// The unit length is narrowed to short.
				zaxecia.xecictln = (short)this.fp2unitl;
			}

			return (int)LCLDB.LCPCOK;
		}

		/// <summary>
		/// Mirrors ysetctl after the driver call: single-byte items are written back into program
		/// storage, and the other items get the COBOLData now held in the control blocks.
		/// </summary>
		private int yrsetctl(ILI	zaili,
								ref PSCA.CBA1 zapcba1a,
								byte[] zapcba2a,
								ref PSCA.XECI zaxecia) {
			if(this.fp1sess!.Block != null) {
				this.fp1sess.Block[this.fp1sess.Offset] =
							(byte)zapcba1a.pcbasesn;
			}

			if(this.fp1mgcls!.Block != null) {
				this.fp1mgcls.Block[this.fp1mgcls.Offset] =
							(byte)zapcba1a.pcbaprty;
			}

			// The kind is copied back only when bit 0x80 of pscafinf is set, and then only its
			// first three characters.
			if((((FWAps)(this.fm1fwa)).fwppsca.pscafinf & 0x80) != 0) {
				if(this.fp1symd!.Block != null) {
					this.fp1symd.Block[this.fp1symd.Offset] =
								(byte)zapcba1a.pcbakind[0];
					this.fp1symd.Block[this.fp1symd.Offset + 1] =
								(byte)zapcba1a.pcbakind[1];
					this.fp1symd.Block[this.fp1symd.Offset + 2] =
								(byte)zapcba1a.pcbakind[2];
				}
			}

			if(this.fp1mgmod!.Block != null) {
				this.fp1mgmod.Block[this.fp1mgmod.Offset] =
							(byte)zapcba1a.pcbamsgc;
			}

			if(this.fp1endky!.Block != null) {
				this.fp1endky.Block[this.fp1endky.Offset] =
							(byte)zapcba1a.pcbasegm;
			}

			if(this.fp1dest1!.Block != null) {
				this.fp1dest1 = zapcba1a.pcbanam1;
			}

			if(this.fp1dest2!.Block != null) {
				this.fp1dest2 = zapcba1a.pcbanam2;
			}

			if(this.fp1dest3!.Block != null) {
				this.fp1dest3 = zapcba1a.pcbanam3;
			}

			if(this.fp1mgcd!.Block != null) {
				this.fp1mgcd = zapcba1a.pcbarcd;
			}

			if(this.fp1mgown!.Block != null) {
				this.fp1mgown.Block[this.fp1mgown.Offset] =
							(byte)zapcba1a.pcbadlk2;
			}

			if(this.fp1ptime!.Block != null) {
				this.fp1ptime = zapcba1a.pcbaprtm;
			}

			if(this.fp1mgsq!.Block != null) {
				this.fp1mgsq = zapcba1a.pcbamgsq;
			}

			if(this.fp1dstctl!.Block != null) {
				this.fp1dstctl = zapcba1a.pcbaldia;
			}

			if(this.fp1fmc1!.Block != null) {
				this.fp1fmc1 = zapcba1a.pcbauifa;
			}

			if(this.fp1fmc2!.Block != null) {
				this.fp1fmc2 = zapcba1a.pcbaiifa;
			}

			// Makes the same copy as ysetctl with source and target swapped, using the same
			// fp2pctll length.
			if(this.fp1prctl!.Block != null) {
				ByteBlock.Copy(
						this.fp1prctl.Block,
						this.fp1prctl.Offset,
						zapcba2a,
						0,
						this.fp2pctll);
			}

			if(this.fp1pmod!.Block != null) {
				this.fp1pmod = zaxecia.xeciproc;
			}

			if(this.fp1grp!.Block != null) {
				if((this.fm2flag4 & 0x10) == 0 ) {
					this.fp1grp = zaxecia.xecigpid;
				} else {
					// A numeric group is returned as a binary 32-bit number, in the byte order it
					// was read in. Only the first four bytes are copied back.
					byte[]	wkdat = System.BitConverter.GetBytes( zaxecia.xecignum );
					ByteBlock.Copy( this.fp1grp.Block, this.fp1grp.Offset, wkdat, 0, 4);
				}
			}

			if(this.fp1fmt!.Block != null) {
				this.fp1fmt = zaxecia.xecifid;
			}

			if(this.fp1sfunc!.Block != null) {
				this.fp1sfunc = zaxecia.xeciaid;
			}

			if(this.fp1unit!.Block != null) {
				this.fp1unit = zaxecia.xeciucna;
			}

			return (int)LCLDB.LCPCOK;
		}

		/// <summary>
		/// Records the return code in fm1insch and picks an error text from the first two
		/// characters of pcbainfs. For 30, 40 and 90 to 93 the wording depends on whether pscafunc
		/// is OPEN or CLOS.
		/// </summary>
		private int yfsset(
						ILI zaili) {
			PSCA	pscaw = (PSCA)((FWAps)(this.fm1fwa)).fwppsca;

			// The leftmost operand is a string, so each char is appended as text: a return code of
			// '9100' gives 'ERRCD=9100'.
			this.fm1insch = "ERRCD=" +
					pscaw.pscacba1.pcbartcd[0] +
					pscaw.pscacba1.pcbartcd[1] +
					pscaw.pscacba1.pcbartcd[2] +
					pscaw.pscacba1.pcbartcd[3];

			if((pscaw.pscacba1.pcbainfs[0] == '0') &&
			(pscaw.pscacba1.pcbainfs[1] == '1')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"EDIT ERROR IN PSFILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '0') &&
			(pscaw.pscacba1.pcbainfs[1] == '4')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"EDIT ERROR IN PSFILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '0') &&
			(pscaw.pscacba1.pcbainfs[1] == 'A')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"NO-MSG AT NOWAIT MODE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '0') &&
			(pscaw.pscacba1.pcbainfs[1] == 'B')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"MESSAGE OVER BUT STORED");
			} else if((pscaw.pscacba1.pcbainfs[0] == '1') &&
			(pscaw.pscacba1.pcbainfs[1] == '0')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"AT END CONDITION");
			} else if((pscaw.pscacba1.pcbainfs[0] == '3') &&
			(pscaw.pscacba1.pcbainfs[1] == '0')) {
				if(pscaw.pscafunc == "OPEN" ||
				pscaw.pscafunc == "CLOS") {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"PHYSICAL OPEN/CLOSE ERROR AT PSFILE");
				} else {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"PHYSICAL I/O ERROR AT PSFILE");
				}
			} else if((pscaw.pscacba1.pcbainfs[0] == '4') &&
			(pscaw.pscacba1.pcbainfs[1] == '0')) {
				if(pscaw.pscafunc == "OPEN" ||
				pscaw.pscafunc == "CLOS") {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"PHYSICAL OPEN/CLOSE ERROR AT PSFILE");
				} else {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"PHYSICAL I/O ERROR AT PSFILE");
				}
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == '0')) {
				if(pscaw.pscafunc == "OPEN" ||
				pscaw.pscafunc == "CLOS") {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"OPEN/CLOSE ERROR AT PSFILE");
				} else {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"I/O ERROR AT PSFILE");
				}
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == '1')) {
				if(pscaw.pscafunc == "OPEN" ||
				pscaw.pscafunc == "CLOS") {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"OPEN/CLOSE ERROR AT PSFILE");
				} else {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"I/O ERROR AT PSFILE");
				}
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == '2')) {
				if(pscaw.pscafunc == "OPEN" ||
				pscaw.pscafunc == "CLOS") {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"OPEN/CLOSE ERROR AT PSFILE");
				} else {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"I/O ERROR AT PSFILE");
				}
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == '3')) {
				if(pscaw.pscafunc == "OPEN" ||
				pscaw.pscafunc == "CLOS") {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"OPEN/CLOSE ERROR AT PSFILE");
				} else {
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"I/O ERROR AT PSFILE");
				}
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == '6')) {
				// From 96 onward, each pair has one fixed text whatever the function.
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"DEAD-LOCK ERROR IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == '7')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"NO-SPACE ERROR IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == '8')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"TERMINAL GET ERROR IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == '9')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"INVALID CODE IS RETURN IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == 'A')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"WAITING MESSAGE IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == 'B')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"DESTINATION ERROR1 IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == 'C')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"MESSAGE LENGTH OVER IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == 'D')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"MESSAGE ERROR WITH TERM IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == 'E')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"OTHER CANCEL AT READ IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == 'F')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"DESTINATION ERROR2 IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == 'G')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"MESSAGE OVER IN PS FILE");
			} else if((pscaw.pscacba1.pcbainfs[0] == '9') &&
			(pscaw.pscacba1.pcbainfs[1] == 'H')) {
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"MESSAGE AREA LACK IN PS FILE");
			} else {
				// Any pair not listed overwrites fm1insch with '0903' and also calls JMP5IOER
				// here.
				this.fm1insch = "0903";
				FileCommon.IOerror(zaili.ILIRCBA,
									this,
									"PS FILE ERROR");
				FileCommon.JMP5IOER(zaili,
									(int)LCLDB.LCPISTA,
									this);
			}

			// Every branch ends here with LCPCERR.
			return (int)LCLDB.LCPCERR;
		}

		/// <summary>
		/// Turns the driver's internal error number pscaercd into error text; 0 means no error and
		/// returns LCPCOK.
		/// </summary>
		private int yioerror(	ILI zaili) {
			var		pscaw =	((FWAps)(this.fm1fwa)).fwppsca;

			if(pscaw.pscaercd != 0) {
				switch (pscaw.pscaercd) {
				case PSCA.ERR_NODD:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"NO DD STATEMENT");
					break;
				case PSCA.ERR_STORTN:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"NOSTORAGE FOR MEMORY SPACE");
					break;
				case PSCA.ERR_OPLNG:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"OPEN/CLOSE ERROR LOAD");
					break;
				case PSCA.ERR_IOLNG:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"I/O ERROR LOAD");
					break;
				case PSCA.ERR_CALL:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"SPECIFIED FUNCTION IS NOT SUPPORT");
					break;
				case PSCA.ERR_LOCKER:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"THREAD_SYNC ABANDONED OPEN/CLOSE");
					break;
				case PSCA.ERR_LOCKTM:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"THREAD_SYNC TIMEOUT OPEN/CLOSE");
					break;
				case PSCA.ERR_LOCK:
				case PSCA.ERR_LOCKOWN:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"THREAD_SYNC ERROR OPEN/CLOSE");
					break;
				case ERR_PSFILE.E_FMTL:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"INVALID FORMAT");
					break;
				case ERR_PSFILE.E_GRPL:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"INVALID GROUP");
					break;
				case ERR_PSFILE.E_BUFFL:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"EPA ORDER LENGTH IS GREATER THAN RECORD LEN");
					break;
				case LCLMain.LCPCONVE:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"CONVERT I-O ERROR");
					break;
				case PSCA.LCPFLGE:
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"INVALID CHAR-SET");
					break;
				case ERR_PSFILE.E_DST:
					// Some codes also set fm1insch: it is cleared for a destination error, or
					// named after the refused item for mode, time and class.
					this.fm1insch = null;
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"DESTINATION UNSUPPORT");
					break;
				case ERR_PSFILE.E_PMOD:
					this.fm1insch = "PROCESSING MODE";
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"INVALID FUNCTION IN PS FILE");
					break;
				case ERR_PSFILE.E_PTIM:
					this.fm1insch = "PROCESSING TIME";
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"INVALID FUNCTION IN PS FILE");
					break;
				case ERR_PSFILE.E_MCLS:
					this.fm1insch = "MESSAGE CLASS";
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"INVALID FUNCTION IN PS FILE");
					break;
				default:
					// An unknown code is kept as four digits, so 42 becomes '0042', and is also
					// passed to JMP5IOER.
					this.fm1insch = (pscaw.pscaercd).ToString( "d4" );
					FileCommon.IOerror(zaili.ILIRCBA,
										this,
										"INTERNAL ERROR IN PS FILE");
					FileCommon.JMP5IOER(zaili,
										(int)LCLDB.LCPISTA,
										this);
					break;
				}
				return (int)LCLDB.LCPCERR;
			}
			return (int)LCLDB.LCPCOK;
		}
	}
}
