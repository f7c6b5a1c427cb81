/*
 * One shared, read-only log box docked at the bottom, which appends time-stamped lines in a chosen
 * colour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 输出日志
    /// </summary>
    public class UI_Out : RichTextBox
    {
        public static UI_Out M_instance = new UI_Out();

        private UI_Out()
        {
            ReadOnly = true;
            Dock = DockStyle.Bottom;
            Height = 120;
        }

        /// <summary>
        /// 以指定颜色追加一行带时间的信息
        /// </summary>
        public void Output(string text, Color color)
        {
            // Placing the caret at the end first makes SelectionColor apply only to the appended
            // text.
            SelectionStart = TextLength;
            SelectionColor = color;
            AppendText(DateTime.Now.ToString("HH:mm:ss ") + text + Environment.NewLine);
        }
    }
}
