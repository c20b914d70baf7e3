/*
 * Looks up a data provider for a connection by first getting the ADO.NET extension object for the
 * RCB through AdonetExtension. It then hands the connection and provider name to that object,
 * whose result comes back through zaProvider.
 */
using System;

using Pelvitia.COBOL.Interfaces;
using Pelvitia.COBOL.Runtime.ProgramControl;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    public sealed class SqlAdonetDataProvider
    {
        /// <param name="zarcb"></param>
        /// <param name="zaSqlCnn"></param>
        /// <param name="zaProviderName"></param>
        /// <param name="zaProvider"></param>
        public static void ygetExtensionDataProvider(RCB zarcb, SqlCnn zaSqlCnn, String zaProviderName, out ICobolSqlProviderInfo zaProvider)
        {
            IComAdonetExtension zolo_adogentExtension;
            AdonetExtension.ygetAdonetExtensionObj(zarcb, out zolo_adogentExtension);
            zolo_adogentExtension.ygetExtensionDataProvider(zarcb, zaSqlCnn, zaProviderName, out zaProvider);
        }
    }
}
