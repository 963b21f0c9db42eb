/*
 * Runs a one-button setup of a drive over S7. It loads motor data and a parameter list from Excel
 * sheets, writes them as drive parameters, optionally runs motor identification, then writes
 * parameter 971 to save. OneButtonTuning leads the flow through private helpers, and every drive
 * access goes through WriteInverterSingleParameterbyS7 or ReadInverterSingleParameterwithIndexbyS7
 * over one shared S7Client connection. Fields carry state between steps: dt holds the
 * configuration sheet, IsWriteSuccess reports the latest write, and IsMotorIdSuccess carries the
 * identification outcome back to the caller. Failures show message boxes or go to a daily log
 * file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Sharp7;
using System.IO;
using System.Data;


namespace G120XAPN_Onebuttontuning
{
    public class Onebuttontuing
    {
        /// <summary>
        /// The single connection used by every read and write helper. OneButtonTuning opens it
        /// after loading the configuration and closes it in its finally block.
        /// </summary>
        S7Client G120XA = new S7Client();
        /// <summary>
        /// Configuration sheet from the device list workbook. Column 1 holds the values: rows 1 to
        /// 6 are motor data, row 7 is the control mode, row 8 is the macro number, and rows from 9
        /// on are the extra parameter list.
        /// </summary>
        DataTable dt;
        /// <summary>
        /// Parameter list workbook, used only to look up each extra parameter's data type.
        /// WriteMacroData sets it, and null afterwards means loading failed.
        /// </summary>
        DataTable dt1;
        /// <summary>
        /// Holds the result of the latest WriteInverterSingleParameterbyS7 call only. Each write
        /// sets it to false first, so it must be checked right after the write it guards.
        /// </summary>
        bool IsWriteSuccess;
        /// <summary>
        /// Starts true and is only ever cleared, by MotorData_Process, when a motor value fails to
        /// parse.
        /// </summary>
        bool MotorData_validity = true;
        /// <summary>
        /// Outcome of identification. Identification sets it true on entry, and StartAndStop or
        /// IdentificationDone clear it on failure, so a declined identification still counts as
        /// success.
        /// </summary>
        bool IsMotorIdSuccess = true;
        /// <summary>
        /// Loop flag of IdentificationDone. It is set true on entry and false once parameter 2
        /// leaves the values that loop waits on.
        /// </summary>
        bool StartIDE = false;
        /// <summary>
        /// Last message written by WriteLog, used to drop an immediate repeat.
        /// </summary>
        private string LogBuffer;
        /// <summary>
        /// Fixed location of the configuration workbook. WriteMacroData reads a second workbook
        /// from its own fixed path.
        /// </summary>
        string path = "C:\\Siemens Drive\\G120XA_Device_List.xlsm";
        string motor_voltage;
        string motor_current;
        string motor_power;
        string motor_powerfactor;
        string motor_frequency;
        string motor_speed;
        string ControlMode;
        /// <summary>
        /// Order of one run: load the configuration, connect, validate the motor data, and write
        /// P10=1, P15=41 and P96=0. Then write the six motor values, the control mode and P3900=3,
        /// and wait for P10 to read 0. Identification follows. On failure it resets P1910 and
        /// P1960; otherwise it writes the macro data and saves. An exception from a number
        /// conversion in a helper leaves this method after the finally block disconnects.
        /// </summary>
        public void OneButtonTuning(string G120XAIP)
        {
            // The sheet is read before connecting, so an unreadable workbook ends the run without
            // touching the drive.
            dt = ReadAnySheetofExcel(path, "sheet1");
            if (dt == null)
            {
                MessageBox.Show("读取配置表失败，请检查配置表Excel是否处于关闭状态");
                return;
            }            

            // ConnectTo returns 0 on success. Any other code ends the run here, before the try
            // block is entered.
            int r = G120XA.ConnectTo(G120XAIP, 0, 0); //变频器IP，机架号，槽号
            if (r == 0)
            {
                WriteLog("成功建立与G120XA变频器的通讯");
            }
            else
            {
                WriteLog("无法建立与G120XA变频器的通讯，请检查设备状态");
                MessageBox.Show("无法建立与G120XA变频器的通讯，请检查设备状态");
                return;
            }

            // However the run ends from here on, the connection to the drive is closed.
            try
            {
                // All six values are checked even after one fails, so a bad sheet can raise
                // several messages before the run stops here.
                MotorData_Process();
                if (!MotorData_validity)
                {
                    return;
                }

                // The 3 s pauses separate the P15 and P96 writes from the motor data writes that
                // follow.
                WriteInverterSingleParameterbyS7("10", "I16", 0, "1", 2);
                WriteInverterSingleParameterbyS7("15", "U32", 0, "41", 2); //恢复出厂设置后需要在P15中写入驱动宏41才能进行调试
                Thread.Sleep(3000);
                WriteInverterSingleParameterbyS7("96", "I16", 0, "0", 2); //启用ON/OFF1控制
                Thread.Sleep(3000);
                // A refused motor-data write ends the run after its message.
                WriteInverterSingleParameterbyS7("304", "Float", 0, motor_voltage, 2);  // Motor Voltage
                if (!IsWriteSuccess) return;
                WriteInverterSingleParameterbyS7("305", "Float", 0, motor_current, 2);  // Motor Current
                if (!IsWriteSuccess) return;
                WriteInverterSingleParameterbyS7("307", "Float", 0, motor_power, 2);  // Motor Power     
                if (!IsWriteSuccess) return;
                WriteInverterSingleParameterbyS7("308", "Float", 0, motor_powerfactor, 2);  // Motor PowerFactor
                if (!IsWriteSuccess) return;
                WriteInverterSingleParameterbyS7("310", "Float", 0, motor_frequency, 2);  // Motor Frequency
                if (!IsWriteSuccess) return;
                WriteInverterSingleParameterbyS7("311", "Float", 0, motor_speed, 2);  // Motor Speed
                if (!IsWriteSuccess) return;

                // Row 7, column 1 of the configuration sheet. It is kept as text because it is
                // both written as I16 and compared with 20 in Identification.
                ControlMode = dt.Rows[7][1].ToString();  //控制方式

                Thread.Sleep(3000);
                // A blank control mode is not written; Identification reports it.
                if (ControlMode != "")
                    WriteInverterSingleParameterbyS7("1300", "I16", 0, ControlMode, 2); // P1300
                WriteInverterSingleParameterbyS7("3900", "I16", 0, "3", 2);

                // Polls P10 back to back with no pause until it reads "0" or more than 10 s have
                // passed. A failed read returns null, which never equals "0", so a broken link
                // always runs the full 10 s and shows a message box for each failed read. The run
                // continues after the loop either way.
                string p10 = p10value();
                DateTime start = DateTime.Now;
                while (p10 != "0") //等待变为0
                {
                    DateTime now = DateTime.Now;
                    p10 = p10value();
                    TimeSpan waited = now - start;
                    if (waited.TotalSeconds > 10)
                    {
                        break;
                    }
                }

                // May show several dialogs and block for the whole measurement. It reports only
                // through IsMotorIdSuccess.
                Identification();

                if (!IsMotorIdSuccess)
                {
                    // On failure the drive is stopped and P1910 and P1960 are written back to 0.
                    // Nothing is written to parameter 971.
                    StopInverter();

                    WriteInverterSingleParameterbyS7("1910", "I16", 0, "0", 2);
                    WriteInverterSingleParameterbyS7("1960", "I16", 0, "0", 2);
                    MessageBox.Show("优化未完成，请检查变频器r2状态，并重新开始");
                }
                else
                {                    
                    // The macro is written before the RAM-to-ROM copy so that the macro values are
                    // saved too. Without the parameter list the run stops there, after the message
                    // of ReadAnySheetofExcel.
                    WriteMacroData();
                    if (dt1 == null)
                    { return; }
                    CopyRamToROM();
                    MessageBox.Show("一键调试完成");
                }
            }
            finally
            {
                G120XA.Disconnect();
            }

        }

        /// <summary>
        /// Applies the macro and the extra parameters from the configuration sheet, so dt must
        /// already be loaded. A macro number below 200 in row 8 is written to P15 between P10=1 and
        /// P10=0 with a 5 s pause. Each row from 9 down whose column 0 is a number once "P" is
        /// removed gives a parameter and a value. Collection stops at the first blank or at the
        /// table end, and the parameters are then written in order with their types from dt1.
        /// </summary>
        public void WriteMacroData()
        {
            dt1 = ReadAnySheetofExcel("C:\\Siemens Drive\\G120XA parameter list-202008_V1.03Cn.xlsx", "sheet1");
            if (dt1 == null)
            { return; }

            int i = 8; //行
            List<string> macro_parameter = new List<string>(); //定义需要写入的宏文件参数
            List<string> macro_parameter_value = new List<string>(); //定义需要写入的宏文件参数值
            List<string> macro_parameter_datatype = new List<string>(); //定义需要写入的宏文件参数数据类型
            // int.Parse throws on a blank or non-integer cell, so row 8 must hold a whole number.
            string macro_value = dt.Rows[i][1].ToString();

            if (int.Parse(macro_value) < 200)
            {
                WriteInverterSingleParameterbyS7("10", "I16", 0, "1", 2);
                WriteInverterSingleParameterbyS7("15", "U32", 0, macro_value, 2); //更改驱动宏
                Thread.Sleep(5000);
                WriteInverterSingleParameterbyS7("10", "I16", 0, "0", 2);
            }

            while (true)
            {
                i++;
                // Example: a row with "P1234" and value "5" gives parameter "1234", value "5" and
                // the type found for 1234 in dt1. A row whose column 0 is empty ends collection.
                if (i < dt.Rows.Count && dt.Rows[i][0].ToString().Replace("P","").Trim() != "")
                {
                    int k = int.Parse(dt.Rows[i][0].ToString().Replace("P", "").Trim());   //需要写入的参数
                    macro_parameter.Add(k.ToString());
                    macro_parameter_value.Add(dt.Rows[i][1].ToString()); //写入的参数值
                    // Scans the parameter list from its first row, stripping "P", "p" and "r" from
                    // column 0 before comparing. Every scanned cell must then parse as an integer.
                    // If no match turns up first, a list shorter than 1462 rows makes the index
                    // run past its end and throw.
                    for (int n = 0; n < 1462; n++)
                    {
                        string m = dt1.Rows[n][0].ToString().Replace("P", "").Replace("p", "").Replace("r", "").Trim();
                        if (k == int.Parse(m))
                        {
                            // Column 2 holds the type name. It must be I16, U16, I32, U32 or Float
                            // for the write to encode the value.
                            macro_parameter_datatype.Add(dt1.Rows[n][2].ToString());
                            break;
                        }
                    }
                }
                else
                {
                    break;
                }

            }

            // Each parameter goes to object number 2 at index 0. A failed write shows its message
            // and the loop moves on.
            for (int j = 0; j < macro_parameter.Count; j++)
            {
                WriteInverterSingleParameterbyS7(macro_parameter[j], macro_parameter_datatype[j], 0, macro_parameter_value[j], 2);
            }

        }

        /// <summary>
        /// Copies rows 1 to 6 of column 1 into the motor fields as text and parses each only to
        /// check it. The text is converted later by Convert.ToSingle, which uses the current
        /// culture's number format, just as float.Parse does.
        /// </summary>
        public void MotorData_Process()
        {
            motor_voltage = dt.Rows[1][1].ToString();
            try
            {
                float.Parse(motor_voltage);
            }
            catch
            {
                MotorData_validity = false;
                MessageBox.Show("P304输入数据格式有误，请检查并重新开始一键调试");
            }

            motor_current = dt.Rows[2][1].ToString();
            try
            {
                float.Parse(motor_current);
            }
            catch
            {
                MotorData_validity = false;
                MessageBox.Show("P305输入数据格式有误，请检查并重新开始一键调试");
            }

            motor_power = dt.Rows[3][1].ToString();
            try
            {
                float.Parse(motor_power);
            }
            catch
            {
                MotorData_validity = false;
                MessageBox.Show("P307输入数据格式有误，请检查并重新开始一键调试");
            }

            motor_powerfactor = dt.Rows[4][1].ToString();
            try
            {
                float.Parse(motor_powerfactor);
            }
            catch
            {
                MotorData_validity = false;
                MessageBox.Show("P308输入数据格式有误，请检查并重新开始一键调试");
            }

            motor_frequency = dt.Rows[5][1].ToString();
            try
            {
                float.Parse(motor_frequency);
            }
            catch
            {
                MotorData_validity = false;
                MessageBox.Show("P310输入数据格式有误，请检查并重新开始一键调试");
            }

            motor_speed = dt.Rows[6][1].ToString();
            try
            {
                float.Parse(motor_speed);
            }
            catch
            {
                MotorData_validity = false;
                MessageBox.Show("P311输入数据格式有误，请检查并重新开始一键调试");
            }
        }
        /// <summary>
        /// Reads the first sheet of a workbook through an NPOI OPC package into a DataTable of
        /// strings. Column names come from row 0, and each data cell is matched to its column by
        /// header text. It returns null only when the file cannot be opened; later exceptions
        /// propagate after the workbook is closed.
        /// </summary>
        public DataTable ReadXlsmByNPOI(string filePath)
        {
            DataTable dt = new DataTable();

            // 打开Excel文件流
            NPOI.OpenXml4Net.OPC.OPCPackage pkg;
            try
            {
                pkg = NPOI.OpenXml4Net.OPC.OPCPackage.Open(filePath);
            }
            catch (Exception e)
            {
                WriteLog(e.Message);
                return null;
            }
            var workbook = new NPOI.XSSF.UserModel.XSSFWorkbook(pkg);
            
            try
            {
                NPOI.SS.UserModel.ISheet sheet = workbook.GetSheetAt(0);

                // 添加列头
                NPOI.SS.UserModel.IRow headerRow = sheet.GetRow(0);
                foreach (NPOI.SS.UserModel.ICell cell in headerRow)
                {
                    string columnName = cell.StringCellValue;
                    // Header text becomes the column name, so two header cells with the same text
                    // make Columns.Add throw.
                    dt.Columns.Add(columnName);
                }

                // 添加数据行
                for (int i = 1; i <= sheet.LastRowNum; i++)
                {
                    NPOI.SS.UserModel.IRow dataRow = sheet.GetRow(i);
                    DataRow newRow = dt.NewRow();
                    foreach (DataColumn column in dt.Columns)
                    {
                        int columnIndex = -1;
                        for (int j = 0; j < headerRow.LastCellNum; j++)
                        {
                            NPOI.SS.UserModel.ICell headercell = headerRow.GetCell(j);
                            if (headercell != null && headercell.StringCellValue == column.ColumnName)
                            {
                                columnIndex = j;
                                break;
                            }
                        }
                        // A missing sheet row or cell leaves that column of the new row empty.
                        NPOI.SS.UserModel.ICell cell = dataRow != null ? dataRow.GetCell(columnIndex) : null;
                        newRow[column] = cell != null ? cell.ToString() : null;
                    }
                    dt.Rows.Add(newRow);
                }
            }
            finally
            {
                workbook.Close();
            }
            return dt;
        }
        /// <summary>
        /// 用NPOI读取Excel
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <param name="isColumnName">第一行是否是列名</param>
        /// <returns></returns>
        public DataTable ReadXlsxByNPOI(string filePath, bool isColumnName)
        {
            // Returns the table, or null when the extension is neither .xlsx nor .xls or when
            // anything throws. A sheet whose last row index is 0 gives an empty table with no
            // columns.
            DataTable dataTable = null;
            FileStream fs = null;
            DataColumn column = null;
            DataRow dataRow = null;
            NPOI.SS.UserModel.IWorkbook workbook = null;
            NPOI.SS.UserModel.ISheet sheet = null;
            NPOI.SS.UserModel.IRow row = null;
            NPOI.SS.UserModel.ICell cell = null;
            int startRow = 0;

            try
            {
                using (fs = File.OpenRead(filePath))
                {
                    // 2007版本
                    if (filePath.IndexOf(".xlsx") > 0) workbook = new NPOI.XSSF.UserModel.XSSFWorkbook(fs);
                    // 2003版本
                    else if (filePath.IndexOf(".xls") > 0) workbook = new NPOI.HSSF.UserModel.HSSFWorkbook(fs);

                    if (workbook != null)
                    {
                        sheet = workbook.GetSheetAt(0);//读取第一个sheet，当然也可以循环读取每个sheet
                        dataTable = new DataTable();
                        if (sheet != null)
                        {
                            int rowCount = sheet.LastRowNum;//总行数
                            if (rowCount > 0)
                            {
                                NPOI.SS.UserModel.IRow firstRow = sheet.GetRow(0);//第一行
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
                                        // Without header text, columns are named after their
                                        // position. Example: FirstCellNum 0 and three cells give
                                        // column1, column2 and column3.
                                        column = new DataColumn("column" + (i + 1));
                                        dataTable.Columns.Add(column);
                                    }
                                }


                                //填充行
                                for (int i = startRow; i <= rowCount; ++i)
                                {
                                    row = sheet.GetRow(i);
                                    if (row == null) continue;

                                    dataRow = dataTable.NewRow();
                                    // Cell j goes to table column j. Formula, boolean and error
                                    // cells match no case and stay DBNull.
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
                                                case NPOI.SS.UserModel.CellType.Blank:
                                                    dataRow[j] = "";
                                                    break;
                                                case NPOI.SS.UserModel.CellType.Numeric:
                                                    short format = cell.CellStyle.DataFormat;
                                                    //对时间格式（2015.12.5、2015/12/5、2015-12-5等）的处理
                                                    if (format == 14 || format == 31 || format == 57 || format == 58)
                                                        dataRow[j] = cell.DateCellValue;
                                                    else
                                                        dataRow[j] = cell.NumericCellValue;
                                                    break;
                                                case NPOI.SS.UserModel.CellType.String:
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
                if (fs != null)
                {
                    fs.Close();
                }

                return null;
            }
        }
        /// <summary>
        /// Reads a named sheet through the ACE OLE DB provider into a DataTable named after the
        /// sheet. On any error it shows a message box and returns null, and the connection is
        /// closed in every case. By default the provider takes the first sheet row as column names,
        /// so Rows[0] is the second sheet row and column 1 is sheet column B.
        /// </summary>
        public static DataTable ReadAnySheetofExcel(string filePath, string sheetName)
        {
            DataSet ds = null;
            System.Data.OleDb.OleDbConnection conn = null;
            try
            {
                string connstring = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=Excel 12.0";
                conn = new System.Data.OleDb.OleDbConnection(connstring);
                conn.Open();

                // The "$" suffix selects a worksheet by name. The sheet name and the file path are
                // inserted as given.
                string sql = "select * from [" + sheetName + "$]";
                System.Data.OleDb.OleDbDataAdapter adapter = new System.Data.OleDb.OleDbDataAdapter(sql, conn);

                ds = new DataSet();
                adapter.Fill(ds, sheetName);

                conn.Close();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("数据绑定 Excel 失败！失败原因：" + ex.Message, "提示信息",
                             System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
            }
            finally
            {
                if (conn != null) conn.Close();
            }

            // If Fill failed after the DataSet was created, the named table is absent and the
            // indexer returns null, so callers see null in both failure cases.
            return ds != null ? ds.Tables[sheetName] : null;
        }

        /// <summary>
        /// Asks twice before a standstill identification. Declining either dialog returns with
        /// IsMotorIdSuccess still true, so OneButtonTuning goes on to write the macro and save.
        /// With a control mode set, it writes P1910=1 and runs StartAndStop. Only control mode "20"
        /// then offers the rotating measurement via P1960=1, after two more confirmations. A blank
        /// control mode is only logged.
        /// </summary>
        private void Identification()
        {            
            IsMotorIdSuccess = true;//开启电机辨识

            DialogResult dr = MessageBox.Show("是否要进行静态辨识，注意：如果选择'确定'，电机会接通电流，请确保安全", //显示弹出窗口
               "提示",
               MessageBoxButtons.YesNo);
            if (dr != DialogResult.Yes)
            {
                return;
            }

            DialogResult dr1 = MessageBox.Show("请再次确认是否需要进行电机静态辨识，注意：静态辨识时请不要关闭程序！", "提示",//显示弹出窗口
                    MessageBoxButtons.YesNo);
            if (dr1 != DialogResult.Yes)
            {
                WriteLog("参数设置完毕，装置未执行自动优化");
                return;
            }

            if (ControlMode != "")
            {
                WriteInverterSingleParameterbyS7("1910", "I16", 0, "1", 2); // P1910 选择静态或旋转辨识
                StartAndStop();
                if (IsMotorIdSuccess == false)
                { return; }

                // ControlMode already passed Convert.ToInt16 when it was written to P1300, so a
                // non-numeric value would have thrown before reaching here.
                int i = Convert.ToInt32(ControlMode);
                if (i == 20)  //P1300 control mode
                {
                    DialogResult dr2 = MessageBox.Show("是否要进行旋转测量，注意：如果选择'确定'，电机会进行旋转，请脱开设备负载！", //显示弹出窗口
                        "提示",
                        MessageBoxButtons.YesNo);
                    if (dr2 != DialogResult.Yes)
                    {
                        return; //如果选择 "取消",则退出该事件
                    }
                    DialogResult dr3 = MessageBox.Show("危险！电机即将开始转动，请确认设备和人员安全，否则请单击取消按钮。注意：旋转测量时请不要关闭程序！",//显示弹出窗口
                        "提示",
                        MessageBoxButtons.YesNo);
                    if (dr3 != DialogResult.Yes)
                    {
                        return; //如果选择 "取消",则退出该事件
                    }
                    Thread.Sleep(3000);
                    WriteInverterSingleParameterbyS7("1960", "I16", 0, "1", 2); //进行旋转测量
                    StartAndStop();
                    if (IsMotorIdSuccess == false)
                    { return; }
                }
            }
            else
            {
                WriteLog("请在参数列表中添加P1300的参数，选择正确的控制方式");
            }

        }

        /// <summary>
        /// Waits 3 s, reads parameter 2 and starts the drive only when it reads "31". Any other
        /// value, or null from a failed read, marks identification as failed without starting.
        /// After a start, the stop writes always follow.
        /// </summary>
        private void StartAndStop()
        {
            Thread.Sleep(3000);
            string[] IdleStatus = ReadInverterSingleParameterwithIndexbyS7("2", "I16", 0, 2);  //读取IdleStatus 
            if (IdleStatus[0] == "31")
            {
                StartInverter();//启动驱动
                // A refused control-word write leaves the drive stopped: identification failed.
                if (IsWriteSuccess)
                    IdentificationDone();   //等待辨识完成，正常情况下电机会转动，然后停止
                else
                    IsMotorIdSuccess = false;
                StopInverter();
            }
            else
            {
                IsMotorIdSuccess = false;
            }
        }
        /// <summary>
        /// Polls once a second with no time limit. While parameter 2 reads "14", "15" or "0" it
        /// keeps waiting. Any other value, or null from a failed read, ends the loop after a
        /// further 3 s and a read of parameter 47. A nonzero or unread parameter 47 stops the drive
        /// and marks failure; "0" returns with success unchanged.
        /// </summary>
        private void IdentificationDone()
        {
            StartIDE = true;
            while (StartIDE)
            {
                Thread.Sleep(1000);
                string[] Idestatus1 = ReadInverterSingleParameterwithIndexbyS7("47", "I16", 0, 2);
                string[] IdleStatus = ReadInverterSingleParameterwithIndexbyS7("2", "I16", 0, 2);  //读取IdleStatus 
                if ((IdleStatus[0] == "14" || IdleStatus[0] == "15"))
                {
                }
                else
                {
                    if (IdleStatus[0] != "0")
                    {
                        Thread.Sleep(3000);
                        Idestatus1 = ReadInverterSingleParameterwithIndexbyS7("47", "I16", 0, 2);
                        StartIDE = false;
                        if (Idestatus1[0] != "0")
                        {
                            StopInverter();
                            IsMotorIdSuccess = false;
                            WriteLog("装置优化没有成功，请查看装置错误信息");
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes parameter 840, then 795=1, then 796=0 and, 500 ms later, 796=1, so the final 796
        /// write always follows a zero. The first three writes stop on failure, and the caller then
        /// reads IsWriteSuccess from whichever write ran last.
        /// </summary>
        private void StartInverter() //启动驱动
        {
            WriteInverterSingleParameterbyS7("840", "U32", 0, "47381504", 2);//内部控制字
            if (!IsWriteSuccess) return;
            WriteInverterSingleParameterbyS7("795", "U32", 0, "1", 2);//地控制字
            if (!IsWriteSuccess) return;
            WriteInverterSingleParameterbyS7("796", "U32", 0, "0", 2);//地控制字
            if (!IsWriteSuccess) return;
            Thread.Sleep(500);
            WriteInverterSingleParameterbyS7("796", "U32", 0, "1", 2);//地控制字

        }
        /// <summary>
        /// Clears 795 and 796 and then waits 2 s. Write results are not checked, so a failed stop
        /// write only shows its message.
        /// </summary>
        private void StopInverter() //停止驱动
        {

            WriteInverterSingleParameterbyS7("795", "U32", 0, "0", 2);
            WriteInverterSingleParameterbyS7("796", "U32", 0, "0", 2);
            Thread.Sleep(2000);
        }

        /// <summary>
        /// Writes 30 to P10 and 1 to P970 with object number 1, then waits 10 s.
        /// </summary>
        private void RestoreToFactorySetting()
        {
            WriteInverterSingleParameterbyS7("10", "I16", 0, "30", 2); //恢复出厂设置
            WriteInverterSingleParameterbyS7("970", "U16", 0, "1", 1); //恢复出厂设置
            Thread.Sleep(10000);
        }
        /// <summary>
        /// Object number 1 places the write at offset 1024, instead of the 2048 used by the other
        /// writes.
        /// </summary>
        private void CopyRamToROM() //参数保存到驱动存储器
        {
            WriteInverterSingleParameterbyS7("971", "U16", 0, "1", 1);

        }

        /// <summary>
        /// Returns index 0 of a P10 read, which is null when the read failed.
        /// </summary>
        public string p10value()
        {
            string[] p10 = ReadInverterSingleParameterwithIndexbyS7("10", "I16", 0, 2);
            return p10[0];
        }

        /// <summary>
        /// Reads a parameter as 4 bytes from the data block numbered after the parameter, at offset
        /// ObjectNO*1024 + parameterIndex. Example: P10 on object 2 at index 0 is block 10, offset
        /// 2048. It returns a 16-slot array whose unread slots stay null, so after a failed read
        /// every entry is null and any string comparison with it is false.
        /// </summary>
        private string[] ReadInverterSingleParameterwithIndexbyS7(string parameterNo, string parameterDataType, int parameterIndex, int ObjectNO)
        {

            int r = 0;
            string[] BackValue = new string[16];
            byte[][] PAR = new byte[16][];
            byte[] PAR1 = new byte[4];
            int parameterNo1;
            S7MultiVar ReadData = new S7MultiVar(G120XA);
            string text;

            for (int i = 0; i <= parameterIndex; i++)
            {
                PAR[i] = new byte[4];
                parameterNo1 = Convert.ToInt32(parameterNo);
                ReadData.Add(S7Consts.S7AreaDB, 2, parameterNo1, (((ObjectNO * 1024) + parameterIndex)), 4, ref PAR[i]);
            }
            r = ReadData.Read();
            text = G120XA.ErrorText(ReadData.Results[0]);
            if ((text == "OK") && (ReadData.Results[0] == 0))
            {
                for (int i = 0; i <= parameterIndex; i++)
                {
                    PAR1 = PAR[i];
                    // The big-endian bytes are reversed for BitConverter on a little-endian host.
                    // The 16-bit types then read the low half of the word: 00 00 00 0A becomes 0A
                    // 00 00 00 and reads as 10.
                    Array.Reverse(PAR1);
                    if (parameterDataType == "I16")
                    {
                        Int16 Data = BitConverter.ToInt16(PAR1, 0);
                        BackValue[i] = Data.ToString();
                    }
                    if (parameterDataType == "U16")
                    {
                        UInt16 Data = BitConverter.ToUInt16(PAR1, 0);
                        BackValue[i] = Data.ToString();
                    }
                    if (parameterDataType == "I32")
                    {
                        Int32 Data = BitConverter.ToInt32(PAR1, 0);
                        BackValue[i] = Data.ToString();
                    }
                    if (parameterDataType == "U32")
                    {
                        UInt32 Data = BitConverter.ToUInt32(PAR1, 0);
                        BackValue[i] = Data.ToString();
                    }
                    if (parameterDataType == "Float")
                    {
                        // The single is widened to double before formatting, so the text can show
                        // more digits than the float holds: 0.85 reads back as 0.850000023841858.
                        Double Data = BitConverter.ToSingle(PAR1, 0);
                        BackValue[i] = Data.ToString();
                    }
                }
            }
            else
            {
                MessageBox.Show(parameterNo + "参数读取有误");
            }
            return BackValue;
        }
        /// <summary>
        /// Encodes the value text as 4 big-endian bytes and writes them to the same address scheme
        /// the read uses. Convert.ToInt16 and the other conversions throw on text that is not
        /// numeric or is out of range, and that exception is not caught here.
        /// </summary>
        private void WriteInverterSingleParameterbyS7(string parameterNo, string parameterDataType, int parameterIndex, string ParametersValue, int ObjectNO)
        {
            // A failed write shows a message and leaves IsWriteSuccess false. The motor-data and
            // control-word steps stop on it; the others continue with the next step.
            IsWriteSuccess = false;

            int r;
            byte[] PAR = new byte[2];
            byte[] data = new byte[4];
            int parameterNo1;
            if (parameterDataType == "U16")
            {
                // U16 and I16 end with the same layout, with the value in the last two bytes: 1
                // becomes 00 00 00 01.
                PAR = System.BitConverter.GetBytes(Convert.ToUInt16(ParametersValue));
                data[0] = PAR[0];
                data[1] = PAR[1];
                data[2] = 0;
                data[3] = 0;
                Array.Reverse(data);
            }
            if (parameterDataType == "I16")
            {
                PAR = System.BitConverter.GetBytes(Convert.ToInt16(ParametersValue));
                data[0] = 0;
                data[1] = 0;
                data[2] = PAR[1];
                data[3] = PAR[0];
            }
            if (parameterDataType == "I32")
            {
                PAR = System.BitConverter.GetBytes(Convert.ToInt32(ParametersValue));
                data[0] = PAR[3];
                data[1] = PAR[2];
                data[2] = PAR[1];
                data[3] = PAR[0];
            }
            // Float is sent as its IEEE bytes in big-endian order: 400.0 becomes 43 C8 00 00.
            if (parameterDataType == "Float")
            {
                PAR = System.BitConverter.GetBytes(Convert.ToSingle(ParametersValue));
                data[0] = PAR[3];
                data[1] = PAR[2];
                data[2] = PAR[1];
                data[3] = PAR[0];
            }
            if (parameterDataType == "U32")
            {
                PAR = System.BitConverter.GetBytes(Convert.ToUInt32(ParametersValue));
                data[0] = PAR[3];
                data[1] = PAR[2];
                data[2] = PAR[1];
                data[3] = PAR[0];
            }
            string text;
            S7MultiVar WriteData = new S7MultiVar(G120XA);
            parameterNo1 = Convert.ToInt32(parameterNo);
            WriteData.Add(S7Consts.S7AreaDB, 2, parameterNo1, (((ObjectNO * 1024) + parameterIndex)), 4, ref data);
            r = WriteData.Write();
            // Success needs both the error text "OK" and a zero code for the single item written.
            text = G120XA.ErrorText(WriteData.Results[0]);
            if ((text == "OK") && (WriteData.Results[0] == 0))
            {
                IsWriteSuccess = true;
            }
            else
            {
                // A failed P1275 write gets a message with an extra hint; every other failure
                // shows the plain message.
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

        /// <summary>
        /// Packs three fields into one 32-bit number returned as decimal text: the parameter in the
        /// top 16 bits, the drive object in the next 6 and the index in the low 10. Example: object
        /// 1, parameter 5 and index 3 give 5*65536 + 1*1024 + 3 = 328707. A value wider than its
        /// field is not cut, so the bit string grows past 32 digits and Convert.ToUInt32 throws.
        /// </summary>
        public string BicoToString(int DriveObjectNo, int BICO_Para, int BICO_index)
        {
            string BICO_String = null;
            string parameterBits = Convert.ToString(BICO_Para, 2);
            parameterBits = parameterBits.PadLeft(16, '0');
            string objectBits = Convert.ToString(DriveObjectNo, 2);
            objectBits = objectBits.PadLeft(6, '0');
            string indexBits = Convert.ToString(BICO_index, 2);
            indexBits = indexBits.PadLeft(10, '0');
            BICO_String = Convert.ToUInt32(parameterBits + objectBits + indexBits, 2).ToString();
            return BICO_String;
        }
        /// <summary>
        /// Appends the message and a timestamp to Log\yyyy-MM-dd.txt under the application folder,
        /// creating the folder if needed. A message equal to the previous one is dropped, so only
        /// consecutive repeats are suppressed. An IOException loses the entry without notice but
        /// still updates LogBuffer; other exceptions propagate.
        /// </summary>
        public void WriteLog(string msg)
        {
            if (LogBuffer == msg) { }
            else
            {
                string DirPath = AppDomain.CurrentDomain.BaseDirectory + "Log";
                if (!Directory.Exists(DirPath))
                {
                    Directory.CreateDirectory(DirPath);
                }
                string path = AppDomain.CurrentDomain.BaseDirectory + @"Log\" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

                try
                {
                    string entry = "消息：" + msg + "\n";
                    entry = entry + "时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\n";
                    entry = entry + "**************************************************" + "\n";
                    File.AppendAllText(path, entry);
                }
                catch (IOException)
                {
                }
                LogBuffer = msg;
            }
        }

    }
}
