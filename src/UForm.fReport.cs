/*
 * Reads a report template named by the fourth parameter through IniPath, fills the placeholders
 * {0}, {1} and {2} from the first three parameters, and shows the result in a read-only text box
 * when the form loads. SetParam and SetBlankPrinting only store values, so they count only if
 * called before Load or before a direct GetReportText call. The print button prints whatever the
 * text box currently holds.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows.Forms;
using MilaLio.Forms;

namespace UForm
{
    /// <summary>
    /// 報告書ファイルに値を差し込んで表示し、印刷する
    /// </summary>
    public class fReport : BaseForm
    {
        /// <summary>
        /// Indexes 0 to 2 fill placeholders {0} to {2}; index 3 is the template file name.
        /// </summary>
        string[] strParams;
        bool bBlank;
        internal TextBox txtReport = new TextBox() { Multiline = true, ReadOnly = true, Dock = DockStyle.Fill, ScrollBars = ScrollBars.Both };

        public fReport()
        {
            this.Text = "報告書";
            Button btnPrint = new Button() { Text = "印刷", Dock = DockStyle.Bottom };
            btnPrint.Click += (s, e) => Print();
            this.Controls.Add(this.txtReport);
            this.Controls.Add(btnPrint);
            this.Load += (s, e) => this.txtReport.Text = GetReportText();
        }

        public void SetParam(string str0, string str1, string str2, string strFile)
        {
            this.strParams = new string[] { str0, str1, str2, strFile };
        }

        public void SetBlankPrinting(bool bBlankPrinting)
        {
            this.bBlank = bBlankPrinting;
        }

        internal string GetReportText()
        {
            string str = File.ReadAllText(IniPath(this.strParams[3]));
            // With template "氏名: {1}" and second parameter "X", the result is "氏名: X"; in blank
            // mode it is "氏名: ", so the layout stays and only the values disappear.
            for (int n = 0; n < 3; n++)
            {
                str = str.Replace("{" + n + "}", this.bBlank ? string.Empty : this.strParams[n]);
            }
            return str;
        }

        void Print()
        {
            // Checked before a PrintDocument is created, so with no printer the user gets a
            // message and nothing is queued.
            if (PrinterSettings.InstalledPrinters.Count == 0)
            {
                errinfo.MsgShow(this, "プリンターがインストールされていません。");
                return;
            }
            using (PrintDocument pd = new PrintDocument())
            {
                // The whole text is drawn once inside the margin rectangle; HasMorePages is never
                // set, so output is a single page.
                pd.PrintPage += (s, e) => e.Graphics.DrawString(this.txtReport.Text, this.txtReport.Font, Brushes.Black, e.MarginBounds);
                pd.Print();
            }
        }
    }
}
