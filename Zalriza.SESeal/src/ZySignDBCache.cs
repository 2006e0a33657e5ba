/*
 * Keeps a local SQLite cache of signing logs, and every method shares one static path,
 * sqlitDBFile. That path is set as a side effect of IsExistsSqliteDB, which takes it from a folder
 * argument or from the SignDBFile setting, falling back to SignDBCache.db3 in the application base
 * folder; CreateSqliteDB also sets it. CreateSqliteDB lays out the htmlSignLog and fileSignLog
 * tables, which the insert and query methods then write and read. Rows in fileSignLog move through
 * IsActive values: UpdateUnSignLogCache turns 0 into 1, QuerySignLogCache returns rows at 1,
 * UpdateSignLogCache sets a row to 2, and CleanSignLogCache deletes only rows still at 0. Each
 * maintenance method opens its own connection and closes it in a finally block.
 */
using System;
using System.IO;
using System.Data;
using Zalriza.DBUtility;
using Zalriza.Common;

namespace Zalriza.SESeal
{
    /// <summary>
    /// SQLite数据库访问
    /// </summary>
    public class ZySignDBCache
	{
        /// <summary>
        /// Full path of the cache database that every other member works on; it is empty until
        /// IsExistsSqliteDB or CreateSqliteDB assigns it, and each such call overwrites it.
        /// </summary>
        public static string sqlitDBFile = "";
        /// <summary>
		/// 连接数据库
		/// </summary>
        public static void ConnectInit()
        {
            //此版本暂不需要进行初始化
        }

        /// <summary>
        /// 签章日志数据库是否存在
        /// </summary>
        /// <returns></returns>
        public static bool IsExistsSqliteDB(string dbPath )
        {
            // The path is stored even when the file is missing, so a following CreateSqliteDB()
            // builds the database here; a backslash is always inserted between dbPath and
            // SignDBCache.db3.
            sqlitDBFile = string.Format("{0}\\SignDBCache.db3", dbPath);
            if (System.IO.File.Exists(sqlitDBFile))
                return true;
            else
                return false;
        }

        /// <summary>
        /// 签章日志数据库是否存在
        /// </summary>
        /// <returns></returns>
        public static bool IsExistsSqliteDB()
        {

            // The SignDBFile setting names the full file path; when it is null or empty,
            // SignDBCache.db3 in the application base folder is used instead.
            string t_strSignDBFile = PubConstant.GetConfigValue("SignDBFile");
            if (t_strSignDBFile == "" || t_strSignDBFile == null)
            {
                t_strSignDBFile = string
                    .Format(System.AppDomain.CurrentDomain.BaseDirectory.ToString() + "SignDBCache.db3");
            }

            // Assigned before the existence check, so the path is remembered whether or not the
            // file is there.
            sqlitDBFile = t_strSignDBFile;
            if (System.IO.File.Exists(t_strSignDBFile))
                return true;
            else
                return false;
        }

        private static bool IsExistsCurrentSqliteDB()
        {
            // Resolves the path from configuration only when no earlier call set it; otherwise it
            // checks the remembered file, so a path chosen through IsExistsSqliteDB(dbPath) stays
            // in effect.
            if (string.IsNullOrEmpty(sqlitDBFile))
                return IsExistsSqliteDB();
            return System.IO.File.Exists(sqlitDBFile);
        }

        public static void CreateSqliteDB()
        {
            // Depends on sqlitDBFile having been set first, normally by one of the
            // IsExistsSqliteDB overloads.
            CreateSqliteDB(sqlitDBFile);
        }

        /// <summary>
        /// 创建签章日志数据库文件
        /// </summary>
        public static void CreateSqliteDB(string dbFile)
        {
            // The path is stored ahead of the table statements, so later calls target this file
            // even if creating a table throws.
            try
            {
                //先建立这个db文件，处理历史数据需要
                sqlitDBFile = dbFile;

                // Schema for page-sign log rows keyed by SignId; every other column may be null.
                string sqlDDl = @"CREATE TABLE [htmlSignLog] (
                    [SignId] TEXT NOT NULL PRIMARY KEY ,                    
                    [OriginalDataUUID] TEXT  NULL,
                    [OriginalDataHash] TEXT  NULL,
                    [SignatureBytes] TEXT  NULL,
                    [Memo] TEXT  NULL,
                    [ClientIP] TEXT  NULL,
                    [HostName] TEXT  NULL,
                    [CpuIds] TEXT  NULL,
                    [MainboardId] TEXT  NULL,
                    [DiskIds] TEXT  NULL,
                    [CertSn] TEXT  NULL,
                    [SESealCode] TEXT  NULL,
                    [SESealId] INTEGER  NULL,
                    [UserID] TEXT  NULL,
                    [UserName] TEXT  NULL,
                    [Company] TEXT  NULL,
                    [Position] TEXT  NULL,
                    [Direction] TEXT  NULL,
                    [SignLocalTime] TEXT  NULL,
                    [SignTsaTime] TEXT  NULL,
                    [OperStaffId] INTEGER  NULL,
                    [OperType] INTEGER  NULL,
                    [OperResult] INTEGER  NULL,
                    [IsActive] INTEGER  NULL
                    );";
                // One connection serves both CREATE TABLE statements and is closed in the finally
                // block whatever happens; the second statement runs only if the first one
                // succeeded.
                SQLiteOper sqliteOper = new SQLiteOper();
                sqliteOper.OpenDatabase(sqlitDBFile);
                try
                {
                sqliteOper.ExecuteNonQuery(sqlDDl);

                // In the file-sign log schema, SignId, FileName, CertSn and SealCode are required,
                // and IsActive is the status column that the cache methods below filter on and
                // update.
                string sqlDDl2 = @"CREATE TABLE [fileSignLog] (
                    [SignId] VARCHAR(100)  PRIMARY KEY NOT NULL,
                    [FileName] VARCHAR(250)  NOT NULL,
                    [FilePath] VARCHAR(250)  NULL,
                    [FileMd5] TEXT  NULL,
                    [FileSha1] TEXT  NULL,
                    [OriginalFileHash] TEXT  NULL,
                    [SignatureBytes] TEXT  NULL,
                    [SelfSignatureBytes] TEXT  NULL,
                    [Memo] TEXT  NULL,
                    [ClientIP] TEXT  NULL,
                    [HostName] TEXT  NULL,
                    [CpuIds] TEXT  NULL,
                    [MainboardId] TEXT  NULL,
                    [DiskIds] TEXT  NULL,
                    [CertSn] VARCHAR(200)  NOT NULL,
                    [SealCode] VARCHAR(200)  NOT NULL,
                    [SESealId] INTEGER  NULL,
                    [UserID] TEXT  NULL,
                    [UserName] TEXT  NULL,
                    [Company] TEXT  NULL,
                    [Position] TEXT  NULL,
                    [Direction] TEXT  NULL,
                    [SignLocalTime] VARCHAR(50)  NULL,
                    [SignTsaTime] VARCHAR(50)  NULL,
                    [SignServerTime] VARCHAR(50)  NULL,
                    [OperStaffId] INTEGER  NULL,
                    [SignType] INTEGER  NULL,
                    [SignPages] VARCHAR(200)  NULL,
                    [OperResult] INTEGER  NULL,
                    [IsActive] INTEGER  NULL,
                    [SysFlag] INTEGER  NULL
                    );";
                sqliteOper.ExecuteNonQuery(sqlDDl2);
                }
                finally
                {
                    sqliteOper.CloseDatabase();
                }
            }
            catch (Exception ex)
            {
                // Any failure reaches the caller as an exception rather than as a return value.
                throw ex;
            }
        }

        /// <summary>
        /// 得到连接到本地电子印章系统的连接字符串
        /// </summary>
        /// <returns></returns>
        public static string GetSqliteDBConnectString()
        {
            // Builds the connection string used by DbHelperSQLite from sqlitDBFile and the
            // SignDBPasswd setting.
            string strConnDB = null;

            string strDBPass = PubConstant.GetConfigValue("SignDBPasswd");
            //进行解密
            if (strDBPass != null && strDBPass != "")
            {
                strDBPass = DESEncrypt.Decrypt(strDBPass);
            }
            if (strDBPass == "" || strDBPass == null)
                strConnDB = string.Format("Data Source={0}", sqlitDBFile);
            else
                strConnDB = string.Format("Data Source={0};password={1}", sqlitDBFile, strDBPass);
            return strConnDB;
        }

        /// <summary>
        /// 插入网页签章日志记录
        /// </summary>
        /// <returns></returns>
        public static int InsertHtmlSignLog(HtmlSignLog signlog)
        {
            // The helper's connection string is reset on every call, so it follows the current
            // sqlitDBFile and password setting.
            DbHelperSQLite.SetConnectionString(GetSqliteDBConnectString());
            return DbHelperSQLite.Insert("htmlSignLog", signlog);
        }

        /// <summary>
        /// 插入文件签章日志记录
        /// </summary>
        /// <returns></returns>
        public static int InsertSignLog(FileSignLog signlog)
        {
            // Goes through SQLiteOper with the file path, not the connection string built by
            // GetSqliteDBConnectString.
            return SQLiteOper.Insert(sqlitDBFile, "fileSignLog", signlog);
        }

        /// <summary>
        /// 清除文件签章日志数据库
        /// </summary>
        /// <param name="signIds">需要清除日志的signId列表</param>
        /// <returns></returns>
        public static int CleanSignLogCache(string signIds)
        {
            // Returns -1 for an empty list or a missing database file, and 0 once the delete
            // statement has run.
            if (signIds == "")
                return -1;

            if (IsExistsCurrentSqliteDB())
            {
                SQLiteOper sqliteOper = new SQLiteOper();
                sqliteOper.OpenDatabase(sqlitDBFile);
                try
                {

                // Builds an IN list from the comma-separated ids, doubling single quotes; e.g.
                // a,b'c becomes SignId in ('a','b''c'). Only rows still at IsActive = 0 are
                // removed.
                string[] arr_signid = signIds.Split(',');
                //先清主表
                string sqlDelCmd = @"delete from fileSignLog where IsActive = 0 and SignId in (";
                foreach (string signid in arr_signid)
                {
                    sqlDelCmd += "'" + signid.Replace("'", "''") + "',";
                }
                sqlDelCmd = sqlDelCmd.TrimEnd(',') + ")";
                sqliteOper.ExecuteNonQuery(sqlDelCmd);              
                }
                finally
                {
                    sqliteOper.CloseDatabase();
                }
                return 0;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// 更新文件签章日志数据库在线上传成功状态
        /// </summary>
        /// <param name="signId">需要更新状态的signId</param>
        /// <returns></returns>
        public static void UpdateSignLogCache(string signId)
        {
            // An empty id does nothing, and a missing database file also makes the method return
            // without error.
            if( signId == "")
                return ;            

            if (IsExistsCurrentSqliteDB())
            {
                SQLiteOper sqliteOper = new SQLiteOper();
                sqliteOper.OpenDatabase(sqlitDBFile);
                try
                {

                // Sets the matching row to IsActive = 2 whatever its current value; single quotes
                // in the id are doubled.
                string sqlDelCmd = @"update fileSignLog set IsActive = 2 where  SignId = '" + (signId == null ? null : signId.Replace("'", "''")) + "'";
         
                sqliteOper.ExecuteNonQuery(sqlDelCmd);
                }
                finally
                {
                    sqliteOper.CloseDatabase();
                }
                return ;
            }
            else
            {
                return ;
            }
        }

        //重置日志状态 允许手工提交
        public static void UpdateUnSignLogCache(string signIds)
        {           
            // Does nothing when the database file is missing.
            if (IsExistsCurrentSqliteDB())
            {
                SQLiteOper sqliteOper = new SQLiteOper();
                sqliteOper.OpenDatabase(sqlitDBFile);
                try
                {

                // Only rows at IsActive = 0 move to 1. An empty signIds string leaves out the IN
                // clause, so every row at 0 is reset; otherwise the list is built the same way as
                // in CleanSignLogCache.
                string[] arr_signid = signIds.Split(',');
                string sqlCmd = "update fileSignLog set IsActive = 1 where  IsActive = 0 ";

                if ( signIds != "")
                {
                    sqlCmd += "and SignId in (";
                    foreach (string signid in arr_signid)
                    {
                        sqlCmd += "'" + signid.Replace("'", "''") + "',";
                    }
                    sqlCmd = sqlCmd.TrimEnd(',') + ")";
                }
                sqliteOper.ExecuteNonQuery(sqlCmd);
                }
                finally
                {
                    sqliteOper.CloseDatabase();
                }
                
            }

        }

        /// <summary>
        /// 查询 未确认上传的文件签名日志数据库
        /// </summary>
        /// <returns></returns>
        public static DataTable QuerySignLogCache(string signIds)
        {
            // Returns the rows at IsActive = 1, or null when the file is missing or the query
            // throws; failures are logged, not rethrown.
            if (IsExistsCurrentSqliteDB())
            {
                try
                {
                    SQLiteOper sqliteOper = new SQLiteOper();
                    sqliteOper.OpenDatabase(sqlitDBFile);
                    try
                    {

                    string sqlCmd = @"select * from fileSignLog where IsActive = 1 ";
                    DataTable dt = new DataTable();

                    dt = sqliteOper.ExecuteQuery(sqlCmd);
                    return dt;
                    }
                    finally
                    {
                        sqliteOper.CloseDatabase();
                    }

                }
                catch (MySQLiteException ex)
                {
                    MyLog.WritLog("执行QuerySignLogCache失败," + ex.Message);
                    return null;
                }
                catch (Exception ex)
                {
                    MyLog.WritLog("执行QuerySignLogCache失败," + ex.Message);
                    return null;
                }
            }
            else
            {
                return null;
            }

        }

        //在数据库中检索记录
        public static DataSet GetHtmlSignLog()
        {
            // Both readers return all rows sorted by SignLocalTime, newest first; that column has
            // text affinity, so the order is a string comparison of the stored values.
            DbHelperSQLite.SetConnectionString(GetSqliteDBConnectString());
            return DbHelperSQLite.Query(@"select * from htmlSignLog order by SignLocalTime desc");

        }

         public static DataSet GetFileSignLog()
        {
            DbHelperSQLite.SetConnectionString(GetSqliteDBConnectString());
            return DbHelperSQLite.Query(@"select * from fileSignLog order by SignLocalTime desc");

        }

    }
}
