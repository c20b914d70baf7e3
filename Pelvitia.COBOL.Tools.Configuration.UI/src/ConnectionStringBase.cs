/*
 * Base for editable connection strings. The constructor parses a "key=value;key=value" string into
 * a dictionary that subclasses read and write through GetValue and SetValue. The
 * ICustomTypeDescriptor members expose the subclass's properties to a property grid. Every
 * descriptor call defers to TypeDescriptor's default reflection, except that GetProperties runs
 * each property through FilterPropertyDescriptorImpl so a subclass can hide rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Resources;
using System.Reflection;
using Pelvitia.COBOL.Tools.Configuration.UI.Properties;
using Pelvitia.COBOL.Tools.Configuration;

namespace Pelvitia.COBOL.Tools.Configuration.UI
{ 
    /// <summary>
    /// 接続文字列の基底クラス.カスタムのディスクリプタを提供する。
    /// </summary>
    public abstract class ConnectionStringBase : ICustomTypeDescriptor
    {
        /// <summary>
        /// Parsed keys and values; keys compare case-sensitively, so "storageaccount" and
        /// "StorageAccount" are different entries.
        /// </summary>
        private Dictionary<string, string> dictionary;

        public ConnectionStringBase(string connectionString)
        {
            Dictionary<string, string> dictionary = Parse(connectionString);
            // InitializeImpl runs before the field is set, so an override must work on its
            // argument; calling GetValue there would hit a null dictionary.
            InitializeImpl(dictionary);
            this.dictionary = dictionary;
        }

        /// <summary>
        /// Splits on ';', skips empty tokens, and cuts each token at its first '=' with both sides
        /// trimmed, so a value may itself contain '='. For example, " a = 1 ;;b=" yields a="1" and
        /// b="". A token without '=' or with a blank key throws, and a repeated key throws from
        /// Dictionary.Add.
        /// </summary>
        protected Dictionary<string, string> Parse(string connectionString)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            if (String.IsNullOrEmpty(connectionString))
            {
                return dictionary;
            }
            string[] tokens = connectionString.Split(new char[] { ';' });
            foreach (string token in tokens)
            {
                if (String.IsNullOrEmpty(token))
                {
                    continue;
                }
                int index = token.IndexOf('=');
                if (index == -1)
                {
                    throw InvalidConnectionString(connectionString);
                }
                string key = token.Substring(0, index);
                string value = token.Length > (index + 1) ? token.Substring(index + 1) : String.Empty;
                key = key.Trim();
                if (String.IsNullOrEmpty(key))
                {
                    throw InvalidConnectionString(connectionString);
                }
                value = value.Trim();
                dictionary.Add(key, value);
            }
            return dictionary;
        }

        /// <summary>
        /// Missing keys read as an empty string, so callers cannot tell an absent key from an empty
        /// value.
        /// </summary>
        protected string GetValue(string key)
        {
            if (!dictionary.ContainsKey(key))
            {
                return String.Empty;
            }
            return dictionary[key];
        }

        /// <summary>
        /// Adds the key or overwrites it, so unlike in Parse a repeated key is not an error.
        /// </summary>
        protected void SetValue(string key, string value)
        {
            dictionary[key] = value;
        }

        protected Exception InvalidConnectionString(string connectionString)
        {
            string message = String.Format(Resources.invalidConnectionString, connectionString);
            return new ApplicationException(message);
        }

        protected virtual void InitializeImpl(Dictionary<string, string> dictionary)
        {
        }

        protected virtual PropertyDescriptor FilterPropertyDescriptorImpl(Object component, PropertyDescriptor propDesc)
        {
            return propDesc;
        }

        public virtual AttributeCollection GetAttributes()
        {
            // Passing true here and in the members below makes TypeDescriptor skip this object's
            // own custom descriptor and reflect directly, which keeps it from calling back into
            // these methods endlessly.
            return TypeDescriptor.GetAttributes(this, true);
        }

        public virtual String GetClassName()
        {
            return TypeDescriptor.GetClassName(this, true);
        }

        public virtual String GetComponentName()
        {
            return TypeDescriptor.GetComponentName(this, true);
        }

        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public virtual Object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public virtual PropertyDescriptorCollection GetProperties()
        {
            return GetProperties(null);
        }

        /// <summary>
        /// A null from the filter drops that property; the rest keep their reflected order.
        /// </summary>
        public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> list = new List<PropertyDescriptor>();
            PropertyDescriptorCollection descriptors = TypeDescriptor.GetProperties(this, attributes, true);
            foreach (PropertyDescriptor descriptor in descriptors)
            {
                PropertyDescriptor filterdDescriptor = FilterPropertyDescriptorImpl(this, descriptor);
                if (filterdDescriptor != null)
                {
                    list.Add(filterdDescriptor);
                }
            }
            return new PropertyDescriptorCollection(list.ToArray());
        }

        /// <summary>
        /// Property values live on this object itself, so the grid reads and writes through it.
        /// </summary>
        public virtual Object GetPropertyOwner(PropertyDescriptor pd)
        {
            return this;
        }
    }
}
