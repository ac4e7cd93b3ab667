namespace Common
{
    /// <summary>
    /// Settings of the running program that the data-access classes read. The calling program
    /// sets them after the user logs in and the branch is chosen.
    /// </summary>
    public static class Settings
    {
        // Placed after each table name in a FROM clause: a table hint or "".
        public static string dbNoLockString = "";
        // Schema placed before the database's own functions (dbo.AcClBal, dbo.AcTrade).
        public static string dbFuncPfix = "dbo.";

        public static GeneralSetting generalSetting = new GeneralSetting();
        public static UserInfo userInfo = new UserInfo();
        public static CompanyInfo companyInfo = new CompanyInfo();
        public static LocationInfo locationInfo = new LocationInfo();

        public class GeneralSetting
        {
            public string lang = "";
        }

        public class UserInfo
        {
            public string userId = "";
        }

        public class CompanyInfo
        {
            public string aiscustomerID = "";
        }

        public class LocationInfo
        {
            public string yearStartDt = "";
        }
    }
}
