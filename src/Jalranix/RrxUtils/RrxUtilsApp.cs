namespace Jalranix.RrxUtils
{
    /// <summary>
    /// The tolerances the geometry routines work with: absolute and normal tolerance of the solid
    /// modeler, length and angle tolerance of the touch computations. RrxAModelerOptions and
    /// RrxBodyTouchDataOptions set them for a scope and put the previous values back.
    /// </summary>
    public static class RrxUtilsApp
    {
        private static double mdAbsoluteTolerance = 1.0e-6;
        private static double mdNormalTolerance = 1.0e-6;
        private static double mdLengthTolerance = 1.0e-6;
        private static double mdAngleTolerance = 1.0e-6;

        public static double AbsoluteTolerance { get { return mdAbsoluteTolerance; } }
        public static double NormalTolerance { get { return mdNormalTolerance; } }
        public static double LengthTolerance { get { return mdLengthTolerance; } }
        public static double AngleTolerance { get { return mdAngleTolerance; } }

        public static void RevitSetAbsoluteTolerance(double tolerance)
        {
            mdAbsoluteTolerance = tolerance;
        }

        public static void RevitSetNormalTolerance(double tolerance)
        {
            mdNormalTolerance = tolerance;
        }

        public static void RevitSetTolerance(double lengthTolerance, double angleTolerance)
        {
            mdLengthTolerance = lengthTolerance;
            mdAngleTolerance = angleTolerance;
        }
    }
}
