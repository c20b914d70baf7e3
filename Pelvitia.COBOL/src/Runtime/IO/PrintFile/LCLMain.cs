using System;
using System.Reflection;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.IO.PrintFile {
	/// <summary>
	/// Front end of the form and presentation print driver. The driver, MiddleMeFt of IO.MeFtPrint
	/// (an IComMeFtPrintDriver), is loaded once per process at the first OPEN; every
	/// request hands it the print group of the file. A request the driver refuses returns LCPGERR
	/// with the reason in pscaercd; otherwise the outcome is in the return code of pscacba1.
	/// </summary>
	internal static class LCLMain {
		internal const int LCPGERR = StaticLock.LKEOTHER;		// request failed, see pscaercd
		internal const int LCPGBUS = StaticLock.LKETMOUT;		// lock timed out
		internal const int DRIVERSYNID = StaticLock.LKY0061;	// lock of the driver and the shared parameter area
		internal const int KNDLENG = 3;							// length of the kind (fp1symd, pcbakind)
		internal const uint XSENLIN = 0;						// JMP1GENV code of a plain environment value
		internal const int XSCDMAX = 8;							// full length of a message code
		internal const int XSFIDMAX = 8;						// longest format name passed in the record
		internal const byte LCPCONVE = PSCA.PCERRaCNV;			// code conversion failed

		private const string ZCDRVASM = "IO.MeFtPrint";
		private const string ZCDRVCLS = "Pelvitia.COBOL.Runtime.IO.MeFtPrint.MiddleMeFt";
		private const string ZCPKGMEFT = "MEFT";

		/// <summary>
		/// OPEN: loads the driver if needed, puts the settings read at OPEN into the print group
		/// and opens the file through the driver.
		/// </summary>
		internal static int qfdlopenp(RCB zarcb, FWAps zafwa) {
			PSCA		psca = zafwa.fwppsca;

			int linrt = yloaddrv(zarcb, psca);
			if(linrt != (int)LCLDB.LCPCOK) {
				return linrt;
			}

			psca.pscacflnm = zafwa.fwpcfla;
			if(zafwa.fwppkg == null) {
				psca.pscappkd = PSCA.PCDEFLT;
			} else if(string.Equals(zafwa.fwppkg.Trim(), ZCPKGMEFT, StringComparison.OrdinalIgnoreCase)) {
				psca.pscappkd = PSCA.PCMEFT;
			} else {
				psca.pscappkd = PSCA.PCPKGERR;
			}

			return yresult(zarcb.RCBWPCBA.PCBWMPRTOBJ.qfdlmopr(psca));
		}

		internal static int qfdlclse(RCB zarcb, PSCA zapsca) {
			if(zarcb.RCBWPCBA.PCBWMPRTOBJ == null) {
				zapsca.pscaercd = PSCA.ERR_OPLNG;
				return LCPGERR;
			}
			return yresult(zarcb.RCBWPCBA.PCBWMPRTOBJ.qfdlmcpr(zapsca));
		}

		internal static int qfdlread(RCB zarcb, PSCA zapsca) {
			if(zarcb.RCBWPCBA.PCBWMPRTOBJ == null) {
				zapsca.pscaercd = PSCA.ERR_IOLNG;
				return LCPGERR;
			}
			return yresult(zarcb.RCBWPCBA.PCBWMPRTOBJ.qfdlmrpr(zapsca));
		}

		/// <summary>
		/// WRITE: a spooled file (a format name longer than 8) goes to the spool request of the
		/// driver.
		/// </summary>
		internal static int qfdlwrte(RCB zarcb, PSCA zapsca) {
			if(zarcb.RCBWPCBA.PCBWMPRTOBJ == null) {
				zapsca.pscaercd = PSCA.ERR_IOLNG;
				return LCPGERR;
			}
			if((zapsca.pscafinf & PSCA.PCSPOOLF) != 0) {
				return yresult(zarcb.RCBWPCBA.PCBWMPRTOBJ.qfdlmwsp(zapsca));
			}
			return yresult(zarcb.RCBWPCBA.PCBWMPRTOBJ.qfdlmwpr(zapsca));
		}

		private static int yresult(int zadrvrt) {
			return (zadrvrt == 0) ? (int)LCLDB.LCPCOK : LCPGERR;
		}

		/// <summary>
		/// Loads the driver under the driver lock; the PCB keeps it for every later file. A
		/// driver that cannot be loaded is reported as ERR_OPLNG.
		/// </summary>
		private static int yloaddrv(RCB zarcb, PSCA zapsca) {
			PCB zb = zarcb.RCBWPCBA;

			if(zb.PCBWMPRTOBJ != null) {
				return (int)LCLDB.LCPCOK;
			}

			int linrt = StaticLock.JMP1SSYC(zb, StaticLock.SLKLOCKUSER, DRIVERSYNID, out Exception lockexcep);
			if(linrt < 0) {
				zapsca.pscaexcp = lockexcep;
				zapsca.pscaercd = (linrt == LCPGBUS) ? PSCA.ERR_LOCKTM : PSCA.ERR_LOCK;
				return LCPGERR;
			}
			try {
				if(zb.PCBWMPRTOBJ == null) {
					if(GetAssembly.JMP1ASMLOADR(zarcb, ZCDRVASM, out Assembly drvasm, out Exception excep) != 0) {
						zapsca.pscaexcp = excep;
						zapsca.pscaercd = PSCA.ERR_OPLNG;
						return LCPGERR;
					}
					if(GetAssembly.JMP1CREATEOBJR(zarcb, drvasm, ZCDRVCLS, out object drvobj, out excep) != 0) {
						zapsca.pscaexcp = excep;
						zapsca.pscaercd = PSCA.ERR_OPLNG;
						return LCPGERR;
					}
					zb.PCBWMPRTAHD = drvasm;
					zb.PCBWMPRTOBJ = (IComMeFtPrintDriver)drvobj;
				}
			} finally {
				StaticLock.JMP1SSYC(zb, StaticLock.SLKUNLOCKUSER, DRIVERSYNID, out _);
			}
			return (int)LCLDB.LCPCOK;
		}
	}

	/// <summary>
	/// Return codes of the presentation file requests and the FileCommon codes they use: IOcmfwa
	/// allocates (LCPFWAN) and releases (LCPFWAD) the work area, JMP5IOER reports a fatal status
	/// (LCPISTA).
	/// </summary>
	internal static class LCLDB {
		internal const int LCPCOK = 0;
		internal const int LCPCERR = -1;
		internal const int LCPFWAN = FileCommon.ZCGFWA;
		internal const int LCPFWAD = FileCommon.ZCFFWA;
		internal const int LCPISTA = FMB1cm.STERMIN;
	}

	/// <summary>
	/// Reasons in pscaercd that are particular to presentation files.
	/// </summary>
	internal static class ERR_PSFILE {
		internal const byte E_FMTL = PSCA.PCERRaFMT;		// invalid format
		internal const byte E_GRPL = PSCA.PCERRaGRP;		// invalid group
		internal const byte E_BUFFL = PSCA.PCERRaLENG;		// order longer than the record
		internal const byte E_DST = PSCA.PCERRaDEST;		// destination not supported
		internal const byte E_PMOD = PSCA.PCERRaPRMODE;		// invalid processing mode
		internal const byte E_PTIM = PSCA.PCERRaPRTIME;		// invalid processing time
		internal const byte E_MCLS = PSCA.PCERRaPRTY;		// invalid message class
	}
}
