/*
 * An RrxArray whose default element data comes from the shared default of RrxUiViewItemData, with
 * a local cleanup step run before base disposal.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;

namespace Jalranix.RrxUi
{
    public class RrxUiViewItemDataArray : RrxUtils.RrxArray
    {
        private void dispose()
        {
        }

        public RrxUiViewItemDataArray() 
            : base() 
        {
            // If taking the default throws, the partly built object disposes itself before
            // rethrowing, since the caller never receives it to dispose.
            try
            {
                mDefaultData = RrxUiViewItemData.mDefaultData;
            }
            catch (System.Exception ex) {
                Dispose(true);
                throw;
            }
        }

        protected override void Dispose(bool disposing) //[In] bool 
        {
            if (disposing)
            {
                // The finally block makes sure base disposal runs even when the local cleanup
                // throws.
                try
                {
                    dispose();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

    }
}
