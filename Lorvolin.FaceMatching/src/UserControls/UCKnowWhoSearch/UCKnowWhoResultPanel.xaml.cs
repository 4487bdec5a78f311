/*
 * Code-behind for another XAML-only WPF user control that adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// UCKnowWhoResultPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class UCKnowWhoResultPanel : UserControl
    {
        public UCKnowWhoResultPanel()
        {
            // Loads the control's XAML element tree while the control is being constructed.
            InitializeComponent();
        }
    }
}
