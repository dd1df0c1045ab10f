/*
 * Wraps a Revit Curve together with an integer info value, which the Element constructor fills
 * with the element's id. CompareTo orders wrappers by their curves through RrxUtil.compare and
 * puts ones without geometry first, and getOtherEndPoint steps from one end of the curve to the
 * other.
 */
using Autodesk.Revit.DB;

using System;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxGeometry
{
    /// <summary>
    /// A curve class.
    /// </summary>
    public class RrxCurve : IComparable, IDisposable
    {
        private int mnInfo;
        private Curve mCurve;
        
        /// <summary>
        /// Info takes the element id even when the element's Location is not a LocationCurve; in
        /// that case Curve stays null, so the wrapper carries an id but no geometry.
        /// </summary>
        public RrxCurve(Element elem)
        {
            mnInfo = 0;
            mCurve = null;

            if (elem != null)
            {
                LocationCurve location = elem.Location as LocationCurve;
                mnInfo = elem.Id.IntegerValue;

                if (location != null)
                {
                    mCurve = location.Curve;
                }
            }
        }

        public RrxCurve(Curve curve)
        {
            mnInfo = 0;
            mCurve = curve;
        }

        public RrxCurve()
        {
            mnInfo = 0;
            mCurve = null;
        }

        public override String ToString()
        {
            String str;
            // The format string begins with a comma, so id 42 prints as "RrxCurve: , id: 42".
            str = "RrxCurve: " + String.Format(", id: {0}", mnInfo);

            return str;
        }

        public virtual int CompareTo(Object obj)
        {
            RrxCurve cobj = obj as RrxCurve;
            Curve curve = null;

            // A curve with no geometry sorts first, even against null; two such curves are equal.
            if (mCurve == null)
            {
                if (cobj != null && cobj.mCurve == null)
                {
                    return 0;
                }

                return -1;
            }

            // A wrapper whose Curve is null is not a bare Curve either, so it fails both lookups
            // and sorts before this one.
            if (cobj != null)
            {
                curve = cobj.mCurve;
            }

            if (curve == null)
            {
                curve = obj as Curve;
            }

            if (curve == null)
            {
                return 1;
            }

            return (int)RrxUtil.compare(mCurve, curve);
        }

        public XYZ getOtherEndPoint(XYZ point)
        {
            if (point == null)
            {
                return null;
            }

            if (mCurve == null)
            {
                return null;
            }

            // Any point not equal to end 0, including one that is off the curve, yields end 0;
            // only a match with end 0 returns end 1.
            if (RrxUtil.compare(point, mCurve.GetEndPoint(0)) == CompareStatus.kEquals)
            {
                return mCurve.GetEndPoint(1);
            }
            
            return mCurve.GetEndPoint(0);
        }

        public int Info
        {
            get
            {
                return mnInfo;
            }

            set
            {
                mnInfo = value;
            }
        }

        public Curve Curve
        {
            get
            {
                return mCurve;
            }

            set
            {
                mCurve = value;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
