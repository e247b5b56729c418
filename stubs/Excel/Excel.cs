// Stand-in for Excel and its interop assembly, which don't run here: workbooks, sheets, cell
// values and hidden rows are kept in memory. Only the members that ExcelAgent calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
    }

    public class Workbooks
    {
        /// <summary>Reads no file: the template lies on the report host's drive.</summary>
        public Workbook Open(string Filename)
        {
            return new Workbook();
        }
    }

    public class Workbook
    {
        public Workbook()
        {
            Worksheets = new Sheets(this);
        }

        public Sheets Worksheets { get; }
        public object ActiveSheet { get; internal set; }
        public string FullName { get; private set; }

        public void SaveAs(string Filename)
        {
            FullName = Filename;
        }
    }

    public class Sheets
    {
        private readonly Workbook workbook;
        internal readonly List<Worksheet> sheets = new List<Worksheet>();

        internal Sheets(Workbook workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>A name the workbook doesn't hold gives a blank sheet of that name.</summary>
        public object this[object Index]
        {
            get
            {
                Worksheet sheet = sheets.FirstOrDefault(s => s.Name == (string)Index);
                if (sheet == null)
                {
                    sheet = new Worksheet(workbook) { Name = (string)Index };
                    sheets.Add(sheet);
                }
                return sheet;
            }
        }
    }

    public class Worksheet
    {
        private readonly Workbook workbook;
        internal Dictionary<Tuple<int, int>, object> values = new Dictionary<Tuple<int, int>, object>();
        internal Dictionary<Tuple<int, int>, object> formats = new Dictionary<Tuple<int, int>, object>();
        internal HashSet<int> hiddenRows = new HashSet<int>();

        internal Worksheet(Workbook workbook)
        {
            this.workbook = workbook;
        }

        public string Name { get; set; }
        public Range Cells { get { return new Range(this, 0, 0); } }
        public Range Rows { get { return new Range(this, 0, 0); } }
        public Range Range { get { return new Range(this, 0, 0); } }

        /// <summary>The copy goes after the sheet After and becomes the active sheet.</summary>
        public void Copy(object Before, object After)
        {
            Worksheet copy = new Worksheet(workbook)
            {
                Name = Name + " (2)",
                values = new Dictionary<Tuple<int, int>, object>(values),
                formats = new Dictionary<Tuple<int, int>, object>(formats),
                hiddenRows = new HashSet<int>(hiddenRows)
            };
            List<Worksheet> sheets = workbook.Worksheets.sheets;
            sheets.Insert(sheets.IndexOf((Worksheet)After) + 1, copy);
            workbook.ActiveSheet = copy;
        }
    }

    /// <summary>A cell, or with column 0 a whole row; the sheet's Cells, Rows and Range index it.</summary>
    public class Range
    {
        private readonly Worksheet sheet;
        private readonly int row, column;

        internal Range(Worksheet sheet, int row, int column)
        {
            this.sheet = sheet;
            this.row = row;
            this.column = column;
        }

        public Range this[int RowIndex, int ColumnIndex] { get { return new Range(sheet, RowIndex, ColumnIndex); } }
        public Range this[int RowIndex] { get { return new Range(sheet, RowIndex, 0); } }

        /// <summary>A cell by its address, such as "C2".</summary>
        public Range this[string Cell1]
        {
            get
            {
                int letters = Cell1.TakeWhile(char.IsLetter).Count();
                int columnIndex = Cell1.Substring(0, letters).ToUpperInvariant().Aggregate(0, (n, c) => n * 26 + c - 'A' + 1);
                return new Range(sheet, int.Parse(Cell1.Substring(letters)), columnIndex);
            }
        }

        private Tuple<int, int> Key { get { return Tuple.Create(row, column); } }

        /// <summary>Text that reads as a number is kept as a number, unless the cell's format is text ("@").</summary>
        public object Value2
        {
            get { object value; return sheet.values.TryGetValue(Key, out value) ? value : null; }
            set
            {
                double number;
                if (value is string text && !"@".Equals(NumberFormat)
                    && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    value = number;
                sheet.values[Key] = value;
            }
        }

        public object NumberFormat
        {
            get { object format; return sheet.formats.TryGetValue(Key, out format) ? format : "General"; }
            set { sheet.formats[Key] = value; }
        }

        public object Hidden
        {
            get { return sheet.hiddenRows.Contains(row); }
            set { if ((bool)value) sheet.hiddenRows.Add(row); else sheet.hiddenRows.Remove(row); }
        }
    }
}
