// Stand-in for the report server's client: the server runs the ERP's Oracle SQL and sends back a
// DataSet. This one runs the SQL on a SQLite database through Mono.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using Mono.Data.Sqlite;

namespace WPFExcelReport
{
    public class IntexReptServBLClient
    {
        private readonly string connectionString;

        static IntexReptServBLClient()
        {
            SqliteFunction.RegisterFunction(typeof(ToNumber));
        }

        /// <param name="connectionString">A SQLite connection string, such as "Data Source=erp.db".</param>
        public IntexReptServBLClient(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>Runs the query and returns its rows as the DataSet's one table.</summary>
        public DataSet GetDataSet(string sql)
        {
            DataSet dataSet = new DataSet();
            DataTable table = dataSet.Tables.Add();
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                command.CommandText = sql;
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        rows.Add(values);
                    }
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // SQLite gives a computed column no type, where Oracle types it: the
                        // column takes the type of its first value.
                        object first = rows.Select(values => values[i]).FirstOrDefault(value => value != DBNull.Value);
                        table.Columns.Add(reader.GetName(i), first == null ? reader.GetFieldType(i) : first.GetType());
                    }
                    rows.ForEach(values => table.Rows.Add(values));
                }
            }
            return dataSet;
        }

        /// <summary>Oracle's TO_NUMBER: '000201' gives 201.</summary>
        [SqliteFunction(Name = "TO_NUMBER", Arguments = 1, FuncType = FunctionType.Scalar)]
        private class ToNumber : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] == DBNull.Value) return DBNull.Value;
                decimal number = decimal.Parse(Convert.ToString(args[0], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                return number == decimal.Truncate(number) ? (object)(long)number : (double)number;
            }
        }
    }
}
