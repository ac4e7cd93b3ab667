/*
 * Reads the Loc table: a whole location row by id, a location's IsCore flag, and the id of the
 * live head-office location. Each call opens and disposes its own connection.
 */
using System.Data;
using System.Data.Common;

namespace DataAccess
{
    public class LocDB
    {
        /// <summary>The location's IsCore flag; 0 when there is no such location.</summary>
        public int getIsCore(string locId)
        {
            DataSet myDS = getByID(locId);
            // An id with no row gives 0. A row whose IsCore is NULL makes Convert.ToInt32 throw
            // InvalidCastException.
            return myDS.Tables[0].Rows.Count == 0 ? 0 : System.Convert.ToInt32(myDS.Tables[0].Rows[0]["IsCore"]);
        }

        /// <summary>The head office's location id; "" when there is none.</summary>
        public string getHoLocID()
        {
            DataBase myData = new DataBase();
            using (IDbConnection conn = myData.GetConnection())
            {
                // Only a live head office counts (R=0). If several rows match, ExecuteScalar
                // returns whichever one the server yields first.
                object hoLocId = myData.ExecuteScalar(conn, CommandType.Text, "SELECT LocId FROM Loc WHERE IsHo=1 AND R=0");
                return hoLocId == null || hoLocId == System.DBNull.Value ? string.Empty : hoLocId.ToString();
            }
        }

        public DataSet getByID(string locId)
        {
            DataBase myData = new DataBase();
            DbCommand myCom = myData.getSqlStringCommand("SELECT * FROM Loc WHERE LocId=@locId");
            myData.addInParameter(myCom, "@locId", DbType.String, locId);
            using (IDbConnection conn = myData.GetConnection())
            {
                // Returning inside the using still disposes the connection; the DataSet is already
                // filled and stays usable.
                return myData.ExecuteDataset(conn, myCom);
            }
        }
    }
}
