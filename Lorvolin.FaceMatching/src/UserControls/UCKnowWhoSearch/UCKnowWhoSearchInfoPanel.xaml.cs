/*
 * Pairs this WPF user control with its XAML, and the code adds no behavior.
 */
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// UCKnowWhoSearchInfoPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class UCKnowWhoSearchInfoPanel : UserControl
    {
        public UCKnowWhoSearchInfoPanel()
        {
            // Attaches the markup-defined element tree to this instance before it is used.
            InitializeComponent();
        }
    }
}
