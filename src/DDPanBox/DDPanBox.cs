/*
 * Shows a large raw image file in a Windows Forms control with panning, zooming and quarter turns,
 * using two image layers. A screen-sized preview (_move_image, a rotated clone of _fit_image) is
 * painted while the view moves, and a crop read at the chosen scale (_real_image) is painted once
 * it settles. imagechanged must run first: it parses the header and any embedded tile tables,
 * builds the preview and sets both scales. Scale, rotation, reset, mouse, key and resize handlers
 * then move or resize _move_drawrect and clamp it with updatemoverect, and the settled view is
 * reloaded through updaterealimage. getimagefromrawfile maps the viewport back to unrotated
 * full-resolution pixels and reads them from embedded tiles or raw data, and the owner's
 * UpdateNaviCropRect is called after panning, zooming and resizing.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace DDPanBox
{
    /// <summary>
    /// State is split between the preview layer (_move_* fields, measured in preview pixels) and
    /// the real layer (_real_* fields, measured in the loaded crop's pixels), and _ismoving decides
    /// which of the two OnPaint shows.
    /// </summary>
    public class DDPanBox : System.Windows.Forms.Control
    {
        /// <summary>
        /// Does the owner-side image work this control relies on: resizing from raw data, reading
        /// crop areas, rectangle scaling and IPProcessing. It is also told through
        /// UpdateNaviCropRect when the viewport moves.
        /// </summary>
        private zeus.MainForm _Owner = null;

        /// <summary>
        /// True only between a left press inside _real_paintrect and the next mouse up; the
        /// arrow-key and wheel paths also clear it.
        /// </summary>
        private bool dragging;
        /// <summary>
        /// Mouse position at press plus the viewport origin at that time, so subtracting the
        /// current mouse position yields the new origin. Example: a press at (100,50) with origin
        /// (30,20) stores (130,70); moving to (90,50) sets the origin to (40,20).
        /// </summary>
        private PointF start = new PointF();
        private PointF move = new PointF();
        private string _rawfilename = null;
        /// <summary>
        /// Header read from offset 0 of the raw file; dwWidth and dwHeight are the full-resolution
        /// size used by the scale math, and cVerMajor 2 or higher means scale records may follow
        /// the pixel data.
        /// </summary>
        private zeus.SD_MiiRawImgHeader _stMiiRawImgHeader = new zeus.SD_MiiRawImgHeader();
        /// <summary>
        /// Number of scale-info records read after the pixel data; 0 leaves the option mask and
        /// offset tables unset.
        /// </summary>
        private ushort _wScaleOptionCount = 0;
        /// <summary>
        /// Bitmask of embedded scale images: bit 1 selects 100%, 2 selects 50%, 4 selects 25% and 8
        /// selects 12.5%, the same order in which the offset tables are read and the bits tested in
        /// getfitimage and getimagefromrawfile.
        /// </summary>
        private uint _dwScaleOptionNumber = 0;
        /// <summary>
        /// Slice layout for each scale, filled from the record whose dwScaleImageIndex matches; a
        /// scale with no record keeps a default-constructed value.
        /// </summary>
        private zeus.SD_MiiScaleImageInfo _stMiiScaleImageInfo_100 = new zeus.SD_MiiScaleImageInfo();
        private zeus.SD_MiiScaleImageInfo _stMiiScaleImageInfo_50 = new zeus.SD_MiiScaleImageInfo();
        private zeus.SD_MiiScaleImageInfo _stMiiScaleImageInfo_25 = new zeus.SD_MiiScaleImageInfo();
        private zeus.SD_MiiScaleImageInfo _stMiiScaleImageInfo_12_5 = new zeus.SD_MiiScaleImageInfo();
        /// <summary>
        /// Offset tables, one list per c index (vertical band) holding one four-byte file position
        /// per r index; initparam nulls them and only a set bit in the option mask reads them
        /// again.
        /// </summary>
        private ArrayList _alScale_100_offset = new ArrayList();
        private ArrayList _alScale_50_offset = new ArrayList();
        private ArrayList _alScale_25_offset = new ArrayList();
        private ArrayList _alScale_12_5_offset = new ArrayList();

        /// <summary>
        /// When true OnPaint draws the preview region, when false the loaded crop; drags, arrow
        /// keys, wheel scrolling and the UpdateNaviCropRect-side move set it, and updaterealimage
        /// clears it.
        /// </summary>
        private bool _ismoving = false;
        /// <summary>
        /// Crop shown when idle: the owner's IPProcessing result in updaterealimage, or a plain
        /// clone of _real_image_backup in reset.
        /// </summary>
        private Image _real_image = null;
        /// <summary>
        /// Crop produced by getimagefromrawfile before owner processing, kept so reset can show it
        /// again without another file read.
        /// </summary>
        private Image _real_image_backup = null;
        /// <summary>
        /// Unrotated image sized for the primary screen's working area, built once per file by
        /// getfitimage; the preview and the fit-mode crop both come from it.
        /// </summary>
        private Image _fit_image = null;
        /// <summary>
        /// Rotated clone of _fit_image; _move_drawrect is measured in its pixels, so any size read
        /// from it already includes the turn.
        /// </summary>
        private Image _move_image = null;
        /// <summary>
        /// Set when scale -1 (fit to control) is requested; then both scales are recomputed from
        /// the control size on resize and rotation.
        /// </summary>
        private bool _isfitimage = false;
        /// <summary>
        /// Requested output scale relative to full resolution, or in fit mode the factor that fits
        /// _fit_image into the control.
        /// </summary>
        private float _real_scale = 1;
        /// <summary>
        /// Screen pixels per preview pixel. In fit mode it equals _real_scale; otherwise it is
        /// _real_scale times full size over preview size.
        /// </summary>
        private float _move_scale = 1;
        /// <summary>
        /// Source rectangle for OnPaint when magnifying above scale 1; getimagefromrawfile swaps
        /// its sides for quarter turns.
        /// </summary>
        private RectangleF _real_drawrect = new RectangleF();       // real_image size
        /// <summary>
        /// Viewport into the preview: its size is the client size divided by _move_scale, and
        /// updatemoverect keeps it inside the preview.
        /// </summary>
        private RectangleF _move_drawrect = new RectangleF();       // move_image size 
        private RectangleF _real_paintrect = new RectangleF();      // paint real_image rectangle
        private RectangleF _move_paintrect = new RectangleF();      // paint move_image rectangle
        /// <summary>
        /// These values are also cast straight to RotateFlipType, whose members 0 to 3 are the
        /// plain clockwise turns without flipping.
        /// </summary>
        private int _rotate = 0;                                    //0:no, 1: 90, 2: 180, 3: 270  

        /// <summary>
        /// AllPaintingInWmPaint with OptimizedDoubleBuffer puts all drawing in OnPaint on a buffer;
        /// every rectangle starts at the client rectangle until a file is loaded.
        /// </summary>
        public DDPanBox()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            _move_drawrect = ClientRectangle;
            _move_paintrect = ClientRectangle;
            _real_drawrect = ClientRectangle;
            _real_paintrect = ClientRectangle;
            MouseDown += new MouseEventHandler(panBox_MouseDown);
            MouseMove += new MouseEventHandler(panBox_MouseMove);
            MouseUp += new MouseEventHandler(panBox_MouseUp);
            MouseWheel += new MouseEventHandler(panBox_MouseWheel);
            MouseClick += new MouseEventHandler(panBox_MouseClick);
            MouseDoubleClick += new MouseEventHandler(panBox_MouseDoubleClick);
            Resize += new EventHandler(panBox_Resize);
        }

        /// <summary>
        /// Write-only; it must be set before imagechanged, because getfitimage returns null without
        /// an owner and imagechanged then returns false.
        /// </summary>
        public zeus.MainForm Owner
        {
            set { _Owner = value; }
        }

        /// <summary>
        /// Loads a new file with scale (-1 for fit to control) and rotate 0 to 3. Returns false if
        /// the header read fails or no fit image is built; any exception shows a message box and
        /// returns false. Order matters: initparam clears old state, the header and tile tables
        /// must be read before getfitimage tests the 12.5% bit, and the preview must exist before
        /// updaterealimage maps its viewport to full resolution.
        /// </summary>
        public bool imagechanged(string rawfilename,float scale,int rotate)
        {
            try
            {
                if (zeus.Log.Islog)
                {
                    zeus.Log.EscapeChar("\n\n");
                    zeus.Log.Write("imagechanged Start");
                    zeus.Log.Write(string.Format("imagechanged : rawfilenamee = {0}",rawfilename));
                }
                // initparam resets _rotate to 0 as well, so the requested rotation is stored after
                // it.
                initparam();
                _rawfilename = rawfilename;
                _rotate = rotate;

                if (!getparamfromrawfile())
                {
                    zeus.Log.Write("imagechanged End : getparamfromrawfile() return false)");
                    return false;
                }
                
                _fit_image = getfitimage(_rawfilename, _stMiiRawImgHeader);
                if (_fit_image == null)
                {
                    zeus.Log.Write("imagechanged End : getfitimage() return null");
                    return false;
                }

                // Fit mode sizes the turned fit image to the control. Example: a 1800x1000 fit
                // image in a 900x600 control at rotate 0 gives min(0.5, 0.6) = 0.5.
                if (scale == -1)
                {
                    _isfitimage = true;
                    _real_scale = getscale(1, this.Width, this.Height, _fit_image.Width, _fit_image.Height, _rotate);
                }
                else
                {
                    _isfitimage = false;
                    _real_scale = scale;
                }
                // The preview is a rotated copy, so _fit_image stays unrotated for getscale,
                // getimagefromrawfile and later rotations.
                _move_image = (Image)_fit_image.Clone();
                if (_move_image == null)
                {
                    zeus.Log.Write("imagechanged End : _move_image is null");
                    return false;
                }
                _move_image.RotateFlip((RotateFlipType)rotate);
                
                if (_isfitimage)
                {
                    _move_scale = _real_scale;
                }
                else
                {
                    // The preview is already turned and getscale swaps its size back for quarter
                    // turns, so the result is _real_scale times full size over fit size in any
                    // orientation. Example: raw 20000x10000, preview 2000x1000 and scale 0.5 give
                    // 5.
                    _move_scale = getscale(_real_scale, _stMiiRawImgHeader.dwWidth, _stMiiRawImgHeader.dwHeight, _move_image.Width, _move_image.Height, _rotate);
                }

                if (_move_image != null)
                {
                    // Keeps the viewport origin and sizes it to what the client can show: at
                    // _move_scale 5 an 800x600 client covers 160x120 preview pixels, which
                    // updatemoverect then clamps to the preview.
                    _move_drawrect = new RectangleF(_move_drawrect.Location.X, _move_drawrect.Location.Y, this.ClientRectangle.Width / _move_scale, this.ClientRectangle.Height / _move_scale);
                    updatemoverect();
                    this.Refresh();
                    if(_Owner != null)  _Owner.UpdateNaviCropRect();
                }

                // Reads the crop for the new viewport at _real_scale and repaints with it.
                updaterealimage();
                zeus.Log.Write("imagechanged End");
                zeus.Log.EscapeChar("\n\n");
                return true;
            }
            catch(Exception ex)
            {
                zeus.Log.Write("imagechanged End");
                zeus.Log.EscapeChar("\n");   
                MessageBox.Show(null, "imagechanged error:" + ex.Message, zeus.MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Applies a new scale, -1 meaning fit to control. It returns at once when fit mode is
        /// requested again or the same explicit scale is repeated, since each pass below ends in a
        /// file read.
        /// </summary>
        public void scalechanged(float scalevalue)
        {
            if (scalevalue == -1)
            {
                if (_isfitimage) return;
            }
            else
            {
                if (_real_scale == scalevalue) return;
            }
            
            if (scalevalue == -1)
            {
                _isfitimage = true;
                if (_fit_image != null)
                {
                    // Without a fit image the scale falls back to 1.
                    _real_scale = getscale(1, this.Width, this.Height, _fit_image.Width, _fit_image.Height, _rotate);
                }
                else _real_scale = 1;
            }
            else
            {
                _isfitimage = false;
                _real_scale = scalevalue;
            }

            // Same preview-scale rule as imagechanged: equal to _real_scale in fit mode, otherwise
            // scaled by full size over preview size.
            if (_move_image != null)
            {
                if (_isfitimage)
                {
                    _move_scale = _real_scale;
                }
                else
                {
                    _move_scale = getscale(_real_scale, _stMiiRawImgHeader.dwWidth, _stMiiRawImgHeader.dwHeight, _move_image.Width, _move_image.Height, _rotate);
                }
            }

            // The viewport is resized to the new scale and clamped, and UpdateNaviCropRect runs
            // before updaterealimage reads the new crop.
            if (_move_image != null)
            {
                _move_drawrect = new RectangleF(_move_drawrect.Location.X, _move_drawrect.Location.Y, this.ClientRectangle.Width / _move_scale, this.ClientRectangle.Height / _move_scale);
                updatemoverect();
                this.Refresh();
                if (_Owner != null) _Owner.UpdateNaviCropRect();
            }

            updaterealimage();
        }

        /// <summary>
        /// Turns the existing preview from _rotate to finalrotate by the clockwise difference
        /// instead of rebuilding it from _fit_image. Example: from 1 (90) to 0 needs another 270,
        /// from 3 to 1 needs 180, and from 0 the target value itself is the turn.
        /// </summary>
        public void rotatechanged(int finalrotate)
        {
            if (_rotate == finalrotate) return;

            switch (_rotate)
            {
                case 0:
                    _move_image.RotateFlip((RotateFlipType)finalrotate);
                    break;
                case 1:
                    switch (finalrotate)
                    {
                        case 0:
                            _move_image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                        case 2:
                            _move_image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case 3:
                            _move_image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                    }
                    break;
                case 2:
                    switch (finalrotate)
                    {
                        case 0:
                            _move_image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case 1:
                            _move_image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                        case 3:
                            _move_image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                    }
                    break;
                case 3:
                    switch (finalrotate)
                    {
                        case 0:
                            _move_image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case 1:
                            _move_image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case 2:
                            _move_image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                    }
                    break;
                default:
                    break;
            }
            _rotate = finalrotate;

            // Only fit mode rescales here: at a fixed scale the full-size-over-preview ratio is
            // the same in either orientation, so _move_scale stays valid.
            if (_isfitimage)
            {
                if (_fit_image != null)
                {
                    _real_scale = getscale(1, this.Width, this.Height, _fit_image.Width, _fit_image.Height, _rotate);
                    _move_scale = _real_scale;
                }
            }

            // The viewport is resized and clamped against the turned preview, whose width and
            // height swap after a quarter turn; the origin is kept, so it now lies on a different
            // part of the image.
            if (_move_image != null)
            {
                _move_drawrect = new RectangleF(_move_drawrect.Location.X, _move_drawrect.Location.Y, this.ClientRectangle.Width / _move_scale, this.ClientRectangle.Height / _move_scale);
                updatemoverect();
            }

            // No Refresh or UpdateNaviCropRect call happens here; the repaint comes from
            // updaterealimage after a successful read.
            updaterealimage();
        }

        /// <summary>
        /// Returns to finalrotate and scalevalue and shows the unprocessed crop. When both already
        /// match, it only replaces _real_image with a fresh clone of _real_image_backup; otherwise
        /// it turns the preview by the clockwise difference, recomputes the scales and reads a new
        /// crop first. Unlike updaterealimage, the owner's IPProcessing is not applied.
        /// </summary>
        public void reset(int finalrotate,float scalevalue)
        {
            if (_move_image == null || _real_image_backup == null || _real_image == null)
            {
                return;
            }

            // In fit mode _real_scale holds the computed fit factor, so a scalevalue of -1 does
            // not match it and the reload path runs.
            if (_rotate != finalrotate || _real_scale != scalevalue)
            {
                switch (_rotate)
                {
                    case 0:
                        _move_image.RotateFlip((RotateFlipType)finalrotate);
                        break;
                    case 1:
                        switch (finalrotate)
                        {
                            case 0:
                                _move_image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                break;
                            case 2:
                                _move_image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                break;
                            case 3:
                                _move_image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                break;
                        }
                        break;
                    case 2:
                        switch (finalrotate)
                        {
                            case 0:
                                _move_image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                break;
                            case 1:
                                _move_image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                break;
                            case 3:
                                _move_image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                break;
                        }
                        break;
                    case 3:
                        switch (finalrotate)
                        {
                            case 0:
                                _move_image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                                break;
                            case 1:
                                _move_image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                                break;
                            case 2:
                                _move_image.RotateFlip(RotateFlipType.Rotate270FlipNone);
                                break;
                        }
                        break;
                    default:
                        break;
                }
                _rotate = finalrotate;

                if (scalevalue == -1)
                {
                    _isfitimage = true;
                    if (_fit_image != null)
                    {
                        _real_scale = getscale(1, this.Width, this.Height, _fit_image.Width, _fit_image.Height, _rotate);
                    }
                    else _real_scale = 1;
                }
                else
                {
                    _isfitimage = false;
                    _real_scale = scalevalue;
                }


                if (_move_image != null)
                {
                    if (_isfitimage)
                    {
                        _move_scale = _real_scale;
                    }
                    else
                    {
                        _move_scale = getscale(_real_scale, _stMiiRawImgHeader.dwWidth, _stMiiRawImgHeader.dwHeight, _move_image.Width, _move_image.Height, _rotate);
                    }
                }

                if (_move_image != null)
                {
                    _move_drawrect = new RectangleF(_move_drawrect.Location.X, _move_drawrect.Location.Y, this.ClientRectangle.Width / _move_scale, this.ClientRectangle.Height / _move_scale);
                    updatemoverect();
                }

                // A failed read returns before the clone, leaving the previous image on screen.
                if (!getimagefromrawfile(_rawfilename, _move_image, _move_drawrect, _real_scale, _rotate, _stMiiRawImgHeader))
                {
                    return;
                }
            }

            // A clone, so _real_image can later be replaced or processed while the backup stays
            // available for another reset.
            _real_image = (Image)_real_image_backup.Clone();

            this.Refresh();
        }

        /// <summary>
        /// Moves the viewport to match a crop box given in another picture's coordinates. The box
        /// is first made relative to that picture's image rectangle, and the owner's
        /// CalculatesizetoscaleF converts it from that image size to the preview's longer side. The
        /// preview is shown at once; updatemoverect is not called and no full-resolution crop is
        /// read here.
        /// </summary>
        public void move_drawrectchangedbynavipicbox(RectangleF naviPic_DrawRect, RectangleF naviPic_ImgRect)
        {
            if (_move_image != null)
            {
                _ismoving = true;
                _move_drawrect = _Owner.CalculatesizetoscaleF(naviPic_ImgRect.Width, naviPic_ImgRect.Height, new RectangleF(naviPic_DrawRect.Location.X - naviPic_ImgRect.Location.X, naviPic_DrawRect.Location.Y - naviPic_ImgRect.Location.Y, naviPic_DrawRect.Size.Width, naviPic_DrawRect.Size.Height), _move_image.Width > _move_image.Height ? _move_image.Width : _move_image.Height);
                this.Refresh();
            }
        }

        /// <summary>
        /// Bitmask of embedded scale images in the loaded file; 0 when the file has no scale
        /// records.
        /// </summary>
        public uint ScaleOptionNumber
        {
            get { return _dwScaleOptionNumber; }
        }

        /// <summary>
        /// Setting repaints at once, but the new image only shows while _ismoving is false.
        /// </summary>
        public Image realimage
        {
            get { return _real_image; }
            set { _real_image = value; this.Refresh(); }
        }

        public Image realimage_backup
        {
            get { return _real_image_backup; }
        }

        public Image moveimage
        {
            get { return _move_image; }
        }

        public string rawfilename
        {
            get { return _rawfilename; }
        }

        public zeus.SD_MiiRawImgHeader stMiiRawImgHeader
        {
            get { return _stMiiRawImgHeader; }
        }

        public RectangleF move_drawrect
        {
            get { return _move_drawrect; }
        }

        /// <summary>
        /// Scale at which the full-resolution image, turned by _rotate, just fits the control.
        /// Example: 8000x4000 in 800x600 gives 0.1 at rotate 0 and, with the size swapped, min(0.2,
        /// 0.075) = 0.075 at rotate 1.
        /// </summary>
        public float fitimagescalevalue
        {
            get
            {
                return getscale(1, this.Width, this.Height, _stMiiRawImgHeader.dwWidth, _stMiiRawImgHeader.dwHeight, _rotate);
            }
        }

        /// <summary>
        /// Reads the crop under the current viewport and shows it after the owner's IPProcessing,
        /// while _real_image_backup keeps the unprocessed crop. Returns quietly when there is no
        /// file name, preview, viewport or nonzero scale.
        /// </summary>
        public void updaterealimage()
        {
            if (string.IsNullOrEmpty(_rawfilename))
            {
                return;
            }
            if (_move_image == null)
            {
                return;
            }
            if (_move_drawrect.IsEmpty)
            {
                return;
            }
            if (_real_scale == 0)
            {
                return;
            }

            // Cleared before the read, so the next paint uses the real layer even if the read
            // fails and the old crop stays.
            _ismoving = false;

            if (getimagefromrawfile(_rawfilename, _move_image, _move_drawrect, _real_scale, _rotate, _stMiiRawImgHeader))
            {
                _real_image = _Owner.IPProcessing(null, _real_image_backup, false, true);
                this.Refresh();
            }
        }

        /// <summary>
        /// Clears everything tied to a loaded file. Each inner offset list is emptied before its
        /// outer list is dropped, and the tables stay null until getparamfromrawfile reads them
        /// again. _fit_image and _isfitimage are not touched here; imagechanged replaces them once
        /// the header is read.
        /// </summary>
        public void initparam()
        {
            _rawfilename = null;
            _wScaleOptionCount = 0;
            _dwScaleOptionNumber = 0;
            _stMiiRawImgHeader = new zeus.SD_MiiRawImgHeader();
            _stMiiScaleImageInfo_100 = new zeus.SD_MiiScaleImageInfo();
            _stMiiScaleImageInfo_50 = new zeus.SD_MiiScaleImageInfo();
            _stMiiScaleImageInfo_25 = new zeus.SD_MiiScaleImageInfo();
            _stMiiScaleImageInfo_12_5 = new zeus.SD_MiiScaleImageInfo();
            if (_alScale_100_offset != null)
            {
                for (int i = 0; i < _alScale_100_offset.Count; i++)
                {
                    ((ArrayList)_alScale_100_offset[i]).Clear();
                }
                _alScale_100_offset = null;
            }
            if (_alScale_50_offset != null)
            {
                for (int i = 0; i < _alScale_50_offset.Count; i++)
                {
                    ((ArrayList)_alScale_50_offset[i]).Clear();
                }
                _alScale_50_offset = null;
            }
            if (_alScale_25_offset != null)
            {
                for (int i = 0; i < _alScale_25_offset.Count; i++)
                {
                    ((ArrayList)_alScale_25_offset[i]).Clear();
                }
                _alScale_25_offset = null;
            }
            if (_alScale_12_5_offset != null)
            {
                for (int i = 0; i < _alScale_12_5_offset.Count; i++)
                {
                    ((ArrayList)_alScale_12_5_offset[i]).Clear();
                }
                _alScale_12_5_offset = null;
            }
            _ismoving = false;
            _real_image = _real_image_backup = _move_image = null;
            _real_scale = _move_scale = 1;
            _move_drawrect = ClientRectangle;
            _move_paintrect = ClientRectangle;
            _real_drawrect = ClientRectangle;
            _real_paintrect = ClientRectangle;
            _rotate = 0;
        }

        /// <summary>
        /// Starts a drag only for the left button, with a preview loaded and the press inside the
        /// painted crop; from then on OnPaint shows the preview until updaterealimage runs.
        /// </summary>
        private void panBox_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (_move_image != null)
                {
                    if (this._real_paintrect.Contains(e.Location.X, e.Location.Y))
                    {
                        dragging = true;
                        _ismoving = true;
                        start = new PointF(e.Location.X + _move_drawrect.Location.X, e.Location.Y + _move_drawrect.Location.Y);
                        move = e.Location;
                    }
                }
            }
        }

        /// <summary>
        /// The hand cursor marks where a drag can start. While dragging, the viewport is moved,
        /// clamped and repainted from the preview and UpdateNaviCropRect is called, but no file is
        /// read until the button is released.
        /// </summary>
        private void panBox_MouseMove(object sender, MouseEventArgs e)
        {
            if (_move_image != null)
            {
                if (this._real_paintrect.Contains(e.Location.X, e.Location.Y))
                {
                    Cursor = Cursors.Hand;
                }
                else
                {
                    Cursor = Cursors.Default;
                }
            }
            else
            {
                Cursor = Cursors.Default;
            }
            if (dragging == true)
            {
                // Start minus the current pointer makes the image follow the pointer: moving left
                // by 10 raises the origin by 10.
                _move_drawrect.Location = new PointF(start.X - e.Location.X, start.Y - e.Location.Y);
                updatemoverect(); 
                if (_Owner != null) _Owner.UpdateNaviCropRect();
                this.Refresh();
            }
        }

        /// <summary>
        /// Any button release ends a drag and reloads the crop, even when nothing moved;
        /// updaterealimage also switches painting back to the real layer.
        /// </summary>
        private void panBox_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
            updaterealimage();
            Cursor = Cursors.Default;
        }

        /// <summary>
        /// Arrow keys pan the viewport by 20 preview pixels. The move is clamped first, and only an
        /// actual change repaints, calls UpdateNaviCropRect and reloads the crop, so pressing
        /// against an edge reads nothing. The key is still handed to the base handling afterwards.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Up:
                case Keys.Left:
                case Keys.Right:
                case Keys.Down:
                    int _offset = 20;
                    float _x = 0;
                    float _y = 0;
                    RectangleF _drawrect = _move_drawrect;
                    switch (keyData)
                    {
                        case Keys.Up:
                            _x = _move_drawrect.Location.X;
                            _y = _move_drawrect.Location.Y - _offset;
                            break;
                        case Keys.Left:
                            _x = _move_drawrect.Location.X - _offset;
                            _y = _move_drawrect.Location.Y;
                            break;
                        case Keys.Right:
                            _x = _move_drawrect.Location.X + _offset;
                            _y = _move_drawrect.Location.Y;
                            break;
                        case Keys.Down:
                            _x = _move_drawrect.Location.X;
                            _y = _move_drawrect.Location.Y + _offset;
                            break;
                    }

                    _move_drawrect.Location = new PointF(_x, _y);
                    updatemoverect();

                    // Comparing after updatemoverect catches moves that the clamp fully undid.
                    if (_drawrect.Equals(_move_drawrect) != true)
                    {
                        _ismoving = true;
                        this.Refresh();
                        if (_Owner != null) _Owner.UpdateNaviCropRect();
                        dragging = false;
                        updaterealimage();
                    }
                    break;
            }

            return base.ProcessDialogKey(keyData);
        }
        
        /// <summary>
        /// Taking focus on click lets the control receive the arrow keys handled in
        /// ProcessDialogKey.
        /// </summary>
        private void panBox_MouseClick(object sender, MouseEventArgs e)
        {
            this.Focus();
        }

        /// <summary>
        /// Takes focus and runs the owner's fitimageBtn_Click handler.
        /// </summary>
        private void panBox_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Focus();
            _Owner.fitimageBtn_Click(null, null);
        }

        /// <summary>
        /// With exactly Ctrl held, a positive Delta (wheel turned away from the user) runs the
        /// owner's zoom-in handler and a negative one the zoom-out handler; Ctrl combined with
        /// another modifier does not match. Without Ctrl the wheel scrolls vertically.
        /// </summary>
        private void panBox_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta != 0)
            {
                if (Control.ModifierKeys == Keys.Control)
                {
                    if (e.Delta > 0)
                    {
                        _Owner.zoominBtn_Click(null, null);
                    }
                    else
                    {
                        _Owner.zoomoutBtn_Click(null, null);
                    }
                }
                else
                {
                    RectangleF _drawrect = _move_drawrect;

                    // Moves by the raw Delta, so one standard notch of 120 shifts the viewport 120
                    // preview pixels up; the same clamp and change check as the arrow keys follow.
                    _move_drawrect.Location = new PointF(_move_drawrect.Location.X, _move_drawrect.Location.Y - e.Delta);
                    updatemoverect();

                    //in order to optimalize , only redraw when changing
                    if (_drawrect.Equals(_move_drawrect) != true)
                    {
                        _ismoving = true;
                        this.Refresh();
                        if (_Owner != null) _Owner.UpdateNaviCropRect();
                        dragging = false;
                        updaterealimage();
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the view consistent with the new client size: fit mode recomputes both scales, the
        /// viewport is resized to client size over _move_scale and clamped, and a crop is read for
        /// the new area.
        /// </summary>
        private void panBox_Resize(object sender, System.EventArgs e)
        {
            if (_isfitimage)
            {
                if (_fit_image != null)
                {
                    _real_scale = getscale(1, this.Width, this.Height, _fit_image.Width, _fit_image.Height, _rotate);
                    _move_scale = _real_scale;
                }
            }

            if (_move_image != null)
            {
                _move_drawrect = new RectangleF(_move_drawrect.Location.X, _move_drawrect.Location.Y, this.ClientRectangle.Width / _move_scale, this.ClientRectangle.Height / _move_scale);
                updatemoverect();
                this.Refresh();
                if (_Owner != null) _Owner.UpdateNaviCropRect();
            }

            updaterealimage();
        }

        /// <summary>
        /// While moving, the viewport region of the preview is stretched into _move_paintrect.
        /// Otherwise, above scale 1, _real_drawrect is drawn into _real_paintrect with high-quality
        /// settings, which magnifies it wherever getimagefromrawfile sized the paint rectangle by
        /// the scale; at or below 1 the whole crop is drawn into _real_paintrect.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            if (_ismoving)
            {
                if (_move_image != null)
                {
                    e.Graphics.DrawImage(_move_image, _move_paintrect, _move_drawrect, GraphicsUnit.Pixel);
                }
            }
            else
            {
                if (_real_image != null)
                {
                    if (_real_scale > 1)
                    {
                        e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        e.Graphics.DrawImage(_real_image, _real_paintrect, _real_drawrect, GraphicsUnit.Pixel);
                    }
                    else     
                    {
                        e.Graphics.DrawImage(_real_image, _real_paintrect);
                    }   
                }
            }

            base.OnPaint(e);
            // Pending drawing reaches the double buffer before it is shown.
            e.Graphics.Flush();
        }

        /// <summary>
        /// Clamps the viewport inside the preview and places it on screen. The origin is pulled
        /// back from the right and bottom first and then from the left and top, so a viewport
        /// larger than the preview ends at 0; only then is its size cut. Example: a preview 200
        /// wide with a viewport 300 wide at X 50: X becomes -100, then 0, and the width 200. The
        /// paint rectangle is the viewport times _move_scale, centred on any axis where it is
        /// smaller than the client.
        /// </summary>
        private void updatemoverect()
        {
            _move_paintrect = ClientRectangle;
            if (_move_image != null)
            {
                if (_move_drawrect.Location.X > _move_image.Width - _move_drawrect.Width)
                {
                    _move_drawrect.Location = new PointF(_move_image.Width - _move_drawrect.Width, _move_drawrect.Location.Y);
                }
                if (_move_drawrect.Location.Y > _move_image.Height - _move_drawrect.Height)
                {
                    _move_drawrect.Location = new PointF(_move_drawrect.Location.X, _move_image.Height - _move_drawrect.Height);
                }
                if (_move_drawrect.Location.X < 0)
                {
                    _move_drawrect.Location = new PointF(0, _move_drawrect.Location.Y);
                }
                if (_move_drawrect.Location.Y < 0)
                {
                    _move_drawrect.Location = new PointF(_move_drawrect.Location.X, 0);
                }

                if (_move_drawrect.Width > _move_image.Width)
                {
                    _move_drawrect.Width = _move_image.Width;
                }
                if (_move_drawrect.Height > _move_image.Height)
                {
                    _move_drawrect.Height = _move_image.Height;
                }

                _move_paintrect.Width = _move_drawrect.Width * _move_scale;
                _move_paintrect.Height = _move_drawrect.Height * _move_scale;

                if (_move_paintrect.Width < this.ClientRectangle.Width)
                {
                    _move_paintrect.Location = new PointF((this.ClientRectangle.Width - _move_paintrect.Width) / 2, _move_paintrect.Location.Y);
                }
                if (_move_paintrect.Height < this.ClientRectangle.Height)
                {
                    _move_paintrect.Location = new PointF(_move_paintrect.Location.X, (this.ClientRectangle.Height - _move_paintrect.Height) / 2);
                }
            }
        }

        /// <summary>
        /// Shrinks rect inward by padding, where Horizontal and Vertical are the sums of opposite
        /// sides. Example: (0,0,100,50) with left 5, top 3, right 7 and bottom 2 gives (5,3,88,45);
        /// large padding gives a negative size.
        /// </summary>
        public static Rectangle DeflateRect(Rectangle rect, Padding padding)
        {
            rect.X += padding.Left;
            rect.Y += padding.Top;
            rect.Width -= padding.Horizontal;
            rect.Height -= padding.Vertical;

            return rect;
        }

        /// <summary>
        /// Largest factor, times multiplied_scale, that fits a source into a destination, with the
        /// source sides swapped for quarter turns (rotate 1 or 3). Example: 800x600 over 4000x2000
        /// gives min(0.2, 0.3) = 0.2; at rotate 1 the source becomes 2000x4000, giving min(0.4,
        /// 0.15) = 0.15.
        /// </summary>
        private float getscale(float multiplied_scale, float dstW, float dstH, float srcW, float srcH, float rotate)
        {
            float _srcW = srcW, _srcH = srcH;
            if (rotate == 1 || rotate == 3)
            {
                _srcW = srcH;
                _srcH = srcW;
            }

            float _ratio_W = (dstW / _srcW);
            float _ratio_H = (dstH / _srcH);
            return multiplied_scale * Math.Min(_ratio_W, _ratio_H);
        }

        /// <summary>
        /// Reads the header from offset 0 and, for version 2 or later, the scale records and offset
        /// tables stored after the pixel data. Any exception, such as a missing file, shows a
        /// message box and returns false; the stream is closed on both paths.
        /// </summary>
        private bool getparamfromrawfile()
        {
            FileStream _rawfile = null;
            byte[] bytes;

            zeus.Log.Write("getparamfromrawfile Start");

            try
            {
                _rawfile = new FileStream(_rawfilename, FileMode.Open);
                if (_rawfile == null) return false;

                _rawfile.Seek(0, System.IO.SeekOrigin.Begin);
                // The header is read using the marshalled struct size, so the file layout must
                // match the struct byte for byte.
                bytes = new byte[Marshal.SizeOf(_stMiiRawImgHeader)];
                _rawfile.Read(bytes, 0, bytes.Length);
                _stMiiRawImgHeader = getrawimageheaderfrombytes(bytes);

                // get more images
                if (_stMiiRawImgHeader.cVerMajor >= 2)
                {
                    // Skips from the end of the header past dwHeight image rows plus wCheckHeight
                    // extra rows of dwRowBytes each. Example: 1000 bytes per row, 500 rows and 10
                    // check rows skip 510000 bytes.
                    _rawfile.Seek(_stMiiRawImgHeader.dwRowBytes * _stMiiRawImgHeader.dwHeight + _stMiiRawImgHeader.dwRowBytes * _stMiiRawImgHeader.wCheckHeight, SeekOrigin.Current);
                    bytes = new byte[Marshal.SizeOf(_wScaleOptionCount)];
                    _rawfile.Read(bytes, 0, bytes.Length);
                    _wScaleOptionCount = BitConverter.ToUInt16(bytes, 0);
                    // With no records, the option mask stays 0 and later reads come from raw data.
                    if (_wScaleOptionCount > 0)
                    {
                        bytes = new byte[Marshal.SizeOf(_dwScaleOptionNumber)];
                        _rawfile.Read(bytes, 0, bytes.Length);
                        _dwScaleOptionNumber = BitConverter.ToUInt16(bytes, 0);
                        for (int i = 0; i < _wScaleOptionCount; i++)
                        {
                            zeus.SD_MiiScaleImageInfo _scaleImageInfo = new zeus.SD_MiiScaleImageInfo();
                            bytes = new byte[Marshal.SizeOf(_scaleImageInfo)];
                            _rawfile.Read(bytes, 0, bytes.Length);
                            _scaleImageInfo = getscaleimageinfofrombytes(bytes);

                            // Records are matched by dwScaleImageIndex rather than by position;
                            // SN3 and unknown indices are read and then discarded.
                            switch (_scaleImageInfo.dwScaleImageIndex)
                            {
                                case (uint)zeus.SD_eMiiScaleIndex.SD_MII_SN3:
                                    break;
                                case (uint)zeus.SD_eMiiScaleIndex.SD_MII_S1:
                                    _stMiiScaleImageInfo_100 = _scaleImageInfo;
                                    break;
                                case (uint)zeus.SD_eMiiScaleIndex.SD_MII_S2:
                                    _stMiiScaleImageInfo_50 = _scaleImageInfo;
                                    break;
                                case (uint)zeus.SD_eMiiScaleIndex.SD_MII_S3:
                                    _stMiiScaleImageInfo_25 = _scaleImageInfo;
                                    break;
                                case (uint)zeus.SD_eMiiScaleIndex.SD_MII_S4:
                                    _stMiiScaleImageInfo_12_5 = _scaleImageInfo;
                                    break;
                                default:
                                    break;
                            }
                        }

                        // Each present table directly follows the previous one in 100, 50, 25,
                        // 12.5 order, so the stream position after one read is where the next
                        // begins.
                        if ((_dwScaleOptionNumber & 1) == 1)
                        {
                            _alScale_100_offset = getoffsetarraylist(_rawfile, _rawfile.Position, _stMiiScaleImageInfo_100);
                        }
                        if ((_dwScaleOptionNumber & 2) == 2)
                        {
                            _alScale_50_offset = getoffsetarraylist(_rawfile, _rawfile.Position, _stMiiScaleImageInfo_50);
                        }
                        if ((_dwScaleOptionNumber & 4) == 4)
                        {
                            _alScale_25_offset = getoffsetarraylist(_rawfile, _rawfile.Position, _stMiiScaleImageInfo_25);
                        }
                        if ((_dwScaleOptionNumber & 8) == 8)
                        {
                            _alScale_12_5_offset = getoffsetarraylist(_rawfile, _rawfile.Position, _stMiiScaleImageInfo_12_5);
                        }
                    }
                }

                if (zeus.Log.Islog)
                {
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.dwHeaderSize = {0}", _stMiiRawImgHeader.dwHeaderSize));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.cVerMajor = {0}, cVerMinor = {1}", _stMiiRawImgHeader.cVerMajor, _stMiiRawImgHeader.cVerMinor));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.wDepth = {0}", _stMiiRawImgHeader.wDepth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.wFormat = {0}", _stMiiRawImgHeader.wFormat));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.dwWidth = {0}", _stMiiRawImgHeader.dwWidth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.dwHeight = {0}", _stMiiRawImgHeader.dwHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.dwRowBytes = {0}", _stMiiRawImgHeader.dwRowBytes));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.XResolution = {0}", _stMiiRawImgHeader.XResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.YResolution = {0}", _stMiiRawImgHeader.YResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.wCheckHeight = {0}", _stMiiRawImgHeader.wCheckHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _RawHeader.szICCProfileFilename = {0}", _stMiiRawImgHeader.szICCProfileFilename));

                    zeus.Log.Write(string.Format("getparamfromrawfile : _wScaleOptionCount = {0}", _wScaleOptionCount));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _dwScaleOptionNumber = {0}", _dwScaleOptionNumber));

                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.dwScaleImageInde = {0}", _stMiiScaleImageInfo_100.dwScaleImageIndex));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.wDepth = {0}", _stMiiScaleImageInfo_100.wDepth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.wFormat = {0}", _stMiiScaleImageInfo_100.wFormat));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.dwWidth = {0}", _stMiiScaleImageInfo_100.dwWidth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.dwHeight = {0}", _stMiiScaleImageInfo_100.dwHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.dwRowBytes = {0}", _stMiiScaleImageInfo_100.dwRowBytes));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.XResolution = {0}", _stMiiScaleImageInfo_100.XResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.YResolution = {0}", _stMiiScaleImageInfo_100.YResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.dwSliceImageWidth = {0}", _stMiiScaleImageInfo_100.dwSliceImageWidth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.dwSliceImageHeight = {0}", _stMiiScaleImageInfo_100.dwSliceImageHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.wSliceImageRowCounts = {0}", _stMiiScaleImageInfo_100.wSliceImageRowCounts));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale100.wSliceImageColumnCounts = {0}", _stMiiScaleImageInfo_100.wSliceImageColumnCounts));

                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.dwScaleImageInde = {0}", _stMiiScaleImageInfo_50.dwScaleImageIndex));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.wDepth = {0}", _stMiiScaleImageInfo_50.wDepth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.wFormat = {0}", _stMiiScaleImageInfo_50.wFormat));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.dwWidth = {0}", _stMiiScaleImageInfo_50.dwWidth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.dwHeight = {0}", _stMiiScaleImageInfo_50.dwHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.dwRowBytes = {0}", _stMiiScaleImageInfo_50.dwRowBytes));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.XResolution = {0}", _stMiiScaleImageInfo_50.XResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.YResolution = {0}", _stMiiScaleImageInfo_50.YResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.dwSliceImageWidth = {0}", _stMiiScaleImageInfo_50.dwSliceImageWidth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.dwSliceImageHeight = {0}", _stMiiScaleImageInfo_50.dwSliceImageHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.wSliceImageRowCounts = {0}", _stMiiScaleImageInfo_50.wSliceImageRowCounts));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale50.wSliceImageColumnCounts = {0}", _stMiiScaleImageInfo_50.wSliceImageColumnCounts));

                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.dwScaleImageInde = {0}", _stMiiScaleImageInfo_25.dwScaleImageIndex));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.wDepth = {0}", _stMiiScaleImageInfo_25.wDepth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.wFormat = {0}", _stMiiScaleImageInfo_25.wFormat));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.dwWidth = {0}", _stMiiScaleImageInfo_25.dwWidth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.dwHeight = {0}", _stMiiScaleImageInfo_25.dwHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.dwRowBytes = {0}", _stMiiScaleImageInfo_25.dwRowBytes));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.XResolution = {0}", _stMiiScaleImageInfo_25.XResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.YResolution = {0}", _stMiiScaleImageInfo_25.YResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.dwSliceImageWidth = {0}", _stMiiScaleImageInfo_25.dwSliceImageWidth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.dwSliceImageHeight = {0}", _stMiiScaleImageInfo_25.dwSliceImageHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.wSliceImageRowCounts = {0}", _stMiiScaleImageInfo_25.wSliceImageRowCounts));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale25.wSliceImageColumnCounts = {0}", _stMiiScaleImageInfo_25.wSliceImageColumnCounts));

                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.dwScaleImageInde = {0}", _stMiiScaleImageInfo_12_5.dwScaleImageIndex));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.wDepth = {0}", _stMiiScaleImageInfo_12_5.wDepth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.wFormat = {0}", _stMiiScaleImageInfo_12_5.wFormat));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.dwWidth = {0}", _stMiiScaleImageInfo_12_5.dwWidth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.dwHeight = {0}", _stMiiScaleImageInfo_12_5.dwHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.dwRowBytes = {0}", _stMiiScaleImageInfo_12_5.dwRowBytes));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.XResolution = {0}", _stMiiScaleImageInfo_12_5.XResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.YResolution = {0}", _stMiiScaleImageInfo_12_5.YResolution));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.dwSliceImageWidth = {0}", _stMiiScaleImageInfo_12_5.dwSliceImageWidth));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.dwSliceImageHeight = {0}", _stMiiScaleImageInfo_12_5.dwSliceImageHeight));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.wSliceImageRowCounts = {0}", _stMiiScaleImageInfo_12_5.wSliceImageRowCounts));
                    zeus.Log.Write(string.Format("getparamfromrawfile : _Scale12_5.wSliceImageColumnCounts = {0}", _stMiiScaleImageInfo_12_5.wSliceImageColumnCounts));

                    zeus.Log.Write("getparamfromrawfile End");
                }

                if (_rawfile != null) _rawfile.Close();
                return true;
            }
            catch (Exception ex)
            {
                if (_rawfile != null) _rawfile.Close();
                zeus.Log.Write(string.Format("getparamfromrawfile End : {0}", ex.Message));
                MessageBox.Show(null, ex.Message, zeus.MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Builds a screen-fitting image from the given scale tiles for version 2 files, or through
        /// the owner's MiiRawResized for version 1 files, then turns it by rotate. Tiles are
        /// cropped to the image bounds, shrunk by the working-area fit factor, joined across each
        /// band and then down. Errors show a message box and return null.
        /// </summary>
        private Image getmoveimage(string rawfilename, zeus.SD_MiiRawImgHeader stMiiRawImgHeader, zeus.SD_MiiScaleImageInfo stInfo, ArrayList al, int rotate)
        {
            zeus.Log.Write("getmoveimage Start");
            if (string.IsNullOrEmpty(rawfilename))
            {
                return null;
            }
            FileStream _rawfile = null;
            Image _move_image = null;

            try
            {
                float _scale = Math.Min((System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width / (float)stInfo.dwWidth), (System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height / (float)stInfo.dwHeight));

                if (stMiiRawImgHeader.cVerMajor >= 2)
                {
                    _rawfile = new FileStream(rawfilename, FileMode.Open);
                    if (_rawfile == null)
                    {
                        return null;
                    }

                    ArrayList _images = new ArrayList();
                    RectangleF _imgRect = new RectangleF(0, 0, stInfo.dwWidth, stInfo.dwHeight);
                    Image _image = null;
                    RectangleF _intersectRect = new RectangleF(), _sliceRect = new RectangleF();
                    for (int c = 0; c < stInfo.wSliceImageColumnCounts; ++c)
                    {
                        ArrayList _row_images = new ArrayList();
                        for (int r = 0; r < stInfo.wSliceImageRowCounts; ++r)
                        {
                            _intersectRect.X = r * stInfo.dwSliceImageWidth;
                            _intersectRect.Y = c * stInfo.dwSliceImageHeight;
                            _intersectRect.Width = stInfo.dwSliceImageWidth;
                            _intersectRect.Height = stInfo.dwSliceImageHeight;
                            _sliceRect = RectangleF.Intersect(_imgRect, _intersectRect);
                            if (_sliceRect.IsEmpty == false)
                            {
                                _image = getImagefromrawfileposition(_rawfile, BitConverter.ToUInt32((byte[])((ArrayList)al[c])[r], 0));
                                if (_image != null)
                                {
                                    _sliceRect.Offset(0 - _intersectRect.X, 0 - _intersectRect.Y);
                                    Bitmap _clone = ((Bitmap)_image).Clone(_sliceRect, _image.PixelFormat);
                                    _image.Dispose();
                                    _row_images.Add(zeus.MDUtilities.imageResize(_clone, _scale, System.Drawing.Drawing2D.InterpolationMode.Default, System.Drawing.Drawing2D.SmoothingMode.HighQuality, System.Drawing.Drawing2D.PixelOffsetMode.HighQuality));
                                }
                            }
                        }
                        if (_row_images.Count != 0)
                        {
                            _images.Add(_row_images);
                        }
                    }

                    // merge images
                    if (_images.Count == 1)
                    {
                        _move_image = zeus.MDUtilities.HorizontalMergeImages((ArrayList)_images[0]);
                    }
                    else
                    {
                        ArrayList _rowImages = new ArrayList();
                        for (int r = 0; r < _images.Count; ++r)
                        {
                            _rowImages.Add(zeus.MDUtilities.HorizontalMergeImages((ArrayList)_images[r]));
                        }
                        _move_image = zeus.MDUtilities.VerticalMergeImages(_rowImages);
                    }
                }
                else if (stMiiRawImgHeader.cVerMajor == 1)
                {
                    if (_Owner != null)
                    {
                        // Version 1 files have no embedded tiles, so the owner resizes raw data to
                        // the working area.
                        _move_image = _Owner.MiiRawResized(rawfilename, stMiiRawImgHeader, (uint)(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width), (uint)(System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height));
                    }
                }

                // Rotate 0 needs no turn; 1 to 3 cast to the matching RotateFlipType.
                if (_move_image != null && rotate != 0)
                {
                    _move_image.RotateFlip((RotateFlipType)rotate);
                }

                if (_rawfile != null) _rawfile.Close();
                zeus.Log.Write("getmoveimage End");
                return _move_image;
            }
            catch (Exception ex)
            {
                if (_rawfile != null) _rawfile.Close();
                zeus.Log.Write(string.Format("getmoveimage End : {0}", ex.Message));
                MessageBox.Show(null, ex.Message, zeus.MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Builds the unrotated screen-sized image behind the preview and fit mode. Files up to the
        /// size threshold, or without a 12.5% image, are resized by the owner from raw data to the
        /// primary screen's working area; larger ones are assembled from the 12.5% tiles. Returns
        /// null without an owner or on error.
        /// </summary>
        private Image getfitimage(string rawfilename, zeus.SD_MiiRawImgHeader stMiiRawImgHeader)
        {
            zeus.Log.Write("getfitimage Start");
            if (_Owner == null)
            {
                zeus.Log.Write("getfitimage End : _Owner == null");
                return null;
            }
            
            Image _fit_image = null;
            FileStream _rawfile = null;
            // Estimated full-resolution size in MB, where wDepth / 8 is integer division. Example:
            // 10000x8000 at depth 24 is 240000000 bytes, about 228.9 MB, so the 12.5% tiles are
            // used when bit 8 is set.
            double _fitmem = ((long)(stMiiRawImgHeader.dwWidth * stMiiRawImgHeader.dwHeight) * (stMiiRawImgHeader.wDepth / 8) / 1024.0 / 1024.0);
            int _readmode = 1;

            if (_fitmem > 50)
            {
                if ((_dwScaleOptionNumber & 8) == 8)
                {
                    _readmode = 2;
                }
            }

            try
            {
                switch (_readmode)
                {
                    case 1: // up to 50MB, or no 12.5 images
                        zeus.Log.Write("getfitimage : from raw data");
                        _fit_image = _Owner.MiiRawResized(rawfilename, stMiiRawImgHeader, (uint)(Screen.PrimaryScreen.WorkingArea.Width), (uint)(Screen.PrimaryScreen.WorkingArea.Height));
                        break;
                    case 2: // over 50MB, and 12.5 exists
                        zeus.Log.Write("getfitimage : from 12.5 tiff images");
                        zeus.SD_MiiScaleImageInfo _stInfo = _stMiiScaleImageInfo_12_5;
                        ArrayList _alOffset = _alScale_12_5_offset;
                        // Fit factor from the 12.5% image to the working area; for example
                        // 1920x1040 over 2500x2000 gives min(0.768, 0.52) = 0.52.
                        float _scale = Math.Min((Screen.PrimaryScreen.WorkingArea.Width / (float)_stInfo.dwWidth), (Screen.PrimaryScreen.WorkingArea.Height / (float)_stInfo.dwHeight));

                        _rawfile = new FileStream(rawfilename, FileMode.Open);
                        if (_rawfile == null)
                        {
                            return null;
                        }

                        ArrayList _images = new ArrayList();
                        RectangleF _imgRect = new RectangleF(0, 0, _stInfo.dwWidth, _stInfo.dwHeight);
                        Image _image = null;
                        RectangleF _intersectRect = new RectangleF(), _sliceRect = new RectangleF();
                        // The outer index c steps down by dwSliceImageHeight and the inner r steps
                        // across by dwSliceImageWidth, matching the [c][r] order of the offset
                        // table.
                        for (int c = 0; c < _stInfo.wSliceImageColumnCounts; ++c)
                        {
                            ArrayList _row_images = new ArrayList();
                            for (int r = 0; r < _stInfo.wSliceImageRowCounts; ++r)
                            {
                                _intersectRect.X = r * _stInfo.dwSliceImageWidth;
                                _intersectRect.Y = c * _stInfo.dwSliceImageHeight;
                                _intersectRect.Width = _stInfo.dwSliceImageWidth;
                                _intersectRect.Height = _stInfo.dwSliceImageHeight;
                                // Edge tiles can reach past the image; intersecting with the image
                                // bounds keeps only real pixels and skips tiles entirely outside.
                                _sliceRect = RectangleF.Intersect(_imgRect, _intersectRect);
                                if (_sliceRect.IsEmpty == false)
                                {
                                    _image = getImagefromrawfileposition(_rawfile, BitConverter.ToUInt32((byte[])((ArrayList)_alOffset[c])[r], 0));
                                    if (_image != null)
                                    {
                                        // Moves the intersection into tile coordinates before
                                        // cropping. Example: r 2 with 1024-wide slices starts at X
                                        // 2048; in a 2500-wide image the kept part spans X 2048 to
                                        // 2500, which becomes 0 to 452 in the tile.
                                        _sliceRect.Offset(0 - _intersectRect.X, 0 - _intersectRect.Y);
                                        Bitmap _clone = ((Bitmap)_image).Clone(_sliceRect, _image.PixelFormat);                                        
                                        _image.Dispose();
                                        _row_images.Add(zeus.MDUtilities.imageResize(_clone, _scale, System.Drawing.Drawing2D.InterpolationMode.Default, System.Drawing.Drawing2D.SmoothingMode.HighQuality, System.Drawing.Drawing2D.PixelOffsetMode.HighQuality));
                                    }
                                }
                            }
                            // Bands with no decoded tile are left out, so the merge only sees
                            // non-empty bands.
                            if (_row_images.Count != 0)
                            {
                                _images.Add(_row_images);
                            }
                        }

                        // merge images
                        if (_images.Count == 1)
                        {
                            // A single band needs only the horizontal join.
                            _fit_image = zeus.MDUtilities.HorizontalMergeImages((ArrayList)_images[0]);
                        }
                        else
                        {
                            ArrayList _rowImages = new ArrayList();
                            for (int r = 0; r < _images.Count; ++r)
                            {
                                _rowImages.Add(zeus.MDUtilities.HorizontalMergeImages((ArrayList)_images[r]));
                            }
                            _fit_image = zeus.MDUtilities.VerticalMergeImages(_rowImages);
                        }

                        if (_rawfile != null) _rawfile.Close();
                        break;
                    default:
                        return null;
                }
                zeus.Log.Write("getfitimage End");
                return _fit_image;
            }
            catch (Exception ex)
            {
                if (_rawfile != null) _rawfile.Close();
                zeus.Log.Write(string.Format("getfitimage End : {0}", ex.Message));
                MessageBox.Show(null, ex.Message, zeus.MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }

        /// <summary>
        /// Fills _real_image_backup with the pixels under the viewport at real_scale and sets
        /// _real_drawrect and _real_paintrect for OnPaint. Fit mode only resizes _fit_image.
        /// Otherwise, for version 2 files an embedded image is used when the scale matches a
        /// present bit and the Ini switch allows it; every other case reads raw data through the
        /// owner, in tiles when the crop exceeds the Ini size limit. Returns true when _loaded
        /// stays set; an exception shows a message box and returns false.
        /// </summary>
        private bool getimagefromrawfile(string rawfilename, Image move_image, RectangleF move_drawrect, float real_scale, int rotate, zeus.SD_MiiRawImgHeader stHeader)
        {
            zeus.Log.Write("getimagefromrawfile Start");
            zeus.Log.Write(string.Format("getimagefromrawfile : real_scale is {0}", real_scale));
            if (string.IsNullOrEmpty(rawfilename) || move_image == null)
            {
                zeus.Log.Write("getimagefromrawfile End : rawfilename is null or move_image is null");
                return false;
            }

            FileStream _rawfile = null;
            bool _bresult = false;

            try
            {
                bool _loaded = true;
                // Fit mode reads no file: the crop is the fit image scaled to the control by
                // _real_scale.
                if (_isfitimage)
                {
                    _real_image_backup = zeus.MDUtilities.imageResize(_fit_image, _real_scale, System.Drawing.Drawing2D.InterpolationMode.Default, System.Drawing.Drawing2D.SmoothingMode.HighQuality, System.Drawing.Drawing2D.PixelOffsetMode.HighQuality);
                }
                else
                {
                    bool _fromtif = false;

                    // from tiff
                    if (stHeader.cVerMajor >= 2)
                    {
                        // Scale matching uses exact float equality; 0.5, 0.25 and 0.125 are exact
                        // in binary, so only those values match, and any scale of 1 or more uses
                        // the 100% tiles. Example: 0.3 passes no test and falls through to raw
                        // data.
                        if ((real_scale >= 1 && (_dwScaleOptionNumber & 1) == 1 && zeus.Ini.isread100tif) ||
                           (real_scale == 0.5 && (_dwScaleOptionNumber & 2) == 2 && zeus.Ini.isread50tif) ||
                           (real_scale == 0.25 && (_dwScaleOptionNumber & 4) == 4 && zeus.Ini.isread25tif) ||
                           (real_scale == 0.125 && (_dwScaleOptionNumber & 8) == 8 && zeus.Ini.isread12_5tif))
                        {
                            _fromtif = true;
                            zeus.Log.Write("getimagefromrawfile : get images form tiff");
                            _rawfile = new FileStream(rawfilename, FileMode.Open);
                            if (_rawfile == null)
                            {
                                return false;
                            }

                            zeus.SD_MiiScaleImageInfo _stInfo = new zeus.SD_MiiScaleImageInfo();
                            ArrayList _alOffset = null;
                            if (real_scale >= 1)
                            {
                                _stInfo = _stMiiScaleImageInfo_100;
                                _alOffset = _alScale_100_offset;
                            }
                            else if (real_scale == 0.5)
                            {
                                _stInfo = _stMiiScaleImageInfo_50;
                                _alOffset = _alScale_50_offset;
                            }
                            else if (real_scale == 0.25)
                            {
                                _stInfo = _stMiiScaleImageInfo_25;
                                _alOffset = _alScale_25_offset;
                            }
                            else if (real_scale == 0.125)
                            {
                                _stInfo = _stMiiScaleImageInfo_12_5;
                                _alOffset = _alScale_12_5_offset;
                            }
                            else
                            {
                                _loaded = false;
                            }

                            // An empty offset table ends the load with false; raw data is not
                            // tried once this branch is taken.
                            if (_loaded && _alOffset.Count == 0)
                            {
                                _loaded = false;
                            }

                            if (_loaded)
                            {
                                RectangleF _maxRect = new RectangleF();

                                // rectF rotate recovery
                                RectangleF _rect = getrectanglefbeforerotate(move_image.Width, move_image.Height, move_drawrect, rotate);
                                int rotateW = move_image.Width, rotateH = move_image.Height;
                                if (rotate == 1 || rotate == 3)
                                {
                                    rotateW = move_image.Height;
                                    rotateH = move_image.Width;
                                }

                                // The owner's CalculatesizetoscaleF converts the rectangle from
                                // preview size to the embedded image, given its longer side. The
                                // result is pulled back inside the image, with X or Y set to 0
                                // when it is wider or taller than the image.
                                _maxRect = _Owner.CalculatesizetoscaleF(rotateW, rotateH, _rect, Math.Max(_stInfo.dwWidth, _stInfo.dwHeight));
                                if (_maxRect.X + _maxRect.Width > _stInfo.dwWidth)
                                {
                                    _maxRect.X = _stInfo.dwWidth - _maxRect.Width >= 0 ? _stInfo.dwWidth - _maxRect.Width : 0;
                                }
                                if (_maxRect.Y + _maxRect.Height > _stInfo.dwHeight)
                                {
                                    _maxRect.Y = _stInfo.dwHeight - _maxRect.Height >= 0 ? _stInfo.dwHeight - _maxRect.Height : 0;
                                }

                                RectangleF _sliceRect = new RectangleF(), _intersectRect = new RectangleF();
                                ArrayList _images = new ArrayList();
                                for (int c = 0; c < _stInfo.wSliceImageColumnCounts; ++c)
                                {
                                    ArrayList _row_images = new ArrayList();
                                    for (int r = 0; r < _stInfo.wSliceImageRowCounts; ++r)
                                    {
                                        _sliceRect.X = r * _stInfo.dwSliceImageWidth;
                                        _sliceRect.Y = c * _stInfo.dwSliceImageHeight;
                                        _sliceRect.Width = _stInfo.dwSliceImageWidth;
                                        _sliceRect.Height = _stInfo.dwSliceImageHeight;
                                        _intersectRect = RectangleF.Intersect(_maxRect, _sliceRect);
                                        if (_intersectRect.IsEmpty == false)
                                        {
                                            Image _image = getImagefromrawfileposition(_rawfile, BitConverter.ToUInt32((byte[])((ArrayList)_alOffset[c])[r], 0));
                                            if (_image != null)
                                            {
                                                _intersectRect.Offset(0 - _sliceRect.X, 0 - _sliceRect.Y);
                                                // Width and height are truncated to whole pixels
                                                // before Bitmap.Clone.
                                                _intersectRect.Width = (int)_intersectRect.Width;
                                                _intersectRect.Height = (int)_intersectRect.Height;
                                                Bitmap _clone = ((Bitmap)_image).Clone(_intersectRect, _image.PixelFormat);
                                                _image.Dispose();
                                                // No resize here: tiles are taken at their stored
                                                // size, and scales above 1 are magnified later when
                                                // OnPaint draws into the enlarged paint rectangle.
                                                _row_images.Add(_clone);
                                            }
                                        }
                                    }
                                    if (_row_images.Count != 0)
                                    {
                                        _images.Add(_row_images);
                                    }
                                }

                                // merge images
                                if (_images.Count == 1)    // one row images
                                {
                                    _real_image_backup = zeus.MDUtilities.HorizontalMergeImages((ArrayList)_images[0]);
                                }
                                else
                                {
                                    ArrayList _rowImages = new ArrayList();
                                    for (int r = 0; r < _images.Count; ++r)
                                    {
                                        _rowImages.Add(zeus.MDUtilities.HorizontalMergeImages((ArrayList)_images[r]));
                                    }
                                    _real_image_backup = zeus.MDUtilities.VerticalMergeImages(_rowImages);
                                }
                            }
                        }
                    }

                    // from raw data
                    if (!_fromtif)
                    {
                        zeus.Log.Write("getimagefromrawfile : get images form raw data");
                        RectangleF _maxRect = new RectangleF();
                        // rectF rotate recovery
                        RectangleF _rect = getrectanglefbeforerotate(move_image.Width, move_image.Height, move_drawrect, rotate);
                        int rotateW = move_image.Width, rotateH = move_image.Height;
                        if (rotate == 1 || rotate == 3)
                        {
                            rotateW = move_image.Height;
                            rotateH = move_image.Width;
                        }

                        // The same rotation undo and scaling as in the tile branch, but toward the
                        // full-resolution size from the header.
                        _maxRect = _Owner.CalculatesizetoscaleF(rotateW, rotateH, _rect, Math.Max(stHeader.dwWidth, stHeader.dwHeight));
                        if (_maxRect.X + _maxRect.Width > stHeader.dwWidth)
                        {
                            _maxRect.X = stHeader.dwWidth - _maxRect.Width >= 0 ? stHeader.dwWidth - _maxRect.Width : 0;
                        }
                        if (_maxRect.Y + _maxRect.Height > stHeader.dwHeight)
                        {
                            _maxRect.Y = stHeader.dwHeight - _maxRect.Height >= 0 ? stHeader.dwHeight - _maxRect.Height : 0;
                        }

                        Rectangle _maxSize = new Rectangle((int)_maxRect.X, (int)_maxRect.Y, (int)_maxRect.Width, (int)_maxRect.Height);
                        // Crop size in MB compared with the Ini limit. Example: 6000x5000 at depth
                        // 24 is 90000000 bytes, about 85.8 MB.
                        double _maxMB = _maxSize.Width * _maxSize.Height * (stHeader.wDepth / 8) / 1024.0 / 1024.0;

                        double _maxsizeofreadingraw = zeus.Ini.maxsizeofreadingraw;
                        if (_maxMB > _maxsizeofreadingraw) // read by slices
                        {
                            zeus.Log.Write(string.Format("getimagefromrawfile : crop imagesize({0} MB) > {1} MB, do slice", _maxMB, _maxsizeofreadingraw));

                            // The tile side depends on the pixel layout: 4096 for SD_MII_24BPP
                            // with SD_MII_COLOR_ARGB, 7168 for SD_MII_8BPP with SD_MII_CONTONE;
                            // any other layout, or no owner, ends the load with false.
                            uint tile_width = 4096, tile_height = 4096;

                            if (_Owner == null)
                            {
                                _loaded = false;
                            }
                            else if ((stHeader.wDepth == (int)zeus.SD_eMiiBitsPerPixel.SD_MII_24BPP) && (stHeader.wFormat == (int)zeus.SD_eMiiPixelFormat.SD_MII_COLOR_ARGB))
                            {
                                tile_width = 4096;
                                tile_height = 4096;
                            }
                            else if ((stHeader.wDepth == (int)zeus.SD_eMiiBitsPerPixel.SD_MII_8BPP) && (stHeader.wFormat == (int)zeus.SD_eMiiPixelFormat.SD_MII_CONTONE))
                            {
                                tile_width = 7168;
                                tile_height = 7168;
                            }
                            else
                            {
                                _loaded = false;
                            }

                            if (_loaded)
                            {
                                // Ceiling division: a 10000-pixel width with 4096-pixel tiles
                                // gives 2 remainder 1808, so 3 columns, the last one 1808 wide.
                                uint _column = (uint)_maxSize.Width / tile_width + ((uint)_maxSize.Width % tile_width == 0 ? (uint)0 : (uint)1);
                                uint _row = (uint)_maxSize.Height / tile_height + ((uint)_maxSize.Height % tile_height == 0 ? (uint)0 : (uint)1);

                                ArrayList _images = new ArrayList();
                                ArrayList _row_images = null, _rowImages = null;

                                Image _image = null, _scale_image = null;
                                // Here r indexes tile rows (Y) and c tile columns (X), the reverse
                                // of the index naming in the embedded-tile loops.
                                for (uint r = 0; r < _row; ++r)
                                {
                                    _row_images = new ArrayList();
                                    for (uint c = 0; c < _column; ++c)
                                    {
                                        // Each tile starts at the crop origin plus its index times
                                        // the tile side; the last column and row take whatever
                                        // remains.
                                        Rectangle _inRect = new Rectangle((int)(_maxSize.X + (c * tile_width)), (int)(_maxSize.Y + (r * tile_height)),
                                                                          (int)(c == _column - 1 ? (uint)(_maxSize.Width - (c * tile_width)) : tile_width),
                                                                          (int)(r == _row - 1 ? (uint)(_maxSize.Height - (r * tile_height)) : tile_height));

                                        // The header's depth, format and row bytes, plus the
                                        // marshalled header size, are passed so the owner can
                                        // locate the tile's pixels in the file.
                                        _image = _Owner.LoadCropArea(rawfilename, _inRect, stHeader.wDepth, stHeader.wFormat, stHeader.dwRowBytes, Marshal.SizeOf(stHeader));

                                        if (_image != null)
                                        {
                                            // Below 1 the tile is shrunk and the read one
                                            // disposed; at 1 or more the read tile is kept.
                                            _scale_image = _image;
                                            if (real_scale < 1)
                                            {
                                                _scale_image = zeus.MDUtilities.imageResize(_image, real_scale, System.Drawing.Drawing2D.InterpolationMode.Default, System.Drawing.Drawing2D.SmoothingMode.HighQuality, System.Drawing.Drawing2D.PixelOffsetMode.HighQuality);
                                                _image.Dispose();
                                            }
                                            _row_images.Add(_scale_image);
                                        }
                                    }
                                    if (_row_images.Count != 0)
                                    {
                                        _images.Add(_row_images);
                                    }
                                }

                                // merge images
                                if (_images.Count == 1)
                                {
                                    _real_image_backup = zeus.MDUtilities.HorizontalMergeImages((ArrayList)_images[0]);
                                }
                                else
                                {
                                    _rowImages = new ArrayList();
                                    for (int r = 0; r < _images.Count; ++r)
                                    {
                                        _rowImages.Add(zeus.MDUtilities.HorizontalMergeImages((ArrayList)_images[r]));
                                    }
                                    _real_image_backup = zeus.MDUtilities.VerticalMergeImages(_rowImages);
                                }
                            }
                        }
                        else
                        {
                            if (_Owner != null)
                            {
                                // Small crops are read in one call and shrunk afterwards when
                                // real_scale is below 1, disposing the full-size read.
                                _real_image_backup = _Owner.LoadCropArea(rawfilename, _maxSize, stHeader.wDepth, stHeader.wFormat, stHeader.dwRowBytes, Marshal.SizeOf(stHeader));
                            }

                            if (_real_image_backup == null)
                            {
                                _loaded = false;
                            }
                            else if (real_scale < 1)
                            {
                                Image _scale_image = zeus.MDUtilities.imageResize(_real_image_backup, real_scale, System.Drawing.Drawing2D.InterpolationMode.Default, System.Drawing.Drawing2D.SmoothingMode.HighQuality, System.Drawing.Drawing2D.PixelOffsetMode.HighQuality);
                                _real_image_backup.Dispose();
                                _real_image_backup = _scale_image;
                            }
                        }
                    }
                }

                // Sizes the real layer: the source rectangle covers the whole crop with sides
                // swapped for quarter turns, and the paint rectangle is that size times real_scale
                // above 1 outside fit mode, otherwise 1:1. Example: a 400x300 crop at scale 2
                // paints at 800x600, centred on each axis where it is smaller than the client.
                if (_loaded)
                {
                    // set _realimage_backup info
                    _real_drawrect.X = 0;
                    _real_drawrect.Y = 0;
                    _real_drawrect.Width = _real_image_backup.Width;
                    _real_drawrect.Height = _real_image_backup.Height;
                    if (rotate == 1 || rotate == 3)    // invert
                    {
                        _real_drawrect.Width = _real_image_backup.Height;
                        _real_drawrect.Height = _real_image_backup.Width;
                    }
                    _real_paintrect = ClientRectangle;
                    if (real_scale > 1 && _isfitimage == false)
                    {
                        _real_paintrect.Width = _real_drawrect.Width * real_scale;
                        _real_paintrect.Height = _real_drawrect.Height * real_scale;
                    }
                    else
                    {
                        _real_paintrect.Width = _real_drawrect.Width;
                        _real_paintrect.Height = _real_drawrect.Height;
                    }
                    if (_real_paintrect.Width < this.ClientRectangle.Width)
                    {
                        _real_paintrect.Location = new PointF((this.ClientRectangle.Width - _real_paintrect.Width) / 2, _real_paintrect.Location.Y);
                    }
                    if (_real_paintrect.Height < this.ClientRectangle.Height)
                    {
                        _real_paintrect.Location = new PointF(_real_paintrect.Location.X, (this.ClientRectangle.Height - _real_paintrect.Height) / 2);
                    }

                    _bresult = true;
                }

                if (_rawfile != null) _rawfile.Close();
                // Forces a collection right after the read so bitmaps and tiles no longer
                // referenced are reclaimed before the next load.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                zeus.Log.Write("getimagefromrawfile End");
                return _bresult;
            }
            catch (Exception ex)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
                if (_rawfile != null) _rawfile.Close();
                zeus.Log.Write(string.Format("getimagefromrawfile End : {0}", ex.Message));
                MessageBox.Show(null, ex.Message, zeus.MDUtilities.twainAPName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Decodes one embedded tile: at dwOffset the file holds a four-byte length followed by
        /// that many bytes of encoded image data. Offset 0 marks a tile with no data and returns
        /// null, as does a zero length or one longer than the rest of the file.
        /// </summary>
        private Image getImagefromrawfileposition(FileStream rawfile, uint dwOffset)
        {
            if (dwOffset == 0) return null;

            uint dwSize = 0;
            rawfile.Seek(dwOffset, SeekOrigin.Begin);

            byte[] sizebytes = new byte[Marshal.SizeOf(dwSize)];
            rawfile.Read(sizebytes, 0, sizebytes.Length);
            dwSize = BitConverter.ToUInt32(sizebytes, 0);

            long remaining = rawfile.Length - rawfile.Position;
            if (dwSize == 0 || remaining < 0 || dwSize > remaining) return null;

            byte[] imagebytes = new byte[dwSize];
            rawfile.Read(imagebytes, 0, imagebytes.Length);

            return byteArrayToImage(imagebytes);
        }

        /// <summary>
        /// Copies the bytes into unmanaged memory and marshals them into the header struct; arr
        /// must hold at least the marshalled struct size, which the caller's buffer does.
        /// </summary>
        private zeus.SD_MiiRawImgHeader getrawimageheaderfrombytes(byte[] arr)
        {
            zeus.SD_MiiRawImgHeader _struct = new zeus.SD_MiiRawImgHeader();
            int size = Marshal.SizeOf(_struct);
            IntPtr i = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, i, size);
            _struct = (zeus.SD_MiiRawImgHeader)Marshal.PtrToStructure(i, _struct.GetType());
            Marshal.FreeHGlobal(i);

            return _struct;
        }

        /// <summary>
        /// Same marshalling as the header, for one scale-info record.
        /// </summary>
        private zeus.SD_MiiScaleImageInfo getscaleimageinfofrombytes(byte[] arr)
        {
            zeus.SD_MiiScaleImageInfo _struct = new zeus.SD_MiiScaleImageInfo();
            int size = Marshal.SizeOf(_struct);
            IntPtr i = Marshal.AllocHGlobal(size);
            Marshal.Copy(arr, 0, i, size);
            _struct = (zeus.SD_MiiScaleImageInfo)Marshal.PtrToStructure(i, _struct.GetType());
            Marshal.FreeHGlobal(i);

            return _struct;
        }

        /// <summary>
        /// Reads wSliceImageRowCounts times wSliceImageColumnCounts four-byte entries at lOffset
        /// and splits them into [c][r] lists. Entry (c, r) starts at byte (rowCounts * c + r) * 4;
        /// with 3 per row, c 1 and r 2 start at byte 20. Returns null on a short read and leaves
        /// the stream just past the table.
        /// </summary>
        private ArrayList getoffsetarraylist(FileStream rawfile, long lOffset, zeus.SD_MiiScaleImageInfo stInfo)
        {
            rawfile.Seek(lOffset, System.IO.SeekOrigin.Begin);
            byte[] bytes = new byte[(stInfo.wSliceImageRowCounts * stInfo.wSliceImageColumnCounts) * 4];
            if (rawfile.Read(bytes, 0, bytes.Length) != bytes.Length)
            {
                return null;
            }
            ArrayList _al = new ArrayList();
            for (int c = 0; c < stInfo.wSliceImageColumnCounts; ++c)
            {
                ArrayList _row = new ArrayList();
                for (int r = 0; r < stInfo.wSliceImageRowCounts; ++r)
                {
                    byte[] subbytes = new byte[4];
                    System.Buffer.BlockCopy(bytes, ((int)stInfo.wSliceImageRowCounts * c * 4) + (r * 4), subbytes, 0, 4);
                    _row.Add(subbytes);
                }
                _al.Add(_row);
            }

            return _al;
        }

        /// <summary>
        /// The MemoryStream is left open because Image.FromStream needs its stream for as long as
        /// the image is used.
        /// </summary>
        private Image byteArrayToImage(byte[] byteArrayIn)
        {
            MemoryStream ms = new MemoryStream(byteArrayIn);
            Image returnImage = Image.FromStream(ms);
            return returnImage;
        }

        /// <summary>
        /// Maps a rectangle on the turned image back to the unrotated image, given the turned size
        /// rotateW by rotateH. For a 90 turn X comes from Y and Y from the right edge, 180 mirrors
        /// both axes, and for 270 X comes from the bottom edge. Example: turned 1000x2000, rotate 1
        /// and rect (100,300,200,400) give (300,700,400,200).
        /// </summary>
        private RectangleF getrectanglefbeforerotate(float rotateW, float rotateH, RectangleF rotateRect, int rotate)
        {
            if (rotate == 0)
            {
                return rotateRect;
            }

            RectangleF _rect = rotateRect;
            float _rotateW = rotateW, _rotateH = rotateH;
            switch (rotate)
            {
                case 1:
                    _rotateW = rotateH;
                    _rotateH = rotateW;
                    _rect.X = rotateRect.Y;
                    _rect.Y = rotateW - rotateRect.Right;
                    _rect.Width = rotateRect.Height;
                    _rect.Height = rotateRect.Width;
                    break;
                case 2:
                    _rect.X = rotateW - rotateRect.Right;
                    _rect.Y = rotateH - rotateRect.Bottom;
                    break;
                case 3:
                    _rotateW = rotateH;
                    _rotateH = rotateW;
                    _rect.X = rotateH - rotateRect.Bottom;
                    _rect.Y = rotateRect.X;
                    _rect.Width = rotateRect.Height;
                    _rect.Height = rotateRect.Width;
                    break;
                default:
                    break;
            }

            // Trims the rectangle so it ends inside the unrotated bounds.
            if (_rect.X + _rect.Width >= _rotateW)
            {
                _rect.Width = _rotateW - _rect.X;
            }
            if (_rect.Y + _rect.Height >= _rotateH)
            {
                _rect.Height = _rotateH - _rect.Y - 1;
            }

            return _rect;
        }
    }
}
