// Revit API stand-in: rooms (Autodesk.Revit.DB.Architecture.Room) and their boundaries
// (SpatialElement, BoundarySegment, SpatialElementBoundaryOptions), room tags, stairs, railings.
// A room's boundary is the list of loops read from the model; area, perimeter and volume are computed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum SpatialElementBoundaryLocation { Finish = 0, Center = 1, CoreCenter = 2, CoreBoundary = 3 }

    public partial class SpatialElementBoundaryOptions : IDisposable
    {
        public void Dispose() { }
        public SpatialElementBoundaryLocation SpatialElementBoundaryLocation { get; set; } = SpatialElementBoundaryLocation.Finish;
    }

    public partial class BoundarySegment
    {
        readonly Curve mCurve;
        internal BoundarySegment(Curve c, ElementId elementId) { mCurve = c; ElementId = elementId; }
        public Curve GetCurve() => mCurve;
        public Curve Curve => mCurve;
        public ElementId ElementId { get; }
        /// <summary>
        /// This stub always gives InvalidElementId, whereas Revit gives the id of the linked-model
        /// element when a boundary segment comes from a linked file.
        /// </summary>
        public ElementId LinkElementId => ElementId.InvalidElementId;
        internal Document mDoc;
        public Element Element => mDoc?.GetElement(ElementId);
    }

    public partial class SpatialElement : Element
    {
        internal readonly List<List<BoundarySegment>> mBoundary = new List<List<BoundarySegment>>();
        /// <summary>Number and name are the ROOM_NUMBER and ROOM_NAME parameters.</summary>
        public string Number { get => get_Parameter(BuiltInParameter.ROOM_NUMBER)?.AsString() ?? ""; set => (get_Parameter(BuiltInParameter.ROOM_NUMBER) ?? SetBuiltIn(BuiltInParameter.ROOM_NUMBER, "")).Set(value); }
        public override string Name { get => get_Parameter(BuiltInParameter.ROOM_NAME)?.AsString() ?? mName; set => (get_Parameter(BuiltInParameter.ROOM_NAME) ?? SetBuiltIn(BuiltInParameter.ROOM_NAME, "")).Set(value); }
        public Level Level => mDoc.GetElement(LevelId) as Level;
        public double Area => get_Parameter(BuiltInParameter.ROOM_AREA)?.AsDouble() ?? 0;
        public double Perimeter => get_Parameter(BuiltInParameter.ROOM_PERIMETER)?.AsDouble() ?? 0;
        public Phase Phase => null;
        /// <summary>
        /// The options, including SpatialElementBoundaryLocation, are ignored here, so finish,
        /// center and core boundaries all give the same stored loops; in Revit the chosen location
        /// changes the curves returned.
        /// </summary>
        public IList<IList<BoundarySegment>> GetBoundarySegments(SpatialElementBoundaryOptions options)
            => mBoundary.Select(l => (IList<BoundarySegment>)l.ToList()).ToList();
        internal IEnumerable<List<XYZ>> Rings() => mBoundary.Select(l => l.SelectMany(s => { var t = s.GetCurve().Tessellate(); return t.Take(t.Count - 1); }).ToList());
        internal double ComputeArea() => Math.Abs(Rings().Sum(r => { double a = 0; for (int i = 0; i < r.Count; i++) a += r[i].X * r[(i + 1) % r.Count].Y - r[(i + 1) % r.Count].X * r[i].Y; return a / 2; }));
        internal double ComputePerimeter() => mBoundary.Sum(l => l.Sum(s => s.GetCurve().Length));
        internal void InitParameters()
        {
            AddComputed(BuiltInParameter.ROOM_AREA, StorageType.Double, () => ComputeArea());
            AddComputed(BuiltInParameter.ROOM_PERIMETER, StorageType.Double, () => ComputePerimeter());
        }
    }
    public partial class Phase : Element { }

    /// <summary>A room's solid: its boundary extruded by its computation height.</summary>
    public partial class SpatialElementGeometryCalculator
    {
        readonly Document mDoc;
        public SpatialElementGeometryCalculator(Document doc) { mDoc = doc; }
        public SpatialElementGeometryCalculator(Document doc, SpatialElementBoundaryOptions options) { mDoc = doc; }
        public SpatialElementGeometryResults CalculateSpatialElementGeometry(SpatialElement e)
        {
            var room = e as Architecture.Room;
            double z = room?.Level?.Elevation ?? 0, h = room?.UnboundedHeight ?? 10;
            var loops = e.mBoundary.Select(l => CurveLoop.Create(l.Select(s => s.GetCurve().CreateTransformed(Transform.CreateTranslation(new XYZ(0, 0, z - s.GetCurve().GetEndPoint(0).Z)))).ToList())).ToList();
            return new SpatialElementGeometryResults(Solid.Extrude(loops, XYZ.BasisZ, h));
        }
    }
    public partial class SpatialElementGeometryResults
    {
        readonly Solid mSolid;
        internal SpatialElementGeometryResults(Solid s) { mSolid = s; }
        public Solid GetGeometry() => mSolid;
    }
    public partial class SpatialElementBoundarySubface
    {
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public partial class Room : SpatialElement
    {
        public double UnboundedHeight => mHeight;
        internal double mHeight = 10;
        /// <summary>
        /// Revit reports zero volume while volume computation is turned off; this stub always
        /// returns the boundary area times the fixed height.
        /// </summary>
        public double Volume => ComputeArea() * mHeight;
        public Level UpperLimit => mDoc.GetElement(mUpperLimit) as Level;
        internal ElementId mUpperLimit = ElementId.InvalidElementId;
        /// <summary>
        /// LimitOffset and BaseOffset are only stored here and change neither the height nor the
        /// solid, unlike Revit, where they set the room's vertical extent.
        /// </summary>
        public double LimitOffset { get; set; }
        public double BaseOffset { get; set; }
        public GeometryElement ClosedShell => new GeometryElement(new SpatialElementGeometryCalculator(mDoc).CalculateSpatialElementGeometry(this).GetGeometry());
        public override GeometryElement get_Geometry(Options options) => ClosedShell;
    }
    public partial class RoomTagType : FamilySymbol { }
    public partial class RoomTag : Element
    {
        public Room Room { get; internal set; }
        public XYZ TagHeadPosition { get; set; } = XYZ.Zero;
        public RoomTagType RoomTagType { get => mDoc.GetElement(mTypeId) as RoomTagType; set => ChangeTypeId(value.Id); }
    }
    public partial class Stairs : Element
    {
        public double Height => TopElevation - BaseElevation;
        /// <summary>
        /// Always empty here; Revit returns the ids of the stair's runs, and of its landings below.
        /// </summary>
        public ICollection<ElementId> GetStairsRuns() => new List<ElementId>();
        public ICollection<ElementId> GetStairsLandings() => new List<ElementId>();
        public double BaseElevation { get; internal set; }
        public double TopElevation { get; internal set; }
    }
    public partial class Railing : Element
    {
        public ElementId HostId { get; internal set; } = ElementId.InvalidElementId;
        public IList<Curve> GetPath() => mPath;
        internal List<Curve> mPath = new List<Curve>();
    }
}
