/*
 * Lists every assembly loaded in the current app domain as a row of name, version and location,
 * and hands the table to the grid form through DTable.
 */
using System;
using System.Data;
using System.Reflection;
using MilaLio.Forms;

namespace UForm
{
    /// <summary>
    /// 読み込まれているアセンブリの一覧
    /// </summary>
    public class formView7 : GridViewForm
    {
        public formView7()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("名称");
            dt.Columns.Add("バージョン");
            dt.Columns.Add("場所");
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                AssemblyName an = asm.GetName();
                // Dynamic assemblies have no file behind them, so their location is shown as an
                // empty string.
                dt.Rows.Add(an.Name, an.Version, asm.IsDynamic ? string.Empty : asm.Location);
            }
            this.DTable = dt;
        }
    }
}
