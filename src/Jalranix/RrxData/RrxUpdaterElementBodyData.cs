/*
 * Holds per-element updater data that owns one RrxBody. update creates that body on first use,
 * writes this element's id into the shared context and copies the body's kUpdated status. Two
 * getWorkingElements overloads pick out elements in a fixed set of fifteen categories. One filters
 * a given array of added elements. The other queries a whole document and then resets the body
 * manager singleton. reset and Dispose both dispose the body and set the field to null, so the
 * next update builds a new body, and isAvailable depends on the views manager finding a temporary
 * 3D view.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxData
{
    public class RrxUpdaterElementBodyData : RrxUpdaterElementData, IDisposable
    {
	/// <summary>
	/// Stays null from construction until the first update, and again after reset or dispose.
	/// </summary>
	protected RrxBody mBody;

	public RrxUpdaterElementBodyData()
	    : base()
	{
	    mBody = null;
	}

	/// <summary>
        /// Destroy the body, reset everything 
        /// </summary>
	private void dispose()
	{
	    RrxBody body = mBody;
	    if (body != null)
	    {
		//dispose of the body
		body.Dispose();
		mBody = null;
	    }

	    return;
	}

	/// <summary>
	/// Gives a new, empty instance of this same type whose body is null.
	/// </summary>
	public override Object createNew()
	{
	    return new RrxUpdaterElementBodyData();
	}
	
	public override void reset()
	{
	    // Base state is cleared before the body is released, and afterwards the next update starts
	    // from a freshly created body.
	    base.reset();

	    RrxBody body = mBody;
	    if (body != null)
	    {
		//reset the body
		body.Dispose();
		mBody = null;
	    }

	    return;
	}

	public override ResultStatus update(RrxUpdateContextData updateContext)
	{
	    // The body is created lazily, so an instance that is never updated never allocates one.
	    if (mBody == null)
	    {
		mBody = new RrxBody();
	    }

	    if (mBody == null)
	    {
		return ResultStatus.kError;
	    }

	    // The shared context is changed here before the body reads it, so the body updates this
	    // element, and the context keeps this id after the call.
	    updateContext.ElementId = mElementId;
	    mBody.update(updateContext);

	    // Only kUpdated is copied; any other body status leaves mUpdateStatus as it was, so this
	    // method never clears it.
	    if (mBody.getUpdateStatus() == UpdateStatus.kUpdated)
	    {
		mUpdateStatus = UpdateStatus.kUpdated;
	    }

	    return ResultStatus.kOk;
	}

	public override ResultStatus getWorkingElements(ElementArray addedElems, ElementArray elems)
	{
	    // A null array makes the method return kError before anything is appended.
	    if (addedElems == null)
	    {
		return ResultStatus.kError;
	    }

	    if (elems == null)
	    {
		return ResultStatus.kError;
	    }

	    foreach (Element e in addedElems)
	    {
		// Null elements and elements without a category are skipped rather than treated as errors.
		if (e == null)
		{
		    continue;
		}

		Category cat = e.Category;
		if (cat == null)
		{
		    continue;
		}

		// This is the same fifteen-category set as the document overload, including two categories
		// given only by raw integer ids; matches are appended, so any existing contents of elems
		// are kept.
		if (cat.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_Columns ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_Windows ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_Doors ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_Rooms ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFraming ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFramingSystem ||
		    cat.Id.IntegerValue == -2000181 ||
		    cat.Id.IntegerValue == -2000321 ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainWallPanels ||
		    cat.Id.IntegerValue == (int)BuiltInCategory.OST_CurtainWallMullions)
		{
		    elems.Append(e);
		}
	    }

	    return ResultStatus.kOk;
	}

	public override ResultStatus getWorkingElements(Document document, ElementArray elems)
	{
	    ResultStatus status = ResultStatus.kOk;
	    if (document == null)
	    {
		return ResultStatus.kError;
	    }

	    if (elems == null)
	    {
		return ResultStatus.kError;
	    }

	    FilteredElementCollector collector = new FilteredElementCollector(document);
	    List<ElementFilter> filters = new List<ElementFilter>();
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Walls));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Floors));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Roofs));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Ceilings));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Columns));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Windows));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Doors));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Rooms));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralColumns));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_StructuralFramingSystem));
	    filters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000181)));
	    filters.Add(new ElementCategoryFilter((BuiltInCategory)(-2000321)));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallPanels));
	    filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_CurtainWallMullions));

	    // OR-ing the category filters lets an element pass if it belongs to any one of them.
	    LogicalOrFilter filter = new LogicalOrFilter(filters);
	    if (filter == null)
	    {
		return ResultStatus.kError;
	    }

	    collector = collector.WherePasses(filter);

	    // Element types are excluded, so only placed instances reach elems.
	    ICollection<Element> v3dports = collector.WhereElementIsNotElementType().ToElements();
	    if (v3dports == null)
	    {
		return ResultStatus.kError;
	    }

	    foreach (Element p in v3dports)
	    {
		if (p == null)
		{
		    continue;
		}

		elems.Append(p);
	    }

	    // Cleanup runs only on the success path, after every element has been copied into elems.
	    Object localFilters = filters;
	    RrxUtil.clearObject(ref localFilters);
	    collector.Dispose();
	    filter.Dispose();
	    if (v3dports != null)
	    {
		IDisposable disposable = v3dports as IDisposable;
		if (disposable != null)
		{
		    disposable.Dispose();
		}
	    }

	    //start over with a fresh manager
	    RrxBodyManager.instance().reset();
	    return status;
	}

	/// <summary>
	/// override to true if we can do our thing,
	/// false otherwise
	/// </summary>
	public override bool isAvailable()
	{
	    View tempView = null;
	    RrxViewsManager mngr = RrxViewsManager.instance();
	    // The view returned through ref is discarded; only the status of the lookup decides
	    // availability.
	    return (mngr.findTemporary3DView(ref tempView) == ResultStatus.kOk);
	}

	#region BodyAccessors
	/// <summary>
	/// Accessor to mBody
	/// </summary>
	public RrxBody Body
	{
	    get
	    {
		return mBody;
	    }
	    set
	    {
		// Assigning does not dispose the body being replaced; the new body is then disposed by
		// this instance on reset or Dispose.
		mBody = value;
	    }
	}
	#endregion

	#region Dispose_Methods

	// Protected implementation of Dispose pattern.
	protected virtual void Dispose(bool disposing)
	{
	    // Only the disposing path releases the body, and the class declares no finalizer that
	    // would call with false.
	    if (disposing)
	    {
		dispose();
	    }
	}

	public void Dispose()
	{
	    Dispose(true);
	    GC.SuppressFinalize(this);
	}

	#endregion

	#region rxp

	/// <summary>
	/// A shared instance is built when the type initializes, and it starts with a null body.
	/// </summary>
	public static RrxUpdaterElementBodyData mDefaultData = new RrxUpdaterElementBodyData();
	#endregion
    }
}
/* eof */
