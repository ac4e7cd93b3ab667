using System;
using System.Data;
using DataAccess;

namespace Example
{
    /// <summary>
    /// Calls a job of the library from its arguments and prints the rows that come back:
    ///   god | forms CONDITION | ifsc TEXT | sql "SELECT ..."
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string job = args.Length > 0 ? args[0] : "god";
            string text = args.Length > 1 ? args[1] : "1=1";
            DataSet ds;
            string column;
            switch (job)
            {
                case "god": ds = new GodDB().getGodCategory(); break;
                case "forms": ds = new FormDB().getByCondi(text); break;
                case "ifsc": ds = new IFSCCodeDB().getIFSCCODELIST(text, "1=1", out column); Console.WriteLine("matched on " + column); break;
                case "sql": ds = new DALHelper().excuteAnySqlCommandString(text); break;
                default: Console.Error.WriteLine("usage: Example.exe god | forms CONDITION | ifsc TEXT | sql QUERY"); return 2;
            }
            foreach (DataTable table in ds.Tables)
                foreach (DataRow row in table.Rows)
                    Console.WriteLine(string.Join(" | ", row.ItemArray));
            return 0;
        }
    }
}
