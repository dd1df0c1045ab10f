/*
 * Tracks one Revit family and caches its types (FamilySymbol elements) so that callers can find
 * the family's types, look one up by name and find its placed instances. The family is either
 * named by a string resource plus a file path, and loaded from that file on demand, or wraps a
 * Family already in the project. getFamilyTypes fills mTypes once and later calls reuse it until
 * reset clears it. isFamilyLoaded keeps its answer in mFlags so the project is queried only once
 * per reset. Annotation and specialty-equipment families fall back to a lookup by family name, and
 * room-tag families to a scan of the document.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace Jalranix.RrxUtils
{
    /// <summary>
    /// Sorts by family name and owns three disposable helpers, which Dispose releases; the Revit
    /// Family it refers to is not disposed here.
    /// </summary>
    public class RrxFamily : RrxIElementData, IComparable, IDisposable
    {
        public  enum Type
        {
            kAnnotationSymbolType = 0,
            kRoomTagType,
            kSpecialtyEquipmentType
        }
        /// <summary>
        /// Cached types of this family; an empty array means not yet found, which triggers a lazy
        /// fill in several members.
        /// </summary>
        private  readonly RrxElementIdArray mTypes = new RrxElementIdArray();
        private  readonly RrxStringResource mFamilyName = new RrxStringResource();
        private  String                         mPath;
        private  Type                           mType;
        /// <summary>
        /// Only the two bits named in Flags are used, as a memo for isFamilyLoaded.
        /// </summary>
        private  readonly RrxBitFlag mFlags = new RrxBitFlag(32);
        private  Family                         mFamily;
        /// <summary>
        /// True only for families built from a Family object; such families are never loaded from a
        /// file and keep mFamily across reset.
        /// </summary>
        private  bool                           isInternalFamily;

        public RrxFamily()
        {
            mPath = string.Empty;
            mType = Type.kAnnotationSymbolType;
            mFamily = null;
            isInternalFamily = false;
        }

        /// <summary>
        /// familyName names the family file as a resource of the base module in the project
        /// culture; an empty path becomes "//".
        /// </summary>
        public RrxFamily(String familyName, String path, Type type)
        {
            // A null familyName makes SetSource return kInvalidInput and leave the name unset,
            // which is why the path is cleared in that case. When familyName is non-null, path
            // must be non-null because its Length is read.
            mFamilyName.SetSource(familyName, true, Modules.kRrxBase, Jalranix.RrxDataManagers.RrxResourceManagerProvider.getProjectCulture());
            if (familyName != null)
            {
                mPath = path;
                if (path.Length == 0)
                    mPath = "//";
            }
            else
            {
                mPath = string.Empty;
            }
            mType = type;
            mFlags.setAllFlags(false);
            mFamily = null;
            isInternalFamily = false;
        }

        /// <summary>
        /// A family already in the project: its types come from it and it is never loaded from a
        /// file.
        /// </summary>
        public RrxFamily(Family family, Type type)
        {
            // The name is stored as a literal value, not a resource key, so a later culture reset
            // leaves it unchanged.
            mFamilyName.SetSource(family != null ? family.Name : string.Empty, false, Modules.kRrxBase, Culture.kInvalid);
            mPath = string.Empty;
            mType = type;
            mFlags.setAllFlags(false);
            mFamily = family;
            isInternalFamily = true;
        }

        public  enum Flags
        {
            kCheckedFamilyLoaded = 0,
            kIsFamilyLoaded,
            kSize
        }

        /// <summary>
        /// Fills elements with what the project holds for this family and returns kOk with an empty
        /// array when no types are cached and the family is not loaded. Types are gathered without
        /// loading the file.
        /// </summary>
        public  virtual ResultStatus getAllElementsInProject(ElementArray elements)
        {
            ResultStatus status;

            using (RrxElementIdArray ids = new RrxElementIdArray())
            {
                elements.Clear();
                if (0 == mTypes.Size)
                {
                    if (!isFamilyLoaded())
                        return ResultStatus.kOk;

                    getFamilyTypes(false);
                }

                switch (mType)
                {
                    case Type.kAnnotationSymbolType:
                    case Type.kSpecialtyEquipmentType:
                        String familyName = RrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue);
                        status = getFamilyAnnotationSymbols(familyName, elements);
                        break;

                    case Type.kRoomTagType:
                        RrxCacheManager.instance();
                        // Room tags are gathered by category alone, so every room tag in the
                        // project is returned, not only those of this family.
                        RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_RoomTags, true, false, ids);
                        status = ids.convertToElementArray(elements);
                        break;

                    default:
                        return ResultStatus.kNotImplementable;
                }
                return status;
            }
        }
        /// <summary>
        /// A null or non-RrxFamily argument returns 1, so this family sorts after it; otherwise
        /// families order by their current name string.
        /// </summary>
        public  virtual  int CompareTo(Object obj)
        {
            RrxFamily absfamily = obj as RrxFamily;
            if (absfamily == null)
                return 1;
            return (int)RrxUtilDb.compare(mFamilyName.StringValue, absfamily.mFamilyName.StringValue);
        }
        /// <summary>
        /// Deletes the loaded Family from the project and then clears the cached types and flags.
        /// It returns kInvalidInput when the family was reported loaded but no Family object is
        /// held.
        /// </summary>
        public ResultStatus resetProjectResource()
        {
            if (!isFamilyLoaded())
                return ResultStatus.kNotFound;
            Family family = mFamily;
            if (family == null)
                return ResultStatus.kInvalidInput;
            RrxUtil.deleteElement(family, false);

            reset();
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Clears the cache and resolves the name again in the new culture; it returns kOk even if
        /// that lookup fails.
        /// </summary>
        public ResultStatus setCultureToProjectResource(Culture culture, String familyName)
        {
            reset();
            mFamilyName.reset(culture);
            return  ResultStatus.kOk;
        }
        /// <summary>
        /// The cached list wins, then the symbols of mFamily, then a search by type. For example, a
        /// loaded family with no symbols and type kRoomTagType ends in getRoomTagTypes. A failed
        /// file load returns kInvalidInput and skips the fallback searches.
        /// </summary>
        ResultStatus getFamilyTypes( bool bLoadFamily)
        {
            IEnumerator<ElementId> it = null;
            ISet<ElementId> familySymbolIds = null;
            ResultStatus status = ResultStatus.kOk;
            FamilySymbol pType;
            String familyName;

            familyName = RrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue);
            if (0 < mTypes.Size)
            {  // already loaded
                return ResultStatus.kOk;
            }
            
            if (bLoadFamily && !isInternalFamily)
            {  // load the family file
                status = RrxUtil.loadFamily(mPath, mFamilyName.StringValue, ref mFamily);
                if (ResultStatus.kOk != status)                
                    return ResultStatus.kInvalidInput;                
            }

            if (mFamily != null)
                familySymbolIds = mFamily.GetFamilySymbolIds();
            if (familySymbolIds != null)
            {
                it = familySymbolIds.GetEnumerator();
                while (it.MoveNext())
                {
                    pType = RrxElementId.getElement(it.Current) as FamilySymbol;
                    if (pType == null)
                        continue;
                    mTypes.Append(pType);
                }
                if (0 < mTypes.Size)
                    return status;
            }
            switch (mType)
            {
                case Type.kAnnotationSymbolType:
                case Type.kSpecialtyEquipmentType:
                    RrxUtil.getFamilyAnnotationTypes(familyName, mTypes);
                    break;
                case Type.kRoomTagType:
                    getRoomTagTypes();
                    break;
            }
            return mTypes.Size == 0 ? ResultStatus.kNotFound : ResultStatus.kOk;
        }
        public ResultStatus getFamilyTypes()
        {
            return getFamilyTypes(true);
        }
        /// <summary>
        /// Searches only the cached types and does not fill them, so call getFamilyTypes first.
        /// Comparison uses string.CompareTo and skips elements that fail isValidElement. On
        /// kNotFound typeElem is left unchanged.
        /// </summary>
        public ResultStatus getFamilyType( String typeName, ref Element typeElem)
        {
            IEnumerator it;
            Element element;

            if (String.IsNullOrEmpty(typeName))
                return ResultStatus.kInvalidInput;
            it = mTypes.GetEnumerator();
            while (it.MoveNext())
            {
                element = it.Current as Element;
                if (element == null)
                    continue;
                if (!RrxUtil.isValidElement(element))
                    continue;
                if (typeName.CompareTo(element.Name) == 0)
                {
                    typeElem = element;
                    return ResultStatus.kOk;
                }
            }
            return ResultStatus.kNotFound;
        }
        /// <summary>
        /// True when the element is an AnnotationSymbol whose type id is among this family's cached
        /// types. Non-annotation elements are always false.
        /// </summary>
        public bool isFamilyInstances( Element element)
        {
            AnnotationSymbol instance = element as AnnotationSymbol;
            int nIndex = -1;

            if (instance == null)
                return false;
            if (mTypes.Size == 0)
            {
                if (!RrxUtil.isFamilyLoaded(RrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue)))
                    return false;
                // Reached only when the family is already in the project, though the call may
                // still try a file load when no Family object is held.
                getFamilyTypes();
            }
            return mTypes.find(RrxUtil.getElementType(instance), ref nIndex);
        }
        /// <summary>
        /// Clearing the flags makes the next isFamilyLoaded query the project again.
        /// </summary>
        public void reset()
        {
            mTypes.clear();
            mFlags.setAllFlags(false);
            if (!isInternalFamily)
                mFamily = null;
        }
        public  bool isFamilyLoaded()
        {
            Family   family = null;

            // After the first query the cached answer is returned, including a cached false, until
            // reset.
            if (mFlags.isSetFlag((uint)RrxFamily.Flags.kCheckedFamilyLoaded))
                return mFlags.isSetFlag((uint)RrxFamily.Flags.kIsFamilyLoaded);
            family = null;
            // The checked flag is set before the query, so a failed lookup is remembered as not
            // loaded.
            mFlags.setFlag((uint)RrxFamily.Flags.kCheckedFamilyLoaded, true);
            if (ResultStatus.kOk == RrxUtil.isFamilyLoaded(mFamilyName.StringValue, ref family))
            {
                mFlags.setFlag((uint)RrxFamily.Flags.kIsFamilyLoaded, true);
                // A Family that is already held, such as the one given to the constructor, is kept
                // rather than replaced.
                if (mFamily == null)
                    mFamily = family;
                return true;
            }
            return false;
        }
        public RrxElementIdArray Types => mTypes;
        /// <summary>
        /// Null when no types are cached or when the first cached element is of another class;
        /// FirstSymbol and FirstRoomTagType behave the same way.
        /// </summary>
        public AnnotationSymbolType FirstAnnotationSymbolType
        {
            get
            {
                if (mTypes.Size == 0)
                    return null;
                return mTypes.getElementAt(0) as AnnotationSymbolType;
            }
        }
        public FamilySymbol FirstSymbol
        {
            get
            {
                if (mTypes.Size == 0)
                    return null;
                return mTypes.getElementAt(0) as FamilySymbol;
            }
        }
        public RoomTagType FirstRoomTagType
        {
            get
            {
                if (mTypes.Size == 0)
                    return null;
                return mTypes.getElementAt(0) as RoomTagType;
            }
        }
        public String Name => mFamilyName.StringValue;

        public String NameWithoutExtension
        {
            get
            {
                // Internal family names come from Family.Name and are returned without stripping
                // an extension.
                if (isInternalFamily)
                    return mFamilyName.StringValue;
                return RrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue);
            }
        }
        /// <summary>
        /// Looks the family up by name through the cache manager and then collects its elements.
        /// The first non-kOk status is returned and elements is left as it was.
        /// </summary>
        public ResultStatus getFamilyAnnotationSymbols(String familyName, ElementArray elements)
        {
            ResultStatus status;
            Family family = null;

            status = RrxCacheManager.instance().getFamilyByName(familyName, ref family);
            if (status == ResultStatus.kOk)
                status = RrxCacheManager.instance().getElementsOfFamily(family, ref elements);
            return status;
        }
        public Family DBFamily => mFamily;
        /// <summary>
        /// Scans every FamilySymbol in the current document and keeps the RoomTagType elements
        /// whose family-name parameter equals the name without extension, compared ordinally.
        /// Without a current application and document it returns kNotFound and leaves mTypes
        /// untouched.
        /// </summary>
        ResultStatus getRoomTagTypes()
        {
            IEnumerator it;
            RoomTagType element;
            Parameter param;
            ElementId id;
            String familyName;
            FilteredElementCollector collector;
            ICollection<ElementId> ids;

            familyName = RrxUtil.getFileNameWithoutExtension(mFamilyName.StringValue);
            if (familyName == null)
                return ResultStatus.kInvalidInput;
            if (RrxContext.currentContext().application() != null && RrxContext.currentContext().document() != null)
            {
                collector = new FilteredElementCollector(RrxContext.currentContext().document());
                if (collector == null)
                    return ResultStatus.kInvalidInput;
                ids = collector.OfClass(typeof(FamilySymbol)).ToElementIds();
                if (ids == null)
                    return ResultStatus.kInvalidInput;
                // Cleared only once the document is known to be available, so a missing context
                // keeps any earlier list.
                mTypes.clear();
                it = ids.GetEnumerator();
                while (it.MoveNext())
                {
                    id = (ElementId)it.Current;
                    if (id == null)
                        continue;
                    element = RrxElementId.getElement(id) as RoomTagType;
                    if (element == null)
                        continue;
                    param = element.get_Parameter(BuiltInParameter.ALL_MODEL_FAMILY_NAME);
                    if (param == null)
                        continue;
                    if (familyName == param.AsString())
                        mTypes.Append(element);
                }
                return mTypes.Size == 0 ? ResultStatus.kNotFound : ResultStatus.kOk;
            }
            return ResultStatus.kNotFound;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The nested finally blocks make sure the name and type array are still disposed
                // if an earlier Dispose throws.
                try
                {
                    ((IDisposable)mFlags).Dispose();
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
}
