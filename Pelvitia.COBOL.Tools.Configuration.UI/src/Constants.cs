/*
 * Shared string constants and one regex for the configuration tool. They cover section names, a
 * change marker, option names, base names for newly created items, and slash-separated template
 * paths with their element names.
 */
using System.Text.RegularExpressions;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
	/// <summary>
	/// 定数
	/// </summary>
	internal static class Constants
	{
        /// <summary>プリンタ名プレフィクス</summary>
        public const string PRTNAMESelection = "PRTNAME:";

		/// <summary>SERVERプレフィクス</summary>
		public const string serverSectionBase = "SERVER";

		/// <summary>SERVER LISTプレフィクス</summary>
		public const string serverListSection = "SERVER LIST";
		public const string sqlDefaultInfSection = "SQL_DEFAULT_INF";
		public const string connectionScopeSection = "CONNECTION_SCOPE";
		public const string connectionPoolingSection = "CONNECTION_POOLING";

		/// <summary>データベース情報に変更があったことを意味する文字列</summary>
		public const string changed = "*";

        public const string AppSettingsOption = "AppSettings";
        public const string ImportOption = "Import:";
        public const string AutoSaveOption = "AutoSave";
        public const string WorkdirOption = "Workdir:";
        public const string ExportOption = "Export";
        public const string ConnectionPoolingOption = "ConnectionPooling";

		/// <summary>
		/// Anchored at the start and case-insensitive: "LPT1:", "com:" and "COM12:x" match, while
		/// "LPT1" without a colon and "XLPT1:" do not.
		/// </summary>
		public static readonly Regex RegPortName = new Regex("^(LPT|COM)[0-9]*:", RegexOptions.IgnoreCase);

		/// <summary>
		/// Bases for the names given to new items; newServerNameBase holds the same text as
		/// serverSectionBase.
		/// </summary>
		public const string newServerNameBase = @"SERVER";
		public const string newEntryNameBase = @"ENTRY";
        public const string newEnvironmentNameBase = @"NEWENV";
		public const string newOptionNameBase = @"OPTION";
		public const string newSqlInfoBase = @"NEWINFO";

        /// <summary>
        /// Relative paths with '/' separators, with the SQL settings grouped under
        /// templates/sqlSettings.
        /// </summary>
        public const string TemplatesAppSettingsPath = @"templates/appSettings";
        public const string TemplatesEnvironmentSettingsPath = @"templates/environmentSettings";
        public const string TemplatesSqlConnectionScopePath = @"templates/sqlSettings/connectionScope";
        public const string TemplatesSqlConnectionPoolingPath = @"templates/sqlSettings/connectionPooling";
        public const string TemplatesSqlDefaultInfPath = @"templates/sqlSettings/sqlDefaultInf";
        public const string TemplatesSqlServerListPath = @"templates/sqlSettings/serverList";
        public const string TemplatesSqlCommonInfPath = @"templates/sqlSettings/sqlCommonInf";
        public const string TemplatesSqlOptionInfPath = @"templates/sqlSettings/sqlOptionInf";
        /// <summary>
        /// The server and option element names hold identical values but are kept as separate
        /// constants.
        /// </summary>
        public const string TemplatesSqlServerElementDefaultName = @"templates";
        public const string TemplatesSqlServerElementOdbcName = @"odbc";
        public const string TemplatesSqlServerElementAdoNetName = @"adonet";
        public const string TemplatesSqlOptionElementDefaultName = @"templates";
        public const string TemplatesSqlOptionElementOdbcName = @"odbc";
        public const string TemplatesSqlOptionElementAdoNetName = @"adonet";
	}
}
