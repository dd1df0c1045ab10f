using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using ResultStatus = Jalranix.DrxEnums.ResultStatus;

namespace Jalranix.DrxUtils
{
	/// <summary>
	/// Wraps one annotation, room-tag or area-tag family for the open project: its per-culture
	/// name, source path, resolved Revit family and cached list of types. Ordering follows the
	/// family name through DrxUtilDb.compare.
	/// </summary>
	public class DrxFamily : DrxIElementHandler, DrxIProjectResourceHandler, IComparable, IDisposable
	{
		/// <summary>
		/// Cache of the family's types. Empty means not fetched yet, so readers refill it on
		/// demand, and reset() clears it.
		/// </summary>
		private readonly DrxElementSortedArray mTypes = new DrxElementSortedArray();

		/// <summary>
		/// Used to keep the corresponding family name for a specific culture in order to be able to compare comparing 
		/// the family type.
		/// </summary>
		private readonly DrxStringResource mFamilyName = new DrxStringResource();

		/// <summary>
		/// Storing the path for family types that are going to be copied to project
		/// </summary>
		private string mPath;

		/// <summary>
		/// Family type
		/// </summary>
		private Type mType;

		/// <summary>
		/// Family flags
		/// </summary>
		private readonly DrxBitFlag mFlags = new DrxBitFlag((uint)Flags.kSize);

		/// <summary>
		/// used for the families that are already copied to project
		/// </summary>
		private Autodesk.Revit.DB.Family mFamily;

		/// <summary>
		/// we never want to unload loadedbydefault families (not copied to project because they do not have a substitute 
		/// family in the project) so we are going to keep a flag here and always use this flag to unload the family
		/// </summary>
		private bool isInternalFamily;

		/// <summary>
		/// using this to find the families that are coming from internal location
		/// </summary>
		private FamilyId mFamilyId;

		public enum Type
		{
			kAnnotationSymbolType,
			kRoomTagType,
			kAreaTagType
		}

		/// <summary>
		/// Family flags
		/// </summary>
		public enum Flags
		{
			kCheckedFamilyLoaded,
			kIsFamilyLoaded,
			kSize
		}

		/// <summary>
		/// Sets up the name for the project culture and clears all cached state. With a null name
		/// the path becomes empty. With a named family and an empty path it becomes "//", so path
		/// must not be null when familyName is not null.
		/// </summary>
		public void init(string familyName, string path, Type type, FamilyId familyId)
		{
			mFamilyName.set(familyName, true, Modules.kDrxBase_Project, DrxResourceManagerProvider.getProjectCulture());

			if (familyName != null)
			{
				mPath = path;
				if (path.Length == 0)
				{
					mPath = "//";
				}
			}
			else
			{
				mPath = string.Empty;
			}

			mFamilyId = familyId;

			mType = type;
			mFlags.setAllFlags(false);
			mFamily = null;
			isInternalFamily = false;
		}

		/// <summary>
		/// Clears elements first, so callers get an empty array and eSucceeded when the family is
		/// not in the project. Annotation and area tags are listed by family name. Room tags return
		/// every room, taken from the cache manager.
		/// </summary>
		public virtual ResultStatus getAllElementsInProject(ElementArray elements)
		{
			using(DrxElementIdArray elementIds = new DrxElementIdArray())
			{
				elements.Clear();
				if (mTypes.Size == 0)
				{
					if (!isFamilyLoaded())
					{
						//familyname is not inserted yet
						return ResultStatus.kOk;
					}
					// Passes false so this read-only query never loads the family into the
					// project.
					getFamilyTypes(false);
				}
				if (mType == Type.kAreaTagType || mType == Type.kAnnotationSymbolType)
				{
					string annotationSymbolName = DrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue);
					return getFamilyAnnotationSymbols(annotationSymbolName, elements);
				}
				// Any Type value added later lands here until it gets its own branch.
				if (mType != Type.kRoomTagType)
				{
					return ResultStatus.kNotImplementedYet;
				}
				DrxCacheManager.instance();
				DrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Rooms, true, false, elementIds);
				return elementIds.convertToElementArray(elements);
			}
		}


		/// <summary>
		/// Anything that is not a DrxFamily, including null, sorts after this one.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			if (!(obj is DrxFamily drxFamily))
			{
				return 1;
			}
			string strA = mFamilyName.StringValue;
			string strB = drxFamily.mFamilyName.StringValue;
			return (int)DrxUtilDb.compare(strA, strB);
		}


		/// <summary>
		/// Deletes the resolved family from the document and then drops the cached state. It stops
		/// early when the family is not loaded or was never resolved.
		/// </summary>
		public virtual ResultStatus resetProjectResource()
		{
			if (!isFamilyLoaded())
			{
				return ResultStatus.kNotFound;
			}
			if (mFamily == null)
			{
				return ResultStatus.kNullReference;
			}
			DrxUtil.deleteElement(mFamily, false);

			reset();

			return ResultStatus.kOk;
		}


		public virtual ResultStatus purgeProjectResource()
		{
			// Walks every supported culture, switching the name to that culture and deleting the
			// matching family if it is loaded. reset() runs before each switch so the loaded check
			// is recomputed for the new name, not answered from the cached flag.
			for (Culture culture = Culture.kFirst; (int)culture <= (int)Culture.kLast; culture++)
			{
				reset();
				mFamilyName.reset(culture);

				resetProjectResource();
			}
			// Leaves the object cleared, with the name set to the last culture visited.
			reset();

			return ResultStatus.kOk;
		}


		/// <summary>
		/// The reset is required because the loaded flags and types were cached for the previous
		/// culture's name.
		/// </summary>
		public virtual ResultStatus setCultureToProjectResource(Culture culture)
		{
			reset();
			mFamilyName.reset(culture);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Loading the family if not already loaded and getting the list of family types
		/// </summary>
		/// <param name="bLoadFamily"></param>
		/// <returns></returns>
		private ResultStatus getFamilyTypes(bool bLoadFamily)
		{
			ResultStatus retVal = ResultStatus.kOk;
			string familyName = DrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue);

			ISet<ElementId> elementIds = null;
			if (mTypes.Size > 0)
			{
				return ResultStatus.kOk;
			}

			// When the family is internal, mFamily keeps whatever isFamilyLoaded found, and
			// nothing is loaded from mPath.
			if (bLoadFamily && (!isInternalFamily))
			{
				//not loading the builtin families - since they a re loaded by default, bad things will happen when we unload
				//them

				retVal = DrxUtil.loadFamily(mPath, mFamilyName.StringValue, ref mFamily);
				if (retVal != ResultStatus.kOk)
				{
					return ResultStatus.kFamilyNotFound;
				}
			}

			if (mFamily != null)
			{

				elementIds = mFamily.GetFamilySymbolIds();
			}

			if (elementIds != null)
			{
				foreach (ElementId elementId in elementIds)
				{
					var familySymbol = DrxElementId.getElement(elementId) as FamilySymbol;

					if (familySymbol == null)
					{
						continue;
					}
					mTypes.Append(familySymbol);
				}
				// Types taken from the Revit family win. The name-based lookups below run only
				// when it has no usable symbols.
				if (mTypes.Size > 0)
				{
					return retVal;
				}
			}
			// Area tags have no fallback here, so they can end with eNoTypesDefined.
			switch (mType)
			{
					case Type.kAnnotationSymbolType:
						DrxUtil.getFamilyAnnotationTypes(familyName, mTypes);
						break;
					case Type.kRoomTagType:
						getRoomTagTypes();
						break;
			}

			ResultStatus status = ResultStatus.kOk;
			if (mTypes.Size == 0)
			{
				status = ResultStatus.kNotFound;
			}
			return status;
		}
		/// <summary>
		/// Public form that may load the family from mPath into the project.
		/// </summary>
		public ResultStatus getFamilyTypes()
		{
			return getFamilyTypes(true);
		}

		/// <summary>
		/// what could be the model patterns?
		/// 
		/// proj1: model element with an annotation symbol with a room tag type -> room tag symbols are type of annotation symbol,
		///        model element with an instance element with a room tag -> room tag is hosted by the Room
		///        model element with an instance element with a room tag in it -> room tag is NOT hosted by anything
		///        project set with multiple files
		/// 
		/// proj2: model element with no family instances -> all families are coming from internal data to the project
		/// </summary>
		/// <param name="element"></param>
		/// <returns></returns>
		public bool isFamilyInstances(Element element)
		{
			var tagAnnotation = element as AnnotationSymbol;
			if (tagAnnotation == null)
			{
				return false;
			}

			// Checks the name without extension, unlike isFamilyLoaded(). Types are fetched only
			// when that family is already present.
			if (mTypes.Size == 0)
			{
				if (!DrxUtil.isFamilyLoaded(DrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue)))
				{
					return false;
				}
				//the family is loaded and just didnt get Types (because we didnt load the family one and only) time
				getFamilyTypes();
			}

			// Matches by the annotation's element type, so only instances of this family's cached
			// types count.
			int foundIdx = -1;
			return mTypes.find(DrxUtil.getElementType(tagAnnotation), ref foundIdx);
		}

		/// <summary>
		/// Clears types and the loaded-check flags so the next query looks again. An internal
		/// family keeps its Revit family reference.
		/// </summary>
		public void reset()
		{
			mTypes.Clear();
			mFlags.setAllFlags(false);
			if (!isInternalFamily)
			{
				//we are not unloading the built-in ones... we are only unloading the external families
				mFamily = null;
			}
		}

		/// <summary>
		/// True when the family file is found as given or below one of the application's
		/// library folders.
		/// </summary>
		public bool familyFileExist()
		{
			string fileName = mFamilyName.StringValue;
			if (string.IsNullOrEmpty(fileName))
				return false;
			string relative = ((mPath ?? string.Empty) + fileName).TrimStart('/', '\\');
			if (System.IO.File.Exists(relative))
				return true;
			Autodesk.Revit.ApplicationServices.Application application = DrxContext.currentContext() != null ? DrxContext.currentContext().application() : null;
			if (application == null)
				return false;
			foreach (string libraryPath in application.GetLibraryPaths().Values)
			{
				if (System.IO.File.Exists(System.IO.Path.Combine(libraryPath, relative)))
					return true;
			}
			return false;
		}

		public bool isFamilyLoaded()
		{
			//check if we already calculated for this instance. multiple modules may use this method and we even may encounter
			//a non-existing family couple of time for the same instance
			Autodesk.Revit.DB.Family family = null;
			// The result is cached for the first check only: until reset(), a family that was
			// absent is reported as absent even if it is loaded later.
			if (mFlags.isSetFlag((uint)Flags.kCheckedFamilyLoaded))
			{
				return mFlags.isSetFlag((uint)Flags.kIsFamilyLoaded);
			}

			family = null;
			mFlags.setFlag((uint)Flags.kCheckedFamilyLoaded, true);
			if(DrxUtil.isFamilyLoaded(mFamilyName.StringValue, ref family) == ResultStatus.kOk)
			{
				//Revit might have untyped glif data for the families that are inside the data works that are not loaded in the
				//project (so the annotation symbol may have a family but it cannot be accessible because we need to read the family
				// from data works)
				mFlags.setFlag((uint)Flags.kIsFamilyLoaded, true);
				// Keeps a family that was set earlier, for example by loadFamily.
				if (mFamily == null)
				{
					//we want to keep the whole family by ourselves since we do not want to look up
					mFamily = family;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// Exact, case-sensitive ordinal match on the type name. It needs the family to be resolved
		/// already and does not load it.
		/// </summary>
		public ResultStatus getFamilyTypeByName(string sTypeName, ref Element type)
		{
			if (sTypeName == null)
			{
				return ResultStatus.kNullReference;
			}

			Autodesk.Revit.DB.Family family = mFamily;
			if (family == null)
			{
				return ResultStatus.kNullReference;
			}

			ISet<ElementId> elementIds = family.GetFamilySymbolIds();
			if(elementIds != null)
			{
				foreach (ElementId elementId in elementIds)
				{
					var familySymbol = DrxElementId.getElement(elementId) as FamilySymbol;

					if (familySymbol == null)
					{
						continue;
					}

					// string.CompareTo depends on the current culture; 0 means the names are
					// equal.
					if (sTypeName.CompareTo(familySymbol.Name) == 0)
					{
						type = familySymbol;
						return ResultStatus.kOk;
					}
				}
			}

			return ResultStatus.kNotFound;
		}

		public DrxElementSortedArray Types => mTypes;

		/// <summary>
		/// Each First* accessor returns null when the cache is empty or when the first entry is of
		/// another class.
		/// </summary>
		public AnnotationSymbolType FirstAnnotationSymbolType
		{
			get
			{
				if (mTypes.Size == 0)
				{
					return null;
				}
				return mTypes[0] as AnnotationSymbolType;
			}

		}

		public FamilySymbol FirstSymbol
		{
			get
			{
				if (mTypes.Size == 0)
				{
					return null;
				}
				return mTypes[0] as FamilySymbol;
			}
		}

		public Autodesk.Revit.DB.Architecture.RoomTagType FirstRoomTagType
		{
			get
			{
				if (mTypes.Size == 0)
				{
					return null;
				}
				return mTypes[0] as Autodesk.Revit.DB.Architecture.RoomTagType;
			}
		}

		public string Name => mFamilyName.StringValue;

		/// <summary>
		/// Internal family names are stored without an extension, so nothing is stripped from them.
		/// </summary>
		public string NameWithoutExtension
		{
			get
			{
				if (isInternalFamily)
				{
					return mFamilyName.StringValue;
				}
				return DrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue);
			}
		}

		public ResultStatus getFamilyAnnotationSymbols(string familyName, ElementArray elements)
		{
			ResultStatus status = ResultStatus.kFail;
			Autodesk.Revit.DB.Family family = null;
			status = DrxCacheManager.instance().getFamilyByName(familyName, ref family);
			if (status == ResultStatus.kOk)
			{
				status = DrxCacheManager.instance().getElementsOfFamily(family, ref elements);
			}
			return status;
		}

		public Autodesk.Revit.DB.Family DBFamily => mFamily;

		public DrxStringResource FamilyName => mFamilyName;
		public FamilyId FamilyId => mFamilyId;

		/// <summary>
		/// Scans every FamilySymbol in the active document and keeps room-tag types whose symbol
		/// name equals the family name without extension. It replaces the current cache.
		/// </summary>
		private ResultStatus getRoomTagTypes()
		{
			string nativeRoomTagName = DrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue);
			if (nativeRoomTagName == null)
			{
					return ResultStatus.kNullReference;
			}
			Autodesk.Revit.ApplicationServices.Application application = DrxContext.currentContext().application();
			if(application == null)
			{
				return ResultStatus.kNotFound;
			}

			Document doc = DrxContext.currentContext().document();

			if (doc == null)
			{
				return ResultStatus.kNotFound;
			}
			FilteredElementCollector collector = new FilteredElementCollector(doc);
			if (collector == null)
			{
				return ResultStatus.kNullReference;
			}
			var elements = collector.OfClass(typeof(FamilySymbol)).ToElementIds();
			if (elements == null)
			{
				return ResultStatus.kNullReference;
			}

			mTypes.Clear();

			foreach (ElementId roomTagTypeId in elements)
			{
				if (roomTagTypeId == null)
				{
					continue;
				}
				Autodesk.Revit.DB.Architecture.RoomTagType element = DrxElementId.getElement(roomTagTypeId) as Autodesk.Revit.DB.Architecture.RoomTagType;
				if (element == null)
				{
					continue;
				}
				Parameter parameter = element.get_Parameter(BuiltInParameter.SYMBOL_NAME_PARAM);
				if(parameter == null)
				{
					continue;
				}
				if (nativeRoomTagName == parameter.AsString())
				{
						mTypes.Append(element);
				}
			}

			ResultStatus result = ResultStatus.kOk;
			if (mTypes.Size == 0)
			{
					result = ResultStatus.kNotFound;
			}
			return result;
		}

		/// <summary>
		/// Nested finally blocks let each member be disposed even if an earlier Dispose throws.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					mFlags.Dispose();
				}
				finally
				{
					try
					{
						mFamilyName.Dispose();
					}
					finally
					{
						mTypes.Dispose();
					}
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
	[System.Reflection.DefaultMember("Item")]
	public class DrxFamilyArray:List<DrxFamily>, IDisposable
	{
		protected virtual void Dispose(bool disposing)
		{
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
