/*
 * Releases the detect-elements algorithm's resources. When disposing, it calls base.Dispose(true),
 * then disposes the wall-to-wall sweep info map, then the initial part id list, with each call
 * nested in its own finally so that every later one still runs if an earlier one throws.
 */
namespace Jalranix.BrxDataManagers
{
    using Jalranix.BrxData;
    using Jalranix.BrxDiagnosis;
    using Jalranix.BrxEnums;
    using Jalranix.BrxGeometry;
    using Jalranix.BrxUi;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Structure;
    using BElement = Autodesk.Revit.DB.Element;

    /// <summary>
    /// Detect elements algorithm class
    /// </summary>
    public partial class BrxAlgorithmDetectElements : BrxAlgorithmStandard
    {
        #region Public methods

        /// <summary>
        /// Resource Clean
        /// </summary>
        /// <param name="isDisposing"></param>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            bool isDisposing)
        {
            // The return inside try does not skip the finally chain. base.Dispose(false) at the
            // end runs only when isDisposing is false, and the two members are then left
            // untouched.
            if (isDisposing)
            {
                try
                {
                    return;
                }
                finally
                {
                    try
                    {
                        base.Dispose(true);
                    }
                    finally
                    {
                        try
                        {
                            mWallToWallSweepInfoMap.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mInitialPartIdList.Dispose();
                            }
                            finally
                            {

                            }
                        }
                    }
                }
            }
            base.Dispose(false);
        }

        #endregion #Public methods
    }
}
