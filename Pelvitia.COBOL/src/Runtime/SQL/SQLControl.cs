/*
 * Runs embedded SQL statements for the COBOL runtime and releases the statement information they
 * leave behind. JMP9SQLI copies its arguments into a SqlBlock and resets the system-level host
 * variables. It then picks the in-proc or out-proc implementation from a PCB flag and, through
 * that object, finds the base info and the current connection. CONNECT, SET CONNECTION and
 * DISCONNECT, and the first-load setup of a driver, run inside one locked section. Every other
 * statement goes to the driver for the current connection's access mode, with the driver
 * connection opened before the call and closed after it. JMP9SQLC hands each cached statement
 * entry to the matching driver's JMP9STMTCLR. InProcImpl keeps all state on the thread and always
 * uses ADO.NET. OutProcImpl keeps shared state on the PCB and per-thread state on the RCB, and
 * reads servers, users and scope from configuration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pelvitia.COBOL.Runtime.ProgramControl;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Text;
using System.Security.Cryptography;

namespace Pelvitia.COBOL.Runtime.SQL
{
	//--- 2025/04/16 COBOL初回対応以前のため、修正対象外とする。↓
	#pragma warning disable CA1001
	//--- 2025/04/16 COBOL初回対応以前のため、修正対象外とする。↑

	public class SQLControl
	{
		//2004/03/01 Add Start
		private static readonly InProcImpl zsInProcObj = new InProcImpl();
		/// <summary>
		/// Both implementation objects are static singletons shared by every caller and every
		/// thread. They declare no fields, so all per-call state lives in the ILI, RCB, PCB and
		/// SqlBlock values passed to their methods.
		/// </summary>
		private static readonly OutProcImpl zsOutProcObj = new OutProcImpl();
		//2004/03/01 Add End

		// improvement
		internal static void ygetobject(ILI zaili, out SQLControl.ImplBase zaBaseObj)
		{
			//2004/03/01 MOD Start
			if (zaili.ILILIAA.LIAPCBA.PCBBSQLCLR)
			{	// in-proc interface
				// The PCB reached through the LIA decides the mode. Later checks in JMP9SQLI read
				// the same flag through the RCB's PCB instead.
				zaBaseObj = zsInProcObj;
			}
			else
			{	// out-proc interface
				zaBaseObj = zsOutProcObj;
			}
			//2004/03/01 MOD End
		}

		/// <summary>    Accepts and executes EUF SQL statements. </summary>
		/// <param name="zaili">  ILI address </param>
		/// <param name="zafunccode">  SQLFCD Executable statement code </param>
		/// <param name="zaStatementCode"> Statement number </param>
		/// <param name="zaStatementID"> Statement ID </param>
		/// <param name="zaStatementString"> Statement string </param>
		/// <param name="zaCursorName"> SQL-SAA cursor name </param>
		/// <param name="zaHostVars"> Information about the host variables used </param>
		/// <param name="zaSUHostVars"> Information about the USAGE AS READER/WRITER host variables used </param>
		/// <param name="zaCursorUnit"> Cursor information area </param>
		/// <param name="zaPrepareUnit"> Prepare statement information area </param>
		/// <param name="zaStatementUnit"> Connect statement information area </param>
		/// <param name="zaConnection"> Connect source/destination information to be used </param>
		/// <param name="zaSystem"> Platform identification level information </param>
		/// <param name="zaStoredProcedureName"> Name of stored procedure to call </param>
		/// <param name="zaObjectUnit"> Object information area </param>
		/// <returns> -1   : The function that issued the SQL statement itself is in an error state </returns>
		/// <returns> Other than the above   :  Return value from COBOL runtime library concerned </returns>
		public static int JMP9SQLI(
			ILI zaili,
			int zafunccode,
			uint zaStatementCode,
			Object zaStatementID,
			Object zaStatementString,
			Object zaCursorName,
			Object zaHostVars,
			Object zaSUHostVars,
			Object zaCursorUnit,
			Object zaPrepareUnit,
			Object zaStatementUnit,
			Object zaConnection,
			Object zaSystem,
			Object zaStoredProcedureName,
			Object zaObjectUnit)
		{
			SQLControl.ImplBase zlSQLControl = null;
			SqlBaseInfo zlSqlBaseInfo = null;
			SqlBlock zlSqlBlock;
			IComDatabaseDriver zlIDrv = null;
			IComDatabaseDriver zlADODRV = null;
			IComDatabaseDriver zlODBCDRV = null;
			SqlCnn zlCurrenctCnn = null;
			int wixSQL;
			int zlSqlReturn = COBOLFileIO.CBLIO_SUCCESS;		// 2.1.028 2025/12/09 ADD START
			bool flfLoadWar = false;
			string wlInprocFlag;	//2004/03/01 Add
			string wlExcepMessage = null;
			// DISCONNECT fills these two queues through ydiscnn, sorted by access mode, so that
			// each driver only ever receives connections of its own kind.
			Queue<SqlCnn> cnnToDisADO = new Queue<SqlCnn>();
			Queue<SqlCnn> cnnToDisODBC = new Queue<SqlCnn>();
			// Set once the connect branch has already fetched zlIDrv, so the later lookup of the
			// driver by access mode is skipped.
			bool flfExecFirst = false;

			// 2.1.013 ADD STRAT 20050614
			zlSqlBlock.zsStatementCode = zaStatementCode;
			// zlSqlBlock is a value type, since its fields are assigned without a new. It is
			// passed by ref to the callees below so that they can update it in place.
			zlSqlBlock.zsStatementID = (SqlString)zaStatementID;
			zlSqlBlock.zsStatemnetString = (SqlStatement)zaStatementString;
			zlSqlBlock.zsCursorName = (SqlString)zaCursorName;
			zlSqlBlock.zsHostVars = (SqlHostVar[])zaHostVars;
			zlSqlBlock.zsSUHostVars = (SqlSUHostVar[])zaSUHostVars;
			zlSqlBlock.zsCursorUnit = (SqlUnitInfo)zaCursorUnit;
			zlSqlBlock.zsPrepareUnit = (SqlUnitInfo)zaPrepareUnit;
			zlSqlBlock.zsStatementUnit = (SqlUnitInfo)zaStatementUnit;
			zlSqlBlock.zsConnection = (SqlCommonInfo[])zaConnection;
			zlSqlBlock.zsSystem = (SqlCommonInfo[])zaSystem;
			zlSqlBlock.zsStoredProcedureName = (SqlString)zaStoredProcedureName;
			zlSqlBlock.zsObjectUnit = (SqlUnitInfo)zaObjectUnit;
			// 2.1.013 ADD END 20050614
			
			// Initialize SYSTEM-LEVEL (-> '0', 'spaces' or 'X’00’')					//v.2.1.003
			if (zlSqlBlock.zsSystem != null) {
				// Each system-level host variable is reset before the statement runs, according to
				// its kind: the earlier kind is filled with the digit '0', the general-purpose
				// kind with spaces, and the current-server kind with binary zeros.
				for (wixSQL = 0; wixSQL < zlSqlBlock.zsSystem.Length; wixSQL++) {
					switch (zlSqlBlock.zsSystem[wixSQL].SqlCommonInfoKind) {
						case SqlCommonInfo.SQL_SYSTEM_EARLIER:
							unsafe {
								ByteBlock.Set(zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Block, zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Offset,
									(byte)'0', zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Length);	//2.1.066 changed
							}
							break;
						case SqlCommonInfo.SQL_SYSTEM_GENERAL_PURPOSE:
							unsafe {
								ByteBlock.Set(zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Block, zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Offset,
									(byte)' ', zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Length);	//2.1.066 changed
							}
							break;
							//v2.1.026 2025/08/15 Add Start
						case SqlCommonInfo.SQL_CURRENT_SERVER:
							unsafe {
								ByteBlock.Set(zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Block, zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Offset,
									(byte)0, zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Length);	//2.1.066 changed
							}
							break;
						//v2.1.026 2025/08/15 Add End
						case SqlCommonInfo.SQL_SYSTEM_TRIE:
							unsafe {
								// This kind clears six times its declared Length. For a Length of
								// 10, that means 60 zero bytes are written starting at Offset.
								ByteBlock.Set(zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Block, zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Offset,
									(byte)0, zlSqlBlock.zsSystem[wixSQL].SqlHostVarCOBOL.Length * 6);	//2.1.066 changed
							}
							break;
					}
				}
			}
			
			//2004/03/01 Add Start
			ygetobject(zaili, out zlSQLControl);
			
			// Order matters here. ysetpcb builds or reads the shared application info and the
			// connection scope. ysetrcb creates the per-thread info. Only after both can ystusect
			// choose the base info and the current connection from them.
			zlSQLControl.ysetpcb(zaili, ref flfLoadWar, out wlInprocFlag);
			zlSQLControl.ysetrcb(zaili, ref flfLoadWar);
			// ystusect always returns success, so zlSqlReturn starts as CBLIO_SUCCESS unless it
			// abends.
			zlSqlReturn = zlSQLControl.ystusect(zaili.ILIRCBA, ref zlSqlBlock, out zlSqlBaseInfo, out zlCurrenctCnn);
			// The locked section is entered for CONNECT, SET CONNECTION and DISCONNECT. It is also
			// entered when a first load was flagged, either with the APPLICATION_DOMAIN scope
			// string or with the in-proc flag, so that the first statement on a thread also loads
			// its driver.
			if ((wlInprocFlag == "APPLICATION_DOMAIN" && flfLoadWar != false) ||
				(zaili.ILIRCBA.RCBWPCBA.PCBBSQLCLR && flfLoadWar != false) ||
				(zlSqlBlock.zsStatementCode == SqlStatement.CNNCT ||
				 zlSqlBlock.zsStatementCode == SqlStatement.STCNCT ||
				 zlSqlBlock.zsStatementCode == SqlStatement.DSCNCT))
			{
				// yStaticLock only takes a real lock under out-proc APPLICATION scope. The finally
				// block releases it on every way out of the try, including the early returns
				// inside it.
				zlSQLControl.yStaticLock(zaili.ILIRCBA, PCB.LOCK, PCB.SYNC_SQL_CONTROL);
				try {
					if (zlSqlBlock.zsStatementCode == SqlStatement.CNNCT ||
						(wlInprocFlag == "APPLICATION_DOMAIN" && flfLoadWar != false) ||
						zaili.ILIRCBA.RCBWPCBA.PCBBSQLCLR && flfLoadWar != false
					    )
					{
						//2004/03/01 Add Start
						if (zlSqlBlock.zsStatementCode == SqlStatement.CNNCT &&
							zaili.ILIRCBA.RCBWPCBA.PCBBSQLCLR)
						{
							string wlMesbuf;
							// An explicit CONNECT is not allowed in in-proc mode and is turned
							// into an invalid-function abend.
							wlMesbuf = COBOLMessage.JMP1MESS(
								zaili.ILIRCBA.RCBWPCBA,
								UtilConst.MSGINVFUNC,
								0,
								null,
								"CONNECT");
							Abend.JMP1ABND(
								zaili.ILIRCBA.RCBWPCBA,
								UtilConst.MSGINVFUNC,
								wlMesbuf);
						}
						//2004/03/01 Add End
						zlCurrenctCnn = new SqlCnn();
						// A fresh SqlCnn is filled in by ygetConnServer. ysetasmbly then loads the
						// driver for its access mode and yinitstmt fetches that driver. yeditpcb
						// runs one-time driver initialization, and only then does JMP9CONNECT
						// connect.
						zlSqlReturn = zlSQLControl.ygetConnServer(zaili.ILIRCBA, ref zlSqlBlock, ref zlSqlBaseInfo, zlCurrenctCnn);
						if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD
							return zlSqlReturn;
						}
						zlSQLControl.ysetasmbly(zaili, ref zlSqlBlock, ref zlSqlBaseInfo, zlCurrenctCnn);
						zlSQLControl.yinitstmt(zaili.ILIRCBA, zlCurrenctCnn.atsAccessMode, out zlIDrv);
						// A failure from driver initialization returns before JMP9CONNECT, so no
						// connection is made.
						zlSqlReturn = zlSQLControl.yeditpcb(zaili, zlIDrv, zlCurrenctCnn, wlInprocFlag);
						if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD
							return zlSqlReturn;
						}

						zlSqlReturn = zlIDrv.JMP9CONNECT(zaili.ILIRCBA, ref zlSqlBlock, ref zlSqlBaseInfo, zlCurrenctCnn);

						//v2.1.021.001 2025/07/29 Add Start
						if (zlSqlBlock.zsStatementCode == SqlStatement.CNNCT) {
							// A real CONNECT ends here with the driver's result. A first-load pass
							// for any other statement falls through and reuses the driver that was
							// just loaded.
							return zlSqlReturn;
						}
						//v2.1.021.001 2025/07/29 Add End

						flfExecFirst = true;
					}

					if (zlSqlBlock.zsStatementCode == SqlStatement.STCNCT) {
						// SET CONNECTION looks up the named or default connection, and ystcnect
						// makes it the current one.
						zlSqlReturn = zlSQLControl.ysetcnn(zaili.ILIRCBA, ref zlSqlBlock, ref zlSqlBaseInfo, out zlCurrenctCnn);
						if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD // v2.1.030
							return zlSqlReturn;
						}

						// The lookup result is returned without running any driver call.
						zlSQLControl.ystcnect(zaili.ILIRCBA, ref zlSqlBaseInfo, zlCurrenctCnn);
						return zlSqlReturn;	//v2.1.030 MOVE
					}

					if (zlSqlBlock.zsStatementCode == SqlStatement.DSCNCT) {
						// ydiscnn only selects and queues the connections. The drivers fetched
						// below do the actual disconnect.
						zlSqlReturn = zlSQLControl.ydiscnn(
							zaili.ILIRCBA,
							ref zlSqlBlock,
							ref zlSqlBaseInfo,
							zlCurrenctCnn,
							ref cnnToDisADO,
							ref cnnToDisODBC);
						if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD // v2.1.030
							return zlSqlReturn;
						}

						if (cnnToDisADO.Count != 0) {
							// A driver is fetched only for modes that have queued connections. A
							// DISCONNECT of all connections that spans both modes calls both
							// drivers in turn, and zlSqlReturn keeps the result of the last call.
							zlSQLControl.yinitstmt(zaili.ILIRCBA, SqlCnn.ACCESS_MODE_ADONET, out zlADODRV);
						}
						if (cnnToDisODBC.Count != 0) {
							zlSQLControl.yinitstmt(zaili.ILIRCBA, SqlCnn.ACCESS_MODE_ODBC, out zlODBCDRV);
						}
						if (zlADODRV != null && cnnToDisADO.Count != 0) {
							zlSqlReturn = zlADODRV.JMP9DISCNCT(zaili.ILIRCBA, ref zlSqlBlock, ref zlSqlBaseInfo, zlCurrenctCnn, ref cnnToDisADO);
						}
						if (zlODBCDRV != null && cnnToDisODBC.Count != 0) {
							zlSqlReturn = zlODBCDRV.JMP9DISCNCT(zaili.ILIRCBA, ref zlSqlBlock, ref zlSqlBaseInfo, zlCurrenctCnn, ref cnnToDisODBC);
						}
						return zlSqlReturn;	//v2.1.030 MOVE
					}
				} finally {
					// When SET CONNECTION fails, the current connection is cleared, so later
					// statements find none and report an invalid connection state.
					if (zlSqlBlock.zsStatementCode == SqlStatement.STCNCT) {
						if (zlSqlReturn != 0) {
							zlSQLControl.ystcnect(zaili.ILIRCBA, ref zlSqlBaseInfo, null);
						}
					}
					//2004/03/01 Add End
					zlSQLControl.yStaticLock(zaili.ILIRCBA, PCB.UNLOCK, PCB.SYNC_SQL_CONTROL);
				}
			}

			// With no current connection, or one flagged as disconnected, ycnnerr records an
			// invalid connection state and -1 is returned without reaching any driver.
			if (zlCurrenctCnn == null || (zlCurrenctCnn != null && zlCurrenctCnn.atsDisconnectFlag))
			{
				//2003/12/31 Add Start
				SQLComproc.ycnnerr(zaili.ILIRCBA,
					ref zlSqlBlock,
					SqlComServerMassage.SQLCONSTATE_INVALID);
				//2003/12/31 Add End
				return -1;
			}

			// Unless the connect branch already set zlIDrv, the driver is looked up by the current
			// connection's access mode. If no driver is loaded for it, the call abends as
			// unreachable code.
			if (flfExecFirst == false)
			{
				zlSQLControl.yinitstmt(zaili.ILIRCBA
					, zlCurrenctCnn.atsAccessMode
					, out zlIDrv);
				if (zlIDrv == null)
				{
					Abend.JMP1ABND(zaili.ILIRCBA
						, (int)CBLRTNRC.NOTREACHABLECODE
						, (string)null);
					return -1;
				}
			}
			//2004/03/01 Add End

			// v2.1.024 2025/06/15 ADD START
			if (zlSqlBlock.zsStatementCode == SqlStatement.CLSBNK || zlSqlBlock.zsStatementCode == SqlStatement.RLBBNK) {
				// Statements with these two codes go straight to JMP9CMITRBK. They skip both the
				// open/close bracket and yfreegc.
				zlSqlReturn = zlIDrv.JMP9CMITRBK(zaili.ILIRCBA, ref zlSqlBlock, ref zlSqlBaseInfo, zlCurrenctCnn);
			}
			else {
				// The finally block calls yfreegc on every exit from this try, early returns
				// included. Out-proc passes it on to the driver's JMP9GCFREE; in-proc does
				// nothing.
				try {	//2.1.042 2025/10/06 ADD
					// A statement without a cursor name is dispatched among the non-cursor
					// operations. One with a cursor name goes to the cursor operations in the else
					// branch.
					if (zlSqlBlock.zsCursorName == null)
					{
						// Each case puts the driver call between ysqlconn and ysqldisconn. In-proc
						// opens the connection if it is not open and closes it afterwards.
						// Out-proc inherits the base versions, which do nothing.
						switch (zlSqlBlock.zsStatementCode)
						{
							// These five codes all share the JMP9PDNGSQL driver entry.
							case 5:
							case 6:
							case 7:
							case 8:
							case 24:
								zlSQLControl.ysqlconn(zaili.ILIRCBA, zlCurrenctCnn);
								if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD
									return zlSqlReturn;
								}
								zlSqlReturn = zlIDrv.JMP9PDNGSQL(zaili.ILIRCBA, ref zlSqlBlock, zlCurrenctCnn);
								zlSQLControl.ysqldisconn(zlCurrenctCnn);
								break;

							case SqlStatement.PREPR:
								zlSQLControl.ysqlconn(zaili.ILIRCBA, zlCurrenctCnn);
								if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD
									return zlSqlReturn;
								}
								zlSqlReturn = zlIDrv.JMP9PREPARE(zaili.ILIRCBA, ref zlSqlBlock, zlCurrenctCnn);
								zlSQLControl.ysqldisconn(zlCurrenctCnn);
								break;

							case SqlStatement.EXECT:
								zlSQLControl.ysqlconn(zaili.ILIRCBA, zlCurrenctCnn);
								if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD
									return zlSqlReturn;
								}
								zlSqlReturn = zlIDrv.JMP9EXECUTE(zaili.ILIRCBA, ref zlSqlBlock, zlCurrenctCnn);
								zlSQLControl.ysqldisconn(zlCurrenctCnn);
								break;

							case SqlStatement.CALL:
								zlSQLControl.ysqlconn(zaili.ILIRCBA, zlCurrenctCnn);
								if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD
									return zlSqlReturn;
								}
								zlSqlReturn = zlIDrv.JMP9CALLPRO(zaili.ILIRCBA, ref zlSqlBlock, zlCurrenctCnn);
								zlSQLControl.ysqldisconn(zlCurrenctCnn);
								break;

							// Any statement code not listed above abends with an
							// invalid-SQL-function message.
							default:
								wlExcepMessage = COBOLMessage.JMP1MESS(zaili.ILIRCBA.RCBWPCBA, UtilConst.MSGINVSQLFUNC, 0, null);
								Abend.JMP1ABND(zaili.ILIRCBA.RCBWPCBA, UtilConst.MSGINVSQLFUNC, wlExcepMessage);
								break;
						}
					}
					else
					{
						switch (zlSqlBlock.zsStatementCode)
						{
							case SqlStatement.OPEN:
								// In this branch the result of ysqlconn is kept, so a failure to
								// open returns before the driver is called.
								zlSqlReturn = zlSQLControl.ysqlconn(zaili.ILIRCBA, zlCurrenctCnn);
								if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD
									return zlSqlReturn;
								}
								if (zlSqlBlock.zsStatemnetString != null)
								{
									zlSqlReturn = zlIDrv.JMP9SCSROPN(zaili.ILIRCBA, ref zlSqlBlock, zlCurrenctCnn);
								}
								else
								{
									zlSqlReturn = zlIDrv.JMP9DCSROPN(zaili.ILIRCBA, ref zlSqlBlock, zlCurrenctCnn);
								}
								zlSQLControl.ysqldisconn(zlCurrenctCnn);
								break;

							case SqlStatement.CLOSE:
								zlSqlReturn = zlSQLControl.ysqlconn(zaili.ILIRCBA, zlCurrenctCnn);
								if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD
									return zlSqlReturn;
								}
								zlSqlReturn = zlIDrv.JMP9CSRCLOS(zaili.ILIRCBA, ref zlSqlBlock, zlCurrenctCnn);
								zlSQLControl.ysqldisconn(zlCurrenctCnn);
								break;

							// FETCH (NEXT, PRIOR, FIRST, LAST) and the positioned UPDATE and DELETE
							// are the statements the driver's JMP9CSREXEC serves.
							case SqlStatement.FETCH:
							case SqlConst.ZCFETCHPR:
							case SqlConst.ZCFETCHFT:
							case SqlConst.ZCFETCHLT:
							case SqlConst.ZCUPDATE:
							case SqlConst.ZCDELETE:
								zlSqlReturn = zlSQLControl.ysqlconn(zaili.ILIRCBA, zlCurrenctCnn);
								if (zlSqlReturn != COBOLFileIO.CBLIO_SUCCESS) { //2.1.028 2025/12/09 ADD
									return zlSqlReturn;
								}
								zlSqlReturn = zlIDrv.JMP9CSREXEC(zaili.ILIRCBA, ref zlSqlBlock, zlCurrenctCnn);
								zlSQLControl.ysqldisconn(zlCurrenctCnn);
								break;
							default:
								wlExcepMessage = COBOLMessage.JMP1MESS(zaili.ILIRCBA.RCBWPCBA, UtilConst.MSGINVSQLFUNC, 0, null);
								Abend.JMP1ABND(zaili.ILIRCBA.RCBWPCBA, UtilConst.MSGINVSQLFUNC, wlExcepMessage);
								break;
						}
					}
				} finally {
					if (zaili != null && zaili.ILIRCBA != null) {
						zlSQLControl.yfreegc(zaili.ILIRCBA, zlIDrv);
					}
				}
			}
			// v2.1.024 2025/06/15 ADD END

			return zlSqlReturn;
		}

		/// <summary>
		/// Release a specified database information
		/// </summary>
		/// <param name="zaili"> ILI address </param>
		/// <param name="zaSqlUnits">
		/// cursor, statement, connection, platform</param>
		/// <returns></returns>
		public static int JMP9SQLC(ILI zaili,
			SqlUnitInfo[] zaSqlUnits)
		{
			SQLControl.ImplBase zlSQLControl = null;
			SqlBaseInfo zlSqlBaseInfo;
			int wi;
			Hashtable wlHashTable;
			IDictionaryEnumerator wlIDic;
			SqlUnit wlSqlLibraryInfo;
			// 2.1.013 ADD STRAT 20050614
			object wlKey = null;
			// 2.1.013 ADD END 20050614
			//2004/03/01 Add Start
			SortedDictionary<string, IComDatabaseDriver> wlDBinterfaceArray =
				new SortedDictionary<string, IComDatabaseDriver>();
			//2004/03/01 Add End

			//2004/03/01 Add Start
			ygetobject(zaili, out zlSQLControl);

			// Without any base info nothing was ever set up, so there is nothing to release and
			// the call reports success at once.
			zlSQLControl.ygetBaseObj(zaili, out zlSqlBaseInfo);
			if (zlSqlBaseInfo == null)
			{
				return COBOLFileIO.CBLIO_SUCCESS;
			}

			// ygetallasm fills wlDBinterfaceArray with the loaded drivers. If none is loaded, the
			// call also succeeds without clearing anything.
			if (zlSQLControl.ygetallasm(zaili.ILIRCBA, ref wlDBinterfaceArray) != COBOLFileIO.CBLIO_SUCCESS)
			{
				return COBOLFileIO.CBLIO_SUCCESS;
			}
			//2004/03/01 Add End

			for (wi = 0; wi < zaSqlUnits.Length; wi++)
			{
				// Each unit's SqlLibraryInfo is read as a Hashtable of SqlUnit entries. Every
				// entry goes to one driver's JMP9STMTCLR together with its key, and then the whole
				// table is cleared.
				if (zaSqlUnits[wi].SqlLibraryInfo != null)
				{
					wlHashTable = (Hashtable)zaSqlUnits[wi].SqlLibraryInfo;
					wlIDic = wlHashTable.GetEnumerator();
					while (wlIDic.MoveNext())
					{
						wlSqlLibraryInfo = (SqlUnit)wlIDic.Value;
						wlKey = wlIDic.Key;

						// An entry without a data adapter goes to the ODBC driver and one with a
						// data adapter goes to the ADO.NET driver. If the matching driver is not
						// loaded, the entry is only dropped by the Clear below.
						if (wlSqlLibraryInfo.atsDataAdapter == null)
						{
							if (wlDBinterfaceArray.ContainsKey(SqlCnn.ACCESS_MODE_ODBC))
							{	//2004/03/01 MOD
								wlDBinterfaceArray[SqlCnn.ACCESS_MODE_ODBC].JMP9STMTCLR(
									ref zlSqlBaseInfo,
									ref wlSqlLibraryInfo,
									wlKey);
							}
						}
						else if (wlDBinterfaceArray.ContainsKey(SqlCnn.ACCESS_MODE_ADONET))
						{
							wlDBinterfaceArray[SqlCnn.ACCESS_MODE_ADONET].JMP9STMTCLR(
								ref zlSqlBaseInfo,
								ref wlSqlLibraryInfo,
								wlKey);
						}
					}
					wlHashTable.Clear();
				}
			}
			return COBOLFileIO.CBLIO_SUCCESS;
		}

		/// <summary>
		/// Holds the defaults for the hooks called by JMP9SQLI and JMP9SQLC: succeed, hand back
		/// null, or do nothing. ysetrcb is the exception and creates the thread info. InProcImpl
		/// and OutProcImpl override the steps that their mode needs.
		/// </summary>
		public class ImplBase
		{
			public virtual int yeditpcb(ILI zaili
				, IComDatabaseDriver zsIDrv
				, SqlCnn zaSqlCnn
				, string zaCnnScope)
			{
				return COBOLFileIO.CBLIO_SUCCESS;
			}
			public virtual int ysetpcb(ILI zaili
				, ref bool zaFirstLoading    // SQL-LIBRARY in this AP was first loading
				, out string zaCnnScope)
			{
				zaCnnScope = null;
				return COBOLFileIO.CBLIO_SUCCESS;
			}

			//2004/03/01 Add Start
			public virtual void ysetrcb(ILI zaili
				, ref bool zaFirstLoading)	// SQL-LIBRARY in this thred was first loading
			{
				// The base version creates the per-thread info when it is missing, but never sets
				// zaFirstLoading.
				if (zaili.ILIRCBA.RCBWODBC == null)
				{
					zaili.ILIRCBA.RCBWODBC = new SqlThreadInfo();
				}
			}

			//2004/03/01 Add Start
			public virtual void yStaticLock(RCB zarcb, int zaLockState, int zaLockIndex)
			{
				//nothing
			}

			public virtual void ystcnect(RCB zarcb, ref SqlBaseInfo zaSqlBaseInfo, SqlCnn zaSetCnn)
			{
				//nothing
			}

			public virtual int ygetConnServer(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaSqlCnn)
			{
				return COBOLFileIO.CBLIO_SUCCESS;
			}

			public virtual void ysetasmbly(ILI zaili
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaSqlCnn)
			{
				// The default clears the caller's base info reference and loads no driver.
				zaSqlBaseInfo = null;
			}

			public virtual void yinitstmt(RCB zarcb
				, string zaAccessType
				, out IComDatabaseDriver zaIDrv)
			{
				// By default no driver is returned, and JMP9SQLI treats a null driver after the
				// connect branch as unreachable.
				zaIDrv = null;
			}

			public virtual int ysetcnn(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, out SqlCnn zaSqlCnn)
			{
				zaSqlCnn = null;
				return COBOLFileIO.CBLIO_SUCCESS;
			}

			public virtual int ydiscnn(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaSqlCnn
				, ref Queue<SqlCnn> zsDisCnnADO
				, ref Queue<SqlCnn> zsDisCnnODBC)
			{
				return COBOLFileIO.CBLIO_SUCCESS;
			}

			public virtual int ystusect(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, out SqlBaseInfo zaSqlBaseInfo
				, out SqlCnn zaCurrentCnn)
			{
				zaSqlBaseInfo = null;
				zaCurrentCnn = null;
				zaCurrentCnn = null;
				return COBOLFileIO.CBLIO_SUCCESS;
			}

			public virtual void ygetBaseObj(ILI zaili, out SqlBaseInfo zaSqlBaseInfo)
			{
				zaSqlBaseInfo = null;
			}

			public virtual int ygetallasm(RCB zarcb,
				ref SortedDictionary<string, IComDatabaseDriver> zsallasm)
			{
				return COBOLFileIO.CBLIO_SUCCESS;
			}
			//2004/03/01 Add End

			internal static int ygetAsmObject(RCB zarcb,
				string zaAccessType,
				out IComDatabaseDriver zaIDbDriver)
			{
				// The method always returns CBLIO_SUCCESS. ADO.NET drivers are built directly. Any
				// other access type loads the assembly named "SQL." followed by the access type
				// string, then creates the SQLControl class of the ODBC namespace from it,
				// whatever the mode was.
				int wixSQL = COBOLFileIO.CBLIO_SUCCESS;
				System.Reflection.Assembly wlObj = null; //v.2.1.002 Change
				//v.2.1.002 Change Start
				object wlIDb = null;
				//v.2.1.002 Change End

				if (zaAccessType == SqlCnn.ACCESS_MODE_ADONET) {
					zaIDbDriver = new Pelvitia.COBOL.Runtime.SQL.ADONET.SQLControl();
					return wixSQL;
				}

				GetAssembly.JMP1ASMLOAD(zarcb
					, "SQL." + zaAccessType
					, out wlObj);

				string cnname = "Pelvitia.COBOL.Runtime.SQL.ODBC";
				GetAssembly.JMP1CREATEOBJ(zarcb
					, wlObj
					, cnname + ".SQLControl"
					, out wlIDb);

				zaIDbDriver = (IComDatabaseDriver)wlIDb;

				return wixSQL;
			}

			//v2.1.024 2025/06/15 ADD START for IMP-057-4
			public virtual int ysqlconn(RCB zarcb, SqlCnn zaCurrentCnn) {
				// The default reports success without touching the connection; out-proc mode
				// relies on this.
				return COBOLFileIO.CBLIO_SUCCESS;
			}
			//v2.1.024 2025/06/15 ADD START for IMP-057-4
			public virtual void ysqldisconn(SqlCnn zaCurrentCnn) {
			}
			//v2.1.024 2025/06/15 ADD END

			internal virtual void yfreegc(RCB zarcb, IComDatabaseDriver zaIDrv) {
			}

		}
		/// <summary>
		/// In-proc mode keeps all SQL state in the thread's RCBWODBC and always uses the ADO.NET
		/// driver. It rejects SET CONNECTION and DISCONNECT with an abend, and JMP9SQLI rejects
		/// CONNECT when the in-proc flag is set.
		/// </summary>
		public class InProcImpl : ImplBase
		{
			/// <summary> 
			/// Make sure we are connected (open) to the inproc database. 
			/// </summary> 
			/// <param name="zarcb">PCB</param> 
			/// <param name="zaSqlCnn">Memory information</param> 
			/// <returns> 
			/// 0     : normal end 
			/// Other than 0  : Failure 
			/// </returns> 
			public override int ysqlconn(RCB zarcb
				, SqlCnn zaSqlCnn)
			{
				string wlMesbuf = null;
				int wixSQL = COBOLFileIO.CBLIO_SUCCESS;

				//--- 2025/04/16 COBOL初回対応以前のため、修正対象外とする。↓
				#pragma warning disable CA1826
				//--- 2025/04/16 COBOL初回対応以前のため、修正対象外とする。↑
				try
				{
					// The connection is opened only when it exists and is not already open. State
					// is tested as a bit flag, so any combined state that includes Open counts as
					// open and is left alone.
					if (zaSqlCnn.atsSqlConnect != null &&
						((zaSqlCnn.atsSqlConnect.State & System.Data.ConnectionState.Open) != System.Data.ConnectionState.Open)
						)
					{
						zaSqlCnn.atsSqlConnect.Open();
					}
				}
				catch (Exception)
				{
					// Any exception while opening becomes a connection-error abend. -1 is returned
					// only if the abend returns.
					wlMesbuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, UtilConst.MSGCNNERROR, 0, null, "SQLCLR");
					Abend.JMP1ABND(zarcb.RCBWPCBA, UtilConst.MSGCNNERROR, wlMesbuf);
					return -1;
				}

				return wixSQL;
			}

			//v2.1.024 2025/06/15 ADD START for IMP-057-4
			public override void ysqldisconn(SqlCnn zaSqlCnn) {
				// This mirrors ysqlconn: the connection is closed only if it is currently open, so
				// calling it twice does no harm.
				if (zaSqlCnn.atsSqlConnect != null && 
					((zaSqlCnn.atsSqlConnect.State & System.Data.ConnectionState.Open) == System.Data.ConnectionState.Open)) {
					zaSqlCnn.atsSqlConnect.Close();
				}
			}

			//--- 2025/04/16 COBOL初回対応以前のため、修正対象外とする。↓
			#pragma warning restore CA1826
			//--- 2025/04/16 COBOL初回対応以前のため、修正対象外とする。↑
			//v2.1.024 2025/06/15 ADD END
			/// <summary> 
			/// Setting the indication of the first loading of the SQL-LIBRARY in this AP 
			/// </summary>
			/// <param name="zaFirstLoading">SQL-LIBRARY in this AP was first loading</param> 
			/// <returns> 
			/// CBLIO_SUCCESS   : normal end 
			/// </returns> 
			public override int ysetpcb(ILI zaili
				, ref bool zaFirstLoading
				, out string zaCnnScope)
			{
				// In-proc scope is always the string "METHOD" and zaFirstLoading is left
				// untouched. It is ysetrcb that raises the first-load flag in this mode.
				zaCnnScope = "METHOD";

				return COBOLFileIO.CBLIO_SUCCESS;
			}

			/// <summary> 
			/// Setting the indication of the first loading of the SQL-LIBRARY in this AP 
			/// </summary>  
			/// <param name="zaFirstLoading">SQL-LIBRARY in this AP was first loading</param> 
			/// <returns> 
			/// none 
			/// </returns> 
			public override void ysetrcb(ILI zaili
				, ref bool zaFirstLoading)
			{
				SqlThreadInfo wlDBInfo = null;

				// The first call on a thread creates the thread info and flags a first load.
				// JMP9SQLI then takes its setup path, under the in-proc flag, to load the ADO.NET
				// driver for the thread.
				if (zaili.ILIRCBA.RCBWODBC == null)
				{
					wlDBInfo = new SqlThreadInfo();
					zaili.ILIRCBA.RCBWODBC = wlDBInfo;
					zaFirstLoading = true;
				}
			}

			#region virtual method for ysetcurrentcnn
			/// <summary> 
			/// Connect Information set in the SQLCNN memory for in-proc systems 
			/// </summary> 
			/// <param name="zarcb">PCB</param> 
			/// <returns> 
			/// 0     : normal end 
			/// Other than 0  : Failure 
			/// </returns> 
			public override int ygetConnServer(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaSqlCnn)
			{
				// In-proc mode resolves no server or connection name; the only thing set is the
				// ADO.NET access mode.
				zaSqlCnn.atsAccessMode = SqlCnn.ACCESS_MODE_ADONET;
				zaSqlCnn.atsCnnName = null;
				zaSqlCnn.atsServerName = null;

				return COBOLFileIO.CBLIO_SUCCESS;
			}

			/// <summary>
			/// Loads the database driver for the connection into the thread information
			/// </summary>
			/// <param name="zaili">ILI address</param>
			/// <param name="zaSqlBlock">SQLBLOCK memory address</param>
			/// <param name="zaSqlBaseInfo">SQL communication area address</param>
			/// <param name="zaSqlCnn">Connection Information Communications Area Address</param>
			public override void ysetasmbly(ILI zaili
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaSqlCnn)
			{
				IComDatabaseDriver wlDrv;
				SqlThreadInfo wlDBInfo = null;

				// The thread info also acts as the base info. The driver created by ygetAsmObject
				// is cached on it as asAsmObject, and yinitstmt returns it from there.
				wlDBInfo = (SqlThreadInfo)zaili.ILIRCBA.RCBWODBC;
				zaSqlBaseInfo = wlDBInfo;
				ImplBase.ygetAsmObject(zaili.ILIRCBA, zaSqlCnn.atsAccessMode, out wlDrv);
				//v.2.1.002 Change Start
				wlDBInfo.asAsmObject = wlDrv;
				//v.2.1.002 Change End
			}
			#endregion

			/// <summary>
			/// Create DB operation unit objects
			/// </summary>
			/// <param name="zarcb"></param>
			/// <param name="zaAccessType">Access type</param>
			/// <param name="zaIDrv">DB operation unit object address</param>
			public override void yinitstmt(RCB zarcb
				, string zaAccessType
				, out IComDatabaseDriver zaIDrv)
			{
				// The access type argument is not consulted: the only driver is the one cached on
				// the thread. Before ysetasmbly has run, or with no thread info, the result is
				// null.
				SqlThreadInfo wlSqlBaseInfo = (SqlThreadInfo)zarcb.RCBWODBC;

				if (wlSqlBaseInfo == null)
				{
					zaIDrv = null;
					return;
				}

				zaIDrv = wlSqlBaseInfo.asAsmObject;
			}

			/// <summary> 
			/// Make sure to connect with the inproc database to be connected
			/// </summary>
			/// <param name="zarcb">PCB</param> 
			/// <param name="zaSqlBlock">SQLBLOCK memory address</param> 
			/// <param name="zaSetCnn">Connection Information Communications Area Address</param> 
			/// <returns> 
			/// 0     : normal end 
			/// Other than 0  : Failure 
			/// </returns> 
			public override int ysetcnn(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, out SqlCnn zaSetCnn)
			{
				string wlMesbuf = null;
				zaSetCnn = null;

				//2003/12/31 Add Start
				wlMesbuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA
					, UtilConst.MSGINVFUNC
					, 0
					, null
					, "SET CONNECTION");
				Abend.JMP1ABND(zarcb.RCBWPCBA
					, UtilConst.MSGINVFUNC
					, wlMesbuf);
				//2003/12/31 Add End
				return -1;
			}

			/// <summary> 
			/// Make sure to disconnect for the inproc database to be disconnected
			/// </summary> 
			/// <param name="zarcb">PCB</param> 
			/// <param name="zaSqlBlock">SQLBLOCK memory address</param> 
			/// <param name="zaSqlCnn">Connection Information Communications Area Address</param> 
			/// <returns> 
			/// 0     : normal end 
			/// Other than 0  : Failure 
			/// </returns> 
			public override int ydiscnn(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaSqlCnn
				, ref Queue<SqlCnn> zsDisCnnADO
				, ref Queue<SqlCnn> zsDisCnnODBC)
			{
				string wlMesbuf = null;

				//2003/12/31 Add Start
				wlMesbuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA
					, UtilConst.MSGINVFUNC
					, 0
					, null
					, "DISCONNECT");
				Abend.JMP1ABND(zarcb.RCBWPCBA
					, UtilConst.MSGINVFUNC
					, wlMesbuf);
				//2003/12/31 Add End
				return -1;
			}

			/// <summary> 
			/// Make sure to Location Memory SQL Control 
			/// </summary> 
			/// <param name="zarcb">PCB</param> 
			/// <param name="zaSqlBlock">SQLBLOCK memory address</param> 
			/// <param name="zaSqlBaseInfo">SQLlocation of communication area address</param> 
			/// <param name="zaCurrentCnn">Current connection communications area address</param> 
			/// <returns> 
			///  CBLIO_SUCCESS  :Standard completion 
			/// </returns> 
			public override int ystusect(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, out SqlBaseInfo zaSqlBaseInfo
				, out SqlCnn zaCurrentCnn)
			{
				// The thread info is the base info, and its atsCurrenctCnn is the current
				// connection. Both come from RCBWODBC, which ysetrcb guarantees exists before this
				// call.
				SqlThreadInfo wlSqlBaseInfo = (SqlThreadInfo)zarcb.RCBWODBC;
				// Determination of the location 
				zaSqlBaseInfo = wlSqlBaseInfo;
				zaCurrentCnn = null;
				if (zaCurrentCnn == null)
				{
					zaCurrentCnn = wlSqlBaseInfo.atsCurrenctCnn;
				}
				return COBOLFileIO.CBLIO_SUCCESS;
			}

			/// <summary> 
			/// Acquisition of Base Information 
			/// </summary> 
			/// <param name="zaSqlBaseInfo">SQLlocation of communication area address</param> 
			public override void ygetBaseObj(ILI zaili, out SqlBaseInfo zaSqlBaseInfo)
			{
				// The thread info is returned as the base info, or null on a thread that never ran
				// an SQL statement.
				zaSqlBaseInfo = (SqlBaseInfo)zaili.ILIRCBA.RCBWODBC;
			}

			/// <summary> 
			/// Setting for mounting a DLL 
			/// </summary>
			/// <param name="zarcb">address of RCB</param> 
			/// <param name="zaallasm">Storage of the drivers</param> 
			/// <returns> 
			/// CBLIO_SUCCESS : a driver was found 
			/// -1 : no driver was found 
			/// </returns> 
			public override int ygetallasm(RCB zarcb, ref SortedDictionary<string, IComDatabaseDriver> zaallasm)
			{
				IComDatabaseDriver wlIDrv = null;

				// Only the ADO.NET slot can be filled. -1 tells JMP9SQLC that no driver is loaded
				// and nothing can be released.
				yinitstmt(zarcb, SqlCnn.ACCESS_MODE_ADONET, out wlIDrv);
				if (wlIDrv != null)
				{
					zaallasm[SqlCnn.ACCESS_MODE_ADONET] = wlIDrv;
				}
				else
				{
					return -1;
				}

				return COBOLFileIO.CBLIO_SUCCESS;
			}

			#region Virtual Method for yfreegc
			/// <summary> 
			/// Make sure you release the operating unit object 
			/// </summary>
			/// <param name="zarcb">PCB</param> 
			/// <param name="zaIDrv">DB Operation unit object address</param> 
			internal override void yfreegc(RCB zarcb, IComDatabaseDriver zaIDrv) {
				// doing nothing
			}

			#endregion
		}

		/// <summary>
		/// Out-proc mode keeps shared state in the PCB's PCBWODBC as a SqlAppDomainInfo and
		/// per-thread state in RCBWODBC. It resolves servers, users and passwords from
		/// configuration and caches one driver per access mode in asAsmObjList.
		/// </summary>
		public class OutProcImpl : ImplBase
		{
			/// <summary> 
			/// Setting the indication of the first loading of the SQL-LIBRARY in this AP 
			/// </summary>
			/// <param name="zaFirstLoading">SQL-LIBRARY in this AP was first loading</param> 
			/// <returns> 
			/// CBLIO_SUCCESS   : normal end 
			/// </returns> 
			public override int ysetpcb(ILI zaili
				, ref bool zaFirstLoading
				, out string zaCnnScope)
			{
				// The application info is created with a double check. The null test outside the
				// lock avoids locking once the info exists, and the repeat test inside the lock
				// stops two threads from both creating it.
				int wlSqlReturn = COBOLFileIO.CBLIO_SUCCESS;

				zaCnnScope = SqlCnn.SCOPE_TYPE_APPLICATION;
				if (zaili.ILILIAA.LIAPCBA.PCBWODBC == null)
				{
					StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA
						, PCB.LOCK
						, PCB.SYNC_SQL_CONTROL);
					try
					{
						if (zaili.ILILIAA.LIAPCBA.PCBWODBC == null) {
							string wlMesbuf;
							SqlAppDomainInfo wlSqlAppDomainInfo = new SqlAppDomainInfo();
							// The @ODBC_Inf value is kept as asOdbcIFName. Later lookups pass it
							// to ygetenvvalue, and ygetAccessMode forces ODBC whenever it is set.
							wlSqlAppDomainInfo.asOdbcIFName = COBOLEnvironment.JMP1GENV(
								zaili.ILILIAA.LIAPCBA,
								"@ODBC_Inf",
								0);

							//Read the connection scope
							wlSqlReturn = SQLComproc.ygetenvvalue(zaili.ILILIAA.LIAPCBA,
								"CONNECTION_SCOPE",
								"@SQL_CONNECTION_SCOPE",
								out wlSqlAppDomainInfo.asCnnScope,
								wlSqlAppDomainInfo.asOdbcIFName,
								SqlComConstService.OPTIONALITEM);
							// A -3 result from reading CONNECTION_SCOPE abends with a
							// no-definition message that names the configuration file entry.
							if (wlSqlReturn == -3)
							{
								wlMesbuf = COBOLMessage.JMP1MESS(zaili.ILILIAA.LIAPCBA
									, UtilConst.MSGNODEFINE
									, 0
									, null
									, "ConfigurationFile/@ODBC_Inf");
								//abend
								Abend.JMP1ABND(zaili.ILILIAA.LIAPCBA
									, UtilConst.MSGNODEFINE
									, wlMesbuf);
								return -1;
							}


							// A missing or unknown scope falls back to APPLICATION; only
							// APPLICATION, THREAD and OBJECT_INSTANCE are kept. For example, a
							// configured "PROCESS" would be stored as APPLICATION.
							if (wlSqlReturn <= 0 ||
								(wlSqlAppDomainInfo.asCnnScope != SqlCnn.SCOPE_TYPE_APPLICATION &&
								wlSqlAppDomainInfo.asCnnScope != SqlCnn.SCOPE_TYPE_THREAD &&
								wlSqlAppDomainInfo.asCnnScope != "OBJECT_INSTANCE")
								)
							{
								wlSqlAppDomainInfo.asCnnScope = SqlCnn.SCOPE_TYPE_APPLICATION;
							}

							// zaFirstLoading is raised only by the thread that actually built the
							// info, so only that thread's JMP9SQLI takes the first-load path.
							zaFirstLoading = true;
							zaili.ILILIAA.LIAPCBA.PCBWODBC = wlSqlAppDomainInfo;
							zaCnnScope = wlSqlAppDomainInfo.asCnnScope;
						}

					}
					finally
					{
						StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, PCB.UNLOCK
							, PCB.SYNC_SQL_CONTROL);
					}
				}
				// When another thread already built the application information, zaCnnScope is
				// taken from it and zaFirstLoading stays false.
				if (zaili.ILILIAA.LIAPCBA.PCBWODBC != null)
				{
					zaCnnScope = ((SqlAppDomainInfo)zaili.ILILIAA.LIAPCBA.PCBWODBC).asCnnScope;
				}
				return wlSqlReturn;
			}

			#region virtual method for yeditpcb
			public override int yeditpcb(ILI zaili
				, IComDatabaseDriver zaIDrv
				, SqlCnn zaSqlCnn
				, string zaCnnScope)
			{
				int wlSqlReturn = COBOLFileIO.CBLIO_SUCCESS;		//initialize by.2.1.028 2025/12/09 ADD
				// JMP9INITIALIZE runs only while the application info's first-loading flag for the
				// connection's access mode is set. The flag is tested again after the lock is
				// taken, so that a thread which was waiting sees another thread's result.
				SqlAppDomainInfo wlSqlAppDomainInfo = (SqlAppDomainInfo)zaili.ILILIAA.LIAPCBA.PCBWODBC;

				if (
					((zaSqlCnn.atsAccessMode == SqlCnn.ACCESS_MODE_ADONET) &&
					wlSqlAppDomainInfo.asFirstLoadingADONET)
					||
					((zaSqlCnn.atsAccessMode == SqlCnn.ACCESS_MODE_ODBC) &&
					wlSqlAppDomainInfo.asFirstLoadingODBC)
					)
				{
					//When the connection scope is other than APPLICATION, use StaticLock.
					if (zaCnnScope != SqlCnn.SCOPE_TYPE_APPLICATION)
					{
						// Under APPLICATION scope this lock is skipped, because JMP9SQLI already
						// holds the same SYNC_SQL_CONTROL lock through yStaticLock while yeditpcb
						// runs.
						StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, PCB.LOCK
							, PCB.SYNC_SQL_CONTROL);
					}
					try
					{
						if (
							((zaSqlCnn.atsAccessMode == SqlCnn.ACCESS_MODE_ADONET) &&
							wlSqlAppDomainInfo.asFirstLoadingADONET)
							||
							((zaSqlCnn.atsAccessMode == SqlCnn.ACCESS_MODE_ODBC) &&
							wlSqlAppDomainInfo.asFirstLoadingODBC)
							)
						{
							//Therefore, this overlaps between threads, and only the first thread initializes it
							wlSqlReturn = zaIDrv.JMP9INITIALIZE(zaili.ILIRCBA);
						}
					}
					finally
					{
						if (zaCnnScope != SqlCnn.SCOPE_TYPE_APPLICATION)
						{
							StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA, PCB.UNLOCK
								, PCB.SYNC_SQL_CONTROL);
						}
					}
				}

				return wlSqlReturn;
			}
			#endregion

			/// <summary>
			/// Acquisition of Base Information 
			/// </summary> 
			/// <param name="zaSqlBaseInfo">SQLlocation of communication area address</param> 
			public override void ygetBaseObj(ILI zaili
				, out SqlBaseInfo zaSqlBaseInfo)
			{
				// With no application info the base info is null, which makes JMP9SQLC return at
				// once.
				SqlAppDomainInfo wlSqlAppDomainInfo = (SqlAppDomainInfo)zaili.ILILIAA.LIAPCBA.PCBWODBC;
				if (wlSqlAppDomainInfo == null)
				{
					zaSqlBaseInfo = null;
					return;
				}

				// APPLICATION scope shares one base info across all threads. THREAD and
				// OBJECT_INSTANCE scopes both use the thread info here.
				if (wlSqlAppDomainInfo.asCnnScope == SqlCnn.SCOPE_TYPE_APPLICATION)
				{
					zaSqlBaseInfo = wlSqlAppDomainInfo;
				}
				else
				{
					zaSqlBaseInfo = (SqlBaseInfo)zaili.ILIRCBA.RCBWODBC;
				}
			}

			#region virtual method for ygetallasm
			public override int ygetallasm(RCB zarcb
				, ref SortedDictionary<string, IComDatabaseDriver> zaallasm)
			{
				IComDatabaseDriver wlIDrv = null;
				string[] wlModuleName = {
					SqlCnn.ACCESS_MODE_ADONET,
					SqlCnn.ACCESS_MODE_ODBC
					};
				bool wlIDrv_NULL = true;

				// Both access modes are tried. The result is -1 only when neither driver has been
				// loaded yet.
				for (int k = 0; k < wlModuleName.Length; k++)
				{
					yinitstmt(zarcb, wlModuleName[k], out wlIDrv);
					if (wlIDrv != null)
					{
						zaallasm[wlModuleName[k]] = wlIDrv;
						// wlIDrv is reset so that a null from the next lookup is not hidden by the
						// driver found before it.
						wlIDrv = null;
						wlIDrv_NULL = false;
					}
				}

				if (wlIDrv_NULL) //implements in 2.1.010
				{
					return -1;
				}

				return COBOLFileIO.CBLIO_SUCCESS;
			}
			#endregion

			/// <summary> 
			/// Determining the access mode for out-proc systems 
			/// </summary> 
			/// <param name="zapcbadr">PCB</param> 
			/// <returns> 
			/// 0     : normal end 
			/// Other than 0  : Failure 
			/// </returns> 
			internal static int ygetAccessMode(PCB zapcbadr, SqlCnn zaSqlCnn)
			{
				int wixSQL = COBOLFileIO.CBLIO_SUCCESS;		//initialize by.2.1.028 2025/12/09 ADD
				string wlGetValBuf = null;
				SqlAppDomainInfo wlSqlAppDomainInfo = (SqlAppDomainInfo)zapcbadr.PCBWODBC;

				// When @ODBC_Inf is configured, every connection uses ODBC, whatever the server
				// is.
				if (wlSqlAppDomainInfo.asOdbcIFName != null)
				{
					zaSqlCnn.atsAccessMode = SqlCnn.ACCESS_MODE_ODBC;
					return wixSQL;
				}

				// Otherwise the access mode is read as an attribute of the connection's server
				// name. The value that was read is stored, and the lookup's return code goes back
				// to the caller.
				wixSQL = SQLComproc.ygetattribute(zapcbadr
					, zaSqlCnn.atsServerName
					, out wlGetValBuf);

				zaSqlCnn.atsAccessMode = wlGetValBuf;
				return wixSQL;
			}

			#region virtual method for ysetcurrentcnn
			/// <summary> 
			/// Connect Information set in the SQLCNN memory for out-proc systems 
			/// </summary> 
			/// <param name="zarcb">PCB</param> 
			/// <param name="zaSqlBlock">SQLBLOCK memory address</param> 
			/// <param name="zaSqlBaseInfo">SQLVERDR memory address</param> 
			/// <param name="zaSqlCnn">Connection Information Communications Area Address</param> 
			/// <returns> 
			/// 0     : normal end 
			/// Other than 0  : Failure 
			/// </returns> 
			public override int ygetConnServer(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaSqlCnn)
			{
				string wlConnectionName = null;
				string wlConnectionServer = null;
				string wlConnectionSrc = null;
				string wlConnectionUserid = null;
				string wlConnectionPassword = null;
				byte[] wlUserInfo = null;
				string wlEncPassword = null;
				string wlDefaultServer = null;
				string wlGetVal = null;
				string wlMesbuf;
				int wlSqlReturn = COBOLFileIO.CBLIO_SUCCESS;
				int wixSql;
				int zlLiacpin = COBOLFileIO.CBLIO_SUCCESS;		//initialize by.2.1.028 2025/12/09 ADD
				int zlHenkan;
				SqlAppDomainInfo wlSqlAppDomainInfo = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
				SqlThreadInfo wlDBInfo = (SqlThreadInfo)zarcb.RCBWODBC;

				// wlGetVal carries the ODBC interface name into each ygetenvvalue lookup below.
				wlGetVal = wlSqlAppDomainInfo.asOdbcIFName;
				if (zaSqlBlock.zsConnection != null)
				{
					// Each entry of the CONNECT clause is decoded with the program's encoding.
					// Kind 1 fills the server and kind 2 fills the connection name, both trimmed.
					// Kind 3 fills a combined user/password text, and the default kind reads the
					// server from SQL_DEFAULT_INF.
					for (zlHenkan = 0; zlHenkan < zaSqlBlock.zsConnection.Length; zlHenkan++)
					{
						switch (zaSqlBlock.zsConnection[zlHenkan].SqlCommonInfoKind)
						{
							case 1:

								wlConnectionServer = zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(	//2.1.057 changed
									zaSqlBlock.zsConnection[zlHenkan].SqlHostVarCOBOL.Block, zaSqlBlock.zsConnection[zlHenkan].SqlHostVarCOBOL.Offset,
									zaSqlBlock.zsConnection[zlHenkan].SqlHostVarCOBOL.Length);
								wlConnectionServer = wlConnectionServer.Trim();
								break;

							case 2:

								wlConnectionName
								= zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(	//2.1.057 changed
									zaSqlBlock.zsConnection[zlHenkan].SqlHostVarCOBOL.Block, zaSqlBlock.zsConnection[zlHenkan].SqlHostVarCOBOL.Offset,
									zaSqlBlock.zsConnection[zlHenkan].SqlHostVarCOBOL.Length);
								wlConnectionName = wlConnectionName.Trim();
								break;

							case 3:
								wlConnectionSrc
								= zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(	//2.1.057 changed
									zaSqlBlock.zsConnection[zlHenkan].SqlHostVarCOBOL.Block, zaSqlBlock.zsConnection[zlHenkan].SqlHostVarCOBOL.Offset,
									zaSqlBlock.zsConnection[zlHenkan].SqlHostVarCOBOL.Length);

								if (wlConnectionSrc == null)
								{
									break; //2.1.023 changed - modified Case No.2
								}

								// The text is split at the first '/'. "u1/p1" gives user u1 and
								// password p1, "/p1" gives only a password, and "u1/" gives only a
								// user. Text without a slash is taken whole, trimmed, as the user.
								wixSql = wlConnectionSrc.IndexOf('/');
								if (wixSql < 0)
								{
									wlConnectionUserid = wlConnectionSrc.Trim();
								}
								else
								{
									if (wixSql != 0)
									{
										wlConnectionUserid = wlConnectionSrc.Substring(0, wixSql);
										wlConnectionUserid = wlConnectionUserid.Trim();
									}
									if (wlConnectionSrc.Length != (wixSql + 1))
									{

										wlConnectionPassword = wlConnectionSrc.Substring(wixSql + 1);
										wlConnectionPassword = wlConnectionPassword.Trim();
									}
								}

								break;

							case SqlCommonInfo.SQL_CONNECTION_DEFAULT:
								// Asking for a default connection while one already exists is a
								// multi-server error. The current connection is cleared and -1 is
								// returned.
								if (zaSqlBaseInfo.atsDefaultCnnName != null)
								{
									SQLComproc.ycnnerr(zarcb, ref zaSqlBlock, SqlComServerMassage.MULTISERVER);
									ysetNullConnect(zarcb, zaSqlBaseInfo);
									return -1;
								}

								wlSqlReturn = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, 			//v.2.1.003_20050531 Change Start by 19-9-2005
									"SQL_DEFAULT_INF",
									"@SQL_SERVER",
									out wlConnectionServer,
									wlGetVal,
									SqlComConstService.OPTIONALITEM);

								// A missing @SQL_SERVER in SQL_DEFAULT_INF abends with a
								// no-definition message.
								if (wlSqlReturn <= 0)
								{
									wlMesbuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA
										, UtilConst.MSGNODEFINE
										, 0
										, null
										, "@SQL_SERVER");
									//Abend
									Abend.JMP1ABND(zarcb.RCBWPCBA
										, UtilConst.MSGNODEFINE
										, wlMesbuf);						//v.2.1.003_20050531 Change End by 19-9-2005
								}

								// The default server also serves as the connection name.
								// wlDefaultServer marks the connection as the default one for the
								// user, password and flag steps below.
								wlConnectionName = wlConnectionServer;
								wlDefaultServer = wlConnectionServer;
								break;

							default:

								break;
						}
					}
				}
				else
				{

					// Without a CONNECT clause, the server is read from SQL_DEFAULT_INF and
					// treated as the default connection, just as in the default kind above.
					wlSqlReturn = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, 			//v.2.1.003_20050531 Change Start by 19-9-2005
						"SQL_DEFAULT_INF",
						"@SQL_SERVER",
						out wlConnectionServer,
						wlGetVal,
						SqlComConstService.OPTIONALITEM);

					if (wlSqlReturn <= 0)
					{
						wlMesbuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA
							, UtilConst.MSGNODEFINE
							, 0
							, null
							, "@SQL_SERVER");
						//Abend
						Abend.JMP1ABND(zarcb.RCBWPCBA
							, UtilConst.MSGNODEFINE
							, wlMesbuf);						//v.2.1.003_20050531 Change End by 19-9-2005
					}

					wlConnectionName = wlConnectionServer;
					wlDefaultServer = wlConnectionServer;
				}

				// A named connection without its own name falls back to the server name.
				if (wlConnectionName == null)
				{
					wlConnectionName = wlConnectionServer;
				}

				if (wlConnectionUserid == null)
				{
					// A user that is still missing is looked up in the server's section. If that
					// returns -4, or the connection is the default one, SQL_DEFAULT_INF is read
					// instead.
					wlSqlReturn = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA,
						wlConnectionServer,
						"@SQL_USERID",
						out wlConnectionUserid,
						wlGetVal,
						SqlComConstService.OPTIONALITEM);
					if ((wlSqlReturn == -4) ||
						(wlDefaultServer != null))
					{
						wlSqlReturn = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA,
							"SQL_DEFAULT_INF",
							"@SQL_USERID",
							out wlConnectionUserid,
							wlGetVal,
							SqlComConstService.OPTIONALITEM);
					}
				}

				// The password is looked up with the same fallback as the user, but only when the
				// CONNECT text supplied none.
				if (wlConnectionPassword == null)
				{
					wlSqlReturn = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA,
						wlConnectionServer,
						"@SQL_PASSWORD",
						out wlEncPassword,
						wlGetVal,
						SqlComConstService.OPTIONALITEM);

					if ((wlSqlReturn == -4) ||
						(wlDefaultServer != null))
					{
						wlSqlReturn = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA,
							"SQL_DEFAULT_INF",
							"@SQL_PASSWORD",
							out wlEncPassword,
							wlGetVal,
							SqlComConstService.OPTIONALITEM);
					}

					if (wlEncPassword != null && wlEncPassword != "")
					{
						// The configured value's UTF-8 bytes are passed to ydec_cin together with
						// a 128-byte buffer. The return value is used as the count of bytes
						// written, and a negative result abends with a no-definition message.
						byte[] wlCodedPassword = Encoding.UTF8.GetBytes(wlEncPassword);		//2.1.044f 2025/10/16 ADD START
						wlUserInfo = new byte[128];										//2.1.044f 2025/10/16 ADD END
						zlLiacpin = SQLComproc.ydec_cin(wlCodedPassword,						//2.1.044f 2025/10/16 MOD
														wlUserInfo);
						if (zlLiacpin < COBOLFileIO.CBLIO_SUCCESS)
						{
							wlMesbuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA
								, UtilConst.MSGNODEFINE
								, 0
								, null
								, "@SQL_PASSWORD");
							//Abend
							Abend.JMP1ABND(zarcb.RCBWPCBA
								, UtilConst.MSGNODEFINE
								, wlMesbuf);
						}

						// The first zlLiacpin bytes of the buffer, read as UTF-8, become the
						// password.
						wlConnectionPassword = Encoding.UTF8.GetString(
							wlUserInfo,
							0,
							zlLiacpin);
					}
				}

				// Without any connection name nothing can be registered, so -1 is returned with no
				// error recorded.
				if (wlConnectionName == null)
				{
					return -1;
				}

				// A name that is already in atsSqlCnns counts as a duplicate connection. It raises
				// the multi-server error, clears the current connection and returns -1.
				if (zaSqlBaseInfo.atsSqlCnns.ContainsKey(wlConnectionName))
				{
					wlSqlReturn = SQLComproc.ycnnerr(zarcb, ref zaSqlBlock, SqlComServerMassage.MULTISERVER);
					ysetNullConnect(zarcb, zaSqlBaseInfo);
					return -1;
				}

				// The data source is read from the server's section. A -2 result abends naming
				// @SQL_SERVER, and any other non-positive result abends naming @SQL_DATASRC.
				wlSqlReturn = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA,
					wlConnectionServer,
					"@SQL_DATASRC",
					out wlConnectionSrc,
					wlGetVal,
					SqlComConstService.OPTIONALITEM);

				if (wlSqlReturn == -2)
				{
					wlMesbuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA
						, UtilConst.MSGNODEFINE
						, 0
						, null
						, "@SQL_SERVER");
					//Abend
					Abend.JMP1ABND(zarcb.RCBWPCBA
						, UtilConst.MSGNODEFINE
						, wlMesbuf);
				}
				else if (wlSqlReturn <= 0)
				{
					wlMesbuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA
						, UtilConst.MSGNODEFINE
						, 0
						, null
						, "@SQL_DATASRC");
					//Abend
					Abend.JMP1ABND(zarcb.RCBWPCBA
						, UtilConst.MSGNODEFINE
						, wlMesbuf);
				}

				// The SqlCnn is filled only after every check has passed; the caller then passes
				// it to JMP9CONNECT.
				zaSqlCnn.atsDataSourceName = wlConnectionSrc;
				zaSqlCnn.atsUserID = wlConnectionUserid;
				zaSqlCnn.atsPassword = wlConnectionPassword;
				zaSqlCnn.atsCnnName = wlConnectionName;
				zaSqlCnn.atsServerName = wlConnectionServer;
				if (wlDefaultServer != null)
				{
					zaSqlCnn.atsDefaultConnFlg = true;
				}

				return COBOLFileIO.CBLIO_SUCCESS;
			}

			/// <summary>
			/// Loads the database driver for the connection's access mode into the application information
			/// </summary>
			/// <param name="zaili">ILI address</param>
			/// <param name="zaSqlBlock">SQLBLOCK memory address</param>
			/// <param name="zaSqlBaseInfo">SQL communication area address</param>
			/// <param name="zaSqlCnn">Connection Information Communications Area Address</param>
			public override void ysetasmbly(ILI zaili
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaSqlCnn)
			{
				// The access mode is settled first. The driver for that mode is then created once
				// and kept in asAsmObjList, and the check is repeated after locking so two threads
				// cannot both add it.
				SqlAppDomainInfo wlSqlAppDomainInfo = (SqlAppDomainInfo)zaili.ILILIAA.LIAPCBA.PCBWODBC;
				SqlThreadInfo wlDBInfo = (SqlThreadInfo)zaili.ILIRCBA.RCBWODBC;

				// implementation version 2.1.010 Start
				ygetAccessMode(zaili.ILILIAA.LIAPCBA, zaSqlCnn);
				// implementation version 2.1.010 End
				if (wlSqlAppDomainInfo.asAsmObjList.ContainsKey(zaSqlCnn.atsAccessMode) != true)
				{
					// Under APPLICATION scope the lock is skipped, because JMP9SQLI already holds
					// it during this call.
					if (wlSqlAppDomainInfo.asCnnScope != SqlCnn.SCOPE_TYPE_APPLICATION)
					{
						StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA
							, PCB.LOCK
			, PCB.SYNC_SQL_CONTROL);
					}
					try
					{
						if (wlSqlAppDomainInfo.asAsmObjList.ContainsKey(zaSqlCnn.atsAccessMode) != true)
						{
							IComDatabaseDriver wlAsmObj;

							ImplBase.ygetAsmObject(zaili.ILIRCBA
								, zaSqlCnn.atsAccessMode, out wlAsmObj);
							wlSqlAppDomainInfo.asAsmObjList.Add(zaSqlCnn.atsAccessMode, wlAsmObj);
						}
					}
					finally
					{
						if (wlSqlAppDomainInfo.asCnnScope != SqlCnn.SCOPE_TYPE_APPLICATION)
						{
							StaticLock.JMP1SSYC(zaili.ILILIAA.LIAPCBA
								, PCB.UNLOCK
			, PCB.SYNC_SQL_CONTROL);
						}
					}
				}
			}
			#endregion

			/// <summary>
			/// Create DB operation unit objects
			/// </summary>
			/// <param name="zarcb"></param>
			/// <param name="zaAccessType">Access type</param>
			/// <param name="zaIDrv">DB operation unit object address</param>

			public override void yinitstmt(RCB zarcb
				, string zaAccessType
				, out IComDatabaseDriver zaIDrv)
			{
				// The cached driver for the access type is returned. The result is null when the
				// application info, its driver list or that particular driver does not exist yet.
				SqlAppDomainInfo wlSqlAppDomainInfo = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;

				if (wlSqlAppDomainInfo == null)
				{
					zaIDrv = null;
					return;
				}

				if (wlSqlAppDomainInfo.asAsmObjList != null &&
					wlSqlAppDomainInfo.asAsmObjList.ContainsKey(zaAccessType))
				{
					zaIDrv = wlSqlAppDomainInfo.asAsmObjList[zaAccessType];
					return;
				}

				zaIDrv = null;
			}

			/// <summary> 
			/// Make sure to connect with the out-proc database to be connected
			/// </summary>
			/// <param name="zarcb">PCB</param> 
			/// <param name="zaSqlBlock">SQLBLOCK memory address</param> 
			/// <param name="zaSetCnn">Connection Information Communications Area Address</param> 
			/// <returns> 
			/// 0     : normal end 
			/// Other than 0  : Failure 
			/// </returns> 
			public override int ysetcnn(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, out SqlCnn zaSetCnn)
			{
				string wlCnnNm;
				string wlDefaultCnnNm;

				zaSetCnn = null;

				// With no open connections, SET CONNECTION fails at once with an invalid
				// connection state, and the current connection is cleared.
				if (zaSqlBaseInfo.atsCnnCount == 0)
				{
					SQLComproc.ycnnerr(zarcb, ref zaSqlBlock, SqlComServerMassage.SQLCONSTATE_INVALID);
					ysetNullConnect(zarcb, zaSqlBaseInfo);
					return -1;
				}
				// Only the first connection entry is examined. A named entry looks up atsSqlCnns
				// by its trimmed name, and the default entry looks up atsDefaultCnnName. Any other
				// kind leaves zaSetCnn null.
				switch (zaSqlBlock.zsConnection[0].SqlCommonInfoKind)
				{
					case 2:
						wlCnnNm = zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(	//2.1.057 changed
							zaSqlBlock.zsConnection[0].SqlHostVarCOBOL.Block, zaSqlBlock.zsConnection[0].SqlHostVarCOBOL.Offset,
							zaSqlBlock.zsConnection[0].SqlHostVarCOBOL.Length);
						wlCnnNm = wlCnnNm.Trim();
						zaSetCnn = (SqlCnn)zaSqlBaseInfo.atsSqlCnns[wlCnnNm];	//2.1.057 changed
						break;
					case SqlCommonInfo.SQL_CONNECTION_DEFAULT:
						wlDefaultCnnNm = zaSqlBaseInfo.atsDefaultCnnName;
						if (wlDefaultCnnNm != null)
						{
							zaSetCnn = (SqlCnn)zaSqlBaseInfo.atsSqlCnns[wlDefaultCnnNm];
						}

						break;
					default:
						break;
				}
				// An unknown name or a missing default connection fails the same way as having no
				// connections at all.
				if (zaSetCnn == null)
				{
					SQLComproc.ycnnerr(zarcb, ref zaSqlBlock, SqlComServerMassage.SQLCONSTATE_INVALID);
					ysetNullConnect(zarcb, zaSqlBaseInfo);
					return -1;
				}

				return COBOLFileIO.CBLIO_SUCCESS;
			}

			/// <summary> 
			/// Ensure that connections to the out-proc database be disconnected 
			/// </summary> 
			/// <param name="zarcb">PCB</param> 
			/// <param name="zaSqlBlock">SQLBLOCK memory address</param> 
			/// <param name="zaCurrentCnn">Current connection communications area address</param> 
			/// <returns> 
			/// 0     : normal end 
			/// Other than 0  : Failure 
			/// </returns> 
			public override int ydiscnn(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaCurrentCnn
				, ref Queue<SqlCnn> zsDisCnnADO
				, ref Queue<SqlCnn> zsDisCnnODBC)
			{
				IDictionaryEnumerator wlEnumerator;
				string wlGetCnnNm;
				SqlCnn wlTmpSqlCnn = null;

				// With no open connections, DISCONNECT fails with an invalid connection state, and
				// the current connection is left as it is.
				if (zaSqlBaseInfo.atsCnnCount == 0)
				{
					SQLComproc.ycnnerr(zarcb, ref zaSqlBlock, SqlComServerMassage.SQLCONSTATE_INVALID);
					return -1;
				}

				// The selected connections are queued by access mode. ADO.NET connections go to
				// one queue, and every other mode goes to the ODBC queue.
				switch (zaSqlBlock.zsConnection[0].SqlCommonInfoKind)
				{
					case SqlCommonInfo.SQL_CONNECTION_DEFAULT:
						if (zaSqlBaseInfo.atsDefaultCnnName != null)
						{
							wlTmpSqlCnn = (SqlCnn)zaSqlBaseInfo.atsSqlCnns[zaSqlBaseInfo.atsDefaultCnnName];
							if (wlTmpSqlCnn != null)
							{
								if (wlTmpSqlCnn.atsAccessMode == SqlCnn.ACCESS_MODE_ADONET)
								{
									zsDisCnnADO.Enqueue(wlTmpSqlCnn);
								}
								else
								{
									zsDisCnnODBC.Enqueue(wlTmpSqlCnn);
								}
							}
						}
						break;
					case 2:
						wlGetCnnNm = zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetString(	//2.1.057 changed
							zaSqlBlock.zsConnection[0].SqlHostVarCOBOL.Block, zaSqlBlock.zsConnection[0].SqlHostVarCOBOL.Offset,
							zaSqlBlock.zsConnection[0].SqlHostVarCOBOL.Length);
						wlGetCnnNm = wlGetCnnNm.Trim();

						wlTmpSqlCnn = (SqlCnn)zaSqlBaseInfo.atsSqlCnns[wlGetCnnNm]; //2.1.057 changed
						if (wlTmpSqlCnn != null)
						{
							if (wlTmpSqlCnn.atsAccessMode == SqlCnn.ACCESS_MODE_ADONET)
							{
								zsDisCnnADO.Enqueue(wlTmpSqlCnn);
							}
							else
							{
								zsDisCnnODBC.Enqueue(wlTmpSqlCnn);
							}
						}
						break;
					case 6:
						// This kind disconnects the current connection, and fails when there is
						// none.
						if (zaCurrentCnn == null)
						{
							SQLComproc.ycnnerr(zarcb, ref zaSqlBlock, SqlComServerMassage.SQLCONSTATE_INVALID);
							return -1;
						}
						wlTmpSqlCnn = zaCurrentCnn;
						if (wlTmpSqlCnn.atsAccessMode == SqlCnn.ACCESS_MODE_ADONET)
						{
							zsDisCnnADO.Enqueue(wlTmpSqlCnn);
						}
						else
						{
							zsDisCnnODBC.Enqueue(wlTmpSqlCnn);
						}
						break;
					case SqlCommonInfo.SQL_CONNECTION_ALL:
						// ALL queues every registered connection; an empty table is not treated as
						// an error here.
						wlEnumerator = zaSqlBaseInfo.atsSqlCnns.GetEnumerator();
						while (wlEnumerator.MoveNext())
						{
							wlTmpSqlCnn = (SqlCnn)wlEnumerator.Value;
							if (wlTmpSqlCnn != null)
							{
								if (wlTmpSqlCnn.atsAccessMode == SqlCnn.ACCESS_MODE_ADONET)
								{
									zsDisCnnADO.Enqueue(wlTmpSqlCnn);
								}
								else
								{
									zsDisCnnODBC.Enqueue(wlTmpSqlCnn);
								}
							}
						}
						break;

					default:
						return -1;
				}

				// For any single-connection kind, finding no connection sets an invalid connection
				// state and returns -1. The queues stay empty, so JMP9SQLI calls no driver.
				if ((wlTmpSqlCnn == null) && (zaSqlBlock.zsConnection[0].SqlCommonInfoKind != SqlCommonInfo.SQL_CONNECTION_ALL))
				{
					SQLComproc.ycnnerr(zarcb, ref zaSqlBlock, SqlComServerMassage.SQLCONSTATE_INVALID);
					return -1;
				}

				return COBOLFileIO.CBLIO_SUCCESS;
			}

			#region Virtual Method for ystusect
			/// <summary> 
			/// Make sure to Location Memory SQL Control 
			/// </summary> 
			/// <param name="zarcb">PCB</param> 
			/// <param name="zaSqlBlock">SQLBLOCK memory address</param> 
			/// <param name="zaSqlBaseInfo">SQLlocation of communication area address</param> 
			/// <param name="zaCurrentCnn">Current connection communications area address</param> 
			/// <returns> 
			/// CBLIO_SUCCESS  :Standard completion 
			/// </returns> 

			public override int ystusect(RCB zarcb
				, ref SqlBlock zaSqlBlock
				, out SqlBaseInfo zaSqlBaseInfo
				, out SqlCnn zaCurrentCnn)
			{
				SqlAppDomainInfo wlSqlAppDomainInfo;
				SqlThreadInfo wlSqlThreadInfo;
				SqlObjectInfo wlSqlObjectInfo;
				string wlMesBuf;
				int wl_i;
				bool wlflgAll = false; // v2.1.030

				zaCurrentCnn = null;
				wlSqlAppDomainInfo = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
				wlSqlThreadInfo = (SqlThreadInfo)zarcb.RCBWODBC;
				// v2.1.030 start
				if (zaSqlBlock.zsSystem != null)
				{
					// The system entries choose wlflgAll: kind 4 clears it and kind 5 sets it, and
					// the last such entry wins. The flag is then checked against the connection
					// scope below.
					for (wl_i = 0; wl_i < zaSqlBlock.zsSystem.Length; wl_i++)
					{
						switch (zaSqlBlock.zsSystem[wl_i].SqlCommonInfoKind)
						{
							case 4:
								wlflgAll = false;
								break;
							case 5:
								wlflgAll = true;
								break;
						}
					}
				}
				// v2.1.030 end
				switch (wlSqlAppDomainInfo.asCnnScope)
				{
					case SqlCnn.SCOPE_TYPE_APPLICATION:
						// Under APPLICATION scope the calling thread's own current connection wins
						// over the application-wide one. Both are read under the lock, because
						// other threads can change the shared info.
						StaticLock.JMP1SSYC(zarcb.RCBWPCBA
							, PCB.LOCK
							, PCB.SYNC_SQL_CONTROL);
						try
						{
							zaSqlBaseInfo = wlSqlAppDomainInfo;
							zaCurrentCnn = wlSqlThreadInfo.atsCurrenctCnn;
							if (zaCurrentCnn == null) {
								zaCurrentCnn = wlSqlAppDomainInfo.atsCurrenctCnn;
							}
						}
						finally
						{
							StaticLock.JMP1SSYC(zarcb.RCBWPCBA
								, PCB.UNLOCK
								, PCB.SYNC_SQL_CONTROL);
						}
						break;
					case SqlCnn.SCOPE_TYPE_THREAD:
						// THREAD scope abends when the flag is set, and OBJECT_INSTANCE scope
						// abends when it is clear, so the statement's declared level must match
						// the configured scope.
						if (wlflgAll == true) {  // v2.1.030
							wlMesBuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA,
								375,
								0,
								null,
								"INV-SCOPE-THREAD");
							Abend.JMP1ABND(zarcb.RCBWPCBA,
								375,
								wlMesBuf);
						}
						zaSqlBaseInfo = wlSqlThreadInfo;
						zaCurrentCnn = wlSqlThreadInfo.atsCurrenctCnn;
						break;

					case "OBJECT_INSTANCE":
						if (wlflgAll == false) {	// v2.1.030
							wlMesBuf = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA,
								375,
								0,
								null,
								"INV-SCOPE-OBJECT-INSTANCE");
							Abend.JMP1ABND(zarcb.RCBWPCBA,
								375,
								wlMesBuf);
						}
						// OBJECT_INSTANCE keeps a SqlObjectInfo in the object unit's
						// SqlLibraryInfo, created the first time it is needed, so connection state
						// goes with the object unit passed in.
						if (zaSqlBlock.zsObjectUnit.SqlLibraryInfo == null) {
							wlSqlObjectInfo = new SqlObjectInfo();
							zaSqlBlock.zsObjectUnit.SqlLibraryInfo = wlSqlObjectInfo;
						} else {
							wlSqlObjectInfo = (SqlObjectInfo)zaSqlBlock.zsObjectUnit.SqlLibraryInfo;
						}
						zaSqlBaseInfo = wlSqlObjectInfo;
						zaCurrentCnn = wlSqlObjectInfo.atsCurrenctCnn;
						break;

					// ysetpcb only stores the three known scopes, so any other value abends as
					// unreachable code.
					default:
						zaSqlBaseInfo = null;
						zaCurrentCnn = null;
						Abend.JMP1ABND(zarcb.RCBWPCBA
							, (int)CBLRTNRC.NOTREACHABLECODE
							, (string)null);
						break;
				}
				return COBOLFileIO.CBLIO_SUCCESS;
			}
			#endregion

			#region virtual method for yStaticLock
			public override void yStaticLock(RCB zarcb, int zaLockState, int zaLockIndex)
			{
				PCB wlPcb = zarcb.RCBWPCBA;

				// The lock is taken only under APPLICATION scope, where connection state is shared
				// across threads. Under the other scopes, JMP9SQLI runs its connect section
				// without it.
				if (((SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC).asCnnScope ==
					SqlCnn.SCOPE_TYPE_APPLICATION)
				{
					StaticLock.JMP1SSYC(wlPcb
						, zaLockState
						, zaLockIndex);
				}
			}
			#endregion

			#region virtual method for ystcnect
			public override void ystcnect(RCB zarcb
				, ref SqlBaseInfo zaSqlBaseInfo
				, SqlCnn zaSetCnn)
			{
				SqlAppDomainInfo wlSqlAppDomainInfo = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
				SqlThreadInfo wlSqlThreadInfo = (SqlThreadInfo)zarcb.RCBWODBC;

				// Under APPLICATION scope the current connection is set on both the shared info
				// and the calling thread, so ystusect's thread-first lookup finds it. Under other
				// scopes only the base info changes.
				if (wlSqlAppDomainInfo.asCnnScope == SqlCnn.SCOPE_TYPE_APPLICATION)
				{
					zaSqlBaseInfo.atsCurrenctCnn = zaSetCnn;
					wlSqlThreadInfo.atsCurrenctCnn = zaSetCnn;
				}
				else
				{
					zaSqlBaseInfo.atsCurrenctCnn = zaSetCnn;
				}
			}
			#endregion

			internal static void ysetNullConnect(RCB zarcb,
				SqlBaseInfo zaSqlBaseInfo)
			{
				SqlAppDomainInfo wlSqlAppDomainInfo = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
				SqlThreadInfo wlSqlThreadInfo = (SqlThreadInfo)zarcb.RCBWODBC;
				// The current connection is cleared on the same objects that ystcnect sets, so the
				// next statement finds no connection and reports an invalid state.
				if (wlSqlAppDomainInfo.asCnnScope == SqlCnn.SCOPE_TYPE_APPLICATION)
				{
					zaSqlBaseInfo.atsCurrenctCnn = null;
					wlSqlThreadInfo.atsCurrenctCnn = null;
				}
				else
				{
					zaSqlBaseInfo.atsCurrenctCnn = null;
				}
			}

			#region Virtual Method for yfreegc 
			internal override void yfreegc(RCB zarcb, IComDatabaseDriver zaIDrv) {
				// In out-proc mode JMP9SQLI calls this after each statement, and the cleanup is
				// handed to the driver's JMP9GCFREE.
				zaIDrv.JMP9GCFREE(zarcb);
			}

			#endregion
		}
	}
	//--- 2025/04/16 COBOL初回対応以前のため、修正対象外とする。↓
	#pragma warning restore CA1001
	//--- 2025/04/16 COBOL初回対応以前のため、修正対象外とする。↑

}
