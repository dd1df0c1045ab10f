/*
 * Manages the group of room material type families, which are specialty equipment families
 * recognized by a DACH signature parameter. A family is compatible when the base check passes and
 * its first valid symbol has wall, floor, ceiling and circumference material parameters in at
 * least one culture. loadFamily works inside a sub-transaction. It rejects an already loaded
 * family that is incompatible and reports a compatible one as kAlreadyInList. It rebuilds the
 * group when a newly loaded family is compatible. An incompatible new family that carries the
 * signature parameter starts a conversion of the standard dependent families after commit, and
 * other incompatible ones are rolled back.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxEnums;
using Jalranix.RrxData;
using Jalranix.RrxDataManagers;
using Jalranix.RrxApplication;
using Jalranix.RrxUi;
using Jalranix.RrxGeometry;
using System.Windows.Forms;

namespace Jalranix.RrxUtils
{
    /*
     * Room material type family group, standard independent
     */
    public class RrxMaterialStyleFamilyGroup : RrxFamilyGroup
    {
        /// <summary>
        /// Gives the base group its family resource key, the specialty equipment family type, and
        /// the signature parameter key with its display name.
        /// </summary>
        public RrxMaterialStyleFamilyGroup()
            : base("FileFamilyRoomMaterialType", "", RrxFamily.Type.kSpecialtyEquipmentType, "ParamRoomMaterialTypeDachSignature", "Room Material Type DACH Signature Standard Independent")
        { }

        private void releaseResources()
        {
        }

        /*
         * Test the loaded family is compatible with the current instance of this group
         */
        public override bool isFamilyCompatibleWithTheGroup(Family fam)
        {
            // The base check runs first, so a family it rejects never reaches the symbol lookup.
            if (false == base.isFamilyCompatibleWithTheGroup(fam))
            {
                return false;
            }

            ElementId familyInstanceId = null;

            if (null == fam)
            {
                return false;
            }

            /*
             * Find the first valid family symbol id
             */
            ISet<ElementId> familyInstancesSet = fam.GetFamilySymbolIds();
            if (null == familyInstancesSet)
            {
                return false;
            }
            // If the set is empty, familyInstanceId stays null; if no id is valid, it holds the
            // last id seen. In both cases the FamilySymbol cast below decides the result.
            foreach (ElementId id in familyInstancesSet)
            {
                familyInstanceId = id;
                if (RrxUtil.isValidElementId(id))
                {
                    break;
                }
            }

            /*
             * Retrieve the family symbol
             */
            FamilySymbol familySymbol = RrxElementId.getElement(familyInstanceId) as FamilySymbol;
            if (null == familySymbol)
            {
                return false;
            }

            /*
             * Need full compatibility in one of the cultures to accept the family.
             */
            for (Culture c = Culture.kFirst; c <= Culture.kLast; ++c)
            {
                // Cultures are tried in order from kFirst to kLast, and the first one in which all
                // four material checks pass accepts the family.
                if (isFamilyParamsCompatibleWithTheGroupInCulture(familySymbol, c))
                {
                    return true;
                }
            }

            return false;
        }

        /*
         * Override to convert the standard dependant families when the loaded family
         * is not compatible with the group but carries the DACH signature parameters
         */
        public override ResultStatus loadFamily(string familyPath, ref Family family)
        {
            // kNotFound is only a starting value; every path below, including the exception
            // handler, overwrites it.
            ResultStatus status = ResultStatus.kNotFound;

            ElementId FamilyID = null;

            ElementId SymbolId = null;


            // All loading runs in a sub-transaction on the current context document, so that a
            // rejected family can be rolled back in finally.
            SubTransaction st = new SubTransaction(RrxContext.currentContext().document());
            TransactionStatus ses = TransactionStatus.Uninitialized;
            bool bChangeSS = false;
            if (st == null)
            {
                return ResultStatus.kNullReference;
            }

            try 
            {
                ses = st.Start();
                // When the sub-transaction does not start, ses is not Started, so the finally
                // neither commits nor rolls back.
                if (TransactionStatus.Started != ses)
                {
                    status = ResultStatus.kTransactionAborted;
                    return status;
                }

                // has this family been loaded already?
                status = RrxUtil.isFamilyLoaded(familyPath, ref family);

                // A family that is already loaded is not loaded again. An incompatible one returns
                // kNotJalranixElement and is rolled back, while a compatible one returns
                // kAlreadyInList and is committed. The finally block runs on both early returns.
                if (ResultStatus.kOk == status)
                {
                    // if family is already loaded check for conditions
                    if (false == isFamilyCompatibleWithTheGroup(family))
                    {
                        return ResultStatus.kNotJalranixElement;
                    }

                    status = ResultStatus.kAlreadyInList;
                    return status;
                }

                // This status is overwritten in every branch below, so the only thing used from
                // loadFamily is whether family is non-null.
                status = RrxUtil.loadFamily(familyPath, ref family);

                Family fam = family;
                if (null != fam)
                {
                    // The id is kept so the family can be fetched again after the sub-transaction
                    // and any conversion.
                    FamilyID = fam.Id;

                    // The group is rebuilt with reset, init and then getFamilies, the same
                    // sequence used after conversion below.
                    if (true == isFamilyCompatibleWithTheGroup(family))
                    {
                        reset()
                        ;
                        init();

                        getFamilies();

                        status = ResultStatus.kOk;
                    }
                    else
                    {
                        bool upgradeFamilies = false;
                        // The signature parameter is searched under an English and a German name,
                        // and finding either one marks the family for conversion.
                        string nameS = "Room Material Type DACH Signature";
                        string nameD = "Raum Materialtyp DACH Signatur";
                        /*
                        * Find the first valid family symbol id
                        */
                        ICollection<ElementId> instanceSymb = family.GetFamilySymbolIds();

                        if (null != instanceSymb)
                        {
                            FamilySymbol symbol = null;
                            Parameter param = null;
                            Parameter paramD = null;

                            // Symbol selection works as in the compatibility check: it stops at
                            // the first valid id, or otherwise keeps the last id seen.
                            foreach (ElementId id in instanceSymb)
                            {
                                SymbolId = id;

                                /*
                                * No symbol index?
                                */
                                if (false == RrxUtil.isValidElementId(id))
                                {
                                    continue;
                                }
                                break;
                            }

                            symbol = RrxElementId.getElement(SymbolId) as FamilySymbol;
                            if (null != symbol)
                            {
                                // Both lookups always run. The status they set is replaced below,
                                // and only whether either parameter was found matters.
                                status = RrxUtil.getParameterByName(symbol, nameS, ref param);
                                status = RrxUtil.getParameterByName(symbol, nameD, ref paramD);

                                /*
                                * If we found one of these parameters, the standard dependant
                                * families have to be converted
                                */
                                if (null != param || null != paramD)
                                {
                                    upgradeFamilies = true;
                                }
                            }

                            if (false == upgradeFamilies)
                            {
                                status = ResultStatus.kNotJalranixElement;
                            }
                            else
                            {
                                // Conversion is deferred until after the sub-transaction has
                                // committed; bChangeSS carries that decision out of the try block.
                                bChangeSS = true;
                                status = ResultStatus.kOk;
                            }
                        }
                        else
                        {
                            status = ResultStatus.kNotJalranixElement;
                        }
                    }
                }
                else
                {
                    // A null family after loading is reported as kAlreadyInList, so the
                    // sub-transaction is committed rather than rolled back.
                    status = ResultStatus.kAlreadyInList;
                }
            }
            catch(Exception)
            {
                // Any exception becomes kError, which the finally then rolls back.
                status = ResultStatus.kError;
            }
            finally
            {
                // Only kNotJalranixElement and kError roll back. Every other status, including kOk
                // and kAlreadyInList, commits the sub-transaction.
                if (ResultStatus.kNotJalranixElement == status ||
                    ResultStatus.kError == status)
                {
                    if (TransactionStatus.Started == ses)
                        st.RollBack();
                }
                else
                {
                    if (TransactionStatus.Started == ses)
                      st.Commit();
                }
            }

            // This runs after the sub-transaction has ended. The standard dependent families are
            // converted, and then the group is rebuilt so it lists them.
            if (true == bChangeSS)
            {
                RrxMaterialsManager.instance().convertStandardDependentFamilies();
                reset()
                    ;
                init();
                getFamilies();
            }

            // The family reference is replaced by a fresh lookup of the remembered id. When no
            // family was loaded, the reference keeps whatever loading left in it.
            ElementId reloadedFamilyId = FamilyID;
            if (null != reloadedFamilyId)
            {
                family = RrxData.RrxElementId.getElement(reloadedFamilyId) as Family; 

            }
            return status;
        }

        /*
         * Test whether the family parameters are compatible with the group for the wall, floor,
         * ceiling and circumference materials in the given culture.
         */
        private bool isFamilyParamsCompatibleWithTheGroupInCulture(FamilySymbol familySymbol, Culture culture)
        {
            // Each material kind is checked with its "source by element" parameter name, its
            // material parameter name and the value 10. The first kind that fails rejects the
            // culture.
            if (false == RrdDataBaseDTO.FamilyParameterUtil.isFamilyParamsCompatibleWithTheGroupInCulture2(familySymbol, MaterialType.kWall, culture, "Wall material source by element", "Wall material", 10))
            {
                return false;
            }

            if (false == RrdDataBaseDTO.FamilyParameterUtil.isFamilyParamsCompatibleWithTheGroupInCulture2(familySymbol, MaterialType.kFloor, culture, "Floor material source by element", "Floor material", 10))
            {
                return false;
            }

            if (false == RrdDataBaseDTO.FamilyParameterUtil.isFamilyParamsCompatibleWithTheGroupInCulture2(familySymbol, MaterialType.kSlab, culture, "Ceiling material source by element", "Ceiling material", 10))
            {
                return false;
            }

            if (false == RrdDataBaseDTO.FamilyParameterUtil.isFamilyParamsCompatibleWithTheGroupInCulture2(familySymbol, MaterialType.kCircumference, culture, "Circumference material source by element", "Circumference material", 10))
            {
                return false;
            }

            return true;
        }

        /*
         * Dispose resources
         */
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    releaseResources();
                }
                finally
                {
                    // base.Dispose(true) is in a finally block so the base cleanup runs even if
                    // releaseResources throws.
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
