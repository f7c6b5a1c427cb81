/*
 * Runs the line-fit tool end to end, through its job, main window, dialog and links, on 200×200
 * byte images painted 255 inside a region, so the edge to fit lies on the region's border. Each
 * test builds the job with Open, gives the tool a search line either directly or by a simulated
 * mouse drag, runs it and checks the fit with AssertOn. Where the scene moves, one rigid transform
 * from Pose moves the image, the search line and the mask alike, and the expected line is mapped
 * by the same transform.
 */
using HalconDotNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace ZenviNo.Tests
{
    /// <summary>
    /// The line-fit tool run as the program joins it: the job from Program.CreateJob, the main
    /// window, the tool's dialog and its links, on 200×200 images made here.
    /// </summary>
    public class MeasureLineTests
    {
        static UI_MeasureLine Ui => UI_MeasureLine.Instance;
        static readonly XYU Reference = new XYU { Point = new PointF(60, 40), U = 0.3 };
        static readonly XYU Moved = new XYU { Point = new PointF(90, 70), U = 0.5 };
        /// <summary>Bright from column 100 on; its edge lies at column 99.5.</summary>
        static readonly HRegion BrightRight = new HRegion(-200, 100, 400, 400);
        /// <summary>
        /// Line_INFO takes start row, start column, end row and end column, as Map shows, so Edge
        /// is the vertical line at column 99.5.
        /// </summary>
        static readonly Line_INFO Edge = new Line_INFO(0, 99.5, 199, 99.5);
        /// <summary>
        /// Runs parallel to Edge, 8.5 columns to its right, inside the bright part.
        /// </summary>
        static readonly Line_INFO Search = new Line_INFO(20, 108, 180, 108);

        static HImage Image(HRegion bright) => bright.PaintRegion(new HImage("byte", 200, 200), 255, "fill");

        static HHomMat2D Pose(XYU from, XYU to)
        {
            HHomMat2D homMat2D = new HHomMat2D();
            homMat2D.VectorAngleToRigid(from.Point.Y, from.Point.X, from.U, to.Point.Y, to.Point.X, to.U);
            return homMat2D;
        }

        static Line_INFO Map(HHomMat2D homMat2D, Line_INFO line)
        {
            double startY = homMat2D.AffineTransPoint2d(line.StartY, line.StartX, out double startX);
            double endY = homMat2D.AffineTransPoint2d(line.EndY, line.EndX, out double endX);
            return new Line_INFO(startY, startX, endY, endX);
        }

        static MeasureLine Open(HImage image, XYU position, int select)
        {
            Cthread job = Program.CreateJob(image, position);
            new UI_Job().Show();
            MeasureLine tool = (MeasureLine)job.L_tools[0];
            UI_Job.M_instance.OpenTool(tool);
            Ui.cb_Select.SelectedIndex = select;
            Ui.linkControls1.cbx_link.SelectedItem = "图像";
            if (position != null)
                Ui.linkControls2.cbx_link.SelectedItem = "定位结果";
            return tool;
        }

        static void Drag(double row1, double col1, double row2, double col2)
        {
            Control window = Ui.hWindow_Final1.hWindowControl;
            // The events go through a WinForms timer instead of being sent now, so they arrive
            // only while the next call runs a message loop, such as the stub window's
            // Application.DoEvents wait. Sent at once, they would come before drawing starts, and
            // HWindow.Mouse would drop them.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                // Stopped first, so the drag is sent only once while the message loop keeps
                // running.
                timer.Stop();
                Mouse(window, "OnMouseDown", row1, col1);
                Mouse(window, "OnMouseMove", row2, col2);
                Mouse(window, "OnMouseUp", row2, col2);
            };
            timer.Start();
        }

        /// <summary>
        /// Invokes Control's protected handler by reflection, which runs the control's override.
        /// Image coordinates are first scaled to pixels on the assumption that 200 image rows and
        /// columns span the control: with a 400-pixel-wide control, column 108 becomes pixel 216.
        /// </summary>
        static void Mouse(Control window, string name, double row, double col) =>
            typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, new object[]
            {
                new MouseEventArgs(MouseButtons.Left, 1, (int)Math.Round(col * window.Width / 200), (int)Math.Round(row * window.Height / 200), 0)
            });

        /// <summary>
        /// Gives the perpendicular distance from (row, col) to the infinite line through both ends,
        /// as a cross product divided by the length. For Edge and the point (50, 100) it gives
        /// |0·50 − 199·0.5| / 199 = 0.5.
        /// </summary>
        static double Distance(Line_INFO line, double row, double col) =>
            Math.Abs((line.EndX - line.StartX) * (row - line.StartY) - (line.EndY - line.StartY) * (col - line.StartX))
            / HMisc.DistancePp(line.StartY, line.StartX, line.EndY, line.EndX);

        static void AssertOn(Line_INFO expected, Line_INFO actual)
        {
            // Only the distance of both ends from the expected line's extension is checked.
            // Direction and offset must match within a pixel, but the ends may lie anywhere along
            // the line.
            Assert.InRange(Distance(expected, actual.StartY, actual.StartX), 0, 1);
            Assert.InRange(Distance(expected, actual.EndY, actual.EndX), 0, 1);
        }

        static void AssertNoneInside(MeasureLine tool, HRegion mask)
        {
            // More than five points are required, so the check below cannot pass on an empty
            // result.
            Assert.True(tool.point_Row.Length > 5);
            Assert.All(Enumerable.Range(0, tool.point_Row.Length), i => Assert.Equal(0, mask.TestRegionPoint(tool.point_Row[i].D, tool.points_Col[i].D)));
        }

        [Fact]
        public void FitsTheFirstEdgeAndShowsTheResult()
        {
            MeasureLine tool = Open(Image(BrightRight), null, 0);
            tool.m_InLine = Search;
            Assert.True(tool.ExeModule());
            AssertOn(Edge, tool.m_OutLine);
            Assert.Equal(tool.m_OutLine.StartX.ToString("0.000"), Ui.tbx_resultStartRow.Value);
            Assert.Equal(tool.m_OutLine.EndY.ToString("0.000"), Ui.tbx_resultEndCol.Value);
        }

        [Fact]
        public void StrongestFitsASlantedEdgeWithCalipersOnTheSearchLine()
        {
            // Rotates about row 100, column 100, from a pose with U unset to one with U 0.6. The
            // image and the search line both get this motion.
            HHomMat2D turn = Pose(new XYU { Point = new PointF(100, 100) }, new XYU { Point = new PointF(100, 100), U = 0.6 });
            MeasureLine tool = Open(Image(turn.AffineTransRegion(BrightRight, "nearest_neighbor")), null, 3);
            tool.m_InLine = Map(turn, Search);
            tool.ExeModule();
            AssertOn(Map(turn, Edge), tool.m_OutLine);
            // The mean of each caliper contour's first four points must lie within half a pixel of
            // the search line. This holds when those points are the corners of a caliper centred
            // on it.
            Assert.All(tool.m_MeasureXLD.contours, caliper =>
                Assert.InRange(Distance(tool.m_InLine, caliper.Take(4).Average(p => p.Y), caliper.Take(4).Average(p => p.X)), 0, 0.5));
        }

        [Fact]
        public void DrawnSearchLineIsStoredAndFitted()
        {
            MeasureLine tool = Open(Image(BrightRight), null, 0);
            Drag(20, 108, 180, 108);
            tool.DrawinterROI();
            AssertOn(Search, tool.m_InLine);
            // The drag is rounded to whole control pixels and mapped back, so the stored start may
            // be off by about a pixel.
            Assert.InRange(tool.m_InLine.StartY, 19, 21);
            Assert.Equal(tool.m_InLine.EndX, Ui.nud_EndX.Value, 3);
            AssertOn(Edge, tool.m_OutLine);
        }

        [Fact]
        public void SearchLineAndMaskFollowTheReference()
        {
            MeasureLine tool = Open(Image(BrightRight), Reference, 0);
            Drag(20, 108, 180, 108);
            tool.DrawinterROI();
            // The mask covers rows 0 to 80 across the edge at column 99.5, so the fit has to leave
            // out every edge point there.
            Drag(0, 60, 80, 140);
            tool.Drawpaint();
            HRegion mask = new HRegion(0, 60, 80, 140);
            AssertOn(Edge, tool.m_OutLine);
            AssertNoneInside(tool, mask);
            HHomMat2D move = Pose(Reference, Moved);
            // The outputs that the links read are replaced with the moved image and position list
            // before the tool runs again.
            tool.GetJob().D_outPuts["图像"] = Image(move.AffineTransRegion(BrightRight, "nearest_neighbor"));
            tool.GetJob().D_outPuts["定位结果"] = new List<XYU> { Moved };
            tool.ExeModule();
            AssertOn(Map(move, Edge), tool.m_OutLine);
            AssertNoneInside(tool, move.AffineTransRegion(mask, "nearest_neighbor"));
        }

        [Fact]
        public void ReferenceThatIsNoPositionListIsReportedAndIgnored()
        {
            MeasureLine tool = Open(Image(BrightRight), null, 0);
            UI_Out.M_instance.Clear();
            // The reference link now names the image output, not a position list. The fit must
            // still land on Edge after the failure is written to UI_Out.
            tool.Linkstring0 = "图像";
            tool.m_InLine = Search;
            tool.ExeModule();
            Assert.Contains("获取对象失败", UI_Out.M_instance.Text);
            AssertOn(Edge, tool.m_OutLine);
        }

        [Fact]
        public void RulesTheFitRestsOn()
        {
            Assert.False(MeasureLine.fitLineByH(new List<double> { 5 }, new List<double> { 7 }, out _));

            List<double> rows = new List<double> { 3, 1, 2 }, cols = new List<double> { 10, 300, 50 };
            // Pairs are sorted by column and stay together: columns 10, 300, 50 with rows 3, 1, 2
            // become 10, 50, 300 with 3, 2, 1.
            MeasureLine.SortPairs(ref rows, ref cols);
            Assert.Equal(new double[] { 10, 50, 300 }, cols);
            Assert.Equal(new double[] { 3, 2, 1 }, rows);

            // Only 3 of 41 calipers reach the short bright patch, too few for the model's score,
            // so Line fits those points directly.
            MeasureLine tool = Open(Image(BrightRight), null, 0);
            Line_INFO longSearch = new Line_INFO(-100, 106, 300, 106);
            tool.Line(Image(new HRegion(140, 100, 160, 199)), longSearch, tool.m_MetrologyInfo, out Line_INFO line, out _, out _, out _, null);
            AssertOn(Edge, line);
            // On a blank image no edge is found, and the search line object itself comes back as
            // the result.
            tool.Line(new HImage("byte", 200, 200), longSearch, tool.m_MetrologyInfo, out line, out _, out _, out _, null);
            Assert.Same(longSearch, line);
            // One caliper alone finds the thin patch's edge, too few to fit a line.
            MeasureLine.MeasureLine1D(Image(new HRegion(98, 100, 102, 199)), Search, tool.m_MetrologyInfo, out line, out HTuple edgeRows, out _, out _);
            Assert.Equal(1, edgeRows.Length);
            Assert.Same(Search, line);
        }
    }
}
