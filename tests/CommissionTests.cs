using System;
using System.IO;
using System.Windows.Forms;
using G120XAPN_Commission;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Tests
{
    /// <summary>test_window's two buttons against the S7 drive stand-in at the configured address.</summary>
    public class CommissionTests
    {
        /// <summary>
        /// Press copies the chosen fixtures to these fixed paths before each window is made, and
        /// the tests read Output back from its fixed path.
        /// </summary>
        const string DeviceList = @"C:\Siemens Drive\G120XA_Device_List.xlsm";
        const string ParameterList = @"C:\Siemens Drive\G120XA parameter list-202008_V1.03Cn.xlsx";
        const string Output = @"C:\Siemens Drive\OutputExcel.xlsx";

        /// <summary>
        /// Both workbooks are placed before edit runs, so an edit such as a blank cell or a deleted
        /// file changes the placed copy. The dialogs are read after disposal.
        /// </summary>
        static Dialogs Press(WorkDir dir, string button, string deviceList = "G120XA_Device_List.xlsm", Action edit = null)
        {
            dir.Place(deviceList, DeviceList);
            dir.Place(DriveRig.ParameterList, ParameterList);
            if (edit != null) edit();
            using (var dialogs = new Dialogs())
            using (var window = new test_window())
            {
                // PerformClick does nothing on a button that cannot be selected, and a button on a
                // form never shown cannot be, so the window is shown first.
                window.Show();
                Ui.Field<Button>(window, button).PerformClick();
                return dialogs;
            }
        }

        [Fact]
        public void CommissionsTheDrive()
        {
            using (var drive = new DriveRig("g120xa.seed", true))
            {
                Dialogs dialogs = Press(drive, "button1");
                Assert.Equal("一键调试完成", dialogs.Last);
                Assert.Equal("400", drive.Held("P304[0]"));
                Assert.Equal("15.2", drive.Held("P305[0]"));
                Assert.Equal("0.86", drive.Held("P308[0]"));
                Assert.Equal("0", drive.Held("P1300[0]"));
                Assert.Equal("110", drive.Held("P15[0]"));
                Assert.Equal("1500", drive.Held("P1082[0]"));
                Assert.Equal("22.8", drive.Held("P640[0]"));
                // P971 is written on drive object 1, whereas P1910 goes to drive object 2.
                Assert.Contains("P971[0] = 1 (DO 1)", drive.Changes);
            }
        }

        [Fact]
        public void CommissionsWithABlankControlMode()
        {
            using (var drive = new DriveRig("g120xa.seed", true))
            {
                Dialogs dialogs = Press(drive, "button1", edit: () => drive.SetCell(DeviceList, 8, 1, null));
                Assert.Equal("一键调试完成", dialogs.Last);
                // A blank control-mode cell skips both P1300 and identification (P1910), yet the
                // speed limit P1082 is still written.
                Assert.Null(drive.Held("P1300[0]"));
                Assert.Null(drive.Held("P1910[0]"));
                Assert.Equal("1500", drive.Held("P1082[0]"));
            }
        }

        [Fact]
        public void StopsWithoutTheParameterList()
        {
            using (var drive = new DriveRig("g120xa.seed", true))
            {
                Dialogs dialogs = Press(drive, "button1", edit: () => File.Delete(ParameterList));
                Assert.StartsWith("数据绑定 Excel 失败！失败原因：", dialogs.Last);
                Assert.Null(drive.Held("P971[0]"));
                // Press places the parameter list again, so it has to be deleted again before
                // button2 is pressed.
                Assert.Equal("读取参数列表失败，请检查参数列表Excel是否处于关闭状态", Press(drive, "button2", edit: () => File.Delete(ParameterList)).Last);
                Assert.False(File.Exists(Output));
            }
        }

        [Fact]
        public void ReadsADeviceListWithABlankHeader()
        {
            using (var dir = new WorkDir())
            using (var window = new test_window())
            {
                dir.Place("G120XA_Device_List.xlsm", DeviceList);
                // A blank header cell shifts no rows: there are still 14 rows, and P304 stays in
                // row 1.
                dir.SetCell(DeviceList, 0, 1, "");
                System.Data.DataTable table = window.ReadExcelFile(DeviceList);
                Assert.Equal(14, table.Rows.Count);
                Assert.Equal("P304", table.Rows[1][0]);
            }
        }

        [Fact]
        public void ResetsAFailedIdentification()
        {
            // With this seeded r47, the run stops after identification, resets P1910 and P1960 to
            // 0 and never writes P971.
            using (var drive = new DriveRig("g120xa.seed", true, "r47 I16 1"))
            {
                Dialogs dialogs = Press(drive, "button1");
                Assert.Equal("优化未完成，请检查变频器r2状态，并重新开始", dialogs.Last);
                Assert.Contains("P1910[0] = 1 (DO 2)", drive.Changes);
                Assert.Equal("0", drive.Held("P1910[0]"));
                Assert.Equal("0", drive.Held("P1960[0]"));
                Assert.Null(drive.Held("P971[0]"));
            }
        }

        [Fact]
        public void UploadsTheParametersToExcel()
        {
            using (var drive = new DriveRig("g120xa.seed", true, "p1082 Float 1234.5", "r899 U16 0x31", "p840 U32 0x02D2FC03", "p8 I32 -5"))
            {
                // p8 listed as a writable I32, below p6 (0).
                Press(drive, "button2", edit: () => drive.SetCell(ParameterList, 5, 2, "I32"));
                ISheet sheet;
                using (var file = File.OpenRead(Output)) sheet = new XSSFWorkbook(file).GetSheetAt(0);
                string Cell(string number, int column)
                {
                    for (int r = 1; r <= sheet.LastRowNum; r++)
                        if (sheet.GetRow(r).GetCell(0).StringCellValue == number) return sheet.GetRow(r).GetCell(column).StringCellValue;
                    return null;
                }
                Assert.Equal("最大转速", Cell("p1082", 1));
                Assert.Equal("1234.500", Cell("p1082", 2));
                // 0x31 reads back as 49, 0x02D2FC03 shows as 722.3 (high 16 bits 722, lowest byte
                // 3), and a float keeps three decimals.
                Assert.Equal("49", Cell("r899", 2));
                Assert.Equal("722.3", Cell("p840", 2));
                Assert.Equal("-5", Cell("p8", 2));
            }
        }

        [Fact]
        public void WritesNothingWithoutADrive()
        {
            using (var dir = new WorkDir())
            {
                // Neither button writes anything or leaves an output file when no drive answers.
                Assert.Equal("无法建立与G120XA变频器的通讯，请检查设备状态", Press(dir, "button1").Last);
                Assert.Equal("无法建立与G120XA变频器的通讯，请检查设备状态", Press(dir, "button2").Last);
                Assert.False(File.Exists(Output));
            }
        }

        [Fact]
        public void RefusesMotorDataThatIsNoNumber()
        {
            using (var drive = new DriveRig("g120xa.seed", true))
            {
                Dialogs dialogs = Press(drive, "button1", "G120XA_Device_List_P304_text.xlsm");
                // Exactly one dialog is shown and no change is made, because the motor data is
                // checked before the first write.
                Assert.Equal(new[] { "P304输入数据格式有误，请检查并重新开始一键调试" }, dialogs.Texts);
                Assert.Empty(drive.Changes);
            }
        }
    }
}
