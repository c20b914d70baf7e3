using System;
using System.Configuration;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents the Pelvitia COBOL cobConfig section.
    /// </summary>
    /// <remarks>
    /// This class contains information about Cobol Applications.
    /// </remarks>
    public sealed class PelvitiaCobolSectionGroup : ConfigurationSectionGroup
    {
        /// <summary>
        /// Gets the cobConfig configuration section from a standard .NET configuration file.
        /// </summary>
        /// <remarks>
        /// This method is used to retrieve the cobConfig configuration section from a
        /// module of a Pelvitia COBOL application or a runtime application file.
        /// Properties of the returned object should only be read in application code.
        /// </remarks>
        /// <param name="config">
        /// The <see cref="System.Configuration.Configuration"/> object representing
        /// a parsed configuration file.
        /// </param>
        /// <returns>
        /// The <see cref="PelvitiaCobolSectionGroup"/> object is the opened configuration section,
        /// or <c>null</c> if it cannot be obtained.
        /// </returns>
        public static PelvitiaCobolSectionGroup GetSectionGroup(System.Configuration.Configuration config)
        {
            // Returns null instead of throwing when the group name is not accepted by
            // GetSectionGroup.
            try
            {
                // The "as" cast also gives null when the group exists but is declared with another
                // type.
                return config.GetSectionGroup(@"pelvitia.cobol") as PelvitiaCobolSectionGroup;
            }
            catch (System.ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the name of the group. Mono leaves the name of a group read from a file unset:
        /// it is then the last part of the group's path.
        /// </summary>
        public new string Name
        {
            get { return base.Name ?? SectionGroupName.Substring(SectionGroupName.LastIndexOf('/') + 1); }
        }

        /// <summary>
        /// Gets the runtime configuration associated with the current section.
        /// </summary>
        /// <value>
        /// A <see cref="RuntimeSectionGroup"/> that represents the 
        /// cobConfig/runtime section of the configuration file.
        /// </value>
        [ConfigurationProperty("runtime")]
        public RuntimeSectionGroup Runtime
        {
            get 
            { 
                // The direct cast throws if "runtime" is declared with a different group type, and
                // gives null when it is absent.
                return (RuntimeSectionGroup)this.SectionGroups["runtime"]; 
            }
        }

        /// <summary>
        /// Gets the productInformation associated with the current section.
        /// </summary>
        /// <value>
        /// A <see cref="ProductInformationSection"/> that represents the 
        /// cobConfig/productInformation section of the configuration file.
        /// </value>
        [ConfigurationProperty("productInformation")]
        public ProductInformationSection ProductInformation
        {
            get
            {
                // Gives null when the section is not declared in this group.
                return (ProductInformationSection)this.Sections["productInformation"];
            }
        }

        /// <summary>
        /// Gets the extensions associated with the current section.
        /// </summary>
        /// <value>
        /// A <see cref="ExtensionsSectionGroup"/> that represents the 
        /// cobConfig/extensions section of the configuration file.
        /// </value>
        [ConfigurationProperty("extensions")]
        public ExtensionsSectionGroup Extensions
        {
            get 
            { 
                // Gives null when the "extensions" group is not declared.
                return (ExtensionsSectionGroup)this.SectionGroups["extensions"]; 
            }
        }
    }
}
