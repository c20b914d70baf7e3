/*
 * Configuration section whose single property is an unnamed default collection of SqlServerElement
 * entries, read through Servers. The property object is created per instance and registered in the
 * collection that Properties returns.
 */
namespace Pelvitia.COBOL.Configuration;

using System.Configuration;
using System.Security.Permissions;

/// <summary>
/// serverList セクションの定義です。
/// </summary>
[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
public sealed class SqlServerListSection : ConfigurationSection
{
    /// <summary>
    /// オブジェクトを初期化します。
    /// </summary>
    public SqlServerListSection()
    {
        serverListProperty = new ConfigurationProperty(
            null,
            typeof(SqlServerElementCollection),
            null,
            ConfigurationPropertyOptions.IsDefaultCollection
        );
        configurationProperties = new ConfigurationPropertyCollection();
        configurationProperties.Add(serverListProperty);
    }

    protected override object GetRuntimeObject()
    {
        // The section is set read-only before it is returned, so server entries obtained this way
        // cannot be changed.
        SetReadOnly();
        return this;
    }

    /// <summary>
    /// SQL サーバーのコレクションを取得します。
    /// </summary>
    [ConfigurationProperty(
        "serverList",
        IsDefaultCollection = true
    )]
    public SqlServerElementCollection Servers
    {
        get { return (SqlServerElementCollection)this[serverListProperty]; }
    }

    protected override ConfigurationPropertyCollection Properties
    {
        get { return configurationProperties; }
    }

    /// <summary>
    /// Built in the constructor rather than statically, so each section instance has its own
    /// property object.
    /// </summary>
    private ConfigurationProperty serverListProperty;
    private ConfigurationPropertyCollection configurationProperties;
}
