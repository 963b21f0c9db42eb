/*
 * Reads and writes a fixed set of drive parameters over a serial port, using 20-byte frames. For
 * each parameter a hex string is built and split into space-separated byte pairs; spWrite packs it
 * with an XOR check byte, and spRead returns the reply as the same kind of spaced hex text. A
 * reply is accepted when the high digit of its fourth byte is 1, 2 or 3 and its parameter digits
 * match the request; for writes its value bytes must match too. Read frames live in result[0..15],
 * write frames in result[21..36], the save frame in result[37] and the receive check in
 * result[199], with replies in the matching sendback slots. button2 must open the port first, and
 * that click also hooks the parameter list and the change button to the read-back handler.
 */
using System;
using System.Windows.Forms;
using System.Text;
using System.IO.Ports;
using System.Threading;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Data;
using System.Data.OleDb;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace G120XA_WriteOnline
{
  /// <summary>
  /// The form owns one SerialPort, sp1, which every handler shares. All exchanges run on the UI
  /// thread, with Thread.Sleep pauses and reads that block for up to 3 s, so the window does not
  /// repaint while a retry loop runs.
  /// </summary>
  public class WriteOnline : System.Windows.Forms.Form
  {
    /// <summary>
    /// Baud rate, parity and timeouts are applied in button2_Click_1 before Open. Until then the
    /// port has the SerialPort defaults.
    /// </summary>
    System.IO.Ports.SerialPort sp1 = new System.IO.Ports.SerialPort();

    /// <summary>
    /// True after button2 has opened the port and false after it has closed it; it picks the branch
    /// the next click takes. The handlers that send frames check sp1.IsOpen instead.
    /// </summary>
    private bool isOpened = false;
    /// <summary>
    /// Slot index used by Compare and Compare_Online. They step it over null slots and move it one
    /// past a slot once that slot's reply is accepted. combobox_SelectedIndexChanged and every
    /// successful write reset it to 0.
    /// </summary>
    private int compare = 0;
    /// <summary>
    /// Set to 20 by changeButton_Click and incremented by Compare_WriteOnline. The frame that
    /// method sends comes from its request argument, not from this index.
    /// </summary>
    private int compare1 = 0;

    private System.ComponentModel.IContainer components = null;
    private System.Windows.Forms.ComboBox cmbPort;
    private System.Windows.Forms.Button button2;
    /// <summary>
    /// Holds the value that changeButton_Click parses and writes.
    /// </summary>
    private System.Windows.Forms.TextBox textBox1;
    /// <summary>
    /// Shows the last value read back, as text with three decimals.
    /// </summary>
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Button button4;
    private System.Windows.Forms.Button changeButton;
    /// <summary>
    /// Choosing an entry triggers a read only after button2_Click_1 has attached
    /// combobox_SelectedIndexChanged. Until then a selection does nothing.
    /// </summary>
    private System.Windows.Forms.ComboBox ParametercomboBox2;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label3;

    private string[] parameternamenumber = new string[100];
    private string[] parameternamebit = new string[100];
    private string[] parametervalue = new string[100];
    private string[] parametervalueint = new string[100];
    private string[] parametervaluenumber = new string[100];
    private string[] parametervaluebit = new string[100];
    private string[] parametervalueint16 = new string[100];

    /// <summary>
    /// Request frames as spaced hex text, by slot: 0–15 parameter reads, 21–36 the matching writes,
    /// 37 the save command and 199 the receive check. A slot stays null until its case first runs.
    /// </summary>
    string[] result = new string[200];
    /// <summary>
    /// Replies from spRead, kept in the slot of the request that produced them. Compare_WriteOnline
    /// and the status polls keep their replies in locals instead.
    /// </summary>
    string[] sendback = new string[200];
    /// <summary>
    /// Passed to spRead as its receive argument. spRead builds the reply in buffers of its own.
    /// </summary>
    byte[] rectemp = new byte[20];
    /// <summary>
    /// Workbook that Optimize reads through ReadSheet1ofExcel.
    /// </summary>
    string path = @"C:\Siemens Drive\G120XA_Device_List.xlsm";

    /// <summary>
    /// Fills the port list from the value data under HKLM\Hardware\DeviceMap\SerialComm, where
    /// Windows lists the serial ports that are present. If the key is absent, the list keeps no
    /// items.
    /// </summary>
    public WriteOnline()
    {
      InitializeComponent();
      //端口检测方法一
      Microsoft.Win32.RegistryKey keyCom = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Hardware\\DeviceMap\\SerialComm");
      if (keyCom != null)
      {
        //获取该串口对象中的串口名字数组
        string[] sSubKeys = keyCom.GetValueNames();
        //清空comboBox里的原有数据
        cmbPort.Items.Clear();
        //遍历串口号数据源数组
        foreach (string sName in sSubKeys)
        {
          //把遍历的串口号宁给字符串变量
          string sValue = (string)keyCom.GetValue(sName);
          //填充该comboBox列表
          cmbPort.Items.Add(sValue);
        }
        //如果comboBox里的Item总数量>0，进入下一步。
        if (cmbPort.Items.Count > 0)
        {
          //comboBox里默认选中第一个
          cmbPort.SelectedIndex = 0;
        }
      }
    }

    /// <summary>
    /// Reads the selected parameter from the drive and shows it in label1. Each case stores a fixed
    /// 19-byte read request in its own slot; the cases differ only in the fourth to sixth bytes.
    /// The case sends the frame once, then Compare_Online resends it until a reply is accepted, and
    /// ReadOnline converts that reply's value bytes to text.
    /// </summary>
    private void combobox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (!sp1.IsOpen)
      {
        MessageBox.Show("请先打开串口！", "Error");
        return;
      }
      // Compare_Online starts scanning at slot 0. While slot 0 is still null it steps over null
      // slots until it reaches a set one, at worst this case's own slot, and then jumps to num.
      compare = 0;
      string parameter = ParametercomboBox2.Text;
      switch (parameter)
      {
        case "P0640":
          string test0640 = "02120212800000000000000400000000000000";
          // The regex ".." cuts the 38 hex digits into 19 pairs, giving "02 12 02 12 80 00 …" with
          // single spaces. That is the form spWrite parses and every Substring offset assumes.
          result[0] = string.Join(" ", Regex.Matches(test0640, "..").Cast<Match>().ToList());
          // spWrite returns 20 bytes: the 19 from the text plus the XOR check byte.
          sp1.Write(spWrite(result[0]), 0, 20);
          if (Compare_Online(result, sendback, 0))
          {
            label1.Text = ReadOnline(sendback[0]);
          }
          else
          {
            // Reached when Compare_Online sent the frame 100 times without an accepted reply.
            MessageBox.Show("读取失败");
          }
          break;

        case "P1001":
          string test1001 = "02120213E90000000000000400000000000000";
          result[1] = string.Join(" ", Regex.Matches(test1001, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[1]), 0, 20);
          if (Compare_Online(result, sendback, 1))
          {
            label1.Text = ReadOnline(sendback[1]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1058":
          string test1058 = "02120214220000000000000400000000000000";
          result[2] = string.Join(" ", Regex.Matches(test1058, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[2]), 0, 20);
          if (Compare_Online(result, sendback, 2))
          {
            label1.Text = ReadOnline(sendback[2]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1080":
          string test1080 = "02120214380000000000000400000000000000";
          result[3] = string.Join(" ", Regex.Matches(test1080, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[3]), 0, 20);
          if (Compare_Online(result, sendback, 3))
          {
            label1.Text = ReadOnline(sendback[3]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1082":
          string test1082 = "021202143A0000000000000400000000000000";
          result[4] = string.Join(" ", Regex.Matches(test1082, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[4]), 0, 20);
          if (Compare_Online(result, sendback, 4))
          {
            label1.Text = ReadOnline(sendback[4]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1120":
          string test1120 = "02120214600000000000000400000000000000";
          result[5] = string.Join(" ", Regex.Matches(test1120, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[5]), 0, 20);
          if (Compare_Online(result, sendback, 5))
          {
            label1.Text = ReadOnline(sendback[5]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1121":
          string test1121 = "02120214610000000000000400000000000000";
          result[6] = string.Join(" ", Regex.Matches(test1121, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[6]), 0, 20);
          if (Compare_Online(result, sendback, 6))
          {
            label1.Text = ReadOnline(sendback[6]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1310":
          string test1310 = "021202151E0000000000000400000000000000";
          result[7] = string.Join(" ", Regex.Matches(test1310, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[7]), 0, 20);
          if (Compare_Online(result, sendback, 7))
          {
            label1.Text = ReadOnline(sendback[7]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1311":
          string test1311 = "021202151F0000000000000400000000000000";
          result[8] = string.Join(" ", Regex.Matches(test1311, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[8]), 0, 20);
          if (Compare_Online(result, sendback, 8))
          {
            label1.Text = ReadOnline(sendback[8]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1312":
          string test1312 = "02120215200000000000000400000000000000";
          result[9] = string.Join(" ", Regex.Matches(test1312, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[9]), 0, 20);
          if (Compare_Online(result, sendback, 9))
          {
            label1.Text = ReadOnline(sendback[9]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1470":
          string test1470 = "02120215BE0000000000000400000000000000";
          result[10] = string.Join(" ", Regex.Matches(test1470, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[10]), 0, 20);
          if (Compare_Online(result, sendback, 10))
          {
            label1.Text = ReadOnline(sendback[10]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P1472":
          string test1472 = "02120215C00000000000000400000000000000";
          result[11] = string.Join(" ", Regex.Matches(test1472, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[11]), 0, 20);
          if (Compare_Online(result, sendback, 11))
          {
            label1.Text = ReadOnline(sendback[11]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P2000":
          // The P2xxx reads carry 80 in the sixth byte where the other reads have 00.
          // Compare_Online checks only the fourth and fifth bytes, so that byte is not compared.
          string test2000 = "02120210008000000000000400000000000000";
          result[12] = string.Join(" ", Regex.Matches(test2000, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[12]), 0, 20);
          if (Compare_Online(result, sendback, 12))
          {
            label1.Text = ReadOnline(sendback[12]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P2201":
          string test2201 = "02120210C98000000000000400000000000000";
          result[13] = string.Join(" ", Regex.Matches(test2201, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[13]), 0, 20);
          if (Compare_Online(result, sendback, 13))
          {
            label1.Text = ReadOnline(sendback[13]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P2280":
          string test2280 = "02120211188000000000000400000000000000";
          result[14] = string.Join(" ", Regex.Matches(test2280, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[14]), 0, 20);
          if (Compare_Online(result, sendback, 14))
          {
            label1.Text = ReadOnline(sendback[14]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;

        case "P2285":
          string test2285 = "021202111D8000000000000400000000000000";
          result[15] = string.Join(" ", Regex.Matches(test2285, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[15]), 0, 20);
          if (Compare_Online(result, sendback, 15))
          {
            label1.Text = ReadOnline(sendback[15]);
          }
          else
          {
            MessageBox.Show("读取失败");
          }
          break;
      }
    }

    /// <summary>
    /// Loads the rows of the worksheet named sheet1 into a DataTable through the ACE OLE DB
    /// provider. On any exception it shows the reason in a message box. It returns null when the
    /// DataSet was never created, and Tables["sheet1"] also yields null if Fill did not add that
    /// table, so callers must handle null.
    /// </summary>
    public System.Data.DataTable ReadSheet1ofExcel(string filePath)
    {
      DataSet myDataSet = null;
      OleDbConnection myoleConnection = null;
      //声明数据集
      //连接字符串
      try
      {
        // Needs the Microsoft.ACE.OLEDB.12.0 provider to be installed. If it is missing, the
        // exception lands in the catch below and is reported there.
        myoleConnection = new System.Data.OleDb.OleDbConnection("Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=Excel 12.0");
        //打开数据连接
        myoleConnection.Open();
        //定义接数据集的适配器
        OleDbDataAdapter myoleApater = new OleDbDataAdapter("select * from [sheet1$]", myoleConnection);
        myDataSet = new DataSet();
        //把获取到的数据填充到检测到的数据集
        myoleApater.Fill(myDataSet, "sheet1");
        //关闭数据连接
        myoleConnection.Close();
      }
      catch (Exception e)
      {
        //如果失败则弹出失败提示框
        MessageBox.Show("数据绑定 Excel 失败！失败原因：" + e.Message, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
      }
      finally
      {
        // Close on a connection that is already closed does nothing, so this runs whether or not
        // the Close inside try was reached.
        if (myoleConnection != null) myoleConnection.Close();
      }
      return myDataSet != null ? myDataSet.Tables["sheet1"] : null;
    }

    /// <summary>
    /// XORs every byte of data together. An empty array gives 0, and a byte that appears twice
    /// cancels out; for example 02 ^ 12 = 10 (hex).
    /// </summary>
    public byte GetBCCXorCode(byte[] data)       //计算数组异或校验
    {
      byte result = 0;  //0^0=0
      int len = data.Length;
      for (int i = 0; i < len; i++)  //从数组中第一个值开始
      {
        result ^= data[i];  //求校验码
      }
      return result;
    }

    /// <summary>
    /// Packs spaced hex text into a 20-byte frame. The first 19 space-separated fields are parsed
    /// as hex into consecutive bytes. An empty field, from a doubled space, uses up a field without
    /// filling a byte. The text must split into at least 19 fields. A field above FF makes
    /// Convert.ToByte throw, and the method then shows a box and returns null.
    /// </summary>
    private byte[] spWrite(string strArray)
    {
      strArray.Replace("0X", "").Replace('，', ' ').Replace(',', ' ').Trim();
      string[] strArray2 = strArray.Split(new char[] { ' ' });//分割完成之后，得到的是一个string类型的一维数组；
      //将数值转换成对应的对象型，打包发送
      byte[] writeBuffer = new byte[20];
      int count = 0;
      // Only the first 19 fields are read. Byte 19 is reserved for the check byte, and any later
      // fields are ignored.
      for (int i = 0; i < 19; i++)
      {
        int tempInt = 0;
        if (strArray2[i] != "")
        {
          tempInt = Convert.ToInt32(strArray2[i], 16);
          try
          {
            writeBuffer[count] = Convert.ToByte(tempInt);//强制转化
          }
          catch (Exception)
          {
            MessageBox.Show("字节越界，请逐个字节输入！", "Error");
            return null;
          }
          count++;
        }
      }
      // The XOR runs over all 20 bytes while byte 19 is still 0, so it equals the XOR of bytes
      // 0–18. For the P0640 read frame this is 02^12^02^12^80^04 = 84.
      byte TempByte = GetBCCXorCode(writeBuffer);
      writeBuffer[writeBuffer.Length - 1] = TempByte;
      return writeBuffer;
    }

    //比较发送与接收的第三阶段，剩下的参数状态字部分
    private bool Compare(string[] requests, string[] replies)
    {
      // Sends the first non-null frame from slot compare upward, resending it until a reply is
      // accepted, then moves compare one past it and returns. One accepted frame ends the call.
      // The 100-attempt limit counts every send in the call; stepping over a null slot sends
      // nothing and does not count.
      string valueReplyIds = "123";
      bool exit = false;
      bool statusOK = false;
      bool parameterOK = false;
      int counter = 0;

      while (exit == false)
      {
        if (result[compare] != null)
        {
          sp1.Write(spWrite(result[compare]), 0, 20);
          // The 100 ms pause gives the drive time to answer. spRead then blocks for up to its 3 s
          // timeout.
          Thread.Sleep(100);
          sendback[compare] = spRead(this.rectemp);

          // Index 9 is the high digit of the fourth byte. In the spaced text byte k starts at
          // index 3k.
          if (valueReplyIds.Contains(sendback[compare].Substring(9, 1)))
          {
            statusOK = true;
          }

          // The span runs from index 10, the low digit of byte 3, to index 31, the last digit of
          // byte 10. For a write frame it covers the parameter digits and the four value bytes
          // 7–10.
          string a = sendback[compare].Substring(10, 22);
          string b = result[compare].Substring(10, 22);
          if (a.Equals(b))
          {
            parameterOK = true;
          }
          // statusOK and parameterOK are only ever set, never cleared, so the two checks can be
          // met by different replies across attempts.
          exit = (parameterOK & statusOK);
          counter++;
          // A reply that does not match may be a stale one; whatever else is waiting goes too
          // before the frame is sent again.
          if (!exit) sp1.DiscardInBuffer();

          if (counter >= 100)
          {
            return exit;
          }

          if (exit)
          {
            compare++;
          }
        }
        else
        {
          compare++;
        }
      }
      return exit;
    }

    /// <summary>
    /// Polls a fixed status read until a reply passes the status-digit and parameter-digit checks.
    /// It then reports ready when the low digit of the reply's ninth byte is F, 6, E, 7 or 3. After
    /// 100 requests without acceptance it shows a box and returns false.
    /// </summary>
    private bool Deviceready()
    {
      bool deviceReady = false;
      int counter = 0;
      bool statusOK = false;
      bool parameterOK = false;
      string valueReplyIds = "123";
      bool exit = false;
      byte[] rectemp = new byte[18];
      string reply = null;

      // At most 100 requests, so that a drive that never answers as expected cannot hold the
      // window; the check after the loop then reports it.
      while (exit == false && counter < 100)
      {
        //读状态字的指令；未经过保存
        string readstate = "02120213830000000000000400000000000000";
        string request = string.Join(" ", Regex.Matches(readstate, "..").Cast<Match>().ToList());
        sp1.Write(spWrite(request), 0, 20);
        Thread.Sleep(100);
        reply = spRead(rectemp);   //因为要获取读到的状态字，所以这里用reply返回读取到的值

        //获取接收到的状态字判断是否经过保存
        string readtemp = reply.Substring(9, 1);
        if (valueReplyIds.Contains(readtemp))
        {
          statusOK = true;
        }
        //比较读写包的头部
        string a = reply.Substring(10, 4);
        string b = request.Substring(10, 4);
        if (a.Equals(b))
        {
          parameterOK = true;
        }
        exit = (parameterOK & statusOK);
        counter++;
      }
      if (exit)
      {
        string readyDigits = "F6E73";
        // Byte 8 spans indexes 24–25 of the spaced text, so index 25 is its low digit.
        string ready = reply.Substring(25, 1);
        deviceReady = readyDigits.Contains(ready);
      }

      // A reply accepted on the 100th request also reaches this box, but the method still returns
      // that reply's ready result.
      if (counter >= 100)
      {
        MessageBox.Show("请检查装置状态");
        return deviceReady;
      }
      return deviceReady;
    }

    private bool NoFault()
    {
      // Uses the same 100-request poll as Deviceready, with its own request frame. The no-fault
      // result comes from the low digit of the ninth byte: 8, 9 or A to E.
      bool noFault = false;
      bool exit = false;
      bool statusOK = false;
      bool parameterOK = false;
      int counter = 0;

      byte[] rectemp = new byte[20];
      string reply = null;

      {
        string nofault = "89ABCDE";
        string valueReplyIds = "123";
        string statusDigit = null;

        while (exit == false && counter < 100)
        {
          string readfault = "021202108B8000000000000400000000000000";
          string request = string.Join(" ", Regex.Matches(readfault, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(request), 0, 20);
          Thread.Sleep(100);
          reply = spRead(rectemp);

          string readtemp = reply.Substring(9, 1);
          if (valueReplyIds.Contains(readtemp))
          {
            statusOK = true;
          }

          if (request.Substring(10, 4).Equals(reply.Substring(10, 4)))
          {
            parameterOK = true;
          }
          exit = (parameterOK & statusOK);
          counter++;
        }
        // This digit is taken from the last reply even when the loop stopped at 100 requests
        // without accepting one.
        statusDigit = reply.Substring(25, 1);
        {
          if (nofault.Contains(statusDigit))
          {
            noFault = true;
          }
        }
      }
      if (counter >= 100)
      {
        MessageBox.Show("请检查装置状态");
        return noFault;
      }
      return noFault;
    }

    //优化到固定状态
    private bool Optimize()
    {
      // Polls a fixed read until a reply is accepted or 100 requests have gone. The result is the
      // low digit of the eleventh byte (text index 31): it must be C when the control-mode cell
      // reads "20", and 4 otherwise.
      bool optimized = false;
      bool done = false;
      bool vectorDone = false;

      bool exit = false;
      bool statusOK = false;
      bool parameterOK = false;
      int counter = 0;
      byte[] rectemp = new byte[20];
      string reply = null;

      string doneDigit = "4";
      string vectorDoneDigit = "C";
      string valueReplyIds = "123";

      // Row index 7, column index 1 of the loaded table. The workbook is read before any frame is
      // sent. ToString makes a numeric cell holding 20 compare as "20".
      String controlMode = ReadSheet1ofExcel(this.path).Rows[7][1].ToString();
      string resultDigit = null;
      {
        //读取下一个执行码状态的指令
        while (exit == false && counter < 100)
        {
          string readstate = "02120217858000000000000400000000000000";
          string request = string.Join(" ", Regex.Matches(readstate, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(request), 0, 20);
          Thread.Sleep(100);
          reply = spRead(rectemp);

          string readtemp = reply.Substring(9, 1);
          if (valueReplyIds.Contains(readtemp))
          {
            statusOK = true;
          }
          if (reply.Substring(10, 4).Equals(request.Substring(10, 4)))
          {
            parameterOK = true;
          }
          exit = (parameterOK & statusOK);
          counter++;
        }

        //失败判断
        if (counter >= 100)
        {
          MessageBox.Show("装置优化失败");
          return optimized;
        }

        // Index 31 is the second digit of byte 10, the last of the four value bytes.
        resultDigit = reply.Substring(31, 1);
        if (controlMode == "20")
        {
          if (vectorDoneDigit.Contains(resultDigit))
          {
            vectorDone = true;
          }
          exit = vectorDone;
        }
        else
        {
          {
            if (doneDigit.Contains(resultDigit))
            {
              done = true;
            }
            exit = done;
          }
        }
        optimized = exit;
      }
      return optimized;
    }

    /// <summary>
    /// cmbPort's only handler, and it is empty. A new port choice takes effect when button2 next
    /// opens the port; cmbPort is disabled while the port is open.
    /// </summary>
    private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
    {
    }

    private void button2_Click_1(object sender, EventArgs e)
    {
      //串口打开
      if (this.button2.Text == "打开串口")
      {
        // The settings are applied only while the button shows its open caption, that is before
        // Open. SerialPort throws if PortName is changed on an open port.
        sp1.PortName = cmbPort.Text;
        // 9600 baud, 8 data bits, even parity and one stop bit, with DTR and RTS raised and 3 s
        // read and write timeouts.
        sp1.BaudRate = 9600;
        sp1.Parity = Parity.Even;
        sp1.StopBits = StopBits.One;
        sp1.DataBits = 8;
        sp1.DtrEnable = true;
        sp1.RtsEnable = true;
        sp1.WriteTimeout = 3000;
        sp1.ReadTimeout = 3000;
      }
      // Each handler is taken off before it is added, so each click leaves it subscribed exactly
      // once, whether or not a parameter is already selected. Handlers run in subscription order,
      // so pressing the change button runs changeButton_Click first and then reads the parameter back
      // into label1.
      ParametercomboBox2.SelectedIndexChanged -= new EventHandler(combobox_SelectedIndexChanged);
      ParametercomboBox2.SelectedIndexChanged += new EventHandler(combobox_SelectedIndexChanged);
      changeButton.Click -= new EventHandler(combobox_SelectedIndexChanged);
      changeButton.Click += new EventHandler(combobox_SelectedIndexChanged);
      if (!isOpened)
      {
        try
        {
          // If Open throws, for example because the port is in use or gone, the caption and
          // isOpened stay as they were, so the next click tries to open again.
          sp1.Open();
          button2.Text = "关闭串口";
          cmbPort.Enabled = false;
          isOpened = true;
        }
        catch
        {
          MessageBox.Show("串口打开失败！");
        }
      }
      else
      {
        try
        {
          sp1.Close();
          button2.Text = "打开串口";
          cmbPort.Enabled = true;
          isOpened = false;
        }
        catch
        {
          MessageBox.Show("串口关闭失败！");
          // After a failed close the button is disabled, so the port cannot be toggled again in
          // this session. The second try may fail the same way; the box above has said so.
          try { sp1.Close(); } catch { }
          button2.Enabled = false;
        }
      }
    }

    private void button1_Click(object sender, EventArgs e)
    {
    }

    //看数据是否接收
    private bool DataOK(string[] requests, string[] replies)
    {
      // Sends result[199], which button4_Click has already sent once, waits one second and reads a
      // single reply. It returns false only when that reply is null or equals the zero text below.
      // Any other reply counts as received, whatever its contents.
      bool dataok = false;
      sp1.Write(spWrite(result[199]), 0, 20);
      Thread.Sleep(1000);
      sendback[199] = spRead(this.rectemp);
      // A 20-byte reply whose bytes after the length are all zero, as spRead returns it: 02, the
      // length 0x12 as "18", then 18 zero bytes.
      string zero = "02 18 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00";
      if (sendback[199] == null || sendback[199] == zero)
      {
        dataok = false;
      }
      else
      {
        dataok = true;
      }
      return dataok;
    }

    //读取做修改操作的数据包
    public string spRead(byte[] receive)
    {
      // Reads one frame and returns it as spaced hex text. It reads two header bytes, takes the
      // second as the count of bytes that follow, and reads exactly that many. The text is "02",
      // then the count in decimal, then each following byte as two hex digits. The first received
      // byte is not used, so the text always starts with 02. ReceivedBytesThreshold only affects
      // when DataReceived fires, not how Read behaves.
      sp1.ReceivedBytesThreshold = 20;
      // Each Read waits at most 3 s. A timeout throws a TimeoutException, which lands in the catch
      // below.
      sp1.ReadTimeout = 3000;
      string mdata = null;
      string data = null;

      byte[] rcvBuffer2 = new byte[2];
      try
      {
        // Read returns what has arrived, so it is called until both bytes are in.
        for (int got = 0; got < 2; got += sp1.Read(rcvBuffer2, got, 2 - got)) ;//读取数据的时候默认规定了时间3s
      }
      catch
      {
        // Cancel ends the whole process; OK carries on with the buffer as it stands, which
        // below means waiting for the reply again when no length came.
        if (MessageBox.Show("检查数据线连接以及串口配置", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.OK)
        {
          Environment.Exit(0);
        }
      }

      // The byte's value (0..255); 0x12 gives 18 data bytes after the two header bytes, 20 in
      // all.
      int lenb = rcvBuffer2[1];
      // A zero count comes from a timeout after which OK was pressed and no second byte arrived,
      // or from a frame declaring no data. Either way the method calls itself and waits for a new
      // header.
      if (lenb == 0) return spRead(receive);

      byte[] rcvBufferB = new byte[lenb];
      try
      {
        for (int got = 0; got < lenb; got += sp1.Read(rcvBufferB, got, lenb - got)) ;
      }
      catch
      {
        if (MessageBox.Show("检查数据线连接以及串口配置", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.OK)
        {
          Environment.Exit(0);
        }
      }
      for (int i = 0; i < lenb; i++)
      {
        data += rcvBufferB[i].ToString("X2");
      }
      // The count is written in decimal, so 0x12 becomes "18" and the pairs still line up. The
      // callers' Substring offsets rely on this field being two characters.
      mdata = "02" + rcvBuffer2[1].ToString() + data;
      return string.Join(" ", Regex.Matches(mdata, "..").Cast<Match>().ToList());
    }

    /// <summary>
    /// Extracts the four value bytes 7–10 from a reply and formats them as a float. With commas and
    /// spaces removed the text is plain hex, so index 14 starts byte 7 and 8 digits cover bytes
    /// 7–10. The bytes come most significant first, and reversing them suits BitConverter on a
    /// little-endian machine. For example 42 C8 00 00 gives 100.0, shown as "100.000".
    /// </summary>
    public string ReadOnline(string receive)
    {
      string temp = receive.Replace('，', ' ').Replace(',', ' ').Replace(" ", "").Trim().Substring(14, 8);
      byte[] b = new Byte[4];
      for (int i = 0; i < 4; i++)
      {
        b[i] = Convert.ToByte(temp.Substring(i * 2, 2), 16);
      }
      Array.Reverse(b);
      float f = BitConverter.ToSingle(b, 0);
      return f.ToString("f3");
    }

    private bool Compare_Online(string[] requests, string[] replies, int num)
    {
      // Runs one parameter read. It scans from compare until it finds a set slot, then switches to
      // slot num and resends result[num]. It stops when a reply passes the status check and
      // matches the request in the 4 characters from index 10: the low digit of the fourth byte
      // and the whole fifth byte. The accepted reply stays in sendback[num] for the caller and
      // compare ends at num + 1. After 100 sends it returns false, with the last reply in
      // sendback[num].
      string valueReplyIds = "123";
      bool exit1 = false;
      bool statusOK = false;
      bool parameterOK = false;
      int counter = 0;

      while (exit1 == false)
      {
        if (result[compare] != null)
        {
          compare = num;
          sp1.Write(spWrite(result[compare]), 0, 20);
          Thread.Sleep(100);
          sendback[compare] = spRead(this.rectemp);

          if (valueReplyIds.Contains(sendback[compare].Substring(9, 1)))
          {
            statusOK = true;
          }

          string a = sendback[compare].Substring(10, 4);
          string b = result[compare].Substring(10, 4);
          if (a.Equals(b))
          {
            parameterOK = true;
          }
          exit1 = (parameterOK & statusOK);
          counter++;
          if (!exit1) sp1.DiscardInBuffer();

          if (counter >= 100)
          {
            return exit1;
          }

          if (exit1)
          {
            compare++;
          }
        }
        else
        {
          compare++;
        }
      }
      return exit1;
    }

    //比较发送与接收的第三阶段，剩下的参数状态字部分
    private bool Compare_WriteOnline(string request, string reply)
    {
      // Resends request until a reply passes the status check and matches the request's 22
      // characters from index 10. For a write frame those are the parameter digits and the four
      // value bytes, so the drive must echo the value just written. It gives up after 100 sends.
      // reply is a local copy, so the caller's sendback slot is not updated.
      string valueReplyIds = "123";
      bool exit1 = false;
      bool statusOK = false;
      bool parameterOK = false;
      int counter = 0;

      while (exit1 == false)
      {
        if (request != null)
        {
          sp1.Write(spWrite(request), 0, 20);
          Thread.Sleep(100);
          reply = spRead(this.rectemp);

          if (valueReplyIds.Contains(reply.Substring(9, 1)))
          {
            statusOK = true;
          }

          string a = reply.Substring(10, 22);
          string b = request.Substring(10, 22);
          if (a.Equals(b))
          {
            parameterOK = true;
          }
          exit1 = (parameterOK & statusOK);
          counter++;
          if (!exit1) sp1.DiscardInBuffer();

          if (counter >= 100)
          {
            return exit1;
          }

          if (exit1)
          {
            compare1++;
          }
        }
        else
        {
          compare1++;
        }
      }
      return exit1;
    }

    private void Form1_Load(object sender, EventArgs e)
    {
    }

    private void button1_Click_1(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Writes the text box value to the selected parameter. The text, with r, p, R, P and spaces
    /// removed, is parsed as a float in the current culture and encoded as its four IEEE-754 bytes,
    /// most significant first; for example 50 becomes 42480000. Each case's write frame matches the
    /// parameter's read frame in the fourth to sixth bytes, except that the fourth byte's high
    /// digit is 3 instead of 1.
    /// </summary>
    private void changeButton_Click(object sender, EventArgs e)
    {
      if (ParametercomboBox2.Text == "")
      {
        MessageBox.Show("请选择一个参数");
        return;
      }

      if (!sp1.IsOpen)
      {
        MessageBox.Show("请先打开串口！", "Error");
        return;
      }
      compare1 = 20;
      string valueHex = null;
      string Parameter;
      try
      {
        //获取修改的参数
        float value = float.Parse(textBox1.Text.Replace("r", "").Replace("p", ""
        ).Replace("R", "").Replace("P", "").Replace(" ", ""));
        valueHex = "";
        // GetBytes returns the bytes in machine order, little-endian on Windows, so Reverse puts
        // the most significant byte first. PadLeft keeps a byte such as 0x08 as "08".
        byte[] bb = BitConverter.GetBytes(value);
        Array.Reverse(bb);

        foreach (byte b in bb)
        {
          valueHex += Convert.ToString(b, 16).PadLeft(2, '0').ToUpper();
        };
      }
      catch
      {
        MessageBox.Show("请检查数据格式");
        return;
      }
      //根据不同的参数做出不同的指令响应
      Parameter = ParametercomboBox2.Text;
      switch (Parameter)
      {
        case "P0640":
          // The frame is 7 fixed bytes, 4 value bytes and 8 fixed bytes, 19 in all. With 50 it
          // reads 02 12 02 32 80 00 00 42 48 00 00 04 00 00 ….
          string P0640_1 = "02120232800000" + valueHex + "0400000000000000";
          result[21] = string.Join(" ", Regex.Matches(P0640_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[21]), 0, 20);
          // Compare_WriteOnline resends the frame until the drive echoes it. On success compare is
          // reset to 0, so the read-back that follows starts its scan from slot 0.
          if (Compare_WriteOnline(result[21], sendback[21]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1001":
          string P1001_1 = "02120233E90000" + valueHex + "0400000000000000";
          result[22] = string.Join(" ", Regex.Matches(P1001_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[22]), 0, 20);
          if (Compare_WriteOnline(result[22], sendback[22]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1058":
          string P1058_1 = "02120234220000" + valueHex + "0400000000000000";
          result[23] = string.Join(" ", Regex.Matches(P1058_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[23]), 0, 20);
          if (Compare_WriteOnline(result[23], sendback[23]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1080":
          string P1080_1 = "02120234380000" + valueHex + "0400000000000000";
          result[24] = string.Join(" ", Regex.Matches(P1080_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[24]), 0, 20);
          if (Compare_WriteOnline(result[24], sendback[24]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1082":
          string P1082_1 = "021202343A0000" + valueHex + "0400000000000000";
          result[25] = string.Join(" ", Regex.Matches(P1082_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[25]), 0, 20);
          if (Compare_WriteOnline(result[25], sendback[25]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1120":
          string P1120_1 = "02120234600000" + valueHex + "0400000000000000";
          result[26] = string.Join(" ", Regex.Matches(P1120_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[26]), 0, 20);
          if (Compare_WriteOnline(result[26], sendback[26]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1121":
          string P1121_1 = "02120234610000" + valueHex + "0400000000000000";
          result[27] = string.Join(" ", Regex.Matches(P1121_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[27]), 0, 20);
          if (Compare_WriteOnline(result[27], sendback[27]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1310":
          string P1310_1 = "021202351E0000" + valueHex + "0400000000000000";
          result[28] = string.Join(" ", Regex.Matches(P1310_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[28]), 0, 20);
          if (Compare_WriteOnline(result[28], sendback[28]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1311":
          string P1311_1 = "021202351F0000" + valueHex + "0400000000000000";
          result[29] = string.Join(" ", Regex.Matches(P1311_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[29]), 0, 20);
          if (Compare_WriteOnline(result[29], sendback[29]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1312":
          string P1312_1 = "02120235200000" + valueHex + "0400000000000000";
          result[30] = string.Join(" ", Regex.Matches(P1312_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[30]), 0, 20);
          if (Compare_WriteOnline(result[30], sendback[30]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1470":
          string P1470_1 = "02120235BE0000" + valueHex + "0400000000000000";
          result[31] = string.Join(" ", Regex.Matches(P1470_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[31]), 0, 20);
          if (Compare_WriteOnline(result[31], sendback[31]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P1472":
          string P1472_1 = "02120235C00000" + valueHex + "0400000000000000";
          result[32] = string.Join(" ", Regex.Matches(P1472_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[32]), 0, 20);
          if (Compare_WriteOnline(result[32], sendback[32]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P2000":
          // As with the reads, the P2xxx write frames carry 80 in the sixth byte. The reply check
          // covers that byte along with the value.
          string P2000_1 = "02120230008000" + valueHex + "0400000000000000";
          result[33] = string.Join(" ", Regex.Matches(P2000_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[33]), 0, 20);
          if (Compare_WriteOnline(result[33], sendback[33]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P2201":
          string P2201_1 = "02120230C98000" + valueHex + "0400000000000000";
          result[34] = string.Join(" ", Regex.Matches(P2201_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[34]), 0, 20);
          if (Compare_WriteOnline(result[34], sendback[34]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P2280":
          string P2280_1 = "02120231188000" + valueHex + "0400000000000000";
          result[35] = string.Join(" ", Regex.Matches(P2280_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[35]), 0, 20);
          if (Compare_WriteOnline(result[35], sendback[35]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;

        case "P2285":
          string P2285_1 = "021202311D8000" + valueHex + "0400000000000000";
          result[36] = string.Join(" ", Regex.Matches(P2285_1, "..").Cast<Match>().ToList());
          sp1.Write(spWrite(result[36]), 0, 20);
          if (Compare_WriteOnline(result[36], sendback[36]))
          {
            compare = 0;
            MessageBox.Show("设置成功");
          }
          else
          {
            MessageBox.Show("写入失败");
          }
          break;
      }
    }

    //保存修改的参数
    private void button4_Click(object sender, EventArgs e)
    {
      // Sends the result[199] request, lets DataOK send it again and check for a non-zero reply,
      // and only then sends the save frame stored in result[37]. No reply to the save frame is
      // read; the success box appears after a fixed one-second wait.
      if (!sp1.IsOpen)
      {
        MessageBox.Show("请先打开串口！", "Error");
        return;
      }
      //确保接收数据
      string test3 = "021202100A0000000000000400000000000000";
      result[199] = string.Join(" ", Regex.Matches(test3, "..").Cast<Match>().ToList());
      sp1.Write(spWrite(result[199]), 0, 20);

      // 是否已收到全部数据
      if (DataOK(result, sendback))
      {
        string save = "02120223CB0000000100000400000000000000";
        result[37] = string.Join(" ", Regex.Matches(save, "..").Cast<Match>().ToList());
        sp1.Write(spWrite(result[37]), 0, 20);
        Thread.Sleep(1000);
        MessageBox.Show("参数保存成功");
      }
      else
      {
        return;
      }
    }

    private void groupBox1_Enter(object sender, EventArgs e)
    {
    }

    /// <summary>
    /// Disposes the designer's component container when disposing is true, then lets the Form base
    /// release the window.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Designer layout: a port group holding cmbPort and the open/close button, and a parameter
    /// group holding the sixteen parameter names, the value box, label1 for the value read,
    /// changeButton and button4 (save). Each list entry has a matching case in both switches. The
    /// read-back handler is not attached here; button2_Click_1 attaches it.
    /// </summary>
    private void InitializeComponent()
    {
      this.cmbPort = new System.Windows.Forms.ComboBox();
      this.button2 = new System.Windows.Forms.Button();
      this.textBox1 = new System.Windows.Forms.TextBox();
      this.label1 = new System.Windows.Forms.Label();
      this.button4 = new System.Windows.Forms.Button();
      this.changeButton = new System.Windows.Forms.Button();
      this.ParametercomboBox2 = new System.Windows.Forms.ComboBox();
      this.groupBox1 = new System.Windows.Forms.GroupBox();
      this.label2 = new System.Windows.Forms.Label();
      this.groupBox2 = new System.Windows.Forms.GroupBox();
      this.label5 = new System.Windows.Forms.Label();
      this.label4 = new System.Windows.Forms.Label();
      this.label3 = new System.Windows.Forms.Label();
      this.groupBox1.SuspendLayout();
      this.groupBox2.SuspendLayout();
      this.SuspendLayout();
      // 
      // cmbPort
      // 
      this.cmbPort.FormattingEnabled = true;
      this.cmbPort.Location = new System.Drawing.Point(106, 41);
      this.cmbPort.Margin = new System.Windows.Forms.Padding(2);
      this.cmbPort.Name = "cmbPort";
      this.cmbPort.Size = new System.Drawing.Size(99, 21);
      this.cmbPort.TabIndex = 0;
      this.cmbPort.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
      // 
      // button2
      // 
      this.button2.Location = new System.Drawing.Point(245, 41);
      this.button2.Margin = new System.Windows.Forms.Padding(2);
      this.button2.Name = "button2";
      this.button2.Size = new System.Drawing.Size(75, 38);
      this.button2.TabIndex = 2;
      this.button2.Text = "打开串口";
      this.button2.UseVisualStyleBackColor = true;
      this.button2.Click += new System.EventHandler(this.button2_Click_1);
      // 
      // textBox1
      // 
      this.textBox1.Location = new System.Drawing.Point(106, 107);
      this.textBox1.Name = "textBox1";
      this.textBox1.Size = new System.Drawing.Size(99, 20);
      this.textBox1.TabIndex = 13;
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
      this.label1.ForeColor = System.Drawing.Color.Black;
      this.label1.Location = new System.Drawing.Point(103, 75);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(40, 16);
      this.label1.TabIndex = 12;
      this.label1.Text = "0.00";
      // 
      // button4
      // 
      this.button4.Location = new System.Drawing.Point(344, 107);
      this.button4.Name = "button4";
      this.button4.Size = new System.Drawing.Size(75, 38);
      this.button4.TabIndex = 11;
      this.button4.Text = "保存参数";
      this.button4.UseVisualStyleBackColor = true;
      this.button4.Click += new System.EventHandler(this.button4_Click);
      // 
      // changeButton
      // 
      this.changeButton.Location = new System.Drawing.Point(245, 107);
      this.changeButton.Name = "changeButton";
      this.changeButton.Size = new System.Drawing.Size(75, 38);
      this.changeButton.TabIndex = 10;
      this.changeButton.Text = "修改";
      this.changeButton.UseVisualStyleBackColor = true;
      this.changeButton.Click += new System.EventHandler(this.changeButton_Click);
      // 
      // ParametercomboBox2
      // 
      this.ParametercomboBox2.FormattingEnabled = true;
      this.ParametercomboBox2.Items.AddRange(new object[] {
            "P1120",
            "P1121",
            "P1080",
            "P1082",
            "P0640",
            "P2000",
            "P1310",
            "P1311",
            "P1312",
            "P2280",
            "P2285",
            "P1058",
            "P1001",
            "P2201",
            "P1470",
            "P1472"});
      this.ParametercomboBox2.Location = new System.Drawing.Point(106, 29);
      this.ParametercomboBox2.Name = "ParametercomboBox2";
      this.ParametercomboBox2.Size = new System.Drawing.Size(99, 21);
      this.ParametercomboBox2.TabIndex = 8;
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.label2);
      this.groupBox1.Controls.Add(this.cmbPort);
      this.groupBox1.Controls.Add(this.button2);
      this.groupBox1.Location = new System.Drawing.Point(13, 13);
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.Size = new System.Drawing.Size(476, 130);
      this.groupBox1.TabIndex = 14;
      this.groupBox1.TabStop = false;
      this.groupBox1.Text = "串口设置";
      this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
      // 
      // label2
      // 
      this.label2.AutoSize = true;
      this.label2.Location = new System.Drawing.Point(23, 44);
      this.label2.Name = "label2";
      this.label2.Size = new System.Drawing.Size(55, 13);
      this.label2.TabIndex = 3;
      this.label2.Text = "串口号：";
      // 
      // groupBox2
      // 
      this.groupBox2.Controls.Add(this.label5);
      this.groupBox2.Controls.Add(this.label4);
      this.groupBox2.Controls.Add(this.label3);
      this.groupBox2.Controls.Add(this.ParametercomboBox2);
      this.groupBox2.Controls.Add(this.textBox1);
      this.groupBox2.Controls.Add(this.changeButton);
      this.groupBox2.Controls.Add(this.label1);
      this.groupBox2.Controls.Add(this.button4);
      this.groupBox2.Location = new System.Drawing.Point(13, 174);
      this.groupBox2.Name = "groupBox2";
      this.groupBox2.Size = new System.Drawing.Size(476, 172);
      this.groupBox2.TabIndex = 15;
      this.groupBox2.TabStop = false;
      this.groupBox2.Text = "参数设置";
      // 
      // label5
      // 
      this.label5.AutoSize = true;
      this.label5.Location = new System.Drawing.Point(23, 107);
      this.label5.Name = "label5";
      this.label5.Size = new System.Drawing.Size(79, 13);
      this.label5.TabIndex = 16;
      this.label5.Text = "修改参数值：";
      // 
      // label4
      // 
      this.label4.AutoSize = true;
      this.label4.Location = new System.Drawing.Point(23, 75);
      this.label4.Name = "label4";
      this.label4.Size = new System.Drawing.Size(79, 13);
      this.label4.TabIndex = 15;
      this.label4.Text = "读取参数值：";
      // 
      // label3
      // 
      this.label3.AutoSize = true;
      this.label3.Location = new System.Drawing.Point(23, 36);
      this.label3.Name = "label3";
      this.label3.Size = new System.Drawing.Size(55, 13);
      this.label3.TabIndex = 14;
      this.label3.Text = "参数号：";
      // 
      // WriteOnline
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(572, 392);
      this.Controls.Add(this.groupBox2);
      this.Controls.Add(this.groupBox1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
      this.Margin = new System.Windows.Forms.Padding(2);
      this.Name = "WriteOnline";
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "G120XA_在线读写参数";
      this.Load += new System.EventHandler(this.Form1_Load);
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.groupBox2.ResumeLayout(false);
      this.groupBox2.PerformLayout();
      this.ResumeLayout(false);

    }
  }
}
