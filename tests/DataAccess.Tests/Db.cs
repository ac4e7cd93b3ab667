using System.Data;
using DataAccess;

namespace DataAccess.Tests
{
    /// <summary>Writes a test's own rows through the library's "any SQL" job.</summary>
    internal static class Db
    {
        public static void Run(string sql)
        {
            new DALHelper().excuteAnyNonQuerySqlCommandString(sql);
        }

        public static object Scalar(string sql)
        {
            return new DALHelper().excuteAnySqlCommandString(sql).Tables[0].Rows[0][0];
        }
    }
}
