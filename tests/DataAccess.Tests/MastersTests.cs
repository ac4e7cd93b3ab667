/*
 * Runs master-data classes end to end against the database. A FormDS is posted through add, edit
 * and delete, then the track and head-office rows it leaves are counted. A failed post must roll
 * back and carry its DataSet. Further checks cover GodDB listing, the IFSC text search that
 * reports the column it matched, and DALHelper running free SQL text.
 */
using System.Data;
using Common;
using DataAccess;
using Xunit;

namespace DataAccess.Tests
{
    public class MastersTests
    {
        [Fact]
        public void GodCategoryListsLiveRowsOnly()
        {
            Db.Run("INSERT INTO GodCategory VALUES ('GC1','Gold',0,0),('GC2','Silver',2,0)");
            DataTable rows = new GodDB().getGodCategory().Tables[0];
            // GC2 differs from GC1 only by a 2 in its third column, and it must not be listed.
            Assert.Single(rows.Select("GodCategoryId='GC1' AND name='Gold'"));
            Assert.Empty(rows.Select("GodCategoryId='GC2'"));
        }

        [Fact]
        public void FormIsAddedEditedAndDeletedWithTrackAndHeadOfficeRows()
        {
            FormDB forms = new FormDB();
            FormDS added = new FormDS();
            // Only FormId and Remark are given; R and T stay empty until posting.
            added.Tables["Form"].Rows.Add("FRM1", "first");
            Assert.True(forms.post(added, EntryEnum.Add));
            Assert.Equal("first", forms.getFormIDIsExist("FRM1"));

            FormDS edited = new FormDS();
            forms.fillByID(edited, "FRM1");
            edited.Tables["Form"].Rows[0]["Remark"] = "second";
            forms.post(edited, EntryEnum.Edit);
            DataTable found = forms.getByCondi("FormId='FRM1'").Tables[0];
            Assert.Equal("second", found.Rows[0]["Remark"]);
            // getByCondi returns a FormName column that holds the id.
            Assert.Equal("FRM1", found.Rows[0]["FormName"]);

            FormDS deleted = new FormDS();
            forms.fillByID(deleted, "FRM1");
            forms.post(deleted, EntryEnum.Delete);
            Assert.Equal("", forms.getFormIDIsExist("FRM1"));
            Assert.Empty(forms.getByCondi("FormId='FRM1'").Tables[0].Rows);

            // Each post leaves one UpdateTrack row with a TNO, in Add, Edit, Delete order. HOData
            // holds three distinct TNOs, so each post draws a new transaction number.
            Assert.Equal("Add,Edit,Delete", Db.Scalar("SELECT string_agg(Entry, ',' ORDER BY UpdateTrackId) FROM UpdateTrack WHERE RecId='FRM1' AND TNO IS NOT NULL"));
            Assert.Equal(3L, Db.Scalar("SELECT count(DISTINCT TNO) FROM HOData WHERE TableName='Form' AND RecId='FRM1'"));
        }

        [Fact]
        public void FormPostFailureRollsBackAndCarriesTheDataSet()
        {
            FormDB forms = new FormDB();
            FormDS first = new FormDS();
            first.Tables["Form"].Rows.Add("FRM2", "one");
            forms.post(first, EntryEnum.Add);

            FormDS again = new FormDS();
            again.Tables["Form"].Rows.Add("FRM2", "two");
            // Adding FRM2 again fails on the key. The exception carries the exact DataSet that was
            // passed in, and UpdateTrack still holds only the first post's row, so the failed
            // post's log was rolled back.
            DALException err = Assert.Throws<DALException>(() => forms.post(again, EntryEnum.Add));
            Assert.Same(again, err.DataSet);
            Assert.Equal(1L, Db.Scalar("SELECT count(*) FROM UpdateTrack WHERE RecId='FRM2'"));
        }

        [Fact]
        public void IfscCodeIsFoundByAnyTypedColumnAndByCondition()
        {
            Db.Run("INSERT INTO IFSCCodeList VALUES ('IFQA0000001','BKQ BANK','BRQ MAIN','MQ1'),('IFQB0000002','OTHER','BRQ EAST','MQ2')");
            IFSCCodeDB ifsc = new IFSCCodeDB();
            Assert.Single(ifsc.getIFSCCodeByTypedText("BRQ EAST").Tables[0].Rows);
            Assert.Equal(2, ifsc.getIFSCCODELISTByCondi("BranchName LIKE 'BRQ%'").Tables[0].Rows.Count);

            string column;
            // The typed text is matched against the id, bank name, branch name and MICR columns.
            // The column the match came from is reported upper-cased, and no match gives "" and no
            // rows.
            Assert.Equal(2, ifsc.getIFSCCODELIST("IFQ", "1=1", out column).Tables[0].Rows.Count);
            Assert.Equal("IFSCMASTID", column);
            Assert.Equal("IFQA0000001", ifsc.getIFSCCODELIST("BKQ", "1=1", out column).Tables[0].Rows[0]["IFSCMastId"]);
            Assert.Equal("BKNAME", column);
            Assert.Equal("IFQB0000002", ifsc.getIFSCCODELIST("BRQ E", "1=1", out column).Tables[0].Rows[0]["IFSCMastId"]);
            Assert.Equal("BRANCHNAME", column);
            Assert.Single(ifsc.getIFSCCODELIST("MQ2", "1=1", out column).Tables[0].Rows);
            Assert.Equal("MICRCODE", column);
            Assert.Empty(ifsc.getIFSCCODELIST("NOWHERE", "1=1", out column).Tables[0].Rows);
            Assert.Equal("", column);
        }

        [Fact]
        public void AnySqlTextRunsAndReturnsRows()
        {
            DALHelper helper = new DALHelper();
            helper.excuteAnyNonQuerySqlCommandString("INSERT INTO Sec VALUES ('SQ1','Main','MainK')");
            Assert.Equal("Main", helper.excuteAnySqlCommandString("SELECT Secname FROM Sec WHERE SecId='SQ1'").Tables[0].Rows[0][0]);
        }
    }
}
