/*
 * Edits five unsharp-mask settings (mask size, strength, threshold, dark, light) that are stored
 * as text in the subitems of a ListViewItem supplied by the owner form. FilterUSM_Shown binds that
 * item and the view box, then loads each stored value into its trackbar and number box. Each
 * control's MouseUp or KeyUp goes through valuechanged, which copies the new value between the
 * paired controls and into the item's subitem. IPChanged asks the owner to reprocess the backup
 * image only when that stored text actually changed. Until FilterUSM_Shown supplies an item, no
 * input changes anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DDPanBox;

namespace zeus
{
    public partial class FilterUSM : Form
    {
        /// <summary>
        /// Owner form that runs the image processing and refreshes the display in IPChanged; set
        /// once in the constructor.
        /// </summary>
        private MainForm _Owner;
        /// <summary>
        /// Row whose subitems hold the settings as decimal text, indexed by IMAGEPROPERTY values.
        /// It is read on show and written by valuechanged, so the owner sees edits through this
        /// shared object.
        /// </summary>
        private ListViewItem _item = null;
        /// <summary>
        /// View box whose realimage_backup is the input image each time the filter is reapplied.
        /// </summary>
        private DDPanBox.DDPanBox _imageViewPicBox = null;
        /// <summary>
        /// Maps the mask trackbar position to its display text. The list index equals the trackbar
        /// value, so the six entries must cover the designer range of 0 to 5.
        /// </summary>
        private List<KeyValuePair<string, int>> masksizeList;

        public FilterUSM(MainForm owner)
        {
            // Errors raised while building the controls or the list go to a message box instead of
            // being thrown, so the form can still be created in a partly set-up state.
            try
            {
                _Owner = owner;
                InitializeComponent();

                masksizeList = new List<KeyValuePair<string, int>>();
                // For example, trackbar position 2 shows "7x7". Lookups use the list index, not
                // the int stored in each pair.
                masksizeList.Add(new KeyValuePair<string, int>("3x3" , 0));
                masksizeList.Add(new KeyValuePair<string, int>("5x5" , 1));
                masksizeList.Add(new KeyValuePair<string, int>("7x7" , 2));
                masksizeList.Add(new KeyValuePair<string, int>("9x9" , 3));
                masksizeList.Add(new KeyValuePair<string, int>("11x11 " , 4));
                masksizeList.Add(new KeyValuePair<string, int>("13x13 " , 5));

            }
            catch (Exception ex)
            {
                MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Must be called before the controls respond, since it stores the item and view box and
        /// loads their values. Setting values here raises no MouseUp or KeyUp, so loading does not
        /// trigger reprocessing.
        /// </summary>
        public void FilterUSM_Shown(ref ListViewItem item, ref DDPanBox.DDPanBox imageViewPicBox)
        {
            try
            {
                _item = item;
                _imageViewPicBox = imageViewPicBox;

                // A null item leaves the controls as they are and keeps every later handler inert.
                if (_item != null)
                {                    
                    // Convert.ToInt32 throws on non-numeric text, and TrackBar.Value throws
                    // outside Minimum to Maximum. Either one jumps to the catch, leaving the
                    // controls after the failing one unloaded.
                    masksizetrackBar.Value = Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_MASK].Text);
                    masksizelabel.Text = masksizeList[masksizetrackBar.Value].Key;

                    strengthtrackBar.Value = Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_STRENGTH].Text);
                    // The number box receives the raw subitem text, while the trackbar receives
                    // its parsed value.
                    strengthnumericUpDown.Text = _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_STRENGTH].Text;

                    thresholdtrackBar.Value = Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_THRESHOLD].Text);
                    thresholdnumericUpDown.Text = _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_THRESHOLD].Text;

                    darktrackBar.Value = Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_DARK].Text);
                    darknumericUpDown.Text = _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_DARK].Text;

                    lighttrackBar.Value = Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_LIGHT].Text);
                    lightnumericUpDown.Text = _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_LIGHT].Text;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(null, ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// All input handlers share one pattern: reprocess only when valuechanged reports that the
        /// stored value moved. A click or key that leaves the value the same costs no image work.
        /// </summary>
        private void trackbar_MouseUp(object sender, MouseEventArgs e)
        {
            if (valuechanged(sender))
            {
                IPChanged();
            }
        }

        private void trackbar_KeyUp(object sender, KeyEventArgs e) 
        {
            if (valuechanged(sender))
            {
                IPChanged();
            }
        }

        private void numericUpDown_KeyUp(object sender, KeyEventArgs e)
        {
            if(valuechanged(sender))
            {
                IPChanged();
            }
        }

        private void numericUpDown_MouseUp(object sender, MouseEventArgs e) 
        {
            if (valuechanged(sender))
            {
                IPChanged();
            }
        }

        /// <summary>
        /// A sender that matches none of the branches in valuechanged makes it return false, so
        /// this handler then does nothing.
        /// </summary>
        private void masksizecomboBox_SelectionChangeCommitted(object sender, EventArgs e)
        {
            if (valuechanged(sender))
            {
                IPChanged();
            }
        }


        /// <summary>
        /// Syncs the partner control and the stored subitem text for the sending control, returning
        /// true only when the stored value changed. Without an item from FilterUSM_Shown it
        /// changes nothing.
        /// </summary>
        private bool valuechanged(object sender)
        {
            // Stays false for unmatched senders and for values equal to the stored one.
            bool returnvalue = false;
            if (_item == null)
            {
                return returnvalue;
            }

            if( sender == strengthtrackBar)
            {
                // Trackbar branches compare against the stored text rather than the partner box,
                // so the result tells whether the item itself changed.
                if (Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_STRENGTH].Text) != strengthtrackBar.Value)
                {
                    _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_STRENGTH].Text = strengthnumericUpDown.Text = strengthtrackBar.Value.ToString();
                    returnvalue = true;
                }
            }
            else if( sender == strengthnumericUpDown)
            {
                // Number-box branches compare against the partner trackbar instead. For example,
                // box 120 with trackbar 100 writes "120" to the subitem, moves the trackbar to 120
                // and returns true.
                int value = (int)((NumericUpDown)sender).Value;
                if (value != strengthtrackBar.Value)
                {
                    // A value outside the box's own limits puts the trackbar value back into the
                    // box text and reports no change.
                    if (value > strengthnumericUpDown.Maximum || value < strengthnumericUpDown.Minimum)
                    {
                        strengthnumericUpDown.Text = strengthtrackBar.Value.ToString();
                    }
                    else
                    {
                        _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_STRENGTH].Text = value.ToString();
                        // Setting the trackbar Value from code raises no MouseUp or KeyUp, so this
                        // does not re-enter valuechanged.
                        strengthtrackBar.Value = value;
                        returnvalue = true;
                    }
                }
            }
            else if( sender == thresholdtrackBar)
            {
                if (Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_THRESHOLD].Text) != thresholdtrackBar.Value)
                {
                    _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_THRESHOLD].Text = thresholdnumericUpDown.Text = thresholdtrackBar.Value.ToString();
                    returnvalue = true;
                }
            }
            else if (sender == thresholdnumericUpDown)
            {
                int value = (int)((NumericUpDown)sender).Value;
                if (value != thresholdtrackBar.Value)
                {
                    if (value > thresholdnumericUpDown.Maximum || value < thresholdnumericUpDown.Minimum)
                    {
                        thresholdnumericUpDown.Text = thresholdtrackBar.Value.ToString();
                    }
                    else
                    {
                        _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_THRESHOLD].Text = value.ToString();
                        thresholdtrackBar.Value = value;
                        returnvalue = true;
                    }
                }
            }
             else if( sender == darktrackBar)
            {
                if (Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_DARK].Text) != darktrackBar.Value)
                {
                    _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_DARK].Text = darknumericUpDown.Text = darktrackBar.Value.ToString();
                    returnvalue = true;
                }
            }
            else if (sender == darknumericUpDown)
            {
                int value = (int)((NumericUpDown)sender).Value;
                if (value != darktrackBar.Value)
                {
                    if (value > darknumericUpDown.Maximum || value < darknumericUpDown.Minimum)
                    {
                        darknumericUpDown.Text = darktrackBar.Value.ToString();
                    }
                    else
                    {
                        _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_DARK].Text = value.ToString();
                        darktrackBar.Value = value;
                        returnvalue = true;
                    }
                }
            }
             else if( sender == lighttrackBar)
            {
                if (Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_LIGHT].Text) != lighttrackBar.Value)
                {
                    _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_LIGHT].Text = lightnumericUpDown.Text = lighttrackBar.Value.ToString();
                    returnvalue = true;
                }
            }
            else if (sender == lightnumericUpDown)
            {
                int value = (int)((NumericUpDown)sender).Value;
                if (value != lighttrackBar.Value)
                {
                    if (value > lightnumericUpDown.Maximum || value < lightnumericUpDown.Minimum)
                    {
                        lightnumericUpDown.Text = lighttrackBar.Value.ToString();
                    }
                    else
                    {
                        _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_LIGHT].Text = value.ToString();
                        lighttrackBar.Value = value;
                        returnvalue = true;
                    }
                }
            }
             else if( sender == masksizetrackBar)
            {
                // Mask size has no number box, so the label is refreshed from masksizeList
                // instead. For example, trackbar value 4 shows masksizeList[4].Key.
                if (Convert.ToInt32(_item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_MASK].Text) != masksizetrackBar.Value)
                {
                    _item.SubItems[(int)IMAGEPROPERTY.IP_FILTER_USM_MASK].Text = masksizetrackBar.Value.ToString();
                    masksizelabel.Text = masksizeList[ masksizetrackBar.Value].Key;
                    returnvalue = true;
                }
            }

            return returnvalue; 
        }

        /// <summary>
        /// Reapplies the settings: IPProcessing receives the item with its updated subitems and the
        /// backup image, and its result goes to UpdateimageViewPicBoxImage. A failure is shown as a
        /// warning, and the subitem values already written stay as they are.
        /// </summary>
        private void IPChanged()
        {
            try
            {
                // Repeats the null-item guard of valuechanged, so a call made before
                // FilterUSM_Shown does no processing.
                if (_item != null)
                {
                    _Owner.UpdateimageViewPicBoxImage(_Owner.IPProcessing(_item, _imageViewPicBox.realimage_backup, false, false));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
