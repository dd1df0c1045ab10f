/*
 * Groups window, door and opening family instances first by family and then by compatibility with
 * each group's first element. add searches the existing groups that share the family id, applies a
 * chain of checks against that group's first element, and passes the element to the first group
 * that passes. If no group passes, it starts a new group. One family can therefore end up with
 * several groups.
 */
namespace Jalranix.BrxData
{
    using global::System;
    using global::System.Collections.Generic;

    public class BrxWDOGroupedElementsByFamilyAndType : IDisposable
    {
        private List<BrxWDOGroupDataFamily> mFamilies;
        public BrxWDOGroupedElementsByFamilyAndType()
        {
            mFamilies = new List<BrxWDOGroupDataFamily>();
        }

        private void cleanup()
        {
        }

        /// <summary>
        /// Returns kInvalidInput for null and kNotImplementedYet for anything that is not a
        /// FamilyInstance. Otherwise it returns the status from the group's own add.
        /// </summary>
        public Jalranix.BrxEnums.ResultStatus add(Autodesk.Revit.DB.Element elem, Autodesk.Revit.DB.FamilyManager famManager)
        {
            if (elem == null) return Jalranix.BrxEnums.ResultStatus.kInvalidInput;
            var fi = elem as Autodesk.Revit.DB.FamilyInstance;
            if (fi == null) return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;

            foreach (var fam in mFamilies)
            {
                if (fam != null && fam.FamilyId != null && fam.FamilyId.Compare(fi.Symbol.Family.Id) == 0)
                {
                    // Each check below uses &=, so once a check fails the result stays false. A
                    // group with no elements accepts the element without any checks.
                    bool bCompareHostsAndPanels = true;
                    if (fam.AllElements.Count > 0)
                    {
                        var firstFi = fam.AllElements.getElementAt(0) as Autodesk.Revit.DB.FamilyInstance;
                        // A group whose first element is a door never accepts another element, so
                        // every door after the first in a family starts its own group.
                        bCompareHostsAndPanels &= firstFi.Category.BuiltInCategory != Autodesk.Revit.DB.BuiltInCategory.OST_Doors;
                        if (firstFi != null)
                        {
                            // The panel comparison runs only when both the first element and the
                            // new one are hosted by curtain walls.
                            if (firstFi.Host != null && Jalranix.BrxUtils.BrxUtil.isElementCurtainWall(firstFi.Host) &&
                                fi.Host != null && Jalranix.BrxUtils.BrxUtil.isElementCurtainWall(fi.Host))
                            {
                                // Compare panel instances
                                bCompareHostsAndPanels &= Jalranix.BrxUtils.BrxUtil.arePanelsFamilyInstancesEqual(
                                                                  firstFi, fi);
                            }
                            // A group whose first element is line-based never accepts another
                            // element. Only the first element's location is tested.
                            if (firstFi.Location != null &&
                                firstFi.Location.GetType() == typeof(Autodesk.Revit.DB.LocationCurve))
                            {
                                // line-based
                                bCompareHostsAndPanels &= false;
                            }
                        }
                        // For a generic-model opening, merging also needs a valid solid from the
                        // body manager for the new element.
                        if(Jalranix.BrxUtils.BrxUtil.isGenericModelOpening(fi))
                        {
                            // in place
                            bCompareHostsAndPanels &= Jalranix.BrxGeometry.BrxSolidConst.isValid(
                                                            Jalranix.BrxDataManagers.BrxBodyManager.instance()
                                                                             .getSolidConst(elem, 0));
                        }
                        // AngleTo gives radians from 0 to pi, so any orientation difference above
                        // 1e-6 radians, for example a mirrored instance at pi, prevents the merge.
                        if (firstFi.FacingOrientation.AngleTo(fi.FacingOrientation) > 1.0e-6)
                        {
                            // Antiparallel = pi (i.e. 180 deg) instead of 0, so no group merging
                            bCompareHostsAndPanels &= false;
                        }
                    }
                    
                    if (!bCompareHostsAndPanels)
                    {
                        // Moves on to the next group of the same family instead of creating a new
                        // one right away.
                        continue;
                    }
                    
                    return fam.add(elem, famManager);
                }
            }

            // Reached when no group of this family accepted the element. The new group is appended
            // and receives the element as its first member.
            var elemFamGroup = new BrxWDOGroupDataFamily();
            elemFamGroup.FamilyId = fi.Symbol.Family.Id;
            mFamilies.Add(elemFamGroup);
            return elemFamGroup.add(elem, famManager);
        }

        public List<BrxWDOGroupDataFamily> Families => mFamilies;

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                cleanup();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
