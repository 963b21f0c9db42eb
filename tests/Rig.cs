using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A fresh working directory for a test (the files' C:\Siemens Drive\ paths name files in it),
    /// made current while the test runs.
    /// </summary>
    class WorkDir : IDisposable
    {
        public static readonly string OutDir = Path.GetDirectoryName(new Uri(typeof(WorkDir).Assembly.CodeBase).LocalPath);
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "rig" + Guid.NewGuid().ToString("N"));
        readonly string workingDirectory = Environment.CurrentDirectory;

        public WorkDir()
        {
            Directory.CreateDirectory(Dir);
            Environment.CurrentDirectory = Dir;
        }

        /// <summary>Copies a file of the test output folder into the working directory as name.</summary>
        public void Place(string file, string name)
        {
            File.Copy(Path.Combine(OutDir, file), Path.Combine(Dir, name), true);
        }

        /// <summary>Sets a cell of the first sheet of a workbook in the working directory: text, or blank for null.</summary>
        public void SetCell(string name, int row, int column, string text)
        {
            NPOI.SS.UserModel.IWorkbook book;
            using (var file = File.OpenRead(Path.Combine(Dir, name))) book = NPOI.SS.UserModel.WorkbookFactory.Create(file);
            var cell = book.GetSheetAt(0).GetRow(row).GetCell(column, NPOI.SS.UserModel.MissingCellPolicy.CREATE_NULL_AS_BLANK);
            if (text == null) cell.SetBlank(); else cell.SetCellValue(text);
            using (var file = File.Create(Path.Combine(Dir, name))) book.Write(file);
        }

        public virtual void Dispose()
        {
            Environment.CurrentDirectory = workingDirectory;
            Directory.Delete(Dir, true);
        }
    }

    /// <summary>
    /// The drive stand-in on a pseudo-terminal pair: socat makes the line, the drive answers on
    /// one end, <see cref="HostPort"/> is the end the program under test opens. With s7 it also
    /// answers S7 on 127.0.0.1:102, its parameters defined by the G120XA parameter list. Printed
    /// holds the drive's printed lines (one per change it received). They go to a file, so that
    /// a change the drive printed before it answered is there when the answer has come.
    /// </summary>
    sealed class DriveRig : WorkDir
    {
        public const string ParameterList = "G120XA parameter list-202008_V1.03Cn.xlsx";
        public string HostPort { get { return Path.Combine(Dir, "host"); } }
        readonly string output;
        readonly Process socat, drive;

        public DriveRig(string seed, params string[] seedLines) : this(seed, false, seedLines) { }

        public DriveRig(string seed, bool s7, params string[] seedLines)
        {
            string seedFile = Path.Combine(Dir, "drive.seed");
            File.WriteAllLines(seedFile, File.ReadAllLines(Path.Combine(OutDir, seed)).Concat(seedLines));
            socat = Start("socat", "pty,raw,echo=0,link=" + HostPort + " pty,raw,echo=0,link=" + Path.Combine(Dir, "drive"));
            for (int i = 0; i < 100 && !File.Exists(Path.Combine(Dir, "drive")); i++) Thread.Sleep(50);
            output = Path.Combine(Dir, "drive.out");
            string command = "exec mono '" + Path.Combine(OutDir, "Drive.exe") + "' '" + seedFile + "' --uss '" + Path.Combine(Dir, "drive") + "'"
                + (s7 ? " --s7 127.0.0.1:102 --list '" + Path.Combine(OutDir, ParameterList) + "'" : "") + " > '" + output + "'";
            drive = Start("sh", "-c \"" + command + "\"");
            for (int i = 0; i < 200 && !Printed.Contains("ready"); i++) Thread.Sleep(50);
        }

        public List<string> Printed
        {
            get
            {
                using (var file = new FileStream(output, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(file))
                    return reader.ReadToEnd().Split('\n').Where(l => l.Length > 0).ToList();
            }
        }

        public List<string> Changes { get { return Printed.Where(l => l.StartsWith("P")).ToList(); } }

        /// <summary>The value last written to parameter[index] ("P304[0]"), as the drive printed it.</summary>
        public string Held(string parameter)
        {
            string line = Changes.LastOrDefault(l => l.StartsWith(parameter + " = "));
            return line == null ? null : line.Substring(parameter.Length + 3).Split(' ')[0];
        }

        /// <summary>Stops (true) or resumes (false) the drive, a drive that does not answer for a while.</summary>
        public void Pause(bool stop)
        {
            Start("kill", (stop ? "-STOP " : "-CONT ") + drive.Id).WaitForExit();
        }

        static Process Start(string file, string arguments)
        {
            return Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });
        }

        public override void Dispose()
        {
            foreach (var p in new[] { drive, socat }) { try { p.Kill(); p.WaitForExit(); } catch (InvalidOperationException) { } }
            base.Dispose();
        }
    }

    /// <summary>
    /// Answers the message boxes shown on this thread while it lives, and records their texts.
    /// Each box gets answer(text) or, where that gives None, its first button (OK or Yes).
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        public readonly List<string> Texts = new List<string>();
        readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 30 };
        readonly HashSet<Form> answered = new HashSet<Form>();

        public Dialogs(Func<string, DialogResult> answer = null)
        {
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (f.GetType().Name != "MessageBoxForm" || !answered.Add(f)) continue;
                    string text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    Texts.Add(text);
                    var buttons = (MessageBoxButtons)f.GetType().GetField("msgbox_buttons", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    DialogResult r = answer == null ? DialogResult.None : answer(text);
                    if (r == DialogResult.None) r = buttons == MessageBoxButtons.YesNo || buttons == MessageBoxButtons.YesNoCancel ? DialogResult.Yes : DialogResult.OK;
                    f.DialogResult = r;
                }
            };
            timer.Start();
        }

        public string Last { get { return Texts.LastOrDefault(); } }

        public void Dispose() { timer.Dispose(); }
    }

    static class Ui
    {
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }
    }
}
