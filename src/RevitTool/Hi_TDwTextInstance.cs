/*
 * Places text notes in the active view from millimetre positions, choosing a text type by preset
 * height and mapping the nine-way alignment enum onto Revit's horizontal and vertical alignment.
 * Create builds the options from the style, joins the lines and returns a wrapper around the new
 * TextNote, which TextInstance hands back. The constructor is private, so Create is the only way
 * to get an instance.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Autodesk.Revit.DB;
using RevitGeo;

namespace RevitTool
{
    // 活动视图中的文字注释
    public class Hi_TDwTextInstance
    {
        /// <summary>
        /// Indexed by the numeric value of EN_TEXTSIZE, so only values 0 to 5 map to a height; a
        /// larger value fails with an index error.
        /// </summary>
        static readonly double[] SIZE_MM = { 2, 2.5, 4, 5, 7, 10 };     // 按 EN_TEXTSIZE 顺序

        TextNote m_TextNote;

        Hi_TDwTextInstance(TextNote note)
        {
            m_TextNote = note;
        }

        // 在 pt (mm) 处放置多行文字；lines 中的 null 略去，各行以 "\r" 连接
        public static Hi_TDwTextInstance Create(Document doc, List<string> lines, Mi_XYZ pt, Hi_TDwTextStyle style)
        {
            TextNoteOptions options = new TextNoteOptions(FindTextType(doc, style.Size).Id);
            options.HorizontalAlignment = Horizontal(style.Align);
            options.VerticalAlignment = Vertical(style.Align);
            options.Rotation = style.Rotate.Value;
            // Example: the lines "A", null, "B" become "A", a carriage return and "B"; an all-null
            // list gives an empty string.
            string text = string.Join("\r", lines.Where(s => s != null));
            TextNote note = TextNote.Create(doc, doc.ActiveView.Id, Hi_TGeo.TransPt(pt), text, options);
            return new Hi_TDwTextInstance(note);
        }

        // 放置的文字注释
        public Element TextInstance()
        {
            return m_TextNote;
        }

        // 按字高命名的文字类型（如 NORRATRO_2.5mm）：已有则复用，否则复制已有类型并设字高
        static TextNoteType FindTextType(Document doc, EN_TEXTSIZE size)
        {
            double mm = SIZE_MM[(int)size];
            // Invariant formatting keeps '.' as the decimal point: 2.5 gives "NORRATRO_2.5mm" and
            // 2 gives "NORRATRO_2mm".
            string name = "NORRATRO_" + mm.ToString(CultureInfo.InvariantCulture) + "mm";
            bool created;
            TextNoteType type = Hi_TDwBase.FindOrDuplicateType<TextNoteType>(doc, name, out created);
            // The height is set only on a newly duplicated type; an existing type with that name
            // is used as is.
            if (created)
                Hi_TPara.SetParaValue(type, BuiltInParameter.TEXT_SIZE, Hi_TGeo.British(mm));
            return type;
        }

        static HorizontalTextAlignment Horizontal(EN_TEXTALIGN align)
        {
            // The second letter of the enum name chooses the horizontal side: M centres, R aligns
            // right, and L or any unlisted value aligns left.
            switch (align)
            {
                case EN_TEXTALIGN.EN_ALIGN_TM:
                case EN_TEXTALIGN.EN_ALIGN_MM:
                case EN_TEXTALIGN.EN_ALIGN_BM:
                    return HorizontalTextAlignment.Center;
                case EN_TEXTALIGN.EN_ALIGN_TR:
                case EN_TEXTALIGN.EN_ALIGN_MR:
                case EN_TEXTALIGN.EN_ALIGN_BR:
                    return HorizontalTextAlignment.Right;
                default:
                    return HorizontalTextAlignment.Left;
            }
        }

        static VerticalTextAlignment Vertical(EN_TEXTALIGN align)
        {
            // The first letter chooses the vertical side: T is top, M is middle, and B or any
            // unlisted value is bottom.
            switch (align)
            {
                case EN_TEXTALIGN.EN_ALIGN_TL:
                case EN_TEXTALIGN.EN_ALIGN_TM:
                case EN_TEXTALIGN.EN_ALIGN_TR:
                    return VerticalTextAlignment.Top;
                case EN_TEXTALIGN.EN_ALIGN_ML:
                case EN_TEXTALIGN.EN_ALIGN_MM:
                case EN_TEXTALIGN.EN_ALIGN_MR:
                    return VerticalTextAlignment.Middle;
                default:
                    return VerticalTextAlignment.Bottom;
            }
        }
    }
}
