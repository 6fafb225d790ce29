/*
 * Lets the user open an RTF file into a rich text box and save it through file dialogs. On Load,
 * the save dialog's proposed file name is set from Sta.g_PATIENTNO, so the value current when the
 * form is shown is used.
 */
using System.Windows.Forms;
using MilaLio.Forms;
using UseDBAccess;

namespace WordPad
{
    /// <summary>
    /// RTF の文書を開いて編集し、保存する
    /// </summary>
    public class WordForm1 : BaseForm
    {
        internal RichTextBox rtb = new RichTextBox() { Dock = DockStyle.Fill };
        internal OpenFileDialog ofd = new OpenFileDialog() { Filter = "RTF|*.rtf" };
        internal SaveFileDialog sfd = new SaveFileDialog() { Filter = "RTF|*.rtf", DefaultExt = "rtf" };

        public WordForm1()
        {
            this.Text = "WordPad";
            Button btnOpen = new Button() { Text = "開く", Dock = DockStyle.Top };
            Button btnSave = new Button() { Text = "保存", Dock = DockStyle.Top };
            btnOpen.Click += (s, e) =>
            {
                if (this.ofd.ShowDialog(this) == DialogResult.OK) { this.rtb.LoadFile(this.ofd.FileName); }
            };
            btnSave.Click += (s, e) =>
            {
                if (this.sfd.ShowDialog(this) == DialogResult.OK) { this.rtb.SaveFile(this.sfd.FileName); }
            };
            // Docking runs from the last control added to the first, so Open sits at the top, Save
            // below it, and the rich text box fills what is left.
            this.Controls.AddRange(new Control[] { this.rtb, btnSave, btnOpen });
            this.Load += (s, e) => this.sfd.FileName = Sta.g_PATIENTNO;
        }
    }
}
