using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the cobConfig/runtime configuration section group.
    /// </summary>
    /// <remarks>
    /// This class contains information about the runtime section group
    /// used at runtime.
    /// </remarks>
    public sealed class RuntimeSectionGroup : ConfigurationSectionGroup
    {
        /// <summary>
        /// Gets the name of the group. Mono leaves the name of a group read from a file unset:
        /// it is then the last part of the group's path.
        /// </summary>
        public new string Name
        {
            get { return base.Name ?? SectionGroupName.Substring(SectionGroupName.LastIndexOf('/') + 1); }
        }

        /// <summary>
        /// Gets the environmental settings associated with the current section.
        /// </summary>
        /// <value>
        /// A <see cref="EnvironmentSettingsSection"/> that represents the 
        /// cobConfig/runtime/environmentSettings section of the configuration file.
        /// </value>
        [ConfigurationProperty("environmentSettings")]
        public EnvironmentSettingsSection EnvironmentSettings
        {
            get 
            { 
                // Null when the group does not declare environmentSettings; Clone checks for this.
                return (EnvironmentSettingsSection)this.Sections["environmentSettings"]; 
            }
        }

        /// <summary>
        /// Gets the entry associated with the current section.
        /// </summary>
        /// <value>
        /// A <see cref="EntrySettingsSection"/> that represents the 
        /// cobConfig/runtime/entrySettings section of the configuration file.
        /// </value>
        [ConfigurationProperty("entrySettings")]
        public EntrySettingsSection EntrySettings
        {
            get 
            { 
                // Null when entrySettings is not declared; the merge skips it in that case.
                return (EntrySettingsSection)this.Sections["entrySettings"]; 
            }
        }

        /// <summary>
        /// Gets the sql settings associated with the current section.
        /// </summary>
        /// <value>
        /// A <see cref="SqlSettingsSectionGroup"/> that represents the 
        /// cobConfig/runtime/sqlSettings section of the configuration file.
        /// </value>
        [ConfigurationProperty("sqlSettings")]
        public SqlSettingsSectionGroup SqlSettings
        {
            get 
            { 
                // Null when the sqlSettings group is absent, so none of the SQL subsections are
                // merged.
                return (SqlSettingsSectionGroup)this.SectionGroups["sqlSettings"]; 
            }
        }
    }
}
