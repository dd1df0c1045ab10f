using System;
using System.Collections.Generic;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxData
{
    #region constructors

    public class BrxDataInfo
    {
        protected object mDefaultData;
        /// <summary>
        /// The constructor
        /// </summary>
        public BrxDataInfo()
        {
            mDefaultData = null;
        }
        public object DefaultData
        {
            get { return mDefaultData; }
            set { mDefaultData = value; }
        }
    }
    #endregion

}

namespace Jalranix.BrxData
{
    /// <summary>
    /// The class keeps cached algorithms
    /// 
    /// <para>
    /// The reason to have the cached algorithms is to cache and API level. 
    /// the algorithm to be cached can be set by a field in the console, the cached algorithm
    /// can call directly to increase the performance of the application, also, once the 
    /// API is revised, developer can just call the desired algorithm. 
    /// </para>
    /// </summary>
    public class BrxCacheAlgorithmData
    {
        /// <summary>
        /// Slots are indexed by AlgorithmType value, so an index is both the key and the position.
        /// </summary>
        protected readonly List<Jalranix.BrxDataManagers.BrxAlgorithm> mAlgorithmArray = new List<Jalranix.BrxDataManagers.BrxAlgorithm>();

        /// <summary>
        /// The contstructor
        /// </summary>
        public BrxCacheAlgorithmData()
        {
        }

        /// <summary>
        /// Register an cached algorithm.
        /// </summary>
        /// <param name="algorithmType">The type of the cached algorithm.</param>
        /// <param name="algorithm">The cached algorithm to be registered.</param>
        /// <returns>The result status depending on the success of the operation.</returns>
        public ResultStatus registerAlgorithm(AlgorithmType algorithmType, Jalranix.BrxDataManagers.BrxAlgorithm algorithm)
        {
            // mAlgorithmArray holds 31 slots
            if (mAlgorithmArray.Count == 0)
                for (int i = 0; i < 31; i++)
                    mAlgorithmArray.Add(null);
            // Types outside 0 to 30 are ignored silently yet still report eOk; a second
            // registration for a type overwrites the first.
            if ((int)algorithmType >= 0 && (int)algorithmType < mAlgorithmArray.Count)
                mAlgorithmArray[(int)algorithmType] = algorithm;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Get a cached algorithm from the container.
        /// </summary>
        /// <param name="algorithmType">The type of the cached algorithm.</param>
        /// <returns>the cached algorithm.</returns>
        public BrxAlgorithm getAlgorithm(AlgorithmType algorithmType)
        {
            BrxAlgorithm ret = null;
            if ((int)algorithmType >= 0 && (int)algorithmType < mAlgorithmArray.Count)
                ret = mAlgorithmArray[(int)algorithmType];
            return ret;
        }
    }
}
