/*
 * Dialog that edits the keys of the INI section named by Public.ps_mainbranch in the inherited
 * grid. Save writes the grid table back into that section and closes with Yes. Cancel closes with
 * Cancel and writes nothing.
 */
using System.Windows.Forms;
using MilaLio.Forms;
using UseDBAccess;

namespace INI
{
    /// <summary>
    /// INI の Public.ps_mainbranch セクションを編集する。保存で Yes を返して閉じる
    /// </summary>
    public class IniSetForm : GridViewForm
    {
        public bool bRestart;
        string strSection;
        internal Button btnSave = new Button() { Text = "保存", Dock = DockStyle.Bottom };

        public IniSetForm()
        {
            this.Text = "環境設定";
            Button btnCancel = new Button() { Text = "キャンセル", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            this.btnSave.Click += (s, e) =>
            {
                // iniFile has to be set through form_Init before this form is shown, and the
                // section must already have been read on Load.
                this.iniFile.WriteSection(this.strSection, this.DTable);
                this.DialogResult = DialogResult.Yes;
            };
            this.Controls.Add(this.btnSave);
            this.Controls.Add(btnCancel);
            this.CancelButton = btnCancel;
            this.Load += (s, e) =>
            {
                // The section name is read at Load, so a change to ps_mainbranch made after
                // construction still applies.
                this.strSection = Public.ps_mainbranch;
                this.DTable = this.iniFile.GetSection(this.strSection);
                // bRestart must be set before the form is shown. It only changes the button text.
                if (this.bRestart) { this.btnSave.Text = "保存して再起動"; }
            };
        }
    }
}
