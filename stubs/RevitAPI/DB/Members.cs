// Revit API stand-in: further Autodesk.Revit.DB members the parts call (materials and phases of
// elements, worksets, curtain cells, slab projection, solid booleans, links, view modes, ...).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ElementOnPhaseStatus { None, Past, Existing, Demolished, New, Temporary, Future }
    public enum BooleanOperationsType { Union, Difference, Intersect }
    public enum SolidCurveIntersectionMode { CurveSegmentsInside, CurveSegmentsOutside }
    public enum UnitSymbolType { UST_NONE, UST_M, UST_CM, UST_MM, UST_M_SUP_2, UST_M_SUP_3 }

    public partial class Element
    {
        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;
        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;
        public WorksetId WorksetId { get; internal set; } = new WorksetId(0);
        /// <summary>
        /// Only the demolished phase is consulted; CreatedPhaseId is ignored and every other phase
        /// gives Existing. Revit also reports New, Past and Future from the phase order.
        /// </summary>
        public ElementOnPhaseStatus GetPhaseStatus(ElementId phaseId)
            => phaseId == DemolishedPhaseId && phaseId != ElementId.InvalidElementId ? ElementOnPhaseStatus.Demolished : ElementOnPhaseStatus.Existing;
        public bool IsHidden(View view) => view != null && view.IsHidden(Id);
        public ParameterMap ParametersMap { get { BindParameters(); var m = new ParameterMap(); foreach (var p in mParams) m.mMap[p.Definition.Name] = p; return m; } }
        /// <summary>The materials of the element's type layers and of its material parameter.</summary>
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials)
        {
            var ids = new List<ElementId>();
            // Paint materials give an empty list in this stub, unlike Revit, which returns the
            // materials painted on the element's faces.
            if (returnPaintMaterials) return ids;
            var st = (mDoc?.GetElement(mTypeId) as HostObjAttributes)?.GetCompoundStructure();
            if (st != null) ids.AddRange(st.GetLayers().Select(l => l.MaterialId).Where(i => i != ElementId.InvalidElementId));
            var mp = get_Parameter(BuiltInParameter.ELEMENT_MATERIAL_PARAM) ?? (mDoc?.GetElement(mTypeId)?.get_Parameter(BuiltInParameter.ELEMENT_MATERIAL_PARAM));
            if (mp != null && mp.AsElementId() != ElementId.InvalidElementId) ids.Add(mp.AsElementId());
            return ids.Distinct().ToList();
        }
        /// <summary>Area of a material: the host's area where one of its layers has the material.</summary>
        public double GetMaterialArea(ElementId materialId, bool usePaintMaterial)
        {
            // A painted material's area is always 0 here, unlike Revit, which gives the painted
            // area.
            if (usePaintMaterial || !GetMaterialIds(false).Contains(materialId)) return 0;
            return get_Parameter(BuiltInParameter.HOST_AREA_COMPUTED)?.AsDouble() ?? 0;
        }
        /// <summary>Volume of a material: the host's area times the widths of its layers of that material.</summary>
        public double GetMaterialVolume(ElementId materialId)
        {
            var st = (mDoc?.GetElement(mTypeId) as HostObjAttributes)?.GetCompoundStructure();
            if (st == null) return 0;
            return GetMaterialArea(materialId, false) * st.GetLayers().Where(l => l.MaterialId == materialId).Sum(l => l.Width);
        }
        /// <summary>The geometry object a reference stands for: the face it names, else the first object.</summary>
        public GeometryObject GetGeometryObjectFromReference(Reference r)
        {
            var g = get_Geometry(new Options { ComputeReferences = true });
            if (g == null) return null;
            var faces = g.OfType<Solid>().SelectMany(s => s.mFaces).ToList();
            return faces.FirstOrDefault(f => f.Reference == r) ?? (GeometryObject)faces.FirstOrDefault() ?? g.FirstOrDefault();
        }
    }

    public partial class ParameterMap
    {
        internal readonly Dictionary<string, Parameter> mMap = new Dictionary<string, Parameter>();
        public bool Contains(string name) => mMap.ContainsKey(name);
        public Parameter get_Item(string name) => mMap.TryGetValue(name, out var p) ? p : null;
        public int Size => mMap.Count;
        public bool IsEmpty => mMap.Count == 0;
    }

    public partial class WorksetId
    {
        public WorksetId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public override bool Equals(object o) => o is WorksetId w && w.IntegerValue == IntegerValue;
        public override int GetHashCode() => IntegerValue;
    }
    public partial class Workset
    {
        internal Workset(WorksetId id, string name) { Id = id; Name = name; }
        public WorksetId Id { get; }
        public string Name { get; }
        public bool IsOpen => true;
        public bool IsEditable => true;
    }
    /// <summary>A non-workshared document has one workset.</summary>
    public partial class WorksetTable
    {
        public Workset GetWorkset(WorksetId id) => new Workset(id, id.IntegerValue == 0 ? "Workset1" : "Workset" + id.IntegerValue);
    }

    public partial class Document
    {
        WorksetTable mWorksets;
        public WorksetTable GetWorksetTable() => mWorksets ?? (mWorksets = new WorksetTable());
        public ProjectLocation ActiveProjectLocation => mLocation ?? (mLocation = Add(new ProjectLocation { mName = "Internal" }, BuiltInCategory.INVALID));
        ProjectLocation mLocation;
        /// <summary>A family's own document (a family document holding nothing but the family).</summary>
        public Document EditFamily(Family family) => new Document(Application, null) { Title = family.Name, IsFamilyDocument = true, FamilyManager = new FamilyManager() };
    }

    public partial class ProjectLocation
    {
        /// <summary>
        /// The point's own coordinates are returned with angle 0, so the project location's offset
        /// and rotation are not applied. Revit returns shared coordinates.
        /// </summary>
        public ProjectPosition GetProjectPosition(XYZ point) => new ProjectPosition(point.X, point.Y, point.Z, 0);
    }
    public partial class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle) { EastWest = eastWest; NorthSouth = northSouth; Elevation = elevation; Angle = angle; }
        public double EastWest { get; set; }
        public double NorthSouth { get; set; }
        public double Elevation { get; set; }
        public double Angle { get; set; }
    }

    public partial class Edge
    {
        /// <summary>The edge point at a normalized parameter, in the face's UV.</summary>
        public UV EvaluateOnFace(double param, Face face)
        {
            XYZ p = mCurve.Evaluate(param, true) - face.mOrigin;
            return new UV(p.DotProduct(face.mXVec), p.DotProduct(face.mYVec));
        }
    }

    public partial class Face
    {
        /// <summary>
        /// No face is cyclic in this stub and the period is always 0, unlike Revit, where
        /// cylindrical and conical faces are periodic.
        /// </summary>
        public bool get_IsCyclic(int direction) => false;
        public double get_Period(int direction) => 0;
        public Transform ComputeDerivatives(UV p)
        {
            var t = Transform.Identity;
            t.Origin = Evaluate(p); t.BasisX = mXVec; t.BasisY = mYVec; t.BasisZ = mNormal;
            return t;
        }
    }
    public partial class CylindricalFace
    {
        internal XYZ[] mRadius = { XYZ.BasisX, XYZ.BasisY };
        public XYZ get_Radius(int i) => mRadius[i];
    }
    public partial class ConicalFace : Face
    {
        public XYZ Axis { get; internal set; } = XYZ.BasisZ;
        public XYZ Origin => mOrigin;
        public double HalfAngle { get; internal set; }
        internal XYZ[] mRadius = { XYZ.BasisX, XYZ.BasisY };
        public XYZ get_Radius(int i) => mRadius[i];
    }

    public partial class Curve
    {
        public double Period => IsCyclic ? 2 * Math.PI : 0;
    }
    public partial class NurbSpline : Curve
    {
        readonly IList<XYZ> mPoints;
        NurbSpline(IList<XYZ> pts) { mPoints = pts; mStart = 0; mEnd = pts.Count - 1; }
        /// <summary>
        /// Weights are ignored, and the curve evaluates as a polyline through the control points
        /// with parameters 0..n-1. Revit builds a true NURBS curve.
        /// </summary>
        public static NurbSpline Create(IList<XYZ> controlPoints, IList<double> weights) => new NurbSpline(controlPoints.ToList());
        public IList<XYZ> CtrlPoints => mPoints;
        public override XYZ EvaluateRaw(double t)
        {
            int i = Math.Max(0, Math.Min(mPoints.Count - 2, (int)Math.Floor(t)));
            return mPoints[i] + (mPoints[i + 1] - mPoints[i]) * (t - i);
        }
        public override IList<XYZ> Tessellate() => mPoints.ToList();
        protected override Curve Reversed() => new NurbSpline(mPoints.Reverse().ToList());
        public override Curve CreateTransformed(Transform t) => new NurbSpline(mPoints.Select(t.OfPoint).ToList());
    }

    public partial class Mesh
    {
        public Mesh get_Transformed(Transform t)
        {
            var m = new Mesh();
            m.mVertices.AddRange(mVertices.Select(t.OfPoint));
            m.mTriangles.AddRange(mTriangles.Select(tr => new MeshTriangle(t.OfPoint(tr.get_Vertex(0)), t.OfPoint(tr.get_Vertex(1)), t.OfPoint(tr.get_Vertex(2)))));
            return m;
        }
    }

    public partial class GeometryObject : APIObject { }
    public partial class Transform : APIObject { }
    public partial class BoundingBoxXYZ : APIObject { }

    public partial class GeometryInstance
    {
        internal Element mSymbol;
        public Element Symbol => mSymbol;
    }

    public partial class LocationCurve
    {
        /// <summary>Walls (lines, for a model or detail line) whose location curves meet this one's end.</summary>
        public ElementArray get_ElementsAtJoin(int end)
        {
            var a = new ElementArray();
            if (mOwner?.Document == null) return a;
            XYZ p = Curve.GetEndPoint(end);
            foreach (var w in mOwner.Document.mElements.Values.Where(e => mOwner is CurveElement ? e is CurveElement : e is Wall))
                if (w != mOwner && w.Location is LocationCurve lc && (lc.Curve.GetEndPoint(0).IsAlmostEqualTo(p, 1e-6) || lc.Curve.GetEndPoint(1).IsAlmostEqualTo(p, 1e-6))) a.Append(w);
            return a;
        }
    }

    public partial class Reference
    {
        public UV UVPoint { get; set; }
    }

    public partial class OverrideGraphicSettings
    {
        public ElementId ProjectionLinePatternId { get; private set; } = ElementId.InvalidElementId;
        public int ProjectionLineWeight { get; private set; } = -1;
        public OverrideGraphicSettings SetProjectionLinePatternId(ElementId id) { ProjectionLinePatternId = id; return this; }
        public OverrideGraphicSettings SetProjectionLineWeight(int w) { ProjectionLineWeight = w; return this; }
    }

    public partial class View
    {
        TemporaryViewMode? mTempMode;
        public string ViewName => Name;
        public bool CanUseTemporaryVisibilityModes() => !IsTemplate;
        public bool IsInTemporaryViewMode(TemporaryViewMode mode) => mTempMode == mode;
        public void DisableTemporaryViewMode(TemporaryViewMode mode) { if (mTempMode == mode) mTempMode = null; }
    }

    public partial class Wall
    {
        public bool IsStackedWallMember => StackedWallOwnerId != ElementId.InvalidElementId;
        public ElementId StackedWallOwnerId { get; internal set; } = ElementId.InvalidElementId;
        public void Flip() { var old = Flipped; mDoc?.GeometryChanged(this, () => Flipped = old); Flipped = !Flipped; }
    }

    public partial class Part { public bool Excluded { get; set; } }
    public partial class FamilyInstance { public bool Invisible { get; internal set; } }
    public partial class Panel { public Transform Transform => GetTransform(); }
    public partial class Mullion { public LocationCurve LocationCurve => Location as LocationCurve; }

    public partial class WallSweepInfo
    {
        public ElementId ProfileId { get; set; } = ElementId.InvalidElementId;
        public int Id { get; set; }
    }

    public partial class CompoundStructure
    {
        // Regions are the layers (region i = layer i); segments are the n+1 vertical layer
        // boundaries (ids 0..n) and the bottom and top edges (ids n+1, n+2).
        public IList<int> GetSegmentIds() => Enumerable.Range(0, mLayers.Count + 3).ToList();
        public RectangularGridSegmentOrientation GetSegmentOrientation(int segmentId)
            => segmentId <= mLayers.Count ? RectangularGridSegmentOrientation.Vertical : RectangularGridSegmentOrientation.Horizontal;
        public IList<int> GetAdjacentRegions(int segmentId)
            => segmentId > mLayers.Count ? Enumerable.Range(0, mLayers.Count).ToList()
             : new[] { segmentId - 1, segmentId }.Where(r => r >= 0 && r < mLayers.Count).ToList();
        public int GetLayerAssociatedToRegion(int regionId) => regionId;
    }
    public partial class CompoundStructureLayer
    {
        public ElementId DeckProfileId { get; set; } = ElementId.InvalidElementId;
        public bool LayerCapFlag { get; set; } = true;
    }

    public partial class CurtainGrid
    {
        internal readonly List<CurtainCell> mCells = new List<CurtainCell>();
        public ICollection<CurtainCell> GetCurtainCells() => mCells.ToList();
    }
    public partial class CurtainCell
    {
        public CurveArrArray CurveLoops { get; internal set; } = new CurveArrArray();
        public CurveArrArray PlanarizedCurveLoops => CurveLoops;
    }

    public partial class CeilingAndFloor
    {
        public SlabShapeEditor SlabShapeEditor { get; } = new SlabShapeEditor();
        /// <summary>The point straight above/below on the top or bottom face (the slab is flat).</summary>
        public XYZ GetVerticalProjectionPoint(XYZ p, FloorFace face)
        {
            double top = BaseElevation + mOffset;
            return new XYZ(p.X, p.Y, face == FloorFace.Top ? top : top - mThickness);
        }
        public XYZ GetNormalAtVerticalProjectionPoint(XYZ p, FloorFace face) => face == FloorFace.Top ? XYZ.BasisZ : -XYZ.BasisZ;
    }
    public partial class RoofBase { public SlabShapeEditor SlabShapeEditor { get; } = new SlabShapeEditor(); }
    public partial class SlabShapeEditor
    {
        public bool IsEnabled { get; private set; }
    }

    public partial class FootPrintRoof
    {
        internal readonly HashSet<ModelCurve> mSloped = new HashSet<ModelCurve>();
        internal readonly Dictionary<ModelCurve, double> mSlopes = new Dictionary<ModelCurve, double>();
        internal ModelCurveArrArray mProfiles;
        /// <summary>The sketch's model lines, made on the first call and kept, so each call gives the same ones.</summary>
        public ModelCurveArrArray GetProfiles()
        {
            if (mProfiles != null) return mProfiles;
            var r = new ModelCurveArrArray();
            foreach (CurveArray loop in mSketch)
            {
                var a = new ModelCurveArray();
                foreach (var c in loop) a.Append(new ModelLine { mDoc = mDoc, Location = new LocationCurve(c) });
                r.Append(a);
            }
            mProfiles = r;
            return r;
        }
        public bool get_DefinesSlope(ModelCurve c) => mSloped.Contains(c);
        public double get_SlopeAngle(ModelCurve c) => mSlopes.TryGetValue(c, out var a) ? a : 0;
    }
    public partial class ModelCurveArrArray : ObjectArray<ModelCurveArray> { }

    public partial class Extrusion : Element
    {
        public bool IsSolid { get; set; } = true;
        public bool Visible { get; set; } = true;
        public double StartOffset { get; set; }
        public double EndOffset { get; set; } = 1;
        public Sketch Sketch { get; internal set; } = new Sketch();
    }
    public partial class IndependentTag : Element { }
    public partial class ReferencePoint : Element { public XYZ Position { get; set; } = XYZ.Zero; }
    public partial class Sketch : Element
    {
        public CurveArrArray Profile { get; internal set; } = new CurveArrArray();
        public SketchPlane SketchPlane { get; internal set; }
    }
    public partial class SlabEdge : Element { }

    public partial class RevitLinkType
    {
        internal string mPath = "";
        public bool IsNestedLink => false;
        public bool IsExternalFileReference() => true;
        public ExternalFileReference GetExternalFileReference() => new ExternalFileReference(mPath);
    }
    public partial class ExternalFileReference
    {
        readonly string mPath;
        internal ExternalFileReference(string path) { mPath = path; }
        public ModelPath GetPath() => new ModelPath(mPath);
        public ModelPath GetAbsolutePath() => new ModelPath(System.IO.Path.GetFullPath(mPath.Length == 0 ? "." : mPath));
        public ExternalFileReferenceType ExternalFileReferenceType => ExternalFileReferenceType.RevitLink;
    }
    public enum ExternalFileReferenceType { CADLink, DWFMarkup, Decal, KeynoteTable, RevitLink }
    public partial class ModelPath
    {
        readonly string mPath;
        internal ModelPath(string p) { mPath = p; }
        public bool Empty => string.IsNullOrEmpty(mPath);
        public override string ToString() => mPath;
    }
    public static partial class ModelPathUtils
    {
        public static string ConvertModelPathToUserVisiblePath(ModelPath p) => p.ToString();
    }

    public partial class FailureDefinitionId
    {
        public FailureDefinitionId(Guid g) { Guid = g; }
        public Guid Guid { get; }
    }
    public partial class FailureMessageAccessor
    {
        /// <summary>
        /// Every failure gives the same empty-Guid id here, unlike Revit, which gives the id of the
        /// failure's definition.
        /// </summary>
        public FailureDefinitionId GetFailureDefinitionId() => new FailureDefinitionId(Guid.Empty);
    }

    public partial class SolidCurveIntersectionOptions : IDisposable
    {
        public SolidCurveIntersectionMode ResultType { get; set; } = SolidCurveIntersectionMode.CurveSegmentsInside;
        public void Dispose() { }
    }
    /// <summary>
    /// The pieces of a line inside (or outside) a solid, from its crossings of the faces; as in
    /// Revit, a piece lying on a face counts as inside.
    /// </summary>
    public partial class SolidCurveIntersection : IDisposable
    {
        readonly List<Curve> mSegments;
        internal SolidCurveIntersection(List<Curve> s) { mSegments = s; }
        public int SegmentCount => mSegments.Count;
        public Curve GetCurveSegment(int i) => mSegments[i];
        public void Dispose() { }
    }
    public partial class Solid
    {
        public SolidCurveIntersection IntersectWithCurve(Curve curve, SolidCurveIntersectionOptions options)
        {
            XYZ a = curve.GetEndPoint(0), b = curve.GetEndPoint(1);
            var ts = new List<double> { 0, 1 };
            foreach (var f in mFaces)
                if (f.Intersect(Line.CreateBound(a, b), out var r) == SetComparisonResult.Overlap)
                    foreach (var x in r) ts.Add((x.XYZPoint - a).GetLength() / (b - a).GetLength());
            ts = ts.Distinct().OrderBy(t => t).ToList();
            var segs = new List<Curve>();
            for (int i = 0; i + 1 < ts.Count; i++)
            {
                if (ts[i + 1] - ts[i] < 1e-9) continue;
                XYZ m = a + (b - a) * ((ts[i] + ts[i + 1]) / 2);
                bool inside = Contains(m) || mFaces.Any(f => f.Project(m)?.Distance < 1e-9);
                if (inside == (options?.ResultType != SolidCurveIntersectionMode.CurveSegmentsOutside))
                    segs.Add(Line.CreateBound(a + (b - a) * ts[i], a + (b - a) * ts[i + 1]));
            }
            return new SolidCurveIntersection(segs);
        }
        /// <summary>Point inside: a ray along +X crosses the faces an odd number of times.</summary>
        internal bool Contains(XYZ p)
        {
            var ray = Line.CreateBound(p, p + new XYZ(1e5, 1.234e-3, 2.345e-3));
            int n = 0;
            foreach (var f in mFaces) if (f.Intersect(ray, out var r) == SetComparisonResult.Overlap) n += r.Size;
            return n % 2 == 1;
        }
        internal static Solid Box(XYZ min, XYZ max)
        {
            var loop = new CurveLoop();
            XYZ[] c = { new XYZ(min.X, min.Y, min.Z), new XYZ(max.X, min.Y, min.Z), new XYZ(max.X, max.Y, min.Z), new XYZ(min.X, max.Y, min.Z) };
            for (int i = 0; i < 4; i++) loop.Append(Line.CreateBound(c[i], c[(i + 1) % 4]));
            return Extrude(new[] { loop }, XYZ.BasisZ, max.Z - min.Z);
        }
        internal Solid Reversed()
        {
            var s = new Solid();
            foreach (var f in mFaces) s.mFaces.Add(new PlanarFace(f.mLoops.Select(l => l.AsEnumerable().Reverse().ToList()).ToList()));
            return s;
        }
    }

    /// <summary>
    /// Booleans of solids. The difference of solids made of axis-aligned boxes is exact (a wall
    /// less the openings cut in it, the wall without its openings less the wall with them), and so
    /// is every boolean of solids of extruded planar profiles (every face horizontal or vertical:
    /// walls, grid boxes, slabs), slab by slab as plan regions. Others, plainly: the common part
    /// is the overlap of the two boxes; union and difference keep both solids' faces with the
    /// common part's faces reversed, so that volumes come out right for box-like solids.
    /// </summary>
    public static partial class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid a, Solid b, BooleanOperationsType type)
        {
            List<XYZ[]> boxesA = a.Boxes(), boxesB = b.Boxes();
            if (type == BooleanOperationsType.Difference && boxesA != null && boxesB != null)
                return Solid.FromBoxes(boxesA.SelectMany(x => boxesB.Aggregate((IEnumerable<XYZ[]>)new[] { x }, (rest, y) => rest.SelectMany(r => Solid.Subtract(r, y)).ToList())).ToList());
            var stackA = a.Stack(); var stackB = stackA == null ? null : b.Stack();
            if (stackA != null && stackB != null)
                return Solid.FromStack(AModeler.SlabStack.combine(stackA, stackB, (int)type), a.Arcs().Concat(b.Arcs()).ToList());
            var ba = a.GetBoundingBox(); var bb = b.GetBoundingBox();
            XYZ min = new XYZ(Math.Max(ba.Min.X, bb.Min.X), Math.Max(ba.Min.Y, bb.Min.Y), Math.Max(ba.Min.Z, bb.Min.Z));
            XYZ max = new XYZ(Math.Min(ba.Max.X, bb.Max.X), Math.Min(ba.Max.Y, bb.Max.Y), Math.Min(ba.Max.Z, bb.Max.Z));
            bool overlap = min.X < max.X && min.Y < max.Y && min.Z < max.Z;
            var common = overlap ? Solid.Box(min, max) : new Solid();
            var r = new Solid();
            switch (type)
            {
                case BooleanOperationsType.Intersect: r.mFaces.AddRange(common.mFaces); break;
                case BooleanOperationsType.Union: r.mFaces.AddRange(a.mFaces); r.mFaces.AddRange(b.mFaces); r.mFaces.AddRange(common.Reversed().mFaces); break;
                case BooleanOperationsType.Difference: r.mFaces.AddRange(a.mFaces); r.mFaces.AddRange(common.Reversed().mFaces); break;
            }
            return r;
        }
        public static void ExecuteBooleanOperationModifyingOriginalSolid(Solid original, Solid tool, BooleanOperationsType type)
        {
            var r = ExecuteBooleanOperation(original, tool, type);
            original.mFaces.Clear(); original.mFaces.AddRange(r.mFaces); original.mBoxes = r.mBoxes;
        }
    }

    public static partial class SolidSolidCutUtils
    {
        /// <summary>
        /// Always empty in this stub, unlike Revit, which returns the elements whose solids cut
        /// this one.
        /// </summary>
        public static ICollection<ElementId> GetCuttingSolids(Element e) => new List<ElementId>();
    }

    public partial class FormatOptions { public UnitSymbolType UnitSymbol { get; set; } = UnitSymbolType.UST_M; }
    public static partial class LabelUtils { public static string GetLabelFor(UnitSymbolType s) => s == UnitSymbolType.UST_NONE ? "" : s.ToString().Substring(4).ToLowerInvariant().Replace("_sup_", "^"); }

    public partial class BoundingBoxIntersectsFilter : ElementFilter
    {
        readonly Outline mOutline; readonly double mTol;
        public BoundingBoxIntersectsFilter(Outline o) : this(o, 0) { }
        public BoundingBoxIntersectsFilter(Outline o, double tolerance) : base(false) { mOutline = o; mTol = tolerance; }
        public BoundingBoxIntersectsFilter(Outline o, bool inverted) : base(inverted) { mOutline = o; }
        protected override bool Test(Element e)
        {
            var b = e.get_BoundingBox(null);
            if (b == null) return false;
            XYZ mn = mOutline.MinimumPoint, mx = mOutline.MaximumPoint;
            return b.Min.X <= mx.X + mTol && mn.X <= b.Max.X + mTol && b.Min.Y <= mx.Y + mTol && mn.Y <= b.Max.Y + mTol && b.Min.Z <= mx.Z + mTol && mn.Z <= b.Max.Z + mTol;
        }
    }
    public partial class Outline
    {
        public Outline(XYZ min, XYZ max) { MinimumPoint = min; MaximumPoint = max; }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public bool Contains(XYZ p, double tol) => p.X >= MinimumPoint.X - tol && p.X <= MaximumPoint.X + tol && p.Y >= MinimumPoint.Y - tol && p.Y <= MaximumPoint.Y + tol && p.Z >= MinimumPoint.Z - tol && p.Z <= MaximumPoint.Z + tol;
    }

    public partial class AnnotationSymbol
    {
        public AnnotationSymbolType AnnotationSymbolType { get => mDoc.GetElement(mTypeId) as AnnotationSymbolType; set => ChangeTypeId(value.Id); }
        readonly List<Leader> mLeaders = new List<Leader>();
        public void addLeader() => mLeaders.Add(new Leader { End = (Location as LocationPoint)?.Point, Elbow = (Location as LocationPoint)?.Point });
        public void removeLeader() { if (mLeaders.Count > 0) mLeaders.RemoveAt(mLeaders.Count - 1); }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Railing { public bool HasHost => HostId != ElementId.InvalidElementId; }
    public partial class Stairs { public int ActualTreadsNumber { get; internal set; } }
    public partial class StairsRun : Element
    {
        internal CurveLoop mFootprint = new CurveLoop(), mPath = new CurveLoop();
        public CurveLoop GetFootprintBoundary() => mFootprint;
        public CurveLoop GetStairsPath() => mPath;
    }
    public partial class StairsLanding : Element
    {
        public double Thickness { get; internal set; }
        internal CurveLoop mFootprint = new CurveLoop(), mPath = new CurveLoop();
        public CurveLoop GetFootprintBoundary() => mFootprint;
        public CurveLoop GetStairsPath() => mPath;
    }
}

namespace Autodesk.Revit.DB.Structure
{
    public partial class Truss { public FamilySymbol TrussType => mDoc.GetElement(mTypeId) as FamilySymbol; }
}

namespace Autodesk.Revit.DB
{
    public enum ViewFamily { Invalid, ThreeDimensional, FloorPlan, CeilingPlan, Section, Elevation, Drafting, Schedule }
    public partial class ViewFamilyType : ElementType { public ViewFamily ViewFamily { get; internal set; } }

    /// <summary>Moves elements: a rotation about an axis of their location point or curve.</summary>
    public static partial class ElementTransformUtils
    {
        public static void RotateElement(Document doc, ElementId id, Line axis, double angle)
        {
            var e = doc.GetElement(id);
            var t = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            switch (e?.Location)
            {
                case LocationPoint lp: { var old = (lp.Point, lp.Rotation); doc.GeometryChanged(e, () => { lp.Point = old.Item1; lp.Rotation = old.Item2; }); lp.Point = t.OfPoint(lp.Point); lp.Rotation += angle; break; }
                case LocationCurve lc: { var old = lc.Curve; doc.GeometryChanged(e, () => lc.Curve = old); lc.Curve = lc.Curve.CreateTransformed(t); break; }
            }
            if (e is FamilyInstance fi) { fi.FacingOrientation = t.OfVector(fi.FacingOrientation); fi.HandOrientation = t.OfVector(fi.HandOrientation); }
        }
    }

    /// <summary>Adaptive components: an instance with one placement point (a reference point) per symbol.</summary>
    public static partial class AdaptiveComponentInstanceUtils
    {
        public static FamilyInstance CreateAdaptiveComponentInstance(Document doc, FamilySymbol symbol)
        {
            var f = doc.Create.NewFamilyInstance(XYZ.Zero, symbol, Structure.StructuralType.NonStructural);
            var p = doc.Add(new ReferencePoint(), BuiltInCategory.INVALID);
            p.mName = "Adaptive Point 1"; f.mPlacementPoints.Add(p.Id);
            return f;
        }
        public static IList<ElementId> GetInstancePointElementRefIds(FamilyInstance instance) => instance.mPlacementPoints.ToList();
    }
    public partial class FamilyInstance { internal readonly List<ElementId> mPlacementPoints = new List<ElementId>(); }
}

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>An element that only holds extensible-storage entities.</summary>
    public partial class DataStorage : Element
    {
        public static DataStorage Create(Document doc) => doc.Add(new DataStorage(), BuiltInCategory.INVALID);
    }
}
