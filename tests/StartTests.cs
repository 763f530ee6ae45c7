using System.Windows.Forms;
using Xunit;

namespace zeus.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainWindowOpensWithTheScannerFound()
        {
            Ui.Run(() =>
            {
                MainForm form = new MainForm();
                form.Show();
                Assert.True(Ui.WaitFor(() => form.Visible));
                NTwain.TwainSession twain = Ui.Get<NTwain.TwainSession>(form, "_twain");
                Assert.Equal(4, twain.State);
                Assert.True(Ui.Get<Button>(form, "scanBtn").Enabled);
                form.Close();
            });
        }
    }
}
