/*
 * Decides, for one wall layer subarea, a boolean flag in the subarea's data, and is registered in
 * the algorithm cache under kBbiDeuWall. process handles two process types with the same logic but
 * different fields: the building book reads option fields 0 and 1, subarea field 6 and writes
 * field 14, while the GD book reads option fields 2 and 3, subarea field 7 and writes field 15.
 * The flag starts true. It becomes false only when the option is active, subarea field 12 is not
 * 3, a threshold can be read, canCalculateVOBForElement accepts the first element, and the subarea
 * value does not compare bigger than the threshold.
 */
using System;
using System.Runtime.InteropServices;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
    public class BrxAlgorithmDeuWall : BrxAlgorithmCustom
    {
        public BrxAlgorithmDeuWall()
        {
        }

        private void releaseResources()
        {
        }

        /// <summary>
        /// releaseResources runs first, and the finally block makes sure base.Dispose(true) still
        /// runs if it throws.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.releaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Returns kInvalidInput for null data, for missing options data, or when data is not a
        /// BrxWallLayerSubareaData. For example, with the option active, field 12 equal to 1, a
        /// threshold of 10.0 and a subarea value of 12.5, compare gives kBigger and the flag is set
        /// true. With a value of 8.0 it is set false.
        /// </summary>
        public override ResultStatus process(ProcessType processType, Object data)
        {
            if ((data) == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Stays kDefault for process types other than the two handled, and then the data is
            // left untouched.
            ResultStatus resultStatus = ResultStatus.kDefault;
            BrxWallLayerSubareaData wallLayerData;
            BrxBuildingBookOptionsData buildingBookOptionsData = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
            bool isOptionActive = true;
            // The default of true is what gets written whenever any later condition fails or a
            // read is skipped.
            bool isActive = true;
            double quantityValue = 0.0;
            double calcVOB = 0.0;
            int fieldValue = -1;

            if ((buildingBookOptionsData) == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if ((processType) == ProcessType.kFillBuildingBookWallLayerSubareaData)
            {
                // A failed option read aborts before the subarea is even cast, so nothing is
                // written.
                resultStatus = buildingBookOptionsData.QuantityData.getFieldValue(0, ref isOptionActive);
                if ((resultStatus) != ResultStatus.kOk)
                {
                    return resultStatus;
                }

                wallLayerData = data as Jalranix.BrxData.BrxWallLayerSubareaData;
                if (wallLayerData == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                resultStatus = wallLayerData.getFieldValue(12, ref fieldValue);
                if ((resultStatus) != ResultStatus.kOk)
                {
                    return resultStatus;
                }

                // Short-circuiting means the threshold is read only when the option is active and
                // field 12 is not 3. A failed threshold read is not an error and leaves the flag
                // true.
                if (isOptionActive && (fieldValue) != 3 && (buildingBookOptionsData.QuantityData.getFieldValue(1, ref quantityValue)) == ResultStatus.kOk)
                {
                    Element wallLayerElement = null;
                    // Only the first element is checked. With an empty list the element stays
                    // null, canCalculateVOBForElement returns false, and the flag stays true.
                    if ((wallLayerData.ElementIds.Count) > 0)
                    {
                        wallLayerElement = wallLayerData.ElementIds.getElementAt(0);
                    }
                    if (canCalculateVOBForElement(wallLayerElement) && (wallLayerData.getFieldValue(6, ref calcVOB)) == ResultStatus.kOk)
                    {
                        isActive = BrxUtilDb.compare(calcVOB, quantityValue) == CompareStatus.kBigger;
                    }
                }
                // Written whenever this branch is reached, and its status becomes the method's
                // return value.
                resultStatus = wallLayerData.setFieldValue(14, isActive);
            }
            else if ((processType) == ProcessType.kFillGDBookWallLayerSubareaData)
            {
                // Mirrors the building book branch, using option fields 2 and 3, subarea field 7
                // and target field 15.
                resultStatus = buildingBookOptionsData.QuantityData.getFieldValue(2, ref isOptionActive);
                if ((resultStatus) != ResultStatus.kOk)
                {
                    return resultStatus;
                }

                wallLayerData = data as Jalranix.BrxData.BrxWallLayerSubareaData;
                if (wallLayerData == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                resultStatus = wallLayerData.getFieldValue(12, ref fieldValue);
                if ((resultStatus) != ResultStatus.kOk)
                {
                    return resultStatus;
                }

                if (isOptionActive && (fieldValue) != 3 && (buildingBookOptionsData.QuantityData.getFieldValue(3, ref quantityValue)) == ResultStatus.kOk)
                {
                    Element wallLayerElement = null;
                    if ((wallLayerData.ElementIds.Count) > 0)
                    {
                        wallLayerElement = wallLayerData.ElementIds.getElementAt(0);
                    }
                    if (canCalculateVOBForElement(wallLayerElement) && (wallLayerData.getFieldValue(7, ref calcVOB)) == ResultStatus.kOk)
                    {
                        isActive = BrxUtilDb.compare(calcVOB, quantityValue) == CompareStatus.kBigger;
                    }
                }
                resultStatus = wallLayerData.setFieldValue(15, isActive);
            }
            return resultStatus;
        }

        /// <summary>
        /// Returns true at once for windows, doors, wall, generic model and shaft openings, and
        /// embedded curtain walls. For other elements it returns true only for a wall whose runtime
        /// type is exactly FamilyInstance and whose solid is missing or has volume &lt;= 0. For
        /// example, such a wall with volume 0.0 gives true, and with 2.5 it gives false. Null gives
        /// false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool canCalculateVOBForElement(Element elem)
        {
            if (elem == null)
            {
                return false;
            }

            if (!BrxUtil.isWindow(elem) &&
                !BrxUtil.isDoor(elem) &&
                !BrxUtil.isWallOpening(elem) &&
                !BrxUtil.isGenericModelOpening(elem) &&
                !BrxUtil.isShaftOpening(elem) &&
                !BrxUtil.isElementEmbededCurtainWall(elem))
            {
                if (BrxUtil.isWall(elem) && elem.GetType() == typeof(FamilyInstance))
                {
                    BrxSolid elementBody = BrxBodyManager.instance().getSolid(elem);
                    if (elementBody == null)
                    {
                        return true;
                    }

                    if ((elementBody.Volume) <= 0.0)
                    {
                        return true;
                    }
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// A priority query only sets kAlgorithm. Any other call, including one with a null
        /// context, registers a new instance as the kBbiDeuWall prototype.
        /// </summary>
        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData != null && (registerContextData.Type) == BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
            }
            else
            {
                BrxCacheAlgorithmData cacheData = BrxCacheManager.instance().getCacheAlgorithmData();
                if (cacheData != null)
                {
                    cacheData.registerAlgorithm(AlgorithmType.kBbiDeuWall, new BrxAlgorithmDeuWall());
                }
            }
        }

        /// <summary>
        /// init, run and end do no work and always report kOk.
        /// </summary>
        public override ResultStatus init()
        {
            return ResultStatus.kOk;
        }

        public override ResultStatus run()
        {
            return ResultStatus.kOk;
        }

        public override ResultStatus end()
        {
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Ignores newDataType and always returns a fresh instance. createAlgorithm uses this to
        /// give each standard algorithm its own copy of the cached prototype.
        /// </summary>
        public override object createNew(NewDataType newDataType)
        {
            return new BrxAlgorithmDeuWall();
        }
    }
}
