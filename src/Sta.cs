/*
 * Holds state shared by all forms: MenuLevel and strIniFile are set by MainForm. It also provides
 * the checks that menu methods use to get a tab name and image number, to refuse when the required
 * level is higher than MenuLevel, and to reuse an already open tab.
 */
using System.Windows.Forms;
using MilaLio.Forms;
using MilaLio.Stdlib;

namespace UseDBAccess
{
    /// <summary>
    /// 起動中の共通値と権限の判定
    /// </summary>
    public static class Sta
    {
        public static int MenuLevel;
        public static string g_PATIENTNO = string.Empty;
        public static string strIniFile = string.Empty;

        /// <summary>
        /// {タブ名, イメージ番号, 必要な MenuLevel}。Options は「タブ名^イメージ番号」、レベルは INI の [Security]
        /// </summary>
        public static string[] ActionMethod(string strMethod, string strOptions)
        {
            // Example: Options "List^3" gives {"List","3",level}. Empty options split to one empty
            // string, which gives {strMethod,"0",level}.
            string[] str = (strOptions ?? string.Empty).Split('^');
            return new string[] {
                Tool.IsNoEmpty(str[0]) ? str[0] : strMethod,
                str.Length > 1 ? str[1] : "0",
                new IniFileHandler(strIniFile).GetIniString("Security", strMethod, "0") };
        }

        /// <summary>
        /// 必要なレベルが MenuLevel を超えていれば知らせて true
        /// </summary>
        public static bool IsNoActionExit(Form owner, string[] strResult)
        {
            // Example: a required level of "2" with MenuLevel 1 shows the message and returns
            // true. Text that is not numeric counts as level 0.
            if (Tool.atoi(strResult[2]) <= MenuLevel) { return false; }
            errinfo.MsgShow(owner, "権限がありません。");
            return true;
        }

        public static TabPage MainFormTabFind(string strName, TabControl tabCon)
        {
            foreach (TabPage tp in tabCon.TabPages)
            {
                // Tabs are matched by Name, not Text. The first match is also selected. When there
                // is none, null is returned.
                if (tp.Name == strName)
                {
                    tabCon.SelectedTab = tp;
                    return tp;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// ログイン中の利用者と INI の主セクション
    /// </summary>
    public static class Public
    {
        public static string ps_user_id = string.Empty;
        public static string ps_user_pass = string.Empty;
        public static string ps_department = string.Empty;
        public static string ps_professioncode = string.Empty;
        /// <summary>
        /// Default section read by IniSetForm.
        /// </summary>
        public static string ps_mainbranch = "Main";
    }
}
