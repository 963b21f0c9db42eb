// Replacement for the ACE OLE DB provider's Excel reading (System.Data.OleDb with
// Provider=Microsoft.ACE.OLEDB.12.0), which Mono does not implement and which needs a Windows
// driver. Compiled as source into each project that reads a workbook this way; a class compiled
// from source takes precedence over the framework's class of the same full name (warning CS0436),
// so the files and their SQL stay as they are. Only what they call is here: a connection to the
// workbook named by "Data Source=", and an adapter whose "select * from [NAME$]" fills a table
// from sheet NAME (names compare without case) as the provider does by default: the first row
// gives the column names (an empty header cell is named F + its column number), every later row
// is one DataRow, numbers come as double, text as string, empty cells as DBNull. The workbook is
// read with NPOI.
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal readonly string DataSource;

        public OleDbConnection(string connectionString)
        {
            Match m = Regex.Match(connectionString, @"Data Source=([^;]*)", RegexOptions.IgnoreCase);
            DataSource = m.Groups[1].Value.Trim();
        }

        public void Open()
        {
            if (!File.Exists(DataSource))
                throw new InvalidOperationException("Cannot open the workbook '" + DataSource + "': the file does not exist.");
        }

        public void Close()
        {
        }
    }

    public class OleDbDataAdapter
    {
        readonly string sheetName;
        readonly OleDbConnection connection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            sheetName = Regex.Match(selectCommandText, @"\[(.*)\$\]").Groups[1].Value;
            connection = selectConnection;
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            IWorkbook workbook;
            using (var file = new FileStream(connection.DataSource, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                workbook = WorkbookFactory.Create(file);
            ISheet sheet = null;
            for (int i = 0; i < workbook.NumberOfSheets; i++)
                if (string.Equals(workbook.GetSheetName(i), sheetName, StringComparison.OrdinalIgnoreCase))
                    sheet = workbook.GetSheetAt(i);
            if (sheet == null)
                throw new InvalidOperationException("The workbook has no sheet '" + sheetName + "'.");

            int columns = 0;
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                if (sheet.GetRow(r) != null) columns = Math.Max(columns, sheet.GetRow(r).LastCellNum);

            DataTable table = new DataTable(srcTable);
            IRow header = sheet.GetRow(sheet.FirstRowNum);
            for (int c = 0; c < columns; c++)
            {
                object name = header == null ? null : Value(header.GetCell(c));
                table.Columns.Add(name == null ? "F" + (c + 1) : Convert.ToString(name, CultureInfo.InvariantCulture), typeof(object));
            }
            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                DataRow dataRow = table.NewRow();
                for (int c = 0; c < columns; c++)
                    dataRow[c] = (row == null ? null : Value(row.GetCell(c))) ?? DBNull.Value;
                table.Rows.Add(dataRow);
            }
            dataSet.Tables.Add(table);
            return table.Rows.Count;
        }

        static object Value(ICell cell)
        {
            if (cell == null) return null;
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.String: return cell.StringCellValue.Length == 0 ? null : cell.StringCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                default: return null;
            }
        }
    }
}
