using System.Configuration;
using System.Security.Permissions;

namespace Pelvitia.COBOL.Configuration
{
    /// <summary>
    /// Represents a key-value pair configuration element.
    /// </summary>
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    public sealed class EntryKeyValueElement : ConfigurationElement
    {
        /// <summary>
        /// Static descriptors are shared by every instance; each instance still builds its own
        /// property collection from them.
        /// </summary>
        private static readonly ConfigurationProperty keyProperty;
        private static readonly ConfigurationProperty valueProperty;
        private ConfigurationPropertyCollection configurationProperties;

        /// <summary>
        /// Initializes the properties of this <see cref="EntryKeyValueElement"/> class.
        /// </summary>
        static EntryKeyValueElement()
        {
            // The key is required and is the element's identity, so two entries with the same key
            // cannot both stay in a collection.
            keyProperty =
                new ConfigurationProperty
                (
                    "key",
                    typeof(string),
                    string.Empty,
                    ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey
                );

            // An entry without a value attribute reads as an empty string, never null.
            valueProperty =
                new ConfigurationProperty
                (
                    "value",
                    typeof(string),
                    string.Empty,
                    ConfigurationPropertyOptions.None
                );
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="EntryKeyValueElement"/> class.
        /// </summary>
        public EntryKeyValueElement()
        {
            // Building the collection by hand means Properties returns exactly these two
            // descriptors, not ones found by reflection on attributes.
            this.configurationProperties = new ConfigurationPropertyCollection();
            this.configurationProperties.Add(EntryKeyValueElement.keyProperty);
            this.configurationProperties.Add(EntryKeyValueElement.valueProperty);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EntryKeyValueElement"/> class.
        /// </summary>
        /// <param name="key">The key of the key-value pair.</param>
        /// <param name="value">The value of the key-value pair.</param>
        public EntryKeyValueElement(string key, string value)
            : this()
        {
            this.Key = key;
            this.Value = value;
        }


        /// <summary>
        /// Gets or sets the key of the key-value pair.
        /// </summary>
        /// <value>
        /// The key of the key-value pair. 
        /// </value>
        [ConfigurationProperty("key", IsRequired = true, IsKey = true, DefaultValue = "", Options = (ConfigurationPropertyOptions.IsKey | ConfigurationPropertyOptions.IsRequired))]
        public string Key
        {
            get
            {
                return (string)base[keyProperty];
            }

            set
            {
                base[keyProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets the value of the key-value pair
        /// </summary>
        /// <value>
        /// The value of the key-value pair.
        /// </value>
        [ConfigurationProperty("value", DefaultValue = "")]
        public string Value
        {
            get
            {
                return (string)base[valueProperty];
            }

            set
            {
                base[valueProperty] = value;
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

        /// <summary>
        /// The copy has the same key and value but is a new element, so it can go into another
        /// collection without sharing state.
        /// </summary>
        public EntryKeyValueElement Clone()
        {
            return new EntryKeyValueElement(this.Key, this.Value);
        }
    }


    /// <summary>
    /// Represents a collection of key-value pairs.
    /// </summary>
    /// <remarks>
    /// Represents a read-write collection of key-value pairs that can be 
    /// accessed by key.
    /// </remarks>
    [HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
    public sealed class EntryKeyValueElementCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EntryKeyValueElementCollection"/> class.
        /// </summary>
        public EntryKeyValueElementCollection()
        {
        }

        /// <summary>
        /// Gets a collection of element keys.
        /// </summary>
        /// <value>
        /// A string array of all the keys held in the collection.
        /// </value>
        public string[] AllKeys
        {
            get
            {
                // The keys come from Key, so every entry is a string and the copy into a string
                // array cannot fail.
                object[] objs = base.BaseGetAllKeys();
                string[] keys = new string[objs.Length];
                objs.CopyTo(keys, 0);

                return keys;
            }
        }

        /// <summary>
        /// Gets a <see cref="EntryKeyValueElement"/> with the specified key.
        /// </summary>
        /// <value>
        /// A <see cref="EntryKeyValueElement"/> object.
        /// </value>
        public EntryKeyValueElement this[string key]
        {
            get
            {
                // BaseGet returns null for an unknown key, which Add(collection) relies on to find
                // keys not yet present.
                return (EntryKeyValueElement)base.BaseGet(key);
            }
        }






        /// <summary>
        /// Adds an element to the collection.
        /// </summary>
        /// <param name="element">
        /// A <see cref="EntryKeyValueElement"/> object.
        /// </param>
        public void Add(EntryKeyValueElement element)
        {
            base.BaseAdd(element);
        }

        /// <summary>
        /// Adds an element to the collection.
        /// </summary>
        /// <param name="key">The key of the element to set.</param>
        /// <param name="value">The value of the element to set.</param>
        public void Add(string key, string value)
        {
            this.Add(new EntryKeyValueElement(key, value));
        }

        /// <summary>
        /// Empties the collection.
        /// </summary>
        public void Clear()
        {
            base.BaseClear();
        }

        /// <summary>
        /// Creates a <see cref="ConfigurationElement"/>.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new EntryKeyValueElement();
        }

        /// <summary>
        /// Retrieves a element from the collection with the specified key.
        /// </summary>
        /// <param name="key">the key of the element to retrieve.</param>
        public EntryKeyValueElement Get(string key)
        {
            return (EntryKeyValueElement)base.BaseGet(key);
        }

        /// <summary>
        /// Retrieves the key of the specified <see cref="ConfigurationElement"/>.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((EntryKeyValueElement)element).Key;
        }

        /// <summary>
        /// Removes a <see cref="ConfigurationElement"/> from the collection.
        /// </summary>
        /// <param name="element">
        /// The <see cref="ConfigurationElement"/> to remove.
        /// </param>
        public void Remove(EntryKeyValueElement element)
        {
            // Removal goes by key, so any element with a matching key removes the stored entry.
            base.BaseRemove(GetElementKey(element));
        }

        /// <summary>
        /// Returns null for an empty collection, matching the Clone used for key-value collections
        /// in the merge.
        /// </summary>
        public EntryKeyValueElementCollection Clone()
        {
            if (this.Count == 0)
            {
                return null;
            }

            EntryKeyValueElementCollection result = new EntryKeyValueElementCollection();

            foreach (EntryKeyValueElement element in this)
            {
                result.Add(element.Clone());
            }

            return result;
        }


        /// <summary>
        /// Keeps existing entries and takes only the new keys, so on a merge this collection has
        /// priority over the one passed in.
        /// </summary>
        public void Add(EntryKeyValueElementCollection collection)
        {
            if (collection == null || collection.Count == 0)
            {
                return;
            }

            foreach (EntryKeyValueElement element in collection)
            {
                if (this[element.Key] == null)
                {
                    // Adds the element itself, not a copy, so it then belongs to this collection.
                    this.Add(element);
                }
            }
            return;
        }
    }
}
