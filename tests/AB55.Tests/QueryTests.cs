/*
 * Checks BuildABPOS on the two orders of TestDatabase.Create and on a file with no tables. Order
 * gives the KRS and LFD that choose the enquiry.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace AB55.Tests
{
    public class QueryTests
    {
        /// <summary>The row btnQuery_Click builds: never added to its table, it only gives KRS and LFD.</summary>
        public static DataRow Order(string krs, string lfd)
        {
            DataTable tableUI = new DataTable("UIData");
            tableUI.Columns.Add("KRS", typeof(string));
            tableUI.Columns.Add("LFD", typeof(string));
            DataRow row = tableUI.NewRow();
            row["KRS"] = krs;
            row["LFD"] = lfd;
            return row;
        }

        [Fact]
        public void QueryDetailsGivesTheAskedOrdersLines()
        {
            DataSet result = TestDatabase.Data(TestDatabase.Create()).BuildABPOS(Order("XH", "000011"));

            DataTable lines = result.Tables["ABPOS"];
            Assert.Single(result.Tables);
            // Sorted, so the check doesn't rest on the order the query returns its rows in. The
            // stored numbers "000301" and "001" are expected back without leading zeros.
            Assert.Equal(new[] { "VW-301-1", "VW-301-2", "VW-301-3" }, lines.Rows.Cast<DataRow>().Select(r => (string)r["SORDERNO"]).OrderBy(s => s));
            foreach (DataRow line in lines.Rows)
            {
                Assert.Equal(TestDatabase.Weaver, line["WFACTORY"]);
                Assert.Equal(TestDatabase.Contact, line["STAFF"]);
                Assert.Equal(TestDatabase.Subcontractor, line["SFACTORY"]);
                Assert.Equal("DI-201-1", line["WORDERNO"]);
                Assert.Equal("A100-RED-01", line["ARTICLE"]);
                Assert.Equal(1.5, Convert.ToDouble(line["FDISM"]));
            }
            // Lines are picked by SORDERNO because their row order is not fixed.
            DataRow first = lines.Select("SORDERNO = 'VW-301-1'")[0], noQuantity = lines.Select("SORDERNO = 'VW-301-3'")[0];
            Assert.Equal(10.0, Convert.ToDouble(first["SMTR"]));
            // The third line was inserted with null pieces and length, and both are expected to
            // read as 0.
            Assert.Equal(0.0, Convert.ToDouble(noQuantity["SMTR"]));
            Assert.Equal(0.0, Convert.ToDouble(noQuantity["SPCNUM"]));
        }

        [Fact]
        public void QueryDetailsOnADatabaseWithoutTablesGivesAnEmptyDataSet()
        {
            // A temp file is empty, so SQLite sees a database with no tables and the query cannot
            // run. The test expects BuildABPOS to return an empty DataSet rather than throw.
            DataSet result = TestDatabase.Data(Path.GetTempFileName()).BuildABPOS(Order("XH", "000011"));

            Assert.NotNull(result);
            Assert.Empty(result.Tables);
        }
    }
}
