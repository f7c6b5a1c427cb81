/*
 * Jobs add themselves to the static L_jobs list when they are constructed, so FindJobByName and
 * ToolBase.GetJob can later find them by name or by tool. Each job owns its tools and a name-keyed
 * dictionary of published outputs. GetOutPutParamByName returns an output only when the stored
 * value has the runtime type its DataType expects.
 */
using HalconDotNet;
using System.Collections.Generic;
using System.Linq;

namespace ZenviNo
{
    /// <summary>
    /// 作业
    /// </summary>
    public class Cthread
    {
        #region Properties and Fields
        /// <summary>
        /// 程序中的所有作业
        /// </summary>
        public static List<Cthread> L_jobs = new List<Cthread>();
        public string jobName;
        /// <summary>
        /// 作业中的工具
        /// </summary>
        public List<ToolBase> L_tools = new List<ToolBase>();
        /// <summary>
        /// 前面步骤发布的输出，按名称
        /// </summary>
        public Dictionary<string, object> D_outPuts = new Dictionary<string, object>();
        #endregion

        public Cthread(string name)
        {
            jobName = name;
            L_jobs.Add(this);
        }

        public static Cthread FindJobByName(string name)
        {
            return L_jobs.FirstOrDefault(job => job.jobName == name);
        }

        /// <summary>
        /// 按名称获取输出，类型不符时返回 null
        /// </summary>
        public object GetOutPutParamByName(string name, DataType type)
        {
            D_outPuts.TryGetValue(name, out object value);
            // Any DataType other than Image is tested as List<XYU>; a missing name leaves value
            // null, which fails both tests.
            bool isType = type == DataType.Image ? value is HImage : value is List<XYU>;
            return isType ? value : null;
        }
    }
}
