// Stand-in for MVTec HALCON's window control (HalconDotNet): a plain renderer of what is
// displayed, stretched from the image part to the control, with no zoom and only the draw modes
// this project calls (a line and an axis-parallel rectangle, dragged with the left mouse button).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace HalconDotNet
{
    public class HWindowControl : Control
    {
        public HWindow HalconWindow { get; }

        public HWindowControl()
        {
            HalconWindow = new HWindow(this);
            DoubleBuffered = true;
            BackColor = Color.Black;
        }

        protected override void OnPaint(PaintEventArgs e) => HalconWindow.Paint(e.Graphics);
        protected override void OnMouseDown(MouseEventArgs e) => HalconWindow.Mouse(e.Location, 0);
        protected override void OnMouseMove(MouseEventArgs e) => HalconWindow.Mouse(e.Location, 1);
        protected override void OnMouseUp(MouseEventArgs e) => HalconWindow.Mouse(e.Location, 2);
    }

    public class HWindow
    {
        readonly Control control;
        readonly List<Action<Graphics>> shown = new List<Action<Graphics>>();
        double row1, column1, row2 = 479, column2 = 639;
        Color color = Color.White;
        PointF? start, end;
        bool drawing, rectangle;

        internal HWindow(Control control) { this.control = control; }

        public void SetPart(double row1, double column1, double row2, double column2) =>
            (this.row1, this.column1, this.row2, this.column2) = (row1, column1, row2, column2);

        public void ClearWindow()
        {
            shown.Clear();
            control.Invalidate();
        }

        public void SetColor(string color) => this.color = ColorTranslator.FromHtml(color);

        public void DispObj(HObject obj)
        {
            Color c = color;
            if (obj is HImage image)
            {
                Bitmap bitmap = ToBitmap(image);
                shown.Add(g => g.DrawImage(bitmap, 0, 0, image.width, image.height));
            }
            else if (obj is HRegion region)
            {
                RectangleF[] pixels = region.pixels.Select(p => new RectangleF(p.X, p.Y, 1, 1)).ToArray();
                shown.Add(g => { if (pixels.Length > 0) using (Brush b = new SolidBrush(c)) g.FillRectangles(b, pixels); });
            }
            else if (obj is HXLDCont xld)
            {
                List<PointF[]> contours = xld.contours.Where(x => x.Length > 1).ToList();
                shown.Add(g => { using (Pen p = new Pen(c, 0)) contours.ForEach(x => g.DrawLines(p, x)); });
            }
            control.Invalidate();
        }

        static Bitmap ToBitmap(HImage image)
        {
            Bitmap bitmap = new Bitmap(image.width, image.height, PixelFormat.Format24bppRgb);
            BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, image.width, image.height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            byte[] bytes = new byte[bits.Stride * image.height];
            for (int r = 0; r < image.height; r++)
                for (int c = 0; c < image.width; c++)
                    for (int k = 0; k < 3; k++)
                        bytes[r * bits.Stride + 3 * c + k] = (byte)Math.Max(0, Math.Min(255, image.data[r * image.width + c]));
            Marshal.Copy(bytes, 0, bits.Scan0, bytes.Length);
            bitmap.UnlockBits(bits);
            return bitmap;
        }

        internal void Paint(Graphics g)
        {
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
            g.ScaleTransform(control.Width / (float)(column2 - column1 + 1), control.Height / (float)(row2 - row1 + 1));
            g.TranslateTransform((float)-column1, (float)-row1);
            shown.ForEach(item => item(g));
            if (start == null)
                return;
            using (Pen p = new Pen(color, 0))
                if (rectangle)
                    g.DrawRectangle(p, Math.Min(start.Value.X, end.Value.X), Math.Min(start.Value.Y, end.Value.Y),
                        Math.Abs(end.Value.X - start.Value.X), Math.Abs(end.Value.Y - start.Value.Y));
                else
                    g.DrawLine(p, start.Value, end.Value);
        }

        /// <summary>Press (0), move (1) or release (2) of the left button, at a point of the control.</summary>
        internal void Mouse(Point location, int kind)
        {
            // Presses, moves and releases of any mouse button are taken here, and one release ends
            // the drawing. In HALCON the figure is drawn with the left button, and only a
            // right-button click finishes it.
            if (!drawing || (kind > 0 && start == null))
                return;
            end = new PointF((float)(column1 + location.X * (column2 - column1 + 1) / control.Width),
                             (float)(row1 + location.Y * (row2 - row1 + 1) / control.Height));
            if (kind == 0)
                start = end;
            drawing = kind != 2;
            control.Invalidate();
        }

        /// <summary>Waits until the user has pressed, dragged and released the left button.</summary>
        PointF[] Drag(bool rectangle)
        {
            this.rectangle = rectangle;
            start = end = null;
            drawing = true;
            while (drawing)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            PointF[] result = { start.Value, end.Value };
            start = end = null;
            control.Invalidate();
            return result;
        }

        public void DrawLine(out double row1, out double column1, out double row2, out double column2)
        {
            PointF[] p = Drag(false);
            row1 = p[0].Y;
            column1 = p[0].X;
            row2 = p[1].Y;
            column2 = p[1].X;
        }

        public void DrawRectangle1(out double row1, out double column1, out double row2, out double column2)
        {
            PointF[] p = Drag(true);
            row1 = Math.Min(p[0].Y, p[1].Y);
            column1 = Math.Min(p[0].X, p[1].X);
            row2 = Math.Max(p[0].Y, p[1].Y);
            column2 = Math.Max(p[0].X, p[1].X);
        }
    }
}
