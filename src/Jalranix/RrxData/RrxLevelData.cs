using System;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxEnums;
using Jalranix.RrxDataManagers;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
    /// <summary>
    /// This class hows the internal implementation of a Dach computation height data.
    /// Dach needs to show the computation height of the levels in a UI in the user
    /// interface. A computation height data instance is created for every level in the 
    /// project.
    /// The instance contains some information realated to the level. A set of this data
    /// instances is then passed to the UI in order  to be shown.
    /// </summary>
    public class RrxLevelData
    {
        /// <summary>
        /// Null until it is assigned; neither the constructor nor the manager shown here sets it.
        /// </summary>
        private RrxElementId mLevel;
        /// <summary>
        /// Stays 0.0 when the level has no computation height parameter, because
        /// getLevelComputationHeight then leaves it unchanged.
        /// </summary>
        private Double mdComputationHeight;

        /// <summary>
        /// Initialise a RrxLevelData.
        /// </summary>
        public RrxLevelData()
        {
            mLevel = null;
            mdComputationHeight = 0.0;
        }

        /// <summary>
        /// Computation Height of a Level/Room
        /// </summary>
        public Double ComputationHeight
        {
            get { return this.mdComputationHeight; }
            set { this.mdComputationHeight = value; }
        }

        /// <summary>
        /// RrxElementId representing the Revit Level
        /// </summary>
        public RrxElementId Level
        {
            get { return this.mLevel; }
            set { this.mLevel = value; }
        }
    }
}
