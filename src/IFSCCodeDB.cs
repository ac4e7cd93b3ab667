/*
 * Looks up rows of the IFSCCodeList bank code table from text a user has typed. One method matches
 * the exact text against IFSC id, bank name, branch name or MICR code. Another tries prefix
 * matches on those columns in turn and reports which column found rows. A third takes a ready-made
 * WHERE clause. Typed text has its quotes doubled before it goes into SQL literals, while
 * filterString is used as given.
 */
using System;
using Common;
using System.Data;

namespace DataAccess
{
    public class IFSCCodeDB
    {
       
        /// <summary>
        /// One query returns rows where any of the four columns equals the text exactly. A null
        /// input searches for an empty string.
        /// </summary>
        public DataSet getIFSCCodeByTypedText(string strTypedText)
        {
            DataBase dataBase = new DataBase();
            DataSet ds;
            string typedText = strTypedText == null ? string.Empty : strTypedText.Replace("'", "''");
            string strSql = "SELECT IFSCCodeList.* FROM IFSCCodeList  " + Settings.dbNoLockString + " WHERE ifscmastid ='"
                + typedText + "' OR BKName ='" + typedText +
                "' OR branchName ='" + typedText +"' OR micrcode ='" + typedText  + "'";

            IDbConnection conn = dataBase.GetConnection();
            try
            {
                ds = dataBase.ExecuteDataset(conn, CommandType.Text, strSql);
            }
            finally
            {
                if (conn != null) conn.Dispose();
            }



            return ds;
        }

       
        /// <summary>
        /// Tries IFSCMASTID, BKName, BranchName and then MICRCODE with LIKE 'text%', stopping at
        /// the first that returns rows, ordered by that column. seachedcolname names that column,
        /// or stays empty when nothing matched. If typing "AB" matches no IFSC id but some bank
        /// names, the bank rows are returned with BKNAME. An empty typedString skips searching and
        /// returns a DataSet with no tables.
        /// </summary>
        public DataSet getIFSCCODELIST(string typedString, string filterString, out string seachedcolname)
          {
              DataBase database = new DataBase();
              seachedcolname = string.Empty;
              string strsqlCmd = "SELECT IFSCCodeList.* FROM IFSCCodeList " + Settings.dbNoLockString;
              DataSet myDS = new DataSet();
              IDbConnection myConn =database.GetConnection();
              try
              {

                  if (typedString != string.Empty)
                  {
                      string typedText = typedString == null ? string.Empty : typedString.Replace("'", "''");
                      seachedcolname = "IFSCMASTID";
                      myDS = database.ExecuteDataset(myConn, CommandType.Text, strsqlCmd + " WHERE " + filterString + " AND IFSCCodeList.IFSCMASTID like '" + typedText + "%' ORDER BY IFSCMASTID");
                      // Each fallback runs only while the previous query returned zero rows.
                      // filterString must be a valid predicate because it is joined with AND.
                      if (myDS.Tables[0].Rows.Count == 0)
                      {
                          myDS = database.ExecuteDataset(myConn, CommandType.Text, strsqlCmd + " WHERE " + filterString + " AND IFSCCodeList.BKName like '" + typedText + "%' ORDER BY BKNAME");
                          seachedcolname = "BKNAME";
                      }
                      if (myDS.Tables[0].Rows.Count == 0)
                      {
                          myDS = database.ExecuteDataset(myConn, CommandType.Text, strsqlCmd + " WHERE " + filterString + " AND IFSCCodeList.BranchName like '" + typedText + "%' ORDER BY BranchName");
                          seachedcolname = "BRANCHNAME";
                      }
                      if (myDS.Tables[0].Rows.Count == 0)
                      {
                          myDS = database.ExecuteDataset(myConn, CommandType.Text, strsqlCmd + " WHERE " + filterString + " AND IFSCCodeList.MICRCODE like '" + typedText + "%' ORDER BY MICRCODE");
                          seachedcolname = "MICRCODE";
                      }
                      if (myDS.Tables[0].Rows.Count == 0)
                      {
                          seachedcolname = string.Empty;

                      }
                  }




              }
              finally
              {
                  if (myConn != null)
                      myConn.Dispose();
              }
              return myDS;
          }

       /// <summary>
       /// filterString becomes the whole WHERE clause, so it must be a complete SQL predicate.
       /// </summary>
       public DataSet getIFSCCODELISTByCondi(string filterString)
        {
            string strsqlCmd = "SELECT IFSCCodeList.* FROM IFSCCodeList " + Settings.dbNoLockString;
               string strSql = strsqlCmd + " WHERE " + filterString;
               DataSet myDS;
               DataBase myData = new DataBase();
               using (IDbConnection conn = myData.GetConnection())
               {
                   myDS = myData.ExecuteDataset(conn, CommandType.Text, strSql);
               }
               return myDS;

              
        }
      
        
    }
}
