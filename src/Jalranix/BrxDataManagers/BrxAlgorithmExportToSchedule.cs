/*
 * Writes the calculated building-book quantities to schedule data and element parameters when the
 * current calculation type asks for it. run clears earlier material tags and deletes speciality
 * equipment family instances whose add-in parameter marks them as coming from kBrxBase. It then
 * writes the type's parameters through a persistency context, first as kSchedule and then as
 * kElementParameters, reapplies tag visibility and commits. updateExportToScheduleData repeats the
 * schedule write and the visibility step for a changed type, or only clears the tags when export
 * is off.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxApplication;
using Jalranix.BrxUi;

namespace Jalranix.BrxDataManagers
{
    public class BrxAlgorithmExportToSchedule : BrxAlgorithmStandard
    {
        public BrxAlgorithmExportToSchedule() : base() { }

        #region BrxAlgorithm
        public override object createNew(NewDataType newDataType)
        {
            return new BrxAlgorithmExportToSchedule();
        }

        public override void registerData(BrxRegisterContextData registerContextData)
        {
            if (registerContextData == null || registerContextData.Type != BrxRegisterContextData.EType.kGetRegistrationPriority)
            {
                BrxCacheAlgorithmData cacheAlgorithmData = BrxCacheManager.instance().getCacheAlgorithmData();
                if (cacheAlgorithmData != null)
                {
                    cacheAlgorithmData.registerAlgorithm(AlgorithmType.kBbiScheduleExport, new BrxAlgorithmExportToSchedule());
                }
            }
            else
            {
                registerContextData.Priority = BrxRegisterContextData.EPriority.kAlgorithm;
            }
        }

        public override ResultStatus init()
        {
            // One progress step, advanced by makeStep at the end of run.
            mStepNumber = 1;
            return ResultStatus.kOk;
        }

        public override ResultStatus run()
        {
            BrxLogManager.instance().WriteLine("Suboperation: exportToSchedule");
            ResultStatus ret = ResultStatus.kOk;

            BrxBuildingBookCalculationTypeData type = BrxBuildingBookManager.instance().CalculationContextData.CurrentCalculationType;
            // A null current calculation type is an input error, and a type with export turned off
            // makes run a successful no-op.
            if (type == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (!type.ExportToSchedule)
            {
                return ResultStatus.kOk;
            }
            using (BrxBuildingBookPersistencyContext context = new BrxBuildingBookPersistencyContext(PersistencyType.kSchedule))
            {
                //Clean previuos marks
                BrxBbiQuantityIdManager.instance().checkIdsCache();
                BrxBbiQuantityIdManager.instance().deleteMaterialTags();


                //Delete the elements created by the table module
                BrxElementIdArray elements = new BrxElementIdArray();
                using (elements)
                {
                    BrxUtils.BrxCacheManager.getElementsByCategory(BuiltInCategory.OST_SpecialityEquipment, true, false, elements);

                    FamilyInstance fi = null;

                    BrxResourceManager rsc = BrxResourceManagerProvider.getProjectResourceManager(Jalranix.BrxEnums.Modules.kBrxBase_Project, BrxUtil.getCommonAssembly());
                    String addin = String.Empty;

                    Parameter param = null;

                    if (rsc != null)
                    {
                        // The name of the parameter that identifies the creating add-in is read
                        // from the project resources and looked up on each candidate below.
                        addin = rsc.getString("BbiParam_ScheduleAddinID");
                    }


                    foreach (Element element in elements)
                    {
                        // An exception for one element is caught and ignored, so the remaining
                        // elements are still processed.
                        try
                        {
                            // The exact type test accepts only plain FamilyInstance objects, not
                            // subclasses.
                            if (element == null || element.GetType() != typeof(FamilyInstance))
                            {
                                continue;
                            }

                            fi = element as FamilyInstance;

                            if (fi == null)
                            {
                                continue;
                            }
                            // An instance is deleted only when the parameter is found and its
                            // integer value equals the kBrxBase module code. ret is overwritten
                            // for every element, so after the loop it holds the last lookup's
                            // status until the commit replaces it.
                            ret = BrxUtil.getParameterByName(element, addin, ref param);
                            if (ret == ResultStatus.kOk && param != null && param.AsInteger() == (int)Jalranix.BrxEnums.Modules.kBrxBase)
                            {
                                BrxUtil.deleteElement(fi.Id);
                            }
                        }
                        catch (Exception exc)
                        {
                            string str = exc.Message;
                        }
                    }

                    // The context carries this algorithm as owner, and the type writes its
                    // parameters twice with the same context: first as kSchedule, then after the
                    // switch to kElementParameters.
                    context.OwnerData = this;
                    type.setParameters(context);

                    Autodesk.Revit.DB.ProjectLocation defaultPJ = BrxContext.currentContext().document().ActiveProjectLocation;
                    XYZ vector = new XYZ(0, 0, 0);
                    if (defaultPJ != null)
                    {
                        defaultPJ.GetProjectPosition(vector);
                    }
                    context.Type = PersistencyType.kElementParameters;
                    type.setParameters(context);
                    completeProgressBar2();
                    BrxBbiTagsVisibilityChecker pvc = new BrxBbiTagsVisibilityChecker();

                    //Aplies visibility of Tags for a given View
                    BrxBbiQuantityIdManager.instance().applyVisibility(true, false, pvc);

                    // The status returned by run is the status of this commit-and-new call;
                    // earlier values of ret are discarded.
                    ret = BrxTransaction.transactionComitAndNew(BrxUiCmnStringResources.getTransactionName("TransactionBuildingbookCalculation"), false);

                    //Refresh view so that the quantity can be input in the model
                    BrxContext.currentContext().uiDocument().RefreshActiveView();

                    makeStep();
                    BrxLogManager.instance().WriteLine("Suboperation: exportToSchedule done");
                }
            }
            return ret;
        }

        public override ResultStatus end()
        {
            base.end();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Called with null, it works on the context's previous calculation type; given a type
        /// whose UiUpdated is false, it does nothing and returns kOk.
        /// </summary>
        public static ResultStatus updateExportToScheduleData(BrxBuildingBookCalculationTypeData typeData)
        {
            Jalranix.BrxData.BrxBuildingBookCalculationTypeData type = typeData;
            if (typeData == null)
            {
                type = BrxBuildingBookManager.instance().CalculationContextData.OldCalculationType;
            }
            else
            {
                if (!typeData.UiUpdated)
                {
                    return ResultStatus.kOk;
                }
            }

            // With export off, existing tags are cleared and kOk is returned without writing any
            // parameters.
            if (!type.ExportToSchedule)
            {
                BrxBbiQuantityIdManager.instance().checkIdsCache();
                BrxBbiQuantityIdManager.instance().deleteMaterialTags();
                return ResultStatus.kOk;
            }

            using (BrxBuildingBookPersistencyContext context = new BrxBuildingBookPersistencyContext(PersistencyType.kSchedule))
            {
                // UpdateSchedule marks this write as an update. The status of setParameters is
                // what gets returned, and the visibility step after it does not change that
                // result.
                context.UpdateSchedule = true;
                ResultStatus ret = type.setParameters(context);
                BrxBbiTagsVisibilityChecker pvc = new BrxBbiTagsVisibilityChecker();

                //Aplies visibility of Tags for a given View
                BrxBbiQuantityIdManager.instance().applyVisibility(true, false, pvc);
                return ret;
            }
        }
        #endregion BrxAlgorithm
    }
}
