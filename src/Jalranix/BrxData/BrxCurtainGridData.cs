/*
 * Holds curtain-grid data for one owner element, plus a cache in static fields shared by every
 * instance that sorts the model's curtain-panel elements by kind. getPanelIds fills the static
 * arrays once. getPanelFamilyInstanceIds reads through that cache, and reset drops the arrays so
 * the next read rebuilds them from the model. Dispose releases the instance's id arrays and owner
 * id. createTemporaryWallType duplicates a basic wall type under a fresh name.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxData
{
	public class BrxCurtainGridData : IDisposable
	{
		protected readonly BrxElementId mOwnerId = new BrxElementId();
		protected int mnULineCount;
		protected int mnVLineCount;
		protected readonly List<BrxCurtainGridPanelData> mPanelDataArray = new List<BrxCurtainGridPanelData>();
		protected readonly BrxElementIdArray mInsertIds = new BrxElementIdArray();
		protected readonly BrxElementIdArray mSubCurtainGridIds = new BrxElementIdArray();

        /// <summary>
        /// Adds one map entry for each non-null panel record, keyed by the panel's element id and
        /// holding its insert ids. Null records are skipped, and a null map returns kInvalidInput
        /// with nothing added.
        /// </summary>
        public ResultStatus getPanelInsertIds(BrxElementIdToElementIdArrayMap curtainPanelMap)
        {
			if (curtainPanelMap == null)
				return ResultStatus.kInvalidInput;
			for (int i = 0, iEnd = mPanelDataArray.Count; i < iEnd; i++)
            {
				BrxCurtainGridPanelData panelData = mPanelDataArray[i];
				
				if (panelData != null)
					curtainPanelMap.add(panelData.PanelId.ElementId, panelData.InsertIds);
			}

			return ResultStatus.kOk;
		}

        /// <summary>
        /// Builds the static cache only when mPanelIds is null, so repeated calls reuse it until
        /// reset. Curtain-panel elements whose type is a WallType move into the curtain or basic
        /// wall list and are removed from mPanelIds, which keeps only the other panels. Doors and
        /// windows then go into mPanelFamilyInstanceIds, and mPanelProcessedIds is created empty.
        /// </summary>
        public static void getPanelIds()
        {
			if (mPanelIds == null)
			{
				mPanelIds = new BrxElementIdArray();

            if (mPanelIds != null)
            {
				mPanelWallIds = new BrxElementIdArray();
            if (mPanelWallIds != null)
			{
				mPanelCurtainWallIds = new BrxElementIdArray();
            if (mPanelCurtainWallIds != null)
			{
					mPanelFamilyInstanceIds = new BrxElementIdArray();
            if (mPanelFamilyInstanceIds != null)
			{
					mPanelProcessedIds = new BrxElementIdArray();
            if (mPanelProcessedIds != null)
			{
				BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_CurtainWallPanels, true, false, mPanelIds);
			
				// Walks backward so that removeAt(i) only shifts entries that were already
				// visited.
				for (int i = mPanelIds.Size - 1; i >= 0; i--)
                {
					Element element = mPanelIds.getElementAt(i);
				
					if (element != null)
                    {
						WallType type = BrxElementId.getElement(element.GetTypeId()) as WallType;
					
						if (type != null)
                        {
							if (type.Kind == WallKind.Curtain)
								mPanelCurtainWallIds.add(element);
							else
								mPanelWallIds.add(element);
						
							mPanelIds.removeAt(i);
						}
					}
				}
			
				BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Doors, true, false, mPanelFamilyInstanceIds);
				BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_Windows, true, false, mPanelFamilyInstanceIds);
			}
			}
			}
			}
			}
			}
        }

        /// <summary>
        /// Nulls every static array so the next getPanelIds call queries the model again; instance
        /// data is not touched.
        /// </summary>
        public static void reset()
        {
			mPanelIds = null;
			mPanelWallIds = null;
			mPanelCurtainWallIds = null;
			mPanelFamilyInstanceIds = null;
			mPanelProcessedIds = null;
		}

        public static BrxElementIdArray getPanelFamilyInstanceIds()
        {
			// Makes sure the cache exists before returning one of its arrays.
			BrxCurtainGridData.getPanelIds();
			return mPanelFamilyInstanceIds;
		}

        public BrxElementId OwnerId
        {
            get
            {
				return mOwnerId;
            }
        }
        public BrxElementIdArray SubCurtainGridIds
        {
            get
            {
				return mSubCurtainGridIds;
            }
        }
		/// <summary>
		/// Takes the first WallType whose kind is Basic and duplicates it under "WallType" plus a
		/// new GUID, so each call gets a distinct name, then returns the copy through
		/// elemWallTypeCloned. When no wall types are found, elemWallTypeCloned stays unchanged and
		/// the lookup's status is returned.
		/// </summary>
		protected static ResultStatus createTemporaryWallType(ref ElementType elemWallTypeCloned)
		{

			BrxElementIdArray brxElementIdArray = null;
			WallType wallType = null;
			using (brxElementIdArray = new BrxElementIdArray())
			{
				ResultStatus resultStatus = ResultStatus.kOk;
				BrxCacheManager.instance();
				resultStatus = BrxCacheManager.getElementsByClass(typeof(WallType), false, true, brxElementIdArray);
				for (int i = 0, count = brxElementIdArray.Size; i < count; i++)
				{
					wallType = brxElementIdArray.getElementAt(i) as WallType;
					if (wallType != null && wallType.Kind == WallKind.Basic)
						break;
				}
				if (wallType == null)
					return resultStatus;


				Guid guid = Guid.NewGuid();

                string sWallType = string.Format("WallType{0}", guid.ToString());
                if (sWallType == null)
					return resultStatus;

				elemWallTypeCloned = wallType.Duplicate(sWallType);
				return ResultStatus.kOk;
			}
		}
        public void destroy()
        {
        }
		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Releases the sub-grid ids, the insert ids and the owner id in that order; the nested
			// finally blocks make each later release run even if an earlier one throws.
			if (disposing)
			{
				try
				{
					((IDisposable)mSubCurtainGridIds).Dispose();
				}
				finally
				{
					try
					{
						((IDisposable)mInsertIds).Dispose();
					}
					finally
					{
						((IDisposable)mOwnerId).Dispose();
					}
				}
			}
		}
		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected static BrxElementIdArray mPanelWallIds = null;
		protected static BrxElementIdArray mPanelCurtainWallIds = null;
		protected static BrxElementIdArray mPanelIds = null;
		protected static BrxElementIdArray mPanelFamilyInstanceIds = null;
		protected static BrxElementIdArray mPanelProcessedIds = null;
	}
}
