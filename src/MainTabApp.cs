/*
 * Menu action handlers, each taking a MenuParam that carries the owner form, tab control, title,
 * options and parameter text of the chosen entry. Some show a modal dialog through mp.ShowDialog
 * and return nothing. Others build a form with TopLevel off, dock it to fill a new TabPage and
 * return that page, or null when the action is declined or a tab of that name already exists. Most
 * tab builders pass their own method name and mp.strOptions to Sta.ActionMethod, then use element
 * 0 as tab name and text and element 1 as image index. Several handlers read or set shared static
 * values in Public and Sta.
 */
using MilaLio.Controls.DataGridMenu;
using MilaLio.DBService;
using MilaLio.Forms;
using MilaLio.Stdlib;
using System;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace UseDBAccess
{
    class MainTabApp
    {
        /// <summary>
        /// 行列入替
        /// </summary>
        public void Swap_Rows_and_Columns(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            // Needs between 1 and 200 selected rows; outside that range a message is shown and
            // nothing opens.
            int nFor = mp.dgv.SelectedRows.Count;
            if (nFor < 1)
            {
                errinfo.MsgShow(mp.fOwner, "行を選択してください。");
                return;
            }

            if (nFor > 200)
            {
                errinfo.MsgShow(mp.fOwner, "選択行が多すぎます。");
                return;
            }

            // Each kept grid column becomes one row of dt, and each selected grid row becomes one
            // データN column. For example, grid columns A, hidden B and C with two rows selected give
            // rows NO 1 "A" and NO 2 "C", each with データ1 and データ2.
            DataTable dt = new DataTable();

            dt.Columns.Add("NO", typeof(int));
            dt.Columns.Add("項目名");

            // nFor is reused as a 1-based counter, so column names start at データ1.
            nFor = 1;
            foreach (DataGridViewRow aRow in mp.dgv.SelectedRows)
            {
                dt.Columns.Add(string.Format("データ{0}", nFor++));
            }

            int nRow = 0;
            for (int nx = 0; nx < mp.dgv.ColumnCount; nx++)
            {
                DataRow ar = dt.NewRow();

                // Hidden and byte-array columns are skipped. A column whose ValueType is null is
                // kept, because the null-conditional name is null and compares unequal to
                // "Byte[]".
                if (mp.dgv.Columns[nx].Visible
                    && mp.dgv.Columns[nx].ValueType?.Name != "Byte[]")
                {
                    // NO counts only kept columns, so numbering stays consecutive when columns are
                    // skipped.
                    ar["NO"] = (++nRow).ToString();
                    ar["項目名"] = mp.dgv.Columns[nx].Name;

                    for (int ni = 0; ni < mp.dgv.SelectedRows.Count; ni++)
                    {
                        // Column データ(ni+1) holds SelectedRows[ni] in the collection's order.
                        // Convert.ToString turns a null cell value into an empty string.
                        ar[string.Format("データ{0}", ni + 1)]
                            = Convert.ToString(mp.dgv.SelectedRows[ni].Cells[nx].Value);
                    }
                    dt.Rows.Add(ar);
                }
            }

            // The caption joins the grid's Tag and the menu title, for example "Orders - Swap".
            string strAppName = (string)mp.dgv.Tag + " - " + mp.strTitle;
            USuccession.Succession03 frm = new USuccession.Succession03();
            {
                frm.form_Init(mp.fOwner.iniFile.iniFileName);
                frm.SetOwner(mp.fOwner, mp.tabCon);
                frm.MenuLevel = Sta.MenuLevel;
                frm.SetDBMS(dbsvex.SetDBParam(this, "orcl_okitlhr"), dbsvex.SetDBParam(this, "errorlog"));
                frm.SetReplaceParams(Public.ps_user_id, Public.ps_user_pass
                                                  , Public.ps_department, Public.ps_professioncode, Sta.g_PATIENTNO);
                frm.DTable = dt;

                frm.strInportTableName = string.Empty;
                frm.Text = strAppName;
                frm.dataGridView1.Tag = frm.Text;
                frm.strAppName = strAppName;
                frm.FormBorderStyle = FormBorderStyle.Sizable;
                // Shown modeless as its own window, so this method returns while the form stays
                // open.
                frm.TopLevel = true; frm.Show();
            }
        }

        /// <summary>
        /// アセンブリ読込み
        /// </summary>
        public TabPage Get_Assembly(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            // GetCurrentMethod().Name passes "Get_Assembly", so renaming the method changes what
            // ActionMethod is asked for.
            string[] strResult = Sta.ActionMethod(MethodBase.GetCurrentMethod().Name, mp.strOptions);

            // mp.bForced skips the IsNoActionExit check. Otherwise a true result ends the action
            // with no tab.
            if (!mp.bForced && Sta.IsNoActionExit(mp.fOwner, strResult))
            {
                return null;
            }

            // An open tab with this name stops a second copy from being built, and the caller gets
            // null.
            if (null != Sta.MainFormTabFind(strResult[0], mp.tabCon))
            {
                return null;
            }

            TabPage tpg;
            // The CCursor is disposed when this block ends, after form and tab are built.
            using (new CCursor(mp.fOwner))
            {
                UForm.formView7 frm = new UForm.formView7();
                {
                    frm.form_Init(mp.fOwner.iniFile.iniFileName);
                    frm.SetOwner(mp.fOwner, mp.tabCon);

                    frm.Dock = DockStyle.Fill;
                    frm.FormBorderStyle = FormBorderStyle.None;
                    // TopLevel must be false before a Form can be added as a child control;
                    // WinForms rejects adding a top-level form.
                    frm.TopLevel = false;
                    frm.Show();
                }

                tpg = new TabPage();
                tpg.Controls.Add(frm);

                tpg.Name = strResult[0];
                // The image index comes from strResult[1] through Tool.atoi.
                tpg.ImageIndex = Tool.atoi(strResult[1]);
                tpg.Text = strResult[0];
            }

            return tpg;
        }

        /// <summary>
        /// 環境設定
        /// </summary>
        public void HRINI_Load(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            DialogResult dr = DialogResult.None;

            bool bRestart = false;
            // The check ignores case, since the text is uppercased first; "restart" or "Restart,x"
            // both set bRestart.
            if (!string.IsNullOrEmpty(mp.strParam))
            {
                bRestart = mp.strParam.ToUpper().Contains("RESTART");
            }

            using (INI.IniSetForm frmINI = new INI.IniSetForm())
            {
                frmINI.form_Init(mp.fOwner.iniFile.iniFileName);

                // Public.ps_mainbranch is saved here and replaced by mp.strOptions while the
                // dialog is open. It is restored once ShowDialog returns, so the override applies
                // only to this dialog.
                string ps_mainbranch = Public.ps_mainbranch;
                frmINI.bRestart = bRestart;

                if (Tool.IsNoEmpty(mp.strOptions))
                {
                    Public.ps_mainbranch = mp.strOptions;
                }

                if (Tool.IsNoEmpty(mp.strTitle))
                {
                    frmINI.Text = mp.strTitle;
                }

                dr = mp.ShowDialog(frmINI);
                Public.ps_mainbranch = ps_mainbranch;
            }
            // A restart happens only when the dialog returns Yes and the parameter asked for it. A
            // new instance of the same executable starts, then this one exits.
            if (dr == DialogResult.Yes)
            {
                if (bRestart)
                {
                    Process.Start(Application.ExecutablePath);
                    Application.Exit();
                }
            }
        }

        /// <summary>
        /// エクセルに Word に PowerPoint に
        /// </summary>
        public TabPage Office2Txt(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            using (UForm.Office2Txt frm = new UForm.Office2Txt())
            {
                frm.form_Init(mp.fOwner.iniFile.iniFileName);
                // Only Cancel stops here; any other dialog result goes on to build the tab.
                if (mp.ShowDialog(frm) == DialogResult.Cancel)
                {
                    return null;
                }

                using (CCursor cs = new CCursor(mp.fOwner))
                {
                    USuccession.Succession03 frm2 = new USuccession.Succession03();
                    {
                        frm2.form_Init(mp.fOwner.iniFile.iniFileName);
                        frm2.SetOwner(mp.fOwner, mp.tabCon);
                        frm2.MenuLevel = Sta.MenuLevel;
                        frm2.SetDBMS(dbsvex.SetDBParam(this, "orcl_okitlhr"), dbsvex.SetDBParam(this, "errorlog"));
                        frm2.SetReplaceParams(Public.ps_user_id, Public.ps_user_pass
                                                          , Public.ps_department, Public.ps_professioncode, Sta.g_PATIENTNO);
                        // Copy gives the tab its own table, independent of frm, which is disposed
                        // when its using block ends on return.
                        frm2.DTable = frm.dTable.Copy();

                        // The menu title is used as the import table name, the tab name and the
                        // start of the tab text.
                        frm2.strInportTableName = mp.strTitle;
                        frm2.BaseTSSL = mp.toolLabe;

                        frm2.FormBorderStyle = FormBorderStyle.None;
                        frm2.TopLevel = false;
                        frm2.Dock = DockStyle.Fill;

                        frm2.HideStatusBar(true, false, frm2.CloseButtonText);
                        frm2.Show();
                    }

                    // Returning inside both using blocks disposes the cursor and the dialog after
                    // the page is built. There is no existing-tab check, so repeated runs add
                    // pages with the same Name. For example, title "Sheet" and dFindTxt "abc" give
                    // the text "Sheet (abc)".
                    return new TabPage()
                    {
                        Controls = { frm2 },
                        Name = mp.strTitle,
                        ImageIndex = mp.nImageNo,
                        Text = string.Format("{0} ({1})", mp.strTitle, frm.dFindTxt)
                    };
                }
            }
        }

        /// <summary>
        /// DICOM受付状況確認
        /// </summary>
        public void UketukeKanri(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            using (UForm.Form18 frm = new UForm.Form18())
            {
                frm.form_Init(mp.fOwner.iniFile.iniFileName);
                mp.ShowDialog(frm);
            }
        }

        /// <summary>
        /// 報告書
        /// </summary>
        public void Report_Load(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            using (UForm.fReport frm = new UForm.fReport())
            {
                frm.form_Init(mp.fOwner.iniFile.iniFileName);
                frm.SetParam(string.Empty, string.Empty, string.Empty, mp.strOptions);
                // Blank printing is on only when strParam is exactly "True"; "true" or "1" leave
                // it off.
                frm.SetBlankPrinting(mp.strParam == "True");
                frm.SetOwner(mp.fOwner, mp.tabCon);
                mp.ShowDialog(frm);
            }
        }

        /// <summary>
        /// BBSQL_CHK
        /// </summary>
        public TabPage BBSQL_Load(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            // Same gate as Get_Assembly, keyed by the name "BBSQL_Load".
            string[] strResult = Sta.ActionMethod(MethodBase.GetCurrentMethod().Name, mp.strOptions);

            if (!mp.bForced && Sta.IsNoActionExit(mp.fOwner, strResult))
            {
                return null;
            }

            if (null != Sta.MainFormTabFind(strResult[0], mp.tabCon))
            {
                return null;
            }

            TabPage tpg;
            using (new CCursor(mp.fOwner))
            {
                // This form gets no form_Init call; its owner is set through both Owner and
                // formOwner instead.
                BBSQL_CHK_for.NET2.frmMain frm = new BBSQL_CHK_for.NET2.frmMain();
                frm.Owner = mp.fOwner;
                frm.formOwner = mp.fOwner;
                frm.Dock = DockStyle.Fill;
                frm.FormBorderStyle = FormBorderStyle.None;
                frm.TopLevel = false;
                frm.Show();

                tpg = new TabPage();
                tpg.Controls.Add(frm);

                tpg.Name = strResult[0];
                tpg.ImageIndex = Tool.atoi(strResult[1]);
                tpg.Text = strResult[0];
            }

            return tpg;
        }

        /// <summary>
        /// Cryptography Files
        /// </summary>
        private TabPage Cryptography_Load(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            // Builds its page with a fixed name, image index 13 and fixed text, without
            // ActionMethod or an existing-tab check.
            TabPage tp = new TabPage();

            Cryptography.frmMain frm1 = new Cryptography.frmMain();
            frm1.Owner = mp.fOwner;
            frm1.Dock = System.Windows.Forms.DockStyle.Fill;
            frm1.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            frm1.TopLevel = false;
            frm1.Show();

            tp.Controls.Add(frm1);
            tp.Name = "tabPage1";
            tp.ImageIndex = 13;
            tp.Text = "暗号変換";

            return tp;
        }

        /// <summary>
        /// 画像リサイズ
        /// </summary>
        public void PictureResize(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            using (UForm.PictureResize frm = new UForm.PictureResize())
            {
                frm.form_Init(mp.fOwner.iniFile.iniFileName);
                frm.ComFileName = "SecondaryUseで圧縮";
                mp.ShowDialog(frm);
            }
        }

        /// <summary>
        /// 画像LAUNCHER
        /// </summary>
        public TabPage Image_LAUNCHER(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            string[] strResult = Sta.ActionMethod(MethodBase.GetCurrentMethod().Name, mp.strOptions);

            if (!mp.bForced && Sta.IsNoActionExit(mp.fOwner, strResult))
            {
                return null;
            }

            // No MainFormTabFind check is made here, so each call builds a new page even when one
            // of this name is open.
            TabPage tpg;
            using (new CCursor(mp.fOwner))
            {
                UForm.ViewPictureBox frm = new UForm.ViewPictureBox();
                {
                    frm.form_Init(mp.fOwner.iniFile.iniFileName);
                    frm.SetOwner(mp.fOwner, mp.tabCon);

                    frm.Dock = DockStyle.Fill;
                    frm.FormBorderStyle = FormBorderStyle.None;
                    frm.TopLevel = false;
                    frm.Show();
                }

                tpg = new TabPage();
                tpg.Controls.Add(frm);

                tpg.Name = strResult[0];
                tpg.ImageIndex = Tool.atoi(strResult[1]);
                tpg.Text = strResult[0];
            }

            return tpg;
        }

        /// <summary>
        /// WordPad Files
        /// </summary>
        public void WordPad_Load(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            using (WordPad.WordForm1 frm = new WordPad.WordForm1())
            {
                frm.form_Init(mp.fOwner.iniFile.iniFileName);

                // Sets the shared patient number to DUMMY before the dialog and never restores it.
                // Later calls that pass Sta.g_PATIENTNO, such as SetReplaceParams in
                // Swap_Rows_and_Columns and Office2Txt, then see DUMMY.
                Sta.g_PATIENTNO = "DUMMY";
                mp.ShowDialog(frm);
            }
        }

        /// <summary>
        /// セキュリティ
        /// </summary>
        public TabPage SecurityReg_Load(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            // Same flow as Get_Assembly under the name "SecurityReg_Load", hosting a different
            // form.
            string[] strResult = Sta.ActionMethod(MethodBase.GetCurrentMethod().Name, mp.strOptions);

            if (!mp.bForced && Sta.IsNoActionExit(mp.fOwner, strResult))
            {
                return null;
            }

            if (null != Sta.MainFormTabFind(strResult[0], mp.tabCon))
            {
                return null;
            }

            TabPage tpg;
            using (new CCursor(mp.fOwner))
            {
                UControl.UserControl10 frm = new UControl.UserControl10();
                {
                    frm.form_Init(mp.fOwner.iniFile.iniFileName);
                    frm.SetOwner(mp.fOwner, mp.tabCon);

                    frm.FormBorderStyle = FormBorderStyle.None;
                    frm.TopLevel = false;
                    frm.Dock = DockStyle.Fill;
                    frm.Show();
                }

                tpg = new TabPage();
                tpg.Controls.Add(frm);

                tpg.Name = strResult[0];
                tpg.ImageIndex = Tool.atoi(strResult[1]);
                tpg.Text = strResult[0];
            }

            return tpg;
        }

        /// <summary>
        /// データベース移行ツール
        /// </summary>
        public void dataMigration(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            using (DataMigration.DMForm1 frm = new DataMigration.DMForm1())
            {
                frm.form_Init(mp.fOwner.iniFile.iniFileName);
                mp.ShowDialog(frm);
            }
        }

        /// <summary>
        /// 通常使うプリンターの設定
        /// </summary>
        public void Set_DefPrint(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            using (UForm.formView6 frm = new UForm.formView6())
            {
                frm.form_Init(mp.fOwner.iniFile.iniFileName);

                DataSet ds = null;
                string strAppName = "通常使うプリンタの設定";

                // A one-element query array for aSrv.fill. The column aliases become the grid
                // headers, and the host-name filter limits rows to this machine. Single quotes in
                // the host name are doubled so they stay inside the SQL literal.
                string[] arg = { " select  "
                               + "  PNAME プリンタ名称 "
                               + "  ,DEFPRINT 通常使うプリンタ "

                               + "  ,SOURCENAME 用紙トレイ "
                               + "  ,PAPERNAME 用紙サイズ "
                               + "  ,LANDSCAPE 原稿の向き "
                               + "  ,PORTNAME ポート "
                               + "  ,DUPLEX 両面 "
                               + "  ,DRIVERNAME モデル "
                               + "  ,STATUS 状態 "
                               + "  from T_PRINTERINFO "
                               + "  where TERMNAME = '" + System.Net.Dns.GetHostName().Replace("'", "''") + "'"
                               + "  order by PNAME " };
                using (websqlcmd aSrv = dbsvex.SetDataServer(this, "orcl_okitlhr", ""))
                {
                    using (new CCursor(mp.fOwner))
                    {
                        // A service error on connect or after fill shows the message and returns.
                        // The using blocks then dispose aSrv and frm, and no dialog opens.
                        if (dbsvex.IsServiceError(aSrv))
                        {
                            errinfo.MsgShow(mp.fOwner, aSrv);
                            return;
                        }

                        try
                        {
                            ds = aSrv.fill(arg);
                            if (dbsvex.IsServiceError(aSrv))
                            {
                                errinfo.MsgShow(mp.fOwner, aSrv);
                                return;
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception during fill is logged as a warning with this method's
                            // name, and the dialog is not shown.
                            errinfo.WarningLog(mp.fOwner, ex, System.Reflection.MethodBase.GetCurrentMethod().Name);
                            return;
                        }
                    }
                }

                frm.Text = strAppName;
                frm.strAppName = strAppName;
                frm.SetOwner(mp.fOwner, mp.tabCon);

                // This line is reached only after a fill with no service error; Tables[0] is its
                // first result set.
                frm.DTable = ds.Tables[0];
                // The same "orcl_okitlhr" parameter set is passed for both DBMS arguments.
                frm.SetDBMS(dbsvex.SetDBParam(this, "orcl_okitlhr"), dbsvex.SetDBParam(this, "orcl_okitlhr"));
                frm.dataGridView1.Tag = strAppName;

                mp.ShowDialog(frm);
            }
        }

        /// <summary>
        /// doc Files
        /// </summary>
        public TabPage doc_Load(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            // Same flow as Get_Assembly under the name "doc_Load", hosting a different form.
            string[] strResult = Sta.ActionMethod(MethodBase.GetCurrentMethod().Name, mp.strOptions);

            if (!mp.bForced && Sta.IsNoActionExit(mp.fOwner, strResult))
            {
                return null;
            }

            if (null != Sta.MainFormTabFind(strResult[0], mp.tabCon))
            {
                return null;
            }

            TabPage tpg;
            using (new CCursor(mp.fOwner))
            {
                UControl.UserControl11 frm = new UControl.UserControl11();
                {
                    frm.form_Init(mp.fOwner.iniFile.iniFileName);
                    frm.SetOwner(mp.fOwner, mp.tabCon);

                    frm.Dock = DockStyle.Fill;
                    frm.FormBorderStyle = FormBorderStyle.None;
                    frm.TopLevel = false;
                    frm.Show();
                }

                tpg = new TabPage();
                tpg.Controls.Add(frm);

                tpg.Name = strResult[0];
                tpg.ImageIndex = Tool.atoi(strResult[1]);
                tpg.Text = strResult[0];
            }

            return tpg;
        }

        /// <summary>
        /// メッセージ送信
        /// </summary>
        public void MessageSend(MilaLio.Controls.DataGridMenu.MenuParam mp)
        {
            // InputBox returns an empty string both on Cancel and on empty input, and either one
            // ends the method.
            string msg = Microsoft.VisualBasic.Interaction.InputBox(string.Format("{0} に送信するメッセージ", mp.strOptions), mp.strTitle);
            if (msg == string.Empty)
            {
                return;
            }

            ProcessStartInfo psi = new ProcessStartInfo();
            psi.FileName = "msg.exe";

            string strAgument = string.Empty;
            // mp.strOptions is the target server and "*" addresses every session there. With
            // strParam "Admin" and message "hi", the arguments read "* /server:X /v Admin ： hi",
            // where X is the server name.
            if (string.IsNullOrEmpty(mp.strParam))
            {
                strAgument = string.Format("* /server:{0} /v {1}", mp.strOptions, msg);
            }
            else
            {
                strAgument = string.Format("* /server:{0} /v {1} ： {2}", mp.strOptions, mp.strParam, msg);
            }

            psi.Arguments = strAgument;
            psi.CreateNoWindow = true;
            // UseShellExecute must be false for output redirection; CreateNoWindow keeps the
            // console hidden.
            psi.UseShellExecute = false;
            psi.ErrorDialog = true;
            psi.RedirectStandardOutput = true;

            using (Process p = Process.Start(psi))
            {
                // The UI thread reads the verbose output and waits until msg.exe has finished.
                p.StandardOutput.ReadToEnd();
                // Output is read to the end first, so msg.exe cannot block on a full output pipe
                // while this thread waits for it.
                p.WaitForExit();
            }
        }
    }
}
