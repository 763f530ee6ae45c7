/*
 * Checks that the filter combo box and its panels change both the selected page's stored
 * properties and the preview. Each test scans one page, selects it, picks filters or moves their
 * controls inside Ui.Run, and compares copies of program.Preview.realimage before and after with
 * Program.Difference against a threshold of 0.2. The stored value of each control is read back
 * through program.Column for that page.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace zeus.Tests
{
    /// <summary>The filter box, its intensities and the panels of Custom, Gaussian blur and USM.</summary>
    public class FilterTests
    {
        [Fact]
        public void EachFilterChangesThePreview()
        {
            using (Program program = new Program())
            {
                program.Scan();
                ListViewItem page = program.Select(0);
                Bitmap original = Program.Copy(program.Preview.realimage);
                // Every filter in the list must change the preview; CUSTOM is exempt below.
                foreach (FILTER filter in new[] { FILTER.BLUR, FILTER.BLURMORE, FILTER.CUSTOM, FILTER.DETAILENHANCEMENT, FILTER.EDGEENHANCEMENT, FILTER.GUSSIANBLUR, FILTER.LUMINOSITY, FILTER.USM })
                {
                    Ui.Run(() => program.Control<ComboBox>("filterComboBox").SelectedValue = (int)filter);
                    // The page's filter column holds the filter's number as text.
                    Assert.Equal(((int)filter).ToString(), program.Column(page, IMAGEPROPERTY.IP_FILTER));
                    if (filter != FILTER.CUSTOM)
                    {
                        // The custom matrix leaves the page as it is until its weights change. The
                        // preview shows the small test page enlarged, which softens the sharpening.
                        Assert.True(Program.Difference(original, Program.Copy(program.Preview.realimage)) > 0.2, filter.ToString());
                    }
                }
            }
        }

        /// <summary>Moves a trackbar of a filter panel and lets go of it, as a user does.</summary>
        private static void DragTrackBar(Form panel, string name, int value)
        {
            // Setting Value alone does not stand for a release, so the panel's trackbar_MouseUp
            // handler is called by name with a left-button event.
            Ui.Run(() =>
            {
                TrackBar trackBar = Ui.Get<TrackBar>(panel, name);
                trackBar.Value = value;
                Ui.Call(panel, "trackbar_MouseUp", trackBar, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            });
        }

        [Fact]
        public void IntensitiesAndFilterPanelsChangeThePreview()
        {
            using (Program program = new Program())
            {
                program.Scan();
                ListViewItem page = program.Select(0);
                ComboBox filters = program.Control<ComboBox>("filterComboBox");

                Ui.Run(() => filters.SelectedValue = (int)FILTER.LUMINOSITY);
                // The luminosity intensity trackbar is visible only once that filter is chosen.
                Assert.True(Ui.Run(() => program.Control<TrackBar>("filterLuminosityIntensityTrackBar").Visible));
                Bitmap before = Program.Copy(program.Preview.realimage);
                Ui.Run(() => program.Control<TrackBar>("filterLuminosityIntensityTrackBar").Value = 3);
                Assert.Equal("3", program.Column(page, IMAGEPROPERTY.IP_FILTER_LUMINOSITY_INTENSITY));
                Assert.True(Program.Difference(before, Program.Copy(program.Preview.realimage)) > 0.2);

                Ui.Run(() => filters.SelectedValue = (int)FILTER.DETAILENHANCEMENT);
                before = Program.Copy(program.Preview.realimage);
                Ui.Run(() => program.Control<NumericUpDown>("filterDetailEnhNumberUpDown").Value = 12);
                Assert.Equal("12", program.Column(page, IMAGEPROPERTY.IP_FILTER_DETAIL_ENH_INTENSITY));
                Assert.True(Program.Difference(before, Program.Copy(program.Preview.realimage)) > 0.2);

                Ui.Run(() => filters.SelectedValue = (int)FILTER.CUSTOM);
                Assert.True(Ui.Run(() => program.Control<Panel>("filterpanel_custom").Visible));
                before = Program.Copy(program.Preview.realimage);
                FilterCustom custom = program.Control<FilterCustom>("filtercustomForm");
                // Entry 13 of the custom form's weight array is checked through the
                // IP_FILTER_CUSTOM_WEIGHT_23 column.
                Ui.Run(() => Ui.Get<NumericUpDown[]>(custom, "weightnumericUpDowns")[13].Value = -1);
                Assert.Equal("-1", program.Column(page, IMAGEPROPERTY.IP_FILTER_CUSTOM_WEIGHT_23));
                Assert.True(Program.Difference(before, Program.Copy(program.Preview.realimage)) > 0.2);

                Ui.Run(() => filters.SelectedValue = (int)FILTER.GUSSIANBLUR);
                // Choosing Gaussian blur shows its panel and hides the custom one, so only one
                // filter panel is visible at a time.
                Assert.True(Ui.Run(() => program.Control<Panel>("filterpanel_gaussian").Visible && !program.Control<Panel>("filterpanel_custom").Visible));
                FilterGaussianBlur gaussian = program.Control<FilterGaussianBlur>("filtergaussianblurForm");
                before = Program.Copy(program.Preview.realimage);
                DragTrackBar(gaussian, "strengthtrackBar", 8);
                Assert.Equal("8", program.Column(page, IMAGEPROPERTY.IP_FILTER_GB_STRENGTH));
                Assert.True(Program.Difference(before, Program.Copy(program.Preview.realimage)) > 0.2);
                // Shown without a page, the panel's controls change no page.
                Ui.Run(() => { ListViewItem none = null; DDPanBox.DDPanBox preview = program.Preview; gaussian.FilterGaussianBlur_Shown(ref none, ref preview); });
                DragTrackBar(gaussian, "strengthtrackBar", 5);
                // With no page given, the drag to 5 leaves the page's stored strength at 8.
                Assert.Equal("8", program.Column(page, IMAGEPROPERTY.IP_FILTER_GB_STRENGTH));

                Ui.Run(() => filters.SelectedValue = (int)FILTER.USM);
                Assert.True(Ui.Run(() => program.Control<Panel>("filterpanel_sharpen").Visible));
                FilterUSM usm = program.Control<FilterUSM>("filterusmForm");
                before = Program.Copy(program.Preview.realimage);
                // USM strength 500 is stored as the text "500".
                DragTrackBar(usm, "strengthtrackBar", 500);
                Assert.Equal("500", program.Column(page, IMAGEPROPERTY.IP_FILTER_USM_STRENGTH));
                Assert.True(Program.Difference(before, Program.Copy(program.Preview.realimage)) > 0.2);
            }
        }
    }
}
