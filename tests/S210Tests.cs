/*
 * Runs BeginCreatS210 of S210DAL on a device list copied into a fresh WorkDir, and judges it by
 * what the host side prints to the console and by the message texts that Dialogs records. Run
 * captures that output around one call and asserts the returned flag. The facts vary the list,
 * whether a new project is made or an existing path is opened, and how the download question is
 * answered.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Drive_S210;
using Xunit;

namespace Tests
{
    /// <summary>BeginCreatS210 on the engineering host stand-in, whose printed lines show the project.</summary>
    public class S210Tests
    {
        /// <summary>
        /// Compared by value with each recorded message box text; answering No to it keeps the
        /// build from downloading, which the facts check by finding no downloaded line.
        /// </summary>
        const string Download = "驱动创建完成，请确认是否下载到驱动？";
        const string ProjectFolder = "C:/Siemens Drive/01_S210_OneButton_Config_Commissioning";

        /// <summary>
        /// Runs BeginCreatS210 in a working directory holding the device list, checks what it
        /// returns (false only where no project opens), and returns what the host printed.
        /// </summary>
        static string Run(WorkDir dir, bool newProject, string projectPath, string list = "S210_Device_List.xlsx", bool opens = true)
        {
            // The folder must exist before Place copies into it; CreateDirectory does nothing if
            // it is already there.
            Directory.CreateDirectory(@"C:\Siemens Drive");
            dir.Place(list, @"C:\Siemens Drive\S210_Device_List.xlsx");
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            // Everything printed during the one call goes into printed, and the finally puts the
            // real console back even when the assertion throws, so later tests do not write into
            // this writer.
            Console.SetOut(printed);
            try
            {
                Assert.Equal(opens, new S210DAL().BeginCreatS210(newProject, projectPath));
            }
            finally
            {
                Console.SetOut(console);
            }
            return printed.ToString();
        }

        [Fact]
        public void BuildsTwoDrivesInANewProject()
        {
            using (var dir = new WorkDir())
            using (var dialogs = new Dialogs(text => text == Download ? DialogResult.No : DialogResult.None))
            {
                string host = Run(dir, true, null, "S210_Device_List_two_drives.xlsx");
                Assert.Contains("project created: " + Path.Combine(dir.Dir, ProjectFolder), host);
                // Each line is matched together with its newline so a value cannot pass as the
                // prefix of a longer one; p1082 = 1500, for example, would not match a printed
                // 15000.
                foreach (string line in new[] {
                    "device created: S210_1 OrderNumber:6SL3210-5HB10-1xFx/V5.2/S210", "S210_1: deleted Motor (default)",
                    "S210_1: plugged Motor_1 1FK2104-4AF0x-xMxx", "S210_1: Address = 192.168.0.10", "S210_1: main telegram 102",
                    "S210_1: torque telegram 750 inserted", "S210_1: p1082 = 1500", "S210_1: p1121 = 0.5",
                    "device created: S210_2 OrderNumber:6SL3210-5HB10-1xFx/V5.2/S210", "S210_2: Address = 192.168.0.11", "S210_2: p1121 = 0.5" })
                    Assert.Contains(line + Environment.NewLine, host);
                Assert.DoesNotContain("xyz", host);
                Assert.DoesNotContain("downloaded", host);
                Assert.Equal(new[] { Download, Download }, dialogs.Texts);
            }
        }

        [Fact]
        public void DownloadsTheDriveAndGoesOnline()
        {
            using (var dir = new WorkDir())
            using (var dialogs = new Dialogs())
            {
                // Dialogs with no answer gives the download question its first button, Yes, so
                // this run downloads and goes online.
                string host = Run(dir, true, null);
                Assert.Contains("S210: downloaded over ", host);
                Assert.Contains("S210: online", host);
                Assert.DoesNotContain("main telegram", host);
                Assert.Equal("S210成功下载到指定的驱动器,请转到 TIA 的调试面板\n下执行【一键自动优化】功能", dialogs.Last);
            }
        }

        [Fact]
        public void BuildsTheDriveInAnExistingProject()
        {
            using (var dir = new WorkDir())
            using (var dialogs = new Dialogs(text => text == Download ? DialogResult.No : DialogResult.None))
            {
                string project = Path.Combine(dir.Dir, "plant.ap");
                File.WriteAllText(project, "plant");
                string host = Run(dir, false, project);
                // StartsWith shows that opening the given file is printed first and the device
                // straight after it; with this list p1082 gets 3000, where the two-drive list gave
                // 1500.
                Assert.StartsWith("project opened: " + project + Environment.NewLine + "device created: S210 ", host);
                Assert.Contains("S210: p1082 = 3000", host);
            }
        }

        [Fact]
        public void EndsWhenNoProjectIsOpened()
        {
            using (var dir = new WorkDir())
            using (var dialogs = new Dialogs())
            {
                // An empty path and a path to no file both return false and print only portal
                // closed; the second call also shows why the project could not be opened, so Texts
                // ends with three entries.
                Assert.Equal("portal closed" + Environment.NewLine, Run(dir, false, "", opens: false));
                Assert.Equal(new[] { "没有打开任何项目，调试结束。" }, dialogs.Texts);
                Assert.Equal("portal closed" + Environment.NewLine, Run(dir, false, Path.Combine(dir.Dir, "missing.ap"), opens: false));
                Assert.StartsWith("项目无法打开的原因：", dialogs.Texts[1]);
                Assert.Equal("没有打开任何项目，调试结束。", dialogs.Last);
            }
        }

        [Fact]
        public void StopsWhenTheDeviceListCannotBeRead()
        {
            using (var dir = new WorkDir())
            using (var dialogs = new Dialogs())
            {
                Directory.CreateDirectory(@"C:\Siemens Drive");
                File.WriteAllText(@"C:\Siemens Drive\S210_Device_List.xlsx", "no workbook");
                // Called without Run because the list here is a text file, not a workbook.
                Assert.False(new S210DAL().BeginCreatS210(true, null));
                Assert.StartsWith("数据绑定 Excel 失败！失败原因：", dialogs.Last);
            }
        }

        [Fact]
        public void BuildsTheDriveWhileItsLogFileIsLocked()
        {
            // Opening today's log with FileShare.None makes other opens of it fail while the build
            // runs; the device must be created all the same.
            string log = AppDomain.CurrentDomain.BaseDirectory + "Log\\" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
            using (var dir = new WorkDir())
            using (var dialogs = new Dialogs(text => text == Download ? DialogResult.No : DialogResult.None))
            using (new FileStream(log, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
                Assert.Contains("device created: S210 ", Run(dir, true, null));
        }

        [Fact]
        public void BacksUpAnExistingProjectFolder()
        {
            using (var dir = new WorkDir())
            using (var dialogs = new Dialogs(text => text == Download ? DialogResult.No : DialogResult.None))
            {
                Directory.CreateDirectory(ProjectFolder);
                File.WriteAllText(Path.Combine(ProjectFolder, "old.ap"), "old");
                string host = Run(dir, true, null);
                // Single fails unless exactly one folder besides the project folder is under
                // C:/Siemens Drive, and that folder is taken as the backup.
                string backup = Directory.GetDirectories("C:/Siemens Drive").Single(d => !d.EndsWith("01_S210_OneButton_Config_Commissioning"));
                Assert.True(File.Exists(Path.Combine(backup, "old.ap")));
                Assert.Equal("原项目: " + ProjectFolder + " 已经备份至: " + backup, dialogs.Texts.First());
                Assert.Contains("device created: S210 ", host);
            }
        }
    }
}
