/*
 * A C-style atoi, plus reading and writing UTF-8 INI files. ReadLines tags each line of the file,
 * and GetSection, WriteSection and the GetIni getters are all built on those tags. The file is
 * read again on every call, a missing file is treated as empty, and section and key names are
 * compared ignoring case.
 */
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
        /// C の atoi と同じく、先頭の空白と符号に続く数字だけを整数にする（数字が無ければ 0）
        /// </summary>
        public static int atoi(string str)
        {
            str = (str ?? string.Empty).TrimStart();
            // One leading sign character is skipped, and digits are read from there.
            int n = 0, nPos = str.StartsWith("-") || str.StartsWith("+") ? 1 : 0;
            for (; nPos < str.Length && "0123456789".IndexOf(str[nPos]) >= 0; nPos++)
            {
                n = n * 10 + (str[nPos] - '0');
            }
            return str.StartsWith("-") ? -n : n;
        }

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
        /// 各行と、その行がセクション内のキーかどうか（セクション見出しの行は null）
        /// </summary>
        IEnumerable<KeyValuePair<string, bool?>> ReadLines(string strSection)
        {
            // bIn is true while the lines being read belong to the requested section.
            bool bIn = false;
            foreach (string str in File.Exists(this.iniFileName) ? File.ReadAllLines(this.iniFileName, Encoding.UTF8) : new string[0])
            {
                string strTrim = str.Trim();
                bool bHead = strTrim.StartsWith("[");
                // Every header changes bIn. "[ Main ]" loses its brackets and then its spaces and
                // matches "main".
                if (bHead) { bIn = string.Equals(strTrim.Trim('[', ']').Trim(), strSection, StringComparison.OrdinalIgnoreCase); }
                // Tags: null for the requested section's header, true for key lines inside it (the
                // line contains "=" and does not start with ";"), and false for everything else,
                // including other headers, blank lines and comments.
                yield return new KeyValuePair<string, bool?>(str, bHead && bIn ? (bool?)null : bIn && str.Contains("=") && !strTrim.StartsWith(";"));
            }
        }

        /// <summary>
        /// セクションのキーと値の表
        /// </summary>
        public DataTable GetSection(string strSection)
        {
            DataTable dt = new DataTable(strSection);
            dt.Columns.Add("キー");
            dt.Columns.Add("値");
            foreach (KeyValuePair<string, bool?> kv in ReadLines(strSection))
            {
                if (true == kv.Value)
                {
                    // The line is split at the first "=", so "a=b=c" gives key "a" and value
                    // "b=c".
                    int n = kv.Key.IndexOf('=');
                    dt.Rows.Add(kv.Key.Substring(0, n).Trim(), kv.Key.Substring(n + 1).Trim());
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
            int nAt = -1;
            foreach (KeyValuePair<string, bool?> kv in ReadLines(strSection))
            {
                // The section's old key lines are dropped. Comments, blank lines and other
                // sections are kept in place.
                if (true != kv.Value) { lst.Add(kv.Key); }
                // nAt is the position just after the section header. If the header appears twice,
                // the last one is used.
                if (null == kv.Value) { nAt = lst.Count; }
            }
            if (nAt < 0)
            {
                // A section that is missing is added at the end of the file.
                lst.Add("[" + strSection + "]");
                nAt = lst.Count;
            }
            // Select() skips deleted rows, so rows removed in the grid are left out of the file.
            foreach (DataRow dr in dt.Select())
            {
                // Rows go right after the header in table order, so the new keys come before any
                // comments that were in the section.
                lst.Insert(nAt++, dr[0] + "=" + dr[1]);
            }
            File.WriteAllLines(this.iniFileName, lst);
        }

        public string GetIniString(string strSection, string strKey, string strDefault)
        {
            foreach (DataRow dr in GetSection(strSection).Select())
            {
                // The first key matching without regard to case wins.
                if (string.Equals((string)dr[0], strKey, StringComparison.OrdinalIgnoreCase)) { return (string)dr[1]; }
            }
            return strDefault;
        }

        public bool GetIniBool(string strSection, string strKey, bool bDefault)
        {
            string str = GetIniString(strSection, strKey, string.Empty).ToLower();
            // "true" in any case, or a number that is not zero, gives true. "false", "0" and "no"
            // give false. Only a missing key or an empty value falls back to bDefault.
            return string.Empty == str ? bDefault : "true" == str || 0 != Tool.atoi(str);
        }

        public int GetIniInt(string strSection, string strKey, int nDefault)
        {
            // The default goes through atoi as a string. A value that is present but not numeric,
            // such as "abc", gives 0 instead of the default, and "12px" gives 12.
            return Tool.atoi(GetIniString(strSection, strKey, nDefault.ToString()));
        }
    }
}
