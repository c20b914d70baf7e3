/*
 * Reports an SQL error back to a COBOL program by filling the SQLSTATE, message and SQLCODE host
 * variables listed in the block's system entries. Each such area is first reset, then a
 * five-character state string, a numeric code and a message text are derived from the exception
 * code. Provider errors take these from the active connection's data provider, two other classes
 * get fixed codes, and internal codes are looked up in a switch. The results are copied into the
 * host variables and also kept as byte arrays in the per-run SQL thread info taken from the RCB.
 * The method returns CobolReturnCode.SUCCESS on every path, so callers learn of the error only
 * through the host variables.
 */
using System;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
	// ********************************************************************************
	/// <summary>
	/// SQL Interface Utilities
	/// </summary>
	// ********************************************************************************
	public static partial class SQLAssist
	{

		// ********************************************************************************
		/// <summary>
		/// SQL-SQLCA-Information Set Server
		/// </summary>
		/// 
		/// <param name="zarcb">
		/// RCB
		/// </param>
		/// <param name="zaSqlBlock">
		/// Sql Block
		/// </param>
		/// <param name="zasqlerr">
		/// Error
		/// </param>
		/// <param name="zaexpcode">
		/// Exception Code
		/// </param>
		/// <param name="zacurnameflag">
		/// Cursol Information Append Flag
		/// </param>
		/// 
		/// <returns>
		/// Return Code
		/// </returns>
		// ********************************************************************************
		public static
		int yerrmsg(RCB zarcb, ref SqlBlock zaSqlBlock, Exception zasqlerr, int zaexpcode, bool zacurnameflag)
		{
			SqlThreadInfo tssqltls;
			int narrayno;
			string grescodestr = null;
			string grmessage = null;
			int grescode = CSC.CSC_SUCCESS;
			// Holds the SQLCODE bytes after reordering for a host variable that is not of type 35.
			byte[] grbinarycode = new byte[4];
			int gxindex;
			// Set by the data provider when its message must be wrapped with catalog text 19.
			bool ulocalgetflag = false;

			// The thread info keeps the last SQLSTATE, message and SQLCODE bytes written by this
			// method.
			tssqltls = (SqlThreadInfo)zarcb.RCBWODBC;

			// With no system host variables there is nothing to fill, so the method returns before
			// touching any area.
			if (zaSqlBlock.zsSystem == null)
			{
				return (CobolReturnCode.SUCCESS);
			}

			//==================================================================
			// hostvar area initialization
			//==================================================================
			for (narrayno = 0; narrayno < zaSqlBlock.zsSystem.Length; narrayno++)
			{
				// Resetting first matters because the later copies may write fewer bytes than the
				// area holds; for example a 10-byte message in an 80-byte area leaves the last 70
				// bytes as the blanks set here.
				switch (zaSqlBlock.zsSystem[narrayno].SqlCommonInfoKind)
				{
					// The SQLSTATE area is filled with the character '0', not binary zero.
					case SqlBaseInfo.SQL_IND_SQLSTATE:
						ByteBlock.Set(
							   zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Block,
							   zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Offset
								,
							   (byte)'0',
							   zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Length
							   );
						break;

					case SqlBaseInfo.SQL_IND_SQLMSG:
						ByteBlock.Set(
								zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Block,
								zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Offset,
								(byte)' ',
								zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Length
								);
						break;

					// SQLCODE is binary, so it is cleared with zero bytes.
					case SqlBaseInfo.SQL_IND_SQLCODE:
						ByteBlock.Set(
								zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Block,
								zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Offset,
								(byte)0,
								zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Length
								);
						break;
				}
			}

			// Provider errors get the state string, numeric code, message and local-message flag
			// from the provider's SetErrorInformation, all through ref parameters.
			if (zaexpcode == SqlBaseInfo.GDBCERRORCODE && zasqlerr != null)
			{
				// The thread's current connection is used when present; otherwise the connection
				// held by the object unit's SQL library info is used.
				if (tssqltls.atsCurrenctCnn != null)
				{
					tssqltls.atsCurrenctCnn.atsDataProvider.SetErrorInformation(zasqlerr, ref grescodestr, ref grescode, ref grmessage, ref ulocalgetflag);
				}
				else
				{
					((SqlBaseInfo)zaSqlBlock.zsObjectUnit.SqlLibraryInfo).atsCurrenctCnn.atsDataProvider.SetErrorInformation(zasqlerr, ref grescodestr, ref grescode, ref grmessage, ref ulocalgetflag);
				}

				// With cursor name "C1" and message "X" the result is "Cursor_Name:C1' 'X".
				if (zacurnameflag && zaSqlBlock.zsCursorName != null)
				{
					grmessage = ("Cursor_Name:" + zaSqlBlock.zsCursorName.SqlStatementString + "' '" + grmessage);
				}

				// The provider asked for its message to be prefixed with catalog text 19 and
				// closed with a quote.
				if (ulocalgetflag)
				{
					grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 19) + grmessage + "'");
				}
			}
			else if (zaexpcode == SqlBaseInfo.GDAAGERRORCODE && zasqlerr != null)
			{
				// This class of error always reports the same numeric code and state string, with
				// the exception's own message.
				grescode = -999999993;
				grescodestr = "9999F";
				grmessage = zasqlerr.Message;

				if (zacurnameflag && zaSqlBlock.zsCursorName != null)
				{
					grmessage = ("Cursor_Name:" + zaSqlBlock.zsCursorName.SqlStatementString + "' '" + grmessage);
				}
				grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 19) + grmessage + "'");
			}
			else if (zaexpcode == SqlBaseInfo.GDAAOTHERCODE && zasqlerr != null)
			{
				// Unlike the branch above, this one uses catalog text 26 and inserts " '" between
				// the catalog text and the message.
				grescode = -999999980;
				grescodestr = "9999H";
				grmessage = zasqlerr.Message;

				if (zacurnameflag && zaSqlBlock.zsCursorName != null)
				{
					grmessage = ("Cursor_Name:" + zaSqlBlock.zsCursorName.SqlStatementString + "' '" + grmessage);
				}
				grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 26) + " '" + grmessage + "'");
			}
			else
			{

				//==================================================================
				// internal error code for others
				//==================================================================
				switch (zaexpcode)
				{
					// Each internal code reports itself as the numeric code, together with a state
					// string and a catalog message; the catalog numbers do not follow the case
					// order, for example the RPC error uses 14.
					case CSC.SS_NO_SUPPORTED:
						grescode = CSC.SS_NO_SUPPORTED;
						grescodestr = CSC.GDBC_E_NoSupported;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 1));
						break;
					case CSC.SS_NO_FIND:
						grescode = CSC.SS_NO_FIND;
						grescodestr = CSC.GDBC_E_NoFind;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 2));
						break;
					case CSC.SS_INVALID_HANDLE:
						grescode = CSC.SS_INVALID_HANDLE;
						grescodestr = CSC.GDBC_E_InvalidHandle;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 3));
						break;
					case CSC.SS_CONNECT_SEQUENCE_OVER:
						grescode = CSC.SS_CONNECT_SEQUENCE_OVER;
						grescodestr = CSC.GDBC_E_ConnectSequenceOver;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 4));
						break;
					case CSC.SS_NET_ERROR:
						grescode = CSC.SS_NET_ERROR;
						grescodestr = CSC.GDBC_E_NetError;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 5));
						break;
					case CSC.SS_NET_ERR:
						grescode = CSC.SS_NET_ERR;
						grescodestr = CSC.GDBC_E_NetErr;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 6));
						break;
					case CSC.SS_NET_SEND_EXCEPT:
						grescode = CSC.SS_NET_SEND_EXCEPT;
						grescodestr = CSC.GDBC_E_NetSendExcept;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 7));
						break;
					case CSC.SS_NET_ERRORINTR:
						grescode = CSC.SS_NET_ERRORINTR;
						grescodestr = CSC.GDBC_E_NetErrorIntr;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 8));
						break;
					case CSC.SS_NET_ERROR_ABORT:
						grescode = CSC.SS_NET_ERROR_ABORT;
						grescodestr = CSC.GDBC_E_NetError_Abort;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 9));
						break;
					case CSC.SS_NET_ERRORNOBUF:
						grescode = CSC.SS_NET_ERRORNOBUF;
						grescodestr = CSC.GDBC_E_NetErrorNoBuf;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 10));
						break;
					case CSC.SS_NET_ERRORNOMEM:
						grescode = CSC.SS_NET_ERRORNOMEM;
						grescodestr = CSC.GDBC_E_NetErrorNoMem;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 11));
						break;
					case CSC.SS_NET_CONREFUSED:
						grescode = CSC.SS_NET_CONREFUSED;
						grescodestr = CSC.GDBC_E_NetConRefused;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 12));
						break;
					case CSC.SS_OTHER_ERROR:
						grescode = CSC.SS_OTHER_ERROR;
						// Some codes use a literal state string instead of a CSC constant.
						grescodestr = "999SE";
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 13));
						break;
					case CSC.SS_SERVER_OLD_VERSION:
						grescode = CSC.SS_SERVER_OLD_VERSION;
						grescodestr = CSC.GDBC_E_ServerOldVersion;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 15));
						break;
					case CSC.SS_SERVER_NOT_SUPPORVERSION:
						grescode = CSC.SS_SERVER_NOT_SUPPORVERSION;
						grescodestr = "999SH";
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 16));
						break;
					case CSC.SS_NSERVER_OLD_VERSION:
						grescode = CSC.SS_NSERVER_OLD_VERSION;
						grescodestr = "999SI";
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 17));
						break;
					case CSC.SS_SVAR_NULL:
						grescode = CSC.SS_SVAR_NULL;
						grescodestr = CSC.GDBC_E_Svar_Null;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 18));
						break;
					case CSC.SS_RPC_ERROR:
						grescode = CSC.SS_RPC_ERROR;
						grescodestr = CSC.GDBC_E_RPCError;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 14));
						break;
					case CSC.SS_SERVER_OLD_VERSION_GDAA:
						grescode = CSC.SS_SERVER_OLD_VERSION_GDAA;
						grescodestr = CSC.GDBC_E_OldServerVersion;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 21));
						break;
					case CSC.SS_NSERVER_OLD_VERSION_GDAA:
						grescode = CSC.SS_NSERVER_OLD_VERSION_GDAA;
						grescodestr = CSC.GDBC_E_OldClientVersion;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 23));
						break;
					case CSC.SS_CONNECTION_DENIED:
						grescode = CSC.SS_CONNECTION_DENIED;
						grescodestr = CSC.GDBC_E_ConnectionDenied;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 24));
						break;
					case CSC.CSC_RECONECT:
						grescodestr = CSC.GDBC_E_CSC_RECONECT;
						grescode = CSC.CSC_RECONECT;
						grmessage = (COBOLMessage.JMP0LCSG(zarcb.RCBWPCBA, COBOLMessage.LCSGMode.LSSTRGET, COBOLMessage.LCSGCallModule.ODBC, 25));
						break;
				}//switch (zaexpcode)
			}

			// Left-pads the state string with '0' to five characters, so "42" becomes "00042";
			// longer strings are left as they are.
			if (grescodestr.Length < 5)
			{
				for (; grescodestr.Length < 5; grescodestr = "0" + grescodestr)
				{
				}
			}

			//==================================================================
			// hostvar area setting
			//==================================================================
			for (narrayno = 0; narrayno < zaSqlBlock.zsSystem.Length; narrayno++)
			{
				switch (zaSqlBlock.zsSystem[narrayno].SqlCommonInfoKind)
				{
					case SqlBaseInfo.SQL_IND_SQLSTATE:
						// The state string is encoded as ASCII, and only CSC.SIZE_SQLSTATE bytes
						// are copied into the host area.
						tssqltls.tsSqlState = System.Text.Encoding.ASCII.GetBytes(grescodestr);
						ByteBlock.Copy(
							   zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Block,
							   zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Offset,
							   tssqltls.tsSqlState, 0, CSC.SIZE_SQLSTATE
							);
						break;

					case SqlBaseInfo.SQL_IND_SQLMSG:
						// With no message the area keeps the blanks written during the reset.
						if (grmessage == null)
						{
							break;
						}

						// The message is encoded with the run unit's encoding, so the byte count
						// can differ from the character count.
						tssqltls.tsSqlMsg = zarcb.RCBWCILI.ILILIAA.LIAENCODING_X.GetBytes(grmessage);
						// The copy is limited to the smaller of the two lengths, so a long message
						// is cut at the host area's length and a short one leaves trailing blanks;
						// equal lengths take the else branch with the same result.
						if (zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Length > tssqltls.tsSqlMsg.Length)
						{
							ByteBlock.Copy(
									zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Block,
									zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Offset, tssqltls.tsSqlMsg, 0, tssqltls.tsSqlMsg.Length);
						}
						else
						{
							ByteBlock.Copy(
									zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Block,
									zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Offset, tssqltls.tsSqlMsg, 0, zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Length);
						}
						break;

					case SqlBaseInfo.SQL_IND_SQLCODE:
						// BitConverter yields the bytes in the machine's byte order, for example
						// 100 as 64 00 00 00 on a little-endian machine.
						tssqltls.tsSqlCode = BitConverter.GetBytes(grescode);
						// A host variable whose type byte is 35 receives the bytes in machine
						// order; every other type gets them reversed.
						if ((zaSqlBlock.zsSystem[narrayno].SqlTipb & 255u) == 35u)
						{
							ByteBlock.Copy(
									zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Block,
									zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Offset, tssqltls.tsSqlCode, 0, GDBC_SQLCODE_SIZE);
						}

						else
						{
							// Reversal turns 64 00 00 00 into 00 00 00 64; grbinarycode holds four
							// bytes, so GDBC_SQLCODE_SIZE must not exceed four.
							for (gxindex = 0; gxindex < GDBC_SQLCODE_SIZE; gxindex++)
							{
								grbinarycode[gxindex] = tssqltls.tsSqlCode[(GDBC_SQLCODE_SIZE - 1) - gxindex];
							}
							ByteBlock.Copy(
									zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Block,
									zaSqlBlock.zsSystem[narrayno].SqlHostVarCOBOL.Offset, grbinarycode, 0, GDBC_SQLCODE_SIZE);
						}
						break;
				}
			}

			// The error is reported through the host variables, so the return code stays SUCCESS.
			return (CobolReturnCode.SUCCESS);

		}//static public int yerrmsg
	}
}
