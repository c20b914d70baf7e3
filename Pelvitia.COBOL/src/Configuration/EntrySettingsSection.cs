using System.Configuration;
using System.Security.Permissions;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the cobConfig/runtime/entrySettings section.
    /// </summary>
    /// <remarks>
    /// This class contains information about entry settings used at runtime.
    /// </remarks>
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    public sealed class EntrySettingsSection : ConfigurationSection
    {
        private ConfigurationProperty entrySettingsProperty;

        private ConfigurationPropertyCollection configurationProperties;

        public EntrySettingsSection()
        {
            // A nameless default collection lets the entries sit directly inside the section
            // element.
            this.entrySettingsProperty =
                new ConfigurationProperty
                (
                    null,
                    typeof(EntryKeyValueElementCollection),
                    null,
                    ConfigurationPropertyOptions.IsDefaultCollection
                );

            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(this.entrySettingsProperty);
        }

        /// <summary>
        /// Freezing the section before returning it means callers of
        /// ConfigurationManager.GetSection get a read-only object.
        /// </summary>
        protected override object GetRuntimeObject()
        {
            base.SetReadOnly();
            return base.GetRuntimeObject();
        }

        /// <summary>
        /// Gets the entries.
        /// </summary>
        /// <value>
        /// A collection of key-value pairs 
        /// that represent the entries used at runtime.
        /// </value>
        [ConfigurationProperty("entrySettings",
            IsDefaultCollection = true,
            Options = ConfigurationPropertyOptions.IsDefaultCollection)]
        public EntryKeyValueElementCollection Entries
        {
            get
            {
                // The value is read by descriptor, so the name in the attribute above plays no
                // part in the lookup.
                return (EntryKeyValueElementCollection)base[this.entrySettingsProperty];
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
