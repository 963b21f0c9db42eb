/*
 * Reads a parameter list workbook, queries the G120XA drive over S7 for each listed parameter, and
 * saves number, description and live value to a new workbook. Upload_cn drives the flow: connect,
 * read the list with ReadExcelByNPOI, read each value with
 * ReadInverterSingleParameterwithIndexbyS7, save with WriteExcelByNPOI, then disconnect. The S7
 * client field is shared, so reads only work between ConnectTo and Disconnect in Upload_cn.
 * Problems go to a daily log file through WriteLog.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;

using NPOI.SS.UserModel;

using NPOI.XSSF.UserModel;

using System.IO;
using Sharp7;

namespace G120XA_Upload
{
    /// <summary>
    /// Holds one S7 connection and the scratch state for a single upload pass, so one instance
    /// should run one upload at a time.
    /// </summary>
    public class UploadParameter
    {
        /// <summary>
        /// Shared S7 client: Upload_cn opens and closes it, and
        /// ReadInverterSingleParameterwithIndexbyS7 reads through it while it is open.
        /// </summary>
        private S7Client G120XA = new S7Client();
        /// <summary>
        /// Last message written by WriteLog, used to drop an immediate repeat of the same message.
        /// </summary>
        private string LogBuffer = "";
        /// <summary>
        /// Overwritten with each row's read result; only element 0 is used in Upload_cn.
        /// </summary>
        private string[] para_value = new string[100];
        /// <summary>
        /// Type of the current row's parameter, taken from the list or forced to "BICO", and reset
        /// on every row.
        /// </summary>
        private string data_type;
        //上传参数：中文使用list，中文版G120XA Bico输出值，英文使用BICO列表，及DEUI格式下拉列表值
        public void Upload_cn(string ip)
        {
           //连接gw120xa基本参数
            //连接G120XA
            int res = G120XA.ConnectTo(ip,0,0);
            // ConnectTo returns 0 on success; any other code aborts the upload before anything is
            // read or written.
            if (res == 0)
            {
                WriteLog("成功建立与G120XA变频器的通讯");
            }
            else
            {
                WriteLog("无法建立与G120XA变频器的通讯，请检查设备状态");
                System.Windows.Forms.MessageBox.Show("无法建立与G120XA变频器的通讯，请检查设备状态");
                return;
            }
            // However the upload ends from here on, the connection to the drive is closed.
            try
            {
                // Fixed output path; the file is overwritten on each upload.
                string file_out = @"C:\Siemens Drive\OutputExcel.xlsx";
                DataTable output = new DataTable();
                //读取 excel
                string filename = @"C:\Siemens Drive\G120XA parameter list-202008_V1.03Cn.xlsx";
                // The first row of the list is taken as column names, so data starts at the second
                // sheet row.
                DataTable list = ReadExcelByNPOI(filename, true);
                // The list could not be read; ReadExcelByNPOI has logged why.
                if (list == null)
                {
                    System.Windows.Forms.MessageBox.Show("读取参数列表失败，请检查参数列表Excel是否处于关闭状态");
                    return;
                }
                // Three unnamed columns get default names, which WriteExcelByNPOI writes as the
                // header row: number, description, value.
                output.Columns.Add();
                output.Columns.Add();
                output.Columns.Add();
                for (int i = 0; i < list.Rows.Count; i++)
                {
                    output.Rows.Add();
                    output.Rows[i][0] = list.Rows[i][0];
                    output.Rows[i][1] = list.Rows[i][1];
                    // Turns list entries like "p1082" or "r0021" into the bare number "1082" or
                    // "0021", which Convert.ToInt32 in the reader accepts.
                    string parameterNo = list.Rows[i][0].ToString().Replace("r", "").Replace("p", "").Trim();
                    // A description containing "BI:" or "CI:" overrides the type column, so the
                    // raw 32-bit value is later decoded by StringToBico.
                    if (list.Rows[i][1].ToString().Contains("BI:") || list.Rows[i][1].ToString().Contains("CI:"))
                    {
                        data_type = "BICO";
                    }
                    else
                    {
                        data_type = list.Rows[i][2].ToString();
                    }

                    // Numbers containing "r" take this branch; U8 is read as U16, and any other
                    // type, BICO included, is passed straight to the reader.
                    if (list.Rows[i][0].ToString().Contains("r"))
                    {
                        if (data_type == "U8") data_type = "U16";
                        para_value = ReadInverterSingleParameterwithIndexbyS7(parameterNo, data_type, 0, 2);
                        // A failed read leaves element 0 null, so the float conversion runs only
                        // when a value came back; e.g. 50 becomes "50.000".
                        if (data_type == "Float" && para_value[0] != null)
                        {
                            float data_r_float = Convert.ToSingle(para_value[0]);
                            para_value[0] = data_r_float.ToString("f3");
                        }
                    }
                    else
                    {
                        // Writable parameters: U8 is also read as a 16-bit value, since the reader
                        // has no U8 case.
                        switch (data_type)
                        {
                            case "U8":
                                para_value = ReadInverterSingleParameterwithIndexbyS7(parameterNo, "U16", 0, 2);
                                break;
                            case "U16":
                                para_value = ReadInverterSingleParameterwithIndexbyS7(parameterNo, "U16", 0, 2);
                                break;
                            case "U32":
                                para_value = ReadInverterSingleParameterwithIndexbyS7(parameterNo, "U32", 0, 2);
                                break;
                            case "I16":
                                para_value = ReadInverterSingleParameterwithIndexbyS7(parameterNo, "I16", 0, 2);
                                break;
                            case "I32":
                                para_value = ReadInverterSingleParameterwithIndexbyS7(parameterNo, "I32", 0, 2);
                                break;
                            case "Float":
                                para_value = ReadInverterSingleParameterwithIndexbyS7(parameterNo, "Float", 0, 2);
                                if (!(para_value[0] == null))
                                {
                                    float data_float = Convert.ToSingle(para_value[0]);
                                    para_value[0] = data_float.ToString("f3");
                                }
                                break;
                            case "BICO":
                                // BICO values are read as U32 and shown as "source.index", or as
                                // "" when the read failed.
                                para_value = ReadInverterSingleParameterwithIndexbyS7(parameterNo, "U32", 0, 2);
                                para_value[0] = StringToBico(para_value[0]);
                                break;
                        }
                    }
                
                    // Value column of the output; stays empty when the read failed and the reader
                    // left element 0 null.
                    output.Rows[i][2] = para_value[0];
                }
                // Runs only after every list row is processed, so a partial result is never
                // written.
                WriteExcelByNPOI(output, file_out);
            }
            finally
            {
                // Runs on every exit from the try, including the early return when the list cannot
                // be read and any exception.
                G120XA.Disconnect();
            }
        }


        /// <summary>
        /// Splits a 32-bit BICO value into its high 16 bits (source) and low 10 bits (index); e.g.
        /// 47316995 = 722*65536 + 3 gives "722.3".
        /// </summary>
        public string StringToBico(string str)
        {
            string str_return = "";
            if (str == null || str == "")
            {
                return "";
            }
            // int.Parse then a 32-character, zero-padded binary string, so Substring positions map
            // directly to bit positions from the top.
            string bits = Convert.ToString(int.Parse(str), 2).PadLeft(32, '0');

            string sourceBits = bits.Substring(0, 16);
            string indexBits = bits.Substring(22, 10);

            uint source = Convert.ToUInt32(sourceBits, 2);
            uint index = Convert.ToUInt32(indexBits, 2);
           
            str_return = source.ToString()+"."+index.ToString() ;
            // Sources 0 and 1 are returned without an index, e.g. a value of 1 gives "1".
            if (source == 0 || source == 1)
            {
                str_return = source.ToString();
            }
            return str_return;
        }
        /// <summary>
        /// Writes every DataTable cell as a string, with column names as the first row, into a new
        /// workbook at the given path.
        /// </summary>
        public void WriteExcelByNPOI(DataTable dt, string file)
        {
            IWorkbook workbook;   //创建Excel工作簿  
            string fileExt = Path.GetExtension(file).ToLower();    //获取文件扩展名  
            // The extension picks the workbook format; any extension other than .xlsx or .xls
            // returns without writing.
            if (fileExt == ".xlsx")
            {
                workbook = new XSSFWorkbook();
            }   //如果扩展名为 xlsx,实例化XSSFWorkbook对象
            else if (fileExt == ".xls")
            {
                workbook = new HSSFWorkbook();
            }          //如果扩展名为xls,实例化HSSFWorkbook对象  
            else
            {
                workbook = null;
            }               //否则为Null  
            if (workbook == null)
            {
                return;
            }
            // A DataTable without a name gets a sheet named "Sheet1".
            ISheet sheet = dt.TableName.Length > 0 ? workbook.CreateSheet(dt.TableName) : workbook.CreateSheet("Sheet1");
            //把第一行定义为表头
            IRow headerRow = sheet.CreateRow(0);
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                ICell cell = headerRow.CreateCell(i);
                cell.SetCellValue(dt.Columns[i].ColumnName);
            }

            {     //把每行的内容添加到Excel中去
                // Data rows start at sheet row 1 because row 0 holds the header; DBNull cells
                // become "" through ToString.
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    IRow dtrow = sheet.CreateRow(i + 1);
                    for (int j = 0; j < dt.Columns.Count; j++)   //在一行内循环
                    {
                        ICell newcell = dtrow.CreateCell(j);
                        newcell.SetCellValue(dt.Rows[i][j].ToString());
                    }
                }
            }
            // The workbook is serialised in memory first, then written in one pass;
            // FileMode.Create replaces any existing file.
            MemoryStream ms = new MemoryStream();
            workbook.Write(ms);
            byte[] bt = ms.ToArray();
            using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                fs.Write(bt, 0, bt.Length);
                fs.Flush();
            }

        }
        /// <summary>
        /// Loads the first sheet into a DataTable; returns null when the extension matches neither
        /// .xlsx nor .xls or when anything throws, and an empty table when the sheet has only a
        /// first row.
        /// </summary>
        public DataTable ReadExcelByNPOI(string filePath, bool isColumnName)
        {
            DataTable dataTable = null;
            FileStream fs = null;
            DataColumn column = null;
            DataRow dataRow = null;
            IWorkbook workbook = null;
            ISheet sheet = null;
            IRow row = null;
            ICell cell = null;
            int startRow = 0;
            try
            {
                // ".xlsx" is tested before ".xls" because ".xls" is also found inside ".xlsx"
                // names.
                using (fs = File.OpenRead(filePath))
                {
                    // 2007版本  
                    if (filePath.IndexOf(".xlsx") > 0)
                        workbook = new XSSFWorkbook(fs);
                    // 2003版本  
                    else if (filePath.IndexOf(".xls") > 0)
                        workbook = new HSSFWorkbook(fs);
                    if (workbook != null)
                    {
                        sheet = workbook.GetSheetAt(0);//读取第一个sheet，当然也可以循环读取每个sheet  
                        dataTable = new DataTable();
                        if (sheet != null)
                        {
                            // LastRowNum is the zero-based index of the last row, so the fill loop
                            // uses <=; a value of 0 means only a first row, which gives no columns
                            // and no rows.
                            int rowCount = sheet.LastRowNum;//总行数  
                            if (rowCount > 0)
                            {
                                IRow firstRow = sheet.GetRow(0);//第一行  
                                // The column count comes from the first row only; later rows are
                                // read up to this count and no further.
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
                                                column = new DataColumn(cell.StringCellValue);
                                                dataTable.Columns.Add(column);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    for (int i = firstRow.FirstCellNum; i < cellCount; ++i)
                                    {
                                        column = new DataColumn("column" + (i + 1));
                                        dataTable.Columns.Add(column);
                                    }
                                }
                                //填充行  
                                for (int i = startRow; i <= rowCount; ++i)
                                {
                                    row = sheet.GetRow(i);
                                    // Missing rows are skipped, so sheet row numbers and DataTable
                                    // row indexes can differ.
                                    if (row == null) continue;
                                    dataRow = dataTable.NewRow();
                                    // Cells are placed by their sheet column index j, so column j
                                    // of the table lines up with column j of the sheet.
                                    for (int j = row.FirstCellNum; j < cellCount; ++j)
                                    {
                                        cell = row.GetCell(j);
                                        if (cell == null)
                                        {
                                            dataRow[j] = "";
                                        }

                                        else
                                        {
                                            //CellType(Unknown = -1,Numeric = 0,String = 1,Formula = 2,Blank = 3,Boolean = 4,Error = 5,)  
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
                                                // Formula, Boolean and Error cells match no case and
                                                // are left unset in the row.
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
                // Reached with null when no workbook was created.
                return dataTable;
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
                if (fs != null)
                {
                    fs.Close();
                }
                // Null tells Upload_cn to stop; the exception message is already in the log.
                return null;
            }
        }
        //读取G120XA单个参数
        private string[] ReadInverterSingleParameterwithIndexbyS7(string parameterNo, string parameterDataType, int parameterIndex, int ObjectNO)
        {
            int result;
            // Up to 16 values can be returned; entries the read does not fill stay null, which
            // callers treat as a failed read.
            string[] return_value = new string[16];

            byte[][] buffer = new byte[16][];
            byte[] buffer_t = new byte[4];
            int parameterNumber;
            // Groups the requests into one multi-variable S7 read on the shared client.
            S7MultiVar reader = new S7MultiVar(G120XA);
            for (int i = 0; i <= parameterIndex; i++)
            {
                buffer[i] = new byte[4];
                parameterNumber = Convert.ToInt32(parameterNo);

                // Each request asks for 4 bytes from DB area with the parameter number as block
                // number and start offset ObjectNO*1024 + parameterIndex; with ObjectNO 2 and
                // index 0 that is 2048.
                reader.Add(S7Consts.S7AreaDB, 2, parameterNumber, (ObjectNO * 1024 + parameterIndex), 4, ref buffer[i]);
            }
            result = reader.Read();
            string error = G120XA.ErrorText(reader.Results[0]);
            // Only the first request's result decides whether any value is decoded.
            if (error == "OK" && reader.Results[0] == 0)
            {
                for (int i = 0; i <= parameterIndex; i++)
                {
                    buffer_t = buffer[i];
                    // The bytes are reversed so that BitConverter, on a little-endian machine,
                    // reads the big-endian value; e.g. 00 00 01 F4 becomes F4 01 00 00.
                    Array.Reverse(buffer_t);
                    if (parameterDataType == "I16")
                    {
                        // 16-bit types use the first two reversed bytes, the low half of the
                        // 4-byte field; F4 01 gives 500.
                        short returnValue = BitConverter.ToInt16(buffer_t, 0);
                        return_value[i] = returnValue.ToString();
                    }
                    if (parameterDataType == "U16")
                    {

                        ushort returnValue = BitConverter.ToUInt16(buffer_t, 0);
                        return_value[i] = returnValue.ToString();
                    }
                    if (parameterDataType == "I32")
                    {

                        int returnValue = BitConverter.ToInt32(buffer_t, 0);
                        return_value[i] = returnValue.ToString();
                    }
                    if (parameterDataType == "U32")
                    {

                        uint returnValue = BitConverter.ToUInt32(buffer_t, 0);
                        return_value[i] = returnValue.ToString();
                    }
                    if (parameterDataType == "Float")
                    {
                        // The float is widened to double before formatting; callers that want
                        // fixed decimals reformat it.
                        double returnValue = BitConverter.ToSingle(buffer_t, 0);
                        return_value[i] = returnValue.ToString();
                    }
                }
            }
            else
            {
               // A failed read is logged and the array goes back with all entries null.
               WriteLog(parameterNo + "参数读取有误");
            }
            return return_value;
        }
        /// <summary>
        /// Appends a message and a timestamp to Log\yyyy-MM-dd.txt under the application folder,
        /// one file per day.
        /// </summary>
        public void WriteLog(string msg)
        {
            string currentLog;
            // Repeats of the previous message are dropped, so a run of identical read failures
            // logs once.
            if (LogBuffer == msg)
            { return; }       

            string logDir = System.AppDomain.CurrentDomain.BaseDirectory + @"Log";
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            string path = System.AppDomain.CurrentDomain.BaseDirectory + @"Log\" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
            
            try
            {
                currentLog = "消息：" + msg + "\n";
                currentLog = currentLog + "时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\n";
                currentLog = currentLog + "**************************************************" + "\n";
                // An IOException while appending is swallowed, so logging never stops an upload.
                System.IO.File.AppendAllText(path, currentLog);
            }
            catch (System.IO.IOException)
            {
            }
            // Recorded even when the write failed, so an immediate repeat of the same message is
            // still dropped.
            LogBuffer = msg;
        }

    }
}
