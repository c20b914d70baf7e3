/*
 * Configuration section holding only an unnamed default collection of SqlOptionElement entries,
 * exposed through Options. Its ConfigurationProperty is built per instance in the constructor and
 * registered in the collection that Properties returns.
 */
namespace Pelvitia.COBOL.Configuration;

using System.Configuration;
using System.Security.Permissions;

/// <summary>
/// sqlOptionInf セクションの定義です。
/// </summary>
[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
public sealed class SqlOptionInfSection : ConfigurationSection
{
    /// <summary>
    /// オブジェクトを初期化します。
    /// </summary>
    public SqlOptionInfSection()
    {
        optionInfProperty = new ConfigurationProperty(
            null,
            typeof(SqlOptionElementCollection),
            null,
            ConfigurationPropertyOptions.IsDefaultCollection
        );
        configurationProperties = new ConfigurationPropertyCollection();
            configurationProperties.Add(optionInfProperty);
    }

    protected override object GetRuntimeObject()
    {
        // Marking the section read-only before handing it out means code that gets it from the
        // configuration system cannot change its options.
        SetReadOnly();
        return this;
    }

    /// <summary>
    /// SQL オプション情報のコレクションを取得します。
    /// </summary>
    [ConfigurationProperty(
        "sqlOptionInf",
        IsDefaultCollection = true
    )]
    public SqlOptionElementCollection Options
    {
        get { return (SqlOptionElementCollection)this[optionInfProperty]; }
    }

    protected override ConfigurationPropertyCollection Properties
    {
        get { return configurationProperties; }
    }

    /// <summary>
    /// Instance field, unlike the static property fields of SqlOptionElement.
    /// </summary>
    private ConfigurationProperty optionInfProperty;
    private ConfigurationPropertyCollection configurationProperties;
}
