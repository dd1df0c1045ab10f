/*
 * Registers the building-part quantities module's fixed project resources with the inherited
 * handler array and with the global dictionary and parameter managers. The constructor only tags
 * the instance with Modules.kBuildingPartQuantities and disposes itself if that step throws.
 * registerProjectResourceHandler first registers a calculation-style dictionary and three
 * families. It then checks the resource manager, parameters manager and definition array for null,
 * creates one parameter group and defines a run of shared parameters bound to that group. Every
 * object that comes back non-null is appended to mProjectResourceHandlerArray and marked
 * read-only, so the array's order follows the order of the code.
 */
namespace Jalranix.BrxDataManagers
{
    using System;
    using System.ComponentModel.Design;
    using System.Windows.Forms;
    using Jalranix.BrxData;
    using Jalranix.BrxEnums;
    using Jalranix.BrxParameters;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;

    /// <summary>
    /// Supplies the read-only project resources for the building-part quantities module: a
    /// calculation-style dictionary, three families, one parameter group and its shared parameters.
    /// </summary>
    public class BrxModuleProjectResourceDataBuildingPartQuantities2014 :
        BrxModuleProjectResourceData
    {
        /// <summary>
        /// If the body throws before success is set, the finally block disposes the half-built
        /// object, so the failure does not leave a partly initialised instance behind.
        /// </summary>
        public BrxModuleProjectResourceDataBuildingPartQuantities2014()
        {
            #region BrxScopedObject ctor

            // The flag starts false, so an exception thrown anywhere in the try body reaches the
            // finally block with the flag still unset.
            bool success = false;
            try
            {
                // This is the only state the constructor sets. registerProjectResourceHandler does
                // not read this field; it passes the same Modules.kBuildingPartQuantities value
                // straight to BrxResourceManagerProvider.
                this.mModule =
                    Modules.kBuildingPartQuantities;
                // Set only after every step above completes, so that the finally block can tell a
                // normal exit from an exception.
                success =
                    true;
            }
            finally
            {
                // On a normal exit this branch is skipped and the object stays alive. It runs only
                // when the assignment above threw.
                if (!success)
                {
                    // In the usual disposing pattern, true also releases managed state. The
                    // exception still propagates once finally completes, so the caller never
                    // receives this object.
                    this.Dispose(true);
                }
            }

            #endregion
        }

        #region BrxIProjectResourceHandlerHolder Overrides

        /// <summary>
        /// Each created resource is added to mProjectResourceHandlerArray and marked read-only.
        /// Returns kError as soon as the resource manager, parameters manager or definition array
        /// is null; otherwise it returns kOk.
        /// </summary>
        public override ResultStatus registerProjectResourceHandler(BrxProjectResourceHandlerArray projectResourceHandlerArray)
        {
            // One local serves as the ref output of every addParameterDefinitionShared call below.
            // Each block reads it straight after its own call, before the next call can overwrite
            // it.
            BrxParameterDefinitionShared lParameterDefinitionShared =
                null;
            // Filled through ref by createGroup, then passed to every shared-parameter definition
            // so that all of them hang under the same group.
            BrxParameterDefinitionGroup lParameterDefinitionGroup =
                null;
            // Assigned only after the parameters manager passes its null check, because it is
            // reached through that manager.
            BrxParameterDefinitionArray lParameterDefinitionArray;
            // The dictionary, the three families and the group are added before any null check
            // that can return kError. An early error therefore still leaves these registered in
            // mProjectResourceHandlerArray.
            BrxDictionaryData lDictionaryData = new BrxDictionaryData("DACH_DICTIONARY_BPQ_CALCULATION_STYLE", null);
            // In C#, new never yields null. This block, like the three family blocks below,
            // therefore runs whenever the constructor returns without throwing.
            if ( lDictionaryData != null )
            {
                // The dictionary and the families are marked read-only before they are added. The
                // group and the shared parameters further down are added first and marked
                // afterwards.
                lDictionaryData.setIsReadOnly(true);
                this.mProjectResourceHandlerArray.add(lDictionaryData);
                // ParameterId is assigned before registerDictionary, so the dictionary is already
                // linked to its parameter when the manager receives it.
                lDictionaryData.ParameterId = Parameters.kParBPQDictionaryCalculationType;
                // After this call the same dictionary object is reachable through both the handler
                // array and BrxDictionaryManager's singleton.
                BrxDictionaryManager.instance().registerDictionary(lDictionaryData);
            }
            // The three families differ only in name and type. One is an annotation symbol and two
            // are specialty equipment, matching the OST_SpecialityEquipment category used by the
            // shared parameters below.
            BrxFamily lFamily = new BrxFamily("FileFamilyBPQQuantityIdTag", "", BrxFamily.Type.kAnnotationSymbolType);
            if ( lFamily != null )
            {
                lFamily.setIsReadOnly(true);
                this.mProjectResourceHandlerArray.add(lFamily);
            }
            // Reassigning the local does not lose the previous family, because
            // mProjectResourceHandlerArray already holds a reference to it.
            lFamily = new BrxFamily("FileFamilyBPQInfo", "", BrxFamily.Type.kSpecialtyEquipmentType);
            if ( lFamily != null )
            {
                lFamily.setIsReadOnly(true);
                this.mProjectResourceHandlerArray.add(lFamily);
            }
            // If every step succeeds, this family is the fourth entry the method contributes,
            // after the dictionary and the two earlier families.
            lFamily = new BrxFamily("FileFamilyBPQAnchor", "", BrxFamily.Type.kSpecialtyEquipmentType);
            if ( lFamily != null )
            {
                lFamily.setIsReadOnly(true);
                this.mProjectResourceHandlerArray.add(lFamily);
            }
            

            // BPQ BPQParamGroup
            lParameterDefinitionShared = null;
            lParameterDefinitionGroup = null;
            BrxParametersManager lParametersManager;
            // The singleton is fetched here, but it is tested only in the block of checks below,
            // together with the resource manager and the definition array.
            lParametersManager = BrxParametersManager.instance();
            BrxResourceManager lResourceManager;
            // The resources come from the building-part quantities module, even though this
            // object's own mModule is the common module.
            lResourceManager = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingPartQuantities);
            Culture lUiCulture;
            lUiCulture = BrxLocalisation.getUiCulture();
            // Any of these three null checks returns kError before the group is created, so no
            // shared parameter is registered in that case.
            if ( lResourceManager ==
                    null )
            {
                return ResultStatus.kError;
            }
            if ( lParametersManager ==
                    null )
            {
                return ResultStatus.kError;
            }
            // The definition array is reached through ParameterDefinitionGroupArray. createGroup
            // is called on that same object below, so the group and its parameters live under one
            // manager.
            lParameterDefinitionArray =
                 lParametersManager.ParameterDefinitionGroupArray.ParameterDefinitionArray;
            if ( lParameterDefinitionArray ==
                 null )
            {
                return ResultStatus.kError;
            }
            // The group must exist before the parameters, because each shared-parameter call below
            // receives it. If createGroup leaves it null, the parameters are still added, with a
            // null group.
            lParametersManager.ParameterDefinitionGroupArray.createGroup(
                ParameterGroups.kBuildingPartsSchedule,
                "BpqParamGroup",
                ref lParameterDefinitionGroup);
            // The group is added to the handler array before it is made read-only. The parameters
            // below do the same, in the same order.
            if ( lParameterDefinitionGroup !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionGroup);
                lParameterDefinitionGroup.setIsReadOnly(true);
            }
            // The shared parameters below all use the same call shape: a name, two true flags, a
            // Parameters id, 0, the group, a ParameterType, and the category
            // OST_SpecialityEquipment. The result comes back through ref
            // lParameterDefinitionShared.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQElementName",
                true,
                Parameters.kBPQScheduleElementName,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Text,
                 BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            // Each parameter is assigned two fixed GUIDs, one for German and one for English. Once
            // models contain these parameters, the GUIDs must not change.
            if ( lParameterDefinitionShared !=
                 null )
            {
                // The add runs only when the ref result is non-null. A definition that does not
                // come back leaves no entry in the handler array, and the later definitions still
                // register.
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                // Every schedule block below follows this order: add, mark read-only, set
                // RevitParameterGroup, then write the GUIDs.
                lParameterDefinitionShared.setIsReadOnly(true);
                // PG_GBXML_PARAMETERS decides the Revit parameter group under which the value
                // appears. Every schedule parameter in this method uses it.
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                // The indexer keys a Guid by Culture. kGerman and kNeutral are the only two
                // Culture keys this method writes for any definition.
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("D3523C73-26FA-4074-91BE-EF1D0CA91FFF");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("5F96657A-0D9B-4e45-A5FB-552D02EBB0B4");
            }

            // Level has the same shape as ElementName: a Text type, no SetAsProjectParameter and
            // no AlteredDefinition change.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQLevel",
                true,
                Parameters.kBPQScheduleLevel,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            // Each definition's GUID pair is distinct from every other pair, except in the last
            // two definitions, where both cultures share one value.
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("5136900F-F951-48d8-9175-ABD8854D1CBB");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("8B9D43E5-50EA-4749-955A-057A0FC0E670");
            }
            // QuantityID uses ParameterType.Text, whereas the element id defined right after it
            // uses ParameterType.Integer.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQQuantityID",
                true,
                Parameters.kBPQScheduleQuantityID,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                // Only QuantityID, Element and Materials set SetAsProjectParameter; the other
                // schedule parameters leave it unset.
                lParameterDefinitionShared.SetAsProjectParameter = true;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("968D211D-44B8-4126-A5D8-8F87E1D4CC46");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("310be0bd-6647-4446-935f-9a6e913cd56c");
            }
            // Element is stored as an Integer, as are Count, HostElementID, ElementCutID and
            // CategoryID.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQElement",
                true,
                Parameters.kBPQScheduleQuntityElementID,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Integer,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            // Element is the one definition that combines an Integer type, SetAsProjectParameter
            // and the AlteredDefinition flag set at the end of this block.
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared.SetAsProjectParameter = true;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("8bccfcf1-156f-4396-9fcd-265634467ac8");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("5717659f-1c59-4d45-b2fa-127858cf95c4");
                // Only this parameter sets flag 1u on AlteredDefinition; no other definition here
                // touches it.
                lParameterDefinitionShared.AlteredDefinition.setFlag(1u,true);
            }
            // Family and the following Type are both Text, and neither touches
            // SetAsProjectParameter or AlteredDefinition.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQFamily",
                true,
                Parameters.kBPQScheduleFamily,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("732FAAB9-502E-48bf-B108-E4899FAB9281");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("4F3FCE54-ED32-48b1-A3F4-F6C7C06592F0");
            }
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQType",
                true,
                Parameters.kBPQScheduleType,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("A77719AE-EA29-47c1-9601-E17281F865C9");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("775DFB04-2E30-4862-8E68-8481C2AA431D");

            }
            // Materials is the last definition that sets SetAsProjectParameter. No definition from
            // Count onward sets it.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQMaterials",
                true,
                Parameters.kBPQScheduleMaterials,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared.SetAsProjectParameter = true;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("A7A82DDD-8DE7-41C5-9B3F-5D40CA27F0CC");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("713A1E40-D93D-40f6-88D3-198BAADD9F8E");
            }
            // Count is stored as an Integer rather than as a Length or Area, so it carries a plain
            // whole number and no unit.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQCount",
                true,
                Parameters.kBPQScheduleCount,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Integer,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            // Count gets no extra flags beyond the common steps of add, read-only,
            // RevitParameterGroup and GUIDs.
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("DBF863F1-1228-4C00-8DAA-572C3462BE82");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("D124F79D-B410-4FBA-BD50-E7625BF48F02");
            }
            // Height, Width, Circumference and Depth use ParameterType.Length, Area uses
            // ParameterType.Area and Volume uses ParameterType.Volume. The value's unit handling
            // follows from that type.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQHeight",
                true,
                Parameters.kBPQScheduleHeight,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Length,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            // Height is the first Length-typed definition. Width, Circumference and Depth use the
            // same type further down.
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("745FE3E5-68F6-496e-9D8F-4128106089BF");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("916D6ED7-4EA5-4090-B5F0-A5B3B5940767");
            }
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQWidth",
                true,
                Parameters.kBPQScheduleWidth,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Length,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("A5C75C9B-ECB1-425f-B29C-2A7A81CF9830");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("4C400128-8864-4def-A418-A1B4E1508AC0");
            }
            // Area is the only definition typed ParameterType.Area, which sits between the
            // Length-typed Width and Circumference.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQArea",
                true,
                Parameters.kBPQScheduleArea,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Area,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("1D04386C-2D04-4ebc-84E8-890BB1E4AC17");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("EED6E750-E508-42ea-909B-D205CF81A282");
            }
            // Circumference is typed Length like Height and Width, not Area, because it measures a
            // distance around the element.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQCircumference",
                true,
                Parameters.kBPQScheduleCircumference,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Length,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("4EE86A11-5490-45af-862B-F94231BA4D6B");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("34CE378B-7DA5-410b-82E5-02975A029C4F");
            }
            // The name reads StopLeftRight, but the id is kParamBpqLeftRight. Both must stay
            // paired as written.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQStopLeftRight",
                true,
                Parameters.kBPQScheduleStopLeftRight,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            // The id passed in this call is Parameters.kBPQScheduleStopLeftRight, which matches
            // the ScheduleParam_BPQStopLeftRight name. The value is Text, unlike the Length-typed
            // dimensions on either side of it.
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("337D4A10-85E5-459c-8654-802E371455F7");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("0781C5A1-7684-4bf7-A8B4-0DCF1B949B73");
            }
            // Depth is the last Length-typed definition in the method.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQDepth",
                true,
                Parameters.kBPQScheduleDepth,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Length,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("FA239741-97E4-4757-86A3-D9832481F24A");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("125DAFF9-0C1C-48ec-91F3-CAF2463BCCEE");
            }
            // OpeningCategory is Text and uses only the common steps.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQOpeningCategory",
                true,
                Parameters.kBPQScheduleOpeningCategory,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("27084DFD-503C-4265-8F9B-057EB6345AD6");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("0A8BEB6E-AE54-41ce-A973-97B3CA571774");
            }
            // Volume is the only definition typed ParameterType.Volume.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQVolume",
                true,
                Parameters.kBPQScheduleVolume,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Volume,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("F49E691C-114A-4709-AC6C-06F17ABD71AF");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("AA8997EB-B0C3-432d-AD8C-44F3BBAB46B4");
            }
            // The next six definitions form three name/id pairs: HostElement, ElementCut and
            // Category. In each pair the name is Text and the id is Integer, and each pair is
            // registered name first.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQHostElementName",
                 true,
                 Parameters.kBPQScheduleHostElementName,
                 0,
                 lParameterDefinitionGroup,
                 true,
                 ParameterType.Text,
                 BuiltInCategory.OST_SpecialityEquipment,
                 ref
                 lParameterDefinitionShared
                 );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("3b920fcd-2835-4fff-872f-a639eb35dfe4");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("9fa594d4-5f1b-45de-97b0-53b6cd70d179");
            }
            // HostElementID is the Integer half of the HostElement pair started just above.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQHostElementID",
                true,
                Parameters.kBPQScheduleHostElementID,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Integer,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("6f50d091-71ac-4400-a965-d442c0d956b1");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("5c43f946-d1b8-45b6-9737-4486160779e1");
            }
            // ElementCutName opens the second name/id pair and follows the same Text-then-Integer
            // pattern.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQElementCutName",
                true,
                Parameters.kBPQScheduleElementCutName,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("98b17ca7-c488-4351-ae2f-abf83f7a304b");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("1248309e-1086-4d20-8634-3851b16f35f8");
            }
            lParameterDefinitionArray.addParameterDefinitionShared(
                "ScheduleParam_BPQElementCutID",
                true,
                Parameters.kBPQScheduleElementCutID,
                0,
                lParameterDefinitionGroup,
                true,
                ParameterType.Integer,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("ebed21c0-03dc-4e1a-acd4-c30f796ebd41");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("3244a4ce-07df-4f8a-9f11-2c1fabbb863f");
            }

            // This Text parameter named Category is separate from the BuiltInCategory argument,
            // which stays OST_SpecialityEquipment as in every schedule definition.
            lParameterDefinitionArray.addParameterDefinitionShared(
                 "ScheduleParam_BPQCategory",
                 true,
                 Parameters.kBPQScheduleCategory,
                 0,
                 lParameterDefinitionGroup,
                 true,
                 ParameterType.Text,
                 BuiltInCategory.OST_SpecialityEquipment,
                 ref
                 lParameterDefinitionShared
                 );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("c84d4232-cf78-4703-95d4-4413c6b73b15");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("aa083a11-0dbf-4c4a-a462-6b178aa3ee20");
            }
            // CategoryID completes the last name/id pair, again as an Integer.
            lParameterDefinitionArray.addParameterDefinitionShared(
                 "ScheduleParam_BPQCategoryID",
                 true,
                 Parameters.kBPQScheduleCategoryID,
                 0,
                 lParameterDefinitionGroup,
                 true,
                 ParameterType.Integer,
                 BuiltInCategory.OST_SpecialityEquipment,
                 ref
                 lParameterDefinitionShared
                 );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("70ffe7cd-d73c-4caf-b69b-009445d5a0d6");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("e2663b75-ff32-4209-98ff-9a002b76c142");
            }
            // Label is the last schedule definition. The two calls after it drop the
            // PG_GBXML_PARAMETERS assignment.
            lParameterDefinitionArray.addParameterDefinitionShared(
                 "ScheduleParam_BPQLabel",
                 true,
                 Parameters.kBPQScheduleLabel,
                 0,
                 lParameterDefinitionGroup,
                 true,
                 ParameterType.Text,
                 BuiltInCategory.OST_SpecialityEquipment,
                 ref
                 lParameterDefinitionShared
                 );
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared.RevitParameterGroup =
                    BuiltInParameterGroup.PG_GBXML_PARAMETERS;
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("d1def9df-e945-4e68-867f-0faeb3af07b9");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("c06f03e3-92ed-4e02-96c1-e6bb6e5da114");
            }
            // Unlike the schedule parameters, this call passes false for both flags and sets no
            // RevitParameterGroup.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "BPQQIDExtendedData",
                false,
                Parameters.kParBPQQuantityIdExtendedData,
                0,
                lParameterDefinitionGroup,
                false,
                ParameterType.Text,
                BuiltInCategory.OST_SpecialityEquipment,
                ref
                lParameterDefinitionShared
                );
            // With no RevitParameterGroup assignment, this definition keeps whatever value it had
            // when addParameterDefinitionShared returned it.
            if ( lParameterDefinitionShared !=
                 null )
            {
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                // This definition is still added and marked read-only in the same order as the
                // schedule blocks; only the RevitParameterGroup step is left out.
                lParameterDefinitionShared.setIsReadOnly(true);
                // German and English share one GUID here, so both cultures resolve to the same
                // parameter.
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("5939a5a4-74e8-45b1-a453-c53851a89910");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("5939a5a4-74e8-45b1-a453-c53851a89910");
            }

            
            // This call uses the OST_ProjectInformation category, so it
            // attaches to project information rather than to equipment elements. As above, both
            // cultures use the same GUID.
            lParameterDefinitionArray.addParameterDefinitionShared(
                "BuildingPartsQuantitiesBuildNumber",
                false,
                Parameters.kParBPQBuildNumber,
                0,
                lParameterDefinitionGroup,
                false,
                ParameterType.Text,
                BuiltInCategory.OST_ProjectInformation,
                ref
                lParameterDefinitionShared
                );
            // This definition is still passed lParameterDefinitionGroup, so it sits in the same
            // BpqParamGroup group as the equipment parameters even though its category differs.
            if ( lParameterDefinitionShared !=
                 null )
            {
                // If every step succeeds, this add is the thirtieth entry the method contributes:
                // one dictionary, three families, one group, 23 schedule parameters and the two
                // definitions that follow them.
                this.mProjectResourceHandlerArray.add(
                    lParameterDefinitionShared);
                lParameterDefinitionShared.setIsReadOnly(true);
                lParameterDefinitionShared[Culture.kGerman] =
                    new Guid("2545cae3-be8c-4e3b-bd81-0cd13c5c27fb");
                lParameterDefinitionShared[Culture.kNeutral] =
                    new Guid("2545cae3-be8c-4e3b-bd81-0cd13c5c27fb");
            }
            

            // kOk is returned even if the group or some parameter came back null; those parameters
            // are then missing from the handler array.
            return
                ResultStatus.kOk;
        }
        



        #endregion
    }
}
