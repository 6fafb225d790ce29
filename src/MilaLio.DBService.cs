/*
 * Opens PostgreSQL connections through Npgsql using named connection strings from App.config, and
 * runs queries and commands on them. websqlcmd catches every database exception and keeps its
 * message in strErrMsg. Callers create one with SetDataServer, call fill or execute, then test
 * IsServiceError. The message is never cleared, so once an error is set, every later check on that
 * object reports an error.
 */
using System;
using System.Configuration;
using System.Data;
using Npgsql;

namespace MilaLio.DBService
{
    /// <summary>
    /// App.config の接続文字列によるデータベース接続
    /// </summary>
    public static class dbsvex
    {
        public static string SetDBParam(object sender, string strName)
        {
            // An unknown name makes the indexer return null, and the resulting exception goes to
            // the caller instead of into strErrMsg.
            return ConfigurationManager.ConnectionStrings[strName].ConnectionString;
        }

        public static websqlcmd SetDataServer(object sender, string strName, string strOption)
        {
            return new websqlcmd(SetDBParam(sender, strName));
        }

        public static bool IsServiceError(websqlcmd aSrv)
        {
            // Any non-empty message counts as an error.
            return string.Empty != aSrv.strErrMsg;
        }
    }

    /// <summary>
    /// SQL の実行。データベースのエラーは投げずに strErrMsg に残す
    /// </summary>
    public class websqlcmd : IDisposable
    {
        public string strErrMsg = string.Empty;
        readonly NpgsqlConnection con;

        public websqlcmd(string strConnect)
        {
            try
            {
                // If Open throws, the constructor still completes. Later fill or execute calls
                // then fail and overwrite the message.
                this.con = new NpgsqlConnection(strConnect);
                this.con.Open();
            }
            catch (Exception ex)
            {
                this.strErrMsg = ex.Message;
            }
        }

        public DataSet fill(string[] strSql)
        {
            DataSet ds = new DataSet();
            try
            {
                foreach (string str in strSql)
                {
                    // Each query's result gets the next table name, "Table0", "Table1" and so on.
                    // The first failure skips the remaining queries, and the DataSet built so far
                    // is returned.
                    new NpgsqlDataAdapter(str, this.con).Fill(ds, "Table" + ds.Tables.Count);
                }
            }
            catch (Exception ex)
            {
                this.strErrMsg = ex.Message;
            }
            return ds;
        }

        // 値は @p0, @p1 … のパラメータ。件数を返す（エラーは -1）
        public int execute(string strSql, object[] values)
        {
            try
            {
                using (NpgsqlCommand cmd = new NpgsqlCommand(strSql, this.con))
                {
                    for (int n = 0; n < values.Length; n++)
                    {
                        // Values are bound by position as p0, p1, …, so the SQL must refer to them
                        // as @p0, @p1, ….
                        cmd.Parameters.AddWithValue("p" + n, values[n]);
                    }
                    // Returns the number of rows affected.
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                this.strErrMsg = ex.Message;
                return -1;
            }
        }

        public void Dispose()
        {
            // con stays null only when creating the connection itself threw.
            if (null != this.con) { this.con.Dispose(); }
        }
    }
}
