/*
 * Lists the names of the files in the folder set by [UserControl11] Folder, which is relative to
 * the INI file's folder. Double-clicking a name opens that file with Process.Start.
 */
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using MilaLio.Forms;

namespace UControl
{
    /// <summary>
    /// INI の [UserControl11] Folder のファイル一覧。ダブルクリックで開く
    /// </summary>
    public class UserControl11 : BaseForm
    {
        internal ListBox lstFiles = new ListBox() { Dock = DockStyle.Fill };

        public UserControl11()
        {
            this.Controls.Add(this.lstFiles);
            this.lstFiles.DoubleClick += (s, e) =>
            {
                // The folder is read again from the INI at click time.
                if (null != this.lstFiles.SelectedItem) { Process.Start(Path.Combine(Folder(), (string)this.lstFiles.SelectedItem)); }
            };
            this.Load += (s, e) =>
            {
                string strFolder = Folder();
                // A folder that does not exist leaves the list empty.
                if (Directory.Exists(strFolder))
                {
                    foreach (string str in Directory.GetFiles(strFolder)) { this.lstFiles.Items.Add(Path.GetFileName(str)); }
                }
            };
        }

        string Folder()
        {
            // The default "." resolves to the folder that holds the INI file.
            return IniPath(this.iniFile.GetIniString("UserControl11", "Folder", "."));
        }
    }
}
