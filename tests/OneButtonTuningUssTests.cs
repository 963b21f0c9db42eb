using System;
using System.Linq;
using System.Windows.Forms;
using G120XA_Onebuttontuning;
using Xunit;

namespace Tests
{
    public class OneButtonTuningUssTests
    {
        const string List = @"C:\Siemens Drive\G120XA_Device_List.xlsm";
        const string AskIdentification = "电机参数设置完成，是否要进行优化";

        /// <summary>
        /// answer decides every dialog's result (all OK when it is null). Passing the same tuning
        /// lets a second run reuse one instance.
        /// </summary>
        static Dialogs Run(DriveRig drive, Func<string, DialogResult> answer = null, string list = "G120XA_Device_List.xlsm", Onebuttontuing tuning = null)
        {
            drive.Place(list, List);
            using (var dialogs = new Dialogs(answer))
            {
                (tuning ?? new Onebuttontuing()).OneButtonTuning(drive.HostPort);
                return dialogs;
            }
        }

        static DialogResult DeclineIdentification(string text)
        {
            // Only the identification question is cancelled; every other dialog is answered OK.
            return text.StartsWith(AskIdentification) ? DialogResult.Cancel : DialogResult.OK;
        }

        [Fact]
        public void CommissionsWithIdentification()
        {
            using (var drive = new DriveRig("g120xa.seed"))
            {
                Dialogs dialogs = Run(drive);
                Assert.Equal("参数设置完成", dialogs.Last);
                Assert.Equal("1", drive.Held("P300[0]"));
                Assert.Equal("400", drive.Held("P304[0]"));
                Assert.Equal("15.2", drive.Held("P305[0]"));
                Assert.Equal("0.86", drive.Held("P308[0]"));
                Assert.Equal("1460", drive.Held("P311[0]"));
                Assert.Equal("1", drive.Held("P1910[0]"));
                Assert.Equal("110", drive.Held("P15[0]"));
                Assert.Equal("1500", drive.Held("P1082[0]"));
                // Answered twice, the macro's P15 leaves no reply behind that later steps would
                // read and retry on.
                Assert.Single(drive.Changes, c => c.StartsWith("P1082[0] = "));
                Assert.Equal("22.8", drive.Held("P640[0]"));
                Assert.Equal("0", drive.Held("P10[0]"));
                Assert.Equal("1", drive.Held("P971[0]"));
            }
        }

        [Fact]
        public void ResetsIdentificationThatDidNotComplete()
        {
            // This seeded r3925 makes identification count as incomplete, so P1910 and P1960 go
            // back to 0 while the macro is still written.
            using (var drive = new DriveRig("g120xa.seed", "r3925 U32 0x2"))
            {
                Dialogs dialogs = Run(drive);
                Assert.Equal("识别未成功，参数设置完成", dialogs.Last);
                Assert.Contains("P1910[0] = 1 (DO 2)", drive.Changes);
                Assert.Equal("0", drive.Held("P1910[0]"));
                Assert.Equal("0", drive.Held("P1960[0]"));
                Assert.Equal("110", drive.Held("P15[0]"));
            }
        }

        [Fact]
        public void StopsAfterTheMotorDataWhenIdentificationAndMacroAreDeclined()
        {
            using (var drive = new DriveRig("g120xa.seed"))
            {
                // When every question is cancelled, only the motor data is written, and P971 is
                // still set to 1.
                Dialogs dialogs = Run(drive, text => DialogResult.Cancel);
                Assert.Equal("宏参数设置未成功，电机参数设置完成", dialogs.Last);
                Assert.Equal("400", drive.Held("P304[0]"));
                Assert.Null(drive.Held("P15[0]"));
                Assert.Null(drive.Held("P1910[0]"));
                Assert.Equal("1", drive.Held("P971[0]"));
            }
        }

        [Fact]
        public void WritesNothingToADriveWithAFault()
        {
            // A seeded r2139 of 0x8 counts as a fault, so the run stops before its first write.
            using (var drive = new DriveRig("g120xa.seed", "r2139 U16 0x8"))
            {
                Dialogs dialogs = Run(drive);
                Assert.Equal("请复位故障", dialogs.Last);
                Assert.Empty(drive.Changes);
            }
        }

        [Fact]
        public void WritesThePresetOfMacro202()
        {
            using (var drive = new DriveRig("g120xa.seed"))
            {
                Dialogs dialogs = Run(drive, DeclineIdentification, "G120XA_Device_List_202.xlsm");
                Assert.Equal("参数设置完成", dialogs.Last);
                Assert.Equal("51", drive.Held("P15[0]"));
                // Held gives values in decimal, so 0x082AFC08 is compared as 137034760.
                Assert.Equal((0x082AFC08u).ToString(), drive.Held("P1055[0]"));
                Assert.Equal((0x082AFC08u).ToString(), drive.Held("P1056[0]"));
                Assert.Equal((0x082AFC00u).ToString(), drive.Held("P840[0]"));
                Assert.Equal((0x082AFC02u).ToString(), drive.Held("P848[0]"));
                Assert.Equal((0x003FFC01u).ToString(), drive.Held("P2051[0]"));
                Assert.Equal("6", drive.Held("P2020[0]"));
                Assert.Equal("100", drive.Held("P2040[0]"));
                Assert.Equal("1500", drive.Held("P1082[0]"));
            }
        }

        [Fact]
        public void StopsWhenAPresetWriteIsRefused()
        {
            // A 16-bit P844 echoes only part of the 32-bit value written to it.
            using (var drive = new DriveRig("g120xa.seed", "p844 I16 0"))
            {
                Dialogs dialogs = Run(drive, DeclineIdentification, "G120XA_Device_List_202.xlsm");
                Assert.Equal("参数P844_202OK写入失败", dialogs.Last);
                // The presets after the refused P844 are never written.
                Assert.Null(drive.Held("P848[0]"));
            }
        }

        [Fact]
        public void SendsNothingOfAnEarlierRunThatStopped()
        {
            // A 32-bit P1910 answers with its value where the 16-bit write put it, so that write fails.
            using (var drive = new DriveRig("g120xa.seed", "p1910 U32 0"))
            {
                var tuning = new Onebuttontuing();
                Assert.Equal("参数P1910写入失败", Run(drive, null, tuning: tuning).Last);
                // Changes from the first run are counted so that only those of the second run are
                // searched for leftovers.
                int before = drive.Changes.Count;
                Assert.Equal("参数设置完成", Run(drive, DeclineIdentification, tuning: tuning).Last);
                Assert.DoesNotContain(drive.Changes.Skip(before), c => c.StartsWith("P840[0]") || c.StartsWith("P1910[0]"));
            }
        }

        [Fact]
        public void StopsWhenTheDeviceListCannotBeRead()
        {
            using (var drive = new DriveRig("g120xa.seed"))
            using (var dialogs = new Dialogs())
            {
                // No device list is placed here, so binding fails and nothing reaches the drive.
                new Onebuttontuing().OneButtonTuning(drive.HostPort);
                Assert.StartsWith("数据绑定 Excel 失败！失败原因：", dialogs.Last);
                Assert.Empty(drive.Changes);
            }
        }
    }
}
