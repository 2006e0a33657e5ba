using System.Data.SQLite;

namespace Zalriza.DBUtility
{
    public class SQLiteHelper
    {
        public static void CreateFile(string path)
        {
            SQLiteConnection.CreateFile(path);
        }

        /// <summary>
        /// Runs one statement on the database of the connection string; returns the rows changed.
        /// </summary>
        public static int ExecuteNonQuery(string connStr, string sql)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connStr))
            using (SQLiteCommand cmd = new SQLiteCommand(sql, conn))
            {
                conn.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts the entity's public properties that are columns of the table, as parameters; returns the rows added.
        /// </summary>
        internal static int Insert(SQLiteConnection conn, string tableName, object entity)
        {
            System.Collections.Generic.List<string> columns = new System.Collections.Generic.List<string>();
            // The table name goes inside brackets with any ] doubled, so a]b becomes [a]]b].
            using (SQLiteCommand info = new SQLiteCommand("PRAGMA table_info([" + tableName.Replace("]", "]]") + "])", conn))
            using (SQLiteDataReader dr = info.ExecuteReader())
            {
                // Column 1 of each table_info row is the column name; it is upper-cased so the
                // property match ignores case.
                while (dr.Read()) { columns.Add(dr.GetString(1).ToUpperInvariant()); }
            }
            using (SQLiteCommand cmd = conn.CreateCommand())
            {
                string names = "", values = "";
                foreach (System.Reflection.PropertyInfo p in entity.GetType().GetProperties())
                {
                    // For an entity with Name and Age and a table holding only NAME, this loop
                    // yields insert into [t]([Name]) values(@Name).
                    if (!p.CanRead || p.GetIndexParameters().Length > 0 || !columns.Contains(p.Name.ToUpperInvariant())) { continue; }
                    names += (names == "" ? "" : ",") + "[" + p.Name + "]";
                    values += (values == "" ? "" : ",") + "@" + p.Name;
                    cmd.Parameters.Add(new SQLiteParameter("@" + p.Name, p.GetValue(entity, null)));
                }
                // When no property matches, or the table does not exist, names and values stay
                // empty. SQLite then rejects "insert into [t]() values()" as a syntax error.
                cmd.CommandText = "insert into [" + tableName.Replace("]", "]]") + "](" + names + ") values(" + values + ")";
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
