/*
 * Runs SQL against MySQL. ExecuteDataset opens its own connection per call and returns every
 * result table. ExecuteNonQuery runs on the caller's transaction and connection and returns the
 * affected row count, leaving commit and close to the caller.
 */
using System.Data;
using MySql.Data.MySqlClient;

namespace DBManger
{
    public static class MySQLHelper
    {
        public static DataSet ExecuteDataset(string connectionString, CommandType commandType, string commandText)
        {
            using (MySqlConnection connection = new MySqlConnection(connectionString))
            {
                MySqlCommand cmd = new MySqlCommand(commandText, connection);
                cmd.CommandType = commandType;
                DataSet ds = new DataSet();
                new MySqlDataAdapter(cmd).Fill(ds);
                return ds;
            }
        }

        public static int ExecuteNonQuery(MySqlTransaction transaction, CommandType commandType, string commandText)
        {
            MySqlCommand cmd = new MySqlCommand(commandText, transaction.Connection, transaction);
            cmd.CommandType = commandType;
            return cmd.ExecuteNonQuery();
        }
    }
}
