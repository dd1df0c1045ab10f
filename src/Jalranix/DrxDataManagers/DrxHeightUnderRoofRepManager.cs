/*
 * Manages height-under-roof annotation symbols and their detail lines in two workflows: cloning
 * elements and importing data. One shared instance is created and initialised on first request. It
 * registers its families and line handle with the caller's handler data, then reads element
 * parameters into per-element data objects. During cloning, symbol data and line data are cached,
 * so repeated reads of one element reuse one object until reset empties both caches. After
 * cloning, symbols without a room and every cloned line are deleted; on import only symbol data is
 * placed again.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Jalranix.DrxDataManagers
{
	/// <summary>
	/// Each interface method branches on the WorkingElementDataContext it receives; a context other
	/// than kClonedElements or kImportData gets kOk or kNotSet without doing any work.
	/// </summary>
	internal class DrxHeightUnderRoofRepManager : DrxIClonedElements, DrxIImportData, IDisposable
	{
		private readonly DrxFamily mHeightUnderRoofFamily = new DrxFamily();

		/// <summary>
		/// The handle is limited to DetailLine and DetailArc, the two types that getData treats as
		/// lines.
		/// </summary>
		private readonly DrxElementHandle mHeightUnderRoofLineHandle = new DrxElementHandle(typeof(DetailLine), typeof(DetailArc));

		private string hiddenLineStyleName;

		/// <summary>
		/// Symbol data is keyed by the integer element id and kept sorted by insertSorted;
		/// getCachedHeightUnderRoofRepData is what fills it.
		/// </summary>
		private readonly DrxIntInfoSortedArray mCacheHeightUnderRoofRepData = new DrxIntInfoSortedArray();

		/// <summary>
		/// Line data is looked up by the element object, not by its id.
		/// </summary>
		private readonly DrxArray mCacheHeightUnderRoofLineData = new DrxArray();

		/// <summary>
		/// This second family is registered only for import, paired with the main family.
		/// </summary>
		private readonly DrxFamily mHeightUnderRoofFamilyACL = new DrxFamily();

		private static DrxHeightUnderRoofRepManager mpManager = null;

		public virtual ResultStatus getWorkingElementData(WorkingElementDataContext context, DrxElementHandlerManagerData elementHandlerManagerData)
		{
			if (elementHandlerManagerData == null)
			{
				return ResultStatus.kFail;
			}
			if (context == WorkingElementDataContext.kClonedElements)
			{
				// For cloning, the main family and the line handle are each registered on their
				// own, with no partner.
				elementHandlerManagerData.add(mHeightUnderRoofFamily, null);
				elementHandlerManagerData.add(mHeightUnderRoofLineHandle, null);
			}
			else if (context == WorkingElementDataContext.kImportData)
			{
				elementHandlerManagerData.add(mHeightUnderRoofFamilyACL, mHeightUnderRoofFamily);
			}
			return ResultStatus.kOk;
		}

		public virtual ResultStatus getData(WorkingElementDataContext context, Autodesk.Revit.DB.Element elem, ref object data)
		{
			DrxHeightUnderRoofRepData metData_ = null;
			DrxHeightUnderRoofLineData metData_2 = null;
			DrxPersistencyContext drxPersistencyContext = null;
			ResultStatus result = ResultStatus.kOk;
			Autodesk.Revit.DB.Group group = null;
			if (elem == null)
			{
				return ResultStatus.kFail;
			}
			if (context == WorkingElementDataContext.kClonedElements)
			{
				// The type check is exact, so a subclass of AnnotationSymbol fails the line check
				// below and gets kNotExecutable.
				if (elem.GetType() == typeof(AnnotationSymbol))
				{
					metData_ = null;
					// An element inside a group is skipped with kIgnoreElement, and data is left
					// as passed in.
					DrxUtil.getGroup(elem, ref group);
					if (group != null)
					{
						result = ResultStatus.kIgnoreElement;
					}
					else
					{
						// This creates and caches the symbol data on first use; if the element's
						// parameters are kNotFound the cache hands back null and the whole call
						// fails.
						result = getCachedHeightUnderRoofRepData(elem, ref metData_, true);
						if (metData_ == null)
						{
							return ResultStatus.kFail;
						}
						data = metData_;
					}
				}
				else if (elem.GetType() != typeof(DetailLine) && elem.GetType() != typeof(DetailArc))
				{
					result = ResultStatus.kNotExecutable;
					data = null;
				}
				else
				{
					metData_2 = null;
					// The line is fetched again by id from the current context's document; if that
					// document has no such element, the call fails.
					elem = DrxContext.currentContext().document().GetElement(elem.Id);
					if (elem == null)
					{
						return ResultStatus.kFail;
					}
					DrxUtil.getGroup(elem, ref group);
					if (group != null)
					{
						result = ResultStatus.kIgnoreElement;
					}
					else
					{
						result = getCacheHeightUnderRoofLineData(elem, ref metData_2, true);
						// A null line object fails the call unless the status is kNotFound, which
						// is passed back to the caller.
						if (result != ResultStatus.kNotFound && metData_2 == null)
						{
							return ResultStatus.kFail;
						}
						data = metData_2;
					}
				}
			}
			else if (context == WorkingElementDataContext.kImportData)
			{
				// Import reads parameters straight from the element into fresh objects and
				// bypasses both caches; the persistency context is disposed when the block ends.
				using (DrxPersistencyContext metContext_ = new DrxPersistencyContext(PersistencyType.kElementParameters))
				{
					drxPersistencyContext = metContext_;
					// Symbols produce no import data here: the result stays kOk and data keeps its
					// incoming value.
					if (elem.GetType() != typeof(AnnotationSymbol))
					{
						if (elem.GetType() != typeof(DetailLine) && elem.GetType() != typeof(DetailArc))
						{
							result = ResultStatus.kNotExecutable;
							data = null;
						}
						else
						{
							elem = DrxContext.currentContext().document().GetElement(elem.Id);
							if (elem == null)
							{
								return ResultStatus.kFail;
							}
							DrxUtil.getGroup(elem, ref group);
							if (group != null)
							{
								result = ResultStatus.kIgnoreElement;
							}
							else
							{
								DrxHeightUnderRoofLineData data3 = new DrxHeightUnderRoofLineData();
								if (data3 == null)
								{
									return ResultStatus.kFail;
								}
								drxPersistencyContext.Element = elem;
								// Line parameters are read first, and kNotCompatible ends the
								// import with that status.
								result = data3.getParameters(drxPersistencyContext);
								if (result == ResultStatus.kNotCompatible || result == ResultStatus.kNotCompatible)
								{
									return result;
								}
								DrxImportData importData = new DrxImportData();
								if (importData == null)
								{
									return ResultStatus.kFail;
								}
								importData.ParametersData = data3;
								// The import record holds the line data and the element's point
								// location, and reads its own parameters through the same context;
								// the status of that last read is what the method returns.
								importData.Location = (elem.Location as LocationPoint).Point;
								importData.HasFamilyInstance = true;
								result = importData.getParameters(drxPersistencyContext);
								data = importData;
							}
						}
					}
				}
			}
			else
			{
				result = ResultStatus.kNotSet;
			}
			return result;
		}

		public virtual ResultStatus fixClonedElementData(DrxParametersData data)
		{
			ResultStatus result = ResultStatus.kOk;
			if (data == null)
			{
				return ResultStatus.kFail;
			}
			if (data.Element == null)
			{
				return ResultStatus.kFail;
			}
			// Exact type checks choose the branch; any other data type gets kNotExecutable and
			// nothing is deleted.
			if (data.GetType() == typeof(DrxHeightUnderRoofRepData))
			{
				DrxHeightUnderRoofRepData drxHeightUnderRoofRepData = data as DrxHeightUnderRoofRepData;
				if (drxHeightUnderRoofRepData == null)
				{
					return ResultStatus.kFail;
				}
				// A cloned symbol with no room is deleted; a symbol that has a room is kept and
				// the method returns kOk.
				if (drxHeightUnderRoofRepData.Room == null)
				{
					result = DrxUtil.deleteElement(drxHeightUnderRoofRepData.Element, true);
				}
			}
			else if (data.GetType() == typeof(DrxHeightUnderRoofLineData))
			{
				// A cloned line is deleted whatever its data holds.
				result = DrxUtil.deleteElement(data.Element, true);
			}
			else
			{
				result = ResultStatus.kNotExecutable;
			}
			return result;
		}

		/// <summary>
		/// Places a height-under-roof symbol for imported symbol data at its stored location, in
		/// its owner view, and writes its parameters onto it (as the floor manager does for floor
		/// areas). Imported lines are drawn again by the next calculation.
		/// </summary>
		public virtual ResultStatus setData(WorkingElementDataContext context, DrxImportData data)
		{
			if (data == null)
			{
				return ResultStatus.kInvalidData;
			}
			if (context != WorkingElementDataContext.kImportData || !(data.ParametersData is DrxHeightUnderRoofRepData))
			{
				return ResultStatus.kOk;
			}
			// The new instance uses the first annotation symbol type of the main family.
			return DrxElementFactory.instance().newInstance(data, mHeightUnderRoofFamily.FirstAnnotationSymbolType);
		}

		public virtual ResultStatus validateData(WorkingElementDataContext context, object data)
		{
			return ResultStatus.kOk;
		}

		public virtual ResultStatus endSetData(WorkingElementDataContext context)
		{
			return ResultStatus.kOk;
		}

		public static DrxHeightUnderRoofRepManager instance()
		{
			if (mpManager == null)
			{
				mpManager = new DrxHeightUnderRoofRepManager();
				// init runs once, when the instance is created; resetProjectResource runs it
				// again.
				if (mpManager != null)
				{
					mpManager.init();
				}
			}
			return mpManager;
		}

		/// <summary>
		/// This clears both caches and resets both families. The line handle and the hidden line
		/// style name are kept.
		/// </summary>
		/// <summary>
		/// The families are found again in the next project (the default heights under roofs come
		/// with them).
		/// </summary>
		public ResultStatus resetProjectResource()
		{
			mHeightUnderRoofFamily.reset();
			mHeightUnderRoofFamilyACL.reset();
			init();
			return ResultStatus.kOk;
		}

		public void reset()
		{
			// Both caches and both families are cleared, but init is not rerun, so
			// hiddenLineStyleName keeps its current value.
			mCacheHeightUnderRoofRepData.reset();
			mCacheHeightUnderRoofLineData.removeAll();
			mHeightUnderRoofFamily.reset();
			mHeightUnderRoofFamilyACL.reset();
		}

		public ResultStatus getCachedHeightUnderRoofRepData(Autodesk.Revit.DB.Element element, ref DrxHeightUnderRoofRepData cacheData, bool bCreateIfNotExist)
		{
			DrxPersistencyContext drxPersistencyContext = null;
			ResultStatus resultStatus = ResultStatus.kOk;
			if (element == null)
			{
				return ResultStatus.kFail;
			}
			int index = 0;
			// The lookup uses the integer id, so an element with id 4711 finds the entry inserted
			// under 4711. On a miss with bCreateIfNotExist false, cacheData is left alone and kOk
			// is returned.
			object obj = mCacheHeightUnderRoofRepData.getAt(element.Id.IntegerValue, ref index);
			if (obj != null)
			{
				DrxHeightUnderRoofRepData drxHeightUnderRoofRepData = obj as DrxHeightUnderRoofRepData;
				cacheData = drxHeightUnderRoofRepData;
				if (drxHeightUnderRoofRepData == null)
				{
					return ResultStatus.kFail;
				}
			}
			else if (bCreateIfNotExist)
			{
				using (DrxPersistencyContext drxPersistencyContext2 = new DrxPersistencyContext(PersistencyType.kElementParameters))
				{
					drxPersistencyContext = drxPersistencyContext2;
					drxPersistencyContext.Element = element;
					DrxHeightUnderRoofRepData repData = new DrxHeightUnderRoofRepData();
					cacheData = repData;
					if (repData == null)
					{
						return ResultStatus.kFail;
					}
					resultStatus = repData.getParameters(drxPersistencyContext);
					// kOk and kNotCompatible are cached. kNotFound hands back null. Any other
					// status hands back the new object without caching it, so the next call reads
					// the element again.
					switch (resultStatus)
					{
					case ResultStatus.kOk:
					case ResultStatus.kNotCompatible:
						mCacheHeightUnderRoofRepData.insertSorted(element.Id.IntegerValue, cacheData);
						break;
					case ResultStatus.kNotFound:
						cacheData = null;
						break;
					}
				}
			}
			return resultStatus;
		}

		public ResultStatus getCacheHeightUnderRoofLineData(Autodesk.Revit.DB.Element element, ref DrxHeightUnderRoofLineData cacheData, bool bCreateIfNotExist)
		{
			DrxPersistencyContext drxPersistencyContext = null;
			ResultStatus result = ResultStatus.kOk;
			if (element == null)
			{
				return ResultStatus.kFail;
			}
			// On a miss with bCreateIfNotExist false, cacheData is left alone and kOk is returned.
			object obj = mCacheHeightUnderRoofLineData.get(element);
			if (obj != null)
			{
				DrxHeightUnderRoofLineData drxHeightUnderRoofLineData = obj as DrxHeightUnderRoofLineData;
				cacheData = drxHeightUnderRoofLineData;
				if (drxHeightUnderRoofLineData == null)
				{
					return ResultStatus.kFail;
				}
			}
			else if (bCreateIfNotExist)
			{
				cacheData = new DrxHeightUnderRoofLineData();
				if (cacheData == null)
				{
					return ResultStatus.kFail;
				}
				using (DrxPersistencyContext drxPersistencyContext2 = new DrxPersistencyContext(PersistencyType.kElementParameters))
				{
					drxPersistencyContext = drxPersistencyContext2;
					drxPersistencyContext.Element = element;
					result = cacheData.getParameters(drxPersistencyContext);
					// Here the rule is the reverse of the symbol cache: on kNotFound and kNotSet
					// the new object is returned uncached, and every other status, failures
					// included, is cached.
					switch (result)
					{
					case ResultStatus.kNotFound:
					case ResultStatus.kNotSet:
						break;
					default:
						mCacheHeightUnderRoofLineData.add(cacheData);
						break;
					}
				}
			}
			return result;
		}

		public DrxFamily HeightUnderRoofFamily
		{
			get
			{
				return mHeightUnderRoofFamily;
			}
		}

		public DrxFamily HeightUnderRoofFamilyACL
		{
			get
			{
				return mHeightUnderRoofFamilyACL;
			}
		}

		private void init()
		{
			// Without the project resource manager, init returns early and the hidden line style
			// name stays unset.
			DrxResourceManager projectResourceManager = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project, DrxUtil.getCommonAssembly());
			if (projectResourceManager == null)
			{
				return;
			}
			DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational, DrxUtil.getCommonAssembly());
			if (resourceManager != null)
			{
				// The resource string replaces this default as soon as it is read.
				hiddenLineStyleName = "<Hidden>";
				hiddenLineStyleName = resourceManager.getString("RevitTextHiddenLineType");
			}
		}

		public void art()
		{
		}

		/// <summary>
		/// Each member is disposed inside its own finally, so an exception from one still lets the
		/// remaining members be disposed.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
		{
			if (bDisposing)
			{
				try
				{
					mHeightUnderRoofFamilyACL.Dispose();
				}
				finally
				{
					try
					{
						mCacheHeightUnderRoofLineData.Dispose();
					}
					finally
					{
						try
						{
							mCacheHeightUnderRoofRepData.Dispose();
						}
						finally
						{
							try
							{
								mHeightUnderRoofLineHandle.Dispose();
							}
							finally
							{
								mHeightUnderRoofFamily.Dispose();
							}
						}
					}
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			// Dispose(true) releases the families, caches and line handle, and finalization is
			// then suppressed for this object.
			GC.SuppressFinalize(this);
		}
	}
}
