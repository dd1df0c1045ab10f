/*
 * Describes one of six axis directions by a plane normal and a step of +1 or -1 along one grid
 * axis, and places a plane on the matching face of a box's grid cell. getDirectionDataArray builds
 * the six directions once into a static list that every caller shares, in the order +X, -X, +Y,
 * -Y, +Z, -Z. setPlane combines a direction with a box's cell indices, the grid's minimum point
 * and vectorLength, used as the per-axis cell size, to position the plane.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxGeometry;
namespace Jalranix.RrxData
{
    public class RrxDirectionData
    {
        #region Members

        /// <summary>
        /// Null until getDirectionDataArray sets it, so a directly constructed instance makes
        /// setPlane return without changing the plane.
        /// </summary>
        protected XYZ mPlaneNormal;
        /// <summary>
        /// Step along each axis; in the shared entries exactly one of the three is non-zero.
        /// </summary>
        protected int mnIncrementX;
        protected int mnIncrementY;
        protected int mnIncrementZ;
        #endregion

        #region Initialisation/Destruction
        public RrxDirectionData()
        {
            mPlaneNormal = null;
            mnIncrementZ = 0;
            mnIncrementY = 0;
            mnIncrementX = 0;
        }
        #endregion


        #region Methods

        /// <summary>
        /// Moves the plane through pointMin offset by the cell size times the box index, plus one
        /// cell on the axis of a positive step, with this direction's normal. Any null argument or
        /// missing normal leaves the plane untouched.
        /// </summary>
        public void setPlane(RrxPlane plane, XYZ pointMin, XYZ vectorLength, RrxBoxData boxData)
        {
            if (boxData == null)
                return;
            if (pointMin == null || vectorLength == null)
                return;
            if (plane == null || mPlaneNormal == null)
                return;
            int indexX = 0;
            int indexY = 0;
            int indexZ = 0;
            // Negative steps count as zero, so -X uses the cell's lower X face and +X the upper
            // one.
            indexX = (mnIncrementX > 0) ? mnIncrementX : 0;
            indexY = (mnIncrementY > 0) ? mnIncrementY : 0;
            indexZ = (mnIncrementZ > 0) ? mnIncrementZ : 0;

            // Example: pointMin (0,0,0), vectorLength (2,3,4), box indices (1,1,1): for +X, u = 2
            // * (1 + 1) = 4, v = 3, w = 4, giving the point (4,3,4); for -X, u = 2 and the point
            // is (2,3,4).
            double w = vectorLength.Z * (boxData.IndexZ + indexZ);
            double v = vectorLength.Y * (boxData.IndexY + indexY);
            double u = vectorLength.X * (boxData.IndexX + indexX);

            plane.set(mPlaneNormal, new XYZ(pointMin.X + u, pointMin.Y + v, pointMin.Z + w));
        }
        #endregion

        #region Properties
        public int IncrementX
        {
            get
            {
                return mnIncrementX;
            }
            set
            {
                mnIncrementX = value;
            }
        }
        public int IncrementY
        {
            get
            {
                return mnIncrementY;
            }
            set
            {
                mnIncrementY = value;
            }
        }
        public int IncrementZ
        {
            get
            {
                return mnIncrementZ;
            }
            set
            {
                mnIncrementZ = value;
            }
        }
        /// <summary>
        /// Created on first use and then reused; the increment setters on its entries change the
        /// directions seen by every later caller.
        /// </summary>
        protected static List<RrxDirectionData> mDirectionDataArray = null;
        public static List<RrxDirectionData> getDirectionDataArray()
        {
            if (mDirectionDataArray == null)
            {
                mDirectionDataArray = new List<RrxDirectionData>();
                if (mDirectionDataArray == null)
                    return null;
                {
                    RrxDirectionData directionData = new RrxDirectionData();
                    if (directionData == null)
                        return null;
                    directionData.mPlaneNormal = XYZ.BasisX;
                    directionData.mnIncrementX = 1;
                    mDirectionDataArray.Add(directionData);
                }
                {
                    RrxDirectionData directionData = new RrxDirectionData();
                    if (directionData == null)
                        return null;
                    directionData.mPlaneNormal = XYZ.BasisX;
                    directionData.mnIncrementX = -1;
                    mDirectionDataArray.Add(directionData);
                }
                {
                    RrxDirectionData directionData = new RrxDirectionData();
                    if (directionData == null)
                        return null;
                    directionData.mPlaneNormal = XYZ.BasisY;
                    directionData.mnIncrementY = 1;
                    mDirectionDataArray.Add(directionData);
                }
                {
                    RrxDirectionData directionData = new RrxDirectionData();
                    if (directionData == null)
                        return null;
                    directionData.mPlaneNormal = XYZ.BasisY;
                    directionData.mnIncrementY = -1;
                    mDirectionDataArray.Add(directionData);
                }
                {
                    RrxDirectionData directionData = new RrxDirectionData();
                    if (directionData == null)
                        return null;
                    directionData.mPlaneNormal = XYZ.BasisZ;
                    directionData.mnIncrementZ = 1;
                    mDirectionDataArray.Add(directionData);
                }
                {
                    RrxDirectionData directionData = new RrxDirectionData();
                    if (directionData == null)
                        return null;
                    directionData.mPlaneNormal = XYZ.BasisZ;
                    directionData.mnIncrementZ = -1;
                    mDirectionDataArray.Add(directionData);
                }
            }
            return mDirectionDataArray;
        }
        #endregion
    }

}
