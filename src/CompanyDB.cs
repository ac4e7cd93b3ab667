/*
 * Reads the first row of table Company into two out values and leaves both empty when the table
 * has no rows.
 */
using System.Data;

namespace DataAccess
{
    public class CompanyDB
    {
        /// <summary>The system name and customer id kept in table Company ("" when it is empty).</summary>
        public void setAppCustID(out string sysName, out string aisCustId)
        {
            // Both outs start empty, so they keep "" when no row comes back.
            sysName = string.Empty;
            aisCustId = string.Empty;
            DataBase myData = new DataBase();
            DataSet myDS;
            using (IDbConnection conn = myData.GetConnection())
            {
                myDS = myData.ExecuteDataset(conn, CommandType.Text, "SELECT SysName, AisCustId FROM Company");
            }
            // With several rows only the first one is read, in whatever order the server returns
            // them.
            if (myDS.Tables[0].Rows.Count > 0)
            {
                sysName = myDS.Tables[0].Rows[0]["SysName"].ToString();
                aisCustId = myDS.Tables[0].Rows[0]["AisCustId"].ToString();
            }
        }
    }
}
