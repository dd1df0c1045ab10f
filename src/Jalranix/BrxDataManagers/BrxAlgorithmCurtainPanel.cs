/*
 * Curtain panel algorithm: it covers registration in the algorithm cache, the one-step life cycle,
 * and two helpers. groupSubarea merges a new panel subarea into an existing subarea that matches
 * on category, family name, element name and five measured values, or appends it when there is no
 * match. getPanelCurveFromHost finds a panel's cell in the curtain grids of its host roof or
 * curtain system and returns that cell's planarized curve loops. The map held by the instance is
 * released when the instance is disposed.
 */
namespace Jalranix.BrxDataManagers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Autodesk.Revit.DB;
    using Jalranix.BrxData;
    using Jalranix.BrxDiagnosis;
    using Jalranix.BrxEnums;
    using Jalranix.BrxGeometry;
    using Jalranix.BrxUi;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Structure;
    using BElement = Autodesk.Revit.DB.Element;

    /// <summary>
    /// CalculationBuildingBookAlgorithmCurtainPanel class
    /// </summary>
    public class BrxAlgorithmCurtainPanel : BrxAlgorithmStandard
    {
        #region Class members

        /// <summary>
        /// The instance owns this map and disposes it in Dispose.
        /// </summary>
        private readonly BrxMap mSubareaNames = new BrxMap();

        #endregion Class members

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
            // With isDisposing true, the return still runs the finally chain: base.Dispose(true)
            // first, then the map is disposed even if the base call throws. base.Dispose(false)
            // runs only for a false argument.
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
                        mSubareaNames.Dispose();
                    }
                }
            }
            base.Dispose(false);
        }
        /// <summary>
        /// Create New 
        /// </summary>
        /// <param name="newDataType"></param>
        /// <returns></returns>
        public override object createNew(NewDataType newDataType)
        {
            // The data type argument is ignored; each call returns a new panel algorithm.
            return new BrxAlgorithmCurtainPanel();
        }
        /// <summary>
        /// Register current algorithm
        /// </summary>
        /// <param name="registerContextData"></param>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            // A non-null context only answers a priority query. A null context registers a new
            // instance under the curtain panel type, if the cache algorithm data exists.
            if (registerContextData is not null)
            {
                if (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
                {
                    registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
                }
            }
            else
            {
                BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
                if (cacheAlgorithmData is not null)
                {
                    cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiCurtainPanel, new BrxAlgorithmCurtainPanel());
                }
            }
        }
        /// <summary>
        /// Init current algorithm
        /// </summary>
        /// <returns></returns>
        public override ResultStatus init()
        {
            // The run is declared as a single main step.
            mStepNumber = 1;


            return ResultStatus.kOk;
        }
        /// <summary>
        /// End current algorithm
        /// </summary>
        /// <returns></returns>
        public override ResultStatus end()
        {
            // The base clean-up runs first, and kOk is returned whatever it does.
            base.end();

            return ResultStatus.kOk;
        }
        /// <summary>
        /// group Subarea
        /// </summary>
        /// <param name="wallLayerSubareaData"></param>
        /// <param name="quantityDataArray"></param>
        /// <returns></returns>
        public ResultStatus groupSubarea(BrxCurtainPanelSubareaData wallLayerSubareaData, BrxQuantityDataArray quantityDataArray)
        {
            double dWidth, dHeight;
            string name = null;
            string newName = null;
            BrxIntArray pPropertyValueBackupArray = null;
            BrxIntArray pElementIdList = null;
            BrxCurtainPanelSubareaData pSubarea = null;


            // Grouping is keyed on the first element of the new subarea; without one, kFail is
            // returned and the array is left unchanged.
            var subareaInfo = wallLayerSubareaData.ElementIds.getElementAt(0);
            if (subareaInfo is null)
            {
                return ResultStatus.kFail;
            }

            name = null;
            // 获取名称
            BrxUiUtil.getElementFamilyName(subareaInfo, ref name);
            int nSubarea = 0;
            int nSubareaCount = quantityDataArray.size();
            // The scan breaks at the first existing subarea with the same category id, family name
            // and element Name, where five values also agree in this order.
            while (nSubarea < nSubareaCount)
            {
                pSubarea = quantityDataArray.getAt(nSubarea) as BrxCurtainPanelSubareaData;
                var removeElement = pSubarea.ElementIds.getElementAt(0);
                if (removeElement != null)
                {
                    if (subareaInfo.Category.Id.IntegerValue == removeElement.Category.Id.IntegerValue)
                    {
                        newName = null;
                        BrxUiUtil.getElementFamilyName(removeElement, ref newName);
                        if (string.Compare(name, newName) == 0
                            && string.Compare(subareaInfo.Name, removeElement.Name) == 0)
                        {
                            // dWidth holds the new subarea's value and dHeight the existing one's.
                            // The face width length, face height length, width and face length
                            // must each agree within 1e-05, and the area within 1e-4. For example,
                            // areas of 2.50005 and 2.5 differ by 5e-5 and still match.
                            dWidth = 0;
                            dHeight = 0;
                            wallLayerSubareaData.getFieldValue((int)EFieldIndex.kCurtainPanelSubareaFaceDWidthLength, ref dWidth);
                            pSubarea.getFieldValue((int)EFieldIndex.kCurtainPanelSubareaFaceDWidthLength, ref dHeight);
                            if (Math.Abs(dWidth - dHeight) <= 1e-05)
                            {
                                wallLayerSubareaData.getFieldValue((int)EFieldIndex.kCurtainPanelSubareaFaceDHeightLength, ref dWidth);
                                pSubarea.getFieldValue((int)EFieldIndex.kCurtainPanelSubareaFaceDHeightLength, ref dHeight);
                                if (Math.Abs(dWidth - dHeight) <= 1e-05)
                                {
                                    wallLayerSubareaData.getFieldValue(
                                       (int)BrxCurtainPanelSubareaData.EFields.kWidth, ref dWidth);
                                    pSubarea.getFieldValue(
                                       (int)BrxCurtainPanelSubareaData.EFields.kWidth, ref dHeight);
                                    if (Math.Abs(dWidth - dHeight) <= 1e-05)
                                    {
                                        wallLayerSubareaData.getFieldValue(
                                           (int)EFieldIndex.kCurtainPanelSubareaFaceLength, ref dWidth);
                                        pSubarea.getFieldValue(
                                           (int)EFieldIndex.kCurtainPanelSubareaFaceLength, ref dHeight);
                                        if (Math.Abs(dWidth - dHeight) <= 1e-05)
                                        {
                                            wallLayerSubareaData.getFieldValue(
                                                (int)BrxCurtainPanelSubareaData.EFields.kArea, ref dWidth);
                                            pSubarea.getFieldValue(
                                                (int)BrxCurtainPanelSubareaData.EFields.kArea, ref dHeight);
                                            if (Math.Abs(dWidth - dHeight) <= 0.0001)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                ++nSubarea;
            }

            // The index is below the count only when the loop broke on a match.
            if (!(nSubarea >= nSubareaCount))
            {
                // Merging adds the new element's id to the matched subarea and appends the simple
                // face ids when both id arrays exist.
                pSubarea.ElementIds.add(subareaInfo.Id);

                pPropertyValueBackupArray = null;
                pElementIdList = null;
                wallLayerSubareaData.getFieldValue(
                    (int)EFieldIndex.kCurtainPanelSubareaSimpleFaceIds, ref pPropertyValueBackupArray);
                pSubarea.getFieldValue((int)EFieldIndex.kCurtainPanelSubareaSimpleFaceIds,
                    ref pElementIdList);
                if (pPropertyValueBackupArray is not null && pElementIdList is not null)
                {
                    pElementIdList.AddRange(pPropertyValueBackupArray);
                }

                // Only the first face of the new subarea is copied into the match, while all of
                // its solids are copied.
                if (wallLayerSubareaData.Faces is not null && wallLayerSubareaData.Faces.Count > 0 &&
                    wallLayerSubareaData.Faces[0] is not null)
                {
                    var newFaceData = new BrxFaceData();
                    newFaceData.copyFrom(wallLayerSubareaData.Faces[0]);
                    pSubarea.Faces.Add(newFaceData);
                }

                if (wallLayerSubareaData.Solids is not null && wallLayerSubareaData.Solids.Count > 0 &&
                    wallLayerSubareaData.Solids[0] is not null)
                {
                    pSubarea.Solids.copyFrom(wallLayerSubareaData.Solids);
                }

                // Field index 0 works as the repeat counter: it is read, incremented and stored
                // again.
                int repeatElementCount = 0;
                pSubarea.getFieldValue(0, ref repeatElementCount);
                ++repeatElementCount;
                pSubarea.setFieldValue(0, repeatElementCount);

                // kRemoved signals a merge; kNotModified below signals that the subarea was
                // appended.
                return ResultStatus.kRemoved;
            }


            // add new subarea data to array
            quantityDataArray.add(wallLayerSubareaData);

            return ResultStatus.kNotModified;
        }
        /// <summary>
        /// get Panel Curve From Host
        /// </summary>
        /// <param name="Panel"></param>
        /// <param name="curveArray"></param>
        /// <returns></returns>
        public ResultStatus getPanelCurveFromHost(Autodesk.Revit.DB.Panel Panel, ref CurveArrArray curveArray)
        {
            // kNotFound is the result when the host has grids but no cell belongs to this panel;
            // in that case curveArray keeps its incoming value.
            var resultStatus = ResultStatus.kNotFound;
            if (Panel is null)
            {
                return ResultStatus.kFail;
            }

            // A panel without a host fails at once.
            var pHostElement = Panel.Host;
            if (pHostElement is null)
                return ResultStatus.kFail;

            CurtainGridSet curtainGrids = null;
            // Only footprint roofs, extrusion roofs and curtain systems supply curtain grids here;
            // any other host, a wall for example, leaves curtainGrids null and returns kFail.
            if ((pHostElement as FootPrintRoof) is FootPrintRoof pRoof)
            {
                curtainGrids = pRoof.CurtainGrids;
            }

            if ((pHostElement as ExtrusionRoof) is ExtrusionRoof pExtrusionRoof)
            {
                curtainGrids = pExtrusionRoof.CurtainGrids;
            }

            if ((pHostElement as CurtainSystem) is CurtainSystem pCurtainSystem)
            {
                curtainGrids = pCurtainSystem.CurtainGrids;
            }

            if (curtainGrids is null)
            {
                return ResultStatus.kFail;
            }

            var pSystemIter = curtainGrids.GetEnumerator();

            try
            {
                // Grids are searched in order, and the first cell found for this panel ends the
                // whole search.
                while (pSystemIter.MoveNext())
                {
                    if (pSystemIter.Current is not CurtainGrid curtainGrid)
                    {
                        continue;
                    }

                    var panelIds = curtainGrid.GetPanelIds();
                    var curtainCells = curtainGrid.GetCurtainCells();
                    // Panel ids and cells are paired by position, so a grid whose two lists differ
                    // in count is skipped rather than risk pairing the wrong cell.
                    if (panelIds is null || curtainCells is null ||
                        panelIds.Count != curtainCells.Count)
                    {
                        continue;
                    }

                    var pIdPalelIter = panelIds.GetEnumerator();
                    var pCurtainCellsIter = curtainCells.GetEnumerator();
                    while (pIdPalelIter.MoveNext()
                           && pCurtainCellsIter.MoveNext()
                          )
                    {
                        // The i-th panel id is taken to belong to the i-th curtain cell.
                        if (pIdPalelIter.Current != Panel.Id)
                        {
                            continue;
                        }

                        var curtainCell = pCurtainCellsIter.Current;
                        if (null == curtainCell)
                        {
                            continue;
                        }

                        // The cell's planarized curve loops are returned through curveArray with
                        // kOk, and the finally block still disposes the grid enumerator.
                        curveArray = curtainCell.PlanarizedCurveLoops;
                        resultStatus = ResultStatus.kOk;
                        return resultStatus;
                    }
                }
            }
            finally
            {
                (pSystemIter as IDisposable)?.Dispose();
            }

            // This is reached only when no grid holds a matching panel id with a non-null cell.
            return resultStatus;

        }

        #endregion #Public methods
    }
}
