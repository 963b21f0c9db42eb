using System;
using System.IO;
using System.Windows.Forms;

namespace Drive_S210
{
    /// <summary>
    /// Appends each message to one text file per day, Log\yyyy-MM-dd.txt, in the application
    /// folder.
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// 程序错误日志记录
        /// </summary>
        /// <param name="msg"></param>
        public void WriteLog(string msg)
        {
            string logdir = AppDomain.CurrentDomain.BaseDirectory + "Log";
            // The folder is created first because File.AppendText does not create missing
            // directories.
            if (!Directory.Exists(logdir))
            {
                Directory.CreateDirectory(logdir);
            }
            string Logname = logdir + "\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";

            try
            {
                // Each entry is the message, a timestamp, a separator line and a blank line.
                using (StreamWriter sw = File.AppendText(Logname))
                {
                    sw.WriteLine("消息：" + msg);
                    sw.WriteLine("时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                    sw.WriteLine("**************************************************");
                    sw.WriteLine();
                    sw.Flush();
                    sw.Close();
                    sw.Dispose();
                }
            }
            catch (IOException ex)
            {
                // On an IOException, the exception text goes to the same daily file in the same
                // block layout. If the file still cannot be written, the entry is dropped rather
                // than the caller stopped.
                try
                {
                    using (StreamWriter sw = File.AppendText(Logname))
                    {
                        sw.WriteLine("异常：" + ex.Message);
                        sw.WriteLine("时间：" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                        sw.WriteLine("**************************************************");
                        sw.WriteLine();
                        sw.Flush();
                        sw.Close();
                        sw.Dispose();
                    }
                }
                catch (IOException)
                {
                }

            }
        }
    }
}
