/*
 * Carries a Revit curve, a normal vector and a boolean flag as plain settable state for whatever
 * consumes this validation object. The getters and setters pass values straight to and from the
 * fields with no checks.
 */
namespace Jalranix.DrxUtils
{
    using Jalranix.DrxData.DrxProperties;
    using Autodesk.Revit.DB;
    using System.Runtime.InteropServices;

    public class DrxAModelerFaceValidation : DrxIDataValidation
    {
        protected Curve mCurve;
        protected XYZ mNormal;
        protected bool mbUseFaceMinimumArea;

        /// <summary>
        /// Until a caller sets them, Curve and Normal return null and UseFaceMinimumArea returns
        /// false.
        /// </summary>
        public DrxAModelerFaceValidation()
        {
            this.mCurve = null;
            this.mNormal = null;
            this.mbUseFaceMinimumArea = false;
        }

        public Curve Curve
        {
            get
            {
                return this.mCurve;
            }
            set
            {
                this.mCurve = value;
            }
        }

        public XYZ Normal
        {
            get
            {
                return this.mNormal;
            }
            set
            {
                this.mNormal = value;
            }
        }

        public bool UseFaceMinimumArea
        {
            // The bool crosses interop as a single byte rather than a four-byte Win32 BOOL.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.mbUseFaceMinimumArea;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.mbUseFaceMinimumArea = value;
            }
        }
    }
}
