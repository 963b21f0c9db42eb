/*
 * Edits drive parameters over S7. On load it connects a Sharp7 client to the given address, loads
 * an Excel parameter list into dt and builds a number lookup from it; a 100 ms timer then re-reads
 * the values shown in the grid rows. Each parameter is a four-byte big-endian item in the data
 * block numbered like the parameter, at offset ObjectNO * 1024 + index. BICO values are packed as
 * a 16-bit parameter, a 6-bit drive object and a 10-bit index. Editing a value cell runs
 * CellBeginEdit, which records the row and the old text, then CellEndEdit, which resolves the
 * row's type, checks the input and calls Write_Parameter. These methods share Paralist_Row,
 * para_RowNum, data_type and paraIndex through fields, so a lookup must run before any code reads
 * dt.Rows[para_RowNum].
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;


using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.XSSF.UserModel;
using NPOI.SS.UserModel;
using Sharp7;

namespace G120XAPN_parameter_modify
{
    public partial class G120XA_para_modify : Form
    {
        /// <summary>
        /// Parameter list from the Excel sheet: column 0 holds the number with its r or p prefix,
        /// column 1 the description (BICO inputs contain "BI:" or "CI:"), and column 2 the data
        /// type name.
        /// </summary>
        DataTable dt;
        string[] para_num_string = new string[5000];
        /// <summary>
        /// Numbers parsed from dt column 0 for rows 0 to 1460, so para_num[i] matches dt.Rows[i];
        /// the rest of the array stays zero.
        /// </summary>
        int[] para_num = new int[5000];
        bool IsWriteSuccess = false;
        string IpAddress;
        string LogBuffer;
        String[] send = new String[100];
        /// <summary>
        /// Sharp7 connection to the drive; opened in Form1_Load and used by every read and write.
        /// </summary>
        S7Client G120XA = new S7Client();
        bool IsWriting = false;
        public bool serial_open = false;
        /// <summary>
        /// Row of dt found by the last successful para_row_location call; a failed lookup leaves
        /// the previous value in place.
        /// </summary>
        int para_RowNum;
        bool write_precondition = false;
        string paraNum = "0";
        /// <summary>
        /// Type name of the last parameter looked up, taken from dt column 2 or set to BICO; the
        /// timer refresh, paraValue_display, CellEndEdit and Write_Parameter all overwrite it.
        /// </summary>
        string data_type;
        bool input_flag = false;
        string tele_parameterValue;
        string teleFromG120XA;
        /// <summary>
        /// Grid row being edited; set in CellBeginEdit and paraValue_display, and read by the whole
        /// write path.
        /// </summary>
        int Paralist_Row;
        int Previous_Paralist_Row = -1;
        /// <summary>
        /// Text of the value cell when editing began; CellEndEdit writes only if the cell text
        /// differs from it afterwards.
        /// </summary>
        string Previous_Value = "";
        /// <summary>
        /// Index text of the row being written, set by CellEndEdit and parsed by Write_Parameter.
        /// </summary>
        string paraIndex;

        public DataGridViewTextBoxEditingControl CellEdit = null;

        /// <summary>
        /// Only stores the address; the connection is made in Form1_Load.
        /// </summary>
        public G120XA_para_modify(string ipaddress)
        {
            InitializeComponent();
            IpAddress = ipaddress;

        }
       
        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Refreshes the current row once: it looks the typed number up in dt, replaces it with the
        /// list spelling, fills in the description, sets colours and read-only state, then reads
        /// the value. With no current cell it uses row 0; an empty number cell ends it without any
        /// change.
        /// </summary>
        public void paraValue_display()
        {
            Paralist_Row = dataGridView1.CurrentCellAddress.Y;
            if (Paralist_Row < 0)
            {
                Paralist_Row = 0;
            }
            if (dataGridView1.Rows[Paralist_Row].Cells[0].Value != null)
            {
                paraNum = dataGridView1.Rows[Paralist_Row].Cells[0].Value.ToString();
                // Prefixes and spaces are stripped so only the digits remain, e.g. "p1275" or "P
                // 1275" becomes "1275"; int.Parse in para_row_location throws if anything else is
                // left.
                paraNum = paraNum.Replace("r", "").Replace("p", "").Replace("R", "").Replace("P", "").Replace(" ", "");

            }
            else
            {
                return;
            }
            if (dataGridView1.Rows[Paralist_Row].Cells[2].Value != null)
            {
                paraIndex = dataGridView1.Rows[Paralist_Row].Cells[2].Value.ToString();
            }
            else
            {
                paraIndex = "0";
            }
            string[] strArray = new string[100];
            bool paraExist = para_row_location(paraNum);
            if (paraExist != true)
            {
                MessageBox.Show("参数号错误 （访问的参数不存在）");
                dataGridView1.Rows[Paralist_Row].Cells[0].Value = null;

            }
            else
            {
                dataGridView1.Rows[Paralist_Row].Cells[0].Value = dt.Rows[para_RowNum][0].ToString();
                dataGridView1.Rows[Paralist_Row].Cells[1].Value = dt.Rows[para_RowNum][1].ToString();

                // A description containing BI: or CI: marks a BICO input, which is read as a U32
                // word and decoded; otherwise column 2 gives the type.
                if (dt.Rows[para_RowNum][1].ToString().Contains("BI:") || dt.Rows[para_RowNum][1].ToString().Contains("CI:"))
                {
                    data_type = "BICO";
                }
                else
                {
                    data_type = dt.Rows[para_RowNum][2].ToString();
                }
                // A list number containing r is a read-only parameter: the number cell turns
                // yellow, the value cell is locked and grey, and U8 is read as U16.
                if (dt.Rows[para_RowNum][0].ToString().Contains("r"))
                {
                    dataGridView1.Rows[Paralist_Row].Cells[0].Style.BackColor = Color.Yellow;
                    dataGridView1.Rows[Paralist_Row].Cells[3].ReadOnly = true;
                    dataGridView1.Rows[Paralist_Row].Cells[3].Style.BackColor = Color.LightGray;
                    if (data_type == "U8") data_type = "U16";
                    // Object number 2 puts the item at offset 2 * 1024 + index, e.g. index 3 reads
                    // offset 2051.
                    strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, data_type, int.Parse(paraIndex), 2);

                }
                else
                {
                    dataGridView1.Rows[Paralist_Row].Cells[3].ReadOnly = false;
                    dataGridView1.Rows[Paralist_Row].Cells[3].Style.BackColor = Color.White;
                    // U8 shares the U16 read. A type not listed here leaves strArray all null, so
                    // the value cell is cleared.
                    switch (data_type)
                    {
                        case "U8":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "U16", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[Paralist_Row].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "U16":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "U16", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[Paralist_Row].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "U32":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "U32", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[Paralist_Row].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "I16":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "I16", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[Paralist_Row].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "I32":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "I32", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[Paralist_Row].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "Float":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "Float", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[Paralist_Row].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "BICO":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "U32", int.Parse(paraIndex), 2);
                            // StringToBico turns the raw word into "parameter.index" text, or
                            // "0"/"1" for those fixed values; a failed read gives "" here.
                            strArray[0] = StringToBico(strArray[0]);
                            dataGridView1.Rows[Paralist_Row].Cells[0].Style.BackColor = Color.AliceBlue;
                            break;
                        default:
                            break;

                    }


                }

                // Only element 0 is shown; it holds the value at the requested index.
                dataGridView1.Rows[Paralist_Row].Cells[3].Value = strArray[0];
            }

        }
        /// <summary>
        /// Timer-driven refresh of the rows from the top, with the same lookup, colouring and read
        /// as paraValue_display, plus Float values rounded. It stops at the first row whose number
        /// cell is empty, such as the grid's new-row line, and at the first unknown number, which
        /// it clears; rows below are not refreshed on that tick.
        /// </summary>
        public void CyclicParaValue_display()
        {

            int count = dataGridView1.RowCount;
            int i = 0;
            // These locals shadow the paraNum and paraIndex fields, so a tick does not disturb the
            // index CellEndEdit stored; data_type and para_RowNum are still overwritten.
            string paraNum = "";
            string paraIndex = "";

            for (int j = 0; j < count; j++)
            {
                if (dataGridView1.Rows[i].Cells[0].Value != null)
                {
                    paraNum = dataGridView1.Rows[i].Cells[0].Value.ToString();
                    paraNum = paraNum.Replace("r", "").Replace("p", "").Replace("R", "").Replace("P", "").Replace(" ", "");

                }
                else
                {
                    return;
                }
                string[] strArray = new string[100];
                bool paraExist = para_row_location(paraNum);
                if (paraExist != true)
                {
                    dataGridView1.Rows[i].Cells[0].Value = null;
                    return;


                }
                dataGridView1.Rows[i].Cells[0].Value = dt.Rows[para_RowNum][0].ToString();
                dataGridView1.Rows[i].Cells[1].Value = dt.Rows[para_RowNum][1].ToString();

                if (dataGridView1.Rows[i].Cells[2].Value != null)
                {
                    paraIndex = dataGridView1.Rows[i].Cells[2].Value.ToString();
                }
                else
                {
                    paraIndex = "0";
                }

                if (dt.Rows[para_RowNum][1].ToString().Contains("BI:") || dt.Rows[para_RowNum][1].ToString().Contains("CI:"))
                {
                    data_type = "BICO";
                }
                else
                {
                    data_type = dt.Rows[para_RowNum][2].ToString();
                }

                if (dt.Rows[para_RowNum][0].ToString().Contains("r"))
                {
                    dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.Yellow;
                    dataGridView1.Rows[i].Cells[3].ReadOnly = true;
                    dataGridView1.Rows[i].Cells[3].Style.BackColor = Color.LightGray;
                    if (data_type == "U8") data_type = "U16";
                    strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, data_type, int.Parse(paraIndex), 2);
                    // Float readings are rounded to three decimals for display. A failed read
                    // leaves null, which clears the cell.
                    if (data_type == "Float" && strArray[0] != null) { strArray[0] = float.Parse(strArray[0]).ToString("f3"); }
                }
                else
                {
                    dataGridView1.Rows[i].Cells[3].ReadOnly = false;
                    dataGridView1.Rows[i].Cells[3].Style.BackColor = Color.White;
                    switch (data_type)
                    {
                        case "U8":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "U16", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "U16":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "U16", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "U32":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "U32", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "I16":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "I16", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "I32":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "I32", int.Parse(paraIndex), 2);
                            dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "Float":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "Float", int.Parse(paraIndex), 2);
                            if (strArray[0] != null) strArray[0] = float.Parse(strArray[0]).ToString("f3");
                            dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.GreenYellow;
                            break;
                        case "BICO":
                            strArray = ReadInverterSingleParameterwithIndexbyS7(paraNum, "U32", int.Parse(paraIndex), 2);
                            strArray[0] = StringToBico(strArray[0]);
                            dataGridView1.Rows[i].Cells[0].Style.BackColor = Color.AliceBlue;
                            break;
                        default:
                            break;
                    }
                }

                // Setting the cell raises CellValueChanged, whose handler is empty, so a refresh
                // never triggers a write; writes start only from CellEndEdit.
                dataGridView1.Rows[i].Cells[3].Value = strArray[0];
                i++;
            }

        }
        /// <summary>
        /// Reads one parameter value. One four-byte item for each index 0..parameterIndex goes into
        /// a single multi-variable request, each at offset ObjectNO * 1024 + parameterIndex in the
        /// data block numbered parameterNo, so every entry holds the requested index. Only the
        /// first item's result decides success; on failure every entry stays null.
        /// </summary>
        private string[] ReadInverterSingleParameterwithIndexbyS7(string parameterNo, string parameterDataType, int parameterIndex, int ObjectNO)
        {
            int Result;
            // Entries that are not filled, or whose read failed, stay null. Callers use only
            // element 0. There is an entry for each index up to parameterIndex, at least 16.
            string[] strArray = new string[Math.Max(16, parameterIndex + 1)];

            byte[][] tagData = new byte[Math.Max(16, parameterIndex + 1)][];
            byte[] tag = new byte[4];
            int parameterNumber;
            S7MultiVar multiVars = new S7MultiVar(G120XA);
            string error;

            for (int i = 0; i <= parameterIndex; i++)
            {
                tagData[i] = new Byte[4];
                // Convert.ToInt32 throws on non-numeric text before anything is sent.
                parameterNumber = Convert.ToInt32(parameterNo);
                // Arguments: DB area, word length 2, DB number equal to the parameter number,
                // start offset, amount 4, buffer.
                multiVars.Add(S7Consts.S7AreaDB, 2, parameterNumber, ObjectNO * 1024 + parameterIndex, 4, ref tagData[i]);
            }
            Result = multiVars.Read();
            error = G120XA.ErrorText(multiVars.Results[0]);
            if (error == "OK" && multiVars.Results[0] == 0)
            {

                for (int i = 0; i <= parameterIndex; i++)
                {
                    tag = tagData[i];
                    // S7 data is big-endian; reversing gives the little-endian order BitConverter
                    // expects on a little-endian machine. A 16-bit value sits in the last two
                    // bytes: 00 00 01 F4 reverses to F4 01 00 00 and reads as 500.
                    Array.Reverse(tag);

                    if (parameterDataType == "I16")
                    {
                        Int16 value = System.BitConverter.ToInt16(tag, 0);
                        strArray[i] = value.ToString();
                    }

                    if (parameterDataType == "U16")
                    {
                        UInt16 value = System.BitConverter.ToUInt16(tag, 0);
                        strArray[i] = value.ToString();
                    }


                    if (parameterDataType == "I32")
                    {
                        int value = System.BitConverter.ToInt32(tag, 0);
                        strArray[i] = value.ToString();
                    }

                    if (parameterDataType == "U32")
                    {
                        UInt32 value = System.BitConverter.ToUInt32(tag, 0);
                        strArray[i] = value.ToString();
                    }



                    if (parameterDataType == "Float")
                    {
                        // The float is widened to double before formatting, so the text shows its
                        // full binary value, e.g. 0.1f gives about 0.1000000015;
                        // CyclicParaValue_display rounds it to three decimals.
                        double value = System.BitConverter.ToSingle(tag, 0);
                        strArray[i] = value.ToString();
                    }
                }
            }

            return strArray;
        }

        /// <summary>
        /// Writes one four-byte item at offset ObjectNO * 1024 + parameterIndex of the data block
        /// numbered parameterNo. The value text is converted to the named type and laid out
        /// big-endian, with 16-bit types in the last two bytes to match the read layout. Success
        /// sets IsWriteSuccess; failure shows a message box.
        /// </summary>
        private void WriteInverterSingleParameterbyS7(string parameterNo, string parameterDataType, int parameterIndex, string ParametersValue, int ObjectNO)
        {
            IsWriteSuccess = false;
            int Result, parameterNumber;
            byte[] valueBytes = new byte[2];
            byte[] tag = new byte[4];

            // GetBytes gives low, high; after filling and reversing, the tag is 00 00 high low,
            // e.g. 500 gives 00 00 01 F4. Convert throws on text outside the type's range.
            if (parameterDataType == "U16")
            {
                valueBytes = System.BitConverter.GetBytes(Convert.ToUInt16(ParametersValue));
                tag[0] = valueBytes[0];
                tag[1] = valueBytes[1];
                tag[2] = 0;
                tag[3] = 0;
                Array.Reverse(tag);

            }

            // I16 builds the same layout directly: -2 gives 00 00 FF FE.
            if (parameterDataType == "I16")
            {
                valueBytes = System.BitConverter.GetBytes(Convert.ToInt16(ParametersValue));
                tag[0] = 0;
                tag[1] = 0;
                tag[2] = valueBytes[1];
                tag[3] = valueBytes[0];
            }

            // The 32-bit types fill all four bytes, most significant first.
            if (parameterDataType == "I32")
            {
                valueBytes = System.BitConverter.GetBytes(Convert.ToInt32(ParametersValue));
                tag[0] = valueBytes[3];
                tag[1] = valueBytes[2];
                tag[2] = valueBytes[1];
                tag[3] = valueBytes[0];
            }

            if (parameterDataType == "Float")
            {

                valueBytes = System.BitConverter.GetBytes(Convert.ToSingle(ParametersValue));
                tag[0] = valueBytes[3];
                tag[1] = valueBytes[2];
                tag[2] = valueBytes[1];
                tag[3] = valueBytes[0];
            }

            if (parameterDataType == "U32")
            {
                valueBytes = System.BitConverter.GetBytes(Convert.ToUInt32(ParametersValue));
                tag[0] = valueBytes[3];
                tag[1] = valueBytes[2];
                tag[2] = valueBytes[1];
                tag[3] = valueBytes[0];
            }



            string error;
            S7MultiVar multiVars = new S7MultiVar(G120XA);
            parameterNumber = Convert.ToInt32(parameterNo);
            multiVars.Add(S7Consts.S7AreaDB, 2, parameterNumber, ObjectNO * 1024 + parameterIndex, 4, ref tag);


            Result = multiVars.Write();
            error = G120XA.ErrorText(multiVars.Results[0]);
            // Success is judged from the item's own result code.
            if (error == "OK" && multiVars.Results[0] == 0)
            {
                IsWriteSuccess = true;
            }
            else
            {
                // Parameter 1275 gets an extra hint that the drive may not have extended brake
                // control configured.
                if (parameterNo == "1275")
                {
                    MessageBox.Show("P" + parameterNo + "参数写入失败,可能原因为驱动未配置扩展抱闸控制");
                }
                else
                {
                    MessageBox.Show("P" + parameterNo + "参数写入失败");
                }

            }


        }


        #region
        /// <summary>
        /// Loads the first sheet of an .xlsx (XSSF) or .xls (HSSF) file into a DataTable. With
        /// isColumnName the first row supplies column names and data starts at row 1; otherwise
        /// columns are named column1, column2 and so on. Returns null if the path matches neither
        /// extension or if any exception occurs; the exception is logged via WriteLog.
        /// </summary>
        public DataTable ReadExcelByNPOI(string filePath, bool isColumnName)
        {
            DataTable dataTable = null;
            DataColumn dataColumn = null;
            DataRow dataRow = null;
            FileStream fileStream = null;
            IWorkbook workbook = null;
            ISheet sheet = null;
            IRow row = null;
            ICell cell = null;
            int startRow = 0;

            try
            {
                using (fileStream = File.OpenRead(filePath))
                {
                    // ".xlsx" is tested first because ".xls" also occurs inside it; IndexOf > 0
                    // lets the extension appear anywhere after the first character.
                    if (filePath.IndexOf(".xlsx") > 0)
                        workbook = new XSSFWorkbook(fileStream);
                    else if (filePath.IndexOf(".xls") > 0)
                        workbook = new HSSFWorkbook(fileStream);

                    if (workbook != null)
                    {
                        sheet = workbook.GetSheetAt(0);//读取第一个sheet，当然也可以循环读取每个sheet
                        dataTable = new DataTable();
                        if (sheet != null)
                        {
                            // LastRowNum is zero-based, so rowCount > 0 needs at least two rows; a
                            // sheet with one row yields an empty table.
                            int rowCount = sheet.LastRowNum;//总行数
                            if (rowCount > 0)
                            {
                                IRow firstRow = sheet.GetRow(0);//第一行

                                // LastCellNum is one past the last cell index, so it works as an
                                // exclusive bound for the loops.
                                int cellCount = firstRow.LastCellNum;//列数

                                //构建datatable的列
                                if (isColumnName)
                                {
                                    startRow = 1;//如果第一行是列名，则从第二行开始读取
                                    for (int i = firstRow.FirstCellNum; i < cellCount; ++i)
                                    {
                                        cell = firstRow.GetCell(i);
                                        if (cell != null)
                                        {
                                            if (cell.StringCellValue != null)
                                            {
                                                dataColumn = new DataColumn(cell.StringCellValue);
                                                dataTable.Columns.Add(dataColumn);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = firstRow.FirstCellNum; i < cellCount; ++i)
                                    {
                                        dataColumn = new DataColumn("column" + (i + 1));
                                        dataTable.Columns.Add(dataColumn);
                                    }
                                }

                                //填充行
                                for (int i = startRow; i <= rowCount; ++i)
                                {
                                    row = sheet.GetRow(i);
                                    // Rows absent from the sheet are skipped, so dt row numbers
                                    // can differ from sheet row numbers.
                                    if (row == null) continue;

                                    dataRow = dataTable.NewRow();
                                    for (int j = row.FirstCellNum; j < cellCount; ++j)
                                    {
                                        cell = row.GetCell(j);
                                        if (cell == null)
                                        {
                                            // Values are placed by cell position j, so a row
                                            // starting at a later column leaves its leading fields
                                            // as DBNull.
                                            dataRow[j] = "";
                                        }
                                        else
                                        {
                                            // Boolean, formula and error cells match no case and
                                            // stay DBNull, which ToString turns into an empty
                                            // string.
                                            switch (cell.CellType)
                                            {
                                                case CellType.Blank:
                                                    dataRow[j] = "";
                                                    break;
                                                case CellType.Numeric:
                                                    short format = cell.CellStyle.DataFormat;
                                                    //对时间格式（2015.12.5、2015/12/5、2015-12-5等）的处理
                                                    if (format == 14 || format == 31 || format == 57 || format == 58)
                                                        dataRow[j] = cell.DateCellValue;
                                                    else
                                                        dataRow[j] = cell.NumericCellValue;
                                                    break;
                                                case CellType.String:
                                                    dataRow[j] = cell.StringCellValue;
                                                    break;
                                            }
                                        }
                                    }
                                    dataTable.Rows.Add(dataRow);
                                }
                            }
                        }
                    }
                }

                return dataTable;
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                return null;
            }

        }
        #endregion
        /// <summary>
        /// Starts the 100 ms refresh timer, connects at rack 0, slot 0, loads the parameter list
        /// from a fixed path and fills para_num from its first 1461 rows. On a failed connection or
        /// list read it shows a message and closes the form.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            timer1.Interval = 100;
            timer1.Start();
            // ConnectTo returns 0 on success; any other value is a Sharp7 error code.
            int i = G120XA.ConnectTo(IpAddress, 0, 0);
            if (i == 0)
            {
                WriteLog("成功建立与G120XA变频器的通讯");
            }
            else
            {
                MessageBox.Show("无法建立与G120XA变频器的通讯，请检查设备状态");
                this.Close();
                return;
            }


            toolStripStatusLabel1.Text = "";

            // File.OpenRead fails if the file is locked by another program, which is what the
            // message below asks the user to check.
            dt = ReadExcelByNPOI(@"C:\Siemens Drive\G120XA parameter list-202008_V1.03Cn.xlsx", true);
            // The list could not be read; ReadExcelByNPOI has logged why.
            if (dt == null)
            {
                MessageBox.Show("读取参数列表失败，请检查参数列表Excel是否处于关闭状态");
                this.Close();
                return;
            }


            // The list must have at least 1461 rows and each number cell must reduce to digits, or
            // dt.Rows or int.Parse throws; 1461 is also the bound para_row_location searches.
            for (int i_num = 0; i_num < 1461; i_num++)
            {
                string p_num = dt.Rows[i_num][0].ToString();
                para_num_string[i_num] = p_num.Replace("r", "").Replace("p", "").Replace("R", "").Replace("P", "").Replace(" ", "");
                para_num[i_num] = int.Parse(para_num_string[i_num]);

            }
            // Row 0 gets its header number here; later rows are numbered by
            // dataGridView1_RowsAdded.
            dataGridView1.Rows[0].HeaderCell.Value = "1";
            this.dataGridView1.Rows[0].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
        }

        /// <summary>
        /// Linear search for the first para_num entry equal to the number, so with duplicates the
        /// lowest row wins. Example: "1275" sets para_RowNum to the row holding 1275 and returns
        /// true; an unknown number returns false and keeps the old para_RowNum, so callers must
        /// check the result before reading dt.Rows[para_RowNum].
        /// </summary>
        public bool para_row_location(string para_Num_input)
        {
            bool loop_flag = false;
            int i = 0;
            bool exist_flag = false;

            int para_input = int.Parse(para_Num_input);

            while (!loop_flag)
            {

                // Compares entries 0 through 1460, the ones Form1_Load fills, and leaves the found
                // index in para_RowNum for the caller. int.Parse above throws on an empty or
                // non-numeric argument.
                if (para_num[i] == para_input)
                {
                    para_RowNum = i;
                    loop_flag = true;
                    exist_flag = true;
                }
                else
                {
                    i++;
                }

                if (i == 1461)
                {
                    loop_flag = true;
                }

            }
            return exist_flag;

        }

        /// <summary>
        /// Writes the value cell of Paralist_Row: looks the number up again, picks the type,
        /// range-checks the text, encodes BICO text into a U32 word, then writes to object 2. It
        /// expects check_wrp_precondition to have passed, since it calls ToString on both cells and
        /// int.Parse before the lookup.
        /// </summary>
        public void Write_Parameter()
        {
            string Parameter_Value = dataGridView1.Rows[Paralist_Row].Cells[3].Value.ToString();

            string paraNum = dataGridView1.Rows[Paralist_Row].Cells[0].Value.ToString();

            IsWriteSuccess = false;
            // Only lowercase r and p are removed here; the cell holds the list spelling written
            // back by the refresh.
            int parameterNo = int.Parse(paraNum.Replace("r", "").Replace("p", "").Trim());
            int parameterIndex;

            bool paraExist = para_row_location(paraNum.Replace("r", "").Replace("p", "").Trim());
            if (paraExist != true)
            {
                WriteLog("参数号错误 （访问的参数不存在）");
                dataGridView1.Rows[Paralist_Row].Cells[0].Value = null;

            }
            else
            {
                if (dt.Rows[para_RowNum][1].ToString().Contains("BI:") || dt.Rows[para_RowNum][1].ToString().Contains("CI:"))
                {
                    data_type = "BICO";
                }
                else
                {
                    data_type = dt.Rows[para_RowNum][2].ToString();
                }



                // paraIndex comes from CellEndEdit, which read cell 2 just before.
                if (dataGridView1.Rows[Paralist_Row].Cells[2].Value != null)
                {
                    parameterIndex = int.Parse(paraIndex);
                }
                else
                {
                    parameterIndex = 0;
                }

                // Range checks parse as long so out-of-range text is caught before the narrower
                // Convert in the write; text that is not an integer makes long.Parse throw. I32
                // and Float go straight to the write, where Convert parses them.
                if (data_type == "U8" || data_type == "U16")
                {
                    data_type = "U16";
                    if (long.Parse(Parameter_Value) < 0 || long.Parse(Parameter_Value) > 65535)
                    {
                        MessageBox.Show("无效参数值");
                        return;
                    }
                }
                if (data_type == "I16")
                {
                    if (long.Parse(Parameter_Value) < -32768 || long.Parse(Parameter_Value) > 32767)
                    {
                        MessageBox.Show("无效参数值");
                        return;
                    }
                }
                if (data_type == "U32")
                {
                    // Parsed as long: U32 values reach 4294967295.
                    if (long.Parse(Parameter_Value) < 0 || long.Parse(Parameter_Value) > 4294967295)
                    {
                        MessageBox.Show("无效参数值");
                        return;
                    }
                }
                if (data_type == "BICO")
                {
                    // Any other text is encoded with drive object 63, which makes it at least
                    // 64512. An encoded value can therefore never equal "0" or "1" in the checks
                    // below.
                    // The index after the dot has 10 bits in the BICO word, so it must not exceed
                    // 1023.
                    string bicoIndex = Parameter_Value.Contains(".") ? Parameter_Value.Substring(Parameter_Value.IndexOf('.') + 1) : "";
                    if (bicoIndex != "" && (!int.TryParse(bicoIndex, out int bicoIndexNo) || bicoIndexNo > 1023))
                    {
                        MessageBox.Show("无效参数值");
                        return;
                    }
                    if (Parameter_Value != "0" && Parameter_Value != "1")
                    {
                        Parameter_Value = parameterValueBICO_toString(Parameter_Value);
                    }
                    if (Parameter_Value == "0")
                    {

                        Parameter_Value = "0";

                    }
                    // Text "1" becomes 65536, which is parameter field 1 with object and index 0;
                    // StringToBico shows it back as "1", and "0" likewise stays 0.
                    if (Parameter_Value == "1")
                    {
                        Parameter_Value = "65536";

                    }
                    data_type = "U32";

                }

                // Object number 2, as in every read, so the write lands at offset 2048 + index.
                WriteInverterSingleParameterbyS7(parameterNo.ToString(), data_type, parameterIndex, Parameter_Value, 2);

            }
        }
        private void index_box_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Lets through only backspace (8) and the digits '0' to '9' (48 to 57).
        /// </summary>
        private void index_box_KeyPress(object sender, KeyPressEventArgs e)
        {

            int asciiCode = Convert.ToInt32(e.KeyChar);
            if (asciiCode == 8 || (asciiCode >= 48 && asciiCode <= 57))
                return;
            else
                e.Handled = true;
        }

        /// <summary>
        /// Checks the value cell's text by counting '-' and '.' characters. Integer types (U8, U16,
        /// U32, I16) pass with no dot, BICO with at most one dot and no minus, Float with at most
        /// one dot and one minus: "12.5" fails for U16, "722.3" passes for BICO and "-1.5" passes
        /// for Float. For I32 or any other type it returns false, which check_wrp_precondition does
        /// not act on. The value cell must be non-null.
        /// </summary>
        public bool Check_input()
        {
            bool check_pass = false;
            int dot_count = 0;
            int minus_count = 0;
            string para_value = dataGridView1.Rows[Paralist_Row].Cells[3].Value.ToString();
            for (int i = 0; i <= para_value.Length - 1; i++)
            {
                if (para_value.Substring(i, 1) == "-") minus_count++;
            }
            for (int i = 0; i <= para_value.Length - 1; i++)
            {
                if (para_value.Substring(i, 1) == ".") dot_count++;
            }


            if (data_type == "U16" || data_type == "U32" || data_type == "U8" || data_type == "I16")
            {

                if (dot_count == 0)
                {
                    check_pass = true;
                }
                else
                {
                    check_pass = false;
                }

            }
            if (data_type == "BICO")
            {
                if (dot_count < 2 && minus_count < 1)
                {
                    check_pass = true;
                }
                else
                {
                    check_pass = false;
                }

            }

            if (data_type == "Float")
            {
                if (dot_count < 2 && minus_count < 2)
                {
                    check_pass = true;
                }
                else
                {
                    check_pass = false;
                }

            }
            return check_pass;
        }


        /// <summary>
        /// Encodes BICO text "parameter.index" as the decimal text of a 32-bit word with drive
        /// object 63. An empty part before or after the dot counts as 0, a part ushort.Parse
        /// rejects becomes 65535, and text without a dot gets index 0. Example: "722.3" gives 722 *
        /// 65536 + 63 * 1024 + 3 = 47381507.
        /// </summary>
        public string parameterValueBICO_toString(string inputvalue)
        {
            int last_num = inputvalue.Length;
            int dot_position;
            ushort upper_num = 0;//上16位
            ushort down_num = 0;//下16位
            string BICO_string = "00000000";


            if (inputvalue.Contains("."))
            {
                dot_position = inputvalue.Trim().IndexOf('.');
                if (inputvalue.Substring(0, 1) == ".")
                {
                    upper_num = 0;
                }
                else
                {
                    try
                    {
                        upper_num = ushort.Parse(inputvalue.Substring(0, dot_position));
                    }
                    catch
                    {

                        upper_num = 65535;
                    }


                }

                if (inputvalue.Substring(inputvalue.Length - 1, 1) == ".")
                {
                    down_num = 0;
                }
                else
                {
                    try
                    {
                        down_num = ushort.Parse(inputvalue.Substring(dot_position + 1, last_num - dot_position - 1));
                    }
                    catch
                    {
                        down_num = 65535;
                    }


                }
                BICO_string = BicoToString(63, upper_num, down_num);
            }
            else
            {
                try
                {
                    upper_num = ushort.Parse(inputvalue);
                }
                catch
                {
                    upper_num = 65535;

                }
                BICO_string = BicoToString(63, upper_num, 0);
            }


            return BICO_string;
        }

        /// <summary>
        /// Decodes the decimal text of a BICO word: the top 16 bits are the parameter, the lowest
        /// 10 bits the index, and the 6 drive-object bits between them are dropped. Example:
        /// 47381507 gives "722.3". A parameter field of 0 or 1 is shown alone as "0" or "1"; null
        /// or empty input gives "".
        /// </summary>
        public string StringToBico(string str)
        {
            string temp_string = "";
            if (str == null || str=="")
            {
                return "";//返回空字符
            }
            else
            {
              
                string bicostr = Convert.ToString(int.Parse(str), 2).PadLeft(32, '0');
                string upper = bicostr.Substring(0, 16);//上16位
                string downer = bicostr.Substring(22, 10);//下10位

                uint UpperNo = Convert.ToUInt32(upper, 2);//十进制
                uint DownNo = Convert.ToUInt32(downer, 2);//十进制

                temp_string = UpperNo.ToString() + "." + DownNo.ToString();
                if (UpperNo == 0 | UpperNo == 1) {
                    temp_string = UpperNo.ToString();
                }

                return temp_string;

            }
           
        }


        /// <summary>
        /// Builds the 32-bit word by joining 16 bits of parameter, 6 bits of drive object and 10
        /// bits of index, and returns it as decimal text. PadLeft only widens, so a part longer
        /// than its field makes the string exceed 32 digits and Convert.ToUInt32 throws;
        /// Write_Parameter rejects indexes above 1023 beforehand.
        /// </summary>
        public string BicoToString(int DriveObjectNo, int BICO_Para, int BICO_index)
        {
            string result = null;
            string upper = Convert.ToString(BICO_Para, 2);
            upper = upper.PadLeft(16, '0');

            string medium = Convert.ToString(DriveObjectNo, 2);
            medium = medium.PadLeft(6, '0');

            string downer = Convert.ToString(BICO_index, 2);
            downer = downer.PadLeft(10, '0');

            result = Convert.ToUInt32(upper + medium + downer, 2).ToString();

            return result;

        }



        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {


        }

        private void button2_Click(object sender, EventArgs e)
        {
          
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Stops refresh ticks so no read starts while the form closes.
            timer1.Stop();

        }

        private void label4_Click(object sender, EventArgs e)
        {

        }

        private void button2_Click_1(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Runs each time a cell enters edit mode: hooks the key filter to the editing control and
        /// selects its text so typing replaces it.
        /// </summary>
        private void input_filter(object sender, DataGridViewEditingControlShowingEventArgs e)
        {

            CellEdit = (DataGridViewTextBoxEditingControl)e.Control;
            CellEdit.SelectAll();
            // The grid reuses its editing control, so the handler is taken off before it is added.
            CellEdit.KeyPress -= new KeyPressEventHandler(Cells_KeyPress);
            CellEdit.KeyPress += new KeyPressEventHandler(Cells_KeyPress);

        }

        /// <summary>
        /// Number cells (column 0) and index cells (column 2) accept digits only; the value cell
        /// (column 3) also accepts '.' and '-'. Backspace is let through in both; where signs and
        /// dots sit is left to Check_input.
        /// </summary>
        private void Cells_KeyPress(object sender, KeyPressEventArgs e)
        {



            if (dataGridView1.CurrentCellAddress.X == 0 || dataGridView1.CurrentCellAddress.X == 2)
            {
                if ((e.KeyChar < '0' || e.KeyChar > '9')) //非数字键则将该键消化掉。
                    e.Handled = true;
                if (e.KeyChar == 0x08) //输入Backspace则不进行处理。
                    e.Handled = false;
            }

            if (dataGridView1.CurrentCellAddress.X == 3)
            {
                if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != '.' && e.KeyChar != '-') //非数字键则将该键消化掉。
                    e.Handled = true;
                if (e.KeyChar == 0x08) //输入Backspace则不进行处理。
                    e.Handled = false;


            }
        }
        private void Update_ParaValue(object sender, DataGridViewCellEventArgs e)
        {
           
        }

        private void dataGridView1_CellEnter(object sender, DataGridViewCellEventArgs e)
        {
            
        }

        /// <summary>
        /// Ends an edit in any column of Paralist_Row. If the value cell has text, it re-resolves
        /// the row's type and index, runs check_wrp_precondition, and writes only when the text
        /// differs from Previous_Value. Example: editing starts at "500", the user types "600" and
        /// leaves, and 600 is written; leaving it at "500" sends nothing.
        /// </summary>
        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            String parameterValue = "";
            bool Precondition = false;
            if (dataGridView1.Rows[Paralist_Row].Cells[3].Value != null)
            {
                parameterValue = dataGridView1.Rows[Paralist_Row].Cells[3].Value.ToString();
                // The check and the write take the edited row's own parameter, data type and index.
                if (dataGridView1.Rows[Paralist_Row].Cells[0].Value != null && para_row_location(dataGridView1.Rows[Paralist_Row].Cells[0].Value.ToString().Replace("r", "").Replace("p", "").Trim()))
                {
                    data_type = dt.Rows[para_RowNum][1].ToString().Contains("BI:") || dt.Rows[para_RowNum][1].ToString().Contains("CI:") ? "BICO" : dt.Rows[para_RowNum][2].ToString();
                }
                paraIndex = dataGridView1.Rows[Paralist_Row].Cells[2].Value == null ? "0" : dataGridView1.Rows[Paralist_Row].Cells[2].Value.ToString();
                Precondition = check_wrp_precondition();
            }
            if (parameterValue != Previous_Value & Precondition == true)
            {
                Write_Parameter();
            }
           
        }

        private void dataGridView1_CellClick_1(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void dataGridView1_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {

        }

        /// <summary>
        /// Decides whether the row may be written: blocked when the number or value cell is empty,
        /// when the list number contains r (read-only), or when Check_input fails for an integer,
        /// BICO or Float type, each case with its own message. Relies on para_RowNum and data_type
        /// having been set for this row just before.
        /// </summary>
        public bool check_wrp_precondition()
        {
            bool WriteMode = true;

            if(dataGridView1.Rows[Paralist_Row].Cells[0].Value == null)
            {
                WriteMode = false;
            }
            if (dataGridView1.Rows[Paralist_Row].Cells[3].Value == null)
            {
                WriteMode = false;
            }
            if (dt.Rows[para_RowNum][0].ToString().Contains("r"))
            {
                WriteMode = false;
            }
            bool format_check = Check_input();

            if ((data_type == "U16" || data_type == "U32" || data_type == "U8" || data_type == "I16") && format_check == false)
            {
                WriteMode = false;
                MessageBox.Show("数据类型为整数，请检查数据格式");

            }
            if (data_type == "BICO" && format_check == false)
            {
                WriteMode = false;
                MessageBox.Show("数据类型为BICO,请检查数据格式");

            }
            if (data_type == "Float" && format_check == false)
            {
                WriteMode = false;
                MessageBox.Show("数据类型为Float，请检查数据格式");

            }
            return WriteMode;
        }

        /// <summary>
        /// Reads P10 at index 0 as I16; int.Parse throws if the read failed and left null. r2_Value
        /// below works the same way.
        /// </summary>
        public int P10_Value()//P10
        {

            int p10_value = 0;
            string[] values = ReadInverterSingleParameterwithIndexbyS7("10", "I16", 0, 2);

            p10_value = int.Parse(values[0]);
            return p10_value;

        }
        public int r2_Value()//r2
        {
            int r2_value = 0;
            string[] values = ReadInverterSingleParameterwithIndexbyS7("2", "I16", 0, 2);

            r2_value = int.Parse(values[0]);
            return r2_value;

        }
        /// <summary>
        /// Appends the message and a timestamp to Log\yyyy-MM-dd.txt under the program folder,
        /// creating the folder if needed. A message equal to the last one logged is skipped, so
        /// repeats in a row appear once. An IOException is ignored and the message still counts as
        /// logged.
        /// </summary>
        public void WriteLog(string msg)
        {
            if (LogBuffer == msg)
            {

            }
            else
            {
                string logDir = AppDomain.CurrentDomain.BaseDirectory + "Log";
                if (!Directory.Exists(logDir))
                {
                    Directory.CreateDirectory(logDir);
                }

                string path = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
                try
                {
                    string entry = "消息：" + msg + "\n";
                    entry += "时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\n";
                    entry += "**************************************************\n";

                    File.AppendAllText(path, entry);
                }
                catch (IOException)
                {

                }
                finally
                {

                }


                LogBuffer = msg;
            }
        }

        private void dataGridView1_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            
        }

        private void value_label_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Records the row and the value cell's text before editing; if the value cell is empty,
        /// Previous_Value keeps the text from an earlier edit.
        /// </summary>
        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            Paralist_Row = dataGridView1.CurrentCellAddress.Y;
            if (dataGridView1.Rows[Paralist_Row].Cells[3].Value != null)
            {
                Previous_Value = dataGridView1.Rows[Paralist_Row].Cells[3].Value.ToString();


            }
        }

        private void dataGridView1_CursorChanged(object sender, EventArgs e)
        {
            
        }

        private void dataGridView1_CurrentCellChanged(object sender, EventArgs e)
        {
          
        }

        private void dataGridView1_RowEnter(object sender, DataGridViewCellEventArgs e)
        {


        }

        /// <summary>
        /// Numbers row headers from 1: rows added at index 3 with count 2 get "4" and "5".
        /// </summary>
        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            for (int i = 0; i < e.RowCount; i++)
            {
                dataGridView1.Rows[e.RowIndex + i].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                dataGridView1.Rows[e.RowIndex + i].HeaderCell.Value = (e.RowIndex + i + 1).ToString();
            }
        }

        private void dataGridView1_RowsRemoved(object sender, DataGridViewRowsRemovedEventArgs e)
        {
           
        }

        private void textBox1_TextChanged_1(object sender, EventArgs e)
        {

        }

        #region 

        /// <summary>
        /// Starts the upload on backgroundWorker1 unless one is still running; a click meanwhile
        /// does nothing.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {

            if (!backgroundWorker1.IsBusy)
            {
                toolStripStatusLabel1.Text = "上传参数中,请等待...";
                backgroundWorker1.RunWorkerAsync();
            }

        }
        #endregion

        private void dataGridView1_CausesValidationChanged(object sender, EventArgs e)
        {

        }
        public void label1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs on the UI thread every 100 ms and refreshes only while the S7 connection is up.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {


            if (G120XA.Connected == true)
            {
                CyclicParaValue_display();
            }


        }

        private void statusStrip1_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

        }

        /// <summary>
        /// Runs on a worker thread; the handler itself touches no controls and only passes
        /// IpAddress to UploadParameter.Upload_cn.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            G120XA_Upload.UploadParameter UploadPara = new G120XA_Upload.UploadParameter();
            UploadPara.Upload_cn(IpAddress);
        }

        /// <summary>
        /// Runs back on the UI thread after DoWork ends and sets the status to upload complete
        /// without reading e.Error.
        /// </summary>
        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            toolStripStatusLabel1.Text = "上传完成";
        }
    }
}
