using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace MilaLio.Stdlib
{
    /// <summary>
    /// 共通関数
    /// </summary>
    public static class Tool
    {
        /// <summary>
        /// C の atoi と同じく、先頭の空白と符号の後の数字だけを整数にする（数字が無ければ 0）
        /// </summary>
        public static int atoi(string str)
        {
            str = (str ?? string.Empty).TrimStart();
            int n = 0, nPos = 0, nSign = 1;
            if (str.Length > 0 && (str[0] == '-' || str[0] == '+'))
            {
                nSign = str[0] == '-' ? -1 : 1;
                nPos = 1;
            }
            for (; nPos < str.Length && str[nPos] >= '0' && str[nPos] <= '9'; nPos++)
            {
                n = n * 10 + (str[nPos] - '0');
            }
            return nSign * n;
        }

        /// <summary>
        /// 空でなければ true
        /// </summary>
        public static bool IsNoEmpty(string str)
        {
            return !string.IsNullOrEmpty(str);
        }
    }

    /// <summary>
    /// UTF-8 の INI ファイルの読み書き
    /// </summary>
    public class IniFileHandler
    {
        public string iniFileName;

        public IniFileHandler(string strFile)
        {
            this.iniFileName = strFile;
        }

        /// <summary>
        /// 行がセクション見出しなら、そのセクションかどうかを返す
        /// </summary>
        static bool? IsSection(string strLine, string strSection)
        {
            string str = strLine.Trim();
            if (!str.StartsWith("[")) { return null; }
            return string.Equals(str.Trim('[', ']').Trim(), strSection, StringComparison.OrdinalIgnoreCase);
        }

        static bool IsKey(string strLine)
        {
            return strLine.Contains("=") && !strLine.TrimStart().StartsWith(";");
        }

        string[] ReadLines()
        {
            return File.Exists(this.iniFileName) ? File.ReadAllLines(this.iniFileName, Encoding.UTF8) : new string[0];
        }

        /// <summary>
        /// セクションのキーと値の一覧（キー, 値）
        /// </summary>
        public DataTable GetSection(string strSection)
        {
            DataTable dt = new DataTable(strSection);
            dt.Columns.Add("キー");
            dt.Columns.Add("値");
            bool bIn = false;
            foreach (string str in ReadLines())
            {
                bIn = IsSection(str, strSection) ?? bIn;
                if (bIn && IsKey(str))
                {
                    int n = str.IndexOf('=');
                    dt.Rows.Add(str.Substring(0, n).Trim(), str.Substring(n + 1).Trim());
                }
            }
            return dt;
        }

        /// <summary>
        /// セクションのキーを表の内容で置き換えて保存する
        /// </summary>
        public void WriteSection(string strSection, DataTable dt)
        {
            List<string> lst = new List<string>();
            bool bIn = false;
            int nAt = -1;
            foreach (string str in ReadLines())
            {
                bIn = IsSection(str, strSection) ?? bIn;
                if (!bIn || !IsKey(str)) { lst.Add(str); }
                if (bIn && nAt < 0) { nAt = lst.Count; }
            }
            if (nAt < 0)
            {
                lst.Add("[" + strSection + "]");
                nAt = lst.Count;
            }
            foreach (DataRow dr in dt.Select(string.Empty, string.Empty, DataViewRowState.CurrentRows))
            {
                lst.Insert(nAt++, dr[0] + "=" + dr[1]);
            }
            File.WriteAllLines(this.iniFileName, lst, new UTF8Encoding(false));
        }

        public string GetIniString(string strSection, string strKey, string strDefault)
        {
            foreach (DataRow dr in GetSection(strSection).Rows)
            {
                if (string.Equals((string)dr[0], strKey, StringComparison.OrdinalIgnoreCase)) { return (string)dr[1]; }
            }
            return strDefault;
        }

        public bool GetIniBool(string strSection, string strKey, bool bDefault)
        {
            string str = GetIniString(strSection, strKey, string.Empty).ToLower();
            return str == string.Empty ? bDefault : (str == "true" || Tool.atoi(str) != 0);
        }

        public int GetIniInt(string strSection, string strKey, int nDefault)
        {
            return Tool.atoi(GetIniString(strSection, strKey, nDefault.ToString()));
        }
    }
}
