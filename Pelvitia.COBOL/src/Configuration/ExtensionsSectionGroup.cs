using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the cobConfig/extensions configuration section group.
    /// </summary>
    /// <remarks>
    /// This class contains information about the Pelvitia Cobol Extensions
    /// used at runtime.
    /// </remarks>
    public sealed class ExtensionsSectionGroup : ConfigurationSectionGroup
    {

        /// <summary>
        /// Gets the adonetProviderInfoPlugins associated with the current section.
        /// </summary>
        /// <value>
        /// A <see cref="AdonetProviderInfoPluginsSection"/> that represents the 
        /// cobConfig/extensions/adonetProviderInfoPlugins section of the configuration file.
        /// </value>
        [ConfigurationProperty("adonetProviderInfoPlugins")]
        public AdonetProviderInfoPluginsSection AdonetProviderInfoPlugins
        {
            get 
            { 
                // Returns null when the group does not declare this section.
                return (AdonetProviderInfoPluginsSection)this.Sections["adonetProviderInfoPlugins"]; 
            }
        }

    }
}
