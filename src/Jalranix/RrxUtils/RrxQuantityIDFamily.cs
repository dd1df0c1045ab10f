/*
 * Specializes RrxFamily for the quantity-id tag by passing a fixed name string, an empty string
 * and the default RrxFamily.Type to the base constructor. It adds no state of its own, and
 * disposal chains to the base class.
 */
using System;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Analysis;
namespace Jalranix.RrxUtils {
    public class RrxQuantityIDFamily : RrxFamily 
    {
        //--------------------------------------------------------------------------------------------
        //
        // Methods
        //
        //--------------------------------------------------------------------------------------------

        public RrxQuantityIDFamily() : base("FileFamilyQuantityIdTag", "", default(RrxFamily.Type))
        {
        }

        private void cleanUp()
        {
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // With disposing true, the local clean-up runs first and base.Dispose(true) follows in
            // finally, so the base is still released if clean-up throws; with false only the base
            // call runs.
            if (disposing)
            {
                try
                {
                    this.cleanUp();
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
