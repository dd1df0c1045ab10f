using System;
using System.Collections.Generic;

using Jalranix.RrxGeometry;

namespace Jalranix.RrxDataManagers
{
    /// <summary>
    /// Holds the constant solids built during a command, by element id; reset disposes them when
    /// the command ends.
    /// </summary>
    public class RrxSolidManager : IDisposable
    {
        private static RrxSolidManager mpManager = null;
        private readonly Dictionary<int, RrxSolidConst> mSolids = new Dictionary<int, RrxSolidConst>();

        public static RrxSolidManager instance()
        {
            if (mpManager == null)
            {
                mpManager = new RrxSolidManager();
            }
            return mpManager;
        }

        public void reset()
        {
            foreach (RrxSolidConst solid in mSolids.Values)
            {
                if (solid != null)
                    solid.Dispose();
            }
            mSolids.Clear();
        }

        public void Dispose()
        {
            reset();
        }
    }
}
