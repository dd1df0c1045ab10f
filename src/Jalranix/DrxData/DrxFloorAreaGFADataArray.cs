/*
 * Keeps the list of gross floor area entries and builds them either from a validated contour and
 * its source elements or from a single formula area. Each entry gets a data id equal to its
 * position when added, and a localized name; contour entries are numbered past the names already
 * present. Formula entries replace the whole list, and updateFormulaData keeps the first entry's
 * name, comment and custom data when it rebuilds the list. The copy methods move entries between
 * this array, another array and an ArrayList, clearing the target first when the source is not
 * null.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using Jalranix.DrxGeometry;
using Jalranix.DrxData;
using Jalranix.DrxUtils;
using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using SpatialElement = Autodesk.Revit.DB.SpatialElement;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Collection of Drx floor area GFA data class.
    /// </summary>
    public class DrxFloorAreaGFADataArray : DrxArray
    {

        /// <summary>
        /// Default constructor of DrxFloorAreaGFADataArray.
        /// </summary>
        public DrxFloorAreaGFADataArray()
        {
            // The list is unsorted and allows duplicates, and the shared GFA default, which may be
            // null, serves as its default item. A failure disposes the array and rethrows.
            try
            {
                mbIsSorted = false;
                UniqueItems = false;

                mDefaultData = DrxFloorAreaGFAData.getDefaultData();
            }
            catch
            {
                // dispose
                Dispose(true);
                throw;
            }
        }
        #region public member functions

        /// <summary>
        /// Add floor area data to the list
        /// initialized with data from validated contour.
        /// </summary>
        /// <param name="validatedContour">Validated contour.</param>
        /// <param name="elements">Elements.</param>
        /// <returns>Result status.</returns>
        public ResultStatus addData(
            DrxGeRing validatedContour,
            ElementArray elements)
        {
            // Created through the standard manager before the input checks; a null result is
            // reported as kInvalidInput.
            DrxFloorAreaGFAData newData = DrxFloorAreaGFAData.createInstance();
            Level level = null;

            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);

            if (rm == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (elements == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (elements.Size == 0)
            {
                return ResultStatus.kEmptyArray;
            }

            if (newData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Set name parameter
            string str = rm.getString("StrGFAArea");

            // get max index
            int index = 0; // Index for seed

            // Each existing GFA entry's name is given to getMaxIndex together with the base name,
            // which may raise index by reference; other entry types are ignored. Example: if index
            // ends at 2, the new name is the base text followed by 3.
            for (int i = size() - 1; i >= 0; --i)
            {
                DrxFloorAreaGFAData data = getAt(i) as DrxFloorAreaGFAData;

                if (data != null)
                {
                   DrxUtilDb.getMaxIndex(
                       data.Name, 
                       str, 
                       ref index);
                }
            }

            newData.Name = str + Convert.ToString(index + 1);
            newData.Comment = String.Empty;

            // Null elements are not appended, while the level lookup below still uses the first
            // element of the original array.
            foreach (Element element in elements)
            {
                if (element == null)
                {
                    continue;
                }
                newData.Elements.Append(element);
            }

            level = null;
            // A failed level lookup does not stop the add; its status is returned after the entry
            // is stored.
            ResultStatus status = DrxUtil.getLevel(elements[0], ref level);

            newData.Level = level;

            // Without a level from the element, the level generated by the active view is used.
            if (newData.Level == null)
            {
                // check from document's active view level
                newData.Level = DrxContext.currentContext().document().ActiveView.GenLevel;
            }

            newData.Area = validatedContour.Area;
            newData.ValidatedContour = validatedContour;
            // The id is the current count, which is the index the entry gets once added.
            newData.setDataId(size());

            add(newData);

            return status;
        }

        /// <summary>
        /// Add formula floor area data to the list.
        /// </summary>
        /// <param name="area">Area.</param>
        /// <returns></returns>
        public ResultStatus addFormulaData(double area)
        {
            DrxFloorAreaGFAData newData = DrxFloorAreaGFAData.createInstance();

            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);

            DrxAreaCalculationOptionsData options = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;

            if (rm == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (newData == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // A formula entry stands alone: the list is cleared first, so its id is always 0.
            removeAll();

            // Set name parameter
            string str;
            // The DIN 277-2016 standard uses its own name key; missing options fall back to the
            // general key.
            if (options != null
                && 
                (int)DrxEnums.AreaCalculationStandard.kDeuDIN277_2016  ==  options.CurrentStandard)
            {
                str = "StrGFAFormulaDIN277-2016";
            }
            else
            {
                str = "StrGFAFormula";
            }

            newData.Name = rm.getString(str);
            newData.Comment = String.Empty;

            // Formula entries take their level from the active view.
            Level level = DrxContext.currentContext().document().ActiveView.GenLevel;

            newData.Level = level;

            newData.Area = area;
            newData.setDataId(size());

            add(newData);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Update existing data only.
        /// </summary>
        /// <param name="area">Area.</param>
        /// <returns></returns>
        public ResultStatus updateFormulaData(double area)
        {
            DrxFloorAreaGFAData stored_data = null;

            // if size > 1
            if (size() != 1)
            {
                stored_data = null;

                if (size() > 0)
                {
                    stored_data = getAt(0) as DrxFloorAreaGFAData;
                }

                // remove all data
                removeAll();

                // add formula data
                ResultStatus status = addFormulaData(area);

                if (status != ResultStatus.kOk)
                {
                    return status;
                }

                if (stored_data != null && size() > 0)
                {
                    DrxFloorAreaGFAData data = getAt(0) as DrxFloorAreaGFAData;

                    if (data == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    // copy name and comment from save data
                    data.Name = stored_data.Name;
                    data.Comment = stored_data.Comment;
                    // copy custom data
                    data.CustomDataArray.op_Assign(stored_data.CustomDataArray);
                }
            }

            // A lone entry that is not GFA data gives kInvalidInput and is not updated.
            DrxFloorAreaGFAData formula_data = getAt(0) as DrxFloorAreaGFAData;

            if (formula_data == null)
            {
                return ResultStatus.kInvalidInput;
            }

            formula_data.Area = area;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Copy from ArrayList. Method clears data in array.
        /// </summary>
        /// <param name="data">Floor areas.</param>
        /// <param name="useSelection">Copy data using selection in drawing.</param>
        public void copyFrom(ArrayList data, YesNo useSelection)
        {
            if (data != null)
            {
                removeAll();

                foreach (object obj in data)
                {
                    DrxFloorAreaGFAData item = obj as DrxFloorAreaGFAData;

                    if (item == null)
                    {
                        continue;
                    }

                    // Elements are checked for every GFA item before the selection test.
                    ResultStatus status = item.Elements.checkElements();

                    // kYes keeps only items that have elements, kNo keeps every item, and any
                    // other value drops the item.
                    if (useSelection == YesNo.kYes)
                    {
                        if (item.Elements.Size <= 0)
                        {
                            continue; // skip data without selected elements
                        }
                    }
                    else if (useSelection == YesNo.kNo)
                    {
                        // forget about selection
                    }
                    else
                    {
                        continue;
                    }

                    add(item);
                }
            }
        }

        /// <summary>
        /// Copy from DrxFloorAreaGFADataArray. Method clears data in array.
        /// </summary>
        /// <param name="data">Floor areas.</param>
        public void copyFrom(DrxFloorAreaGFADataArray data)
        {
            if (data != null)
            {
                removeAll();

                int n = data.size();
                for (int i = 0; i < n; i++)
                {
                    DrxFloorAreaGFAData gfaData = data.getAt(i) as DrxFloorAreaGFAData;

                    if (gfaData != null)
                    {
                        add(gfaData);
                    }
                }
            }
        }

        /// <summary>
        /// Copy array to ArrayList.
        /// Method clears all items which were before copying.
        /// </summary>
        /// <param name="data">Floor area array.</param>
        public void copyTo(ArrayList data)
        {
            if (data != null)
            {
                // The target list is cleared, then only the GFA entries of this array are added.
                data.Clear();

                int n = size();
                for (int i = 0; i < n; i++)
                {
                    DrxFloorAreaGFAData gfaData = getAt(i) as DrxFloorAreaGFAData;

                    if (gfaData != null)
                    {
                        data.Add(gfaData);
                    }
                }
            }
        }

        /// <summary>
        /// Check custom data and create it.
        /// </summary>
        public void checkCustomData()
        {
            // Each GFA entry checks and creates its own custom data; other entry types are
            // skipped.
            int n = size();
            for (int i = 0; i < n; i++)
            {
                DrxFloorAreaGFAData data = getAt(i) as DrxFloorAreaGFAData;

                if (data != null)
                {
                    data.checkCustomData();
                }
            }
        }

        private void releaseManagedResources()
        {
        }

        // Override the Dispose method to
        // explictly free managed resource
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (!disposing)
            {
                // Finalizer path: only the base class is called.
                base.Dispose(disposing);
                return;
            }
            // dispose of managed resources
            try
            {
                // The finally block makes the base dispose run even if releasing this class's
                // resources throws.
                releaseManagedResources();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        #endregion
    }
}
