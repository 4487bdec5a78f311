/*
 * Code-behind for a user control whose only behavior is loading its XAML layout when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// UCPageControlerV61.xaml の相互作用ロジック
    /// </summary>
    public partial class UCPageControlerV61 : UserControl
    {
        public UCPageControlerV61()
        {
            InitializeComponent();
        }
    }
}
