/*
 * Describes one named SQL option entry for System.Configuration: a required key name, an optional
 * description and an unnamed default collection of key/value pairs. The static constructor builds
 * the three ConfigurationProperty objects once for the type. Each instance registers them in its
 * own property collection, which Properties hands to the configuration base class. Clone copies
 * the name, the description and each pair into a new element.
 */
namespace Pelvitia.COBOL.Configuration;

using System.Configuration;
using System.Security.Permissions;

/// <summary>
/// SQL オプション情報を格納する要素です。
/// </summary>
[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
public sealed class SqlOptionElement : ConfigurationElement
{
    /// <summary>
    /// オブジェクトを初期化します。
    /// </summary>
    public SqlOptionElement()
    {
        // Filled before any property is read or set, because the base indexer finds properties
        // through Properties; the name and description constructors chain here first so their
        // setters work.
        configurationProperties = new ConfigurationPropertyCollection();
        configurationProperties.Add(nameProperty);
        configurationProperties.Add(descriptionProperty);
        configurationProperties.Add(optionProperty);
    }

    /// <summary>
    /// SQL オプション情報の名前を指定してオブジェクトを初期化します。
    /// </summary>
    /// <param name="name">SQL オプション情報の名前</param>
    public SqlOptionElement(string name) : this()
    {
        Name = name;
    }

    /// <summary>
    /// SQL オプション情報の名前と説明を指定してオブジェクトを初期化します。
    /// </summary>
    /// <param name="name">SQL オプション情報の名前</param>
    /// <param name="description">SQL オプション情報の説明</param>
    public SqlOptionElement(string name, string description) : this()
    {
        Name = name;
        Description = description;
    }

    static SqlOptionElement()
    {
        // Required and the key, so the owning collection identifies entries by name; the
        // empty-string default only matters for elements built in code without a name.
        nameProperty = new ConfigurationProperty(
            "name",
            typeof(string),
            string.Empty, 
            ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey
        );
        descriptionProperty = new ConfigurationProperty(
            "description",
            typeof(string),
            string.Empty, 
            ConfigurationPropertyOptions.None
        );
        // A null name together with IsDefaultCollection makes the key/value pairs the element's
        // unnamed default collection, so they sit directly inside the element.
        optionProperty = new ConfigurationProperty(
            null,
            typeof(KeyValueConfigurationCollection),
            null,
            ConfigurationPropertyOptions.IsDefaultCollection
        );
    }

    /// <summary>
    /// SQL オプション情報の名前を取得または設定します。
    /// </summary>
    [ConfigurationProperty(
        "name",
        IsRequired = true,
        IsKey = true,
        DefaultValue = ""
    )]
    public string Name
    {
        get { return (string)this[nameProperty]; }
        set { this[nameProperty] = value; }
    }

    /// <summary>
    /// SQL オプション情報の説明を取得または設定します。
    /// </summary>
    [ConfigurationProperty(
        "description",
        DefaultValue = ""
    )]
    public string Description
    {
        get { return (string)this[descriptionProperty]; }
        set { this[descriptionProperty] = value; }
    }

    /// <summary>
    /// SQL オプション情報を取得します。
    /// </summary>
    [ConfigurationProperty(
        "option",
        IsDefaultCollection = true
    )]
    public KeyValueConfigurationCollection Informations
    {
        // Returns the collection held under the default-collection property; Clone both reads the
        // source and fills the copy through this getter.
        get { return (KeyValueConfigurationCollection)this[optionProperty]; }
    }

    protected override ConfigurationPropertyCollection Properties
    {
        get { return configurationProperties; }
    }

    /// <summary>
    /// SQL オプション情報の複製を生成します。
    /// </summary>
    /// <returns>複製</returns>
    public SqlOptionElement Clone()
    {
        SqlOptionElement cloned = new SqlOptionElement(Name, Description);
        if (Informations != null)
        {
            // Pairs are re-added one at a time by key and value, so the clone has its own
            // collection and later edits to either element leave the other unchanged.
            foreach (KeyValueConfigurationElement info in Informations)
                cloned.Informations.Add(info.Key, info.Value);
        }
        return cloned;
    }

    private static readonly ConfigurationProperty nameProperty;
    private static readonly ConfigurationProperty descriptionProperty;
    private static readonly ConfigurationProperty optionProperty;
    private ConfigurationPropertyCollection configurationProperties;
}
