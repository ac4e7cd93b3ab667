/*
 * Loads and saves rows of the Form table. post stamps each non-deleted row with one number from
 * TranDB.getTranNo and prepares the DataSet. It then runs TrackUpdate, UpdateDataset and
 * UpdateDataForHO in that order on a single ReadCommitted transaction and commits once all three
 * succeed. The lookup methods each run one query and return a remark or the matching forms.
 */
using System;
using System.Data;

namespace DataAccess
{
    public class FormDB
    {
        public FormDB()
        {
           
        }

        public void fillByID(DataSet ds,string formId)
        {
            DataBase myData = new DataBase();
            using (IDbConnection conn = myData.GetConnection())
            {
                myData.FillDatasetByID(ds,conn,"FormId",formId);
            }

        }


        /// <summary>
        /// Any failure, including one in the commit, is wrapped in DALException carrying the
        /// DataSet. Commit is only reached when every step succeeds, and the using block disposes
        /// the connection either way.
        /// </summary>
        public bool post(Common.FormDS formDS, Common.EntryEnum entry)
        {
            try
            {
                DataBase myData = new DataBase();
                replaceTranNo(formDS);
                myData.prepareDsForUpdation(formDS,"Form",entry);
               
                using (IDbConnection conn = myData.GetConnection())
                {
                    IDbTransaction tran = conn.BeginTransaction(IsolationLevel.ReadCommitted);


                    myData.TrackUpdate(formDS, entry, tran,"Form", "FormId");
                    myData.UpdateDataset(formDS, entry, tran,"Form", "FormId");
                    myData.UpdateDataForHO(formDS, entry, tran, "Form", "FormId");
                    
                    tran.Commit();
                }
                
                return true;
            }
            catch (Exception err)
            {
                throw new Common.DALException("Updataion failure",err,formDS );
            }
        }

        /// <summary>
        /// All rows in one post get the same number. Deleted rows are skipped because writing a
        /// column of a deleted DataRow throws.
        /// </summary>
        private void replaceTranNo(DataSet ds)
        {
            string tnoStr = TranDB.getTranNo();
            foreach (DataRow dr in ds.Tables["Form"].Rows)
            {
                if (dr.RowState != DataRowState.Deleted)
                {
                    dr["TNO"]=tnoStr;
                }
            }
        }

        /// <summary>
        /// Returns the Remark of the Form row with R and T zero and this FormId. Returns an empty
        /// string when no row matches or the remark is NULL.
        /// </summary>
        public string getFormIDIsExist(string formId)
        {

            DataBase myData = new DataBase();

            string safeFormId = formId == null ? string.Empty : formId.Replace("'", "''");
            string strSql = "SELECT Remark FROM Form where Form.R=0 and Form.T=0 and Form.FormId='" + safeFormId + "'";
            string Remark= string.Empty;
            IDbConnection conn = myData.GetConnection();
            try
            {
                object formRemarkObj = myData.ExecuteScalar(conn, System.Data.CommandType.Text, strSql);
                if (formRemarkObj != null && formRemarkObj != System.DBNull.Value)
                {
                    Remark = (string)formRemarkObj;
                }
            }
            finally
            {
                if (conn != null)
                    conn.Dispose();
            }
            return Remark;
            
        }

        /// <summary>
        /// condi is appended after AND as raw SQL. FormID is returned twice, the second time
        /// aliased as FormName.
        /// </summary>
        public DataSet getByCondi(string condi)
        {
            DataBase myData = new DataBase();

            string strSql = "SELECT FormID,FormID as FormName,Remark FROM Form where Form.R=0 and Form.T=0 and " + condi;

            using (IDbConnection conn = myData.GetConnection())
            {
                return myData.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            
        }
       
    }
}
