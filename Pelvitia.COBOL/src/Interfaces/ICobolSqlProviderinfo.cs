/*
 * Contract for a per-provider SQL helper: register a factory, build parameter marker text, derive
 * command parameters, and map an exception into SQLSTATE, SQLCODE and message values.
 */
namespace Pelvitia.COBOL.Interfaces;

using Pelvitia.COBOL.Runtime.Nucleus;
using System;
using System.Data.Common;

public interface ICobolSqlProviderInfo {
	void RegisterFactory(string zaprovidername);
	string ParameterMarker(string zaparamstring);
	void ExecDeriveParameter(DbCommand zacommand);
	void SetErrorInformation(Exception zaexception, ref string zaSQLSTATE, ref int zaSQLCODE, ref string zaSQLMSG, ref bool zaembeddingmsg);
}

/// <summary>
/// ICobolSqlProviderInfo の記述
/// </summary>
public interface ICobolSqlProviderInfoMetadata {
	string ProviderName { get; }
}
