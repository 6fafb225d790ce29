using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using MilaLio.Forms;

namespace UForm
{
    /// <summary>
    /// フォルダの Word・Excel・PowerPoint ファイルから検索文字を含む文章を抜き出す
    /// </summary>
    public class Office2Txt : BaseForm
    {
        public DataTable dTable = new DataTable();
        public string dFindTxt = string.Empty;
        internal TextBox txtFolder = new TextBox() { Dock = DockStyle.Top };
        internal TextBox txtFind = new TextBox() { Dock = DockStyle.Top };
        internal Button btnOK = new Button() { Text = "OK", Dock = DockStyle.Bottom };

        public Office2Txt()
        {
            this.Text = "Office ファイルの検索";
            this.dTable.Columns.Add("ファイル名");
            this.dTable.Columns.Add("テキスト");
            Button btnFolder = new Button() { Text = "フォルダ...", Dock = DockStyle.Top };
            btnFolder.Click += (s, e) =>
            {
                using (FolderBrowserDialog dlg = new FolderBrowserDialog())
                {
                    if (dlg.ShowDialog(this) == DialogResult.OK) { this.txtFolder.Text = dlg.SelectedPath; }
                }
            };
            Button btnCancel = new Button() { Text = "キャンセル", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            this.btnOK.Click += (s, e) => Find();
            this.Controls.AddRange(new Control[] { this.txtFind, new Label() { Text = "検索文字", Dock = DockStyle.Top },
                btnFolder, this.txtFolder, new Label() { Text = "フォルダ", Dock = DockStyle.Top }, this.btnOK, btnCancel });
            this.CancelButton = btnCancel;
        }

        void Find()
        {
            this.dFindTxt = this.txtFind.Text;
            if (string.Empty == this.dFindTxt || !Directory.Exists(this.txtFolder.Text))
            {
                errinfo.MsgShow(this, "フォルダと検索文字を入力してください。");
                return;
            }
            foreach (string strFile in Directory.GetFiles(this.txtFolder.Text))
            {
                if (!new[] { ".docx", ".xlsx", ".pptx" }.Contains(Path.GetExtension(strFile).ToLower())) { continue; }
                using (ZipArchive zip = ZipFile.OpenRead(strFile))
                {
                    // 段落 (w:p, a:p) と Excel の文字列 (si, is) ごとに、その中の t 要素をつなげる
                    foreach (ZipArchiveEntry ent in zip.Entries.Where(x => x.FullName.EndsWith(".xml")))
                    {
                        using (Stream st = ent.Open())
                        {
                            foreach (XElement el in XDocument.Load(st).Descendants().Where(x => new[] { "p", "si", "is" }.Contains(x.Name.LocalName)))
                            {
                                string str = string.Concat(el.Descendants().Where(x => x.Name.LocalName == "t").Select(x => x.Value));
                                if (str.Contains(this.dFindTxt)) { this.dTable.Rows.Add(Path.GetFileName(strFile), str); }
                            }
                        }
                    }
                }
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
