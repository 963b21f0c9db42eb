/*
 * Runs a fixed commissioning sequence over a serial link. OneButtonTuning reads motor and macro
 * values from the second column of an Excel sheet, builds each step as a 19-pair hex frame, and
 * spWrite turns that into 20 bytes ending in an XOR check byte. Every frame is stored in a slot of
 * the result array. Compare confirms it by resending the frame at a shared cursor, reading the
 * reply through spRead and matching it against the request before the next step may go out.
 * NoFault, Deviceready and Optimize poll fixed request frames and read single hex digits from the
 * reply to decide whether to stop, wait, or take the success or failure ending. A failed step
 * closes the port, shows a message and ends the run, so the slot numbers and the cursor must stay
 * in step with the order of sends.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace G120XA_Onebuttontuning
{
    /// <summary>
    /// Holds one serial port plus the slot arrays and cursor that every method shares. A run uses
    /// this state from start to end, and OneButtonTuning resets the cursor and clears the slots
    /// when it starts.
    /// </summary>
    public class Onebuttontuing
    {
        private bool isOpened = false;
        private string[] parameternamenumber = new string[100];
        private string[] parameternamebit = new string[100];
        /// <summary>
        /// parametervalue[i] holds the value of row i as a four-byte float in eight upper-case hex
        /// digits, most significant byte first. For example, 400 becomes 43C80000. These strings
        /// are spliced into frames as four data pairs.
        /// </summary>
        private string[] parametervalue = new string[100];
        /// <summary>
        /// parametervalueint[i] keeps the cell text of row i exactly as read, before any letters
        /// are stripped. The integer fields, such as row 0, the row-7 control value and the row-8
        /// macro number, are converted from this text later.
        /// </summary>
        private string[] parametervalueint = new string[100];
        private string[] parametervaluenumber = new string[100];
        private string[] parametervaluebit = new string[100];
        /// <summary>
        /// Only index 7 is filled: the row-7 integer as at least two upper-case hex digits. For
        /// example, 20 becomes 14.
        /// </summary>
        private string[] parametervalueint16 = new string[100];
        /// <summary>
        /// Slot i holds the spaced hex text of one frame, such as "02 12 02 ...". Compare resends
        /// and checks whichever non-null slot its cursor reaches, so a step must fill its slot just
        /// before its Compare call. Slot 199 holds the link test frame.
        /// </summary>
        private string[] result = new string[200];
        /// <summary>
        /// sendback[i] receives the reply read for result[i], in the same spaced pair form. Compare
        /// checks it against the request at the same index.
        /// </summary>
        private string[] sendback = new string[200];
        /// <summary>
        /// Cursor into result. Compare starts here, steps over null slots, and moves one past a
        /// slot only after that slot's reply matches, so it points at the next frame to be
        /// confirmed.
        /// </summary>
        private int compare = 0;
        private byte[] rectemp = new byte[20];
        /// <summary>
        /// Workbook read at the start of every run and read again by Optimize.
        /// </summary>
        string path = "C:\\Siemens Drive\\G120XA_Device_List.xlsm";
        SerialPort sp1 = new SerialPort();

        /// <summary>
        /// Runs the whole sequence on the named port. The order is: configure and open the port,
        /// read the sheet, test the link, check for a fault, and write the motor data. It then
        /// optionally runs the identification tests, writes the macro data chosen by row 8, asks
        /// Optimize, and takes the success or failure ending. Every step blocks the calling thread,
        /// including fixed sleeps of up to 20 s.
        /// </summary>
        public void OneButtonTuning(string Portname)
        {
            // SerialPort rejects a PortName change while the port is open, so the port is closed
            // before the name and settings are set.
            sp1.Close();
            sp1.PortName = Portname;
            // The link runs at 9600 baud with 8 data bits, even parity and one stop bit. A device
            // set differently will not answer, and the link test or a later read then times out.
            sp1.BaudRate = 9600;
            sp1.Parity = Parity.Even;
            sp1.StopBits = StopBits.One;
            sp1.DataBits = 8;
            sp1.DtrEnable = true;//打开串口
            sp1.RtsEnable = true;
            // Each Write and each Read waits up to 3 s. spRead sets the same read timeout again
            // before every read.
            sp1.WriteTimeout = 3000;
            sp1.ReadTimeout = 3000;
            // Resets Compare's cursor and empties every slot, so each run confirms only its own
            // frames, starting from slot 0.
            compare = 0;
            Array.Clear(result, 0, result.Length);
            // A failed open only shows a message. The run still reads the sheet and then stops at
            // the IsOpen check further down.
            try
            {
                sp1.Close();
                sp1.Open();
                isOpened = true;
            }
            catch
            {
                MessageBox.Show("串口打开失败！");
            }
            sp1.ReceivedBytesThreshold = 12;
            // Values are taken from column 1, the sheet's second column. Under the Excel OLE DB
            // provider's default header handling, table row 0 is the sheet's second line.
            DataTable dt = ReadSheet1ofExcel(path);
            // The list could not be read; ReadSheet1ofExcel has shown why.
            if (dt == null)
            {
                sp1.Close();
                return;
            }
            // Row 8 holds the macro number. The same cell is read again into k further down, so
            // the row count chosen here always covers the rows that k's branch sends.
            int preset = Convert.ToInt32(dt.Rows[8][1].ToString());
            // The number of rows to read depends on the macro: 14 for macros below 200 and for
            // 204, 17 for 200 and 201, 16 for 202, 203 and 205, and 18 for any other value. For
            // example, macro 202 reads rows 0 to 15, which covers the row-14 and row-15 values its
            // branch sends.
            int count = 18;
            if (preset < 200 || preset == 204)
            {
                count = 14;
            }
            if (preset == 200 || preset == 201)
            {
                count = 17;
            }
            if (preset == 202 || preset == 203 || preset == 205)
            {
                count = 16;
            }
            // Only indexes below count are set.
            float[] numbers = new float[500];
            for (int i = 0; i < count; i++)
            {
                string cellText = dt.Rows[i][1].ToString();
                // Strips r, p, R, P and spaces, so a cell such as "p 400" parses as 400.
                // float.Parse follows the current culture's number format. Any other non-numeric
                // text makes it throw, and no handler in this method catches the exception.
                string numberText = cellText.Replace("r", "").Replace("p", "").Replace("R", "").Replace("P", "").Replace(" ", "");
                numbers[i] = float.Parse(numberText);
                string strhex = "";
                // GetBytes returns the bytes in machine order, least significant first on
                // little-endian hardware, and reversing puts the most significant byte first.
                // Example: 400f comes back as 00 00 C8 43, is reversed to 43 C8 00 00, and becomes
                // the text 43C80000.
                byte[] data = BitConverter.GetBytes(numbers[i]); Array.Reverse(data);
                foreach (byte b in data)
                {
                    // Convert.ToString with base 16 gives a single lower-case digit for bytes
                    // below 16. PadLeft and ToUpper make every byte exactly two upper-case digits,
                    // for example 0x0A becomes "0A".
                    strhex += Convert.ToString(b, 16).PadLeft(2, '0').ToUpper();
                }
                parametervalue[i] = strhex;
                // The raw text, not the stripped text, is kept for the later Convert.ToInt32
                // calls, so the integer rows must hold plain digits.
                parametervalueint[i] = cellText;
                // This is recomputed on every pass. Until row 7 has been read in this run, the
                // slot holds null on a first run (Convert.ToInt32 gives 0, so "00") or the
                // previous run's text. From i = 7 on it reflects row 7, for example "20" gives 14.
                // Every count is at least 14, so row 7 is always reached.
                int param = Convert.ToInt32(parametervalueint[7]);
                parametervalueint16[7] = param.ToString("X2");
            }


            // This check is also reached after a failed open, which left the port closed.
            if (!sp1.IsOpen)
            {
                MessageBox.Show("请先打开串口！", "Error");
                return;
            }
            // The link test frame goes in slot 199, above every other slot the run uses. Compare
            // scans upward from slot 0, so it reaches the step frames first.
            string a_coe = "021202100A0000000000000400000000000000";
            // Regex ".." takes whole pairs from left to right, and Join puts one space between
            // them. This 38-character text becomes 19 pairs, "02 12 02 10 0A ...", which is the
            // form spWrite and Compare expect. A trailing odd character has no pair and is
            // dropped.
            result[199] = string.Join(" ", Regex.Matches(a_coe, "..").Cast<Match>().ToList());
            // spWrite returns 20 bytes: 19 from the pairs and a final XOR check byte.
            sp1.Write(spWrite(result[199]), 0, 20);
            // DataOK writes this frame a second time, waits 1 s, and reads one reply. A timeout
            // there is handled by spRead's own dialog.
            bool OK = DataOK(result, sendback);
            if (!OK)
            {
                sp1.Close();
                MessageBox.Show("请检查数据线缆以及串口设置");
                return;
            }
            //先判断是否有故障
            bool isnofault = NoFault();
            // NoFault returns true when the drive reports a fault digit. The body ends the run on
            // its first pass, so the loop never repeats.
            while (isnofault)
            {
                isnofault = NoFault();
                sp1.Close();
                MessageBox.Show("请复位故障");
                return;
            }

            //P10
            string qingqiu = "021202200A0000000100000400000000000000";
            // Slot 0 is the first slot Compare checks after the cursor reset at the top. The motor
            // steps then use slots 1 to 10 in order.
            result[0] = string.Join(" ", Regex.Matches(qingqiu, "..").Cast<Match>().ToList());
            // Each step writes its frame here, and Compare writes it again before reading. The
            // drive therefore receives every confirmed frame at least twice.
            sp1.Write(spWrite(result[0]), 0, 20);
            // Compare reads one reply per send and returns false only after 100 sends without a
            // match; the run then stops here.
            bool p10OK = Compare(result, sendback);
            if (!p10OK)
            {
                sp1.Close();
                MessageBox.Show("参数P10写入失败");
                return;
            }
            //22CH
            string rate = Convert.ToString(Convert.ToInt32(parametervalueint[0], 10), 16).PadLeft(4, '0');
            // The frame is 14 + 4 + 21 = 39 characters. The pairing keeps 19 pairs and drops the
            // final 0.
            string a_rated_current = "021202212C0000" + rate + "000004000000000000000";
            result[1] = string.Join(" ", Regex.Matches(a_rated_current, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[1]), 0, 20);
            bool current = Compare(result, sendback);
            if (!current)
            {
                sp1.Close();
                MessageBox.Show("参数P300写入失败");
                return;
            }
            // Rows 1 to 6 are sent as four-byte floats in the same layout: a seven-pair header,
            // the eight float digits and a tail. That makes 14 + 8 + 17 = 39 characters, again 19
            // pairs with one dropped digit.
            string a_rated_vol = "02120231300000" + parametervalue[1] + "04000000000000000";
            result[2] = string.Join(" ", Regex.Matches(a_rated_vol, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[2]), 0, 20);
            bool vol = Compare(result, sendback);
            if (!vol)
            {
                sp1.Close();
                MessageBox.Show("参数P304写入失败");
                return;
            }
            // The next step sends row 2 in slot 3, with only the header pair before the value
            // differing from the previous frame.
            string a_rated_fre = "02120231310000" + parametervalue[2] + "04000000000000000";
            result[3] = string.Join(" ", Regex.Matches(a_rated_fre, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[3]), 0, 20);
            bool fre = Compare(result, sendback);
            if (!fre)
            {
                sp1.Close();
                MessageBox.Show("参数P305写入失败");
                return;
            }
            string a_rated_power = "02120231330000" + parametervalue[3] + "04000000000000000";
            result[4] = string.Join(" ", Regex.Matches(a_rated_power, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[4]), 0, 20);
            bool power = Compare(result, sendback);
            if (!power)
            {
                sp1.Close();
                MessageBox.Show("参数P307写入失败");
                return;
            }
            string a_rated_speed = "02120231340000" + parametervalue[4] + "04000000000000000";
            result[5] = string.Join(" ", Regex.Matches(a_rated_speed, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[5]), 0, 20);
            bool speed = Compare(result, sendback);
            if (!speed)
            {
                sp1.Close();
                MessageBox.Show("参数P308写入失败");
                return;
            }
            // Row 5 goes in slot 6 and row 6 in slot 7. All of these frames are confirmed strictly
            // in slot order.
            string a_rated_cos = "02120231360000" + parametervalue[5] + "04000000000000000";
            result[6] = string.Join(" ", Regex.Matches(a_rated_cos, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[6]), 0, 20);
            bool cos = Compare(result, sendback);
            if (!cos)
            {
                sp1.Close();
                MessageBox.Show("参数P310写入失败");
                return;
            }
            string a_rated_n = "02120231370000" + parametervalue[6] + "04000000000000000";
            result[7] = string.Join(" ", Regex.Matches(a_rated_n, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[7]), 0, 20);
            bool n = Compare(result, sendback);
            if (!n)
            {
                sp1.Close();
                MessageBox.Show("参数P311写入失败");
                return;
            }
            // This fixed frame carries no sheet value. Its 39 characters give 19 pairs.
            string a_iiden = "021202206000000000000004000000000000000";
            result[8] = string.Join(" ", Regex.Matches(a_iiden, "..").Cast<Match>().ToList());
            // The one-second pause comes before this frame's first write, and Compare's resend
            // follows directly after it.
            Thread.Sleep(1000);
            sp1.Write(spWrite(result[8]), 0, 20);
            bool iiden = Compare(result, sendback);
            if (!iiden)
            {
                sp1.Close();
                MessageBox.Show("参数P96写入失败");
                return;
            }
            // Sixteen header characters make pairs 0 to 7, so the row-7 digits from
            // parametervalueint16 form pair 8. For example, "14" becomes pair 8. A row-7 value
            // above 255 gives more digits and moves the rest of the frame.
            string a_ctrmode = "0212022514000000" + parametervalueint16[7] + "000004000000000000000";
            result[9] = string.Join(" ", Regex.Matches(a_ctrmode, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[9]), 0, 20);
            bool mode = Compare(result, sendback);
            if (!mode)
            {
                sp1.Close();
                MessageBox.Show("参数P1300写入失败");
                return;
            }
            //P10=0
            string quit = "021202200A0000000000000400000000000000";
            // This has the same text as the link test frame in slot 199. Placing it in slot 10
            // lets Compare confirm it in sequence.
            result[10] = string.Join(" ", Regex.Matches(quit, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[10]), 0, 20);
            bool p10quit = Compare(result, sendback);
            if (!p10quit)
            {
                sp1.Close();
                MessageBox.Show("参数P10写入失败");
                return;
            }

            // OK runs the identification tests. Cancel leads to a second question, and only
            // cancelling that one as well skips the macro section.
            if (MessageBox.Show("电机参数设置完成，是否要进行优化，注意优化中电机会旋转，请确保电机可以运行", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                // These two frames use slots 101 and 102. After slot 10 the cursor is at 11, and
                // Compare steps over the null slots 11 to 100 to reach 101.
                string ready = "02120230638000000000000400000000000000";
                result[101] = string.Join(" ", Regex.Matches(ready, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[101]), 0, 20);
                bool ready_ok = Compare(result, sendback);
                if (!ready_ok)
                {
                    sp1.Close();
                    MessageBox.Show("参数r2099initializeOK写入失败");
                    return;
                }
                // Slot 102 is confirmed next; the cursor then stands at 103.
                string initialize = "02120220628000000000000400000000000000";
                result[102] = string.Join(" ", Regex.Matches(initialize, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[102]), 0, 20);
                bool initial = Compare(result, sendback);
                if (!initial)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2098initialize写入失败");
                    return;
                }
                // Compare confirms slots in rising order and is now past 102; the frames below
                // continue at slot 11.
                compare = 11;
                // Slots 11 to 14 are confirmed in order after the reset.
                string t1_on = "02120233480000082EFC000400000000000000";
                result[11] = string.Join(" ", Regex.Matches(t1_on, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[11]), 0, 20);
                bool T1_on = Compare(result, sendback);
                if (!T1_on)
                {
                    sp1.Close();
                    MessageBox.Show("参数P840写入失败");
                    return;
                }
                // Slot 12 is a fixed frame with no sheet value.
                string restart = "02120227760000000100000400000000000000";
                result[12] = string.Join(" ", Regex.Matches(restart, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[12]), 0, 20);
                bool Re = Compare(result, sendback);
                if (!Re)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1910写入失败");
                    return;
                }
                //test
                string test = "0212023063800002D2FC000400000000000000";
                result[13] = string.Join(" ", Regex.Matches(test, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[13]), 0, 20);
                bool tes = Compare(result, sendback);
                if (!tes)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2099写入失败");
                    return;
                }
                // Asks the drive again: a fault may have come up since the test started.
                isnofault = NoFault();
                while (isnofault)
                {
                    isnofault = NoFault();
                    sp1.Close();
                    MessageBox.Show("请复位故障");
                    return;
                }
                // This frame differs from the one in slot 102 only in pair 8, which is 01 here
                // instead of 00.
                string initialize1 = "02120220628000000100000400000000000000";
                result[14] = string.Join(" ", Regex.Matches(initialize1, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[14]), 0, 20);
                bool initial1 = Compare(result, sendback);
                if (!initial1)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2098写入失败");
                    return;
                }
                Thread.Sleep(1000);
                //等待设备就绪判断
                bool deviceready=false;
                // Polls until Deviceready returns false, that is, until the status digit is none
                // of F, 6, E, 7 or 3, or Deviceready gives up after 100 unanswered requests.
                for (deviceready = Deviceready();deviceready;deviceready = Deviceready()) ;
                // After the status stops matching, there is a fixed 20 s pause before the next two
                // frames.
                Thread.Sleep(20000);
                //第二次测试
                string ready1 = "02120230638000000000000400000000000000";
                // Slots 15 and 16 repeat the text of slots 101 and 102 and are confirmed at their
                // own positions.
                result[15] = string.Join(" ", Regex.Matches(ready1, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[15]), 0, 20);
                bool ready_ok1 = Compare(result, sendback);
                if (!ready_ok1)
                {
                    sp1.Close();
                    MessageBox.Show("参数r2099stop1OK写入失败");
                    return;
                }
                string initialize2 = "02120220628000000000000400000000000000";
                result[16] = string.Join(" ", Regex.Matches(initialize2, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[16]), 0, 20);
                bool initial2 =Compare(result, sendback);
                if (!initial2)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2098stop1写入失败");
                    return;
                }
                //VC测试辨识第三次
                if (parametervalueint[7] == "20")
                {
                    string test1 = "0212023063800002D2FC000400000000000000";
                    result[17] = string.Join(" ", Regex.Matches(test1, "..").Cast<Match>().ToList());
                    sp1.Write(spWrite(result[17]), 0, 20);
                    bool tes1 = Compare(result, sendback);
                    if (!tes1)
                    {
                        sp1.Close();
                        MessageBox.Show("参数P2099test写入失败");
                        return;
                    }
                    // Slot 18 is confirmed before the fault check. A reported fault ends the run
                    // before slot 19 is written.
                    string preq = "02120227A80000000100000400000000000000";
                    result[18] = string.Join(" ", Regex.Matches(preq, "..").Cast<Match>().ToList());
                    sp1.Write(spWrite(result[18]), 0, 20);
                    bool pre = Compare(result, sendback);
                    if (!pre)
                    {
                        sp1.Close();
                        MessageBox.Show("参数P1960写入失败");
                        return;
                    }
                    isnofault = NoFault();
                    while (isnofault)
                    {
                        isnofault = NoFault();
                        sp1.Close();
                        MessageBox.Show("请复位故障");
                        return;
                    }
                    string initialize3 = "02120220628000000100000400000000000000";
                    result[19] = string.Join(" ", Regex.Matches(initialize3, "..").Cast<Match>().ToList());
                    sp1.Write(spWrite(result[19]), 0, 20);
                    bool initial3 = Compare(result, sendback);
                    if (!initial3)
                    {
                        sp1.Close();
                        MessageBox.Show("参数P20982stop写入失败");
                        return;
                    }
                    // A fixed 5 s pause comes before polling with Deviceready again.
                    Thread.Sleep(5000);
                    //第二次就绪判断
                    deviceready = false;
                    // This is the same polling as after slot 14: it ends when the status digit
                    // leaves the ready set or after 100 unanswered requests.
                    for (deviceready = Deviceready() ; deviceready; deviceready = Deviceready()) ;
                    // A fixed 10 s pause follows the second wait.
                    Thread.Sleep(10000);
                    // Slots 20 and 21 close the second test. Afterwards the cursor stands at 22.
                    string ready2 = "02120230638000000000000400000000000000";
                    result[20] = string.Join(" ", Regex.Matches(ready2, "..").Cast<Match>().ToList());
                    sp1.Write(spWrite(result[20]), 0, 20);
                    bool ready_ok2 = Compare(result, sendback);
                    if (!ready_ok2)
                    {
                        sp1.Close();
                        MessageBox.Show("参数r2099stop2OK写入失败");
                        return;
                    }
                    string initialize4 = "02120220628000000000000400000000000000";
                    result[21] = string.Join(" ", Regex.Matches(initialize4, "..").Cast<Match>().ToList());
                    sp1.Write(spWrite(result[21]), 0, 20);
                        initial2 = Compare(result, sendback);
                    if (!initial2)
                    {
                        sp1.Close();
                        MessageBox.Show("参数P2098stop2写入失败");
                        return;
                    }
                }
            }
            else if (MessageBox.Show("电机自动识别已取消，电机参数设置完成，是否设置宏参数", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
            {
                // Reached only when both questions are cancelled. This single frame is written
                // without a Compare check. After 2 s every slot is cleared and the port is closed.
                string commissing = "02120223CB0000000100000400000000000000";
                result[48] = string.Join(" ", Regex.Matches(commissing, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[48]), 0, 20);
                Thread.Sleep(2000);
                for (int i = 0; i <= 199; i++)
                {
                    result[i] = null;
                }
                sp1.Close();
                MessageBox.Show("宏参数设置未成功，电机参数设置完成");
                return;
            }
            //宏
            int k = Convert.ToInt32(parametervalueint[8], 10);
            // Slots 22 to 29. After the motor steps the cursor stands at 11, 17 or 22, and Compare
            // skips the empty slots in between.
            if (k < 200)
            {
                string a_MA_200_commissing1 = "021202200A0000000100000400000000000000";
                result[22] = string.Join(" ", Regex.Matches(a_MA_200_commissing1, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[22]), 0, 20);
                bool commissing1 = Compare(result, sendback);
                if (!commissing1)
                {
                    sp1.Close();
                    MessageBox.Show("参P10commissing2OK写入失败");
                    return;
                }
                // k is written as four upper-case hex digits after nine header pairs. For example,
                // 17 gives 0011, and the frame is 18 + 4 + 17 = 39 characters.
                string d15 = Convert.ToString(k, 16).PadLeft(4, '0');
                string a_MA_200_download = "021202300F00000000" + d15.ToUpper() + "04000000000000000";
                result[23] = string.Join(" ", Regex.Matches(a_MA_200_download, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[23]), 0, 20);
                // The 5 s pause falls between the first write and Compare's resend and read.
                Thread.Sleep(5000);
                bool download = Compare(result, sendback);
                if (!download)
                {
                    sp1.Close();
                    MessageBox.Show("参数P15OK写入失败");
                    return;
                }
                //第二次复位
                string commissing = "021202200A0000000000000400000000000000";
                // This has the same text as slot 10 and is confirmed at slot 24.
                result[24] = string.Join(" ", Regex.Matches(commissing, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[24]), 0, 20);
                bool commissing12 = Compare(result, sendback);
                if (!commissing12)
                {
                    sp1.Close();
                    MessageBox.Show("参P10_199OK写入失败");
                    return;
                }
                // Rows 9 to 13 go into the same five frames in every macro branch, each as four
                // float pairs at a different slot.
                string p1080 = "02120234380000" + parametervalue[9] + "04000000000000000";
                result[25] = string.Join(" ", Regex.Matches(p1080, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[25]), 0, 20);
                bool P1080 = Compare(result, sendback);
                if (!P1080)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1080写入失败");
                    return;
                }
                string p1082 = "021202343A0000" + parametervalue[10] + "04000000000000000";
                result[26] = string.Join(" ", Regex.Matches(p1082, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[26]), 0, 20);
                bool P1082 = Compare(result, sendback);
                if (!P1082)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1082写入失败");
                    return;
                }
                string p1120 = "02120234600000" + parametervalue[11] + "04000000000000000";
                result[27] = string.Join(" ", Regex.Matches(p1120, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[27]), 0, 20);
                bool P1120 = Compare(result, sendback);
                if (!P1120)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1120写入失败");
                    return;
                }
                string p1121 = "02120234610000" + parametervalue[12] + "04000000000000000";
                result[28] = string.Join(" ", Regex.Matches(p1121, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[28]), 0, 20);
                bool P1121 = Compare(result, sendback);
                if (!P1121)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1121写入失败");
                    return;
                }
                // This layout has 14 + 8 + 16 = 38 characters, so nothing is dropped and it still
                // gives 19 pairs.
                string p640 = "02120232800000" + parametervalue[13] + "0400000000000000";
                result[29] = string.Join(" ", Regex.Matches(p640, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[29]), 0, 20);
                bool P640 = Compare(result, sendback);
                if (!P640)
                {
                    sp1.Close();
                    MessageBox.Show("参数P640写入失败");
                    return;
                }
            }
            //200
            if (k == 200 || k == 201)
            {
                string commissing = "021202200A0000000100000400000000000000";
                result[31] = string.Join(" ", Regex.Matches(commissing, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[31]), 0, 20);
                bool commissing2OK = Compare(result, sendback);
                if (!commissing2OK)
                {
                    sp1.Close();
                    MessageBox.Show("参P10_200OK写入失败");
                    return;
                }
                // The 1 s pause comes before this frame is written, just as for slot 8.
                string initialize1 = "021202206000000001000004000000000000000";
                result[32] = string.Join(" ", Regex.Matches(initialize1, "..").Cast<Match>().ToList());
                Thread.Sleep(1000);
                sp1.Write(spWrite(result[32]), 0, 20);
                bool initial1OK = Compare(result, sendback);
                if (!initial1OK)
                {
                    sp1.Close();
                    MessageBox.Show("参数P96_200写入失败");
                    return;
                }
                if (k == 200)
                {
                    // The two download frames differ only in pair 9. Each is followed by a 3 s
                    // pause before Compare resends and reads it.
                    string download = "021202300F00000000002904000000000000000";
                    result[33] = string.Join(" ", Regex.Matches(download, "..").Cast<Match>().ToList());
                    sp1.Write(spWrite(result[33]), 0, 20);
                    Thread.Sleep(3000);
                    bool downloadOK = Compare(result, sendback);
                    if (!downloadOK)
                    {
                        sp1.Close();
                        MessageBox.Show("参数P15_200OK写入失败");
                        return;
                    }

                }
                if (k == 201)
                {
                    string download = "021202300F00000000002E04000000000000000";
                    result[34] = string.Join(" ", Regex.Matches(download, "..").Cast<Match>().ToList());
                    sp1.Write(spWrite(result[34]), 0, 20);
                    Thread.Sleep(3000);
                    bool downloadOK = Compare(result, sendback);
                    if (!downloadOK)
                    {
                        sp1.Close();
                        MessageBox.Show("参数P15_200OK写入失败");
                        return;
                    }
                }
                //准备运行数据读取
                string commissing1OK = "021202200A0000000100000400000000000000";
                // This repeats the slot-31 frame; it is confirmed at slot 35.
                result[35] = string.Join(" ", Regex.Matches(commissing1OK, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[35]), 0, 20);
                commissing2OK = Compare(result, sendback);
                if (!commissing2OK)
                {
                    sp1.Close();
                    MessageBox.Show("参P10_200readyOK写入失败");
                    return;
                }
                string p1080 = "02120234380000" + parametervalue[9] + "04000000000000000";
                result[36] = string.Join(" ", Regex.Matches(p1080, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[36]), 0, 20);
                bool R_P1080 = Compare(result, sendback);
                if (!R_P1080)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1080_200写入失败");
                    return;
                }
                // Slots 37 and 38 are fixed frames with no sheet values.
                string p730 = "02120232DA00000034FC000400000000000000";
                result[37] = string.Join(" ", Regex.Matches(p730, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[37]), 0, 20);
                bool R_P730 = Compare(result, sendback);
                if (!R_P730)
                {
                    sp1.Close();
                    MessageBox.Show("参数P730_200写入失败");
                    return;
                }
                string p732 = "02120232DC00000034FC030400000000000000";
                result[38] = string.Join(" ", Regex.Matches(p732, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[38]), 0, 20);
                bool R_P732 = Compare(result, sendback);
                if (!R_P732)
                {
                    sp1.Close();
                    MessageBox.Show("参数P732_200写入失败");
                    return;
                }
                string p1210 = "02120224BA0000000600000400000000000000";
                result[39] = string.Join(" ", Regex.Matches(p1210, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[39]), 0, 20);
                bool R_P1210 = Compare(result, sendback);
                if (!R_P1210)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1210_200写入失败");
                    return;
                }
                // The raw row-14 text is inserted as hex digits after 17 characters. A
                // one-character cell such as "3" therefore forms pair 8 as 03, while longer text
                // moves the rest of the frame.
                string p1211 = "02120224BB0000000" + parametervalueint[14] + "00000400000000000000";
                result[40] = string.Join(" ", Regex.Matches(p1211, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[40]), 0, 20);
                bool R_P1211 = Compare(result, sendback);
                if (!R_P1211)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1211_200写入失败");
                    return;
                }
                // Rows 15 and 16 go in as four float pairs each, giving 38 characters and 19
                // pairs.
                string p1212 = "02120234BC0000" + parametervalue[15] + "0400000000000000";
                result[41] = string.Join(" ", Regex.Matches(p1212, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[41]), 0, 20);
                bool R_P1212 = Compare(result, sendback);
                if (!R_P1212)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1212_200写入失败");
                    return;
                }
                string p1213 = "02120234BD0000" + parametervalue[16] + "0400000000000000";
                result[42] = string.Join(" ", Regex.Matches(p1213, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[42]), 0, 20);
                bool R_P1213 = Compare(result, sendback);
                if (!R_P1213)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1213_200写入失败");
                    return;
                }
                string p1200 = "02120224B00000000400000400000000000000";
                result[43] = string.Join(" ", Regex.Matches(p1200, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[43]), 0, 20);
                bool R_P1200 = Compare(result, sendback);
                if (!R_P1200)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1200_200写入失败");
                    return;
                }
                string p1082 = "021202343A0000" + parametervalue[10] + "04000000000000000";
                result[44] = string.Join(" ", Regex.Matches(p1082, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[44]), 0, 20);
                bool R_P1082 = Compare(result, sendback);
                if (!R_P1082)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1082_200写入失败");
                    return;
                }
                string p1120 = "02120234600000" + parametervalue[11] + "04000000000000000";
                result[45] = string.Join(" ", Regex.Matches(p1120, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[45]), 0, 20);
                bool R_P1120 = Compare(result, sendback);
                if (!R_P1120)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1120_200 写入失败");
                    return;
                }
                string p1121 = "02120234610000" + parametervalue[12] + "04000000000000000";
                result[46] = string.Join(" ", Regex.Matches(p1121, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[46]), 0, 20);
                bool R_P1121 = Compare(result, sendback);
                if (!R_P1121)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1121_200写入失败");
                    return;
                }
                string p640 = "02120232800000" + parametervalue[13] + "0400000000000000";
                result[47] = string.Join(" ", Regex.Matches(p640, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[47]), 0, 20);
                bool R_P640 = Compare(result, sendback);
                if (!R_P640)
                {
                    sp1.Close();
                    MessageBox.Show("参数P640写入失败");
                    return;
                }
            }
            //MA_202\203
            if (k == 202 || k == 203)
            {
                string commissing = "021202200A0000000100000400000000000000";
                result[49] = string.Join(" ", Regex.Matches(commissing, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[49]), 0, 20);
                bool commissing_202 = Compare(result, sendback);
                if (!commissing_202)
                {
                    sp1.Close();
                    MessageBox.Show("参P10_202OK写入失败");
                    return;
                }
                if (k == 202)
                {
                    string download202 = "021202300F00000000003304000000000000000";
                    result[50] = string.Join(" ", Regex.Matches(download202, "..").Cast<Match>().ToList());
                    sp1.Write(spWrite(result[50]), 0, 20);
                    Thread.Sleep(3000);
                    bool downloadOK_202 = Compare(result, sendback);
                    if (!downloadOK_202)
                    {
                        sp1.Close();
                        MessageBox.Show("参数P15_202OK写入失败");
                        return;
                    }
                }
                if (k == 203)
                {
                    string download203 = "021202300F00000000003604000000000000000";
                    result[51] = string.Join(" ", Regex.Matches(download203, "..").Cast<Match>().ToList());
                    sp1.Write(spWrite(result[51]), 0, 20);
                    Thread.Sleep(3000);
                    bool downloadOK_203 = Compare(result, sendback);
                    if (!downloadOK_203)
                    {
                        sp1.Close();
                        MessageBox.Show("参数P15_203OK写入失败");
                        return;
                    }
                }
                //准备
                string commissing_12 = "021202200A0000000000000400000000000000";
                result[52] = string.Join(" ", Regex.Matches(commissing_12, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[52]), 0, 20);
                commissing_202 = Compare(result, sendback);
                if (!commissing_202)
                {
                    sp1.Close();
                    MessageBox.Show("参P数10_202readyOK写入失败");
                    return;
                }

                // Slots 53 to 61 are fixed frames sent in order, each confirmed before the next is
                // written.
                string p840 = "02120233480000082AFC000400000000000000";
                result[53] = string.Join(" ", Regex.Matches(p840, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[53]), 0, 20);
                bool P840_202 = Compare(result, sendback);
                if (!P840_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P840_202OK写入失败");
                    return;
                }
                string p844 = "021202334C0000082AFC010400000000000000";
                result[54] = string.Join(" ", Regex.Matches(p844, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[54]), 0, 20);
                bool P844_202 = Compare(result, sendback);
                if (!P844_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P844_202OK写入失败");
                    return;
                }
                string p848 = "02120233500000082AFC020400000000000000";
                result[55] = string.Join(" ", Regex.Matches(p848, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[55]), 0, 20);
                bool P848_202 = Compare(result, sendback);
                if (!P848_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P848_202OK写入失败");
                    return;
                }
                string p2103 = "02120230678000082AFC070400000000000000";
                result[56] = string.Join(" ", Regex.Matches(p2103, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[56]), 0, 20);
                bool P2103_202 = Compare(result, sendback);
                if (!P2103_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2103_202OK写入失败");
                    return;
                }
                string p2104 = "0212023068800002D2FC050400000000000000";
                result[57] = string.Join(" ", Regex.Matches(p2104, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[57]), 0, 20);
                bool P2104_202 = Compare(result, sendback);
                if (!P2104_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2104_202OK写入失败");
                    return;
                }
                string p1055 = "021202341F0000082AFC080400000000000000";
                result[58] = string.Join(" ", Regex.Matches(p1055, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[58]), 0, 20);
                bool P1055_202 = Compare(result, sendback);
                if (!P1055_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1055_202OK写入失败");
                    return;
                }
                string p1056 = "02120234200000082AFC080400000000000000";
                result[59] = string.Join(" ", Regex.Matches(p1056, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[59]), 0, 20);
                bool P1056_202 = Compare(result, sendback);
                if (!P1056_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1056_202OK写入失败");
                    return;
                }
                string p2051 = "021202303380000034FC000400000000000000";
                result[60] = string.Join(" ", Regex.Matches(p2051, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[60]), 0, 20);
                bool P2051_202 = Compare(result, sendback);
                if (!P2051_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2051_202OK写入失败");
                    return;
                }
                string p2051_1 = "02120230338000003FFC010400000000000000";
                result[61] = string.Join(" ", Regex.Matches(p2051_1, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[61]), 0, 20);
                bool P2051_1_202 = Compare(result, sendback);
                if (!P2051_1_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2051_1_202OK写入失败");
                    return;
                }
                string p1080 = "02120234380000" + parametervalue[9] + "04000000000000000";
                result[62] = string.Join(" ", Regex.Matches(p1080, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[62]), 0, 20);
                bool P1080_202 = Compare(result, sendback);
                if (!P1080_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1080_202写入失败");
                    return;
                }
                string p1082 = "021202343A0000" + parametervalue[10] + "04000000000000000";
                result[63] = string.Join(" ", Regex.Matches(p1082, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[63]), 0, 20);
                bool P1082_202 = Compare(result, sendback);
                if (!P1082_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1082_202写入失败");
                    return;
                }
                string p1120 = "02120234600000" + parametervalue[11] + "04000000000000000";
                result[64] = string.Join(" ", Regex.Matches(p1120, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[64]), 0, 20);
                bool P1120_202 = Compare(result, sendback);
                if (!P1120_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1120_202 写入失败");
                    return;
                }
                string p1121 = "02120234610000" + parametervalue[12] + "04000000000000000";
                result[65] = string.Join(" ", Regex.Matches(p1121, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[65]), 0, 20);
                bool P1121_202 = Compare(result, sendback);
                if (!P1121_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1121_202写入失败");
                    return;
                }
                string p640 = "02120232800000" + parametervalue[13] + "0400000000000000";
                result[66] = string.Join(" ", Regex.Matches(p640, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[66]), 0, 20);
                bool P640_202 = Compare(result, sendback);
                if (!P640_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P640_202写入失败");
                    return;
                }
                // As with slot 40, the raw row-14 text forms pair 8 when it is a single character.
                string P2020 = "02120220148000000" + parametervalueint[14] + "00000400000000000000";
                result[67] = string.Join(" ", Regex.Matches(P2020, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[67]), 0, 20);
                bool P2020_202 = Compare(result, sendback);
                if (!P2020_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2020_202写入失败");
                    return;
                }
                // Row 15 is sent as a float, giving 38 characters and 19 pairs.
                string P2040 = "02120230288000" + parametervalue[15] + "0400000000000000";
                result[68] = string.Join(" ", Regex.Matches(P2040, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[68]), 0, 20);
                bool P2040_202 = Compare(result, sendback);
                if (!P2040_202)
                {
                    sp1.Close();
                    MessageBox.Show("参数P2040_202写入失败");
                    return;
                }
            }
            //MA_204
            if(k == 204)
            {
                string commissing = "021202200A0000000100000400000000000000";
                result[70] = string.Join(" ", Regex.Matches(commissing, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[70]), 0, 20);
                bool commissing_204 = Compare(result, sendback);
                if (!commissing_204)
                {
                    sp1.Close();
                    MessageBox.Show("参P10_204OK写入失败");
                    return;
                }
                // This has the same text as the 200 download in slot 33, followed by the same 3 s
                // pause.
                string download204 = "021202300F00000000002904000000000000000";
                result[71] = string.Join(" ", Regex.Matches(download204, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[71]), 0, 20);
                Thread.Sleep(3000);
                bool downloadOK_204 = Compare(result, sendback);
                if (!downloadOK_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P15_204OK写入失败");
                    return;
                }
                //准备
                string commissing_13 = "021202200A0000000000000400000000000000";
                result[72] = string.Join(" ", Regex.Matches(commissing_13, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[72]), 0, 20);
                commissing_204 = Compare(result, sendback);
                if (!commissing_204)
                {
                    sp1.Close();
                    MessageBox.Show("参P数10_204readyOK写入失败");
                    return;
                }
                // Slots 73 to 75 are fixed frames. After them, rows 9 to 13 follow in slots 76 to
                // 80.
                string p840 = "021202334800000401FC000400000000000000";
                result[73] = string.Join(" ", Regex.Matches(p840, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[73]), 0, 20);
                bool P840_204 = Compare(result, sendback);
                if (!P840_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P840_204OK写入失败");
                    return;
                }
                string p844 = "021202334C0000000100000400000000000000";
                result[74] = string.Join(" ", Regex.Matches(p844, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[74]), 0, 20);
                bool P844_204 = Compare(result, sendback);
                if (!P844_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P844_204OK写入失败");
                    return;
                }
                string p1113 = "0212023459000002D2FC010400000000000000";
                result[75] = string.Join(" ", Regex.Matches(p1113, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[75]), 0, 20);
                bool P1113_204 = Compare(result, sendback);
                if (!P1113_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1113_204OK写入失败");
                    return;
                }
                string p1080 = "02120234380000" + parametervalue[9] + "04000000000000000";
                result[76] = string.Join(" ", Regex.Matches(p1080, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[76]), 0, 20);
                bool P1080_204 = Compare(result, sendback);
                if (!P1080_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1080_204写入失败");
                    return;
                }
                string p1082 = "021202343A0000" + parametervalue[10] + "04000000000000000";
                result[77] = string.Join(" ", Regex.Matches(p1082, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[77]), 0, 20);
                bool P1082_204 = Compare(result, sendback);
                if (!P1082_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1082_204写入失败");
                    return;
                }
                string p1120 = "02120234600000" + parametervalue[11] + "04000000000000000";
                result[78] = string.Join(" ", Regex.Matches(p1120, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[78]), 0, 20);
                bool P1120_204 = Compare(result, sendback);
                if (!P1120_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1120_204写入失败");
                    return;
                }
                string p1121 = "02120234610000" + parametervalue[12] + "04000000000000000";
                result[79] = string.Join(" ", Regex.Matches(p1121, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[79]), 0, 20);
                bool P1121_204 = Compare(result, sendback);
                if (!P1121_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1121_204写入失败");
                    return;
                }
                string p640 = "02120232800000" + parametervalue[13] + "0400000000000000";
                result[80] = string.Join(" ", Regex.Matches(p640, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[80]), 0, 20);
                bool P640_204 = Compare(result, sendback);
                if (!P640_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P640_204写入失败");
                    return;
                }

            }
            // Slots 82 to 96. This is the only branch that sends rows 14 and 15 as floats in two
            // further frames.
            if(k==205)
            {
                string commissing = "021202200A0000000100000400000000000000";
                result[82] = string.Join(" ", Regex.Matches(commissing, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[82]), 0, 20);
                bool commissing_205 = Compare(result, sendback);
                if (!commissing_205)
                {
                    sp1.Close();
                    MessageBox.Show("参P10_205OK写入失败");
                    return;
                }
                string download204 = "021202300F00000000002904000000000000000";
                result[83] = string.Join(" ", Regex.Matches(download204, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[83]), 0, 20);
                Thread.Sleep(3000);
                bool downloadOK_204 = Compare(result, sendback);
                if (!downloadOK_204)
                {
                    sp1.Close();
                    MessageBox.Show("参数P15_205OK写入失败");
                    return;
                }
                //准备
                string commissing_13 = "021202200A0000000000000400000000000000";
                result[84] = string.Join(" ", Regex.Matches(commissing_13, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[84]), 0, 20);
                commissing_205 = Compare(result, sendback);
                if (!commissing_205)
                {
                    sp1.Close();
                    MessageBox.Show("参P数10_205readyOK写入失败");
                    return;
                }
                // Slots 85 to 89 are fixed frames with no sheet values.
                string p840 = "0212023348000002D2FC000400000000000000";
                result[85] = string.Join(" ", Regex.Matches(p840, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[85]), 0, 20);
                bool P840_205 = Compare(result, sendback);
                if (!P840_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P840_205OK写入失败");
                    return;
                }
                string p844 = "021202334C0000000100000400000000000000";
                result[86] = string.Join(" ", Regex.Matches(p844, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[86]), 0, 20);
                bool P844_205 = Compare(result, sendback);
                if (!P844_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P844_205OK写入失败");
                    return;
                }
                string p1035 = "021202340B000002D2FC010400000000000000";
                result[87] = string.Join(" ", Regex.Matches(p1035, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[87]), 0, 20);
                bool P1035_205 = Compare(result, sendback);
                if (!P1035_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1035_205OK写入失败");
                    return;
                }
                string p1036 = "021202340C000002D2FC020400000000000000";
                result[88] = string.Join(" ", Regex.Matches(p1036, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[88]), 0, 20);
                bool P1036_205 = Compare(result, sendback);
                if (!P1036_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1036_205OK写入失败");
                    return;
                }
                string p1070 = "021202342E0000041AFC000400000000000000";
                result[89] = string.Join(" ", Regex.Matches(p1070, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[89]), 0, 20);
                bool P1070_205 = Compare(result, sendback);
                if (!P1070_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1070_205OK写入失败");
                    return;
                }
                string p1080 = "02120234380000" + parametervalue[9] + "04000000000000000";
                result[90] = string.Join(" ", Regex.Matches(p1080, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[90]), 0, 20);
                bool P1080_205 = Compare(result, sendback);
                if (!P1080_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1080_205写入失败");
                    return;
                }
                string p1082 = "021202343A0000" + parametervalue[10] + "04000000000000000";
                result[91] = string.Join(" ", Regex.Matches(p1082, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[91]), 0, 20);
                bool P1082_205 = Compare(result, sendback);
                if (!P1082_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1082_205写入失败");
                    return;
                }
                string p1120 = "02120234600000" + parametervalue[11] + "04000000000000000";
                result[92] = string.Join(" ", Regex.Matches(p1120, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[92]), 0, 20);
                bool P1120_205 = Compare(result, sendback);
                if (!P1120_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1120_205写入失败");
                    return;
                }
                string p1121 = "02120234610000" + parametervalue[12] + "04000000000000000";
                result[93] = string.Join(" ", Regex.Matches(p1121, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[93]), 0, 20);
                bool P1121_205 = Compare(result, sendback);
                if (!P1121_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1121_205写入失败");
                    return;
                }
                string p640 = "02120232800000" + parametervalue[13] + "0400000000000000";
                result[94] = string.Join(" ", Regex.Matches(p640, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[94]), 0, 20);
                bool P640_205 = Compare(result, sendback);
                if (!P640_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P640_205写入失败");
                    return;
                }
                // Row 14 is read as a float here, while branch 200 inserts the same row as raw
                // text.
                string p1037 = "021202340D0000" + parametervalue[14] + "0400000000000000";
                result[95] = string.Join(" ", Regex.Matches(p1037, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[95]), 0, 20);
                bool P1037_205 = Compare(result, sendback);
                if (!P1037_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1037_205OK写入失败");
                    return;
                }
                string p1038 = "021202340E0000" + parametervalue[15] + "0400000000000000";
                result[96] = string.Join(" ", Regex.Matches(p1038, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[96]), 0, 20);
                bool P1038_205 = Compare(result, sendback);
                if (!P1038_205)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1038_205OK写入失败");
                    return;
                }
            }

            // Optimize polls the drive's result digit. True leads to the closing frames and a
            // success message, and false leads to the failure steps. Both endings clear every slot
            // and close the port.
            if (Optimize())
            {
                Thread.Sleep(1000);
            // These two frames are written without Compare, so no reply is checked. Slot 101 is
            // reused; its earlier frame was already confirmed.
            string commissing1 = "02120223CB0000000100000400000000000000";
            result[97] = string.Join(" ", Regex.Matches(commissing1, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[97]), 0, 20);
            string commissing0 = "02120223CB0000000000000400000000000000";
            result[101] = string.Join(" ", Regex.Matches(commissing0, "..").Cast<Match>().ToList());
            sp1.Write(spWrite(result[101]), 0, 20);
            Thread.Sleep(2000);
                // Clearing every slot keeps this run's frames out of Compare's scan in the next
                // run, which restarts at slot 0 and clears the slots again itself.
                for (int i = 0; i <= 199; i++)
                {
                    result[i] = null;
                }
                sp1.Close();
                MessageBox.Show("参数设置完成");
                return;
            }
            else
            {
                Thread.Sleep(1000);
                // Slots 98 and 99 are checked by Compare. The macro section leaves the cursor at
                // 97 or below, and Compare passes the empty slots to reach 98.
                string failure = "02120227760000000000000400000000000000";
                result[98] = string.Join(" ", Regex.Matches(failure, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[98]), 0, 20);
                bool P1910_failure = Compare(result, sendback);
                if (!P1910_failure)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1910_failure写入失败");
                    return;
                }
                Thread.Sleep(1000);
                // There is a 1 s pause before each of the failure frames.
                string failure1 = "02120227A80000000000000400000000000000";
                result[99] = string.Join(" ", Regex.Matches(failure1, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[99]), 0, 20);
                bool P1960_failure = Compare(result, sendback);
                if (!P1960_failure)
                {
                    sp1.Close();
                    MessageBox.Show("参数P1960_failure写入失败");
                    return;
                }
                Thread.Sleep(1000);
                // Slots 81 and 100 are written 2 s apart without a reply check.
                string commissing1 = "02120223CB0000000100000400000000000000";
                result[81] = string.Join(" ", Regex.Matches(commissing1, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[81]), 0, 20);
                Thread.Sleep(2000);
                string commissing0 = "02120223CB0000000000000400000000000000";
                result[100] = string.Join(" ", Regex.Matches(commissing0, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(result[100]), 0, 20);
                Thread.Sleep(2000);
                // This clears every slot, including the link test frame in slot 199.
                for (int i = 0; i <= 199; i++)
                {
                    result[i] = null;
                }
                sp1.Close();
                MessageBox.Show("识别未成功，参数设置完成");
            }
        }
        /// <summary>
        /// Loads every row of the sheet named sheet1 through the ACE OLE DB provider and returns
        /// the rows as a DataTable. When opening or querying throws, it shows the exception message
        /// in a dialog and returns null. No HDR setting is given, so the provider's default treats
        /// the first sheet line as column names.
        /// </summary>
        public DataTable ReadSheet1ofExcel(string filePath)
        {
            // Open succeeds only where the ACE 12.0 provider is installed. Otherwise the catch
            // below shows the error.
            string strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + filePath + ";Extended Properties=Excel 12.0";
            DataSet firstSheet = null;
            OleDbConnection conn = null;
            try
            {
                conn = new OleDbConnection(strConn);
                conn.Open();
                // The sheet name in brackets with a trailing $ selects the whole worksheet.
                OleDbDataAdapter adapter = new OleDbDataAdapter("select * from [sheet1$]", conn);
                firstSheet = new DataSet();
                adapter.Fill(firstSheet, "sheet1");
                // The finally block closes the connection again, and Close on an already closed
                // OleDbConnection does nothing.
                conn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("数据绑定 Excel 失败！失败原因：" + ex.Message, "提示信息",
             MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            finally
            {
                if (conn != null) conn.Close();
            }

            // firstSheet stays null when Open or the adapter throws first. The Tables indexer
            // gives null when no table named sheet1 was added.
            return firstSheet != null ? firstSheet.Tables["sheet1"] : null;

        }

        /// <summary>
        /// XORs all bytes together. For example, 02, 12, 02 give 02^12 = 10 and then 10^02 = 12. An
        /// empty array gives 0.
        /// </summary>
        public byte GetBCCXorCode(byte[] data)
        {
            byte XorValue = 0;
            int Length = data.Length;
            for (int i = 0; i < Length; i++)
            {
                XorValue ^= data[i];
            }
            return XorValue;
        }

        /// <summary>
        /// Turns spaced hex pairs into the 20-byte frame. Bytes 0 to 18 come from the first 19
        /// non-empty tokens, and byte 19 is their XOR. The text must hold at least 19 tokens,
        /// otherwise str[i] throws.
        /// </summary>
        private byte[] spWrite(string strArray)
        {
            strArray.Replace("0X", ""); strArray.Replace('，', ' '); strArray.Replace(',', ' '); strArray.Trim();

            string[] str = strArray.Split(' ');//以空格为分隔符拆分字符串
            byte[] buf = new byte[20];
            int k = 0;

            // Only the first 19 tokens are read, so any extra token is ignored.
            for (int i = 0; i < 19; i++)
            {
                int intValue = 0;
                // An empty token, from two spaces in a row, is skipped without advancing k. The
                // remaining bytes stay packed and the unfilled tail of buf stays 0.
                if (str[i] == "")
                {

                }
                else
                {
                    // Base-16 Convert.ToInt32 accepts upper- and lower-case digits, so lower-case
                    // text from Convert.ToString(..., 16) parses too. A non-hex token throws here,
                    // outside the try.
                    intValue = Convert.ToInt32(str[i], 16);//将16进制的项目转换成整数

                    try
                    {
                        // Two hex digits are at most 255 and fit in a byte. A longer token may not
                        // fit, and then a message is shown and null is returned.
                        buf[k] = Convert.ToByte(intValue);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("字节越界，请逐个字节输入！", "Error");
                        return null;
                    }
                    k++;
                }
            }
            byte num = GetBCCXorCode(buf);
            // buf[19] is still 0 at the call above, so the check byte equals the XOR of bytes 0 to
            // 18.
            buf[buf.Length - 1] = num;
            return buf;
        }
        /// <summary>
        /// Confirms the frame at the cursor: it resends the frame, waits 100 ms and reads one
        /// reply. The reply passes when char 9, the first digit of pair 3, is 1, 2 or 3, and chars
        /// 10 to 31, the second digit of pair 3 plus pairs 4 to 10, equal the request's. On a match
        /// the cursor moves on and true is returned.
        /// </summary>
        private bool Compare(string[] requests, string[] replies)
        {
            string valueReplyIds = "123";
            bool isOk = false, isok1 = false, isok2 = false;
            int count1 = 0;
            while (!isOk)
            {
                // A null slot means no frame is queued there, so the cursor simply moves on. A
                // non-null slot must lie at or above the cursor, or the index runs past 199.
                if (result[compare] != null)
                {
                    sp1.Write(spWrite(result[compare]), 0, 20);
                    Thread.Sleep(100);
                    // spRead blocks for up to 3 s per read until the header and the counted bytes
                    // arrive.
                    sendback[compare] = spRead(rectemp);
                    // In the spaced form, "02 18 " fills chars 0 to 5 and pair 2 is chars 6 and 7,
                    // so pair 3 starts at char 9.
                    if (valueReplyIds.Contains(sendback[compare].Substring(9, 1)))
                    {
                        isok1 = true;
                    }//第一位bit不为多重问题                
                    // Example for the slot-0 frame: the request's chars 10 to 31 are "0 0A 00 00
                    // 00 01 00 00", and the reply must carry the same text in the same place.
                    string back = sendback[compare].Substring(10, 22);
                    string send = result[compare].Substring(10, 22);
                    if (back.Equals(send))
                    {
                        isok2 = true;
                    }//相同

                    isOk = isok1 & isok2;


                    // Every send counts, including failed ones, so one call makes at most 100
                    // sends.
                    count1++;
                    // A reply that does not match may be a stale one, left by a frame the drive
                    // answered twice; whatever else is waiting goes too before the frame is sent
                    // again, so the next read gets the answer to this send.
                    if (!isOk) sp1.DiscardInBuffer();
                    // After 100 sends the outcome of the last check is returned, and the caller
                    // closes the port on false.
                    if (count1 >= 100)
                    {
                        return isOk;
                    }
                    if (isOk)
                    {
                        // Only a matched slot advances the cursor, so a failed frame stays at the
                        // cursor.
                        compare++;
                    }
                }
                else
                {
                    compare++;
                }

            }

            return isOk;
        }
    
        /// <summary>
        /// Returns true while the status digit at char 25 is F, 6, E, 7 or 3. The request is
        /// repeated until a reply passes the same two checks as in Compare, at most 100 times.
        /// </summary>
        private bool Deviceready() 
        {
            bool result = false;
            int count1 = 0;
            bool isok1 = false, isok2 = false;
            string valueReplyIds = "123";
            bool isOk = false;
            byte[] BufRec=new byte[18];
            string receive=null;
            while (!isOk && count1 < 100)
            {
                string pre = "02120213830000000000000400000000000000";
                string cmd = string.Join(" ", Regex.Matches(pre, "..").Cast<Match>().ToList());
                // The same fixed request is rebuilt and sent on every attempt.
                sp1.Write(spWrite(cmd), 0, 20);
                Thread.Sleep(100);
                receive = spRead(BufRec);
                if (valueReplyIds.Contains(receive.Substring(9, 1))) { isok1 = true; }
                // Only chars 10 to 13, the second digit of pair 3 and all of pair 4, must match.
                // The reply's later pairs may therefore differ from the request's zeros.
                if (receive.Substring(10, 4).Equals(cmd.Substring(10, 4))) { isok2 = true; }

                isOk = isok1 & isok2;
                count1++;
            }
            if (isOk)
            {
                string readyDigits = "F6E73";
                // Pair 8 spans chars 24 and 25, so this reads its low digit. For example, "37"
                // gives 7, which is in the set.
                result = readyDigits.Contains(receive.Substring(25, 1));
        }
            // When no reply passed, result stays false, so the polling loop in OneButtonTuning
            // stops after this message.
            if (count1 >= 100)
            {
                MessageBox.Show("请检查装置状态");
                return result;
            }
            return result;
        }
        /// <summary>
        /// Returns true when the low digit of pair 8 in the status reply is 8, 9, A, B, C, D or E.
        /// The request is sent until a reply passes the checks used by Deviceready. After 100 sends
        /// without one it shows a message and returns false, and the caller then goes on.
        /// </summary>
        private bool NoFault()
        {
            bool result = false;
            bool isOk = false, isok1 = false, isok2 = false;
            int count = 0;
            byte[] BufRec=new byte[20];
            string receive=null;
            string faultDigits = "89ABCDE";
            string valueReplyIds = "123";
            string statusDigit = null;
            while (!isOk)
            {
                string cmd = "021202108B8000000000000400000000000000";
                string cmd1 = string.Join(" ", Regex.Matches(cmd, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(cmd1), 0, 20);
                Thread.Sleep(100);
                receive = spRead(BufRec);
                if (valueReplyIds.Contains(receive.Substring(9, 1))) { isok1 = true; }
                // As in Deviceready, only the second digit of pair 3 and pair 4 are compared.
                if (cmd1.Substring(10, 4).Equals(receive.Substring(10, 4))) { isok2 = true; }

                isOk = isok1 & isok2;
                count++;
                if (count >= 100)
                {
                    MessageBox.Show("请检查装置状态");
                    return result;
                }
            }            
            // For example, a pair 8 of "3B" gives B and counts as a fault, while "37" gives 7 and
            // does not.
            statusDigit = receive.Substring(25, 1);
            if (faultDigits.Contains(statusDigit))
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Polls one status frame until a reply passes the usual checks, then looks at the low
        /// digit of pair 10 (char 31). It returns true when that digit is C or D and the row-7 cell
        /// reads "20", or 4, 5, C or D otherwise. After 100 sends it shows a message and returns
        /// false, which sends OneButtonTuning down the failure path.
        /// </summary>
        private bool Optimize()
        {
            bool result = false, isOk = false, isok1 = false, isok2 = false,isok3=false,isok4=false;
            int count = 0;
            byte[] BufRec = new byte[20];
            string receive=null;
            string doneDigits = "45CD",vectorDoneDigits="CD";
            string valueReplyIds = "123";
            // The workbook is read again here instead of using the stored row-7 text. If the file
            // can no longer be read, ReadSheet1ofExcel returns null and Rows throws.
            string controlMode = ReadSheet1ofExcel(path).Rows[7][1].ToString();
            string resultDigit = null;
            while (!isOk)
            {
                string cmd = "02120217858000000000000400000000000000";
                string cmd1 = string.Join(" ", Regex.Matches(cmd, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(cmd1), 0, 20);
                Thread.Sleep(100);               
                receive = spRead(BufRec);
                if (valueReplyIds.Contains(receive.Substring(9, 1))) { isok1 = true; }
                if (receive.Substring(10, 4).Equals(cmd1.Substring(10, 4))) { isok2 = true; }

                isOk = isok1 & isok2;
                count++;
                if (count >= 100)
                {
                    MessageBox.Show("装置优化失败");
                    return result;
                }
            }
            // Pair 10 occupies chars 30 and 31, so this is its low digit.
            resultDigit = receive.Substring(31, 1);
            // The comparison is exact text, so "20" with extra spaces counts as the other mode.
            if (controlMode == "20")
            {
                if (vectorDoneDigits.Contains(resultDigit)) { isok3 = true; }
                isOk = isok3;
            }
            else
            {
                if (doneDigits.Contains(resultDigit)) { isok4 = true; }
                isOk = isok4;
            }
            result = isOk;
            return result;
        }

        /// <summary>
        /// Polls a status frame until a reply passes the usual checks and its pair 8 reads exactly
        /// 1F. A two-character text is contained in "1F" only when it equals it. After 100 sends it
        /// shows a message and returns false.
        /// </summary>
        private bool P10ready()
        {
            bool result = false;
            int count1 = 0;
            bool isok1 = false, isok2 = false;
            string valueReplyIds = "123"; bool isOk = false;
            byte[] BufRec = new byte[20];
            string receive=null;
            bool isok3 = false;
            string readyToPowerUp = "1F";
            while (!isOk)
            {
                string p10_readystate = "02120210020000000000000400000000000000";
                string cmd = string.Join(" ", Regex.Matches(p10_readystate, "..").Cast<Match>().ToList());
                sp1.Write(spWrite(cmd), 0, 20);
                Thread.Sleep(100);
                receive = spRead(BufRec);
                if (valueReplyIds.Contains(receive.Substring(9, 1))) { isok1 = true; }//第一位bit不为多重问题
                if (receive.Substring(10, 4).Equals(cmd.Substring(10, 4))) { isok2 = true; }//相同
                // Chars 24 and 25 hold the whole of pair 8.
                if (readyToPowerUp.Contains(receive.Substring(24, 2))) {isok3= true;}//ready to power-up


                isOk = isok1 & isok2 & isok3;


                count1++;
                if(count1>=100)
                {
                    MessageBox.Show("请检查装置状态,观察参数r002");
                    return result;
                }
            }            
            if (isOk)
            {
                result = true;
            }
            return result;
        }
        /// <summary>
        /// Sends the slot-199 frame, waits 1 s and reads one reply into sendback[199]. It returns
        /// true when spRead hands back a string. A read timeout is handled inside spRead by a
        /// dialog whose Cancel ends the process.
        /// </summary>
        private bool DataOK(string[] requests, string[] replies)
        {
            bool dataok = false;
            //发送字节检查是否有回复，如果无回复，提示检查串口设定
            sp1.Write(spWrite(result[199]), 0, 20);
            Thread.Sleep(1000);
            sendback[199] = spRead(rectemp);
                if (sendback[199] == null)
                {
                    dataok = false;
                }
                else
                {
                    dataok = true;
                }
            return dataok;
        }
        /// <summary>
        /// Reads one reply: two header bytes, the second being the count of bytes that follow, then
        /// exactly that many bytes. The result is "02", the count in decimal, and the bytes as
        /// upper-case hex, all split into spaced pairs. For example, a count of 18 gives "02 18 "
        /// followed by 18 pairs, the layout whose char positions Compare and the pollers test.
        /// </summary>
        public string spRead(byte[] receive)
        {
            sp1.ReceivedBytesThreshold = 20;
            sp1.ReadTimeout = 3000;
             string addrec = null;
                string temp = null;
                byte[] BufSeq = new byte[2];

                int length;
                do
                {
                    try
                    {
                        // Read returns what has arrived, so it is called until both bytes are in.
                        for (int got = 0; got < 2; got += sp1.Read(BufSeq, got, 2 - got)) ;
                    }
                    catch
                    {
                        // Cancel ends the process at once. OK carries on with the bytes already in
                        // BufSeq.
                        if (MessageBox.Show("检查数据线连接以及串口配置", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) { Environment.Exit(0);}
                    }
                    // The length is the byte's own value, 0 to 255. A zero length makes the loop
                    // read the next two bytes.
                    length = BufSeq[1];
                } while (length == 0);//读第1字节，得到数据长度
                // At most 255 bytes, as the count is a single byte.
                byte[] bufData = new byte[length];
                try
                {
                    // Read returns whatever has arrived, so it is called until all counted bytes
                    // are in.
                    for (int got = 0; got < length; got += sp1.Read(bufData, got, length - got)) ;
                }
                catch
                {
                    // On OK the bytes that never arrived stay 0 in bufData and are still turned
                    // into pairs.
                    if (MessageBox.Show("检查数据线连接以及串口配置", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK) { Environment.Exit(0); }
                }
                for (int i = 0; i < length; i++)
                {
                    // X2 gives two upper-case digits per byte, so each byte becomes exactly one
                    // pair.
                    temp = temp + bufData[i].ToString("X2");
                }
                // The count is written in decimal, so 18 gives "18" and keeps the pairs aligned
                // with bytes. A count below 10 adds a single digit, and the later pairs no longer
                // line up with bytes.
                addrec = "02" + BufSeq[1].ToString() + temp;
            return string.Join(" ", Regex.Matches(addrec, "..").Cast<Match>().ToList());
        }

    }
}
