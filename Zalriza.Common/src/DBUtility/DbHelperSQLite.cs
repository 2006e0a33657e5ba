/*
 * Holds one connection string in a static field, which SetConnectionString must fill before Query
 * or Insert is called. Each of those opens its own connection and closes it on return.
 */
using System.Data;
using System.Data.SQLite;

namespace Zalriza.DBUtility
{
    /// <summary>
    /// Static helper over one SQLite database, named by the connection string set last.
    /// </summary>
    public class DbHelperSQLite
    {
        private static string connectionString;

        public static void SetConnectionString(string connStr)
        {
            connectionString = connStr;
        }

        public static DataSet Query(string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            using (SQLiteDataAdapter da = new SQLiteDataAdapter(sql, conn))
            {
                DataSet ds = new DataSet();
                // Fill opens and closes the connection itself and names the result table "ds".
                da.Fill(ds, "ds");
                return ds;
            }
        }

        public static int Insert(string tableName, object entity)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                // The connection is opened here because SQLiteHelper.Insert runs its commands on a
                // connection that is already open.
                conn.Open();
                return SQLiteHelper.Insert(conn, tableName, entity);
            }
        }
    }
}
