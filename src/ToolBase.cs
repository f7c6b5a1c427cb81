using System;
using System.Linq;

namespace ZenviNo
{
    /// <summary>
    /// 工具基类
    /// </summary>
    [Serializable()]
    public abstract class ToolBase
    {
        /// <summary>
        /// 执行工具
        /// </summary>
        public abstract bool ExeModule();

        /// <summary>
        /// 获取工具所属的作业
        /// </summary>
        public Cthread GetJob()
        {
            return Cthread.L_jobs.FirstOrDefault(job => job.L_tools.Contains(this));
        }
    }
}
