/*
 * Entry point and main window. MainForm loads the INI, copies MenuLevel into Sta, and may load a
 * menu master table from "orcl_okitlhr". It then builds buttons numbered 1, 2, … until GetParam
 * returns null. A click either creates the named class by reflection and calls its method with a
 * MenuParam, adding any TabPage it returns, or starts an external program.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using MilaLio.Controls.DataGridMenu;
using MilaLio.DBService;
using MilaLio.Forms;
using MilaLio.Stdlib;

namespace UseDBAccess
{
    static class Program
    {
        /// <summary>
        /// INI ファイルは第一引数、無ければ exe と同じフォルダの UseDBAccess.ini
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MainForm(args.Length > 0 ? args[0] : Path.Combine(Application.StartupPath, "UseDBAccess.ini")));
        }
    }

    /// <summary>
    /// メニューのボタン、タブ、ステータスを持つメイン画面
    /// </summary>
    public class MainForm : BaseForm
    {
        public FlowLayoutPanel pnlMenu = new FlowLayoutPanel() { Dock = DockStyle.Top, AutoSize = true };
        ToolStripStatusLabel toolLabe = new ToolStripStatusLabel();
        DataTable dtMaster;

        public MainForm(string iniFileName)
        {
            form_Init(iniFileName);
            // Sta.ActionMethod and the security check read this same file through Sta.strIniFile.
            Sta.strIniFile = iniFileName;
            Sta.MenuLevel = this.iniFile.GetIniInt("Main", "MenuLevel", 0);
            this.Text = "UseDBAccess";
            this.Size = new System.Drawing.Size(900, 600);
            this.tabCon = new TabControl() { Dock = DockStyle.Fill };
            // The status strip docks at the bottom and the menu panel at the top, before the tab
            // control fills the remaining space.
            this.Controls.AddRange(new Control[] { this.tabCon, this.pnlMenu, new StatusStrip() { Items = { this.toolLabe } } });

            // With no MasterTable set, dtMaster stays null and the menu comes from the INI [Menu]
            // section.
            string strTable = this.iniFile.GetIniString("Menu", "MasterTable", string.Empty);
            if (Tool.IsNoEmpty(strTable))
            {
                using (websqlcmd aSrv = dbsvex.SetDataServer(this, "orcl_okitlhr", ""))
                {
                    // If the query fails, "Table0" does not exist and the name indexer returns
                    // null. The menu then falls back to the INI, and the error text shows in the
                    // status label.
                    this.dtMaster = aSrv.fill(new string[] { "select * from " + strTable + " order by NO" }).Tables["Table0"];
                    this.toolLabe.Text = aSrv.strErrMsg;
                }
            }
            ToolTip tip = new ToolTip();
            // The loop has no fixed bound. It ends at the first number that has no title.
            for (int n = 1; ; n++)
            {
                // Tag holds the 1-based menu number that GetParam uses to pick the entry.
                Button bt = new Button() { Tag = n, AutoSize = true };
                LParam lp = GetParam(bt);
                if (null == lp) { break; }
                bt.Text = lp.strTitle;
                tip.SetToolTip(bt, lp.strtooltip);
                // The entry is looked up again on every click instead of the lp built here being
                // captured.
                bt.Click += (s, e) => Launch(GetParam(bt));
                this.pnlMenu.Controls.Add(bt);
            }
        }

        /// <summary>
        /// ボタンの LParam（マスターの行か INI の [Menu]）。項目が無ければ null
        /// </summary>
        LParam GetParam(Button bt)
        {
            LParam lp = new LParam();
            if (null == this.dtMaster)
            {
                lp.GetIniString(bt, "Menu", this.iniFile.iniFileName);
            }
            else if ((int)bt.Tag <= this.dtMaster.Rows.Count)
            {
                // Number 1 reads row 0. Numbers past the last row leave lp unfilled.
                lp.GetMasterParam(this.dtMaster.Rows[(int)bt.Tag - 1]);
            }
            return Tool.IsNoEmpty(lp.strTitle) ? lp : null;
        }

        /// <summary>
        /// クラスのメソッドを呼ぶ（TabPage が返ればタブに追加）か、プログラムを起動する
        /// </summary>
        void Launch(LParam lp)
        {
            try
            {
                // A class name selects the reflection path. Without one, strPrg decides whether a
                // program is started.
                if (Tool.IsNoEmpty(lp.strClass[0]))
                {
                    // throwOnError is true, so a name that cannot be resolved throws and lands in
                    // the catch below.
                    Type t = Type.GetType(lp.strClass[0], true);
                    // Public and non-public instance methods are searched. The method is called
                    // with one MenuParam on a new instance. A return value that is not a TabPage
                    // becomes null, and no tab is added.
                    TabPage tp = t.GetMethod(lp.strMethod[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Invoke(Activator.CreateInstance(t), new object[] { new MenuParam()
                        {
                            // The grid inside the currently selected tab, or null when no tab is
                            // open.
                            dgv = FindGrid(this.tabCon.SelectedTab),
                            fOwner = this,
                            tabCon = this.tabCon,
                            toolLabe = this.toolLabe,
                            strTitle = lp.strTitle,
                            strParam = lp.strParam,
                            strOptions = lp.strOptions
                        } }) as TabPage;
                    if (null != tp)
                    {
                        this.tabCon.TabPages.Add(tp);
                        this.tabCon.SelectedTab = tp;
                    }
                }
                else if (Tool.IsNoEmpty(lp.strPrg))
                {
                    Process.Start(lp.strPrg, lp.strParam);
                }
            }
            catch (Exception ex)
            {
                // Invoke wraps the called method's exception in a TargetInvocationException, so
                // InnerException brings out the original. The method name is used as the label,
                // even on the program path.
                errinfo.WarningLog(this, ex.InnerException ?? ex, lp.strMethod[0]);
            }
        }

        /// <summary>
        /// Depth-first search over ctl's child controls in collection order, returning the first
        /// DataGridView found. ctl itself is not tested.
        /// </summary>
        static DataGridView FindGrid(Control ctl)
        {
            if (null == ctl) { return null; }
            foreach (Control c in ctl.Controls)
            {
                DataGridView dgv = c as DataGridView ?? FindGrid(c);
                if (null != dgv) { return dgv; }
            }
            return null;
        }
    }
}
