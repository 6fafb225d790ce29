/*
 * Values handed to a method called from a menu: the current tab's grid, the owner form, the tab
 * control, the status label, and the menu entry's title, parameter and options.
 */
using System.Windows.Forms;
using MilaLio.Forms;

namespace MilaLio.Controls.DataGridMenu
{
    /// <summary>
    /// メニューから呼ばれるメソッドへの引数
    /// </summary>
    public class MenuParam
    {
        public DataGridView dgv;
        public BaseForm fOwner;
        public TabControl tabCon;
        public ToolStripStatusLabel toolLabe;
        public string strTitle = string.Empty;
        public string strParam = string.Empty;
        public string strOptions = string.Empty;
        public bool bForced;
        public int nImageNo;

        /// <summary>
        /// fOwner の上にモーダルで表示
        /// </summary>
        public DialogResult ShowDialog(Form frm)
        {
            // The dialog's result is returned unchanged for the caller to act on.
            return frm.ShowDialog(this.fOwner);
        }
    }
}
