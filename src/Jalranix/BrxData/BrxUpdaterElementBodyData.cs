using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Data storage class for BrxUpdaterElementBodyData.
    /// </summary>
    public class BrxUpdaterElementBodyData : BrxUpdaterElementData, 
        IDisposable
    {
        #region Attributes
        /// <summary>
        /// Default BrxUpdaterElementBodyData object that stores copy-from params.
        /// </summary>
        /// <returns>Construction-from default parameters</returns>
        public static BrxUpdaterElementBodyData mDefaultData = new 
            BrxUpdaterElementBodyData();

        /// <summary>
        /// Data to store results of construction.
        /// </summary>
        /// <returns>construction output</returns>
        protected BrxSolid mBody;
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public BrxUpdaterElementBodyData() { mBody = null;  }
        #endregion

        #region Destructors
        /// <summary>
        /// Concrete implementation the IDispose pattern.
        /// </summary>
        private void destroy()
        {
            // The body is owned by this object, so it is disposed and cleared here.
            if (mBody != null) 
            {
                BrxSolid ousolid = mBody;
                ousolid.Dispose();
                mBody = null;
            }
        }
        #endregion

        #region IData Interface
        /// <summary>
        /// Create a data object of this specific type. See createNew(enmDataType)
        /// </summary>
        /// <param name="newDataType">Create a utility class</param>
        public override Object createNew(BrxEnums.NewDataType newDataType) 
        {
            var newData = new BrxUpdaterElementBodyData();
            return(newData);
        }
        #endregion


        #region BrxIUpdater interfaces
        /// <summary>
        /// Called to reset elements back to known state.
        /// </summary>      
        /// <devdoc>
        /// Marks this object as needing cleanup and releases the BrxSolid
        /// mBody, so that the next update call creates a new one.
        /// </devdoc>
        public override void reset()
        {
            // Status is reset first so the parent is marked for cleanup before the body goes.
            base.reset();

            BrxSolid ousolid = mBody;
            if (ousolid != null)
            {
                ousolid.Dispose();
                // Clearing the field makes the next update create a new BrxSolid.
                mBody = null;
            }
        }

        /// <summary>
        /// Common way for an object to update itself.
        /// </summary>  
        public override BrxEnums.ResultStatus update(BrxUpdateContextData 
            updateContext) 
        {
            if (mBody == null)
            {
                mBody = new BrxSolid();
            }
            if (mBody == null)
            {
                return(BrxEnums.ResultStatus.kError);
            }

            // The shared context is pointed at this element before the body computes from it,
            // overwriting any earlier id.
            updateContext.ElementId = mElementId;

            // mBody.update() will compute the solid associated with this element.
            mBody.update(updateContext);

            BrxEnums.UpdateStatus status = mBody.getUpdateStatus();
            // Status becomes CURRENT only when the body is current; otherwise it keeps its old
            // value while SUCCESS is still returned.
            if (status == BrxEnums.UpdateStatus.kUpdated)
            {
                mUpdateStatus = BrxEnums.UpdateStatus.kUpdated;
            }
            return (BrxEnums.ResultStatus.kOk);;
        }

        /// <summary>
        /// Get a list of elements that the type of update sensitizes.
        /// </summary>
        public override BrxEnums.ResultStatus getWorkingElements( 
            ElementArray addedElems, ElementArray elems)
        {
            if (addedElems == null) 
            {
                return (BrxEnums.ResultStatus.kError);
            }
            if (elems == null) 
            {
                return (BrxEnums.ResultStatus.kError);
            }

            // Only elements of the listed categories are appended; null entries and elements
            // without a category are skipped.
            foreach (Element node in addedElems)
            {
                if (node == null) { continue;}

                Category nodeCategory = node.Category;
                if (nodeCategory == null) { continue; }
                // The same categories as the document-wide overload below.
                if (nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_Walls ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_Floors ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_StructuralFoundation ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_Roofs ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_Ceilings ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_Columns ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_StructuralColumns ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_Windows ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_Doors ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_Rooms ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_StructuralFraming ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_StructuralFramingSystem ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_EdgeSlab ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_Cornices ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_CurtainWallPanels ||
                    nodeCategory.Id.IntegerValue == 
                    (int)BuiltInCategory.OST_CurtainWallMullions)
                { 
                    elems.Append(node); 
                }
            }
            return(BrxEnums.ResultStatus.kOk);
        }

        /// <summary>
        /// Get a list of working elements that affect how this body is 
        /// computed.
        /// </summary>
        public override BrxEnums.ResultStatus getWorkingElements(
            Autodesk.Revit.DB.Document document, ElementArray elems)
        {
            BrxEnums.ResultStatus status = BrxEnums.ResultStatus.kOk;
            if (document == null) { return (BrxEnums.ResultStatus.kError); }
            if (elems == null) { return (BrxEnums.ResultStatus.kError); }

            // Collects every instance in any of the listed categories, Rooms among them.
            var collector = new 
                Autodesk.Revit.DB.FilteredElementCollector(document);
            var  filters = new List<ElementFilter>();
            filters.Add(new ElementCategoryFilter(BuiltInCategory.OST_Walls));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_Floors));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_StructuralFoundation));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_Roofs));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_Ceilings));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_Columns));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_Windows));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_Doors));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_Rooms));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_StructuralColumns));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_StructuralFraming));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_StructuralFramingSystem));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_EdgeSlab));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_Cornices));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_CurtainWallPanels));
            filters.Add(new ElementCategoryFilter(BuiltInCategory.
                OST_CurtainWallMullions));

            var orFilter = new LogicalOrFilter(filters);
            if (orFilter == null) {return (BrxEnums.ResultStatus.kError); }

            collector.WherePasses(orFilter);
            // Element types are left out, so only placed instances are appended.
            var allElements = 
              collector.WhereElementIsNotElementType().ToElements();
            if (allElements == null) {return (BrxEnums.ResultStatus.kError); }

            foreach (Element el in allElements)
            {
                if (el == null) {continue;}
                elems.Append(el);
            }

            // clear all the working variables used by this method
            object filtersObject = filters;
            // The working objects are released once results are in elems; elements already
            // appended stay valid.
            BrxUtil.clearObject(ref filtersObject);
            if (collector!= null) {collector.Dispose();}
            if (orFilter != null) {orFilter.Dispose();}
            if (allElements != null) { 
                System.IDisposable disposableArray = 
                   (allElements as System.IDisposable);
                if (disposableArray != null)
                {
                    disposableArray.Dispose();
                }
            }

            // Insure that no BrxSolid objects are in our BodyManager
            BrxBodyManager.instance().reset();

            return (status);
        }
        #endregion

        #region Obsolete methods
        /// <summary>
        /// Determine if element is available for processing based on node
        /// availability analysis.
        /// </summary>
        /// <returns>True if element is available, false otherwise</returns>
        public override bool isAvailable() 
        {
            View view = null;
      
            // return as valid if we can get a temporary 3D view
            if (BrxViewsManager.instance().findTemporary3DView(ref view) ==
                BrxEnums.ResultStatus.kOk)
            {
                return(true);
            }
            return(false);
        }
        #endregion

        #region Other Interface
        /// <summary>
        /// The setter does not dispose a body it replaces; the caller decides its lifetime.
        /// </summary>
        public BrxSolid Body 
        {
            get { return(mBody); }
            set { mBody = value; }
        }
        #endregion

        #region IDisposable Interface
        /// <summary>
        /// Concrete finalization code for IDispose pattern.
        /// </summary>
        protected virtual void Dispose(bool disposing) 
        {
            // Only an explicit Dispose releases the body; the base class has no Dispose to chain
            // to.
            if (disposing == true)
            {
                destroy();
            }
            return; 
        }

        /// <summary>
        /// IDispose interface.
        /// </summary>
        public void Dispose() 
        {
            // Call the function that does the actual disposition, provide true
            // to indicate that this is call of the dispose "pattern" 
            Dispose(true);
            // Tell garbage collector that dynamic memory already handled.
            System.GC.SuppressFinalize(this);
        }
        #endregion
    }
}
