/*
 * Edits one MeasureLine tool at a time through a single, lazily created form. Changing a caliper
 * number, the polarity or the edge choice calls the tool's setMetrologInfo and then ExeModule.
 * Picking an image or position link stores the name on the tool and runs it again. Closing only
 * hides the form, so the instance and its control values carry over from one tool to the next.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 直线拟合设置窗口
    /// </summary>
    public class UI_MeasureLine : Form
    {
        #region Properties and Fields
        private static UI_MeasureLine _instance;
        /// <summary>
        /// 程序中唯一的窗口，首次使用时创建
        /// </summary>
        public static UI_MeasureLine Instance => _instance ?? (_instance = new UI_MeasureLine());
        /// <summary>
        /// 正在设置的工具
        /// </summary>
        public MeasureLine m_tool;

        public HWindow_Final hWindow_Final1 = new HWindow_Final { Dock = DockStyle.Fill };
        public LinkControls linkControls1 = new LinkControls { DataType = DataType.Image };
        public LinkControls linkControls2 = new LinkControls { DataType = DataType.Position };
        /// <summary>
        /// The endpoint boxes have no change handlers, so editing them does not start a run.
        /// </summary>
        public NumericUpDownEx nudStartX = new NumericUpDownEx(), nud_StartY = new NumericUpDownEx(), nud_EndX = new NumericUpDownEx(), nud_EndY = new NumericUpDownEx();
        /// <summary>
        /// These defaults are set in initializers, before the ValueChanged handlers are attached,
        /// so they trigger no run while m_tool is still null.
        /// </summary>
        public NumericUpDownEx num_Length1 = new NumericUpDownEx { Value = 20 }, num_Length2 = new NumericUpDownEx { Value = 5 };
        public NumericUpDownEx num_Threshold = new NumericUpDownEx { Value = 30 }, num_MeasureDis = new NumericUpDownEx { Value = 10 };
        public ComboBox cb_Transition = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public ComboBox cb_Select = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        public TextBoxEx tbx_resultStartRow = new TextBoxEx(), tbx_resultStartCol = new TextBoxEx(), tbx_resultEndRow = new TextBoxEx(), tbx_resultEndCol = new TextBoxEx();
        public TextBoxEx Anglenum = new TextBoxEx();
        /// <summary>
        /// The panel has two columns: AddRow puts each label in the first and its control in the
        /// second, filling rows in call order.
        /// </summary>
        private TableLayoutPanel panel = new TableLayoutPanel { Dock = DockStyle.Right, Width = 300, ColumnCount = 2, AutoScroll = true };
        #endregion

        private UI_MeasureLine()
        {
            Text = "直线拟合";
            ClientSize = new Size(940, 600);
            cb_Transition.Items.AddRange(new object[] { "由白到黑", "由黑到白", "全部", "同一极性" });
            cb_Select.Items.AddRange(new object[] { "第一个", "最后一个", "全部", "最强" });
            // These selections also come before the handlers are attached, so they do not call
            // ParamChanged.
            cb_Transition.SelectedIndex = 0;
            cb_Select.SelectedIndex = 0;

            #region 布局
            AddRow("输入图像", linkControls1);
            AddRow("参考位置", linkControls2);
            AddRow("起点X", nudStartX);
            AddRow("起点Y", nud_StartY);
            AddRow("终点X", nud_EndX);
            AddRow("终点Y", nud_EndY);
            AddRow("卡尺长度", num_Length1);
            AddRow("卡尺宽度", num_Length2);
            AddRow("阈值", num_Threshold);
            AddRow("卡尺间距", num_MeasureDis);
            AddRow("边缘极性", cb_Transition);
            AddRow("边缘选择", cb_Select);
            // The buttons act on m_tool, which ShowTool sets before the form appears.
            AddRow("", AddButton("绘制直线", () => m_tool.DrawinterROI()));
            AddRow("", AddButton("屏蔽区域", () => m_tool.Drawpaint()));
            AddRow("", AddButton("执行", () => m_tool.ExeModule()));
            AddRow("结果起点X", tbx_resultStartRow);
            AddRow("结果起点Y", tbx_resultStartCol);
            AddRow("结果终点X", tbx_resultEndRow);
            AddRow("结果终点Y", tbx_resultEndCol);
            AddRow("角度", Anglenum);
            AddRow("", new Label());
            // The fill-docked window is added before the right-docked panel; WinForms docks in
            // reverse z-order, so the panel takes its 300 pixels first and the window fills the
            // rest.
            Controls.Add(hWindow_Final1);
            Controls.Add(panel);
            #endregion

            #region 参数改变时重新执行
            foreach (NumericUpDownEx num in new[] { num_Length1, num_Length2, num_Threshold, num_MeasureDis })
                num.ValueChanged += (s, e) => ParamChanged();
            cb_Transition.SelectedIndexChanged += (s, e) => ParamChanged();
            cb_Select.SelectedIndexChanged += (s, e) => ParamChanged();
            linkControls1.LinkChanged += name => { m_tool.Linkstring = name; m_tool.ExeModule(); };
            linkControls2.LinkChanged += name => { m_tool.Linkstring0 = name; m_tool.ExeModule(); };
            #endregion
            // Hiding instead of closing keeps the single instance undisposed, so ShowTool can show
            // it again.
            FormClosing += (s, e) => { e.Cancel = true; Hide(); };
        }

        private void AddRow(string text, Control control)
        {
            control.Dock = DockStyle.Fill;
            panel.Controls.Add(new Label { Text = text, AutoSize = true, Anchor = AnchorStyles.Left });
            panel.Controls.Add(control);
        }

        private Button AddButton(string text, Action click)
        {
            Button button = new Button { Text = text };
            button.Click += (s, e) => click();
            return button;
        }

        private void ParamChanged()
        {
            m_tool.setMetrologInfo();
            m_tool.ExeModule();
        }

        /// <summary>
        /// 显示工具的设置窗口
        /// </summary>
        public void ShowTool(MeasureLine tool)
        {
            m_tool = tool;
            // The link lists are refilled from the tool's job on every call, so outputs added
            // since the last call appear; a tool that belongs to no job gives null here.
            Cthread job = tool.GetJob();
            linkControls1.SetItems(job);
            linkControls2.SetItems(job);
            Show();
            tool.setMetrologInfo();
        }
    }
}
