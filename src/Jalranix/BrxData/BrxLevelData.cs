using Autodesk.Revit.DB;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData
{
    /// <summary>
    /// Class to wrap level elements in a transparent data structure we can
    /// support overlapping elements.
    /// </summary>
    public class BrxLevelData
    {
        /// <summary>
        /// Starts with no level and a height of 0.0 until the caller assigns both.
        /// </summary>
        public BrxLevelData()
        {
            mLevel = null;
            mdComputationHeight = 0.0;
        }

        /// <summary>
        /// Computation height of level.
        /// </summary>
        public double ComputationHeight
        {
            get { return(mdComputationHeight); }
            set { mdComputationHeight = value; }
        }

        /// <summary>
        /// Level defining this computation plane.
        /// </summary>
        public BrxElementId Level
        {
            get { return(mLevel); }
            set { mLevel = value; }
        }

        #region Attributes
        private BrxElementId mLevel;
        private double mdComputationHeight;
        #endregion
    };
}
