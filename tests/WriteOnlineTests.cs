/*
 * Drives the WriteOnline form through its private controls, reached with Ui.Field, against a
 * DriveRig on the other end of the pseudo-terminal. Choosing a parameter in ParametercomboBox2
 * reads it into label1, changeButton writes textBox1, button4 saves, and button2 opens the port.
 * Dialogs answers the form's message boxes and keeps their texts for the asserts.
 */
using System.Linq;
using System.Windows.Forms;
using G120XA_WriteOnline;
using Xunit;

namespace Tests
{
    public class WriteOnlineTests
    {
        /// <summary>
        /// Returns the form after button2 has tried to open the port named in cmbPort; a failure
        /// shows only as a message box, so callers check Dialogs.
        /// </summary>
        static WriteOnline Open(string port)
        {
            var form = new WriteOnline();
            form.Show();
            Ui.Field<ComboBox>(form, "cmbPort").Text = port;
            Ui.Field<Button>(form, "button2").PerformClick();
            return form;
        }

        [Fact]
        public void ReadsWritesAndSavesAParameter()
        {
            using (var drive = new DriveRig("g120xa.seed", "p1082 Float 1475.25"))
            using (var dialogs = new Dialogs())
            {
                var form = Open(drive.HostPort);
                Assert.Equal("关闭串口", Ui.Field<Button>(form, "button2").Text);
                var label = Ui.Field<Label>(form, "label1");
                var value = Ui.Field<TextBox>(form, "textBox1");
                var change = Ui.Field<Button>(form, "changeButton");

                Ui.Field<ComboBox>(form, "ParametercomboBox2").SelectedItem = "P1082";
                // Reads are shown with three decimals: the seeded 1475.25 appears as 1475.250.
                Assert.Equal("1475.250", label.Text);

                value.Text = "abc";
                change.PerformClick();
                Assert.Equal("请检查数据格式", dialogs.Texts.First());
                // Text that is not a number is refused before anything is sent, so the drive
                // records no change.
                Assert.Empty(drive.Changes);

                value.Text = "1234.5";
                change.PerformClick();
                Assert.Equal("设置成功", dialogs.Last);
                // The form writes index 0 on DO 2 and then reads it back, so 1234.5 shows as
                // 1234.500.
                Assert.Equal(new[] { "P1082[0] = 1234.5 (DO 2)" }, drive.Changes);
                Assert.Equal("1234.500", label.Text);

                Ui.Field<Button>(form, "button4").PerformClick();
                Assert.Equal("参数保存成功", dialogs.Last);
                Assert.Equal("P971[0] = 1 (DO 1)", drive.Changes.Last());

                // The save's reply is never read; it must not put the later writes out of step.
                value.Text = "1100";
                change.PerformClick();
                value.Text = "1200";
                change.PerformClick();
                Assert.Equal("设置成功", dialogs.Last);
                // Single demands exactly one change line equal to the 1200 write.
                Assert.Single(drive.Changes, c => c == "P1082[0] = 1200 (DO 2)");
                form.Close();
            }
        }

        [Fact]
        public void ReadsAParameterChosenBeforeThePortWasOpened()
        {
            using (var drive = new DriveRig("g120xa.seed"))
            using (var dialogs = new Dialogs(text =>
            {
                // The drive answers again only once the read has timed out and OK is chosen.
                if (text == "检查数据线连接以及串口配置") drive.Pause(false);
                return DialogResult.OK;
            }))
            {
                var form = new WriteOnline();
                form.Show();
                var parameter = Ui.Field<ComboBox>(form, "ParametercomboBox2");
                parameter.SelectedItem = "P1082";
                Ui.Field<ComboBox>(form, "cmbPort").Text = drive.HostPort;
                Ui.Field<Button>(form, "button2").PerformClick();
                parameter.SelectedItem = "P1120";
                // The first selection came while the port was closed; this one, made after
                // opening, reads 10.000 from the drive.
                Assert.Equal("10.000", Ui.Field<Label>(form, "label1").Text);

                drive.Pause(true);
                parameter.SelectedItem = "P1310";
                Assert.Equal(new[] { "检查数据线连接以及串口配置" }, dialogs.Texts);
                // The read of P1310 still ends with 50.000 in the label, so it completes after the
                // timeout message has been answered.
                Assert.Equal("50.000", Ui.Field<Label>(form, "label1").Text);
                form.Close();
            }
        }

        [Fact]
        public void RefusesAReadWhileThePortIsClosed()
        {
            using (var dialogs = new Dialogs())
            {
                var form = Open("/nonexistent/port");
                Assert.Equal("串口打开失败！", dialogs.Last);
                Ui.Field<ComboBox>(form, "ParametercomboBox2").SelectedItem = "P0640";
                Assert.Equal("请先打开串口！", dialogs.Last);
                // label1 keeps its initial 0.00, with two decimals, where a value that was read
                // would show three.
                Assert.Equal("0.00", Ui.Field<Label>(form, "label1").Text);
                form.Close();
            }
        }
    }
}
