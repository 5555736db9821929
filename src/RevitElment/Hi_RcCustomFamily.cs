/*
 * Builds a Revit family from a set of closed outlines and loads it into the active project
 * document. SetOutLine converts each Mi_Area into a CurveArray and collects it in m_OutLine.
 * CreateStructureColumn then extrudes those loops, or CreateStructureFraming sweeps them as a
 * profile, inside a new family document opened from a template under the program path. Either
 * create method adds a material type parameter bound to the solid, commits, loads the family into
 * the project and keeps it in m_Family, and closes the family document without saving whether or
 * not it succeeded. SetOutLine therefore has to run before a create method, and m_Family stays
 * null until a create method succeeds.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitTool;
using RevitGeo;

namespace RevitElment
{
    /* 
    Hi_RcCustomFamily;
    用以生成自定义族类，其中结构柱族类与结构框架族类
    */
    public class Hi_RcCustomFamily: Hi_RcCommandData
    {
        /// <summary>
        /// Family loaded into the project by the most recent successful create call; ReturnFamily
        /// and ReturnRcFamily hand out this value, null before any create call succeeds.
        /// </summary>
        Family m_Family;
        /// <summary>
        /// Holds one CurveArray per outline; it is appended to on every SetOutLine call and never
        /// cleared, so a second call adds its loops to the first set.
        /// </summary>
        CurveArrArray m_OutLine = new CurveArrArray();
        /* 
        Hi_RcCustomFamily;构造函数
        param: 
        cmdData: 命令数据;
        */
        public Hi_RcCustomFamily(ExternalCommandData cmdData)
            : base(cmdData)
        {
        }
        /*
        SetOutLine;设置算法自定义构件族轮廓值
        param:
        outline:轮廓值
        */
        public void SetOutLine(List<Mi_Area> outline)
        {
            for (int i = 0; i < outline.Count; i++)
            {
                // 获得轮廓转换数据
                CurveArray arr = new CurveArray();
                Mi_Area area = outline[i];
                area.Purge();
                int num = area.SegNum;
                for (int j = 0; j < num; j++)
                {
                    // 获得每段数据转换
                    Mi_Curve cur = area.GetSegCurve(j);
                    // Each segment is copied before conversion and appended in segment order, so
                    // the area's segments must already run end to end for Revit to accept the loop
                    // as a closed profile.
                    Curve c = Hi_TGeo.TransCv(cur.Copy());
                    arr.Append(c);
                }
                // 最终形成 轮廓数据
                m_OutLine.Append(arr);
            }
        }
        /*
        CreateStructureColumn;创建自定义结构立柱
        */
        public void CreateStructureColumn()
        {
            // 获得公制结构柱族样板文件
            string fmy_path = Hi_TFilePath.ReturnProgramPath() +
                @"Family\结构柱\族样板\公制结构柱.rft";
            // 创建族文档
            UIApplication uiapp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document pro_doc = uidoc.Document;
            // If the template path does not exist, this throws before any transaction is started,
            // so there is nothing to roll back or close.
            Document fmy_doc = app.NewFamilyDocument(fmy_path);

            // 创建自定义立柱
            Transaction transaction = Hi_TSystem.TransStart(fmy_doc, "NORRATROTrans");
            try
            {
                FamilyManager fmyMgr = fmy_doc.FamilyManager;
                // The last argument false makes this a type parameter, so all instances of one
                // family type share a single material value.
                FamilyParameter pMaterial = fmyMgr.AddParameter("材质", BuiltInParameterGroup.PG_GEOMETRY, ParameterType.Material, false);
                // 获得标高1
                SketchPlane skPlane = GetSketchPlane(fmy_doc);
                // The first argument true makes a solid. The end offset is in Revit's internal
                // unit of feet: 13.1233... ft × 304.8 = 4000 mm, the sketch height the comment
                // below mentions, measured up from the plane GetSketchPlane finds.
                Extrusion extrusion = fmy_doc.FamilyCreate.NewExtrusion(true, m_OutLine, skPlane, 13.123359580052494);
                fmy_doc.Regenerate();
                // 草图高为4000mm处一面作为标注处理
                Reference refer = null;
                Options opt = new Options();
                // Without ComputeReferences the faces carry no Reference, and the alignment below
                // would get a null top-face reference.
                opt.ComputeReferences = true;
                opt.DetailLevel = ViewDetailLevel.Fine;
                GeometryElement geomEle = extrusion.get_Geometry(opt);
                foreach (GeometryObject geomObj in geomEle)
                {
                    if (geomObj is Solid)
                    {
                        Solid solid = geomObj as Solid;
                        foreach (Face f in solid.Faces)
                        {
                            // 获得顶面
                            if (f.ComputeNormal(new UV()).IsAlmostEqualTo(XYZ.BasisZ))
                            {
                                // If several faces have a normal of +Z, the last one wins. If none
                                // does, refer stays null, NewAlignment throws, and the finally
                                // block rolls the transaction back.
                                refer = f.Reference;
                            }
                        }
                    }
                }
                // 获得参照平面视图;前
                View activeView = GetView(fmy_doc);
                // 创建标注
                // 得到标高2
                Reference reference = GetTopLevel(fmy_doc);
                Dimension dimen = fmy_doc.FamilyCreate.NewAlignment(activeView, reference, refer);
                // Locking the alignment ties the extrusion's top face to the upper level, so
                // moving that level in the family changes the column height.
                dimen.IsLocked = true;
                fmy_doc.Regenerate();
                //获得已创建好的族的参数
                Parameter param = extrusion.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                // 关联挤出参数
                fmyMgr.AssociateElementParameterToFamilyParameter(param, pMaterial);
                // 提交事务
                transaction.Commit();
                // 载入族
                m_Family = fmy_doc.LoadFamily(pro_doc);
            }
            finally
            {
                // 出错时未提交的事务随 Dispose 回滚，族文档总要关闭
                transaction.Dispose();
                // The family document is closed without saving. On success, this happens after
                // LoadFamily, so the project keeps its own loaded copy of the family.
                fmy_doc.Close(false);
            }
        }
        /*
        CreateStructureFraming;创建自定义结构框架
        */
        public void CreateStructureFraming()
        {
            // 获得公制结构框架族样板文件
            string fmy_path = Hi_TFilePath.ReturnProgramPath() +
                @"Family\结构框架\族样板\公制结构框架.rft";
            // 创建族文档
            UIApplication uiapp = commandData.Application;
            Autodesk.Revit.ApplicationServices.Application app = uiapp.Application;
            UIDocument uidoc = commandData.Application.ActiveUIDocument;
            Document pro_doc = uidoc.Document;
            Document fmy_doc = app.NewFamilyDocument(fmy_path);

            // 创建自定义结构框架
            Transaction transaction = Hi_TSystem.TransStart(fmy_doc, "NORRATROTrans");
            try
            {
                // 删除样板中Id为999的图元
                fmy_doc.Delete(new ElementId(999));
                // Deleting the fixed element id throws if the template has no element with that
                // id. The finally block then rolls back and closes the document, and the exception
                // reaches the caller.
                FamilyManager fmyMgr = fmy_doc.FamilyManager;
                FamilyParameter pMaterial = fmyMgr.AddParameter("材质", BuiltInParameterGroup.PG_GEOMETRY, ParameterType.Material, false);

                // 放样剖面创建
                // 获得草图平面
                SketchPlane skPlane = CreateSketchPlane(fmy_doc, XYZ.BasisZ, XYZ.Zero);
                // Every loop in m_OutLine becomes part of one sweep profile, so several outlines
                // produce a profile with several loops.
                SweepProfile sweepProfile = app.Create.NewCurveLoopsProfile(m_OutLine);
                // 轨迹曲线创建
                XYZ px = new XYZ(4.101049868766375, 0, 0);
                XYZ qx = new XYZ(-4.101049868766375, 0, 0);
                // The path runs along X from +4.101 ft to −4.101 ft. It is centred on the origin
                // and 8.202 ft long, and it lies in the Z-normal plane created above.
                Curve c = Line.CreateBound(px, qx);
                CurveArray arr = new CurveArray();
                arr.Append(c);
                // The sweep is solid, takes its profile from path segment 0, and places the
                // profile at the segment's middle, that is, at the origin.
                Sweep sweep = fmy_doc.FamilyCreate.NewSweep(true, arr, skPlane, sweepProfile, 0, ProfilePlaneLocation.Middle);
                fmy_doc.Regenerate();
                //获得已创建好放样的参数
                Parameter param = sweep.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                // 关联放样参数
                fmyMgr.AssociateElementParameterToFamilyParameter(param, pMaterial);
                // 提交事务
                transaction.Commit();
                // 载入族
                m_Family = fmy_doc.LoadFamily(pro_doc);
            }
            finally
            {
                // 出错时未提交的事务随 Dispose 回滚，族文档总要关闭
                transaction.Dispose();
                fmy_doc.Close(false);
            }
        }
        /*
        ReturnRcFamily;返回Hi_RcFamily类，以便可进行类型转换
        */
        public Hi_RcFamily ReturnRcFamily()
        {
            // Wraps whatever m_Family currently holds, including null if neither create method has
            // succeeded yet.
            return new Hi_RcFamily(commandData, m_Family);
        }
        /* 
        ReturnFamily;返回所创建Family对象
        */
        public Family ReturnFamily()
        {
            return m_Family;
        }
        /* 
        GetTopLevel;获得族文档中顶面参照标高
        param:族文档对象
        */
        private Reference GetTopLevel(Document doc)
        {
            FilteredElementCollector familyCollector = new FilteredElementCollector(doc);
            familyCollector.OfClass(typeof(Level));
            // First throws InvalidOperationException when no level has this exact name, so the
            // lookup only works with templates that use these localized names.
            Level level = familyCollector.First(m => m.Name == "高于参照标高") as Level;
            // 获得level标高
            return new Reference(level);
        }
        /* 
        GetView;获得族文档中前视图
        param:族文档对象
        */
        private View GetView(Document doc)
        {
            FilteredElementCollector familyCollector = new FilteredElementCollector(doc);
            familyCollector.OfClass(typeof(View));
            // As with GetTopLevel, this fails with an exception if the template has no view named
            // exactly "前".
            View view = familyCollector.First(m => m.Name == "前") as View;
            // 获得视图
            return view;
        }
        /*
        GetSketchPlane;获得族文档中对应的第一标高
        param:族文档对象
        */
        private SketchPlane GetSketchPlane(Document doc)
        {
            FilteredElementCollector familyCollector = new FilteredElementCollector(doc);
            familyCollector.OfClass(typeof(SketchPlane));
            // Returns the first sketch plane with this name. The extrusion base in
            // CreateStructureColumn depends on this plane existing in the template.
            return familyCollector.First(m => m.Name == "低于参照标高") as SketchPlane;
        }
        /*
        CreateSketchPlane;创建工作平面
        param:族文档对象
        */
        private SketchPlane CreateSketchPlane(Document fmyDoc,
         XYZ normal, XYZ origin)
        {
            Plane geomPlane =
              Plane.CreateByNormalAndOrigin(normal, origin);
            if (null == geomPlane)
            {
                return null;
            }
            // The new sketch plane is created in the family document, so the caller must already
            // have a transaction open on it, as CreateStructureFraming does.
            SketchPlane skPlane = SketchPlane.Create(fmyDoc, geomPlane);
            if (null == skPlane)
            {
                return null;
            }
            return skPlane;
        }
    }
}
