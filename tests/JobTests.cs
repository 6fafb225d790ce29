using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using MilaLio.Controls.DataGridMenu;
using MilaLio.DBService;
using MilaLio.Stdlib;
using UseDBAccess;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// 各ジョブをメイン画面のボタンから動かす（INI は出荷用のものを一時フォルダに写す）
/// </summary>
public class JobTests : IDisposable
{
    string strDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    MainForm main;
    string Ini => Path.Combine(strDir, "UseDBAccess.ini");

    public JobTests()
    {
        Directory.CreateDirectory(strDir);
        File.Copy("UseDBAccess.ini", Ini);
        File.Copy("report.txt", Path.Combine(strDir, "report.txt"));
        Public.ps_mainbranch = "Main";
        main = Open();
    }

    public void Dispose() => main.Dispose();

    MainForm Open() { MainForm m = new MainForm(Ini); m.Show(); return m; }

    string P(string str) => Path.Combine(strDir, str);

    void Click(string strTitle) => main.pnlMenu.Controls.Cast<Button>().First(b => b.Text == strTitle).PerformClick();

    T Tab<T>() => (T)(object)main.tabCon.SelectedTab.Controls[0];

    /// <summary>次に開くモーダル画面に act を行う。戻り値はメッセージボックスの文</summary>
    static Func<string> OnDialog(Action<Form> act = null)
    {
        string str = null;
        Timer t = new Timer() { Interval = 100 };
        t.Tick += (s, e) =>
        {
            Form f = Application.OpenForms.Cast<Form>().LastOrDefault(x => x.Modal);
            if (null == f) { return; }
            t.Dispose();
            str = (string)f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(f);
            (act ?? (x => x.Close()))(f);
        };
        t.Start();
        return () => str;
    }

    static DataTable Sql(string strSql, string strName = "orcl_okitlhr")
    {
        using (websqlcmd c = dbsvex.SetDataServer(null, strName, ""))
        {
            DataSet ds = c.fill(new[] { strSql });
            Assert.Equal(string.Empty, c.strErrMsg);
            return ds.Tables.Count > 0 ? ds.Tables[0] : null;
        }
    }

    [Fact]
    public void Rules_IniAndAtoi()
    {
        File.WriteAllText(Ini, "[A]\nb=TRUE\nn= 12x\n;c=1\n");
        IniFileHandler ini = new IniFileHandler(Ini);
        Assert.Equal("d", ini.GetIniString("a", "c", "d"));
        Assert.True(ini.GetIniBool("A", "B", false));
        Assert.Equal(12, ini.GetIniInt("A", "n", 0));
        Assert.Equal(7, ini.GetIniInt("A", "none", 7));
        Assert.Equal(new[] { -42, 0, 3 }, new[] { " -42abc", "x1", "+3" }.Select(Tool.atoi));
    }

    [Fact]
    public void Menu_FromIniAndMaster()
    {
        Assert.Equal(16, main.pnlMenu.Controls.Count);
        Sql("delete from T_MENU; insert into T_MENU (NO, text, title, class, method) values (2, '', 'アセンブリ', 'UseDBAccess.MainTabApp', 'Get_Assembly'), (1, 'プリンター', 'x', '', '')");
        File.AppendAllText(Ini, "[Menu]\nMasterTable=T_MENU\n");
        main = Open();
        Assert.Equal(new[] { "プリンター", "アセンブリ" }, main.pnlMenu.Controls.Cast<Button>().Select(b => b.Text));
        Click("アセンブリ");
        Assert.IsType<UForm.formView7>(Tab<Form>());
    }

    [Fact]
    public void Assembly_SwapAndSecurity()
    {
        Click("アセンブリ読込み");
        Click("アセンブリ読込み");
        Assert.Equal(1, main.tabCon.TabCount);
        UForm.formView7 f = Tab<UForm.formView7>();
        Assert.Contains(f.DTable.Rows.Cast<DataRow>(), r => "UseDBAccess" == (string)r[0]);
        f.dataGridView1.ClearSelection();
        Func<string> msg = OnDialog();
        Click("行列入替");
        Assert.Equal("行を選択してください。", msg());
        f.dataGridView1.Rows[0].Selected = f.dataGridView1.Rows[1].Selected = true;
        Click("行列入替");
        DataTable dt = Application.OpenForms.OfType<USuccession.Succession03>().Last().DTable;
        Assert.Equal(new object[] { 1, "名称", f.dataGridView1.SelectedRows[0].Cells[0].Value, f.dataGridView1.SelectedRows[1].Cells[0].Value }, dt.Rows[0].ItemArray);

        main.tabCon.TabPages.Clear();
        Click("セキュリティ");
        UControl.UserControl10 u = Tab<UControl.UserControl10>();
        u.DTable.Rows.Add("Get_Assembly", "3");
        u.btnSave.PerformClick();
        msg = OnDialog();
        Click("アセンブリ読込み");
        Assert.Equal("権限がありません。", msg());
        Assert.NotNull(new MainTabApp().Get_Assembly(new MenuParam() { fOwner = main, tabCon = main.tabCon, bForced = true }));
    }

    [Fact]
    public void DefPrint_RowsOfThisHost()
    {
        Sql("delete from T_PRINTERINFO; insert into T_PRINTERINFO (TERMNAME, PNAME) values ('" + System.Net.Dns.GetHostName() + "', 'P1'), ('other', 'P2')");
        DataTable dt = null;
        OnDialog(f => { dt = ((UForm.formView6)f).DTable; f.Close(); });
        Click("通常使うプリンターの設定");
        Assert.Equal("P1", dt.Rows.Cast<DataRow>().Single()["プリンタ名称"]);
    }

    [Fact]
    public void HRINI_SaveAndCancel()
    {
        OnDialog(f => { ((INI.IniSetForm)f).DTable.Rows[0][1] = "9"; f.Close(); });
        Click("環境設定");
        Assert.Equal(0, new IniFileHandler(Ini).GetIniInt("Main", "MenuLevel", -1));
        OnDialog(f => { ((INI.IniSetForm)f).DTable.Rows[0][1] = "9"; ((INI.IniSetForm)f).btnSave.PerformClick(); });
        Click("環境設定");
        Assert.Equal(9, new IniFileHandler(Ini).GetIniInt("Main", "MenuLevel", -1));
        Assert.Equal(16, Open().pnlMenu.Controls.Count);
    }

    static void Zip(string strFile, string strEntry, string strXml)
    {
        using (ZipArchive z = ZipFile.Open(strFile, ZipArchiveMode.Create))
        using (StreamWriter w = new StreamWriter(z.CreateEntry(strEntry).Open())) { w.Write(strXml); }
    }

    [Fact]
    public void Office2Txt_FindsTextInDocxAndXlsx()
    {
        Zip(P("a.docx"), "word/document.xml", "<w:document xmlns:w='w'><w:body><w:p><w:r><w:t>検査</w:t></w:r><w:r><w:t>結果</w:t></w:r></w:p><w:p><w:r><w:t>他</w:t></w:r></w:p></w:body></w:document>");
        Zip(P("b.xlsx"), "xl/sharedStrings.xml", "<sst xmlns='x'><si><t>検査日</t></si><si><t>氏名</t></si></sst>");
        OnDialog(f => { UForm.Office2Txt o = (UForm.Office2Txt)f; o.txtFolder.Text = strDir; o.txtFind.Text = "検査"; o.btnOK.PerformClick(); });
        Click("エクセルに Word に PowerPoint に");
        Assert.Equal("エクセルに Word に PowerPoint に (検査)", main.tabCon.SelectedTab.Text);
        Assert.Equal(new[] { "a.docx 検査結果", "b.xlsx 検査日" }, Tab<USuccession.Succession03>().DTable.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1]).OrderBy(x => x));
    }

    [Fact]
    public void PictureResize_SavesJpegOfWidth()
    {
        using (Bitmap b = new Bitmap(200, 100)) { b.Save(P("a.png")); }
        OnDialog(f => { UForm.PictureResize r = (UForm.PictureResize)f; r.lstFiles.Items.Add(P("a.png")); r.txtWidth.Text = "50"; OnDialog(); r.btnRun.PerformClick(); f.Close(); });
        Click("画像リサイズ");
        using (Image i = Image.FromFile(P("SecondaryUseで圧縮/a.jpg"))) { Assert.Equal(new Size(50, 25), i.Size); }
    }

    [Fact]
    public void ImageLauncher_ShowsImages()
    {
        using (Bitmap b = new Bitmap(30, 20)) { b.Save(P("a.png")); }
        Click("画像LAUNCHER");
        Click("画像LAUNCHER");
        Tab<UForm.ViewPictureBox>().OpenImage(P("a.png"));
        Assert.Equal(2, main.tabCon.TabCount);
        Assert.Equal(30, Tab<UForm.ViewPictureBox>().pic.Image.Width);
    }

    [Fact]
    public void WordPad_ProposesPatientNo()
    {
        string str = null;
        OnDialog(f => { str = ((WordPad.WordForm1)f).sfd.FileName; f.Close(); });
        Click("WordPad");
        Assert.Equal("DUMMY", str);
    }

    [Fact]
    public void Cryptography_RoundTripAndWrongPassword()
    {
        File.WriteAllText(P("a.txt"), "秘密");
        Click("暗号変換");
        Cryptography.frmMain c = Tab<Cryptography.frmMain>();
        c.txtFile.Text = P("a.txt");
        c.txtPass.Text = "pw";
        OnDialog();
        c.Run(true);
        File.Delete(P("a.txt"));
        c.txtFile.Text = P("a.txt.enc");
        c.txtPass.Text = "bad";
        Func<string> msg = OnDialog();
        c.Run(false);
        Assert.Equal("パスワードが違います。", msg());
        Assert.False(File.Exists(P("a.txt")));
        c.txtPass.Text = "pw";
        OnDialog();
        c.Run(false);
        Assert.Equal("秘密", File.ReadAllText(P("a.txt")));
    }

    [Fact]
    public void DocFiles_ListsFolder()
    {
        Directory.CreateDirectory(P("doc"));
        File.WriteAllText(P("doc/a.txt"), "a");
        Click("doc Files");
        Assert.Equal("a.txt", Tab<UControl.UserControl11>().lstFiles.Items[0]);
    }

    [Fact]
    public void Dicom_NewestFirst()
    {
        Directory.CreateDirectory(P("dicom"));
        File.WriteAllText(P("dicom/old.dcm"), "a");
        File.SetLastWriteTime(P("dicom/old.dcm"), DateTime.Now.AddDays(-1));
        File.WriteAllText(P("dicom/new.dcm"), "ab");
        DataTable dt = null;
        OnDialog(f => { dt = ((UForm.Form18)f).DTable; f.Close(); });
        Click("DICOM受付状況確認");
        Assert.Equal(new object[] { "new.dcm", "old.dcm" }, dt.Rows.Cast<DataRow>().Select(r => r[0]));
    }

    [Fact]
    public void Report_FillsOrBlanks()
    {
        string str = null, strBlank = null;
        OnDialog(f =>
        {
            UForm.fReport r = (UForm.fReport)f;
            r.SetParam("P01", "山田", "2026", "report.txt");
            str = r.GetReportText();
            r.SetBlankPrinting(true);
            strBlank = r.GetReportText();
            f.Close();
        });
        Click("報告書");
        Assert.Contains("氏名: 山田", str);
        Assert.Contains("氏名: \n", strBlank);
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
        foreach (string s in new[] { "orcl_okitlhr", "errorlog" }) { Sql("drop table if exists t_mig; create table t_mig (id int, name text)", s); }
        Sql("insert into t_mig values (1, 'a'), (2, null)");
        Func<string> msg = null;
        OnDialog(f =>
        {
            DataMigration.DMForm1 d = (DataMigration.DMForm1)f;
            d.cmbSource.SelectedItem = "orcl_okitlhr";
            d.cmbTarget.SelectedItem = "errorlog";
            d.txtTable.Text = "t_mig";
            msg = OnDialog();
            d.Migrate();
            f.Close();
        });
        Click("データベース移行ツール");
        Assert.Equal("2 件移行しました。", msg());
        Assert.Equal(2, Sql("select * from t_mig", "errorlog").Rows.Count);
    }

    [Fact]
    public void MessageSend_RecordedByMsgStub()
    {
        Environment.SetEnvironmentVariable("PATH", Path.GetFullPath("../../../../stubs") + ":" + Environment.GetEnvironmentVariable("PATH"));
        Environment.SetEnvironmentVariable("MSG_LOG", P("msg.log"));
        OnDialog(f => { f.Controls.OfType<TextBox>().First().Text = "こんにちは"; f.AcceptButton.PerformClick(); });
        Click("メッセージ送信");
        Assert.Equal("localhost: こんにちは\n", File.ReadAllText(P("msg.log")));
    }
}
