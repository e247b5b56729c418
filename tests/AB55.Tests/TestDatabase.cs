/*
 * Builds a fresh SQLite file for each test. Create runs schema.sql and inserts two suppliers, an
 * article and a weight row, then adds the orders through AddOrder, each row written by Insert with
 * bound parameters. Data wraps a file in an AB55Data whose proxy runs its SQL on that file. The
 * OracleConnection is never opened.
 */
using System;
using System.Data.OracleClient;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;
using WPFExcelReport;

namespace AB55.Tests
{
    /// <summary>
    /// Two finished weaving orders in a SQLite file made from schema.sql: enquiry XH-000011 (DI-000201-001,
    /// three subcontract lines VW-000301-001 to -003, the last without quantity) and enquiry XH-000012
    /// (DI-000202-001, one line VW-000302-001).
    /// </summary>
    public static class TestDatabase
    {
        /// <summary>
        /// Stored through AsStored, yet the tests expect these exact strings back, so the query
        /// side must turn the stored form back into them.
        /// </summary>
        public const string Weaver = "华纺织造厂", Contact = "张三", Subcontractor = "宏达纱厂";

        public static string Create()
        {
            string file = Path.GetTempFileName();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + file))
            {
                connection.Open();
                SqliteCommand schema = connection.CreateCommand();
                // A relative path, so schema.sql must lie in the test's working directory.
                schema.CommandText = File.ReadAllText("schema.sql");
                schema.ExecuteNonQuery();
                // L01 is tied to each weaving order's step in AddOrder, and L02 to each
                // subcontract line's step.
                Insert(connection, "LIEFDAT", "LSMANDANT,LSLIEFNR,LSNAME1,LSAPNA1", "00", "L01", AsStored(Weaver), AsStored(Contact));
                Insert(connection, "LIEFDAT", "LSMANDANT,LSLIEFNR,LSNAME1,LSAPNA1", "00", "L02", AsStored(Subcontractor), "");
                Insert(connection, "WASTKE", "WAKMANDANT,WAKART,WAKVAR,WAKWCOL,WAKPOS,WAKEAFAKTR", "00", "A100", "01", "RED", "01", 1500);
                Insert(connection, "WTGEW", "WTGMANDANT,WTGKUNDNR,WTGWERK,WTGABT,WTGART,WTGVAR,WTGFDISM", "00", "K1", "W1", "B1", "A100", "01", 150);
                AddOrder(connection, "000011", "000201", "000301", new object[] { 10, 1000 }, new object[] { 5, 2000 }, new object[] { null, null });
                AddOrder(connection, "000012", "000202", "000302", new object[] { 8, 1000 });
            }
            return file;
        }

        public static AB55Data Data(string file)
        {
            return new AB55Data { OracleDB = new OracleConnection(), proxy = new IntexReptServBLClient("Data Source=" + file) };
        }

        /// <summary>
        /// The enquiry XH-lfd, its weaving order DI-weaving-001 and a line VW-subcontract-00n for each
        /// quantity (pieces, length).
        /// </summary>
        private static void AddOrder(SqliteConnection connection, string lfd, string weaving, string subcontract, params object[][] quantities)
        {
            const string order = "ABPMANDANT,ABPAUFKRS,ABPAUFLFD,ABPAUFPOS,ABPANRKR,ABPALFDNR,ABPART,ABPFARBE,ABPVAR,ABPAUFART,ABPGESSTA,ABPENDDAT,ABPKUNDNR,ABPWERK,ABPABT";
            const string step = "ABFMANDANT,ABFAUFKRS,ABFAUFLFD,ABFAUFPOS,ABFLIEFNR";
            Insert(connection, "ABPOS", order, "00", "DI", weaving, "001", "XH", lfd, "A100", "RED", "01", "DI", "SP", "20261231", "K1", "W1", "B1");
            Insert(connection, "ABFOLGE", step, "00", "DI", weaving, "001", "L01");
            Insert(connection, "ABPR", "ARMANDANT,ARAUFKRS,ARAUFLFD,ARAUFPOS,ARAFOLGE,ARWERT", "00", "DI", weaving, "001", "000", 12340);
            for (int i = 0; i < quantities.Length; i++)
            {
                // Gives "001" to "009". A tenth quantity would give the four-character "0010".
                string pos = "00" + (i + 1);
                Insert(connection, "ABPOS", order, "00", "VW", subcontract, pos, "", "", "Y200", "", "", "VW", "OK", "20261220", "K1", "W1", "B1");
                Insert(connection, "ABFOLGE", step, "00", "VW", subcontract, pos, "L02");
                // ABAVKAUFKRS, ABAVKAUFLFD and ABAVKAUFPOS point each subcontract line back to the
                // weaving order's position 001. A null pair from the params array becomes SQL NULL
                // through Insert.
                Insert(connection, "ABAUFM", "ABAMANDANT,ABAAUFKRS,ABAAUFLFD,ABAAUFPOS,ABAAPOS,ABAVKAUFKRS,ABAVKAUFLFD,ABAVKAUFPOS,ABASANZSTK,ABASSTKLG",
                    "00", "VW", subcontract, pos, "0002", "DI", weaving, "001", quantities[i][0], quantities[i][1]);
            }
        }

        /// <summary>The ERP stores names as GB2312 bytes read as Latin-1.</summary>
        private static string AsStored(string name)
        {
            // Each GB2312 byte becomes one Latin-1 character, so a two-byte character is stored as
            // two characters.
            return Encoding.GetEncoding("ISO-8859-1").GetString(Encoding.GetEncoding("gb2312").GetBytes(name));
        }

        private static void Insert(SqliteConnection connection, string table, string columns, params object[] values)
        {
            SqliteCommand command = connection.CreateCommand();
            // One parameter @p0, @p1, … per value, in the order of the column list. Table and
            // column names are joined in as text, so they must be trusted constants.
            command.CommandText = "INSERT INTO " + table + " (" + columns + ") VALUES ("
                + string.Join(",", values.Select((value, i) => "@p" + i)) + ")";
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] ?? DBNull.Value);
            command.ExecuteNonQuery();
        }
    }
}
