/*
 * Two bases give subclasses the same change notification, a dispatcher slot and a truncation
 * helper: one for plain classes and one for DependencyObject types. Property names are passed as
 * strings, so a name that matches no property leaves bound views stale.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// 変更通知の基底クラス (知っているはず検索の表示データ)
    /// </summary>
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 画面スレッドのディスパッチャ (別スレッドからの表示更新に使う)
        /// </summary>
        public Dispatcher UIDispatcher { get; set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            // The null-conditional reads the delegate once; with no subscribers, nothing happens.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// 表示文字数の制限: maxLength 文字を超える分を切り捨てる
        /// </summary>
        protected string StringRestriction(string value, int maxLength)
        {
            // Null passes through unchanged; for example "abcdef" with maxLength 4 gives "abcd",
            // while a negative maxLength makes Substring throw.
            return (value != null && value.Length > maxLength) ? value.Substring(0, maxLength) : value;
        }
    }

    /// <summary>
    /// 依存関係プロパティを持つ表示データの変更通知基底クラス
    /// </summary>
    public class NotifyPropertyChangedBasePlusDependencyObject : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// A separate class is needed because DependencyObject takes the single base-class slot;
        /// its members mirror NotifyPropertyChangedBase.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Separate from the Dispatcher inherited through DependencyObject; it stays null until the
        /// owner assigns it.
        /// </summary>
        public Dispatcher UIDispatcher { get; set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Same truncation rules as in the plain base, including null passing through.
        /// </summary>
        protected string StringRestriction(string value, int maxLength)
        {
            return (value != null && value.Length > maxLength) ? value.Substring(0, maxLength) : value;
        }
    }
}
