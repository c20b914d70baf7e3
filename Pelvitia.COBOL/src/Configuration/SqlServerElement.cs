/*
 * Describes one SQL server entry for System.Configuration: a required key name, a connection type
 * string, a description and an unnamed default collection of key/value pairs. The static
 * constructor creates the shared ConfigurationProperty objects, each instance registers them in
 * its own collection returned by Properties, and the overloaded constructors chain to the
 * parameterless one before setting values. IsADONET and IsODBC classify Type, and Clone copies
 * every value into a new element.
 */
namespace Pelvitia.COBOL.Configuration;

using System;
using System.Configuration;
using System.Security.Permissions;

/// <summary>
/// SQL サーバー情報を格納する要素です。
/// </summary>
[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
public sealed class SqlServerElement : ConfigurationElement
{
    /// <summary>
    /// オブジェクトを初期化します。
    /// </summary>
    public SqlServerElement()
    {
        // Must be filled before any setter runs, because the base indexer looks properties up
        // through Properties.
        configurationProperties = new ConfigurationPropertyCollection();
        configurationProperties.Add(nameProperty);
        configurationProperties.Add(typeProperty);
        configurationProperties.Add(descriptionProperty);
        configurationProperties.Add(serverProperty);
    }

    /// <summary>
    /// SQL サーバー名を指定してオブジェクトを初期化します。
    /// </summary>
    /// <param name="name">SQL サーバー名</param>
    public SqlServerElement(string name) : this()
    {
        Name = name;
    }

    /// <summary>
    /// SQL サーバー名と接続種別を指定してオブジェクトを初期化します。
    /// </summary>
    /// <param name="name">SQL サーバー名</param>
    /// <param name="type">接続種別</param>
    public SqlServerElement(string name, string type) : this()
    {
        Name = name;
        Type = type;
    }

    /// <summary>
    /// SQL サーバー名と接続種別と説明を指定してオブジェクトを初期化します。
    /// </summary>
    /// <param name="name">SQL サーバー名</param>
    /// <param name="type">接続種別</param>
    /// <param name="description">説明</param>
    public SqlServerElement(string name, string type, string description) : this()
    {
        Name = name;
        Type = type;
        Description = description;
    }

    static SqlServerElement()
    {
        nameProperty = new ConfigurationProperty(
            "name",
            typeof(string),
            string.Empty, 
            ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey
        );
        // Defaults to Type_ODBC, so an entry without a type attribute reads as "odbc" and IsODBC
        // is true for it.
        typeProperty = new ConfigurationProperty(
            "type",
            typeof(string),
            Type_ODBC, 
            ConfigurationPropertyOptions.None
        );
        descriptionProperty = new ConfigurationProperty(
            "description",
            typeof(string),
            string.Empty, 
            ConfigurationPropertyOptions.None
        );
        // Null name with IsDefaultCollection puts the key/value pairs directly inside the server
        // element.
        serverProperty = new ConfigurationProperty(
            null,
            typeof(KeyValueConfigurationCollection),
            null,
            ConfigurationPropertyOptions.IsDefaultCollection
        );
    }

    /// <summary>
    /// サーバー名を取得または設定します。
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
    /// 接続種別を取得または設定します。
    /// </summary>
    [ConfigurationProperty(
        "type",
        DefaultValue = "odbc"
    )]
    public string Type
    {
        get { return (string)this[typeProperty]; }
        set { this[typeProperty] = value; }
    }

    /// <summary>
    /// 説明を取得または設定します。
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
    /// SQL サーバー情報を取得します。
    /// </summary>
    [ConfigurationProperty(
        "server",
        IsDefaultCollection = true
    )]
    public KeyValueConfigurationCollection Informations
    {
        // Returns the collection held under the default-collection property; Clone reads the
        // source and fills the copy through it.
        get { return (KeyValueConfigurationCollection)this[serverProperty]; }
    }

    protected override ConfigurationPropertyCollection Properties
    {
        get { return configurationProperties; }
    }

    /// <summary>
    /// 接続種別が ADO.NET かどうか
    /// </summary>
    /// <returns>true : ADO.NET  false : それ以外</returns>
    public bool IsADONET
    {
        // Compares with the invariant culture ignoring case, so "ADONET" and "AdoNet" both give
        // true; a type matching neither constant makes IsADONET and IsODBC both false.
        get { return Type.Equals(Type_ADONET, StringComparison.InvariantCultureIgnoreCase); }
    }

    /// <summary>
    /// 接続種別が ODBC かどうか
    /// </summary>
    /// <returns>true : ODBC  false : それ以外</returns>
    public bool IsODBC
    {
        get { return Type.Equals(Type_ODBC, StringComparison.InvariantCultureIgnoreCase); }
    }

    /// <summary>
    /// SQL サーバー情報の複製を生成します。
    /// </summary>
    /// <returns>複製</returns>
    public SqlServerElement Clone()
    {
        // Name, type and description go through the three-argument constructor, then each pair is
        // copied by key and value, so the clone's collection is independent of this one.
        SqlServerElement cloned = new SqlServerElement(Name, Type, Description);
        if (Informations != null)
        {
            foreach (KeyValueConfigurationElement info in Informations)
                cloned.Informations.Add(info.Key, info.Value);
        }
        return cloned;
    }

    /// <summary>
    /// Both constants are matched case-insensitively by IsADONET and IsODBC; Type_ODBC is also the
    /// default for Type.
    /// </summary>
    public const string Type_ADONET = "adonet";
    public const string Type_ODBC = "odbc";

    private static readonly ConfigurationProperty nameProperty;
    private static readonly ConfigurationProperty descriptionProperty;
    private static readonly ConfigurationProperty typeProperty;
    private static readonly ConfigurationProperty serverProperty;
    private ConfigurationPropertyCollection configurationProperties;
}
