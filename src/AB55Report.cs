/*
 * Writes the rows of dsSource into a new sheet of a fixed Excel template through exAgent, which
 * the caller must assign before WriteExcelReport. WriteExcelReport opens the template and adds a
 * sheet named from the current date and time. FillInExcelData then writes the header values and
 * one row per ABPOS record in the column order set by the constructor, and HideNullRows hides rows
 * whose SMTR and SPCNUM cells read "0". base.WriteExcelReport finishes the output.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;
using ReflectionStudio.Core.Events;


namespace WPFExcelReport
{
    class AB55Report : BaseReport
    {
        private string KRS, LFD;
        private string FACTORY, STAFF;
        private string DocType;
        private string strCompany = "ZENVAREL";
        private string strExcelFile = "";
        private string sheetName = "";
        private string Standard = "AB55";
        private string filePath = @"C:\intex.w\Report\ZENVAREL\ZENVARELStandard.xls";
        private string CellName = "";
        private string CellValue = "";

        public AB55Report()
            : base()
        {
        }
        /// <summary>
        /// Needs KRS, LFD, FACTORY, STAFF, Company and ExcelFile in the dictionary; the ExcelFile
        /// value is read and then replaced by the fixed template name.
        /// </summary>
        public AB55Report(Dictionary<string, object> dicParamater)
            : base(dicParamater)
        {
            this.KRS = dicParamater["KRS"].ToString().Trim();
            this.LFD = dicParamater["LFD"].ToString().Trim();
            this.FACTORY = dicParamater["FACTORY"].ToString().Trim();
            this.STAFF = dicParamater["STAFF"].ToString().Trim();


            this.strCompany = dicParamater["Company"].ToString().Trim();
            this.strExcelFile = dicParamater["ExcelFile"].ToString().Trim();
            strExcelFile = @"ZENVAREL\ZENVARELStandard.xls";
            // This order sets the sheet columns: with the column start 2 used by WriteExcelReport,
            // SORDERNO lands in column 2 and SFACTORY in column 11.
            columns.Add("SORDERNO");
            columns.Add("ARTICLE");
            columns.Add("RATE");
            columns.Add("FDISM");
            columns.Add("PRICE");
            columns.Add("SMTR");
            columns.Add("SPCNUM");
            columns.Add("SQTY");
            columns.Add("ABPENDDAT");
            columns.Add("SFACTORY");

         }

        public void FillInExcelData(ArrayList columns, DataSet setSource, int xStart = 2, int yStart = 1)
        {
            try
            {

                // Year, month and day joined with Chinese unit characters, without zero padding.
                string strDate = DateTime.Now.Year.ToString() + "年" + DateTime.Now.Month.ToString() + "月" + DateTime.Now.Day.ToString() + "日";

                // Header cells are written before any data, so they appear even when the ABPOS
                // table is missing and the loop fails.
                exAgent.SetCellValue(2, 3, FACTORY, false);
                exAgent.SetCellValue(2, 5, STAFF, false);
                exAgent.SetCellValue(23, 12, strDate, false);

                // The first index starts at xStart and advances once per record; the second
                // restarts at yStart for each record. Called with 5 and 2, the third record's
                // PRICE goes to (7, 6).
                int x = xStart, y = yStart;
                DataTable tbABPOS = setSource.Tables["ABPOS"];
                foreach (DataRow row in tbABPOS.Rows)
                {
                    y = yStart;
                    foreach (string col in columns)
                    {

                        exAgent.SetCellValue(x, y, row[col].ToString(), false);
                        y = y + 1;
                    }
                    
                     x = x + 1;
                }

                HideNullRows();

            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }
        }

        private void HideNullRows()
        {
            int hiddenRows = 0;
            int startRow, endRow, startColumn, endColumn;

            try
            {
                hiddenRows = 0;
                startRow = 1;
                startColumn = 1;

                object value = exAgent.GetCellValue(1, 1);

                // Rows 5–14 are the first ten data rows, and columns 7–8 hold SMTR and SPCNUM for
                // a start of (5, 2). Records past the tenth are never checked.
                startRow = 5;
                endRow = 14;
                startColumn = 7;
                endColumn = 8;

                for (int row = startRow; row <=  endRow; row++ )
                {
                    value = exAgent.GetRangeValue(row, row, startColumn, endColumn).Trim();
                    // Only text that trims to exactly "0" hides the row; empty or other values
                    // leave it visible.
                    if ((string)value == "0")
                    {
                        hiddenRows++;
                        exAgent.HideRows(row, startColumn , row, endColumn);
                    }
 
                }

 
            }
            catch (Exception ex)
            {
                Tracer.Error(ex.StackTrace, ex);
            }

        }

        public override void WriteExcelReport(string fileType)
        {
            string excelFile = "";
            string sheetName="";
            string Standard="AB55";
            strExcelFile=@"ZENVAREL\ZENVARELStandard.xls";
            // The template is opened from a fixed folder plus strExcelFile, so the file must exist
            // there.
            string filePath=@"C:\intex.w\Report\" + strExcelFile;
            exAgent.Open(filePath); 
            exAgent.Company = strCompany;
            exAgent.strExcelFile = strExcelFile;
            // Parts are joined without padding, so single-digit months and days give a shorter
            // stamp.
            string timestamp=(DateTime.Now.Year).ToString() + DateTime.Now.Month.ToString() +DateTime.Now.Day.ToString();

            // The file name carries the keys, e.g. KRS "AB" and LFD "123" give 询货期AB_123.xls.
            excelFile = "询货期" + KRS +"_"+ LFD + ".xls";
            // Colons are removed from the time because Excel sheet names cannot contain ':'.
            sheetName = timestamp+"_"+ System.DateTime.Now.ToShortTimeString().Replace(":", "");
            exAgent.CreateNewSheet(excelFile,Standard,sheetName,"","");
            // Starting at row 5, column 2 matches the fixed range that HideNullRows checks.
            FillInExcelData(columns,dsSource,5,2);
            base.WriteExcelReport(fileType);
 
        }

    }
}
