/*
 * Temporarily overrides the process-wide body-touch distance and angle tolerances. A constructor
 * saves the current static values in the instance and installs the new ones, and Dispose puts the
 * saved values back. Nested instances must be disposed in reverse order of creation; otherwise an
 * intermediate value is left behind.
 */
using System;

namespace Jalranix.RrxUtils
{
    public class RrxBodyTouchDistanceTolerance : IDisposable
    {
        /**
            Data members.
        */
        static double mdBodyTouchDistanceTolerance = 0.003;   /* ft */
        static double mdBodyTouchAngleTolerance = 0.01;       /* rad */
        double mdTolLen;
        double mdTolAng;

        /**
            Constructors.
        */
        public RrxBodyTouchDistanceTolerance(double dTolLen, double dTolAng)
        {
            mdTolLen = mdBodyTouchDistanceTolerance;
            mdTolAng = mdBodyTouchAngleTolerance;
            mdBodyTouchDistanceTolerance = dTolLen;
            mdBodyTouchAngleTolerance = dTolAng;
        }
        /// <summary>
        /// Changes only the distance, but still saves the current angle, so disposing also resets
        /// the angle to its value at construction. For example, from 0.003, new(0.01) sets 0.01 and
        /// disposing returns it to 0.003.
        /// </summary>
        public RrxBodyTouchDistanceTolerance(double dTolLen)
        {
            mdTolLen = mdBodyTouchDistanceTolerance;
            mdBodyTouchDistanceTolerance = dTolLen;
            mdTolAng = mdBodyTouchAngleTolerance;
        }
        /**
            Destructors.
        */
        private void Destroy()
        {
            mdBodyTouchDistanceTolerance = mdTolLen;
            mdBodyTouchAngleTolerance = mdTolAng;
        }
        /**
            Access methods.
        */
        public static double getBodyTouchDistanceTolerance()
        {
            return mdBodyTouchDistanceTolerance;
        }

        public static double getBodyTouchAngleTolerance()
        {
            return mdBodyTouchAngleTolerance;
        }

        /// <summary>
        /// Disposing a second time runs Destroy again and reapplies the saved values.
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.Destroy();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
