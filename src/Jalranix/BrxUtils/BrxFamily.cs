/*
 * Wraps one Revit family and caches its type elements in a sorted array. The family is either a
 * file family named by a localized resource string and loaded from a library path, or a family
 * already present in the document. isCreated checks whether the family is loaded and records the
 * answer in two bit flags. getFamilyTypes fills the type cache from the family's symbol ids,
 * loading file families first when asked. If no symbols are found, it falls back to annotation or
 * room tag lookups chosen by the family type. reset clears the cache and flags, and the project
 * resource methods build on it to switch culture or delete the family from the document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxData;
using Jalranix.BrxGeometry;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxUtils
{
  public class BrxFamily : BrxIElementHandler, BrxIProjectResourceHandler, IComparable, IDisposable
  {
    private void releaseResources()
    {
    }

    protected bool mbIsReadOnly;
    /// <summary>
    /// Cache of type elements. An empty cache means the types have not been gathered yet.
    /// getFamilyTypes and getRoomTagTypes fill it, and reset empties it.
    /// </summary>
    private readonly BrxElementSortedArray mTypes;
    private readonly BrxStringResource mFamilyName;
    private string mPath;
    private BrxFamily.Type mType;
    /// <summary>
    /// Two bits indexed like the Flags enum. Bit 0 records that the single-culture load check has
    /// run, and bit 1 holds its answer. reset clears both, so the next check queries the document
    /// again.
    /// </summary>
    private readonly BrxBitFlag mFlags;
    private Autodesk.Revit.DB.Family mFamily;
    /// <summary>
    /// True only for a family passed in from the document. Such a family is never loaded from a
    /// file, and reset keeps its reference while the element stays valid.
    /// </summary>
    private bool isInternalFamily;
    private FamilyId mFamilyId;

    /// <summary>
    /// A family shipped as a file: its name is the project resource string familyName, read in
    /// the project culture; path is the library folder it is loaded from.
    /// </summary>
    public BrxFamily(string familyName, string path, BrxFamily.Type type)
    {
      mTypes = new BrxElementSortedArray();
      mFamilyName = new BrxStringResource();
      mFamilyName.set(familyName, true, Modules.kBrxBase_Project, Jalranix.BrxDataManagers.BrxResourceManagerProvider.getProjectCulture());
      mPath = path;
      mType = type;
      mFlags = new BrxBitFlag(2U);
      mFamily = null;
      isInternalFamily = false;
      mFamilyId = FamilyId.kInvalid;
    }

    /// <summary>
    /// A family already loaded in the project, named as it is there.
    /// </summary>
    public BrxFamily(Autodesk.Revit.DB.Family family, BrxFamily.Type type, FamilyId familyId)
    {
      mTypes = new BrxElementSortedArray();
      mFamilyName = new BrxStringResource();
      // A null family leaves both the name and mFamily null.
      mFamilyName.set(family != null ? family.Name : null, false, Modules.kNone, Culture.kInvalid);
      mPath = null;
      mType = type;
      mFlags = new BrxBitFlag(2U);
      mFamily = family;
      isInternalFamily = true;
      mFamilyId = familyId;
    }
    /// <summary>
    /// Copies the elements of the family in the project to the array
    /// </summary>
    public virtual BrxEnums.ResultStatus getAllElementsInProject(Autodesk.Revit.DB.ElementArray elements)
    {
       // The output array is cleared first, so every return leaves in it only what this call
       // found. If no types are cached and the family is not loaded, the result is kOk with an
       // empty array.
       using (var arrElemIds = new BrxData.BrxElementIdArray())
      {
        elements.Clear();
        if (mTypes.Size == 0)
        {
          // A -1 placeholder. The single-culture branch of isCreated never writes this argument.
          var noCulture = unchecked((BrxEnums.Culture) (-1));
          if (!this.isCreated(true, ref noCulture))
            {
              return BrxEnums.ResultStatus.kOk;
            }
          // Fills the type cache without loading the file. Its status is not checked, and the
          // switch below runs either way.
          this.getFamilyTypes(false);
        }
        switch (mType)
        {
          case BrxFamily.Type.kAnnotationSymbolType:
          case BrxFamily.Type.kAreaTagType:
          case BrxFamily.Type.kSpecialtyEquipmentType:
            {
              string sFileNameWithoutExt = BrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue);
              return this.getFamilyAnnotationSymbols(sFileNameWithoutExt, elements);
            }
          case BrxFamily.Type.kRoomTagType:
            {
              BrxCacheManager.instance();
              // Room tag families return every room element in the document, whatever the family.
              BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Rooms, true, false, arrElemIds);
              return arrElemIds.convertToElementArray(elements);
            }
          default:
            {
              // The four Type values all have cases above, so only a value cast from outside the
              // enum reaches this branch.
              return BrxEnums.ResultStatus.kInvalidInput;
            }
        }
      }
    }

  /// <summary>
  /// Orders families by their current name string through BrxUtilDb.compare. A null or non-family
  /// argument returns 1.
  /// </summary>
  public virtual int CompareTo(object obj)
  {
      var pFamily = obj as BrxFamily;
      if (pFamily == null)
      {
        return 1;
      }
      string sName1 = this.mFamilyName.StringValue;
      string sName2 = pFamily.mFamilyName.StringValue;
      return (int) BrxUtilDb.compare(sName1, sName2);
  }

    /// <summary>
    /// Unload library and delete from document
    /// </summary>
    public virtual BrxEnums.ResultStatus resetProjectResource()
    {
      var culture = unchecked((Culture) (-1));
      // The load check is cached in mFlags and comes back from the cache until reset.
      if (!isCreated(true, ref culture)) 
      { 
        return BrxEnums.ResultStatus.kInvalidInput;
      }
      Autodesk.Revit.DB.Family pFamily = this.mFamily;
      if (null == pFamily)
      {
        return BrxEnums.ResultStatus.kNullReference;
      }
      string str1 = pFamily.Name;
      // The method returns kOk once the delete has been attempted, whatever status the delete
      // reports. The following reset then drops the family reference for file families.
      var resultStatus = BrxUtil.deleteElement(this.mFamily);
      var str2 = string.Format("Project resourse type: Revit family; Name: {0}; result: {1}", str1, resultStatus);
      this.reset();
      return ResultStatus.kOk;
    }

    /// <summary>
    /// Control deleting of the library in the project
    /// </summary>
    public virtual BrxEnums.ResultStatus purgeProjectResource()
    {
      Culture culture = Culture.kNeutral;
      // Runs once for each culture from kNeutral through kLast, deleting the family under each
      // localized name. reset must come first in each pass. Without it, isCreated would reuse the
      // flags cached for the previous culture's name and skip or repeat the deletion.
      do
      {
        this.reset();
        this.mFamilyName.reset(culture);
        this.resetProjectResource();
        ++culture;
      }
      while (culture <= Culture.kLast);
      // Afterward the cache is empty and the name is left in the kLast culture.
      this.reset();
      return BrxEnums.ResultStatus.kOk;

    }

    /// <summary>
    /// Set localized name as current family name according to the given language
    /// </summary>
    public virtual BrxEnums.ResultStatus setCultureToProjectResource(BrxEnums.Culture culture)
    {
      // Clears the cache first, so types and the loaded flag found under the old name are not
      // reused for the new one.
      reset();
      this.mFamilyName.reset(culture);
      return BrxEnums.ResultStatus.kOk;
    }

    /// <summary>
    /// Overrides virtual destructor to clear containers
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.Bool)] bool disposing)
    {
      if (disposing)
      {
        // The finally block disposes the flags, name and type cache even if releaseResources
        // throws.
        try
        {
          this.releaseResources();
        }
        finally
        {
          this.mFlags.Dispose();
          this.mFamilyName.Dispose();
          this.mTypes.Dispose();
        }
      }
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// returns true if family family has been loaded.
    /// </summary>
    public virtual bool isCreated([MarshalAs(UnmanagedType.Bool)] bool bCheckForOneCulture, ref BrxEnums.Culture culture)
    {
      bool isLoaded = false;
      Autodesk.Revit.DB.Family pFamily = null;
      if (bCheckForOneCulture)
      {
        // After the first call, the cached answer is returned without querying until reset clears
        // the flags.
        if (this.mFlags.isSetFlag(0U))
          return this.mFlags.isSetFlag(1U);
        this.mFlags.setFlag(0U, true);
        if (BrxEnums.ResultStatus.kOk == BrxUtil.isFamilyLoaded(BrxUtil.getFileNameWithoutExtension(this.mFamilyName.StringValue), ref pFamily))
        {
          this.mFlags.setFlag(1U, true);
          // A family reference that is already set, such as one from the constructor or a load, is
          // kept.
          if (this.mFamily == null)
            this.mFamily = pFamily;
          isLoaded = true;
        }
      }
      else
      {
        // Tries every culture from kNeutral onward and stops at the first localized name that is
        // loaded. For example, if only the second culture's name is loaded, the first pass fails,
        // tryCulture is incremented and the name switched, the second query succeeds, and that
        // culture is written to the ref argument. This branch leaves mFlags unchanged.
        BrxEnums.Culture savedCulture = this.mFamilyName.Culture;
        BrxEnums.Culture tryCulture = BrxEnums.Culture.kNeutral;
        this.mFamilyName.reset(tryCulture);
        while (BrxEnums.ResultStatus.kOk != BrxUtil.isFamilyLoaded(BrxUtil.getFileNameWithoutExtension(this.mFamilyName.StringValue), ref pFamily) || pFamily == null)
        {
          ++tryCulture;
          if (tryCulture > BrxEnums.Culture.kLast)
            break;
          this.mFamilyName.reset(tryCulture);
        }
        // tryCulture exceeds kDutch only when the loop ran out, so this tells "found" from "not
        // found".
        if (tryCulture <= BrxEnums.Culture.kLast)
        {
          culture = tryCulture;
          isLoaded = true;
        }
        // Restores the caller's culture, so the search does not change the current name.
        this.mFamilyName.reset(savedCulture);
      }
      return isLoaded;
    }

    /// <summary>
    /// Returns whether a family is read only or not
    /// </summary>
    public virtual bool isReadOnly()
    {
      return this.mbIsReadOnly;
    }

    /// <summary>
    /// Sets read only flag for a family
    /// </summary>
    public virtual void setIsReadOnly([MarshalAs(UnmanagedType.Bool)] bool value)
    {
      this.mbIsReadOnly = value;
    }

    private BrxEnums.ResultStatus getFamilyTypes([MarshalAs(UnmanagedType.Bool)] bool bLoadFamily)
    {
      BrxEnums.ResultStatus resultStatus = BrxEnums.ResultStatus.kOk;
      IEnumerator<ElementId> enumerator = null;
      ISet<ElementId> elementIdSet = null;
      string sName = BrxUtil.getFileNameWithoutExtension(this.mFamilyName.StringValue);
      // The early return on a non-empty cache keeps repeated calls from appending the same symbols
      // twice.
      if (this.mTypes.Size > 0)
        return BrxEnums.ResultStatus.kOk;
      // Only file families are loaded, and only when bLoadFamily is true. A failed load is
      // reported as kNotCompatible.
      if (bLoadFamily && !this.isInternalFamily)
      {
        resultStatus = BrxUtil.loadFamily(this.mPath, this.mFamilyName.StringValue, ref this.mFamily);
        if (resultStatus != BrxEnums.ResultStatus.kOk)
          return BrxEnums.ResultStatus.kNotCompatible;
      }
      Autodesk.Revit.DB.Family mfamily = this.mFamily;
      if (mfamily != null)
        elementIdSet = mfamily.GetFamilySymbolIds();
      if (elementIdSet != null)
      {
        using (enumerator = elementIdSet.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            ElementId current = enumerator.Current;
            if (BrxData.BrxElementId.getElement(current) is FamilySymbol elem)
            {
              this.mTypes.Append(elem);
            }
          }
        }
        if (this.mTypes.Size > 0)
          return resultStatus;
      }
      // Reached only when the family gave no symbols. Area tag and specialty equipment families
      // have no fallback, so they end with kEmptyArray.
      switch (mType)
      {
        case BrxFamily.Type.kAnnotationSymbolType:
          BrxUtil.getFamilyAnnotationTypes(sName, mTypes);
          break;
        case BrxFamily.Type.kRoomTagType:
          this.getRoomTagTypes();
          break;
      }
      return this.mTypes.Size != 0 ? BrxEnums.ResultStatus.kOk : BrxEnums.ResultStatus.kEmptyArray;
    }

    /// <summary>
    /// Fill container with all FamilySymbol elements of the given family
    /// </summary>
    public BrxEnums.ResultStatus getFamilyTypes()
    {
      return this.getFamilyTypes(true);
    }

    /// <summary>
    /// Returns the element type corresponding to the given family type name.
    /// </summary>
    public BrxEnums.ResultStatus getFamilyType(string typeName, ref Autodesk.Revit.DB.Element typeElem)
    {
      // Searches only the cached types and does not fill them, so getFamilyTypes must run first.
      // Invalid elements are skipped. The match uses string.CompareTo under current culture rules.
      // typeElem is left unchanged when nothing matches.
      if (string.IsNullOrEmpty(typeName))
      {
        return BrxEnums.ResultStatus.kNullReference;
      }
      Autodesk.Revit.DB.Element pObj;
      IEnumerator enumerator = this.mTypes.GetEnumerator();
      try
      {
        while (enumerator.MoveNext())
        {
          pObj = (Autodesk.Revit.DB.Element) enumerator.Current;
          if (pObj != null)
          {
            if (!BrxUtil.isValidElement(pObj))
            {
              continue;
            }
            if (typeName.CompareTo(pObj.Name) == 0)
            {
              typeElem = pObj;
              return BrxEnums.ResultStatus.kOk;
            }
          }
        }
      }
      finally
      {
        (enumerator as IDisposable)?.Dispose();
      }
      return BrxEnums.ResultStatus.kInvalidInput;
    }

    /// <summary>
    /// Returns true if the given annotation symbol is of one of the family types
    /// </summary>
    public bool isFamilyInstances(Autodesk.Revit.DB.Element element)
    {
      // Only annotation symbols can match. The type cache is filled on demand, but only when the
      // family is reported as loaded.
      AnnotationSymbol pInstance = element as AnnotationSymbol;
      int nIndex = -1;
      if (pInstance == null)
        return false;
      if (this.mTypes.Size == 0)
      {
        if (!BrxUtil.isFamilyLoaded(BrxUtil.getFileNameWithoutExtension(this.mFamilyName.StringValue)))
          return false;
        this.getFamilyTypes(true);
      }

      // The found index is discarded, and only presence in the sorted array matters.
      return this.mTypes.find(BrxUtil.getElementType(pInstance), ref nIndex);
    }

    /// <summary>
    /// Removes all available types from the container
    /// </summary>
    public void reset()
    {
      this.mTypes.Clear();
      // Clearing the flags makes the next isCreated query the document again.
      this.mFlags.setAllFlags(false);
      // An internal family has no file to reload from, so its family reference survives a reset
      // while the element is still valid.
      if (this.isInternalFamily && this.mFamily != null && BrxUtil.isValidElement(this.mFamily))
        return;
      this.mFamily = null;
    }

    /// <summary>
    /// Returns true if the family has been loaded
    /// </summary>
    /// <summary>
    /// True when the family file is found as given or below one of the application's library
    /// folders.
    /// </summary>
    public bool familyFileExist()
    {
      string fileName = mFamilyName.StringValue;
      if (string.IsNullOrEmpty(fileName))
        return false;
      // The path and name are joined with no separator, so a folder in mPath must end with one.
      // For example, "Annotations\" and "Tag.rfa" give "Annotations\Tag.rfa". Trimming leading
      // slashes keeps Path.Combine from treating the result as rooted and ignoring the library
      // folder.
      string relative = ((mPath ?? string.Empty) + fileName).TrimStart('/', '\\');
      if (System.IO.File.Exists(relative))
        return true;
      Autodesk.Revit.ApplicationServices.Application application = BrxContext.currentContext() != null ? BrxContext.currentContext().application() : null;
      if (application == null)
        return false;
      // The same relative path is tried under each library folder the application reports.
      foreach (string libraryPath in application.GetLibraryPaths().Values)
        if (System.IO.File.Exists(System.IO.Path.Combine(libraryPath, relative)))
          return true;
      return false;
    }

    public bool isFamilyLoaded()
    {
      // Uses the cached single-culture check, so the result can be stale until reset.
      var culture = unchecked((Culture) (-1));
      return this.isCreated(true, ref culture);
    }

    /// <summary>
    /// Returns the family symbol with the given type name
    /// </summary>
    public BrxEnums.ResultStatus getFamilyTypeByName(string sTypeName, ref Autodesk.Revit.DB.Element type)
    {
      if (sTypeName == null)
        return BrxEnums.ResultStatus.kNullReference;
      // Unlike getFamilyType, this reads the family's symbol ids directly and skips the cache. It
      // needs mFamily set by the constructor, a load or isCreated. type is left unchanged when
      // nothing matches.
      Autodesk.Revit.DB.Family pFamily = this.mFamily;
      if (pFamily == null)
        return BrxEnums.ResultStatus.kNullReference;
      ISet<ElementId> elementIdSet = pFamily.GetFamilySymbolIds();
      if (elementIdSet != null)
      {
        foreach (ElementId current in elementIdSet)
        {
          if (BrxData.BrxElementId.getElement(current) is FamilySymbol symbol && sTypeName.CompareTo(symbol.Name) == 0)
          {
            type = symbol;
            return BrxEnums.ResultStatus.kOk;
          }
        }
      }
      return BrxEnums.ResultStatus.kInvalidInput;
    }

    /// <summary>
    /// Returns a family types container
    /// </summary>
    public BrxElementSortedArray Types
    {
      // Returns the live cache, so changes made through it affect later lookups.
      get
      {
        return this.mTypes;
      }
    }

    /// <summary>
    /// Returns the first object from a family types container
    /// </summary>
    public AnnotationSymbolType FirstAnnotationSymbolType
    {
      get
      {
        return this.mTypes.Size == 0 ? null : this.mTypes[0] as AnnotationSymbolType;
      }
    }

    /// <summary>
    /// Returns the first object from a family types container
    /// </summary>
    public FamilySymbol FirstSymbol
    {
      get
      {
        // This and the two neighboring properties return the first element in sorted order, or
        // null when the cache is empty or that element is not of the requested type.
        if (this.mTypes.Size == 0)
          return null;
        return this.mTypes[0] as FamilySymbol;
      }
    }

    /// <summary>
    /// Returns the first room tag type from a family types container
    /// </summary>
    public RoomTagType FirstRoomTagType
    {
      get
      {
        return this.mTypes.Size == 0 ? null : this.mTypes[0] as RoomTagType;
      }
    }

    /// <summary>
    /// Returns a family name
    /// </summary>
    public string Name
    {
      get
      {
        return this.mFamilyName.StringValue;
      }
    }

    /// <summary>
    /// Returns a family name without extension
    /// </summary>
    public string NameWithoutExtension
    {
      get
      {
        // A document family's name is returned unchanged because it was not built from a file
        // name.
        if (this.isInternalFamily)
          return this.Name;
        return BrxUtil.getFileNameWithoutExtension(this.mFamilyName.StringValue);
      }
    }
    /// <summary>
    /// Copies all tags of the given family to elements array.
    /// </summary>
    public BrxEnums.ResultStatus getFamilyAnnotationSymbols(string familyName, ElementArray elements)
    {
      Autodesk.Revit.DB.Family pFamily = null;
      // The family is looked up by name before its elements are collected. The status of whichever
      // step stopped the process is returned.
      BrxEnums.ResultStatus status = BrxCacheManager.instance().getFamilyByName(familyName, ref pFamily);
      if (status == BrxEnums.ResultStatus.kOk)
      {
        status = BrxCacheManager.instance().getElementsOfFamily(pFamily, ref elements);
      }
      return status;
    }

    /// <summary>
    /// Fill container with all RoomTagType elements
    /// </summary>
    private BrxEnums.ResultStatus getRoomTagTypes()
    {
      // Scans every FamilySymbol in the current document and keeps room tag types whose family
      // name parameter exactly equals the file name without extension. The cache is cleared before
      // filling. Without both an application and a document, nothing is changed and kInvalidInput
      // is returned.
      IEnumerator<ElementId> enumerator = null;
      string sName = BrxUtil.getFileNameWithoutExtension(this.mFamilyName.StringValue);
      if (sName == null)
        return BrxEnums.ResultStatus.kNullReference;
      if (BrxContext.currentContext().application() != null && BrxContext.currentContext().document() != null)
      {
        Autodesk.Revit.DB.FilteredElementCollector pCollector = new Autodesk.Revit.DB.FilteredElementCollector(BrxContext.currentContext().document());
        if (pCollector == null)
          return BrxEnums.ResultStatus.kNullReference;
        var ids = pCollector.OfClass(typeof (FamilySymbol)).ToElementIds();
        if (ids == null)
          return BrxEnums.ResultStatus.kNullReference;
        this.mTypes.Clear();
        using (enumerator = ids.GetEnumerator())
        {
          while (enumerator.MoveNext())
          {
            ElementId current = enumerator.Current;
            if (current == null)
              continue;
            if (BrxData.BrxElementId.getElement(current) is RoomTagType element)
            {
              var elemType = element.get_Parameter(BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
              if (elemType == null)
                continue;
              if (sName == elemType.AsString())
                this.mTypes.Append(element);
            }
          }
        }
        return this.mTypes.Size != 0 ? BrxEnums.ResultStatus.kOk : BrxEnums.ResultStatus.kInvalidInput;
      }
      return BrxEnums.ResultStatus.kInvalidInput;
    }

    public Autodesk.Revit.DB.Family DBFamily
    {
      get
      {
        return this.mFamily;
      }
    }

    public BrxStringResource FamilyName
    {
      get
      {
        return this.mFamilyName;
      }
    }

    public FamilyId FamilyId
    {
      get
      {
        return this.mFamilyId;
      }
    }

    /// <summary>
    /// The ordinals are the bit indices used in mFlags, and kSize matches the two bits the
    /// constructors allocate.
    /// </summary>
    public enum Flags
    {
      kCheckedFamilyLoaded,
      kIsFamilyLoaded,
      kSize,
    }

    /// <summary>
    /// Selects the fallback type lookup in getFamilyTypes and the element source in
    /// getAllElementsInProject.
    /// </summary>
    public enum Type
    {
      kAnnotationSymbolType,
      kRoomTagType,
      kAreaTagType,
      kSpecialtyEquipmentType,
    }
  }
}

namespace Jalranix.BrxUtils
{
  [DefaultMember("Item")]
  public class BrxFamilyArray : List<BrxFamily>, IDisposable
  {
    public BrxFamilyArray()
    {}

    private void releaseFamilies()
    {
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.Bool)] bool disposing)
    {
      if (disposing)
        this.releaseFamilies();
    }

    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
