/*
 * Finds a SQL data provider extension through MEF composition and enlists a connection in the
 * ambient distributed transaction. ygetExtensionDataProvider builds one AggregateCatalog from the
 * first source that yields something. It tries a DLL named by @SQL_DATAPROVIDER_EXTENSION_DLL,
 * then every DLL in @CBR_DATAPROVIDER_EXTENSION_FOLDER, then the assembly of the main program
 * type. It then composes exports and picks the one whose metadata ProviderName matches.
 * ygetFullPath resolves relative setting paths, and ygetCatarog turns qualifying types into a
 * TypeCatalog. yAdonetAttachToCurrentTransaction enlists only flagged connections that the COM+
 * context does not already cover.
 */
using Pelvitia.COBOL.Runtime.ProgramControl;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Reflection;
using Pelvitia.COBOL.Interfaces;
using Pelvitia.COBOL.Runtime.SQL.ADONET;
using System.Transactions;
using System.EnterpriseServices;
using System.Data.SqlClient;
using System.Web;

namespace Pelvitia.COBOL.Runtime.SQL.Extension
{
    public class SQLControl : IComAdonetExtension
    {
        private RCB zsrcb;
        private SqlCnn zsSqlCnn;
        private bool zsDistributedTran;
        /// <summary>
        /// Overwritten by each ygetExtensionDataProvider call with the exports of that call's
        /// container, so it reflects only the latest lookup.
        /// </summary>
        [ImportMany]
        private IEnumerable<Lazy<ICobolSqlProviderInfo, ICobolSqlProviderInfoMetadata>> zsExtensions;

        //=> ygetExtensionDataProvider 9.2.2
        public void ygetExtensionDataProvider(RCB zarcb,SqlCnn zaSqlCnn, string zaProviderName, out ICobolSqlProviderInfo zaProvider)
        {
            PCB zbpcb = zarcb.RCBWPCBA;
            zaProvider = null;
            bool zbExtensionFlg = false;
            try
            {
                AggregateCatalog zlAggregateCatalog = new AggregateCatalog();
                string zlSQL_DATAPROVIDER_EXTENSION_DLL = null;

                // 9.2.3 SQL=「@SQL_DATAPROVIDER_EXTENSION_DLL」を環境変数から名前付きの場合取得する
                var zlHandleName = ((SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC).asOdbcIFName;
                // The value is looked up for the connection's server name and the interface name
                // held in the PCB's ODBC info; an empty or whitespace result skips the single-DLL
                // source.
                SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, zaSqlCnn.atsServerName, "@SQL_DATAPROVIDER_EXTENSION_DLL", out zlSQL_DATAPROVIDER_EXTENSION_DLL, zlHandleName, 3u);

                if (!string.IsNullOrWhiteSpace(zlSQL_DATAPROVIDER_EXTENSION_DLL))
                {
                    // A relative value such as "ext\a.dll" is resolved against the web bin folder
                    // or the application base directory.
                    zlSQL_DATAPROVIDER_EXTENSION_DLL = ygetFullPath(zlSQL_DATAPROVIDER_EXTENSION_DLL);

                    // Load or type-enumeration failures here are not caught locally and reach the
                    // caller wrapped in SQLAdonetExtensionDataProviderException.
                    Assembly zlAssembly = Assembly.Load(AssemblyName.GetAssemblyName(zlSQL_DATAPROVIDER_EXTENSION_DLL));
                    ygetCatarog(zlAssembly, zlAggregateCatalog, out zbExtensionFlg);
                }
                // Still false both when no DLL was configured and when the configured DLL had no
                // qualifying types, so either case falls back to the folder or main assembly.
                if (zbExtensionFlg == false)
                {
                    string zlCBR_DATAPROVIDER_EXTENSION_FOLDER = null;
                    zlCBR_DATAPROVIDER_EXTENSION_FOLDER =COBOLEnvironment.JMP1GENV(zarcb.RCBWPCBA, "@CBR_DATAPROVIDER_EXTENSION_FOLDER");
                    if (!string.IsNullOrWhiteSpace(zlCBR_DATAPROVIDER_EXTENSION_FOLDER))
                    {
                        zlCBR_DATAPROVIDER_EXTENSION_FOLDER = ygetFullPath(zlCBR_DATAPROVIDER_EXTENSION_FOLDER);

                        //初期設定「モジュールのフルネーム」の昇順にソートする。
                        //ファイル一覧に対して「GetAssemblyName」でアセンブリを取得する。（アセンブリバージョン、PublicKeyToken、名前を取得する）
                        //外部アセンブリ名称順でカタログ・コンテナを設定し、優先度を制御する。
                        foreach (var zlDirectoryFile in Directory.GetFiles(zlCBR_DATAPROVIDER_EXTENSION_FOLDER, "*.dll").OrderBy(delegate(string f)
                        {
                            // Paths are sorted by the default string comparer, so type catalogs
                            // are added in file name order and earlier files come first in the
                            // export enumeration.
                            return f;
                        }))
                        {
                            Assembly zlAssembly = null;
                            // Any file that cannot be loaded or inspected is skipped silently, so
                            // a folder of unrelated DLLs does not stop the search.
                            try
                            {
                                zlAssembly = Assembly.Load(AssemblyName.GetAssemblyName(zlDirectoryFile));
                                if (zlAssembly == null) continue;

                                ygetCatarog(zlAssembly, zlAggregateCatalog, out zbExtensionFlg);
                            }
                            catch
                            {

                            }
                        }
                    }
                    else
                    {
                        //拡張フォルダが指定されなかった場合
                        //アプリケーションに属するアセンブリからエクスポート拡張情報を検索するため、
                        //AssemblyCatalogオブジェクトを使って、新しいカタログを作り、
                        //AggreagateCatalogオブジェクトのCatalogsに追加する。 
                        Type zltype = zbpcb.PCBWMTYP;
                        // With no main program type the catalog stays empty and the lookup ends in
                        // SQLAdonetExtensionsNotFoundDataProvideException.
                        if (zltype != null)
                        {
                            Assembly zlMainAssembly = zltype.Assembly;
                            // Unlike ygetCatarog, the whole assembly is added without filtering
                            // its types.
                            zlAggregateCatalog.Catalogs.Add(new AssemblyCatalog(zlMainAssembly));
                        }

                    }
                }

                //EXPORT属性,MEFフレームワークが基づいたエクスポート拡張情報を取得
                CompositionContainer zsCompositionContainer = new CompositionContainer(zlAggregateCatalog, true);
                // The second constructor argument makes the container thread-safe; exports are
                // lazy, so only the matched provider is instantiated when Value is read.
                zsExtensions = zsCompositionContainer.GetExports<ICobolSqlProviderInfo, ICobolSqlProviderInfoMetadata>();

                //指定の情報検索
                if (this.zsExtensions != null && this.zsExtensions.Count() > 0)
                {
                    foreach (var lazy in this.zsExtensions)
                    {
                        // An exact, case-sensitive comparison; if several exports share a name,
                        // the first in catalog order wins.
                        if (zaProviderName == lazy.Metadata.ProviderName)
                        {
                            zaProvider = lazy.Value;
                            break;
                        }
                    }
                    //指定の情報が見つからないの場合
                    if (zaProvider == null)
                    {
                        throw new SQLAdonetExtensionInvalidProviderNameException();
                    }
                }
                else
                {
                    //拡張情報のオブジェクトが存在しないの場合
                    throw new SQLAdonetExtensionsNotFoundDataProvideException();
                }
            }
            catch (SQLAdonetExtensionInvalidProviderNameException)
            {
                // The two lookup failures are rethrown unchanged so callers can tell them apart
                // from the wrapped general failure below.
                throw;
            }
            catch (SQLAdonetExtensionsNotFoundDataProvideException)
            {
                throw;
            }
            catch (Exception zlE)
            {
                throw new SQLAdonetExtensionDataProviderException(zlE);
            }
        }

        //ファイル検索
        internal string ygetFullPath(string zapath)
        {
            // Rooted paths are returned as given; relative ones are combined with a base folder
            // and normalized by GetFullPath, which also collapses ".." segments.
            if (!Path.IsPathRooted(zapath))
            {
                string zlRelativePath = null;
                // Inside a web request the base is the site's bin folder; otherwise it is the
                // AppDomain base directory.
                if (HttpContext.Current != null)
                {
                    zlRelativePath = HttpContext.Current.Server.MapPath("~/bin");
                }
                else
                {
                    zlRelativePath = AppDomain.CurrentDomain.BaseDirectory;
                }
                return Path.GetFullPath(Path.Combine(zlRelativePath, zapath));
            }
            else
            {
                return zapath;
            }
        }

        //アセンブリからエクスポート拡張情報を確認し、カタログ・オブジェクトを作成する
        internal void ygetCatarog(Assembly zaasm,AggregateCatalog zaAggregateCatalog, out bool zaDataProviderExtensionFlg)
        {
            // Qualifying types are classes implementing ICobolSqlProviderInfo that carry both
            // Export and ExportMetadata attributes, inherited ones included. The query is
            // deferred, so it runs for Any and again when the TypeCatalog reads it. A
            // ReflectionTypeLoadException from GetTypes propagates to the caller.
            zaDataProviderExtensionFlg = false;

            //エクスポート情報が存在するの確認する。
            var zltys = from t in zaasm.GetTypes() where t != null && t.IsClass == true && typeof(ICobolSqlProviderInfo).IsAssignableFrom(t) && t.IsDefined(typeof(ExportAttribute), true) && t.IsDefined(typeof(ExportMetadataAttribute), true) select t;
            if (zltys.Any() == true)
            {
                zaDataProviderExtensionFlg = true;
                //エクスポート情報が存在の場合はTypeCatalogオブジェクトを使って、新しい動的カタログを生成し、             
                //AggreagateCatalogオブジェクトのCatalogsに追加する。 
                zaAggregateCatalog.Catalogs.Add(new TypeCatalog(zltys));
            }
        }

        //COM+コンテキストが同じトランザクションで実行中か確認する（コンテキストが無い場合はfalse）
        private static bool yIsInContextTransaction(Transaction zaTransaction)
        {
            try
            {
                // True only when the COM+ context is transactional and its system transaction is
                // the same object as the one passed in.
                return ContextUtil.IsInTransaction && ContextUtil.SystemTransaction == zaTransaction;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Without a COM+ context the property access raises COMException, which counts as
                // not in the transaction.
                return false;
            }
        }

        //分散トランザクションに参加する
        //=>《Ado.netサブ・モジュール共通制御機能・yAttachToCurrentTransaction》 9.2
        public void yAdonetAttachToCurrentTransaction(SqlCnn zaSqlCnn)
        {
            //分散トランザクション対応での場合処理する
            if (zaSqlCnn != null && zaSqlCnn.atsSqlConnect != null && zaSqlCnn.atsDistributedTransaction == true)
            {
                try
                {
                    // With no ambient transaction nothing is enlisted and the connection keeps its
                    // current state.
                    if (Transaction.Current != null)
                    {
                        //ContextUtil.IsInTransaction == falseの場合は分散トランザクションに参加していない
                        //ContextUtil.SystemTransaction != Transaction.Current 違うトランザクションの処理設定する
                        if (!yIsInContextTransaction(Transaction.Current))
                        {
                            // Enlisting here covers an ambient transaction that COM+ has not
                            // already joined, avoiding a second enlistment in the same
                            // transaction.
                            zaSqlCnn.atsSqlConnect.EnlistTransaction(Transaction.Current);
                        }
                    }
                }
                catch (Exception zlE)
                {
                    // Any enlistment failure, including a COMException from outside the helper,
                    // surfaces as SQLAdonetGetDtcTransactionException carrying the original error.
                    throw new SQLAdonetGetDtcTransactionException(zlE);
                }
            }
        }
    }
}
