using System;

namespace Common
{
    public static class Utility
    {
        /// <summary>
        /// The date of a date text without its time, as yyyy-MM-dd, which SQL Server and
        /// PostgreSQL both read; "" stays "".
        /// </summary>
        public static string CleanDate(string date)
        {
            if (string.IsNullOrEmpty(date))
                return string.Empty;
            return DateTime.Parse(date).ToString("yyyy-MM-dd");
        }
    }
}
