using KeypadUtility.Common;

namespace KeypadUtility.PenButton
{
    /// <summary>
    /// 設定画面のペンボタン設定欄のViewModel
    /// </summary>
    public class PenButtonViewModel : BindableBase
    {
    }
}
