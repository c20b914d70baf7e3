using System;
using Pelvitia.COBOL.Runtime.IO.FileControl;
using Pelvitia.COBOL.Runtime.IO.PrintFile;
using Pelvitia.COBOL.Runtime.IO.RecordFile;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.Sort;
using Pelvitia.COBOL.Runtime.SQL;

// ReSharper disable InconsistentNaming

namespace Pelvitia.COBOL.Runtime.ProgramControl
{
	/// <summary>
	///     Used to Maintain Run Unit.
	/// </summary>
	public interface IComRCBManager
	{
		/// <summary>
		/// Nullable, so a caller must cope with no current run unit. Setting it replaces the run
		/// unit every later call on this manager sees.
		/// </summary>
		RCB? CurrentRCB { get; set; }
	}

	/// <summary>
	///     Message Driver.
	/// </summary>
	public interface IComMessageConsole
	{
		/// <summary>
		///     Message Driver IOCB.
		/// </summary>
		/// <param name="zapcb">[in] PCB Information containing user message</param>
		/// <param name="zaoutmsg">[in] Output message</param>
		/// <param name="zaoption">0:Message End,1:Next Message</param>
		void JMP1MESS_WRITE(PCB zapcb, string zaoutmsg, uint zaoption);

		/// <summary>
		/// Unlike JMP1MESS_WRITE, this call has no option to end or continue a message. The title
		/// and message level travel with the text instead.
		/// </summary>
		void JMP1MESS_MSGBOX(PCB zapcb, string zaoutmsg, string zatitle, char zamsglvl);
	}


	/// <summary>
	///     Console Display Driver.
	/// </summary>
	public interface IComDisplayConsole
	{
		/// <summary>
		///     Referring to a DISPLAY (PREPARE) file that is open for WRITE, ot writes a character string.
		/// </summary>
		/// <param name="zaili">[in] ILI Information(zatrns)</param>
		/// <param name="zaflag">[in] options</param>
		/// <param name="zaddname">[in] device name</param>
		/// <param name="zastringdata">[in] String to write</param>
		void JMP1CNSL_WRITE(ILI zaili, ulong zaflag, string zaddname, string zastringdata);
	}

	/// <summary>
	///     File Driver.
	/// </summary>
	public interface IComFileDriver
	{
		/// <summary>
		///     VSAM SQL Driver.
		///		call route selection
		/// </summary>
		/// <param name="zarcbref">[in/out]  RCB</param>
		/// <param name="zafmb1ref">[in/out]  FMB1</param>
		/// <param name="zafunccd">[in] Function Code</param>
		/// <param name="zaparam1">[in] Parameter 1</param>
		/// <returns>Operation Results</returns>
		int JMP5VIOS(RCB zarcbref, FMB1cm zafmb1ref, uint zafunccd, object zaparam1);

		/// <summary>
		///     Read RRDS/KSDS/ESDS randomly.
		/// </summary>
		/// <param name="zapcbref">[in] PCB Information</param>
		/// <param name="zarplxref">[in/out]  RPLX Information</param>
		/// <returns>Operation Results</returns>
		int YREDSYS(PCB zapcbref, RPLX zarplxref);

		/// <summary>
		///     Write RRDS/KSDS/ESDS.
		/// </summary>
		/// <param name="zapcbref">[in] PCB Information</param>
		/// <param name="zarplxref">[in/out]  RPLX Information</param>
		/// <returns>Operation Results</returns>
		int YWRTSYS(PCB zapcbref, RPLX zarplxref);

		/// <summary>
		///     Start RRDS/KSDS/ESDS.
		/// </summary>
		/// <param name="zapcbref">[in] PCB Information</param>
		/// <param name="zarplxref">[in/out]  RPLX Information</param>
		/// <returns>Operation Results</returns>
		int YSTRSYS(PCB zapcbref, RPLX zarplxref);

		/// <summary>
		///     Read Next RRDS/KSDS/ESDS.
		/// </summary>
		/// <param name="zapcbref">[in] PCB Information</param>
		/// <param name="zarplxref">[in/out]  RPLX Information</param>
		/// <returns>Operation Results</returns>
		int YRWTSYS(PCB zapcbref, RPLX zarplxref);

		/// <summary>
		///     Delete RRDS/KSDS/ESDS.
		/// </summary>
		/// <param name="zapcbref">[in] PCB Information</param>
		/// <param name="zarplxref">[in/out]  RPLX Information</param>
		/// <returns>Operation Results</returns>
		int YDELSYS(PCB zapcbref, RPLX zarplxref);

		// 順HR for LSQ
		/// <summary>
		///     Read LINE SEQUENTIAL Input
		/// </summary>
		/// <param name="zaili">[in] ILI Information</param>
		/// <param name="zafmb1ref">[in/out] RecordSequentialFile</param>
		/// <returns>int</returns>
		int yrdinsqh(ILI zaili, RecordSequentialFile zafmb1ref);

		/// <summary>
		///     Write LINE SEQUENTIAL Output
		/// </summary>
		/// <param name="zaili">[in] ILI Information</param>
		/// <param name="zafmb1ref">[in/out] RecordSequentialFile</param>
		/// <returns>int</returns>
		int ywrotsqh(ILI zaili, RecordSequentialFile zafmb1ref);

		/// <summary>
		///     Read LINE SEQUENTIAL Input
		/// </summary>
		/// <param name="zaili">[in] ILI Information</param>
		/// <param name="zafmb1ref">[in/out] LineSequentialFile</param>
		/// <returns>int</returns>
		int yrdinsqh(ILI zaili, LineSequentialFile zafmb1ref);

		/// <summary>
		///     Write LINE SEQUENTIAL Output
		/// </summary>
		/// <param name="zaili">[in] ILI Information</param>
		/// <param name="zafmb1ref">[in/out] LineSequentialFile</param>
		/// <returns>int</returns>
		int ywrotsqh(ILI zaili, LineSequentialFile zafmb1ref);
#pragma warning restore SA1300 // Element should begin with upper-case letter
	}

	/// <summary>
	///     File Utility Driver.
	/// </summary>
	public interface IComFileUtilityDriver
	{
		/// <summary>
		/// Every COBF_ call takes its info block by ref, so the driver may hand back a different
		/// array. Callers must reread their reference after the call rather than keep an old alias.
		/// </summary>
		int COBF_CONVERT(ref byte[] zacobfinf);

		int COBF_LOAD(ref byte[] zacobfinf);

		int COBF_UNLOAD(ref byte[] zacobfinf);

		int COBF_SORT(ref byte[] zacobfinf);

		int COBF_REORGANIZE(ref byte[] zacobfinf);

		int COBF_COPY(ref byte[] zacobfinf);

		int COBF_MOVE(ref byte[] zacobfinf);

		int COBF_DELETE(ref byte[] zacobfinf);

		/// <summary>
		/// Only zamessage is ref. The recovery and dummy file buffers are passed by value, so only
		/// the message array can be replaced for the caller.
		/// </summary>
		int COBF_CFURCOV(byte[] zarecovfile, byte[] zadmyfile, ref byte[] zamessage);
	}

	/// <summary>
	///     GDI Print Driver.
	/// </summary>
	public interface IComGDIPrintDriver
	{
		/// <summary>
		///     OPEN interface for COBOL.
		/// </summary>
		/// <param name="zaili">[in] ILI 情報</param>
		/// <param name="zafm1cma">[in/out] FD work area</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int yobswind(ILI zaili, FMB1cm zafm1cma);

		/// <summary>
		///     OPEN error processting.
		/// </summary>
		/// <param name="zaili">[in] ILI Information</param>
		/// <param name="zafm1cma">[in/out] FD Work Area</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int yoaferr(ILI zaili, FMB1cm zafm1cma);

		/// <summary>
		///     CLOSE interface for COBOL.
		/// </summary>
		/// <param name="zaili">[in] ILI Information</param>
		/// <param name="zafm1cma">[in/out] FD Work Area</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int ycbswind(ILI zaili, FMB1cm zafm1cma);

		/// <summary>
		///     CLOSE error processting.
		/// </summary>
		/// <param name="zaili">[in] ILI Information</param>
		/// <param name="zaocrtn">[in/out] close end result</param>
		/// <param name="zafm1cma">[in/out] FD Work Area</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int ycbsechk(ILI zaili, int zaocrtn, FMB1cm zafm1cma);

		/// <summary>
		///     Writes Lines, pages.
		/// </summary>
		/// <param name="zaili">[in] ILI information</param>
		/// <param name="zafm1cma">[in/out] FD Work area</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int ywrotsqa(ILI zaili, FMB1cm zafm1cma);
	}
	
    /// <summary>
    /// Printer driver for external printer files. Every method takes the same PSCA print group,
    /// changes it in place, and returns zero on success.
    /// </summary>
    public interface IComMeFtPrintDriver
    {
		/// <summary>
		///     A function that is equivalent to open an external printer file for legacy emulation.
		/// </summary>
		/// <param name="psca">[in-out] Print group</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int qfdlmopr(PSCA psca);

		/// <summary>
		///     A function equivalent to closing an external printer file for legacy emulation.
		/// </summary>
		/// <param name="psca">[in-out] Print group</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int qfdlmcpr(PSCA psca);

		/// <summary>
		///     This function uses the WINDOW interface function equivalent to printing as the external printer file for legacy emulation.
		/// </summary>
		/// <param name="psca">[in-out] Print group</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int qfdlmrpr(PSCA psca);

		/// <summary>
		///     A function equivalent to writing printing as an external printer file for legacy emulation.
		/// </summary>
		/// <param name="psca">[in-out] Print group</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int qfdlmwpr(PSCA psca);

		/// <summary>
		///     WINDOW interface equivalent to write sponge as external printer file for legacy emulation.
		/// </summary>
		/// <param name="psca">[in-out] Print group</param>
		/// <returns>On successful Completion zero. Otherwaise non-zero.</returns>
		int qfdlmwsp(PSCA psca);
    }

	/// <summary>
	///     Database Connector Driver.
	/// </summary>
	public interface IComPrdbconnectorDriver
	{
		/// <summary>
		/// The session is a raw byte array, not a string. It is passed unchanged to START, END,
		/// TRAN and AUTH, so it should be the same buffer for one connection.
		/// </summary>
		int PRDB_START(byte[] zasession, RCB zarcba);

		int PRDB_END(byte[] zasession, RCB zarcba);

		int PRDB_TRAN(byte[] zasession, int zanumber, RCB zarcba);

		/// <summary>
		/// zaerr is ref so the driver can return an error buffer of a different length than the one
		/// supplied.
		/// </summary>
		int PRDB_AUTH(byte[] zasession, byte[] zaauth, ref byte[] zaerr, RCB zarcba);
	}
	
	/// <summary>
	///     Sort Driver Interface.
	/// </summary>
	public interface IComSortDriver
	{
		/// <summary>
		///     CLOSE interface for COBOL.
		/// </summary>
		/// <param name="handle">[in] Record area address</param>
		/// <param name="bsrtfunc">[in] BSRTFUNC</param>
		/// <param name="bsrtprime">[in] BSRTPRIM</param>
		/// <param name="bsrtrec">[in] BSRTREC</param>
		/// <param name="zaswa">[in] SWAcm</param>
		/// <returns>0:Normal，8:Unusual Return</returns>
		int cbsclse(IntPtr handle, ref SWAcm.BSRTFUNC bsrtfunc, ref SWAcm.BSRTPRIM bsrtprime, ref SWAcm.BSRTREC bsrtrec, ref SWAcm zaswa);

		/// <summary>
		///     OPEN interface for COBOL.
		/// </summary>
		/// <param name="handle">[in] Record area address</param>
		/// <param name="bsrtfunc">[in] BSRTFUNC</param>
		/// <param name="bsrtprime">[in] BSRTPRIM</param>
		/// <param name="bsrtrec">[in] BSRTREC</param>
		/// <param name="bsrtkey">[in] BSRTKEY</param>
		/// <param name="bsrtfile">[in] BSRTFILE</param>
		/// <param name="bsrtopt">[in] BSRTOPT</param>
		/// <param name="colseq">[in] COLSEQ</param>
		/// <param name="zaswa">[in] SWAcm</param>
		/// <returns>0:Normal，8:Unusual Return</returns>
		int cbsopen(IntPtr handle, ref SWAcm.BSRTFUNC bsrtfunc, ref SWAcm.BSRTPRIM bsrtprime, ref SWAcm.BSRTREC bsrtrec, ref SWAcm.BSRTKEY bsrtkey, IntPtr bsrtfile, ref SWAcm.BSRTOPT bsrtopt, COBOLData colseq, ref SWAcm zaswa);

		/// <summary>
		///     sorting result retrieval I / F.
		/// </summary>
		/// <param name="bsrtrec">[in] BSRTREC</param>
		/// <param name="recp">[in] RECP</param>
		/// <param name="zaswa">[in] SWAcm</param>
		/// <returns>0:Normal，4:End,8:Unusual Return</returns>
		int cbsget(ref SWAcm.BSRTREC bsrtrec, ref byte[] recp, ref SWAcm zaswa);

		/// <summary>
		///     Sort target registration I / F.
		/// </summary>
		/// <param name="bsrtrec">[in] BSRTREC</param>
		/// <param name="recp">[in] RECP</param>
		/// <param name="zaswa">[in] SWAcm</param>
		/// <returns>0:Normal，8:Unusual Return</returns>
		int cbsput(ref SWAcm.BSRTREC bsrtrec, ref byte[] recp, ref SWAcm zaswa);

		/// <summary>
		///     Merge Data retrieval I / F.
		/// </summary>
		/// <param name="bsrtrec">[in] BSRTREC</param>
		/// <param name="mrgrec">[in] MRGREC</param>
		/// <param name="zaswa">[in] SWAcm</param>
		/// <returns>0:Normal，4:End,8:Unusual Return</returns>
		int cbsmrge(ref SWAcm.BSRTREC bsrtrec, ref byte[] mrgrec, ref SWAcm zaswa);

		/// <summary>
		///  Check BS_PSREG label.
		/// </summary>
		bool CheckBS_PSREG();

		/// <summary>
		///  Check BS_PWSRT label.
		/// </summary>
		bool CheckBS_PWSRT();

		/// <summary>
		///	Check BS_THRSF label.
		/// </summary>
		bool CheckBS_THRSF();

		/// <summary>
		///  Check BS_BSRECM label.
		/// </summary>
		bool CheckBS_BSRECM();

		/// <summary>
		///		Get Driver Name
		/// </summary>
		string GetSortDllName();

		/// <summary>
		///  Get BserrCode.
		/// </summary>
		uint GetSortBserrCode();

		/// <summary>
		///     BS_PSREG Initialize.
		/// </summary>
		/// <param name="zapcba">[in] PCB ADDRESS</param>
		/// <param name="zpsmb0p">[in] SMB0CM</param>
		void Initial_ZGBSRTAD(PCB zapcba, SMB0cm zpsmb0p);

		/// <summary>
		///     SWAcm Initialize.
		/// </summary>
		/// <param name="zaswa">[out] SWAcm</param>
		void Final_SWAcm(ref SWAcm zaswa);

		/// <summary>
		///     Lock getting interface.
		/// </summary>
		/// <param name="zatime">[in]  timeout[sec]</param>
		/// <param name="zaerrcode">[out]  cbsctl error code</param>
		/// <returns>Success or Failure. True than，0 is zaerrcode.</returns>
		byte cbslock(int zatime, out int zaerrcode);

		/// <summary>
		///     Unlock getting interface.
		/// </summary>
		/// <param name="zaerrcode">[out] cbsctl error code</param>
		/// <returns>Success or Failure. True than，0 is zaerrcode.</returns>
		byte cbsunlk(out int zaerrcode);

		/// <summary>
		///	SMB0WRK GetTaskMem
		/// </summary>
		/// <param name="zpsmb0p">[in] SMB0CM</param>
		/// <returns>Conversion unit memory</returns>
		IntPtr GetTaskMem(SMB0cm zpsmb0p);
	}

	/// <summary>
	///     Test Options Interface
	/// </summary>
	public interface IComTestOptions
    {
        /// <summary>
        ///     ZRISYS AddInfoToUponSyserr Get
        /// </summary>
        /// <returns>Success or Failure. True than，0.</returns>
        int Get_AddInfoToUponSyserr();

        /// <summary>
        ///     ZRISYS RedirectUponSysoutFileToSqlpipe Get
        /// </summary>
        /// <returns>Success or Failure. True than，False.</returns>
        bool Get_RedirectUponSysoutFileToSqlpipe();

        /// <summary>
        ///     ZRISYS ShortenRTSErrorMessage Get
        /// </summary>
        /// <returns>Success or Failure. True than，False.</returns>
        bool Get_ShortenRTSErrorMessage();
    }
}
