using CPF.Controls;

namespace LRCJQ
{
    /// <summary>
    /// 消息列表弹框
    /// </summary>
    public class MessagePopup : Popup
    {
    }
}
