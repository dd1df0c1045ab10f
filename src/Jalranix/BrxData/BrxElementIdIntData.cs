/*
 * Records, per wall, which sweep elements belong to it, each tagged with an integer key, and later
 * uses those records to choose an initial sweep for a given sweep. The lists live in a
 * BrxElementIdToObjectMap keyed by wall id, and each map value is a List of BrxElementIdIntData.
 * addSweepInfo fills a wall's list, and getSweepInfo reads it back. getSweepInfo finds nothing for
 * a wall until addSweepInfo has run for it, and in that case the caller's initialSweepId is left
 * as it was.
 */
using System.Collections.Generic;

namespace Jalranix.BrxData
{
    /// <summary>
    /// A sweep element id paired with an integer key that matches a WallSweepInfo id; -1 means
    /// unset.
    /// </summary>
    public class BrxElementIdIntData : BrxElementId
    {
        /// <summary>
        /// Every new instance starts with Id -1. The finally block calls Dispose(true) only if an
        /// exception escapes before bConstructed is set, so a half-built object is released.
        /// </summary>
        public BrxElementIdIntData()
        {
            bool bConstructed = false;
            try
            {
                mnId = -1;
                bConstructed = true;
            }
            finally
            {
                if (!bConstructed)
                {
                    Dispose(true);
                }
            }
        }
        /// <summary>
        /// Appends to the per-wall list, creating it on first use; if the map already holds
        /// something else for the wall, nothing is added.
        /// </summary>
        public static void addSweepInfo(BrxElementIdToObjectMap elemIdMap, Autodesk.Revit.DB.ElementId wallId, Autodesk.Revit.DB.ElementId sweepId, int nId)
        {
            if (elemIdMap != null)
            {
                if (wallId != null)
                {
                    if (sweepId != null)
                    {
                        List<BrxElementIdIntData> list;
                        // The map stores plain objects, so the value has to be cast back to the
                        // list type before use.
                        object obj = elemIdMap.getAt(wallId);
                        if (obj != null)
                        {
                            list = (obj as List<BrxElementIdIntData>);
                            if (list == null)
                            {
                                return;
                            }
                        }
                        else
                        {
                            list = new List<BrxElementIdIntData>();
                            if (list == null)
                            {
                                return;
                            }
                            // The new list is stored in the map before anything is added to it.
                            // Later calls then fetch and append to this same list object.
                            elemIdMap.add(wallId, list);
                        }
                        // Duplicates are not checked, so the same sweep id or key can be added
                        // more than once. getSweepInfo then uses whichever matching entry comes
                        // first.
                        BrxElementIdIntData brxElementIdIntData = new BrxElementIdIntData();
                        if (brxElementIdIntData != null)
                        {
                            brxElementIdIntData.setElement(sweepId);
                            brxElementIdIntData.Id = nId;
                            list.Add(brxElementIdIntData);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Finds the initial sweep for a wall: an exact match on the sweep info id wins; otherwise
        /// the listed sweep whose body overlaps the given solid most is chosen.
        /// </summary>
        public static void getSweepInfo(BrxElementIdToObjectMap elemIdMap, Autodesk.Revit.DB.ElementId wallId, Autodesk.Revit.DB.ElementId sweepId, Jalranix.BrxGeometry.BrxSolid solid, ref Autodesk.Revit.DB.ElementId initialSweepId)
        {
            if (elemIdMap != null)
            {
                if (wallId != null)
                {
                    if (sweepId != null)
                    {
                        object obj = elemIdMap.getAt(wallId);
                        if (obj != null)
                        {
                            List<BrxElementIdIntData> list = obj as List<BrxElementIdIntData>;
                            if (list != null)
                            {
                                // The sweep id is resolved to a WallSweep so its WallSweepInfo.Id
                                // can be compared with the stored keys. If it is not a WallSweep
                                // or has no info, initialSweepId is not changed.
                                Autodesk.Revit.DB.WallSweep wallSweep = BrxElementId.getElement(sweepId) as Autodesk.Revit.DB.WallSweep;
                                if (wallSweep != null)
                                {
                                    Autodesk.Revit.DB.WallSweepInfo wallSweepInfo = wallSweep.GetWallSweepInfo();
                                    if (wallSweepInfo != null)
                                    {
                                        int sweepInfoId = wallSweepInfo.Id;
                                        int count = list.Count;
                                        // Entries are checked in the order they were added, and
                                        // the first key match returns at once, so no overlap test
                                        // runs.
                                        for (int index = 0; index < count; index++)
                                        {
                                            BrxElementIdIntData brxElementIdIntData = list[index];
                                            if (brxElementIdIntData != null && brxElementIdIntData.Id == sweepInfoId)
                                            {
                                                initialSweepId = brxElementIdIntData.ElementId;
                                                return;
                                            }
                                        }
                                        // Without a solid and with no id match, initialSweepId
                                        // keeps the caller's value.
                                        if (solid != null)
                                        {
                                            // Starting at 0 means only an overlap with positive
                                            // volume is picked; if none overlaps, initialSweepId
                                            // is left unchanged.
                                            double maxVolume = 0.0;
                                            // Each listed sweep is tested against the solid,
                                            // including the sweep passed in if it is listed.
                                            for (int i = 0; i < count; i++)
                                            {
                                                BrxElementIdIntData brxElementIdIntData2 = list[i];
                                                if (brxElementIdIntData2 != null)
                                                {
                                                    // A sweep's body comes from BrxBodyManager. Entries
                                                    // with no body are skipped and never chosen.
                                                    Jalranix.BrxGeometry.BrxSolidConst brxSolidConst = Jalranix.BrxDataManagers.BrxBodyManager.instance().getSolidConst(brxElementIdIntData2.ElementId, 0);
                                                    if (brxSolidConst != null)
                                                    {
                                                        // The intersection of the stored body with the given
                                                        // solid measures how much of the solid that sweep
                                                        // covers.
                                                        Jalranix.BrxGeometry.BrxSolid brxSolid = brxSolidConst.boolOper(solid, Jalranix.BrxEnums.BrxBoolOperType.kBoolOperIntersect);
                                                        // A sweep replaces the current choice only when its
                                                        // valid intersection volume is reported as bigger
                                                        // than the best so far. For example, overlaps of
                                                        // 1.2, then 3.4, then 2.0 end with the second sweep
                                                        // chosen.
                                                        if (Jalranix.BrxGeometry.BrxSolid.isValid(brxSolid) && Jalranix.BrxUtils.BrxUtilDb.isBigger(brxSolid.Volume, maxVolume))
                                                        {
                                                            maxVolume = brxSolid.Volume;
                                                            initialSweepId = brxElementIdIntData2.ElementId;
                                                        }
                                                    }
                                                }
                                            }
                                            return;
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
        /// This key is compared with WallSweepInfo.Id in getSweepInfo, and it stays -1 until set.
        /// </summary>
        public int Id
        {
            get
            {
                return this.mnId;
            }
            set 
            {
                mnId = value;
            }
        }
        /// <summary>
        /// Holds the key behind Id. The constructor sets it to -1, and addSweepInfo overwrites it
        /// with the caller's value.
        /// </summary>
        protected int mnId;
    }
}
