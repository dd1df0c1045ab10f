/*
 * Stores parameters that hold the element ids of height-under-roof lines, in one readonly array
 * owned for the object's whole life.
 */
using Jalranix.DrxUtils;
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
    [Guid("E07B695C-5F84-47ee-BA92-B5C8AF350434")]
    public class DrxHeightUnderRoofLineIdsData : DrxParametersData
    {
        // Fields:

        private readonly DrxElementIdArray mHeightLineIds = new DrxElementIdArray();

        // C# properties:

        public DrxElementIdArray HeightLineIds
        {
            get { return mHeightLineIds; }
            // The setter never replaces the array: it clears it and appends the given ids, so
            // references already held to HeightLineIds stay current.
            set { mHeightLineIds.Clear(); mHeightLineIds.add(value); }
        }

        // Protected implementation of Dispose pattern.
        protected override void Dispose(bool disposing)
        {
            if (disposing) // Managed
            {
                mHeightLineIds.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
