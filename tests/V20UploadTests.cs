/*
 * Tests the serial upload of parameters into a backup workbook and the telegram helpers it uses.
 * The upload test runs against a DriveRig, reads the workbook back and checks one value for each
 * kind of parameter. The failure test covers a port that will not open, a stopped drive and a
 * missing list. BuildsAndReadsTelegrams checks the check code, command building and reply parsing
 * on fixed strings, with no drive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.XSSF.UserModel;
using V20_Parameter_Upload_cn;
using Xunit;

namespace Tests
{
    public class V20UploadTests
    {
        const string List = "V20 parameter list-202005_V3.97Cn.xlsx";
        const string Backup = @"C:\Siemens Drive\V20 parameter backup.xlsx";

        [Fact]
        public void UploadsEveryParameterIntoTheBackup()
        {
            using (var drive = new DriveRig("v20.seed"))
            using (var dialogs = new Dialogs())
            {
                // The list is read from the folder above the working directory.
                drive.Place(List, List);
                // WorkDir.Dispose restores the directory it saw at construction, so moving into
                // run here is undone with the rest.
                Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(drive.Dir, "run")).FullName;
                // Combined with run, Backup names the same file that File.OpenRead(Backup) opens
                // below while run is current.
                drive.Place("V20 parameter backup.xlsx", Path.Combine("run", Backup));

                new V20_Upload_cn().Upload_cn(drive.HostPort);

                Assert.Equal("上传结束", dialogs.Last);
                // The upload sets P2010[0] to 8 while it works and last writes 6, which is what
                // Held reports.
                Assert.Contains("P2010[0] = 8 (DO 2)", drive.Changes);
                Assert.Equal("6", drive.Held("P2010[0]"));
                var rows = new Dictionary<string, string>();
                using (var file = File.OpenRead(Backup))
                {
                    var sheet = new XSSFWorkbook(file).GetSheetAt(0);
                    Assert.Equal("参数号", sheet.GetRow(0).GetCell(0).StringCellValue);
                    for (int r = 1; r <= sheet.LastRowNum; r++)
                        rows.Add(sheet.GetRow(r).GetCell(0).StringCellValue, sheet.GetRow(r).GetCell(4).StringCellValue);
                }
                Assert.Equal("400", rows["P0304"]);
                Assert.Equal("-5", rows["r0035"]);
                Assert.Equal("397", rows["r0018"]);
                Assert.Equal("1.86", rows["P0305"]);
                // Column 4 holds each value as text in its own form: the r0052 value in hex with a
                // Hex suffix, P0731 as the reference r52[1], and an indexed parameter as one row
                // per index.
                Assert.Equal("r52[1]", rows["P0731"]);
                Assert.Equal("EB31Hex", rows["r0052"]);
                Assert.Equal("1", rows["P0701[0]"]);
                Assert.Equal("2", rows["P0701[1]"]);
                Assert.Equal("2000", rows["P2014"]);
                Assert.False(rows.ContainsKey("P1237"));
            }
        }

        [Fact]
        public void EndsOnAPortThatDoesNotOpenADriveThatDoesNotAnswerOrNoList()
        {
            using (var dialogs = new Dialogs())
            {
                new V20_Upload_cn().Upload_cn("/nonexistent/port");
                // Both messages come from the one call: the open failure first, then the refusal
                // to go on without an open port.
                Assert.Equal(new[] { "串口打开失败！", "请先打开串口！" }, dialogs.Texts);
            }
            using (var drive = new DriveRig("v20.seed"))
            using (var dialogs = new Dialogs())
            {
                drive.Pause(true);
                new V20_Upload_cn().Upload_cn(drive.HostPort);
                Assert.Equal(new[] { "通讯建立失败，请检查数据电缆以及串口设置" }, dialogs.Texts);
            }
            using (var drive = new DriveRig("v20.seed"))
            using (var dialogs = new Dialogs())
            {
                // The backup is there, the list in the folder above is not.
                Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(drive.Dir, "run")).FullName;
                drive.Place("V20 parameter backup.xlsx", Path.Combine("run", Backup));
                new V20_Upload_cn().Upload_cn(drive.HostPort);
                Assert.StartsWith("数据绑定 Excel 失败！失败原因：", dialogs.Last);
                // A write of 6 to P2010[0] is still printed even though the list could not be
                // read.
                Assert.Equal("6", drive.Held("P2010[0]"));
            }
        }

        [Fact]
        public void BuildsAndReadsTelegrams()
        {
            // The expected result is the input with two more hex digits, 10, and gen_cmd(0) of
            // P0010 below yields the same telegram.
            Assert.Equal("020C00100A000000000400000010", new V20_Upload_cn().GetBCCXorCode("020C00100A0000000004000000"));

            var p10 = new CmdObject("P0010", "调试参数", "U16", "C,T");
            Assert.Equal(flag_chg_state.C | flag_chg_state.T, p10.chg_state_flag);
            Assert.Equal("020C00100A000000000400000010", p10.gen_cmd(0));
            Assert.Equal("020E00100A8003000000000400000091", new CmdObject("P2010", "", "Float", "U,T").gen_cmd(3));
            Assert.Equal("020C0010167400000004000000" + "78", new CmdObject("r60022", "", "U8", "-").gen_cmd(0));
            // A parameter number this high makes gen_cmd throw a plain Exception rather than
            // return a telegram.
            Assert.Throws<Exception>(() => new CmdObject("P32000", "", "U16", "-").gen_cmd(0));

            string ignored = "";
            CmdPartition part = p10.cmd_parts[0];
            part.resp = "020C00700B000000000400000000";
            // A full reply yields 4, while a cut-off reply or none at all yields -1, the same as
            // an error.
            Assert.Equal(4, p10.resolve_resp(part, ref ignored));
            part.resp = "020C0010";
            Assert.Equal(-1, p10.resolve_resp(part, ref ignored));
            part.resp = null;
            Assert.Equal(-1, p10.resolve_resp(part, ref ignored));
            // Error 05 (not the 00, 03 or 04 that end a parameter) is an upload error, no value.
            part.resp = "020C00700A000000050400000000";
            Assert.Equal(-1, p10.resolve_resp(part, ref ignored));
        }
    }
}
