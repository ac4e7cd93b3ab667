/*
 * Builds and runs one SQL Server query that returns a day book: rows from a day-book view for a
 * date range, optionally narrowed to one location and section, grouped so that entries flagged by
 * the shrink columns collapse into summary lines with their debit and credit amounts totalled.
 * Before building the SQL, the method reads a per-user configuration number and a location flag.
 * The number picks extra select, group and sort columns, and the flag picks which view to read.
 * The SQL is assembled as a select list, then a matching GROUP BY list, then an ORDER BY tail, and
 * every conditional fragment in one list has a partner in the others. The finished text runs
 * through the shared database helper, and its connection is disposed whether or not the query
 * succeeds.
 */
#region Using Directives
using System;
using System.Data;
using System.Data.SqlClient;



using Common;
#endregion
namespace DataAccess
{
    public partial class AccountDB
    { 
        /// <summary>
        /// Returns the grouped day-book rows as a DataSet. fromDate and toDate are placed in the
        /// SQL as quoted literals and compared with Dt, so they must be in a form the server can
        /// compare against that column. Passing "#ALL" for locId or secId switches that filter off.
        /// strUserID is used only for the configuration lookup. Any query or connection error
        /// propagates to the caller after the connection is disposed.
        /// </summary>
        public DataSet getDayBook(string fromDate, string toDate, string locId, string secId ,string condiString,string strUserID)
        {
           
            // "1=1" keeps the WHERE clause valid when both filters are "#ALL", because the code
            // always appends "AND " plus condi after the date range.
            string condi = "1=1";

            // This replaces condi instead of appending to it, so the location test becomes the
            // first term. A null locId is not "#ALL", so it is turned into LocId ='' and matches
            // only empty ids. Doubling single quotes keeps the value inside its literal: A'1
            // becomes 'A''1'.
            if (locId != "#ALL")
                condi = "LocId ='" + (locId ?? "").Replace("'", "''") + "'";
            // The section test is appended with AND. With locId "#ALL" and secId S1, condi becomes
            // "1=1 AND SecId ='S1'". With both set, it becomes "LocId ='L1' AND SecId ='S1'".
            if (secId != "#ALL")
                condi = condi + " AND SecId ='" + (secId ?? "").Replace("'", "''") + "'";
        

            // This text goes directly after the view name in the FROM clause, so it must be
            // something SQL Server accepts in that position, or an empty string.
            string dbNoLockString = Common.Settings.dbNoLockString;


            ConfigMastDB configMastDB = new ConfigMastDB();
            // The value returned here drives the rest of the method. 2 adds an slno column, 3 adds
            // VCTYPEID, 4 and 5 add BILLTYPEPNAME, and other values add no extra column. The ORDER
            // BY tail also differs for 1, 2, 3, 4, 5 and any other value.
            int devSlno = (int)configMastDB.getConfigNByID("#CM547", strUserID); //serial no device or user wise printing.

            LocDB locDB = new LocDB();
            // locId is passed here unchanged, so this call also receives "#ALL" when no location
            // filter is set. Only the result 1 selects the core view. Any other result reads
            // DayBookView.
            int isCore = locDB.getIsCore(locId);

            // Most columns follow one pattern: a CASE tests the shrink flags and returns '' or 0
            // when a row is to be merged, or the real value otherwise. Because the grouping uses
            // the same expressions, merged rows for one date and account fall into a single group.
            // The test is true when AcShrinkType is nonzero, when VouchShrinkType is 1, when it is
            // 2 with a nonzero Dr, or 3 with a nonzero Cr, or when BillShrinkType is 2 or 4, or 1
            // or 3 on a cash row.
            string strSql = "SELECT DT,ACMASTID, CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE UC END As UC, CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE UN END As UN, CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AP END As AP, CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN ACMASTID ELSE ACHEADID END As ACHEADID, CASE WHEN AcShrinkType=1  OR VouchShrinkType = 1 or  (AcShrinkType=0 AND VouchShrinkType = 2 and Dr <> 0)  or (AcShrinkType=0 AND VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN AcMastId ELSE  CASE WHEN AcShrinkType=2 OR  (AcShrinkType=0 AND VouchShrinkType = 2 and Dr <> 0)  or (AcShrinkType=0 AND VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN AcHeadId ELSE AcSubId END END As ACSUBID,";

            // Only one of BillmastID or VOUCHERID goes in the select list. The branch at the GROUP
            // BY must make the same choice, because SQL Server rejects a grouped query whose plain
            // select expressions are missing from GROUP BY.
            if (Common.Settings.companyInfo.aiscustomerID == "406")
            {
                // This blanks the bill master id under the full shrink test, so merged rows share
                // an empty value instead of splitting into one group per bill.
                strSql += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE BillMastID  end AS BillmastID,";
            }
            else
            {
                // The voucher id is blanked under the same full shrink test, so merged rows do not
                // split into one group per voucher.
                strSql += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE VOUCHERID  end AS VOUCHERID,";
            }


            // The extra column added here must match the GROUP BY fragment chosen for the same
            // devSlno value further down. For 2, slno becomes 0 on merged rows, so merged rows are
            // not split by serial number.
            if (devSlno == 2) //serial no device or user wise printing.
            {
                strSql += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE slno  end  as slno ,";
            }
            else
            {
                // Unlike the slno column, this test and the BILLTYPEPNAME test below leave out the
                // voucher conditions. A row merged only by VouchShrinkType therefore keeps its own
                // vctypeid and stays in its own group.
                if (devSlno == 3) //serial no device or user wise printing.
                {
                    strSql += " CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE vctypeid end AS VCTYPEID,";
                }
                else
                {
                    // Both 4 and 5 add BILLTYPEPNAME. They differ only in the ORDER BY tail chosen
                    // later.
                    if (devSlno == 4 || devSlno == 5) //serial no device or user wise printing.
                    {
                        strSql += " CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE BILLTYPEPNAME END AS BILLTYPEPNAME,";
                    }
                }
            }

            // This finishes the select list. Narration's test omits BillShrinkType 4, so narration
            // survives on those rows. Account-detail columns (ACNO, ShortAc, AcSub parts, Name,
            // party and member numbers) are blanked only for AcShrinkType 1 or 2 plus the voucher
            // and bill cases. ACHEADPFIX becomes ' As per details ' for AcShrinkType 1 but not for
            // 2. SecName is filled only for BillShrinkType 3 cash rows or 4. Cash rows are summed
            // into DR/CR and other rows into AJDR/AJCR: a group with cash Dr 100 and non-cash Dr
            // 40 gives DR 100 and AJDR 40.
            strSql += " CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE ABRIVATION END AS ABRIVATION, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH')   THEN '' ELSE Narration END AS NARRATION, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE BillmastId END AS BILLMASTID, ACCOUNT,ACCOUNTK,PrintOrder,Pname, CASE WHEN AcShrinkType=1  OR VouchShrinkType =1  OR (VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN ' As per details '  ELSE ACHEADPFIX END AS ACHEADPFIX, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE ACNO END AS ACNO, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE ShortAc END AS ShortAc, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0) OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubPfix END AS AcSubPfix, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubPzero END AS AcSubPzero, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE ISNULL(AcSubVcNo,0) END AS AcSubVcNo, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubSfix END AS AcSubSfix, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE Name END AS NAME , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE NameK END AS NAMEK , CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE REMARKS END AS REMARKS, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BillNo end AS BILLNO, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLPFIX end AS BILLPFIX, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  0 ELSE BILLVCNO end AS BILLVCNO, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLSFIX end AS BILLSFIX, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE MId end As MID, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE SecId end As SecID, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE LocId end As LocID, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE PhId end As PhId, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE PartyNoPfix  end As PartyNoPfix, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE PartyNoVcno  end As PartyNoVcno, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE PartyNoSfix  end As PartyNoSfix, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE PartyNo  end As PartyNo, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE MemHdPfix  end As MemHdPfix, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE MemNoVcNo  end As MemNoVcNo, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE MemberNo  end As MemberNo, CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE CqLeafNo END AS CqLeafNo, CASE WHEN (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN Secname ELSE '' END AS SecName, CASE WHEN (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN SecnameK ELSE '' END AS SecNameK, SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN DR ELSE 0.00 END ) AS DR, SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN 0.00 ELSE DR END ) AS AJDR, SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN CR ELSE 0.00 END ) AS CR, SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN 0.00 ELSE CR END ) AS AJCR,  MIN(CASE WHEN (BillShrinkType = 1 and DescAcActId = '#ACACTCASH') or (BillShrinkType = 2) OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4) then BILLVCNO else 0 END ) AS MINBILLVCNO, MAX(CASE WHEN (BillShrinkType = 1 and DescAcActId = '#ACACTCASH') or (BillShrinkType = 2) OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4) then BILLVCNO else 0 END ) AS MAXBILLVCNO ";

            // Both views must expose every column named in the select, group and order lists,
            // because the rest of the SQL is identical for either source.
            if (isCore == 1)
            {
                // The no-lock text is appended straight after the view name, with a space before
                // it.
                strSql = strSql + " FROM DayBookViewCore " + dbNoLockString;
            }
            else
            {
                // Same text as the core branch; only the view name differs.
                strSql = strSql + " FROM DayBookView " + dbNoLockString;
            }
            // The date range is inclusive at both ends. Grouping starts with Dt and AcMastId, then
            // repeats the ACHEADID and ACSUBID expressions exactly as selected. Trace for ACSUBID
            // with AcShrinkType 2, VouchShrinkType 2 and Dr 50: the first test fails, because
            // AcShrinkType is not 1, VouchShrinkType is not 1, and the voucher terms need
            // AcShrinkType 0. The inner test then matches AcShrinkType=2, so the row groups under
            // AcHeadId.
            strSql = strSql + " WHERE Dt >= '" + (fromDate ?? "").Replace("'", "''") + "' AND Dt<='" + (toDate ?? "").Replace("'", "''") + "' AND " + condi + " GROUP BY Dt,AcMastId,  CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN ACMASTID ELSE ACHEADID END , CASE WHEN AcShrinkType=1  OR VouchShrinkType = 1  OR (AcShrinkType=0 AND VouchShrinkType = 2 and Dr <> 0)  or (AcShrinkType=0 AND VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN AcMastId ELSE   CASE WHEN AcShrinkType=2 OR  (AcShrinkType=0 and VouchShrinkType = 2 and Dr <> 0)  or (AcShrinkType=0 and VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN AcHeadId ELSE AcSubId END END ,";

            // This is the partner of the BillmastID/VOUCHERID choice in the select list. The two
            // conditions must stay identical, or the query fails to compile on the server.
            if (Common.Settings.companyInfo.aiscustomerID == "406")
            {
                // Grouping on the same expression as the select keeps merged rows, which all carry
                // '', in a single group.
                strSql += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE BillmastID  end  , ";
            }
            else
            {
                // This repeats the VOUCHERID expression from the select list exactly.
                strSql += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE VOUCHERID  end  , ";
            }

            // These branches mirror the select-list branches for devSlno 2, 3, 4 and 5. Value 1
            // and other values added no column there, so nothing is added here either.
            if (devSlno == 2) //serial no device or user wise printing.
            {
                // This repeats the slno expression, including the 0 for merged rows, so each
                // unmerged serial number stays a separate group.
                strSql += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE slno  end  , ";
            }
            else
            {
                if (devSlno == 3) //serial no device or user wise printing.
                {
                    // This repeats the vctypeid expression, without the voucher conditions,
                    // exactly as selected.
                    strSql += " CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE vctypeid end,";
                }
                else
                {
                    // The BILLTYPEPNAME fragment is shared by 4 and 5, matching the single
                    // select-list branch for those values.
                    if (devSlno == 4 || devSlno == 5) //serial no device or user wise printing.
                    {
                        // Each fragment here ends with a comma, because the next block continues
                        // the GROUP BY list.
                        strSql += " CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE BILLTYPEPNAME END ,";
                    }
                }
            }

            // This completes the GROUP BY, with each remaining non-aggregate select expression
            // repeated. It then adds HAVING and starts the sort. The HAVING clause drops a group
            // whose four totals add up to zero or less, for example a group where every Dr and Cr
            // is 0. MINBILLVCNO and MAXBILLVCNO give the range of bill numbers folded into a
            // merged line. Rows outside the bill conditions add 0, so the minimum can be 0 when
            // such rows share a group. Sorting starts with Pname, and the tails below begin with a
            // comma to add further keys.
            strSql += " CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) OR (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE UC END , CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE UN END , CASE WHEN AcShrinkType<>0 OR VouchShrinkType =1 or ( VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AP END , CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE ABRIVATION  END ,  CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH')   THEN '' ELSE Narration END ,  CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE BillmastId END ,  Account,AccountK,PrintOrder,Pname,  CASE WHEN AcShrinkType=1  OR VouchShrinkType =1  OR (VouchShrinkType = 2 and Dr <> 0) or (VouchShrinkType = 3 and Cr <> 0) OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN ' As per details '  ELSE ACHEADPFIX END, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE ACNO END ,  CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE ShortAc END , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubPfix END , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE ISNULL(AcSubVcNo,0) END , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubSfix END , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE Name END  ,  CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE NameK END  ,  CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE REMARKS END ,  CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BillNo end ,  CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLPFIX end , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubPzero END , CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  0 ELSE BILLVCNO end , CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLSFIX end , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE PartyNoPfix  end , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE PartyNoVcno  end , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE PartyNoSfix  end , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE PartyNo end , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE MemHdPfix  end , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE MemNoVcNo  end , CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE MemberNo  end , CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE CqLeafNo END , CASE WHEN (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN Secname ELSE '' END , CASE WHEN (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN SecnameK ELSE '' END, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE MId end,  CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE SecId End,  CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE LocId end, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE PhId end  HAVING SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN DR ELSE 0.00 END ) +  SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN 0.00 ELSE DR END ) +  SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN CR ELSE 0.00 END ) +  SUM(CASE DescAcActId WHEN  '#ACACTCASH' THEN 0.00 ELSE CR END ) > 0 ORDER BY Pname";

            // Each ORDER BY tail reuses grouped expressions or aggregates, because a grouped query
            // can only sort on those. Value 1 sorts by account sub prefix, number and suffix, and
            // then by bill prefix, number and suffix.
            if (devSlno == 1) //serial no device or user wise printing.
            {
                // The AcSubVcNo key wraps the value in ISNULL with 0, as in the select list, so
                // the expression matches its GROUP BY form.
                strSql += ", CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubPfix END,  CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE ISNULL(AcSubVcNo,0) END, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubSfix END, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLPFIX end, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  0 ELSE BILLVCNO end , CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLSFIX end";
            }
            else
            {
                // Value 2 sorts by bill prefix, number and suffix first, and then by slno, which
                // is 0 for merged rows.
                if (devSlno == 2) //serial no device or user wise printing.
                {
                    // Every key here matches a GROUP BY expression for devSlno 2, including the
                    // slno CASE added earlier for this value.
                    strSql += ", CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLPFIX end, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  0 ELSE BILLVCNO end , CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLSFIX end, CASE WHEN AcShrinkType<>0 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE slno  end";
                }
                else
                {
                    // Value 3 sorts by vctypeid first, then by account sub parts, then by bill
                    // parts.
                    if (devSlno == 3) //serial no device or user wise printing.
                    {
                        // The vctypeid key is valid only because the GROUP BY branch for 3 added
                        // the same expression.
                        strSql += ", CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE vctypeid end, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubPfix END,  CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE ISNULL(AcSubVcNo,0) END, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubSfix END,  CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLPFIX end, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  0 ELSE BILLVCNO end , CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLSFIX end";
                    }
                    else
                    {
                        // Value 4 sorts by BILLTYPEPNAME, then by bill prefix, number and suffix.
                        if (devSlno == 4) //serial no device or user wise printing.
                        {
                            // BILLTYPEPNAME can be a sort key here because both the select and
                            // GROUP BY branches for 4 and 5 added it.
                            strSql += ", CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE BILLTYPEPNAME END, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLPFIX end, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  0 ELSE BILLVCNO end , CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLSFIX end"; 
                        }
                        else
                        {
                            // Value 5 sorts by BILLTYPEPNAME and then by the group totals SUM(CR)
                            // and SUM(DR). Aggregates are allowed in ORDER BY even though they are
                            // not grouped.
                            if (devSlno == 5) //serial no device or user wise printing.
                            {
                                // SUM(CR) and SUM(DR) add up both cash and non-cash amounts,
                                // unlike the selected DR and CR columns, which hold cash amounts
                                // only.
                                strSql += ", CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE BILLTYPEPNAME END,SUM(CR),SUM(DR)"; 
                            }
                            else
                            {
                                // Any other value, including 0, sorts by bill prefix, number and
                                // suffix and then by account sub parts. This is the reverse of the
                                // key order used for 1.
                                strSql += ", CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLPFIX end, CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  0 ELSE BILLVCNO end , CASE WHEN AcShrinkType<>0  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN  '' ELSE BILLSFIX end, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubPfix END,  CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN 0 ELSE ISNULL(AcSubVcNo,0) END, CASE WHEN AcShrinkType = 1 OR AcShrinkType=2 OR VouchShrinkType = 1 OR (VouchShrinkType = 2 and Dr <> 0)  or (VouchShrinkType = 3 and Cr <> 0)  OR (BillShrinkType = 1 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 2)  OR (BillShrinkType = 3 AND DescAcActId = '#ACACTCASH') OR (BillShrinkType = 4)  THEN '' ELSE AcSubSfix END"; 
                            }
                        }
                    }
                }
            }

            
            // The helper supplies both the connection and the execution call. The connection it
            // hands back is owned and disposed here.
            DataBase db = new DataBase();
            // The connection is fetched before the try block, so a failure here leaves nothing to
            // dispose and propagates at once.
            IDbConnection cn = db.GetConnection();
            DataSet dtst;
            // dtst is assigned only if execution succeeds. On failure the exception leaves the
            // method after the finally block runs, so no partial DataSet is returned.
            try
            {
                // The statement runs as plain command text with no parameters. Every value has
                // already been built into strSql.
                dtst = db.ExecuteDataset(cn, CommandType.Text, strSql);
            }
            finally
            {
                // The null check covers a helper that returns no connection. Disposal happens on
                // both success and failure.
                if (cn != null)
                    cn.Dispose();
            }
            // The DataSet holds whatever tables the helper filled. With the HAVING filter, it can
            // contain no rows when every group totals zero.
            return dtst;
        }
    }
}
