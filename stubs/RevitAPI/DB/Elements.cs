// Revit API stand-in: Autodesk.Revit.DB element kinds (levels, walls, floors, roofs, ceilings,
// families and instances, materials, views, groups, openings, model/detail curves, ...).
// Geometry is built plainly: walls, floors and roofs are extrusions of their sketch; a door or window
// in a wall is the box of its type's width and height, cut out of the wall.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public abstract partial class Location
    {
        internal Element mOwner;
    }
    public partial class LocationCurve : Location
    {
        internal LocationCurve(Curve c) { Curve = c; }
        public Curve Curve { get; set; }
    }
    public partial class LocationPoint : Location
    {
        internal LocationPoint(XYZ p) { Point = p; }
        public XYZ Point { get; set; }
        public double Rotation { get; internal set; }
    }

    public partial class ElementType : Element
    {
        public string FamilyName { get; internal set; } = "";
        /// <summary>
        /// The name is not checked, so a name another type already uses is accepted here. Revit's
        /// Duplicate throws an ArgumentException for such a name.
        /// </summary>
        public virtual ElementType Duplicate(string name)
        {
            var t = (ElementType)MemberwiseClone();
            typeof(Element).GetField("mParams", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .SetValue(t, new List<Parameter>());
            mDoc.Add(t, Category?.BuiltInCategory ?? BuiltInCategory.INVALID);
            t.mName = name;
            foreach (var p in mParams) t.AddParameter(p.Definition, p.mValue, p.IsReadOnly);
            if (t is FamilySymbol s) s.Family?.mSymbols.Add(t.Id);
            return t;
        }
    }

    public partial class Level : Element
    {
        public double Elevation { get => get_Parameter(BuiltInParameter.LEVEL_ELEV)?.AsDouble() ?? 0; set => SetBuiltIn(BuiltInParameter.LEVEL_ELEV, value); }
        public double ProjectElevation => Elevation;
        public static Level Create(Document doc, double elevation) { var l = doc.Add(new Level(), BuiltInCategory.OST_Levels); l.Elevation = elevation; l.mName = "Level " + elevation; return l; }
    }

    public partial class HostObjAttributes : ElementType
    {
        internal CompoundStructure mStructure;
        /// <summary>A copy of the type's structure: a change of it reaches the type by SetCompoundStructure.</summary>
        public CompoundStructure GetCompoundStructure() => mStructure?.Copy();
        public void SetCompoundStructure(CompoundStructure structure)
        {
            var old = mStructure;
            bool modified = mDoc.mModified.Contains(Id);
            mStructure = structure.Copy();
            // undone, the type is no longer among the transaction's changes
            mDoc.Changed(this, () => { mStructure = old; if (!modified) mDoc.mModified.Remove(Id); });
        }
    }
    public partial class WallType : HostObjAttributes
    {
        public WallKind Kind { get; internal set; } = WallKind.Basic;
        public double Width => mStructure?.GetWidth() ?? get_Parameter(BuiltInParameter.WALL_ATTR_WIDTH_PARAM)?.AsDouble() ?? 0;
        public WallFunction Function { get; set; } = WallFunction.Interior;
    }
    public partial class FloorType : HostObjAttributes { }
    public partial class CeilingType : HostObjAttributes { }
    public partial class RoofType : HostObjAttributes { }

    public partial class HostObject : Element
    {
        /// <summary>
        /// All four flags are ignored, and every family instance or opening hosted by this element
        /// is returned. Revit includes or leaves out rectangular openings, shadows and embedded
        /// walls as the flags say.
        /// </summary>
        public IList<ElementId> FindInserts(bool addRectOpenings, bool includeShadows, bool includeEmbeddedWalls, bool includeSharedEmbeddedInserts)
            => mDoc.mElements.Values.Where(e => e is FamilyInstance fi && fi.Host == this || e is Opening o && o.Host == this).Select(e => e.Id).ToList();
        internal double BaseElevation => (mDoc.GetElement(LevelId) as Level)?.Elevation ?? 0;
        /// <summary>
        /// As Revit gives them, a face of the host that bounds its outer layer has that layer's material:
        /// side is +1 for a face on the side of the type's first layer, -1 on its last layer's, else 0.
        /// </summary>
        internal GeometryElement Paint(GeometryElement g, Func<Face, int> side)
        {
            var layers = (mDoc.GetElement(mTypeId) as HostObjAttributes)?.GetCompoundStructure()?.GetLayers();
            if (layers == null || layers.Count == 0) return g;
            foreach (var f in g.OfType<Solid>().SelectMany(s => s.mFaces))
            {
                int at = side(f);
                if (at != 0) f.MaterialElementId = (f.mWhole ?? f).MaterialElementId = layers[at > 0 ? 0 : layers.Count - 1].MaterialId;
            }
            return g;
        }
    }

    public partial class Wall : HostObject
    {
        public WallType WallType { get => mDoc.GetElement(mTypeId) as WallType; set => ChangeTypeId(value.Id); }
        public double Width => WallType?.Width ?? 0;
        public bool Flipped { get; internal set; }
        public bool IsStackedWall => WallType?.Kind == WallKind.Stacked;
        public XYZ Orientation { get { var c = (Location as LocationCurve)?.Curve; if (c == null) return XYZ.BasisY; XYZ d = (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize(); var o = new XYZ(d.Y, -d.X, 0); return Flipped ? -o : o; } }
        public CurtainGrid CurtainGrid { get; internal set; }
        public Structure.StructuralWallUsage StructuralUsage { get; set; }
        public double Height => get_Parameter(BuiltInParameter.WALL_USER_HEIGHT_PARAM)?.AsDouble() ?? 0;
        /// <summary>
        /// The structural flag is ignored. The type is the first WallType in the document's element
        /// table rather than Revit's default wall type, and the height is a fixed 10 feet.
        /// </summary>
        public static Wall Create(Document doc, Curve curve, ElementId levelId, bool structural)
        {
            var w = doc.Add(new Wall { LevelId = levelId, Location = new LocationCurve(curve) }, BuiltInCategory.OST_Walls);
            w.mTypeId = doc.mElements.Values.OfType<WallType>().FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
            w.InitParameters(10, 0);
            return w;
        }
        internal void InitParameters(double height, double baseOffset)
        {
            SetBuiltIn(BuiltInParameter.WALL_USER_HEIGHT_PARAM, height);
            SetBuiltIn(BuiltInParameter.WALL_BASE_OFFSET, baseOffset);
            SetBuiltIn(BuiltInParameter.WALL_BASE_CONSTRAINT, LevelId);
            SetBuiltIn(BuiltInParameter.WALL_ATTR_ROOM_BOUNDING, 1);
            AddComputed(BuiltInParameter.CURVE_ELEM_LENGTH, StorageType.Double, () => (Location as LocationCurve)?.Curve.Length ?? 0);
            AddComputed(BuiltInParameter.HOST_AREA_COMPUTED, StorageType.Double, () => ((Location as LocationCurve)?.Curve.Length ?? 0) * Height);
        }
        /// <summary>
        /// The wall as a box: its location curve offset by half its width, extruded by its height,
        /// less the openings its doors and windows cut in it.
        /// </summary>
        public override GeometryElement get_Geometry(Options options)
        {
            // The options are ignored here, as in the other geometry overrides, so detail level
            // and view change nothing, unlike in Revit.
            var solid = Slab(0, 1).OfType<Solid>().FirstOrDefault();
            if (solid == null) return new GeometryElement();
            foreach (var opening in FindInserts(true, false, false, false).Select(id => mDoc.GetElement(id) as FamilyInstance).Select(i => i?.OpeningBox()).Where(b => b != null))
                solid = BooleanOperationsUtils.ExecuteBooleanOperation(solid, opening, BooleanOperationsType.Difference);
            // Its exterior side (right of its curve, as Orientation) the first layer's, its interior side the last layer's.
            var c = (Location as LocationCurve).Curve;
            return Paint(new GeometryElement(solid), f =>
            {
                XYZ d = c.ComputeDerivatives(c.Project(f.mLoops[0][0]).Parameter, false).BasisX.Normalize(), n = f.mNormal;
                double right = n.X * d.Y - n.Y * d.X;
                return right > 0.9 ? 1 : right < -0.9 ? -1 : 0;
            });
        }
        /// <summary>The part of the box between the fractions a and b of its width, counted from the exterior face.</summary>
        internal GeometryElement Slab(double a, double b)
        {
            var c = (Location as LocationCurve)?.Curve;
            if (c == null) return new GeometryElement();
            double z = BaseElevation + (get_Parameter(BuiltInParameter.WALL_BASE_OFFSET)?.AsDouble() ?? 0), h = Height, w = Math.Max(Width, 1e-3) / 2;
            var pts = c.Tessellate().Select(p => new XYZ(p.X, p.Y, z)).ToList();
            XYZ Side(int i, double s)
            {
                // Along an arc the sides are offset along its radius (its ends radial, as a curved wall's).
                XYZ d = c is Arc arc ? arc.Normal.CrossProduct(pts[i] - new XYZ(arc.Center.X, arc.Center.Y, z)).Normalize() : (pts[Math.Min(i + 1, pts.Count - 1)] - pts[Math.Max(i - 1, 0)]).Normalize();
                return pts[i] + new XYZ(d.Y, -d.X, 0) * s;
            }
            var ring = Enumerable.Range(0, pts.Count).Select(i => Side(i, w - 2 * w * a)).Concat(Enumerable.Range(0, pts.Count).Reverse().Select(i => Side(i, w - 2 * w * b))).ToList();
            var loop = new CurveLoop();
            int n = pts.Count;
            if (c is Arc)
            {
                // Its sides arcs (through their ends and midpoints), its ends lines.
                loop.Append(Arc.Create(ring[0], ring[n - 1], ring[n / 2]));
                loop.Append(Line.CreateBound(ring[n - 1], ring[n]));
                loop.Append(Arc.Create(ring[n], ring[2 * n - 1], ring[2 * n - 1 - n / 2]));
                loop.Append(Line.CreateBound(ring[2 * n - 1], ring[0]));
            }
            else
                for (int i = 0; i < ring.Count; i++) loop.Append(Line.CreateBound(ring[i], ring[(i + 1) % ring.Count]));
            return new GeometryElement(Solid.Extrude(new[] { loop }, XYZ.BasisZ, h));
        }
    }

    /// <summary>Floors, ceilings, roofs: a sketch of closed loops extruded by a thickness.</summary>
    public partial class CeilingAndFloor : HostObject
    {
        internal CurveArrArray mSketch = new CurveArrArray();
        internal double mThickness = 0.5;
        internal double mOffset;
        internal CurveArrArray Sketch => mSketch;
        /// <summary>Its top the first layer's material, its underside the last layer's.</summary>
        public override GeometryElement get_Geometry(Options options) => Paint(Slab(0, 1), f => f.mNormal.Z > 0.9 ? 1 : f.mNormal.Z < -0.9 ? -1 : 0);
        /// <summary>
        /// The part of the slab between the fractions a and b of its thickness, counted from the top:
        /// a floor's offset is its top, a ceiling's its underside.
        /// </summary>
        internal GeometryElement Slab(double a, double b) => Slab(mSketch, BaseElevation + mOffset + (this is Ceiling ? mThickness : 0), mThickness, a, b);
        /// <summary>The part of a sketch extruded down from top by thickness, between the fractions a and b of it from the top.</summary>
        internal static GeometryElement Slab(CurveArrArray sketch, double top, double thickness, double a, double b)
        {
            if (sketch.IsEmpty) return new GeometryElement();
            var t = Transform.CreateTranslation(new XYZ(0, 0, top - thickness * b));
            var loops = sketch.Select(l => CurveLoop.Create(l.Select(c => c.CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, -c.GetEndPoint(0).Z))).CreateTransformed(t)).ToList())).ToList();
            return new GeometryElement(Solid.Extrude(loops, XYZ.BasisZ, thickness * (b - a)));
        }
        internal double SketchArea() => SketchArea(mSketch);
        internal static double SketchArea(CurveArrArray sketch)
        {
            double a = 0;
            foreach (CurveArray loop in sketch)
            {
                var pts = loop.SelectMany(c => c.Tessellate().Take(c.Tessellate().Count - 1)).ToList();
                double s = 0; for (int i = 0; i < pts.Count; i++) s += pts[i].X * pts[(i + 1) % pts.Count].Y - pts[(i + 1) % pts.Count].X * pts[i].Y;
                a += s / 2;
            }
            return Math.Abs(a);
        }
    }
    public partial class Floor : CeilingAndFloor
    {
        public FloorType FloorType { get => mDoc.GetElement(mTypeId) as FloorType; set => ChangeTypeId(value.Id); }
    }
    public partial class Ceiling : CeilingAndFloor { }
    /// <summary>A roof: its footprint sketch at its level (and offset), flat, its type's thickness thick.</summary>
    public partial class RoofBase : HostObject
    {
        internal CurveArrArray mSketch = new CurveArrArray();
        public RoofType RoofType { get => mDoc.GetElement(mTypeId) as RoofType; set => ChangeTypeId(value.Id); }
        /// <summary>Only a curtain (glazing) roof, whose type has no layers, has curtain grids.</summary>
        public CurtainGridSet CurtainGrids => RoofType?.GetCompoundStructure() != null ? null : new CurtainGridSet();
        public override GeometryElement get_Geometry(Options options) => Slab(0, 1);
        /// <summary>The part of the roof between the fractions a and b of its thickness, counted from the top.</summary>
        internal GeometryElement Slab(double a, double b)
        {
            double thickness = RoofType?.GetCompoundStructure()?.GetWidth() ?? 0;
            return CeilingAndFloor.Slab(mSketch, BaseElevation + (get_Parameter(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM)?.AsDouble() ?? 0) + thickness, thickness, a, b);
        }
    }
    public partial class FootPrintRoof : RoofBase { }
    public partial class ExtrusionRoof : RoofBase { }

    public partial class Family : Element
    {
        internal readonly List<ElementId> mSymbols = new List<ElementId>();
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId>(mSymbols);
        internal Category mFamilyCategory;
        /// <summary>The instance parameters each instance of the family gets, with their values as loaded.</summary>
        internal readonly List<Tuple<Definition, object>> mInstanceParams = new List<Tuple<Definition, object>>();
        internal void AddInstanceParameters(Element instance) { foreach (var p in mInstanceParams) instance.AddParameter(p.Item1, p.Item2); }
        public bool IsInPlace { get; internal set; }
        /// <summary>
        /// Always true here, while in Revit some families cannot be opened for editing and report
        /// false.
        /// </summary>
        public bool IsEditable => true;
    }

    public partial class FamilySymbol : ElementType
    {
        internal GeometryElement mGeometry;
        public Family Family => mDoc.GetElement(mFamilyId) as Family;
        internal ElementId mFamilyId = ElementId.InvalidElementId;
        /// <summary>
        /// Every symbol starts and stays active here. In Revit a symbol not yet placed may be
        /// inactive and must be activated, inside a transaction, before instances of it are
        /// created.
        /// </summary>
        public bool IsActive { get; private set; } = true;
        public void Activate() => IsActive = true;
        public override GeometryElement get_Geometry(Options options) => mGeometry;
    }
    public partial class AnnotationSymbolType : FamilySymbol { }

    public partial class Instance : Element
    {
        public Transform GetTransform()
        {
            var t = Transform.Identity;
            // Only the point and the rotation about Z make up the transform. The hand and facing
            // flips do not mirror it, as they do in the transform Revit gives.
            if (Location is LocationPoint lp) { t = Transform.CreateRotation(XYZ.BasisZ, lp.Rotation); t.Origin = lp.Point; }
            return t;
        }
        public Transform GetTotalTransform() => GetTransform();
    }

    public partial class FamilyInstance : Instance
    {
        internal Element mHost;
        public FamilySymbol Symbol { get => mDoc.GetElement(mTypeId) as FamilySymbol; set => ChangeTypeId(value.Id); }
        public Element Host => mHost;
        public Reference HostFace { get; internal set; }
        public Element SuperComponent { get; internal set; }
        public ICollection<ElementId> GetSubComponentIds() => mDoc.mElements.Values.OfType<FamilyInstance>().Where(f => f.SuperComponent == this).Select(f => f.Id).ToList();
        public XYZ FacingOrientation { get; internal set; } = XYZ.BasisY;
        public XYZ HandOrientation { get; internal set; } = XYZ.BasisX;
        public bool FacingFlipped { get; internal set; }
        public bool HandFlipped { get; internal set; }
        public Architecture.Room Room => FromRoom ?? ToRoom;
        public Architecture.Room FromRoom { get; internal set; }
        public Architecture.Room ToRoom { get; internal set; }
        public Structure.StructuralType StructuralType { get; internal set; } = Structure.StructuralType.NonStructural;
        public Structure.StructuralInstanceUsage StructuralUsage { get; set; } = Structure.StructuralInstanceUsage.Undefined;
        public override GeometryElement get_Geometry(Options options)
        {
            var g = Symbol?.get_Geometry(options);
            if (g == null && OpeningBox() is Solid box) return new GeometryElement(box);
            return g == null ? null : new GeometryElement(new GeometryInstance(g, GetTransform()));
        }
        /// <summary>
        /// A door or window in a wall, without geometry of its own: the box its type's width and
        /// height take through the wall, centred on its point and standing on it; else null.
        /// </summary>
        internal Solid OpeningBox()
        {
            double Size(BuiltInParameter door, BuiltInParameter window) =>
                (get_Parameter(door) ?? Symbol?.get_Parameter(door) ?? get_Parameter(window) ?? Symbol?.get_Parameter(window))?.AsDouble() ?? 0;
            double width = Size(BuiltInParameter.DOOR_WIDTH, BuiltInParameter.WINDOW_WIDTH), height = Size(BuiltInParameter.DOOR_HEIGHT, BuiltInParameter.WINDOW_HEIGHT);
            if (!(mHost is Wall wall) || !(Location is LocationPoint lp) || !((wall.Location as LocationCurve)?.Curve is Curve c) || width <= 0 || height <= 0) return null;
            XYZ d = (c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize(), n = new XYZ(d.Y, -d.X, 0) * (wall.Width / 2), p = lp.Point;
            d = d * (width / 2);
            var loop = new CurveLoop();
            XYZ[] corners = { p - d - n, p + d - n, p + d + n, p - d + n };
            for (int i = 0; i < 4; i++) loop.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            return Solid.Extrude(new[] { loop }, XYZ.BasisZ, height);
        }
    }
    public partial class Panel : FamilyInstance { }
    public partial class Mullion : FamilyInstance { }
    public partial class AnnotationSymbol : FamilyInstance
    {
        public IList<Leader> GetLeaders() => mLeaders.ToList();
    }
    public partial class Leader
    {
        public XYZ End { get; set; }
        public XYZ Elbow { get; set; }
    }

    public partial class Material : Element
    {
        public Color Color { get; set; } = new Color(128, 128, 128);
        public string MaterialClass { get; set; } = "";
        /// <summary>
        /// Neither Create nor Duplicate checks the name, whereas Revit throws when a material of
        /// that name already exists.
        /// </summary>
        public static ElementId Create(Document doc, string name) { var m = doc.Add(new Material(), BuiltInCategory.OST_Materials); m.mName = name; return m.Id; }
        public Material Duplicate(string name) { var m = mDoc.Add(new Material { Color = Color, MaterialClass = MaterialClass }, BuiltInCategory.OST_Materials); m.mName = name; return m; }
    }

    public partial class View : Element
    {
        public ViewType ViewType { get; internal set; } = ViewType.FloorPlan;
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.Wireframe;
        public int Scale { get; set; } = 100;
        /// <summary>As in Revit, a view's scale is also its built-in VIEW_SCALE parameter.</summary>
        public View() { AddComputed(BuiltInParameter.VIEW_SCALE, StorageType.Integer, () => Scale); }
        public bool IsTemplate { get; internal set; }
        public bool CanBePrinted => !IsTemplate;
        public Level GenLevel => mDoc.GetElement(LevelId) as Level;
        public SketchPlane SketchPlane { get; set; }
        public XYZ ViewDirection { get; internal set; } = XYZ.BasisZ;
        public XYZ UpDirection { get; internal set; } = XYZ.BasisY;
        public XYZ RightDirection { get; internal set; } = XYZ.BasisX;
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public BoundingBoxXYZ CropBox { get; set; }
        public bool CropBoxActive { get; set; }
        readonly HashSet<ElementId> mHidden = new HashSet<ElementId>();
        readonly HashSet<int> mHiddenCategories = new HashSet<int>();
        readonly Dictionary<ElementId, OverrideGraphicSettings> mOverrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        /// <summary>Hides or shows elements in the view: a change of the view, journaled as such.</summary>
        public void HideElements(ICollection<ElementId> ids) => SetHidden(ids, true);
        public void UnhideElements(ICollection<ElementId> ids) => SetHidden(ids, false);
        void SetHidden(ICollection<ElementId> ids, bool hide)
        {
            var old = mHidden.ToList();
            mDoc?.Changed(this, () => { mHidden.Clear(); mHidden.UnionWith(old); });
            foreach (var i in ids) if (hide) mHidden.Add(i); else mHidden.Remove(i);
        }
        /// <summary>
        /// Unlike hiding just above, overrides are not recorded for undo here. In Revit both are
        /// changes to the view made within a transaction.
        /// </summary>
        public void SetElementOverrides(ElementId id, OverrideGraphicSettings o) => mOverrides[id] = o;
        public OverrideGraphicSettings GetElementOverrides(ElementId id) => mOverrides.TryGetValue(id, out var o) ? o : new OverrideGraphicSettings();
        public bool IsHidden(ElementId id) => mHidden.Contains(id);
    }
    public enum TemporaryViewMode { TemporaryHideIsolate, RevealHiddenElements, WorksharingDisplay }
    public partial class ViewPlan : View { }
    public partial class View3D : View
    {
        /// <summary>
        /// Fixed at false here, while Revit's perspective 3D views report true.
        /// </summary>
        public bool IsPerspective => false;
        public static View3D CreateIsometric(Document doc, ElementId viewFamilyTypeId)
        {
            // The view family type id is ignored.
            var v = doc.Add(new View3D { ViewType = ViewType.ThreeD, ViewDirection = new XYZ(-1, 1, -1).Normalize() }, BuiltInCategory.OST_Views);
            v.mName = "{3D}"; return v;
        }
        public bool IsSectionBoxActive { get; set; }
    }
    public partial class ViewOrientation3D
    {
        public ViewOrientation3D(XYZ eye, XYZ up, XYZ forward) { EyePosition = eye; UpDirection = up; ForwardDirection = forward; }
        public XYZ EyePosition { get; }
        public XYZ UpDirection { get; }
        public XYZ ForwardDirection { get; }
    }
    public partial class TableView : View { }
    public partial class ViewSchedule : TableView { }

    public partial class OverrideGraphicSettings : APIObject
    {
        public Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public Color SurfaceForegroundPatternColor { get; private set; } = Color.InvalidColorValue;
        public bool Halftone { get; private set; }
        public OverrideGraphicSettings SetProjectionLineColor(Color c) { ProjectionLineColor = c; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color c) { SurfaceForegroundPatternColor = c; return this; }
    }

    public partial class Color
    {
        public static Color InvalidColorValue => new Color(0, 0, 0) { IsValid = false };
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public bool IsValid { get; private set; } = true;
    }

    public partial class GroupType : ElementType
    {
        public GroupSet Groups { get { var s = new GroupSet(); foreach (var g in mDoc.mElements.Values.OfType<Group>().Where(g => g.mTypeId == Id)) s.Insert(g); return s; } }
    }
    public partial class Group : Element
    {
        internal readonly List<ElementId> mMembers = new List<ElementId>();
        public GroupType GroupType { get => mDoc.GetElement(mTypeId) as GroupType; set => ChangeTypeId(value.Id); }
        public IList<ElementId> GetMemberIds() => mMembers.ToList();
    }

    public partial class Opening : Element
    {
        internal CurveArray mBoundary = new CurveArray();
        public Element Host { get; internal set; }
        public CurveArray BoundaryCurves => mBoundary;
        public bool IsRectBoundary { get; internal set; }
        public IList<XYZ> BoundaryRect { get; internal set; }
    }

    public partial class CurveElement : Element
    {
        public Curve GeometryCurve { get => (Location as LocationCurve)?.Curve; set { if (Location is LocationCurve lc) lc.Curve = value; else Location = new LocationCurve(value); } }
        public SketchPlane SketchPlane { get; set; }
        public override GeometryElement get_Geometry(Options options) => new GeometryElement(GeometryCurve);
    }
    public partial class ModelCurve : CurveElement { }
    public partial class ModelLine : ModelCurve { }
    public partial class ModelArc : ModelCurve { }
    public partial class DetailCurve : CurveElement { }
    public partial class DetailLine : DetailCurve { }
    public partial class DetailArc : DetailCurve { }
    public partial class GraphicsStyle : Element { }

    public partial class SketchPlane : Element
    {
        internal Plane mPlane;
        public static SketchPlane Create(Document doc, Plane plane) { var s = doc.Add(new SketchPlane { mPlane = plane }, BuiltInCategory.INVALID); return s; }
        public Plane GetPlane() => mPlane;
    }
    public partial class ReferencePlane : Element
    {
        public XYZ BubbleEnd { get; internal set; } = XYZ.Zero;
        public XYZ Normal { get; internal set; } = XYZ.BasisY;
        public Plane GetPlane() => Plane.CreateByNormalAndOrigin(Normal, BubbleEnd);
    }

    public partial class Part : Element
    {
        internal readonly List<LinkElementId> mSources = new List<LinkElementId>();
        public ICollection<LinkElementId> GetSourceElementIds() => mSources.ToList();
        public ElementId OriginalCategoryId { get; internal set; } = ElementId.InvalidElementId;
        internal Func<GeometryElement> mShape;
        /// <summary>The part's share of its host's geometry (its layer).</summary>
        public override GeometryElement get_Geometry(Options options) => mShape?.Invoke() ?? new GeometryElement();
    }
    public partial class LinkElementId
    {
        public LinkElementId(ElementId hostId) { HostElementId = hostId; }
        public ElementId HostElementId { get; }
        public ElementId LinkedElementId => ElementId.InvalidElementId;
    }
    /// <summary>Parts made from an element: the part list of an element, found in the document.</summary>
    public static partial class PartUtils
    {
        public static bool HasAssociatedParts(Document doc, ElementId id) => GetAssociatedParts(doc, id, true, true).Count > 0;
        /// <summary>
        /// Both flags are ignored, and every part whose sources include the id is returned.
        /// </summary>
        public static ICollection<ElementId> GetAssociatedParts(Document doc, ElementId id, bool includePartsWithAssociatedParts, bool includeAllChildren)
            => doc.mElements.Values.OfType<Part>().Where(p => p.mSources.Any(s => s.HostElementId == id)).Select(p => p.Id).ToList();
        public static bool IsMergedPart(Part p) => p.mSources.Count > 1;
        public static bool AreElementsValidForCreateParts(Document doc, ICollection<ElementId> ids) => ids.All(i => doc.GetElement(i) is HostObject);
        public static void CreateParts(Document doc, ICollection<ElementId> ids)
        {
            foreach (var id in ids)
            {
                // One part per layer of the host's structure, with the layer's material and its share of
                // the host's geometry (walls counted from the exterior face, slabs from the top).
                var host = doc.GetElement(id);
                var layers = (doc.GetElement(host.GetTypeId()) as HostObjAttributes)?.GetCompoundStructure()?.GetLayers() ?? new List<CompoundStructureLayer>();
                double total = layers.Sum(l => l.Width), at = 0;
                foreach (var layer in layers.Count > 0 && total > 0 ? layers : new List<CompoundStructureLayer> { null })
                {
                    var p = doc.Add(new Part { OriginalCategoryId = host.Category?.Id ?? ElementId.InvalidElementId, LevelId = host.LevelId }, BuiltInCategory.OST_Parts);
                    p.mSources.Add(new LinkElementId(id)); p.mName = host.Name;
                    p.SetBuiltIn(BuiltInParameter.DPART_MATERIAL_BY_ORIGINAL, 1);
                    p.SetBuiltIn(BuiltInParameter.DPART_IS_USED_IN_QUANTITY_TAKEOFF, 1);
                    double a = layer == null ? 0 : at / total, b = layer == null ? 1 : (at += layer.Width) / total;
                    p.mShape = () => host is Wall w ? w.Slab(a, b) : host is CeilingAndFloor c ? c.Slab(a, b) : host is RoofBase r ? r.Slab(a, b) : host.get_Geometry(new Options());
                    if (layer != null) p.SetBuiltIn(BuiltInParameter.ELEMENT_MATERIAL_PARAM, layer.MaterialId);
                }
            }
        }
    }

    public partial class ProjectInfo : Element
    {
        /// <summary>
        /// These are plain properties here. In Revit the project number and status are the
        /// element's PROJECT_NUMBER and PROJECT_STATUS parameters, which these properties read and
        /// write.
        /// </summary>
        public string Number { get; set; } = "";
        public string Status { get; set; } = "";
    }
    public partial class ProjectLocation : Element { }
    public partial class LinePatternElement : Element { }
    public partial class Dimension : Element
    {
        public double? Value { get; internal set; }
        public Curve Curve { get; internal set; }
    }
    public partial class WallSweep : Element
    {
        internal WallSweepInfo mInfo = new WallSweepInfo(WallSweepType.Sweep, false);
        public WallSweepInfo GetWallSweepInfo() => mInfo;
        /// <summary>
        /// Always empty here, while Revit returns the walls the sweep or reveal runs along.
        /// </summary>
        public IList<ElementId> GetHostIds() => new List<ElementId>();
    }
    public partial class WallSweepInfo
    {
        public WallSweepInfo(WallSweepType type, bool vertical) { WallSweepType = type; IsVertical = vertical; }
        public WallSweepType WallSweepType { get; set; }
        public bool IsVertical { get; set; }
        public double Distance { get; set; }
    }
    public partial class WallFoundation : Element { public ElementId WallId { get; internal set; } = ElementId.InvalidElementId; }
    public partial class RevitLinkInstance : Instance
    {
        internal Document mLinkDoc;
    }
    public partial class RevitLinkType : ElementType { }

    public partial class CompoundStructure
    {
        internal List<CompoundStructureLayer> mLayers = new List<CompoundStructureLayer>();
        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) { var c = new CompoundStructure(); c.mLayers.AddRange(layers); return c; }
        public IList<CompoundStructureLayer> GetLayers() => mLayers.ToList();
        public int LayerCount => mLayers.Count;
        public double GetWidth() => mLayers.Sum(l => l.Width);
        /// <summary>
        /// The core is taken to start at the first layer with the Structure function, or at 0 if
        /// there is none. In Revit the core starts after the exterior shell layers, whose number is
        /// set apart from the layers' functions.
        /// </summary>
        public int GetFirstCoreLayerIndex() => Math.Max(0, mLayers.FindIndex(l => l.Function == MaterialFunctionAssignment.Structure));
        public void SetMaterialId(int layerIdx, ElementId materialId) => mLayers[layerIdx].MaterialId = materialId;
        internal CompoundStructure Copy()
        {
            var c = (CompoundStructure)MemberwiseClone();
            c.mLayers = mLayers.Select(l => l.Copy()).ToList();
            return c;
        }
    }
    public partial class CompoundStructureLayer
    {
        public CompoundStructureLayer() { }
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId) { Width = width; Function = function; MaterialId = materialId; }
        public double Width { get; set; }
        public MaterialFunctionAssignment Function { get; set; }
        public ElementId MaterialId { get; set; } = ElementId.InvalidElementId;
        public StructDeckEmbeddingType DeckEmbeddingType { get; set; } = StructDeckEmbeddingType.Bound;
        internal CompoundStructureLayer Copy() => (CompoundStructureLayer)MemberwiseClone();
    }

    public partial class CurtainGrid
    {
        internal readonly List<ElementId> mPanels = new List<ElementId>();
        internal readonly List<ElementId> mMullions = new List<ElementId>();
        public ICollection<ElementId> GetPanelIds() => mPanels.ToList();
        public ICollection<ElementId> GetMullionIds() => mMullions.ToList();
    }
    public partial class CurtainGridSet : ObjectSet<CurtainGrid> { }
    public partial class CurtainGridLine : Element { }
    public partial class CurtainSystem : HostObject { public CurtainGridSet CurtainGrids { get; } = new CurtainGridSet(); }

    public partial class Units
    {
        public Units(UnitSystem system) { System = system; }
        public UnitSystem System { get; }
        readonly Dictionary<UnitType, FormatOptions> mFormats = new Dictionary<UnitType, FormatOptions>();
        public FormatOptions GetFormatOptions(UnitType t) => mFormats.TryGetValue(t, out var f) ? f : new FormatOptions(t == UnitType.UT_Area ? DisplayUnitType.DUT_SQUARE_METERS : t == UnitType.UT_Volume ? DisplayUnitType.DUT_CUBIC_METERS : DisplayUnitType.DUT_METERS);
    }
    public enum UnitSystem { Metric, Imperial }
    public partial class FormatOptions
    {
        public FormatOptions() { }
        public FormatOptions(DisplayUnitType unit) { DisplayUnits = unit; }
        public DisplayUnitType DisplayUnits { get; set; } = DisplayUnitType.DUT_METERS;
        public double Accuracy { get; set; } = 0.01;
    }
    /// <summary>Feet and square/cubic feet to the display unit and back.</summary>
    public static partial class UnitUtils
    {
        /// <summary>
        /// A unit not listed, angles among them, gets a factor of 1, so degrees stay in radians.
        /// Revit converts each display unit, degrees from radians included.
        /// </summary>
        internal static double Factor(DisplayUnitType u)
        {
            switch (u)
            {
                case DisplayUnitType.DUT_METERS: case DisplayUnitType.DUT_METERS_CENTIMETERS: return 0.3048;
                case DisplayUnitType.DUT_CENTIMETERS: return 30.48;
                case DisplayUnitType.DUT_MILLIMETERS: return 304.8;
                case DisplayUnitType.DUT_DECIMAL_INCHES: case DisplayUnitType.DUT_FRACTIONAL_INCHES: return 12;
                case DisplayUnitType.DUT_SQUARE_METERS: return 0.09290304;
                case DisplayUnitType.DUT_SQUARE_CENTIMETERS: return 929.0304;
                case DisplayUnitType.DUT_SQUARE_MILLIMETERS: return 92903.04;
                case DisplayUnitType.DUT_SQUARE_INCHES: return 144;
                case DisplayUnitType.DUT_HECTARES: return 0.09290304e-4;
                case DisplayUnitType.DUT_ACRES: return 1 / 43560.0;
                case DisplayUnitType.DUT_CUBIC_METERS: return 0.028316846592;
                case DisplayUnitType.DUT_CUBIC_CENTIMETERS: return 28316.846592;
                case DisplayUnitType.DUT_CUBIC_MILLIMETERS: return 28316846.592;
                case DisplayUnitType.DUT_CUBIC_INCHES: return 1728;
                case DisplayUnitType.DUT_CUBIC_YARDS: return 1 / 27.0;
                case DisplayUnitType.DUT_LITERS: return 28.316846592;
                case DisplayUnitType.DUT_GALLONS_US: return 7.48051948;
                default: return 1;
            }
        }
        public static double ConvertFromInternalUnits(double value, DisplayUnitType unit) => value * Factor(unit);
    }
    public static partial class UnitFormatUtils
    {
        public static string Format(Units units, UnitType unitType, double value, bool maxAccuracy, bool forEditing)
        {
            var f = units.GetFormatOptions(unitType);
            // The accuracy in the format options and the forEditing flag are ignored, and no unit
            // symbol is added. Revit rounds to the accuracy and adds a unit symbol when the
            // options ask for one.
            return UnitUtils.ConvertFromInternalUnits(value, f.DisplayUnits).ToString(maxAccuracy ? "0.########" : "0.##");
        }
    }

    public static partial class JoinGeometryUtils
    {
        /// <summary>
        /// Joins are kept in one static set shared by every document, and the document argument is
        /// unused. In Revit joins belong to the document's elements.
        /// </summary>
        static readonly HashSet<(int, int)> sJoined = new HashSet<(int, int)>();
        static (int, int) Key(Element a, Element b) => (Math.Min(a.Id.IntegerValue, b.Id.IntegerValue), Math.Max(a.Id.IntegerValue, b.Id.IntegerValue));
        public static bool AreElementsJoined(Document doc, Element a, Element b) => sJoined.Contains(Key(a, b));
        public static void UnjoinGeometry(Document doc, Element a, Element b) => sJoined.Remove(Key(a, b));
    }
    public static partial class SolidSolidCutUtils
    {
        /// <summary>
        /// Empty here, while Revit removes the cut that one element's solid makes in the other.
        /// </summary>
        public static void RemoveCutBetweenSolids(Document doc, Element a, Element b) { }
    }

    public partial class AddInId
    {
        public AddInId(Guid id) { GetGUID = () => id; }
        /// <summary>
        /// Held as a private delegate, so no caller can read it, whereas in Revit GetGUID is a
        /// public method of AddInId.
        /// </summary>
        readonly Func<Guid> GetGUID;
    }
}

namespace Autodesk.Revit.DB
{
    /// <summary>Family-document parameters (a project document has none).</summary>
    public partial class FamilyManager
    {
        internal readonly List<FamilyParameter> mParams = new List<FamilyParameter>();
        public FamilyParameterSet Parameters { get { var s = new FamilyParameterSet(); foreach (var p in mParams) s.Insert(p); return s; } }
        public FamilyParameter get_Parameter(string name) => mParams.FirstOrDefault(p => p.Definition.Name == name);
    }
    public partial class FamilyParameter
    {
        public Definition Definition { get; internal set; }
        public bool IsShared => Definition is ExternalDefinition;
    }
    public partial class FamilyParameterSet : ObjectSet<FamilyParameter> { }
}
