namespace Pelvitia.COBOL.Configuration;

using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Permissions;

/// <summary>
/// SQL オプション情報を格納するコレクションです。
/// </summary>
[HostProtection(SecurityAction.LinkDemand, MayLeakOnAbort = true)]
public sealed class SqlOptionElementCollection : ConfigurationElementCollection
{
    /// <summary>
    /// SQL オプション情報のキー文字列配列を取得します。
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
    public SqlOptionElementCollection() : base()
    {
    }

    /// <summary>
    /// SQL オプション情報を追加します。
    /// </summary>
    /// <param name="element">SQL オプション情報</param>
    public void Add(SqlOptionElement element)
    {
        BaseAdd(element);
    }

    /// <summary>
    /// SQL オプション情報の名前を指定して追加します。
    /// </summary>
    /// <param name="name">SQL オプション情報の名前</param>
    public void Add(string name)
    {
        Add(new SqlOptionElement(name));
    }

    /// <summary>
    /// SQL オプション情報の名前と説明を指定して追加します。
    /// </summary>
    /// <param name="name">SQL オプション情報の名前</param>
    /// <param name="description">SQL オプション情報の説明</param>
    public void Add(string name, string description)
    {
        Add(new SqlOptionElement(name, description));
    }

    /// <summary>
    /// このコレクションからすべての SQL オプション情報を削除します。
    /// </summary>
    public void Clear()
    {
        BaseClear();
    }

    /// <summary>
    /// Called by the configuration system for each "option" tag it reads.
    /// </summary>
    protected override ConfigurationElement CreateNewElement()
    {
        return new SqlOptionElement();
    }

    /// <summary>
    /// 指定されたキーの SQL オプション情報を取得します。
    /// </summary>
    /// <param name="key">キー</param>
    /// <returns>SQL オプション情報</returns>
    public SqlOptionElement Get(string key)
    {
        return (SqlOptionElement)BaseGet(key);
    }

    /// <summary>
    /// The element's Name is the map key, so Get, the indexer, Remove and the duplicate check all
    /// go by name.
    /// </summary>
    protected override object GetElementKey(ConfigurationElement element)
    {
        return ((SqlOptionElement)element).Name;
    }

    /// <summary>
    /// SQL オプション情報を削除します。
    /// </summary>
    /// <param name="element">SQL オプション情報</param>
    public void Remove(SqlOptionElement element)
    {
        BaseRemove(GetElementKey(element));
    }

    /// <summary>
    /// 指定されたキーの SQL オプション情報を取得します。
    /// </summary>
    public new SqlOptionElement this[string key]
    {
        // Returns null when no option has this name. The merging Add below relies on that.
        get { return (SqlOptionElement)BaseGet(key); }
    }

    /// <summary>
    /// BasicMap means elements are listed under ElementName, and the file carries no
    /// add/remove/clear tags.
    /// </summary>
    public override ConfigurationElementCollectionType CollectionType
    {
        get { return ConfigurationElementCollectionType.BasicMap; }
    }

    protected override string ElementName
    {
        get { return "option"; }
    }

    /// <summary>
    /// SQL オプション情報のコレクションの複製を生成します。
    /// </summary>
    /// <returns>複製</returns>
    public SqlOptionElementCollection Clone()
    {
        if (Count == 0)
            return null;

        SqlOptionElementCollection cloned = new SqlOptionElementCollection();
        foreach (SqlOptionElement e in this)
            cloned.Add(e.Clone());
        return cloned;
    }

    /// <summary>
    /// 別の SQL オプション情報のコレクションを追加します。
    /// ただし、名前が重複するものはスキップします。
    /// </summary>
    /// <param name="collection">SQL オプション情報のコレクション</param>
    public void Add(SqlOptionElementCollection collection)
    {
        // A null or empty collection adds nothing.
        if (collection == null || collection.Count == 0)
            return;

        foreach (SqlOptionElement e in collection)
        {
            if (this[e.Name] == null)
                Add(e);
        }
    }
}
