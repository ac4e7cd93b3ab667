/*
 * Provides the data-access helpers for the application: database health and backup queries, DBCC
 * maintenance commands, configuration and schedule lookups, and registration records for
 * authorised devices. Each database method creates a new DataBase, opens a connection in a using
 * block, builds one T-SQL statement and runs it through ExecuteScalar, ExecuteDataset or
 * ExecuteNonQuery, so no connection or state is kept between calls. Values placed inside string
 * literals pass through EscapeSql, and database names used as identifiers pass through QuoteName.
 * The system-information methods resolve a host to IPv4 addresses, read hardware addresses over
 * ARP, and fall back to the motherboard serial when that fails. The parameterless sync-date
 * methods combine these: they work out the customer ID, system name and hardware address of the
 * current machine and use them to find its AuthDevice row.
 */
using System;
using System.Windows.Forms;
using System.Management;
using System.Data;
using System.Configuration;
using System.Net.NetworkInformation;
using System.Data.SqlClient;
using System.Net;
using System.Runtime.InteropServices;
using System.Net.Sockets;
namespace DataAccess
{
    /// <summary>
    /// Has no fields, so every call is independent. Scalar readers turn a null or DBNull result
    /// into a default string or number instead of returning null. Several readers catch and
    /// rethrow, while the update methods catch every exception and return false.
    /// </summary>
    public class DALHelper
    {
        #region External Methods

        /// <summary>
        /// Windows IP Helper call that resolves an IPv4 address, passed as an int in network byte
        /// order, to its hardware address. SrcIP 0 lets the system choose the interface. It fills
        /// pMacAddr, updates PhyAddrLen to the number of bytes written, and returns 0 on success.
        /// </summary>
        [DllImport("iphlpapi.dll", ExactSpelling = true)]
        private static extern int SendARP(int DestIP, int SrcIP, byte[] pMacAddr, ref uint PhyAddrLen);

        #endregion
     
        #region Methods

        /// <summary>
        /// Doubles each single quote so the value can sit inside a T-SQL string literal, for
        /// example it's becomes it''s. A null value stays null, and concatenation then adds nothing
        /// between the quotes.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Brackets a name for use as a T-SQL identifier and doubles any closing bracket inside it,
        /// so a]b becomes [a]]b].
        /// </summary>
        private static string QuoteName(string name)
        {
            return name == null ? null : "[" + name.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Runs the caller's text exactly as given. The empty DataSet created first is replaced by
        /// whatever ExecuteDataset returns.
        /// </summary>
        public DataSet excuteAnySqlCommandString(string cmdString)
        {
            DataSet ds = new DataSet();
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {                          
                 ds = db.ExecuteDataset(con,CommandType.Text, cmdString);   
            }
            return ds;
        }

        /// <summary>
        /// Executes caller-supplied text as a non-query. The affected-row count is not returned,
        /// and exceptions reach the caller.
        /// </summary>
        public void excuteAnyNonQuerySqlCommandString(string cmdNonQueryString)
        {
         
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {                          
                 db.ExecuteNonQuery(con, CommandType.Text, cmdNonQueryString);
                 
            }
        }

        /// <summary>
        /// Opens a connection only to learn the current database name, then disposes it before the
        /// overload opens its own connection.
        /// </summary>
        public string getLastBackUpDate()
        {
            DataBase db = new DataBase();
            IDbConnection con = db.GetConnection();
            string strDB = con.Database;
            con.Dispose();
            return getLastBackUpDate(strDB);
        }

        /// <summary>
        /// Reads msdb backup history for full backups (type D). Sorting by finish date descending
        /// with top 1 yields the latest one, and an empty string is returned when the database has
        /// no such history.
        /// </summary>
        public string getLastBackUpDate(string dbName)
        {
            string strQry = @"SELECT top 1 backup_finish_date  AS backup_finish_date  FROM  msdb.dbo.backupset WHERE type = 'D' ";
            object objBackUpDt;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {  
            strQry += " AND database_name = '" + EscapeSql(dbName) + "' order by backup_finish_date desc";
            objBackUpDt = db.ExecuteScalar(con, CommandType.Text, strQry);
            }
            return (objBackUpDt != null && objBackUpDt != DBNull.Value) ? objBackUpDt.ToString() : String.Empty;
        }

        /// <summary>
        /// Same pattern as getLastBackUpDate, but targets log backups of the connection's current
        /// database.
        /// </summary>
        public string getLastBackUpLogDate()
        {
            DataBase db = new DataBase();
            IDbConnection con = db.GetConnection();
            string strDB = con.Database;
            con.Dispose();
            return getLastBackUpLogDate(strDB);
        }

        /// <summary>
        /// Type L selects transaction-log backups. Otherwise the query and its empty-string default
        /// match the full-backup overload.
        /// </summary>
        public string getLastBackUpLogDate(string dbName)
        {
            string strQry = @"SELECT top 1 backup_finish_date  AS backup_finish_date  FROM  msdb.dbo.backupset WHERE type = 'L' ";
            object objBackUpDt;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {  
            strQry += " AND database_name = '" + EscapeSql(dbName) + "' order by backup_finish_date desc";
            objBackUpDt = db.ExecuteScalar(con, CommandType.Text, strQry);
            }
            return (objBackUpDt != null && objBackUpDt != DBNull.Value) ? objBackUpDt.ToString() : String.Empty;
        }

        /// <summary>
        /// Returns true on every call and does not query the server.
        /// </summary>
        public bool isDbEnable_Broker()
        {
            return true;
        }

        /// <summary>
        /// The photo database is found by name: the main database name plus _P, so Main becomes
        /// Main_P. Its status comes from the same query as the main database.
        /// </summary>
        public string getPhotoDataBaseStatus()
        {
            DataBase db = new DataBase();
            string strDBName = db.getDataBaseName();
            strDBName += "_P";
            return getDataBaseStatus(strDBName);

        }

        public string getDataBaseStatus()
        {
            DataBase db = new DataBase();
            string strDBName = db.getDataBaseName();
            return getDataBaseStatus(strDBName);
        }

        /// <summary>
        /// databasepropertyex with STATUS returns the state text for the named database, or NULL
        /// for a name the server does not recognise.
        /// </summary>
        public string getDataBaseStatus(string dbName)
        {
            object obj = null;
            try
            {
                DataBase db = new DataBase();
                string strQry = "SELECT databasepropertyex('" + EscapeSql(dbName) + "', 'STATUS')";
                using (IDbConnection con = db.GetConnection())
                {
                    obj = db.ExecuteScalar(con, CommandType.Text, strQry);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            // A NULL result is reported as ONLINE, so an unknown name yields the same text as a
            // healthy database.
            return (obj != null && obj != DBNull.Value) ? obj.ToString() : "ONLINE";
        }

        /// <summary>
        /// Returns the total log-file size in megabytes as text, or None.. when no log file
        /// matches.
        /// </summary>
        public string getDataBaseLogSize(string dbName)
        {
            object obj = null;
            try
            {
                DataBase db = new DataBase();
                // size in sys.master_files counts 8 KB pages and is converted per file with
                // integer division before summing. For example, 1280 pages become 10240 KB and
                // then 10 MB, while a 100-page file becomes 800/1024, which is 0.
                string strQry = "SELECT SUM((size*8)/1024) as LogSize FROM sys.master_files WHERE DB_NAME(database_id) = '" + EscapeSql(dbName) + "' AND type_desc = 'log'";
                using (IDbConnection con = db.GetConnection())
                {
                    obj = db.ExecuteScalar(con, CommandType.Text, strQry);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return (obj != null && obj != DBNull.Value) ? obj.ToString() : "None..";
        }

        /// <summary>
        /// Same megabyte arithmetic as the log size, limited to type 0 (data files). The initial
        /// "0.00" is always replaced by the query result or by an exception.
        /// </summary>
        public double getDataBaseSize(string dbName)
        {
            object obj = "0.00";
            try
            {
                DataBase db = new DataBase();
                string strQry = "SELECT SUM((size*8)/1024) as DBSize FROM sys.master_files WHERE DB_NAME(database_id) = '" + EscapeSql(dbName) + "' AND type = 0";
                using (IDbConnection con = db.GetConnection())
                {
                    obj = db.ExecuteScalar(con, CommandType.Text, strQry);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            // SUM over integers returns an integer, so double.Parse receives a whole number. No
            // matching files gives NULL, which returns 0.
            return (obj != null && obj != DBNull.Value) ? double.Parse(obj.ToString()) : 0;

        }

        /// <summary>
        /// Returns only the first five characters of the product version string, so longer version
        /// parts are cut off.
        /// </summary>
        public string getSQLServerVersion()
        {
            object obj = null;
            try
            {
                DataBase db = new DataBase();
                string strQry = "select left(cast(serverproperty('productversion') as varchar), 5)";
                using (IDbConnection con = db.GetConnection())
                {
                    obj = db.ExecuteScalar(con, CommandType.Text, strQry);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return (obj != null && obj != DBNull.Value) ? obj.ToString() : string.Empty;
        }

        public string getSQLServerEdition()
        {
            object obj = null;
            try
            {
                DataBase db = new DataBase();
                string strQry = "select serverproperty('edition')";
                using (IDbConnection con = db.GetConnection())
                {
                    obj = db.ExecuteScalar(con, CommandType.Text, strQry);
                }
            }
            catch (Exception ex)
            {

                throw ex;
            }
            return (obj != null && obj != DBNull.Value) ? obj.ToString() : string.Empty;
        }

        /// <summary>
        /// The database name appears here as a string literal, so it is escaped with EscapeSql
        /// instead of being bracketed. PHYSICAL_ONLY limits CHECKDB to physical consistency checks.
        /// </summary>
        public string getDBCC_CheckDB(string dbName)
        {
            string strQry = "DBCC CHECKDB ('" + EscapeSql(dbName) + "') with Physical_only";
            return getDBCCStatus(strQry);
        }

        /// <summary>
        /// The name follows USE as an identifier, so QuoteName brackets it. Both statements run in
        /// one batch, with the USE applying first.
        /// </summary>
        public string getDBCC_FREEPROCCACHE(string dbName)
        {
            string strQry = "USE " + QuoteName(dbName) + " DBCC FREEPROCCACHE";
            return getDBCCStatus(strQry);
        }

        /// <summary>
        /// Same batch shape as the FREEPROCCACHE helper, with DROPCLEANBUFFERS run after the USE.
        /// </summary>
        public string getDBCC_DROPCLEANBUFFERS(string dbName)
        {
            string strQry = "USE " + QuoteName(dbName) + " DBCC DROPCLEANBUFFERS";
            return getDBCCStatus(strQry);
        }

        /// <summary>
        /// Runs one DBCC batch and turns the outcome into text: a success message, a generic error
        /// text, or the message of any exception thrown. It never throws to the caller.
        /// </summary>
        private string getDBCCStatus(string dbccCmd)
        {
            object strErr = null;
            try
            {
                DataBase db = new DataBase();
                IDbConnection con = db.GetConnection();

                // The cast requires GetConnection to return a SqlConnection. Any other type raises
                // an exception here, and its message becomes the return value.
                using (SqlConnection sqlCon = (SqlConnection)con)
                {
                    SqlCommand cmd = new SqlCommand(dbccCmd, sqlCon);
                    SqlParameter returnValue = new SqlParameter();
                    returnValue.Direction = ParameterDirection.ReturnValue;
                    cmd.Parameters.Add(returnValue);
                    // ExecuteNonQuery returns -1 for statements that are not INSERT, UPDATE or
                    // DELETE, which covers DBCC. So -1 is taken as success, and any row count is
                    // treated as an error.
                    int returnCode = cmd.ExecuteNonQuery();
                    if (returnCode == -1)
                    {
                        return "Execution successfully completed";
                    }
                    else
                    {
                        strErr = "Execution error..!";
                    }
                }
            }
            catch (Exception exception)
            {
                // Server errors, such as a missing database or lacking permission, surface here,
                // and their text is returned instead of being thrown.
                strErr = exception.Message;
            }
            return (strErr == null) ? string.Empty : strErr.ToString();
        }

        /// <summary>
        /// Looks up one ScheduleMast row by its ID and returns its status as text, or an empty
        /// string if the row is missing.
        /// </summary>
        public string getScheduleStatus(string strApp)
        {
            object objStatus = null;
            try
            {
                DataBase db = new DataBase();
                string strQry = "SELECT status FROM ScheduleMast WHERE ScheduleMastId='" + EscapeSql(strApp) + "'";

                using (IDbConnection con = db.GetConnection())
                {
                    objStatus = db.ExecuteScalar(con, CommandType.Text, strQry);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (objStatus != null && objStatus != DBNull.Value) ? objStatus.ToString() : string.Empty;

        }

        /// <summary>
        /// Reads LastExDt from SMSMast, keyed by SMSMastId, and returns an empty string when there
        /// is no row or the value is NULL.
        /// </summary>
        public string getLastScheduleRunDt(string strApp)
        {
            object objLastExDt = null;
            try
            {
                DataBase db = new DataBase();
                string strQry = "SELECT LastExDt FROM SMSMast WHERE SMSMastId='" + EscapeSql(strApp) + "'";
                using (IDbConnection con = db.GetConnection())
                {
                    objLastExDt = db.ExecuteScalar(con, CommandType.Text, strQry);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return (objLastExDt != null && objLastExDt != DBNull.Value) ? objLastExDt.ToString() : string.Empty;
        }

        /// <summary>
        /// tableName goes into the FROM clause as given, so it must already be a valid table
        /// reference, bracketed if needed. An empty table gives NULL from CHECKSUM_AGG, which
        /// returns 0.
        /// </summary>
        public decimal getCheckSumOfTable(string tableName)
        {
            string strQry = "SELECT CHECKSUM_AGG(BINARY_CHECKSUM(*)) FROM " + tableName;
            object chkSumVal;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                chkSumVal = db.ExecuteScalar(con, CommandType.Text, strQry);
            }
            return chkSumVal == null || chkSumVal == DBNull.Value ? new decimal(0) : decimal.Parse(chkSumVal.ToString());

        }

        /// <summary>
        /// Lists every restore of the named database from msdb, newest first, with restore_type D
        /// labelled FULL and every other type labelled TRAN.
        /// </summary>
        public DataSet getDbRestoreStatus(string strDB)
        {
            DataSet dsBackup = new DataSet();
            try
            {
                DataBase db = new DataBase();
                string strQry = " select destination_database_name, Restore_date, case restore_type when 'D' then 'FULL' else 'TRAN' end as RestoreType, recovery from  msdb.dbo.restorehistory " +
                                " where destination_database_name = '" + EscapeSql(strDB) + "' order by restore_date desc ";

                using (IDbConnection con = db.GetConnection())
                {
                    dsBackup = db.ExecuteDataset(con, CommandType.Text, strQry);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return dsBackup;
        }

        /// <summary>
        /// filterCondtion is appended after a trailing "and", so it must be a complete T-SQL
        /// boolean expression. An empty string leaves the query ending in "and". Only rows with r=0
        /// and t=0 are considered.
        /// </summary>
        public string getLastSyncDate(string filterCondtion)
        {
            object objSyncDt;
            DataBase db = new DataBase();
            string strQry = @"select max(tdt) from syncmast where r=0  and t=0  and " + filterCondtion;
            using (IDbConnection con = db.GetConnection())
            {
                objSyncDt = db.ExecuteScalar(con, CommandType.Text, strQry);
            }
            return (objSyncDt != DBNull.Value && objSyncDt != null) ? objSyncDt.ToString() : string.Empty;
        }

        /// <summary>
        /// Runs the caller's complete scalar query and returns its first value as text, or an empty
        /// string.
        /// </summary>
        public static string getNextDisplayId(string strCmdString)
        {
            object objDisplayId;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                objDisplayId = db.ExecuteScalar(con, CommandType.Text, strCmdString);
            }
            return (objDisplayId != DBNull.Value && objDisplayId != null) ? objDisplayId.ToString() : string.Empty;
        }

        /// <summary>
        /// Same body as getNextDisplayId; the direction depends only on the SQL text the caller
        /// supplies.
        /// </summary>
        public static string getPrevDisplayId(string strCmdString)
        {
            object objDisplayId;
            DataBase db = new DataBase();
            using (IDbConnection con = db.GetConnection())
            {
                objDisplayId = db.ExecuteScalar(con, CommandType.Text, strCmdString);
            }
            return (objDisplayId != DBNull.Value && objDisplayId != null) ? objDisplayId.ToString() : string.Empty;
        }

        /// <summary>
        /// The UPDATE has no WHERE clause, so a comma and the given address are appended to
        /// AuthorisedPC in every COMPANY row. Any exception is swallowed and reported as false.
        /// </summary>
        public bool updateMACAddressListToCompany(string strMACAddress)
        {
            try
            {
                string strCmdTxt;
                DataBase db;

                strCmdTxt = "UPDATE COMPANY SET AuthorisedPC=AuthorisedPC +','+'" + EscapeSql(strMACAddress) + "'";
                db = new DataBase();
                using (IDbConnection con = db.GetConnection())
                {
                    db.ExecuteNonQuery(con, CommandType.Text, strCmdTxt);
                }

                return true;
            }
            catch
            {
                return false;
            }



        }

        /// <summary>
        /// Writes the same path into both charValue and AnyValue of the #CM763 ConfigMast row. It
        /// returns true even if that row does not exist, because the affected-row count is not
        /// checked.
        /// </summary>
        public static bool updateDataSendFilePath(string strfilePath)
        {

            try
            {
                string strCmdTxt;
                DataBase db;
                strCmdTxt = "UPDATE configmast SET charValue='" + EscapeSql(strfilePath) + "', AnyValue = '" + EscapeSql(strfilePath) + "' where configmastid = '#CM763'";
                db = new DataBase();
                using (IDbConnection con = db.GetConnection())
                {
                    db.ExecuteNonQuery(con, CommandType.Text, strCmdTxt);
                }
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// Reads back only charValue of the same #CM763 row that updateDataSendFilePath writes.
        /// </summary>
        public static string getDataSendFilePath()
        {
            string strCmdTxt = "Select charValue from ConfigMast where configmastid = '#CM763'";
            DataBase db = new DataBase();
            object objFilePath;
            using (IDbConnection con = db.GetConnection())
            {
                objFilePath = db.ExecuteScalar(con, CommandType.Text, strCmdTxt);
            }
            return (objFilePath != null && objFilePath != DBNull.Value) ? objFilePath.ToString() : String.Empty;
        }

        #region getting system information
        /// <summary>
        /// Returns one uppercase hex hardware address for the host, an empty string for a null or
        /// unreachable host, or the motherboard serial when ARP fails. Every IPv4 address is tried,
        /// and each result overwrites the previous one, so the last address decides the outcome.
        /// </summary>
        public static string GetMAC_AddressByHostName(string strHostName)
        {
            string MAC_Address = String.Empty;
            if (strHostName != null)
            {
                // Ping first so that DNS lookup and ARP are only attempted for a host that
                // replies. Ping failure itself throws from IsHostAccessible.
                if (!IsHostAccessible(strHostName))
                    return MAC_Address;

                IPHostEntry ipHostEntry = Dns.GetHostEntry(strHostName);
                if (ipHostEntry.AddressList.Length == 0)
                    throw new Exception("Host Entry null [MAC Addess]");

                // Sized for six bytes. macAddrLen is passed by ref and is not reset between loop
                // iterations.
                byte[] macAddr = new byte[6];
                uint macAddrLen = (uint)macAddr.Length;



                for (int i = 0; i < ipHostEntry.AddressList.Length; i++)
                {

                    if (ipHostEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        // GetAddressBytes is in network order, and BitConverter on a little-endian
                        // machine keeps that byte layout in the int, which is the form SendARP
                        // expects.
                        if (SendARP(BitConverter.ToInt32(ipHostEntry.AddressList[i].GetAddressBytes(), 0), 0, macAddr, ref macAddrLen) != 0)
                        {
                            // A failed ARP call substitutes the motherboard serial, but a later
                            // address that succeeds overwrites it.
                            MAC_Address = getMotherBoardID();
                            continue;
                        }

                        System.Text.StringBuilder macAdd = new System.Text.StringBuilder();


                        for (int j = 0; j < macAddr.Length; j++)
                        {
                            // Two hex digits per byte with no separators, so bytes 0A 1B 2C 3D 4E
                            // 5F become 0A1B2C3D4E5F after ToUpper.
                            macAdd.AppendFormat("{0:x2}", macAddr[j]);
                        }
                        MAC_Address = macAdd.ToString().ToUpper();
                    }
                }

            }

            return MAC_Address;



        }
        /// <summary>
        /// Like GetMAC_AddressByHostName, but it joins the result for every IPv4 address into one
        /// comma-separated string instead of keeping only the last. An empty address list shows a
        /// message box instead of throwing.
        /// </summary>
        public static string GetMAC_AddressListByHostName(string strHostName)
        {
            string MAC_Address = String.Empty;
            if (strHostName != null)
            {
                if (!IsHostAccessible(strHostName))
                    return MAC_Address;

                IPHostEntry ipHostEntry = Dns.GetHostEntry(strHostName);
                if (ipHostEntry.AddressList.Length == 0)
                    MessageBox.Show("Host Entry null [MAC Addess]", "SmartBank");

                byte[] macAddr = new byte[6];
                uint macAddrLen = (uint)macAddr.Length;

                for (int i = 0; i < ipHostEntry.AddressList.Length; i++)
                {
                    if (ipHostEntry.AddressList[i].AddressFamily == AddressFamily.InterNetwork)
                    {
                        // IPAddress.Address holds the IPv4 value in the same byte layout as the
                        // ToInt32 conversion in the single-address method.
                        if (SendARP((int)ipHostEntry.AddressList[i].Address, 0, macAddr, ref macAddrLen) != 0)
                        {
                            MAC_Address = MAC_Address + "," + getMotherBoardID();
                            continue;
                        }
                        System.Text.StringBuilder macAdd = new System.Text.StringBuilder();

                        for (int j = 0; j < macAddr.Length; j++)
                        {
                            macAdd.AppendFormat("{0:x2}", macAddr[j]);
                        }
                        MAC_Address = MAC_Address + "," + macAdd.ToString().ToUpper();
                    }
                }

            }
            // Each entry is added with a leading comma, so the first comma is removed:
            // ",AA..,BB.." becomes "AA..,BB..".
            if (MAC_Address.StartsWith(","))
                MAC_Address = MAC_Address.Substring(1);
            return MAC_Address;



        }
        /// <summary>
        /// Queries WMI Win32_BaseBoard and returns the last SerialNumber found. It returns NA when
        /// there are no rows or when any step throws, including a null SerialNumber.
        /// </summary>
        public static string getMotherBoardID()
        {
            string mbInfo = "NA";
            try
            {
                using (ManagementObjectSearcher mbs = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard"))
                using (ManagementObjectCollection mbscollection = mbs.Get())
                {
                    foreach (ManagementObject mo in mbscollection)
                    {
                        mbInfo = mo["SerialNumber"].ToString();
                    }
                }
                return mbInfo;
            }
            catch (Exception e)
            {
                return mbInfo;
            }

        }
        /// <summary>
        /// A single ping with a 1000 ms timeout. Any non-success status returns false, while an
        /// exception from Ping is replaced by one that names the host and points to the
        /// ServerAppPath config key.
        /// </summary>
        private static bool IsHostAccessible(string hostNameOrAddress)
        {
            try
            {
                using (Ping ping = new Ping())
                {
                    PingReply reply = ping.Send(hostNameOrAddress, 1000);
                    return reply.Status == IPStatus.Success;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Server Name : " + hostNameOrAddress + "\r\nPing request failed for getting MAC Address \r\n" +
                                    "Please check the ServerAppPath key value in config file");
            }
        }
        #endregion

        #region Authorized Settings
        /// <summary>
        /// MacId is matched with LIKE and surrounding wildcards, so a stored comma-separated list
        /// such as one built by GetMAC_AddressListByHostName matches when it contains serverMACID
        /// anywhere.
        /// </summary>
        public static DataSet GetAuthorisedSettings(string sysName, string serverMACID)
        {
            DataSet dsAuthSettings = new DataSet();
            try
            {
                DataBase db = new DataBase();
                string strQry = " select SysName, AppPath, IsAuthDevice from AuthDevice " +
                                " where SysName = '" + EscapeSql(sysName) + "' and MacId  like '%" + EscapeSql(serverMACID) + "%'";

                using (IDbConnection con = db.GetConnection())
                {
                    dsAuthSettings = db.ExecuteDataset(con, CommandType.Text, strQry);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return dsAuthSettings;
        }

        /// <summary>
        /// Returns all columns of the AuthDevice row with the given ID, as a DataSet that may hold
        /// no rows.
        /// </summary>
        public static DataSet GetAuthDeviceById(string authDeviceID)
        {
            DataSet dsAuthDeviceSetting = new DataSet();
            try
            {
                DataBase db = new DataBase();
                string strQry = " select * from AuthDevice where AuthDeviceId = '" + EscapeSql(authDeviceID) + "'";

                using (IDbConnection con = db.GetConnection())
                {
                    dsAuthDeviceSetting = db.ExecuteDataset(con, CommandType.Text, strQry);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return dsAuthDeviceSetting;
        }

        /// <summary>
        /// Lists only devices with R=0 and T=0 for the branch. Devices set to R=2 by
        /// UnRegisterAuthDevice therefore drop out of this list.
        /// </summary>
        public static DataSet GeAuthDeviceList(string branchId)
        {
            DataSet dsAuthDevicelist = new DataSet();
            try
            {
                DataBase db = new DataBase();
                string strQry = @" select * from AuthDevice " +
                                " where R=0 and T=0 and BranchId='" + EscapeSql(branchId) + "'";

                using (IDbConnection con = db.GetConnection())
                {
                    dsAuthDevicelist = db.ExecuteDataset(con, CommandType.Text, strQry);
                }
            }
            catch (Exception err)
            {
                throw err;
            }
            return dsAuthDevicelist;
        }

        /// <summary>
        /// Takes a comma-separated ID list and clears IsAuthDevice and sets R=2 on each matching
        /// row in one parameterised UPDATE. It returns false on any exception, including a null
        /// list.
        /// </summary>
        public static bool UnRegisterAuthDevice(string AuthDeviceIds)
        {
            try
            {
                string[] ids = AuthDeviceIds.Split(',');

                DataBase db = new DataBase();
                using (IDbConnection con = db.GetConnection())
                using (IDbCommand cmd = con.CreateCommand())
                {
                    System.Text.StringBuilder paramNames = new System.Text.StringBuilder();
                    for (int i = 0; i < ids.Length; i++)
                    {
                        string id = ids[i].Trim();
                        // Accepts IDs that are already quoted SQL literals: the outer quotes are
                        // stripped and doubled quotes restored, so 'A''1' becomes A'1 and matches
                        // the stored value.
                        if (id.Length >= 2 && id.StartsWith("'") && id.EndsWith("'"))
                        {
                            id = id.Substring(1, id.Length - 2).Replace("''", "'");
                        }
                        // Each ID gets its own parameter named @id0, @id1 and so on. For example,
                        // "'A1', B2" becomes IN (@id0,@id1) with values A1 and B2, while an empty
                        // string gives one parameter holding an empty ID.
                        IDbDataParameter param = cmd.CreateParameter();
                        param.ParameterName = "@id" + i;
                        param.Value = id;
                        cmd.Parameters.Add(param);
                        if (i > 0)
                            paramNames.Append(",");
                        paramNames.Append(param.ParameterName);
                    }

                    string strQry = "UPDATE AuthDevice SET IsAuthDevice=0, R=2 " +
                                    " where AuthDeviceId in (" + paramNames.ToString() + ")";
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = strQry;
                    cmd.ExecuteNonQuery();
                }

                return true;
            }
            catch (Exception err)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads MajorVerSyncDt for an explicit device ID and returns an empty string when the row
        /// or the value is missing.
        /// </summary>
        public static string getMajorVerSyncDt(string AuthDeviceId)
        {
            string strQry = "Select MajorVerSyncDt from AuthDevice where AuthDeviceId = '" + EscapeSql(AuthDeviceId) + "'";
            DataBase db = new DataBase();
            object objSyncDt;
            using (IDbConnection con = db.GetConnection())
            {
                objSyncDt = db.ExecuteScalar(con, CommandType.Text, strQry);
            }
            return (objSyncDt != null && objSyncDt != DBNull.Value) ? objSyncDt.ToString() : string.Empty;
        }

        /// <summary>
        /// Finds the current machine's AuthDevice row by customer ID, system name and hardware
        /// address. The same identification steps are repeated in updateMajorVerSyncDt,
        /// getMinorVerSyncDt and updateMinorVerSyncDt, so all four must change together.
        /// </summary>
        public static string getMajorVerSyncDt()
        {
            string strQry;
            string strSysName = string.Empty;

            string strAisCustId = string.Empty;

            string strCurrSysName = System.Environment.MachineName;
            string strAppPath = Application.ExecutablePath;
            SqlConnection dbConnection = new SqlConnection();
            // Throws if the DefaultDB connection string is absent from the config file, because
            // the indexer then returns null.
            dbConnection.ConnectionString = ConfigurationManager.ConnectionStrings["DefaultDB"].ConnectionString;
            // For a data source starting with cloud (any case), the customer ID is the third
            // segment after splitting on either slash, so cloud/x/C01 gives C01. With fewer than
            // three segments it stays empty.
            if (dbConnection.DataSource.ToLower().StartsWith("cloud"))
            {
                string[] DBServer = dbConnection.DataSource.Split('\\', '/');
                if (DBServer.Length >= 3)
                {
                    strAisCustId = DBServer[2];
                }
            }
            else if (dbConnection.DataSource.ToLower().EndsWith("database.windows"))
            {
                CompanyDB objDbCmp = new CompanyDB();
                objDbCmp.setAppCustID(out strSysName, out strAisCustId);
            }
            // When run from a UNC path, the server segment replaces the machine name:
            // \\srv\share\app.exe splits into "", "", srv and so on, so index 2 gives srv.
            if (strAppPath.StartsWith(@"\"))
            {
                string[] AppPath = strAppPath.Split(@"\".ToCharArray());
                strCurrSysName = AppPath[2];
            }

            // NIL is kept only if the lookup throws. An unreachable host instead returns an empty
            // string, which is then used as MacId.
            string strCurrMacId = "NIL";

            try
            {
                strCurrMacId = GetMAC_AddressByHostName(strCurrSysName);
            }
            catch { }

            strQry = "Select MajorVerSyncDt from AuthDevice where AisCustId = '" + EscapeSql(strAisCustId) + "' and SysName='" + EscapeSql(strCurrSysName) + "' and MacId='" + EscapeSql(strCurrMacId) + "'";
            DataBase db = new DataBase();
            object objSyncDt;
            using (IDbConnection con = db.GetConnection())
            {
                objSyncDt = db.ExecuteScalar(con, CommandType.Text, strQry);
            }
            return (objSyncDt != null && objSyncDt != DBNull.Value) ? objSyncDt.ToString() : string.Empty;
        }

        /// <summary>
        /// Returns false on any exception. True does not mean a row was changed, because the
        /// affected-row count is not checked.
        /// </summary>
        public static bool updateMajorVerSyncDt(string AuthDeviceId, string majorVerDt)
        {
            try
            {
                string strQry = "Update AuthDevice set MajorVerSyncDt='" + EscapeSql(majorVerDt) + "' where AuthDeviceId = '" + EscapeSql(AuthDeviceId) + "'";
                DataBase db = new DataBase();
                using (IDbConnection con = db.GetConnection())
                {
                    db.ExecuteNonQuery(con, CommandType.Text, strQry);
                }
            }
            catch (Exception err)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Identifies the current machine the same way as getMajorVerSyncDt, then updates the
        /// matching row. Only the UPDATE is guarded by the returned false; a missing connection
        /// string still throws.
        /// </summary>
        public static bool updateMajorVerSyncDt(string majorVerDt)
        {

            string strSysName = string.Empty;

            string strAisCustId = string.Empty;

            string strCurrSysName = System.Environment.MachineName;
            string strAppPath = Application.ExecutablePath;
            SqlConnection dbConnection = new SqlConnection();
            dbConnection.ConnectionString = ConfigurationManager.ConnectionStrings["DefaultDB"].ConnectionString;
            if (dbConnection.DataSource.ToLower().StartsWith("cloud"))
            {
                string[] DBServer = dbConnection.DataSource.Split('\\', '/');
                if (DBServer.Length >= 3)
                {
                    strAisCustId = DBServer[2];
                }
            }
            else if (dbConnection.DataSource.ToLower().EndsWith("database.windows"))
            {
                CompanyDB objDbCmp = new CompanyDB();
                objDbCmp.setAppCustID(out strSysName, out strAisCustId);
            }

            if (strAppPath.StartsWith(@"\"))
            {
                string[] AppPath = strAppPath.Split(@"\".ToCharArray());
                strCurrSysName = AppPath[2];
            }

            string strCurrMacId = "NIL";

            try
            {
                // Lookup failures are ignored so the update can still run with NIL as the hardware
                // address.
                strCurrMacId = GetMAC_AddressByHostName(strCurrSysName);
            }
            catch { }

            try
            {
                string strQry = "Update AuthDevice set MajorVerSyncDt='" + EscapeSql(majorVerDt) + "' where AisCustId = '" + EscapeSql(strAisCustId) + "' and SysName='" + EscapeSql(strCurrSysName) + "' and MacId='" + EscapeSql(strCurrMacId) + "'";
                DataBase db = new DataBase();
                using (IDbConnection con = db.GetConnection())
                {
                    db.ExecuteNonQuery(con, CommandType.Text, strQry);
                }
            }
            catch (Exception err)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Minor-version counterpart of getMajorVerSyncDt(string), reading MinorVerSyncDt by device
        /// ID.
        /// </summary>
        public static string getMinorVerSyncDt(string AuthDeviceId)
        {
            string strQry = "Select MinorVerSyncDt from AuthDevice where AuthDeviceId = '" + EscapeSql(AuthDeviceId) + "'";
            DataBase db = new DataBase();
            object objSyncDt;
            using (IDbConnection con = db.GetConnection())
            {
                objSyncDt = db.ExecuteScalar(con, CommandType.Text, strQry);
            }
            return (objSyncDt != null && objSyncDt != DBNull.Value) ? objSyncDt.ToString() : string.Empty;
        }

        /// <summary>
        /// Same machine identification as getMajorVerSyncDt, but it reads MinorVerSyncDt.
        /// </summary>
        public static string getMinorVerSyncDt()
        {
            string strQry;
            string strSysName = string.Empty;

            string strAisCustId = string.Empty;

            string strCurrSysName = System.Environment.MachineName;
            string strAppPath = Application.ExecutablePath;
            SqlConnection dbConnection = new SqlConnection();
            dbConnection.ConnectionString = ConfigurationManager.ConnectionStrings["DefaultDB"].ConnectionString;
            if (dbConnection.DataSource.ToLower().StartsWith("cloud"))
            {
                string[] DBServer = dbConnection.DataSource.Split('\\', '/');
                if (DBServer.Length >= 3)
                {
                    strAisCustId = DBServer[2];
                }
            }
            else if (dbConnection.DataSource.ToLower().EndsWith("database.windows"))
            {
                CompanyDB objDbCmp = new CompanyDB();
                objDbCmp.setAppCustID(out strSysName, out strAisCustId);
            }
            if (strAppPath.StartsWith(@"\"))
            {
                string[] AppPath = strAppPath.Split(@"\".ToCharArray());
                strCurrSysName = AppPath[2];
            }

            string strCurrMacId = "NIL";


            try
            {
                strCurrMacId = GetMAC_AddressByHostName(strCurrSysName);
            }
            catch { }


            strQry = "Select MinorVerSyncDt from AuthDevice where AisCustId = '" + EscapeSql(strAisCustId) + "' and SysName='" + EscapeSql(strCurrSysName) + "' and MacId='" + EscapeSql(strCurrMacId) + "'";
            DataBase db = new DataBase();
            object objSyncDt;
            using (IDbConnection con = db.GetConnection())
            {
                objSyncDt = db.ExecuteScalar(con, CommandType.Text, strQry);
            }
            return (objSyncDt != null && objSyncDt != DBNull.Value) ? objSyncDt.ToString() : string.Empty;
        }

        /// <summary>
        /// Minor-version counterpart of updateMajorVerSyncDt(string, string), with the same rule
        /// that any exception returns false.
        /// </summary>
        public static bool updateMinorVerSyncDt(string AuthDeviceId, string minorVerDt)
        {
            try
            {
                string strQry = "Update AuthDevice set MinorVerSyncDt='" + EscapeSql(minorVerDt) + "' where AuthDeviceId = '" + EscapeSql(AuthDeviceId) + "'";
                DataBase db = new DataBase();
                using (IDbConnection con = db.GetConnection())
                {
                    db.ExecuteNonQuery(con, CommandType.Text, strQry);
                }
            }
            catch (Exception err)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same machine identification as updateMajorVerSyncDt, but it writes MinorVerSyncDt. The
        /// row must match on all three of customer ID, system name and hardware address.
        /// </summary>
        public static bool updateMinorVerSyncDt(string minorVerDt)
        {

            string strSysName = string.Empty;

            string strAisCustId = string.Empty;

            string strCurrSysName = System.Environment.MachineName;
            string strAppPath = Application.ExecutablePath;
            SqlConnection dbConnection = new SqlConnection();
            dbConnection.ConnectionString = ConfigurationManager.ConnectionStrings["DefaultDB"].ConnectionString;
            if (dbConnection.DataSource.ToLower().StartsWith("cloud"))
            {
                string[] DBServer = dbConnection.DataSource.Split('\\', '/');
                if (DBServer.Length >= 3)
                {
                    strAisCustId = DBServer[2];
                }
            }
            else if (dbConnection.DataSource.ToLower().EndsWith("database.windows"))
            {
                CompanyDB objDbCmp = new CompanyDB();
                objDbCmp.setAppCustID(out strSysName, out strAisCustId);
            }

            if (strAppPath.StartsWith(@"\"))
            {
                string[] AppPath = strAppPath.Split(@"\".ToCharArray());
                strCurrSysName = AppPath[2];
            }

            string strCurrMacId = "NIL";

            try
            {
                strCurrMacId = GetMAC_AddressByHostName(strCurrSysName);
            }
            catch { }

            try
            {
                string strQry = "Update AuthDevice set MinorVerSyncDt='" + EscapeSql(minorVerDt) + "' where AisCustId = '" + EscapeSql(strAisCustId) + "' and SysName='" + EscapeSql(strCurrSysName) + "' and MacId='" + EscapeSql(strCurrMacId) + "'";
                DataBase db = new DataBase();
                using (IDbConnection con = db.GetConnection())
                {
                    db.ExecuteNonQuery(con, CommandType.Text, strQry);
                }
            }
            catch (Exception err)
            {
                return false;
            }

            return true;
        }

        #endregion
        #endregion
    }
}
