/*
 * Tests the print path from database to sheet. Lines come from BuildABPOS on a SQLite file made by
 * TestDatabase. Print hands them to an AB55Report with the same dicParamater that built the
 * AB55Data. The report writes through the data's ExcelAgent, and the tests read the in-memory
 * sheet back through that agent's cell calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using WPFExcelReport;
using Xunit;

namespace AB55.Tests
{
    public class PrintTests
    {
        private readonly Dictionary<string, object> dicParamater = new Dictionary<string, object>
        {
            { "KRS", "XH" }, { "LFD", "000011" }, { "FACTORY", TestDatabase.Weaver }, { "STAFF", TestDatabase.Contact },
            { "Company", "ZENVAREL" }, { "ExcelFile", "" },
        };

        /// <summary>Prints as btnPrint_Click does, with dsSource standing for setUI1.</summary>
        private ExcelAgent Print(DataSet dsSource, AB55Report report)
        {
            AB55Data data = new AB55Data(dicParamater);
            // Cleared first, so the closing Assert.True on Visible can only pass if
            // WriteExcelReport turned it on through PrintType "JustExcel".
            data.exAgent._app.Visible = false;
            report.dsSource = dsSource;
            report.PrintType = "JustExcel";
            // The report shares the data's agent, so the agent returned below holds the sheet the
            // report wrote.
            report.exAgent = data.exAgent;
            report.WriteExcelReport("EXCEL");
            return data.exAgent;
        }

        [Fact]
        public void PrintWritesTheQueriedLinesIntoTheSheet()
        {
            DataSet lines = TestDatabase.Data(TestDatabase.Create()).BuildABPOS(QueryTests.Order("XH", "000011"));
            AB55Report report = new AB55Report(dicParamater);

            ExcelAgent agent = Print(lines, report);

            DateTime today = DateTime.Now;
            Assert.Equal(TestDatabase.Weaver, agent.GetCellValue(2, 3));
            Assert.Equal(TestDatabase.Contact, agent.GetCellValue(2, 5));
            Assert.Equal(today.Year + "年" + today.Month + "月" + today.Day + "日", agent.GetCellValue(23, 12));
            DataRowCollection rows = lines.Tables["ABPOS"].Rows;
            Assert.Equal(3, rows.Count);
            // Line i goes to sheet row 5 + i, and the j-th name in report.columns goes to column 2
            // + j, so the first line's first listed column is at (5, 2).
            for (int i = 0; i < rows.Count; i++)
                for (int j = 0; j < report.columns.Count; j++)
                    Assert.Equal(rows[i][(string)report.columns[j]].ToString(), agent.GetCellValue(5 + i, 2 + j));
            for (int row = 5; row <= 14; row++)
            {
                // Rows 5 to 14 are expected hidden where no line fills them or the line's SMTR is
                // 0. Here line VW-301-3 has SMTR 0, so row 7 is hidden along with rows 8 to 14.
                bool withQuantity = row - 5 < rows.Count && Convert.ToDouble(rows[row - 5]["SMTR"]) != 0;
                Assert.Equal(!withQuantity, agent.sheet.Rows[row].Hidden);
            }
            Assert.Equal("询货期XH_000011.xls", agent.workbook.FullName);
            Assert.True(agent._app.Visible);
        }

        [Fact]
        public void PrintBeforeAnyQueryWritesTheHeaderOnly()
        {
            // A DataSet with no tables still gets the header. The empty body cell reads "" because
            // GetCellValue turns a null Value2 into an empty string.
            ExcelAgent agent = Print(new DataSet(), new AB55Report(dicParamater));

            Assert.Equal(TestDatabase.Weaver, agent.GetCellValue(2, 3));
            Assert.Equal("", agent.GetCellValue(5, 2));
            Assert.True(agent._app.Visible);
        }
    }
}
