/*
 * Builds SQL text against the accounting tables, runs it and returns the result as a DataSet. The
 * day-book query totals voucher debits and credits by date, account and bill detail over a date
 * range, with optional location and section filters. The account list returns a flat set of
 * account rows in print order. Each method opens its own connection through DataBase, runs the
 * command with ExecuteDataset and disposes the connection before returning, so calls share no
 * state. The day-book text is built in a fixed order: filter clause, SELECT with GROUP BY, HAVING
 * and ORDER BY, then extra sort keys picked by a per-user configuration value.
 */
using System;
using System.Data;
using System.Web;
using System.Windows.Forms;
using System.Data.SqlClient;
using Common;
using System.Data.OleDb;

namespace DataAccess
{
    public partial class AccountDB
    {
        /// <summary>
        /// Returns one row per group of date, account and detail columns between fromDate and
        /// toDate. Cash and non-cash amounts are split into separate columns. The condiString
        /// parameter is accepted but never read in the body.
        /// </summary>
        private DataSet getDayBookOLD(string fromDate, string toDate, string locId, string secId,string condiString)
        {
            string sqlCmd;
            // Table-hint text from settings, placed after most table names in the FROM and JOIN
            // clauses below.
            string dbNoLockString = Settings.dbNoLockString;
            string condition;

             // Starting from "1=1" means the WHERE clause can always end with "AND " + condition,
             // even when neither filter below applies.
             condition = "1=1";
             // "#ALL" is the value that switches the location filter off, and any other value
             // filters on it. A null locId is not "#ALL", so it filters on an empty LocId.
             if (locId != "#ALL")
             {
                 
                 // Single quotes are doubled so the value stays inside its SQL literal. For
                 // example, O'Brien becomes 'O''Brien'.
                 condition = "Billmast.LocId ='" + (locId ?? "").Replace("'", "''") + "'";
             }
             
             // This filter is appended to whatever condition holds now, either "1=1" or the
             // location test. With locId "L1" and secId "S2", condition becomes Billmast.LocId
             // ='L1' AND Billmast.SecId ='S2'.
             if (secId != "#ALL")
             {
                 condition = condition + " AND Billmast.SecId ='" + (secId ?? "").Replace("'", "''") + "'";
          } 
             // When Account.ShrinkType or Billmast.ShrinkType is non-zero, most detail columns are
             // blanked so that vouchers collapse into fewer groups. ShrinkType 1 reports AcMastId
             // as ACSUBID with the ' As per details ' prefix, 2 reports AcHeadId, and 0 keeps
             // AcSubId. Some columns test only Account.ShrinkType. For example, with Account 0 and
             // Billmast 2, VOUCHERID is blank but ABRIVATION and BILLNO still show. Amounts go to
             // DR/CR when the counter account's ACACTID is '#ACACTCASH', and to AJDR/AJCR
             // otherwise. The GROUP BY must repeat every non-aggregated SELECT expression exactly,
             // so any edit to one list needs the same edit in the other.
             sqlCmd = "SELECT Billmast.DT,Billmast.UN,Billmast.UC,voucher.ACMASTID, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN voucher.ACMASTID " +
                        "ELSE voucher.ACHEADID " +
                        "END As ACHEADID, " +
                        "CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType = 1 THEN voucher.AcMastId " +
                        "ELSE CASE WHEN Account.ShrinkType=2 OR BillMast.ShrinkType= 2 THEN voucher.AcHeadId ELSE voucher.AcSubId END END As ACSUBID, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE VOUCHER.VOUCHERID " +
                        " end AS VOUCHERID ,   " +
                        "CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END AS ABRIVATION, " +
                        "CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END AS NARRATION, " +
                        "CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END AS BILLMASTID, " +
                        "Account.ACCOUNT,Account.ACCOUNTK,Account.PrintOrder,Account.Pname, " +
                        "CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1 THEN ' As per details '  ELSE achead.pfix END AS ACHEADPFIX, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END AS ACNO, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END AS ShortAc, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END AS AcSubPfix, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pzero END AS AcSubPzero, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END AS AcSubVcNo, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END AS AcSubSfix, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END AS NAME  " +
                        ",  " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcMastK.NameK END AS NAMEK  " +
                        ",  " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END AS REMARKS, " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end AS BILLNO, " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end AS BILLPFIX, " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end AS BILLVCNO, " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end AS BILLSFIX, " +
                        "CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end As MID, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Pfix  end As PartyNoPfix, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN 0 ELSE PartyAll.Vcno  end As PartyNoVcno, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Sfix  end As PartyNoSfix, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.PartyNo  end As PartyNo, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.CqLeafNo END AS CqLeafNo,  " +
                        "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH'  " +
                        "THEN VOUCHER.DR ELSE 0.00 END " +
                        ") AS DR,  " +
                        "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH'  " +
                        "THEN 0.00 ELSE VOUCHER.DR END     " +
                        ") AS AJDR, " +
                        "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH'   " +
                        "THEN VOUCHER.CR ELSE 0.00 END " +
                        ") AS CR, " +
                        "SUM(CASE DescACMast.ACACTID WHEN  '#ACACTCASH'   " +
                        "THEN 0.00 ELSE VOUCHER.CR END  " +
                        ") AS AJCR  " +
                        "FROM Billmast  " +dbNoLockString+" " +
                        "INNER JOIN voucher  " +
                        "ON Billmast.BillmastId = voucher.BillMastId " +
                        "AND Voucher.R = 0   " +
                        "LEFT OUTER JOIN Narration  " + dbNoLockString + " " +
                        "ON Billmast.BillmastId = Narration.BillMastId " +
                        "AND Narration.R = 0   " +
                        "LEFT OUTER JOIN VoucherBillType  " + dbNoLockString + " " +
                        "ON Billmast.VcTypeSubId = VoucherBillType.VoucherbilltypeId " +
                        "AND VoucherBillType.R = 0   " +
                        "LEFT OUTER JOIN AcSub  " + dbNoLockString + " " +
                        "ON voucher.AcSubId = AcSub.AcMastId " +
                        "AND AcSub.R = 0   " +
                        "LEFT OUTER JOIN AcMastK " + dbNoLockString + " " +
                        "ON Acsub.AcMastId = AcmastK.AcmastId   " +
                        "AND AcmastK.R = 0   " +
                        "AND AcmastK.Lang = '" + Settings.generalSetting.lang + "' " +
                        "LEFT OUTER JOIN AcHead  " + dbNoLockString + " " +
                        "ON voucher.AcHeadId = AcHead.AcMastId " +
                        "AND AcHead.R = 0   " +
                        "LEFT OUTER JOIN Account  " + dbNoLockString + " " +
                        "ON voucher.AcMastId = Account.AcMastId " +
                        "AND Account.R = 0   " +
                        "LEFT OUTER JOIN DescACMast  " + dbNoLockString + " " +
                        "ON VOUCHER.DescAcMastId = DescACMast.ACMASTID " +
                        "AND DescACMast.R = 0   " +
                        "LEFT OUTER JOIN PartyAll  " + dbNoLockString + " " +
                        "ON AcSub.PartyMastId = PartyAll.PartyMastId " +
                        "WHERE Billmast.R = 0   " +
                        "AND Billmast.T = 0    " +
                        "AND Voucher.Dt >= '" + (fromDate ?? "").Replace("'", "''") + "'   " +
                        "AND Voucher.Dt<='" + (toDate ?? "").Replace("'", "''") + "'   " +
                        "AND ISNULL(ACCOUNT.ACACTID,'') != '#ACACTCASH' " +
                        "AND " + condition + " "+
                        "GROUP BY Billmast.Dt,voucher.AcMastId, "+
                        " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN voucher.AcMastId " +
                        "ELSE voucher.AcHeadId " +
                        "END , " +
                        " CASE WHEN Account.ShrinkType=1 OR Billmast.ShrinkType = 1 THEN voucher.AcMastId " +
                        "ELSE " +
                        " CASE WHEN Account.ShrinkType=2 OR BillMast.ShrinkType= 2 THEN voucher.AcHeadId ELSE voucher.AcSubId END END , " +
                        " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE VOUCHER.VOUCHERID " +
                        " end " +
                        " , " +
                        " Billmast.UN,Billmast.UC, " +
                        " CASE WHEN Account.ShrinkType<>0 THEN '' ELSE VoucherBillType.pfix  END , " +
                        " CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Narration.Narration END , " +
                        " CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.BillmastId END , " +
                        " Account.Account,Account.AccountK,Account.PrintOrder,Account.Pname, " +
                        " CASE WHEN Account.ShrinkType=1  OR Billmast.ShrinkType =1 THEN ' As per details '  ELSE achead.pfix END , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Account END , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.ShortAc END , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcSub.Name END  " +
                        ",  " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE AcmastK.NameK END  " +
                        ",  " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.Remark END , " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.BillNo end , " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end , " +
                        " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pzero END , " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Pfix  end , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN 0 ELSE PartyAll.Vcno  end , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.Sfix  end , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE PartyAll.PartyNo end , " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <> 0 THEN '' ELSE voucher.CqLeafNo END , " +
                        "CASE WHEN Account.ShrinkType<>0 THEN '' ELSE Billmast.MId end  " +
                        "HAVING " +
                        "SUM(" +
                        "CASE DescACMast.ACACTID   WHEN  '#ACACTCASH' " +
                        "THEN VOUCHER.DR ELSE 0.00 END " +
                        " ) " +
                        "+ " +
                        "SUM(" +
                        "CASE DescACMast.ACACTID   WHEN  '#ACACTCASH' " +
                        "THEN 0.00 ELSE VOUCHER.DR END " +
                        " ) " +
                        "+ " +
                        "SUM(" +
                        "  " +
                        "CASE DescACMast.ACACTID   WHEN  '#ACACTCASH' " +
                        "THEN VOUCHER.CR ELSE 0.00 END " +
                        " ) " +
                        "+ " +
                        "SUM(" +
                        "  " +
                        "CASE DescACMast.ACACTID   WHEN  '#ACACTCASH' " +
                        "THEN 0.00 ELSE VOUCHER.CR END " +
                        " ) > 0 " +
                        "    " +
                        "ORDER BY Account.Pname";
            // The config lookup runs after the main text is complete, because its result only
            // appends further keys to the trailing ORDER BY Account.Pname clause.
            ConfigMastDB configData = new ConfigMastDB();
            // The returned value is cast to int. Only the value 1 selects the first ordering
            // below, and any other value falls through to the second.
            int cnfgNGroup = (int)configData.getConfigNByID("#CM547", Settings.userInfo.userId);
            if (cnfgNGroup == 1)
            {
                // Within the same Pname, rows sort first by the sub-account number parts (prefix,
                // number, suffix) and then by the bill number parts. The leading comma continues
                // the ORDER BY list.
                sqlCmd = sqlCmd +
                    ",CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END, " +
                        " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END, "+
                         "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end, " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end";
            }
            else
            {
                // Within the same Pname, rows sort first by the bill number parts and then by the
                // sub-account number parts. Each sort key must match its SELECT expression, or the
                // database rejects the ORDER BY under the GROUP BY.
                sqlCmd = sqlCmd +
                ",CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.pFIX end, " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  0 ELSE Billmast.vCNO end , " +
                        "CASE WHEN Account.ShrinkType<>0 THEN  '' ELSE Billmast.SFIX end, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Pfix END, " +
                        " CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN 0 ELSE ISNULL(AcSub.Vcno,0) END, " +
                        "CASE WHEN Account.ShrinkType<>0 OR Billmast.ShrinkType <>0 THEN '' ELSE AcSub.Sfix END";
            }
            // The connection comes from DataBase and is released by this method, not by
            // ExecuteDataset.
            DataBase objData = new DataBase();
            IDbConnection con = objData.GetConnection();
            try
            {
                // The DataSet is returned while the connection is still open, and the finally
                // block then disposes it, so the caller gets results that are detached from the
                // connection.
                return objData.ExecuteDataset(con, CommandType.Text, sqlCmd);
            }
            finally
            {
                // The null check means a failed GetConnection that returned null does not throw a
                // second error here.
                if (con != null) con.Dispose();
            }
        }

        /// <summary>
        /// The accounts of the final accounts (trading, profit and loss, balance sheet), acmastid
        /// first, in print order.
        /// </summary>
        public DataSet getAcTopTree()
        {
            // Only rows with R=0 and T=0 are returned, unfiltered by location, section or user,
            // and sorted by PrintOrder.
            string strSql = "SELECT AcMastId, Account, AccountK, AcParentId, Type, BalSheet, DrCr, PrintOrder FROM Account WHERE R=0 AND T=0 ORDER BY PrintOrder";
            DataBase myData = new DataBase();
            // The using block disposes the connection after ExecuteDataset returns, including when
            // it throws.
            using (IDbConnection conn = myData.GetConnection())
            {
                return myData.ExecuteDataset(conn, CommandType.Text, strSql);
            }
        }
    }
}
