/*
 * Turns parsed 2D drawing objects (curves, polylines, hatches, dimensions and text) into
 * view-specific Revit elements placed in the plan view held in m_curViewPlan. The constructor
 * takes that view from the document's active view, and SetCurrentView can redirect it before any
 * drawing call. Each Draw method copies its source geometry, hands it to the Hi_TDwBase or
 * Hi_TDwDimension helpers and returns the created element, so callers need an open Revit
 * transaction. Text drawing loads the text families lazily: for each colour and for single-line or
 * multi-line text, the family is loaded once from the program folder, and its six size types are
 * cached in the field arrays. A type is then picked by text height, and the insertion point is
 * shifted for alignment.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Autodesk.Revit.DB;
using System.Drawing;
using RevitData;
using RevitGeo;
using RevitTool;


namespace RevitElment
{
    // 生成详图线
    public class Hi_DrawDwyInfo
    {
        Document m_Doc;             // 项目数据库
        /// <summary>
        /// Every created detail element goes into this view; it is null when the active view at
        /// construction was not a plan view.
        /// </summary>
        ViewPlan m_curViewPlan;     // 活动的平面视图

        /// <summary>
        /// Stays null until LoadTextFamilySymbol first loads the family; a non-null value means its
        /// size arrays are already filled.
        /// </summary>
        Family blackTextFamily = null;      //黑色文字族
        Family redTextFamily = null;        //红色文字族
        Family grayTextFamily = null;       //灰色文字族
        Family blackMTextFamily = null;     //黑色多行文字族
        Family redMTextFamily = null;        //红色多行文字族
        Family grayMTextFamily = null;      //灰色多行文字族

        /// <summary>
        /// Slots 0 to 5 are filled by matching type names in LoadTextFamilySymbol; a slot stays
        /// null if the family lacks that size.
        /// </summary>
        FamilySymbol[] blackTextFs = new FamilySymbol[6];       //0.8mm 1.4mm 2.1mm 2.8mm 4.2mm 8.4mm
        FamilySymbol[] redTextFs = new FamilySymbol[6];         //0.8mm 1.4mm 2.1mm 2.8mm 4.2mm 8.4mm
        FamilySymbol[] grayTextFs = new FamilySymbol[6];         //0.8mm 1.4mm 2.1mm 2.8mm 4.2mm 8.4mm

        FamilySymbol[] blackMTextFs = new FamilySymbol[6];       //0.8mm 1.4mm 2.1mm 2.8mm 4.2mm 8.4mm
        FamilySymbol[] redMTextFs = new FamilySymbol[6];         //0.8mm 1.4mm 2.1mm 2.8mm 4.2mm 8.4mm
        FamilySymbol[] grayMTextFs = new FamilySymbol[6];       //0.8mm 1.4mm 2.1mm 2.8mm 4.2mm 8.4mm 

        /// <summary>
        /// 绘制“二维转详图”类
        /// </summary>
        /// <param name="doc"></param>
        public Hi_DrawDwyInfo(Document doc)
        {
            m_Doc = doc;
            // The `as` cast yields null for non-plan views, so SetCurrentView must then be called
            // before drawing.
            m_curViewPlan = doc.ActiveView as ViewPlan;
        }
        /// <summary>
        /// 设置当前视图
        /// </summary>
        /// <param name="view"></param>
        public void SetCurrentView(ViewPlan view)
        {
            m_curViewPlan = view;
        }

        /// <summary>
        /// 创建详图线类型
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public GraphicsStyle CreateLineStyle(int nThick, System.Drawing.Color dcColor)
        {
            // Integer division turns the input width into a Revit line weight, clamped up to 1:
            // inputs 0 to 35 give 1, and 50 gives 2.
            int nSetThick = nThick / 18;
            if (nSetThick == 0)
            {
                nSetThick = 1;
            }
            // The style name encodes weight and RGB, e.g. weight 2 and pure red give
            // "线宽：2颜色：R255G0B0".
            string strName = "线宽：" + nSetThick.ToString();
            strName += "颜色：" + "R" + dcColor.R.ToString() + "G" + dcColor.G.ToString() + "B" + dcColor.B.ToString();
            GraphicsStyle gsReturn = Hi_TDwBase.CreateGraphicsStyle(m_Doc, strName);
            gsReturn.GraphicsStyleCategory.SetLineWeight(nSetThick, GraphicsStyleType.Projection);
            // White becomes black only for the line colour, after the name is built, so the name
            // still carries white's RGB; ToArgb includes alpha, so a semi-transparent white is not
            // matched.
            if (dcColor.ToArgb() == System.Drawing.Color.White.ToArgb())
            {
                dcColor = System.Drawing.Color.Black;
            }
            Autodesk.Revit.DB.Color DBcolor = new Autodesk.Revit.DB.Color(dcColor.R, dcColor.G, dcColor.B);
            gsReturn.GraphicsStyleCategory.LineColor = DBcolor;
            return gsReturn;
        }
        /// <summary>
        /// 绘制详图线
        /// </summary>
        /// <param name="cv"></param>
        /// <returns></returns>
        public DetailCurveArray DrawLineInfo(Hi_DrawCurve cv)
        {
            DetailCurveArray arrResult = new DetailCurveArray();
            // Works on a copy of cv.Cv, so later conversions do not act on the source curve
            // object.
            Mi_Curve tempcv = cv.Cv.Copy();      //需要返回的线
            // An arc whose two endpoints coincide within tolerance 1 is a full circle and is
            // rebuilt as two half circles through three points each.
            if (tempcv.IsArc && tempcv.EndPoint1.Equal2D(tempcv.EndPoint2, 1))
            {
                //以圆弧生成
                Mi_Arc arc = tempcv as Mi_Arc;
                // The radius is taken as the distance from the centre to the first endpoint.
                double dDis = arc.EndPointC.Distance3D(arc.EndPoint1);

                // The four points lie west, east, north and south of the centre; e.g. centre (0,0)
                // and radius 100 give (-100,0), (100,0), (0,100) and (0,-100).
                Mi_XYZ pntTar0 = arc.EndPointC + new Mi_XYZ(dDis * -1, 0, 0);
                Mi_XYZ pntTar1 = arc.EndPointC + new Mi_XYZ(dDis, 0, 0);
                Mi_XYZ pntTar2 = arc.EndPointC + new Mi_XYZ(0, dDis, 0);
                Mi_XYZ pntTar3 = arc.EndPointC + new Mi_XYZ(0, dDis * -1, 0);

                XYZ arcPt1 = Hi_TGeo.TransPt(pntTar0);
                XYZ arcPt2 = Hi_TGeo.TransPt(pntTar1);
                XYZ arcPt3 = Hi_TGeo.TransPt(pntTar2);
                XYZ arcPt4 = Hi_TGeo.TransPt(pntTar3);

                // Both halves run from the west point to the east point, the first through the
                // north point and the second through the south point, so together they close the
                // circle.
                Autodesk.Revit.DB.Arc arcNew1 = Autodesk.Revit.DB.Arc.Create(arcPt1, arcPt2, arcPt3);
                Autodesk.Revit.DB.Arc arcNew2 = Autodesk.Revit.DB.Arc.Create(arcPt1, arcPt2, arcPt4);

                DetailCurve cvResult = m_Doc.Create.NewDetailCurve(m_curViewPlan, arcNew1);
                DetailCurve cvResult1 = m_Doc.Create.NewDetailCurve(m_curViewPlan, arcNew2);

                arrResult.Append(cvResult);
                arrResult.Append(cvResult1);
            }
            else
            {
                // Curves shorter than 5 (in the curve's own units) produce null rather than an
                // empty array, so callers must test for null.
                if (tempcv.Length() < 5)
                {
                    return null;
                }
                DetailCurve cvResult = Hi_TDwBase.CreateLine(m_Doc, tempcv, m_curViewPlan);
                arrResult.Append(cvResult);
            }

            return arrResult;

        }
        /// <summary>
        /// 绘制详图线,带线形
        /// </summary>
        /// <param name="cv"></param>
        /// <returns></returns>
        public DetailCurveArray DrawPolyLineInfo(Hi_DrawPolyCurve polyCv)
        {
            Mi_PolyCurve pc = polyCv.Pc.Copy();      //需要返回的线

            // The polyline copy is passed whole to the helper, which returns the detail curves it
            // creates.
            return Hi_TDwBase.CreatePolyCurve(m_Doc, pc, m_curViewPlan);

        }
        /// <summary>
        /// 绘制填充区域
        /// </summary>
        /// <param name="cv"></param>
        /// <returns></returns>
        public FilledRegion DrawFilledRegionInfo(Hi_DrawHatch dh, Autodesk.Revit.DB.Color clr)
        {

            // A filled region type for the colour clr is obtained first and then used for the
            // hatch boundary built from the copied area.
            FilledRegionType ftResult = Hi_TDwBase.CreateFilledRegionType(m_Doc, clr, "NULL");

            Mi_Area area = dh.Area.Copy() as Mi_Area;      //需要返回的区

            FilledRegion frResult = Hi_TDwBase.CreateHatch(m_Doc, area, ftResult, m_curViewPlan);

            return frResult;
        }
        /// <summary>
        ///  绘制标注信息
        /// </summary>
        /// <param name="strDim"></param>
        /// <returns></returns>
        public Autodesk.Revit.DB.Dimension DrawDimensionInfo(Hi_DrawDim dim, Autodesk.Revit.DB.Color clr)
        {
            // The Revit colour is converted to System.Drawing and back, so the dimension type
            // receives the same RGB values as clr.
            System.Drawing.Color col1 = System.Drawing.Color.FromArgb(clr.Red, clr.Green, clr.Blue);
            Autodesk.Revit.DB.DimensionType dimType = Hi_TDwBase.CreateDimensionType(m_Doc, "衬图尺寸标注", new Autodesk.Revit.DB.Color(col1.R, col1.G, col1.B), "宋体", 2, 0.7);

            Mi_Line line = new Mi_Line(dim.pt1, dim.pt2);

            // The foot of the perpendicular from ptLn to line pt1-pt2 gives the shift that moves
            // the measured segment onto ptLn; e.g. pt1 (0,0), pt2 (100,0) and ptLn (50,20) give
            // foot (50,0), shift (0,20) and a dimension line from (0,20) to (100,20).
            Mi_XYZ footPt = line.GetFoot(dim.ptLn);

            Mi_XYZ footOri = dim.ptLn - footPt;
            Mi_Curve cvnew = line.TranslateBy(footOri).Copy();

            // The shown text is dim.strValue, passed as given, not a length measured from the
            // points.
            Autodesk.Revit.DB.Dimension resultDim = Hi_TDwBase.CreateDimension(m_Doc, cvnew.EndPoint1, cvnew.EndPoint2, dim.strValue, dimType);

            return resultDim;
        }
        /// <summary>
        /// Builds a family-based dimension through Hi_TDwDimension; the GetFoot overload used here
        /// also returns a signed offset, whose sign picks the side that receives the offset
        /// distance.
        /// </summary>
        public FamilyInstance DrawDimensionInfoNew(Hi_DrawDim dim)
        {
            Mi_Line line = new Mi_Line(dim.pt1, dim.pt2);

            double dOffset = 0;
            double dPara = 0;
            Mi_XYZ footPt = line.GetFoot(dim.ptLn, ref dOffset, ref dPara);

            Mi_XYZ footOri = dim.ptLn - footPt;
            Mi_Curve cvnew = line.TranslateBy(footOri).Copy();
            // Z is flattened to zero so the dimension line lies in the plane of the plan view.
            cvnew.ZtoZero();
            Mi_Line line1 = cvnew as Mi_Line;

            // The unsigned distance from the dimension line to the measured points, reduced by
            // dim.offset, becomes the witness-line length set below.
            double dAbsOffset = Math.Abs(dOffset) - dim.offset;

            Hi_TDwDimension hiDwDim = new Hi_TDwDimension(m_Doc, line1);
            hiDwDim.SetModule(dim.module);
            hiDwDim.SetLenText(dim.dDis);
            // A negative dOffset from GetFoot sets the top line length, any other value sets the
            // base line length.
            if (dOffset < 0)
            {
                hiDwDim.SetTopLine(dAbsOffset);
            }
            else
            {
                hiDwDim.SetBaseLine(dAbsOffset);
            }
            // The family instance is read only after CreateDimension has run.
            hiDwDim.CreateDimension();
            return hiDwDim.FamilyInstance();
        }
        #region 绘制文字
        /// <summary>
        /// 加载文字族
        /// </summary>
        private void LoadTextFamilySymbol(Hi_DrawText txt, EN_TEXTCOLOR txtcolor)
        {
            // The cache slot is chosen by colour and text kind; when both strValue and strMtValue
            // are set, strValue wins and single-line text is assumed.
            Family fm = null;
            string txtColorName = "";
            FamilySymbol[] fsTemp = null;


            if (txtcolor == EN_TEXTCOLOR.Black)
            {
                txtColorName = "黑色";
                if (txt.strValue != null)
                {
                    fm = blackTextFamily;
                    fsTemp = blackTextFs;
                }
                else if (txt.strMtValue != null)
                {
                    fm = blackMTextFamily;
                    fsTemp = blackMTextFs;
                }
            }
            else if (txtcolor == EN_TEXTCOLOR.Red)
            {
                txtColorName = "红色";
                if (txt.strValue != null)
                {
                    fm = redTextFamily;
                    fsTemp = redTextFs;
                }
                else if (txt.strMtValue != null)
                {
                    fm = redMTextFamily;
                    fsTemp = redMTextFs;
                }
            }
            else if (txtcolor == EN_TEXTCOLOR.Gray)
            {
                txtColorName = "灰色";
                if (txt.strValue != null)
                {
                    fm = grayTextFamily;
                    fsTemp = grayTextFs;
                }
                else if (txt.strMtValue != null)
                {
                    fm = grayMTextFamily;
                    fsTemp = grayMTextFs;
                }
            }


            // A cached family means its sizes were already scanned, so the method returns at once;
            // loading and scanning happen once per colour and text kind for each instance of this
            // class.
            if (fm == null)
            {
                string txtType = txt.strMtValue != null ? "多行文字" : "单行文字";
                // Builds e.g. "NORRATRO_多行文字_黑色.rfa" for black multi-line text, under the program
                // path's Family\文字族\ folder.
                string txtName = "NORRATRO_" + txtType + "_" + txtColorName;
                string path = Hi_TFilePath.ReturnProgramPath() + @"Family\文字族\" + txtName + ".rfa";
                m_Doc.LoadFamily(path, out fm);
                // When LoadFamily yields no family, a family of the same name already in the
                // document is looked up instead.
                if (fm == null)
                {
                    fm = Hi_TFamily.FindFamilyByName(m_Doc, txtName, "");
                }

                // Stores the family in the cache field matching the slot chosen above, so the next
                // call returns early.
                switch (txtcolor)
                {
                    case EN_TEXTCOLOR.Black:
                        {
                            if (txt.strValue != null)
                            {
                                blackTextFamily = fm;
                            }
                            else if (txt.strMtValue != null)
                            {
                                blackMTextFamily = fm;
                            }
                            break;
                        }
                    case EN_TEXTCOLOR.Red:
                        {
                            if (txt.strValue != null)
                            {
                                redTextFamily = fm;
                            }
                            else if (txt.strMtValue != null)
                            {
                                redMTextFamily = fm;
                            }
                            break;
                        }
                    case EN_TEXTCOLOR.Gray:
                        {
                            if (txt.strValue != null)
                            {
                                grayTextFamily = fm;
                            }
                            else if (txt.strMtValue != null)
                            {
                                grayMTextFamily = fm;
                            }
                            break;
                        }
                }

            }
            else
            {
                return;
            }

            // Type names are matched exactly; unmatched names are ignored, and sizes missing from
            // the family leave their slot null.
            foreach (ElementId id in fm.GetFamilySymbolIds())
            {
                FamilySymbol txtsym = m_Doc.GetElement(id) as FamilySymbol;
                switch (txtsym.Name)
                {
                    case "NORRATRO_文字0.8mm":
                        {
                            fsTemp[0] = txtsym;
                            break;
                        }
                    case "NORRATRO_文字1.4mm":
                        {
                            fsTemp[1] = txtsym;
                            break;
                        }
                    case "NORRATRO_文字2.1mm":
                        {
                            fsTemp[2] = txtsym;
                            break;
                        }
                    case "NORRATRO_文字2.8mm":
                        {
                            fsTemp[3] = txtsym;
                            break;
                        }
                    case "NORRATRO_文字4.2mm":
                        {
                            fsTemp[4] = txtsym;
                            break;
                        }
                    case "NORRATRO_文字8.4mm":
                        {
                            fsTemp[5] = txtsym;
                            break;
                        }
                }
            }

        }
        /// <summary>
        /// 绘制文字标注
        /// </summary>
        /// <param name="p"></param>
        /// <param name="strDim"></param>
        /// <returns></returns>
        public FamilyInstance DrawLineText(Hi_DrawText txt, EN_TEXTCOLOR txtcolor = EN_TEXTCOLOR.Black)
        {

            // Ensures the family for this colour and text kind is loaded and its size arrays are
            // filled before one is read.
            LoadTextFamilySymbol(txt, txtcolor);
            FamilySymbol fs = null;
            FamilySymbol[] arrayfs = null;
            if (txtcolor == EN_TEXTCOLOR.Black)
            {
                if (txt.strValue != null)
                {
                    arrayfs = blackTextFs;
                }
                else if (txt.strMtValue != null)
                {
                    arrayfs = blackMTextFs;
                }
            }
            else if (txtcolor == EN_TEXTCOLOR.Gray)
            {
                if (txt.strValue != null)
                {
                    arrayfs = grayTextFs;
                }
                else if (txt.strMtValue != null)
                {
                    arrayfs = grayMTextFs;
                }
            }
            else if (txtcolor == EN_TEXTCOLOR.Red)
            {
                if (txt.strValue != null)
                {
                    arrayfs = redTextFs;
                }
                else if (txt.strMtValue != null)
                {
                    arrayfs = redMTextFs;
                }
            }

            // Height ranges map to slots: up to 90 gives 0, up to 150 gives 1, up to 225 gives 2,
            // up to 300 gives 3, up to 480 gives 4, and anything above gives 5; e.g. dHeight 200
            // selects slot 2 (2.1mm). CalcAlignedPoint uses the same ranges, and the two must stay
            // in step.
            if (txt.dHeight <= 90)
            {
                fs = arrayfs[0];
            }
            else if (txt.dHeight > 90 && txt.dHeight <= 150)
            {
                fs = arrayfs[1];
            }
            else if (txt.dHeight > 150 && txt.dHeight <= 225)
            {
                fs = arrayfs[2];
            }
            else if (txt.dHeight > 225 && txt.dHeight <= 300)
            {
                fs = arrayfs[3];
            }
            else if (txt.dHeight > 300 && txt.dHeight <= 480)
            {
                fs = arrayfs[4];
            }
            else
            {
                fs = arrayfs[5];
            }
            // A missing size type in the family yields null and no instance is created.
            if (fs == null)
            {
                return null;
            }
            // Revit requires a family symbol to be active before an instance of it can be placed.
            if (!fs.IsActive)
            {
                fs.Activate();
            }
            // The insertion point is shifted for alignment first, then converted to a Revit XYZ.
            Mi_XYZ pt3 = CalcAlignedPoint(txt, txt.TextPt.Copy());
            XYZ ptt = Hi_TGeo.TransPt(pt3);
            FamilyInstance fsInstance = m_Doc.Create.NewFamilyInstance(ptt, fs, m_curViewPlan);
            if (txt.strMtValue == null)
            {
                // Plain spaces become full-width spaces before the text is written to the family's
                // "文字" parameter.
                string strValue = txt.strValue.Replace(" ", "　");
                Hi_TString.SwitchRebarGradeText(ref strValue);
                Hi_TPara.SetParaValue<string>(fsInstance, "文字", strValue);
            }
            else
            {
                // The family exposes ten line parameters, so lines past the tenth are dropped.
                List<string> strLine = new List<string>()
                 {
                    "第一行","第二行","第三行","第四行","第五行",
                    "第六行","第七行","第八行","第九行","第十行",
                 };
                for (int i = 0; i < txt.strMtValue.Count; i++)
                {
                    if (i <= 9)
                    {
                        string strmValue = txt.strMtValue[i].Replace(" ", "　");
                        Hi_TString.SwitchRebarGradeText(ref strmValue);
                        Hi_TPara.SetParaValue<string>(fsInstance, strLine[i], strmValue);
                    }
                }
            }
            // 夹角参数赋值
            if (Math.Abs(txt.dAng) > 1e-6)
            {
                Hi_TPara.SetParaValue<double>(fsInstance, "夹角", txt.dAng);
            }
            return fsInstance;
        }
        /// <summary>
        /// 文字按照对齐方式移动
        /// </summary>
        /// <param name="txt"></param>
        /// <param name="point"></param>
        /// <returns></returns>
        private Mi_XYZ CalcAlignedPoint(Hi_DrawText txt, Mi_XYZ point)
        {
            // The nominal text height is picked with the same ranges as DrawLineText, then scaled
            // by 100 over the view scale and truncated; e.g. dHeight 200 gives 210, which becomes
            // 420 at scale 50 and stays 210 at scale 100.
            EnumTextAlign WdAlign = (EnumTextAlign)txt.wdAlign;
            double textHeight = 280; //注：280mm是2.8mm文字高度
            if (txt.dHeight <= 90)
            {
                textHeight = 80;
            }
            else if (txt.dHeight > 90 && txt.dHeight <= 150)
            {
                textHeight = 140;
            }
            else if (txt.dHeight > 150 && txt.dHeight <= 225)
            {
                textHeight = 210;
            }
            else if (txt.dHeight > 225 && txt.dHeight <= 300)
            {
                textHeight = 280;
            }
            else if (txt.dHeight > 300 && txt.dHeight <= 480)
            {
                textHeight = 420;
            }
            else
            {
                textHeight = 840;
            }
            textHeight = (int)(textHeight * (100.0 / m_curViewPlan.Scale));
            // Num starts at 1 and grows by one for each non-blank line, so two non-blank lines
            // give 3 and single-line text keeps 1; MaxCount is the longest non-blank line, at
            // least 1.
            int MaxCount = 1;
            int Num = 1;
            if (txt.strMtValue != null)
            {
                for (int i = 0; i < txt.strMtValue.Count; i++)
                {
                    string str = txt.strMtValue[i];
                    if (!(str.Replace(" ", "") == ""))
                    {
                        if (str.Length > MaxCount)
                        {
                            MaxCount = str.Length;
                        }
                        Num += 1;
                    }
                }
            }
            else if (txt.strValue != null)
            {
                MaxCount = txt.strValue.Length;
            }

            // The vertical shift is 0.75 text heights per counted line and the horizontal shift is
            // 0.07 text heights per character; e.g. height 280 and a 10-character single line give
            // TranY 210 and TranX 196.
            double TranY = textHeight * 1.5 * 0.5 * Num;
            double TranX = textHeight * 0.7 * 0.1 * MaxCount;
            Mi_XYZ pt = point.Copy();
            // Ecc gets the x and y offsets together with txt.dAng. Left alignments use +TranX,
            // right ones -TranX, top ones +TranY and bottom ones -TranY. The middle, base, None,
            // Fit and Aligned cases leave the point unshifted, and any other value returns the
            // unshifted copy.
            switch (WdAlign)
            {
                case EnumTextAlign.LeftTop:
                    {
                        pt = point.Ecc(TranX, TranY, txt.dAng);
                        break;
                    }
                case EnumTextAlign.LeftBase:
                case EnumTextAlign.LeftMid:
                    {
                        pt = point.Ecc(TranX, 0, txt.dAng);
                        break;
                    }
                case EnumTextAlign.LeftBottom:
                    {
                        pt = point.Ecc(TranX, -TranY, txt.dAng);
                        break;
                    }
                case EnumTextAlign.MidTop:
                    {
                        pt = point.Ecc(0, TranY, txt.dAng);
                        break;
                    }
                case EnumTextAlign.MidBase:
                case EnumTextAlign.Aligned:
                case EnumTextAlign.Middle:
                case EnumTextAlign.Fit:
                case EnumTextAlign.MidMid:
                case EnumTextAlign.None:
                    {
                        pt = point;
                        break;
                    }
                case EnumTextAlign.MidBottom:
                    {
                        pt = point.Ecc(0, -TranY, txt.dAng);
                        break;
                    }
                case EnumTextAlign.RightTop:
                    {
                        pt = point.Ecc(-TranX, TranY, txt.dAng);
                        break;
                    }
                case EnumTextAlign.RightBase:
                case EnumTextAlign.RightMid:
                    {
                        pt = point.Ecc(-TranX, 0, txt.dAng);
                        break;
                    }
                case EnumTextAlign.RightBottom:
                    {
                        pt = point.Ecc(-TranX, -TranY, txt.dAng);
                        break;
                    }
            }
            return pt;
        }
        #endregion
    }
}
