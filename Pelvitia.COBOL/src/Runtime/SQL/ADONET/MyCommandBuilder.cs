/*
 * Fills the parameter collection of a SQL Server stored procedure or function command from the
 * server's catalog, with one overload each for SqlClient, OleDb and ODBC. Each overload runs a
 * query over sys.objects, sys.parameters and sys.types on the caller's own connection and
 * transaction. It turns each returned row into a provider parameter with a name, a direction, a
 * type looked up by name in one of three maps, a precision and a scale. The static constructor
 * fills the three maps once, and after that they are only read.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Data.Odbc;
using System.Data;
using System.Text;
namespace Pelvitia.COBOL.Runtime.SQL.ADONET
{
    /// <summary>
    /// The only shared state is the three lookup maps, so each call works only on the command
    /// passed in and on its connection.
    /// </summary>
    internal static class MyCommandBuilder {

        /// <summary>
        /// Maps catalog type names and a few extra aliases to SqlDbType. OrdinalIgnoreCase makes
        /// lookups ignore case, so "INT", "Int" and "int" all find the same entry.
        /// </summary>
        private static readonly Dictionary<String, SqlDbType> sqlDbTypes;
        /// <summary>
        /// Type-name map for the OleDb overload. Its keys differ from the SqlClient map, for
        /// example "bstr" and "unsignedint" appear only here, and "money", "currency" and
        /// "smallmoney" all map to Currency.
        /// </summary>
        private static readonly Dictionary<String, OleDbType> oleDbTypes;
        /// <summary>
        /// Type-name map for the ODBC overload. It has fewer entries than the other two maps, and a
        /// name absent here leaves the OdbcParameter's type unchanged.
        /// </summary>
        private static readonly Dictionary<String, OdbcType> odbcTypes;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, and keys are compared ignoring case. A new
        /// entry that repeats an existing name, even in different case, therefore fails the static
        /// constructor, and the class cannot be used afterwards.
        /// </summary>
        static MyCommandBuilder() {

            sqlDbTypes = new Dictionary<String, SqlDbType>(StringComparer.OrdinalIgnoreCase);
            oleDbTypes = new Dictionary<String, OleDbType>(StringComparer.OrdinalIgnoreCase);
            odbcTypes = new Dictionary<String, OdbcType>(StringComparer.OrdinalIgnoreCase);

            sqlDbTypes.Add("bigint", SqlDbType.BigInt);
            // Several aliases share one SqlDbType. For example "number" resolves to BigInt exactly
            // as "bigint" does.
            sqlDbTypes.Add("number", SqlDbType.BigInt);
            sqlDbTypes.Add("binary", SqlDbType.Binary);
            sqlDbTypes.Add("bit", SqlDbType.Bit);
            sqlDbTypes.Add("bool", SqlDbType.Bit);
            sqlDbTypes.Add("boolean", SqlDbType.Bit);
            sqlDbTypes.Add("char", SqlDbType.Char);
            sqlDbTypes.Add("datetime", SqlDbType.DateTime);
            sqlDbTypes.Add("datetime2", SqlDbType.DateTime2);
            sqlDbTypes.Add("datetimeoffset", SqlDbType.DateTimeOffset);
            // "date" is sent as DateTime here, not as SqlDbType.Date, so a date parameter is typed
            // with a time part.
            sqlDbTypes.Add("date", SqlDbType.DateTime);
            sqlDbTypes.Add("decimal", SqlDbType.Decimal);
            sqlDbTypes.Add("numeric", SqlDbType.Decimal);
            sqlDbTypes.Add("float", SqlDbType.Float);
            sqlDbTypes.Add("double", SqlDbType.Float);
            sqlDbTypes.Add("image", SqlDbType.Image);
            sqlDbTypes.Add("int", SqlDbType.Int);
            sqlDbTypes.Add("integer", SqlDbType.Int);
            sqlDbTypes.Add("money", SqlDbType.Money);
            sqlDbTypes.Add("currency", SqlDbType.Money);
            sqlDbTypes.Add("nchar", SqlDbType.NChar);
            sqlDbTypes.Add("ntext", SqlDbType.NText);
            sqlDbTypes.Add("nvarchar", SqlDbType.NVarChar);
            sqlDbTypes.Add("real", SqlDbType.Real);
            sqlDbTypes.Add("single", SqlDbType.Real);
            sqlDbTypes.Add("smalldatetime", SqlDbType.SmallDateTime);
            // The mixed-case key still matches the lowercased name "smallint" because the map's
            // comparer ignores case.
            sqlDbTypes.Add("smallInt", SqlDbType.SmallInt);
            sqlDbTypes.Add("smallmoney", SqlDbType.SmallMoney);
            sqlDbTypes.Add("text", SqlDbType.Text);
            sqlDbTypes.Add("timestamp", SqlDbType.Timestamp);
            sqlDbTypes.Add("time", SqlDbType.Time);
            sqlDbTypes.Add("tinyint", SqlDbType.TinyInt);
            // An actual catalog name of "udt" lands here. Any other unknown name reaches the Udt
            // fallback in the SqlClient overload.
            sqlDbTypes.Add("udt", SqlDbType.Udt);
            sqlDbTypes.Add("uniqueidentifier", SqlDbType.UniqueIdentifier);
            sqlDbTypes.Add("guid", SqlDbType.UniqueIdentifier);
            sqlDbTypes.Add("varbinary", SqlDbType.VarBinary);
            sqlDbTypes.Add("varchar", SqlDbType.VarChar);
            sqlDbTypes.Add("variant", SqlDbType.Variant);
            // "sql_variant", "variant" and "object" all map to Variant, so any of these spellings
            // gives the same parameter type.
            sqlDbTypes.Add("sql_variant", SqlDbType.Variant);
            sqlDbTypes.Add("object", SqlDbType.Variant);
            sqlDbTypes.Add("xml", SqlDbType.Xml);

            oleDbTypes.Add("bigint", OleDbType.BigInt);
            oleDbTypes.Add("binary", OleDbType.Binary);
            oleDbTypes.Add("boolean", OleDbType.Boolean);
            oleDbTypes.Add("bit", OleDbType.Boolean);
            oleDbTypes.Add("bool", OleDbType.Boolean);
            oleDbTypes.Add("bstr", OleDbType.BSTR);
            oleDbTypes.Add("char", OleDbType.Char);
            oleDbTypes.Add("money", OleDbType.Currency);
            oleDbTypes.Add("currency", OleDbType.Currency);
            oleDbTypes.Add("smallmoney", OleDbType.Currency);
            oleDbTypes.Add("date", OleDbType.Date);
            oleDbTypes.Add("dbdate", OleDbType.DBDate);
            oleDbTypes.Add("dbtime", OleDbType.DBTime);
            oleDbTypes.Add("time", OleDbType.DBTime);
            oleDbTypes.Add("datetime", OleDbType.DBTimeStamp);
            oleDbTypes.Add("timestamp", OleDbType.DBTimeStamp);
            oleDbTypes.Add("smalldatetime", OleDbType.DBTimeStamp);
            oleDbTypes.Add("decimal", OleDbType.Decimal);
            oleDbTypes.Add("float", OleDbType.Double);
            oleDbTypes.Add("double", OleDbType.Double);
            oleDbTypes.Add("empty", OleDbType.Empty);
            oleDbTypes.Add("error", OleDbType.Error);
            oleDbTypes.Add("filetime", OleDbType.Filetime);
            oleDbTypes.Add("uniqueidentifier", OleDbType.Guid);
            oleDbTypes.Add("idispatch", OleDbType.IDispatch);
            oleDbTypes.Add("int", OleDbType.Integer);
            oleDbTypes.Add("integer", OleDbType.Integer);
            oleDbTypes.Add("iunknown", OleDbType.IUnknown);
            oleDbTypes.Add("longvarbinary", OleDbType.LongVarBinary);
            oleDbTypes.Add("longvarchar", OleDbType.LongVarChar);
            oleDbTypes.Add("longvarwchar", OleDbType.LongVarWChar);
            oleDbTypes.Add("numeric", OleDbType.Numeric);
            oleDbTypes.Add("propvariant", OleDbType.PropVariant);
            oleDbTypes.Add("real", OleDbType.Single);
            oleDbTypes.Add("single", OleDbType.Single);
            oleDbTypes.Add("smallint", OleDbType.SmallInt);
            oleDbTypes.Add("tinyint", OleDbType.TinyInt);
            oleDbTypes.Add("unsignedbigint", OleDbType.UnsignedBigInt);
            oleDbTypes.Add("unsignedint", OleDbType.UnsignedInt);
            oleDbTypes.Add("unsignedsmallint", OleDbType.UnsignedSmallInt);
            oleDbTypes.Add("unsignedtinyint", OleDbType.UnsignedTinyInt);
            oleDbTypes.Add("varbinary", OleDbType.VarBinary);
            oleDbTypes.Add("varchar", OleDbType.VarChar);
            oleDbTypes.Add("variant", OleDbType.Variant);
            oleDbTypes.Add("object", OleDbType.Variant);
            oleDbTypes.Add("varnumeric", OleDbType.VarNumeric);
            oleDbTypes.Add("varwchar", OleDbType.VarWChar);
            oleDbTypes.Add("nvarchar", OleDbType.VarWChar);
            oleDbTypes.Add("nchar", OleDbType.WChar);
            oleDbTypes.Add("wchar", OleDbType.WChar);
            // "text" maps to LongVarWChar, a wide-character type. In the ODBC map "text" maps to
            // the narrow Text type instead.
            oleDbTypes.Add("text", OleDbType.LongVarWChar);

            odbcTypes.Add("bigint", OdbcType.BigInt);
            odbcTypes.Add("binary", OdbcType.Binary);
            odbcTypes.Add("bit", OdbcType.Bit);
            odbcTypes.Add("boolean", OdbcType.Bit);
            odbcTypes.Add("bool", OdbcType.Bit);
            odbcTypes.Add("char", OdbcType.Char);
            odbcTypes.Add("date", OdbcType.Date);
            odbcTypes.Add("datetime", OdbcType.DateTime);
            odbcTypes.Add("decimal", OdbcType.Decimal);
            odbcTypes.Add("float", OdbcType.Double);
            odbcTypes.Add("double", OdbcType.Double);
            odbcTypes.Add("image", OdbcType.Image);
            odbcTypes.Add("int", OdbcType.Int);
            odbcTypes.Add("integer", OdbcType.Int);
            odbcTypes.Add("nchar", OdbcType.NChar);
            odbcTypes.Add("wchar", OdbcType.NChar);
            odbcTypes.Add("ntext", OdbcType.NText);
            odbcTypes.Add("numeric", OdbcType.Numeric);
            odbcTypes.Add("nvarchar", OdbcType.NVarChar);
            odbcTypes.Add("varwchar", OdbcType.NVarChar);
            odbcTypes.Add("real", OdbcType.Real);
            odbcTypes.Add("single", OdbcType.Real);
            odbcTypes.Add("smalldatetime", OdbcType.SmallDateTime);
            odbcTypes.Add("smallint", OdbcType.SmallInt);
            odbcTypes.Add("text", OdbcType.Text);
            odbcTypes.Add("time", OdbcType.Time);
            odbcTypes.Add("timestamp", OdbcType.Timestamp);
            odbcTypes.Add("tinyint", OdbcType.TinyInt);
            odbcTypes.Add("uniqueidentifier", OdbcType.UniqueIdentifier);
            odbcTypes.Add("varbinary", OdbcType.VarBinary);
            odbcTypes.Add("varchar", OdbcType.VarChar);
         }

        /// <summary>
        /// Appends one SqlParameter per catalog row to cmd.Parameters and does not remove
        /// parameters already there. If the name in CommandText resolves to no object, the query
        /// returns no rows and nothing is added.
        /// </summary>
        static public void DeriveParameters(SqlCommand cmd)
        {
            if (cmd == null) {
               throw new ArgumentNullException();
            }

            // Only StoredProcedure commands are accepted, because CommandText is passed to
            // object_id() as a routine name. Any other CommandType throws before the connection is
            // touched.
            if (cmd.CommandType != CommandType.StoredProcedure) {
               throw new InvalidOperationException();
            }

            // The catalog query runs on the same connection, so that connection must already be
            // open. Without MARS it must also have no other open reader.
            SqlCommand ncmd = cmd.Connection.CreateCommand();

            // The type list keeps stored procedures and functions, both T-SQL and CLR.
            // sys.parameters returns the function return value with parameter_id 0, and the
            // direction logic below relies on that.
            ncmd.CommandText =  
                  "select " +
                  "       sys.parameters.name as [name]," +
                  "       sys.parameters.parameter_id as [ordinal]," +
                  "       sys.parameters.is_output as [is_output]," +
                  "       isnull(type_name(sys.types.system_type_id), sys.types.name) as [type_name]," +
                  "       sys.parameters.precision as [precision]," +
                  "       sys.parameters.scale as [scale]" +
                  "  from " +
                  "       sys.objects, sys.parameters, sys.types" +
                  "  where " +
                  "       (sys.objects.[type] in ('P','PC', 'FN', 'FS', 'FT', 'TF', 'IF')) and" +
                  "       sys.objects.object_id = sys.parameters.object_id and" +
                  "       sys.objects.object_id = object_id(@PROCNAME) and" +
                  "       sys.parameters.user_type_id = sys.types.user_type_id";

            // The routine name is bound as a parameter rather than concatenated into the SQL. A
            // schema-qualified name such as dbo.MyProc resolves through object_id().
            ncmd.Parameters.Add("@PROCNAME", SqlDbType.NVarChar);
            ncmd.Parameters["@PROCNAME"].Value = cmd.CommandText;

            // SqlClient refuses to run a command without its Transaction set while the connection
            // has a pending local transaction. The copy lets the query run inside the caller's
            // transaction.
            if (cmd.Transaction != null) {
               ncmd.Transaction = cmd.Transaction;
            }

            using (SqlDataReader dr = ncmd.ExecuteReader()) {
               while (dr.Read()) {
                  // CreateParameter only builds the parameter. It does not join cmd.Parameters
                  // until the Add at the end of the loop body.
                  SqlParameter p = cmd.CreateParameter();
                  p.ParameterName = dr.GetString(dr.GetOrdinal("name"));

                  bool isOutput = dr.GetBoolean(dr.GetOrdinal("is_output"));
                  int ordinal = dr.GetInt32(dr.GetOrdinal("ordinal"));
                  // is_output true with ordinal 3 gives InputOutput. A row with ordinal 0 always
                  // becomes ReturnValue, because the first test excludes ordinal 0. Output
                  // parameters are therefore never given ParameterDirection.Output.
                  if (isOutput && ordinal != 0) {
                     p.Direction = ParameterDirection.InputOutput;
                  }
                  else if (ordinal == 0) {
                     p.Direction = ParameterDirection.ReturnValue;
                  }
                  else {
                     p.Direction = ParameterDirection.Input;
                  }
                  // The lowercased name is used only for the lookup. UdtTypeName below takes the
                  // catalog spelling unchanged. type_name is the name of the type the parameter's
                  // type is built on, so an alias type such as sysname is looked up as its base
                  // type (nvarchar); a CLR type has no such base (TYPE_NAME gives NULL) and keeps
                  // its own name.
                  String typeName = dr.GetString(dr.GetOrdinal("type_name")).ToLower();
                  // Example: a parameter declared as sysname has type_name nvarchar, so this
                  // branch sets NVarChar.
                  if (sqlDbTypes.ContainsKey(typeName)) {
                     p.SqlDbType = sqlDbTypes[typeName];
                  }
                  else {
                     // Any name missing from the map is sent as a user-defined type under its
                     // catalog name.
                     p.SqlDbType = SqlDbType.Udt;
                     // The name is read again from the reader so the UDT name keeps its catalog
                     // case instead of the lowercased lookup key.
                     p.UdtTypeName = dr.GetString(dr.GetOrdinal("type_name"));
                  }

                  // Precision is kept only for Decimal, which covers both "decimal" and "numeric"
                  // through the map. For any other type it is forced to 0, so a float's catalog
                  // precision of 53 is dropped.
                  if (p.SqlDbType == SqlDbType.Decimal) {
                     p.Precision = dr.GetByte(dr.GetOrdinal("precision"));
                  }
                  else { 
                     p.Precision = 0;
                  }

                  // scale can be null
                  int i = dr.GetOrdinal("scale");
                  // A decimal(10,2) row gives Precision 10 and Scale 2. A NULL scale becomes 0
                  // rather than raising on GetByte.
                  if (!dr.IsDBNull(i)) {
                     p.Scale = dr.GetByte(dr.GetOrdinal("scale"));
                  }
                  else {
                     p.Scale = 0;
                  }

                  // Parameters are added in the order the catalog rows arrive, and SqlClient
                  // matches stored procedure parameters by name.
                  cmd.Parameters.Add(p);
               }

               // Cancel runs before Close so that closing the reader does not wait to drain any
               // remaining results of the catalog query.
               ncmd.Cancel();
               dr.Close();
            }
        }

        /// <summary>
        /// OleDb counterpart of the SqlClient overload. It uses the same checks, transaction copy
        /// and row handling, with a positional "?" marker. There is no Udt fallback, so a type name
        /// missing from oleDbTypes leaves the parameter's default OleDbType in place.
        /// </summary>
        static public void DeriveParameters(OleDbCommand cmd)
        {
            if (cmd == null) {
               throw new ArgumentNullException();
            }

            if (cmd.CommandType != CommandType.StoredProcedure) {
               throw new InvalidOperationException();
            }

            OleDbCommand ncmd = cmd.Connection.CreateCommand();

            // This query selects sys.types.name directly, without type_name(system_type_id). An
            // alias type such as sysname is therefore looked up under its own name.
            ncmd.CommandText =
                  "select " +
                  "       sys.parameters.name as [name]," +
                  "       sys.parameters.parameter_id as [ordinal]," +
                  "       sys.parameters.is_output as [is_output]," +
                  "       sys.types.name as [type_name]," +
                  "       sys.parameters.precision as [precision]," +
                  "       sys.parameters.scale as [scale]" +
                  "  from " +
                  "       sys.objects, sys.parameters, sys.types" +
                  "  where " +
                  "       (sys.objects.[type] in ('P','PC', 'FN', 'FS', 'FT', 'TF', 'IF')) and" +
                  "       sys.objects.object_id = sys.parameters.object_id and" +
                  "       sys.objects.object_id = object_id(?) and" +
                  "       sys.parameters.user_type_id = sys.types.user_type_id";

            // OleDb binds "?" markers by position, so the parameter's name does not have to match
            // anything in the SQL text.
            ncmd.Parameters.Add("?", OleDbType.VarWChar);
            ncmd.Parameters["?"].Value = cmd.CommandText;

            // OleDb also requires Transaction to be set when the connection has an open
            // transaction, which is why it is copied from cmd.
            if (cmd.Transaction != null) {
               ncmd.Transaction = cmd.Transaction;
            }

            using (OleDbDataReader dr = ncmd.ExecuteReader()) {
               while (dr.Read()) {
                  OleDbParameter p = cmd.CreateParameter();
                  p.ParameterName = dr.GetString(dr.GetOrdinal("name"));

                  bool isOutput = dr.GetBoolean(dr.GetOrdinal("is_output"));
                  int ordinal = dr.GetInt32(dr.GetOrdinal("ordinal"));
                  // Same direction rule as the SqlClient overload: return value at ordinal 0,
                  // InputOutput for output parameters, otherwise Input.
                  if (isOutput && ordinal != 0) {
                     p.Direction = ParameterDirection.InputOutput;
                  }
                  else if (ordinal == 0) {
                     p.Direction = ParameterDirection.ReturnValue;
                  }
                  else {
                     p.Direction = ParameterDirection.Input;
                  }
                  String typeName = dr.GetString(dr.GetOrdinal("type_name")).ToLower();
                  // Example: "nvarchar" gives VarWChar and "nchar" gives WChar. A name such as
                  // "sysname" or "xml", which this map lacks, skips the assignment.
                  if (oleDbTypes.ContainsKey(typeName)) {
                     p.OleDbType = oleDbTypes[typeName];
                  }

                  // OleDb keeps "decimal" and "numeric" apart as Decimal and Numeric, so both are
                  // tested for here, whereas the SqlClient overload checks only Decimal.
                  if (p.OleDbType == OleDbType.Decimal || p.OleDbType == OleDbType.Numeric) {
                     p.Precision = dr.GetByte(dr.GetOrdinal("precision"));
                  }
                  else { 
                     p.Precision = 0;
                  }

                  // scale can be null
                  int i = dr.GetOrdinal("scale");
                  if (!dr.IsDBNull(i)) {
                     p.Scale = dr.GetByte(dr.GetOrdinal("scale"));
                  }
                  else {
                     p.Scale = 0;
                  }

                  // Parameters are appended in catalog row order. With positional binding, that
                  // order is the order in which values are sent.
                  cmd.Parameters.Add(p);
               }

               // As in the other overloads, Cancel runs before Close so that closing does not
               // drain further results.
               ncmd.Cancel();
               dr.Close();
            }
        }

        /// <summary>
        /// ODBC counterpart, following the same steps as the OleDb overload. A name missing from
        /// odbcTypes leaves the OdbcParameter's type unchanged, and there is no Udt fallback.
        /// </summary>
        static public void DeriveParameters(OdbcCommand cmd)
        {
            if (cmd == null) {
               throw new ArgumentNullException();
            }

            if (cmd.CommandType != CommandType.StoredProcedure) {
               throw new InvalidOperationException();
            }

            OdbcCommand ncmd = cmd.Connection.CreateCommand();

            ncmd.CommandText =
                  "select " +
                  "       sys.parameters.name as [name]," +
                  "       sys.parameters.parameter_id as [ordinal]," +
                  "       sys.parameters.is_output as [is_output]," +
                  "       sys.types.name as [type_name]," +
                  "       sys.parameters.precision as [precision]," +
                  "       sys.parameters.scale as [scale]" +
                  "  from " +
                  "       sys.objects, sys.parameters, sys.types" +
                  "  where " +
                  "       (sys.objects.[type] in ('P','PC', 'FN', 'FS', 'FT', 'TF', 'IF')) and" +
                  "       sys.objects.object_id = sys.parameters.object_id and" +
                  "       sys.objects.object_id = object_id(?) and" +
                  "       sys.parameters.user_type_id = sys.types.user_type_id";

            // ODBC binds "?" markers by position, so the value reaches object_id(?) even though
            // this parameter is named "@PROCNAME".
            ncmd.Parameters.Add("@PROCNAME", OdbcType.NVarChar);
            ncmd.Parameters["@PROCNAME"].Value = cmd.CommandText;

            // The ODBC command likewise needs the caller's transaction when one is active on the
            // shared connection.
            if (cmd.Transaction != null) {
               ncmd.Transaction = cmd.Transaction;
            }

            using (OdbcDataReader dr = ncmd.ExecuteReader()) {
               while (dr.Read()) {
                  OdbcParameter p = cmd.CreateParameter();
                  p.ParameterName = dr.GetString(dr.GetOrdinal("name"));

                  bool isOutput = dr.GetBoolean(dr.GetOrdinal("is_output"));
                  int ordinal = dr.GetInt32(dr.GetOrdinal("ordinal"));
                  // Same direction mapping: ordinal 0 is ReturnValue whatever is_output says.
                  if (isOutput && ordinal != 0) {
                     p.Direction = ParameterDirection.InputOutput;
                  }
                  else if (ordinal == 0) {
                     p.Direction = ParameterDirection.ReturnValue;
                  }
                  else {
                     p.Direction = ParameterDirection.Input;
                  }
                  String typeName = dr.GetString(dr.GetOrdinal("type_name")).ToLower();
                  // Example: "varwchar" and "nvarchar" both give NVarChar. Types such as "money"
                  // or "xml" are not in this map and keep the default.
                  if (odbcTypes.ContainsKey(typeName)) {
                     p.OdbcType = odbcTypes[typeName];
                  }

                  // Both Decimal and Numeric keep their catalog precision, because "decimal" and
                  // "numeric" map to separate ODBC types.
                  if (p.OdbcType == OdbcType.Decimal || p.OdbcType == OdbcType.Numeric) {
                     p.Precision = dr.GetByte(dr.GetOrdinal("precision"));
                  }
                  else { 
                     p.Precision = 0;
                  }

                  // scale can be null
                  int i = dr.GetOrdinal("scale");
                  // A NULL scale becomes 0, and a numeric(18,4) row yields Scale 4.
                  if (!dr.IsDBNull(i)) {
                     p.Scale = dr.GetByte(dr.GetOrdinal("scale"));
                  }
                  else {
                     p.Scale = 0;
                  }

                  // Rows are appended in the order read, which is also the order ODBC uses to bind
                  // the markers.
                  cmd.Parameters.Add(p);
               }

               // Cancel before Close, as in the other two overloads, so closing the reader does
               // not wait on the rest of the catalog query.
               ncmd.Cancel();
               dr.Close();
            }
        }
    }
}
