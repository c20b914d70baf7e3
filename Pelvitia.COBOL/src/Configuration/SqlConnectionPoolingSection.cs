using System.Configuration;
using System.Security.Permissions;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the cobConfig/runtime/sqlSettings/connectionPooling section.
    /// </summary>
    /// <remarks>
    /// This class contains the SQL connection pooling settings used at runtime.
    /// </remarks>
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort=true)]
    public sealed class SqlConnectionPoolingSection : ConfigurationSection
    {
        private ConfigurationProperty sqlConnectionPoolingProperty;

        private ConfigurationPropertyCollection configurationProperties;

        public SqlConnectionPoolingSection()
        {
            // A nameless default collection holds the pooling key-value pairs directly inside the
            // section element.
            this.sqlConnectionPoolingProperty =
                new ConfigurationProperty
                (
                    null,
                    typeof(KeyValueConfigurationCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection
                );

            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(this.sqlConnectionPoolingProperty);
        }

        /// <summary>
        /// Marks the section read-only before returning it, so the merge copies these values and
        /// does not edit them.
        /// </summary>
        protected override object GetRuntimeObject()
        {
            base.SetReadOnly();
            return base.GetRuntimeObject();
        }

        /// <summary>
        /// Gets the connection pooling settings.
        /// </summary>
        /// <value>
        /// A collection of key-value pairs 
        /// that represent the connection pooling settings used at runtime.
        /// </value>
        [ConfigurationProperty("connectionPooling",
            IsDefaultCollection = true,
            Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public KeyValueConfigurationCollection Informations
        {
            get
            {
                // Read by descriptor; the attribute name above is not used for the lookup.
                return (KeyValueConfigurationCollection)base[this.sqlConnectionPoolingProperty];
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
