/*
 * Hands out numbers from a counter table. The increment and the read run in one transaction, so
 * the value read back is the one this call wrote.
 */
using System.Data;

namespace DataAccess
{
    public class TranDB
    {
        /// <summary>A new transaction number, from the counter in table TranCounter.</summary>
        public static string getTranNo()
        {
            DataBase myData = new DataBase();
            using (IDbConnection conn = myData.GetConnection())
            using (IDbTransaction tran = conn.BeginTransaction())
            {
                // Updating before reading takes the row lock first, so two concurrent callers
                // cannot read the same number. Every row of TranCounter is incremented.
                myData.ExecuteNonQuery(tran, CommandType.Text, "UPDATE TranCounter SET LastNo=LastNo+1");
                IDbCommand myCom = conn.CreateCommand();
                myCom.Transaction = tran;
                myCom.CommandText = "SELECT LastNo FROM TranCounter";
                string tranNo = myCom.ExecuteScalar().ToString();
                tran.Commit();
                return tranNo;
            }
        }
    }
}
