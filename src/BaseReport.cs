using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace WPFExcelReport
{
    /// <summary>
    /// The base of the Excel reports: the subclass fills the sheet through exAgent, and
    /// WriteExcelReport finishes the report.
    /// </summary>
    public class BaseReport
    {
        /// <summary>The columns of dsSource to write, in the order of the sheet's columns.</summary>
        public ArrayList columns = new ArrayList();
        public DataSet dsSource;
        public string PrintType;
        public ExcelAgent exAgent;

        public BaseReport()
        {
        }

        public BaseReport(Dictionary<string, object> dicParamater)
        {
        }

        /// <summary>
        /// For "EXCEL", saves the workbook under the report's file name; for PrintType "JustExcel",
        /// shows Excel with the sheet.
        /// </summary>
        public virtual void WriteExcelReport(string fileType)
        {
            if (fileType == "EXCEL")
                exAgent.Save();
            if (PrintType == "JustExcel")
                exAgent._app.Visible = true;
        }
    }
}
