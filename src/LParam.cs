/*
 * Holds the launch settings of one menu button or master row: program, parameters, clipboard text,
 * integer tab and form flags, and several '^'-separated lists for assembly, class, tab-title and
 * submenu entries. GetIniString fills every field except WorkingDirectory from one INI section.
 * Each key there is a setting name plus the button's Tag. GetMasterParam fills the same fields
 * from a DataRow. Each load overwrites earlier values, so the object reflects whichever source ran
 * last; a null row leaves everything unchanged.
 */
using System;
using System.Data;
using System.Windows.Forms;

using MilaLio.Stdlib;

namespace UseDBAccess
{
    public class LParam
    {
        public string strTitle = string.Empty;
        public string strPrg = string.Empty;
        public string strParam = string.Empty;
        public string strClip = string.Empty;
        public string strOptions = string.Empty;

        public string strtooltip = string.Empty;

        public string WorkingDirectory = string.Empty;

        /// <summary>
        /// True only when the INI value reads as true, or when the master column text is exactly
        /// "1".
        /// </summary>
        public bool bParamOP;

        /// <summary>
        /// Integer flags default to 0 when the INI key is absent; the master path converts the
        /// column text with Tool.atoi.
        /// </summary>
        public int nTabDup;
        public int nInForm;
        public int nInLoop;
        public int npExit;
        public int nCert;
        /// <summary>
        /// Always 0 after GetIniString; only GetMasterParam reads a value for it.
        /// </summary>
        public int OtherUser;
        public int wState;
        public bool bHideMain;

        /// <summary>
        /// The array fields are null until a load method runs, and are never null after one,
        /// because Split always returns at least one element. An empty setting gives a single empty
        /// string.
        /// </summary>
        public string[] strMethod; // アセンブリ
        public string[] strClass;  // 名称空間.クラス名
        public string[] strWTitle; // Tab Title

        public string[] strMTitle; // Menu Title
        public string[] strMPrg;   // Prg File Name
        public string[] strMParam; // Menu Param
        public string[] strMEnable;// Enable

        /// <summary>
        /// Separator for every list-valued setting. For example, "a^b" splits into two entries.
        /// </summary>
        const char delimiter = '^';

        /// <summary>
        /// INIからパラメータの取得
        /// </summary>
        public void GetIniString(Button bt, string strAppName, string strIniFile)
        {
            IniFileHandler ini = new IniFileHandler(strIniFile);

            // Each key is the setting name followed by bt.Tag's text, so Tag 3 reads Title3, Prg3
            // and so on. bt.Tag must not be null or ToString throws.
            this.strTitle = ini.GetIniString(strAppName, "Title" + bt.Tag.ToString(), string.Empty);
            this.strPrg = ini.GetIniString(strAppName, "Prg" + bt.Tag.ToString(), string.Empty);
            this.strParam = ini.GetIniString(strAppName, "Param" + bt.Tag.ToString(), string.Empty);
            this.strClip = ini.GetIniString(strAppName, "Clipboard" + bt.Tag.ToString(), string.Empty);
            this.bParamOP = ini.GetIniBool(strAppName, "ParamOP" + bt.Tag.ToString(), false);
            this.strOptions = ini.GetIniString(strAppName, "Options" + bt.Tag.ToString(), string.Empty);
            this.nTabDup = ini.GetIniInt(strAppName, "TabDup" + bt.Tag.ToString(), 0);
            this.nInForm = ini.GetIniInt(strAppName, "InForm" + bt.Tag.ToString(), 0);
            this.nInLoop = ini.GetIniInt(strAppName, "InLoop" + bt.Tag.ToString(), 0);
            // The INI key here is InPExit, while GetMasterParam reads the column pexit into the
            // same field.
            this.npExit = ini.GetIniInt(strAppName, "InPExit" + bt.Tag.ToString(), 0);
            this.nCert = ini.GetIniInt(strAppName, "Cert" + bt.Tag.ToString(), 0);
            this.strtooltip = ini.GetIniString(strAppName, "tooltip" + bt.Tag.ToString(), string.Empty);
            this.bHideMain = ini.GetIniBool(strAppName, "HideMain" + bt.Tag.ToString(), false);

            // Split on '^' gives one array entry per item. For example, "x.dll^y.dll" yields two
            // entries, and an empty value yields one empty entry.
            this.strMethod = ini.GetIniString(strAppName, "method" + bt.Tag.ToString(), string.Empty).Split(delimiter);
            this.strClass = ini.GetIniString(strAppName, "class" + bt.Tag.ToString(), string.Empty).Split(delimiter);

            this.wState = ini.GetIniInt(strAppName, "wstate" + bt.Tag.ToString(), 0);
            this.strWTitle = ini.GetIniString(strAppName, "WTitle" + bt.Tag.ToString(), string.Empty).Split(delimiter);

            // The four menu arrays are split separately, so their entries line up by index only
            // when each stored value has the same number of '^' separators.
            this.strMTitle = ini.GetIniString(strAppName, "menuTitle" + bt.Tag.ToString(), string.Empty).Split(delimiter);
            this.strMPrg = ini.GetIniString(strAppName, "menuPrg" + bt.Tag.ToString(), string.Empty).Split(delimiter);
            this.strMParam = ini.GetIniString(strAppName, "menuParam" + bt.Tag.ToString(), string.Empty).Split(delimiter);
            this.strMEnable = ini.GetIniString(strAppName, "menuEnable" + bt.Tag.ToString(), string.Empty).Split(delimiter);

            // Reset so a value left by an earlier GetMasterParam call does not carry over into an
            // INI-loaded entry.
            this.OtherUser = 0;
        }

        /// <summary>
        /// Masterからパラメータ取得
        /// </summary>
        public void GetMasterParam(DataRow dr)
        {
            // A null row returns at once and keeps every field as it was.
            if (null == dr) { return; }

            // The "text" column wins; only when it is empty does "title" supply the caption. For
            // example, text "" and title "Report" give "Report".
            this.strTitle = dr["text"].ToString();
            if (this.strTitle == string.Empty)
            {
                this.strTitle = dr["title"].ToString();
            }
            this.strPrg = dr["Prg"].ToString();
            this.strParam = dr["Param"].ToString();
            this.strClip = dr["Clipboard"].ToString();
            this.strOptions = dr["options"].ToString();

            // Only the exact text "1" counts as true; "True" or "yes" give false.
            this.bParamOP = dr["ParamOP"].ToString() == "1";
            // Numeric columns arrive as text and are converted with Tool.atoi.
            this.OtherUser = Tool.atoi(dr["OTHERUSER"].ToString());
            this.npExit = Tool.atoi(dr["pexit"].ToString());
            this.nCert = Tool.atoi(dr["cert"].ToString());
            this.nTabDup = Tool.atoi(dr["tabdup"].ToString());
            this.nInForm = Tool.atoi(dr["inform"].ToString());
            this.nInLoop = Tool.atoi(dr["inloop"].ToString());
            this.strtooltip = dr["tooltip"].ToString();
            this.bHideMain = dr["hidemain"].ToString() == "1";

            // Same '^' splitting as the INI path, so both sources produce arrays of the same
            // shape.
            this.strMethod = dr["method"].ToString().Split(delimiter);
            this.strClass = dr["class"].ToString().Split(delimiter);

            this.wState = Tool.atoi(dr["wstate"].ToString());
            this.strWTitle = dr["wtitle"].ToString().Split(delimiter);

            this.strMTitle = dr["menutitle"].ToString().Split(delimiter);
            this.strMPrg = dr["menuprg"].ToString().Split(delimiter);
            this.strMParam = dr["menuparam"].ToString().Split(delimiter);
            this.strMEnable = dr["enable"].ToString().Split(delimiter);
        }
    }
}
