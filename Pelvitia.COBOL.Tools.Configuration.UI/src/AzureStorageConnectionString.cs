/*
 * Wraps a semicolon-separated storage connection string for editing in a property grid. The base
 * class parses it into a key/value dictionary, the four properties read and write that dictionary
 * under fixed keys, and ToString rebuilds the string. Storage is addressed either by a setting
 * name or by a container and file pair. Both the grid filter and ToString choose between those
 * forms from which values are empty.
 */
using System;
using System.Text;
using System.ComponentModel;
using Pelvitia.COBOL.Tools.Configuration.UI.Properties;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    public sealed class AzureStorageConnectionString : ConnectionStringBase
    {
        public AzureStorageConnectionString(String connectionString)
            : base(connectionString)
        { }

        /// <summary>
        /// Hides Container Name and File Name from the grid while both are empty, so a string with
        /// only an account and a setting name shows just those two rows. Once either has a value,
        /// both rows appear.
        /// </summary>
        protected override PropertyDescriptor FilterPropertyDescriptorImpl(object component, PropertyDescriptor propDesc)
        {
            if (propDesc.Name == "ContainerName" || propDesc.Name == "FileName")
            {
                if (String.IsNullOrEmpty(ContainerName) && String.IsNullOrEmpty(FileName))
                {
                    return null;
                }
            }
            return base.FilterPropertyDescriptorImpl(component, propDesc);
        }

        /// <summary>
        /// Writes the account first and then one addressing form. The setting name wins whenever it
        /// is set, and it is also written, even when empty, if container and file are both empty.
        /// For example, account "acct", no setting, container "c" and file "f" give
        /// "StorageAccount=acct;ContainerName=c;FileName=f", while adding setting "s" gives
        /// "StorageAccount=acct;SettingName=s". Keys other than these four stay in the parsed
        /// dictionary but are not written back.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buf = new StringBuilder();
            buf.Append(KeyNames.StorageAccount);
            buf.Append(@"=");
            if (!String.IsNullOrEmpty(StorageAccount))
            {
                buf.Append(StorageAccount);
            }
            if (!String.IsNullOrEmpty(SettingName) || (String.IsNullOrEmpty(ContainerName) && String.IsNullOrEmpty(FileName)))
            {
                buf.Append(@";");
                buf.Append(KeyNames.SettingName);
                buf.Append(@"=");
                if (!String.IsNullOrEmpty(SettingName))
                {
                    buf.Append(SettingName);
                }
            }
            else
            {
                buf.Append(@";");
                buf.Append(KeyNames.ContainerName);
                buf.Append(@"=");
                if (!String.IsNullOrEmpty(ContainerName))
                {
                    buf.Append(ContainerName);
                }
                buf.Append(@";");
                buf.Append(KeyNames.FileName);
                buf.Append(@"=");
                if (!String.IsNullOrEmpty(FileName))
                {
                    buf.Append(FileName);
                }
            }
            return buf.ToString(); 
        }

        [DisplayName(@"Storage Account")]
        [LocalizedDescription(@"", @"StorageAccount_Description")]
        public String StorageAccount
        {
            get
            {
                return GetValue(KeyNames.StorageAccount);
            }
            set
            {
                SetValue(KeyNames.StorageAccount, value);
            }
        }

        [DisplayName(@"Setting Name")]
        [LocalizedDescription(@"", @"SettingName_Description")]
        public String SettingName
        {
            get
            {
                return GetValue(KeyNames.SettingName);
            }
            set
            {
                SetValue(KeyNames.SettingName, value);
            }
        }

        [DisplayName(@"Container Name")]
        public String ContainerName
        {
            get
            {
                return GetValue(KeyNames.ContainerName);
            }
            set
            {
                SetValue(KeyNames.ContainerName, value);
            }
        }

        [DisplayName(@"File Name")]
        public String FileName
        {
            get
            {
                return GetValue(KeyNames.FileName);
            }
            set
            {
                SetValue(KeyNames.FileName, value);
            }
        }

        /// <summary>
        /// Dictionary keys; they equal the property names, which the grid filter compares against
        /// as literal strings.
        /// </summary>
        private static class KeyNames
        {
            public const String StorageAccount = @"StorageAccount";
            public const String SettingName = @"SettingName";
            public const String ContainerName = @"ContainerName";
            public const String FileName = @"FileName";
        }
    }
}
