/*
 * Runs each menu job through the main form's buttons. Every test gets a fresh temp folder with
 * copies of UseDBAccess.ini and report.txt, and MainForm is opened on that INI. OnDialog handles
 * modal windows: a timer finds the newest modal form, runs an action on it and closes it. The
 * returned function yields the message-box text or rethrows the action's failure. Sql queries the
 * named data servers directly. Tests run one at a time because they share database tables,
 * environment variables and Application.OpenForms.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MilaLio.Controls.DataGridMenu;
using MilaLio.DBService;
using MilaLio.Stdlib;
using UseDBAccess;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// 各ジョブを、出荷する INI を写した一時フォルダのメイン画面のボタンから動かす
public class JobTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own GUID-named folder.
    /// </summary>
    string strDir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
    MainForm main;

    public JobTests()
    {
        File.Copy("UseDBAccess.ini", P("UseDBAccess.ini"));
        File.Copy("report.txt", P("report.txt"));
        main = Open();
    }

    public void Dispose() => main.Dispose();

    MainForm Open() { MainForm m = new MainForm(P("UseDBAccess.ini")); m.Show(); return m; }

    string P(string str) => Path.Combine(strDir, str);

    /// <summary>
    /// Throws if no menu button has exactly this text.
    /// </summary>
    void Click(string strTitle) => main.pnlMenu.Controls.Cast<Button>().First(b => b.Text == strTitle).PerformClick();

    /// <summary>
    /// Casting through object lets any T compile; the first control of the selected tab must really
    /// be a T.
    /// </summary>
    T Tab<T>() => (T)(object)main.tabCon.SelectedTab.Controls[0];

    // 次に開くモーダル画面に act を行って閉じ、メッセージボックスの文を返す（act の失敗はここで投げる）
    static Func<string> OnDialog(Action<Form> act = null)
    {
        string str = null;
        Exception err = null;
        // A WinForms timer ticks on the UI thread inside the modal dialog's own message loop, so
        // it can act on a dialog opened by a click that blocks.
        Timer t = new Timer() { Interval = 100 };
        t.Tick += (s, e) =>
        {
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal);
            if (null == f) { return; }
            // Stopped at the first modal form found, so one OnDialog call handles exactly one
            // dialog.
            t.Dispose();
            // The private field is read by reflection; forms without it give null.
            str = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string;
            try { act?.Invoke(f); } catch (Exception ex) { err = ex; }
            // The form is closed here only if the action has not already ended it with a
            // DialogResult, for example through a save button.
            if (DialogResult.None == f.DialogResult) { f.Close(); }
        };
        t.Start();
        // Meant to be called after the dialog has closed; exceptions from the action are rethrown
        // on the test's thread.
        return () => null == err ? str : throw err;
    }

    void Dialog<T>(string strTitle, Action<T> act) where T : Form
    {
        // Must be armed before the click, because the click does not return until the modal dialog
        // closes.
        Func<string> r = OnDialog(f => act((T)f));
        Click(strTitle);
        r();
    }

    static DataTable Sql(string strSql, string strName = "orcl_okitlhr")
    {
        using (websqlcmd c = dbsvex.SetDataServer(null, strName, ""))
        {
            // Runs the statements in one batch; the result set comes back as "Table0", and an
            // empty error message means success.
            DataSet ds = c.fill(new[] { strSql });
            Assert.Equal(string.Empty, c.strErrMsg);
            return ds.Tables["Table0"];
        }
    }

    [Fact]
    public void Rules_IniAndAtoi()
    {
        File.WriteAllText(P("a.ini"), "[A]\nb=TRUE\nn= 12x\n;c=1\n");
        IniFileHandler ini = new IniFileHandler(P("a.ini"));
        // Key c is commented out with ';', so the default "d" comes back.
        Assert.Equal("d", ini.GetIniString("a", "c", "d"));
        // Section and key match regardless of case: "A"/"B" finds b=TRUE.
        Assert.True(ini.GetIniBool("A", "B", false));
        // " 12x" reads as 12 from its leading digits, and the missing key x falls back to 7.
        Assert.Equal(new[] { 12, 7 }, new[] { "n", "x" }.Select(k => ini.GetIniInt("A", k, 7)));
        // atoi skips leading blanks, accepts a sign and stops at the first non-digit, so " -42a"
        // gives -42 and "x1" gives 0.
        Assert.Equal(new[] { -42, 0, 3 }, new[] { " -42a", "x1", "+3" }.Select(Tool.atoi));
    }

    [Fact]
    public void Menu_FromIniAndMaster()
    {
        Assert.Equal(16, main.pnlMenu.Controls.Count);
        Sql("delete from T_MENU; insert into T_MENU (NO, text, title, class, method) values (2, '', 'アセンブリ', 'UseDBAccess.MainTabApp', 'Get_Assembly'), (1, 'A', 'x', '', '')");
        File.AppendAllText(P("UseDBAccess.ini"), "[Menu]\nMasterTable=T_MENU\n");
        // A new MainForm is needed because the menu is built when the form is created from the
        // INI, which now names T_MENU.
        main = Open();
        // Buttons follow the NO column, not insertion order.
        Assert.Equal(new[] { "A", "アセンブリ" }, main.pnlMenu.Controls.Cast<Button>().Select(b => b.Text));
        Click("アセンブリ");
        Assert.IsType<UForm.formView7>(Tab<Form>());
    }

    [Fact]
    public void Assembly_SwapAndSecurity()
    {
        Click("アセンブリ読込み");
        // The second click reuses the existing tab instead of adding one.
        Click("アセンブリ読込み");
        Assert.Equal(1, main.tabCon.TabCount);
        DataGridView g = Tab<UForm.formView7>().dataGridView1;
        Assert.Contains(g.Rows.Cast<DataGridViewRow>(), r => "UseDBAccess".Equals(r.Cells[0].Value));
        g.ClearSelection();
        Func<string> msg = OnDialog();
        Click("行列入替");
        Assert.Equal("行を選択してください。", msg());
        g.Rows[0].Selected = g.Rows[1].Selected = true;
        g.Columns.Add("メモ", "メモ");
        // Each source column becomes a row: an ordinal from 1, the header, then one cell per
        // selected row. The added fourth column "メモ" has no values, so its row holds empty
        // strings.
        Click("行列入替");
        DataTable dt = Application.OpenForms.OfType<USuccession.Succession03>().Last().DTable;
        Assert.Equal(new object[] { 1, "名称", g.SelectedRows[0].Cells[0].Value, g.SelectedRows[1].Cells[0].Value }, dt.Rows[0].ItemArray);
        Assert.Equal(new object[] { 4, "メモ", "", "" }, dt.Rows[3].ItemArray);

        main.tabCon.TabPages.Clear();
        Click("セキュリティ");
        // Sets an access level of 3 for Get_Assembly, which the following click must reject.
        Tab<UControl.UserControl10>().DTable.Rows.Add("Get_Assembly", "3");
        Tab<UControl.UserControl10>().btnSave.PerformClick();
        msg = OnDialog();
        Click("アセンブリ読込み");
        Assert.Equal("権限がありません。", msg());
        // bForced makes the call bypass the permission check.
        Assert.NotNull(new MainTabApp().Get_Assembly(new MenuParam() { fOwner = main, tabCon = main.tabCon, bForced = true }));
    }

    [Fact]
    public void DefPrint_RowsOfThisHost()
    {
        // Only the row whose TERMNAME equals this machine's host name may appear.
        Sql("delete from T_PRINTERINFO; insert into T_PRINTERINFO (TERMNAME, PNAME) values ('" + System.Net.Dns.GetHostName() + "', 'P1'), ('other', 'P2')");
        Dialog<UForm.formView6>("通常使うプリンターの設定", f => Assert.Equal("P1", f.DTable.Rows.Cast<DataRow>().Single()["プリンタ名称"]));
    }

    [Fact]
    public void HRINI_SaveAndCancel()
    {
        // Closed without saving, so MenuLevel in the INI must stay 0.
        Dialog<INI.IniSetForm>("環境設定", f => f.DTable.Rows[0][1] = "9");
        Assert.Equal(0, new IniFileHandler(P("UseDBAccess.ini")).GetIniInt("Main", "MenuLevel", -1));
        Dialog<INI.IniSetForm>("環境設定", f => { f.DTable.Rows[0][1] = "9"; f.btnSave.PerformClick(); });
        Assert.Equal(9, new IniFileHandler(P("UseDBAccess.ini")).GetIniInt("Main", "MenuLevel", -1));
    }

    void Zip(string strFile, string strEntry, string strXml)
    {
        using (ZipArchive z = ZipFile.Open(P(strFile), ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(z.CreateEntry(strEntry).Open())) { w.Write(strXml); }
    }

    [Fact]
    public void Office2Txt_FindsTextInDocxAndXlsx()
    {
        // Text runs in one paragraph are joined, so "検査" and "結果" match as "検査結果".
        Zip("a.docx", "word/document.xml", "<d><p><r><t>検査</t></r><r><t>結果</t></r></p><p><t>他</t></p></d>");
        Zip("b.xlsx", "xl/sharedStrings.xml", "<sst><si><t>検査日</t></si><si><t>氏名</t></si></sst>");
        Dialog<UForm.Office2Txt>("エクセルに Word に PowerPoint に", f => { f.txtFolder.Text = strDir; f.txtFind.Text = "検査"; f.btnOK.PerformClick(); });
        Assert.Equal("エクセルに Word に PowerPoint に (検査)", main.tabCon.SelectedTab.Text);
        // Sorted because the order in which files are found is not fixed.
        Assert.Equal(new[] { "a.docx 検査結果", "b.xlsx 検査日" }, Tab<USuccession.Succession03>().DTable.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1]).OrderBy(x => x));
    }

    [Fact]
    public void PictureResize_SavesJpegOfWidth()
    {
        new Bitmap(200, 100).Save(P("a.png"));
        // The inner OnDialog dismisses the completion message box; 200x100 scaled to width 50
        // keeps the ratio, giving a height of 25.
        Dialog<UForm.PictureResize>("画像リサイズ", f => { f.lstFiles.Items.Add(P("a.png")); f.txtWidth.Text = "50"; OnDialog(); f.btnRun.PerformClick(); });
        Assert.Equal(new Size(50, 25), Image.FromFile(P("SecondaryUseで圧縮/a.jpg")).Size);
    }

    [Fact]
    public void ImageLauncher_ShowsImages()
    {
        new Bitmap(30, 20).Save(P("a.png"));
        Click("画像LAUNCHER");
        Click("画像LAUNCHER");
        Tab<UForm.ViewPictureBox>().OpenImage(P("a.png"));
        // Unlike the assembly job, each click here opens another tab.
        Assert.Equal(2, main.tabCon.TabCount);
        Assert.Equal(30, Tab<UForm.ViewPictureBox>().pic.Image.Width);
    }

    [Fact]
    public void WordPad_ProposesPatientNo()
    {
        Dialog<WordPad.WordForm1>("WordPad", f => Assert.Equal("DUMMY", f.sfd.FileName));
    }

    [Fact]
    public void Cryptography_RoundTripAndWrongPassword()
    {
        File.WriteAllText(P("a.txt"), "秘密");
        Click("暗号変換");
        Cryptography.frmMain c = Tab<Cryptography.frmMain>();
        // Files ending in ".enc" are decrypted and all others encrypted; the result is the message
        // shown afterwards.
        Func<string, string, string> run = (strFile, strPass) => { c.txtFile.Text = P(strFile); c.txtPass.Text = strPass; Func<string> m = OnDialog(); c.Run(!strFile.EndsWith(".enc")); return m(); };
        run("a.txt", "pw");
        File.Delete(P("a.txt"));
        Assert.Equal("パスワードが違います。", run("a.txt.enc", "bad"));
        // A wrong password must not leave a decrypted file behind.
        Assert.False(File.Exists(P("a.txt")));
        run("a.txt.enc", "pw");
        Assert.Equal("秘密", File.ReadAllText(P("a.txt")));
    }

    [Fact]
    public void DocFiles_ListsFolder()
    {
        File.WriteAllText(Directory.CreateDirectory(P("doc")).FullName + "/a.txt", "a");
        Click("doc Files");
        Assert.Equal("a.txt", Tab<UControl.UserControl11>().lstFiles.Items[0]);
    }

    [Fact]
    public void Dicom_NewestFirst()
    {
        Directory.CreateDirectory(P("dicom"));
        File.WriteAllText(P("dicom/old"), "a");
        // Back-dated by one day so that ordering by write time is certain.
        File.SetLastWriteTime(P("dicom/old"), DateTime.Now.AddDays(-1));
        File.WriteAllText(P("dicom/new"), "a");
        Dialog<UForm.Form18>("DICOM受付状況確認", f => Assert.Equal(new object[] { "new", "old" }, f.DTable.Rows.Cast<DataRow>().Select(r => r[0])));
    }

    [Fact]
    public void Report_FillsOrBlanks()
    {
        Dialog<UForm.fReport>("報告書", f =>
        {
            // The text box is filled only on Load, so values set afterwards are checked through
            // GetReportText.
            Assert.Contains("氏名: \n", f.txtReport.Text);
            f.SetParam("P01", "山田", "2026", "report.txt");
            Assert.Contains("氏名: 山田", f.GetReportText());
            f.SetBlankPrinting(true);
            Assert.Contains("氏名: \n", f.GetReportText());
        });
    }

    [Fact]
    public void BBSQL_ResultOrError()
    {
        Click("BBSQL_CHK");
        BBSQL_CHK_for.NET2.frmMain b = Tab<BBSQL_CHK_for.NET2.frmMain>();
        b.txtSql.Text = "select 2 as n";
        b.btnRun.PerformClick();
        Assert.Equal(2, ((DataTable)b.dgvResult.DataSource).Rows[0][0]);
        b.txtSql.Text = "select * from nothing";
        Func<string> msg = OnDialog();
        b.btnRun.PerformClick();
        Assert.Contains("nothing", msg());
    }

    [Fact]
    public void Migration_CopiesRows()
    {
        // The table is created empty on both servers so the target exists before copying.
        foreach (string s in new[] { "orcl_okitlhr", "errorlog" }) { Sql("drop table if exists t_mig; create table t_mig (id int, name text)", s); }
        Sql("insert into t_mig values (1, 'a'), (2, null)");
        Func<string> msg = null;
        Dialog<DataMigration.DMForm1>("データベース移行ツール", f =>
        {
            f.cmbSource.SelectedItem = "orcl_okitlhr";
            f.cmbTarget.SelectedItem = "errorlog";
            f.txtTable.Text = "t_mig";
            // Armed inside the action because the result box opens modally over the migration
            // dialog.
            msg = OnDialog();
            f.Migrate();
        });
        Assert.Equal("2 件移行しました。", msg());
        Assert.Equal(2, Sql("select * from t_mig", "errorlog").Rows.Count);
    }

    [Fact]
    public void MessageSend_RecordedByMsgStub()
    {
        // The stub folder goes first on PATH, so the send command resolves to a stub that writes
        // to the file named by MSG_LOG.
        Environment.SetEnvironmentVariable("PATH", Path.GetFullPath("../../../../stubs:") + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("MSG_LOG", P("msg.log"));
        string str = new string('あ', 30000);
        // Fills the first text box of the input dialog with a 30000-character message and accepts
        // it.
        OnDialog(f => { f.Controls.OfType<TextBox>().First().Text = str; f.AcceptButton.PerformClick(); });
        Click("メッセージ送信");
        Assert.Equal("localhost: " + str + "\n", File.ReadAllText(P("msg.log")));
    }
}
