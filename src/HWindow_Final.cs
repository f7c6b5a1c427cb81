/*
 * Hosts a HALCON window control that fills this user control, and wraps its calls for showing a
 * whole image, overlaying coloured objects, and letting the user drag a line or a rectangle.
 */
using HalconDotNet;
using System.Windows.Forms;

namespace ZenviNo
{
    /// <summary>
    /// 图像窗口
    /// </summary>
    public class HWindow_Final : UserControl
    {
        public HWindowControl hWindowControl = new HWindowControl { Dock = DockStyle.Fill };
        private HWindow Window => hWindowControl.HalconWindow;

        public HWindow_Final()
        {
            Controls.Add(hWindowControl);
        }

        /// <summary>
        /// 显示整幅图像，清除其上的图形
        /// </summary>
        public void HobjectToHimage(HImage image)
        {
            image.GetImageSize(out int width, out int height);
            // Fitting the part to the image before clearing shows it whole, e.g. 640 by 480 maps
            // rows 0–479 and columns 0–639.
            Window.SetPart(0, 0, height - 1, width - 1);
            Window.ClearWindow();
            Window.DispObj(image);
        }

        /// <summary>
        /// 以指定颜色显示对象，未初始化的对象不显示
        /// </summary>
        public void DispObj(HObject obj, string color)
        {
            if (obj == null || !obj.IsInitialized())
                return;
            Window.SetColor(color);
            Window.DispObj(obj);
        }

        /// <summary>
        /// 用户拖动画一条直线
        /// </summary>
        public void DrawLine(string color, out double row1, out double col1, out double row2, out double col2)
        {
            Window.SetColor(color);
            Window.DrawLine(out row1, out col1, out row2, out col2);
        }

        /// <summary>
        /// 用户拖动画一个矩形，并入给定区域后返回
        /// </summary>
        public HRegion SetROI(HRegion region)
        {
            // Returns once the user finishes drawing the rectangle in the window.
            Window.DrawRectangle1(out double row1, out double col1, out double row2, out double col2);
            HRegion rectangle = new HRegion(row1, col1, row2, col2);
            // An uninitialized region is replaced by the drawn rectangle; otherwise the two are
            // united, so repeated calls grow one region.
            return region.IsInitialized() ? region.Union2(rectangle) : rectangle;
        }
    }
}
