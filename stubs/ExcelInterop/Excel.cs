// Stand-in for Excel (a host program, driven through its interop assembly
// Microsoft.Office.Interop.Excel), which is neither served nor runnable here. Only the members the
// files call: an Application whose Workbooks.Open opens an existing workbook (a missing one throws,
// as Excel does), its first worksheet's Cells[row, column] (1-based) taking values, Save and
// Close. The workbook is read and written with NPOI; the display settings are kept and do nothing.
using System;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public class Application
    {
        public Workbooks Workbooks { get; } = new Workbooks();
        public bool DisplayAlerts { get; set; }
        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; }
        public bool UserControl { get; set; }

        public void Quit()
        {
        }
    }

    public class Workbooks
    {
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable,
            object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            if (!File.Exists(Filename))
                throw new FileNotFoundException("Cannot find the workbook '" + Filename + "'.", Filename);
            using (var file = File.OpenRead(Filename))
                return new Workbook(Filename, new XSSFWorkbook(file));
        }
    }

    public class Workbook
    {
        readonly string path;
        readonly IWorkbook book;

        internal Workbook(string path, IWorkbook book)
        {
            this.path = path;
            this.book = book;
            Worksheets = new Sheets(book);
        }

        public Sheets Worksheets { get; }

        public void Save()
        {
            using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
                book.Write(file, true);
        }

        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            book.Close();
        }
    }

    public class Sheets
    {
        readonly IWorkbook book;

        internal Sheets(IWorkbook book) { this.book = book; }

        /// <summary>1-based, as in Excel.</summary>
        public Worksheet this[int index] { get { return new Worksheet(book.GetSheetAt(index - 1)); } }
    }

    public class Worksheet
    {
        internal Worksheet(ISheet sheet) { Cells = new Range(sheet); }

        public Range Cells { get; }
    }

    public class Range
    {
        readonly ISheet sheet;

        internal Range(ISheet sheet) { this.sheet = sheet; }

        /// <summary>The cell at row and column, both 1-based; setting it sets the cell's value.</summary>
        public object this[object row, object column]
        {
            get
            {
                ICell cell = sheet.GetRow(Convert.ToInt32(row) - 1)?.GetCell(Convert.ToInt32(column) - 1);
                return cell?.ToString();
            }
            set
            {
                int r = Convert.ToInt32(row) - 1, c = Convert.ToInt32(column) - 1;
                ICell cell = (sheet.GetRow(r) ?? sheet.CreateRow(r)).GetCell(c) ?? sheet.GetRow(r).CreateCell(c);
                if (value == null) cell.SetBlank();
                else if (value is string) cell.SetCellValue((string)value);
                else cell.SetCellValue(Convert.ToDouble(value));
            }
        }
    }
}
