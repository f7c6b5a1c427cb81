/*
 * Parses the image path and an optional comma-separated position, registers the one job, then runs
 * the main window, which builds its tabs from the jobs that exist at that moment.
 */
using HalconDotNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace ZenviNo
{
    static class Program
    {
        /// <summary>
        /// 启动：ZenviNo.exe 图像文件 [x,y,u]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            XYU position = null;
            if (args.Length > 1)
            {
                // Parsing uses the invariant culture, so "100.5,200,0.3" gives X 100.5, Y 200 and
                // U 0.3 under any locale; fewer than three values throws.
                double[] xyu = args[1].Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                position = new XYU { Point = new PointF((float)xyu[0], (float)xyu[1]), U = xyu[2] };
            }
            CreateJob(new HImage(args[0]), position);
            Application.EnableVisualStyles();
            Application.Run(new UI_Job());
        }

        /// <summary>
        /// 创建作业 Job1：一个直线拟合工具；图像和参考位置作为前面步骤的输出发布
        /// </summary>
        public static Cthread CreateJob(HImage image, XYU position)
        {
            Cthread job = new Cthread("Job1");
            job.L_tools.Add(new MeasureLine());
            job.D_outPuts["图像"] = image;
            if (position != null)
                job.D_outPuts["定位结果"] = new List<XYU> { position };
            return job;
        }
    }
}
