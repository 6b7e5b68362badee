/*
 * Moves sale data between the local MySQL database and a shop server over FTP, in both directions.
 * For upload, UploadDb calls MakeDBForUpload, which writes not-yet-uploaded sale rows plus the
 * card and receivedpay tables to XML and zips them into DB_<name>.RAR. It also stores the export
 * time in the ini file, and FtpClient_OnUploadCompleted later reads that time to stamp UpTime on
 * the sale tables. For download, DownloadFile fetches DB_<name>.rar and the completion handler
 * calls ExportDB, which unpacks it and runs the insert methods. saleday goes in first, so its map
 * of bill codes to new server IDs can relink payment and detail rows. The fields DownHappened,
 * DownFile, FileName, FtpClient and FtpDownLoad carry state between these calls and the FTP event
 * handlers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Checksum;
using ICSharpCode.SharpZipLib.Zip;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using MySql.Data.MySqlClient;
using System.Data;

namespace DBManger
{
    public partial class DbMangerForm : XtraForm
    {
        #region 插入（备份）数据到对应的mysql数据库
        /// <summary>
        /// 转义SQL字符串中的特殊字符
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            // A null input is returned unchanged, so callers concatenating the result get an empty
            // piece of text rather than an exception.
            if (value == null)
                return value;
            // Makes the value fit inside a single-quoted MySQL literal; for example a\b'c becomes
            // a\\b''c. It is used only for the upload time that is concatenated into the UPDATE
            // statements.
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// 为列名加上反引号
        /// </summary>
        private static string QuoteName(string name)
        {
            // Embedded backticks are doubled so the name stays one identifier; for example a`b
            // becomes `a``b`.
            return "`" + name.Replace("`", "``") + "`";
        }

        /// <summary>
        /// 添加插入参数，返回参数名
        /// </summary>
        private static string AddInsertParameter(MySqlCommand cmd, object value)
        {
            // The name comes from the current parameter count, so successive calls on one command
            // give @p0, @p1, @p2, and so on. Names stay unique as long as parameters are added
            // only through this method.
            string name = "@p" + cmd.Parameters.Count;
            // A MySqlDateTime would be sent as its culture's text, which the server may not read.
            if (value is MySql.Data.Types.MySqlDateTime && ((MySql.Data.Types.MySqlDateTime)value).IsValidDateTime)
                value = ((MySql.Data.Types.MySqlDateTime)value).GetDateTime();
            // Zero dates fail IsValidDateTime, so they are passed on still as MySqlDateTime
            // values.
            cmd.Parameters.AddWithValue(name, value);
            return name;
        }

        /// <summary>
        /// 执行插入命令
        /// </summary>
        private static void ExecuteInsert(string conn, MySqlCommand cmd)
        {
            // Each insert opens and disposes its own connection, and the command is bound to it
            // only here.
            using (MySqlConnection connection = new MySqlConnection(conn))
            {
                connection.Open();
                cmd.Connection = connection;
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 插入单据入账表
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public int InsertBatchForReceivedpay(DataTable dt)
        {

            // Connection settings come from the Mysql section of the ini file, with defaults of
            // user root, an empty password and the local host.
            string user = iniHelper.ReadString("Mysql", "User", "root");
            string pass = iniHelper.ReadString("Mysql", "Pwd", "");
            string host = iniHelper.ReadString("Mysql", "Host", "127.0.0.1");
            // Allow Zero Datetime lets rows holding zero dates be read back as MySqlDateTime
            // values instead of failing the read.
            string conn = string.Format("server={0};uid={1};password={2};connection timeout=80000;database={3};charset=utf8;Allow Zero Datetime=true", host, user, pass, "kirin_res");

            // The whole target table is loaded once for the duplicate check. It is not refreshed
            // after inserts, so the check sees only rows that existed before this call.
            DataTable dtTemp = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from receivedpay").Tables[0];
            int t = 0;
            string sColNames = "";
            // Starting at 1 skips column 0 of the incoming table, so that column's value is never
            // sent.
            for (int i = 1; i < dt.Columns.Count; i++)
            {
                string d = dt.Columns[i].ColumnName;
                sColNames = sColNames + QuoteName(d) + ",";
            }
            if (sColNames != "")
                sColNames = sColNames.Substring(0, sColNames.LastIndexOf(","));

            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string SaleDay_BilleCode = "";
                        StringBuilder sqlInsert = new StringBuilder("");
                        MySqlCommand cmdInsert = new MySqlCommand();
                        // Column names are quoted, while the values that follow are parameter
                        // names, not data.
                        sqlInsert.Append("INSERT into `receivedpay` (" + sColNames + ") VALUES(");
                        string sValues = "";
                        for (int i = 1; i < dt.Columns.Count; i++)
                        {
                            string colName = dt.Columns[i].ColumnName;
                            // The bill code is captured during the same scan so the duplicate
                            // check below can use it.
                            if (colName.ToLower() == "receivedpay_code")
                            {
                                SaleDay_BilleCode = dr["receivedpay_code"].ToString();
                            }
                            object cell = dr[colName];
                            string type = dt.Columns[i].DataType.ToString();
                            // Strings are always sent as text, so an empty string stays empty rather
                            // than becoming NULL. Dates go as values, and a missing one as NULL;
                            // zero dates are read back thanks to Allow Zero Datetime in the
                            // connection string.
                            if (type == "System.String")
                            {
                                // String cells always go as text, so a DBNull string cell is sent
                                // as an empty string rather than NULL.
                                sValues = sValues + AddInsertParameter(cmdInsert, cell.ToString()) + ",";
                            }
                            else
                            {
                                // For non-string columns, DBNull prints as empty and is sent as
                                // NULL; for example an empty decimal cell becomes DBNull.Value.
                                object value = cell.ToString() == "" ? (object)DBNull.Value : cell;
                                sValues = sValues + AddInsertParameter(cmdInsert, value) + ",";
                            }
                        }
                        // With no columns after the first, LastIndexOf returns -1 and Substring
                        // throws. The row-level catch swallows that error and skips the row.
                        sValues = sValues.Substring(0, sValues.LastIndexOf(","));
                        sqlInsert.Append(sValues + ")");
                        cmdInsert.CommandText = sqlInsert.ToString();

                        try
                        {
                            // The filter quotes the code and doubles its apostrophes for the
                            // DataTable expression syntax. The row is inserted only when no loaded
                            // row already carries that code.
                            if (dtTemp.Select("receivedpay_code='" + SaleDay_BilleCode.Replace("'", "''") + "'").Length <= 0)
                            {
                                ExecuteInsert(conn, cmdInsert);
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    { }
                }

            }
            catch
            {
                t = 0;
            }
            finally
            {

            }

            return t;
        }

        /// <summary>
        /// 插入主单据
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public DataTable InsertBatchForSaleDay(DataTable dt)
        {
            // Collects one row per saleday row actually inserted, pairing its bill code with the
            // server-assigned ID. Rows skipped as duplicates or failed inserts never appear here,
            // so their payments and details are not imported later.
            DataTable dtID = new DataTable();
            dtID.TableName = "tempSaleDay";
            dtID.Columns.Add("SaleDay_ID", typeof(int));
            dtID.Columns.Add("SaleDay_BilleCode", typeof(string));
            string user = iniHelper.ReadString("Mysql", "User", "root");
            string pass = iniHelper.ReadString("Mysql", "Pwd", "");
            string host = iniHelper.ReadString("Mysql", "Host", "127.0.0.1");
            string conn = string.Format("server={0};uid={1};password={2};connection timeout=80000;database={3};charset=utf8;Allow Zero Datetime=true", host, user, pass, "kirin_res");
            // Loaded once before the loop, so bill codes repeated within the incoming table are
            // not detected by this check.
            DataTable dtTemp = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from saleday").Tables[0];
            string sColNames = "";
            // Unlike the payment and detail methods, the column list here comes from the incoming
            // table, not from the server table.
            for (int i = 1; i < dt.Columns.Count; i++)
            {
                string d = dt.Columns[i].ColumnName;
                sColNames = sColNames + QuoteName(d) + ",";
            }
            if (sColNames != "")
                sColNames = sColNames.Substring(0, sColNames.LastIndexOf(","));

            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        string SaleDay_BilleCode = "";
                        string ID = "";
                        StringBuilder sqlInsert = new StringBuilder("");
                        MySqlCommand cmdInsert = new MySqlCommand();
                        sqlInsert.Append("INSERT into `saleday` (" + sColNames + ") VALUES(");
                        string sValues = "";
                        ID = dr["saleday_id"].ToString();
                        for (int i = 1; i < dt.Columns.Count; i++)
                        {
                            string colName = dt.Columns[i].ColumnName;
                            if (colName.ToLower() == "saleday_billecode")
                            {
                                // Read under the mixed-case name. DataRow column lookup ignores
                                // case when the name is unique, so this matches the lower-case
                                // test above.
                                SaleDay_BilleCode = dr["SaleDay_BilleCode"].ToString();
                            }
                            object cell = dr[colName];
                            string type = dt.Columns[i].DataType.ToString();
                            if (type == "System.String")
                            {
                                sValues = sValues + AddInsertParameter(cmdInsert, cell.ToString()) + ",";
                            }
                            else
                            {
                                object value = cell.ToString() == "" ? (object)DBNull.Value : cell;
                                sValues = sValues + AddInsertParameter(cmdInsert, value) + ",";
                            }
                        }
                        sValues = sValues.Substring(0, sValues.LastIndexOf(","));
                        sqlInsert.Append(sValues + ")");
                        cmdInsert.CommandText = sqlInsert.ToString();
                        try
                        {
                            // Only bill codes absent from the server table are inserted and
                            // recorded.
                            if (dtTemp.Select("SaleDay_BilleCode='" + SaleDay_BilleCode.Replace("'", "''") + "'").Length <= 0)
                            {
                                // The map row is built before the insert but added only after
                                // ExecuteInsert succeeds. A failed insert therefore leaves no
                                // entry behind.
                                DataRow drID = dtID.NewRow();
                                drID["SaleDay_BilleCode"] = SaleDay_BilleCode;
                                ExecuteInsert(conn, cmdInsert);
                                // The new ID is the one the server gave this insert.
                                drID["SaleDay_ID"] = cmdInsert.LastInsertedId;
                                dtID.Rows.Add(drID);
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    { }
                }

            }
            catch
            {

            }
            finally
            {

            }
            return dtID;
        }

        /// <summary>
        /// 插入付款方式
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public int InsertBatchForSaleDayPayMent(DataTable dt,DataTable dtSaleday)
        {
            string user = iniHelper.ReadString("Mysql", "User", "root");
            string pass = iniHelper.ReadString("Mysql", "Pwd", "");
            string host = iniHelper.ReadString("Mysql", "Host", "127.0.0.1");
            string conn = string.Format("server={0};uid={1};password={2};connection timeout=80000;database={3};charset=utf8;Allow Zero Datetime=true", host, user, pass, "kirin_res");
            // The 1<>1 condition returns no rows but still returns the server table's columns,
            // which then define the insert's column list.
            DataTable dtTemp = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from SaleDayPayMent where 1<>1").Tables[0];
            int t = 0;
            string sColNames = "";
            for (int i = 1; i < dtTemp.Columns.Count; i++)
            {
                string d = dtTemp.Columns[i].ColumnName;
                // These names are not quoted, unlike the saleday and receivedpay inserts.
                sColNames = sColNames + d + ",";
            }
            if (sColNames != "")
                sColNames = sColNames.Substring(0, sColNames.LastIndexOf(","));

            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        // This value is kept when the bill code is not in dtSaleday. The final
                        // check then needs a map row with that same code, which the lookup just
                        // failed to find, so such a row is not inserted.
                        string SaleDay_ID = "-8568";
                        string SaleDay_BilleCode = "";
                        SaleDay_BilleCode = dr["saleday_billecode"].ToString();
                        StringBuilder sqlInsert = new StringBuilder("");
                        MySqlCommand cmdInsert = new MySqlCommand();
                        sqlInsert.Append("INSERT into `SaleDayPayMent` (" + sColNames + ") VALUES(");
                        string sValues = "";
                        if (dtSaleday.Select(" SaleDay_BilleCode='" + SaleDay_BilleCode.Replace("'", "''") + "'").Length > 0)
                        {
                            // The same filter runs twice; the first matching map row supplies the
                            // new parent ID.
                            SaleDay_ID = dtSaleday.Select(" SaleDay_BilleCode='" + SaleDay_BilleCode.Replace("'", "''") + "'")[0]["SaleDay_ID"].ToString();
                        }
                        for (int i = 1; i < dt.Columns.Count; i++)
                        {
                            string colName = dt.Columns[i].ColumnName;
                            // This is a substring search on the comma-joined name list, so an
                            // incoming column is kept whenever its name occurs anywhere in that
                            // text.
                            if (sColNames.IndexOf(colName) >= 0)
                            {
                                // The exact, case-sensitive foreign key name is replaced by the
                                // parent's new server ID. The ID is written as a literal in the
                                // SQL rather than as a parameter.
                                if (colName == "SaleDayPayMent_SaleDayID")
                                {
                                    sValues = sValues + SaleDay_ID + ",";
                                    continue;
                                }
                                object cell = dr[colName];
                                string type = dt.Columns[i].DataType.ToString();
                                if (type == "System.String")
                                {

                                    sValues = sValues + AddInsertParameter(cmdInsert, cell.ToString()) + ",";
                                }
                                else
                                {
                                    object value = cell.ToString() == "" ? (object)DBNull.Value : cell;
                                    sValues = sValues + AddInsertParameter(cmdInsert, value) + ",";
                                }
                            }

                        }
                        sValues = sValues.Substring(0, sValues.LastIndexOf(","));
                        sqlInsert.Append(sValues + ")");
                        cmdInsert.CommandText = sqlInsert.ToString();
                        try
                        {

                            // Inserts only rows whose parent sale was inserted in this same
                            // import, matched on both the ID and the bill code.
                            if (dtSaleday.Select("SaleDay_ID=" + SaleDay_ID + " and SaleDay_BilleCode='" + SaleDay_BilleCode.Replace("'", "''") + "'").Length > 0)
                            {
                                ExecuteInsert(conn, cmdInsert);
                            }
                        }
                        catch
                        {
                        }
                    }
                    catch
                    { }
                }

            }
            catch
            {
                t = 0;
            }
            finally
            {

            }

            return t;
        }

        /// <summary>
        /// 插入销售明细
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        public int InsertBatchForSaleDayDetaille(DataTable dt, DataTable dtSaleday)
        {
            string user = iniHelper.ReadString("Mysql", "User", "root");
            string pass = iniHelper.ReadString("Mysql", "Pwd", "");
            string host = iniHelper.ReadString("Mysql", "Host", "127.0.0.1");
            string conn = string.Format("server={0};uid={1};password={2};connection timeout=80000;database={3};charset=utf8;Allow Zero Datetime=true", host, user, pass, "kirin_res");
            // Same schema-only query as for payments: the column list follows the server's
            // SaleDayDetaille table.
            DataTable dtTemp = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from SaleDayDetaille where 1<>1").Tables[0];
            int t = 0;
            string sColNames = "";
            for (int i = 1; i < dtTemp.Columns.Count; i++)
            {
                string d = dtTemp.Columns[i].ColumnName;
                sColNames = sColNames + d + ",";
            }
            if (sColNames != "")
                sColNames = sColNames.Substring(0, sColNames.LastIndexOf(","));

            try
            {
                foreach (DataRow dr in dt.Rows)
                {
                    try
                    {
                        // The same placeholder logic as for payments applies: an unmatched bill
                        // code leaves this value and the row is not inserted.
                        string SaleDay_ID = "-8568";
                        string SaleDay_BilleCode = "";
                        SaleDay_BilleCode = dr["saleday_billecode"].ToString();
                        StringBuilder sqlInsert = new StringBuilder("");
                        MySqlCommand cmdInsert = new MySqlCommand();
                        sqlInsert.Append("INSERT into `SaleDayDetaille` (" + sColNames + ") VALUES(");
                        string sValues = "";
                        if (dtSaleday.Select(" SaleDay_BilleCode='" + SaleDay_BilleCode.Replace("'", "''") + "'").Length > 0)
                        {
                            SaleDay_ID = dtSaleday.Select(" SaleDay_BilleCode='" + SaleDay_BilleCode.Replace("'", "''") + "'")[0]["SaleDay_ID"].ToString();
                        }
                        for (int i = 1; i < dt.Columns.Count; i++)
                        {
                            string colName = dt.Columns[i].ColumnName;
                            // Same substring test on the joined server column names as in the
                            // payment import.
                            if (sColNames.IndexOf(colName) >= 0)
                            {
                                // The foreign key to the sale is replaced by the new server ID,
                                // written as a literal.
                                if (colName == "SaleDayDetaille_SaleDayID")
                                {
                                    sValues = sValues + SaleDay_ID + ",";
                                    continue;
                                }
                                object cell = dr[colName];
                                string type = dt.Columns[i].DataType.ToString();
                                if (type == "System.String")
                                {
                                    sValues = sValues + AddInsertParameter(cmdInsert, cell.ToString()) + ",";
                                }
                                else
                                {
                                    object value = cell.ToString() == "" ? (object)DBNull.Value : cell;
                                    sValues = sValues + AddInsertParameter(cmdInsert, value) + ",";
                                }
                            }
                        }
                        sValues = sValues.Substring(0, sValues.LastIndexOf(","));
                        sqlInsert.Append(sValues + ")");
                        cmdInsert.CommandText = sqlInsert.ToString();
                        try
                        {

                            // Detail rows go in only for sales inserted during this import.
                            if (dtSaleday.Select("SaleDay_ID=" + SaleDay_ID + " and SaleDay_BilleCode='" + SaleDay_BilleCode.Replace("'", "''") + "'").Length > 0)
                            {
                                ExecuteInsert(conn, cmdInsert);
                            }
                        }
                        catch
                        {

                        }
                    }
                    catch
                    { }
                }

            }
            catch
            {
                t = 0;
            }
            finally
            {

            }

            return t;
        }
        #endregion

        #region Mysql数据导出
        /// <summary>
        /// 主要用于导出MySqld的数据为指定的文件，然后压缩为ZIP格式的文件
        /// </summary>
        /// <returns></returns>
        public string MakeDBForUpload(string username)
        {
            //导出文件
            string user = iniHelper.ReadString("Mysql", "User", "root");
            string pass = iniHelper.ReadString("Mysql", "Pwd", "");
            string host = iniHelper.ReadString("Mysql", "Host", "127.0.0.1");
            string conn = string.Format("server={0};uid={1};password={2};connection timeout=80000;database={3};charset=utf8;Allow Zero Datetime=true", host, user, pass, "kirin_res");
            // Only sale rows never stamped with an upload time and without a shop code are
            // exported. The card and receivedpay tables are exported whole.
            DataTable dtSaleDay = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from saleday where SaleDay_UpTime is null and  (saleDay_shopcode is null or saleDay_shopcode='')").Tables[0];
            DataTable dtSaleDayDetaille = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from saledaydetaille where SaleDayDetaille_UpTime is null and (SaleDayDetaille_ShopCode is null or SaleDayDetaille_ShopCode='')").Tables[0];
            DataTable dtsaledaypayment = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from saledaypayment where SaleDayPayMent_UpTime is null and (SaleDayPayMent_ShopCode is null or SaleDayPayMent_ShopCode='')").Tables[0];
            DataTable dtcardclient = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from cardclient").Tables[0];
            DataTable dtcardmoney = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from cardmoney").Tables[0];
            DataTable dtReceivedpay = MySQLHelper.ExecuteDataset(conn, System.Data.CommandType.Text, "select * from receivedpay").Tables[0];
            Random rm = new Random();
            //导出路径
            string path = System.Environment.CurrentDirectory + "\\upload";
            // The folder name is DB followed by a random number from 0 to 998999, under the upload
            // folder in the current directory.
            string dir = System.Environment.CurrentDirectory + "\\upload\\DB" + rm.Next(0, 999999).ToString();
            // Files are written only when the folder is new. If it already exists, its existing
            // contents are zipped as they are.
            if (!Directory.Exists(dir)) //如果不存在就创建文件夹
            {
                Directory.CreateDirectory(dir);
                // WriteSchema keeps column types in the file, so ReadXml on the receiving side
                // rebuilds typed columns that the insert methods test by DataType.
                dtSaleDay.WriteXml(dir + "\\saleday.xml", XmlWriteMode.WriteSchema);
                dtSaleDayDetaille.WriteXml(dir + "\\saledaydetaille.xml", XmlWriteMode.WriteSchema);
                dtsaledaypayment.WriteXml(dir + "\\saledaypayment.xml", XmlWriteMode.WriteSchema);
                dtcardclient.WriteXml(dir + "\\cardclient.xml", XmlWriteMode.WriteSchema);
                dtcardmoney.WriteXml(dir + "\\cardmoney.xml", XmlWriteMode.WriteSchema);
                dtReceivedpay.WriteXml(dir + "\\receivedpay.xml", XmlWriteMode.WriteSchema);
            }
            // The archive is named DB_<username>.RAR but is written in zip format. UploadDb
            // rebuilds this same path to find it.
            string[] strFile = new string[] { dir, path + "\\DB_" + username + ".RAR" }; 
            ZipFile(strFile[0], strFile[1]);
            // The export time is saved after zipping; FtpClient_OnUploadCompleted reads it to
            // decide which rows count as uploaded.
            iniHelper.WriteString("DBUPLOAD", "UPTIME", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // Returns the temporary folder, not the archive, so the caller can delete the folder
            // afterwards.
            return strFile[0];
        }
        private void zip(string strFile, ZipOutputStream s, string staticFile)
        {


            // A trailing separator keeps entry paths, built below, from starting with a separator.
            if (strFile[strFile.Length - 1] != Path.DirectorySeparatorChar)
                strFile += Path.DirectorySeparatorChar;
            Crc32 crc = new Crc32();
            // Returns both files and subfolders; subfolders are handled by recursion with the same
            // root.
            string[] filenames = Directory.GetFileSystemEntries(strFile);
            foreach (string file in filenames)
            {
                if (Directory.Exists(file))                   //如果当前是文件夹，递归
                {
                    zip(file, s, staticFile);
                }

                else                                          //如果是文件，开始压缩
                {
                    // Each file is read into memory in one buffer because the CRC and size must be
                    // set on the entry before its data is written.
                    FileStream fs = File.OpenRead(file);
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    // The entry name is the path after the root folder, which ends with a
                    // separator, so files sit at the top of the archive and subfolders keep their
                    // relative paths.
                    string tempfile = file.Substring(staticFile.Length);

                    // The root path passed through the recursion stays the same, so every entry
                    // name is relative to the folder given to ZipFile.
                    ZipEntry entry = new ZipEntry(tempfile);

                    entry.DateTime = DateTime.Now;
                    entry.Size = fs.Length;
                    fs.Close();
                    // The checksum object is shared across files, so it is reset before each one.
                    crc.Reset();
                    crc.Update(buffer);
                    entry.Crc = crc.Value;
                    s.PutNextEntry(entry);
                    s.Write(buffer, 0, buffer.Length);
                }
            }
        }

        public void ZipFile(string strFile, string strZip)
        {
            // Ensures the root length used for entry names includes the separator.
            if (strFile[strFile.Length - 1] != Path.DirectorySeparatorChar) strFile += Path.DirectorySeparatorChar;
            ZipOutputStream s = new ZipOutputStream(File.Create(strZip));
            try
            {
                // Compression level 6 on SharpZipLib's scale of 0 to 9.
                s.SetLevel(6);
                // The root is passed as both the folder to walk and the prefix to strip from entry
                // names.
                zip(strFile, s, strFile);  
            }
            catch
            {
            }
            finally
            {
                // Runs even after a swallowed error, so the central directory is written and the
                // archive file is closed.
                s.Finish();
                s.Close();
            }
        }
        #endregion

        #region FTP文件数据下载
        private void FtpClient_OnDownloadCompleted(object sender, DownloadCompletedArgs e)
        {
            // On success the downloaded archive is imported at once through ExportDB.
            if (e.DownloadCompleted)
            {
                StatusMessageText2.Text = "下载成功!";
                StatusText2.Text = "下载成功!";
                progressBar2.Value = progressBar2.Maximum;
                ExportDB();
            }
            else
            {
                StatusText2.Text = "错误： " + e.DownloadStatus;
                StatusMessageText2.Text = "下载失败";
            }

            // reset the variable
            DownHappened = false;
        }

        void FtpClient_OnDownloadProgressChanged(object sender, DownloadProgressChangedArgs e)
        {
            // The byte counts are converted to int, so totals beyond int range raise an
            // OverflowException here.
            progressBar2.Maximum = Convert.ToInt32(e.TotleBytes);
            progressBar2.Value = Convert.ToInt32(e.BytesDownloaded);
            StatusMessageText2.Text = "正在下载";
            StatusText2.Text = "下载 " + GetFileSize(e.BytesDownloaded) + " 总共 " + GetFileSize(e.TotleBytes);
        }
        private string GetFileSize(Double byteCount)
        {
            string size = "0 Bytes";
            // The thresholds are 2^30, 2^20 and 2^10 bytes. For example, 1536 gives 1.5 KB and
            // 2048 gives 2 KB, because the ##.## format drops trailing zeros.
            if (byteCount >= 1073741824.0)
                size = String.Format("{0:##.##}", byteCount / 1073741824.0) + " GB";
            else if (byteCount >= 1048576.0)
                size = String.Format("{0:##.##}", byteCount / 1048576.0) + " MB";
            else if (byteCount >= 1024.0)
                size = String.Format("{0:##.##}", byteCount / 1024.0) + " KB";
            else if (byteCount > 0 && byteCount < 1024.0)
                size = byteCount.ToString() + " Bytes";

            return size;
        }
        private void FtpClient_OnNewMessageReceived(Object myObject, NewMessageEventArgs e)
        {

            // Each FTP message becomes a list row of time and date, status type, message, code and
            // an empty column, and the list scrolls to it.
            Message = new ListViewItem();
            Message.Text = DateTime.Now.ToLongTimeString() + " " + DateTime.Now.ToLongDateString();
            Message.SubItems.Add(e.StatusType);
            Message.SubItems.Add(e.StatusMessage);
            Message.SubItems.Add(e.StatusCode);
            Message.SubItems.Add("");
            lstMessages.Items.Add(Message);
            lstMessages.EnsureVisible(lstMessages.Items.Count - 1);
        }
        #region FTP上传进度处理

        public void FtpClient_OnUploadProgressChanged(object sender, UploadProgressChangedArgs e)
        {
            // update progressbars   
            progressBar1.Maximum = Convert.ToInt32(e.TotleBytes);
            progressBar1.Value = Convert.ToInt32(e.BytesUploaded);

            // show percentage   
            long Percentage = e.BytesUploaded * 100 / e.TotleBytes;
            StatusMessageText.Text = Percentage.ToString() + " % 上传中";
            StatusText.Text = "已上传 " + GetFileSize(e.BytesUploaded) + " out of " + GetFileSize(e.TotleBytes) + " (" + Percentage + "%)";

        }
        public void FtpClient_OnUploadCompleted(object sender, UploadCompletedArgs e)
        {

            // check if upload was completed   
            if (e.UploadCompleted)
            {
                StatusMessageText.Text = "上传成功!";
                StatusText.Text = "上传成功!";

                progressBar1.Value = progressBar1.Maximum;
                string user = iniHelper.ReadString("Mysql", "User", "root");
                string pass = iniHelper.ReadString("Mysql", "Pwd", "");
                string host = iniHelper.ReadString("Mysql", "Host", "127.0.0.1");
                string conn = string.Format("server={0};uid={1};password={2};connection timeout=80000;database={3};charset=utf8;Allow Zero Datetime=true", host, user, pass, "kirin_res");
                // Reads the export time saved by MakeDBForUpload, falling back to the current time
                // if none is stored.
                string sUPTime = iniHelper.ReadString("DBUPLOAD", "UPTIME", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                // Escaped because the time is concatenated straight into the three UPDATE
                // statements.
                string sUPTimeSql = EscapeSql(sUPTime);
                MySqlConnection myConnection = new MySqlConnection(conn);
                myConnection.Open();
                try
                {
                    // All three stamps share one transaction, so they commit together.
                    MySqlTransaction trans = myConnection.BeginTransaction();
                    // Rows are marked by sale time against the export time, not by which rows were
                    // exported.
                    MySQLHelper.ExecuteNonQuery(trans, System.Data.CommandType.Text, "update saleday set SaleDay_UpTime='" + sUPTimeSql + "' "
         + " where  SaleDay_SaleTime<='" + sUPTimeSql + "'");
                    // The multi-table update stamps detail rows through their parent sale's time,
                    // since the detail rows are matched by SaleDay_ID.
                    MySQLHelper.ExecuteNonQuery(trans, System.Data.CommandType.Text, "update saleday,saledaydetaille set SaleDayDetaille_UpTime='" + sUPTimeSql + "'"
                        + " where SaleDay_ID=SaleDayDetaille_SaleDayID and SaleDay_SaleTime<='" + sUPTimeSql + "'");
                    MySQLHelper.ExecuteNonQuery(trans, System.Data.CommandType.Text, "update saleday,saledaypayment  set SaleDayPayMent_UpTime='" + sUPTimeSql + "'"
                        + " where SaleDay_ID=SaleDayPayMent_SaleDayID and SaleDay_SaleTime<='" + sUPTimeSql + "'");
                    trans.Commit();
                }
                finally
                {
                    // Runs even when an UPDATE throws. In that case Commit is never reached and
                    // the exception continues to the caller.
                    myConnection.Close();
                }

            }
            else
            {
                StatusText.Text = "状态: " + e.UploadStatus;
                StatusMessageText.Text = "上传失败";

            }

        }
        #endregion

        private void SetFtpClientForUpload()
        {
            // A new client is created on each call with anonymous login, so handlers attached
            // below belong to this instance only.
            FtpClient = new FTPclient(ShopServerText.Text, "anonymous", "");
            FtpClient.OnUploadProgressChanged += FtpClient_OnUploadProgressChanged;
            FtpClient.OnUploadCompleted += FtpClient_OnUploadCompleted;
            FtpClient.OnNewMessageReceived += FtpClient_OnNewMessageReceived;
        }

        private void SetFtpClientFordownLoad()
        {
            // Separate from the upload client, so a download and an upload each have their own
            // instance and events.
            FtpDownLoad = new FTPclient(ShopServerText.Text, "anonymous", "");
            FtpDownLoad.OnDownloadProgressChanged += FtpClient_OnDownloadProgressChanged;
            FtpDownLoad.OnDownloadCompleted += FtpClient_OnDownloadCompleted;
            FtpDownLoad.OnNewMessageReceived += FtpClient_OnNewMessageReceived;
        }

        /// <summary>
        /// 解压下载的数据包并导入：先导入主单据，其新ID对照表再交给付款方式与销售明细
        /// </summary>
        private void ExportDB()
        {
            // Extracts into a folder named after the archive without its extension, beside the
            // archive in the download folder.
            string dir = System.Environment.CurrentDirectory + "/download/" + Path.GetFileNameWithoutExtension(DownFile);
            // An empty file filter extracts every entry.
            new FastZip().ExtractZip(System.Environment.CurrentDirectory + "/download/" + DownFile, dir, "");
            // ReadXml throws if an expected file is missing, which stops the remaining imports.
            DataTable dtID = InsertBatchForSaleDay(ReadXmlTable(dir, "saleday"));
            InsertBatchForSaleDayPayMent(ReadXmlTable(dir, "saledaypayment"), dtID);
            InsertBatchForSaleDayDetaille(ReadXmlTable(dir, "saledaydetaille"), dtID);
            InsertBatchForReceivedpay(ReadXmlTable(dir, "receivedpay"));
        }

        private static DataTable ReadXmlTable(string dir, string name)
        {
            DataTable dt = new DataTable();
            // Relies on the schema written with WriteSchema to restore column names and types.
            dt.ReadXml(dir + "/" + name + ".xml");
            return dt;
        }

        public void DownloadFile(string username)
        {
            // Prevents overlapping downloads; the flag is cleared by the completion handler or
            // when an attempt reports failure.
            if (!DownHappened)
            {
                DownHappened = true;
                DownFile = "DB_"+ username + ".rar";
                SetFtpClientFordownLoad();
                //连接服务器
                if (!FtpDownLoad.Download(DownFile, System.Environment.CurrentDirectory + "/download/" + DownFile, true))
                {
                    if (!FtpDownLoad.Download(DownFile, System.Environment.CurrentDirectory + "/download/" + DownFile, true))
                    {
                        FtpDownLoad.Download(DownFile, System.Environment.CurrentDirectory + "/download/" + DownFile, true);
                        DownHappened = false;
                    }
                    DownHappened = false;
                }
            }
        }
        public void Test(string username)
        {
            // Sets the same download state as DownloadFile but shows the result directly instead
            // of retrying.
            DownHappened = true;
            DownFile = "DB_" + username + ".rar";
            SetFtpClientFordownLoad();
            //连接服务器
            if (FtpDownLoad.Download(DownFile, System.Environment.CurrentDirectory + "/download/" + DownFile, true))
                DevComponents.DotNetBar.MessageBoxEx.Show("测试成功，您可以正常使用。");
            else
                DevComponents.DotNetBar.MessageBoxEx.Show("测试失败，请重新配置连接参数。", "注意", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        #endregion

        //Db Upload
        public void UploadDb()
        {
            try
            { 
                //数据库导出
                string dbFileName= MakeDBForUpload(ShopNameText.Text);
                // Must match the archive path built in MakeDBForUpload.
                FileName = System.Environment.CurrentDirectory + "\\upload\\DB_" + ShopNameText.Text + ".RAR";
                SetFtpClientForUpload();
                string fileName = FileName.Substring(FileName.LastIndexOf("\\") + 1);//获得文件名
                // Up to three attempts are made; the remote name is the archive's file name under
                // the client's current directory.
                if (!FtpClient.Upload(FileName, FtpClient.CurrentDirectory + "//" + fileName))
                {
                    if (!FtpClient.Upload(FileName, FtpClient.CurrentDirectory + "//" + fileName))
                    {
                        if (!FtpClient.Upload(FileName, FtpClient.CurrentDirectory + "//" + fileName))
                        {

                        }
                        else
                        { }
                    }
                    else
                    { }
                    File.Delete(FileName);
                }
                // Deletes the export folder and its XML files recursively.
                Directory.Delete(dbFileName, true);
            }
            catch { }
        }

        private void DbMangerForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A non-empty name means an upload was started in this session, so it is cancelled;
            // any error is ignored.
            if (FileName != "")
            {
                try
                {
                    FtpClient.CancelUpload(FileName);
                }
                catch
                {
                }
            }
           // Likewise cancels a download if one was started; errors are ignored.
           if (DownFile != "")
            {
                try
                {
                    FtpDownLoad.CancelDownload();
                }
                catch
                {
                }
            }
        }

        private void ManuelUpLoadBtn_Click(object sender, EventArgs e)
        {
            // Upload, download and test all use the shop name text as the archive name suffix.
            UploadDb();
        }

        private void ManuelDownload_Click(object sender, EventArgs e)
        {
            DownloadFile(ShopNameText.Text);
        }

        private void TestConnaction_Click(object sender, EventArgs e)
        {
            Test(ShopNameText.Text);
        }

        public bool IPAddressCheck(String addressString)
        {
            try
            {
                string ad = addressString;
                // Accepts four dot-separated groups of digits only, after trimming.
                System.Text.RegularExpressions.Regex r =
                    new System.Text.RegularExpressions.Regex(
                    "^(\\d+)\\.(\\d+)\\.(\\d+)\\.(\\d+)$");

                ad = ad.Trim();
                System.Text.RegularExpressions.Match m = r.Match(ad);
                if (m.Success)
                {
                    char[] splitCh = { '.' };
                    string[] ip = ad.Split(splitCh);
                    int nVal = 0;
                    for (int i = 0; i < ip.Length; i++)
                    {
                        if (int.Parse(ip[i]) <= 255)
                            nVal++;
                        else
                            break;
                    }
                    if (nVal == 4)
                        return true;
                    else
                        return false;
                }
                else
                    return false;
            }
            catch
            {
                // A group too large for int makes int.Parse throw, and that case is reported as
                // false.
                return false;
            }
        }

       
    }
}
