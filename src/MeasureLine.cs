/*
 * Fits a straight edge line in an image for a job step and shows the result in the tool's window.
 * Each run (ExeModule) uses GetImage to pull the input image and a reference pose from upstream
 * outputs. It then maps the stored search line and disable region from reference-relative
 * coordinates into the image and calls Line. Line either runs a HALCON metrology model or, when
 * the edge selection is "strongest", the caliper loop in MeasureLine1D; both drop edge points
 * inside the disable region, and the fallback fit in fitLineByH orders points with SortPairs
 * first. DrawinterROI and Drawpaint store user-drawn shapes relative to the reference pose so they
 * follow it on later runs, and setMetrologInfo fills m_MetrologyInfo and its parameter tuples,
 * which Line and MeasureLine1D read by position.
 */
using HalconDotNet;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace ZenviNo
{
    /// <summary>
    /// 直线
    /// </summary>
    [Serializable()]
    [System.ComponentModel.Category("检测识别")]   //分类
    [System.ComponentModel.DisplayName("直线拟合")]//显示的名称
    public class MeasureLine : ToolBase
    {
        #region Properties and Fields
        /// <summary>
        /// Display-only HALCON objects are marked NonSerialized and are regenerated by ExeModule on
        /// each run.
        /// </summary>
        [NonSerialized]
        public HXLDCont m_ArrowXLD = new HXLDCont();   //辅助方向轴箭头
        /// <summary>
        /// Edge-point rows from the last Line call, already stripped of points inside the disable
        /// region; exposed read-only through point_Row.
        /// </summary>
        [NonSerialized]
        protected HTuple m_row = new HTuple();   //测量坐标行
        [NonSerialized]
        protected HTuple m_col = new HTuple();  //测量坐标列
        [NonSerialized]
        public HXLDCont m_MeasureXLD = new HXLDCont();   //测量XLD
        [NonSerialized]
        public HXLDCont m_MeasureCross = new HXLDCont();  //测量点XLD
        [NonSerialized]
        public HXLDCont m_ResultXLD = new HXLDCont();  //结果XLD

        /// <summary>
        /// HALCON colour string used when the user draws the search line in DrawinterROI.
        /// </summary>
        public string m_drawColor = "#FF0000";  //画ROI颜色
        /// <summary>
        /// 输入直线坐标
        /// </summary>
        private Line_INFO _inlineInfo = new Line_INFO();

        /// <summary>
        /// 输出直线坐标
        /// </summary>
        private Line_INFO _outLineInfo = new Line_INFO();

        public bool isCorrect;
        public HTuple point_Row => m_row;
        public HTuple points_Col => m_col;

        /// <summary>
        /// 输入直线属性
        /// </summary>
        public Line_INFO m_InLine
        {
            // When set by DrawinterROI the line is held relative to the reference pose (X is the
            // column, Y the row); ExeModule maps it back into the image before measuring.
            get { return _inlineInfo; }
            set { _inlineInfo = value; }
        }
        /// <summary>
        /// 输出直线属性
        /// </summary>
        public Line_INFO m_OutLine
        { get { return _outLineInfo; } }

        /// <summary>
        /// Centre of the disable region relative to the reference pose, together with the reference
        /// angle at the time it was drawn; ExeModule uses both to re-place the region.
        /// </summary>
        public Coordinate_INFO RegCoor = new Coordinate_INFO();
        /// <summary>
        /// 测量参数
        /// </summary>
        public Metrology_INFO m_MetrologyInfo;
        /// <summary>
        /// 连接字符
        /// </summary>
        internal string Linkstring = null;
        /// <summary>
        /// Linkstring names the upstream output read as the input image and Linkstring0 the output
        /// read as a List&lt;XYU&gt;; a null name skips that input in GetImage.
        /// </summary>
        internal string Linkstring0 = null;
        public bool blnNewUnit = true;
        /// <summary>
        /// Reference pose copied from the first entry of L_result0; it is the origin and rotation
        /// for mapping between reference-relative and image coordinates.
        /// </summary>
        internal XYU point1 = new XYU();
        internal List<XYU> L_result0 = new List<XYU>();//仅用于回显
        private HImage inputImage;
        [NonSerialized]
        private Cthread unitCell;
        /// <summary>
        /// Disable region in the image coordinates it was drawn in; ExeModule never changes it and
        /// transforms a copy on every run, so repeated runs do not accumulate offsets.
        /// </summary>
        protected HRegion disableRegion;
        /// <summary>
        /// Raw objects last returned for the two links, before they are cast.
        /// </summary>
        private object sender = new object();
        private object sender1 = new object();
        #endregion

        /// <summary>
        /// Resolves the owning job on first use, then reads both linked outputs; a failed cast
        /// lands in the catch, which only prints a red message and leaves the previous image and
        /// pose in place.
        /// </summary>
        public void GetImage()
        {
            try
            {
                if (unitCell == null)
                {
                    unitCell = GetJob();
                }
                if (Linkstring != null)
                {
                    sender = unitCell.GetOutPutParamByName(Linkstring, UI_MeasureLine.Instance.linkControls1.DataType);
                    inputImage = (HImage)sender;
                }
                if (Linkstring0 != null)
                {
                    sender1 = unitCell.GetOutPutParamByName(Linkstring0, UI_MeasureLine.Instance.linkControls2.DataType);
                    L_result0 = (List<XYU>)sender1;
                    // An empty list leaves point1 unchanged, so the previous reference pose keeps
                    // being used.
                    if(L_result0.Count>0)
                    {
                        point1.Point.X = L_result0[0].Point.X;
                        point1.Point.Y = L_result0[0].Point.Y;
                        point1.U= L_result0[0].U;
                    }
                }
                if (inputImage!= null)
                {
                    if (UI_MeasureLine.Instance.Visible)
                    {
                        // The window is repainted only when the job tab selected in the job view
                        // is this tool's job, so running another job does not overwrite what the
                        // user sees.
                        if (unitCell.jobName == Cthread.FindJobByName(UI_Job.M_instance.tbc_jobs.SelectedTab.Text).jobName)
                        {
                            UI_MeasureLine.Instance.hWindow_Final1.HobjectToHimage(inputImage);
                        }
                   }
                    
                }
            
            }
            catch
            {
                UI_Out.M_instance.Output("获取对象失败",Color.Red);
            }
        }
        /// <summary>
        /// 创建输入直线ROI
        /// </summary>
        public void DrawinterROI()
        {
            // DrawLine returns row then column, so StartY/EndY receive rows and StartX/EndX
            // columns.
            Line_INFO line = new Line_INFO();
            UI_MeasureLine.Instance.hWindow_Final1.DrawLine(m_drawColor, out line.StartY, out line.StartX, out line.EndY, out line.EndX);
            HHomMat2D homMat2D;
            // Passing -U to setOrig inverts ExeModule's mapping, so the drawn image points are
            // stored relative to the reference; with reference X 100, Y 50, U 0 a point drawn at
            // (110, 60) is stored as (10, 10) and ExeModule maps it back to (110, 60).
            if(L_result0!=null)
            {
                homMat2D = setOrig(point1.Point.X, point1.Point.Y, -point1.U);
            }
            else
            {
                // Identity transform, so the line stays in image coordinates.
                homMat2D = setOrig(0, 0, 0);
            }
            line.StartX = homMat2D.AffineTransPoint2d(line.StartX, line.StartY, out line.StartY);
            line.EndX = homMat2D.AffineTransPoint2d(line.EndX, line.EndY, out line.EndY);
            UI_MeasureLine.Instance.nudStartX.Value = line.StartX;
            UI_MeasureLine.Instance.nud_StartY.Value = line.StartY;
            UI_MeasureLine.Instance.nud_EndX.Value = line.EndX;
            UI_MeasureLine.Instance.nud_EndY.Value = line.EndY;
            m_InLine = line;
            // ExeModule runs before setMetrologInfo, so this first preview uses the metrology
            // values already held in m_MetrologyInfo.
            ExeModule();
            setMetrologInfo();
        }

        /// <summary>
        /// Rotation by -Phi applied after a shift by (-x, -y): a point p maps to R(-Phi)(p - (x,
        /// y)), with the first point coordinate being whatever the caller passes first. On an
        /// exception the error is logged and the matrix built so far is returned.
        /// </summary>
        public static HHomMat2D setOrig(double x, double y, double Phi)
        {
            HHomMat2D rotMat2D = new HHomMat2D();
            try
            {
                rotMat2D = rotMat2D.HomMat2dRotateLocal(-Phi);
                rotMat2D = rotMat2D.HomMat2dTranslateLocal(-x, -y);
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
            }
            return rotMat2D;
        }
        /// <summary>
        /// Copies the UI settings into m_MetrologyInfo and rebuilds the generic parameter tuples;
        /// their order matters, because Line reads value 1 as the edge selection and MeasureLine1D
        /// reads value 0 as the transition.
        /// </summary>
        public void setMetrologInfo()
        {
            try
            {
                m_MetrologyInfo.Length1 = UI_MeasureLine.Instance.num_Length1.Value;
                m_MetrologyInfo.Length2 = UI_MeasureLine.Instance.num_Length2.Value;
                m_MetrologyInfo.Threshold = UI_MeasureLine.Instance.num_Threshold.Value;
                m_MetrologyInfo.MeasureDis = UI_MeasureLine.Instance.num_MeasureDis.Value;
                m_MetrologyInfo.PointsOrder = UI_MeasureLine.Instance.cb_Select.SelectedIndex;//提取点的顺序
                string strTransition = "negative";
                string strSelect = "first";
                // An index outside 0–3, such as -1 when nothing is selected, keeps the defaults
                // "negative" and "first".
                if (UI_MeasureLine.Instance.cb_Transition.SelectedIndex == 0)
                    strTransition = "negative";
                else if (UI_MeasureLine.Instance.cb_Transition.SelectedIndex == 1)
                    strTransition = "positive";
                else if (UI_MeasureLine.Instance.cb_Transition.SelectedIndex == 2)
                    strTransition = "all";
                else if (UI_MeasureLine.Instance.cb_Transition.SelectedIndex == 3)
                    strTransition = "uniform";

                if (UI_MeasureLine.Instance.cb_Select.SelectedIndex == 0)
                    strSelect = "first";
                else if (UI_MeasureLine.Instance.cb_Select.SelectedIndex == 1)
                    strSelect = "last";
                else if (UI_MeasureLine.Instance.cb_Select.SelectedIndex == 2)
                    strSelect = "all";
                else if (UI_MeasureLine.Instance.cb_Select.SelectedIndex == 3)
                    strSelect = "strongest";

                // The tuples are recreated rather than appended to, so calling this repeatedly
                // does not grow them.
                m_MetrologyInfo.ParamName = new HTuple();
                m_MetrologyInfo.ParamName.Append("measure_transition");
                m_MetrologyInfo.ParamName.Append("measure_select");
                m_MetrologyInfo.ParamName.Append("measure_distance");
                m_MetrologyInfo.ParamValue = new HTuple();
                m_MetrologyInfo.ParamValue.Append(strTransition);
                m_MetrologyInfo.ParamValue.Append(strSelect);
                m_MetrologyInfo.ParamValue.Append(m_MetrologyInfo.MeasureDis);
            }
            catch (Exception ex)
            {
                Log.SaveError(ex);
            }
        }

        /// <summary>
        /// Draws the reference axes as two arrows from the origin, one along the columns of length
        /// width/2 and one along the rows of length height/2 (integer halves, so 1281 columns give
        /// 640), with 10 px heads. It then moves them rigidly to point1 using Y as the row, X as
        /// the column and U as the angle. It needs inputImage to be set.
        /// </summary>
        public HXLDCont GetCoord()
        {
            int width, height;
            inputImage.GetImageSize(out width, out height);
            HXLDCont xLD;
            HTuple cy, row, col;
            cy = new HTuple(new double[] { 0, 0 });
            row = new HTuple(new double[] { 0, height / 2 });
            col = new HTuple(new double[] { width / 2, 0 });
            HMeasureSet.GenArrowContourXld(out xLD, cy, cy, row, col, 10, 10);
            HHomMat2D homMat2D = new HHomMat2D();
            homMat2D.VectorAngleToRigid(0, 0, 0, point1.Point.Y, point1.Point.X, point1.U);
            xLD = xLD.AffineTransContourXld(homMat2D);
            return xLD;
        }

        /// <summary>
        /// 拟合直线
        /// </summary>
        /// <param name="inImage">拟合使用的图像</param>
        /// <param name="inLine">拟合的初始直线</param>
        /// <param name="inMetrology">拟合参数 </param>
        /// <param name="outLine">拟合的直线</param>
        /// <param name="outR">拟合滤点坐标列表</param>
        /// <param name="outC">拟合滤点坐标列表</param>
        /// <param name="disableRegion">禁用区域</param>
        public void Line(HImage inImage, Line_INFO inLine, Metrology_INFO inMetrology, out Line_INFO outLine, out HTuple outR, out HTuple outC, out HXLDCont outMeasureXLD, HRegion disableRegion)
        {
            // The model is disposed on every path: the "strongest" branch, the normal end and the
            // catch.
            HMetrologyModel metrologyModel = new HMetrologyModel();
            try
            {
                outLine = new Line_INFO();
                HTuple fit;
                HTuple parameters = new HTuple();
                parameters.Append(new HTuple(new double[] { inLine.StartY, inLine.StartX, inLine.EndY, inLine.EndX }));
                // With selection "strongest" the caliper routine MeasureLine1D replaces the
                // metrology model; it keeps the edge with the largest absolute amplitude in each
                // rectangle.
                if ((String)inMetrology.ParamValue[1] == "strongest")
                {
                    MeasureLine1D(inImage, inLine, inMetrology, out outLine, out outR, out outC, out outMeasureXLD, disableRegion);
                    metrologyModel.Dispose();
                    return;
                }

                // Painting the disable region with gray value 0 flattens the image there so fewer
                // edges are found inside it; PaintRegion produces a new image, and the caller's
                // image is not changed.
                if ((disableRegion != null) && disableRegion.IsInitialized())
                {
                    inImage = disableRegion.PaintRegion(inImage, 0, "fill");
                }

                // One line object built from the start/end tuple in row, column order, with
                // measure half-lengths Length1 and Length2, sigma 1 and the amplitude threshold;
                // min_score 0.1 lets a fit be accepted even when only a small share of measures
                // support it.
                metrologyModel.AddMetrologyObjectGeneric("line", parameters, inMetrology.Length1, inMetrology.Length2, 1, inMetrology.Threshold, inMetrology.ParamName, inMetrology.ParamValue);
                metrologyModel.SetMetrologyObjectParam(0, "min_score", 0.1);
                if ((disableRegion != null) && disableRegion.IsInitialized())
                {  
                    metrologyModel.ApplyMetrologyModel(inImage);
                    outMeasureXLD = metrologyModel.GetMetrologyObjectMeasures("all", "all", out outR, out outC);//获取测量轮廓
                    List<double> R1 = new List<double>();
                    List<double> C1 = new List<double>();
                    // Points inside the disable region (TestRegionPoint returns 1) are dropped.
                    // The model's fitted line is still used whenever it exists; the filtered
                    // points feed the display and the fallback fit.
                    for (int i = 0; i < outR.DArr.Length; i++)
                    {
                        if (disableRegion.TestRegionPoint(outR[i].D, outC[i].D) == 0)
                        {
                            R1.Add(outR[i].D);
                            C1.Add(outC[i].D);
                        }
                    }
                    outR = new HTuple(R1.ToArray());
                    outC = new HTuple(C1.ToArray());
                }
                else
                {
                    metrologyModel.ApplyMetrologyModel(inImage);                  
                    outMeasureXLD = metrologyModel.GetMetrologyObjectMeasures("all", "all", out outR, out outC);//获取测量轮廓
                }
                
                
                //诊断结果
                fit = metrologyModel.GetMetrologyObjectResult("all", "all", "result_type", "all_param");
                // For a line, all_param gives row_begin, column_begin, row_end and column_end.
                // Fewer than four values means the model found no line, so the measured points are
                // fitted directly, and the drawn line is kept if that fit also fails.
                if (fit.TupleLength() >= 4)
                {
                    outLine = new Line_INFO(fit[0].D, fit[1].D, fit[2].D, fit[3].D);
                }
                else
                {
                    if (!fitLineByH(outR.ToDArr().ToList(), outC.ToDArr().ToList(), out outLine))
                        outLine = inLine;
                }
                metrologyModel.Dispose();

            }
            catch (Exception)
            {
                // Any exception returns the input line with empty points and an empty contour, so
                // every out value is defined.
                outLine = inLine;
                outR = new HTuple();
                outC = new HTuple();
                outMeasureXLD = new HXLDCont();
                metrologyModel.Dispose();
            }
        }

        /// <summary>
        /// 1维度卡尺工具——测量直线
        /// </summary>
        public static void MeasureLine1D(HImage inImage, Line_INFO inLine, Metrology_INFO inMetrology, out Line_INFO outLine, out HTuple outR, out HTuple outC, out HXLDCont outMeasureXLD, HRegion disableRegion = null, bool isPaint = true)
        {
            outLine = inLine;
            outR = new HTuple();
            outC = new HTuple();
            List<double> allR = new List<double>();
            List<double> allC = new List<double>();
            HImage image;
            // The unpainted image is still used below for the image size, while edges are searched
            // on the painted copy.
            if ((disableRegion != null) && disableRegion.IsInitialized())
            {
                image = disableRegion.PaintRegion(inImage, 0, "fill");
            }
            else
            {
                image = inImage;
            }
            double angle = HMisc.AngleLx(inLine.StartY, inLine.StartX, inLine.EndY, inLine.EndX);
            // Sizing example: a 200 px line with Length2 10 and MeasureDis 30 gives num = (200 -
            // 20) / 30 truncated = 6, plus 1 = 7, and spacing 180 / 7 ≈ 25.7. The loop runs i =
            // 0..7, so 8 rectangles are centred from 10 to 190 px along the line.
            int num = (int)((HMisc.DistancePp(inLine.StartY, inLine.StartX, inLine.EndY, inLine.EndX) - 2 * inMetrology.Length2) / inMetrology.MeasureDis) + 1;
            double spacing = (HMisc.DistancePp(inLine.StartY, inLine.StartX, inLine.EndY, inLine.EndX) - 2 * inMetrology.Length2) / num;

            HTuple MeasRows, MeasColumns, MeasAmps, Dists;
            outMeasureXLD = new HXLDCont();
            outMeasureXLD.GenEmptyObj();
            for (int i = 0; i <= num; i++)
            {
                // AngleLx measures counter-clockwise with rows growing downward, so stepping along
                // the line subtracts the sine from the row and adds the cosine to the column.
                double row = inLine.StartY - (inMetrology.Length2 + i * spacing) * Math.Sin(angle);//第i对测量区域的行坐标
                double col = inLine.StartX + (inMetrology.Length2 + i * spacing) * Math.Cos(angle);//第i对测量区域的列坐标
                HXLDCont rectangle = new HXLDCont();
                // Turned by -π/2, the rectangle's half-length Length1 runs across the line, so
                // each profile crosses the edge; Length2 is its half-width along the line.
                rectangle.GenRectangle2ContourXld(row, col, angle - Math.PI / 2, inMetrology.Length1, inMetrology.Length2);
                outMeasureXLD = outMeasureXLD.ConcatObj(rectangle);

                HMeasure measure1 = new HMeasure();
                int width, height;
                inImage.GetImageSize(out width, out height);
                // A new measure object is made for each rectangle, using nearest-neighbour
                // interpolation, and is disposed at the end of the iteration.
                measure1.GenMeasureRectangle2(row, col, angle - Math.PI / 2, inMetrology.Length1, inMetrology.Length2, width, height, "nearest_neighbor");
                measure1.MeasurePos(image, 1, inMetrology.Threshold, (String)inMetrology.ParamValue[0], "all", out MeasRows, out MeasColumns, out MeasAmps, out Dists);
                if ((MeasAmps != null) && (MeasAmps.Length > 0))
                {//多值取最值的最后一个值，边缘点处
                    // Sorting absolute amplitudes ascending puts the strongest edge last, whatever
                    // its polarity; amplitudes (-40, 25, -60) give indices (1, 0, 2), so the point
                    // at index 2 is kept. A rectangle with no edge adds nothing.
                    HTuple index1 = MeasAmps.TupleAbs().TupleSortIndex();

                    allR.Add((double)MeasRows[index1[index1.Length - 1].I]);
                    allC.Add((double)MeasColumns[index1[index1.Length - 1].I]);
                }
                measure1.Dispose();
            }
            outR = new HTuple(allR.ToArray());
            outC = new HTuple(allC.ToArray());
            //剔除禁用区域影响
            if ((disableRegion != null) && disableRegion.IsInitialized())
            {
                // Same filter as in Line: only points outside the disable region survive.
                List<double> R = new List<double>();
                List<double> C = new List<double>();
                for (int i = 0; i < outR.DArr.Length; i++)
                {
                    if (disableRegion.TestRegionPoint(outR[i].D, outC[i].D) == 0)
                    {
                        R.Add(outR[i].D);
                        C.Add(outC[i].D);
                    }
                }
                outR = new HTuple(R.ToArray());
                outC = new HTuple(C.ToArray());
            }

            // With no points left, or too few to fit, the drawn search line is returned unchanged.
            if (outR.Length > 0)
            {
                if (!fitLineByH(outR.ToDArr().ToList(), outC.ToDArr().ToList(), out outLine))
                    outLine = inLine;
            }
            else
            {
                outLine = inLine;
            }

        }
        /// <summary>
        /// 直线拟合
        /// </summary>
        /// <param name="rows">rows值表</param>
        /// <param name="cols">cols值表</param>
        /// <param name="line">输出拟合的直线</param>
        public static bool fitLineByH(List<double> rows, List<double> cols,out Line_INFO line)
        {
            // Points are ordered along their wider axis first, because the fit returns the
            // projections of the first and last contour points as the segment ends. The fit uses
            // Tukey weighting, all points (-1), no end clipping, 5 iterations and clipping factor
            // 2. Any exception returns false with a default line.
            line = new Line_INFO();
            try
            {
                //排序  
                SortPairs(ref rows, ref cols);  
                HXLDCont XLD = new HXLDCont(new HTuple(rows.ToArray()), new HTuple(cols.ToArray()));
                //获取拟合直线的起点和终点
                XLD.FitLineContourXld("tukey", -1, 0, 5, 2, out double RowBegin, out double ColBegin, out double RowEnd, out double ColEnd, out double Nr, out double Nc, out double Dist);
                line = new Line_INFO(RowBegin, ColBegin, RowEnd, ColEnd);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
           
        }

        /// <summary>
        /// List wrapper: converts both lists to tuples, sorts them with the HTuple overload and
        /// replaces both lists with new ones.
        /// </summary>
        public static void SortPairs(ref List<double> rows, ref List<double> cols)
        {
            HTuple T1 = new HTuple(rows.ToArray());
            HTuple T2 = new HTuple(cols.ToArray());
            SortPairs(ref T1, ref T2);
            rows = T1.ToDArr().ToList();
            cols = T2.ToDArr().ToList();
        }
        /// <summary>
        /// 对多个元组进行排序
        /// </summary>
        /// <param name="hv_T1"></param>
        /// <param name="hv_T2"></param>
        public static void SortPairs(ref HTuple hv_T1, ref HTuple hv_T2)
        {
            HTuple hv_T1Sort = new HTuple(), hv_T2Sort = new HTuple();
            HTuple hv_ControlSort = new HTuple(), hv_Sorted = new HTuple();
            HTuple hv_Index = new HTuple();

            // The axis with the larger range drives the sort; rows 10–12 (range 2) and columns
            // 100–400 (range 300) sort by the second tuple. Equal ranges also pick the second
            // tuple.
            if (hv_T1.TupleMax().D - hv_T1.TupleMin().D > hv_T2.TupleMax().D - hv_T2.TupleMin().D)
                hv_ControlSort = new HTuple("1");
            else
                hv_ControlSort = new HTuple("2");

            // Only "1" or "2" is set above, so exactly one branch runs, and both tuples are
            // reordered by the same index so that pairs stay together.
            if ((int)((new HTuple(hv_ControlSort.TupleEqual("1"))).TupleOr(new HTuple(hv_ControlSort.TupleEqual(
                1)))) != 0)
            {
                //Sorting along the first dimension
                HOperatorSet.TupleSortIndex(hv_T1, out hv_Sorted);
                hv_T1Sort = hv_T1.TupleSelect(hv_Sorted);
                hv_T2Sort = hv_T2.TupleSelect(hv_Sorted);
            }
            else if ((int)((new HTuple(((new HTuple(hv_ControlSort.TupleEqual("column"))).TupleOr(
                new HTuple(hv_ControlSort.TupleEqual("2"))))).TupleOr(new HTuple(hv_ControlSort.TupleEqual(
                2))))) != 0)
            {
                //Sorting along the second dimension
                HOperatorSet.TupleSortIndex(hv_T2, out hv_Index);
                hv_T1Sort = hv_T1.TupleSelect(hv_Index);
                hv_T2Sort = hv_T2.TupleSelect(hv_Index);
            }

            hv_T1 = hv_T1Sort;
            hv_T2 = hv_T2Sort;

            return;
        }
        /// <summary>
        /// Starts from an empty region when none exists and lets the user draw it in the window. It
        /// then stores the region's centre relative to the reference with the current U, so
        /// ExeModule can move the region with later poses. Exceptions are ignored without any
        /// message.
        /// </summary>
        internal void Drawpaint()
        {
            try
            {
                if (disableRegion == null || !disableRegion.IsInitialized())
                {
                    disableRegion = new HRegion();
                }
                disableRegion = UI_MeasureLine.Instance.hWindow_Final1.SetROI(disableRegion);
                if (disableRegion != null && disableRegion.IsInitialized())
                {
                    double Row, Col, RowR, ColR;
                    disableRegion.AreaCenter(out Row, out Col);
                    // Passing -U, as DrawinterROI does, inverts ExeModule's mapping, so the stored
                    // region centre (column, row) is relative to the reference.
                    var homMat2D = MeasureLine.setOrig(point1.Point.X, point1.Point.Y, -point1.U);
                    ColR = homMat2D.AffineTransPoint2d(Col, Row, out RowR);
                    RegCoor = new Coordinate_INFO(ColR, RowR, point1.U);
                    ExeModule();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Returns true when fitting and display finish; on any exception it outlines the search
        /// band around the line and returns false.
        /// </summary>
        public override bool ExeModule()
        {
            GetImage();
            Line_INFO line = new Line_INFO();
          
            HRegion region = new HRegion();
            try
            {
                // Rotating by -U and then shifting by the reference X, Y turns the stored relative
                // line into image coordinates.
                if (L_result0!=null)
                {
                    HHomMat2D homMat2D = new HHomMat2D();
                    homMat2D = homMat2D.HomMat2dRotateLocal(-point1.U);
                    homMat2D = homMat2D.HomMat2dTranslate(point1.Point.X,point1.Point.Y);
                    var line_X = homMat2D.AffineTransPoint2d(m_InLine.StartX, m_InLine.StartY, out var line_Y);
                    var line_EndX = homMat2D.AffineTransPoint2d(m_InLine.EndX, m_InLine.EndY, out var line_EndY);
                    line = new Line_INFO(line_Y,line_X,line_EndY,line_EndX);
                }
                else
                {
                    // Without a reference list the pose is reset to zero and the stored line is
                    // used as image coordinates.
                    point1 = new XYU();
                    point1.Point.X = 0;
                    point1.Point.Y = 0;
                    point1.U = 0;
                    line = m_InLine;
                }
                // GetCoord needs the input image, so a missing image throws here and takes the
                // catch path.
                var xLD = GetCoord();
                if (disableRegion != null)
                {
                    if (disableRegion.IsInitialized())
                    {
                        // The stored centre is mapped into the image like the line. The rigid
                        // transform then moves the drawn region from its own centre and the angle
                        // stored when it was drawn to that point and the current angle, turning it
                        // by U - Phi.
                        HHomMat2D homMat2D = new HHomMat2D();
                        homMat2D = homMat2D.HomMat2dRotateLocal(-point1.U);
                        homMat2D = homMat2D.HomMat2dTranslate(point1.Point.X,point1.Point.Y);
                        var Col = homMat2D.AffineTransPoint2d(RegCoor.X, RegCoor.Y, out var Row);
                        HHomMat2D RegHomMat2D = new HHomMat2D();
                        disableRegion.AreaCenter(out var Row1,out var Col1);
                        RegHomMat2D.VectorAngleToRigid(Row1, Col1, RegCoor.Phi, Row, Col, point1.U);
                        region = RegHomMat2D.AffineTransRegion(disableRegion, "nearest_neighbor");
                    }
                }
                double row1, col1, PhiTemp;
                // The arrow starts at the line's midpoint and points perpendicular to it (line
                // angle minus π/2), Length1 long with a head of size Length2, marking the search
                // band's extent across the line.
                row1 = (line.StartY + line.EndY) / 2d;
                col1 = (line.StartX + line.EndX) / 2d;
                PhiTemp = HMisc.AngleLx(line.StartY, line.StartX, line.EndY, line.EndX) - Math.PI / 2;
                HHomMat2D homMat2D1 = new HHomMat2D();
                homMat2D1.VectorAngleToRigid(0, 0, 0, row1, col1, PhiTemp);
                var row = homMat2D1.AffineTransPoint2d(0, m_MetrologyInfo.Length1, out var col);
                HMeasureSet.GenArrowContourXld(out m_ArrowXLD, row1, col1, row, col, m_MetrologyInfo.Length2, m_MetrologyInfo.Length2);

                // Line writes the fit, the edge points and the measure contours directly into the
                // fields used by the display below and by point_Row and points_Col.
                Line(inputImage, line, m_MetrologyInfo, out _outLineInfo, out m_row, out m_col, out m_MeasureXLD, region);
                #region 画出结果XLD
                // NonSerialized fields are null after deserialization because their initializers
                // do not run then, so they are recreated here.
                if (m_MeasureCross == null)
                    m_MeasureCross = new HXLDCont();
                if (m_ResultXLD == null)
                    m_ResultXLD = new HXLDCont();
                m_MeasureCross.GenCrossContourXld(m_row, m_col, m_MetrologyInfo.Length2, _outLineInfo.Nx + new HTuple(30).TupleRad());
                m_ResultXLD.GenContourPolygonXld(new HTuple(new double[] { _outLineInfo.StartY, _outLineInfo.EndY }), new HTuple(new double[] { _outLineInfo.StartX, _outLineInfo.EndX }));
                #endregion

                UI_MeasureLine.Instance.hWindow_Final1.DispObj(m_MeasureCross, "yellow");
                UI_MeasureLine.Instance.hWindow_Final1.DispObj(m_ResultXLD, "green");
                UI_MeasureLine.Instance.hWindow_Final1.DispObj(m_MeasureXLD, "blue");
                UI_MeasureLine.Instance.hWindow_Final1.DispObj(m_ArrowXLD, "red");
                UI_MeasureLine.Instance.hWindow_Final1.DispObj(region, "yellow");
                UI_MeasureLine.Instance.hWindow_Final1.DispObj(xLD, "cyan");
                HOperatorSet.AngleLx(_outLineInfo.StartX, _outLineInfo.StartY, _outLineInfo.EndX, _outLineInfo.EndY, out HTuple phi);
                UI_MeasureLine.Instance.tbx_resultStartRow.Value = _outLineInfo.StartX.ToString("0.000");
                UI_MeasureLine.Instance.tbx_resultStartCol.Value = _outLineInfo.StartY.ToString("0.000");
                UI_MeasureLine.Instance.tbx_resultEndRow.Value = _outLineInfo.EndX.ToString("0.000");
                UI_MeasureLine.Instance.tbx_resultEndCol.Value = _outLineInfo.EndY.ToString("0.000");
                UI_MeasureLine.Instance.Anglenum.Value = phi.ToString();
                return true;
            }
            catch (Exception)
            {
                // Fallback display: a rectangle centred on the line, with half-lengths of half the
                // line's length and Length1.
                double Length = HMisc.DistancePp(line.StartY, line.StartX, line.EndY, line.EndX);
                m_MeasureXLD.GenRectangle2ContourXld(line.MidY, line.MidX, line.Phi, Length / 2, m_MetrologyInfo.Length1);
                return false;
            }
        }
    }
}
