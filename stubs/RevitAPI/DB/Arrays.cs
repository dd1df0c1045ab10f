// Revit API stand-in: the Revit array, set and iterator classes (CurveArray, ElementSet, ...),
// plain lists behind the Revit calls.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>Base of Revit's API objects, with the dispose pattern their subclasses override.</summary>
    public abstract class APIObject : IDisposable
    {
        public virtual bool IsReadOnly => false;
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    /// <summary>Common base of the Revit arrays and sets: a list with Revit's members.</summary>
    public abstract class ObjectArray<T> : APIObject, IEnumerable<T>
    {
        internal readonly List<T> mItems = new List<T>();
        public int Size => mItems.Count;
        public bool IsEmpty => mItems.Count == 0;
        [System.Runtime.CompilerServices.IndexerName("Items")] public T this[int index] { get => mItems[index]; set => mItems[index] = value; }
        public T get_Item(int index) => mItems[index];
        public void set_Item(int index, T item) => mItems[index] = item;
        public virtual void Append(T item) => mItems.Add(item);
        public virtual void Insert(T item, int index) => mItems.Insert(index, item);
        public void Clear() => mItems.Clear();
        public IEnumerator<T> GetEnumerator() => mItems.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => mItems.GetEnumerator();
    }

    /// <summary>Common base of the Revit sets (no order, no repeats).</summary>
    public abstract class ObjectSet<T> : APIObject, IEnumerable<T>
    {
        internal readonly List<T> mItems = new List<T>();
        public int Size => mItems.Count;
        public bool IsEmpty => mItems.Count == 0;
        public bool Insert(T item) { if (Contains(item)) return false; mItems.Add(item); return true; }
        public virtual bool Contains(T item) => mItems.Contains(item);
        public void Clear() => mItems.Clear();
        public IEnumerator<T> GetEnumerator() => mItems.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => mItems.GetEnumerator();
    }

    /// <summary>Common base of the Revit iterators.</summary>
    public abstract class ObjectIterator<T> : APIObject, IEnumerator
    {
        readonly IList<T> mItems;
        int mPos = -1;
        protected ObjectIterator(IEnumerable<T> items) { mItems = new List<T>(items); }
        public bool MoveNext() => ++mPos < mItems.Count;
        public void Reset() => mPos = -1;
        public object Current => mItems[mPos];
    }

    public partial class CurveArray : ObjectArray<Curve> { public CurveArrayIterator ForwardIterator() => new CurveArrayIterator(mItems); }
    public partial class CurveArrayIterator : ObjectIterator<Curve> { internal CurveArrayIterator(IEnumerable<Curve> i) : base(i) { } }
    public partial class CurveArrArray : ObjectArray<CurveArray> { public CurveArrArrayIterator ForwardIterator() => new CurveArrArrayIterator(mItems); }
    public partial class CurveArrArrayIterator : ObjectIterator<CurveArray> { internal CurveArrArrayIterator(IEnumerable<CurveArray> i) : base(i) { } }
    public partial class ElementArray : ObjectArray<Element> { public ElementArrayIterator ForwardIterator() => new ElementArrayIterator(mItems); }
    public partial class ElementArrayIterator : ObjectIterator<Element> { internal ElementArrayIterator(IEnumerable<Element> i) : base(i) { } }
    public partial class FaceArray : ObjectArray<Face> { }
    public partial class EdgeArray : ObjectArray<Edge> { }
    public partial class EdgeArrayArray : ObjectArray<EdgeArray> { public EdgeArrayArrayIterator ForwardIterator() => new EdgeArrayArrayIterator(mItems); }
    public partial class EdgeArrayArrayIterator : ObjectIterator<EdgeArray> { internal EdgeArrayArrayIterator(IEnumerable<EdgeArray> i) : base(i) { } }
    public partial class IntersectionResultArray : ObjectArray<IntersectionResult> { }
    public partial class ElementSet : ObjectSet<Element>
    {
        public override bool Contains(Element e) => mItems.Exists(x => x.Id == e.Id);
        public ElementSetIterator ForwardIterator() => new ElementSetIterator(mItems);
    }
    public partial class ElementSetIterator : ObjectIterator<Element> { internal ElementSetIterator(IEnumerable<Element> i) : base(i) { } }
    /// <summary>Holds categories by their ids: a built-in category is the same in every document.</summary>
    public partial class CategorySet : ObjectSet<Category> { public override bool Contains(Category item) => mItems.Exists(c => c.Id == item?.Id); }
    public partial class ViewSet : ObjectSet<View> { }
    public partial class ParameterSet : ObjectSet<Parameter> { public ParameterSetIterator ForwardIterator() => new ParameterSetIterator(mItems); }
    public partial class ParameterSetIterator : ObjectIterator<Parameter> { internal ParameterSetIterator(IEnumerable<Parameter> i) : base(i) { } }
    public partial class GroupSet : ObjectSet<Group> { public GroupSetIterator ForwardIterator() => new GroupSetIterator(mItems); }
    public partial class GroupSetIterator : ObjectIterator<Group> { internal GroupSetIterator(IEnumerable<Group> i) : base(i) { } }
}
