/*
 * Parses a line-based drawing data file into in-memory lists of lines and arcs, polylines,
 * hatches, dimensions and texts, plus per-object layer and colour tables. OpenCstDwy reads every
 * line, and the private constructor hands each one to ReadRecord, which picks a reader by the text
 * before the first '|'. The readers share Split, Point, Num and Int, and report problems through
 * Error, which tags the message with the file and the current line. The parsed result sits in one
 * static slot that LoadCstDwyInfo and ReturnEntColorByID read until CloseCstDwy clears it or
 * another open replaces it. Any bad record aborts the whole parse with a FormatException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

using RevitGeo;

namespace RevitData
{
    // 读取 .dwy 图形数据：UTF-8 文本，一行一条记录，字段以 | 分隔，单位 mm
    // 格式见 README；打开 → 载入 → 绘制 → 关闭
    public class Hi_CstDwyInfo
    {
        /// <summary>
        /// Single shared slot: every caller of the static methods sees the same parsed file, and
        /// opening another file replaces it for all of them.
        /// </summary>
        static Hi_CstDwyInfo m_Open = null;     // 已打开文件的数据

        string m_Path;                          // 解析中的文件，用于报错
        /// <summary>
        /// Set before each record is read, so Error reports a 1-based line number; blank and '#'
        /// lines still count.
        /// </summary>
        int m_LineNo;                           // 解析中的行号，用于报错

        /// <summary>
        /// The layer and colour tables are keyed by object id and filled together by ReadObj, so
        /// they hold the same ids. Drawing records refer to these ids but are not checked against
        /// them.
        /// </summary>
        Dictionary<int, string> m_Layers = new Dictionary<int, string>();
        Dictionary<int, Color> m_Colors = new Dictionary<int, Color>();
        /// <summary>
        /// LINE and ARC records both land here, in file order.
        /// </summary>
        List<Hi_DrawCurve> m_Curves = new List<Hi_DrawCurve>();
        List<Hi_DrawPolyCurve> m_Polys = new List<Hi_DrawPolyCurve>();
        List<Hi_DrawHatch> m_Hatches = new List<Hi_DrawHatch>();
        List<Hi_DrawDim> m_Dims = new List<Hi_DrawDim>();
        /// <summary>
        /// TEXT and MTEXT use the same record layout but are kept in separate lists.
        /// </summary>
        List<Hi_DrawText> m_Texts = new List<Hi_DrawText>();
        List<Hi_DrawText> m_MTexts = new List<Hi_DrawText>();

        /// <summary>
        /// Parses all lines in order; the first failing record throws out of the constructor, so a
        /// partially filled object is never returned.
        /// </summary>
        Hi_CstDwyInfo(string path, string[] lines)
        {
            m_Path = path;
            for (int i = 0; i < lines.Length; i++)
            {
                m_LineNo = i + 1;
                ReadRecord(lines[i]);
            }
        }

        #region 静态接口

        /// <summary>
        /// 打开数据文件 basePath + ".dwy"
        /// </summary>
        public static void OpenCstDwy(string basePath)
        {
            // The extension is appended to whatever is given, e.g. base path "plan" opens
            // "plan.dwy".
            string path = basePath + ".dwy";
            // Checked up front so a missing file gives FileNotFoundException with the full path,
            // distinct from the FormatException raised for bad content.
            if (!File.Exists(path))
                throw new FileNotFoundException("Drawing data file not found: " + path, path);

            // 解析成功后才替换当前数据
            m_Open = new Hi_CstDwyInfo(path, File.ReadAllLines(path, Encoding.UTF8));
        }

        /// <summary>
        /// 已打开文件的数据
        /// </summary>
        public static Hi_CstDwyInfo LoadCstDwyInfo()
        {
            // Callers must open a file first; after CloseCstDwy this throws again.
            if (m_Open == null)
                throw new InvalidOperationException("No drawing data file is open; call OpenCstDwy first.");
            // Returns the shared instance itself, so its lists are the live parsed data.
            return m_Open;
        }

        /// <summary>
        /// 关闭数据文件
        /// </summary>
        public static void CloseCstDwy()
        {
            // Only drops the reference; an instance obtained earlier through LoadCstDwyInfo stays
            // usable by whoever holds it.
            m_Open = null;
        }

        /// <summary>
        /// 对象颜色；未知对象或未打开时为黑色
        /// </summary>
        public static Color ReturnEntColorByID(int nObjID)
        {
            Color color;
            if (m_Open != null && m_Open.m_Colors.TryGetValue(nObjID, out color))
                return color;
            return Color.Black;
        }

        #endregion

        #region 数据

        /// <summary>
        /// These accessors return the internal lists directly, so anything a caller adds or removes
        /// changes what later callers see.
        /// </summary>
        public List<Hi_DrawCurve> ReturnLine()
        {
            return m_Curves;
        }

        public List<Hi_DrawPolyCurve> ReturnPoly()
        {
            return m_Polys;
        }

        public List<Hi_DrawHatch> ReturnHatch()
        {
            return m_Hatches;
        }

        public List<Hi_DrawDim> ReturnDim()
        {
            return m_Dims;
        }

        /// <summary>
        /// 单行文字（strValue 有值，strMtValue 为 null）
        /// </summary>
        public List<Hi_DrawText> ReturnText()
        {
            return m_Texts;
        }

        /// <summary>
        /// 多行文字（strMtValue 有值，strValue 为 null）
        /// </summary>
        public List<Hi_DrawText> ReturnMText()
        {
            return m_MTexts;
        }

        /// <summary>
        /// 对象图层；未知对象为 "0"
        /// </summary>
        public string ReturnLayNameById(int nObjID)
        {
            string name;
            // This is an instance method, so it reads the object it is called on rather than the
            // static slot used by ReturnEntColorByID.
            if (m_Layers.TryGetValue(nObjID, out name))
                return name;
            return "0";
        }

        #endregion

        #region 解析

        void ReadRecord(string line)
        {
            // Leading whitespace is dropped so indented records and comments are accepted. A line
            // that is empty, only whitespace, or whose first visible character is '#' is skipped.
            string body = line.TrimStart();
            if (body.Trim().Length == 0 || body[0] == '#')
                return;

            // The key is the text before the first '|', trimmed. A line with no '|' is all key, so
            // an unknown word fails in the default case, and a bare known word such as LINE fails
            // in Split with "LINE needs 4 fields, found 0".
            int bar = body.IndexOf('|');
            string key = (bar < 0 ? body : body.Substring(0, bar)).Trim();
            switch (key)
            {
                case "OBJ":
                    ReadObj(Split(body, 4, true));
                    break;
                case "LINE":
                    ReadLine(Split(body, 5, false));
                    break;
                case "ARC":
                    ReadArc(Split(body, 6, false));
                    break;
                case "PLINE":
                    ReadPoly(Split(body, 0, false));
                    break;
                case "HATCH":
                    ReadHatch(Split(body, 0, false));
                    break;
                case "DIM":
                    ReadDim(Split(body, 9, true));
                    break;
                case "TEXT":
                    ReadText(Split(body, 7, true), false);
                    break;
                case "MTEXT":
                    ReadText(Split(body, 7, true), true);
                    break;
                default:
                    // Keys match case-sensitively, so "line" is rejected here.
                    throw Error("unknown record '" + key + "'");
            }
        }

        // OBJ|id|r g b|layer
        void ReadObj(string[] f)
        {
            // Only OBJ ids are checked for duplicates; several drawing records may share one id
            // and then share its layer and colour.
            int id = Int(f[1], "id");
            if (m_Layers.ContainsKey(id))
                throw Error("object " + id + " is defined twice");

            // A null separator with RemoveEmptyEntries splits on any run of whitespace, so "255  0
            // 0" and " 255 0 0 " both give three parts.
            string[] rgb = f[2].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (rgb.Length != 3)
                throw Error("colour needs 3 numbers 'r g b'");
            int[] c = new int[3];
            // Components must be whole numbers from 0 to 255; "255 128.5 0" fails in Int before
            // the range check.
            for (int i = 0; i < 3; i++)
            {
                c[i] = Int(rgb[i], "colour");
                if (c[i] < 0 || c[i] > 255)
                    throw Error("colour component out of 0-255: " + rgb[i]);
            }

            // The layer name is trimmed but otherwise kept as written, including any '|' it
            // contains.
            string layer = f[3].Trim();
            if (layer.Length == 0)
                throw Error("empty layer name");

            m_Layers[id] = layer;
            // FromArgb with three arguments gives a fully opaque colour.
            m_Colors[id] = Color.FromArgb(c[0], c[1], c[2]);
        }

        // LINE|id|width|p1|p2
        void ReadLine(string[] f)
        {
            Hi_DrawCurve dc = new Hi_DrawCurve();
            dc.nObjID = Int(f[1], "id");
            // Width rejects negative and fractional values, so only whole numbers of 0 or more
            // pass.
            dc.nWidth = Width(f[2]);
            // Point always returns three coordinates, so a 2D vertex gets Z = 0 before conversion.
            dc.Cv = new Mi_Line(ToXYZ(Point(f[3])), ToXYZ(Point(f[4])));
            m_Curves.Add(dc);
        }

        // ARC|id|width|start|end|centre，逆时针；起终点重合为整圆
        void ReadArc(string[] f)
        {
            Hi_DrawCurve dc = new Hi_DrawCurve();
            dc.nObjID = Int(f[1], "id");
            dc.nWidth = Width(f[2]);
            double[] ps = Point(f[3]);
            double[] pe = Point(f[4]);
            double[] pc = Point(f[5]);

            // Both radii are measured to the centre in 3D. For example, start (100 0), end (0
            // 100.5) and centre (0 0) give 100 and 100.5, within the 1.0 mm tolerance, while a
            // start equal to the centre gives radius 0 and is rejected.
            double r1 = Distance(ps, pc);
            double r2 = Distance(pe, pc);
            if (r1 <= 0)
                throw Error("arc radius is zero");
            if (Math.Abs(r1 - r2) > 1.0)
                throw Error("arc start and end are not equally far from the centre");

            // The points go to Mi_Arc exactly as read; the small radius mismatch allowed above is
            // not evened out.
            dc.Cv = new Mi_Arc(ToXYZ(ps), ToXYZ(pe), ToXYZ(pc));
            m_Curves.Add(dc);
        }

        // PLINE|id|w1 w2 ...|closed 0/1|p1|p2|...
        void ReadPoly(string[] f)
        {
            // Field 0 is the key, 1 the id, 2 the widths, 3 the closed flag and 4 onward the
            // vertices, so six fields means two vertices.
            if (f.Length < 6)
                throw Error("PLINE needs id, widths, closed flag and at least 2 vertices");

            Hi_DrawPolyCurve dp = new Hi_DrawPolyCurve();
            dp.nObjID = Int(f[1], "id");

            dp.dWidthS = new List<double>();
            // Widths are whitespace-separated non-negative numbers; their count is not tied to the
            // number of segments.
            foreach (string s in f[2].Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
            {
                double w = Num(s, "width");
                if (w < 0)
                    throw Error("negative width: " + s);
                dp.dWidthS.Add(w);
            }
            if (dp.dWidthS.Count == 0)
                throw Error("PLINE needs at least one width");

            // Must be exactly "0" or "1" after trimming, so "true" or "01" is rejected.
            string closed = f[3].Trim();
            if (closed != "0" && closed != "1")
                throw Error("closed flag must be 0 or 1");

            // Example: a closed PLINE with vertices (0 0), (100 0), (100 0) gives candidate
            // segments 0-100, 100-100 and back to 0. The zero-length middle one is dropped,
            // leaving two.
            List<Mi_Curve> cvs = Segments(f, 4, closed == "1");
            if (cvs.Count == 0)
                throw Error("PLINE has no segment of non-zero length");
            dp.Pc = new Mi_PolyCurve(cvs);
            m_Polys.Add(dp);
        }

        // HATCH|id|p1|p2|p3|...，自动闭合
        void ReadHatch(string[] f)
        {
            // Five fields are the key, the id and three vertices.
            if (f.Length < 5)
                throw Error("HATCH needs id and at least 3 vertices");

            Hi_DrawHatch dh = new Hi_DrawHatch();
            dh.nObjID = Int(f[1], "id");
            // The boundary is always closed back to the first vertex. Repeating the first vertex
            // at the end only adds a zero-length segment that Segments drops, so the triangle a b
            // c a still gives three sides.
            List<Mi_Curve> cvs = Segments(f, 2, true);
            // Counting surviving segments rather than raw vertices rejects collapsed boundaries:
            // vertices a a b give only a-b and b-a and fail.
            if (cvs.Count < 3)
                throw Error("HATCH boundary needs at least 3 distinct vertices");
            dh.Area = new Mi_Area(cvs);
            m_Hatches.Add(dh);
        }

        // DIM|id|pt1|pt2|ptLn|offset|module|dDis|text
        void ReadDim(string[] f)
        {
            Hi_DrawDim dd = new Hi_DrawDim();
            dd.nObjID = Int(f[1], "id");
            dd.pt1 = ToXYZ(Point(f[2]));
            dd.pt2 = ToXYZ(Point(f[3]));
            dd.ptLn = ToXYZ(Point(f[4]));
            // Offset and length accept any finite number, including negatives; module must be a
            // whole number.
            dd.offset = Num(f[5], "offset");
            dd.module = Int(f[6], "module");
            dd.dDis = Num(f[7], "length");
            // The text is kept raw, untrimmed, and may be empty or contain '|'.
            dd.strValue = f[8];
            m_Dims.Add(dd);
        }

        // TEXT|id|point|height|angle|align|text，MTEXT 各行以 \P 分隔
        void ReadText(string[] f, bool bMulti)
        {
            Hi_DrawText dt = new Hi_DrawText();
            dt.nObjID = Int(f[1], "id");
            dt.TextPt = ToXYZ(Point(f[2]));
            // Height must be above zero; the angle only has to be finite.
            dt.dHeight = Num(f[3], "height");
            if (dt.dHeight <= 0)
                throw Error("text height must be positive");
            dt.dAng = Num(f[4], "angle");
            dt.wdAlign = Int(f[5], "align");
            // The align code must equal a declared member of EnumTextAlign.
            if (!Enum.IsDefined(typeof(EnumTextAlign), dt.wdAlign))
                throw Error("unknown align code " + dt.wdAlign);

            if (bMulti)
            {
                // Lines are split on the two characters backslash and P, and empty parts are kept,
                // so "A\PB\P" gives "A", "B" and "".
                dt.strMtValue = new List<string>(f[6].Split(new string[] { "\\P" }, StringSplitOptions.None));
                m_MTexts.Add(dt);
            }
            else
            {
                // Exactly one of strValue and strMtValue is set, which is what tells ReturnText
                // items from ReturnMText items.
                dt.strValue = f[6];
                m_Texts.Add(dt);
            }
        }

        #endregion

        #region 工具

        // 按 | 分字段；n 为 0 时不限个数；textLast 时末字段取到行尾（可含 |）
        string[] Split(string line, int n, bool textLast)
        {
            // With textLast, Split(chars, n) stops after n parts, so the last part keeps the rest
            // of the line. Without it every '|' splits, so n > 0 demands an exact count and an
            // extra '|' is an error. Example: "TEXT|1|0 0|2.5|0|0|a|b" with n = 7 gives the text
            // "a|b".
            string[] f = textLast ? line.Split(new char[] { '|' }, n) : line.Split('|');
            if (n > 0 && f.Length != n)
                throw Error(f[0].Trim() + " needs " + (n - 1) + " fields, found " + (f.Length - 1));
            return f;
        }

        // 顶点序列 f[first..] 连成直线段，跳过零长段
        List<Mi_Curve> Segments(string[] f, int first, bool bClosed)
        {
            // Both callers check the field count first, so there are at least two vertices and
            // pts[0] exists when closing.
            List<double[]> pts = new List<double[]>();
            for (int i = first; i < f.Length; i++)
                pts.Add(Point(f[i]));
            if (bClosed)
                pts.Add(pts[0]);

            List<Mi_Curve> cvs = new List<Mi_Curve>();
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                // This is an exact zero test with no tolerance, so points 0.0001 mm apart still
                // make a segment.
                if (Distance(pts[i], pts[i + 1]) > 0)
                    cvs.Add(new Mi_Line(ToXYZ(pts[i]), ToXYZ(pts[i + 1])));
            }
            return cvs;
        }

        // "x y" 或 "x y z"
        double[] Point(string s)
        {
            // Z is optional; a missing Z stays 0 from the array default, so "10 20" gives {10, 20,
            // 0}.
            string[] xyz = s.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (xyz.Length != 2 && xyz.Length != 3)
                throw Error("point needs 'x y' or 'x y z': '" + s.Trim() + "'");
            double[] p = new double[3];
            for (int i = 0; i < xyz.Length; i++)
                p[i] = Num(xyz[i], "coordinate");
            return p;
        }

        static Mi_XYZ ToXYZ(double[] p)
        {
            return new Mi_XYZ(p[0], p[1], p[2]);
        }

        static double Distance(double[] a, double[] b)
        {
            double dx = a[0] - b[0], dy = a[1] - b[1], dz = a[2] - b[2];
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }

        int Width(string s)
        {
            int w = Int(s, "width");
            if (w < 0)
                throw Error("negative width: " + s.Trim());
            return w;
        }

        double Num(string s, string what)
        {
            double d;
            // Invariant culture makes '.' the decimal point, and NumberStyles.Float allows no
            // thousands separator, so "1,5" is rejected. Strings such as "NaN" or "Infinity" can
            // parse, hence the extra check.
            if (!double.TryParse(s.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out d)
                || double.IsNaN(d) || double.IsInfinity(d))
                throw Error("bad " + what + " '" + s.Trim() + "'");
            return d;
        }

        int Int(string s, string what)
        {
            int n;
            // Only an optional sign is allowed: "+7" and "-7" parse, "7.0" and "1e3" do not.
            if (!int.TryParse(s.Trim(), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n))
                throw Error("bad " + what + " '" + s.Trim() + "'");
            return n;
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so each call site writes the throw itself
        /// and the control flow stays visible there.
        /// </summary>
        FormatException Error(string msg)
        {
            return new FormatException(m_Path + " line " + m_LineNo + ": " + msg);
        }

        #endregion
    }
}
