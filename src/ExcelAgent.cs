using System;
using System.Globalization;
using Microsoft.Office.Interop.Excel;

namespace WPFExcelReport
{
    /// <summary>
    /// Drives Excel for the reports: opens the template workbook, copies its report sheet and
    /// writes the report there.
    /// </summary>
    public class ExcelAgent
    {
        public Application _app = new Application();
        public string Company;
        public string strExcelFile;
        public Workbook workbook;
        /// <summary>The report's sheet, which the cell calls read and write.</summary>
        public Worksheet sheet;
        private string excelFile;

        public void Open(string path)
        {
            workbook = _app.Workbooks.Open(path);
        }

        /// <summary>
        /// Copies the template's sheet standard to a new sheet sheetName and keeps excelFile as the
        /// report's file name; writes cellValue into cellName unless cellName is empty.
        /// </summary>
        public void CreateNewSheet(string excelFile, string standard, string sheetName, string cellName, string cellValue)
        {
            this.excelFile = excelFile;
            Worksheet template = (Worksheet)workbook.Worksheets[standard];
            template.Copy(Type.Missing, template);
            sheet = (Worksheet)workbook.ActiveSheet;
            sheet.Name = sheetName;
            if (cellName != "")
                sheet.Range[cellName].Value2 = cellValue;
        }

        /// <summary>With asText the value stays text; else Excel reads a number as a number.</summary>
        public void SetCellValue(int row, int column, string value, bool asText)
        {
            Range cell = sheet.Cells[row, column];
            if (asText)
                cell.NumberFormat = "@";
            cell.Value2 = value;
        }

        public string GetCellValue(int row, int column)
        {
            return Convert.ToString(sheet.Cells[row, column].Value2, CultureInfo.InvariantCulture);
        }

        /// <summary>The sum of the numbers in the block, as text: "0" where it is empty or all zero.</summary>
        public string GetRangeValue(int startRow, int endRow, int startColumn, int endColumn)
        {
            double sum = 0;
            for (int row = startRow; row <= endRow; row++)
                for (int column = startColumn; column <= endColumn; column++)
                    if (sheet.Cells[row, column].Value2 is double number)
                        sum += number;
            return sum.ToString(CultureInfo.InvariantCulture);
        }

        public void HideRows(int startRow, int startColumn, int endRow, int endColumn)
        {
            for (int row = startRow; row <= endRow; row++)
                sheet.Rows[row].Hidden = true;
        }

        /// <summary>Saves the workbook under the report's file name.</summary>
        public void Save()
        {
            workbook.SaveAs(excelFile);
        }
    }
}
