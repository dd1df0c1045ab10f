/*
 * Lets the user pick document materials in a dialog with an available list and a selected list.
 * setDataToDialog fills the available list with every material name in the document and the
 * selected list with the names of the elements in mData, and it remembers which element each
 * material name belongs to. getDataFromDialog turns the selected names back into elements and
 * writes them into that same ElementArray, so it relies on setDataToDialog having filled the map
 * first.
 */
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUi;
using Jalranix.CyvivikData;
using Jalranix.CyvivikDataManagers;
using Jalranix.BrxUtils;
using System;
using System.Windows.Forms;

namespace Jalranix.CyvivikUi
{
    public class CyvivikUiDialogElementSelection : CyvivikUiDialogElementSelectionBase
    {
        /// <summary>
        /// Keyed by material name and filled only in setDataToDialog.
        /// </summary>
        private readonly BrxMap mDocumentMaterialsMap = new BrxMap();
        /// <summary>
        /// If mData is not an ElementArray neither list is filled, but the base setup still runs.
        /// categoryElements is disposed only after the base call.
        /// </summary>
        public override void setDataToDialog()
        {
            //IMPORTANT
            //Set the values for 'From' (available) and 'To' (selected)
            Autodesk.Revit.DB.ElementArray elements = mData as Autodesk.Revit.DB.ElementArray;

            using (BrxElementIdArray categoryElements = new BrxElementIdArray())
            {
                if (null != elements)
                {
                    // Materials are matched by name. If two materials share a name, what the map
                    // returns depends on BrxMap's handling of duplicate keys.
                    BrxCacheManager.instance(); BrxCacheManager.getElementsByCategory(Autodesk.Revit.DB.BuiltInCategory.OST_Materials, true, false, categoryElements);
                    foreach (Autodesk.Revit.DB.Element element in categoryElements)
                    {
                        if (null != element)
                        {
                            mDataFrom.add(element.Name);
                            mDocumentMaterialsMap.add(element.Name, element);
                        }
                    }

                    // Selected names come from the elements themselves. A selected element missing
                    // from the materials query is still shown, but getDataFromDialog cannot map it
                    // back and drops it.
                    foreach (Autodesk.Revit.DB.Element element in elements)
                    {
                        if (null != element)
                        {
                            mDataTo.add(element.Name);
                        }
                    }
                }

                base.setDataToDialog();
            }
        }

        /// <summary>
        /// mData is cleared and refilled in place, so whoever holds that array sees the new
        /// selection. Any name with no entry in the map is dropped.
        /// </summary>
        public override void getDataFromDialog()
        {
            //IMPORTANT
            //Retrieve the values from 'To' (selected)
            Autodesk.Revit.DB.ElementArray elements = mData as Autodesk.Revit.DB.ElementArray;

            if (null != elements)
            {
                elements.Clear();

                for (int nameIndex = 0; nameIndex < mDataTo.size(); nameIndex++)
                {
                    string materialName = mDataTo.getAt(nameIndex) as string;

                    if (null != materialName)
                    {
                        Autodesk.Revit.DB.Element element = mDocumentMaterialsMap.getValue(materialName) as Autodesk.Revit.DB.Element;

                        if (null != element)
                        {
                            elements.Append(element);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The base is disposed first, and the finally block disposes the map even if that throws.
        /// On the finalizer path only the base is disposed.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    base.Dispose(true);
                }

                finally
                {
                    ((IDisposable)mDocumentMaterialsMap)?.Dispose();
                }
            }
            else { base.Dispose(false); }
        }
    }
}
