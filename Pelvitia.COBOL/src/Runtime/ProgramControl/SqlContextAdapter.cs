/*
 * Detects by reflection, once at type initialisation, whether code runs inside a SQL Server CLR
 * host. It caches SqlContext.IsAvailable, the static Pipe property and the SqlPipe.Send(string)
 * method. PCB reads IsAvailable once to set its SQLCLR mode, and the two SendToSqlPipe overloads
 * forward text or a data reader to the current pipe, doing nothing when the lookups failed.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace Pelvitia.COBOL.Runtime.ProgramControl {
    internal class SqlContextAdapter {
    public static readonly bool isAvailable;
    public static readonly PropertyInfo sqlPipeProp;
    public static readonly MethodInfo sendMethod;

    static SqlContextAdapter() {
        // An exception from any reflection call lands in the catch, which marks SQLCLR unavailable
        // and clears both cached members.
        try {
            // Both types are looked up in the assembly that defines IDataReader; if it has no
            // SqlContext type, every cached field keeps its default of false or null.
            Assembly zaSysData = typeof(IDataReader).Assembly;
            Type contextType = zaSysData.GetType("Microsoft.SqlServer.Server.SqlContext");

            if (contextType != null) {
                // IsAvailable 就是一個 static property
                BindingFlags bf = BindingFlags.Static | BindingFlags.Public | BindingFlags.GetProperty;
                // Reads the static IsAvailable property through InvokeMember and unboxes the
                // result to bool.
                isAvailable = (bool)contextType.InvokeMember(
                    "IsAvailable",
                    bf,
                    null,
                    null,
                    null);

                // Pipe 的 PropertyInfo
                bf = BindingFlags.Static | BindingFlags.Public;
                sqlPipeProp = contextType.GetProperty("Pipe", bf);

                // 拿到 SqlPipe 類，準備之後反射 Invoke Send(...)
                Type pipeType = zaSysData.GetType("Microsoft.SqlServer.Server.SqlPipe");
                if (pipeType != null) {
                    bf = BindingFlags.Instance | BindingFlags.Public;
                    // Only the Send overload that takes a single string is cached.
                    sendMethod = pipeType.GetMethod("Send", new Type[] { typeof(string) });
                }
            }
        }
        catch {
            // 出異常就當作不可用
            isAvailable = false;
            sqlPipeProp = null;
            sendMethod = null;
        }
    }

    /// <summary>
    /// 如果真的有 SqlClr 環境，這個屬性就是 true。
    /// 否則為 false。
    /// </summary>
    public static bool IsAvailable {
        get {
            return isAvailable;
        }
    }

    /// <summary>
    /// 送到 SqlPipe 的處理。
    /// </summary>
    public static void SendToSqlPipe(string message) {
        // The pipe is fetched on each call because Pipe belongs to the current context; a missing
        // member or a null pipe makes the call do nothing.
        if (sqlPipeProp != null && sendMethod != null) {
            object zap = sqlPipeProp.GetValue(null, null);
            if (zap != null) {
                sendMethod.Invoke(zap, new object[] { message });
            }
        }
    }
    /// <summary>
    /// Looks up the Send overload that accepts a reader on the current pipe.
    /// </summary>
    public static void SendToSqlPipe(SqlDataReader reader) {
        if (sqlPipeProp != null && sendMethod != null) {
            object zap = sqlPipeProp.GetValue(null, null);
            if (zap != null) {
                // The reader overload of Send is resolved on the pipe's runtime type on each call,
                // yet this path runs only if the cached string overload was also found.
                MethodInfo readerSend = zap.GetType().GetMethod("Send", new Type[] { typeof(SqlDataReader) });
                if (readerSend != null) {
                    readerSend.Invoke(zap, new object[] { reader });
                }
            }
        }
    }

    }
}
