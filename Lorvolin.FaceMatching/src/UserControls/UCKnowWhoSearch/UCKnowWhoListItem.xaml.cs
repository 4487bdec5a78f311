/*
 * Code-behind for a WPF user control whose content is defined entirely in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lorvolin.FaceMatching.UserControls.UCKnowWhoSearch
{
    /// <summary>
    /// UCKnowWhoListItem.xaml の相互作用ロジック
    /// </summary>
    public partial class UCKnowWhoListItem : UserControl
    {
        public UCKnowWhoListItem()
        {
            // Builds the XAML-declared elements, so named element fields stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
