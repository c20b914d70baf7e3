/*
 * Lists the ODBC data source names on this machine by calling SQLDataSources, first over user data
 * sources and then over system data sources. It gathers them into a dictionary keyed by name,
 * flagged by which pass found them. One environment handle and one pair of character buffers are
 * reused for every call. A name already collected is not replaced, so a user data source hides a
 * system one with the same name.
 */
using System;
using System.Collections.Generic;
using ODBC32Native = Pelvitia.COBOL.Tools.DataConnection.Interop.ODBC32Native;

namespace Pelvitia.COBOL.Tools.DataConnection
{
    /// <summary>
    /// One enumerated data source; ServerName holds the name SQLDataSources returned and
    /// Description its description text.
    /// </summary>
    public class OdbcDataSourceName
    {
        public bool IsSystemDSN;
        public string ServerName;
        public string Description;

        public OdbcDataSourceName(bool systemDSN, string serverName, string desctiption)
        {
            IsSystemDSN = systemDSN;
            ServerName = serverName;
            Description = desctiption;
        }
    }

    /// <summary>
    /// Dictionary from data source name to its details, using the default, case-sensitive string
    /// comparer.
    /// </summary>
    public class OdbcDataSourceNameCollection : Dictionary<string, OdbcDataSourceName>
    {
        public OdbcDataSourceNameCollection()
            : base()
        {
        }
    }

    public static class OdbcUtility
    {
        private const int SQL_FETCH_NEXT = 1;
        private const int SQL_FETCH_FIRST_USER = 31;
        private const int SQL_FETCH_FIRST_SYSTEM = 32;
        private const int DsnBufferLength = 33;

        /// <summary>
        /// The outer loop makes exactly two passes, user then system, each started with its own
        /// FETCH_FIRST code. For example, user A and B and system B and C give A and B flagged as
        /// user and C flagged as system.
        /// </summary>
        public static OdbcDataSourceNameCollection EnumerateDataSourceNames()
        {
            OdbcDataSourceNameCollection dataSourceCollection = new OdbcDataSourceNameCollection();

            using (ODBC32Native.SQLHENV hconn = new ODBC32Native.SQLHENV())
            {
                using (OdbcBuffer<char> bufferServerName = new OdbcBuffer<char>(DsnBufferLength))
                {
                    using (OdbcBuffer<char> bufferDescription = new OdbcBuffer<char>(256))
                    {
                        short nameLength = (short)bufferServerName.Length;
                        short descLength = (short)bufferDescription.Length;
                        ODBC32Native.SQLRETURN sqlReturn = ODBC32Native.SQLDataSources(
                            hconn,
                            SQL_FETCH_FIRST_USER,
                            bufferServerName.Block,
                            (short)bufferServerName.Length,
                            out nameLength,
                            bufferDescription.Block,
                            (short)bufferDescription.Length,
                            out descLength
                            );

                        bool isSystemDataSource = false;

                        while(true)
                        {
                            // Any return other than SQL_SUCCESS ends the current pass; SQL_NO_DATA
                            // marks the normal end of a list.
                            while (sqlReturn == ODBC32Native.SQLRETURN.SQL_SUCCESS)
                            {
                                // Cuts each buffer to the length the call reported and drops
                                // trailing NUL characters.
                                string serverName = (new string(bufferServerName.Block, 0, nameLength)).TrimEnd(new char[] { '\0' });
                                string description = (new string(bufferDescription.Block, 0, descLength)).TrimEnd(new char[] { '\0' });

                                OdbcDataSourceName odbcName = new OdbcDataSourceName(isSystemDataSource, serverName, description);

                                if (!dataSourceCollection.ContainsKey(serverName))
                                {
                                    dataSourceCollection.Add(serverName, odbcName);
                                }

                                sqlReturn = ODBC32Native.SQLDataSources(
                                    hconn,
                                    SQL_FETCH_NEXT,
                                    bufferServerName.Block,
                                    (short)bufferServerName.Length,
                                    out nameLength,
                                    bufferDescription.Block,
                                    (short)bufferDescription.Length,
                                    out descLength
                                    );
                            }

                            // The system pass has just finished, so enumeration is complete.
                            if (isSystemDataSource)
                            {
                                break;
                            }
                            isSystemDataSource = true;

                            sqlReturn = ODBC32Native.SQLDataSources(
                                hconn,
                                SQL_FETCH_FIRST_SYSTEM,
                                bufferServerName.Block,
                                (short)bufferServerName.Length,
                                out nameLength,
                                bufferDescription.Block,
                                (short)bufferDescription.Length,
                                out descLength
                                );
                        }
                    }
                }
            }
            return dataSourceCollection;
        }
    }
}
