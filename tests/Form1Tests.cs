namespace Cropper.Tests
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Reflection;
    using System.Windows.Forms;
    using Xunit;

    public class Form1Tests : IDisposable
    {
        private readonly string _strFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        private readonly Form1 _form = new Form1();

        public void Dispose()
        {
            _form.Dispose();
            Directory.Delete(_strFolder, true);
        }

        private string _Picture(string strName, int width, int height)
        {
            string strPath = Path.Combine(_strFolder, strName);
            using (Bitmap bitmap = new Bitmap(width, height))
            {
                bitmap.Save(strPath, ImageFormat.Png);
            }
            return strPath;
        }

        /// <summary>
        /// _Raise - raises a Control event the way the window system does, through its protected On... method
        /// </summary>
        private void _Raise(string strMethod, EventArgs e)
        {
            typeof(Control).GetMethod(strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_form, new object[] { e });
        }

        private void _Drop(string strPath)
        {
            DataObject data = new DataObject(DataFormats.FileDrop, new string[] { strPath });
            _Raise("OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        /// <summary>
        /// _OnDialog - acts once on the first modal window that opens over Form1
        /// </summary>
        private static void _OnDialog(Action<Form> act)
        {
            EventHandler idle = null;
            idle = (sender, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form.Modal)
                    {
                        Application.Idle -= idle;
                        act(form);
                        return;
                    }
                }
            };
            Application.Idle += idle;
        }

        [Fact]
        public void DroppedPictureIsShownWithItsFrame()
        {
            string strPath = _Picture("dropped.png", 40, 30);
            _Raise("OnDragDrop", new DragEventArgs(new DataObject(DataFormats.FileDrop, new string[] { strPath, "other.png" }),
                                                   0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));

            Assert.Equal(new Size(40, 30), _form._image.Size);
            Assert.Equal(new Rectangle(0, 0, 40, 30), _form._rectCrop);
            Assert.Equal("dropped.png", _form.Text);
            File.Delete(strPath);
        }

        [Theory]
        [InlineData(DialogResult.OK, 300, 100)]
        [InlineData(DialogResult.Cancel, 0, 0)]
        public void OptionsAreTakenOnlyOnOk(DialogResult result, int width, int height)
        {
            _Drop(_Picture("landscape.png", 300, 200));
            _OnDialog(dialog =>
            {
                dialog.Controls.Find("tbxWidth", true)[0].Text = "300";
                dialog.Controls.Find("tbxHeight", true)[0].Text = "100";
                dialog.DialogResult = result;
            });

            _form.optionsToolStripMenuItem.PerformClick();

            Assert.Equal(new Size(width, height), _form._size);
            Assert.Equal(width == 0 ? new Rectangle(0, 0, 300, 200) : new Rectangle(0, 50, 300, 100), _form._rectCrop);
        }

        [Theory]
        [InlineData(400, 200, 300, 200, true, 50, 0, 300, 200)]
        [InlineData(200, 400, 300, 200, true, 0, 0, 200, 400)]
        [InlineData(200, 400, 300, 200, false, 0, 133, 200, 133)]
        [InlineData(400, 200, 300, 0, false, 0, 0, 400, 200)]
        public void FrameFitsOutputProportions(int pictureWidth, int pictureHeight, int width, int height, bool fFullPictureForMixed,
                                               int x, int y, int cropWidth, int cropHeight)
        {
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

            _Raise("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
            _Raise("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 5000, -5000, 0));

            Assert.Equal(new Rectangle(200, 0, 200, 100), _form._rectCrop);
        }

        [Fact]
        public void FileThatIsNotPictureKeepsPictureBefore()
        {
            _Drop(_Picture("before.png", 30, 20));
            string strText = Path.Combine(_strFolder, "notes.txt");
            File.WriteAllText(strText, "not a picture");
            bool fMessage = false;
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
    }
}
