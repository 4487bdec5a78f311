/*
 * Builds a small fixed-border dialog entirely in code, centred on screen, with maximize and
 * minimize turned off and a single text label as its only content.
 */
using System.Windows.Forms;

namespace Lorvolin.FaceMatching.UserControls
{
    /// <summary>
    /// 無償登録(ライセンス未登録)の説明画面。バージョン画面の「License」から開く。
    /// </summary>
    public class RegistExplanationForm : Form
    {
        public RegistExplanationForm()
        {
            Text = "License";
            ClientSize = new System.Drawing.Size(360, 100);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            // The label fills the client area inside a 12-pixel padding; the window keeps its 360
            // by 100 size whatever the text length.
            Controls.Add(new Label { Text = Properties.Resources.STR_REGIST_EXPLANATION, Dock = DockStyle.Fill, Padding = new Padding(12) });
        }
    }
}
