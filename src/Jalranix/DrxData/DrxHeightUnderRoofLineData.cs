/*
 * Stores the parameters of one height-under-roof line together with its room, which is kept as an
 * element id wrapper rather than an Element. Room returns null while no id is set and otherwise
 * resolves the element from the id. Disposing releases the wrapper before the base class.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.DrxData
{
    [Guid("7DDA19EC-D901-4df9-A69B-CAA6737722A7")]
    public class DrxHeightUnderRoofLineData : DrxParametersData
    {
        // Fields:

        private readonly DrxElementId mRoom = new DrxElementId();

        // C# properties:

        public Element Room
        {
            get
            {
                if (mRoom.ElementId != null)
                {
                    return mRoom.getElement();
                }
                return null;
            }
            set
            {
                mRoom.setElement(value);
            }
        }

        // Protected implementation of Dispose pattern.
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mRoom.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
