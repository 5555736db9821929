// Stand-in for Autodesk's Revit API (RevitAPI.dll), written from this project's calls: not Autodesk's code.
// The tessellated shape builder: polygons gathered into face sets, each face set built into a Solid of planar faces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class TessellatedFace
    {
        public TessellatedFace(IList<XYZ> outerLoopVertices, ElementId materialId)
        {
            if (outerLoopVertices == null)
                throw new ArgumentNullException("outerLoopVertices");
            if (materialId == null)
                throw new ArgumentNullException("materialId");
            if (outerLoopVertices.Count < 3 || outerLoopVertices.Any(p => p == null))
                throw new ArgumentException("A face needs at least three vertices.");
            // materialId is checked for null but not kept in this stub, whereas Revit assigns that
            // material to the face.
            Vertices = outerLoopVertices.ToList();
        }

        internal IList<XYZ> Vertices { get; private set; }
    }

    public class TessellatedShapeBuilder
    {
        readonly List<List<TessellatedFace>> m_FaceSets = new List<List<TessellatedFace>>();
        List<TessellatedFace> m_Open;
        TessellatedShapeBuilderResult m_Result;
        ElementId m_GraphicsStyleId = ElementId.InvalidElementId;

        public TessellatedShapeBuilder()
        {
        }

        public ElementId GraphicsStyleId
        {
            get { return m_GraphicsStyleId; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_GraphicsStyleId = value;
            }
        }

        /// <summary>
        /// isSolid is ignored here; Revit uses it to tell whether the face set must close into a
        /// solid.
        /// </summary>
        public void OpenConnectedFaceSet(bool isSolid)
        {
            if (m_Open != null)
                throw new InvalidOperationException("A connected face set is already open.");
            m_Open = new List<TessellatedFace>();
        }

        public void AddFace(TessellatedFace face)
        {
            if (face == null)
                throw new ArgumentNullException("face");
            if (m_Open == null)
                throw new InvalidOperationException("No connected face set is open.");
            m_Open.Add(face);
        }

        public void CloseConnectedFaceSet()
        {
            if (m_Open == null)
                throw new InvalidOperationException("No connected face set is open.");
            m_FaceSets.Add(m_Open);
            m_Open = null;
        }

        // 每个面集成为一个实体，每个多边形成为一个平面(法向由 Newell 法求得)；退化的多边形舍去
        public void Build()
        {
            if (m_Open != null)
                throw new InvalidOperationException("A connected face set is still open.");
            // No target or fallback is consulted here, and GraphicsStyleId is not applied. Each
            // face set becomes a Solid whether or not its faces close, unlike Revit, which can
            // fail or fall back to a mesh.
            List<GeometryObject> objects = new List<GeometryObject>();
            foreach (List<TessellatedFace> set in m_FaceSets)
            {
                List<Face> faces = new List<Face>();
                foreach (TessellatedFace tf in set)
                {
                    PlanarFace pf = ToPlanarFace(tf.Vertices);
                    if (pf != null)
                        faces.Add(pf);
                }
                if (faces.Count > 0)
                    objects.Add(Solid.CreateFromFaces(faces));
            }
            m_Result = new TessellatedShapeBuilderResult(objects);
        }

        public TessellatedShapeBuilderResult GetBuildResult()
        {
            if (m_Result == null)
                throw new InvalidOperationException("The shape has not been built.");
            return m_Result;
        }

        static PlanarFace ToPlanarFace(IList<XYZ> vertices)
        {
            // 去掉相邻重合的顶点
            List<XYZ> pts = new List<XYZ>();
            foreach (XYZ p in vertices)
            {
                if (pts.Count == 0 || !pts[pts.Count - 1].IsAlmostEqualTo(p, XYZ.VertexTolerance))
                    pts.Add(p);
            }
            while (pts.Count > 1 && pts[pts.Count - 1].IsAlmostEqualTo(pts[0], XYZ.VertexTolerance))
                pts.RemoveAt(pts.Count - 1);
            if (pts.Count < 3)
                return null;
            XYZ normal = CurveLoop.NewellVector(pts);
            if (normal.GetLength() <= XYZ.Tolerance)
                return null;
            CurveLoop loop = new CurveLoop();
            for (int i = 0; i < pts.Count; i++)
                loop.Append(new Line(pts[i], pts[(i + 1) % pts.Count]));
            return new PlanarFace(normal, new List<CurveLoop> { loop });
        }
    }

    public class TessellatedShapeBuilderResult
    {
        readonly List<GeometryObject> m_Objects;

        internal TessellatedShapeBuilderResult(IEnumerable<GeometryObject> objects)
        {
            m_Objects = objects.ToList();
        }

        public IList<GeometryObject> GetGeometricalObjects()
        {
            return new List<GeometryObject>(m_Objects);
        }
    }
}
