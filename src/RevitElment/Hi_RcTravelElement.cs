/*
 * Reads the active Revit document and wraps what it finds in the project's Hi_Rc wrapper classes.
 * Each method builds its own FilteredElementCollector on Doc and passes commandData from the
 * Hi_RcCommandData base into every wrapper, so results reflect the document at call time. Most
 * building-element groups come in sets: placed instances, every loaded type or symbol, and "Exist"
 * variants. The "Exist" variants start from the placed instances and keep each type or family
 * once, in first-seen order, compared by ElementId integer value. The two opening-size methods do
 * not return a list; they refill two caller-owned lists in step, pairing width[i] with height[i].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using RevitTool;


namespace RevitElment
{
    /// <summary>
    /// Keeps no fields of its own, so every call re-queries the document and builds new wrapper
    /// objects; two calls never share wrapper instances.
    /// </summary>
    public class Hi_RcTravelElement : Hi_RcCommandData
    {
        /// <summary>
        /// Only forwards the command data; Doc and commandData used below come from the base class.
        /// </summary>
        public Hi_RcTravelElement(ExternalCommandData cmdData)
            :base(cmdData)
        { }

        //族实例
        public List<FamilyInstance> ReturnFamilyInstance(BuiltInCategory bic)
        {
            // Plain Revit instances, not wrappers; ReturnDoor and ReturnWindow reuse this and wrap
            // the results themselves.
            List<FamilyInstance> fis = new List<FamilyInstance>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // OfClass keeps placed family instances and OfCategory narrows them to the requested
            // built-in category; an unused category simply yields an empty list.
            ICollection<Element> eles = clt.OfClass(typeof(FamilyInstance))
                .OfCategory(bic).ToElements();

            foreach (Element ele in eles)
            {
                // The as-cast plus null check drops anything that is not a FamilyInstance, so the
                // list holds only usable instances.
                FamilyInstance fi = ele as FamilyInstance;
                if (fi != null)
                {
                    fis.Add(fi);
                }
            }

            return fis;
        }
        //族符号
        public List<Hi_RcFamilySymbol> ReturnFamilySymbol(BuiltInCategory bic)
        {
            List<Hi_RcFamilySymbol> fss = new List<Hi_RcFamilySymbol>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // Collects every symbol of the category loaded in the document, whether or not any
            // instance uses it; the Exist methods below give the used subset instead.
            ICollection<Element> eles = clt.OfClass(typeof(FamilySymbol))
                .OfCategory(bic).ToElements();

            foreach (Element ele in eles)
            {
                FamilySymbol fs = ele as FamilySymbol;
                if (fs != null)
                {
                    // Each symbol is wrapped with the same commandData, so the wrapper can reach
                    // the document on its own.
                    Hi_RcFamilySymbol hi_rcfs = new Hi_RcFamilySymbol(commandData, fs);
                    fss.Add(hi_rcfs);
                }
            }

            return fss;
        }

        public List<Hi_RcAxis> ReturnAxis()
        {
            List<Hi_RcAxis> hi_rcAxises = new List<Hi_RcAxis>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // Every Grid in the document becomes an axis, with no filter by view, level or name.
            ICollection<Element> eles = clt.OfClass(typeof(Grid)).ToElements();
            foreach (Element ele in eles)
            {
                 Hi_RcAxis axis = new Hi_RcAxis(commandData, ele as Grid);
                                  hi_rcAxises.Add(axis);
            }

            return hi_rcAxises;
        }

        public List<Hi_RcWall> ReturnWall()
        {
            List<Hi_RcWall> hi_rcwalls = new List<Hi_RcWall>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            ICollection<Element> eles = clt.OfClass(typeof(Wall)).ToElements();

            foreach (Element ele in eles)
            {
                // Only walls whose type kind is Basic are wrapped; curtain and stacked walls are
                // skipped, and so never reach ReturnExistWallType either.
                if ((ele as Wall).WallType.Kind == WallKind.Basic)
                {
                    Hi_RcWall wall = new Hi_RcWall(commandData, ele as Wall);
                    hi_rcwalls.Add(wall);
                }
            }

            return hi_rcwalls;
        }

        public List<Hi_RcWallType> ReturnWallType()
        {
            List<Hi_RcWallType> hi_rcwallTypes = new List<Hi_RcWallType>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            ICollection<Element> eles = clt.OfClass(typeof(WallType)).ToElements();

            foreach (Element ele in eles)
            {
                // Same Basic-kind filter as ReturnWall, so wall types and placed walls are drawn
                // from the same family of kinds.
                if ((ele as WallType).Kind == WallKind.Basic)
                {
                    WallType wt = ele as WallType;
                    Hi_RcWallType  hrwt = new Hi_RcWallType(commandData, wt);
                    hi_rcwallTypes.Add(hrwt);
                }
            }

            return hi_rcwallTypes;
        }

        public List<Hi_RcWallType> ReturnExistWallType()
        {
            List<Hi_RcWallType> hi_rcwallTypes = new List<Hi_RcWallType>();

            // Builds the used types from placed Basic walls rather than from the type list, so
            // unused types never appear.
            List<Hi_RcWall> hi_rcwalls = ReturnWall();
            foreach (Hi_RcWall wll in hi_rcwalls)
            {
                Hi_RcWallType hr_type = wll.Type;
                // Duplicates are found by comparing type ElementId integer values. For example,
                // walls using types 101, 205, 101 give [101, 205], with the first wrapper kept.
                bool isExist = hi_rcwallTypes.Exists((Hi_RcWallType e) => e.wallType.Id.IntegerValue == hr_type.wallType.Id.IntegerValue);
                if (!isExist)
                {
                    hi_rcwallTypes.Add(hr_type);
                }
            }

            return hi_rcwallTypes;
        }

        //结构柱---------------------------------------------

        public List<Hi_RcColumn> ReturnStructColumn()
        {
            List<Hi_RcColumn> hi_RcColumns = new List<Hi_RcColumn>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // Placed structural column instances only; symbols are collected separately in
            // ReturnStructColumnSymbol.
            ICollection<Element> eles = clt.OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_StructuralColumns).ToElements();

            foreach (Element ele in eles)
            {
                FamilyInstance fi = ele as FamilyInstance;
                if (fi != null)
                {
                    Hi_RcColumn clm = new Hi_RcColumn(commandData, fi);
                    hi_RcColumns.Add(clm);
                }
            }

            return hi_RcColumns;
        }

        public List<Hi_RcFamilySymbol> ReturnStructColumnSymbol()
        {
            List<Hi_RcFamilySymbol> fss = new List<Hi_RcFamilySymbol>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // All column types loaded in the document, including ones no column uses.
            ICollection<Element> eles = clt.OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_StructuralColumns).ToElements();

            foreach (Element ele in eles)
            {
                FamilySymbol fs = ele as FamilySymbol;
                if (fs != null)
                {
                    Hi_RcFamilySymbol hi_rcfs = new Hi_RcFamilySymbol(commandData, fs);
                    fss.Add(hi_rcfs);
                }
            }

            return fss;
        }

        public List<Hi_RcFamily> ReturnStructColumnFamily()
        {
            List<Hi_RcFamily> fys = new List<Hi_RcFamily>();
            // Families come from every loaded column symbol, so a loaded family with no placed
            // column is still listed.
            List<Hi_RcFamilySymbol> fss = ReturnStructColumnSymbol();
            foreach (Hi_RcFamilySymbol fs in fss)
            {
                Hi_RcFamily fy = fs.Family;
                // Several symbols share one family. Three symbols from two families give two
                // entries, compared by family Id.
                bool isExist = fys.Exists((Hi_RcFamily e) => e.family.Id.IntegerValue == fy.family.Id.IntegerValue);
                if (!isExist)
                {
                    fys.Add(fy);
                }
            }
            return fys;
        }

        public List<Hi_RcFamilySymbol> ReturnExistStructColumnSymbol()
        {
            List<Hi_RcFamilySymbol> fss = new List<Hi_RcFamilySymbol>();
            // Starts from placed columns, so only symbols actually used in the model are returned.
            List<Hi_RcColumn> hi_RcColumns = ReturnStructColumn();

            foreach (Hi_RcColumn hi_RcColumn in hi_RcColumns)
            {
                Hi_RcFamilySymbol fs = hi_RcColumn.Symbol;
                // Keeps the first wrapper seen for each symbol Id; later columns of the same type
                // add nothing.
                bool isExist = fss.Exists((Hi_RcFamilySymbol e) => e.Symbol.Id.IntegerValue == fs.Symbol.Id.IntegerValue);
                if (!isExist)
                {
                    fss.Add(fs);
                }
            }

            return fss;
        }

        public List<Hi_RcFamily> ReturnExistStructColumnFamily()
        {
            List<Hi_RcFamily> fys = new List<Hi_RcFamily>();
            // Families are taken from the used-symbol list, so the result is the set of families
            // with at least one placed column.
            List<Hi_RcFamilySymbol> fss = ReturnExistStructColumnSymbol();

            foreach (Hi_RcFamilySymbol fs in fss)
            {
                Hi_RcFamily fy = fs.Family;
                bool isExist = fys.Exists((Hi_RcFamily e) => e.family.Id.IntegerValue == fy.family.Id.IntegerValue);
                if (!isExist)
                {
                    fys.Add(fy);
                }
            }

            return fys;
        }

        //框架梁---------------------------------------------

        public List<Hi_RcFraming> ReturnStructFraming()
        {
            List<Hi_RcFraming> beams = new List<Hi_RcFraming>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // Same pattern as the columns, applied to the structural framing category.
            ICollection<Element> eles = clt.OfClass(typeof(FamilyInstance))
                .OfCategory(BuiltInCategory.OST_StructuralFraming).ToElements();

            foreach (Element ele in eles)
            {
                FamilyInstance fi = ele as FamilyInstance;
                if (fi != null)
                {

                    Hi_RcFraming bm = new Hi_RcFraming(commandData, fi);
                    beams.Add(bm);
                }
            }

            return beams;
        }

        public List<Hi_RcFamilySymbol> ReturnStructFramingSymbol()
        {
            List<Hi_RcFamilySymbol> fss = new List<Hi_RcFamilySymbol>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // All framing symbols loaded in the document, used or not.
            ICollection<Element> eles = clt.OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_StructuralFraming).ToElements();

            foreach (Element ele in eles)
            {
                FamilySymbol fs = ele as FamilySymbol;
                if (fs != null)
                {
                    Hi_RcFamilySymbol hi_rcfs = new Hi_RcFamilySymbol(commandData, fs);
                    fss.Add(hi_rcfs);
                }
            }

            return fss;
        }

        public List<Hi_RcFamily> ReturnStructFramingFamily()
        {
            List<Hi_RcFamily> fys = new List<Hi_RcFamily>();
            List<Hi_RcFamilySymbol> fss = ReturnStructFramingSymbol();

            foreach (Hi_RcFamilySymbol fs in fss)
            {
                Hi_RcFamily fy = fs.Family;
                // Deduplicated by family Id, keeping first-seen order from the symbol collector.
                bool isExist = fys.Exists((Hi_RcFamily e) => e.family.Id.IntegerValue == fy.family.Id.IntegerValue);
                if (!isExist)
                {
                    fys.Add(fy);
                }
            }

            return fys;
        }

        public List<Hi_RcFamilySymbol> ReturnExistStructFramingSymbol()
        {
            List<Hi_RcFamilySymbol> fss = new List<Hi_RcFamilySymbol>();
            // Only symbols of beams that are placed in the model.
            List<Hi_RcFraming> bms = ReturnStructFraming();

            foreach (Hi_RcFraming bm in bms)
            {
                Hi_RcFamilySymbol fs = bm.Symbol;
                bool isExist = fss.Exists((Hi_RcFamilySymbol e) => e.Symbol.Id.IntegerValue == fs.Symbol.Id.IntegerValue);
                if (!isExist)
                {
                    fss.Add(fs);
                }
            }

            return fss;
        }

        public List<Hi_RcFamily> ReturnExistStructFramingFamily()
        {
            List<Hi_RcFamily> fys = new List<Hi_RcFamily>();
            // Families of the used framing symbols, one entry per family Id.
            List<Hi_RcFamilySymbol> fss = ReturnExistStructFramingSymbol();

            foreach (Hi_RcFamilySymbol fs in fss)
            {
                Hi_RcFamily fy = fs.Family;
                bool isExist = fys.Exists((Hi_RcFamily e) => e.family.Id.IntegerValue == fy.family.Id.IntegerValue);
                if (!isExist)
                {
                    fys.Add(fy);
                }
            }

            return fys;
        }

        //门---------------------------------------------
        public List<Hi_RcDoor> ReturnDoor()
        {
            List<Hi_RcDoor> hi_RcDoors = new List<Hi_RcDoor>();

            // Reuses the generic instance collector and wraps each door; non-FamilyInstance door
            // elements were already dropped there.
            foreach (FamilyInstance fi in ReturnFamilyInstance(BuiltInCategory.OST_Doors))
            {
                Hi_RcDoor hd = new Hi_RcDoor(commandData, fi);
                hi_RcDoors.Add(hd);
            }

            return hi_RcDoors;
        }

        public List<Hi_RcFamilySymbol> ReturnDoorSymbol()
        {
            // All door symbols loaded in the document, through the shared category helper.
            return ReturnFamilySymbol(BuiltInCategory.OST_Doors);
        }

        public List<Hi_RcFamilySymbol> ReturnExistDoorSymbol()
        {
            List<Hi_RcFamilySymbol> hi_RcFamilySymbols = new List<Hi_RcFamilySymbol>();

            List<Hi_RcDoor> doors = ReturnDoor();
            foreach (Hi_RcDoor door in doors)
            {
                Hi_RcFamilySymbol hd = door.Symbol;
                // Compared by the wrapped symbol's Id, so two doors of the same type yield one
                // entry.
                bool isExist = hi_RcFamilySymbols.Exists((Hi_RcFamilySymbol e) => e.Symbol.Id.IntegerValue == hd.Symbol.Id.IntegerValue);
                if (!isExist)
                {
                    hi_RcFamilySymbols.Add(hd);
                }
            }

            return hi_RcFamilySymbols;
        }

        public List<Hi_RcFamily> ReturnExistDoorFamily()
        {
            List<Hi_RcFamily> hi_RcFamilys = new List<Hi_RcFamily>();

            List<Hi_RcDoor> doors = ReturnDoor();
            foreach (Hi_RcDoor door in doors)
            {
                // Reads each door's family straight from its symbol wrapper instead of building
                // the used-symbol list first; the result is the same set of family Ids.
                Hi_RcFamily hd = door.Symbol.Family;
                bool isExist = hi_RcFamilys.Exists((Hi_RcFamily e) => e.family.Id.IntegerValue == hd.family.Id.IntegerValue);
                if (!isExist)
                {
                    hi_RcFamilys.Add(hd);
                }
            }

            return hi_RcFamilys;
        }

        //窗户---------------------------------------------

        public List<Hi_RcWindow> ReturnWindow()
        {
            List<Hi_RcWindow> hi_RcWindows = new List<Hi_RcWindow>();

            // Same wrapping as ReturnDoor, for the windows category.
            foreach (FamilyInstance fi in ReturnFamilyInstance(BuiltInCategory.OST_Windows))
            {
                Hi_RcWindow hi_RcWindow = new Hi_RcWindow(commandData, fi);
                hi_RcWindows.Add(hi_RcWindow);
            }

            return hi_RcWindows;
        }

        public List<Hi_RcFamilySymbol> ReturnWindowSymbol()
        {
            // All loaded window symbols, used or not.
            return ReturnFamilySymbol(BuiltInCategory.OST_Windows);
        }

        public List<Hi_RcFamilySymbol> ReturnExistWindowSymbol()
        {
            List<Hi_RcFamilySymbol> hi_RcFamilySymbols = new List<Hi_RcFamilySymbol>();

            List<Hi_RcWindow> windows = ReturnWindow();
            foreach (Hi_RcWindow wd in windows)
            {
                Hi_RcFamilySymbol hd = wd.Symbol;
                // One entry per window type in use, first occurrence kept.
                bool isExist = hi_RcFamilySymbols.Exists((Hi_RcFamilySymbol e) => e.Symbol.Id.IntegerValue == hd.Symbol.Id.IntegerValue);
                if (!isExist)
                {
                    hi_RcFamilySymbols.Add(hd);
                }
            }

            return hi_RcFamilySymbols;
        }

        public List<Hi_RcFamily> ReturnExistWindowFamily()
        {
            List<Hi_RcFamily> hi_RcFamilys = new List<Hi_RcFamily>();

            List<Hi_RcWindow> windows = ReturnWindow();
            foreach (Hi_RcWindow wd in windows)
            {
                Hi_RcFamily hd = wd.Symbol.Family;
                // One entry per window family in use, compared by family Id.
                bool isExist = hi_RcFamilys.Exists((Hi_RcFamily e) => e.family.Id.IntegerValue == hd.family.Id.IntegerValue);
                if (!isExist)
                {
                    hi_RcFamilys.Add(hd);
                }
            }

            return hi_RcFamilys;
        }

        //洞口---------------------------------------------

        public List<Hi_RcOpening> ReturnOpening()
        {
            List<Hi_RcOpening> hi_RcOpenings = new List<Hi_RcOpening>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // Every Opening element in the document, whatever hosts it; the two size methods below
            // filter by host.
            ICollection<Element> eles = clt.OfClass(typeof(Opening)).ToElements();

            foreach (Element ele in eles)
            {
                Opening op = ele as Opening;
                if (op != null)
                {
                    Hi_RcOpening hr = new Hi_RcOpening(commandData, op);
                    hi_RcOpenings.Add(hr);
                }
            }

            return hi_RcOpenings;
        }

        public void ReturnOpeningSymbol(ref List<int> width, ref List<int> height)
        {
            // Both lists are cleared first, so anything the caller put in them is lost; afterwards
            // they always have equal length.
            width.Clear();
            height.Clear();

            List<Hi_RcOpening> hi_RcOpenings = ReturnOpening();
            foreach (Hi_RcOpening hop in hi_RcOpenings)
            {
                // Openings without a host are skipped before Instance.Host is cast, and only those
                // hosted by a wall are measured.
                if (hop.Host != null)
                {
                    if (hop.Instance.Host as Wall != null)
                    {
                        // Sizes are rounded to whole numbers before comparison. Math.Round uses
                        // round-half-to-even here, so 900.5 gives 900 and 901.5 gives 902.
                        int w = (int)Math.Round(hop.Width);
                        int h = (int)Math.Round(hop.Height);
                        bool isExist = false;
                        // A size pair is added only if no index already holds the same width and
                        // height. For example, 899.6 x 2100.4 and 900.2 x 2099.8 both round to
                        // (900, 2100), and only one is kept.
                        for (int i = 0; i < width.Count; i++)
                        {
                            if (width[i] == w && height[i] == h)
                            {
                                isExist = true;
                                break;
                            }
                        }
                        if (!isExist)
                        {
                            width.Add(w);
                            height.Add(h);
                        }
                    }
                }
            }
        }

        public void ReturnSlabOpeningSymbol(ref List<int> width, ref List<int> height)
        {
            // Cleared like the wall version; for a circular opening, width holds the radius and
            // height holds 0.
            width.Clear();
            height.Clear();

            List<Hi_RcOpening> hi_RcOpenings = ReturnOpening();

            foreach (Hi_RcOpening hop in hi_RcOpenings)
            {
                // Only openings hosted by a floor whose type is not a foundation slab are
                // measured.
                if (hop.Instance.Host as Floor != null)
                {
                    if (!(hop.Instance.Host as Floor).FloorType.IsFoundationSlab)
                    {
                        // When the first two boundary curves are both lines, they are measured as
                        // the two sides of the opening.
                        if ((hop.Instance.BoundaryCurves[0] as Line) != null && (hop.Instance.BoundaryCurves[1] as Line) != null)
                        {
                            int w = 0;
                            int h = 0;

                            RevitGeo.Mi_Line l = RevitTool.Hi_TGeo.TransCv(hop.Instance.BoundaryCurves[0]) as RevitGeo.Mi_Line;
                            // The direction of the first edge at its start decides which side
                            // counts as width.
                            RevitGeo.Mi_XYZ v = l.DirectionAt(0).Vector();
                            RevitGeo.Mi_Line l2 = RevitTool.Hi_TGeo.TransCv(hop.Instance.BoundaryCurves[1]) as RevitGeo.Mi_Line;

                            // If the first edge runs mostly along X it becomes the width. For
                            // example, an edge with direction (0.98, 0.2) and length 1200.3 paired
                            // with a second edge of length 799.7 gives (1200, 800). With direction
                            // (0.1, 0.99), the same lengths give width 800 and height 1200.
                            if (Math.Abs(v.X) > Math.Abs(v.Y))
                            {
                                w = (int)Math.Round(l.Length());
                                h = (int)Math.Round(l2.Length());
                            }
                            else
                            {
                                h = (int)Math.Round(l.Length());
                                w = (int)Math.Round(l2.Length());
                            }

                            bool isExist = false;
                            // A pair is recorded only if the same rounded width and height are not
                            // already present.
                            for (int i = 0; i < width.Count; i++)
                            {
                                if (width[i] == w && height[i] == h)
                                {
                                    isExist = true;
                                    break;
                                }
                            }

                            if (!isExist)
                            {
                                width.Add(w);
                                height.Add(h);
                            }
                        }

                        // Checked separately from the line case: an opening whose first boundary
                        // curve is an arc is recorded by its rounded radius.
                        if ((hop.Instance.BoundaryCurves[0] as Arc) != null)
                        {
                            RevitGeo.Mi_Arc arc = RevitTool.Hi_TGeo.TransCv(hop.Instance.BoundaryCurves[0]) as RevitGeo.Mi_Arc;
                            int r = (int)Math.Round(arc.Radius);
                            bool isExist = false;
                            for (int i = 0; i < width.Count; i++)
                            {
                                // Only the width list is searched. A radius equal to an already
                                // recorded rectangle width, say 600 against (600, 400), counts as
                                // present and adds nothing.
                                if (width[i] == r)
                                {
                                    isExist = true;
                                    break;
                                }
                            }

                            if (!isExist)
                            {
                                // The 0 height keeps the two lists aligned and marks the entry as
                                // a radius.
                                width.Add(r);
                                height.Add(0);
                            }
                        }
                    }
                }
            }
        }

        //楼板---------------------------------------------

        public List<Hi_RcFloor> ReturnFloor()
        {
            List<Hi_RcFloor> hi_RcFloors = new List<Hi_RcFloor>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // Every Floor element is wrapped, including foundation slabs; no type filter is
            // applied here.
            ICollection<Element> eles = clt.OfClass(typeof(Floor)).ToElements();

            foreach (Element ele in eles)
            {
                Hi_RcFloor fh = new Hi_RcFloor(commandData, ele as Floor);
                hi_RcFloors.Add(fh);
            }

            return hi_RcFloors;
        }

        public List<Hi_RcFloorType> ReturnFloorType()
        {
            List<Hi_RcFloorType> hi_RcFloorTypes = new List<Hi_RcFloorType>();

            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // All floor types in the document, used or not.
            ICollection<Element> eles = clt.OfClass(typeof(FloorType)).ToElements();

            foreach (Element ele in eles)
            {
                Hi_RcFloorType ft = new Hi_RcFloorType(commandData, ele as FloorType);
                hi_RcFloorTypes.Add(ft);
            }

            return hi_RcFloorTypes;
        }

        public List<Hi_RcFloorType> ReturnExistFloorType()
        {
            List<Hi_RcFloorType> hi_RcFloorTypes = new List<Hi_RcFloorType>();
            // Used floor types come from the placed floors; duplicates are found by type Id and
            // the first wrapper is kept.
            List<Hi_RcFloor> flrs = ReturnFloor();

            foreach (Hi_RcFloor flr in flrs)
            {
                Hi_RcFloorType ftp = flr.Type;
                bool isExist = hi_RcFloorTypes.Exists((Hi_RcFloorType e) =>
                e.floorType.Id.IntegerValue == flr.Type.floorType.Id.IntegerValue);
                if (!isExist)
                {
                    hi_RcFloorTypes.Add(ftp);
                }
            }

            return hi_RcFloorTypes;
        }

        //元素---------------------------------------------

        public List<Element> ReturnExistElement(View view = null)
        {
            FilteredElementCollector clt;
            if (view == null)
            {
                // Without a view, all non-type elements in the document are gathered.
                clt = new FilteredElementCollector(Doc).WhereElementIsNotElementType();
            }
            else
            {
                // With a view, the collector is limited to elements visible in that view.
                clt = new FilteredElementCollector(Doc, view.Id).WhereElementIsNotElementType();
            }
            List<Element> elem = clt.ToElements().ToList();
            // Elements with no category are removed, so every returned element has a non-null
            // Category, which ReturnExistCategory relies on.
            elem.RemoveAll((Element e) =>  e.Category == null);
            return elem;
        }

        public List<Element> ReturnExistElementType()
        {
            FilteredElementCollector clt;
            // The type-level counterpart of ReturnExistElement, with no view option; uncategorised
            // types are removed the same way.
            clt = new FilteredElementCollector(Doc).WhereElementIsElementType();

            List<Element> elem = clt.ToElements().ToList();
            elem.RemoveAll((Element e) => e.Category == null);
            return elem;
        }

        public List<TextNote> ReturnTextNote(View view = null)
        {
            // Class filter for text notes, applied after the optional view scoping below.
            ElementClassFilter filter = new ElementClassFilter(typeof(TextNote));
            FilteredElementCollector clt;
            if (view == null)
            {
                clt = new FilteredElementCollector(Doc);
            }
            else
            {
                clt = new FilteredElementCollector(Doc, view.Id);
            }
            clt.WherePasses(filter);
            // Each collected element is converted with as, so the list matches the collector's
            // order.
            return clt.ToElements().ToList().ConvertAll((Element e) => e as TextNote);
        }

        public List<Category> ReturnExistCategory(View view = null)
        {
            // Shares ReturnExistElement's view scoping, so passing a view gives only categories of
            // elements visible in it.
            List<Element> elems = ReturnExistElement(view);

            List<Category> categories = new List<Category>();

            foreach (Element elem in elems)
            {
                if (elem.Category != null)
                {
                    // Categories are compared by Id so each appears once, in the order elements
                    // are met.
                    Category existCC = categories.FirstOrDefault(e => e.Id.IntegerValue == elem.Category.Id.IntegerValue);
                    // Subcategories, those with a Parent, are skipped, so only top-level
                    // categories are returned.
                    if (existCC == null && elem.Category.Parent == null)
                    {
                        // Among top-level categories, only those that can take subcategories or
                        // allow bound parameters are kept.
                        if (elem.Category.CanAddSubcategory || elem.Category.AllowsBoundParameters)
                        {
                            categories.Add(elem.Category);
                        }
                    }
                }
            }
            return categories;
        }

        //楼梯---------------------------------------------
        public List<Hi_RcStairType> ReturnStairType()
        {
            List<Hi_RcStairType> rcSTs = new List<Hi_RcStairType>();
            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // Every stairs type in the document is wrapped; ReturnStair matches against these by
            // name.
            ICollection<Element> eles = clt.OfClass(typeof(Autodesk.Revit.DB.Architecture.StairsType)).ToElements();
            foreach (Element ele in eles)
            {
                Hi_RcStairType hst = new Hi_RcStairType(commandData, (ele as Autodesk.Revit.DB.Architecture.StairsType));
                rcSTs.Add(hst);
            }
            return rcSTs;
        }
        public List<Hi_RcStair> ReturnStair()
        {
            List<Hi_RcStair> rcstrs = new List<Hi_RcStair>();
            FilteredElementCollector clt = new FilteredElementCollector(Doc);
            // Non-type elements in the Stairs category, collected as Ids because IsByComponent
            // takes an Id.
            ICollection<ElementId> eles = clt.WhereElementIsNotElementType().OfCategory(BuiltInCategory.OST_Stairs).ToElementIds();
            foreach (ElementId ele in eles)
            {
                // Only component-based stairs pass; other stairs are left out of the result.
                if (Stairs.IsByComponent(Doc, ele))
                {
                    string typeName = "";
                    Stairs stairs = Doc.GetElement(ele) as Stairs;
                    ParameterSet paras = stairs.Parameters;
                    foreach (Parameter para in paras)
                    {
                        // The type parameter is found by comparing definition names with the label
                        // Revit gives ELEM_TYPE_PARAM, rather than a fixed string.
                        if (para.Definition.Name == LabelUtils.GetLabelFor(BuiltInParameter.ELEM_TYPE_PARAM))
                        {
                            // The parameter's display string is taken as the type name; if no
                            // parameter matched, typeName stays empty.
                            typeName = para.AsValueString();
                            break;
                        }
                    }
                    // The stairs-type list is collected again for every stair. The first type
                    // whose Name equals typeName is used, and a stair with no matching type is not
                    // added.
                    foreach (Hi_RcStairType ht in ReturnStairType())
                    {
                        if (typeName == ht.Name)
                        {
                            // The wrapper receives the stair, its matched type wrapper and the
                            // stair's ElementId together.
                            Hi_RcStair hr_stair = new Hi_RcStair(commandData, stairs, ht, ele);
                            rcstrs.Add(hr_stair);
                            break;
                        }
                    }
                }
            }
            return rcstrs;
        }
    }
}
