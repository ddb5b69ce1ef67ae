/*
 * Reads and writes a local SQLite database holding order rows (mid), per-serial key rows (keys),
 * customer and white-balance rows looked up by order number, production counters and queued report
 * rows. Methods that take dbPath open, use and close their own connection; methods that take a
 * SQLiteConnection expect the caller to have opened it and leave it open. A keys row is inserted,
 * then gets copy_date through Insertonekey or UpdateCopyStatus, then gets report_date through the
 * report-status updates, and the Epporm list and count methods select on those columns. Failures
 * are rethrown, logged through Log.WriteErrorLog with a false or empty result, or left to
 * propagate, depending on the method.
 */
using SXLibrary;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace LorviNo
{
    class SQLiteHelper
    {
        #region 魏魏魏魏魏魏魏魏
        /// <summary>
        /// Returns true on success. Any failure is rethrown as a plain Exception whose message
        /// carries the path and the original message, so this method never returns false.
        /// </summary>
        public static bool NewDbFile(string dbPath)
        {
            try
            {
                SQLiteConnection.CreateFile(dbPath);
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception("Create DB" + dbPath + "fail：" + ex.Message);
            }
        }

        /// <summary>
        /// ColumnMessage is appended straight after the table name, so it must supply the
        /// parenthesised column list itself. For example, tableName "keys" with "(sn TEXT, keys
        /// TEXT)" produces CREATE TABLE keys(sn TEXT, keys TEXT).
        /// </summary>
        public static void NewTable(string dbPath, string tableName, string ColumnMessage)
        {
            SQLiteConnection conn = new SQLiteConnection("data source=" + dbPath);
            // A newly constructed connection is in the Closed state, so this check and the
            // identical ones in the dbPath methods below always pass and the statement always
            // runs.
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();

                SQLiteCommand cmd = new SQLiteCommand { Connection = conn, CommandText = "CREATE TABLE " + tableName + ColumnMessage };
                cmd.ExecuteNonQuery();
            }
            conn.Close();
            conn.Dispose();
        }
        #endregion

        #region 魏魏魏魏魏
        /// <summary>
        /// param must hold at least ten values in the order of the column list, from bid first to
        /// status last. Each value is stored as its Convert.ToString text, so a null element
        /// becomes an empty string, and fewer than ten elements throws IndexOutOfRangeException.
        /// </summary>
        public static void AddOneLine(string dbPath, params object[] param)
        {
            SQLiteConnection conn = new SQLiteConnection("data source=" + dbPath);
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                cmd.CommandText = "insert into mid(bid,number,pid,ctype,version,host,purl,psize,pmd5,status) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9)";
                // Binds @p0 to @p9 by position, and any elements past index nine are ignored.
                for (int i = 0; i < 10; i++)
                    cmd.Parameters.AddWithValue("@p" + i, Convert.ToString(param[i]));
                cmd.ExecuteNonQuery();
            }
            conn.Close();
            conn.Dispose();
        }

        /// <summary>
        /// Expects eight values in the order ordernum, region, brand, oemmodel, supporturl,
        /// supportphone, productiondate, remotetype. region comes before brand here, unlike the
        /// property order of RokuCustomer.
        /// </summary>
        public static void AddRokuOneLine(string dbPath, params object[] param)
        {
            SQLiteConnection conn = new SQLiteConnection("data source=" + dbPath);
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                cmd.CommandText = "insert into rokuCustomer(ordernum,region,brand,oemmodel,supporturl,supportphone,productiondate,remotetype) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7)";
                for (int i = 0; i < 8; i++)
                    cmd.Parameters.AddWithValue("@p" + i, Convert.ToString(param[i]));
                cmd.ExecuteNonQuery();
            }
            conn.Close();
            conn.Dispose();
        }

        /// <summary>
        /// Expects ten values: ordernum, then three gains for each of the hdmi, n and l groups in
        /// r, g, b order. These are the same columns Getwhitebalance reads back.
        /// </summary>
        public static void AddwbOneLine(string dbPath, params object[] param)
        {
            SQLiteConnection conn = new SQLiteConnection("data source=" + dbPath);
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                cmd.CommandText = "insert into whitebalance(ordernum,hdmirgain,hdmiggain,hdmibgain,nrgain,nggain,nbgain,lrgain,lggain,lbgain) values(@p0,@p1,@p2,@p3,@p4,@p5,@p6,@p7,@p8,@p9)";
                for (int i = 0; i < 10; i++)
                    cmd.Parameters.AddWithValue("@p" + i, Convert.ToString(param[i]));
                cmd.ExecuteNonQuery();
            }
            conn.Close();
            conn.Dispose();
        }
        #endregion

        #region 白백魏魏
        /// <summary>
        /// Sets finish_date to SQLite's current time converted to local time on every mid row with
        /// the given bid. When no row matches, nothing changes and no error is raised.
        /// </summary>
        public static void UpdateTime(string dbPath, string bid)
        {
            SQLiteConnection conn = new SQLiteConnection("data source=" + dbPath);
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                cmd.CommandText = "update mid set finish_date=datetime(CURRENT_TIMESTAMP,'localtime') where bid=@bid";
                cmd.Parameters.AddWithValue("@bid", bid);
                cmd.ExecuteNonQuery();
            }

            conn.Close();
            conn.Dispose();
        }

        public static void UpdateStatus(string dbPath, string str)
        {
            SQLiteConnection conn = new SQLiteConnection("data source=" + dbPath);
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                // There is no WHERE clause, so every row in mid receives the same status.
                // CheckDownloadStatus and WholeCheckDownloadStatus match rows whose status text is
                // '1'.
                cmd.CommandText = "update mid set status=@status";
                cmd.Parameters.AddWithValue("@status", str);
                cmd.ExecuteNonQuery();
            }

            conn.Close();
            conn.Dispose();
        }

        /// <summary>
        /// Inserts all pairs inside one transaction, so either every row is committed or, after any
        /// exception, the rollback leaves none. Each element supplies the sn at index 0 and the key
        /// text at index 1. Failures are logged and reported as false rather than thrown, and
        /// copy_date is not set here.
        /// </summary>
        public static bool InsertKeys(string dbPath, List<object[]> keys)
        {
            DbTransaction trans = null;
            SQLiteConnection conn = null;
            try
            {
                conn = new SQLiteConnection("data source=" + dbPath);
                if (conn.State != ConnectionState.Open)
                {
                    conn.Open();
                    SQLiteCommand cmd = new SQLiteCommand();
                    cmd.Connection = conn;
                    trans = conn.BeginTransaction();
                    foreach (object[] key in keys)
                    {
                        // Parameters are cleared on each pass, so the reused command binds only
                        // the current row's two values.
                        cmd.CommandText = "insert into keys(sn,keys) values(@sn,@keys)";
                        cmd.Parameters.Clear();
                        cmd.Parameters.AddWithValue("@sn", Convert.ToString(key[0]));
                        cmd.Parameters.AddWithValue("@keys", Convert.ToString(key[1]));
                        cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
                }

                conn.Close();
                conn.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                // trans is still null if the failure came while opening the connection, so a
                // rollback is only attempted once a transaction exists.
                if (trans != null)
                {
                    trans.Rollback();
                }
                if (conn != null)
                {
                    conn.Dispose();
                }
                Log.WriteErrorLog("\r\nFail to transfer key to DB:\r\n" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Needs a caller-opened connection and leaves it open. Unlike InsertKeys, it fills
        /// copy_date at insert time from the local clock. Getkeys then reports the row as copied,
        /// and GetEppormDataList2 can select it while report_date is still empty.
        /// </summary>
        public static bool Insertonekey(SQLiteConnection sqliteConn, string sn, string keydata)
        {
            DbTransaction trans = null;
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                trans = sqliteConn.BeginTransaction();
                cmd.CommandText = "insert into keys(sn,keys,copy_date) values(@sn,@keys,@copydate)";
                cmd.Parameters.AddWithValue("@sn", sn);
                cmd.Parameters.AddWithValue("@keys", keydata);
                cmd.Parameters.AddWithValue("@copydate", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                cmd.ExecuteNonQuery();
                trans.Commit();
                return true;
            }
            catch (Exception ex)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
                Log.WriteErrorLog("\r\nFail to transfer key to DB:\r\n" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns true when any mid row has this bid and status text '1'.
        /// </summary>
        public static bool CheckDownloadStatus(string dbPath, string bid)
        {
            SQLiteConnection conn = new SQLiteConnection("data source=" + dbPath);
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = conn;
                cmd.CommandText = "select * from mid where bid=@bid and status='1'";
                cmd.Parameters.AddWithValue("@bid", bid);
                // The reader was opened with CommandBehavior.CloseConnection, so disposing it at
                // the end of this using block also closes the connection before true is returned.
                using (SQLiteDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection))
                {
                    if (reader.Read())
                    {
                        return true;
                    }
                }
            }
            conn.Close();
            conn.Dispose();
            return false;
        }

        /// <summary>
        /// Runs the same test as CheckDownloadStatus but on a caller-owned connection, which stays
        /// open.
        /// </summary>
        public static bool WholeCheckDownloadStatus(SQLiteConnection sqliteConn, string bid)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            cmd.CommandText = "select * from mid where bid=@bid and status='1'";
            cmd.Parameters.AddWithValue("@bid", bid);
            // The reader is closed on both branches so the shared connection can run its next
            // command.
            SQLiteDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                reader.Close();
                return true;
            }
            else
            {
                reader.Close();
                return false;
            }
        }

        /// <summary>
        /// Returns the keys column of the first row whose sn matches, or an empty string when no
        /// row matches; in that case copydone stays false.
        /// </summary>
        public static string Getkeys(SQLiteConnection sqliteConn, string SN, out bool copydone)
        {
            copydone = false;
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            cmd.CommandText = "select * from keys where sn=@sn";
            cmd.Parameters.AddWithValue("@sn", SN);
            SQLiteDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                NameValueCollection collection = reader.GetValues();
                string key = collection.Get("keys");
                // copydone becomes true only when the row's copy_date text is non-empty, as it is
                // after Insertonekey or UpdateCopyStatus.
                if (collection.Get("copy_date").Length > 0)
                {
                    copydone = true;
                }
                reader.Close();
                return key;
            }
            else
            {
                reader.Close();
                return "";
            }
        }

        /// <summary>
        /// Builds a RokuCustomer from the first row with a matching ordernum and returns true. When
        /// no row matches, the out value stays null and false is returned.
        /// </summary>
        public static bool GetrokuCustomer(SQLiteConnection sqliteConn, string order, out RokuCustomer rokuCustomer)
        {
            rokuCustomer = null;
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            cmd.CommandText = "select * from rokuCustomer where ordernum=@ordernum";
            cmd.Parameters.AddWithValue("@ordernum", order);
            SQLiteDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                NameValueCollection c = reader.GetValues();
                rokuCustomer = new RokuCustomer()
                {
                    ordernum = c.Get("ordernum"),
                    brand = c.Get("brand"),
                    region = c.Get("region"),
                    oemmodel = c.Get("oemmodel"),
                    supporturl = c.Get("supporturl"),
                    supportphone = c.Get("supportphone"),
                    productiondate = c.Get("productiondate"),
                    remotetype = c.Get("remotetype")
                };

                reader.Close();
                return true;
            }
            else
            {
                reader.Close();
                return false;
            }
        }

        /// <summary>
        /// Unlike the neighbouring lookups, exceptions here are caught, logged and turned into a
        /// false result.
        /// </summary>
        public static bool Getwhitebalance(SQLiteConnection sqliteConn, string order, out WhiteBalanceInfo whiteBalanceInfo)
        {
            whiteBalanceInfo = null;
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                cmd.CommandText = "select * from whitebalance where ordernum=@ordernum";
                cmd.Parameters.AddWithValue("@ordernum", order);
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    NameValueCollection c = reader.GetValues();
                    whiteBalanceInfo = new WhiteBalanceInfo()
                    {
                        ordernum = c.Get("ordernum"),
                        hdmirgain = c.Get("hdmirgain"),
                        hdmiggain = c.Get("hdmiggain"),
                        hdmibgain = c.Get("hdmibgain"),
                        nrgain = c.Get("nrgain"),
                        nggain = c.Get("nggain"),
                        nbgain = c.Get("nbgain"),
                        lrgain = c.Get("lrgain"),
                        lggain = c.Get("lggain"),
                        lbgain = c.Get("lbgain"),
                    };

                    reader.Close();
                    return true;
                }
                else
                {
                    reader.Close();
                    return false;
                }

            }
            catch (Exception ex)
            {
                Log.WriteErrorLog(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// MidAddress1 is a new object even when no row matches, so callers must test the return
        /// value rather than check for null. The bid column is copied into order.
        /// </summary>
        public static bool GetDBMidInfo(SQLiteConnection sqliteConn, string bid, out MidAddress MidAddress1)
        {
            MidAddress1 = new MidAddress();
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            cmd.CommandText = "select * from mid where bid=@bid";
            cmd.Parameters.AddWithValue("@bid", bid);
            SQLiteDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                NameValueCollection collection = reader.GetValues();
                MidAddress1.order = collection.Get("bid");
                MidAddress1.pid = collection.Get("pid");       //魏白魏魏魏pid
                MidAddress1.des = collection.Get("des");        //魏款魏魏
                MidAddress1.number = collection.Get("number");      //魏魏魏
                MidAddress1.ctype = collection.Get("ctype");        //魏魏魏魏魏魏魏魏魏魏魏魏魏
                MidAddress1.purl = collection.Get("purl");        //魏魏魏魏魏魏魏魏魏url
                MidAddress1.psize = collection.Get("psize");       //魏魏魏魏魏魏魏魏魏
                MidAddress1.pmd5 = collection.Get("pmd5");        //魏魏魏魏魏魏魏魏魏md5
                MidAddress1.version = collection.Get("version");     //魏魏魏魏魏魏魏魏魏魏魏魏
                MidAddress1.host = collection.Get("host");        //魏魏魏魏魏魏魏魏魏魏魏魏魏魏魏魏魏魏
                reader.Close();
                return true;
            }
            else
            {
                reader.Close();
                return false;
            }
        }
        #endregion

        #region 魏魏魏魏魏魏
        /// <summary>
        /// Returns true only when a timestamp was obtained and at least one keys row matched SN. On
        /// a true result, copydate holds the exact value that was stored.
        /// </summary>
        public static bool UpdateCopyStatus(SQLiteConnection sqliteConn, string SN, out string copydate)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            // Reads SQLite's local time first so the same text can be stored and handed back. The
            // value is then fetched by the expression text itself, because the column has no
            // alias.
            cmd.CommandText = "select datetime(CURRENT_TIMESTAMP,'localtime')";
            SQLiteDataReader reader = cmd.ExecuteReader();
            copydate = "";
            if (reader.Read())
            {
                NameValueCollection collection = reader.GetValues();
                copydate = collection.Get("datetime(CURRENT_TIMESTAMP,'localtime')");
            }
            reader.Close();

            // The command is reused after its reader closed. It had no parameters yet, so only the
            // two added here are bound.
            cmd.CommandText = "update keys set copy_date=@copydate where sn=@sn";
            cmd.Parameters.AddWithValue("@copydate", copydate);
            cmd.Parameters.AddWithValue("@sn", SN);
            int result = cmd.ExecuteNonQuery();
            cmd.Dispose();
            if (result > 0 && copydate.Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Marks one serial as reported using SQLite's local time. False means no keys row had that
        /// sn.
        /// </summary>
        public static bool UpdateReportStatus(SQLiteConnection sqliteConn, string SN)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            cmd.CommandText = "update keys set report_date=datetime(CURRENT_TIMESTAMP,'localtime') where sn=@sn";
            cmd.Parameters.AddWithValue("@sn", SN);
            int result = cmd.ExecuteNonQuery();
            cmd.Dispose();
            if (result > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets report_date for every listed serial inside one transaction, so an exception
        /// part-way rolls all of them back. Serials with no matching row are passed over without
        /// error. An empty list commits nothing and still returns true. Exceptions are not logged,
        /// only turned into false.
        /// </summary>
        public static bool UpdateReportListStatus(SQLiteConnection sqliteConn, List<string> SNs)
        {
            DbTransaction trans = null;
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                trans = sqliteConn.BeginTransaction();
                foreach (string sn in SNs)
                {
                    cmd.CommandText = "update keys set report_date=datetime(CURRENT_TIMESTAMP,'localtime') where sn=@sn";
                    cmd.Parameters.Clear();
                    cmd.Parameters.AddWithValue("@sn", sn);
                    cmd.ExecuteNonQuery();
                }
                trans.Commit();
                cmd.Dispose();
                return true;
            }
            catch (Exception)
            {
                if (trans != null)
                {
                    trans.Rollback();
                }
                return false;
            }
        }

        /// <summary>
        /// param supplies bid, url and content at indices 0, 1 and 2. This insert does not set
        /// report_date, and GetDelayReportData only returns rows where that column is null.
        /// </summary>
        public static bool InsertDelayCopyReport(SQLiteConnection sqliteConn, object[] param)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            cmd.CommandText = "insert into CopyDelayReport(bid,url,content) values(@bid,@url,@content)";
            cmd.Parameters.AddWithValue("@bid", Convert.ToString(param[0]));
            cmd.Parameters.AddWithValue("@url", Convert.ToString(param[1]));
            cmd.Parameters.AddWithValue("@content", Convert.ToString(param[2]));
            int result = cmd.ExecuteNonQuery();
            cmd.Dispose();
            if (result > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes by the ID value that GetDelayReportData hands out, and returns false when no row
        /// has that ID.
        /// </summary>
        public static bool DeleteDelayCopyReport(SQLiteConnection sqliteConn, string ID)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            cmd.CommandText = "Delete from CopyDelayReport where ID=@id";
            cmd.Parameters.AddWithValue("@id", ID);
            int result = cmd.ExecuteNonQuery();
            cmd.Dispose();
            if (result > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// param supplies the url at index 0 and the content at index 1. GetErrorReportData later
        /// fetches such rows one at a time while their report_date is null.
        /// </summary>
        public static bool InsertDelayErrorReport(SQLiteConnection sqliteConn, object[] param)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            cmd.CommandText = "insert into ErrorReport(url,content) values(@url,@content)";
            cmd.Parameters.AddWithValue("@url", Convert.ToString(param[0]));
            cmd.Parameters.AddWithValue("@content", Convert.ToString(param[1]));
            int result = cmd.ExecuteNonQuery();
            cmd.Dispose();
            if (result > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Makes sure a ProductionCount row exists for the order. It returns true at once if one is
        /// found, and otherwise inserts one with count '0', so UpdateProductionNum will have a row
        /// to increment.
        /// </summary>
        public static bool CheckProductionNum(SQLiteConnection sqliteConn, string order)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            cmd.CommandText = "select * from ProductionCount where bid=@bid";
            cmd.Parameters.AddWithValue("@bid", order);
            SQLiteDataReader reader = cmd.ExecuteReader();
            if (reader.Read())
            {
                reader.Close();
                return true;
            }
            reader.Close();
            // The @bid parameter bound for the select is still attached, so the insert reuses it.
            cmd.CommandText = "insert into ProductionCount(bid,count) values(@bid,'0')";
            int a = cmd.ExecuteNonQuery();
            cmd.Dispose();
            if (a > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Increments with a read and then a write: the count text is parsed and written back one
        /// higher, so '41' becomes '42'. A missing row is logged and returns false. A count that is
        /// not numeric makes Convert.ToInt32 throw, and that is caught, logged and returned as
        /// false.
        /// </summary>
        public static bool UpdateProductionNum(SQLiteConnection sqliteConn, string order)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                cmd.CommandText = "select count from ProductionCount where bid=@bid";
                cmd.Parameters.AddWithValue("@bid", order);
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    NameValueCollection collection = reader.GetValues();
                    int i = Convert.ToInt32(collection.Get("count"));
                    string count = (i + 1).ToString();
                    reader.Close();
                    cmd.CommandText = "update ProductionCount set count =@count where bid=@bid";
                    // @bid stays bound from the select, so only @count needs adding before the
                    // update.
                    cmd.Parameters.AddWithValue("@count", count);
                    if (cmd.ExecuteNonQuery() > 0)
                    {
                        return true;
                    }
                    else
                    {
                        Log.WriteErrorLog("\r\nFail to update ProductionCount from db:\r\n" + cmd.CommandText);
                        cmd.Dispose();
                        return false;
                    }

                }
                else
                {
                    reader.Close();
                    Log.WriteErrorLog("\r\nFail to get ProductionCount from db:\r\n" + cmd.CommandText);
                    cmd.Dispose();
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("\r\nFail to UpdateProductionNum:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns the stored count text unchanged. It returns an empty string when the order has
        /// no row or when the query throws.
        /// </summary>
        public static string GetProductionNum(SQLiteConnection sqliteConn, string order)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                cmd.CommandText = "select count from ProductionCount where bid=@bid";
                cmd.Parameters.AddWithValue("@bid", order);
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    NameValueCollection collection = reader.GetValues();
                    string count = collection.Get("count");
                    reader.Close();
                    cmd.Dispose();
                    return count;
                }
                else
                {
                    reader.Close();
                    cmd.Dispose();
                    return "";
                }

            }
            catch (Exception ex)
            {
                Log.WriteErrorLog("\r\nFail to GetProductionNum:" + ex.Message);
                return "";
            }
        }

        public static bool DeleteOldData(SQLiteConnection sqliteConn)
        {
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                // Removes rows whose report_date is set and whose date is at least thirty days
                // before today. For example, a run on January 31 computes January 1 and deletes
                // rows reported on January 1 or earlier. Rows never reported are kept. date('now')
                // is computed in UTC, while UpdateReportData stores local time.
                cmd.CommandText = string.Format("Delete from ErrorReport where report_date is not null and date('now', '-30 day') >= date(report_date)");
                cmd.ExecuteNonQuery();
                cmd.CommandText = string.Format("Delete from CopyDelayReport where report_date is not null and date('now', '-30 day') >= date(report_date)");
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                return true;
            }
            catch (Exception ex)
            {
                GC.Collect();
                Log.WriteErrorLog("\r\nFail to DeleteOldData:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns at most one unreported ErrorReport row per call. A row stays eligible until its
        /// report_date is set, for example through UpdateReportData on the ID column.
        /// </summary>
        public static bool GetErrorReportData(SQLiteConnection sqliteConn, out string url, out string content, out string id)
        {
            url = "";
            content = "";
            id = "";
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                cmd.CommandText = string.Format("select url,content,ID from ErrorReport where report_date is null LIMIT 1");
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    NameValueCollection collection = reader.GetValues();
                    url = collection.Get("url");
                    content = collection.Get("content");
                    id = collection.Get("ID");
                    reader.Close();
                    return true;
                }
                else
                {
                    reader.Close();
                    return false;
                }
            }
            catch (Exception ex)
            {
                GC.Collect();
                Log.WriteErrorLog("\r\nFail to GetErrorReportData:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Follows the same pattern for CopyDelayReport. A row stops being returned once its
        /// report_date is set or once DeleteDelayCopyReport removes it by ID.
        /// </summary>
        public static bool GetDelayReportData(SQLiteConnection sqliteConn, out string url, out string content, out string id)
        {
            url = "";
            content = "";
            id = "";
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                cmd.CommandText = string.Format("select url,content,ID from CopyDelayReport where report_date is null LIMIT 1");
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    NameValueCollection collection = reader.GetValues();
                    url = collection.Get("url");
                    content = collection.Get("content");
                    id = collection.Get("ID");
                    reader.Close();
                    return true;
                }
                else
                {
                    reader.Close();
                    return false;
                }
            }
            catch (Exception ex)
            {
                GC.Collect();
                Log.WriteErrorLog("\r\nFail to GetDelayReportData:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// For up to 200 serials without report_date, adds an sn entry followed by a date entry
        /// stamped with the current local time. On success postList therefore holds exactly twice
        /// as many items as SNs, so 3 serials give 6 entries. On an exception SNs is null, while
        /// postList may keep the entries added so far.
        /// </summary>
        public static bool GetEppormDataList(SQLiteConnection sqliteConn, out List<PostDateClass> postList, out List<string> SNs)
        {
            postList = new List<PostDateClass>();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                SNs = new List<string>();
                cmd.Connection = sqliteConn;
                cmd.CommandText = string.Format("select sn from keys where report_date is null LIMIT 200");
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    NameValueCollection collection = reader.GetValues();
                    string sn = collection.Get("sn");
                    SNs.Add(sn);
                    postList.Add(new PostDateClass("sn", sn, 0));
                    postList.Add(new PostDateClass("date", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), 0));
                }
                reader.Close();
                return true;
            }
            catch (Exception ex)
            {
                GC.Collect();
                SNs = null;
                Log.WriteErrorLog("\r\nFail to GetEppormData:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Takes at most 20 rows, also requires copy_date, and sends that stored copy_date as each
        /// date entry instead of the current time.
        /// </summary>
        public static bool GetEppormDataList2(SQLiteConnection sqliteConn, out List<PostDateClass> postList, out List<string> SNs)
        {
            postList = new List<PostDateClass>();
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                SNs = new List<string>();
                cmd.Connection = sqliteConn;
                cmd.CommandText = string.Format("select sn,copy_date from keys where report_date is null and copy_date is not null LIMIT 20");
                SQLiteDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    NameValueCollection collection = reader.GetValues();
                    string sn = collection.Get("sn");
                    string copydate = collection.Get("copy_date");
                    SNs.Add(sn);
                    postList.Add(new PostDateClass("sn", sn, 0));
                    postList.Add(new PostDateClass("date", copydate, 0));
                }
                reader.Close();
                return true;
            }
            catch (Exception ex)
            {
                GC.Collect();
                SNs = null;
                Log.WriteErrorLog("\r\nFail to GetEppormData:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Counts every keys row whatever its state. The value is fetched by count(*), the name
        /// SQLite gives the unaliased expression, and is returned as text.
        /// </summary>
        public static bool GetEppormDataCount(SQLiteConnection sqliteConn, out string count)
        {
            count = "";
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                cmd.CommandText = string.Format("select count(*) from keys");
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    NameValueCollection collection = reader.GetValues();
                    count = collection.Get("count(*)");
                    reader.Close();
                    return true;
                }
                else
                {
                    reader.Close();
                    return false;
                }
            }
            catch (Exception ex)
            {
                GC.Collect();
                Log.WriteErrorLog("\r\nFail to GetEppormDataCount:" + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Counts only rows already reported. Subtracting this from GetEppormDataCount gives the
        /// rows still pending, so 500 total with 480 reported leaves 20.
        /// </summary>
        public static bool GetEppormUploadedDataCount(SQLiteConnection sqliteConn, out string count)
        {
            count = "";
            try
            {
                SQLiteCommand cmd = new SQLiteCommand();
                cmd.Connection = sqliteConn;
                cmd.CommandText = string.Format("select count(*) from keys where report_date is not null");
                SQLiteDataReader reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    NameValueCollection collection = reader.GetValues();
                    count = collection.Get("count(*)");
                    reader.Close();
                    return true;
                }
                else
                {
                    reader.Close();
                    return false;
                }
            }
            catch (Exception ex)
            {
                GC.Collect();
                Log.WriteErrorLog("\r\nFail to GetEppormDataCount:" + ex.Message);
                return false;
            }
        }

        public static bool UpdateReportData(SQLiteConnection sqliteConn, string table, string column, string data)
        {
            SQLiteCommand cmd = new SQLiteCommand();
            cmd.Connection = sqliteConn;
            // table and column are spliced into the SQL text because identifiers cannot be bound
            // as parameters, while data is bound. For example, ("ErrorReport", "ID", "7") runs
            // update ErrorReport set report_date = ... where ID= @data. Returns true when at least
            // one row changed.
            cmd.CommandText = string.Format("update {0} set report_date = datetime(CURRENT_TIMESTAMP,'localtime') where {1}= @data", table, column);
            cmd.Parameters.AddWithValue("@data", data);
            int result = cmd.ExecuteNonQuery();
            cmd.Dispose();
            if (result > 0)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
