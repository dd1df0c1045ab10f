/*
 * Holds the curve loops to highlight, a room flag and a list of void flags; each field starts null
 * or false.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Jalranix.RrxData
{
    public class HighLightCurves
    {
        public CurveArrArray cArrArray;
        public bool isRoom;
        public List<bool> isVoidList;

        public HighLightCurves()
        {
            this.cArrArray = null;
            this.isRoom = false;
            this.isVoidList = null;
        }
    }
}
