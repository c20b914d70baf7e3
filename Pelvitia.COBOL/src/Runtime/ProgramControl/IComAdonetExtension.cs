/*
 * ADO.NET extension hooks: attach a SqlCnn to the current transaction, and return a provider's
 * ICobolSqlProviderInfo for a given name through the out parameter.
 */
namespace Pelvitia.COBOL.Runtime.ProgramControl;

using Pelvitia.COBOL.Interfaces;
using Pelvitia.COBOL.Runtime.SQL;
using System.Data.Common;

/// <summary>
/// ADO.NET 拡張 インターフェース
/// </summary>
public interface IComAdonetExtension {
	void yAdonetAttachToCurrentTransaction(SqlCnn zaSqlCnn);
	void ygetExtensionDataProvider(RCB zarcb, SqlCnn zaSqlCnn, string zaProviderName, out ICobolSqlProviderInfo zaProvider);
}
