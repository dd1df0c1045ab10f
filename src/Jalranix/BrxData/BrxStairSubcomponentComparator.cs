/*
 * Orders stair subcomponents by the position in their flight geometric data, comparing X first,
 * then Y, then Z, so a sort yields a lexicographic order by coordinates.
 */
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;

namespace Jalranix.BrxData
{
    //Comparator for the list order
    class BrxStairSubcomponentComparator : IComparer<BrxStairSubcomponentData>
    {
        /// <summary>
        /// Each axis is checked only when all earlier axes tie, e.g. (1,5,0) sorts before (2,0,0)
        /// because X alone decides.
        /// </summary>
        public int Compare(BrxStairSubcomponentData first, BrxStairSubcomponentData second)
        {
            //SORT BY X
            if (first.FlightSubcomponentGeometricData.Position.X < second.FlightSubcomponentGeometricData.Position.X)
                return -1;
            else if (first.FlightSubcomponentGeometricData.Position.X > second.FlightSubcomponentGeometricData.Position.X)
                return 1;

            //SORT BY Y
            if (first.FlightSubcomponentGeometricData.Position.Y < second.FlightSubcomponentGeometricData.Position.Y)
                return -1;
            else if (first.FlightSubcomponentGeometricData.Position.Y > second.FlightSubcomponentGeometricData.Position.Y)
                return 1;

            //SORT BY Z
            if (first.FlightSubcomponentGeometricData.Position.Z < second.FlightSubcomponentGeometricData.Position.Z)
                return -1;
            else if (first.FlightSubcomponentGeometricData.Position.Z > second.FlightSubcomponentGeometricData.Position.Z)
                return 1;

            // Reached only when X, Y and Z are all equal, so such subcomponents count as ties.
            return 0;
        }
    }
}
