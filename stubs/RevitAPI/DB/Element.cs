// Revit API stand-in: Autodesk.Revit.DB Element, ElementId, Parameter, Definition, Category.
// An element holds its parameters in a list; built-in parameters are found by BuiltInParameter,
// bound (shared/project) parameters are added on first lookup from the document's bindings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class ElementId : IComparable<ElementId>, IEquatable<ElementId>
    {
        public static ElementId InvalidElementId => new ElementId(-1);
        public int IntegerValue { get; }
        public long Value => IntegerValue;
        public ElementId(int id) { IntegerValue = id; }
        /// <summary>
        /// A 64-bit id is cast to int here, so a value outside the int range loses its high bits.
        /// Revit's ElementId keeps the full 64-bit value, which its Value property returns.
        /// </summary>
        public ElementId(long id) { IntegerValue = (int)id; }
        public ElementId(BuiltInParameter p) { IntegerValue = (int)p; }
        public ElementId(BuiltInCategory c) { IntegerValue = (int)c; }
        public int Compare(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public int CompareTo(ElementId other) => IntegerValue.CompareTo(other.IntegerValue);
        public bool Equals(ElementId other) => !(other is null) && other.IntegerValue == IntegerValue;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => IntegerValue;
        public override string ToString() => IntegerValue.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public static bool operator <(ElementId a, ElementId b) => a.IntegerValue < b.IntegerValue;
        public static bool operator >(ElementId a, ElementId b) => a.IntegerValue > b.IntegerValue;
        public static bool operator <=(ElementId a, ElementId b) => a.IntegerValue <= b.IntegerValue;
        public static bool operator >=(ElementId a, ElementId b) => a.IntegerValue >= b.IntegerValue;
    }

    public partial class Element : IDisposable
    {
        internal Document mDoc;
        internal readonly List<Parameter> mParams = new List<Parameter>();
        internal ElementId mTypeId = ElementId.InvalidElementId;
        internal string mName = "";
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public Document Document => mDoc;
        public virtual string Name { get => mName; set { string old = mName; mDoc?.Changed(this, () => mName = old); mName = value; } }
        public Category Category { get; internal set; }
        // Revit's form, 45 characters: the GUID of the episode that made it, then the id in 8 hex digits.
        public string UniqueId => "60f91daf-3dd7-4283-a86d-24137b73f3da-" + Id.IntegerValue.ToString("x8");
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        Location mLocation;
        public Location Location { get => mLocation; internal set { mLocation = value; if (value != null) value.mOwner = this; } }
        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        public bool IsValidObject => mDoc != null && mDoc.mElements.ContainsKey(Id.IntegerValue);
        /// <summary>
        /// Empty here, while Revit's Dispose releases the element's native resources.
        /// </summary>
        public void Dispose() { }

        public ParameterSet Parameters { get { BindParameters(); var s = new ParameterSet(); foreach (var p in mParams) s.Insert(p); return s; } }
        public Parameter get_Parameter(BuiltInParameter bip)
            => mParams.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == bip && bip != BuiltInParameter.INVALID);
        public Parameter get_Parameter(Definition def)
        {
            if (def is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID) return get_Parameter(d.BuiltInParameter);
            BindParameters();
            return mParams.FirstOrDefault(p => p.Definition == def || (def is ExternalDefinition e && p.Definition is ExternalDefinition pe && pe.GUID == e.GUID));
        }
        public Parameter get_Parameter(Guid guid) { BindParameters(); return mParams.FirstOrDefault(p => p.Definition is ExternalDefinition e && e.GUID == guid); }
        public Parameter LookupParameter(string name) { BindParameters(); return mParams.FirstOrDefault(p => p.Definition.Name == name); }

        public ElementId GetTypeId() => mTypeId;
        public virtual ElementId ChangeTypeId(ElementId typeId) { var old = mTypeId; mDoc?.GeometryChanged(this, () => mTypeId = old); mTypeId = typeId; return Id; }
        /// <summary>
        /// An element whose class does not override this has no geometry here and gives null,
        /// whatever its kind. Revit gives geometry for any element that has it and honours the
        /// options.
        /// </summary>
        public virtual GeometryElement get_Geometry(Options options) => null;
        /// <summary>Box of the element's geometry, or of its location.</summary>
        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            // The view argument is ignored, so the box is always the model extent of the
            // geometry's points or of the location. Revit sizes the box for the given view and
            // gives null where the element is not shown in that view.
            var pts = new List<XYZ>();
            var g = get_Geometry(new Options());
            if (g != null) pts.AddRange(g.Points());
            if (pts.Count == 0 && Location is LocationCurve lc) pts.AddRange(lc.Curve.Tessellate());
            if (pts.Count == 0 && Location is LocationPoint lp) pts.Add(lp.Point);
            if (pts.Count == 0) return null;
            return new BoundingBoxXYZ { Min = new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), Max = new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)) };
        }

        /// <summary>Adds (or returns) the parameter of a definition on this element.</summary>
        internal Parameter AddParameter(Definition def, object value, bool readOnly = false)
        {
            var p = mParams.FirstOrDefault(x => x.Definition == def);
            if (p == null) { p = new Parameter(this, def); mParams.Add(p); }
            p.mValue = value; p.IsReadOnly = readOnly;
            return p;
        }
        internal Parameter SetBuiltIn(BuiltInParameter bip, object value, bool readOnly = false) => AddParameter(InternalDefinition.Of(bip, value), value, readOnly);
        internal Parameter AddComputed(BuiltInParameter bip, StorageType type, Func<object> compute)
        {
            var p = AddParameter(InternalDefinition.Of(bip, type), null, true);
            p.mCompute = compute; p.mStorage = type;
            return p;
        }

        /// <summary>Adds the parameters the document binds to this element's category.</summary>
        void BindParameters()
        {
            if (mDoc == null || Category == null) return;
            foreach (var kv in mDoc.ParameterBindings.mMap)
            {
                bool type = this is ElementType;
                if ((kv.Value is TypeBinding) != type) continue;
                if (!kv.Value.Categories.Contains(Category)) continue;
                if (!mParams.Any(p => p.Definition == kv.Key || p.Definition is ExternalDefinition e && kv.Key is ExternalDefinition b && e.GUID == b.GUID))
                    mParams.Add(new Parameter(this, kv.Key));
            }
        }
    }

    public partial class Parameter
    {
        internal object mValue;
        internal Func<object> mCompute;
        internal StorageType? mStorage;
        internal Parameter(Element e, Definition d) { Element = e; Definition = d; }
        public Element Element { get; }
        public Definition Definition { get; }
        public bool IsReadOnly { get; internal set; }
        public bool UserModifiable => !IsReadOnly;
        public bool IsShared => Definition is ExternalDefinition;
        public Guid GUID => Definition is ExternalDefinition e ? e.GUID : throw new InvalidOperationException("not a shared parameter");
        /// <summary>
        /// For a shared or project parameter the id is worked out from a hash of its name and falls
        /// between 1000000 and 1999999. Revit gives the id of the parameter's ParameterElement.
        /// </summary>
        public ElementId Id => Definition is InternalDefinition d ? d.Id : new ElementId(Math.Abs(Definition.Name.GetHashCode() % 1000000) + 1000000);
        object Value => mCompute != null ? mCompute() : mValue;
        public bool HasValue => Value != null;
        public StorageType StorageType => mStorage ?? Definition.StorageType;
        public double AsDouble() => Value is double d ? d : Value is int i ? i : 0;
        public int AsInteger() => Value is int i ? i : Value is bool b ? (b ? 1 : 0) : Value is double d ? (int)d : 0;
        public string AsString() => StorageType == StorageType.String ? Value as string : null;
        public ElementId AsElementId() => Value as ElementId ?? ElementId.InvalidElementId;
        bool Store(object v)
        {
            if (IsReadOnly) return false;
            var old = mValue;
            Element?.Document?.Changed(Element, () => mValue = old);
            mValue = v;
            return true;
        }
        public bool Set(double v) => (StorageType == StorageType.Double || StorageType == StorageType.Integer) && Store(StorageType == StorageType.Integer ? (object)(int)v : v);
        public bool Set(int v) => (StorageType == StorageType.Integer || StorageType == StorageType.Double) && Store(StorageType == StorageType.Double ? (object)(double)v : v);
        public bool Set(string v) => StorageType == StorageType.String && Store(v);
        public bool Set(ElementId v) => StorageType == StorageType.ElementId && Store(v);
    }

    public abstract partial class Definition
    {
        public string Name { get; internal set; }
        public ParameterType ParameterType { get; internal set; }
        public BuiltInParameterGroup ParameterGroup { get; internal set; } = BuiltInParameterGroup.INVALID;
        internal virtual StorageType StorageType
        {
            get
            {
                switch (ParameterType)
                {
                    case ParameterType.Text: case ParameterType.URL: return StorageType.String;
                    case ParameterType.Integer: case ParameterType.YesNo: return StorageType.Integer;
                    case ParameterType.Material: return StorageType.ElementId;
                    case ParameterType.Invalid: return StorageType.None;
                    default: return StorageType.Double;
                }
            }
        }
    }

    public partial class InternalDefinition : Definition
    {
        static readonly Dictionary<BuiltInParameter, InternalDefinition> sBuiltIn = new Dictionary<BuiltInParameter, InternalDefinition>();
        internal StorageType mStorage;
        public BuiltInParameter BuiltInParameter { get; internal set; } = BuiltInParameter.INVALID;
        public ElementId Id { get; internal set; }
        internal override StorageType StorageType => BuiltInParameter != BuiltInParameter.INVALID ? mStorage : base.StorageType;
        /// <summary>The one definition of a built-in parameter; its storage from the first value stored.</summary>
        internal static InternalDefinition Of(BuiltInParameter bip, object value)
        {
            var st = value is StorageType s ? s : value is double ? StorageType.Double : value is int || value is bool ? StorageType.Integer
                   : value is ElementId ? StorageType.ElementId : StorageType.String;
            if (!sBuiltIn.TryGetValue(bip, out var d))
            {
                d = new InternalDefinition { Name = LabelUtils.GetLabelFor(bip), BuiltInParameter = bip, Id = new ElementId(bip), mStorage = st };
                d.ParameterType = st == StorageType.String ? ParameterType.Text : st == StorageType.Integer ? ParameterType.Integer
                                : st == StorageType.ElementId ? ParameterType.Invalid : bip.ToString().Contains("AREA") ? ParameterType.Area
                                : bip.ToString().Contains("VOLUME") ? ParameterType.Volume : ParameterType.Length;
                sBuiltIn[bip] = d;
            }
            return d;
        }
    }

    public partial class ExternalDefinition : Definition
    {
        public Guid GUID { get; internal set; }
        public DefinitionGroup OwnerGroup { get; internal set; }
        public string Description { get; internal set; } = "";
        public bool Visible { get; internal set; } = true;
        public bool UserModifiable { get; internal set; } = true;
    }

    public static partial class LabelUtils
    {
        /// <summary>Built-in parameter names as words: ROOM_AREA gives "Room Area"; a room's name and number are its "Name" and "Number".</summary>
        public static string GetLabelFor(BuiltInParameter bip)
            => bip == BuiltInParameter.ROOM_NAME ? "Name" : bip == BuiltInParameter.ROOM_NUMBER ? "Number" : string.Join(" ", bip.ToString().Split('_').Where(w => w.Length > 0).Select(w => w.Substring(0, 1) + w.Substring(1).ToLowerInvariant()));
        /// <summary>
        /// The name is the enum name without its prefix, so OST_GenericModel gives GenericModel,
        /// where Revit gives the display label Generic Models. Category.Name and lookups by name in
        /// Categories use this form.
        /// </summary>
        public static string GetLabelFor(BuiltInCategory bic) => bic.ToString().Replace("OST_", "");
        public static string GetLabelFor(BuiltInParameterGroup g) => g.ToString();
        public static string GetLabelFor(ParameterType t) => t.ToString();
    }

    public partial class Category
    {
        internal Category() { }
        public ElementId Id { get; internal set; }
        public string Name { get; internal set; }
        public BuiltInCategory BuiltInCategory => Enum.IsDefined(typeof(BuiltInCategory), Id.IntegerValue) ? (BuiltInCategory)Id.IntegerValue : BuiltInCategory.INVALID;
        public Category Parent { get; internal set; }
        public CategoryNameMap SubCategories { get; } = new CategoryNameMap();
        public bool HasMaterialQuantities { get; internal set; }
        public CategoryType CategoryType { get; internal set; } = CategoryType.Model;
        public Material Material { get; set; }
        public static Category GetCategory(Document doc, BuiltInCategory bic) => doc.Settings.Categories.get_Item(bic);
        public static Category GetCategory(Document doc, ElementId id) => doc.Settings.Categories.Find(id);
    }

    public enum CategoryType { Invalid = 0, Model = 1, Annotation = 2, Internal = 3, AnalyticalModel = 4 }

    public partial class CategoryNameMap : IEnumerable<Category>
    {
        internal readonly SortedDictionary<string, Category> mMap = new SortedDictionary<string, Category>();
        public int Size => mMap.Count;
        public bool IsEmpty => mMap.Count == 0;
        public bool Contains(string name) => mMap.ContainsKey(name);
        public Category get_Item(string name) => mMap.TryGetValue(name, out var c) ? c : null;
        [System.Runtime.CompilerServices.IndexerName("Items")] public Category this[string name] => get_Item(name);
        public CategoryNameMapIterator ForwardIterator() => new CategoryNameMapIterator(mMap.Values);
        public IEnumerator<Category> GetEnumerator() => mMap.Values.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
    public partial class CategoryNameMapIterator : ObjectIterator<Category> { internal CategoryNameMapIterator(IEnumerable<Category> i) : base(i) { } }

    /// <summary>The document's categories: every BuiltInCategory, created on first use.</summary>
    public partial class Categories : CategoryNameMap
    {
        readonly Dictionary<int, Category> mById = new Dictionary<int, Category>();
        internal Categories()
        {
            foreach (BuiltInCategory bic in Enum.GetValues(typeof(BuiltInCategory)))
                if (bic != BuiltInCategory.INVALID && !mById.ContainsKey((int)bic))
                {
                    var c = new Category { Id = new ElementId(bic), Name = LabelUtils.GetLabelFor(bic) };
                    c.HasMaterialQuantities = bic == BuiltInCategory.OST_Walls || bic == BuiltInCategory.OST_Floors || bic == BuiltInCategory.OST_Roofs || bic == BuiltInCategory.OST_Ceilings;
                    // Only these two categories are annotation here and every other one is Model.
                    // In Revit many more, such as dimensions and text notes, are annotation
                    // categories.
                    c.CategoryType = bic == BuiltInCategory.OST_RoomTags || bic == BuiltInCategory.OST_GenericAnnotation ? CategoryType.Annotation : CategoryType.Model;
                    mById[(int)bic] = c; mMap[c.Name] = c;
                }
        }
        [System.Runtime.CompilerServices.IndexerName("Items")] public Category this[BuiltInCategory bic] => get_Item(bic);
        public Category get_Item(BuiltInCategory bic) => mById.TryGetValue((int)bic, out var c) ? c : null;
        public new Category get_Item(string name) => base.get_Item(name);
        internal Category Find(ElementId id) => id != null && mById.TryGetValue(id.IntegerValue, out var c) ? c : null;
    }
}
