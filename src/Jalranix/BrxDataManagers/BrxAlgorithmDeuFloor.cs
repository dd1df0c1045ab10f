/*
 * Decides, for floor, ceiling, basic ceiling and foundation slab subarea records, whether to set
 * their rental flag (kRentalOat) or usable flag (kUsableOat) to true or false. process reads the
 * shared building-book options and, per record type, reads the record's quantity kind. It then
 * asks canCalculateVOBForElement whether the record's first element is one whose surface should be
 * tested, and if so compares that surface with the maximum configured in the options. registerData
 * puts an instance of the algorithm into the algorithm cache under kBbiDeuFloor.
 */
using System;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;

namespace Jalranix.BrxDataManagers
{
  public class BrxAlgorithmDeuFloor
    : BrxAlgorithmCustom
  {
    public BrxAlgorithmDeuFloor()
    {
    }

    public override object createNew(NewDataType newDataType)
    {
      return new BrxAlgorithmDeuFloor();
    }

    /// <summary>
    /// The priority is reported only on a priority query; the algorithm is registered on every call
    /// as long as the cache exists, each time with a new instance.
    /// </summary>
    public override void registerData(BrxRegisterContextData registerContextData)
    {
      if (registerContextData != null)
        if (registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
          registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;

      BrxCacheAlgorithmData cache = BrxCacheManager.instance().getCacheAlgorithmData();
      if (cache != null)
        cache.registerAlgorithm(AlgorithmType.kBbiDeuFloor, new BrxAlgorithmDeuFloor());
    }

    /// <summary>
    /// init, run and end are no-ops that report success; all the work happens in process.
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
    /// Returns kInvalidInput for null data or missing options. For kGetRentalOat it handles floor,
    /// ceiling, basic ceiling and foundation slab records and returns after the first type that
    /// matches. For kGetUsableOat it handles floor, ceiling and foundation slab records, tries each
    /// cast in turn and returns the result of the last write. Data of none of these types leaves
    /// returnResult as the options read set it, and any other process type returns kFail.
    /// </summary>
    public override ResultStatus process(ProcessType processType, object data)
    {
      if (data == null)
        return ResultStatus.kInvalidInput;

      ResultStatus returnResult = ResultStatus.kFail;
      // isVOB starts true and becomes false only when a surface is actually compared and found not
      // larger than the maximum; the reads below overwrite bIncAll and nKind.
      Boolean bIncAll = true, isVOB = true;
      double dProportion = 0.0, dArea = 0.0;
      int nKind = (int)QuantityType.kUnknown;

      // The options are fetched from the internationalization manager's singleton on each call.
      BrxBuildingBookOptionsData options = BrxBuildingBookInternationalizationManager.instance().BuildingBookOptionsData;
      if (options == null)
        return ResultStatus.kInvalidInput;

      if (processType == ProcessType.kGetRentalOat)
      {
        // When the ignore-by-area option is off, or the record's kind is a shaft, no comparison is
        // made and the flag is written as true.
        returnResult = options.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByAreaEnabled, ref bIncAll);
        if (returnResult != ResultStatus.kOk)
          return returnResult;

        BrxFloorLayerSubareaData pQData = data as BrxFloorLayerSubareaData;
        if (pQData != null)
        {
          returnResult = pQData.getFieldValue((int)BrxFloorLayerSubareaData.EFields.kQuantityType, ref nKind);
          if (returnResult != ResultStatus.kOk)
            return returnResult;

          // Example: with a maximum of 1.0 and an element that qualifies, a surface of 0.8 or one
          // equal to 1.0 gives false, while a surface of 1.5 gives true; if the maximum cannot be
          // read, the flag is true.
          if (bIncAll == true && nKind != (int)QuantityType.kShaft)
          {
            returnResult = options.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByAreaMaxValue, ref dProportion);
            if (returnResult == ResultStatus.kOk)
            {
              // Only the first element of the record decides; with no elements pElem stays null,
              // canCalculateVOBForElement returns false and the flag stays true.
              Element pElem = null;
              if (pQData.ElementIds.Count > 0)
                pElem = pQData.ElementIds.getElementAt(0);

              bool bCalcualteVOB = canCalculateVOBForElement(pElem, pQData);
                  
              if (bCalcualteVOB == true)
              {
                returnResult = pQData.getFieldValue((int)BrxFloorLayerSubareaData.EFields.kSurface, ref dArea);
                if (returnResult == ResultStatus.kOk)
                {
                  // A failed surface read also leaves the flag true.
                  if (BrxUtilDb.compare(dArea, dProportion) == CompareStatus.kBigger)
                    isVOB = true;
                  else
                    isVOB = false;
                }
              }
            }
            else
              isVOB = true;
          }

          // Returns at once, so no later cast is tried for this record.
          returnResult = pQData.setFieldValue((int)BrxFloorLayerSubareaData.EFields.kRentalOat, isVOB);
          return returnResult;
        }

        // Ceiling, basic ceiling and foundation slab records go through the same steps as the
        // floor branch, each with its own field enum.
        BrxCeilingLayerSubareaData pCQData = data as BrxCeilingLayerSubareaData;
        if (pCQData != null)
        {
          returnResult = pCQData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kQuantityType, ref nKind);
          if (returnResult != ResultStatus.kOk)
            return returnResult;

          if (bIncAll == true && nKind != (int)QuantityType.kShaft)
          {
            returnResult = options.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByAreaMaxValue, ref dProportion);
            if (returnResult == ResultStatus.kOk)
            {
              Element pElem = null;
              if (pCQData.ElementIds.Count > 0)
                pElem = pCQData.ElementIds.getElementAt(0);

              bool bCalcualteVOB = canCalculateVOBForElement(pElem, pCQData);

              if (bCalcualteVOB == true)
              {
                returnResult = pCQData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kSurface, ref dArea);
                if (returnResult == ResultStatus.kOk)
                {
                  if (BrxUtilDb.compare(dArea, dProportion) == CompareStatus.kBigger)
                    isVOB = true;
                  else
                    isVOB = false;
                }
              }
            }
            else
              isVOB = true;
          }

          returnResult = pCQData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kRentalOat, isVOB);
          return returnResult;
        }

        BrxBasicCeilingSubareaData pBCQData = data as BrxBasicCeilingSubareaData;
        if (pBCQData != null)
        {
          returnResult = pBCQData.getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kQuantityType, ref nKind);
          if (returnResult != ResultStatus.kOk)
            return returnResult;

          if (bIncAll == true && nKind != (int)QuantityType.kShaft)
          {
            returnResult = options.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByAreaMaxValue, ref dProportion);
            if (returnResult == ResultStatus.kOk)
            {
              Element pElem = null;
              if (pBCQData.ElementIds.Count > 0)
                pElem = pBCQData.ElementIds.getElementAt(0);

              bool bCalcualteVOB = canCalculateVOBForElement(pElem, pBCQData);

              if (bCalcualteVOB == true)
              {
                returnResult = pBCQData.getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kSurface, ref dArea);
                if (returnResult == ResultStatus.kOk)
                {
                  if (BrxUtilDb.compare(dArea, dProportion) == CompareStatus.kBigger)
                    isVOB = true;
                  else
                    isVOB = false;
                }
              }
            }
            else
              isVOB = true;
          }

          returnResult = pBCQData.setFieldValue((int)BrxBasicCeilingSubareaData.EFields.kRentalOat, isVOB);
          return returnResult;
        }

        BrxFoundationSlabLayerSubareaData pFQData = data as BrxFoundationSlabLayerSubareaData;
        if (pFQData != null)
        {
          returnResult = pFQData.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityType, ref nKind);
          if (returnResult != ResultStatus.kOk)
            return returnResult;

          if (bIncAll == true && nKind != (int)QuantityType.kShaft)
          {
            returnResult = options.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByAreaMaxValue, ref dProportion);
            if (returnResult == ResultStatus.kOk)
            {
              Element pElem = null;
              if (pFQData.ElementIds.Count > 0)
                pElem = pFQData.ElementIds.getElementAt(0);

              bool bCalcualteVOB = canCalculateVOBForElement(pElem, pFQData);

              if (bCalcualteVOB == true)
              {
                returnResult = pFQData.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kSurface, ref dArea);
                if (returnResult == ResultStatus.kOk)
                {
                  if (BrxUtilDb.compare(dArea, dProportion) == CompareStatus.kBigger)
                    isVOB = true;
                  else
                    isVOB = false;
                }
              }
            }
            else
              isVOB = true;
          }

          returnResult = pFQData.setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kRentalOat, isVOB);

          return returnResult;
        }
      }


      if (processType == ProcessType.kGetUsableOat)
      {
        // The usable flag takes the ignore-by-volume option and maximum, but the value compared
        // below is still the record's kSurface field.
        returnResult = options.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByVolumeEnabled, ref bIncAll);
        if (returnResult != ResultStatus.kOk)
          return returnResult;

        BrxFloorLayerSubareaData pQData = data as BrxFloorLayerSubareaData;
        if (pQData != null)
        {
          returnResult = pQData.getFieldValue((int)BrxFloorLayerSubareaData.EFields.kQuantityType, ref nKind);
          if (returnResult != ResultStatus.kOk)
            return returnResult;

          if (bIncAll == true && nKind != (int)QuantityType.kShaft)
          {
            returnResult = options.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByVolumeMaxValue, ref dProportion);
            if (returnResult == ResultStatus.kOk)
            {
              Element pElem = null;
              if (pQData.ElementIds.Count > 0)
                pElem = pQData.ElementIds.getElementAt(0);

              bool bCalcualteVOB = canCalculateVOBForElement(pElem, pQData);

              if (bCalcualteVOB == true)
              {
                returnResult = pQData.getFieldValue((int)BrxFloorLayerSubareaData.EFields.kSurface, ref dArea);
                if (returnResult == ResultStatus.kOk)
                {
                  if (BrxUtilDb.compare(dArea, dProportion) == CompareStatus.kBigger)
                    isVOB = true;
                  else
                    isVOB = false;
                }
              }
            }
            else
              isVOB = true;
          }

          // There is no return here: the ceiling and foundation slab casts are still tried
          // afterwards.
          returnResult = pQData.setFieldValue((int)BrxFloorLayerSubareaData.EFields.kUsableOat, isVOB);
        }

        BrxCeilingLayerSubareaData pCQData = data as BrxCeilingLayerSubareaData;
        if (pCQData != null)
        {
          returnResult = pCQData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kQuantityType, ref nKind);
          if (returnResult != ResultStatus.kOk)
            return returnResult;

          if (bIncAll == true && nKind != (int)QuantityType.kShaft)
          {
            returnResult = options.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByVolumeMaxValue, ref dProportion);
            if (returnResult == ResultStatus.kOk)
            {
              Element pElem = null;
              if (pCQData.ElementIds.Count > 0)
                pElem = pCQData.ElementIds.getElementAt(0);

              bool bCalcualteVOB = canCalculateVOBForElement(pElem, pCQData);

              if (bCalcualteVOB == true)
              {
                returnResult = pCQData.getFieldValue((int)BrxCeilingLayerSubareaData.EFields.kSurface, ref dArea);
                if (returnResult == ResultStatus.kOk)
                {
                  if (BrxUtilDb.compare(dArea, dProportion) == CompareStatus.kBigger)
                    isVOB = true;
                  else
                    isVOB = false;
                }
              }
            }
            else
              isVOB = true;
          }

          returnResult = pCQData.setFieldValue((int)BrxCeilingLayerSubareaData.EFields.kUsableOat, isVOB);
        }

        BrxFoundationSlabLayerSubareaData pFSQData = data as BrxFoundationSlabLayerSubareaData;
        if (pFSQData != null)
        {
          returnResult = pFSQData.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kQuantityType, ref nKind);
          if (returnResult != ResultStatus.kOk)
            return returnResult;

          if (bIncAll == true && nKind != (int)QuantityType.kShaft)
          {
            returnResult = options.QuantityData.getFieldValue((int)BrxBuildingBookOptionsData.EFieldsDEU.kFloorIgnoreByVolumeMaxValue, ref dProportion);
            if (returnResult == ResultStatus.kOk)
            {
              Element pElem = null;
              if (pFSQData.ElementIds.Count > 0)
                pElem = pFSQData.ElementIds.getElementAt(0);

              bool bCalcualteVOB = canCalculateVOBForElement(pElem, pFSQData);

              if (bCalcualteVOB == true)
              {
                returnResult = pFSQData.getFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kSurface, ref dArea);
                if (returnResult == ResultStatus.kOk)
                {
                  if (BrxUtilDb.compare(dArea, dProportion) == CompareStatus.kBigger)
                    isVOB = true;
                  else
                    isVOB = false;
                }
              }
            }
            else
              isVOB = true;
          }

          returnResult = pFSQData.setFieldValue((int)BrxFoundationSlabLayerSubareaData.EFields.kUsableOat, isVOB);
        }
      }

      return returnResult;
    }

    /// <summary>
    /// Returns true when a record's surface should be compared with the maximum, and false for a
    /// null element. An element of exact type FamilyInstance from an in-place family ends the check
    /// here: the result is true only when its solid is not valid. Otherwise the record's exact type
    /// picks the checks, and subclasses do not match. An opening of the matching kind, a generic
    /// model opening or a shaft opening gives true, as does a FamilyInstance of the record's own
    /// category whose solid is null or has no positive volume. Anything else gives false.
    /// </summary>
    protected Boolean canCalculateVOBForElement(Element elem, BrxQuantityElementBaseData qntData)
    {
      if (elem == null)
        return false;

      // The exact type test means classes derived from FamilyInstance skip this in-place check.
      if (elem.GetType() == typeof(FamilyInstance))
      {
        FamilyInstance pFamilyInstance = elem as FamilyInstance;
        if (pFamilyInstance == null)
          return false;

        if (pFamilyInstance.Symbol != null && pFamilyInstance.Symbol.Family != null)
        {
          // A family that is not in-place, or a missing symbol or family, falls through to the
          // record-type checks below.
          if (pFamilyInstance.Symbol.Family.IsInPlace == true)
            return BrxSolid.isValid(BrxBodyManager.instance().getSolid(elem)) == false;
        }
      }

      if (qntData.GetType() == typeof(BrxFloorLayerSubareaData))
      {
        if (BrxUtil.isFloorOpening(elem) == true || BrxUtil.isGenericModelOpening(elem) == true || BrxUtil.isShaftOpening(elem) == true)
          return true;

        // Example: a floor family instance whose solid has volume 0.0 returns true, so its surface
        // gets compared; an element of another class with the same geometry fails the exact
        // FamilyInstance test and ends at false.
        if (BrxUtil.isFloor(elem) == true && elem.GetType() == typeof(FamilyInstance))
        {
          BrxSolid pSolid = BrxBodyManager.instance().getSolid(elem);
          if(pSolid == null)
            return true;

          if(pSolid.Volume <= 0.0)
            return true;
        }
      }
      else if (qntData.GetType() == typeof(BrxCeilingLayerSubareaData))
      {
        // Ceiling records are tested against ceiling openings, and against ceiling family
        // instances for the volume test.
        if (BrxUtil.isCeilingOpening(elem) == true || BrxUtil.isGenericModelOpening(elem) == true || BrxUtil.isShaftOpening(elem) == true)
          return true;

        if (BrxUtil.isCeiling(elem) == true && elem.GetType() == typeof(FamilyInstance))
        {
          BrxSolid pSolid = BrxBodyManager.instance().getSolid(elem);
          if (pSolid == null)
            return true;

          if (pSolid.Volume <= 0.0)
            return true;
        }
      }
      else if (qntData.GetType() == typeof(BrxBasicCeilingSubareaData))
      {
        // Basic ceiling records share the ceiling opening tests but use isBasicCeiling for the
        // volume test.
        if (BrxUtil.isCeilingOpening(elem) == true || BrxUtil.isGenericModelOpening(elem) == true || BrxUtil.isShaftOpening(elem) == true)
          return true;

        if (BrxUtil.isBasicCeiling(elem) == true && elem.GetType() == typeof(FamilyInstance))
        {
          BrxSolid pSolid = BrxBodyManager.instance().getSolid(elem);
          if (pSolid == null)
            return true;

          if (pSolid.Volume <= 0.0)
            return true;
        }
      }
      else if (qntData.GetType() == typeof(BrxFoundationSlabLayerSubareaData))
      {
        // Foundation slab records reuse the floor opening tests and check structural foundation
        // family instances for the volume test.
        if (BrxUtil.isFloorOpening(elem) == true || BrxUtil.isGenericModelOpening(elem) == true || BrxUtil.isShaftOpening(elem) == true)
          return true;

        if (BrxUtil.isStructuralFoundation(elem) == true && elem.GetType() == typeof(FamilyInstance))
        {
          BrxSolid pSolid = BrxBodyManager.instance().getSolid(elem);
          if (pSolid == null)
            return true;

          if (pSolid.Volume <= 0.0)
            return true;
        }
      }

      return false;
    }
  }
}
