/*
 * Draws a dimension as an instance of a line-based detail family rather than a native Revit
 * dimension. The caller builds it with a document and a dimension line, calls the Set methods,
 * then calls CreateDimension. CreateDimension finds or loads the family, activates the chosen
 * type, places the instance along the line in the active view and writes the stored values into
 * its parameters. FamilyInstance returns null until CreateDimension has run.
 */
using System;
using System.Globalization;

using Autodesk.Revit.DB;
using RevitGeo;

namespace RevitTool
{
    // 以尺寸标注族（基于线的详图构件）绘制的尺寸，放在活动视图中
    public class Hi_TDwDimension
    {
        // 尺寸族的类型：SIZE_1 对应 NORRATRO_尺寸1（1:100 视图）
        public enum ENUM_DIMENSIONSIZE
        {
            SIZE_1
        }

        const string FAMILY_NAME = "NORRATRO_尺寸标注";

        Document m_Doc;
        Mi_Line m_Line;                 // 尺寸线 mm
        int m_Module;                   // 模数
        double m_LenText;               // 显示的长度 mm
        double m_TopLine;               // 上引线长度 mm
        double m_BaseLine;              // 下引线长度 mm
        bool m_bTextFlip;               // 文字翻转
        ENUM_DIMENSIONSIZE m_Size = ENUM_DIMENSIONSIZE.SIZE_1;
        FamilyInstance m_Instance;

        public Hi_TDwDimension(Document doc, Mi_Line dimLine)
        {
            m_Doc = doc;
            // Copied so later changes to the caller's line do not move this dimension.
            m_Line = (Mi_Line)dimLine.Copy();
        }

        public void SetModule(int module)
        {
            m_Module = module;
        }

        public void SetLenText(double len)
        {
            m_LenText = len;
        }

        public void SetTopLine(double len)
        {
            m_TopLine = len;
        }

        public void SetBaseLine(double len)
        {
            m_BaseLine = len;
        }

        // 文字放到尺寸线另一侧
        public void SetTextFlip()
        {
            // One-way: nothing clears the flag once it is set.
            m_bTextFlip = true;
        }

        public void SetSize(ENUM_DIMENSIONSIZE size)
        {
            m_Size = size;
        }

        // 放置尺寸族实例并设参数
        public void CreateDimension()
        {
            FamilySymbol symbol = FindSymbol();
            // A type must be active before Revit can place an instance of it.
            if (!symbol.IsActive)
                symbol.Activate();
            Line line = (Line)Hi_TGeo.TransCv(m_Line);
            m_Instance = m_Doc.Create.NewFamilyInstance(line, symbol, m_Doc.ActiveView);

            // Rounded half away from zero and written as text: 1234.5 gives "1235", -2.5 gives
            // "-3".
            long len = (long)Math.Round(m_LenText, MidpointRounding.AwayFromZero);
            Hi_TPara.SetParaValue(m_Instance, "尺寸值", len.ToString(CultureInfo.InvariantCulture));
            Hi_TPara.SetParaValue(m_Instance, "模数", m_Module);
            // Lead lengths are kept in mm and passed through Hi_TGeo.British before being written.
            Hi_TPara.SetParaValue(m_Instance, "上引线长度", Hi_TGeo.British(m_TopLine));
            Hi_TPara.SetParaValue(m_Instance, "下引线长度", Hi_TGeo.British(m_BaseLine));
            // The flag is written as the integer 1 or 0.
            Hi_TPara.SetParaValue(m_Instance, "文字翻转", m_bTextFlip ? 1 : 0);
        }

        // 放置的实例
        public FamilyInstance FamilyInstance()
        {
            return m_Instance;
        }

        // 尺寸族的类型：族已载入则直接用，否则从插件目录载入
        FamilySymbol FindSymbol()
        {
            Family family = Hi_TFamily.FindFamilyByName(m_Doc, FAMILY_NAME, "");
            if (family == null)
            {
                string path = Hi_TFilePath.ReturnProgramPath() + @"Family\尺寸标注\" + FAMILY_NAME + ".rfa";
                // If LoadFamily leaves family null, the name search is repeated before giving up.
                m_Doc.LoadFamily(path, out family);
                if (family == null)
                    family = Hi_TFamily.FindFamilyByName(m_Doc, FAMILY_NAME, "");
            }
            if (family == null)
                throw new InvalidOperationException("无法载入族 " + FAMILY_NAME + "。");

            // The type name is the enum position plus one, so SIZE_1 (0) gives "NORRATRO_尺寸1".
            string typeName = "NORRATRO_尺寸" + ((int)m_Size + 1).ToString(CultureInfo.InvariantCulture);
            foreach (ElementId id in family.GetFamilySymbolIds())
            {
                FamilySymbol fs = m_Doc.GetElement(id) as FamilySymbol;
                if (fs != null && fs.Name == typeName)
                    return fs;
            }
            // A missing type is an error; no other type is used in its place.
            throw new InvalidOperationException("族 " + FAMILY_NAME + " 中没有类型 " + typeName + "。");
        }
    }
}
