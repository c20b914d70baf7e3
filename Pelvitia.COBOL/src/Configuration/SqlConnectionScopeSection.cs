using System.Configuration;
using System.Security.Permissions;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the cobConfig/runtime/sqlSettings/connectionScope section.
    /// </summary>
    /// <remarks>
    /// This class contains the SQL connection scope settings used at runtime.
    /// </remarks>
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort=true)]
    public sealed class SqlConnectionScopeSection : ConfigurationSection
    {
        private ConfigurationProperty sqlConnectionScopeProperty;

        private ConfigurationPropertyCollection configurationProperties;

        public SqlConnectionScopeSection()
        {
            // A nameless default collection keeps the scope key-value pairs directly under the
            // section element.
            this.sqlConnectionScopeProperty =
                new ConfigurationProperty
                (
                    null,
                    typeof(KeyValueConfigurationCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection
                );

            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(this.sqlConnectionScopeProperty);
        }

        /// <summary>
        /// Makes the section read-only before it is returned, so these values cannot be changed in
        /// place.
        /// </summary>
        protected override object GetRuntimeObject()
        {
            base.SetReadOnly();
            return base.GetRuntimeObject();
        }

        /// <summary>
        /// Gets the connection scope settings.
        /// </summary>
        /// <value>
        /// A collection of key-value pairs 
        /// that represent the connection scope settings used at runtime.
        /// </value>
        [ConfigurationProperty("connectionScope",
            IsDefaultCollection = true,
            Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public KeyValueConfigurationCollection Informations
        {
            get
            {
                // The descriptor is the lookup key, so renaming the attribute does not change what
                // is read.
                return (KeyValueConfigurationCollection)base[this.sqlConnectionScopeProperty];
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
