using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Configuration;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Interfaces;
#if HP_UX
#elif LINUX
#elif AIX
#endif

using Pelvitia.COBOL.Configuration;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
	/// <summary>
	///     Interface definition for ADO.NET different parts
	/// </summary>
	public class ImplBase
	{
		public virtual int ysetmessfile(RCB zarcb, SqlCnn zaSqlCnn)
		{
			return 0;
		}

		public virtual int yinitialize(RCB zarcb)
		{
			return 0;
		}

		public virtual void yStaticLock(RCB zarcb, int zaLockState, int zaLockIndex)
		{
			return;
		}

		public virtual void yDynamicLock(RCB zarcb, int zaLockState, ref Object zaMutex)
		{
			return;
		}

		public virtual void ychkMarsInf(SqlCnn zaSqlCnn, string zaConnectionString)
		{
			return;
		}

		public virtual int yconnstr(RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlCnn zaSqlCnn, ref string zaConnectionString, out bool zaTransactionFlg, out bool zaIsolationFlg)
		{
			zaTransactionFlg = true;
			zaIsolationFlg = false;
			return 0;
		}

		public virtual void yJudgYukon(SqlCnn zaSqlCnn)
		{
			return;
		}

		public virtual int ygetprovider(RCB zarcb, SqlCnn zaSqlCnn)
		{
			return 0;
		}

		public virtual void ysetcurrent(RCB zarcb, SqlBaseInfo zsSqlBaseInfo, ref SqlCnn zaSqlCnn)
		{
			return;
		}
		public virtual void ySqlclrTransactErr(RCB zarcb, uint zaStmCode)
		{
			return;
		}
	}

	/// <summary>
	///     Interface defines the SQL CLR (Common Language Runtime) part
	/// </summary>

	public class ImplSQLCLR : ImplBase
	{
		public override int yconnstr(RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlCnn zaSqlCnn, ref string zaConnectionString, out bool zaTransactionFlg, out bool zaIsolationFlg)
		{
			int zrc = 0;

			zaSqlCnn.atsProviderFactory = SqlClientFactory.Instance;
			zaConnectionString = "context connection=true";
			zaSqlCnn.atsCnnName = zaConnectionString;

			zaTransactionFlg = false;
			zaIsolationFlg = false;

			return zrc;
		}

		public override void yJudgYukon(SqlCnn zaSqlCnn)
		{
			zaSqlCnn.IsYukonOrMore = true;
			return;
		}

		public override int ygetprovider(RCB zarcb, SqlCnn zaSqlCnn)
		{
			string zsMEssage;

			ICobolSqlProviderInfo zsDataProvider = new SqlClientProvider();
			if (zsDataProvider == null)
			{
				zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 372, 0U, null, "DataProvider");
				Abend.JMP1ABND(zarcb.RCBWPCBA, 372, zsMEssage);
				return -1;
			}
			zaSqlCnn.atsDataProvider = zsDataProvider;
			return 0;
		}

		public override void ysetcurrent(RCB zarcb, SqlBaseInfo zaSqlBaseInfo, ref SqlCnn zaSqlCnn)
		{
			zaSqlBaseInfo.atsCurrenctCnn = zaSqlCnn;

		}

		public override void ySqlclrTransactErr(RCB zarcb, uint zaStmCode)
		{
			string zsMEssage = null;

			if (zaStmCode == 31U)
			{
				zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 377, 0U, null, "COMMIT");
				Abend.JMP1ABND(zarcb.RCBWPCBA, 377, zsMEssage);
			}
			else
			{
				zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 377, 0U, null, "ROLLBACK");
				Abend.JMP1ABND(zarcb.RCBWPCBA, 377, zsMEssage);
			}
		}
	}

	/// <summary>
	///     Interface defines to ADO.NET
	/// </summary>
	public class ImplADONET : ImplBase
	{
		/// <summary>
		///      Message output file setting
		/// </summary>
		private void infoMsg(object sender, SqlInfoMessageEventArgs e)
		{
			System.Diagnostics.Trace.WriteLine(e.Message);
		}

		public override int ysetmessfile(RCB zarcb, SqlCnn zaSqlCnn)
		{
			SqlAppDomainInfo zsAppInfo = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
			SqlConnection zsSqlCnn = zaSqlCnn.atsSqlConnect as SqlConnection;

			if (zsAppInfo.asSqlclrMessageTraceFlg == true && zsSqlCnn != null)
			{
				zsSqlCnn.InfoMessage += new SqlInfoMessageEventHandler(infoMsg);
			}
			return 0;
		}

		public override int yinitialize(RCB zarcb)
		{
			string zsTraceFlg = null;

			string zsEnvName = COBOLEnvironment.JMP1GENV(zarcb.RCBWPCBA, "@CBR_SQL_MESSAGE_TRACE", 0U);
			SqlAppDomainInfo zsAppInfo = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;

			if (zsEnvName != null && zsEnvName.ToUpper() == "YES")
			{
				zsAppInfo.asSqlclrMessageTraceFlg = true;
			}

			return 0;
		}

		public override void yStaticLock(RCB zarcb, int zaLockState, int zaLockIndex)
		{
			PCB zdPCBAddr = zarcb.RCBWPCBA;

			if (((SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC).asCnnScope == "APPLICATION_DOMAIN")
			{
				StaticLock.JMP1SSYC(zdPCBAddr, zaLockState, zaLockIndex);
			}

			return;
		}

		public override void yDynamicLock(RCB zarcb, int zaLockState, ref Object zaMutex)
		{
			PCB zdPCBAddr = zarcb.RCBWPCBA;

			if (((SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC).asCnnScope == "APPLICATION_DOMAIN")
			{
				DynamicLock.JMP1DSYC(zdPCBAddr, zaLockState, ref zaMutex);
			}

			return;
		}

		public override int yconnstr(RCB zarcb, ref SqlBlock zaSqlBlock, ref SqlCnn zaSqlCnn, ref string zaConnectionString, out bool zaTransactionFlg, out bool zaIsolationFlg)
		{
			SqlAppDomainInfo zdSqlAppDomain = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
			SqlThreadInfo zdSqlThread = (SqlThreadInfo)zarcb.RCBWODBC;
			string zsProviderName = null;
			int zrc = 0;
			string zsTagName = null;
			string zsMEssage;

			DbConnectionStringBuilder zaDbConnectionStringBuilder = null;

			SortedDictionary<uint, uint> zaSqlOpeOption = new SortedDictionary<uint, uint>();
			SortedDictionary<uint, uint> zaSqlStmtOption = new SortedDictionary<uint, uint>();
			zrc = SqlAdonetOptions.ysetcopt(zarcb, ref zaSqlBlock, zaSqlCnn.atsServerName, ref zaSqlStmtOption, ref zaSqlOpeOption, out zaTransactionFlg, out zaIsolationFlg, zaSqlCnn);
			zaSqlCnn.atsSqlStmtOptions = zaSqlStmtOption;
			zaSqlCnn.atsSqlOpeOptions = zaSqlOpeOption;

			if (ConfigurationManager.ConnectionStrings[zaSqlCnn.atsDataSourceName] == null) { // no match for connection name props
				zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 372, 0U, null, "DataProvider");
				Abend.JMP1ABND(zarcb.RCBWPCBA, 372, zsMEssage);
				return -1;
			}
			zsProviderName = ConfigurationManager.ConnectionStrings[zaSqlCnn.atsDataSourceName].ProviderName;

			if (zsProviderName == null || zsProviderName == string.Empty) {	// provider not found in connection name
				zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 372, 0U, null, "DataProvider");
				Abend.JMP1ABND(zarcb.RCBWPCBA, 372, zsMEssage);
				return -1;
			}

			try {
				if (!zdSqlAppDomain.RegisteredProviders.Contains(zsProviderName))
				{
					zaSqlCnn.atsDataProvider.RegisterFactory(zsProviderName);
					zdSqlAppDomain.RegisteredProviders.Add(zsProviderName);
				}

				zaSqlCnn.atsProviderFactory = SqlProviderFactories.GetFactory(zsProviderName);
			} catch(Exception e) {
				zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 372, 0U, e, e.Message);
				Abend.JMP1ABND(zarcb.RCBWPCBA, 372, zsMEssage);
				return -1;
			}

			zaConnectionString = ConfigurationManager.ConnectionStrings[zaSqlCnn.atsDataSourceName].ConnectionString;

			if (zaSqlCnn.atsPassword != null || zaSqlCnn.atsUserID != null) {
				try {
					zaDbConnectionStringBuilder = zaSqlCnn.atsProviderFactory.CreateConnectionStringBuilder();
					zaDbConnectionStringBuilder.ConnectionString = zaConnectionString;
				} catch (Exception e) {
					zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 372, 0U, e, e.Message);
					Abend.JMP1ABND(zarcb.RCBWPCBA, 372, zsMEssage);
					return -1;
				}
				if (zaSqlCnn.atsUserID != null) {
					if (zaDbConnectionStringBuilder.ContainsKey("UID")) {
						zsTagName = "UID";
						zaDbConnectionStringBuilder.Remove(zsTagName);
						zaDbConnectionStringBuilder.Add(zsTagName, zaSqlCnn.atsUserID);
					} else if (zaDbConnectionStringBuilder.ContainsKey("user id")) {
						zsTagName = "user id";
						zaDbConnectionStringBuilder.Remove(zsTagName);
						zaDbConnectionStringBuilder.Add(zsTagName, zaSqlCnn.atsUserID);
					}
					else {
						zsTagName = ygetUserID(zarcb, zaSqlCnn, zsProviderName);
						if (zsTagName != null) {
							zaDbConnectionStringBuilder.Add(zsTagName, zaSqlCnn.atsUserID);
						}
					}
				}
				if (zaSqlCnn.atsPassword != null) {

					zsTagName = null;
					if (zaDbConnectionStringBuilder.ContainsKey("PWD")) {
						zsTagName = "PWD";
						zaDbConnectionStringBuilder.Remove(zsTagName);
						zaDbConnectionStringBuilder.Add(zsTagName, zaSqlCnn.atsPassword);
					}
					else if (zaDbConnectionStringBuilder.ContainsKey("password")) {
						zsTagName = "password";
						zaDbConnectionStringBuilder.Remove(zsTagName);
						zaDbConnectionStringBuilder.Add(zsTagName, zaSqlCnn.atsPassword);
					}
					else {
						zsTagName = ygetPassword(zarcb, zaSqlCnn, zsProviderName);
						if (zsTagName != null) {
							zaDbConnectionStringBuilder.Add(zsTagName, zaSqlCnn.atsPassword);
						}
					}
				}

				try {
					zaConnectionString = zaDbConnectionStringBuilder.ConnectionString;
				} catch (Exception e) {
					zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 372, 0U, e, e.Message);
					Abend.JMP1ABND(zarcb.RCBWPCBA, 372, zsMEssage);
					return -1;
				}

			}
			return zrc;
		}

		internal string ygetUserID(RCB zarcb, SqlCnn zaSqlCnn, string zaProviderName)
		{
			string zsTagName = null;
			switch (zaProviderName) {

			case "System.Data.SqlClient":
			case "System.Data.OleDb":
			case "System.Data.OracleClient":
			case "Microsoft.Data.SqlClient":
				zsTagName = "User ID";
				break;

			case "System.Data.Odbc":
				zsTagName = "UID";
				break;

			default:
				if (SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, zaSqlCnn.atsServerName, "@SQL_USERID_KEYWORD", out zsTagName, null, 3) <= 0) {
					zsTagName = null;
				}
				break;
			}
			return zsTagName;
		}

		internal string ygetPassword(RCB zarcb, SqlCnn zaSqlCnn, string zaProviderName)
		{
			string zsTagName = null;
			switch (zaProviderName) {

			case "System.Data.SqlClient":
			case "System.Data.OleDb":
			case "System.Data.OracleClient":
			case "Microsoft.Data.SqlClient":
				zsTagName = "Password";
				break;

			case "System.Data.Odbc":
				zsTagName = "PWD";
				break;

			default:
				if (SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, zaSqlCnn.atsServerName, "@SQL_PASSWORD_KEYWORD", out zsTagName, null, 3) <= 0) {
					zsTagName = null;
				}
				break;
			}
			return zsTagName;
		}

		public override void yJudgYukon(SqlCnn zaSqlCnn)
		{
			try {
				DataTable schTable = zaSqlCnn.atsSqlConnect.GetSchema(DbMetaDataCollectionNames.DataSourceInformation);
				zaSqlCnn.atsDatabaseName = schTable.Rows[0][DbMetaDataColumnNames.DataSourceProductName] as string;
				zaSqlCnn.atsDatabaseVersion = schTable.Rows[0][DbMetaDataColumnNames.DataSourceProductVersion] as string;

				if (zaSqlCnn.atsDatabaseName.Equals("Microsoft SQL Server", StringComparison.Ordinal)) {
					if (Convert.ToInt32(zaSqlCnn.atsDatabaseVersion.Substring(0, zaSqlCnn.atsDatabaseVersion.IndexOf('.'))) >= 9) {
						zaSqlCnn.IsYukonOrMore = true;
					}
				}
			}
			catch {
				;	// do nothing here
			}

			return;

		}

		public override void ychkMarsInf(SqlCnn zaSqlCnn, string zaConnectionString)
		{
			if (zaSqlCnn.atsSqlConnect as SqlConnection != null && zaSqlCnn.IsYukonOrMore) {
				DbConnectionStringBuilder zsConnBuilder = zaSqlCnn.atsProviderFactory.CreateConnectionStringBuilder();
				zsConnBuilder.ConnectionString = zaConnectionString;

				if (zsConnBuilder.ContainsKey("MultipleActiveResultSets") && zsConnBuilder["MultipleActiveResultSets"] is bool  &&
					(bool)zsConnBuilder["MultipleActiveResultSets"] == true) {

					zaSqlCnn.IsMarsOpt = true;
				}
			}

			return;
		}

		public override int ygetprovider(RCB zarcb, SqlCnn zaSqlCnn)
		{
			string zsMEssage;
			ICobolSqlProviderInfo zsDataProvider = null;
			string zsProviderName = null;
			string zsErrTag = null;

			try {
				zsProviderName = ConfigurationManager.ConnectionStrings[zaSqlCnn.atsDataSourceName].ProviderName;
				zsErrTag = string.Format("DataProvider[{0}]", zsProviderName);

				System.Type zsDataProviderType = ConfigurationService.GetAdonetProviderInfoPluginType(zsProviderName);
				if (zsDataProviderType != null) {
					zsDataProvider = Activator.CreateInstance(zsDataProviderType) as ICobolSqlProviderInfo;
				}

				if (zsDataProvider == null) {
					zsErrTag = string.Format("DataProvider Extension[{0}]", zsProviderName);
					SqlAdonetDataProvider.ygetExtensionDataProvider(zarcb, zaSqlCnn, zsProviderName, out zsDataProvider);
				}
			} catch (Exception e) {
				zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 372, 0U, e, zsErrTag);
				Abend.JMP1ABND(zarcb.RCBWPCBA, 372, zsMEssage);
				return -1;
			}

			if (zsDataProvider == null) {
				zsMEssage = COBOLMessage.JMP1MESS(zarcb.RCBWPCBA, 372, 0U, null, zsErrTag);
				Abend.JMP1ABND(zarcb.RCBWPCBA, 372, zsMEssage);
				return -1;
			}
			zaSqlCnn.atsDataProvider = zsDataProvider;
			return 0;
		}

		public override void ysetcurrent(RCB zarcb, SqlBaseInfo zaSqlBaseInfo, ref SqlCnn zaSqlCnn)
		{
			SqlAppDomainInfo zdSqlAppDomain = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;

			SqlThreadInfo zdSqlThread = (SqlThreadInfo)zarcb.RCBWODBC;

			if (zdSqlAppDomain.asCnnScope == "APPLICATION_DOMAIN"){
				zaSqlBaseInfo.atsCurrenctCnn = zaSqlCnn;
				zdSqlThread.atsCurrenctCnn = zaSqlCnn;
			}
			else {

				zaSqlBaseInfo.atsCurrenctCnn = zaSqlCnn;
			}
			return;
		}
	}
}
