using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OracleClient;

namespace WPFExcelReport
{
    /// <summary>
    /// The base of the reports' data classes: sends their SQL through the report service's proxy.
    /// </summary>
    public class BaseFunction
    {
        public OracleConnection OracleDB;
        public IntexReptServBLClient proxy;
        public ExcelAgent exAgent;
        /// <summary>The name of the table the data class builds.</summary>
        public string ABPOS = "ABPOS";

        public BaseFunction()
        {
        }

        /// <summary>Used where the data class drives Excel for a report: creates the Excel agent.</summary>
        public BaseFunction(Dictionary<string, object> DicGlobalPara)
        {
            exAgent = new ExcelAgent();
        }

        /// <summary>Hands the command's SQL to the report service and returns the DataSet it sends back.</summary>
        public DataSet Connect2Proxy(OracleCommand orlReadCommand)
        {
            return proxy.GetDataSet(orlReadCommand.CommandText);
        }

        /// <summary>Puts the column type's default into every null field: 0 for numbers, "" for text.</summary>
        public void SetDefault(DataTable table)
        {
            foreach (DataRow row in table.Rows)
            {
                foreach (DataColumn column in table.Columns)
                {
                    if (row[column] != DBNull.Value) continue;
                    TypeCode type = Type.GetTypeCode(column.DataType);
                    if (type == TypeCode.String)
                        row[column] = "";
                    else if (type >= TypeCode.SByte && type <= TypeCode.Decimal)
                        row[column] = Convert.ChangeType(0, column.DataType);
                }
            }
        }
    }
}
