/*
 * Database access created once per process as UserInstance, with the connection string fixed at
 * that point. Query, Call and Execute bind values by position as @p0, @p1 and so on through
 * Command. Query and Call always use a connection of their own, while Execute uses the
 * transaction's connection when it gets one. SelectSQL and OpenSqlTran turn exceptions into an
 * error string and null.
 */
using System;
using System.Data;
using MySql.Data.MySqlClient;

namespace CoreLib.DataApiLayer.ShareClass
{
    /// <summary>
    /// 数据库kirin_res的访问：连接参数取自程序的config.ini（[Mysql] Host、User、Pwd）
    /// </summary>
    public class MYSqlDBHelper
    {
        /// <summary>
        /// The connection string is built only here, so later edits to config.ini take effect only
        /// after a restart.
        /// </summary>
        public static readonly MYSqlDBHelper UserInstance = new MYSqlDBHelper();

        private readonly string connectionString;

        private MYSqlDBHelper()
        {
            IniHelper ini = new IniHelper("config.ini", 0);
            connectionString = string.Format("server={0};uid={1};password={2};database=kirin_res;charset=utf8",
                ini.ReadString("Mysql", "Host", "127.0.0.1"), ini.ReadString("Mysql", "User", "root"), ini.ReadString("Mysql", "Pwd", ""));
        }

        public DataSet SelectSQL(string sql, ref string err)
        {
            try
            {
                return Query(sql);
            }
            catch (Exception ex)
            {
                // On success err is left as the caller set it.
                err = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Opens a connection and begins a transaction on it; committing is the caller's.
        /// </summary>
        public MySqlTransaction OpenSqlTran(ref string err)
        {
            try
            {
                MySqlConnection connection = new MySqlConnection(connectionString);
                connection.Open();
                // Nothing here closes the connection; it lives as long as the transaction, and
                // tran.Connection is the caller's to dispose after the commit or rollback.
                return connection.BeginTransaction();
            }
            catch (Exception ex)
            {
                err = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Runs a query whose values are the parameters @p0, @p1, ...
        /// </summary>
        internal DataSet Query(string sql, params object[] values)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                DataSet ds = new DataSet();
                // Fill opens and closes the connection itself; each result set becomes the next
                // table of the DataSet.
                new MySqlDataAdapter(Command(sql, connection, null, values)).Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// Calls a stored procedure with the given arguments.
        /// </summary>
        internal DataSet Call(string procedure, params object[] args)
        {
            string[] names = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
                names[i] = "@p" + i;
            // Call("proc", 3, 5) runs "call proc(@p0,@p1)" with @p0=3 and @p1=5; no arguments give
            // "call proc()".
            return Query("call " + procedure + "(" + string.Join(",", names) + ")", args);
        }

        /// <summary>
        /// Runs a statement inside the transaction, or on a connection of its own when there is none.
        /// </summary>
        internal int Execute(MySqlTransaction tran, string sql, params object[] values)
        {
            // Inside a transaction the statement is undone if the caller rolls back; without one
            // it commits on its own.
            if (tran != null)
                return Command(sql, tran.Connection, tran, values).ExecuteNonQuery();
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                connection.Open();
                return Command(sql, connection, null, values).ExecuteNonQuery();
            }
        }

        private static MySqlCommand Command(string sql, MySqlConnection connection, MySqlTransaction tran, object[] values)
        {
            MySqlCommand cmd = new MySqlCommand(sql, connection, tran);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }
    }
}
