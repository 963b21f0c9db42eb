/*
 * Reads a parameter list from a workbook, asks a drive over a serial port for each parameter's
 * value at successive indices, and writes the answers into a backup workbook. Upload_cn runs the
 * whole job: it raises drive and port to 38400 through BaudRate and test, checks a handshake
 * reply, loads the list with ReadSheet1ofExcel, and builds one CmdObject per row. Each gen_cmd
 * call appends a CmdPartition, and resolve_resp classifies the reply stored on it. Every request
 * gets an XOR check byte from GetBCCXorCode and is sent twice by uss_Sendata, with only the second
 * reply from ussReceive kept. The SerialPort sp1 and the list para are shared by all these
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Data.Odbc;
using System.Data.OleDb;
using Excel = Microsoft.Office.Interop.Excel;
using System.Security.Permissions;
using System.Runtime.InteropServices;

namespace V20_Parameter_Upload_cn
{
    /// <summary>
    /// Holds the serial port, the list para of built commands and fixed-size per-row arrays used by
    /// the upload methods.
    /// </summary>
    public class V20_Upload_cn
    {
        /// <summary>
        /// Set by Upload_cn to the parameter list file in the parent of the working directory.
        /// </summary>
        private string path;

        //上传参数
        public void Upload_cn(System.String port_name)
        {
            // The parent of Environment.CurrentDirectory is used, so the list must sit one folder
            // above the process's working directory.
            DirectoryInfo TheFolder = Directory.GetParent(Environment.CurrentDirectory);
            String file_name = @"V20 parameter list-202005_V3.97Cn.xlsx";
            path = Path.Combine(TheFolder.FullName, file_name);
            // Cleared so that a repeated call does not write commands from an earlier run into the
            // backup again.
            para.Clear();

            // The port starts at 9600 baud, 8 data bits, even parity and one stop bit, because
            // BaudRate must reach the drive at its current rate before both sides move to 38400.
            sp1.PortName = port_name;
            sp1.BaudRate = 9600;
            sp1.Parity = System.IO.Ports.Parity.Even;
            sp1.StopBits = System.IO.Ports.StopBits.One;
            sp1.DataBits = 8;
            sp1.DtrEnable = true;
            sp1.RtsEnable = true;
            sp1.WriteTimeout = 3000;
            sp1.ReadTimeout = 3000;
            try
            {
                // The drive is switched to 38400 while the port still runs at 9600. After that
                // the port itself is reopened at 38400 so both ends match. A port that does not
                // open already fails in BaudRate.
                BaudRate(38400);
                sp1.Close();
                sp1.BaudRate = 38400;
                sp1.Open();
            }
            catch
            {
                // Any exception from opening or switching is swallowed here; the IsOpen check
                // below then ends the upload.
                MessageBox.Show("串口打开失败！");
            }

            if (!sp1.IsOpen)
            {
                MessageBox.Show("请先打开串口！", "Error");
                return;
            }
            if (!sp1.IsOpen)
            {
                sp1.Open();
            }
            // Handshake request, completed with its check byte. It is sent twice with 200 ms
            // between: the first reply is read only to empty the receive buffer, and the second
            // one decides.
            String sendata = "020C00100A0000000004000000";

            sendata = GetBCCXorCode(sendata);
            uss_Sendata(sendata);
            ussReceive();
            Thread.Sleep(200);
            uss_Sendata(sendata);
            String receivedata = ussReceive();
            if (receivedata != null)
            {
                // Character 6 of the hex reply is the high half of the reply's fourth byte, and it
                // must be 1, 2 or 3 for the link to count as established.
                if ("123".Contains(receivedata.Substring(6, 1)))
                {
                    MessageBox.Show("通讯建立成功，开始上传参数，该过程大概需要7分钟，请耐心等待");
                }
                else
                {
                    MessageBox.Show("通讯建立失败，请检查数据电缆以及串口设置");
                    return;
                }
            }
            else
            {
                MessageBox.Show("通讯建立失败，请检查数据电缆以及串口设置");
                return;
            }


            //读取参数表。
            DataTable dt = ReadSheet1ofExcel(path);
            // The list could not be read: the drive goes back to 9600 as at the end.
            if (dt == null)
            {
                BaudRate(9600);
                Thread.Sleep(200);
                sp1.Close();
                return;
            }

            // The backup workbook must already exist at this fixed path, because it is opened, not
            // created.
            string fullname = @"C:\Siemens Drive\V20 parameter backup.xlsx";

            // Excel runs hidden with alerts off, so Save and Close do not stop for a prompt.
            Excel.Application xApp = new Microsoft.Office.Interop.Excel.Application();
            xApp.DisplayAlerts = false;
            xApp.Visible = false;
            xApp.ScreenUpdating = true;
            //打开工作簿  
            Excel.Workbook xBook = xApp.Workbooks.Open(fullname, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            Excel.Worksheet xSheet = xBook.Worksheets[1];

            // Whatever the upload throws, Excel is closed, the drive set back to 9600 and the port
            // closed (finally below); the backup is saved only when the upload is complete.
            try
            {
                // Each of the four parameter arrays holds 1500 entries, which bounds k. The loop
                // stops at Rows.Count - 2, so the table's final row is not uploaded.
                for (int k = 0; k < dt.Rows.Count - 1; k++)
                {
                    parameterNumber[k] = dt.Rows[k][0].ToString(); //索引为1，即第2列
                    parameterDescription[k] = dt.Rows[k][1].ToString();
                    parameterDataType[k] = dt.Rows[k][2].ToString();
                    parameterModifyCondition[k] = dt.Rows[k][3].ToString();
             
                     // The constructor parses everything after the first character of the
                     // parameter number as an integer. A non-numeric number throws, which leaves
                     // through the finally below: Excel is closed, the drive set back to 9600 and
                     // nothing is saved.
                     CmdObject cmdObject = new CmdObject(parameterNumber[k], parameterDescription[k], parameterDataType[k], parameterModifyCondition[k]);
             
                    // i is the index asked for, from 0 to 254. Setting i to 255 ends the loop once
                    // a reply shows the parameter has no more indices.
                    for (int i = 0; i < 255; i++)
                    {
           
                        // Both sends call gen_cmd, so every step appends two partitions. The first
                        // reply is read and dropped after 20 ms, and only the second is kept,
                        // which is why the kept replies sit at odd slots.
                        uss_Sendata(cmdObject.gen_cmd(i));
                        ussReceive();
                       System.Threading.Thread.Sleep(20);
                        uss_Sendata(cmdObject.gen_cmd(i));
                        string resp = ussReceive();

                       // The reply goes on the last partition, the one built by the second gen_cmd
                       // call for this step.
                       cmdObject.cmd_parts[cmdObject.cmd_parts.Count-1].resp = resp;
                        string resp_value = "";
                       int ret = cmdObject.resolve_resp(cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1],ref resp_value);
                        cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].ret = ret;
                        // Return code 4 means an error reply whose parameter, index or step did
                        // not match the request. The last request is rebuilt from its fields and
                        // sent once more, twice with a 200 ms gap, without adding a partition, so
                        // the pairing of slots stays intact.
                        if(ret == 4)
                        {
                           for(int j=1; j<2; j++)
                            {
                               // The fields are joined in the same order as
                               // CmdPartition.to_string, so s is the last request without its
                               // check byte.
                               string s = cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].header+ cmdObject.cmd_parts[cmdObject.cmd_parts.Count-1].len + cmdObject.cmd_parts[cmdObject.cmd_parts.Count-1].addr + cmdObject.cmd_parts[cmdObject.cmd_parts.Count-1].mode + cmdObject.cmd_parts[cmdObject.cmd_parts.Count-1].param_id_str + cmdObject.cmd_parts[cmdObject.cmd_parts.Count-1].index + cmdObject.cmd_parts[cmdObject.cmd_parts.Count-1].step_str + cmdObject.cmd_parts[cmdObject.cmd_parts.Count-1].append +cmdObject.cmd_parts[cmdObject.cmd_parts.Count-1].tail;

                                s = GetBCCXorCode(s);
                                uss_Sendata(s);
                                ussReceive();
                                Thread.Sleep(200);
                                uss_Sendata(s);
                                cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].resp = ussReceive();
                                ret = cmdObject.resolve_resp(cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1], ref resp_value);
                                cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].ret = ret;
                            }
                            // The retry also got a mismatched reply: an error text labelled
                            // number[i] is stored, and it is written out because the final pair is
                            // kept for return code 4.
                            if (ret == 4)
                            {
                                cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].resp_append = resp_value;
                                cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].param_value = "错误001：参数上传出错";
                                cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].para_numberWithStep = cmdObject.para_number + "[" + i.ToString() + "]";
                                i = 255;
                            }
                       
                        }
                        // Return code 3 relabels slot 1, the kept reply of step 0, with the bare
                        // parameter number. For example, if a parameter answers a value at index 0
                        // and error code 04 at index 1, it gets one row labelled without an index.
                        // The values set on the last partition here are not written, since the
                        // final pair is dropped.
                        if (ret == 3) {
                            cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].resp_append = resp_value;
                            cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].param_value = resp_value ; // 读取得到参数
                            cmdObject.cmd_parts[1].para_numberWithStep = cmdObject.para_number;
                            i = 255;
                        } else if (ret == 2) {
                            i = 255;
                        }
                        else if (ret == 1) {
                            i = 255;
                        } else if (ret == -1) {
                            cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].resp_append = resp_value;
                            cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].param_value = "错误002：参数上传出错";
                            cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].para_numberWithStep = cmdObject.para_number + "[" + i.ToString() + "]";
                            i = 255;
                        }
                        else if (ret == 0)
                        {
                            cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].resp_append = resp_value;
                            cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].param_value = resp_value;
                            cmdObject.cmd_parts[cmdObject.cmd_parts.Count - 1].para_numberWithStep = cmdObject.para_number + "[" + i.ToString() + "]";


                        }

                    }
                    para.Add(cmdObject);

                }

                // Counts the data rows already written. Row 1 holds the headings, so a parameter's
                // first row goes to rows_written + 2.
                uint rows_written = 0;
                xSheet.Cells[1, 1] = "参数号";
                xSheet.Cells[1, 2] = "解释";
                xSheet.Cells[1, 3] = "数据类型";
                xSheet.Cells[1, 4] = "可更改状态";
                xSheet.Cells[1, 5] = "参数值";
                for (int c = 0; c < para.Count; c++)
                {

                    // Two partitions per step. The final pair belongs to the step that ended the loop,
                    // so it is not written, unless it holds that step's upload error (-1, or 4 after
                    // the retry). Odd slots 2a + 1 hold the kept reply.
                    int rows = para[c].cmd_parts.Count / 2 - 1;
                    int last_ret = para[c].cmd_parts[para[c].cmd_parts.Count - 1].ret;
                    if (last_ret == -1 || last_ret == 4) rows++;
                    // For example, 6 partitions ending with return code 2 give rows = 2. Slots 1
                    // and 3 go to rows rows_written + 2 and + 3, and slot 5 is dropped.
                    for(int a=0; a < rows; a++)
                    {

                        xSheet.Cells[rows_written + a + 2, 1] = para[c].cmd_parts[2 * a + 1].para_numberWithStep;
                        xSheet.Cells[rows_written + a + 2, 2] = para[c].desc;
                        xSheet.Cells[rows_written + a + 2, 3] = para[c].data_type;
                        xSheet.Cells[rows_written + a + 2, 4] = para[c].chg_state;

                        xSheet.Cells[rows_written + a + 2, 5] = para[c].cmd_parts[2 * a + 1].param_value;

                    }
                    //要加上步数
                    rows_written = rows_written + Convert.ToUInt32(rows);
                }

                xBook.Save();
            }
            finally
            {
                xSheet = null;
                // The workbook is closed before Excel quits. ReleaseComObject and the collection
                // that follows drop the runtime's reference to the Excel object, so the Excel
                // process can end.
                if (xApp != null)
                {

                    xApp.UserControl = false;
                    if (xBook != null)
                        try
                        {
                            xBook.Close(oMissing, oMissing, oMissing);
                            xBook = null;
                        }
                        catch
                        {

                        }
                }
                xApp.Quit();

                if (Marshal.IsComObject(xApp)) Marshal.ReleaseComObject(xApp);
                var gen = GC.GetGeneration(xApp);
                xApp = null;
                GC.Collect(gen);
                oMissing = null;
                // The request back to 9600 is sent at the port's current 38400, so the drive stays
                // reachable. The port is then closed, and the next Upload_cn sets it to 9600
                // again.
                BaudRate(9600);
                Thread.Sleep(200);
                sp1.Close();
            }
            // Reached only when the upload and the cleanup finished without an exception.
            MessageBox.Show("上传结束");

        }
        //设置波特率
        public void BaudRate(int baudrate)
        {
            // Maps a baud rate to the drive's rate code. Any rate not listed keeps code 6, the
            // same as 9600.
            int rate_code = 6;

            if (baudrate == 9600)
            {
                rate_code = 6;

            }

            else if (baudrate == 19200)
            {
                rate_code = 7;
            }
            else if (baudrate == 38400)
            {
                rate_code = 8;
            }
            else if (baudrate == 57600)
            {
                rate_code = 9;
            }
            else if (baudrate == 76800)
            {
                rate_code = 10;
            }
            else if (baudrate == 93750)
            {
                rate_code = 11;
            }
            else if (baudrate == 115200)
            {
                rate_code = 12;
            }

            // The code goes in as four hex digits. For example, 38400 gives 8, then "08", then
            // "0008", so the request is "020C00200A8000000804000000" before its check byte. It is
            // sent twice through test.
            String baudandpari = "020C00200A8000" + rate_code.ToString("X2").PadLeft(4, '0') + "04000000";
            test(baudandpari);
            test(baudandpari);
        }

        /// <summary>
        /// Opens the port if needed, sends the handshake request, waits 500 ms, then sends the
        /// given request with its check byte and closes and reopens the port. No reply is read
        /// here.
        /// </summary>
        public void test(string p2010_test)
        {
            //发送采用通用设置，但随命令修改串口参数，使用DP2010指令的时候，需要
            //DTR拉低后打开，因此使用测试函数单独处理所有参数指令。
            if (!sp1.IsOpen)
            {
                sp1.Open();
            }

            String test = "020C00100A0000000004000000";
            test = GetBCCXorCode(test);
            uss_Sendata(test);

            Thread.Sleep(500);
            string test2 = GetBCCXorCode(p2010_test);
            uss_Sendata(test2);


            sp1.Close();
            sp1.Open();
        }

        /// <summary>
        /// Loads every row of the sheet named sheet1 through the ACE OLEDB provider. On any failure
        /// it shows the reason and returns null.
        /// </summary>
        public DataTable ReadSheet1ofExcel(string filePath)
        {
            DataSet ds = null;
            OleDbConnection Conn = null;
            try
            {

                // Without HDR in the extended properties, the provider takes the sheet's first row
                // as column names, so the table starts with the second sheet row.
                Conn = new OleDbConnection(@"Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=Excel 12.0");
                Conn.Open();

                OleDbDataAdapter odda = new OleDbDataAdapter(@"select * from [sheet1$]", Conn);
                ds = new DataSet();
                odda.Fill(ds, @"sheet1");

                Conn.Close();

            }
            catch (Exception ex)
            {
                MessageBox.Show("数据绑定 Excel 失败！失败原因：" + ex.Message, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            finally
            {
                if (Conn != null) Conn.Close();
            }

            // If reading the list failed, ds is still null and the caller gets null.
            return ds != null ? ds.Tables["sheet1"] : null;


        }
        /// <summary>
        /// Opens the backup workbook, writes result[0] to result[n - 1] into column m, rows 1 to n,
        /// then saves it, closes it and releases Excel. n must not exceed result.Length.
        /// </summary>
        private void WriteExcel(string[] result, int n, int m)
        {
            //打开数据保存的工作簿。
            string fullname = @"C:\Siemens Drive\V20 parameter backup.xlsx";
            Excel.Application xApp = new Microsoft.Office.Interop.Excel.Application();
            xApp.DisplayAlerts = false;
            xApp.Visible = false;
            xApp.ScreenUpdating = true;
            //打开工作簿  
            Excel.Workbook xBook = xApp.Workbooks.Open(fullname, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            Excel.Worksheet xSheet = xBook.Worksheets[1];
            //保存参数信息到excel
            for (int i = 0; i < n; i++)
            {
                xSheet.Cells[i + 1, m] = result[i];
            }
            xBook.Save();
            xSheet = null;
            if (xApp != null)
            {

                xApp.UserControl = false;
                if (xBook != null)
                    try
                    {
                        xBook.Close(oMissing, oMissing, oMissing);
                        xBook = null;
                    }
                    catch
                    {

                    }

            }
            xApp.Quit();
            Marshal.ReleaseComObject(xApp);
            var gen = GC.GetGeneration(xApp);
            xApp = null;
            GC.Collect(gen);
            oMissing = null;
        }
        //发送数据
        public void uss_Sendata(string senddata)
        {
            // senddata发送字符串 

            // 定义正则表达式中分割数值左右边界的高亮正则表达式规则
            string pattern = @"..";
            // 获得发送二进制数据分割后的List
            string temp_str = string.Join(" ", Regex.Matches(senddata, pattern).Cast<Match>().ToList());

            // The regex splits the hex string into two-character groups joined by spaces. For
            // example, "020C00" becomes "02 0C 00", then the bytes 0x02, 0x0C, 0x00. An odd
            // trailing character is left out.
            temp_str = temp_str.Replace("0X", "");

            temp_str = temp_str.Replace('，', ' ');
            temp_str = temp_str.Replace(',', ' ');
            temp_str = temp_str.Trim();
            string[] dataArray = temp_str.Split(' ');  //用空格分割
            byte[] temp_buf = new byte[senddata.Length / 2];
            int count = 0;
            // Exactly senddata.Length / 2 bytes are built and written, one per two-character
            // group.
            for (int i = 0; i < senddata.Length / 2; i++)
            {
                if (dataArray[i] == "") continue;
                int temp = Convert.ToInt32(dataArray[i], 16);
                try
                {
                    temp_buf[count] = Convert.ToByte(temp);
                }
                catch (Exception)
                {
                    MessageBox.Show("字节越界，请逐个字节输入！", "Error");
                    return;
                }

                count++;
            }
            try
            {
                // A failed write only shows a message. The caller goes on and reads whatever reply
                // arrives.
                sp1.Write(temp_buf, 0, senddata.Length / 2);//写串口
            }
            catch
            {
                MessageBox.Show("数据写入失败，请检查电缆和串口设置");
            }
        }

        /// <summary>
        /// After a 50 ms wait, this reads whatever bytes are already buffered. Fewer than the two
        /// header bytes give null.
        /// </summary>
        public String ussReceive()
        {
            // 延时
            System.Threading.Thread.Sleep(50);
            if (sp1.BytesToRead < 2)
            {
                return null;
            }
            // 设置当串口读取到的字节数到达sp1.BytesToRead时触发事件。

            sp1.ReceivedBytesThreshold = sp1.BytesToRead; //本次接收数据的长度 

            // The 3000 ms timeout hardly matters, because the buffer size is taken from bytes
            // already received.
            sp1.ReadTimeout = 3000; // 串口读取超时

            String result = "";
            // 定义接收数据的byte缓冲区
            byte[] buff = new byte[sp1.BytesToRead];    // 字节数组定义 

            try
            {
                // 将数据读入到byte[]中
                sp1.Read(buff, 0, buff.Length);
            }
            catch
            {
                // A failed read gives null, which resolve_resp reports as -1.
                return null;
            }
            // Each byte becomes two uppercase hex digits, so a byte at offset n sits at characters
            // 2n and 2n + 1. For example, bytes 02 0C 00 give "020C00".
            result = result + buff[0].ToString("X2");
            result = result + buff[1].ToString("X2");
            // 以十六进制格式显示buf的剩余部分
            for (int j = 2; j < buff.Length; j++)
            {
                result = result + buff[j].ToString("X2");
            }
            return result;
        }
        /// <summary>
        /// The length byte at characters 2 and 3 gives n, and the first n + 1 bytes are XORed. For
        /// example, "020C00100A0000000004000000" gives n = 12, which is 13 bytes, the whole
        /// 26-character string. The check byte is added as two hex digits. A string shorter than
        /// 2(n + 1) characters throws in Substring.
        /// </summary>
        public string GetBCCXorCode(string noBCCdata)
        {
            byte bBCCxorCode = 0;    // 计算出的BCC异或校验码
            string sendCmdData = noBCCdata;

            int sendCmdLength = Convert.ToInt32((sendCmdData.Substring(2, 2)), 16);

            byte[] sendCmd = new byte[sendCmdLength + 1];   // 将字符串分割到byte数组中利于后续的异或运算

            string sCode = ""; // 存储校验值

            for (Int16 i = 0; i < (sendCmdLength + 1); i++)
            {
                // 将字符串放入byte数组中
                sendCmd[i] = Convert.ToByte((sendCmdData.Substring(i * 2, 2)), 16);
            }

            for (Int16 iI = 0; iI < (sendCmdLength + 1); iI++)
            {
                // 字节异或校验
                bBCCxorCode = (byte)(bBCCxorCode ^ sendCmd[iI]);
            }
            sCode = bBCCxorCode.ToString("X2");
            sendCmdData = sendCmdData + sCode;

            return sendCmdData;
        }

        private string[] parameterNumber = new string[1500];
        private string[] parameterDescription = new string[1500];
        private string[] parameterDataType = new string[1500];
        private string[] parameterModifyCondition = new string[1500];
        private string[] converter_type_str = new string[1500];

        private string[] parameterNumber_1 = new string[1500];
        private int[] parameterNumber_2 = new int[1500];
        private string[] parameterNumber_4 = new string[1500];
        private string[] parameterNumber_5 = new string[1500];
        private string[] parameterNumberInt16 = new string[1500];
        private string[] parameterReadWrite = new string[1500];
        private string[] parameterValue_1 = new string[1500];
        private string[] parameterValue_2 = new string[1500];
        private string[] parameterValue_3 = new string[1500];
        private string[] result = new string[1500];
        private string[] sendback = new string[1500];

        private byte[] rectemp = new byte[20];
        /// 创建命令数组
        List<CmdObject> para = new List<CmdObject>();
        SerialPort sp1 = new SerialPort();
        object oMissing = System.Reflection.Missing.Value;



    }
    /// <summary>
    /// 变量属性
    /// </summary>
    public class param_flag
    {
        /// <summary>
        /// Flags leaves out None, so get_flag_from_conf returns None only when no marker matches.
        /// </summary>
        public static readonly string None = "";
        public static readonly string CO = "CO:";
        public static readonly string BO = "BO:";
        public static readonly string CI = "CI:";
        public static readonly string COBO = "CO/BO:";
        public static readonly string BI = "BI:";
        public static readonly List<string> Flags = new List<string> { CO, BO, CI, COBO, BI };
    }
    public class Util
    {
        /// <summary>
        /// 从配置文件解析出来的描述中，取得param_flag类中定义的属性
        /// </summary>
        /// <param name="desc"> 配置文件解析出来的描述 </param>
        /// <returns></returns>
        public static string get_flag_from_conf(string desc)
        {
            // The first marker found in list order wins. BO: is a substring of CO/BO: and is
            // checked first, so a description with CO/BO: yields BO:. resolve_resp treats the two
            // alike.
            foreach (string f in param_flag.Flags)
            {
                if (desc.Contains(f))
                    return f;
            }
            return param_flag.None;
        }
        /// <summary>
        ///  发送数据前，进行异或校验。
        /// </summary>
        /// <param name="noBCCdata"> 待发送命令 </param>
        /// <returns></returns>
        public static string GetBCCXorCode(string noBCCdata)
        {
            // The same XOR check as V20_Upload_cn.GetBCCXorCode, used by CmdPartition.to_string.
            byte result = 0;
            string sendCmdData = noBCCdata;

            int sendCmdLength = Convert.ToInt32((sendCmdData.Substring(2, 2)), 16);

            byte[] sendCmd = new byte[sendCmdLength + 1];   // 将字符串分割到byte数组中利于后续的异或运算

            string checkSum = ""; // 存储校验值

            for (Int16 i = 0; i < (sendCmdLength + 1); i++)
            {
                // 将字符串放入byte数组中
                sendCmd[i] = Convert.ToByte((sendCmdData.Substring(i * 2, 2)), 16);
            }

            for (Int16 iI = 0; iI < (sendCmdLength + 1); iI++)
            {
                // 字节异或校验
                result = (byte)(result ^ sendCmd[iI]);
            }

            checkSum = result.ToString("X2");
            sendCmdData = sendCmdData + checkSum;

            return sendCmdData;
        }


    }

    /// <summary>
    /// 发送命令到单片机的分包数据结构。
    /// </summary>
    /// 
    public class CmdPartition
    {
        /// <summary>
        /// header through tail are the request fields, joined in this order. resp, ret,
        /// resp_append, param_value and para_numberWithStep are filled in by Upload_cn after the
        /// reply.
        /// </summary>
        public string header;
        public string len;
        public string addr;
        public string mode;
        public string param_id_str;
        public string index;
        public string step_str;
        public string append;
        public string tail;
        public string resp;
        public string resp_append;
        public int ret;
        public string param_value;
        public string para_numberWithStep;

        /// <summary>
        /// For example, a 16-bit request has 2+2+2+1+3+2+2+4+8 = 26 hex characters, which is 13
        /// bytes, matching length 0x0C plus one for the check. A 0E request with its 8-character
        /// append has 30 characters.
        /// </summary>
        public string to_string()
        {
            return Util.GetBCCXorCode(
                 string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}",
                     header, len, addr, mode, param_id_str,
                     index, step_str, append, tail)
            );
        }
    }

    /// <summary>
    /// One parameter from the list row, with every request made for it kept in cmd_parts in send
    /// order. resolve_resp decodes replies using the object's flag, data type and number.
    /// </summary>
    public class CmdObject
    {
        public string para_number;
        public string param_type;
        public int param_no_id;
        public string desc;
        public string flag;
        public string data_type;
        public string chg_state;
        public flag_chg_state chg_state_flag;
        public List<string> param_values;
        public List<string> para_numberWithSteps; // 带步数参数号
        public converter_type con_type;
        public List<string> converter_list;
        public List<CmdPartition> cmd_parts = new List<CmdPartition>();

        public CmdObject(string param_no, string desc, string dtype, string state)
        {
            this.para_number = param_no;
            // The first character is kept as the type letter. The rest must parse as an integer or
            // int.Parse throws.
            this.param_type = param_no.Substring(0, 1);
            this.param_no_id = int.Parse(param_no.Substring(1));
            this.desc = desc;
            this.flag = Util.get_flag_from_conf(desc);
            this.data_type = dtype.ToUpper();
            this.chg_state = state;

            // The change condition is split on commas, and each part is parsed case-insensitively
            // as flag_chg_state. A part that fails to parse yields the enum's default, and the
            // results are ORed together.
            foreach (string sState in state.Split(new char[] { ',' }))
            {


                flag_chg_state tState = flag_chg_state.None;

                Enum.TryParse<flag_chg_state>(sState, true, out tState);

                if (chg_state_flag == flag_chg_state.None)
                    chg_state_flag = tState;
                else
                    chg_state_flag |= tState;

            }
        }

        public string gen_cmd(int step)
        {
            string header = "02";
            string len;
            string append;
            // Types I16, U16 and U8 use length 0C with a 4-digit value field. Every other type
            // uses 0E with 8 digits.
            if (this.data_type == "I16" || this.data_type == "U16" || this.data_type == "U8")
            {
                len = "0C";
                append = "0000";
            }
            else
            {
                len = "0E";
                append = "00000000";
            }
            string addr = "00";
            string mode = "1";

            int para = this.param_no_id;

            string param_str = "";
            string index = "00";
            // Numbers of 2000 and above fold into the range 0 to 1999 with an index code. For
            // example, 2020 gives para 20, which is "14", padded to "014", with index "80".
            if (this.param_no_id < 2000)
            {
                para = this.param_no_id;
                index = "00";
            }
            else if (2000 <= this.param_no_id & this.param_no_id < 4000)
            {
                para = this.param_no_id - 2000;
                index = "80";
            }
            else if (4000 <= this.param_no_id & this.param_no_id < 6000)
            {
                para = this.param_no_id - 4000;
                index = "10";
            }
            else if (6000 <= this.param_no_id & this.param_no_id < 8000)
            {
                para = this.param_no_id - 6000;
                index = "90";
            }
            else if (8000 <= this.param_no_id & this.param_no_id < 10000)
            {
                para = this.param_no_id - 8000;
                index = "20";
            }
            else if (10000 <= this.param_no_id & this.param_no_id < 12000)
            {
                para = this.param_no_id - 10000;
                index = "A0";
            }
            else if (12000 <= this.param_no_id & this.param_no_id < 14000)
            {
                para = this.param_no_id - 12000;
                index = "30";
            }
            else if (14000 <= this.param_no_id & this.param_no_id < 16000)
            {
                para = this.param_no_id - 14000;
                index = "B0";
            }
            else if (16000 <= this.param_no_id & this.param_no_id < 18000)
            {
                para = this.param_no_id - 16000;
                index = "40";
            }
            else if (18000 <= this.param_no_id & this.param_no_id < 20000)
            {
                para = this.param_no_id - 18000;
                index = "C0";
            }
            else if (20000 <= this.param_no_id & this.param_no_id < 22000)
            {
                para = this.param_no_id - 20000;
                index = "50";
            }
            else if (22000 <= this.param_no_id & this.param_no_id < 24000)
            {
                para = this.param_no_id - 22000;
                index = "D0";
            }
            else if (24000 <= this.param_no_id & this.param_no_id < 26000)
            {
                para = this.param_no_id - 24000;
                index = "60";
            }
            else if (26000 <= this.param_no_id & this.param_no_id < 28000)
            {
                para = this.param_no_id - 26000;
                index = "E0";
            }
            else if (28000 <= this.param_no_id & this.param_no_id < 30000)
            {
                para = this.param_no_id - 28000;
                index = "70";
            }
            else if (30000 <= this.param_no_id & this.param_no_id < 32000)
            {
                para = this.param_no_id - 30000;
                index = "F0";
            }
            else if (60000 <= this.param_no_id & this.param_no_id < 62000)
            {
                para = this.param_no_id - 60000;
                index = "74";
            }
            else
            {
                // Numbers from 32000 to 59999, and 62000 or more, throw here. In Upload_cn this
                // leaves through its finally without saving.
                throw new Exception("没有这个参数");
            }
            // para stays below 2000, at most 7CF in hex, so three digits always fit after padding.
            param_str = para.ToString("X2").PadLeft(3, '0');

            // Steps 0 to 254 fit in two hex digits, for example 5 gives "05".
            string step_str = step.ToString("X2").PadLeft(2, '0');
            string tail = "04000000";

            CmdPartition part = new CmdPartition();
            part.header = header;
            part.len = len;
            part.addr = addr;
            part.mode = mode;
            part.param_id_str = param_str;
            part.index = index;
            part.step_str = step_str;
            part.append = append;
            part.tail = tail;
            // Each call appends one partition, and Upload_cn relies on that count to pair requests
            // with slots.
            this.cmd_parts.Add(part);
            return part.to_string();




        }

        /// <summary>
        /// Takes the hex pairs as big-endian bytes and reverses them for BitConverter on a
        /// little-endian machine. For example, "3F800000" gives the IEEE 754 value 1.
        /// </summary>
        public string floatToString(string inputValue1)
        {
            var pairs = Regex.Matches(inputValue1, "[0-9A-Fa-f]{2}");
            var bytes = new byte[pairs.Count];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(pairs[i].Value, System.Globalization.NumberStyles.AllowHexSpecifier);

            //转换成float
            return BitConverter.ToSingle(bytes.Reverse().ToArray(), 0).ToString();
        }

        /// <summary>
        /// Characters 0 to 3 are a parameter number and characters 6 and 7 its index, so at least 8
        /// characters are needed. For example, "03F20001" gives "r1010[1]", while "0000" and "0001"
        /// come back unchanged.
        /// </summary>
        public string bicoToString(string inputValue2)
        {
            string param_hex = inputValue2.Substring(0, 4);
            string index_hex = inputValue2.Substring(6, 2);
            string result_convert = "error";
            if (param_hex == "0000")
            {
                result_convert = "0000";
            }
            else if (param_hex == "0001")
            {
                result_convert = "0001";
            }
            else
            {
                result_convert = "r" + Convert.ToInt32(param_hex, 16).ToString() + "[" + Convert.ToInt32(index_hex, 16).ToString() + "]";
            }
            return result_convert;
        }
        /// <summary>
        /// 解析响应，并返回解析结果。
        /// </summary>
        /// <param name="resp"> 响应 </param>
        /// <returns></returns>
        public int resolve_resp(CmdPartition part, ref string ret)
        {


            // The shortest usable reply is 14 hex characters of header, parameter, index and step,
            // plus as many value characters as the request appended. Anything shorter, or no
            // reply at all, is reported as -1, a length error.
            if (part.resp == null || part.resp.Length < 14 + part.append.Length)
                return -1; // 长度不足
            // Character 6 being '7' marks an error reply. Characters 7 to 9, 10 and 11, and 12 and
            // 13 echo the parameter, index and step and are compared with the request.
            string check = part.resp.Substring(6, 1);
            string resp_param_str = part.resp.Substring(7, 3);
            string resp_index_str = part.resp.Substring(10, 2);
            string resp_step_str = part.resp.Substring(12, 2);
            string resp_val;
            int state = 0;
            if (check == "7")
            {
                if ((resp_param_str + resp_index_str + resp_step_str) == (part.param_id_str + part.index + part.step_str))
                {

                    // The error code is read from characters 16 and 17. In this branch ret is left
                    // as the caller passed it.
                    resp_val = part.resp.Substring(16, 2);


                    // Error code 00 gives state 1, 03 gives state 2 and 04 gives state 3. Any
                    // other code gives -1, an upload error, like a reply that is too short. The
                    // caller stops stepping through indices on each of them.
                    if (resp_val == "00")
                    {
                        resp_val = "该变频器没有这个参数";
                        state = 1;




                    }
                    else if (resp_val == "03")
                    {

                        state = 2;

                    }
                    else if (resp_val == "04")
                    {

                        state = 3;


                    }
                    else
                    {
                        state = -1;
                    }




                }
                else {
                    // The echo does not match the request. The caller resends once and treats a
                    // repeat as an upload error.
                    state = 4;
                }

            }
            else
            {
                // A value reply: the value starts at character 14 and is as long as the request's
                // append, 4 or 8 digits. The state stays 0.
                resp_val = part.resp.Substring(14, part.append.Length);

                // Markers BI: and CI: take precedence over the data type, and the value is shown
                // as r<number>[<index>].
                if ((flag == param_flag.BI || flag == param_flag.CI))
                {
                    ret = bicoToString(resp_val);
                }

                else if (this.data_type == "U32")
                {
                    if (this.flag == param_flag.BO || this.flag == param_flag.COBO)
                    {
                        ret = resp_val + "Hex";

                    }

                    else
                    { ret = Convert.ToUInt32(resp_val, 16).ToString(); }

                }
                else if (this.data_type == "U16")
                {
                    if (this.flag == param_flag.BO || this.flag == param_flag.COBO || this.param_no_id == 2089)
                    {
                        ret = resp_val + "Hex";

                    }

                    else
                    {
                        // For example, "0032" gives 50.
                        ret = Convert.ToUInt16(resp_val, 16).ToString();
           
                    }


                }
                else if (this.data_type == "U8")
                {
                    if (this.flag == param_flag.BO || this.flag == param_flag.COBO)
                    {
                        ret = resp_val + "Hex";

                    }

                    else
                    {
                        ret = Convert.ToUInt16(resp_val, 16).ToString();

                    }
                }
                else if (this.data_type == "I16")
                {
                    if (this.param_no_id == 2050)
                    {
                        ret = resp_val + "Hex";

                    }

                    else
                    {
                        // Signed conversion: "FFFF" gives -1.
                        ret = Convert.ToInt16(resp_val, 16).ToString();
                    }



                }
                else if (this.data_type == "I32")
                {
                    if (this.param_no_id == 2060)
                    {
                        ret = resp_val + "Hex";

                    }

                    else
                    {
                        ret = Convert.ToInt32(resp_val, 16).ToString();
                    }
                }
                else if (this.data_type == "FLOAT")
                {
                    ret = floatToString(resp_val);

                }

                else
                {
                    // An unknown type still returns state 0, so this text is stored as the value.
                    ret = "错误:数据处理出错";
                }

      

            }
            return state;

        }
    }
}
