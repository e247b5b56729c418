// The report shell's part: builds AB55's parameters, creates it, hands them to it through SetUp
// and shows it. Its one argument is the SQLite database that the report-service stand-in reads.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;
using System.Windows;
using WPFExcelReport;

namespace AB55Host
{
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>
            {
                { "OracleDB", new OracleConnection() },
                { "dsParamaters", new DataSet() },
                { "proxy", new IntexReptServBLClient("Data Source=" + args[0]) },
                { "Company", "ZENVAREL" },
                { "ExcelFile", "" },
            };
            AB55 document = new AB55();
            document.SetUp(parameters);
            new Application().Run(new Window { Title = document.Title, Content = document });
        }
    }
}
