using System.Collections.Generic;
using System.Windows;

namespace PersonRegist
{
    /// <summary>
    /// エリア選択画面: the areas a registered person is watched in, picked from all areas in the area checklist.
    /// </summary>
    public partial class UCAreaSelectWindow : Window
    {
        /// <summary>1: OK, 0: cancelled</summary>
        public int resOpe { get; set; }

        /// <summary>The areas picked (after OK).</summary>
        public List<SaveArea> setarealist { get; set; }

        /// <summary>
        /// Shows all areas, those of <paramref name="set"/> ticked.
        /// </summary>
        public UCAreaSelectWindow(List<SaveArea> all, List<SaveArea> set)
        {
            InitializeComponent();
            areaSel.Initialize(true, all);
            areaSel.SetCheckArea(new List<SaveArea>(set));
        }

        /// <summary>
        /// Ticks every area.
        /// </summary>
        public void InitAllAreaOn()
        {
            areaSel.SetDefaultAreaCheck();
            areaSel.BindArea();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            areaSel.UpdateCheckStatus();
            setarealist = areaSel.setarealist;
            resOpe = 1;
            Close();
        }
    }
}
