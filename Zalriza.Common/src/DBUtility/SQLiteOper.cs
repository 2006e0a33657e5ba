/*
 * Wraps one connection kept in a field. OpenDatabase must come first; ExecuteNonQuery and
 * ExecuteQuery can then run on the connection any number of times, and CloseDatabase ends it.
 * Every method rethrows SQLiteException as MySQLiteException. The static Insert opens a temporary
 * instance, passes its connection to SQLiteHelper.Insert and closes it whether or not the insert
 * succeeds.
 */
using System.Data;
using System.Data.SQLite;

namespace Zalriza.DBUtility
{
    /// <summary>
    /// One open SQLite database file; SQLite errors come out as MySQLiteException.
    /// </summary>
    public class SQLiteOper
    {
        private SQLiteConnection conn;

        public void OpenDatabase(string dbFile)
        {
            try
            {
                conn = new SQLiteConnection("Data Source=" + dbFile);
                conn.Open();
            }
            catch (SQLiteException ex)
            {
                throw new MySQLiteException(ex.Message, ex);
            }
        }

        public int ExecuteNonQuery(string sql)
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                {
                    return cmd.ExecuteNonQuery();
                }
            }
            catch (SQLiteException ex)
            {
                throw new MySQLiteException(ex.Message, ex);
            }
        }

        public DataTable ExecuteQuery(string sql)
        {
            try
            {
                using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
                using (SQLiteDataReader dr = cmd.ExecuteReader())
                {
                    DataTable dt = new DataTable();
                    // Load reads every row, taking the columns from the reader's schema, before
                    // the reader is disposed.
                    dt.Load(dr);
                    return dt;
                }
            }
            catch (SQLiteException ex)
            {
                throw new MySQLiteException(ex.Message, ex);
            }
        }

        public void CloseDatabase()
        {
            // Because conn is set to null, a second call does nothing.
            if (conn != null)
            {
                conn.Close();
                conn = null;
            }
        }

        public static int Insert(string dbFile, string tableName, object entity)
        {
            SQLiteOper oper = new SQLiteOper();
            // OpenDatabase runs outside the try because its failure already arrives as
            // MySQLiteException, and no connection exists yet to close.
            oper.OpenDatabase(dbFile);
            try
            {
                return SQLiteHelper.Insert(oper.conn, tableName, entity);
            }
            catch (SQLiteException ex)
            {
                throw new MySQLiteException(ex.Message, ex);
            }
            finally
            {
                oper.CloseDatabase();
            }
        }
    }
}
