using System;
using System.Text;
using Pelvitia.COBOL.Tools.Configuration;
using System.IO;
using System.Xml;
using Pelvitia.COBOL.Configuration;

namespace Pelvitia.COBOL.Tools.Configuration
{
	/// <summary>
	/// Static class of utilities
	/// </summary>
	public static class Utilities
	{
		/// <summary>
		/// Create a temporary configuration file, either empty or copied from a base configuration file.
		/// </summary>
		/// <param name="baseFile">Name of the base configuration file.</param>
		/// <returns>Configuration file.</returns>
		public static string CreateTempConfigFile(string baseFile)
		{
			// GetTempFileName creates an empty file, and the code below overwrites it, so the
			// caller owns the file and must delete it.
			string result = Path.GetTempFileName();
			if (baseFile == null)
			{
				XmlDocument doc = new XmlDocument();
				XmlDeclaration decl = doc.CreateXmlDeclaration("1.0", null, null);
				decl.Encoding = "utf-8";
				doc.AppendChild(decl);
				XmlElement root = doc.CreateElement("configuration");
				doc.AppendChild(root);
				doc.Save(result);
			}
			else
			{
				// overwrite is true because the temp file already exists.
				File.Copy(baseFile, result, true);
			}

			return result;
		}

		/// <summary>
		/// Create an empty temporary configuration file.
		/// </summary>
		/// <returns>Configuration file.</returns>
		public static string CreateTempConfigFile()
		{
			return CreateTempConfigFile(null);
		}

		/// <summary>
		/// Copies the entries from an EntryFile to an EntrySettingsSection.
		/// </summary>
		/// <param name="entfile">Name of the entry file.</param>
		/// <param name="entrySettings">Entry settings section to copy into.</param>
		public static void EntryFileToEntrySettings(string entfile, EntrySettingsSection entrySettings)
		{
			// Section names ignore case, so "[entry]" also matches "ENTRY"; keys are
			// case-sensitive. If no ENTRY section exists, the indexer throws KeyNotFoundException.
			PrivateProfile entProfile = new PrivateProfile(false, true);
			entProfile.Open(entfile);
			foreach(string ent in entProfile["ENTRY"].AllKeys)
			{
				entrySettings.Entries.Add(ent, entProfile["ENTRY"][ent]);
			}
		}

		/// <summary>
		/// Copies the entries from an ODBC.INI file to an SqlSettingsSectionGroup.
		/// </summary>
		/// <param name="inffile">Name of the ODBC.INI file.</param>
		/// <param name="sqlSettings">SQL setting section group to copy into.</param>
		public static void OdbcInfToSqlSettings(string inffile, SqlSettingsSectionGroup sqlSettings)
		{
			PrivateProfile odbcProfile = new PrivateProfile(false, false);
			odbcProfile.Open(inffile);
			bool serverListSection = odbcProfile.ContainsKey("SERVER LIST");
			if (serverListSection)
			{
				// The names in SERVER LIST are the keys of that section. Its values are ignored,
				// and names with no matching section are skipped.
				foreach(string section in odbcProfile["SERVER LIST"])
				{
					if (odbcProfile.Contains(section))
					{
						SqlServerElement se = CreateSqlServerElement(odbcProfile, section);
						sqlSettings.ServerList.Servers.Add(se);
					}
				}
			}

			foreach(string section in odbcProfile.Sections)
			{
				// Lines above the first header are never migrated.
				if (!section.Equals(PrivateProfile.DefaultSection, StringComparison.InvariantCultureIgnoreCase))
				{
					switch (section.ToUpper())
					{
						case "SERVER LIST" :
							// ignore this section
							break;
						case "CONNECTION_SCOPE" :
							foreach (string key in odbcProfile[section].AllKeys)
							{
								string newval = odbcProfile[section][key];
								if (key.Equals("@SQL_CONNECTION_SCOPE", StringComparison.InvariantCultureIgnoreCase) &&
									newval.Equals("PROCESS", StringComparison.InvariantCultureIgnoreCase))
								{
									// PROCESS scope becomes APPLICATION_DOMAIN; other values are
									// copied as they are.
									newval = "APPLICATION_DOMAIN";
								}
								sqlSettings.ConnectionScope.Informations.Add(key, newval);
							}
							break;
						case "CONNECTION_POOLING" :
							foreach (string key in odbcProfile[section].AllKeys)
							{
								sqlSettings.ConnectionPooling.Informations.Add(key, odbcProfile[section][key]);
							}
							break;
						case "SQL_DEFAULT_INF" :
							foreach (string key in odbcProfile[section].AllKeys)
							{
								sqlSettings.SqlDefaultInf.Informations.Add(key, odbcProfile[section][key]);
							}
							break;
						default :
							// When no SERVER LIST exists, every section not handled above is
							// treated as a server. When SERVER LIST does exist, only the sections
							// it lists are added.
							if (serverListSection == false)
							{
								SqlServerElement se = CreateSqlServerElement(odbcProfile, section);
								sqlSettings.ServerList.Servers.Add(se);
							}
							break;
					}
				}
			}

			// Check that there are some elements in SqlSettings.
			// If not, create minimal SQL_DEFAULT_INF and CONNECTION_SCOPE.
			if (sqlSettings.ConnectionScope.Informations.Count == 0)
			{
				sqlSettings.ConnectionScope.Informations.Add("@SQL_CONNECTION_SCOPE", "APPLICATION_DOMAIN");
			}
			if (sqlSettings.SqlDefaultInf.Informations.Count == 0)
			{
				sqlSettings.SqlDefaultInf.Informations.Add("@SQL_SERVER", "");
				sqlSettings.SqlDefaultInf.Informations.Add("@SQL_USERID", "");
				sqlSettings.SqlDefaultInf.Informations.Add("@SQL_PASSWORD", "");
			}
		}

		/// <summary>
		/// Create an SqlServerElement from an ODBC.INI section.
		/// </summary>
		/// <param name="odbcProfile">Profile read from the ODBC.INI file.</param>
		/// <param name="section">Name of the server section.</param>
		/// <returns>The new SqlServerElement.</returns>
		private static SqlServerElement CreateSqlServerElement(PrivateProfile odbcProfile, string section)
		{
			// The section name is used both as the server name and as the last argument; the
			// provider is always "odbc".
			SqlServerElement se = new SqlServerElement(section, "odbc", section);
			// convert to ODBC.INI keys and values into OPen Database keys and values.
			foreach(string key in odbcProfile[section].AllKeys)
			{
				string val = odbcProfile[section][key];
				switch (key.ToUpper())
				{
					case "@SQL_VALUE_N_PADDING" :
						// Only OFF is converted. Every other padding value is copied unchanged.
						if (val.Equals("OFF", StringComparison.InvariantCultureIgnoreCase))
						{
							val = "SPACE_OF_SPECIFICATION";
						}
						break;
					case "@SQL_TARGET_N_PADDING" :
						if (val.Equals("OFF", StringComparison.InvariantCultureIgnoreCase))
						{
							val = "SPACE_OF_SPECIFICATION";
						}
						break;
				}
				se.Informations.Add(key, val);
			}

			return se;
		}
	}
}
