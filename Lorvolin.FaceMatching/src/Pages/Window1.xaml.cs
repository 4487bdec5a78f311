/*
 * A window whose code-behind only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.Pages
{
    /// <summary>
    /// Window1.xaml の相互作用ロジック
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }
    }
}
