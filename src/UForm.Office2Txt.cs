/*
 * Searches the top level of a folder for .docx, .xlsx and .pptx files and opens each one as a zip.
 * In every .xml part it joins the t text of each paragraph or string element, and adds the file
 * name and text to dTable when the search text occurs. The form then closes with OK, so the caller
 * reads dTable and dFindTxt.
 */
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
    /// フォルダの .docx .xlsx .pptx から検索文字を含む段落・セルを抜き出す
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
            this.dTable.Columns.Add("ファイル名");
            this.dTable.Columns.Add("テキスト");
            Button btnCancel = new Button() { Text = "キャンセル", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            this.btnOK.Click += (s, e) => Find();
            this.Controls.AddRange(new Control[] { this.txtFind, this.txtFolder, new Label() { Text = "フォルダ / 検索文字", Dock = DockStyle.Top }, this.btnOK, btnCancel });
        }

        void Find()
        {
            this.dFindTxt = this.txtFind.Text;
            // Both an existing folder and non-empty search text are required.
            if (string.Empty == this.dFindTxt || !Directory.Exists(this.txtFolder.Text))
            {
                errinfo.MsgShow(this, "フォルダと検索文字を入力してください。");
                return;
            }
            // Subfolders are not searched. The extension is lower-cased, so ".DOCX" matches too.
            foreach (string strFile in Directory.GetFiles(this.txtFolder.Text).Where(x => new[] { ".docx", ".xlsx", ".pptx" }.Contains(Path.GetExtension(x).ToLower())))
            {
                using (ZipArchive zip = ZipFile.OpenRead(strFile))
                {
                    // 段落 (w:p, a:p) と Excel の文字列 (si, is) ごとに、中の t 要素をつなげる
                    foreach (ZipArchiveEntry ent in zip.Entries.Where(x => x.FullName.EndsWith(".xml")))
                    {
                        using (Stream st = ent.Open())
                        {
                            // p covers Word and PowerPoint paragraphs; si and is are Excel shared
                            // and inline strings. Each matched element's own t descendants are
                            // joined, so text split across runs is found.
                            foreach (XElement el in XDocument.Load(st).Descendants().Where(x => new[] { "p", "si", "is" }.Contains(x.Name.LocalName)))
                            {
                                string str = string.Concat(el.Descendants().Where(x => "t" == x.Name.LocalName).Select(x => x.Value));
                                // string.Contains compares ordinally and case-sensitively. Each
                                // matching element adds its own row.
                                if (str.Contains(this.dFindTxt)) { this.dTable.Rows.Add(Path.GetFileName(strFile), str); }
                            }
                        }
                    }
                }
            }
            // Set even when nothing was found.
            this.DialogResult = DialogResult.OK;
        }
    }
}
