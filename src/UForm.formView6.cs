using MilaLio.Forms;

namespace UForm
{
    /// <summary>
    /// 通常使うプリンターの一覧
    /// </summary>
    public class formView6 : GridViewForm
    {
    }
}
