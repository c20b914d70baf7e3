/*
 * Holds a local-storage connection string as two keys, LocalStorage and FileName, read and written
 * through ConnectionStringBase's GetValue and SetValue after the base constructor has filled them
 * from an existing string. The DisplayName and LocalizedDescription attributes label the two
 * properties where they are shown for editing. ToString writes both keys back in a fixed order,
 * each one even when its value is empty.
 */
namespace Pelvitia.COBOL.Tools.Configuration.UI
{
    using System.ComponentModel;
    using System.Text;

    /// <summary>
    /// 接続文字列。（ローカルストレージ）
    /// </summary>
    public sealed class LocalStorageConnectionString : ConnectionStringBase
    {
        /// <summary>
        /// Inner class defining the key strings.
        /// </summary>
        private static class KeyNames
        {
            /// <summary>
            /// Each constant is used both as the lookup key and as the key written by ToString.
            /// </summary>
            public const string LocalStorage = "LocalStorage";
            public const string FileName = "FileName";
        }

        /// <summary>
        /// 持つ属性のプロパティ一覧に表示する名前。
        /// </summary>
        [DisplayName("Local Storage")]
        [LocalizedDescription("", "LocalStorage_Description")]
        public string LocalStorage
        {
            get
            {
                return this.GetValue(KeyNames.LocalStorage);
            }

            set
            {
                this.SetValue(KeyNames.LocalStorage, value);
            }
        }
        /// <summary>
        /// 持つ属性のプロパティ一覧に表示する名前。
        /// </summary>
        [DisplayName("File Name")]
        [LocalizedDescription("", "FileName_Description")]
        public string FileName
        {
            get
            {
                return this.GetValue(KeyNames.FileName);
            }

            set
            {
                this.SetValue(KeyNames.FileName, value);
            }
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connectionString">接続文字列。</param>
        public LocalStorageConnectionString(string connectionString) : base(connectionString)
        {
        }

        /// <summary>
        /// 接続文字列を返します。
        /// </summary>
        /// <returns>接続文字列。</returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(KeyNames.LocalStorage);
            builder.Append("=");
            // A null or empty value still writes its key, so LocalStorage "C:\store" with no file
            // name gives "LocalStorage=C:\store;FileName=".
            if (!string.IsNullOrEmpty(this.LocalStorage))
            {
                builder.Append(this.LocalStorage);
            }
            builder.Append(";");

            builder.Append(KeyNames.FileName);
            builder.Append("=");
            if (!string.IsNullOrEmpty(this.FileName))
            {
                builder.Append(this.FileName);
            }

            // A semicolon follows only the first pair; nothing follows the FileName value.
            return builder.ToString();
        }
    }
}
