using System;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.DrxUtils;

namespace Jalranix.DrxGeometry
{
    /// <summary>
    /// Plane compared first by its distance from the origin, then by its normal.
    /// </summary>
    public class DrxPlane : IComparable, IDisposable
    {
        public DrxPlane(XYZ normal, XYZ origin)
        {
            set(normal, origin);
        }

        public DrxPlane()
        {
            mNormal = null;
            mOrigin = null;
            mdDistance = 0;
        }

        public override string ToString()
        {
            String result = "DrxPlane: ";
            result += String.Format(", d: {0}", mdDistance);
            return result;
        }

        public virtual int CompareTo(object obj)
        {
            if (mNormal == null)
            {
                return -1;
            }

            if (obj == null)
            {
                return 1;
            }

            DrxPlane b = obj as DrxPlane;
            if (b == null)
            {
                return 1;
            }
            // mdDistance is signed along the normal, so planes on opposite sides of the origin at equal
            // distance are told apart here.
            int result = (int)DrxUtilDb.compare(mdDistance, b.mdDistance);
            if (result != 0)
            {
                return result;
            }


            return (int)DrxUtil.compare(mNormal, b.mNormal);
        }

        public void set(XYZ normal, XYZ origin)
        {
            mNormal = normal;
            mOrigin = origin;
            mdDistance = 0;

            if (origin != null && normal != null)
            {
                // Projecting the origin onto an unbound line through zero along the normal gives the
                // distance of the plane from the world origin, signed along the normal; this needs a
                // normal that is not zero length.
                Line normalLine = Autodesk.Revit.DB.Line.CreateUnbound(XYZ.Zero, normal);
                if (normalLine != null)
                {
                    IntersectionResult result = normalLine.Project(mOrigin);
                    if (result != null)
                    {
                        mdDistance = result.XYZPoint.DotProduct(normal.Normalize());
                    }
                }
            }
        }

        public XYZ Normal
        {
            get
            {
                return mNormal;
            }
        }

        public XYZ Origin
        {
            get
            {
                return mOrigin;
            }
        }

        #region " Private or Protected Methods "

        private XYZ mNormal;
        private XYZ mOrigin;
        private double mdDistance;

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
            else
            {
            }
        }

        #endregion

        #region " IDisposable Implementation "

        public void Dispose()
        {
            // Take yourself off the Finalization queue 
            // to prevent finalization code for this object
            // from executing a second time.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
