/*
 * Runs the SQL typed into the text box on the "orcl_okitlhr" connection and binds the first result
 * table to the grid. If the service reports an error, its message is shown and the grid keeps its
 * old data.
 */
using System.Data;
using System.Windows.Forms;
using MilaLio.DBService;
using MilaLio.Forms;

namespace BBSQL_CHK_for.NET2
{
    /// <summary>
    /// SQL を orcl_okitlhr で実行して結果を表示する
    /// </summary>
    public class frmMain : BaseForm
    {
        internal TextBox txtSql = new TextBox() { Multiline = true, Dock = DockStyle.Top, Height = 100 };
        internal DataGridView dgvResult = new DataGridView() { Dock = DockStyle.Fill, ReadOnly = true };
        internal Button btnRun = new Button() { Text = "実行", Dock = DockStyle.Top };

        public frmMain()
        {
            this.btnRun.Click += (s, e) =>
            {
                using (websqlcmd aSrv = dbsvex.SetDataServer(this, "orcl_okitlhr", ""))
                {
                    // The whole text is sent as one query, which lands in the DataSet's first
                    // table. websqlcmd catches database exceptions and keeps their text, so the
                    // error has to be checked before the result is used.
                    DataSet ds = aSrv.fill(new string[] { this.txtSql.Text });
                    if (dbsvex.IsServiceError(aSrv))
                    {
                        errinfo.MsgShow(this.formOwner, aSrv);
                        return;
                    }
                    this.dgvResult.DataSource = ds.Tables[0];
                }
            };
            // Docking is applied starting with the control added last. So txtSql docks at the top
            // first, btnRun docks under it, and the grid fills the rest.
            this.Controls.AddRange(new Control[] { this.dgvResult, this.btnRun, this.txtSql });
        }
    }
}
