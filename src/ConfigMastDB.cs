/*
 * Looks up a numeric setting in ConfigMast and prefers the row for the given user over the shared
 * row whose UserId is empty.
 */
using System.Data;
using System.Data.Common;

namespace DataAccess
{
    public class ConfigMastDB
    {
        /// <summary>
        /// The number setting id: the user's own row, else the row for every user (UserId ''),
        /// else 0.
        /// </summary>
        public decimal getConfigNByID(string configMastId, string userId)
        {
            DataBase myData = new DataBase();
            // ORDER BY UserId DESC sorts any non-empty user id before '', so row 0 is the user's
            // own value when both rows exist.
            DbCommand myCom = myData.getSqlStringCommand("SELECT NValue FROM ConfigMast WHERE ConfigMastId=@id AND (UserId=@userId OR UserId='') ORDER BY UserId DESC");
            myData.addInParameter(myCom, "@id", DbType.String, configMastId);
            myData.addInParameter(myCom, "@userId", DbType.String, userId);
            DataSet myDS;
            using (IDbConnection conn = myData.GetConnection())
            {
                myDS = myData.ExecuteDataset(conn, myCom);
            }
            DataRowCollection rows = myDS.Tables[0].Rows;
            // No row, or a NULL NValue, gives 0. The cast needs the provider to return NValue as a
            // decimal, or it throws InvalidCastException.
            return rows.Count == 0 || rows[0][0] == System.DBNull.Value ? 0 : (decimal)rows[0][0];
        }
    }
}
