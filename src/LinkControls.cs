/*
 * Lets the user pick one of a job's published outputs whose value matches DataType, and raises
 * LinkChanged with the chosen name.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 链接控件：列出作业中某类型的输出，选中时通知窗口
    /// </summary>
    public class LinkControls : UserControl
    {
        public ComboBox cbx_link = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList };
        public DataType DataType { get; set; }
        /// <summary>
        /// 选中输出时发生，参数为输出名称
        /// </summary>
        public event Action<string> LinkChanged;

        public LinkControls()
        {
            Height = cbx_link.Height;
            Controls.Add(cbx_link);
            // The null check means a change to no selection raises nothing.
            cbx_link.SelectedIndexChanged += (s, e) => { if (cbx_link.SelectedItem != null) LinkChanged?.Invoke((string)cbx_link.SelectedItem); };
        }

        /// <summary>
        /// 列出作业中该类型的输出名称
        /// </summary>
        public void SetItems(Cthread job)
        {
            cbx_link.Items.Clear();
            // Only names whose stored value has the runtime type for DataType are listed, so
            // DataType must be set before this call.
            cbx_link.Items.AddRange(job.D_outPuts.Keys.Where(name => job.GetOutPutParamByName(name, DataType) != null).ToArray());
        }
    }
}
