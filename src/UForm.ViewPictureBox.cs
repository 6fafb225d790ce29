/*
 * Lets the user pick an image file and shows it in a picture box that fills the form, scaled to
 * fit without distortion.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using MilaLio.Forms;

namespace UForm
{
    /// <summary>
    /// 画像ファイルを開いてタブに合わせて表示する
    /// </summary>
    public class ViewPictureBox : BaseForm
    {
        internal PictureBox pic = new PictureBox() { Dock = DockStyle.Fill, SizeMode = PictureBoxSizeMode.Zoom };

        public ViewPictureBox()
        {
            Button btnOpen = new Button() { Text = "開く", Dock = DockStyle.Top };
            btnOpen.Click += (s, e) =>
            {
                using (OpenFileDialog dlg = new OpenFileDialog() { Filter = "画像|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif" })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK) { OpenImage(dlg.FileName); }
                }
            };
            this.Controls.Add(this.pic);
            this.Controls.Add(btnOpen);
        }

        internal void OpenImage(string strFile)
        {
            // The file is read fully into memory and decoded from a MemoryStream, so the file
            // itself does not stay open while the image is shown.
            this.pic.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(strFile)));
        }
    }
}
