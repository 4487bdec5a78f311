/*
 * Loads the slider control's XAML and sets its data context to the shared
 * CommonUtil.SettingNotifyItem object, so its bindings read and write that object.
 */
using System.Windows;
using System.Windows.Controls;
using Lorvolin.FaceMatching.Utilitys;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// ucThumbSizeSlider.xaml の相互作用ロジック
    /// </summary>
    public partial class UCThumbSizeSlider : UserControl
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public UCThumbSizeSlider()
        {
            InitializeComponent();
            DataContext = CommonUtil.SettingNotifyItem;
        }
    }
}
