/*
 * Subclasses the personal registration button, relabels it, and forwards each inherited
 * RegistButtonClickEvent to RegistVisitorButtonClickEvent with the same sender; without a
 * subscriber the click is dropped.
 */
namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 見送りリスト(来訪者)登録ボタン: 個人登録ボタンと同じボタンで、押下を RegistVisitorButtonClickEvent で通知する
    /// (個人登録の連続起動防止も同じ)。
    /// </summary>
    public class UCVisitorRegistButton : UCFaceRegistButton
    {
        public event RegistButtonClickEventHandler RegistVisitorButtonClickEvent;

        public UCVisitorRegistButton()
        {
            textBlock1.Text = "Register visitor";
            RegistButtonClickEvent += sender =>
            {
                if (RegistVisitorButtonClickEvent != null)
                {
                    RegistVisitorButtonClickEvent(sender);
                }
            };
        }
    }
}
