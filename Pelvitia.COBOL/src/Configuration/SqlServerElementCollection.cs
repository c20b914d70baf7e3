namespace Pelvitia.COBOL.Configuration;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Permissions;

/// <summary>
/// SQL サーバー情報を格納するコレクションです。
/// </summary>
[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
public sealed class SqlServerElementCollection : ConfigurationElementCollection
{
    /// <summary>
    /// SQL サーバー名配列を取得します。
    /// </summary>
    public string[] AllNames
    {
        get
        {
            Object[] keys = BaseGetAllKeys();
            string[] names = new string[keys.Length];
            keys.CopyTo(names, 0);
            return names;
        }
    }

    /// <summary>
    /// オブジェクトを初期化します。
    /// </summary>
    public SqlServerElementCollection() : base()
    {
    }

    /// <summary>
    /// SQL サーバーを追加します。
    /// </summary>
    /// <param name="element">SQL サーバー情報</param>
    public void Add(SqlServerElement element)
    {
        BaseAdd(element);
    }

    /// <summary>
    /// SQL サーバーを追加します。
    /// </summary>
    /// <param name="name">SQL サーバー名</param>
    /// <param name="type">接続種別</param>
    /// <param name="description">説明</param>
    public void Add(string name, string type, string description)
    {
        Add(new SqlServerElement(name, type, description));
    }

    /// <summary>
    /// このコレクションからすべての SQL サーバー情報を削除します。
    /// </summary>
    public void Clear()
    {
        BaseClear();
    }

    /// <summary>
    /// Called by the configuration system for each "server" tag it reads.
    /// </summary>
    protected override ConfigurationElement CreateNewElement()
    {
        return new SqlServerElement();
    }

    /// <summary>
    /// 指定されたキーの SQL サーバー情報を取得します。
    /// </summary>
    /// <param name="key">キー</param>
    /// <returns>SQL サーバー情報</returns>
    public SqlServerElement Get(string key)
    {
        return (SqlServerElement)BaseGet(key);
    }

    /// <summary>
    /// Server name is the map key for lookup, removal and duplicate checks.
    /// </summary>
    protected override object GetElementKey(ConfigurationElement element)
    {
        return ((SqlServerElement)element).Name;
    }

    /// <summary>
    /// SQL サーバーを削除します。
    /// </summary>
    /// <param name="element">SQL サーバー情報</param>
    public void Remove(SqlServerElement element)
    {
        BaseRemove(GetElementKey(element));
    }

    /// <summary>
    /// 指定されたキーの SQL サーバー情報を取得します。
    /// </summary>
    public new SqlServerElement this[string key]
    {
        // Returns null when no server has this name.
        get { return (SqlServerElement)BaseGet(key); }
    }

    /// <summary>
    /// BasicMap: servers are listed as "server" elements, with no add/remove/clear tags.
    /// </summary>
    public override ConfigurationElementCollectionType CollectionType
    {
        get { return ConfigurationElementCollectionType.BasicMap; }
    }

    protected override string ElementName
    {
        get { return "server"; }
    }

    /// <summary>
    /// SQL サーバー情報のコレクションの複製を生成します。
    /// </summary>
    /// <returns>複製</returns>
    public SqlServerElementCollection Clone()
    {
        if (Count == 0)
            return null;

        SqlServerElementCollection cloned = new SqlServerElementCollection();
        foreach (SqlServerElement e in this)
            cloned.Add(e.Clone());
        return cloned;
    }

    /// <summary>
    /// 別の SQL サーバー情報のコレクションを追加します。
    /// ただし、名前が重複するものはスキップします。
    /// </summary>
    /// <param name="collection">SQL サーバー情報のコレクション</param>
    public void Add(SqlServerElementCollection collection)
    {
        if (collection == null || collection.Count == 0)
            return;

        foreach (SqlServerElement e in collection)
        {
            if (this[e.Name] == null)
                Add(e);
        }
    }
}
