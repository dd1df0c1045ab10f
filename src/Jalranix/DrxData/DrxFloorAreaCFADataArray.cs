/*
 * Keeps an unsorted list of CFA records that may contain duplicates. addData builds a record from
 * boundary elements and a validated contour and names it with the next free number. addFormulaData
 * and updateFormulaData keep a single record that holds a formula area. The copy methods move
 * records to and from an ArrayList or another array, and checkCustomData asks each record to check
 * its custom data.
 */
using System;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxDataManagers;
using System.Collections;
using Autodesk.Revit.DB;
namespace Jalranix.DrxData
{
    public class DrxFloorAreaCFADataArray : DrxArray
    {
        public DrxFloorAreaCFADataArray() : base()
        {
            mbIsSorted = false;
            UniqueItems = false;

            // Every array shares the static default record provided by DrxFloorAreaCFAData.
            mDefaultData = DrxFloorAreaCFAData.getDefaultData();
        }

        #region METHODS.

        // Add data and elementarray.
        public ResultStatus addData(DrxGeRing validatedContour, ElementArray elems)
        {
            DrxResourceManager resourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            if (resourceManager == null) return ResultStatus.kFail;
            // A null list fails and an empty list gives kInvalidInput; in neither case is anything
            // added.
            if (elems == null)
            {
                return ResultStatus.kFail;
            }
            else if (elems.Size == 0)
            {
                return ResultStatus.kInvalidInput;
            }

            DrxFloorAreaCFAData  pData = DrxFloorAreaCFAData.createInstance();
            if (pData is null) return ResultStatus.kFail;
            if (elems[0] is null) return ResultStatus.kFail;

            string tempstr;
            // The first element's category picks the name prefix: room separation lines get one
            // resource string, and any other category gets another.
            if (elems[0].Category.Id.IntegerValue == (int)BuiltInCategory.OST_RoomSeparationLines)
            {
                tempstr = resourceManager.getString("StrCFARoomSeparationLines");
            }
            else
            {
                tempstr = resourceManager.getString("StrCFALines");
            }

            int nMax = 0;
            // nMax ends as the highest number found after the prefix in existing names. If it ends
            // at 3, the new record is named with the prefix followed by 4; if it stays at 0, the
            // suffix is 1.
            for (int i = size() - 1; i >= 0; i--)
            {
                if (getAt(i) is DrxFloorAreaCFAData mData)
                {
                    // Find max ID for option 'Unnamed1... Unnamed3 ...
                    DrxUtilDb.getMaxIndex(mData.Name, tempstr, ref nMax);
                }
            }
            pData.Name = tempstr + Convert.ToString(nMax + 1);
            pData.Comment = string.Empty;

            foreach(Element mElem in elems)
            {
                pData.Elements.Append(mElem);
            }

            Level level = null;
            // The level is taken from the first element. Because the Level setter ignores null,
            // the fallback to the active view's level runs only when the record still has no
            // level.
            ResultStatus status = DrxUtil.getLevel(elems[0], ref level);
            pData.Level = level;
            if (pData.Level is null)
                pData.Level = DrxContext.currentContext().document().ActiveView.GenLevel;

            pData.Area = validatedContour.Area;
            pData.ValidatedContour = validatedContour;

            // The id is the index the record will take, counted before add, so the first record
            // gets 0.
            pData.setDataId(size());
            add(pData);
            // The getLevel status is returned, even though the record has already been added
            // whatever that status is.
            return status;
        }

        // Add formula data.
        public ResultStatus addFormulaData(double area)
        {
            // A failed createInstance returns before the array is cleared. Otherwise the array is
            // emptied, so the formula record is the only one and gets id 0. The DIN 277 2016
            // standard selects a different name string, and the level is the active view's.
            DrxResourceManager mManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

            if (mManager is null) return ResultStatus.kFail;
            DrxFloorAreaCFAData pData = DrxFloorAreaCFAData.createInstance();
            if (pData is null) return ResultStatus.kFail;

            //Only one Formula should exists. Remove All before.
            removeAll();

            string formulaCfaString;
            DrxAreaCalculationOptionsData DrxAreaCalcData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
            if ((DrxAreaCalcData != null) && ((int)AreaCalculationStandard.kDeuDIN277_2016 == DrxAreaCalcData.CurrentStandard))
            {
                formulaCfaString = "StrCFAFormulaDIN277-2016";
            }
            else
            {
                formulaCfaString = "StrCFAFormula";
            }

            pData.Name = mManager.getString(formulaCfaString);
            pData.Comment = string.Empty;
            Level level = DrxContext.currentContext().document().ActiveView.GenLevel;
            pData.Level = level;
            pData.Area = area;

            pData.setDataId(size());
            add(pData);
            return ResultStatus.kOk;
        }

        // Update formula data.
        public ResultStatus updateFormulaData(double area)
        {
            
            DrxFloorAreaCFAData oldPdata;

            // With exactly one record, only its area changes. Otherwise the first record, if any,
            // is remembered, the array is rebuilt with addFormulaData, and that record's name,
            // comment and custom data are carried over. For example, with three records only the
            // first one's name and comment survive.
            if (size() != 1)
            { 
                oldPdata = null;
                if (size()>0)
                {
                    oldPdata = getAt(0) as DrxFloorAreaCFAData;
                }
                removeAll();
                ResultStatus resAdd = addFormulaData(area);
                if (resAdd != ResultStatus.kOk)
                {
                    return resAdd;
                }
                if (oldPdata != null && size() > 0)
                {
                    if (!(getAt(0) is DrxFloorAreaCFAData newPdata))
                    {
                        return ResultStatus.kFail;
                    }
                    newPdata.Name = oldPdata.Name;
                    newPdata.Comment = oldPdata.Comment;
                    newPdata.CustomDataArray.op_Assign(oldPdata.CustomDataArray);
                }                
            }

            if (!(getAt(0) is DrxFloorAreaCFAData rootData))
            {
                return ResultStatus.kFail;
            }

            rootData.Area = area;
            return ResultStatus.kOk;
        }

        // Copy from array list.
        public void copyFrom(ArrayList data, YesNo useSelection)
        {
            // The array is cleared only when data is non-null, and non-CFA items are skipped.
            // checkElements runs on each record's elements before the test. With kYes only records
            // that still have elements are added, with kNo all are added, and any other YesNo
            // value adds none.
            if (data != null)
            {
                removeAll();

                DrxFloorAreaCFAData pData;
                foreach (Object obj in data)
                {
                    pData = obj as DrxFloorAreaCFAData;
                    if (pData is null)
                        continue;

                    pData.Elements.checkElements();

                    if (useSelection == YesNo.kYes)
                    {
                        if (pData.Elements.Size <= 0)
                            continue;
                    }
                    else if (useSelection != YesNo.kNo)
                        continue;

                    add(pData);
                }
            }
        }

        // Copy from.
        public void copyFrom(DrxFloorAreaCFADataArray data)
        {
            if (data != null)
            {
                removeAll();
                // The source is walked from its last index to its first.
                for (int i = data.size() - 1; i >= 0; i--)
                {
                    DrxFloorAreaCFAData pData = data.getAt(i) as DrxFloorAreaCFAData;
                    if (pData is null)   continue;

                    add(pData);
                }
            }
        }

        // Copy to.
        public void copyTo(ArrayList data)
        {
            if (data != null)
            {
                data.Clear();

                // ArrayList.Add appends, so data receives the records in reverse index order, with
                // this array's last record first.
                for (int i = size() - 1; i >= 0; i--)
                {
                    DrxFloorAreaCFAData pData = getAt(i) as DrxFloorAreaCFAData;
                    if (pData is null)
                        continue;

                    data.Add(pData);
                }
            }
        }

        // Check the data and remove custom data if not valid.
        public void checkCustomData()
        {
            // Forwards to each record and skips items that are not DrxFloorAreaCFAData.
            for (int i = 0; i < size(); i++)
            {
                DrxFloorAreaCFAData pData = getAt(i) as DrxFloorAreaCFAData;
                if (pData is null) continue;

                pData.checkCustomData();
            }
        }
        #endregion METHODS.

        #region DISPOSE METHODS.

        // Dispose override.
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        #endregion
    }
}
