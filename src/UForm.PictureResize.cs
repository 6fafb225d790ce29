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
            this.Text = "画像リサイズ";
            Button btnAdd = new Button() { Text = "画像の追加...", Dock = DockStyle.Top };
            btnAdd.Click += (s, e) =>
            {
                using (OpenFileDialog dlg = new OpenFileDialog() { Multiselect = true, Filter = "画像|*.jpg;*.jpeg;*.png;*.bmp;*.gif;*.tif" })
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK) { this.lstFiles.Items.AddRange(dlg.FileNames); }
                }
            };
            this.btnRun.Click += (s, e) => Run();
            this.Controls.AddRange(new Control[] { this.lstFiles, btnAdd, new Label() { Text = "幅", Dock = DockStyle.Bottom }, this.txtWidth, this.btnRun });
        }

        void Run()
        {
            int nWidth;
            if (!int.TryParse(this.txtWidth.Text, out nWidth) || nWidth <= 0)
            {
                errinfo.MsgShow(this, "幅には正の数を入力してください。");
                return;
            }
            foreach (string strFile in this.lstFiles.Items)
            {
                string strDir = Path.Combine(Path.GetDirectoryName(strFile), this.ComFileName);
                Directory.CreateDirectory(strDir);
                using (Image img = Image.FromFile(strFile))
                using (Bitmap bmp = new Bitmap(nWidth, System.Math.Max(1, img.Height * nWidth / img.Width)))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.DrawImage(img, 0, 0, bmp.Width, bmp.Height);
                    }
                    bmp.Save(Path.Combine(strDir, Path.GetFileNameWithoutExtension(strFile) + ".jpg"), ImageFormat.Jpeg);
                }
            }
            errinfo.MsgShow(this, string.Format("{0} 件保存しました。", this.lstFiles.Items.Count));
        }
    }
}
