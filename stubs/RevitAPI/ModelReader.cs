// Revit API stand-in: reads a model from a small plain XML file into a Document (System.Xml).
// Lengths are in feet (Revit's internal unit). Elements come in order, each referring only to
// elements read before it; the file's ids become the element ids. Format (see stubs/Revit/models/sample.xml):
//   <model title="...">
//     <material id name color="r,g,b" class=""/>
//     <level id name elevation/>
//     <wallType|floorType|ceilingType|roofType id name [width] [function]> <layer width function material/>* </...>
//     <wall id name type level height [baseOffset] [flipped]> curve </wall>
//     <floor|ceiling|roof id name type level [offset] [thickness]> <loop> curve* </loop>+ </...>
//     <room id name number level [height]> <loop> <segment [element]> curve </segment>* </loop>+ </room>
//     <family id name category="OST_Doors"> <param instance="true"/>* <symbol id name> <param/>* </symbol>* </family>
//       (an OST_GenericAnnotation family's symbols are annotation symbol types; a symbol's params are
//       its type parameters; a family's params with instance="true" are given to each instance of
//       it, placed in the model or later, with these values; its other params are the family's own.
//       A family file, loaded by Document.LoadFamily, holds one <family> without ids, named by its file.
//       A named param of a placed instance is one its family defines: instances placed later get it, empty.)
//     <instance id symbol [host] [level] point="x,y,z" [fromRoom] [toRoom] [rotation]/>   (of an annotation symbol type: an annotation symbol)
//     <view id name [viewType="FloorPlan"] [level] [active="true"]/>
//     <modelLine id [level]> curve </modelLine>   <detailLine id view> curve </detailLine>   (a model or detail line, of
//       an arc a model or detail arc, on a horizontal sketch plane; a detail line in its view)
//     <binding name [guid] [type="double|int|string"] category="OST_..."/>   (a project or, with a guid, shared
//       parameter bound to the elements of the category, an instance binding; not an element)
//   curve: <line from="x,y,z" to="x,y,z"/> or <arc from to through/>
//   any element may hold <param builtin="BUILT_IN_NAME"|name="Name" [guid] type="double|int|string|id" value=""/>
//   (with a guid, a shared parameter).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using Autodesk.Revit.DB.Architecture;

namespace Autodesk.Revit.DB
{
    internal static class ModelReader
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static double D(XmlElement x, string a, double def = 0) => x.HasAttribute(a) ? double.Parse(x.GetAttribute(a), Inv) : def;
        static XYZ P(string s) { var c = s.Split(',').Select(v => double.Parse(v.Trim(), Inv)).ToArray(); return new XYZ(c[0], c[1], c.Length > 2 ? c[2] : 0); }
        static ElementId Id(XmlElement x, string a) => x.HasAttribute(a) ? new ElementId(int.Parse(x.GetAttribute(a), Inv)) : ElementId.InvalidElementId;
        static IEnumerable<XmlElement> Kids(XmlElement x, string name = null) => x.ChildNodes.OfType<XmlElement>().Where(k => name == null || k.Name == name);
        static Curve C(XmlElement x)
        {
            if (x.Name == "line") return Line.CreateBound(P(x.GetAttribute("from")), P(x.GetAttribute("to")));
            if (x.Name == "arc") return Arc.Create(P(x.GetAttribute("from")), P(x.GetAttribute("to")), P(x.GetAttribute("through")));
            return null;
        }
        static Curve FirstCurve(XmlElement x) => Kids(x).Select(C).FirstOrDefault(c => c != null);
        static CurveArrArray Loops(XmlElement x)
        {
            var r = new CurveArrArray();
            foreach (var l in Kids(x, "loop")) { var a = new CurveArray(); foreach (var c in Kids(l).Select(C).Where(c => c != null)) a.Append(c); r.Append(a); }
            return r;
        }

        internal static void Read(Document doc, string path)
        {
            var xml = new XmlDocument();
            xml.Load(path);
            var root = xml.DocumentElement;
            if (root.HasAttribute("title")) doc.Title = root.GetAttribute("title");
            foreach (var x in Kids(root))
            {
                Element e = Make(doc, x);
                if (e == null) continue;
                if (x.HasAttribute("name")) e.mName = x.GetAttribute("name");
                foreach (var p in Kids(x, "param")) Param(doc, e, p);
            }
        }

        /// <summary>Reads a family file (one &lt;family&gt; element) into the document: the family takes the file's name.</summary>
        internal static Family ReadFamily(Document doc, string path)
        {
            var xml = new XmlDocument();
            xml.Load(path);
            foreach (XmlElement x in xml.SelectNodes("//*[@id]")) x.RemoveAttribute("id");
            var f = (Family)Make(doc, xml.DocumentElement);
            f.mName = System.IO.Path.GetFileNameWithoutExtension(path);
            foreach (var p in Kids(xml.DocumentElement, "param")) Param(doc, f, p);
            foreach (var id in f.mSymbols) ((FamilySymbol)doc.GetElement(id)).FamilyName = f.mName;
            return f;
        }

        static T Add<T>(Document doc, XmlElement x, T e, BuiltInCategory bic) where T : Element
        {
            doc.Add(e, bic);
            if (x.HasAttribute("id"))
            {
                doc.mElements.Remove(e.Id.IntegerValue);
                e.Id = Id(x, "id");
                doc.mElements[e.Id.IntegerValue] = e;
                doc.mNextId = Math.Max(doc.mNextId, e.Id.IntegerValue + 1);
            }
            if (x.HasAttribute("level")) e.LevelId = Id(x, "level");
            if (x.HasAttribute("type")) e.mTypeId = Id(x, "type");
            return e;
        }

        static HostObjAttributes Layers(Document doc, XmlElement x, HostObjAttributes t)
        {
            var layers = Kids(x, "layer").Select(l => new CompoundStructureLayer(D(l, "width"),
                (MaterialFunctionAssignment)Enum.Parse(typeof(MaterialFunctionAssignment), l.HasAttribute("function") ? l.GetAttribute("function") : "Structure"), Id(l, "material"))).ToList();
            if (layers.Count > 0) t.mStructure = CompoundStructure.CreateSimpleCompoundStructure(layers);
            return t;
        }

        static Element Make(Document doc, XmlElement x)
        {
            switch (x.Name)
            {
                case "material":
                {
                    var m = Add(doc, x, new Material(), BuiltInCategory.OST_Materials);
                    if (x.HasAttribute("color")) { var c = x.GetAttribute("color").Split(','); m.Color = new Color(byte.Parse(c[0]), byte.Parse(c[1]), byte.Parse(c[2])); }
                    m.MaterialClass = x.GetAttribute("class");
                    return m;
                }
                case "level":
                {
                    var l = Add(doc, x, new Level(), BuiltInCategory.OST_Levels);
                    l.Elevation = D(x, "elevation");
                    return l;
                }
                case "wallType":
                {
                    var t = (WallType)Layers(doc, x, Add(doc, x, new WallType(), BuiltInCategory.OST_Walls));
                    t.FamilyName = "Basic Wall";
                    if (x.HasAttribute("width")) t.SetBuiltIn(BuiltInParameter.WALL_ATTR_WIDTH_PARAM, D(x, "width"), true);
                    if (x.HasAttribute("function")) t.Function = (WallFunction)Enum.Parse(typeof(WallFunction), x.GetAttribute("function"));
                    t.SetBuiltIn(BuiltInParameter.FUNCTION_PARAM, (int)t.Function);
                    return t;
                }
                case "floorType": return Layers(doc, x, Add(doc, x, new FloorType { FamilyName = "Floor" }, BuiltInCategory.OST_Floors));
                case "ceilingType": return Layers(doc, x, Add(doc, x, new CeilingType { FamilyName = "Compound Ceiling" }, BuiltInCategory.OST_Ceilings));
                case "roofType": return Layers(doc, x, Add(doc, x, new RoofType { FamilyName = "Basic Roof" }, BuiltInCategory.OST_Roofs));
                case "wall":
                {
                    var w = Add(doc, x, new Wall { Location = new LocationCurve(FirstCurve(x)), Flipped = x.GetAttribute("flipped") == "true" }, BuiltInCategory.OST_Walls);
                    w.InitParameters(D(x, "height", 10), D(x, "baseOffset"));
                    return w;
                }
                case "floor":
                case "ceiling":
                {
                    CeilingAndFloor f = x.Name == "floor" ? (CeilingAndFloor)new Floor() : new Ceiling();
                    Add(doc, x, f, x.Name == "floor" ? BuiltInCategory.OST_Floors : BuiltInCategory.OST_Ceilings);
                    f.mSketch = Loops(x); f.mOffset = D(x, "offset");
                    var st = (doc.GetElement(f.mTypeId) as HostObjAttributes)?.GetCompoundStructure();
                    f.mThickness = D(x, "thickness", st?.GetWidth() ?? 0.5);
                    f.AddComputed(BuiltInParameter.HOST_AREA_COMPUTED, StorageType.Double, () => f.SketchArea());
                    f.SetBuiltIn(BuiltInParameter.FLOOR_ATTR_THICKNESS_PARAM, f.mThickness, true);
                    if (f is Floor) f.SetBuiltIn(BuiltInParameter.FLOOR_PARAM_IS_STRUCTURAL, 0);
                    return f;
                }
                case "roof":
                {
                    var r = Add(doc, x, new FootPrintRoof(), BuiltInCategory.OST_Roofs);
                    r.mSketch = Loops(x);
                    r.SetBuiltIn(BuiltInParameter.ROOF_LEVEL_OFFSET_PARAM, D(x, "offset"));
                    r.AddComputed(BuiltInParameter.HOST_AREA_COMPUTED, StorageType.Double, () => CeilingAndFloor.SketchArea(r.mSketch));
                    return r;
                }
                case "room":
                {
                    var r = Add(doc, x, new Room { mHeight = D(x, "height", 10) }, BuiltInCategory.OST_Rooms);
                    foreach (var l in Kids(x, "loop"))
                        r.mBoundary.Add(Kids(l, "segment").Select(s => new BoundarySegment(FirstCurve(s), Id(s, "element")) { mDoc = doc }).ToList());
                    // A placed room stands at the middle of its outer boundary; a room with none is not placed.
                    var outer = r.mBoundary.FirstOrDefault()?.Select(s => s.GetCurve().GetEndPoint(0)).ToList();
                    if (outer != null && outer.Count > 0)
                        r.Location = new LocationPoint(new XYZ(outer.Average(q => q.X), outer.Average(q => q.Y), outer.Average(q => q.Z)));
                    r.InitParameters();
                    r.SetBuiltIn(BuiltInParameter.ROOM_NAME, x.GetAttribute("name"));
                    r.SetBuiltIn(BuiltInParameter.ROOM_NUMBER, x.GetAttribute("number"));
                    r.SetBuiltIn(BuiltInParameter.ROOM_COMPUTATION_HEIGHT, 0.0);
                    r.SetBuiltIn(BuiltInParameter.LEVEL_PARAM, r.LevelId, true);
                    return r;
                }
                case "family":
                {
                    var bic = x.HasAttribute("category") ? (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), x.GetAttribute("category")) : BuiltInCategory.OST_GenericModel;
                    var f = Add(doc, x, new Family(), BuiltInCategory.INVALID);
                    f.mName = x.GetAttribute("name"); f.mFamilyCategory = doc.Settings.Categories.get_Item(bic);
                    foreach (var s in Kids(x, "symbol"))
                    {
                        var sym = Add(doc, s, bic == BuiltInCategory.OST_GenericAnnotation ? new AnnotationSymbolType { FamilyName = f.mName, mFamilyId = f.Id } : new FamilySymbol { FamilyName = f.mName, mFamilyId = f.Id }, bic);
                        sym.mName = s.GetAttribute("name");
                        f.mSymbols.Add(sym.Id);
                        foreach (var p in Kids(s, "param")) Param(doc, sym, p);
                    }
                    return f;
                }
                case "instance":
                {
                    var sym = doc.GetElement(Id(x, "symbol")) as FamilySymbol;
                    // A placed generic annotation is an annotation symbol.
                    var i = Add(doc, x, sym is AnnotationSymbolType ? new AnnotationSymbol() : new FamilyInstance(),
                                sym?.Category?.BuiltInCategory ?? BuiltInCategory.OST_GenericModel);
                    i.mHost = doc.GetElement(Id(x, "host"));
                    i.Location = new LocationPoint(P(x.GetAttribute("point"))) { Rotation = D(x, "rotation") };
                    i.mTypeId = sym?.Id ?? ElementId.InvalidElementId;
                    i.mName = sym?.Name ?? "";
                    sym?.Family?.AddInstanceParameters(i);
                    if (i.LevelId == ElementId.InvalidElementId && i.mHost != null) i.LevelId = i.mHost.LevelId;
                    i.FromRoom = doc.GetElement(Id(x, "fromRoom")) as Room;
                    i.ToRoom = doc.GetElement(Id(x, "toRoom")) as Room;
                    // In a wall it faces across the wall, toward its ToRoom (away from its FromRoom),
                    // its hand along the wall.
                    if (i.mHost is Wall w && w.Location is LocationCurve && i.Location is LocationPoint at)
                    {
                        BoundingBoxXYZ to = i.ToRoom?.get_BoundingBox(null), from = i.FromRoom?.get_BoundingBox(null);
                        double side = to != null ? ((to.Min + to.Max) / 2 - at.Point).DotProduct(w.Orientation) : from != null ? (at.Point - (from.Min + from.Max) / 2).DotProduct(w.Orientation) : 1;
                        i.FacingOrientation = side < 0 ? -w.Orientation : w.Orientation;
                        i.HandOrientation = i.FacingOrientation.CrossProduct(XYZ.BasisZ);
                    }
                    if (i.mHost != null) i.SetBuiltIn(BuiltInParameter.HOST_ID_PARAM, i.mHost.Id, true);
                    i.SetBuiltIn(BuiltInParameter.FAMILY_LEVEL_PARAM, i.LevelId, true);
                    return i;
                }
                case "binding":
                {
                    var t = x.GetAttribute("type");
                    var pt = t == "double" ? ParameterType.Number : t == "int" ? ParameterType.Integer : ParameterType.Text;
                    var def = x.HasAttribute("guid") ? new ExternalDefinition { Name = x.GetAttribute("name"), ParameterType = pt, GUID = new Guid(x.GetAttribute("guid")) }
                        : (Definition)new InternalDefinition { Name = x.GetAttribute("name"), ParameterType = pt };
                    var categories = new CategorySet();
                    categories.Insert(doc.Settings.Categories.get_Item((BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), x.GetAttribute("category"))));
                    doc.ParameterBindings.Insert(def, new InstanceBinding(categories));
                    return null;
                }
                case "modelLine":
                case "detailLine":
                {
                    Curve c = FirstCurve(x);
                    CurveElement l = x.Name == "modelLine" ? (c is Arc ? new ModelArc() : (CurveElement)new ModelLine()) : c is Arc ? new DetailArc() : new DetailLine();
                    Add(doc, x, l, BuiltInCategory.OST_Lines).GeometryCurve = c;
                    if (l is DetailCurve) l.OwnerViewId = Id(x, "view");
                    // Its sketch plane (a detail line's is its plan's), not an element of the file.
                    l.SketchPlane = new SketchPlane { mPlane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, c.GetEndPoint(0)) };
                    return l;
                }
                case "view":
                {
                    var vt = x.HasAttribute("viewType") ? (ViewType)Enum.Parse(typeof(ViewType), x.GetAttribute("viewType")) : ViewType.FloorPlan;
                    View v = vt == ViewType.ThreeD ? new View3D() : vt == ViewType.FloorPlan || vt == ViewType.CeilingPlan ? new ViewPlan() : new View();
                    v.ViewType = vt;
                    Add(doc, x, v, BuiltInCategory.OST_Views);
                    if (v is ViewPlan) v.SetBuiltIn(BuiltInParameter.PLAN_VIEW_LEVEL, (doc.GetElement(v.LevelId) as Level)?.Name ?? "");
                    if (x.GetAttribute("active") == "true" || doc.ActiveView == null) doc.ActiveView = v;
                    return v;
                }
            }
            return null;
        }

        /// <summary>A parameter value: a built-in parameter, or a named one (a project parameter, or with
        /// a guid a shared one); a family's instance parameter is kept for its instances.</summary>
        static void Param(Document doc, Element e, XmlElement p)
        {
            string type = p.HasAttribute("type") ? p.GetAttribute("type") : "string", v = p.GetAttribute("value");
            object value = type == "double" ? double.Parse(v, Inv) : type == "int" ? int.Parse(v, Inv) : type == "id" ? (object)new ElementId(int.Parse(v, Inv)) : v;
            if (p.HasAttribute("builtin")) { e.SetBuiltIn((BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), p.GetAttribute("builtin")), value); return; }
            var pt = type == "double" ? ParameterType.Number : type == "int" ? ParameterType.Integer : type == "id" ? ParameterType.Material : ParameterType.Text;
            string name = p.GetAttribute("name");
            // An instance's value for a parameter its family gives it sets that parameter.
            var def = e.mParams.FirstOrDefault(q => q.Definition.Name == name)?.Definition
                ?? (p.HasAttribute("guid") ? new ExternalDefinition { Name = name, ParameterType = pt, GUID = new Guid(p.GetAttribute("guid")) } : (Definition)new InternalDefinition { Name = name, ParameterType = pt });
            if (e is Family f && p.GetAttribute("instance") == "true") f.mInstanceParams.Add(Tuple.Create(def, value));
            else e.AddParameter(def, value);
            // A placed instance's parameter is one its family defines: later instances get it too, empty.
            if (e is FamilyInstance fi && fi.Symbol?.Family is Family family && family.mInstanceParams.All(q => q.Item1.Name != name))
                family.mInstanceParams.Add(Tuple.Create(def, type == "double" ? 0.0 : type == "int" ? 0 : type == "id" ? (object)ElementId.InvalidElementId : ""));
        }
    }
}
