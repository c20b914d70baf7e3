/*
 * Supplies the ADO.NET side of the SQL runtime. ygetAdonetExtensionObj creates the extension
 * object once per SqlAppDomainInfo and returns the cached instance to later callers.
 * SqlAdonetOptions turns the '@'-prefixed settings of a configured server into option
 * dictionaries, flags and SqlCnn fields, and starts transactions at the configured isolation
 * level. The provider classes give each data provider its own factory registration, parameter
 * marker style, parameter derivation and mapping of exceptions to SQLSTATE, SQLCODE and message.
 * ysetcopt only records whether an isolation level is set, and ysetIsolationTran reads that level
 * again when it begins the transaction.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using Pelvitia.COBOL.Configuration;
using Pelvitia.COBOL.Interfaces;
using Pelvitia.COBOL.Runtime;
using Pelvitia.COBOL.Runtime.ProgramControl;
using Pelvitia.COBOL.Runtime.SQL;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;

namespace Pelvitia.COBOL.Runtime.SQL.ADONET {
    //---
    // This class is used to load the implementation assembly.
    //---
    public static class AdonetExtension {
        #region AdonetExtension
        // ----------------------------------------
        // Function : Set Adonet extension object.
        // Output : ADONET extension object.
        // Return : 0 = success
        // -----------------------------------------
        public static int ygetAdonetExtensionObj(RCB zarcb, out IComAdonetExtension zaIDbDriver) {
            Pelvitia.COBOL.Runtime.ProgramControl.PCB zaPcb = zarcb.RCBWPCBA;
            // The cached extension object lives on the SqlAppDomainInfo held by the PCB, so every
            // call that reaches the same SqlAppDomainInfo shares one instance.
            SqlAppDomainInfo sqlAppDomainInfo = (SqlAppDomainInfo)zarcb.RCBWPCBA.PCBWODBC;
            System.Reflection.Assembly assembly = null;
            object obj = null;
            // Assigned first because an out parameter must be set on every return path.
            zaIDbDriver = null;
            // Fast path: once the object is cached, the else branch returns it without the
            // StaticLock calls.
            if (sqlAppDomainInfo.asAdonetExtensionObj == null) {
                // The call with 1 here and the one with 3 in the finally bracket the
                // check-and-create step, and both pass 65. The finally makes the closing call run
                // even when loading, creating or casting throws.
                Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zaPcb, 1, 65);
                try {
                    // Checked again inside the bracket because another caller may have stored the
                    // object between the test above and this point. Reusing it keeps one instance
                    // per SqlAppDomainInfo.
                    if (sqlAppDomainInfo.asAdonetExtensionObj != null) {
                        zaIDbDriver = (Pelvitia.COBOL.Runtime.ProgramControl.IComAdonetExtension)
                            sqlAppDomainInfo.asAdonetExtensionObj;
                    }
                    else {
                        // The assembly and the type inside it are named only by strings, so which
                        // class is created is decided when this code runs.
                        GetAssembly.JMP1ASMLOAD(zarcb, "SQL.Extension", out assembly);
                        string clsNmPrefix = "Pelvitia.COBOL.Runtime.SQL.Extension";
                        // The full type name is the prefix plus ".SQLControl", that is
                        // Pelvitia.COBOL.Runtime.SQL.Extension.SQLControl.
                        GetAssembly.JMP1CREATEOBJ(zarcb, assembly, clsNmPrefix + ".SQLControl", out obj);
                        // The cast comes before the cache store below. If it throws, the cache
                        // stays empty and the next call tries the load again.
                        zaIDbDriver = (Pelvitia.COBOL.Runtime.ProgramControl.IComAdonetExtension)obj;
                        // Stored only after a successful cast, so later calls take the fast path.
                        sqlAppDomainInfo.asAdonetExtensionObj = zaIDbDriver;
                    }
                } finally {
                    Pelvitia.COBOL.Runtime.ProgramControl.StaticLock.JMP1SSYC(zaPcb, 3, 65);
                }
            }
            else {
                // Returned straight from the cache without entering the bracket.
                zaIDbDriver = (Pelvitia.COBOL.Runtime.ProgramControl.IComAdonetExtension)
                    sqlAppDomainInfo.asAdonetExtensionObj;
            }
            // Always 0: failures in loading or creating the object surface as exceptions, not as a
            // return code.
            return (0);
        }
        #endregion AdonetExtension
    }
    // -----------------------------------
    // SQL Common Class ( For ADO.NET)
    // -----------------------------------
    #region Connect Options

    #region SqlAdonetOptions
    internal class SqlAdonetOptions {
        #region Constant
        /// <summary>
        /// The '@'-prefixed connection option keys, which match the ZCCONNECT_OPTION names once the
        /// '@' is removed.
        /// </summary>
        private static readonly string[] ZCCNNOPTIONS_STRING = {
            "@SQL_COMMIT_MODE",
            "@SQL_ISOLATION"
        };
        /// <summary>
        /// The statement option key; without its '@' it is the name of the ZCSTATEMENT_OPTION
        /// member.
        /// </summary>
        private static readonly string[] ZCSTMTOPTIONS_STRING = {
            "@SQL_QUERY_TIMEOUT",
        };
        /// <summary>
        /// The processing option keys, one per ZCOPEOPTIONS member.
        /// </summary>
        private static readonly string[] ZCOPEOPTIONS_STRING = {
            "@SQL_VALUE_N_PADDING",
            "@SQL_TARGET_N_PADDING",
            "@SQL_DATATYPE_X_FIXED",
            "@SQL_DATATYPE_X_VARIABLE",
            "@SQL_DATATYPE_N_FIXED",
            "@SQL_DATATYPE_N_VARIABLE",
            "@SQL_DATATYPE_X_BINARY",
            "@SQL_AUTO_CURSOR_CLOSE",
            "@SQL_ADONET_CURSOR_DEFAULT",
            "@SQL_ADONET_FORUPDATE_CLAUSE",
            "@SQL_ADONET_DATETIME_FORMAT",
            "@SQL_SPACE_TRUNC",
            "@SQL_MULTIROW_SQLCODE",
            "@SQL_CODE_MAPPING",
            "@SQL_X_NULL_TERM",
        };
        #endregion

        #region Declaration

        #region ZCCONNECT_OPTION
        /// <summary>
        /// These names are compared with a configuration key after its '@' is stripped and the rest
        /// is upper-cased. Enum.IsDefined matches names case-sensitively, which is why the key is
        /// upper-cased first.
        /// </summary>
        enum ZCCONNECT_OPTION {
            SQL_COMMIT_MODE,
            SQL_ISOLATION,
        }
        #endregion  ZCCONNECT_OPTION

        #region ZCSTATEMENT_OPTION
        /// <summary>
        /// Its only member has the value 0, which becomes the key of the query timeout in
        /// zaSqlStmtOptions.
        /// </summary>
        enum ZCSTATEMENT_OPTION : ushort {
            SQL_QUERY_TIMEOUT,
        }
        #endregion  ZCSTATEMENT_OPTION

        #region ZCOPEOPTIONS
        enum ZCOPEOPTIONS : ushort {
            SQL_VALUE_N_PADDING = 1,
            SQL_TARGET_N_PADDING = 2,
            SQL_DATATYPE_X_FIXED = 3,
            SQL_DATATYPE_X_VARIABLE = 4,
            SQL_DATATYPE_N_FIXED = 5,
            SQL_DATATYPE_N_VARIABLE = 6,
            SQL_DATATYPE_X_BINARY = 8,
            SQL_AUTO_CURSOR_CLOSE = 9,
            SQL_ADONET_CURSOR_DEFAULT = 10,
            SQL_ADONET_FORUPDATE_CLAUSE = 13,
            SQL_ADONET_DATETIME_FORMAT = 14,
            SQL_SPACE_TRUNC = 15,
            SQL_MULTIROW_SQLCODE = 16,
            SQL_CODE_MAPPING = 17,
            SQL_X_NULL_TERM = 20,
        }
        #endregion  ZCOPEOPTIONS

        #region ENUM

        #region COMMIT_MODE_Value
        /// <summary>
        /// MANUAL is 0, AUTO is 1 and ENLIST is 2. Only AUTO and ENLIST change what ysetcopt
        /// reports; MANUAL leaves zaTransactionFlg true.
        /// </summary>
        enum COMMIT_MODE_Value {
            MANUAL,
            AUTO,
            ENLIST
        }
        #endregion  COMMIT_MODE_Value

        #region ISOLATION_Value
        /// <summary>
        /// Each value equals the System.Data.IsolationLevel member of the same name meaning, for
        /// example 0x1000 is ReadCommitted and -1 is Unspecified. This lets ysetIsolationTran cast
        /// a parsed member straight to IsolationLevel. Changing a value here would start the
        /// transaction at another level or at an undefined one.
        /// </summary>
        enum ISOLATION_Value {
            READ_UNCOMMITTED = 0x0100,
            READ_COMMITTED = 0x1000,
            REPEATABLE_READ = 0x10000,
            SERIALIZABLE = 0x100000,
            CHAOS = 0x0010,
            SNAPSHOT = 0x1000000,
            UNSPECIFIED = -1
        }
        #endregion  ISOLATION_Value

        #region SQL_VALUE_N_PADDING_Value
        enum SQL_VALUE_N_PADDING_Value {
            SPACE_OF_SPECIFICATION,
            ACP_SPACE,
            IDEOGRAPHIC_SPACE
        }
        #endregion  SQL_VALUE_N_PADDING_Value

        #region SQL_TARGET_N_PADDING_Value
        /// <summary>
        /// Same numbering as for value padding, stored under option key 2.
        /// </summary>
        enum SQL_TARGET_N_PADDING_Value {
            SPACE_OF_SPECIFICATION,
            ACP_SPACE,
            IDEOGRAPHIC_SPACE
        }
        #endregion  SQL_TARGET_N_PADDING_Value

        #region SQL_DATATYPE_X_FIXED_Value
        /// <summary>
        /// SQL_WCHAR stores 0 and SQL_CHAR stores 1, under option key 3.
        /// </summary>
        enum SQL_DATATYPE_X_FIXED_Value {
            SQL_WCHAR,
            SQL_CHAR
        }
        #endregion  SQL_DATATYPE_X_FIXED_Value

        #region SQL_DATATYPE_X_VARIABLE_Value
        /// <summary>
        /// Starts at 2, so SQL_WVARCHAR stores 2 and SQL_VARCHAR stores 3, not 0 and 1 as for the
        /// fixed types.
        /// </summary>
        enum SQL_DATATYPE_X_VARIABLE_Value {
            SQL_WVARCHAR = 2,
            SQL_VARCHAR,
        }
        #endregion  SQL_DATATYPE_X_VARIABLE_Value

        #region SQL_DATATYPE_N_FIXED_Value
        /// <summary>
        /// Same 0 and 1 as the X fixed type, stored under option key 5.
        /// </summary>
        enum SQL_DATATYPE_N_FIXED_Value {
            SQL_WCHAR,
            SQL_CHAR,
        }
        #endregion  SQL_DATATYPE_N_FIXED_Value

        #region SQL_DATATYPE_N_VARIABLE_Value
        /// <summary>
        /// Like the X variable type, this stores 2 or 3, under option key 6.
        /// </summary>
        enum SQL_DATATYPE_N_VARIABLE_Value {
            SQL_WVARCHAR = 2,
            SQL_VARCHAR
        }
        #endregion  SQL_DATATYPE_N_VARIABLE_Value

        #region SQL_DATATYPE_X_BINARY_Value
        /// <summary>
        /// ON stores 1 and OFF stores 0.
        /// </summary>
        enum SQL_DATATYPE_X_BINARY_Value {
            ON = 1,
            OFF = 0
        }
        #endregion  SQL_DATATYPE_X_BINARY_Value

        #region SQL_AUTO_CURSOR_CLOSE_Value
        /// <summary>
        /// Each stored value has two spellings: ON and CLOSE both store 1, and OFF and HOLD both
        /// store 0. Every one of these names passes Enum.IsDefined.
        /// </summary>
        enum SQL_AUTO_CURSOR_CLOSE_Value {
            ON = 1,
            OFF = 0,

            CLOSE = 1,
            HOLD = 0,
        }
        #endregion  SQL_AUTO_CURSOR_CLOSE_Value

        #region SQL_ADONET_CURSOR_DEFAULT_Value
        /// <summary>
        /// READ_ONLY stores 0 and READ_WRITE stores 1.
        /// </summary>
        enum SQL_ADONET_CURSOR_DEFAULT_Value {
            READ_ONLY,
            READ_WRITE
        }
        #endregion  SQL_ADONET_CURSOR_DEFAULT_Value

        #region SQL_ADONET_FORUPDATE_CLAUSE_Value
        /// <summary>
        /// ENABLE stores 1 and DISABLE stores 0.
        /// </summary>
        enum SQL_ADONET_FORUPDATE_CLAUSE_Value {
            ENABLE = 1,
            DISABLE = 0
        }
        #endregion  SQL_ADONET_FORUPDATE_CLAUSE_Value

        #region SQL_SPACE_TRUNC_Value
        /// <summary>
        /// NO stores 0 and YES stores 1.
        /// </summary>
        enum SQL_SPACE_TRUNC_Value {
            NO,
            YES
        }
        #endregion  SQL_SPACE_TRUNC_Value

        #region SQL_MULTIROW_SQLCODE_Value
        /// <summary>
        /// SQL stores 0 and DB2 stores 1.
        /// </summary>
        enum SQL_MULTIROW_SQLCODE_Value {
            SQL,
            DB2
        }
        #endregion  SQL_MULTIROW_SQLCODE_Value

        #region SQL_CODE_MAPPING_Value
        /// <summary>
        /// RCS stores 0 and UNICODE stores 1.
        /// </summary>
        enum SQL_CODE_MAPPING_Value {
            RCS,
            UNICODE
        }
        #endregion  SQL_CODE_MAPPING_Value

        #region SQL_X_NULL_TERM_Value
        /// <summary>
        /// ON stores 0 and OFF stores 1, the reverse of the ON/OFF enums above, so any reader of
        /// option key 20 must use this mapping.
        /// </summary>
        enum SQL_X_NULL_TERM_Value {
            ON,
            OFF,
        }
        #endregion  SQL_X_NULL_TERM_Value
        #endregion

        #endregion

        // ----------------------------------------------
        // Function : 設定ファイルの内容に従って各種コトオプションを設定する
        // Input : SQL control block
        //         SQL block
        //         ServerName
        //         setting options
        // Return: Execute Status
        // ----------------------------------------------
        public static int ysetcopt(Pelvitia.COBOL.Runtime.ProgramControl.RCB zarcb,
            ref SqlBlock zaSqlBlock,
            string zaServerName,
            ref SortedDictionary<uint, uint> zaSqlStmtOptions,
            ref SortedDictionary<uint, uint> zaSqlOpeOptions,
            out bool zaTransactionFlg,
            out bool zaIsolationFlg,
            SqlCnn zaSqlCnn
            ) {
            ZCCONNECT_OPTION stmopt;
            ZCSTATEMENT_OPTION stmtopt;
            ZCOPEOPTIONS opeopt;
            string optionstr = null;
            // These are the results when no option changes them: a transaction is wanted and no
            // isolation level is configured.
            zaTransactionFlg = true;
            zaIsolationFlg = false;
            // When PCBBSQLCLR is set, no configuration is read. The caller gets the defaults
            // above, and both dictionaries are left unchanged.
            if (zarcb.RCBWPCBA.PCBBSQLCLR) {
                return (0);
            }
            // Only the keys of the entry for zaServerName are read, and each option's value is
            // fetched from that same entry by its key.
            SqlServerElementCollection odbcInformation =
                Pelvitia.COBOL.Configuration.ConfigurationService.GetSqlServerList();
            // Each key is handled in its own try. Any exception for one key, such as a non-numeric
            // timeout or a duplicate Add, is swallowed by the empty catch, and the remaining keys
            // are still read.
            foreach (string key in odbcInformation[zaServerName].Informations.AllKeys) {
                try {
                    // Keys without a leading '@' are not options and are passed over.
                    if (key.StartsWith("@")) {
                        // Example: '@sql_query_timeout' becomes 'SQL_QUERY_TIMEOUT', which matches
                        // the enum name exactly as IsDefined requires.
                        string value = key.Remove(0, 1).ToUpper();
                        // 接続オプション設定
                        if (Enum.IsDefined(typeof(ZCCONNECT_OPTION), value)) {
                            stmopt = (ZCCONNECT_OPTION)Enum.Parse(
                                typeof(ZCCONNECT_OPTION), value, true);
                            optionstr = odbcInformation[zaServerName].Informations[key].Value;
                            // Upper-cased for the same reason as the key: the value must equal a
                            // member name exactly to pass IsDefined.
                            optionstr = optionstr.ToUpper();
                            // ※DEFALUTは"MANUAL"
                            switch (stmopt) {
                                case ZCCONNECT_OPTION.SQL_COMMIT_MODE:
                                    // A value that names no member, for example 'ON', is ignored,
                                    // and the MANUAL default stays in force.
                                    if (Enum.IsDefined(typeof(COMMIT_MODE_Value), optionstr)) {
                                        COMMIT_MODE_Value commitmode = (COMMIT_MODE_Value)Enum.Parse(
                                            typeof(COMMIT_MODE_Value), optionstr, true);
                                        // AUTO only clears zaTransactionFlg. ENLIST clears it too
                                        // and also marks the connection for a distributed
                                        // transaction through atsDistributedTransaction.
                                        if (COMMIT_MODE_Value.AUTO.Equals(commitmode)) {
                                            zaTransactionFlg = false;
                                        } else if (COMMIT_MODE_Value.ENLIST.Equals(commitmode)) {
                                            zaTransactionFlg = false;
                                            zaSqlCnn.atsDistributedTransaction = true;
                                        }
                                    }
                                    break;
                                case ZCCONNECT_OPTION.SQL_ISOLATION:
                                    // Only the flag is set here; the level itself is not stored.
                                    // ysetIsolationTran reads @SQL_ISOLATION again when it begins
                                    // the transaction.
                                    if (Enum.IsDefined(typeof(ISOLATION_Value), optionstr)) {
                                        zaIsolationFlg = true;
                                    }
                                    break;
                                default:
                                    break;
                            }
                            // continue stops a connection key from also being tested against the
                            // statement and processing enums.
                            continue;
                        }
                        // 文オプションの設定
                        if (Enum.IsDefined(typeof(ZCSTATEMENT_OPTION), value)) {
                            stmtopt = (ZCSTATEMENT_OPTION)Enum.Parse(
                                typeof(ZCSTATEMENT_OPTION), value, true);
                            optionstr = odbcInformation[zaServerName].Informations[key].Value;
                            if (stmtopt == ZCSTATEMENT_OPTION.SQL_QUERY_TIMEOUT) {
                                // Base-10 conversion: '30' gives 30, which is stored under key 0.
                                // A non-numeric value throws FormatException, the per-key catch
                                // swallows it, and no timeout is stored.
                                int time =
                                    System.Convert.ToInt32(optionstr, 10);
                                // Negative timeouts, such as '-5', are dropped; zero passes and is
                                // stored as 0.
                                if (time >= 0) {
                                    // Add throws when the key is already present. A timeout
                                    // already in the dictionary is therefore kept, and the catch
                                    // discards this one.
                                    zaSqlStmtOptions.Add((ushort)stmtopt,
                                        (uint)time);
                                }
                            }
                            continue;
                        }
                        // 処理系オプションの設定
                        if (Enum.IsDefined(typeof(ZCOPEOPTIONS), value)) {
                            opeopt = (ZCOPEOPTIONS)Enum.Parse(
                                typeof(ZCOPEOPTIONS), value, true);
                            optionstr = odbcInformation[zaServerName].Informations[key].Value;
                            // Upper-cased for the enum name match; the date-time format case below
                            // reads the raw value again instead.
                            optionstr = optionstr.ToUpper();
                            switch (opeopt) {
                                case ZCOPEOPTIONS.SQL_VALUE_N_PADDING:
                                    // Each case below follows one pattern. When the value names a
                                    // member of its enum, the member's number is added under the
                                    // option's own number; an unknown value adds nothing. Example:
                                    // @SQL_VALUE_N_PADDING=ACP_SPACE adds key 1 with value 1.
                                    if (Enum.IsDefined(typeof(SQL_VALUE_N_PADDING_Value), optionstr)) {
                                        SQL_VALUE_N_PADDING_Value value_n =
                                            (SQL_VALUE_N_PADDING_Value)
                                            Enum.Parse(typeof(SQL_VALUE_N_PADDING_Value), optionstr, true);
                                        // As with the timeout, a key already in the dictionary
                                        // makes Add throw, and the catch drops the new value, so
                                        // the first value stored wins.
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)value_n);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_TARGET_N_PADDING:
                                    if (Enum.IsDefined(typeof(SQL_TARGET_N_PADDING_Value), optionstr)) {
                                        SQL_TARGET_N_PADDING_Value target_n =
                                            (SQL_TARGET_N_PADDING_Value)
                                            Enum.Parse(typeof(SQL_TARGET_N_PADDING_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)target_n);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_DATATYPE_X_FIXED:
                                    if (Enum.IsDefined(typeof(SQL_DATATYPE_X_FIXED_Value), optionstr)) {
                                        SQL_DATATYPE_X_FIXED_Value datatype_x_fixed =
                                            (SQL_DATATYPE_X_FIXED_Value)
                                            Enum.Parse(typeof(SQL_DATATYPE_X_FIXED_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)datatype_x_fixed);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_DATATYPE_X_VARIABLE:
                                    // Example: @SQL_DATATYPE_X_VARIABLE=SQL_VARCHAR adds key 4
                                    // with value 3.
                                    if (Enum.IsDefined(typeof(SQL_DATATYPE_X_VARIABLE_Value), optionstr)) {
                                        SQL_DATATYPE_X_VARIABLE_Value datatype_x_variable =
                                            (SQL_DATATYPE_X_VARIABLE_Value)
                                            Enum.Parse(typeof(SQL_DATATYPE_X_VARIABLE_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)datatype_x_variable);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_DATATYPE_N_FIXED:
                                    if (Enum.IsDefined(typeof(SQL_DATATYPE_N_FIXED_Value), optionstr)) {
                                        SQL_DATATYPE_N_FIXED_Value datatype_n_fixed =
                                            (SQL_DATATYPE_N_FIXED_Value)
                                            Enum.Parse(typeof(SQL_DATATYPE_N_FIXED_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)datatype_n_fixed);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_DATATYPE_N_VARIABLE:
                                    if (Enum.IsDefined(typeof(SQL_DATATYPE_N_VARIABLE_Value), optionstr)) {
                                        SQL_DATATYPE_N_VARIABLE_Value datatype_n_variable =
                                            (SQL_DATATYPE_N_VARIABLE_Value)
                                            Enum.Parse(typeof(SQL_DATATYPE_N_VARIABLE_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)datatype_n_variable);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_DATATYPE_X_BINARY:
                                    // Example: ON adds key 8 with value 1.
                                    if (Enum.IsDefined(typeof(SQL_DATATYPE_X_BINARY_Value), optionstr)) {
                                        SQL_DATATYPE_X_BINARY_Value datatype_x_binary =
                                            (SQL_DATATYPE_X_BINARY_Value)
                                            Enum.Parse(typeof(SQL_DATATYPE_X_BINARY_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)datatype_x_binary);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_AUTO_CURSOR_CLOSE:
                                    // Example: @SQL_AUTO_CURSOR_CLOSE=HOLD adds key 9 with value
                                    // 0, the same as OFF.
                                    if (Enum.IsDefined(typeof(SQL_AUTO_CURSOR_CLOSE_Value), optionstr)) {
                                        SQL_AUTO_CURSOR_CLOSE_Value auto_cursor_close =
                                            (SQL_AUTO_CURSOR_CLOSE_Value)
                                            Enum.Parse(typeof(SQL_AUTO_CURSOR_CLOSE_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)auto_cursor_close);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_ADONET_CURSOR_DEFAULT:
                                    // Example: READ_WRITE adds key 10 with value 1.
                                    if (Enum.IsDefined(typeof(SQL_ADONET_CURSOR_DEFAULT_Value), optionstr)) {
                                        SQL_ADONET_CURSOR_DEFAULT_Value cursor_type =
                                            (SQL_ADONET_CURSOR_DEFAULT_Value)
                                            Enum.Parse(typeof(SQL_ADONET_CURSOR_DEFAULT_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)cursor_type);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_ADONET_FORUPDATE_CLAUSE:
                                    // Example: ENABLE adds key 13 with value 1.
                                    if (Enum.IsDefined(typeof(SQL_ADONET_FORUPDATE_CLAUSE_Value), optionstr)) {
                                        SQL_ADONET_FORUPDATE_CLAUSE_Value forupdate_clause =
                                            (SQL_ADONET_FORUPDATE_CLAUSE_Value)
                                            Enum.Parse(typeof(SQL_ADONET_FORUPDATE_CLAUSE_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)forupdate_clause);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_ADONET_DATETIME_FORMAT:
                                    // Re-read from the configuration so the format keeps the
                                    // original case that the upper-cased copy lost. It is only
                                    // trimmed, not validated, and it goes to the connection rather
                                    // than to zaSqlOpeOptions.
                                    optionstr = odbcInformation[zaServerName].Informations[key].Value;
                                    optionstr = optionstr.Trim();
                                    zaSqlCnn.atsDateTimeFormat = optionstr;
                                    break;
                                case ZCOPEOPTIONS.SQL_SPACE_TRUNC:
                                    if (Enum.IsDefined(typeof(SQL_SPACE_TRUNC_Value), optionstr)) {
                                        SQL_SPACE_TRUNC_Value space_trunc =
                                            (SQL_SPACE_TRUNC_Value)
                                            Enum.Parse(typeof(SQL_SPACE_TRUNC_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)space_trunc);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_MULTIROW_SQLCODE:
                                    // Example: DB2 adds key 16 with value 1.
                                    if (Enum.IsDefined(typeof(SQL_MULTIROW_SQLCODE_Value), optionstr)) {
                                        SQL_MULTIROW_SQLCODE_Value multirow_sqlcode =
                                            (SQL_MULTIROW_SQLCODE_Value)
                                            Enum.Parse(typeof(SQL_MULTIROW_SQLCODE_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)multirow_sqlcode);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_CODE_MAPPING:
                                    // Example: UNICODE adds key 17 with value 1.
                                    if (Enum.IsDefined(typeof(SQL_CODE_MAPPING_Value), optionstr)) {
                                        SQL_CODE_MAPPING_Value code_mapping =
                                            (SQL_CODE_MAPPING_Value)
                                            Enum.Parse(typeof(SQL_CODE_MAPPING_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt, (uint)code_mapping);
                                    }
                                    break;
                                case ZCOPEOPTIONS.SQL_X_NULL_TERM:
                                    // Example: @SQL_X_NULL_TERM=OFF adds key 20 with value 1.
                                    if (Enum.IsDefined(typeof(SQL_X_NULL_TERM_Value), optionstr)) {
                                        SQL_X_NULL_TERM_Value xnullterm =
                                            (SQL_X_NULL_TERM_Value)
                                            Enum.Parse(typeof(SQL_X_NULL_TERM_Value), optionstr, true);
                                        zaSqlOpeOptions.Add(
                                            (ushort)opeopt,
                                            (uint)xnullterm);
                                    }

                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                } catch {
                }
            }
            // Always 0; keys that were skipped or dropped are not reported to the caller.
            return (0);
        }

        public static void ysetIsolationTran(Pelvitia.COBOL.Runtime.ProgramControl.RCB zarcb, SqlCnn zaSqlCnn) {
            string optionstr = null;
            try {
                // The trailing null and 3 are passed through to ygetenvvalue as they stand. A
                // result of zero or less is taken as no setting and leads to a transaction at the
                // provider's default level.
                int ret = SQLComproc.ygetenvvalue(zarcb.RCBWPCBA, zaSqlCnn.atsServerName, "@SQL_ISOLATION", out optionstr, null, 3);
                if (ret <= 0) {
                    zaSqlCnn.atsSqlTran = zaSqlCnn.atsSqlConnect.BeginTransaction();
                    return;
                }
                // Enum.IsDefined compares names case-sensitively, while the Parse below ignores
                // case. optionstr is upper-cased here, as in ysetcopt, so a value in any case is
                // matched. When it names no member, this method begins no
                // transaction and atsSqlTran keeps its previous value.
                optionstr = optionstr.ToUpper();
                if (Enum.IsDefined(typeof(ISOLATION_Value), optionstr)) {
                    // Parsed as ISOLATION_Value and cast by number: 'SERIALIZABLE' gives 0x100000,
                    // which is IsolationLevel.Serializable.
                    IsolationLevel il =
                        (IsolationLevel)Enum.Parse(typeof(ISOLATION_Value), optionstr, true);
                    zaSqlCnn.atsSqlTran = zaSqlCnn.atsSqlConnect.BeginTransaction(il);
                }
            } catch {
                // Any failure in the try block, such as BeginTransaction refusing the chosen
                // level, falls back to a default-level transaction. An exception from this call
                // escapes to the caller, and ysetIsolationTranSafely catches it.
                zaSqlCnn.atsSqlTran = zaSqlCnn.atsSqlConnect.BeginTransaction();
            }
        }

        /// <summary>
        /// Wraps ysetIsolationTran so that failures become SQL error information instead of
        /// exceptions. errorHasBeenSet is shared by ref across calls, so only the first error is
        /// reported and later ones are dropped.
        /// </summary>
        public static void ysetIsolationTranSafely(RCB zarcb, SqlCnn zaSqlCnn, ref SqlBlock zaSqlBlock, ref bool errorHasBeenSet) {
            try {
                ysetIsolationTran(zarcb, zaSqlCnn);
            } catch (Exception e) {
                if (!errorHasBeenSet) {
                    errorHasBeenSet = true;
                    // 0 for database errors and 1 for any other exception; yerrmsg receives the
                    // exception together with this marker.
                    int isExceptionComming = (e is DbException) ? 0 : 1;
                    SQLAssist.yerrmsg(zarcb, ref zaSqlBlock, e, isExceptionComming);
                }
            }
        }

        /// <summary>
        /// Starts a new transaction only when the existing one is no longer tied to a connection,
        /// which shows as a null Connection. When atsSqlTran is null, nothing is started.
        /// </summary>
        public static void yensureHaveTran(RCB zarcb, SqlCnn zaSqlCnn, ref SqlBlock zaSqlBlock, ref bool errorHasBeenSet) {
            if (zaSqlCnn.atsSqlTran != null && zaSqlCnn.atsSqlTran.Connection == null) {
                ysetIsolationTranSafely(zarcb, zaSqlCnn, ref zaSqlBlock, ref errorHasBeenSet);
            }
        }
    }
    #endregion  SqlAdonetOptions

    #endregion  Connect Options

    // -----------------------------------
    // SQL Service Provider Control Class
    // -----------------------------------
    #region SQL Service Provider Infomation Class

    #region SqlBaseProvider

    #region SqlProviderFactories Class
    // ---------------------------------------
    // The .NET Framework DbProviderFactories has no RegisterFactory: it only knows the providers
    // of the system.data configuration. Factories registered here are found first by GetFactory,
    // which falls back to DbProviderFactories for every other invariant name.
    // ---------------------------------------
    internal static class SqlProviderFactories {
        /// <summary>
        /// Maps an invariant name to its factory. Both reads and writes lock the dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, DbProviderFactory> zsfactories = new Dictionary<string, DbProviderFactory>();

        internal static void RegisterFactory(string zaprovidername, DbProviderFactory zafactory) {
            lock (zsfactories) {
                // The indexer replaces an earlier factory registered under the same name instead
                // of throwing.
                zsfactories[zaprovidername] = zafactory;
            }
        }

        /// <summary>
        /// The lock is released before the fallback. DbProviderFactories.GetFactory throws
        /// ArgumentException for a name that neither place knows.
        /// </summary>
        internal static DbProviderFactory GetFactory(string zaprovidername) {
            lock (zsfactories) {
                if (zsfactories.TryGetValue(zaprovidername, out DbProviderFactory zafactory)) {
                    return zafactory;
                }
            }
            return DbProviderFactories.GetFactory(zaprovidername);
        }
    }
    #endregion SqlProviderFactories Class

    #region SqlBaseProvider Class
    /// <summary>
    /// Default behaviour for providers: no factory registration, no parameter marker, no parameter
    /// derivation, and error details taken from a DbException with a fixed SQLSTATE. OracleProvider
    /// implements the interface itself instead of deriving from this class.
    /// </summary>
    public abstract class SqlBaseProvider : Pelvitia.COBOL.Interfaces.ICobolSqlProviderInfo {
        #region Register Factory Irregular
        // ---------------------------------------
        // Function : Register a Factory class irregularly
        // Input : Interface name of Factory class
        // Return : None
        // ---------------------------------------
        public virtual void RegisterFactory(string zaprovidername) {
        }
        #endregion Register Factory Irregular

        #region Get Parameter Marker
        // ---------------------------------------
        // Function : Return a parameter marker for SQL
        // Input : SQL parameter string
        // Return : a parameter marker for SQL
        // ---------------------------------------
        public virtual string ParameterMarker(string zaparamstring) {
            // null means this provider defines no marker; the derived providers return '?' or '@'
            // forms.
            return (null);
        }
        #endregion Get Parameter Marker

        #region Exec Derive Parameter
        // ---------------------------------------
        // Function : Execute a DeriveParameter of DbCommand
        // Input : a command object
        // Return : None
        // ---------------------------------------
        public virtual void ExecDeriveParameter(System.Data.Common.DbCommand zacommand) {
        }

        /// <summary>
        /// Empty by default like ExecDeriveParameter. Overrides route it to MyCommandBuilder
        /// instead of the provider's own command builder.
        /// </summary>
        public virtual void ExecMyDeriveParameter(System.Data.Common.DbCommand zacommand) {
        }

        #endregion Exec Derive Parameter

        #region Set Error Information
        // ---------------------------------------
        // Function : Set error information to variable
        // Input : Exception object
        // Return : None
        // ---------------------------------------
        public virtual void SetErrorInformation(Exception zaexception, ref string zaSQLSTATE, ref int zaSQLCODE, ref string zaSQLMSG, ref bool zaembeddingmsg) {
            // The same fixed SQLSTATE that the derived providers fall back to when they have no
            // state of their own.
            zaSQLSTATE = "9999F";
            zaSQLCODE = -1;
            // The cast expects a DbException. zaembeddingmsg marks this message for embedding.
            zaSQLMSG = ((DbException)zaexception).Message;
            zaembeddingmsg = true;
        }
        #endregion Set Error Information
    }
    #endregion SqlBaseProvider Class

    #endregion  SqlBaseProvider

    #region OdbcProvider
    public class OdbcProvider : SqlBaseProvider {
        #region Constant
        /// <summary>
        /// A positional marker, so ParameterMarker ignores the parameter name it is given.
        /// </summary>
        private const string zsparametermarker = "?";
        #endregion Constant

        #region Register Factory Irregular
        // ---------------------------------------
        // Function : Register a Factory class irregularly
        // Input : Interface name of Factory class
        // Return : None
        // ---------------------------------------
        public override void RegisterFactory(string zaprovidername) {
            // Registers the ODBC factory under the given invariant name so
            // SqlProviderFactories.GetFactory can find it by that name.
            SqlProviderFactories.RegisterFactory(zaprovidername, OdbcFactory.Instance);
        }
        #endregion Register Factory Irregular

        #region Get Parameter Marker
        // ---------------------------------------
        // Function : Return a parameter marker for SQL
        // Input : SQL parameter string
        // Return : a parameter marker for SQL
        // ---------------------------------------
        public override string ParameterMarker(string zaparamstring) {
            return zsparametermarker;
        }
        #endregion Get Parameter Marker

        #region Exec Derive Parameter
        // ---------------------------------------
        // Function : Execute a DeriveParameter of DbCommand
        // Input : a command object
        // Return : None
        // ---------------------------------------
        public override void ExecDeriveParameter(DbCommand zacommand) {
            // The cast requires an OdbcCommand. DeriveParameters fills the command's Parameters
            // from the stored procedure the command names.
            OdbcCommandBuilder.DeriveParameters((OdbcCommand)zacommand);
        }

        public override void ExecMyDeriveParameter(DbCommand zacommand) {
            // Same command, derived through MyCommandBuilder instead.
            MyCommandBuilder.DeriveParameters((OdbcCommand)zacommand);
        }

        #endregion Exec Derive Parameter

        #region Set Error Information
        // ---------------------------------------
        // Function : Set error information to variable
        // Input : Exception object
        // Return : None
        // ---------------------------------------
        public override void SetErrorInformation(Exception zaexception, ref string zaSQLSTATE, ref int zaSQLCODE, ref string zaSQLMSG, ref bool zaembeddingmsg) {
            // Without driver error records there is no SQLSTATE, so the fixed one is used together
            // with the exception's ErrorCode. Otherwise the first record supplies both the
            // SQLSTATE and the native error.
            if (((OdbcException)zaexception).Errors.Count == 0) {
                zaSQLSTATE = "9999F";
                zaSQLCODE = ((OdbcException)zaexception).ErrorCode;
            } else {
                zaSQLSTATE = ((OdbcException)zaexception).Errors[0].SQLState;
                zaSQLCODE = ((OdbcException)zaexception).Errors[0].NativeError;
            }
            zaSQLMSG = ((OdbcException)zaexception).Message;
            // ODBCの場合のみ自アプリが付加したメッセージは不要
            zaembeddingmsg = false;
        }
        #endregion Set Error Information
    }
    #endregion OdbcProvider

    #region OleDbProvider
    public class OleDbProvider : SqlBaseProvider {
        #region Constant
        /// <summary>
        /// Positional '?' as for ODBC; the parameter name is not used.
        /// </summary>
        private const string zsparametermarker = "?";
        #endregion Constant

        #region Register Factory Irregular
        // ---------------------------------------
        // Function : Register a Factory class irregularly
        // Input : Interface name of Factory class
        // Return : None
        // ---------------------------------------
        public override void RegisterFactory(string zaprovidername) {
            // Registers the OLE DB factory under the given name so SqlProviderFactories.GetFactory
            // finds it.
            SqlProviderFactories.RegisterFactory(zaprovidername, OleDbFactory.Instance);
        }
        #endregion Register Factory Irregular

        #region Get Parameter Marker
        // ---------------------------------------
        // Function : Return a parameter marker for SQL
        // Input : SQL parameter string
        // Return : a parameter marker for SQL
        // ---------------------------------------
        public override string ParameterMarker(string zaparamstring) {
            return zsparametermarker;
        }
        #endregion Get Parameter Marker

        #region Exec Derive Parameter
        // ---------------------------------------
        // Function : Execute a DeriveParameter of DbCommand
        // Input : a command object
        // Return : None
        // ---------------------------------------
        public override void ExecDeriveParameter(DbCommand zacommand) {
            // The cast requires an OleDbCommand.
            OleDbCommandBuilder.DeriveParameters((OleDbCommand)zacommand);
        }

        public override void ExecMyDeriveParameter(DbCommand zacommand) {
            MyCommandBuilder.DeriveParameters((OleDbCommand)zacommand);
        }

        #endregion Exec Derive Parameter

        #region Set Error Information
        // ---------------------------------------
        // Function : Set error information to variable
        // Input : Exception object
        // Return : None
        // ---------------------------------------
        public override void SetErrorInformation(Exception zaexception, ref string zaSQLSTATE, ref int zaSQLCODE, ref string zaSQLMSG, ref bool zaembeddingmsg) {
            // SQLCODE always comes from the first error record's native error, whatever its
            // SQLState.
            zaSQLCODE = ((OleDbException)zaexception).Errors[0].NativeError;
            // An empty SQLState gets the fixed state, and the message is marked for embedding. A
            // real state is passed on, and embedding is turned off.
            if (((OleDbException)zaexception).Errors[0].SQLState == "") {
                zaSQLSTATE = "9999F";
                zaembeddingmsg = true;
            } else {
                zaSQLSTATE = ((OleDbException)zaexception).Errors[0].SQLState;
                zaembeddingmsg = false;
            }
            zaSQLMSG = ((OleDbException)zaexception).Message;
        }
        #endregion Set Error Information
    }
    #endregion OleDbProvider

    #region OracleProvider
    /// <summary>
    /// Implements the interface directly: it registers no factory, derives no parameters, and on
    /// error fills only SQLSTATE and the embedding flag.
    /// </summary>
    public class OracleProvider : Pelvitia.COBOL.Interfaces.ICobolSqlProviderInfo {

        #region Constant
        private const string zsparametermarker = ":";
        #endregion Constant

        #region Register Factory Irregular
        // ---------------------------------------
        // Function : Register a Factory class irregularly
        // Input : Interface name of Factory class
        // Return : None
        // ---------------------------------------
        public void RegisterFactory(string zaprovidername) {
            // Every call fails, so this provider can never be registered in SqlProviderFactories.
            throw new NotSupportedException();
        }
        #endregion Register Factory Irregular

        #region Get Parameter Marker
        // ---------------------------------------
        // Function : Return a parameter marker for SQL
        // Input : SQL parameter string
        // Return : a parameter marker for SQL
        // ---------------------------------------
        public string ParameterMarker(string zaparamstring) {
            // A named marker: 'EMPNO' becomes ':EMPNO'.
            return (zsparametermarker + zaparamstring);
        }
        #endregion Get Parameter Marker

        #region Exec Derive Parameter
        // ---------------------------------------
        // Function : Execute a DeriveParameter of DbCommand
        // Input : a command object
        // Return : None
        // ---------------------------------------
        public void ExecDeriveParameter(System.Data.Common.DbCommand zacommand) {
        }
        #endregion Exec Derive Parameter

        #region Set Error Information
        // ---------------------------------------
        // Function : Set error information to variable
        // Input : Exception object
        // Return : None
        // ---------------------------------------
        public void SetErrorInformation(Exception zaexception, ref string zaSQLSTATE, ref int zaSQLCODE, ref string zaSQLMSG, ref bool zaembeddingmsg) {
            // zaSQLCODE and zaSQLMSG are left as the caller passed them, and the exception is not
            // read.
            zaSQLSTATE = "9999F";
            zaembeddingmsg = true;
        }
        #endregion Set Error Information
    }
    #endregion OracleProvider

    #region SqlClientProvider
    public class SqlClientProvider : SqlBaseProvider {
        #region Constant
        private const string zsparametermarker = "@";
        #endregion Constant

        #region Register Factory Irregular
        // ---------------------------------------
        // Function : Register a Factory class irregularly
        // Input : Interface name of Factory class
        // Return : None
        // ---------------------------------------
        public override void RegisterFactory(string zaprovidername) {
            // Registers SqlClientFactory.Instance under the given name for
            // SqlProviderFactories.GetFactory.
            SqlProviderFactories.RegisterFactory(zaprovidername, SqlClientFactory.Instance);
        }
        #endregion Register Factory Irregular

        #region Get Parameter Marker
        // ---------------------------------------
        // Function : Return a parameter marker for SQL
        // Input : SQL parameter string
        // Return : a parameter marker for SQL
        // ---------------------------------------
        public override string ParameterMarker(string zaparamstring) {
            // A named marker: 'ID' becomes '@ID'.
            return (zsparametermarker + zaparamstring);
        }
        #endregion Get Parameter Marker

        #region Exec Derive Parameter
        // ---------------------------------------
        // Function : Execute a DeriveParameter of DbCommand
        // Input : a command object
        // Return : None
        // ---------------------------------------
        public override void ExecDeriveParameter(DbCommand zacommand) {
            // The cast requires a SqlCommand.
            SqlCommandBuilder.DeriveParameters((SqlCommand)zacommand);
        }

        public override void ExecMyDeriveParameter(DbCommand zacommand) {
            MyCommandBuilder.DeriveParameters((SqlCommand)zacommand);
        }

        #endregion Exec Derive Parameter

        #region Set Error Information
        // ---------------------------------------
        // Function : Set error information to variable
        // Input : Exception object
        // Return : None
        // ---------------------------------------
        public override void SetErrorInformation(Exception zaexception, ref string zaSQLSTATE, ref int zaSQLCODE, ref string zaSQLMSG, ref bool zaembeddingmsg) {
            zaSQLSTATE = "9999F";
            // SQLCODE is the SQL Server error number. SqlException has no SQLState property, so
            // the fixed state above is used.
            zaSQLCODE = ((SqlException)zaexception).Number;
            zaSQLMSG = ((SqlException)zaexception).Message;
            zaembeddingmsg = true;
        }
        #endregion Set Error Information
    }
    #endregion SqlClientProvider

    #endregion SQL Service Provider Infomation Class

}
