/*
 * Small fixed dialog that the caller shows and updates from its own loop. SetValue repaints and
 * pumps messages on the calling thread, so the window keeps drawing during long work.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RevitTool
{
    // 非模态进度条对话框：一行说明文字和一个 0–100 的进度条
    public class Hi_TDlgProgressBar : Form
    {
        Label m_Label;
        ProgressBar m_Bar;

        public Hi_TDlgProgressBar()
        {
            Text = "进度";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            // There is no close box, so the window closes only through code.
            ControlBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 72);

            m_Label = new Label();
            m_Label.SetBounds(12, 10, 336, 20);
            m_Bar = new ProgressBar();
            m_Bar.SetBounds(12, 36, 336, 22);
            m_Bar.Minimum = 0;
            m_Bar.Maximum = 100;

            Controls.Add(m_Label);
            Controls.Add(m_Bar);
        }

        // 设置进度（百分比）和说明，并立即重绘
        public void SetValue(int percent, string caption)
        {
            // Clamped to the bar's range: 150 shows as 100 and −5 as 0, so out-of-range values
            // never throw.
            m_Bar.Value = Math.Max(m_Bar.Minimum, Math.Min(m_Bar.Maximum, percent));
            m_Label.Text = caption ?? "";
            Refresh();
            Application.DoEvents();
        }
    }
}
