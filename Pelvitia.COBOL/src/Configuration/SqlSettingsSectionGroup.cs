namespace Pelvitia.COBOL.Configuration;

using System.Configuration;
using System.Security.Permissions;

/// <summary>
/// sqlSettings セクショングループの定義です。
/// </summary>
[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
public sealed class SqlSettingsSectionGroup : ConfigurationSectionGroup
{
    /// <summary>
    /// Gets the name of the group. Mono leaves the name of a group read from a file unset:
    /// it is then the last part of the group's path.
    /// </summary>
    public new string Name
    {
        get { return base.Name ?? SectionGroupName.Substring(SectionGroupName.LastIndexOf('/') + 1); }
    }

    /// <summary>
    /// serverList セクションを取得します。
    /// </summary>
    [ConfigurationProperty("serverList")]
    public SqlServerListSection ServerList
    {
        // Each accessor looks its section up by name inside this group and casts it to the
        // expected section type.
        get { return (SqlServerListSection)Sections["serverList"]; }
    }

    /// <summary>
    /// sqlDefaultInf セクションを取得します。
    /// </summary>
    [ConfigurationProperty("sqlDefaultInf")]
    public SqlDefaultInfSection SqlDefaultInf
    {
        get { return (SqlDefaultInfSection)Sections["sqlDefaultInf"]; }
    }

    /// <summary>
    /// connectionScope セクションを取得します。
    /// </summary>
    [ConfigurationProperty("connectionScope")]
    public SqlConnectionScopeSection ConnectionScope
    {
        get { return (SqlConnectionScopeSection)Sections["connectionScope"]; }
    }

    /// <summary>
    /// connectionPooling セクションを取得します。
    /// </summary>
    [ConfigurationProperty("connectionPooling")]
    public SqlConnectionPoolingSection ConnectionPooling
    {
        get { return (SqlConnectionPoolingSection)Sections["connectionPooling"]; }
    }

    /// <summary>
    /// sqlOptionInf セクションを取得します。
    /// </summary>
    [ConfigurationProperty("sqlOptionInf")]
    public SqlOptionInfSection SqlOptionInf
    {
        get { return (SqlOptionInfSection)Sections["sqlOptionInf"]; }
    }
}
