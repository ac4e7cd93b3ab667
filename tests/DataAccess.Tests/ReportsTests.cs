/*
 * Checks report queries of AccountDB and FinalAcDB against fixtures inserted with plain SQL, each
 * test using ids of its own so that tests do not see one another's rows. Voucher and Account
 * insert minimal rows, and the expected figures are worked out by hand from the fixture amounts
 * and dates. Some tests change the static Settings, which every later call reads; the day-book
 * test restores its change in a finally block.
 */
using System.Data;
using Common;
using DataAccess;
using Xunit;

namespace DataAccess.Tests
{
    public class ReportsTests
    {
        /// <summary>
        /// ac goes into AcMastId, AcHeadId and AcSubId alike, and SecId is always S1. The amounts
        /// go into the SQL unquoted.
        /// </summary>
        private static void Voucher(string id, string bill, string dt, string ac, string desc, decimal dr, decimal cr, string loc, string remark = "")
        {
            Db.Run(string.Format("INSERT INTO Voucher (VoucherId, BillMastId, Dt, AcMastId, AcHeadId, AcSubId, DescAcMastId, Remark, Dr, Cr, LocId, SecId) " +
                "VALUES ('{0}','{1}','{2}','{3}','{3}','{3}','{4}','{5}',{6},{7},'{8}','S1')", id, bill, dt, ac, desc, remark, dr, cr, loc));
        }

        private static void Account(string id, int balSheet)
        {
            // RefAcMastId is always REF and PrintOrder 1; balSheet is chosen per test.
            Db.Run("INSERT INTO Account (AcMastId, Account, BalSheet, RefAcMastId, PrintOrder, Pname) VALUES ('" + id + "','" + id + " name'," + balSheet + ",'REF',1,'P')");
        }

        [Fact]
        public void DayBookSplitsCashFromOtherAndFoldsShrunkBillsInEveryMode()
        {
            Db.Run("INSERT INTO DescACMast VALUES ('DBCASH','#ACACTCASH',0),('DBBANK','#ACACTBANK',0)");
            // DBL has IsCore 0 and DBC has IsCore 1; only DBC's voucher appears in the core query
            // at the end.
            Db.Run("INSERT INTO Loc (LocId, IsCore) VALUES ('DBL',0),('DBC',1)");
            Account("DBA1", 0);
            // DB2 and DB3 have ShrinkType 2 and must fold into one row with an empty BILLMASTID.
            // That row carries DR 30 from the DBCASH voucher, AJDR 20 from the DBBANK one, and
            // voucher numbers 7 to 9 as MINBILLVCNO and MAXBILLVCNO.
            Db.Run("INSERT INTO Billmast (BillMastId, Dt, VcNo, LocId, SecId, ShrinkType) VALUES " +
                "('DB1','2026-04-01',1,'DBL','S1',0),('DB2','2026-04-01',7,'DBL','S1',2),('DB3','2026-04-01',9,'DBL','S1',2),('DB4','2026-04-01',3,'DBC','S1',0)");
            // Vouchers described by DBCASH land in DR and those described by DBBANK in AJDR: DV1
            // gives DR 100 and DV2 gives AJDR 40.
            Voucher("DV1", "DB1", "2026-04-01", "DBA1", "DBCASH", 100, 0, "DBL", "r1");
            Voucher("DV2", "DB1", "2026-04-01", "DBA1", "DBBANK", 40, 0, "DBL", "r2");
            Voucher("DV3", "DB2", "2026-04-01", "DBA1", "DBCASH", 30, 0, "DBL");
            Voucher("DV4", "DB3", "2026-04-01", "DBA1", "DBBANK", 20, 0, "DBL");
            Voucher("DV5", "DB4", "2026-04-01", "DBA1", "DBCASH", 10, 0, "DBC");
            // Users DBU0 to DBU5 each get #CM547 set to their own number, so each getDayBook call
            // below runs under a different mode.
            for (int mode = 0; mode <= 5; mode++)
                Db.Run("INSERT INTO ConfigMast (ConfigMastId, UserId, NValue) VALUES ('#CM547','DBU" + mode + "'," + mode + ")");

            AccountDB accounts = new AccountDB();
            try
            {
                foreach (string customer in new[] { "406", "1" })
                {
                    Settings.companyInfo.aiscustomerID = customer;
                    for (int mode = 0; mode <= 5; mode++)
                    {
                        DataTable rows = accounts.getDayBook("2026-04-01", "2026-04-30", "DBL", "S1", "", "DBU" + mode).Tables[0];
                        // Three rows in every customer and mode: DV1, DV2, and the folded DB2/DB3
                        // row.
                        Assert.Equal(3, rows.Rows.Count);
                        Assert.Single(rows.Select("DR=100 AND AJDR=0 AND REMARKS='r1'"));
                        Assert.Single(rows.Select("DR=0 AND AJDR=40 AND REMARKS='r2'"));
                        Assert.Single(rows.Select("DR=30 AND AJDR=20 AND BILLMASTID='' AND MINBILLVCNO=7 AND MAXBILLVCNO=9"));
                        // Customer 406 drops the VOUCHERID column, and only mode 2 adds slno.
                        Assert.Equal(customer != "406", rows.Columns.Contains("VOUCHERID"));
                        Assert.Equal(mode == 2, rows.Columns.Contains("slno"));
                    }
                }
                // At DBC with the #ALL section, only DV5's 10 is returned.
                DataTable core = accounts.getDayBook("2026-04-01", "2026-04-30", "DBC", "#ALL", "", "DBU0").Tables[0];
                Assert.Equal(10m, core.Rows[0]["DR"]);
                Assert.Single(core.Rows);
            }
            finally
            {
                // Puts the static customer id back to "" so later tests are not affected.
                Settings.companyInfo.aiscustomerID = "";
            }
        }

        [Fact]
        public void FinalAccountStructureHasIncomeExpenseAndReceiptsForms()
        {
            Account("FA1", 0);
            FinalAcDB finalAc = new FinalAcDB();
            DataSet ds = finalAc.getFinalAcDS();
            // Income and Expense tables come back in that order, each keyed by account id, with
            // every account starting at Amount 0 and an empty Tag.
            Assert.Equal(new[] { "Income", "Expense" }, new[] { ds.Tables[0].TableName, ds.Tables[1].TableName });
            DataRow income = ds.Tables["Income"].Rows.Find("FA1");
            Assert.Equal(0m, income["Amount"]);
            Assert.Equal("", income["Tag"]);
            Assert.NotNull(ds.Tables["Expense"].Rows.Find("FA1"));

            // The receipts form has a single table with opBal, Dr, Cr and LinkAcSubID but no
            // Amount.
            DataTable randd = finalAc.getFinalAcRanddDS().Tables[0];
            Assert.Single(finalAc.getFinalAcRanddDS().Tables);
            Assert.False(randd.Columns.Contains("Amount"));
            Assert.Equal(0m, randd.Rows.Find("FA1")["opBal"]);
            Assert.True(randd.Columns.Contains("Dr") && randd.Columns.Contains("Cr") && randd.Columns.Contains("LinkAcSubID"));
        }

        [Fact]
        public void BalanceCountsProfitAndLossFromYearStartAndFiltersBranch()
        {
            Account("AB1", 0);
            Account("AB2", 1);
            // The AcMast row REF, which every fixture account references, holds 1, the isclosed
            // value expected below.
            Db.Run("INSERT INTO AcMast VALUES ('REF',1) ON CONFLICT DO NOTHING");
            Db.Run("INSERT INTO finperiod VALUES ('2025-04-01','2026-03-31')");
            Voucher("AV1", "AB", "2025-03-01", "AB1", "X", 50, 0, "ABL");
            Voucher("AV2", "AB", "2025-05-01", "AB1", "X", 70, 0, "ABX");
            Voucher("AV3", "AB", "2025-03-01", "AB2", "X", 50, 0, "ABL");
            Voucher("AV4", "AB", "2025-05-01", "AB2", "X", 0, 20, "ABL");
            FinalAcDB finalAc = new FinalAcDB();
            Assert.Equal("2025-04-01", finalAc.getYearstartDt("2025-06-30"));

            DataTable all = finalAc.acBalance("account.acmastid IN ('AB1','AB2')", "2025-06-30", "#ALL", "#ALL").Tables[0];
            // AB1 has balSheet 0 and counts only from the year start in finperiod, so AV1 is
            // dropped and AV2's 70 remains. AB2 has balSheet 1 and counts all dates: 50 - 20 = 30.
            Assert.Equal(70m, all.Select("acmastid='AB1'")[0]["Balance"]);
            Assert.Equal(30m, all.Select("acmastid='AB2'")[0]["Balance"]);
            Assert.Equal(1, all.Rows[0]["isclosed"]);

            // With branch ABL and an explicit start before AV1, AB1 counts AV1's 50, and AV2 at
            // ABX is filtered out.
            DataTable branch = finalAc.acBalance("account.acmastid='AB1'", "2025-06-30", "ABL", "S1", "2024-01-01").Tables[0];
            Assert.Equal(50m, branch.Rows[0]["Balance"]);
        }

        [Fact]
        public void TurnoverGivesOpeningDebitsAndCreditsOfThePeriod()
        {
            Account("TO1", 1);
            Account("TO2", 1);
            Voucher("TV1", "TO", "2025-03-01", "TO1", "X", 100, 0, "TOL");
            Voucher("TV2", "TO", "2025-04-10", "TO1", "X", 30, 0, "TOL");
            Voucher("TV3", "TO", "2025-04-20", "TO1", "X", 0, 10, "TOL");
            FinalAcDB finalAc = new FinalAcDB();

            DataTable turnover = finalAc.turnOver("account.acmastid IN ('TO1','TO2')", "2025-04-01", "2025-04-30", "#ALL", "#ALL").Tables[0];
            DataRow to1 = turnover.Select("AcMastId='TO1'")[0];
            // TO1: opening 100 from TV1 before the period, then 30 debit and 10 credit inside it.
            Assert.Equal(new object[] { 100m, 30m, 10m }, new[] { to1["Balance"], to1["RandD_Dr"], to1["RandD_Cr"] });
            DataRow to2 = turnover.Select("AcMastId='TO2'")[0];
            // TO2 has no vouchers yet still gets a row, with zeros.
            Assert.Equal(new object[] { 0m, 0m, 0m }, new[] { to2["Balance"], to2["RandD_Dr"], to2["RandD_Cr"] });
            // The overload taking 1 in place of a condition still returns TO1 at TOL with opening
            // 100.
            Assert.Single(finalAc.turnOver(1, "2025-04-01", "2025-04-30", "TOL", "#ALL").Tables[0].Select("AcMastId='TO1' AND Balance=100"));

            DataTable withOpening = finalAc.turnOverRandD("AcMastId='TO1'", "2025-04-01", "2025-04-30", "#ALL", "#ALL", true).Tables[0];
            Assert.Equal(new object[] { 100m, 30m, 10m }, new[] { withOpening.Rows[0]["OpBal"], withOpening.Rows[0]["Dr"], withOpening.Rows[0]["Cr"] });
            // With the last flag false the OpBal column is absent, and Dr still holds only the
            // period's 30.
            DataTable without = finalAc.turnOverRandD("AcMastId='TO1'", "2025-04-01", "2025-04-30", "#ALL", "#ALL", false).Tables[0];
            Assert.False(without.Columns.Contains("OpBal"));
            Assert.Equal(30m, without.Rows[0]["Dr"]);
        }

        [Fact]
        public void TrialBalancePutsEachBalanceOnItsSide()
        {
            Account("TB1", 1);
            Account("TB2", 0);
            Voucher("BV1", "TB", "2025-05-01", "TB1", "X", 80, 0, "TBL");
            Voucher("BV2", "TB", "2025-05-01", "TB2", "X", 0, 80, "TBL");
            Voucher("BV3", "TB", "2025-03-01", "TB2", "X", 0, 99, "TBL");
            Settings.locationInfo.yearStartDt = "2025-04-01";
            // The year start comes from Settings.locationInfo, set just above. TB1's debit of 80
            // lands in dr and TB2's credit of 80 in cr. BV3's 99 is before the year start on a
            // balSheet 0 account, so TB2's cr is 80, not 179.
            DataTable rows = new FinalAcDB().getTrialBalance("2025-06-30", "TBL", null, "", "").Tables[0];
            Assert.Equal(2, rows.Rows.Count);
            Assert.Equal(new object[] { 80m, 0m }, new[] { rows.Select("acmastid='TB1'")[0]["dr"], rows.Select("acmastid='TB1'")[0]["cr"] });
            Assert.Equal(new object[] { 0m, 80m }, new[] { rows.Select("acmastid='TB2'")[0]["dr"], rows.Select("acmastid='TB2'")[0]["cr"] });
        }

        [Fact]
        public void NetProfitAtYearStartReadsVouchersUpToBookBeginAndYearwiseAfter()
        {
            Db.Run("INSERT INTO Loc (LocId, IsHo, BookBeginDt) VALUES ('NPH',1,'2025-04-01'),('NPB',0,'2024-04-01')");
            Voucher("NV1", "NP", "2024-03-31", "#ACMASPANDLAC", "X", 100, 500, "NPB");
            Voucher("NV2", "NP", "2024-04-02", "#ACMASPANDLAC", "X", 0, 1000, "NPB");
            Db.Run("INSERT INTO ywise (ywiseId, Dt, LocId, SecId, AcMastId, Dr, Cr) VALUES ('NY1','2025-03-31','NPB','S1','#ACMASPANDLAC',0,900)");
            FinalAcDB finalAc = new FinalAcDB();
            // Each location returns its own BookBeginDt, whether it is the head office or a
            // branch.
            Assert.Equal("2025-04-01", finalAc.getHoBookBeginDt("NPH"));
            Assert.Equal("2024-04-01", finalAc.getHoBookBeginDt("NPB"));

            // The year start equals NPB's book begin, so only NV1 before it counts: 500 - 100 =
            // 400. NV2's 1000 is not read.
            Assert.Equal(400m, finalAc.opNetProfitAtYearStart("2024-04-01", "NPB", "#ALL", "2020-01-01"));
            // From the next year start the ywise row's 900 is used instead of vouchers, with or
            // without section and location filters. A year with no ywise row gives 0.
            Assert.Equal(900m, finalAc.opNetProfitAtYearStart("2025-04-01", "NPB", "S1", "2020-01-01"));
            Assert.Equal(900m, finalAc.opNetProfitAtYearStart("2025-04-01", "#ALL", "#ALL", "2026-01-01"));
            Assert.Equal(0m, finalAc.opNetProfitAtYearStart("2026-04-01", "NPB", "#ALL", "2020-01-01"));
        }

        [Fact]
        public void ProfitCarriedToNextYearIsPostedUpdatedListedAndDeleted()
        {
            FinalAcDB finalAc = new FinalAcDB();
            // An empty ywise DataSet is filled by hand and posted inside a transaction that the
            // test commits itself.
            DataSet ds = finalAc.getYwiseEmptyDS();
            DataRow row = ds.Tables["ywise"].NewRow();
            row["ywiseId"] = "YW1";
            row["Dt"] = new System.DateTime(2027, 3, 31);
            row["LocId"] = "YWL";
            row["AcMastId"] = "#ACMASPANDLAC";
            row["Cr"] = 200m;
            ds.Tables["ywise"].Rows.Add(row);

            DataBase db = new DataBase();
            using (IDbConnection conn = db.GetConnection())
            {
                IDbTransaction tran = conn.BeginTransaction();
                Assert.True(finalAc.post(ds, EntryEnum.Add, tran));
                tran.Commit();
            }
            Assert.Equal("YW1", finalAc.getProfitNextYearByDtLoc("2027-03-31", "YWL"));
            // The post queued the row in HOData inside the same transaction.
            Assert.Equal(1L, Db.Scalar("SELECT count(*) FROM HOData WHERE TableName='ywise' AND RecId='YW1'"));

            // executeUpdateCmd runs the given SQL text; the list then shows Cr 250.
            finalAc.executeUpdateCmd("UPDATE ywise SET Cr=250 WHERE ywiseId='YW1'");
            Assert.Equal(250m, finalAc.getProfitNextYearList("LocId='YWL'").Tables[0].Rows[0]["Cr"]);
            // The row reads back with R=0 and T=0, although the test never set them.
            Assert.Single(finalAc.getProfitNextYearList().Tables[0].Select("ywiseId='YW1' AND R=0 AND T=0"));

            using (IDbConnection conn = db.GetConnection())
            {
                IDbTransaction tran = conn.BeginTransaction();
                // Deleting by date and location inside a committed transaction leaves no id for
                // that pair.
                finalAc.DeleteYwisebyLocid("2027-03-31", "YWL", tran);
                tran.Commit();
            }
            Assert.Equal("", finalAc.getProfitNextYearByDtLoc("2027-03-31", "YWL"));
        }

        [Fact]
        public void ProvisionEntriesFollowTypeBranchAndProfitAndLossGrouping()
        {
            Db.Run("INSERT INTO ProvTrMast VALUES ('PM1','2025-04-01','2025-06-30','PVL','PVS','#401'),('PM2','2025-04-01','2025-06-30','PVX','PVS','#403')");
            Db.Run("INSERT INTO ProvTrDet (ProvTrDetId, ProvTrMastId, EffectCode, IncomeExpAcMastId, BalsheetAcMastId, Dr, Cr) VALUES " +
                "('PD1','PM1','E','IE1','BS1',10,0),('PD2','PM1','E','IE1','BS2',5,0),('PD3','PM2','E','IE2','BS1',0,7)");
            FinalAcDB finalAc = new FinalAcDB();

            // Type 1 with #ALL returns PM1's two details; type 0 below returns PM2's row, and type
            // 2 returns nothing.
            DataTable provisions = finalAc.GetProvisionEntry("2025-04-01", "2025-06-30", "#ALL", "#ALL", 1).Tables["ProvTrDet"];
            Assert.Equal(2, provisions.Rows.Count);
            Assert.Equal(10m, provisions.Select("BalsheetAcMastID='BS1'")[0]["Dr"]);

            // With the last flag, rows are grouped without the balance-sheet column: PD1's 10 plus
            // PD2's 5 gives one row of 15.
            DataTable pl = finalAc.GetProvisionEntry("2025-04-01", "2025-06-30", "PVL", "PVS", 1, true).Tables["ProvTrDet"];
            Assert.False(pl.Columns.Contains("BalsheetAcMastID"));
            Assert.Equal(15m, pl.Rows[0]["Dr"]);
            Assert.Single(pl.Rows);

            Assert.Equal(7m, finalAc.GetProvisionEntry("2025-04-01", "2025-06-30", "#ALL", "PVS", 0).Tables["ProvTrDet"].Rows[0]["Cr"]);
            // PVX holds only PM2, so branch PVX with type 1 finds nothing.
            Assert.Empty(finalAc.GetProvisionEntry("2025-04-01", "2025-06-30", "PVX", "#ALL", 1).Tables["ProvTrDet"].Rows);
            Assert.Empty(finalAc.GetProvisionEntry("2025-04-01", "2025-06-30", "#ALL", "#ALL", 2).Tables["ProvTrDet"].Rows);
        }

        [Fact]
        public void ReportLinksStockAccountsAndNextFinancialYear()
        {
            FinalAcDB finalAc = new FinalAcDB();
            // With no Trig_CurAc rows the next year is ""; after the insert it is one more than
            // the largest year held.
            Assert.Equal("", finalAc.getTopFinYr());
            // RL3 has 2 in its sixth column and is left out. The rest come back ordered by their
            // fifth column, RL1 before RL2, not in insert order.
            Db.Run("INSERT INTO repaclink VALUES ('RL2','RLA','Second','SecondK',2,0,0),('RL1','RLA','First','FirstK',1,0,0),('RL3','RLA','Gone','GoneK',3,2,0)");
            Db.Run("INSERT INTO repaclinkdet VALUES ('RL1','H1','RLA',0,0),('RL1','H2','RLA',0,0)");
            Db.Run("INSERT INTO Account (AcMastId, Account, AcActId) VALUES ('CS1','Closing stock','#STOCKINHAND')");
            Db.Run("INSERT INTO Trig_CurAc VALUES (2024),(2025)");

            DataSet links = finalAc.GetRepaclinkDS("RLA");
            Assert.Equal(new object[] { "RL1", "RL2" }, new[] { links.Tables["REPACLINK"].Rows[0][0], links.Tables["REPACLINK"].Rows[1][0] });
            Assert.Equal(2, links.Tables["REPACLINK"].Rows.Count);
            Assert.Equal(2, links.Tables["REPACLINKDet"].Rows.Count);
            Assert.Equal("Closing stock", finalAc.getClStockAcList().Tables[0].Rows[0]["Account"]);
            Assert.Equal("2026", finalAc.getTopFinYr());
        }
    }
}
