/*
 * Reads and writes final-account data: year-wise profit rows in the ywise table, per-account
 * balances and turnovers computed by database functions, trial balances, provision totals and
 * report link tables. It also builds in-memory DataSets whose extra columns the caller fills for
 * income/expense or opening/Dr/Cr statements. Most methods build a DataBase helper and run their
 * query on a connection that is disposed afterwards. post and DeleteYwisebyLocid instead work on
 * the caller's transaction. Location and section filters treat the literal "#ALL" as no filter.
 * opNetProfitAtYearStart relies on getHoBookBeginDt to pick a date, and acBalance relies on
 * getYearstartDt.
 */
using System;
using System.Data;
using System.Data.Common;
using Common;

namespace DataAccess
{
    public class FinalAcDB
    {

        
        /// <summary>
        /// Prepares the rows of ds with the entry kind and the entry table from GetEntrydt, writes
        /// them on the caller's transaction, then calls UpdateDataForHO with the ywise table and
        /// its ywiseId key. The transaction is neither committed nor rolled back here; the caller
        /// owns it. Any failure is rethrown as DALException, with " [Updatefailure]" appended to
        /// the message and the dataset attached.
        /// </summary>
        public bool post(System.Data.DataSet ds, Common.EntryEnum entry, System.Data.IDbTransaction tran)
        {
            try
            {
                DataBase myData = new DataBase();
                myData.prepareDsForUpdation(ds, entry, myData.GetEntrydt(), string.Empty);

                myData.UpdateDataset(ds, entry, tran);
                myData.UpdateDataForHO(ds, entry, tran, "ywise", "ywiseId");

                return true;
            }
            catch (Exception err)
            {

                throw new DALException(err.Message + " [Updatefailure]", err, ds);
            }
        }

        /// <summary>
        /// Returns sum(cr)-sum(dr) for acmastid '#ACMASPANDLAC' as it stands at the start of the
        /// year beginning on yearStartDate, filtered by location and section unless they are
        /// "#ALL". Returns 0 when the query yields an empty result.
        /// </summary>
        public decimal opNetProfitAtYearStart(string yearStartDate, string strLocID, string strSecID, string strBookBeginDt)
        {
           

            // condi starts as the always-true "1=1" so the section clause can be appended with AND
            // even when the location is "#ALL". For example, location "#ALL" with section "S1"
            // gives "1=1 AND SecId ='S1'", while location "L1" with section "S1" gives "LocId
            // ='L1' AND SecId ='S1'".
            string condi = "1=1";
            
            if (strLocID != "#ALL")
                condi = "LocId ='" + sqlText(strLocID) + "'";
            if (strSecID != "#ALL")
                condi = condi + " AND SecId ='" + sqlText(strSecID) + "'";
   
    
            // The passed book-begin date is only kept for "#ALL". For a single location it is
            // replaced by the date chosen by getHoBookBeginDt, and DateTime.Parse needs that
            // string to be a parseable date.
            DateTime bookBeginDt = DateTime.Parse(strBookBeginDt);
            if (strLocID != "#ALL")
            {
                bookBeginDt = DateTime.Parse(getHoBookBeginDt(strLocID));
            }

            string strSql;

            // For a single location whose year starts on or before its book-begin date, the
            // balance is summed over voucher rows dated strictly before the year start. Otherwise,
            // including every "#ALL" request, the ywise row dated the day before the year start is
            // read.
            if (strLocID != "#ALL" && DateTime.Parse(yearStartDate) <= bookBeginDt)  //use trial balance upto ImportOpbal date
            {
                strSql = " select sum(cr)-sum(dr) from voucher   " + Settings.dbNoLockString + 
                    " where r=0 and t=0 and  acmastid='#ACMASPANDLAC' and dt<'"+ sqlText(Utility.CleanDate(yearStartDate))+"' AND "  +
                    condi;
            }
            else
            {
                // The ywise lookup date is one day before the year start, so a year that begins on
                // the 1st of a month reads the row dated on the last day of the previous month.
                // That date is cleaned with Utility.CleanDate before it is compared with dt.
                DateTime pDt = DateTime.Parse(Utility.CleanDate(yearStartDate));
                pDt=pDt.AddDays(-1);
                 string dtStr = Utility.CleanDate(pDt.ToString());

                strSql = " select sum(cr)-sum(dr) from ywise   " + Settings.dbNoLockString + " where r=0 and t=0 and  acmastid='#ACMASPANDLAC' and dt='" + sqlText(dtStr) + "' AND " +
                    condi;

            }



            DataBase myData = new DataBase();
            object retVal;
            using (IDbConnection conn = myData.GetConnection())
            {
                retVal = myData.ExecuteScalar(conn, CommandType.Text, strSql).ToString();
            }
            
            // An empty text result, which is what a NULL SUM gives when no rows match, returns 0.
            // Any other value is parsed as a decimal.
            if (retVal == null || retVal.ToString() == string.Empty)
                return 0;
            else
                return decimal.Parse(retVal.ToString());
          
        }



        /// <summary>
        /// Finds the finperiod row whose yearstartdt..yearenddt range contains date, with both ends
        /// inclusive, and returns its start date after Utility.CleanDate. When no period matches,
        /// CleanDate is given an empty string.
        /// </summary>
        public string getYearstartDt(string date)  
        {
            string strSql =" select yearstartdt from finperiod   " + Settings.dbNoLockString + 
                " where yearstartdt<='" + sqlText(date) + "' and yearenddt>='" + sqlText(date) + "'";
            DataBase myData = new DataBase();
            string ysdt = string.Empty;
            using (IDbConnection conn = myData.GetConnection())
            {
                object oydt = myData.ExecuteScalar(conn, CommandType.Text, strSql);
                ysdt = oydt == null ? string.Empty : oydt.ToString();
            }
            return Utility.CleanDate(ysdt);
        }

        /// <summary>
        /// The year start used is the start of the financial period that contains asonDate.
        /// </summary>
        public DataSet acBalance(string condi, string asonDate, string strLocID, string strSecID)
        {
            string strYr = getYearstartDt(asonDate);
            return acBalance(condi, asonDate, strLocID, strSecID,strYr);
        }

        /// <summary>
        /// Returns one row per ACCOUNT row matching condi. Each row holds the closing balance from
        /// the AcClBal database function (its name prefixed by Settings.dbFuncPfix) for the as-on
        /// date, year start, location and section. It also holds drcr, refacmastid and the
        /// referenced acmast node's isclosed, which is NULL when the left join finds no node. condi
        /// is pasted into WHERE as given, so it must be a complete SQL predicate. The four values
        /// go in as string parameters, with null becoming an empty string.
        /// </summary>
        public DataSet acBalance(string condi, string asonDate, string strLocID, string strSecID,string finYearStart)
        {
            
            string strSql;
            strSql = "SELECT account.acmastid," + Settings.dbFuncPfix + "AcClBal(  account.acmastid ,@asonDt,@yearStart,@locId,@secId) AS Balance,  account.drcr,account.refacmastid,refStartNode.isclosed" +
                "  FROM ACCOUNT  " + Settings.dbNoLockString +
                " left join acmast  refStartNode " + Settings.dbNoLockString + " on account.refacmastid=refstartnode.acmastid " +
                "WHERE " + condi;


            DataBase myData = new DataBase();
            DataSet myDS;
            DbCommand myCom = myData.getSqlStringCommand(strSql);
            myData.addInParameter(myCom, "@asonDt", DbType.String, asonDate ?? string.Empty);
            myData.addInParameter(myCom, "@yearStart", DbType.String, finYearStart ?? string.Empty);
            myData.addInParameter(myCom, "@locId", DbType.String, strLocID ?? string.Empty);
            myData.addInParameter(myCom, "@secId", DbType.String, strSecID ?? string.Empty);
            using (IDbConnection conn = myData.GetConnection())
            {
                myDS = myData.ExecuteDataset(conn, myCom);
            }
            return myDS;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' SQL literal, so ab'c becomes
        /// ab''c. null becomes an empty string.
        /// </summary>
        private static string sqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }




        // ******************************************************************
        // Function : getFinalAcDS
        // Purpose :  Incharge for getting final account dataset for final account
        // Parameter :Not any parameter requrie
        // ******************************************************************

        //Column Amt=  Amt for income & expenses & pnl DataTable
        //             OpBal for  Trad,Bal & manufacturing tables

        public DataSet getFinalAcDS()
        {
            // Argument 0 selects the income/expense layout with an Amount column.
            return getFinalAcDS(0);
        }

        /// <summary>
        /// Takes the account tree from AccountDB.getAcTopTree, keys its first table on acmastid and
        /// adds empty working columns for tags, report links, linked accounts, location and
        /// sub-account, plus a TotAchead counter starting at 0. paraTblCount 0 adds a decimal
        /// Amount column and splits the result into identical Income and Expense tables. Any other
        /// value keeps one table and adds decimal opBal, Dr and Cr columns, each defaulting to 0.
        /// </summary>
        private DataSet getFinalAcDS(int paraTblCount)
        {
            AccountDB myAc = new AccountDB();
            DataSet myDS = myAc.getAcTopTree(); //Get all account belonging to Trad,bal & manufact account

            
            System.Data.DataTable acTable = myDS.Tables[0];

            string Tag = "Tag";

            // The primary key lets callers locate rows with Rows.Find(acmastid). Setting it fails
            // if acmastid holds duplicates or nulls.
            acTable.PrimaryKey = new DataColumn[] { myDS.Tables[0].Columns["acmastid"] };
            


            DataColumn newTagColumn = new DataColumn();
            newTagColumn.DataType = System.Type.GetType("System.String");
            newTagColumn.DefaultValue = "";
            newTagColumn.ColumnName = Tag;
            myDS.Tables[0].Columns.Add(newTagColumn);

            DataColumn newRepLinkCol = new DataColumn();
            newRepLinkCol.DataType = System.Type.GetType("System.String");
            newRepLinkCol.DefaultValue = null;
            newRepLinkCol.ColumnName = "RepAcLinkID";
            myDS.Tables[0].Columns.Add(newRepLinkCol);

            DataColumn newLinkAcCol = new DataColumn();
            newLinkAcCol.DataType = System.Type.GetType("System.String");
            newLinkAcCol.DefaultValue = null;
            newLinkAcCol.ColumnName = "LinkAcmastID";
            myDS.Tables[0].Columns.Add(newLinkAcCol);

            DataColumn newAchedCol = new DataColumn();
            newAchedCol.DataType = System.Type.GetType("System.Int16");
            newAchedCol.DefaultValue = 0;
            newAchedCol.ColumnName = "TotAchead";
            myDS.Tables[0].Columns.Add(newAchedCol);

            DataColumn newLocLinkCol = new DataColumn();
            newLocLinkCol.DataType = System.Type.GetType("System.String");
            newLocLinkCol.DefaultValue = "";
            newLocLinkCol.ColumnName = "LinkLocID";
            myDS.Tables[0].Columns.Add(newLocLinkCol);

            DataColumn newSubLinkCol = new DataColumn();
            newSubLinkCol.DataType = System.Type.GetType("System.String");
            newSubLinkCol.DefaultValue = "";
            newSubLinkCol.ColumnName = "LinkAcSubID";
            myDS.Tables[0].Columns.Add(newSubLinkCol);

            // The Amount column is added before the Copy below, so both Income and Expense get it.
            if (paraTblCount == 0)
            {
                DataColumn newAmtCol = new DataColumn();
                newAmtCol.DataType = System.Type.GetType("System.Decimal");
                newAmtCol.DefaultValue = 0;
                newAmtCol.ColumnName = "Amount";
                myDS.Tables[0].Columns.Add(newAmtCol);

                // Copy takes the rows, columns, defaults and primary key, so Expense starts as a
                // clone of Income. After that the two tables are filled independently.
                myDS.Tables[0].TableName = "Income";
                DataTable expense = myDS.Tables[0].Copy();
                expense.TableName = "Expense";
                myDS.Tables.Add(expense);
            }
            else
            {
                DataColumn newBalCol = new DataColumn();
                newBalCol.DataType = System.Type.GetType("System.Decimal");
                newBalCol.DefaultValue = 0;
                newBalCol.ColumnName = "opBal";
                myDS.Tables[0].Columns.Add(newBalCol);

                DataColumn newdrCol = new DataColumn();
                newdrCol.DataType = System.Type.GetType("System.Decimal");
                newdrCol.DefaultValue = 0;
                newdrCol.ColumnName = "Dr";
                myDS.Tables[0].Columns.Add(newdrCol);

                DataColumn newcrCol = new DataColumn();
                newcrCol.DataType = System.Type.GetType("System.Decimal");
                newcrCol.DefaultValue = 0;
                newcrCol.ColumnName = "Cr";
                myDS.Tables[0].Columns.Add(newcrCol);
            }

            return myDS;

        }
       

        /// <summary>
        /// For each Account row matching condi, calls AcTrade three times over fromDt..toDt for the
        /// location and section, with a last argument of 0, 1 and 2. The results are returned as
        /// Balance, RandD_Dr and RandD_Cr, and ISNULL turns a NULL result into 0. refAcmastid and
        /// the referenced acmast node's isclosed come through a left join. condi is pasted raw into
        /// WHERE.
        /// </summary>
        public DataSet turnOver(string condi, string fromDate, string toDate, string strLocID, string strSecID)
        {
            DataBase myData = new DataBase();
            string strSql;
            strSql = "SELECT account.AcMastId,  ISNULL(" + Settings.dbFuncPfix +
                "AcTrade(account.AcmastId,@fromDt,@toDt,@locId,@secId,0),0) AS Balance " +
                ",  ISNULL(" + Settings.dbFuncPfix + "AcTrade(account.AcmastId,@fromDt,@toDt,@locId,@secId,1),0) AS RandD_Dr " +
                ",  ISNULL(" + Settings.dbFuncPfix + "AcTrade(account.AcmastId,@fromDt,@toDt,@locId,@secId,2),0) AS RandD_Cr " +
                ",account.refAcmastid ,refStartNode.isclosed" +
                "  FROM Account  left join acmast refStartNode on account.refacmastid=refstartnode.acmastid " + " WHERE " + condi;


            DataSet myDS;
            DbCommand myCom = myData.getSqlStringCommand(strSql);
            myData.addInParameter(myCom, "@fromDt", DbType.String, fromDate ?? string.Empty);
            myData.addInParameter(myCom, "@toDt", DbType.String, toDate ?? string.Empty);
            myData.addInParameter(myCom, "@locId", DbType.String, strLocID ?? string.Empty);
            myData.addInParameter(myCom, "@secId", DbType.String, strSecID ?? string.Empty);
            using (IDbConnection conn = myData.GetConnection())
            {
                myDS = myData.ExecuteDataset(conn, myCom);
            }
            return myDS;       

        }

        /// <summary>
        /// Builds the predicate from the flag, so balsheet 1 gives "account.balsheet=1".
        /// </summary>
        public DataSet turnOver(int balsheet, string fromDate, string toDate, string strLocID, string strSecID)
        {
            string condi = "account.balsheet=" + balsheet.ToString();
            return turnOver(condi, fromDate, toDate, strLocID, strSecID);
        }

        /// <summary>
        /// Returns the trimmed ywiseId of the ywise row with R and T zero for this date and
        /// location. Returns an empty string when no row or a NULL id comes back.
        /// </summary>
        public string getProfitNextYearByDtLoc(string yearEndDt, string strLocID)
        {

            DataBase myData = new DataBase();
            string strSql = "SELECT ywiseId FROM Ywise WHERE Dt='" + sqlText(yearEndDt) + "' AND LocId='" + sqlText(strLocID) + "' AND R=0 AND T=0";
            string strYwiseId = string.Empty;

            using (IDbConnection conn = myData.GetConnection())
            {
                object objywiseid = myData.ExecuteScalar(conn, System.Data.CommandType.Text, strSql);
                if (objywiseid != System.DBNull.Value && objywiseid != null)
                {
                    strYwiseId = objywiseid.ToString().Trim();
                }
            }

            return strYwiseId;

        }
                 
        
        /// <summary>
        /// Runs the given SQL text as is on its own connection, outside any transaction the caller
        /// holds elsewhere.
        /// </summary>
        public void executeUpdateCmd(string strUpdateCommand)
        {
            DataBase myData = new DataBase();

            using (IDbConnection conn = myData.GetConnection())
            {
                myData.ExecuteNonQuery(conn, CommandType.Text, strUpdateCommand);
            }
        }

        public DataSet getProfitNextYearList()
        {
            // "1=1" keeps the WHERE valid and returns every ywise row with R and T zero.
            return getProfitNextYearList("1=1");
        }

        /// <summary>
        /// condi is appended after AND as raw SQL.
        /// </summary>
        public DataSet getProfitNextYearList(string condi)
        {
            DataBase myData = new DataBase();
            string strSql = "SELECT *  FROM ywise WHERE R=0 AND T=0 AND " + condi;
            DataSet myDS;
            using (IDbConnection conn = myData.GetConnection())
            {
                myDS = myData.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return myDS;
        }

       
       
       

        /// <summary>
        /// Calls the getTrialBalance stored procedure with the to-date, location and section. A
        /// null location or section becomes "#ALL". The year start always comes from
        /// Settings.locationInfo.yearStartDt rather than being derived from toDate. The connection
        /// is disposed in finally even when the call throws.
        /// </summary>
        public DataSet getTrialBalance(string toDate, string strLocId, string strSecID,  string condiString,string orderSting)
        {
            DataBase myData = new DataBase();

            if (strLocId == null)
            { strLocId = "#ALL"; }
            if (strSecID == null)
            { strSecID = "#ALL"; }

            DataSet myDS;

            IDbConnection conn = myData.GetConnection();
            try
            {

                System.Data.Common.DbCommand myCommand = myData.getStoredProcCommand("getTrialBalance");
                myCommand.CommandType = System.Data.CommandType.StoredProcedure;
                myData.addInParameter(myCommand, "@tDate", System.Data.DbType.DateTime, toDate);
                myData.addInParameter(myCommand, "@yearStart", System.Data.DbType.DateTime, Settings.locationInfo.yearStartDt);
                myData.addInParameter(myCommand, "@locId", System.Data.DbType.String, strLocId);
                myData.addInParameter(myCommand, "@secId", System.Data.DbType.String, strSecID);
                
                myDS = myData.ExecuteDataset(conn, myCommand);

            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            return myDS;


        }


        /// <summary>
        /// Works like turnOver but without the acmast join. It returns AcMastId, Dr and Cr (AcTrade
        /// with 1 and 2) and, only when calcOp is true, OpBal (AcTrade with 0), each defaulting to
        /// 0 through ISNULL. With calcOp false the OpBal column does not exist in the result.
        /// </summary>
        public DataSet turnOverRandD(string condi, string fromDate, string toDate, string strLocID, string strSecID, bool calcOp)
        {
            DataBase myData = new DataBase();
            string strSql = "SELECT AcMastId ";
            DataSet myDS;
            if (calcOp)
            {
                strSql += ", ISNULL(" + Settings.dbFuncPfix + "AcTrade(AcmastId,@fromDt,@toDt,@locId,@secId,0),0) AS OpBal ";
            }

            strSql += ", ISNULL(" + Settings.dbFuncPfix + "AcTrade(AcmastId,@fromDt,@toDt,@locId,@secId,1),0) AS Dr" +
                      ",  ISNULL(" + Settings.dbFuncPfix + "AcTrade(AcmastId,@fromDt,@toDt,@locId,@secId,2),0) AS Cr " +
                      " FROM Account WHERE " + condi;

            DbCommand myCom = myData.getSqlStringCommand(strSql);
            myData.addInParameter(myCom, "@fromDt", DbType.String, fromDate ?? string.Empty);
            myData.addInParameter(myCom, "@toDt", DbType.String, toDate ?? string.Empty);
            myData.addInParameter(myCom, "@locId", DbType.String, strLocID ?? string.Empty);
            myData.addInParameter(myCom, "@secId", DbType.String, strSecID ?? string.Empty);

            using (IDbConnection conn = myData.GetConnection())
            {
                myDS = myData.ExecuteDataset(conn, myCom);
            }

            return myDS;
        }

        /// <summary>
        /// Argument 1 selects the single-table layout with opBal, Dr and Cr columns.
        /// </summary>
        public DataSet getFinalAcRanddDS()
        {
            return getFinalAcDS(1);
        }

        /// <summary>
        /// Loads two tables for one account, both limited to rows with R and T zero. REPACLINK
        /// holds link ids with display names, ordered by printorder. REPACLINKDet holds link id to
        /// acheadid pairs. The two share repaclinkid for relating them.
        /// </summary>
        public DataSet GetRepaclinkDS(string acmastid)
        {
            DataBase myData = new DataBase();
            DataSet myDS = new DataSet();
            using (IDbConnection conn = myData.GetConnection())
            {
                System.Data.Common.DbCommand myCom = myData.getSqlStringCommand("select repaclink.repaclinkid,dispname,dispnamek from repaclink where r=0 and t=0 and acmastid =@acmastid order by printorder");
                myData.addInParameter(myCom, "@acmastid", System.Data.DbType.String,acmastid);


                System.Data.Common.DbCommand myCom1 = myData.getSqlStringCommand("select repaclinkid,acheadid from repaclinkdet where r=0 and t=0 and acmastid =@acmastid ");
                myData.addInParameter(myCom1, "@acmastid", System.Data.DbType.String, acmastid);


                myData.FillDataset(myCom, myDS, "REPACLINK");
                myData.FillDataset(myCom1, myDS, "REPACLINKDet");
                return myDS;


            }
        }

        /// <summary>
        /// Sums Dr and Cr of ProvTrDet rows whose ProvTrMast header's FromDt..ToDt lies inside
        /// fromDate..toDate. Results are grouped by EffectCode and IncomeExpAcMastID, and also by
        /// BalsheetAcMastID unless isPL is true. provType 1 filters VcTypeId '#401' and provType 0
        /// filters '#403'.
        /// </summary>
        public DataSet GetProvisionEntry(string fromDate,
            string toDate,
            string strLocID,
            string strSecID,
            int provType,bool isPL=false)
        {
            DataBase myData = new DataBase();
            DataSet myDS = new DataSet();

            IDbConnection myConn = myData.GetConnection();
            try
            {
                // {field1} is a placeholder for the extra select column. It is removed when isPL
                // is true and becomes BalsheetAcMastID otherwise, matching the GROUP BY chosen
                // further down.
                string sqlStr = " SELECT EffectCode, IncomeExpAcMastID, {field1}, sum(Dr) Dr, sum(Cr) Cr FROM ProvTrMast " +
                    " inner join ProvTrDet on ProvTrDet.ProvTrMastId=ProvTrMast.ProvTrMastID and ProvTrMast.FromDt>=@fromDt AND ProvTrMast.ToDt<=@toDt " +
                    " where ProvTrDet.R=0 and ProvTrDet.T=0 and VcTypeId=@vcTypeId ";
                if(isPL)
                {
                    sqlStr = sqlStr.Replace("{field1},","");
                }
                else
                {
                    sqlStr = sqlStr.Replace("{field1},","BalsheetAcMastID,");
                }
                
              
                // The "#all" test ignores case. The same test later decides whether @locId and
                // @secId parameters are added, which keeps the SQL text and the parameter list in
                // step.
                if (strLocID.ToLower() != "#all")
                {
                    sqlStr += " and ProvTrMast.LocId=@locId ";
                }
                if (strSecID.ToLower() != "#all")
                {
                    sqlStr += " and ProvTrMast.SecId=@secId ";
                }
                if (isPL)
                {
                    sqlStr += " group by EffectCode, IncomeExpAcMastID";
                }
                else
                {
                    sqlStr += " group by EffectCode, IncomeExpAcMastID, BalsheetAcMastID";
                }
                
                DbCommand myComm = myData.getSqlStringCommand(sqlStr);

                myData.addInParameter(myComm, "@fromDt", DbType.String, fromDate);
                myData.addInParameter(myComm, "@toDt", DbType.String, toDate);
                if (strLocID.ToLower() != "#all")
                {

                    myData.addInParameter(myComm, "@locId", DbType.String, strLocID);
    
                }
                if (strSecID.ToLower() != "#all")
                {

                    myData.addInParameter(myComm, "@secId", DbType.String, strSecID);
            
                }
                if (provType == 1)
                {
                    myData.addInParameter(myComm, "@vcTypeId", DbType.String, "#401");
                }
                else if (provType == 0)
                {
                    myData.addInParameter(myComm, "@vcTypeId", DbType.String, "#403");
                }
                else
                {
                    myData.addInParameter(myComm, "@vcTypeId", DbType.String);
                }
               
                myData.FillDataset(myComm, myDS, "ProvTrDet");
                return myDS;
            }
            finally
            {
                if (myConn != null) myConn.Dispose();
            }
        }

        /// <summary>
        /// Lists Account rows whose AcActId is '#STOCKINHAND', with their tree, print order and
        /// name fields.
        /// </summary>
        public DataSet getClStockAcList()
        {
            string strSql = "SELECT AcMastId, Account, Type, AcParentId, Pname, PrintOrder, Accountk  FROM Account WHERE AcActId ='#STOCKINHAND'";
            DataSet myDS;
            DataBase myData = new DataBase();
            using (IDbConnection conn = myData.GetConnection())
            {
                myDS = myData.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            return myDS;
        }

        /// <summary>
        /// Returns one more than the highest yearstartyr in Trig_CurAc as text, so a maximum of N
        /// gives N+1. An empty table gives NULL and therefore an empty string.
        /// </summary>
        public string getTopFinYr()
        {
            string getMaxYrStrSql = "select MAX(yearstartyr)+1 from Trig_CurAc " + Settings.dbNoLockString;
            
            DataBase myData = new DataBase();
            object maxYr;
            using (IDbConnection conn = myData.GetConnection())
            {
                maxYr = myData.ExecuteScalar(conn, CommandType.Text,getMaxYrStrSql);
            }
            return maxYr == null || maxYr == System.DBNull.Value ? string.Empty : maxYr.ToString();
        }

        /// <summary>
        /// Loads every ywise row, since the 1=1 filter keeps them all. It names the table "ywise"
        /// and keys it on ywiseid so callers can use Rows.Find and merge rows by id.
        /// </summary>
        public DataSet getYwiseEmptyDS()
        {
            DataBase myData = new DataBase();
            string strSql = "Select * from Ywise  where 1=1 ";
            DataSet myDS;
            using (IDbConnection conn = myData.GetConnection())
            {
                myDS = myData.ExecuteDataset(conn, CommandType.Text, strSql);
            }

            myDS.Tables[0].TableName = "ywise";
            DataTable ywise = myDS.Tables["ywise"];
            ywise.PrimaryKey = new DataColumn[] { myDS.Tables["ywise"].Columns["ywiseid"] };
            return myDS;
        }

        /// <summary>
        /// Deletes every ywise row for this location and date on the caller's transaction, whatever
        /// the R and T values. Nothing is committed here.
        /// </summary>
        public void DeleteYwisebyLocid(string strYrEndDt, string strLocID, IDbTransaction tran)
        {
            DataBase myData = new DataBase();
            string strSql;
            strSql =" delete from ywise  where locid= '" + sqlText(strLocID) + "' and dt='" + sqlText(strYrEndDt) + "'";                
              
            myData.ExecuteNonQuery(tran, CommandType.Text, strSql);
          
            
        }

        /// <summary>
        /// Chooses a location's book-begin date against the head-office location from
        /// LocDB.getHoLocID, returning dates passed through Utility.CleanDate. It returns the
        /// head-office date when the location is the head office or is not found. It returns the
        /// location's own date when there is no head-office id. Otherwise it returns the earlier of
        /// the two.
        /// </summary>
        public string getHoBookBeginDt(string strLocID)
        {
            
            LocDB myLocDB = new LocDB();
            string hoLocId = myLocDB.getHoLocID();
            string hoBookBeginDt=string.Empty;
            string locBookBeginDt=string.Empty;
            if (hoLocId != string.Empty)
            {
                DataSet myHoLocDS=myLocDB.getByID(hoLocId);
                if (myHoLocDS.Tables[0].Rows.Count > 0 && myHoLocDS.Tables[0].Rows[0]["bookBeginDt"]!=null)
                {
                    hoBookBeginDt = Utility.CleanDate(myHoLocDS.Tables[0].Rows[0]["bookBeginDt"].ToString());
                }

            }
            if (hoLocId == strLocID)
            {
                return hoBookBeginDt;
            }

            DataSet myLocDS = myLocDB.getByID(strLocID);
            if (hoLocId == string.Empty && myLocDS.Tables[0].Rows.Count > 0)
            {
                return Utility.CleanDate(myLocDS.Tables[0].Rows[0]["bookBeginDt"].ToString());
            }
            if (myLocDS.Tables[0].Rows.Count == 0)
            {
                return hoBookBeginDt;
            }
            locBookBeginDt=Utility.CleanDate(myLocDS.Tables[0].Rows[0]["bookBeginDt"].ToString());

            // A head-office date later than the location's date returns the location's date. Equal
            // dates, or an empty location date, return the head-office date.
            if (hoBookBeginDt == string.Empty || (locBookBeginDt != string.Empty && DateTime.Parse(hoBookBeginDt) > DateTime.Parse(locBookBeginDt)))
            {
                return locBookBeginDt;
            }
            else
            {
                return hoBookBeginDt;
            }

        }
    }
}
