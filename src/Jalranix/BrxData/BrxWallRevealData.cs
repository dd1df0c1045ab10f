/*
 * Static helpers for wall sweeps and reveals, plus an instance holder for a solid and a list of
 * reveal ids. getWallSweepRevealIds takes a wall's sweep and reveal elements from the cache and
 * keeps only one of the two kinds. getElementMaterialIds turns an element list into a material
 * list. getWallSweepSolid uses that material list to find the sweep with a given material and
 * records its solid in the wall's cached insert data. Dispose releases only the reveal id array.
 */
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace Jalranix.BrxData
{
    public class BrxWallRevealData : IDisposable
    {
        /// <summary>
        /// If elem is not a Wall or ids is null, ids is not cleared and keeps its contents.
        /// Otherwise it is cleared and refilled with sweeps when bGetSweeps is true and with
        /// reveals when it is false. Elements that are not WallSweep, or that have no sweep info,
        /// are dropped.
        /// </summary>
        public static void getWallSweepRevealIds(Autodesk.Revit.DB.Element elem, BrxElementIdArray ids, bool bGetSweeps)
        {
            Autodesk.Revit.DB.Wall wall = elem as Autodesk.Revit.DB.Wall;
            using (BrxElementIdArray brxElementIdArray = new BrxElementIdArray())
            {
                if (wall != null)
                {
                    if (ids != null)
                    {
                        BrxCacheManager.instance().getSweepRevealsForElement(elem, brxElementIdArray, false);
                        ids.clear();
                        for (int i = 0; i < brxElementIdArray.Size; i++)
                        {
                            Autodesk.Revit.DB.WallSweep wallSweep = brxElementIdArray.getElementAt(i) as Autodesk.Revit.DB.WallSweep;
                            if (wallSweep != null)
                            {
                                Autodesk.Revit.DB.WallSweepInfo wallSweepInfo = wallSweep.GetWallSweepInfo();
                                if (wallSweepInfo != null)
                                {
                                    if (bGetSweeps)
                                    {
                                        if (wallSweepInfo.WallSweepType == Autodesk.Revit.DB.WallSweepType.Sweep)
                                        {
                                            ids.add(wallSweep.Id);
                                        }
                                    }
                                    else
                                    {
                                        if (wallSweepInfo.WallSweepType == Autodesk.Revit.DB.WallSweepType.Reveal)
                                        {
                                            ids.add(wallSweep.Id);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears materialIds and adds one material for each element that resolves. An element that
        /// does not resolve is skipped, so position i in the two arrays matches only when every
        /// element resolves.
        /// </summary>
        public static void getElementMaterialIds(BrxElementIdArray elementIds, BrxElementIdArray materialIds)
        {
            Autodesk.Revit.DB.Material material = null;
            if (elementIds != null && materialIds != null)
            {
                materialIds.clear();
                for (int i = 0; i < elementIds.Size; i++)
                {
                    Autodesk.Revit.DB.Element elementAt = elementIds.getElementAt(i);
                    if (elementAt != null)
                    {
                        BrxUtil.getElementMaterial(elementAt, false, false, ref material);
                        materialIds.add(material);
                    }
                }
            }
        }
        /// <summary>
        /// Does nothing unless all six inputs are non-null and materialId is found in
        /// sweepMaterialIds. The found index is then read from sweepIds, so the two arrays must be
        /// parallel, as they are when getElementMaterialIds builds one from the other. For a sweep,
        /// the solid is taken from the body manager for the initial sweep id, or for the sweep
        /// itself when there is none, and it replaces cachePartData.Solid only if valid.
        /// </summary>
        public static void getWallSweepSolid(BrxElementIdArray sweepMaterialIds, BrxElementIdArray sweepIds, BrxCacheWallData cacheWallData, Autodesk.Revit.DB.ElementId materialId, BrxElementIdToObjectMap wallToWallSweepInfoMap, BrxCachePartData cachePartData)
        {
            int index = 0;
            if (sweepMaterialIds != null && sweepIds != null && cacheWallData != null && materialId != null && wallToWallSweepInfoMap != null && cachePartData != null && sweepMaterialIds.find(materialId, ref index))
            {
                BrxCacheInsertData brxCacheInsertData = null;
                Autodesk.Revit.DB.ElementId elementId = sweepIds.getElementIdAt(index);
                Autodesk.Revit.DB.ElementId initialSweepId = null;
                if (elementId != null)
                {
                    // Individual sweeps are skipped entirely, so no insert data is created for
                    // them.
                    if (BrxUtil.isElementWallSweepIndividual(elementId))
                    {
                        return;
                    }
                    brxCacheInsertData = cacheWallData.getInsertCacheData(elementId);
                    BrxElementIdIntData.getSweepInfo(wallToWallSweepInfoMap, cacheWallData.ElementId.ElementId, elementId, cachePartData.Solid, ref initialSweepId);
                    if (initialSweepId == null)
                    {
                        initialSweepId = elementId;
                    }
                    Jalranix.BrxGeometry.BrxSolid brxSolid = BrxBodyManager.instance().getSolid(initialSweepId, 0);
                    if (Jalranix.BrxGeometry.BrxSolid.isValid(brxSolid))
                    {
                        cachePartData.Solid = brxSolid;
                    }
                }
                // A new insert entry is appended, with the current cachePartData.Solid, only when
                // the wall's cache has no entry for this sweep, including when the sweep id is
                // null. An existing entry is not updated here.
                if (brxCacheInsertData == null)
                {
                    BrxCacheInsertData brxCacheInsertData2 = new BrxCacheInsertData();
                    if (brxCacheInsertData2 != null)
                    {
                        brxCacheInsertData2.ElementId.setElement(elementId);
                        brxCacheInsertData2.setSolid(cachePartData.Solid);
                        cacheWallData.SweepRevealInsertDataArray.Add(brxCacheInsertData2);
                    }
                }
            }
        }
        public Jalranix.BrxGeometry.BrxSolid Solid
        {
            get
            {
                return this.mSolid;
            }
            set 
            {
                mSolid = value;
            }
        }
        public BrxElementIdArray RevealIds
        {
            get
            {
                return this.mRevealIds;
            }
        }
        public void Parts_Close()
        {
        }
#region Disposable
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                mRevealIds.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
#endregion
        protected Jalranix.BrxGeometry.BrxSolid mSolid;
        /// <summary>
        /// Created with the object and exposed read-only, so callers fill it in place. Dispose
        /// releases it, but not the solid.
        /// </summary>
        protected readonly BrxElementIdArray mRevealIds = new BrxElementIdArray();
    }
}
