/*
 * Copies every row of a named table from a source connection to a target connection, both chosen
 * from the App.config connection strings. Rows are read with "select *" and written one at a time
 * through a parameterized insert, and the form then reports either the number inserted or the
 * error text. Both connections are opened before anything is read.
 */
using System.Configuration;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using MilaLio.DBService;
using MilaLio.Forms;

namespace DataMigration
{
    /// <summary>
    /// 移行元の表の行を移行先の同じ表へ挿入する
    /// </summary>
    public class DMForm1 : BaseForm
    {
        internal ComboBox cmbSource = new ComboBox() { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        internal ComboBox cmbTarget = new ComboBox() { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
        internal TextBox txtTable = new TextBox() { Dock = DockStyle.Top };

        public DMForm1()
        {
            // Both lists get every configured connection name, so source and target may be the
            // same entry.
            foreach (ConnectionStringSettings cs in ConfigurationManager.ConnectionStrings)
            {
                this.cmbSource.Items.Add(cs.Name);
                this.cmbTarget.Items.Add(cs.Name);
            }
            Button btnRun = new Button() { Text = "移行", Dock = DockStyle.Top };
            btnRun.Click += (s, e) => Migrate();
            this.Controls.AddRange(new Control[] { btnRun, this.txtTable, this.cmbTarget, this.cmbSource, new Label() { Text = "移行元 / 移行先 / テーブル名", Dock = DockStyle.Top } });
        }

        internal void Migrate()
        {
            using (websqlcmd src = dbsvex.SetDataServer(this, (string)this.cmbSource.SelectedItem, ""))
            using (websqlcmd dst = dbsvex.SetDataServer(this, (string)this.cmbTarget.SelectedItem, ""))
            {
                DataSet ds = src.fill(new string[] { "select * from " + this.txtTable.Text });
                // The source is checked first. If its query succeeded, err points at the target,
                // so a failed target connection or a failed insert is what gets reported.
                websqlcmd err = dbsvex.IsServiceError(src) ? src : dst;
                int nCount = 0;
                if (!dbsvex.IsServiceError(err))
                {
                    DataTable dt = ds.Tables[0];
                    // Example: columns ID and NAME on table T give "insert into T (ID,NAME) values
                    // (@p0,@p1)". The @pN names match the "p"+index parameters that execute adds
                    // from ItemArray.
                    string strSql = string.Format("insert into {0} ({1}) values ({2})", this.txtTable.Text,
                        string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName)),
                        string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => "@p" + c.Ordinal)));
                    foreach (DataRow dr in dt.Rows)
                    {
                        // execute returns -1 on failure and stores the message in dst. The loop
                        // stops there, and rows inserted before it stay in the target.
                        if (dst.execute(strSql, dr.ItemArray) < 0) { break; }
                        nCount++;
                    }
                }
                // When there is an error, only the message is shown and the count of rows already
                // inserted is not.
                if (dbsvex.IsServiceError(err))
                {
                    errinfo.MsgShow(this, err);
                    return;
                }
                errinfo.MsgShow(this, string.Format("{0} 件移行しました。", nCount));
            }
        }
    }
}
