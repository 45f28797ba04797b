/*
 * Loads a dropped picture file, shows it scaled to fit the window with a red crop frame the user
 * can drag, and saves the framed part as a JPEG. Settings come from a CropOptions dialog into the
 * form's fields. _LayFrame turns the output size into a centred frame in picture pixels whenever a
 * picture arrives or options are accepted. Painting and dragging both go through _RectDisplay,
 * which maps picture pixels to window pixels, so the frame drawn matches the frame saved. Saving
 * picks the output folder once, builds the file name from prefix, picture name and suffix, and may
 * scale the frame to the output size.
 */
namespace Cropper
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Windows.Forms;

    public class Form1 : System.Windows.Forms.Form
    {
        private System.Windows.Forms.MenuStrip menuStrip1;
        internal System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        internal System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;

        /// <summary>
        /// Output size from the options. A zero width or height makes the frame take the whole
        /// picture, and both sides must be non-zero before they are used as divisors or as the
        /// saved size.
        /// </summary>
        internal Size _size;

        /// <summary>
        /// JPEG quality, passed unchanged to the encoder's Quality parameter when saving.
        /// </summary>
        internal int _quality;

        /// <summary>
        /// When set and both output sides are non-zero, the saved picture is resized to the output
        /// size instead of keeping the frame's pixel size.
        /// </summary>
        internal bool _fScale;

        /// <summary>
        /// When set, a picture whose landscape or portrait orientation differs from the output
        /// size's is framed whole rather than cut to the output proportions.
        /// </summary>
        internal bool _fFullPictureForMixed;

        /// <summary>
        /// When set, dropping a picture from a different folder than the previous one clears the
        /// output folder, so the next save asks again.
        /// </summary>
        internal bool _fResetOutput;

        internal bool _fRightClickSave;

        /// <summary>
        /// When set, saving over an existing file first asks for confirmation.
        /// </summary>
        internal bool _fWarnOverwrite;

        /// <summary>
        /// Goes before the picture's base name in the saved file name; _strFileSuffix goes after
        /// it, before .jpg.
        /// </summary>
        internal string _strFilePrefix;

        internal string _strFileSuffix;

        /// <summary>
        /// The picture shown and cropped. The form disposes it when another picture replaces it and
        /// when the form itself is disposed.
        /// </summary>
        internal Image _image;

        /// <summary>
        /// Full path of the dropped file. Its folder seeds the folder dialog, and its base name
        /// names the saved file.
        /// </summary>
        internal string _strPath;

        /// <summary>
        /// The crop frame, in the picture's own pixel coordinates
        /// </summary>
        internal Rectangle _rectCrop;

        /// <summary>
        /// The folder saved pictures go to, null until the user picks one
        /// </summary>
        internal string _strOutputFolder;

        /// <summary>
        /// Mouse position in window pixels at the last mouse press; dragging measures from here.
        /// </summary>
        private Point _ptDragStart;

        /// <summary>
        /// Frame position in picture pixels at the last mouse press, so each move places the frame
        /// from this start plus the whole mouse offset.
        /// </summary>
        private Point _ptCropStart;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (_image != null))
            {
                _image.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            menuStrip1 = new System.Windows.Forms.MenuStrip();
            saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            menuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // saveToolStripMenuItem (before menuStrip1: Mono registers a shortcut only when its item is added)
            // 
            saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            saveToolStripMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S;
            saveToolStripMenuItem.Size = new System.Drawing.Size(43, 20);
            saveToolStripMenuItem.Text = "&Save";
            saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // menuStrip1
            // 
            menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            saveToolStripMenuItem,
            optionsToolStripMenuItem});
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new System.Drawing.Size(640, 24);
            menuStrip1.TabIndex = 0;
            // 
            // optionsToolStripMenuItem
            // 
            optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            optionsToolStripMenuItem.Size = new System.Drawing.Size(70, 20);
            optionsToolStripMenuItem.Text = "&Options...";
            optionsToolStripMenuItem.Click += new System.EventHandler(this.optionsToolStripMenuItem_Click);
            // 
            // Form1
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(640, 480);
            this.Controls.Add(menuStrip1);
            this.MainMenuStrip = menuStrip1;
            this.Name = "Form1";
            this.Text = "Cropper";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.Form1_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseMove);
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public Form1()
        {
            InitializeComponent();
            // Double buffering avoids flicker on repaint, and ResizeRedraw repaints the whole
            // window on resize so the picture refits.
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            // A CropOptions built without arguments supplies the starting settings; it is only
            // read here, never shown.
            using (CropOptions options = new CropOptions())
            {
                _GetSettings(options);
            }
        }

        /// <summary>
        /// Copies every setting from the options dialog into the form's fields. It runs at startup
        /// and after the dialog is accepted.
        /// </summary>
        private void _GetSettings(CropOptions options)
        {
            _size = options.SizeInput;
            _quality = options.Quality;
            _fScale = options.FScale;
            _fFullPictureForMixed = options.FFullPictureForMixed;
            _fResetOutput = options.FResetOutput;
            _fRightClickSave = options.FRightClickSave;
            _fWarnOverwrite = options.FWarnOverwrite;
            _strFilePrefix = options.StrFilePrefix;
            _strFileSuffix = options.StrFileSuffix;
        }

        /// <summary>
        /// _FWholePicture - true when the frame takes the entire picture: the output size has
        /// a zero side, or the orientations differ and mixed orientation includes the entire picture
        /// </summary>
        private bool _FWholePicture()
        {
            // For a 200x400 portrait picture and a 300x200 output, the orientation test compares
            // false with true, so the whole picture is taken when mixed orientation is set.
            return (_size.Width == 0) || (_size.Height == 0)
                || (_fFullPictureForMixed && ((_image.Width > _image.Height) != (_size.Width > _size.Height)));
        }

        /// <summary>
        /// _LayFrame - lays the largest frame with the output size's proportions in the picture, centred
        /// </summary>
        private void _LayFrame()
        {
            if (_image == null)
                return;
            // Starts from the whole picture. When _FWholePicture holds, this is the final frame,
            // so the divisions below only run with both output sides non-zero.
            _rectCrop = new Rectangle(Point.Empty, _image.Size);
            if (!_FWholePicture())
            {
                // Compares aspect ratios by cross-multiplying in long to avoid int overflow. A
                // relatively wider picture keeps full height and a narrower frame; otherwise it
                // keeps full width and a shorter frame. For 400x200 and 300x200: 80000 > 60000, so
                // width is 200*300/200 = 300 and X is (400-300)/2 = 50.
                if ((long)_image.Width * _size.Height > (long)_image.Height * _size.Width)
                    _rectCrop.Width = (int)((long)_image.Height * _size.Width / _size.Height);
                else
                    _rectCrop.Height = (int)((long)_image.Width * _size.Height / _size.Width);
                _rectCrop.X = (_image.Width - _rectCrop.Width) / 2;
                _rectCrop.Y = (_image.Height - _rectCrop.Height) / 2;
            }
            Invalidate();
        }

        /// <summary>
        /// _RectDisplay - where the picture is drawn: scaled to fit below the menu, proportions kept
        /// </summary>
        private RectangleF _RectDisplay(out float scale)
        {
            int top = menuStrip1.Bottom;
            // Scale is the smaller of the width ratio and the ratio of the height below the menu,
            // so the picture fits both ways. A 640x480 client with the menu ending at 24 and a
            // 400x200 picture gives min(1.6, 2.28) = 1.6, a 640x320 area placed at (0, 92).
            scale = Math.Min((float)ClientSize.Width / _image.Width, (float)(ClientSize.Height - top) / _image.Height);
            float width = _image.Width * scale;
            float height = _image.Height * scale;
            return new RectangleF((ClientSize.Width - width) / 2, top + (ClientSize.Height - top - height) / 2, width, height);
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (_image == null)
                return;
            // The output folder is asked for only once, starting in the picture's folder.
            // Cancelling leaves it null and saves nothing.
            if (_strOutputFolder == null)
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    dialog.SelectedPath = Path.GetDirectoryName(_strPath);
                    if (dialog.ShowDialog(this) != DialogResult.OK)
                        return;
                    _strOutputFolder = dialog.SelectedPath;
                }
            }
            // For prefix pre-, picture photo.png and suffix -suf this gives pre-photo-suf.jpg in
            // the output folder.
            string strFile = Path.Combine(_strOutputFolder, _strFilePrefix + Path.GetFileNameWithoutExtension(_strPath) + _strFileSuffix + ".jpg");
            if (_fWarnOverwrite && File.Exists(strFile)
                && (MessageBox.Show(this, strFile + " exists. Overwrite it?", "Cropper", MessageBoxButtons.YesNo) != DialogResult.Yes))
                return;

            // Without scaling, the saved picture has the frame's own pixel size.
            Size sizeOutput = _rectCrop.Size;
            if (_fScale && (_size.Width != 0) && (_size.Height != 0))
            {
                sizeOutput = _size;
                if (_FWholePicture())
                {
                    // a whole picture taken for mixed orientation fits inside the output size
                    float scale = Math.Min((float)_size.Width / _rectCrop.Width, (float)_size.Height / _rectCrop.Height);
                    // For a whole 200x400 picture and a 60x40 output, scale is min(0.3, 0.1) =
                    // 0.1, giving 20x40.
                    sizeOutput = new Size((int)Math.Round(_rectCrop.Width * scale), (int)Math.Round(_rectCrop.Height * scale));
                }
            }
            using (Bitmap bitmap = new Bitmap(sizeOutput.Width, sizeOutput.Height))
            {
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    // Draws only the frame's part of the picture, stretched to the output size.
                    graphics.DrawImage(_image, new Rectangle(Point.Empty, sizeOutput), _rectCrop, GraphicsUnit.Pixel);
                }
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)_quality);
                // Saves through the encoder whose MIME type is JPEG, with the quality parameter.
                bitmap.Save(strFile, Array.Find(ImageCodecInfo.GetImageEncoders(), codec => codec.MimeType == "image/jpeg"), parameters);
            }
        }

        private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The dialog opens showing the current settings.
            using (CropOptions options = new CropOptions(_size, _quality, _fScale, _fFullPictureForMixed, _fResetOutput,
                                                         _fRightClickSave, _fWarnOverwrite, _strFilePrefix, _strFileSuffix))
            {
                if (options.ShowDialog(this) == DialogResult.OK)
                {
                    _GetSettings(options);
                    // Re-laying the frame recentres it for the new settings, so any dragged
                    // position is dropped.
                    _LayFrame();
                }
            }
        }

        private void Form1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted, shown as a copy.
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
        }

        private void Form1_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped path is used.
            string strPath = ((string[])e.Data.GetData(DataFormats.FileDrop))[0];
            Image image;
            try
            {
                // read from memory, so that the file is not kept locked
                image = Image.FromStream(new MemoryStream(File.ReadAllBytes(strPath)));
            }
            catch (ArgumentException)
            {
                MessageBox.Show(this, Path.GetFileName(strPath) + " is not a picture.", "Cropper");
                return;
            }
            // The old picture is disposed only after the new one has loaded, so a failed drop
            // keeps it.
            if (_image != null)
                _image.Dispose();
            _image = image;
            // Runs before _strPath is replaced, so it compares against the previous picture's
            // folder.
            if (_fResetOutput && (Path.GetDirectoryName(strPath) != Path.GetDirectoryName(_strPath)))
                _strOutputFolder = null;
            _strPath = strPath;
            this.Text = Path.GetFileName(strPath);
            _LayFrame();
        }

        private void Form1_Paint(object sender, PaintEventArgs e)
        {
            if (_image == null)
                return;
            float scale;
            RectangleF rectDisplay = _RectDisplay(out scale);
            e.Graphics.DrawImage(_image, rectDisplay);
            // Maps the frame from picture to window pixels using the display offset and scale. One
            // pixel comes off width and height because DrawRectangle's outline reaches one pixel
            // past them.
            e.Graphics.DrawRectangle(Pens.Red, rectDisplay.X + _rectCrop.X * scale, rectDisplay.Y + _rectCrop.Y * scale,
                                     _rectCrop.Width * scale - 1, _rectCrop.Height * scale - 1);
        }

        private void Form1_MouseDown(object sender, MouseEventArgs e)
        {
            // Goes through the menu item, so a right-click save runs the same folder and overwrite
            // checks as Save.
            if ((e.Button == MouseButtons.Right) && _fRightClickSave)
                saveToolStripMenuItem.PerformClick();
            // Both starts are recorded for any button, but MouseMove only moves the frame on the
            // left button.
            _ptDragStart = e.Location;
            _ptCropStart = _rectCrop.Location;
        }

        private void Form1_MouseMove(object sender, MouseEventArgs e)
        {
            if ((_image == null) || (e.Button != MouseButtons.Left))
                return;
            float scale;
            // Only the scale is needed, to turn window pixels into picture pixels.
            _RectDisplay(out scale);
            int x = _ptCropStart.X + (int)Math.Round((e.X - _ptDragStart.X) / scale);
            int y = _ptCropStart.Y + (int)Math.Round((e.Y - _ptDragStart.Y) / scale);
            // Clamping keeps the frame inside the picture: X stays between 0 and picture width
            // minus frame width, and likewise for Y.
            _rectCrop.X = Math.Max(0, Math.Min(x, _image.Width - _rectCrop.Width));
            _rectCrop.Y = Math.Max(0, Math.Min(y, _image.Height - _rectCrop.Height));
            Invalidate();
        }
    }
}
