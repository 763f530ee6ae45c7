/*
 * Tests the thumbnail list by calling the main form's private handlers, such as
 * thumbnailView_KeyDown, thumbnailView_ColumnClick and WndProc, through Ui.Call inside Ui.Run, as
 * the keyboard, a column header or the window menu would. The checks cover the items, their groups
 * and sorting, the thumbnail image list, the raw files on disk, and the dialogs or files the menu
 * commands reach.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace zeus.Tests
{
    /// <summary>The thumbnail list: keys, grouping, and the window menu's Help and About.</summary>
    public class ListTests
    {
        [Fact]
        public void CtrlASelectsAllAndDeleteRemovesTheSelectedPagesWithTheirRawFiles()
        {
            using (Program program = new Program())
            {
                program.Scan(3);
                Ui.Run(() => Ui.Call(program.Form, "thumbnailView_KeyDown", program.Thumbnails, new KeyEventArgs(Keys.Control | Keys.A)));
                Assert.Equal(3, Ui.Run(() => program.Thumbnails.SelectedItems.Count));
                // Selecting pages 0 and 2 leaves the middle page, named 000002, as the only one
                // kept.
                ListViewItem first = program.Select(0, 2);
                // The raw file path joins the thumbnails folder, the page's raw file name and
                // ".raw", with backslashes turned into forward slashes.
                string raw = Path.Combine((string)Program.Settings["MAIN_ThumbnailsPath"], program.Column(first, IMAGEPROPERTY.RAW_FILENAME) + ".raw").Replace('\\', '/');
                Ui.Run(() => Ui.Call(program.Form, "thumbnailView_KeyDown", program.Thumbnails, new KeyEventArgs(Keys.Delete)));
                Assert.Equal(1, Ui.Run(() => program.Thumbnails.Items.Count));
                Assert.Equal("000002", Ui.Run(() => program.Thumbnails.Items[0].Text));
                Assert.False(File.Exists(raw));
                // Deleting pages also removes their images from the thumbnail image list, leaving
                // one.
                Assert.Equal(1, Ui.Run(() => program.Control<ImageList>("thumbnailImageList").Images.Count));
            }
        }

        [Fact]
        public void ClickingAColumnGroupsThePagesByItsValue()
        {
            using (Program program = new Program())
            {
                program.Scan(2);
                Ui.Run(() =>
                {
                    // Both pages share one creation date value, so grouping by it gives one group
                    // of two.
                    Ui.Call(program.Form, "thumbnailView_ColumnClick", program.Thumbnails, new ColumnClickEventArgs((int)IMAGEPROPERTY.CREATE_DATE));
                    Assert.Equal(1, program.Thumbnails.Groups.Count);
                    Assert.Equal(2, program.Thumbnails.Groups[0].Items.Count);
                    Assert.Equal(SortOrder.Ascending, program.Thumbnails.Sorting);
                    // A second click on the same column flips the order to descending.
                    Ui.Call(program.Form, "thumbnailView_ColumnClick", program.Thumbnails, new ColumnClickEventArgs((int)IMAGEPROPERTY.CREATE_DATE));
                    Assert.Equal(SortOrder.Descending, program.Thumbnails.Sorting);
                    // A different column starts again ascending; the two page names differ, so
                    // there are two groups.
                    Ui.Call(program.Form, "thumbnailView_ColumnClick", program.Thumbnails, new ColumnClickEventArgs((int)IMAGEPROPERTY.IMAGE_NAME));
                    Assert.Equal(SortOrder.Ascending, program.Thumbnails.Sorting);
                    Assert.Equal(2, program.Thumbnails.Groups.Count);
                    Assert.Equal("000002", program.Thumbnails.Groups[0].Header);
                });
            }
        }

        [Fact]
        public void HelpAndAboutOpenThroughTheirWindowMenuMessages()
        {
            using (Program program = new Program())
            {
                string name = null;
                // Only the About box is handled: its name label is read and the form closed before
                // returning true.
                Ui.OnDialog = form =>
                {
                    if (!(form is AboutBox)) return false;
                    name = Ui.Get<Label>(form, "namelabel").Text;
                    form.Close();
                    return true;
                };
                // The About command arrives as a SYSCOMMAND message with the About menu ID, passed
                // straight to the form's WndProc.
                Ui.Run(() => Ui.Call(program.Form, "WndProc", Message.Create(program.Form.Handle, Constants.SYSCOMMAND, (System.IntPtr)Constants.AboutSysMenuID, System.IntPtr.Zero)));
                Assert.Equal(MDUtilities.twainAPName, name);

                // The Help command goes through the same message path; only the reference file's
                // presence is checked.
                Ui.Run(() => Ui.Call(program.Form, "WndProc", Message.Create(program.Form.Handle, Constants.SYSCOMMAND, (System.IntPtr)Constants.HelpSysMenuID, System.IntPtr.Zero)));
                // Help opens the reference beside the program with the desktop's viewer.
                Assert.True(File.Exists(Path.Combine(Application.StartupPath, "Help/Reference.pdf")));
            }
        }
    }
}
