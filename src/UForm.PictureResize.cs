/*
 * Collects image paths through a file dialog, scales each to the width entered while keeping the
 * aspect ratio, and saves it as JPEG into the subfolder ComFileName of that image's own folder.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using MilaLio.Forms;

namespace UForm
{
    /// <summary>
    /// 画像を指定の幅に縮小し、ComFileName のフォルダに JPEG で保存する
    /// </summary>
    public class PictureResize : BaseForm
    {
        public string ComFileName = string.Empty;
        internal ListBox lstFiles = new ListBox() { Dock = DockStyle.Fill };
        internal TextBox txtWidth = new TextBox() { Text = "800", Dock = DockStyle.Bottom };
        internal Button btnRun = new Button() { Text = "実行", Dock = DockStyle.Bottom };

        public PictureResize()
        {
            Button btnAdd = new Button() { Text = "画像の追加...", Dock = DockStyle.Top };
            btnAdd.Click += (s, e) =>
            {
                using (OpenFileDialog dlg = new OpenFileDialog() { Multiselect = true })
                {
                    if (DialogResult.OK == dlg.ShowDialog(this)) { this.lstFiles.Items.AddRange(dlg.FileNames); }
                }
            };
            this.btnRun.Click += (s, e) => Run();
            this.Controls.AddRange(new Control[] { this.lstFiles, btnAdd, new Label() { Text = "幅", Dock = DockStyle.Bottom }, this.txtWidth, this.btnRun });
        }

        void Run()
        {
            int nWidth;
            // Rejects input that is not a number, as well as zero and negatives.
            if (!int.TryParse(this.txtWidth.Text, out nWidth) || nWidth <= 0)
            {
                errinfo.MsgShow(this, "幅には正の数を入力してください。");
                return;
            }
            foreach (string strFile in this.lstFiles.Items)
            {
                // CreateDirectory does nothing if the folder already exists. An empty ComFileName
                // targets the image's own folder.
                string strDir = Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(strFile), this.ComFileName)).FullName;
                using (Image img = Image.FromFile(strFile))
                using (Bitmap bmp = new Bitmap(img, nWidth, System.Math.Max(1, img.Height * nWidth / img.Width)))
                {
                    // Images sharing a base name, such as a.png and a.bmp, both write a.jpg, and
                    // the last one wins.
                    bmp.Save(Path.Combine(strDir, Path.GetFileNameWithoutExtension(strFile) + ".jpg"), ImageFormat.Jpeg);
                }
            }
            // The count is the number of list entries.
            errinfo.MsgShow(this, this.lstFiles.Items.Count + " 件保存しました。");
        }
    }
}
