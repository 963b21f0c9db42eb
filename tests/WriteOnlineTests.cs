using System.Linq;
using System.Windows.Forms;
using G120XA_WriteOnline;
using Xunit;

namespace Tests
{
    public class WriteOnlineTests
    {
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
                Assert.Equal("1475.250", label.Text);

                value.Text = "abc";
                change.PerformClick();
                Assert.Equal("请检查数据格式", dialogs.Texts.First());
                Assert.Empty(drive.Changes);

                value.Text = "1234.5";
                change.PerformClick();
                Assert.Equal("设置成功", dialogs.Last);
                Assert.Equal(new[] { "P1082[0] = 1234.5 (DO 2)" }, drive.Changes);
                Assert.Equal("1234.500", label.Text);

                Ui.Field<Button>(form, "button4").PerformClick();
                Assert.Equal("参数保存成功", dialogs.Last);
                Assert.Equal("P971[0] = 1 (DO 1)", drive.Changes.Last());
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
                Assert.Equal("0.00", Ui.Field<Label>(form, "label1").Text);
                form.Close();
            }
        }
    }
}
