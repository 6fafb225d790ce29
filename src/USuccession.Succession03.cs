/*
 * A grid form with a status label showing an import table name and row count, plus a close button
 * at the bottom. The count is read from DTable on Load, so strInportTableName and DTable must be
 * set before the form is shown. When the caller supplies BaseTSSL, the same text is copied there.
 */
using System.Windows.Forms;
using MilaLio.Forms;

namespace USuccession
{
    /// <summary>
    /// 表の一覧（閉じるボタンとステータス付き）
    /// </summary>
    public class Succession03 : GridViewForm
    {
        public string strInportTableName = string.Empty;
        public ToolStripStatusLabel BaseTSSL;
        public string CloseButtonText = "閉じる";
        StatusStrip ss = new StatusStrip();
        ToolStripStatusLabel tssl = new ToolStripStatusLabel();
        Button btnClose = new Button() { Dock = DockStyle.Bottom };

        public Succession03()
        {
            this.ss.Items.Add(this.tssl);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.ss);
            // The button text is read from CloseButtonText only here; later assignments to the
            // field do not reach the button, but HideStatusBar sets both.
            this.btnClose.Text = this.CloseButtonText;
            this.btnClose.Click += (s, e) =>
            {
                // When the form is hosted in a tab, disposing the TabPage removes that tab from
                // its tab control before the form closes.
                if (this.Parent is TabPage) { this.Parent.Dispose(); }
                this.Close();
            };
            this.Load += (s, e) =>
            {
                // A table named "T" whose DTable has 12 rows shows "T 12 件"; a null DTable shows
                // 0.
                this.tssl.Text = string.Format("{0} {1} 件", this.strInportTableName, null != this.DTable ? this.DTable.Rows.Count : 0);
                if (null != this.BaseTSSL) { this.BaseTSSL.Text = this.tssl.Text; }
            };
        }

        /// <summary>
        /// ステータスバーと閉じるボタンを隠し、閉じるボタンの文字を設定する
        /// </summary>
        public void HideStatusBar(bool bHideStatusBar, bool bHideCloseButton, string strCloseText)
        {
            this.ss.Visible = !bHideStatusBar;
            this.btnClose.Visible = !bHideCloseButton;
            this.btnClose.Text = this.CloseButtonText = strCloseText;
        }
    }
}
