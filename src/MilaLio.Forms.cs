/*
 * Shared UI helpers. errinfo shows messages in message boxes, either a websqlcmd's last error or
 * an exception that is also traced. CCursor shows the wait cursor for the length of a using block.
 * BaseForm carries the INI handler, owner form and tab control that derived forms read.
 * GridViewForm adds a full-row-select grid whose DataSource is exposed as DTable. Anything that
 * touches iniFile needs form_Init to have been called first.
 */
using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using MilaLio.DBService;
using MilaLio.Stdlib;

namespace MilaLio.Forms
{
    /// <summary>
    /// メッセージとエラーの表示
    /// </summary>
    public static class errinfo
    {
        public static void MsgShow(Form owner, string strMsg)
        {
            MessageBox.Show(owner, strMsg);
        }

        public static void MsgShow(Form owner, websqlcmd aSrv)
        {
            // Shows whatever strErrMsg holds, which is empty if there was no error.
            MsgShow(owner, aSrv.strErrMsg);
        }

        public static void WarningLog(Form owner, Exception ex, string strMethod)
        {
            // The full exception, including its stack trace, goes to the Trace listeners. The user
            // sees only the method name and the message.
            System.Diagnostics.Trace.TraceWarning("{0}: {1}", strMethod, ex);
            MsgShow(owner, strMethod + ": " + ex.Message);
        }
    }

    /// <summary>
    /// 破棄されるまで待ちカーソルにする
    /// </summary>
    public class CCursor : IDisposable
    {
        Form owner;

        public CCursor(Form owner)
        {
            this.owner = owner;
            owner.Cursor = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            // Restores Default, not the earlier cursor, so nested CCursors end with the default
            // cursor as soon as the inner one is disposed.
            this.owner.Cursor = Cursors.Default;
        }
    }

    /// <summary>
    /// 全フォームの基本フォーム
    /// </summary>
    public class BaseForm : Form
    {
        public IniFileHandler iniFile;
        public BaseForm formOwner;
        public TabControl tabCon;

        public void form_Init(string iniFileName)
        {
            this.iniFile = new IniFileHandler(iniFileName);
        }

        public void SetOwner(BaseForm owner, TabControl tabControl)
        {
            this.formOwner = owner;
            this.tabCon = tabControl;
        }

        /// <summary>
        /// INI ファイルのフォルダから見たパス
        /// </summary>
        public string IniPath(string strPath)
        {
            // Example: iniFileName "conf\app.ini" and strPath "img" give the full path of conf
            // followed by "\img". An absolute strPath is returned unchanged by Path.Combine.
            return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(this.iniFile.iniFileName)), strPath);
        }
    }

    /// <summary>
    /// 表を一覧表示する基本フォーム
    /// </summary>
    public class GridViewForm : BaseForm
    {
        /// <summary>
        /// With AllowUserToAddRows off, the grid shows no empty new-row line. Derived forms can
        /// turn it back on.
        /// </summary>
        public DataGridView dataGridView1 = new DataGridView() { Dock = DockStyle.Fill, AllowUserToAddRows = false, SelectionMode = DataGridViewSelectionMode.FullRowSelect };
        public string strAppName = string.Empty;
        public int MenuLevel;
        public string[] strDBMS;
        public string[] strReplaceParams;

        public GridViewForm()
        {
            this.Controls.Add(this.dataGridView1);
        }

        public DataTable DTable
        {
            // Throws if DataSource holds anything other than a DataTable, and returns null when
            // nothing is bound.
            get { return (DataTable)this.dataGridView1.DataSource; }
            set { this.dataGridView1.DataSource = value; }
        }

        public void SetDBMS(params string[] strConnect)
        {
            this.strDBMS = strConnect;
        }

        public void SetReplaceParams(params string[] strParams)
        {
            this.strReplaceParams = strParams;
        }
    }
}
