/*
 * Holds one curtain grid's owner id, panel data, insert ids and sub-grid ids, plus a static cache
 * of panel element ids shared by all instances. getPanelIds fills that cache once, sorting curtain
 * panel elements by their type and collecting doors and windows. reset() clears the cache so the
 * next call rebuilds it. getPanelInsertIds copies each panel's insert ids into a caller's map
 * keyed by panel id, and createTemporaryWallType duplicates a basic wall type under a unique name.
 * Disposing an instance releases its own id containers but leaves the static cache alone.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
    public class RrxCurtainGridData : IDisposable
    {
        protected readonly RrxElementId mOwnerId = new RrxElementId();
        /// <summary>
        /// These static arrays stay null until getPanelIds runs, and become null again after
        /// reset().
        /// </summary>
        protected static RrxElementIdArray mPanelWallIds = null;
        protected static RrxElementIdArray mPanelCurtainWallIds = null;
        protected static RrxElementIdArray mPanelIds = null;
        protected static RrxElementIdArray mPanelFamilyInstanceIds = null;
        protected static RrxElementIdArray mPanelProcessedIds = null;

        protected int mnULineCount;
        protected int mnVLineCount;

        protected readonly List<RrxCurtainGridPanelData> mPanelDataArray = new List<RrxCurtainGridPanelData>();
        protected readonly RrxElementIdArray mInsertIds = new RrxElementIdArray();
        protected readonly RrxElementIdArray mSubCurtainGridIds = new RrxElementIdArray();

        /// <summary>
        /// Null entries in mPanelDataArray are skipped, and each remaining panel adds one entry
        /// mapping its panel element id to its insert ids. An empty panel list leaves the map
        /// untouched and still returns kOk.
        /// </summary>
        public ResultStatus getPanelInsertIds(RrxElementIdToElementIdArrayMap curtainPanelMap)
        {
            if (curtainPanelMap == null)
            {
                return ResultStatus.kInvalidInput;
            }
            
            int i;
            RrxCurtainGridPanelData panelData;
            for (i = 0; i < mPanelDataArray.Count; i++)
            {
                panelData = mPanelDataArray[i];
                if (panelData == null)
                {
                    continue;
                }

                curtainPanelMap.add(panelData.PanelId.ElementId, panelData.InsertIds);
            }
            
            return ResultStatus.kOk;
        }

        public RrxElementId OwnerId
        {
            get{ return mOwnerId; }
        }

        /// <summary>
        /// A non-null mPanelIds marks the cache as built, so repeated calls do nothing until
        /// reset().
        /// </summary>
        public static void getPanelIds()
        {
            if (mPanelIds != null)
            {
                return;
            }

            mPanelIds = new RrxElementIdArray();
            if (mPanelIds == null)
            {
                return;
            }

            mPanelWallIds = new RrxElementIdArray();
            if (mPanelWallIds == null)
            {
                return;
            }

            mPanelCurtainWallIds = new RrxElementIdArray();
            if (mPanelCurtainWallIds == null)
            {
                return;
            }

            mPanelFamilyInstanceIds = new RrxElementIdArray();
            if (mPanelFamilyInstanceIds == null)
            {
                return;
            }

            mPanelProcessedIds = new RrxElementIdArray();
            if (mPanelProcessedIds == null)
            {
                return;
            }

            // Collects every element in the curtain panel category. The loop below moves those
            // whose type is a WallType out of mPanelIds and leaves the other panel elements in it.
            RrxUtils.RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_CurtainWallPanels, true, false, mPanelIds);

            // Walks backwards because removeAt shifts later entries down. With three entries,
            // removing index 2 and then 1 never moves index 0, which is still to be visited.
            for (int i = mPanelIds.Size - 1; i >= 0; i--)
            {
                Element element = mPanelIds.getElementAt(i);
                if (element == null)
                {
                    continue;
                }

                // Curtain-kind walls go to mPanelCurtainWallIds, and any other wall kind goes to
                // mPanelWallIds.
                WallType wallType = RrxElementId.getElement(element.GetTypeId()) as WallType;
                if (wallType != null)
                {
                    if (wallType.Kind == WallKind.Curtain)
                    {
                        mPanelCurtainWallIds.add(element);
                    }
                    else
                    {
                        mPanelWallIds.add(element);
                    }
                    mPanelIds.removeAt(i);
                }
            }

            // Doors and windows are both appended to the same array.
            RrxUtils.RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Doors, true, false, mPanelFamilyInstanceIds);
            RrxUtils.RrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Windows, true, false, mPanelFamilyInstanceIds);
        }

        /// <summary>
        /// Drops the cached arrays without disposing them, so the next getPanelIds or
        /// getPanelFamilyInstanceIds rebuilds them.
        /// </summary>
        public static void reset()
        {
          mPanelIds = null;
          mPanelWallIds = null;
          mPanelCurtainWallIds = null;
          mPanelFamilyInstanceIds = null;
          mPanelProcessedIds = null;

        }

        /// <summary>
        /// Builds the cache on first use and returns the shared array of doors and windows.
        /// </summary>
        public static RrxElementIdArray getPanelFamilyInstanceIds()
        {
            getPanelIds();
            return mPanelFamilyInstanceIds;
        }

        public RrxElementIdArray SubCurtainGridIds
        {
            get { return mSubCurtainGridIds; }
        }

        /// <summary>
        /// Picks the first WallType of Basic kind. If no type is Basic, the loop ends holding the
        /// last WallType seen, and that type is duplicated instead. kFail is returned only when no
        /// WallType is found at all.
        /// </summary>
        protected static ResultStatus createTemporaryWallType(ref ElementType elemWallTypeCloned)
        {
            using (RrxElementIdArray idArray = new RrxElementIdArray())
            {
                int i = 0;
                RrxCacheManager.instance();
                ResultStatus status = RrxCacheManager.getElementsByClass(typeof(WallType), false, true, idArray);
                int size = idArray.Size;
                WallType elemWallType = null;
                for (i = 0; i < size; i++)
                {
                    elemWallType = idArray.getElementAt(i) as WallType;
                    if (elemWallType != null)
                    {
                        if (elemWallType.Kind == WallKind.Basic)
                            break;
                    }
                }

                if (elemWallType == null)
                {
                    return ResultStatus.kFail;
                }

                ElementType elemWallTypeDup = null;
                Guid guid = Guid.NewGuid();
                // A new GUID makes the name unique: "WallType" followed by the 36-character
                // hyphenated GUID text.
                String name = String.Format("WallType{0}", guid.ToString());

                if (name == null)
                {
                    return ResultStatus.kFail;
                }

                // Duplicate adds an element to the document, so Revit requires an open
                // transaction. elemWallTypeCloned receives the new type.
                elemWallTypeCloned = elemWallTypeDup = elemWallType.Duplicate(name);
                status = ResultStatus.kOk;
                
                return status;
            }
        }

        public void ReleaseCachedState()
        {
        }

        /// <summary>
        /// The nested finally blocks make each later Dispose run even if an earlier one throws.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    mSubCurtainGridIds.Dispose();
                }
                finally
                {
                    try
                    {
                        mInsertIds.Dispose();
                    }
                    finally
                    {
                        mOwnerId.Dispose();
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
