using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents an install configuration element identified by its version.
    /// </summary>
    public sealed class InstallElement : ConfigurationElement
    {
        private static readonly ConfigurationProperty versionProperty;
        private static readonly ConfigurationProperty settingsProperty;
        private ConfigurationPropertyCollection configurationProperties;

        /// <summary>
        /// Initializes the properties of this <see cref="InstallElement"/> class.
        /// </summary>
        static InstallElement()
        {
            // The version is the required key, so installs are looked up by version and each
            // version appears only once.
            versionProperty =
                new ConfigurationProperty
                (
                    "version",
                    typeof(string),
                    string.Empty,
                    ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey
                );

            // The settings are the nameless default collection, so key-value children sit directly
            // inside each install element.
            settingsProperty =
                new ConfigurationProperty
                (
                    null,
                    typeof(KeyValueConfigurationCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection
                );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallElement"/> class.
        /// </summary>
        public InstallElement()
        {
            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(InstallElement.versionProperty);
            this.configurationProperties.Add(InstallElement.settingsProperty);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallElement"/> class.
        /// </summary>
        /// <param name="version">The version of the install.</param>
        public InstallElement(string version) : this()
        {
            this.Version = version;
        }

        /// <summary>
        /// Gets or sets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        [ConfigurationProperty("version", IsRequired = true, IsKey = true, DefaultValue = "",
            Options = (ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey))]
        public string Version
        {
            get
            {
                return (string)base[InstallElement.versionProperty];
            }

            set
            {
                base[InstallElement.versionProperty] = value;
            }
        }

        /// <summary>
        /// The attribute name has no effect on reading; the getter goes through the descriptor
        /// built in the static constructor.
        /// </summary>
        [ConfigurationProperty("install",
            IsDefaultCollection = true,
            Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public KeyValueConfigurationCollection Settings
        {
            get
            {
                return (KeyValueConfigurationCollection)base[InstallElement.settingsProperty];
            }
        }

        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return this.configurationProperties;
            }
        }
    }
}
