using System.Configuration;
using System.Security.Permissions;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the cobConfig/runtime/environmentSettings section.
    /// </summary>
    /// <remarks>
    /// This class contains information about environments used at runtime.
    /// </remarks>
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    public sealed class EnvironmentSettingsSection : ConfigurationSection
    {
        private ConfigurationProperty environmentSettingsProperty;

        private ConfigurationPropertyCollection configurationProperties;

        public EnvironmentSettingsSection()
        {
            // A nameless default collection takes the add, remove and clear children straight
            // inside the section element.
            this.environmentSettingsProperty =
                new ConfigurationProperty
                (
                    null,
                    typeof(KeyValueConfigurationCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection 
                );

            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(this.environmentSettingsProperty);
        }

        /// <summary>
        /// Makes the section read-only before returning it, which is why the merge works on copies.
        /// </summary>
        protected override object GetRuntimeObject()
        {
            base.SetReadOnly();
            return base.GetRuntimeObject();
        }

        /// <summary>
        /// Gets the environment variables.
        /// </summary>
        /// <value>
        /// A collection of key-value pairs 
        /// that represent the environment variables used at runtime.
        /// </value>
        [ConfigurationProperty("environmentSettings",
            IsDefaultCollection = true,
            Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public KeyValueConfigurationCollection Variables
        {
            get
            {
                return (KeyValueConfigurationCollection)base[this.environmentSettingsProperty];
            }
        }

        /// <summary>
        /// Gets the collection of properties.
        /// </summary>
        /// <value>
        /// The <see cref="System.Configuration.ConfigurationPropertyCollection"></see> 
        /// of properties for the element.
        /// </value>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return this.configurationProperties;
            }
        }
    }
}
