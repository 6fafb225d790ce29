/*
 * At Load, lists the files in the folder set by [Form18] Folder, relative to the INI folder. Each
 * row holds name, last write time and size, newest first. A missing folder gives an empty table.
 */
using System.Data;
using System.IO;
using System.Linq;
using MilaLio.Forms;

namespace UForm
{
    /// <summary>
    /// DICOM 受付フォルダに届いたファイルの一覧（新しい順）
    /// </summary>
    public class Form18 : GridViewForm
    {
        public Form18()
        {
            this.Text = "DICOM受付状況確認";
            this.Load += (s, e) =>
            {
                DataTable dt = new DataTable();
                dt.Columns.Add("ファイル名");
                // Typed columns let the grid sort by date and size numerically rather than as
                // text.
                dt.Columns.Add("受付日時", typeof(System.DateTime));
                dt.Columns.Add("サイズ", typeof(long));
                DirectoryInfo di = new DirectoryInfo(IniPath(this.iniFile.GetIniString("Form18", "Folder", ".")));
                foreach (FileInfo fi in di.Exists ? di.GetFiles().OrderByDescending(x => x.LastWriteTime) : Enumerable.Empty<FileInfo>())
                {
                    dt.Rows.Add(fi.Name, fi.LastWriteTime, fi.Length);
                }
                this.DTable = dt;
            };
        }
    }
}
