/*
 * Splits one display-setting entry into a trimmed code and label, and keeps a checked state that
 * notifies bindings when set.
 */
namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// 選択肢1件 (サーバーの表示設定 "コード: 表示文字" から作る)。SendValue は検索要求に送る値。
    /// </summary>
    public class KnowWhoDispValue : NotifyPropertyChangedBase
    {
        private bool _blnIsChecked;

        public string SendValue { get; private set; }

        public string DispText { get; private set; }

        public bool IsChecked
        {
            get { return _blnIsChecked; }
            set { _blnIsChecked = value; RaisePropertyChanged("IsChecked"); }
        }

        /// <param name="value">"コード: 表示文字"。":" がなければ全体をコードとする</param>
        public KnowWhoDispValue(string value)
        {
            // Only the first colon splits; for example " 01 : a:b " gives SendValue "01" and
            // DispText "a:b", and a null value throws here.
            int index = value.IndexOf(':');
            SendValue = (index < 0 ? value : value.Substring(0, index)).Trim();
            DispText = index < 0 ? SendValue : value.Substring(index + 1).Trim();
        }
    }
}
