/*
 * Reads a drawing's lines, polylines, hatches, text and dimensions through Hi_CstDwyInfo and
 * recreates them as detail curves, filled regions, text instances and dimension instances in a
 * non-3D view, tagging every created element with an entity keyed by m_Flag. Callers configure the
 * view, flag, hidden layers, scale ratio and optional progress dialog through the setters, then
 * call DrawLinerPic, which opens the source, runs every drawing pass inside one transaction and
 * closes the source again. DeleteLinerPic later removes the elements in the view whose entity
 * under a given flag reads as anything other than "NULL". Geometry is scaled by m_Ratio on copies
 * before drawing, and line styles are cached per instance by weight and colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using RevitGeo;
using RevitData;
using RevitTool;

namespace RevitElment
{
    public class Hi_RcCreateDwy
    {
        private Document m_Doc;

        /// <summary>
        /// Set only by the two-argument constructor; LoadDwyInfo drops its last four characters, so
        /// it must be at least four characters long when DrawLinerPic runs, or Substring throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        string m_dwyPath = "";

        /// <summary>
        /// Set by LoadDwyInfo at the start of DrawLinerPic; every Draw method reads its lists and
        /// layer names from it, so it must be loaded before any of them runs.
        /// </summary>
        Hi_CstDwyInfo m_cDwy;

        /// <summary>
        /// Target view for every created element; the constructors keep the active view only if it
        /// is a ViewPlan, otherwise this stays null until SetCurrentView supplies one.
        /// </summary>
        View m_curViewPlan = null;

        /// <summary>
        /// Optional progress dialog; null means no progress is reported. DrawLinerPic closes and
        /// disposes it in its finally block.
        /// </summary>
        Hi_TDlgProgressBar dlgPb = null;

        /// <summary>
        /// Entity name and value written onto every created element; DeleteLinerPic finds elements
        /// by the flag passed to it, so the same string must be used there to remove them.
        /// </summary>
        string m_Flag = "NORRATROLineMap";
        /// <summary>
        /// Layer names to skip; each Draw method looks up the layer for an object's nObjID and
        /// skips the object on an exact Contains match.
        /// </summary>
        List<string> m_unDrawLayer = new List<string>();

        /// <summary>
        /// Multiplier for X and Y of all drawn geometry; the default of 1 leaves coordinates
        /// unchanged.
        /// </summary>
        double m_Ratio = 1;
        /// <summary>
        /// Line styles created by this instance, keyed by the name CreateLineStyle builds, so
        /// repeated weight and colour pairs reuse one GraphicsStyle instead of creating another.
        /// </summary>
        Dictionary<string,GraphicsStyle> LnStyle = new Dictionary<string, GraphicsStyle>();
        #region 构造函数
        public Hi_RcCreateDwy(Document doc)
        {
            m_Doc = doc;
            m_curViewPlan = doc.ActiveView as ViewPlan;
        }
        public Hi_RcCreateDwy(Document doc,string dwyPath)
        {
            m_Doc = doc;
            m_dwyPath = dwyPath;
            m_curViewPlan = doc.ActiveView as ViewPlan;
        }
        #endregion

        #region 外部接口

        /// <summary>
        /// 设置当前视图
        /// </summary>
        public void SetCurrentView(View view)
        {
            // A View3D is ignored and the previously set view stays in place.
            if (view as View3D != null)
                return;
            m_curViewPlan = view;
        }

        /// <summary>
        /// 是否显示进度条
        /// </summary>
        public void IsProgressBarShow(bool bShow)
        {
            // true creates a fresh dialog on every call; false clears the field so no progress is
            // reported.
            dlgPb = bShow ? new Hi_TDlgProgressBar() : null;
        }

        /// <summary>
        /// 设置衬图信息
        /// </summary>
        public void SetFlagString(string strFlag)
        {
            m_Flag = strFlag;
        }

        /// <summary>
        /// 设置隐藏图层
        /// </summary>
        public void SetUndrawLayer(List<string> layList)
        {
            m_unDrawLayer = layList;
        }

        /// <summary>
        /// 设置比例系数
        /// </summary>
        public void SetRatio(double ratio)
        {
            m_Ratio = ratio;
        }

        /// <summary>
        /// 绘制衬图信息
        /// </summary>
        public void DrawLinerPic()
        {
            // Loaded before the transaction opens because every drawing pass reads m_cDwy.
            LoadDwyInfo();

            if (dlgPb != null)
            {
                dlgPb.Show();
            }
                
            // All drawing passes share this one transaction, so their elements are committed
            // together by TransEnd or not at all if a pass throws.
            Transaction tr = Hi_TSystem.TransStart(m_Doc, "NORRATROTrans");
            try
            {
                // Passes run in this order: lines, polylines, text, filled regions, dimensions;
                // each restarts the progress bar from 0.
                DrawLineInfo();
                DrawPolyLineInfo();
                DrawTextNew();
                DrawFilledRegionInfo();
                DrawDimensionInfo();

                Hi_TSystem.TransEnd(tr);
            }
            finally
            {
                // 出错时未提交的事务随 Dispose 回滚
                tr.Dispose();
                if (dlgPb != null)
                {
                    dlgPb.Close();
                    dlgPb.Dispose();
                }

                // Runs in finally so the source opened by LoadDwyInfo is closed whether drawing
                // succeeded or threw.
                CloseDwyInfo();
            }
        }

        /// <summary>
        /// 删除衬图
        /// </summary>
        public void DeleteLinerPic(string strFlag)
        {
            // Collects only elements visible in the target view, so flagged elements elsewhere are
            // left alone.
            FilteredElementCollector collector = new FilteredElementCollector(m_Doc, m_curViewPlan.Id);

            List<Element> collectedElems = collector.ToElements().ToList<Element>();

            Transaction tr = Hi_TSystem.TransStart(m_Doc,"NORRATROTrans");

            foreach (Element e in collectedElems)
            {
                // An exception on one element is swallowed so the loop continues with the
                // remaining elements.
                try
                {
                    // strFlag is passed as both arguments; any result other than the string "NULL"
                    // marks the element for deletion.
                    string strValue = Hi_TPara.GetElementEntity(e, strFlag,strFlag);
                    if (strValue != "NULL")
                    {
                        m_Doc.Delete(e.Id);
                    }
                }
                catch (Exception )
                { }
            }
            // All deletions are committed together in one transaction.
            Hi_TSystem.TransEnd(tr);

        }
        #endregion

        #region  CST文件管理

        private void LoadDwyInfo()
        {
            // Strips the last four characters before opening; e.g. a 12-character path keeps its
            // first 8.
            string dwyPath = this.m_dwyPath.Substring(0, this.m_dwyPath.Length - 4);

            // Opening and loading go through static members of Hi_CstDwyInfo; CloseDwyInfo undoes
            // the open in DrawLinerPic's finally block.
            Hi_CstDwyInfo.OpenCstDwy(dwyPath);
            m_cDwy = Hi_CstDwyInfo.LoadCstDwyInfo();
        }

        private void CloseDwyInfo()
        {
            Hi_CstDwyInfo.CloseCstDwy();
        }
        #endregion

        #region 绘图设计
        /// <summary>
        /// 创建线样式
        /// </summary>
        private GraphicsStyle CreateLineStyle(int nThick,System.Drawing.Color dcColor)
        {
            // Thickness divided by 18 and truncated, with a minimum of 1; e.g. 40 gives 2.22, so
            // weight 2, and 10 gives 0, raised to 1.
            int nLineWeight = (int)(nThick / 18.0);
            if (nLineWeight == 0)
                nLineWeight = 1;
            // The name doubles as the cache key; e.g. weight 2 with colour (255,0,0) gives
            // 线宽：2颜色：R255G0B0.
            string strName = "线宽：" + nLineWeight.ToString();
            strName += "颜色：R" + dcColor.R.ToString() + "G" + dcColor.G.ToString() + "B" + dcColor.B.ToString();
            if (LnStyle.ContainsKey(strName))
                return LnStyle[strName];
            GraphicsStyle ln = Hi_TDwBase.CreateGraphicsStyle(this.m_Doc, strName);
            ln.GraphicsStyleCategory.SetLineWeight(nLineWeight, GraphicsStyleType.Projection);
            // White is drawn as black, but the key built above still carries the white RGB, so
            // later white requests reuse this black style.
            if (dcColor.ToArgb() == System.Drawing.Color.White.ToArgb())
                dcColor = System.Drawing.Color.Black;
            Color color=new Color(dcColor.R, dcColor.G, dcColor.B);
            ln.GraphicsStyleCategory.LineColor= color;
            LnStyle.Add(strName, ln);
            return ln;
        }

        /// <summary>
        /// 绘制线段
        /// </summary>
        private void DrawLineInfo()
        {
            List<Hi_DrawCurve> lstCv = m_cDwy.ReturnLine();
            int totalCount = lstCv.Count;

            // Each item advances the bar by 100/count percent; e.g. 4 items report 0, 25, 50 and
            // 75. Items on hidden layers still count because progress is reported before the layer
            // check.
            double ratio = 100.0 / totalCount;
            int i = 0;
            foreach (Hi_DrawCurve drawCv in lstCv)
            {
                if (dlgPb != null)
                {
                    dlgPb.SetValue((int)(i * ratio), "生成线条内容");
                    i++;
                }

                string strLayName = m_cDwy.ReturnLayNameById(drawCv.nObjID);
                if (m_unDrawLayer.Contains(strLayName))
                    continue;

                List<DetailCurve> lstDetailCurve = new List<DetailCurve>();
                // Scales a copy so the curve stored in m_cDwy keeps its original coordinates.
                Mi_Curve cv = drawCv.Cv.Copy();
                ScaleCurve(ref cv);

                // An arc whose two end points coincide in 2D is a full circle, which is redrawn as
                // two half arcs.
                if (cv.IsArc && cv.EndPoint1.Equal2D(cv.EndPoint2))
                {
                    Mi_Arc acv = cv as Mi_Arc;
                    // The radius is the distance from the centre to the first end point; e.g.
                    // centre (0,0) and radius 10 give pt1 (-10,0), pt2 (10,0), pt3 (0,10) and pt4
                    // (0,-10).
                    double dLength = acv.EndPointC.Distance3D(acv.EndPoint1);
                    Mi_XYZ pt1 = acv.EndPointC + new Mi_XYZ(dLength * -1, 0, 0);
                    Mi_XYZ pt2 = acv.EndPointC + new Mi_XYZ(dLength, 0, 0);
                    Mi_XYZ pt3 = acv.EndPointC + new Mi_XYZ( 0, dLength, 0);
                    Mi_XYZ pt4 = acv.EndPointC + new Mi_XYZ(0, dLength * -1, 0);
                    XYZ ptn1 = Hi_TGeo.TransPt(pt1);
                    XYZ ptn2 = Hi_TGeo.TransPt(pt2);
                    XYZ ptn3 = Hi_TGeo.TransPt(pt3);
                    XYZ ptn4 = Hi_TGeo.TransPt(pt4);

                    // Arc.Create takes two ends and a point on the arc: both halves span the
                    // horizontal diameter pt1 to pt2, the first through the top point and the
                    // second through the bottom, together closing the circle.
                    Arc arc1 = Arc.Create(ptn1, ptn2, ptn3);
                    Arc arc2 = Arc.Create(ptn1, ptn2, ptn4);

                    DetailCurve rvCurve1 = m_Doc.Create.NewDetailCurve(m_curViewPlan, arc1);
                    DetailCurve rvCurve2 = m_Doc.Create.NewDetailCurve(m_curViewPlan, arc2);

                    lstDetailCurve.Add(rvCurve1);
                    lstDetailCurve.Add(rvCurve2);
                }
                else
                {
                    // Scaled curves shorter than 5 are skipped and get no detail curve.
                    if (cv.Length() < 5)
                        continue;

                    DetailCurve rvCurve = Hi_TDwBase.CreateLine(m_Doc, cv, m_curViewPlan);
                    lstDetailCurve.Add(rvCurve);
                }

                foreach (DetailCurve dtc in lstDetailCurve)
                {
                    // Weight comes from nWidth and colour from the object's ID; each call goes
                    // through the LnStyle cache.
                    dtc.LineStyle = CreateLineStyle(drawCv.nWidth, Hi_CstDwyInfo.ReturnEntColorByID(drawCv.nObjID));

                    List<string> lstStr = new List<string>() { m_Flag };

                    // Tags the curve with the flag so DeleteLinerPic can find it again.
                    Hi_TPara.AddElementEntity(dtc, m_Flag, lstStr, lstStr);

                }
            }
        }

        /// <summary>
        /// 绘制多段线
        /// </summary>
        private void DrawPolyLineInfo()
        {
            List<Hi_DrawPolyCurve> lstPoly = m_cDwy.ReturnPoly();
            int totalCount = lstPoly.Count;

            double ratio = 100.0 / totalCount;
            int i = 0;
            foreach (Hi_DrawPolyCurve drawPoly in lstPoly)
            {
                if (dlgPb != null)
                {
                    dlgPb.SetValue((int)(i * ratio), "生成多段线内容");
                    i++;
                }

                string strLayName = m_cDwy.ReturnLayNameById(drawPoly.nObjID);
                if (m_unDrawLayer.Contains(strLayName))
                    continue;

                Mi_PolyCurve pc = drawPoly.Pc.Copy();
                ScalePolyCurve(ref pc);

                // One polyline may yield several detail curves; each gets the same style and tag.
                DetailCurveArray dcArray = Hi_TDwBase.CreatePolyCurve(m_Doc, pc, m_curViewPlan);
                foreach (DetailCurve dtc in dcArray)
                {
                    // The whole polyline takes its weight from the first entry of dWidthS,
                    // truncated to int.
                    dtc.LineStyle = CreateLineStyle((int)drawPoly.dWidthS[0], Hi_CstDwyInfo.ReturnEntColorByID(drawPoly.nObjID));

                    List<string> lstStr = new List<string>() { m_Flag };

                    Hi_TPara.AddElementEntity(dtc, m_Flag, lstStr, lstStr);
                }
            }

        }

        /// <summary>
        /// 绘制填充
        /// </summary>
        private void DrawFilledRegionInfo()
        {
            List<Hi_DrawHatch> lstFill = m_cDwy.ReturnHatch();
            int totalCount = lstFill.Count;

            double ratio = 100.0 / totalCount;
            int i = 0;
            foreach (Hi_DrawHatch drawHatch in lstFill)
            {
                if (dlgPb != null)
                {
                    dlgPb.SetValue((int)(i * ratio), "生成填充");
                    i++;
                }

                string strLayName = m_cDwy.ReturnLayNameById(drawHatch.nObjID);
                if (m_unDrawLayer.Contains(strLayName))
                    continue;

                // Every hatch uses the same light grey, and a filled region type is requested from
                // Hi_TDwBase for each hatch with that colour.
                Color color = new Color(192, 192, 192);

                FilledRegionType frt = Hi_TDwBase.CreateFilledRegionType(m_Doc, color,"NULL");

                // The stored hatch area is copied before scaling so the source data is not
                // changed.
                Mi_Area area=drawHatch.Area.Copy() as Mi_Area;
                ScalePolyCurve(ref area);

                FilledRegion fr = Hi_TDwBase.CreateHatch(m_Doc,area, frt, m_curViewPlan);//区域

                List<string> lstStr = new List<string>() { m_Flag };

                Hi_TPara.AddElementEntity(fr, m_Flag, lstStr, lstStr);

            }
        }

        /// <summary>
        /// 绘制尺寸标注
        /// </summary>
        private void DrawDimensionInfo()
        {
            List<Hi_DrawDim> lstDM = m_cDwy.ReturnDim();
            // Returns before creating the dimension type when there is nothing to draw; the type
            // below takes the colour of the first dimension's object, so all dimensions share it.
            if (lstDM.Count() == 0)
                return;

            System.Drawing.Color dcColor = Hi_CstDwyInfo.ReturnEntColorByID(lstDM[0].nObjID);
            Hi_TDwBase.CreateDimensionType(m_Doc, "衬图尺寸标注", new Color(dcColor.R, dcColor.G, dcColor.B),
                "宋体", 2, 0.7);

            int totalCount = lstDM.Count;

            double ratio = 100.0 / totalCount;
            int i = 0;
            foreach (Hi_DrawDim drawDim in lstDM)
            {
                if (dlgPb != null)
                {
                    dlgPb.SetValue((int)(i * ratio), "生成尺寸标注内容");
                    i++;
                }

                string strLayName = m_cDwy.ReturnLayNameById(drawDim.nObjID);
                if (m_unDrawLayer.Contains(strLayName))
                    continue;

                //得到尺寸标注数据

                Mi_Line line=new Mi_Line(drawDim.pt1, drawDim.pt2);
                double dOffset = 0.0, dPara = 0.0;
                // GetFoot projects ptLn, the point the dimension line passes through, onto the
                // measured line pt1 to pt2, returning the foot and setting the signed distance
                // dOffset; vec is the shift from the foot to ptLn.
                Mi_XYZ ptFt=line.GetFoot(drawDim.ptLn, ref dOffset, ref dPara);
                Mi_XYZ vec = drawDim.ptLn - ptFt;

                // Moving the measured line by vec places it through ptLn, and that copy is scaled
                // and drawn.
                Mi_Curve mCv=line.TranslateBy(vec).Copy();
                ScaleCurve(ref mCv);

                Mi_Line drawLine=mCv as Mi_Line;
                // Subtracts the configured offset multiplied by the view scale; e.g. dOffset -500,
                // offset 2 and scale 100 give 500 - 200 = 300.
                double offset = Math.Abs(dOffset) - drawDim.offset * m_curViewPlan.Scale;

                Hi_TDwDimension dm=new Hi_TDwDimension(m_Doc, drawLine);

	            // When AdjustTerminal(false) on the scaled line returns false, the text is
	            // flipped.
	            if (!mCv.AdjustTerminal(false))
                    dm.SetTextFlip();

                // Only a view scale of exactly 100 selects SIZE_1; any other scale keeps the
                // default size.
                if(m_curViewPlan.Scale == 100)
                    dm.SetSize(Hi_TDwDimension.ENUM_DIMENSIONSIZE.SIZE_1);

                dm.SetModule(drawDim.module);
                dm.SetLenText(drawDim.dDis);

                // The sign of dOffset picks the side: negative sets the top line, zero or positive
                // the base line, both with the same offset.
                if (dOffset < 0)
                {
                    dm.SetTopLine(offset);
                }
                else
                {
                    dm.SetBaseLine(offset);
                }

                // All setters run before CreateDimension, and the tag goes on the instance that
                // call produces.
                dm.CreateDimension();

                List<string> lstStr = new List<string>() { m_Flag };

                Hi_TPara.AddElementEntity(dm.FamilyInstance(), m_Flag, lstStr, lstStr);

            }
        }

        /// <summary>
        /// 绘制文字(新规)
        /// </summary>
        private void DrawTextNew()
        {            

            // Two passes: j = 0 draws multi-line text from ReturnMText and j = 1 single-line text
            // from ReturnText, each with its own progress run.
            for (int j = 0; j < 2; j++)
            {
                List<Hi_DrawText> lstDT = new List<Hi_DrawText>();
                if (j ==1)
                {
                    lstDT = m_cDwy.ReturnText();
                }
                else
                {
                    lstDT = m_cDwy.ReturnMText();
                }

                if (lstDT.Count() == 0)
			        continue;

                
			    int totalCount=lstDT.Count;

                int i=0;
                double ratio=100.0 / totalCount;
                foreach (Hi_DrawText drawText in lstDT)
                {
                    if (dlgPb != null)
                    {
                        dlgPb.SetValue((int)(i * ratio), "生成文字内容");
                        i++;
                    }

                    string strLayName = m_cDwy.ReturnLayNameById(drawText.nObjID);
                    if (m_unDrawLayer.Contains(strLayName))
                        continue;

                    //文字样式解析
                    Hi_TDwTextStyle textStyle=new Hi_TDwTextStyle();
                    textStyle.Size = EN_TEXTSIZE.EN_TEXT_MM4;

                    // Text height is normalised to the view scale before picking a size; e.g.
                    // height 350 at scale 100 gives 350, falling in (250, 350] and selecting MM5,
                    // while scale 50 gives 700 and selects MM10.
                    double dScl = drawText.dHeight * 100 / m_curViewPlan.Scale;
                    if (dScl <= 100)
                        textStyle.Size = EN_TEXTSIZE.EN_TEXT_MM2;
                    else if (dScl > 100 && dScl <= 180)
                        textStyle.Size = EN_TEXTSIZE.EN_TEXT_MM2_5;
                    else if (dScl > 180 && dScl <= 250)
                        textStyle.Size = EN_TEXTSIZE.EN_TEXT_MM4;
                    else if (dScl > 250 && dScl <= 350)
                        textStyle.Size = EN_TEXTSIZE.EN_TEXT_MM5;
                    else if (dScl > 350 && dScl <= 600)
                        textStyle.Size = EN_TEXTSIZE.EN_TEXT_MM7;
                    else if (dScl > 600)
                        textStyle.Size = EN_TEXTSIZE.EN_TEXT_MM10;

                    // The angle is cast directly to Mi_Angle for the text rotation.
                    textStyle.Rotate = (Mi_Angle)drawText.dAng;

                    // Alignment codes not listed keep whatever Align value Hi_TDwTextStyle starts
                    // with.
                    switch ((EnumTextAlign)drawText.wdAlign)
                    {
                        case EnumTextAlign.LeftBase:   //左上对齐
                        case EnumTextAlign.LeftTop:
                            textStyle.Align = EN_TEXTALIGN.EN_ALIGN_TL;
                            break;
                        case EnumTextAlign.MidBase:     //左中对齐
                        case EnumTextAlign.LeftMid:
                            textStyle.Align = EN_TEXTALIGN.EN_ALIGN_ML;
                            break;
                        case EnumTextAlign.RightBase:     //左下对齐
                        case EnumTextAlign.LeftBottom:
                            textStyle.Align = EN_TEXTALIGN.EN_ALIGN_BL;
                            break;
                        case EnumTextAlign.MidTop:    //中上对齐
                            textStyle.Align = EN_TEXTALIGN.EN_ALIGN_TM;
                            break;
                        case EnumTextAlign.Aligned:
                        case EnumTextAlign.Middle:     //中中对齐
                        case EnumTextAlign.Fit:
                        case EnumTextAlign.MidMid:
                        case EnumTextAlign.None:
                            textStyle.Align = EN_TEXTALIGN.EN_ALIGN_MM;
                            break;
                        case EnumTextAlign.MidBottom:    //中下对齐
                            textStyle.Align = EN_TEXTALIGN.EN_ALIGN_BM;
                            break;
                        case EnumTextAlign.RightTop:    //右上对齐
                            textStyle.Align = EN_TEXTALIGN.EN_ALIGN_TR;
                            break;
                        case EnumTextAlign.RightMid:    //右中对齐
                            textStyle.Align = EN_TEXTALIGN.EN_ALIGN_MR;
                            break;
                        case EnumTextAlign.RightBottom:    //右下对齐
                            textStyle.Align = EN_TEXTALIGN.EN_ALIGN_BR;
                            break;
                    }

                    // A copy of the insertion point is scaled so the stored text keeps its
                    // position.
                    Mi_XYZ pt = drawText.TextPt.Copy();
                    ScalePoint(ref pt);

                    List<string> lstTxt=new List<string>();
                    // Single-line text becomes a one-entry list; multi-line text uses the stored
                    // line list directly.
                    if (j == 1)
                    {
                        lstTxt.Add(drawText.strValue);
                    }
                    else
                    {
                        lstTxt = drawText.strMtValue;
                    }
                    
                    for (int k = 0, size = lstTxt.Count; k < size; k++)
                    {
                        string strTemp = lstTxt[k];
                        // Plain spaces become full-width ideographic spaces; a null line skips the
                        // replacement but still goes through SwitchRebarGradeText.
                        if (strTemp != null)
                            strTemp = strTemp.Replace(" ", "　");
                        Hi_TString.SwitchRebarGradeText(ref strTemp);
                        lstTxt[k] = strTemp;
                    }
                    // All lines of one text object become a single text instance at the scaled
                    // point.
                    Hi_TDwTextInstance tInstance=Hi_TDwTextInstance.Create(m_Doc,lstTxt, pt, textStyle);

                    List<string> lstStr =new List<string>() { m_Flag };

                    Hi_TPara.AddElementEntity(tInstance.TextInstance(), m_Flag, lstStr, lstStr);

                }
            }           
        }

        /// <summary>
        /// 绘制文字
        /// </summary>
        private void DrawLineText(bool bSingle)
        {
            List<Hi_DrawText> lstDT = new List<Hi_DrawText>();
            if (bSingle)
            {
                lstDT = m_cDwy.ReturnText();
            }
            else
            {
                lstDT = m_cDwy.ReturnMText();
            }
            if (lstDT.Count() == 0)
                return;

            // Both families are found or loaded before the loop; text whose chosen family is null
            // is skipped.
            Family family1 = LoadTextFamilySymbolVb();
            Family family2 = LoadTextFamilySymbolHb();

            double ratio = 100.0 / lstDT.Count;

            int i = 0;
            foreach (var drawText in lstDT)
            {
                if (dlgPb != null)
                {
                    dlgPb.SetValue((int)(i * ratio), "生成文字内容");
                    i++;
                }

                string strLayName = m_cDwy.ReturnLayNameById(drawText.nObjID);
                if (m_unDrawLayer.Contains(strLayName))
                    continue;

                // Uses the vertical family when dAng multiplied by Mi_Angle.RTA is within 1 of 90,
                // otherwise the horizontal one; e.g. a product of 89.5 picks the vertical family.
                Family family = Math.Abs(drawText.dAng*Mi_Angle.RTA - 90) < 1 ? family1 : family2;
                if (family == null)
                    continue;

                // Heights of 100 or less keep the default type name; e.g. 200 falls in (150, 300]
                // and selects 文字2.5mm.
                string strTextName = "文字1.0mm";

                if (drawText.dHeight > 100 && drawText.dHeight <= 150)
                    strTextName = "文字2.0mm";
                else if (drawText.dHeight > 150 && drawText.dHeight <= 300)
                    strTextName = "文字2.5mm";
                else if(drawText.dHeight>300)
                    strTextName = "文字4.0mm";

                FamilySymbol tType = null;
                // The type is matched by exact name; text is skipped when the family has no type
                // with that name.
                foreach (ElementId typeid in family.GetFamilySymbolIds())
                {
                    FamilySymbol fs = m_Doc.GetElement(typeid) as FamilySymbol;
                    if (fs.Name== strTextName)
                    {
                        tType = fs; break;
                    }
                }
                if (tType == null)
                    continue;

                // A symbol must be active before NewFamilyInstance can place it.
                if (!tType.IsActive)
                    tType.Activate();
                Mi_XYZ pt = drawText.TextPt.Copy();
                ScalePoint(ref pt);
                XYZ xyz = Hi_TGeo.TransPt(pt);
                FamilyInstance fsText = m_Doc.Create.NewFamilyInstance(xyz, tType, m_curViewPlan);

                if (bSingle)
                {
                    string strTxt = drawText.strValue.Replace(" ", "　");
                    Hi_TString.SwitchRebarGradeText(ref strTxt);
                    TextAlignType(drawText.wdAlign, fsText);
                    Hi_TPara.SetParaValue(fsText, "第一行", strTxt);
                }
                else
                {
                    // Multi-line text without a line list gets no parameters written and no tag.
                    if (drawText.strMtValue == null)
                        continue;
                    List<string> lstPara = new List<string>() { "第一行", "第二行", "第三行", "第四行", "第五行",
                        "第六行", "第七行", "第八行", "第九行", "第十行" };
                    for (int j = 0; j < drawText.strMtValue.Count; j++)
                    {
                        if (j <= 9)
                        {
                            string strTxt = drawText.strMtValue[j].Replace(" ", "　");
                            Hi_TString.SwitchRebarGradeText(ref strTxt);
                            TextAlignType(drawText.wdAlign, fsText);
                            Hi_TPara.SetParaValue(fsText, lstPara[drawText.strMtValue.Count - j - 1], strTxt);
                        }
                    }
                }

                // Only the horizontal family is rotated, and only for a nonzero angle, about a
                // vertical axis through the insertion point.
                if (Math.Abs(drawText.dAng) > 0.000001 && family.Id != family1.Id)
                {
                    XYZ pt2 = new XYZ(xyz.X, xyz.Y, xyz.Z + 10);
                    Line line = Line.CreateBound(xyz, pt2);
                    ElementTransformUtils.RotateElement(m_Doc, fsText.Id, line, drawText.dAng);
                }

                List<string> lstStr = new List<string>() { m_Flag };

                Hi_TPara.AddElementEntity(fsText, m_Flag, lstStr, lstStr);

            }
        }
        private Family LoadTextFamilySymbolVb()
        {
            Family family = null;
            // An already loaded family is reused; otherwise it is loaded from the Family folder
            // under the program path, and the result stays null if loading fails.
            family = Hi_TFamily.FindFamilyByName(m_Doc, "垂直黑色文字", "");
            if (family == null)
            {
                string strPath = Hi_TFilePath.ReturnProgramPath() + @"Family\文字族\垂直黑色文字.rfa";
                m_Doc.LoadFamily(strPath, out family);
            }
            return family;
        }

        private Family LoadTextFamilySymbolHb()
        {
            Family family = null;
            // Same lookup-then-load approach as the vertical family, using the horizontal family's
            // name and file.
            family = Hi_TFamily.FindFamilyByName(m_Doc, "水平黑色文字", "");
            if (family == null)
            {
                string strPath = Hi_TFilePath.ReturnProgramPath() + @"Family\文字族\水平黑色文字.rfa";
                m_Doc.LoadFamily(strPath, out family);
            }
            return family;
        }
        private void TextAlignType(int nAlign, FamilyInstance fsText)
        {
			//0：左上对齐 1：左中对齐 2：左下对齐
			//32：中上对齐 3/4/5/33：中中对齐 34：中下对齐
			//48：右上对齐 49：右中对齐 50：右下对齐
            int[] nGet = new int[] { 16,32,48,17,33,49,18,34,50};
            string[] strSet = new string[] { "右上可见", "右中可见", "右下可见", "中上可见", "中中可见", "中下可见",
				"左上可见", "左中可见", "左下可见" };
            // Sets exactly one of the nine visibility parameters to 1 when nAlign equals the nGet
            // entry at the same index, e.g. 16 turns on 右上可见 and 33 turns on 中中可见; any other value
            // sets all nine to 0.
            for (int i = 0; i < 9; ++i)
            {
                string strPara = strSet[i];
                if (nGet[i] == nAlign)
                    Hi_TPara.SetParaValue(fsText, strPara, 1);
                else
                    Hi_TPara.SetParaValue(fsText, strPara, 0);
            }
        }
        #endregion

        #region 比例缩放

        private void ScalePoint(ref Mi_XYZ pt)
        {
            // Only X and Y are scaled; Z stays as stored.
            pt.SetX(pt.X * m_Ratio);
            pt.SetY(pt.Y * m_Ratio);
        }
        private void ScaleCurve(ref Mi_Curve cv)
        {
            // Curves, polylines and areas delegate scaling to ZoomRatio with the same m_Ratio used
            // for points.
            cv.ZoomRatio(m_Ratio);
        }
        private void ScalePolyCurve(ref Mi_PolyCurve pc)
        {
            pc.ZoomRatio(m_Ratio);
        }
        private void ScalePolyCurve(ref Mi_Area pc)
        {
            pc.ZoomRatio(m_Ratio);
        }
        #endregion
    }
}
