/*
 * Grid that edits the INI [Security] section, where each key is a method name and its value the
 * required level. The section is read at Load and written back with the button.
 */
using System.Windows.Forms;
using MilaLio.Forms;

namespace UControl
{
    /// <summary>
    /// INI の [Security]（メソッド名 = 必要な MenuLevel）を編集して登録する
    /// </summary>
    public class UserControl10 : GridViewForm
    {
        internal Button btnSave = new Button() { Text = "登録", Dock = DockStyle.Bottom };

        public UserControl10()
        {
            // Overrides GridViewForm's default so new keys can be typed into the empty row.
            this.dataGridView1.AllowUserToAddRows = true;
            // WriteSection replaces the whole section with the table, so rows deleted in the grid
            // disappear from the file.
            this.btnSave.Click += (s, e) => this.iniFile.WriteSection("Security", this.DTable);
            this.Controls.Add(this.btnSave);
            this.Load += (s, e) => this.DTable = this.iniFile.GetSection("Security");
        }
    }
}
