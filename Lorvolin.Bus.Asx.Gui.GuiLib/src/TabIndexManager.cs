/*
 * Assigns tab order to the controls in a TableLayoutPanel, numbering grid cells from 1 either
 * across each row or down each column; a lazily created shared instance exposes the method.
 */
using System.Windows.Forms;

namespace Lorvolin.Bus.Asx.Gui.GuiLib
{
    public class TabIndexManager
    {
        /// <summary>
        /// Created on the first read of Instance and reused afterwards.
        /// </summary>
        private static TabIndexManager _instance = null;

        public static TabIndexManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TabIndexManager();
                }

                return _instance;
            }
        }

        public enum Direction
        {
            FromLeftToRight,
            FromTopToBottom
        }

        public void SetTableLayoutPanelTabIndex(TableLayoutPanel tlPanel, Direction direct)
        {
            int end1 = 0;
            int end2 = 0;
            // For FromTopToBottom the outer loop runs over columns, so the inner loop walks down a
            // column; otherwise it walks across a row.
            if (direct == Direction.FromTopToBottom)
            {
                end1 = tlPanel.ColumnCount;
                end2 = tlPanel.RowCount;
            }
            else
            {
                end2 = tlPanel.ColumnCount;
                end1 = tlPanel.RowCount;
            }
            int myTabIndex = 1;
            for (int i = 0; i < end1; i++)
            {
                for (int j = 0; j < end2; j++)
                {
                    Control control;
                    if (direct == Direction.FromTopToBottom)
                    {
                        // GetControlFromPosition takes the column first, so the arguments are
                        // swapped below.
                        control = tlPanel.GetControlFromPosition(i, j);
                    }
                    else
                    {
                        control = tlPanel.GetControlFromPosition(j, i);
                    }
                    if (control != null)
                    {
                        control.TabIndex = myTabIndex;
                    }
                    // Empty cells still use up a number: in a 2x2 left-to-right grid with the
                    // second cell empty, the other cells get 1, 3 and 4.
                    myTabIndex++;
                }
            }
        }
    }
}
