using System.Collections.Specialized;
using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Provides methods for reading and managing configuration settings for applications compiled with Pelvitia COBOL.
    /// </summary>
    /// <remarks>The ConfigurationService class offers static methods to access various configuration sections
    /// related to Pelvitia COBOL applications, including product information, runtime environment settings, entry settings,
    /// extensions, and SQL configuration. These methods allow applications to discover and load configuration values
    /// defined in standard .NET configuration files, enabling tailored behavior and integration with COBOL modules. All
    /// methods return null if the requested section or entry is not present in the configuration
    /// files.</remarks>
    public static class ConfigurationService
    {
        /// <summary>
        /// Gets the installation information for the specified product version.
        /// </summary>
        /// <param name="version">The version string of the product for which to retrieve installation information.</param>
        /// <returns>A collection of key-value pairs containing the installation settings for the specified product version. Returns
        /// <see langword="null"/> if no product information or the specified version is not found.</returns>
        public static KeyValueConfigurationCollection GetInstallInformation(string version)
        {
            ProductInformationSection InfSection = GetProductInformation();
            if (InfSection == null)
            {
                return null;
            }

            InstallElement element = InfSection.Installs[version];
            if (element == null)
            {
                return null;
            }

            return element.Settings;
        }

        /// <summary>
        /// Retrieves the product information section.
        /// </summary>
        /// <returns>A ProductInformationSection object containing the product information.</returns>
        public static ProductInformationSection GetProductInformation()
        {
            return GetSection<ProductInformationSection>("pelvitia.cobol/productInformation");
        }

        /// <summary>
        /// Reads the section straight from the application configuration, never from the merged
        /// copy, so the merge can use it as the lower-priority source.
        /// </summary>
        private static KeyValueConfigurationCollection yGetEnvironmentSettings()
        {
            EnvironmentSettingsSection section = GetSection<EnvironmentSettingsSection>("pelvitia.cobol/runtime/environmentSettings");
            if (section == null)
            {
                return null;
            }

            return section.Variables;
        }

        private static EntryKeyValueElementCollection yGetEntrySettings()
        {
            EntrySettingsSection section = GetSection<EntrySettingsSection>("pelvitia.cobol/runtime/entrySettings");
            if (section == null)
            {
                return null;
            }

            return section.Entries;
        }

        private static SqlServerElementCollection yGetSqlServerList()
        {
            SqlServerListSection section = GetSection<SqlServerListSection>("pelvitia.cobol/runtime/sqlSettings/serverList");
            if (section == null)
            {
                return null;
            }

            return section.Servers;
        }

        /// <summary>
        /// Same pattern as the other private readers: a missing section yields null rather than an
        /// empty collection.
        /// </summary>
        private static KeyValueConfigurationCollection yGetSqlDefaultInf()
        {
            SqlDefaultInfSection section = GetSection<SqlDefaultInfSection>("pelvitia.cobol/runtime/sqlSettings/sqlDefaultInf");
            if (section == null)
            {
                return null;
            }

            return section.Informations;
        }


        private static KeyValueConfigurationCollection yGetSqlConnectionScope()
        {
            SqlConnectionScopeSection section = GetSection<SqlConnectionScopeSection>("pelvitia.cobol/runtime/sqlSettings/connectionScope");
            if (section == null)
            {
                return null;
            }

            return section.Informations;
        }

        private static KeyValueConfigurationCollection yGetSqlConnectionPooling()
        {
            SqlConnectionPoolingSection section = GetSection<SqlConnectionPoolingSection>("pelvitia.cobol/runtime/sqlSettings/connectionPooling");
            if (section == null)
            {
                return null;
            }

            return section.Informations;
        }


        private static SqlOptionElementCollection yGetSqlOptionInf()
        {
            SqlOptionInfSection section = GetSection<SqlOptionInfSection>("pelvitia.cobol/runtime/sqlSettings/sqlOptionInf");
            if (section == null)
            {
                return null;
            }

            return section.Options;
        }


        /// <summary>
        /// Retrieves a configuration section of the specified type from the current application's configuration file.
        /// </summary>
        /// <remarks>This method is a convenient wrapper around the standard .NET configuration manager.
        /// Use it to access custom configuration sections that derive from ConfigurationSection. The method requires the
        /// section to be declared in the application configuration file. If the section is not found, the return value
        /// is null.</remarks>
        /// <typeparam name="T">The type of the configuration section to retrieve.</typeparam>
        /// <param name="sectionPath">The name of the configuration section to retrieve. This must match the section path as defined in the
        /// application configuration file.</param>
        /// <returns>An instance of the configuration section of type T that corresponds to the specified section name, or null if
        /// the section is not found.</returns>
        public static T GetSection<T>(string sectionPath)
        {
            // A missing section comes back as null and the cast passes it through; a section of a
            // different type makes the cast throw InvalidCastException.
            return (T)ConfigurationManager.GetSection(sectionPath);
        }

        /// <summary>
        /// Converts a collection of name-value pairs into a collection of key-value configuration elements.
        /// </summary>
        /// <param name="nameValue">The name-value collection to convert. Each name in the collection becomes the key, and its corresponding value
        /// becomes the value. Can be null.</param>
        /// <returns>A new KeyValueConfigurationCollection containing the keys and values from the specified name-value collection,
        /// or null if the input is null.</returns>
        public static KeyValueConfigurationCollection Convert(NameValueCollection nameValue)
        {
            if (nameValue == null)
            {
                return null;
            }

            KeyValueConfigurationCollection keyValueCollection = new KeyValueConfigurationCollection();

            // Enumerating a NameValueCollection yields its keys; a key with several values gives
            // them as one comma-separated string through the indexer.
            foreach (string key in nameValue)
            {
                // Adding a key that is already present overwrites its value, so duplicate keys
                // cannot make this throw.
                keyValueCollection.Add(key, nameValue[key]);
            }

            return keyValueCollection;
        }

        /// <summary>
        /// Retrieves the collection of registered AdoNet provider information plugins.
        /// </summary>
        /// <remarks>Use this method to access the set of custom AdoNet provider plugins that have been
        /// configured for the application.</remarks>
        /// <returns>An AdonetProviderInfoPluginCollection containing the available AdoNet provider information plugins, or null if
        /// the plugins section is not present.</returns>
        public static AdonetProviderInfoPluginCollection GetAdonetProviderInfoPlugins()
        {
            AdonetProviderInfoPluginsSection section = GetSection<AdonetProviderInfoPluginsSection>("pelvitia.cobol/extensions/adonetProviderInfoPlugins");
            if (section == null)
            {
                return null;
            }

            return section.Plugins;
        }

        /// <summary>
        /// Retrieves the type of the AdoNet provider information plugin associated with the specified provider name.
        /// </summary>
        /// <param name="providerName">The name of the provider for which to retrieve the plugin type.</param>
        /// <returns>A Type object representing the AdoNet provider information plugin for the specified provider, or null if no
        /// plugin is registered for the given provider name.</returns>
        public static System.Type GetAdonetProviderInfoPluginType(string providerName)
        {
            AdonetProviderInfoPluginCollection plugins = GetAdonetProviderInfoPlugins();
            if (plugins == null)
            {
                return null;
            }

            AdonetProviderInfoPlugin plugin = plugins[providerName];
            if (plugin == null)
            {
                return null;
            }

            // Type.GetType returns null when the type name cannot be resolved, so a bad plugin
            // entry looks the same as a missing one to the caller.
            return System.Type.GetType(plugin.Type);
        }

        /// <summary>
        /// Loads a COBOL configuration file, merging its runtime and environment settings with the
        /// application configuration.
        /// </summary>
        /// <remarks>This method parses the specified configuration file and merges any defined COBOL
        /// environment, entry, SQL server, connection, and option settings with the current application configuration.
        /// Settings from the mapped file take precedence over those of the application configuration.
        /// If the file does not contain the expected section group, no changes are made.</remarks>
        /// <param name="configFilename">The full path to the COBOL configuration file to load.</param>
        public static void ValidateMappedConfiguration(string configFilename)
        {
            // Only the file path is mapped, so machine-level configuration still sits beneath the
            // mapped file.
            var fcob_conf_file_map = new ExeConfigurationFileMap { ExeConfigFilename = configFilename };
            System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(fcob_conf_file_map, ConfigurationUserLevel.None);
            if (configuration != null)
            {
                PelvitiaCobolSectionGroup sectionGroup = PelvitiaCobolSectionGroup.GetSectionGroup(configuration);
                if (sectionGroup != null)
                {
                    // The mapped file is copied first, so its keys occupy the merged collections
                    // before the application keys are offered.
                    MergedConfig.Clone(sectionGroup.Runtime);
                    
                    // Each application collection adds only keys the mapped file lacks, which is
                    // what gives the mapped file precedence.
                    MergedConfig.AddCloneEnvironmentSettings(yGetEnvironmentSettings());
                    MergedConfig.AddCloneEntrySettings(yGetEntrySettings());
                    MergedConfig.AddCloneSqlServerList(yGetSqlServerList());
                    MergedConfig.AddCloneSqlDefaultInf(yGetSqlDefaultInf());
                    MergedConfig.AddCloneSqlConnectionScope(yGetSqlConnectionScope());
                    MergedConfig.AddCloneSqlConnectionPooling(yGetSqlConnectionPooling());
                    MergedConfig.AddCloneSqlOptionInf(yGetSqlOptionInf());

                    // The flag is set last, so the public getters keep reading the application
                    // configuration until every collection has been merged.
                    MergedConfig.mergedFlag = true;
                }
            }
        }

        /// <summary>
        /// A single per-process instance holds the merged state; calling
        /// ValidateMappedConfiguration again adds to it rather than replacing it.
        /// </summary>
        private static readonly RuntimeSection MergedConfig = new RuntimeSection();
        /// <summary>
        /// Keeps detached copies of the runtime collections, because sections read through
        /// ConfigurationManager are made read-only.
        /// </summary>
        private class RuntimeSection
        {
            internal bool mergedFlag { get; set; }
            internal KeyValueConfigurationCollection environmentSettings { get; private set; }
            internal EntryKeyValueElementCollection entrySettings { get; private set; }
            internal SqlServerElementCollection sqlServerList { get; private set; }
            internal KeyValueConfigurationCollection sqlDefaultInf { get; private set; }
            internal KeyValueConfigurationCollection sqlConnectionScope { get; private set; }
            internal KeyValueConfigurationCollection sqlConnectionPooling { get; private set; }
            internal SqlOptionElementCollection sqlOptionInf { get; private set; }

            internal RuntimeSection()
            {
                this.mergedFlag = false;
                this.environmentSettings = null;
                this.entrySettings = null;
                this.sqlServerList = null;
                this.sqlDefaultInf = null;
                this.sqlConnectionScope = null;
                this.sqlConnectionPooling = null;
                this.sqlOptionInf = null;
            }

            /// <summary>
            /// Each subsection is checked for null, so a mapped file that declares only some
            /// runtime sections copies just those.
            /// </summary>
            internal void Clone(RuntimeSectionGroup runtime)
            {
                if (runtime == null)
                {
                    return;
                }

                if (runtime.EnvironmentSettings != null)
                {
                    this.AddCloneEnvironmentSettings(runtime.EnvironmentSettings.Variables);
                }

                if (runtime.EntrySettings != null)
                {
                    this.AddCloneEntrySettings(runtime.EntrySettings.Entries);
                }

                if (runtime.SqlSettings != null)
                {
                    if (runtime.SqlSettings.ServerList != null)
                    {
                        this.AddCloneSqlServerList(runtime.SqlSettings.ServerList.Servers);
                    }

                    if (runtime.SqlSettings.SqlDefaultInf != null)
                    {
                        this.AddCloneSqlDefaultInf(runtime.SqlSettings.SqlDefaultInf.Informations);
                    }

                    if (runtime.SqlSettings.ConnectionPooling != null)
                    {
                        this.AddCloneSqlConnectionPooling(runtime.SqlSettings.ConnectionPooling.Informations);
                    }
                    
                    if (runtime.SqlSettings.ConnectionScope != null)
                    {
                        this.AddCloneSqlConnectionScope(runtime.SqlSettings.ConnectionScope.Informations);
                    }
                    
                    if (runtime.SqlSettings.SqlOptionInf != null)
                    {
                        this.AddCloneSqlOptionInf(runtime.SqlSettings.SqlOptionInf.Options);
                    }
                }
            }


            /// <summary>
            /// While the target is still null the source is cloned rather than stored, so later
            /// merges never touch the source collection.
            /// </summary>
            internal void AddCloneEnvironmentSettings(KeyValueConfigurationCollection collection)
            {
                if (this.environmentSettings == null)
                {
                    if (collection != null)
                    {
                        // Clone returns null for an empty source, so an empty mapped section
                        // leaves the slot open for the next source to fill.
                        this.environmentSettings = Clone(collection);
                    }
                }
                else
                {
                    Add(this.environmentSettings, collection);
                }
                return;
            }

            internal void AddCloneEntrySettings(EntryKeyValueElementCollection collection)
            {
                if (this.entrySettings == null)
                {
                    if (collection != null)
                    {
                        this.entrySettings = collection.Clone();
                    }
                }
                else
                {
                    // Entries whose keys are already present are skipped, so the first source to
                    // supply a key keeps it.
                    this.entrySettings.Add(collection);
                }
                return;
            }

            internal void AddCloneSqlServerList(SqlServerElementCollection collection)
            {
                if (this.sqlServerList == null)
                {
                    if (collection != null)
                    {
                        this.sqlServerList = collection.Clone();
                    }
                }
                else
                {
                    this.sqlServerList.Add(collection);
                }
                return;
            }

            internal void AddCloneSqlDefaultInf(KeyValueConfigurationCollection collection)
            {
                if (this.sqlDefaultInf == null)
                {
                    if (collection != null)
                    {
                        this.sqlDefaultInf = Clone(collection);
                    }
                }
                else
                {
                    Add(this.sqlDefaultInf, collection);
                }
                return;
            }

            internal void AddCloneSqlConnectionScope(KeyValueConfigurationCollection collection)
            {
                if (this.sqlConnectionScope == null)
                {
                    if (collection != null)
                    {
                        this.sqlConnectionScope = Clone(collection);
                    }
                }
                else
                {
                    Add(this.sqlConnectionScope, collection);
                }
                return;
            }


            internal void AddCloneSqlConnectionPooling(KeyValueConfigurationCollection collection)
            {
                if (this.sqlConnectionPooling == null)
                {
                    if (collection != null)
                    {
                        this.sqlConnectionPooling = Clone(collection);
                    }
                }
                else
                {
                    Add(this.sqlConnectionPooling, collection);
                }
                return;
            }


            internal void AddCloneSqlOptionInf(SqlOptionElementCollection collection)
            {
                if (this.sqlOptionInf == null)
                {
                    if (collection != null)
                    {
                        this.sqlOptionInf = collection.Clone();
                    }
                }
                else
                {
                    this.sqlOptionInf.Add(collection);
                }
                return;
            }


            /// <summary>
            /// Returns null for an empty input, not an empty collection, so callers can treat
            /// "empty" and "absent" the same way.
            /// </summary>
            private static KeyValueConfigurationCollection Clone(KeyValueConfigurationCollection collection)
            {
                if (collection == null || collection.Count == 0)
                {
                    return null;
                }

                KeyValueConfigurationCollection result = new KeyValueConfigurationCollection();

                foreach (KeyValueConfigurationElement element in collection)
                {
                    // Copies only key and value, giving new elements that are not tied to the
                    // read-only source section.
                    result.Add(element.Key, element.Value);
                }

                return result;
            }


            /// <summary>
            /// Leaves the base alone for a key it already holds; with base {A=1} and add {A=2,
            /// B=3}, the result is {A=1, B=3}.
            /// </summary>
            private static void Add(KeyValueConfigurationCollection basecol, KeyValueConfigurationCollection addcol)
            {
                if (addcol == null || addcol.Count == 0)
                {
                    return;
                }

                foreach (KeyValueConfigurationElement element in addcol)
                {
                    if (basecol[element.Key] == null)
                    {
                        // The element object from the source collection is added itself, not a
                        // copy of it.
                        basecol.Add(element);
                    }
                }
                return;
            }
        }


        /// <summary>
        /// Retrieves the current environment settings as a collection of key-value pairs.
        /// </summary>
        /// <remarks>The returned collection reflects either merged configuration settings or the application
        /// configuration, depending on whether configuration has been merged at runtime.</remarks>
        /// <returns>A KeyValueConfigurationCollection containing the environment settings. Returns null if no environment settings
        /// are available.</returns>
        public static KeyValueConfigurationCollection GetEnvironmentSettings()
        {
            // Once a merge has run, a section missing from both files returns null here, and the
            // application file is not read again.
            if (MergedConfig.mergedFlag)
            {
                return MergedConfig.environmentSettings;
            }

            return yGetEnvironmentSettings();
        }

        /// <summary>
        /// Retrieves the collection of entry key-value settings for the current application or process.
        /// </summary>
        /// <remarks>The returned collection may represent either merged settings or the base entry settings,
        /// depending on whether configuration merging has occurred in the current process.</remarks>
        /// <returns>An EntryKeyValueElementCollection containing the entry settings. Returns null if no entry settings are
        /// available.</returns>
        public static EntryKeyValueElementCollection GetEntrySettings()
        {
            if (MergedConfig.mergedFlag)
            {
                return MergedConfig.entrySettings;
            }

            return yGetEntrySettings();
        }

        /// <summary>
        /// Retrieves the list of SQL Server instances available for connection.
        /// </summary>
        /// <returns>A collection of SQL Server instances. Returns null if no SQL Server list is available.</returns>
        public static SqlServerElementCollection GetSqlServerList()
        {
            if (MergedConfig.mergedFlag)
            {
                return MergedConfig.sqlServerList;
            }
            return yGetSqlServerList();
        }

        /// <summary>
        /// Retrieves the default SQL server configuration information.
        /// </summary>
        /// <returns>A collection of default SQL server configuration information. Returns null if no SQL server configuration
        /// information is available.</returns>
        public static KeyValueConfigurationCollection GetSqlDefaultInf()
        {
            if (MergedConfig.mergedFlag)
            {
                return MergedConfig.sqlDefaultInf;
            }
            return yGetSqlDefaultInf();
        }

        /// <summary>
        /// Retrieves the current SQL connection scope configuration.
        /// </summary>
        /// <returns>A collection of key-value pairs representing the SQL connection scope settings. Returns null if no connection
        /// scope settings are available.</returns>
        public static KeyValueConfigurationCollection GetSqlConnectionScope()
        {
            if (MergedConfig.mergedFlag)
            {
                return MergedConfig.sqlConnectionScope;
            }
            return yGetSqlConnectionScope();
        }


        /// <summary>
        /// Retrieves the current SQL connection pooling configuration.
        /// </summary>
        /// <returns>A collection containing the SQL connection pooling settings, or null if connection pooling is not configured.</returns>
        public static KeyValueConfigurationCollection GetSqlConnectionPooling()
        {
            if (MergedConfig.mergedFlag)
            {
                return MergedConfig.sqlConnectionPooling;
            }
            return yGetSqlConnectionPooling();
        }

        /// <summary>
        /// Retrieves the SQL option information.
        /// </summary>
        /// <returns>A collection containing the current SQL options. May be null if SQL options are not configured.</returns>
        public static SqlOptionElementCollection GetSqlOptionInf()
        {
            if (MergedConfig.mergedFlag)
            {
                return MergedConfig.sqlOptionInf;
            }
            return yGetSqlOptionInf();
        }
    }
}
