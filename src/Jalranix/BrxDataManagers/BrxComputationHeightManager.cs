using System.Collections.Generic;

using Autodesk.Revit.DB;

using Jalranix.BrxData;

namespace Jalranix.BrxDataManagers
{
    /// <summary>
    /// The manager of the computation heights of the levels: the building book only resets it
    /// after each command.
    /// </summary>
    public class BrxComputationHeightManager
    {
        static BrxComputationHeightManager mpManager = null;

        private readonly Dictionary<Level, BrxLevelData> levelComputationHeightMap = new Dictionary<Level, BrxLevelData>();

        public static BrxComputationHeightManager instance()
        {
            if (mpManager == null)
                mpManager = new BrxComputationHeightManager();
            return mpManager;
        }

        /// <summary>
        /// Clears the information stored by the manager.
        /// </summary>
        public void reset()
        {
            levelComputationHeightMap.Clear();
        }
    }
}
