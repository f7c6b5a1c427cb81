/*
 * Builds one tab for each job in Cthread.L_jobs, each listing the job's tools by display name, and
 * docks the shared output log below. Double-clicking a tool opens the single line-fitting form for
 * it.
 */
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 主窗口：每个作业一页，列出其工具，双击打开工具设置
    /// </summary>
    public class UI_Job : Form
    {
        public static UI_Job M_instance;
        public TabControl tbc_jobs = new TabControl { Dock = DockStyle.Fill };

        public UI_Job()
        {
            M_instance = this;
            Text = "ZenviNo";
            ClientSize = new Size(800, 600);
            foreach (Cthread job in Cthread.L_jobs)
            {
                ListBox lb_tools = new ListBox { Dock = DockStyle.Fill };
                // A tool type without DisplayNameAttribute gets the attribute's default, an empty
                // name.
                lb_tools.Items.AddRange(job.L_tools.Select(tool => (object)((DisplayNameAttribute)TypeDescriptor.GetAttributes(tool)[typeof(DisplayNameAttribute)]).DisplayName).ToArray());
                // Items were added in L_tools order, so the selected index picks the matching
                // tool.
                lb_tools.DoubleClick += (s, e) => { if (lb_tools.SelectedIndex >= 0) OpenTool(job.L_tools[lb_tools.SelectedIndex]); };
                TabPage page = new TabPage(job.jobName);
                page.Controls.Add(lb_tools);
                tbc_jobs.TabPages.Add(page);
            }
            Controls.Add(tbc_jobs);
            Controls.Add(UI_Out.M_instance);
        }

        /// <summary>
        /// 打开工具的设置窗口
        /// </summary>
        public void OpenTool(ToolBase tool)
        {
            // Every tool is cast to MeasureLine, so any other ToolBase type throws here.
            UI_MeasureLine.Instance.ShowTool((MeasureLine)tool);
        }
    }
}
