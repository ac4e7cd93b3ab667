/*
 * Returns the id and name of each GodCategory row whose R and T are zero, on a connection opened
 * and disposed for that one query.
 */
using System.Data;

namespace DataAccess
{
	public class GodDB
	{
		public GodDB()
		{
			
		}

		public DataSet getGodCategory()
		{
			DataBase myData = new DataBase();
			string strSql=" SELECT GodCategory.GodCategoryid,GodCategory.name FROM GodCategory WHERE GodCategory.R=0 and GodCategory.T=0 ";
			DataSet myDS;
			using (IDbConnection myConn=myData.GetConnection())
			{
				myDS=myData.ExecuteDataset(myConn,CommandType.Text,strSql);
			}
			return myDS;
		}
	}
}
