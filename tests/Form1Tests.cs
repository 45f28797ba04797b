/*
 * Exercises Form1 without showing it. Tests write pictures into a per-test temporary folder, raise
 * drop and mouse events through Control's protected On... methods, and read or set the form's
 * internal fields directly. Modal windows the form opens are answered by an Application.Idle
 * handler that _OnDialog installs before the action, because the modal call blocks until the
 * window closes. xUnit builds a new instance for each test, so the folder and form made at
 * construction belong to one test. Dispose unhooks the handler, disposes the form and deletes the
 * folder.
 */
namespace Cropper.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using Xunit;

    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// A fresh random folder under the temp path, so tests neither clash nor leave files;
        /// Dispose deletes it with its contents.
        /// </summary>
        private readonly string _strFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        private readonly Form1 _form = new Form1();

        /// <summary>
        /// Kept so Dispose can unhook it; otherwise it would stay on Application.Idle after the
        /// test.
        /// </summary>
        private EventHandler _idle;

        public void Dispose()
        {
            Application.Idle -= _idle;
            _form.Dispose();
            Directory.Delete(_strFolder, true);
        }

        private string _Picture(string strName, int width, int height)
        {
            string strPath = Path.Combine(_strFolder, strName);
            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                // The hatched fill gives the picture detail, so JPEG quality settings make a
                // measurable difference in file size.
                graphics.FillRectangle(new HatchBrush(HatchStyle.DiagonalCross, Color.Navy, Color.Gold), 0, 0, width, height);
                bitmap.Save(strPath, ImageFormat.Png);
            }
            return strPath;
        }

        /// <summary>
        /// _Raise - raises a Control event the way the window system does, through its protected On... method
        /// </summary>
        private void _Raise(string strMethod, EventArgs e)
        {
            // Looks the method up on Control, where the On... methods are declared, and invokes it
            // on the form. This raises the event to the handlers InitializeComponent wired.
            typeof(Control).GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, new object[] { e });
        }

        private void _Drop(params string[] astrPath)
        {
            // Packs the paths as a file-drop string array, the format Form1_DragDrop reads.
            DataObject data = new DataObject(DataFormats.FileDrop, astrPath);
            _Raise("OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        /// <summary>
        /// _OnDialog - acts once on each modal window that opens over Form1
        /// </summary>
        private void _OnDialog(Action<Form> act)
        {
            // Windows already handled, so each one is acted on only once.
            List<Form> forms = new List<Form>();
            _idle = (sender, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    // Acts on one new modal window per idle event, then returns and leaves any
                    // others to later idle events.
                    if (form.Modal && !forms.Contains(form))
                    {
                        forms.Add(form);
                        act(form);
                        return;
                    }
                }
            };
            // Must be installed before the action that opens the window, since that call does not
            // return until the handler closes it.
            Application.Idle += _idle;
        }

        [Fact]
        public void DroppedPictureIsShownWithItsFrame()
        {
            // other.png does not exist; the drop still works because only the first path is read.
            // The whole-picture frame follows from the output size the form starts with.
            _Drop(_Picture("dropped.png", 40, 30), "other.png");

            Assert.Equal(new Size(40, 30), _form._image.Size);
            Assert.Equal(new Rectangle(0, 0, 40, 30), _form._rectCrop);
            Assert.Equal("dropped.png", _form.Text);
        }

        [Theory]
        [InlineData(DialogResult.OK, 300, 100)]
        [InlineData(DialogResult.Cancel, 0, 0)]
        public void OptionsAreTakenOnlyOnOk(DialogResult result, int width, int height)
        {
            _Drop(_Picture("landscape.png", 300, 200));
            // Setting DialogResult on a modal form closes it with that result.
            _OnDialog(dialog =>
            {
                dialog.Controls.Find("tbxWidth", true)[0].Text = "300";
                dialog.Controls.Find("tbxHeight", true)[0].Text = "100";
                dialog.DialogResult = result;
            });

            _form.optionsToolStripMenuItem.PerformClick();

            Assert.Equal(new Size(width, height), _form._size);
            // With OK, a 300x200 picture and a 300x100 output give 300*100 < 200*300, so height is
            // 300*100/300 = 100 and Y is (200-100)/2 = 50. With Cancel, the starting 0x0 size
            // stays and the frame is the whole picture.
            Assert.Equal(width == 0 ? new Rectangle(0, 0, 300, 200) : new Rectangle(0, 50, 300, 100), _form._rectCrop);
        }

        [Fact]
        public void OptionsCancelIsTakenWithQualityOutOfRange()
        {
            string strActive = null;
            _OnDialog(dialog =>
            {
                // Any other modal window is closed, so only the options dialog is driven.
                if (!(dialog is CropOptions))
                {
                    dialog.Close();
                    return;
                }
                // Types an out-of-range quality and focuses that box, then moves focus to button2
                // before clicking it. The recorded active control shows that focus did leave the
                // quality box.
                Control tbxQuality = dialog.Controls.Find("tbxQuality", true)[0];
                tbxQuality.Text = "150";
                tbxQuality.Select();
                Button button2 = (Button)dialog.Controls.Find("button2", true)[0];
                button2.Select();
                strActive = dialog.ActiveControl.Name;
                button2.PerformClick();
            });

            _form.optionsToolStripMenuItem.PerformClick();

            Assert.Equal("button2", strActive);
            // Quality must read 100 after the dialog closes with 150 typed.
            Assert.Equal(100, _form._quality);
        }

        /// <summary>
        /// Row one: a 400x200 picture and 300x200 output give a 300x200 frame at X 50. Row two: a
        /// portrait picture, landscape output and mixed set give the whole picture. Row three: the
        /// same without mixed gives height 200*200/300 = 133 at Y (400-133)/2 = 133. Row four: a
        /// zero output height gives the whole picture.
        /// </summary>
        [Theory]
        [InlineData(400, 200, 300, 200, true, 50, 0, 300, 200)]
        [InlineData(200, 400, 300, 200, true, 0, 0, 200, 400)]
        [InlineData(200, 400, 300, 200, false, 0, 133, 200, 133)]
        [InlineData(400, 200, 300, 0, false, 0, 0, 400, 200)]
        public void FrameFitsOutputProportions(int pictureWidth, int pictureHeight, int width, int height, bool fFullPictureForMixed,
                                               int x, int y, int cropWidth, int cropHeight)
        {
            // Fields are set before the drop because the drop lays the frame from them.
            _form._size = new Size(width, height);
            _form._fFullPictureForMixed = fFullPictureForMixed;

            _Drop(_Picture("picture.png", pictureWidth, pictureHeight));

            Assert.Equal(new Rectangle(x, y, cropWidth, cropHeight), _form._rectCrop);
        }

        [Fact]
        public void DragStopsAtPictureEdge()
        {
            _form._size = new Size(200, 100);
            _Drop(_Picture("wide.png", 400, 100));

            // The 400x100 picture with a 200x100 output gets a 200x100 frame at X 100. A move far
            // right and up is clamped to X 400-200 = 200 and Y 0, whatever the display scale.
            _Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
            _Raise("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 5000, -5000, 0));

            Assert.Equal(new Rectangle(200, 0, 200, 100), _form._rectCrop);
        }

        [Fact]
        public void FileThatIsNotPictureKeepsPictureBefore()
        {
            _Drop(_Picture("before.png", 30, 20));
            string strText = Path.Combine(_strFolder, "notes.txt");
            // Text bytes make Image.FromStream throw ArgumentException, so the form shows a
            // message instead.
            File.WriteAllText(strText, "not a picture");
            bool fMessage = false;
            // The message box is noted and closed so the drop can return.
            _OnDialog(box =>
            {
                fMessage = true;
                box.Close();
            });

            _Drop(strText);

            Assert.True(fMessage);
            Assert.Equal(new Size(30, 20), _form._image.Size);
            Assert.Equal("before.png", _form.Text);
        }
    
        /// <summary>
        /// Clicks Save and returns where a file of the given name would be: in the output folder,
        /// or else the test folder.
        /// </summary>
        private string _Saved(string strName)
        {
            _form.saveToolStripMenuItem.PerformClick();
            return Path.Combine(_form._strOutputFolder ?? _strFolder, strName);
        }

        [Fact]
        public void DroppedPictureIsSavedAsJpegOfOutputSize()
        {
            _form._size = new Size(60, 40);
            _form._fScale = true;
            _form._strFilePrefix = "pre-";
            _form._strFileSuffix = "-suf";
            _form._strOutputFolder = Directory.CreateDirectory(Path.Combine(_strFolder, "out")).FullName;
            _Drop(_Picture("photo.png", 400, 200));

            // Sends Ctrl+S as a key-down message through ProcessCmdKey, which returns true when
            // the key was handled. This shows the menu shortcut reaches Save.
            object[] args = { Message.Create(_form.Handle, 0x100, (IntPtr)Keys.S, IntPtr.Zero), Keys.Control | Keys.S };
            Assert.True((bool)typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, args));

            // A 400x200 picture with a 60x40 output gets a 300x200 frame, scaled to 60x40 and
            // saved as pre-photo-suf.jpg.
            using (Image saved = Image.FromFile(Path.Combine(_form._strOutputFolder, "pre-photo-suf.jpg")))
            {
                Assert.Equal(ImageFormat.Jpeg, saved.RawFormat);
                Assert.Equal(new Size(60, 40), saved.Size);
            }
        }

        [Theory]
        [InlineData(false, 400, 200, 300, 200)]
        [InlineData(true, 200, 400, 20, 40)]
        public void SavedSizeIsFrameUnscaledAndWholePictureFitsOutput(bool fScale, int pictureWidth, int pictureHeight, int width, int height)
        {
            _form._size = new Size(60, 40);
            _form._fScale = fScale;
            // Presetting the output folder skips the folder dialog.
            _form._strOutputFolder = _strFolder;
            _Drop(_Picture("photo.png", pictureWidth, pictureHeight));

            using (Image saved = Image.FromFile(_Saved("photo.jpg")))
            {
                Assert.Equal(new Size(width, height), saved.Size);
            }
        }

        [Fact]
        public void LowerQualityGivesSmallerFile()
        {
            _form._strOutputFolder = _strFolder;
            _Drop(_Picture("photo.png", 200, 200));
            _form._quality = 10;
            // A different suffix keeps the two saves in separate files.
            _form._strFileSuffix = "10";
            long lengthLow = new FileInfo(_Saved("photo10.jpg")).Length;
            _form._quality = 90;
            _form._strFileSuffix = "90";
            long lengthHigh = new FileInfo(_Saved("photo90.jpg")).Length;

            Assert.True(lengthLow < lengthHigh, lengthLow + " >= " + lengthHigh);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RightClickSavesOnlyWhenSet(bool fRightClickSave)
        {
            _form._fRightClickSave = fRightClickSave;
            _form._strOutputFolder = _strFolder;
            _Drop(_Picture("photo.png", 40, 30));

            _Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 10, 10, 0));

            // The output folder is preset, so with the option set the right press saves without
            // any dialog.
            Assert.Equal(fRightClickSave, File.Exists(Path.Combine(_strFolder, "photo.jpg")));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void PictureFromOtherFolderForgetsOutputOnlyWhenSet(bool fResetOutput)
        {
            _form._fResetOutput = fResetOutput;
            _Drop(_Picture("first.png", 40, 30));
            // Set after the first drop, so that drop's own folder comparison cannot clear it.
            _form._strOutputFolder = _strFolder;
            string strOther = Directory.CreateDirectory(Path.Combine(_strFolder, "other")).FullName;
            // The second picture is moved into a subfolder so its folder differs from the first.
            File.Move(_Picture("second.png", 40, 30), Path.Combine(strOther, "second.png"));

            _Drop(Path.Combine(strOther, "second.png"));

            Assert.Equal(fResetOutput ? null : _strFolder, _form._strOutputFolder);
        }

        [Theory]
        [InlineData(DialogResult.OK)]
        [InlineData(DialogResult.Cancel)]
        public void FirstSaveAsksForFolderInPictureFolder(DialogResult result)
        {
            _Drop(_Picture("photo.png", 40, 30));
            // The folder dialog is answered without changing its path, so OK picks its starting
            // folder, the picture's own.
            _OnDialog(dialog => dialog.DialogResult = result);

            _form.saveToolStripMenuItem.PerformClick();

            Assert.Equal(result == DialogResult.OK ? _strFolder : null, _form._strOutputFolder);
            Assert.Equal(result == DialogResult.OK, File.Exists(Path.Combine(_strFolder, "photo.jpg")));
        }

        [Theory]
        [InlineData(true, DialogResult.No, false)]
        [InlineData(true, DialogResult.Yes, true)]
        [InlineData(false, DialogResult.No, true)]
        public void OverwriteAsksOnlyWhenSet(bool fWarnOverwrite, DialogResult answer, bool fOverwritten)
        {
            _form._fWarnOverwrite = fWarnOverwrite;
            _form._strOutputFolder = _strFolder;
            _Drop(_Picture("photo.png", 40, 30));
            string strFile = Path.Combine(_strFolder, "photo.jpg");
            // A three-byte file stands in as the existing one; any other length afterwards means
            // it was overwritten.
            File.WriteAllText(strFile, "old");
            bool fAsked = false;
            _OnDialog(box =>
            {
                fAsked = true;
                box.DialogResult = answer;
            });

            _form.saveToolStripMenuItem.PerformClick();

            // With the option off no window opens, so the handler never runs.
            Assert.Equal(fWarnOverwrite, fAsked);
            Assert.Equal(fOverwritten, new FileInfo(strFile).Length != 3);
        }
    }
}
