// Revit API stand-in: FilteredElementCollector and the element filters, over the document's elements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public partial class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        readonly Document mDoc;
        IEnumerable<Element> mSet;
        /// <summary>
        /// Enumerating with no filter applied yields every element here, unlike Revit, which throws
        /// until the collector has at least one filter.
        /// </summary>
        public FilteredElementCollector(Document doc) { mDoc = doc; mSet = doc.mElements.Values; }
        /// <summary>
        /// An id that is not a view is not rejected, unlike Revit, which throws; elements are kept
        /// by owner view and hidden state only, not by what the view actually shows.
        /// </summary>
        public FilteredElementCollector(Document doc, ElementId viewId)
        {
            mDoc = doc;
            var view = doc.GetElement(viewId) as View;
            mSet = doc.mElements.Values.Where(e => !(e is ElementType) && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId)
                                                  && (view == null || !view.IsHidden(e.Id)));
        }
        public FilteredElementCollector(Document doc, ICollection<ElementId> ids) { mDoc = doc; mSet = ids.Select(doc.GetElement).Where(e => e != null).ToList(); }
        FilteredElementCollector Where(Func<Element, bool> f) { mSet = mSet.Where(f).ToList(); return this; }
        public FilteredElementCollector OfClass(Type t) => Where(e => t.IsInstanceOfType(e));
        public FilteredElementCollector OfCategory(BuiltInCategory c) => Where(e => e.Category?.Id.IntegerValue == (int)c);
        public FilteredElementCollector OfCategoryId(ElementId c) => Where(e => e.Category?.Id == c);
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));
        public FilteredElementCollector WherePasses(ElementFilter f) => Where(f.PassesFilter);
        public IList<Element> ToElements() => mSet.ToList();
        public ICollection<ElementId> ToElementIds() => mSet.Select(e => e.Id).ToList();
        public FilteredElementIterator GetElementIterator() => new FilteredElementIterator(mSet);
        public IEnumerator<Element> GetEnumerator() => mSet.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Releases nothing in this stub, whereas Revit's collector frees its native object here.
        /// </summary>
        public void Dispose() { }
    }

    public partial class FilteredElementIterator : IEnumerator<Element>
    {
        readonly List<Element> mItems; int mPos = -1;
        internal FilteredElementIterator(IEnumerable<Element> items) { mItems = items.ToList(); }
        public bool MoveNext() => ++mPos < mItems.Count;
        public void Reset() => mPos = -1;
        public Element Current => mItems[mPos];
        object IEnumerator.Current => Current;
        public void Dispose() { }
    }
    public partial class FilteredElementIdIterator : IEnumerator<ElementId>
    {
        readonly List<ElementId> mItems; int mPos = -1;
        internal FilteredElementIdIterator(IEnumerable<ElementId> items) { mItems = items.ToList(); }
        public bool MoveNext() => ++mPos < mItems.Count;
        public void Reset() => mPos = -1;
        public ElementId Current => mItems[mPos];
        object IEnumerator.Current => Current;
        public void Dispose() { }
    }

    public abstract partial class ElementFilter : IDisposable
    {
        protected ElementFilter(bool inverted) { Inverted = inverted; }
        public bool Inverted { get; }
        protected abstract bool Test(Element e);
        public bool PassesFilter(Element e) => Test(e) != Inverted;
        public bool PassesFilter(Document doc, ElementId id) => PassesFilter(doc.GetElement(id));
        public void Dispose() { }
    }
    public partial class ElementClassFilter : ElementFilter
    {
        readonly Type mType;
        public ElementClassFilter(Type t) : this(t, false) { }
        public ElementClassFilter(Type t, bool inverted) : base(inverted) { mType = t; }
        protected override bool Test(Element e) => mType.IsInstanceOfType(e);
    }
    public partial class ElementCategoryFilter : ElementFilter
    {
        readonly int mCategory;
        public ElementCategoryFilter(BuiltInCategory c) : this(c, false) { }
        public ElementCategoryFilter(BuiltInCategory c, bool inverted) : base(inverted) { mCategory = (int)c; }
        public ElementCategoryFilter(ElementId c) : this(c, false) { }
        public ElementCategoryFilter(ElementId c, bool inverted) : base(inverted) { mCategory = c.IntegerValue; }
        protected override bool Test(Element e) => e.Category?.Id.IntegerValue == mCategory;
    }
    public partial class ElementMulticategoryFilter : ElementFilter
    {
        readonly HashSet<int> mCategories;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> c) : this(c, false) { }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> c, bool inverted) : base(inverted) { mCategories = new HashSet<int>(c.Select(x => (int)x)); }
        public ElementMulticategoryFilter(ICollection<ElementId> c) : base(false) { mCategories = new HashSet<int>(c.Select(x => x.IntegerValue)); }
        protected override bool Test(Element e) => e.Category != null && mCategories.Contains(e.Category.Id.IntegerValue);
    }
    public partial class ElementIsElementTypeFilter : ElementFilter
    {
        public ElementIsElementTypeFilter() : base(false) { }
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }
        protected override bool Test(Element e) => e is ElementType;
    }
    public partial class ElementLevelFilter : ElementFilter
    {
        readonly ElementId mLevel;
        public ElementLevelFilter(ElementId level) : this(level, false) { }
        public ElementLevelFilter(ElementId level, bool inverted) : base(inverted) { mLevel = level; }
        protected override bool Test(Element e) => e.LevelId == mLevel;
    }
    public partial class ExclusionFilter : ElementFilter
    {
        readonly ICollection<ElementId> mIds;
        public ExclusionFilter(ICollection<ElementId> ids) : base(false) { mIds = ids; }
        protected override bool Test(Element e) => !mIds.Contains(e.Id);
    }
    /// <summary>Elements whose boxes overlap the given element's box (a plain stand-in for solid intersection).</summary>
    public partial class ElementIntersectsElementFilter : ElementFilter
    {
        readonly Element mElement;
        public ElementIntersectsElementFilter(Element e) : this(e, false) { }
        public ElementIntersectsElementFilter(Element e, bool inverted) : base(inverted) { mElement = e; }
        protected override bool Test(Element e)
        {
            if (e.Id == mElement.Id) return false;
            var a = mElement.get_BoundingBox(null); var b = e.get_BoundingBox(null);
            return a != null && b != null && a.Min.X < b.Max.X && b.Min.X < a.Max.X && a.Min.Y < b.Max.Y && b.Min.Y < a.Max.Y && a.Min.Z < b.Max.Z && b.Min.Z < a.Max.Z;
        }
    }
    public partial class ElementIntersectsSolidFilter : ElementFilter
    {
        readonly Solid mSolid;
        public ElementIntersectsSolidFilter(Solid s) : this(s, false) { }
        public ElementIntersectsSolidFilter(Solid s, bool inverted) : base(inverted) { mSolid = s; }
        /// <summary>
        /// Only the solid's bounding box is tested against the element's box, unlike Revit, which
        /// tests the solid's geometry itself.
        /// </summary>
        protected override bool Test(Element e)
        {
            var a = mSolid.GetBoundingBox(); var b = e.get_BoundingBox(null);
            return b != null && a.Min.X < b.Max.X && b.Min.X < a.Max.X && a.Min.Y < b.Max.Y && b.Min.Y < a.Max.Y && a.Min.Z < b.Max.Z && b.Min.Z < a.Max.Z;
        }
    }
    public partial class LogicalOrFilter : ElementFilter
    {
        readonly IList<ElementFilter> mFilters;
        public LogicalOrFilter(ElementFilter a, ElementFilter b) : base(false) { mFilters = new[] { a, b }; }
        public LogicalOrFilter(IList<ElementFilter> filters) : base(false) { mFilters = filters; }
        protected override bool Test(Element e) => mFilters.Any(f => f.PassesFilter(e));
    }
    public partial class LogicalAndFilter : ElementFilter
    {
        readonly IList<ElementFilter> mFilters;
        public LogicalAndFilter(ElementFilter a, ElementFilter b) : base(false) { mFilters = new[] { a, b }; }
        public LogicalAndFilter(IList<ElementFilter> filters) : base(false) { mFilters = filters; }
        protected override bool Test(Element e) => mFilters.All(f => f.PassesFilter(e));
    }
}
