using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;
using System.Runtime.InteropServices;



namespace Pelvitia.COBOL.Runtime.IO.RecordFile
{


	/// <summary>
	/// Line sequential file driver
	/// </summary>
	public class LineSequentialFile : FMB1cm
	{
		/* Attribution information */
		public int fs1pgbdy, fs1fotps, fs1topmg, fs1botmg;
		public ulong fs1lngct;

		/* Write control information */
		public PrtItemInformation[]? fs1itmlref;
		public int fs1itmlofs;
		public int fs1itmnm;
		public byte fs1recif;
		internal byte fs1libif;

		public int fs1froml, fs1fromofs;

		/* Character size */
		public const byte CS2JAPAN = 0x80;

		/* Kind of FORMS file */
		internal const byte FC2WRADV = 0x02;
		internal const byte FC2LINAG = 0x01;

		/* Printing unit */
		public const byte CS1RECCT = 0xC0;

		internal const byte CS1FUNCN = 0x80;
		internal const byte CS1PRTMN = 0x40;
		public const byte CS1RECPP = 0x20;
		public const byte CS1RECPD = 0x08;

		/* Character width setting */
		internal const byte CS1PGDIW = 0x00;
		internal const byte CS1PTXTW = 0x80;

		/* Control information */
		public const byte CS2CTPRT = 0x80;
		public const byte CS2CTFNC = 0x40;
		public const byte CS2PP = 0x20;

		/* LIBREF constants */
		private const int LCTRUE = 0;
		private const int LCFALSE = -1;

		private const byte OFF = 0;                //For I - ADVANCING
		private const byte ON = 1;                 //For I - ADVANCING

		private const byte ZCADVDOW = 7;           //STRVP->RXRADVCD
		private const byte ZCADVUP = 48;

		public LineSequentialFile(byte[] fmb2, int fmb2offset, int code)
			: base(fmb2, fmb2offset, code)
		{
		}

		public byte fs2raflg => fm1fmb2ref[fm1fmb2ofs + fm2fm2xd];

		/* Process OPEN statement */
		public override int JMP5OPEN(ILI zaili)
		{
			byte fsxopen;

			fsxopen = fs1libif;

			fm1coflg = 0;
			FileCommon.JMP5FSID(zaili, this);

			/* Process pre-OPEN resident FMB */
			yobefmb(zaili);

			/* Get FWA */
			if ((fm1sttu2 & 0x04) == 0)
			{
				/* Process pre-OPEN resident FWA */
				yobefwa(zaili);
			}
			// Every later OPEN step is skipped once a pre-OPEN check has set bit 0x04 in fm1sttu2,
			// so the order here is what keeps a rejected OPEN from reaching IOopen.
			if ((fm1sttu2 & 0x04) == 0)
			{
				/* Manage parameter-blocks CALL: IOGENACBX */
				/* ESM$BLKIXD + ESMBLKMX */
				yobeblkx(zaili);
			}

			/* Issue OPEN request to exsam-MF */
			int fsocrtn = 0;
			if ((fm1sttu2 & 0x04) == 0)
			{
				/* CALL: IOOPEN */
				fsocrtn = RecordFileCommon.IOopen(zaili.ILIRCBA, this);
			}

			/* Obtain updated content of ACB-fields used by IOOPEN */
			/* CALL: IOSHOWACBX */
			if ((fm1sttu2 & 0x04) == 0)
			{
				yobsechk(zaili, fsocrtn);
			}

			/* Process post-OPEN FMB */
			int fsocsttu;
			// Bit 0x40 in fm1sttu2 selects the error exit; IOerror is relied on to set it, since
			// no shown code sets it directly.
			if ((fm1sttu2 & 0x40) == 0)
			{
				fsocsttu = yoaffmb(zaili);
			}
			else
			{
				/* Process post-OPEN flow if error */
				fsocsttu = yoaferr(zaili);
			}
			return (fsocsttu);
		}

		/* Process pre-OPEN resident FMB */
		private int yobefmb(ILI zaili)
		{
			/* Initialization status flags in FMB */
			fm1sttu1 = 0;
			fm1sttu2 = 0;
			fm1intfs = 0;
			fm1insch = null;
			fm1excep = null;

			/* Check if BLOCKED OPEN */
			if ((fm1opnst & (0x08)) != 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "BLOCKED OPEN");
				return (-1);
			}

			/* Check if DUPLICATE OPEN */
			if ((fm1opnst & (0x80)) != 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "DUPLICATE OPEN");
				// The mode requested by this OPEN is kept in fm1omod2 and fm1omode is put back to
				// the mode of the OPEN already in force, so the open file keeps behaving as
				// before.
				fm1omod2 = fm1omode;
				fm1omode = fm1fwa.fwaopnmd;
				return (-1);
			}

			/* Check if LOCKED OPEN */
			if ((fm1opnst & (0x40)) != 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "LOCKED OPEN");
				return (-1);
			}

			/* Check invalid OPEN MODE */
			if (fm1omode == 2)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "PTXT OPEN MODE IS INVALID");
				return (-1);
			}

			return (0);

		}

		/* Process pre-OPEN resident FWA */
		private int yobefwa(ILI zaili)
		{
			int fsxfwa = FileCommon.IOcmfwa(zaili, this, 0x4);
			if (fsxfwa < 0)
			{
				if ((fm1sttu2 & 0x40) == 0)
				{
					/* Process normal mode */
					FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR FWA");
					return (-1);
				}
				else
				{
					/* Process THREAD_SYNC mode */
					switch (fsxfwa)
					{
						case (-2):
							FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ERROR OPEN/CLOSE");
							return (-1);

						case (-1):
							// Both THREAD_SYNC failures leave the FMB unusable by returning -1
							// before the 0x08 "FWA being processed" bit is set below, so a retry
							// does not see a BLOCKED OPEN.
							FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC TIMEOUT OPEN/CLOSE");
							return (-1);
					}
				}
			}
			// Mark the FMB as busy for the rest of OPEN; yoaffmb clears this bit on success, and
			// any other I/O request issued meanwhile is rejected as BLOCKED or UNUSABLE.
			fm1opnst |= 0x08;

			return (0);
		}

		/* Manage parameter-blocks ESM$BLKIXD + ESMBLKMX */
		private int yobeblkx(ILI zaili)
		{
			uint fsoakey, fsoaopt, fsobkey, fsoboptn;

			switch (fm1omode)
			{
				case 1:
					fsoakey = (uint)0x52040004;
					fsoaopt = (uint)0;
					fsobkey = (uint)0x5090D000;
					fsoboptn = (uint)0;
					break;

				case 2:
					fsoakey = (uint)0;
					fsoaopt = (uint)0;
					fsobkey = (uint)0;
					fsoboptn = (uint)0;
					break;

				case 3:
					fsoakey = (uint)0x51040008;
					fsoaopt = (uint)0;
					fsobkey = (uint)0x5080D000;
					fsoboptn = (uint)0;
					break;

				case 4:
					fsoakey = (uint)0x51040004;
					fsoaopt = (uint)0x04000000;
					fsobkey = (uint)0x5080D000;
					fsoboptn = 0;
					break;

				default:
					fsoakey = 0;
					fsoaopt = 0;
					fsobkey = 0;
					fsoboptn = 0;
					break;
			}

			// These option bits are ORed in for every open mode after the per-mode values are set,
			// so they must stay after the switch or mode 4's preset option would be lost.
			fsoaopt |= 0x00000800;

			/* Specify keyword of READ */
			fsoaopt |= 0x00800000;

			/* Specify keyword of OPEN INPUT/OPEN I-O */
			if ((fm1omode == 3) || (((fm2flag2 & (0x80)) != 0) && (fm1omode == 4)))
			{
				fsoaopt |= 0x08000000;
			}

			if ((fm2lkmod) == 1)
			{
				/* Specify RECORD-LOCK */
				fsoaopt |= 0x40000000;
			}
			else
			{
				if ((fm2lkmod) == 2)
				{
					/* Specify RECORD-LOCK ALLOWING SIMUL READING */
					fsoaopt |= 0x20000000;
				}
			}

			/* Specify NO-COMMITMENT OF LOCK */
			if ((fm1stprm[1] & (0x04)) != 0)
			{
				fsoaopt |= 0x00008000;
			}

			{
				/* Manage ACB */
				int fsoacrtn = RecordFileCommon.IOgenacbx(zaili.ILIRCBA, this, fsoakey, fsoaopt, 0);
				if (fsoacrtn < 0)
				{
					FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR PARAMETER AREA");
					return (-1);
				}

				// 32533 is a positive code, so it must be tested separately from the negative
				// out-of-storage result above.
				if (fsoacrtn == 32533)
				{
					FileCommon.IOerror(zaili.ILIRCBA, this, "SPECIFIED FUNCTION IS NOT SUPPORT");
					return (-1);
				}
			}

			{
				/* Manage RPLX */
				int fsorcrtn = RecordFileCommon.IOgenrplx(zaili.ILIRCBA, this, fsobkey, fsoboptn, 0);
				if (fsorcrtn < 0)
				{
					FileCommon.IOerror(zaili.ILIRCBA, this, "NOSTORAGE FOR PARAMETER AREA");
					return (-1);
				}
			}

			return (0);

		}

		/* Obtain updated content of ACB-fields used by IOOPEN */
		private int yobsechk(ILI zaili, int zaocrtn)
		{
			string fsorickw;
            int fsoblday;

			if (zaocrtn != 0)
			{
				int fsorskrn = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR", 0);
				switch (fsorskrn)
				{
					case 0:
						break;

					case (32515):
						FileCommon.IOerror(zaili.ILIRCBA, this, "UNMATCH FILE ACCESS METHOD");
						break;

					case (32516):
						// For mode 1 with the 0x80 flag, a missing file is not fatal to later
						// statements: status bit 0x0800 makes READ take the AT END path in
						// yrdinunc and makes CLOSE report an unopened file.
						if ((fm1omode == 1) && ((fm2flag2 & (0x80)) != 0))
						{
							FileCommon.IOerror(zaili.ILIRCBA, this, "UNCREATED FILE INPUT OPEN");
							((FWAls)fm1fwa).fwxsttus |= (0x0800);
						}
						else
						{
							FileCommon.IOerror(zaili.ILIRCBA, this, "FILE NOT EXISTED");
						}
						break;

					case (32517):
						FileCommon.IOerror(zaili.ILIRCBA, this, "NO DD STATEMENT");
						break;

					case (32521):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID RECORD MODE");
						break;

					case (32520):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID LRECL");
						break;

					case (32546):
						FileCommon.IOerror(zaili.ILIRCBA, this, "PERMANENT ERROR AT OPEN/CLOSE");
						break;

					case (32533):
						FileCommon.IOerror(zaili.ILIRCBA, this, "SPECIFIED FUNCTION IS NOT SUPPORT");
						break;

					case (32534):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID BLOCK LENGTH");
						break;

					case (32535):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID CODESET");
						break;

					case (32536):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID COLLATING SEQUENTIAL");
						break;

					case (32537):
						FileCommon.IOerror(zaili.ILIRCBA, this, "FILE IS LOCKED BY ANOTHER USER");
						break;

					case (32544):
						FileCommon.IOerror(zaili.ILIRCBA, this, "NO SPACE FOR OPEN FILE");
						break;

					case (32549):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID DELIMITER");
						break;

					case (32547):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN/CLOSE FOR READ ONLY FILE");
						break;

					case (32548):
						FileCommon.IOerror(zaili.ILIRCBA, this, "LOCK TABLE IS FULL");
						break;

					case (32551):
						FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ABANDONED OPEN/CLOSE");
						// The THREAD_SYNC open failures set bit 0x08 of fm1sttu2, which yoaferr
						// uses to decide that the FWA has to be released.
						fm1sttu2 = (fm1sttu2 | 8);
						break;

					case (32552):
						FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC TIMEOUT OPEN/CLOSE");
						fm1sttu2 = (fm1sttu2 | 8);
						break;

					case (32553):
						FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ERROR OPEN/CLOSE");
						fm1sttu2 = (fm1sttu2 | 8);
						break;

					default:
						FileCommon.IOerror(zaili.ILIRCBA, this, "UNKNOWN OPEN ERROR");
						break;

				}
			}

			if ((fm1sttu2 & 0x04) == 0x00)
			{
				/* Check empty file case */
                fsoblday = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, /* LRECL */ "LRECL", 0);
				// A dataset whose LRECL is below the program's maximum record length is refused,
				// because records up to fm2maxrl bytes are copied to and from the buffer without
				// further checks.
				if (fsoblday < fm2maxrl)
				{
					FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID LRECL");
					return (-1);
				}
				else
				{
					fsorickw = /* TEXT */ "TEXT";
					int fsorntcd = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, fsorickw, 0);
					if (fsorntcd != 0)
					{
						FileCommon.IOerror(zaili.ILIRCBA, this, "DATASET IS NOT TEXT");
						return (-1);
					}
					else
					{
						if (((fm2flag2 & (0x80)) != 0) && (fm1omode == 4))
						{
							fsorickw = /* CREATE */ "CREATE";
							int zaocrea = RecordFileCommon.IOtestcb(zaili.ILIRCBA, this, fsorickw, 0);
							// A zero result means the optional file was created by this OPEN; this
							// is reported through IOerror as a condition and does not make the
							// method return -1.
							if (zaocrea == 0)
							{
								FileCommon.IOerror(zaili.ILIRCBA, this, "CREATED OPTIONAL FILE");
							}
						}
					}
				}
			}

			return (0);

		}

		/* Process post-OPEN FMB */
		private int yoaffmb(ILI zaili)
		{
			/* Process REMOVE */
			if (COBOLEnvironment.JMP1GENV(zaili.ILILIAA.LIAPCBA, /* @CBR_TRAILING_BLANK_RECORD */ "@CBR_TRAILING_BLANK_RECORD", 0) == /* REMOVE */"REMOVE")
			{
				((FWAls)fm1fwa).fwslsinf = (byte)(((FWAls)fm1fwa).fwslsinf | 0x80);
			}

			// A status raised during a successful OPEN is passed to JMP5IOER; a nonzero result
			// means no handler took it, and the run ends with abend code 551.
			if (fm1intfs != 0)
			{
				if (FileCommon.JMP5IOER(zaili, 0x100, this) != 0)
				{
					Abend.JMP1ABND(zaili.ILIRCBA, 551, null);
				}
			}

			/* Set status for open user operation */
			((FWAls)fm1fwa).fwxsttus |= (0x8000);	/* exsam-MF open success */
			fm1opnst |= (0x80);       /* open completed */
			fm1fwa.fwacmdnm = 'O';       /* operation is open request */

			/* Exit */
			fm1opnst &= unchecked((byte)~0x08);
			return (0);
		}

		private int yoaferr(ILI zaili)
		{
			// On the error path, a zero result from JMP5IOER means no handler took the error, and
			// the run ends with abend code 551.
			if (FileCommon.JMP5IOER(zaili, 0x100, this) == 0)
			{
				Abend.JMP1ABND(zaili.ILIRCBA, 551, null);
			}

			{
				byte fsolkst = 0;
				// Bit 0x20 of fm1sttu2 marks that the dataset was actually opened, so it is closed
				// again here before the FWA is given back.
				if ((fm1sttu2 & 0x20) != 0)
				{
					int fsoorctn = RecordFileCommon.IOclose(zaili.ILIRCBA, this);
					if (fsoorctn != 0)
					{
						int _ = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR", 0);
						FileCommon.IOerror(zaili.ILIRCBA, this, "UNKNOWN CLOSE ERROR");
						fsolkst = 1;
					}
				}

				/* Release FWA */
				if ((fm1sttu2 & 0x08) == 0x08)
				{
					{
						int _ = FileCommon.IOcmfwa(zaili, this, 0x8);
						// After the FWA is released it is set to null, and CLOSE and UNLOCK read a
						// null FWA as DUPLICATE CLOSE or NOT-OPENED.
						fm1fwa = null!;
						fm1opnst &= unchecked((byte)~0x08); /* Delete "now processing status of FWA" */
					}
				}

				if (fsolkst == 1)
				{
                    FileCommon.JMP5IOER(zaili, (0x100), this);
                }

				return (-1);
			}
		}

		/* CLOSE Statement process */
		public override int JMP5CLOS(ILI zaili)
		{
			byte fsxclos;
			int fsxclctn;
			int fsycinrn;

			fsxclos = fs1libif;

			/* Process pre-CLOSE resident FMB */
			ycbefmb(zaili);

			/* Issue CLOSE request to exsam-MF */
			fsxclctn = 0;
			if ((fm1sttu2 & 0x04) == 0x00)
			{
				/* CALL: IOCLOSE */
				fsxclctn = RecordFileCommon.IOclose(zaili.ILIRCBA, this);
			}

			/* Obtain updated contents of ACB fields used by IOCLOSE */
			/* CALL: IOSHOWACBX */
			if ((fm1sttu2 & 0x04) == 0x00)
			{
				ycbsechk(zaili, fsxclctn);
			}

			/* Process post-CLOSE FMB */
			if ((fm1sttu2 & 0x40) == 0)
			{
				fsycinrn = ycaffmb(zaili);
			}
			else
			{
				/* Process post-CLOSE flow if error */
				fsycinrn = ycaferr(zaili);
			}
			return (fsycinrn);
		}

		/* Process pre-CLOSE resident FMB */
		private int ycbefmb(ILI zaili)
		{
			/* Initialization status flags in FMB */
			fm1sttu1 = 0;
			fm1sttu2 = 0;
			fm1intfs = 0;
			fm1insch = null;
			fm1excep = null;

			/* Check if BLOCKED CLOSE */
			if ((fm1opnst & (0x08)) == 0x08)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "BLOCKED CLOSE");
				return (-1);
			}

			/* Check if DUPLICATE CLOSE */
			if (fm1fwa == null)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "DUPLICATE CLOSE");
				return (-1);
			}

			/* Check if NOT OPENED CLOSE */
			if ((((FWAls)fm1fwa).fwxsttus & (0x0800)) != 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "UNOPENED CLOSE PROCESS");
				return (-1);
			}
			fm1opnst |= (0x08);

			return (0);

		}

		/* Obtain updated contents of ACB fields used by IOCLOSE */
		private int ycbsechk(ILI zaili, int zaocrtn)
		{
			if (zaocrtn != 0)
			{
				int fsorskrn = RecordFileCommon.IOshowacbx(zaili.ILIRCBA, this, "ERROR", 0);
				switch (fsorskrn)
				{
					case 0:
						break;

					case (32545):
						FileCommon.IOerror(zaili.ILIRCBA, this, "NO SPACE AT CLOSE");
						return (-1);

					case (32551):
						FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ABANDONED OPEN/CLOSE");
						return (-1);

					case (32552):
						FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC TIMEOUT OPEN/CLOSE");
						return (-1);

					case (32553):
						FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ERROR OPEN/CLOSE");
						return (-1);

					case (32546):
						FileCommon.IOerror(zaili.ILIRCBA, this, "PERMANENT ERROR AT OPEN/CLOSE");
						return (-1);

					default:
						FileCommon.IOerror(zaili.ILIRCBA, this, "UNKNOWN CLOSE ERROR");
						return (-1);

				}
			}
			return (0);
		}

		/* Process post-CLOSE FMB */
		private int ycaffmb(ILI zaili)
		{
			if (fm1intfs != 0)
			{
				if (FileCommon.JMP5IOER(zaili, 0x100, this) != 0)
				{
					Abend.JMP1ABND(zaili.ILIRCBA, 552, null);
				}
			}

			/* Check if delete at CLOSE */
			if ((fm1stprm[0x01] & (0x08)) != 0)
			{
				/* Set delete mode in status to delete at CLOSE */
				fm1opnst |= (0x40);
			}

			/* Operation is close request */
			fm1fwa.fwacmdnm = 'C';

			/* Prohibits other usage of this FMB */
			fm1opnst |= (0x08);

			/* Release FWA */
			FileCommon.IOcmfwa(zaili, this, 0x8);
			fm1fwa = null!;
			fm1opnst &= unchecked((byte)~0x08); /* Delete "now processing status of FWA" */

			/* Set OPEN status flag to "closed" */
			fm1opnst &= unchecked((byte)~0x80);

			/* Set OPEN mode to none */
			fm1omode = 0;
			
			/* Exit */
			return (0);
		}

		private int ycaferr(ILI zaili)
		{
			/* Take care of when there is no FWA */
			if (fm1fwa != null)
			{
				fm1opnst |= (0x08);
				FileCommon.IOcmfwa(zaili, this, 0x8);
				fm1fwa = null!;
			}
			else
			{
				/* In abortable error status, return if not an OPEN */
				if ((zaili.ILIRCBA.RCBWPCBA.PCBBCFDC) && (fm1insch == /* NOT-OPENED */"NOT-OPENED"))
				{
					return (0);
				}
			}

			if (FileCommon.JMP5IOER(zaili, 0x100, this) == 0)
			{
				Abend.JMP1ABND(zaili.ILIRCBA, 552, null);
			}
			return (-1);
		}

		/* JMP5CLSI */
		public override int JMP5CLSI(ILI zaili)
		{

			int fsycrtrn = 0;
			// The implicit close runs only when an FWA exists and no request holds the FMB, so a
			// file already closed or still busy is skipped and 0 is returned.
			if ((fm1fwa != null) && ((fm1opnst & 8) == 0))
			{
				fsycrtrn = JMP5CLOS(zaili);
			}

			return (fsycrtrn);
		}

		public override int JMP5ULCK(ILI zaili)
		{

			/* Process pre-UNLOCK resident FMB process */
			int fsuloksu = yubefmb(zaili);

			/* CALL: IOUNLOCK */
			if ((fm1sttu2 & 0x04) == 0x00)
			{
				RecordFileCommon.IOunlock(zaili.ILIRCBA, this);
			}

			/* Process post-UNLOCK FMB */
			if ((fm1sttu2 & 0x40) != 0)
			{
				/* Process post-UNLOCK FMB with error */
				FileCommon.JMP5IOER(zaili, 0x100, this);
				fsuloksu = /* ERROR */-1;
			}

			return (fsuloksu);
		}

		private int yubefmb(ILI zaili)
		{

			/* Initialization status flags in FMB */
			fm1sttu1 = 0;
			fm1sttu2 = 0;
			fm1intfs = 0;
			fm1insch = null;
			fm1excep = null;

			/* Check if BLOCKED UNLOCK */
			if ((byte)(fm1opnst & (0x08)) != 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "BLOCKED UNLOCK");
				return (-1);
			}

			/* Check if NOT OPENED UNLOCK */
			if (fm1fwa == null)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, /* NOT-OPENED */ "NOT-OPENED");
				return (-1);
			}

			// An optional file that was found missing at OPEN has an FWA but no dataset, so UNLOCK
			// is refused as FILE NOT EXISTED.
			if ((((FWAls)fm1fwa).fwxsttus & (0x0800)) != 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, /* no such file */ "FILE NOT EXISTED");
				return (-1);
			}

			return (0);
		}

		private int yrbelerr(ILI zaili)
		{

			/* Return if usage error with abortable error status */
			if ((fm1opnst & (0x08)) != 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
				return (-1);
			}

			if ((byte)(fm1opnst & (0x80)) == 0x80)
			{
				/* Return if not OPEN INPUT */
				if (fm1omode != 1)
				{
					FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR READ/START");
					fm1insch = "OPEN-MODE ";
					return (-1);
				}
			}
			else
			{
				/* Return if not OPEN */
				FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR READ/START");
				fm1insch = "NOT-OPENED";
				return (-1);
			}
			return (0);
		}

		private int yrdinsq(ILI zaili)
		{

			/* Return if AT END is reached */
			if ((fm1fwa.fwasttus & 0x20) != 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AFTER AT END");
				FileCommon.JMP5IOER(zaili, 0x100, this);
				return (-1);
			}

			/* Return if status flag of no specify CRP for READ previous */
			if ((((FWAls)fm1fwa).fwxsttus & (0x8000)) == 0x00)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AT UNDEFINED CRP");
				FileCommon.JMP5IOER(zaili, 0x100, this);
				return (-1);
			}
			else
			{
				/* Turn off the READ previous need flag */
				((FWAls)fm1fwa).fwxsttus = (ushort)(((FWAls)fm1fwa).fwxsttus & unchecked((ushort)~(0x8000)));
			}

			/* Decide ACB key, ACB options */
			uint fsyrkeyu, fsyaoptn;
			if (fm1omode == 1)
			{
				fsyrkeyu = (uint)0x50955000;
				fsyaoptn = (uint)0x00;
			}
			else
			{
				fsyrkeyu = (uint)0x50555000;
				fsyaoptn = (uint)0x00;
			}

			/* Specify NO LOCK */
			if ((byte)(fm1stprm[0x01] & 0x06) == 0x06)
			{
				fsyaoptn |= 0x00080000;
			}
			else if ((byte)(fm1stprm[0x01] & 0x04) == 0x04)
			{
				fsyaoptn |= 0x00040000;
			}

			/* Issue READ to RMF */
			int fsytrccd = RecordFileCommon.IOget(zaili.ILIRCBA, fm1fwa, fsyrkeyu, fsyaoptn, 0);
			if (fsytrccd != 0)
			{
				/* When READ NG, error process process */
				yioerr(zaili, fsytrccd);
				return (-1);
			}

			/* Obtain record length from RPL */
			fm1crecl = RecordFileCommon.IOshowrplx(zaili.ILIRCBA, this, "RECLEN", 0);

			// When fm1coflg is 8 the data is not copied, and only the length and the blank filling
			// are applied to the record area.
			if (fm1coflg != 8)
			{
				/* Move read data to EXFD-recordarea */
				Marshal.Copy(fm1fwa.fwarplx[0].rxcrecad, fm1record.Block, fm1record.Offset, fm1crecl);
			}

			/* Blank complement process if post-read record is shorter than EXLD logical record length */
			int fsytblen;
			int fsyldrl = fm2maxrl;
			if (fsyldrl > fm1crecl)
			{
				// For code 0 or 1 with bit 0x80 of fs2raflg set, the record is filled with the
				// two-byte blank in pairs. Example: fm2maxrl 10 and a read length of 7 give a pair
				// at offsets 7–8 and a single-byte blank at offset 9, so nothing is written beyond
				// the record when the gap is odd.
				if (((zaili.ILILIAA.LIACODE) == 0 || (zaili.ILILIAA.LIACODE) == 1) && (fs2raflg & 0x80) == 0x80)
				{
					fsytblen = 0;
					do
					{
						if (fsytblen + 1 == (fsyldrl - fm1crecl))
						{
							fm1record.Block[fm1record.Offset + fm1crecl + fsytblen] = zaili.ILILIAA.LIABLKX[0];
							break;
						}
						fm1record.Block[fm1record.Offset + fm1crecl + fsytblen + 0] = zaili.ILILIAA.LIABLKN[0];
						fm1record.Block[fm1record.Offset + fm1crecl + fsytblen + 1] = zaili.ILILIAA.LIABLKN[1];
						fsytblen += 2;
					} while (fsytblen < (fsyldrl - fm1crecl));
				}
				else
				{
					/* Set blank to post-READ data */
					ByteBlock.Set(fm1record.Block, fm1record.Offset + fm1crecl, zaili.ILILIAA.LIABLKX[0], (fsyldrl - fm1crecl));
				}
			}

			/* Set status for normal READ */
			((FWAls)fm1fwa).fwxsttus |= (0x8000);

			/* Operation is READ SEQUENTIAL */
			fm1fwa.fwacmdnm = 'R';

			/* Exit */
			return (0);
		}

		private int yrdinunc(ILI zaili)
		{

			/* Return if AT END is reached */
			if ((byte)(fm1fwa.fwasttus & 0x20) != 0x00)
			{
				/* Report fatal error */
				FileCommon.IOerror(zaili.ILIRCBA, this, /* AFTER CONDITION */"S-READ AFTER AT END");
				FileCommon.JMP5IOER(zaili, /* FATAL ERROR */(0x100), this);
				return (-1);
			}

			/* AT END condition */
			fm1fwa.fwasttus |= 0x20;

			/* Report fatal error */
			FileCommon.IOerror(zaili.ILIRCBA, this, /* AFTER CONDITION */"S-READ AT UNOPENED FILE");
			FileCommon.JMP5IOER(zaili, /* FATAL ERROR */(0x100), this);
			return (-1);
		}
		
		/* READ statement process */
		public override int JMP5READ(ILI zaili)
		{
			int fsyltrrn;

			/* Initialization status flags in FMB */
			fm1sttu1 = 0;
			fm1sttu2 = 0;
			fm1intfs = 0;
			fm1insch = null;
			fm1excep = null;

			/* Return if usable */
			if (yrbelerr(zaili) != 0)
			{
				FileCommon.JMP5IOER(zaili, 0x100, this);
				return (-1);
			}

			/* Save current operation */
			((FWAls)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;

			/* Operation is READ SEQUENTIAL */
			fm1fwa.fwacmdnm = 'E';

			/* Determine SEQUENTIAL CSA READ */
			if ((fm1fwa.fwaacbx[0].axcflag & (0x80)) == 0x80)
			{
				/* Refer to READ SEQ COMMIT object storing FWA */
				return (zaili.ILIRCBA.RCBWPCBA.PCBWFRMOBJ.yrdinsqh(zaili, this));
			}

			/* Additional READ error process */
			if ((((FWAls)fm1fwa).fwxsttus & (0x0800)) != 0)
			{
				if (fm1omode == 1)
				{
					/* INPUT OPEN of non-existent file case, execute UNDEFINED OPTIONAL FILE processing */
					return (yrdinunc(zaili));
				}
			}

			fsyltrrn = yrdinsq(zaili);

			/* Exit */
			return (fsyltrrn);
		}

		/* WRITE statement process */
		public override int JMP5WRIT(ILI zaili)
		{
			/* Initialization status flags in FMB */
			fm1sttu1 = 0;
			fm1sttu2 = 0;
			fm1intfs = 0;
			fm1insch = null;
			fm1excep = null;

			/* Return if usable */
			if (ywbelerr(zaili) != 0)
			{
				FileCommon.JMP5IOER(zaili, 0x100, this);
				return (-1);
			}

			/* Save current operation */
			((FWAls)fm1fwa).fwxcmdnm = fm1fwa.fwacmdnm;

			fm1fwa.fwacmdnm = 'E';

			/* Determine SEQUENTIAL CSA WRITE */
			if ((fm1fwa.fwaacbx[0].axcflag & (0x80)) == 0x80)
			{
				return (zaili.ILIRCBA.RCBWPCBA.PCBWFRMOBJ.ywrotsqh(zaili, this));
			}

			/* Exit */
			return (ywrotsq(zaili));
		}

		private int ywbelerr(ILI zaili)
		{

			/* Return if usage error with abortable error status */
			if ((fm1opnst & 0x08) != 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "INPUT/OUTPUT ERROR FOR UNUSABLE FILE");
				return (-1);
			}

			if ((fm1opnst & 0x80) == 0x80)
			{
				/* Return if OPEN INPUT */
				if (fm1omode == 1)
				{
					FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR WRITE");
					fm1insch = "OPEN-MODE ";
					return (-1);
				}

			}
			else
			{
				/* Return if not OPEN */
				FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID OPEN MODE FOR WRITE");
				fm1insch = "NOT-OPENED";
				return (-1);
			}

			return (0);

		}

		private int ywrotsq(ILI zaili)
		{

			/* Return if write space exhausted */
			if ((fm1fwa.fwasttus & 0x0040) != 0x0000)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "S-WRITE AFTER NO SPACE");
				FileCommon.JMP5IOER(zaili, 0x100, this);
				return (-1);
			}

			/* Check write data length check flag */
			if ((fm2flag2 & 0x08) != 0)
			{
				// Only when bit 0x08 of fm2flag2 is set is an overlong record rejected; without it
				// a length above fm2maxrl goes on to the copy below.
				if (fm1crecl > fm2maxrl)
				{
					FileCommon.IOerror(zaili.ILIRCBA, this, "EXCEED PUT RECORD LENGTH");
					FileCommon.JMP5IOER(zaili, 0x100, this);
					return (-1);
				}
			}

			if (fm1crecl < 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID RECLEN");
				FileCommon.JMP5IOER(zaili, 0x100, this);
				return (-1);
			}

			/* Set record length value location to write data if not ruined */
			int fsywbrdl;

			// A length of zero copies nothing and writes an empty line; trailing-blank removal,
			// set from @CBR_TRAILING_BLANK_RECORD=REMOVE at OPEN, only shortens the length that is
			// written and never the record area.
			if (fm1crecl > 0)
			{
				if (fm1coflg != 8)
				{
					Marshal.Copy(fm1record.Block, fm1record.Offset, fm1fwa.fwarplx[0].rxcrecad, (int)fm1crecl);
				}

				if ((((FWAls)fm1fwa).fwslsinf & 0x80) != 0)
				{
					fsywbrdl = yremtblk(zaili);
				}
				else
				{
					fsywbrdl = (int)fm1crecl;
				}
			}
			else
			{
				/* Variable length */
				fsywbrdl = (int)fm1crecl;
			}

			/* Initialize RPLX range */
			fm1fwa.fwarplx[0].rxradvcd = 0;
			fm1fwa.fwarplx[0].rxradvno = 0;

			/* PM-Format I-ADV always use BEFORE */
			if ((fm1stprm[0x01] & 0x08) != 0) /* BEFORE PAGE */
			{
				fm1fwa.fwarplx[0].rxrmodcb |= 0x2;
				fm1fwa.fwarplx[0].rxradvcd |= 0x10;
			}
			else
			{
				fm1fwa.fwarplx[0].rxrmodcb |= 0x2;
				fm1fwa.fwarplx[0].rxradvcd |= 0;
			}

			if ((fm1stprm[0x01] & (0x30)) == 0)
			{
				fm1fwa.fwarplx[0].rxrmodcb |= 0x2;
				fm1fwa.fwarplx[0].rxradvcd |= 0;
			}
			else if ((fm1stprm[0x01] & (0x30)) == (0x30))
			{
				fm1fwa.fwarplx[0].rxrmodcb |= 0x2;
				fm1fwa.fwarplx[0].rxradvcd |= 0xC0;
			}

			/* Set I-ADV value */
			ushort fsyiadvu2 = System.BitConverter.ToUInt16(fm1stprm, 0x0002);
			if ((fm1stprm[0x01] & 0x07) == 0 || (fm1stprm[0x01] & 0x07) == 6)
			{
				/* No I-ADV */

				/* Provide 1 line space BEFORE advance for later consideration */
				if (fsyiadvu2 != 0x0000)
				{
					fm1fwa.fwarplx[0].rxradvcd |= 0;
					fm1fwa.fwarplx[0].rxradvno = fsyiadvu2;
				}
				else
				{
					fm1fwa.fwarplx[0].rxrmodcb |= 0x2;
					fm1fwa.fwarplx[0].rxradvcd = 0xF;
				}
            }
			else if ((fm1stprm[0x01] & 0x07) == 0x02 ||
					((fm1stprm[0x01] & 0x07) == 0x01 && fm1stprm[0x03] == 0x01) ||
					((fm1stprm[0x01] & 0x07) == 0x05))	/* Includes PAGE: Special case of ADVANCING FIRST */
			{
				// For OPEN OUTPUT, an AFTER advance on the first record is replaced by code 0xF,
				// so the file does not start with blank lines; bit 0x80 of fwsffodr marks that a
				// first record has already been written.
				if (fm1omode == 3 &&					/* Significant only for OPEN OUTPUT mode */
					(byte)(fm1stprm[0x01] & 0x08) == 0x00 && /* Significant if after writing */
					(byte)(((FWAls)fm1fwa).fwsffodr & 0x80) == 0x00)	/* Significant if after writing is first record */
				{
					fm1fwa.fwarplx[0].rxrmodcb |= 0x2;
					fm1fwa.fwarplx[0].rxradvcd |= 0xF;
				}
				else
				{
					fm1fwa.fwarplx[0].rxrmodcb |= 0x2;
					fm1fwa.fwarplx[0].rxradvcd |= 0x8;

					/* I-ADV value is the number of LFs when PAGE specified */
					if ((fm1stprm[0x01] & 0x07) != 0x01 && (fm1stprm[0x01] & 0x07) != 0x05)
					{
						fm1fwa.fwarplx[0].rxradvno = fsyiadvu2;
					}
					else
					{
						fm1fwa.fwarplx[0].rxradvno = 0x1;
					}
				}
			}
			else
			{
				/* PAGING: Do 1 line space only if AFTER is not specified */
				if (((fm1stprm[0x01] & 0x07) == 0x01) ||
					((fm1stprm[0x01] & 0x07) == 0x03))
				{
					fm1fwa.fwarplx[0].rxradvno = 0x1;
				}

				/* PAGING case, always PAGING even if AFTER is specified */
				if ((fm1stprm[0x01] & 0x07) == 0x07)
				{
					fm1fwa.fwarplx[0].rxrmodcb |= 0x2;
					fm1fwa.fwarplx[0].rxradvcd |= 0xF;
				}
			}

			/* Issue wrote to RMF */
			uint fsywrkyu = (uint)0x50815000;
			uint fsywaoptn = 0x00000000;
			int fsyltrccd = RecordFileCommon.IOput(zaili.ILIRCBA, fm1fwa, fsywrkyu, fsywaoptn, fsywbrdl, 0);
			if (fsyltrccd != 0)
			{
				/* When WRITE NG, error process process */
				yioerr(zaili, fsyltrccd);
				return (-1);
			}

			/* When OPEN OUTPUT, FW (first written) flag ON */
			if (fm1omode == 3)
			{
				((FWAls)fm1fwa).fwsffodr |= 0x80;
			}

			/* Operation was write sequential */
			fm1fwa.fwacmdnm = 'W';
			return (0);            /* Normal end */

		}

		/* Trailing blank record removal process */
		public int yremtblk(ILI zaili)
		{
			int fsyyndlt = (int)fm1crecl;
			// For codes 0 and 1 only one kind of blank is removed, chosen by bit 0x80 of fs2raflg.
			// Example: with a single-byte blank, "AB␠␠" of length 4 gives 2. Two-byte blanks are
			// removed only in whole pairs.
			if ((zaili.ILILIAA.LIACODE) == 0 || (zaili.ILILIAA.LIACODE) == 1)
			{
				if ((fs2raflg & 0x80) != 0x80)
				{
					/* Delete trailing single-byte blank */
					while (fsyyndlt > 0 &&
						fm1record.Block[fm1record.Offset + fsyyndlt - 0x01] == zaili.ILILIAA.LIABLKX[0x00])
					{
						fsyyndlt--;
					}
				}
				else
				{
					/* Delete trailing double-byte blank in 2-byte unit */
					while (fsyyndlt > 0 &&
						fm1record.Block[fm1record.Offset + fsyyndlt - 0x01] == zaili.ILILIAA.LIABLKN[0x01] &&
						fm1record.Block[fm1record.Offset + fsyyndlt - 0x02] == zaili.ILILIAA.LIABLKN[0x00])
					{
						fsyyndlt -= 2;
					}
				}
			}
			else
			{
				/* Delete trailing space */
				int fsyyndkm;
				// For other codes two-byte and single-byte blanks may be mixed, so the loop runs
				// until a pass removes nothing or the length reaches 0; an all-blank record gives
				// a length of 0.
				do
				{
					fsyyndkm = fsyyndlt;

					if (fsyyndlt >= 2)
					{
						if (fm1record.Block[fm1record.Offset + fsyyndlt - 0x01] == zaili.ILILIAA.LIABLKN[0x01])
						{
							if (fm1record.Block[fm1record.Offset + fsyyndlt - 0x02] == zaili.ILILIAA.LIABLKN[0x00])
							{
								fsyyndlt -= 2;
							}
						}
					}

					if (fsyyndlt > 0 && fm1record.Block[fm1record.Offset + fsyyndlt - 0x01] == zaili.ILILIAA.LIABLKX[0x00])
					{
						fsyyndlt--;
					}
				} while (fsyyndlt > 0 && fsyyndlt != fsyyndkm);
			}

			return (fsyyndlt);

		}

		/* I/O error process */
		public int yioerr(ILI zaili, int zartnval)
		{
			// Negative results are physical errors. Positive codes map to file-status conditions,
			// and every one of them, AT END included, is passed to JMP5IOER and makes the method
			// return -1.
			if (zartnval < 0)
			{
				FileCommon.IOerror(zaili.ILIRCBA, this, "PHYSICAL I/O ERROR AT TEXT FILE");
				FileCommon.JMP5IOER(zaili, /* FATAL ERROR */(0x100), this);
				return (-1);
			}
			else
			{

				switch (zartnval)
				{
					case (32513):
						FileCommon.IOerror(zaili.ILIRCBA, this, "AT END CONDITION");
						fm1fwa.fwasttus |= 0x20;
						break;

					case (32517):
						FileCommon.IOerror(zaili.ILIRCBA, this, "EXCLUSIVE ERROR I/O");
						break;

					case (32518):
						FileCommon.IOerror(zaili.ILIRCBA, this, "NO SPACE");
						// Bit 0x40 makes every later WRITE fail at once in ywrotsq, without
						// calling IOput.
						fm1fwa.fwasttus |= 0x40;
						break;

					case (32520):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID RECLEN");
						break;

					case (32533):
						FileCommon.IOerror(zaili.ILIRCBA, this, "PERMANENT ERROR AT I-O");
						break;

					case (32529):
						FileCommon.IOerror(zaili.ILIRCBA, this, "S-READ AT UNDEFINED CRP");
						break;

					case (32532):
						FileCommon.IOerror(zaili.ILIRCBA, this, "RECORD IS LOCKED BY ANOTHER USER");
						((FWAls)fm1fwa).fwxsttus |= (0x8000);
						break;

					case (32530):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID CHARACTER IN LINE SEQUENTIAL FILE");
						break;

					case (32531):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID CHAR TRANSLATE FROM NATIVE TO CODESET");
						break;

					case (32534):
						FileCommon.IOerror(zaili.ILIRCBA, this, "INVALID STATEMENT FOR READ ONLY FILE");
						break;

					case (32537):
						FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ABANDONED I-O");
						break;

					case (32544):
						FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC TIMEOUT I-O");
						break;

					case (32545):
						FileCommon.IOerror(zaili.ILIRCBA, this, "THREAD_SYNC ERROR I-O");
						break;

					default:
						FileCommon.IOerror(zaili.ILIRCBA, this, "UNKNOWN I/O ERROR");
						break;

				}

                FileCommon.JMP5IOER(zaili, (0x100), this);
				return (-1);

			}

		}

	}

}
