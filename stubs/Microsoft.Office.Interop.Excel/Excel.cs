// Replacement for Microsoft.Office.Interop.Excel, Office's COM interface to a running Excel: no registry serves it and
// Mono can't start COM servers. Only the members that the project calls; the .xlsx files are read and written for real
// through ClosedXML. As in Excel, an opened workbook keeps its file from being written until it is closed, and SaveAs
// over an existing file fails while the application's alerts are on, since a hidden Excel has no one to answer them.
namespace Microsoft.Office.Interop.Excel
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Runtime.InteropServices;
    using ClosedXML.Excel;

    public class Application
    {
        public Application() { Workbooks = new Workbooks(this); }

        public bool Visible { get; set; }
        public bool DisplayAlerts { get; set; } = true;
        public Workbooks Workbooks { get; }

        /// <summary>
        /// Does nothing here, while Excel's Quit ends the Excel application.
        /// </summary>
        public void Quit() { }
    }

    public class Workbooks
    {
        private readonly Application application;

        internal Workbooks(Application owner) { application = owner; }

        /// <summary>Opens the file; the further arguments of Excel's Open are accepted and left alone.</summary>
        public Workbook Open(string Filename, params object[] options)
        {
            FileStream file = File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            return new Workbook(application, new XLWorkbook(file), file);
        }

        /// <summary>A new workbook with one sheet, as Excel makes it.</summary>
        public Workbook Add()
        {
            var book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return new Workbook(application, book, null);
        }
    }

    public class Workbook
    {
        private readonly Application application;
        private readonly XLWorkbook book;
        private readonly FileStream file;

        internal Workbook(Application owner, XLWorkbook workbook, FileStream openedFile)
        {
            application = owner;
            book = workbook;
            file = openedFile;
            Sheets = new Sheets(workbook);
        }

        public Sheets Sheets { get; }

        public void SaveAs(string Filename)
        {
            if (application.DisplayAlerts && File.Exists(Filename))
                throw new COMException("A file named '" + Filename + "' already exists and replacing it was not confirmed.");
            book.SaveAs(Filename);
        }

        /// <summary>
        /// SaveChanges is ignored and nothing is ever saved here, while Excel saves the workbook on
        /// Close when SaveChanges is true.
        /// </summary>
        public void Close(object SaveChanges = null)
        {
            book.Dispose();
            file?.Dispose();
        }
    }

    public class Sheets
    {
        private readonly XLWorkbook book;

        internal Sheets(XLWorkbook workbook) { book = workbook; }

        public int Count => book.Worksheets.Count;

        /// <summary>The sheet by its number, from 1, or by its name.</summary>
        public object this[object Index] => new Worksheet(Index is string name ? book.Worksheet(name) : book.Worksheet(Convert.ToInt32(Index)));
    }

    public class Worksheet
    {
        private readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet worksheet) { sheet = worksheet; }

        public string Name => sheet.Name;

        public Range Cells => new Range(sheet, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber);

        public Range UsedRange
        {
            get
            {
                IXLRange used = sheet.RangeUsed();
                return used == null ? new Range(sheet, 1, 1, 0, 0)
                    : new Range(sheet, used.FirstRow().RowNumber(), used.FirstColumn().ColumnNumber(), used.RowCount(), used.ColumnCount());
            }
        }
    }

    public class Range
    {
        private readonly IXLWorksheet sheet;
        private readonly int row, column, rows, columns;

        internal Range(IXLWorksheet worksheet, int firstRow, int firstColumn, int rowCount, int columnCount)
        {
            sheet = worksheet;
            row = firstRow;
            column = firstColumn;
            rows = rowCount;
            columns = columnCount;
        }

        /// <summary>The cell in the row and column, counted from 1 within this range.</summary>
        public object this[object RowIndex, object ColumnIndex] => new Range(sheet, row + Convert.ToInt32(RowIndex) - 1, column + Convert.ToInt32(ColumnIndex) - 1, 1, 1);

        public Range Rows => new Range(sheet, row, column, rows, 1);

        public Range Columns => new Range(sheet, row, column, 1, columns);

        public int Count => rows * columns;

        /// <summary>The first cell's value: null when empty, a double for a number, else its text.</summary>
        public object Value2
        {
            get
            {
                XLCellValue value = sheet.Cell(row, column).Value;
                if (value.IsBlank)
                    return null;
                return value.IsNumber ? (object)value.GetNumber() : value.ToString(CultureInfo.InvariantCulture);
            }
            // Every value is stored as text here, a number too, which Excel's Value2 would store
            // as a number.
            set { sheet.Cell(row, column).Value = Convert.ToString(value, CultureInfo.InvariantCulture); }
        }
    }
}
