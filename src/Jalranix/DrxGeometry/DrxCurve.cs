/*
 * Wraps a Revit Curve together with an integer tag so that curves can be sorted and matched end to
 * end. When built from an element, the tag is the element's id. Otherwise it is 0 until Info is
 * set. The curve stays null when the element has no LocationCurve. CompareTo passes curve ordering
 * to DrxUtil.compare and accepts either another wrapper or a bare Curve. getOtherEndPoint lets a
 * caller walking a chain of curves step from the shared end to the far one.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxGeometry
{
    public class DrxCurve : IComparable, IDisposable
    {
        /// <summary>
        /// The id is recorded for any non-null element, even when its location is a point or
        /// absent, in which case mCurve is left null.
        /// </summary>
        public DrxCurve(Element elem)
        {
            mnInfo = 0;
            mCurve = null;

            if (elem != null)
            {
                LocationCurve retval = elem.Location as LocationCurve;
                mnInfo = elem.Id.IntegerValue;

                if (retval != null)
                {
                    mCurve = retval.Curve;
                }
            }
        }

        public DrxCurve(Curve curve)
        {
            mnInfo = 0;
            mCurve = curve;
        }

        public DrxCurve()
        {
            mnInfo = 0;
            mCurve = null;
        }

        public override string ToString()
        {
            String result = "DrxCurve: ";
            result += String.Format(", id: {0}", mnInfo);
            return result;
        }

        public virtual int CompareTo(object obj)
        {
            DrxCurve curve = obj as DrxCurve;
            Curve c = null;
            // A wrapper without a curve sorts first, and equal to another wrapper without a curve.
            if (mCurve == null)
            {
                return (curve != null && curve.mCurve == null) ? 0 : -1;
            }

            // The other side may be a wrapper or a bare Curve; anything else, or a wrapper whose
            // curve is null, sorts before this one because 1 is returned.
            if (curve != null)
            {
                c = curve.mCurve;
            }

            if (c == null)
            {
                c = obj as Curve;
            }

            if (c == null)
            {
                return 1;
            }

            return (int)DrxUtil.compare(mCurve, c);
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
            // Only a match with the start point, as judged by DrxUtil.compare, selects the end
            // point; any other input, including a point on neither end, returns the start point.
            if (DrxUtil.compare(point, mCurve.GetEndPoint(0)) == CompareStatus.kEquals)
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
        }

        #region " Private or Protected Methods "

        private int mnInfo;
        private Curve mCurve;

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
