/*
 * Holds one room-quantity calculation style: its room selection, calculation ranges, output type
 * and template, schedule-export flags, and the per-room quantity data it has computed.
 * getParameters and setParameters read and write the same fields in the same order for
 * persistence. The schedule path of setParameters hands each room's data, and optionally its
 * all-quantity totals, to the export context. The dialog methods form a cycle: createProperties
 * builds the groups, setDataToDialog fills them from the fields, and getDataFromDialog writes
 * edits back, all three finding properties by the same UI string keys. Room data is found or
 * created per room and linked instance, pruned against the selection, and refreshed from another
 * style.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;


using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;


namespace Jalranix.RrxData
{
    /// <summary>
    /// Fixed interop identity for the class.
    /// </summary>
    [System.Runtime.InteropServices.Guid("442EBA94-E3FE-4c8b-B2C6-8F782CE6F984")]
    public class RrxRoomQuantityCalculationStyle : RrxDictionaryItemData, Jalranix.RrxData.RrxProperties.RrxIDataProperties
    {
        /// <summary>
        /// Creates the member containers.
        /// </summary>
        public RrxRoomQuantityCalculationStyle()
        {
            // Every container is created here and the fields are readonly, so copyFrom, the dialog
            // methods and Dispose use them without null checks.
            mRoomQuantityDataArray = new RrxRoomQuantityDataArray();
            mSelection = new RrxRoomQuantitySelectionData();
            mCalculationRangeStyle = new RrxCalculationRangeStyle();
            mExportViewSelection = new RrxViewSelectionData();
            // One bit per schedule export kind, sized by RoomBookExportToScheduleType.kSize.
            mExportToScheduleType = new RrxBitFlag((uint)RoomBookExportToScheduleType.kSize);
        }

        /// <summary>
        /// Shared instance built once when the type is first used; as a public mutable static, any
        /// change to it is seen by every caller.
        /// </summary>
        public static RrxRoomQuantityCalculationStyle mDefaultData = new RrxRoomQuantityCalculationStyle();
        /// <summary>
        /// Member variables
        /// </summary>
        readonly RrxRoomQuantityDataArray mRoomQuantityDataArray;
        /// <summary>
        /// Template file name for Excel output; setDataToDialog replaces it with the first
        /// available file, or the no-template placeholder, when it is empty or not among the
        /// template files.
        /// </summary>
        string msOutputTemplate;
        Jalranix.RrxData.RrxRoomQuantityCalculationStyle.EOutputType mOutputType;
        readonly RrxRoomQuantitySelectionData mSelection;
        readonly RrxCalculationRangeStyle mCalculationRangeStyle;
        readonly RrxViewSelectionData mExportViewSelection;
        /// <summary>
        /// Set by update when data is taken over from another style, together with mProjectVersion.
        /// </summary>
        bool mbUpdated;
        bool mbSkipCalculation;
        bool mbIsTypeImportedAndNotUpdated;
        /// <summary>
        /// Bit indices 0–5 stand for wall, floor, ceiling, room circumference, furniture and all
        /// room quantities, in the checkbox order of createProperties.
        /// </summary>
        readonly RrxBitFlag mExportToScheduleType;
        /// <summary>
        /// Master switch for schedule export; while it is off, the dialog passes a different flag
        /// to the six per-kind checkboxes.
        /// </summary>
        bool mbExportToSchedule;
        /// <summary>
        /// Written as kRBI2012 by update whenever bUpdateArea is false; copied by copyFrom but not
        /// among the persisted parameters.
        /// </summary>
        ProjectVersion mProjectVersion;
        bool mbCalculationUpdated;
        bool mbIncludeSketch;

        /// <summary>
        /// Enumerations
        /// </summary>
        public enum EOutputType
        {
            /// <summary>
            /// kInvalid lies outside the stored range 0–2; setDataToDialog makes no template
            /// sub-property current for it.
            /// </summary>
            kInvalid = -1,
            kExcel = 0,
            kCSV = 1,
            kQTO = 2,

            /// <summary>
            /// kSize equals the count of real output types and is not itself a type.
            /// </summary>
            kSize = 3
        }

        /// <summary>
        /// Called from Dispose before any member is disposed.
        /// </summary>
        void cleanup()
        {
            mRoomQuantityDataArray.removeAll();
        }

        #region RrxIData

        /// <summary>
        /// RrxIData.copyFrom
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            // An object of any other type is ignored and this style stays unchanged.
            RrxRoomQuantityCalculationStyle roomCalcStyle = obj as RrxRoomQuantityCalculationStyle;
            if (roomCalcStyle != null)
            {
                msName = roomCalcStyle.msName;
                mOutputType = roomCalcStyle.mOutputType;
                msOutputTemplate = roomCalcStyle.msOutputTemplate;
                mSelection.copyFrom(roomCalcStyle.mSelection);
                mCalculationRangeStyle.copyFrom(roomCalcStyle.mCalculationRangeStyle, context);
                // The room data is copied with -1 as its context; the caller's context goes only
                // to the range style.
                mRoomQuantityDataArray.copyFrom(roomCalcStyle.mRoomQuantityDataArray, -1);
                msOutputTemplate = roomCalcStyle.msOutputTemplate;
                mbUpdated = roomCalcStyle.mbUpdated;
                mbSkipCalculation = roomCalcStyle.mbSkipCalculation;
                mbIsTypeImportedAndNotUpdated = roomCalcStyle.mbIsTypeImportedAndNotUpdated;
                // op_Assign copies the bits into the existing flag object, so the readonly field
                // keeps its own instance instead of sharing the source's.
                mExportToScheduleType.op_Assign(roomCalcStyle.mExportToScheduleType);
                mbExportToSchedule = roomCalcStyle.mbExportToSchedule;
                mProjectVersion = roomCalcStyle.mProjectVersion;
                mbCalculationUpdated = roomCalcStyle.mbCalculationUpdated;
                mbIncludeSketch = roomCalcStyle.mbIncludeSketch;
            }
        }

        /// <summary>
        /// RrxIData.createNew
        /// </summary>
        public override object createNew()
        {
            // The new style gets the template name "Standard"; setDataToDialog later swaps it for
            // the first template file if no file by that name exists.
            RrxRoomQuantityCalculationStyle roomCalcStyle = new RrxRoomQuantityCalculationStyle();

            if (roomCalcStyle != null)
            {
                roomCalcStyle.OutputTemplate = "Standard";
            }

            return roomCalcStyle;
        }


        /// <summary>
        /// RrxIData.toString
        /// </summary>
        public override void toString(ref string str)
        {
            // A null str stays null; a non-null str gets the name and a separator appended, so
            // repeated calls build a list such as "A, B, ".
            if (str != null)
            {
                str = str + msName;
                str = str + ", ";
            }
        }

        #endregion

        #region RrxIDictionaryItemData

        /// <summary>
        /// RrxIDictionaryItemData.dictionaryName
        /// </summary>
        public override string dictionaryName()
        {
            // Fixed key naming the dictionary these styles belong to.
            return "DACH_DICTIONARY_RBI_CALCULATION_STYLE";
        }
        /// <summary>
        /// RrxIPersistency: the style's settings as its dictionary (RrxDictionaryData) stores them
        /// in the project: the name, the output, the export to the schedule, the selection and the
        /// calculation ranges.
        /// </summary>
        public override ResultStatus getParameters(RrxPersistencyContext context)
        {
            // Returns kInvalidInput before touching any field when there is no buffer.
            if (context == null || context.BufferData == null)
                return ResultStatus.kInvalidInput;
            RrxParameters.RrxParameterBufferData buffer = context.BufferData;
            // The integer fields are read into temporaries and converted after the reads;
            // nOutputType starts as the current value.
            int nOutputType = (int)mOutputType, nExportToScheduleType = 0;
            // The read order must match the write order in setParameters exactly: name, output
            // type, template, export switch, export bits, include sketch.
            buffer.getParameter(ref msName);
            buffer.getParameter(ref nOutputType);
            buffer.getParameter(ref msOutputTemplate);
            buffer.getParameter(ref mbExportToSchedule);
            buffer.getParameter(ref nExportToScheduleType);
            // Only the status of the last read is checked; a failure there stops before the
            // conversions, but fields filled by the earlier reads keep their new values.
            ResultStatus status = buffer.getParameter(ref mbIncludeSketch);
            if (status != ResultStatus.kOk)
                return status;
            // Cast from the stored integer, e.g. a stored 1 becomes kCSV.
            mOutputType = (EOutputType)nOutputType;
            mExportToScheduleType.op_Assign(nExportToScheduleType);
            // A room deleted since is left out of the selection (kInvalidInput), the rest is read.
            status = mSelection.getParameters(context);
            // Any other failure ends the read here, before the range style is read.
            if (status != ResultStatus.kOk && status != ResultStatus.kInvalidInput)
                return status;
            // The range style's status becomes the result, so a tolerated kInvalidInput from the
            // selection is not passed on.
            return mCalculationRangeStyle.getParameters(context);
        }

        /// <summary>
        /// RrxIPersistency: writes what getParameters reads; the export to the schedule hands each
        /// room's quantities on, in the surface context the export step passes.
        /// </summary>
        public override ResultStatus setParameters(RrxPersistencyContext context)
        {
            // Element-parameter path: writes the fields in the order getParameters reads them,
            // then the selection, and the range style only if the selection succeeded.
            if (context != null && context.Type == PersistencyType.kElementParameters && context.BufferData != null)
            {
                RrxParameters.RrxParameterBufferData buffer = context.BufferData;
                // Null strings are written as empty, so after a round trip a null name or template
                // comes back as "".
                buffer.addParameter(msName ?? "");
                buffer.addParameter((int)mOutputType);
                buffer.addParameter(msOutputTemplate ?? "");
                buffer.addParameter(mbExportToSchedule);
                buffer.addParameter(mExportToScheduleType.toInt());
                buffer.addParameter(mbIncludeSketch);
                ResultStatus written = mSelection.setParameters(context);
                return written != ResultStatus.kOk ? written : mCalculationRangeStyle.setParameters(context);
            }
            // A null context, and any context that is neither element parameters nor schedule,
            // goes to the base class.
            if (context == null || context.Type != PersistencyType.kSchedule)
                return base.setParameters(context);
            ResultStatus status = ResultStatus.kOk;
            // Rooms are exported in array order, and the loop stops at the first room whose export
            // fails; that status is returned. An empty array returns kOk.
            for (int i = 0; i < mRoomQuantityDataArray.size() && status == ResultStatus.kOk; i++)
            {
                RrxRoomQuantityData roomQuantityData = mRoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
                // A null entry leaves status as it was, and the loop goes on.
                if (roomQuantityData != null)
                    status = roomQuantityData.setParameters(context);
                // All room quantities: the room's totals by material and kind, rows of their own.
                if (roomQuantityData != null && status == ResultStatus.kOk && mExportToScheduleType.isSetFlag((uint)RoomBookExportToScheduleType.kAllRoomQuantities))
                    using (RrxAllRoomQntData_Room allRoomQuantities = new RrxAllRoomQntData_Room(roomQuantityData.Room, roomQuantityData.LinkInstance))
                    {
                        // Totals use the project's room book standard and this style; the
                        // temporary object is disposed after its rows are written.
                        allRoomQuantities.calculateTotals(RrxRoomQuantityCalculationManager.instance().RoomBookStandardByProject, this, roomQuantityData);
                        status = allRoomQuantities.setParameters(context);
                    }
            }
            return status;
        }
        /// <summary>
        /// RrxIDictionaryItemData.createProperties
        /// </summary>
        public virtual ResultStatus createProperties(RrxPropertyArrayArray properties)
        {
            // index numbers the properties across all groups of this method and keeps counting
            // from group to group instead of restarting.
            int index = 0;
            RrxPropertyArray array = null;

            if (properties == null)
            {
                return ResultStatus.kNullReference;
            }

            // RoomBook Base Service
            RrxResourceManager stringManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
            if (stringManager == null)
            {
                return ResultStatus.kNullReference;
            }

            // Standard Property Group
            ResultStatus res = properties.createPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupStandard), 0);

            // array receives the group just created; positions 0 here and 1 below fix the first
            // two groups, and the range style adds its own groups after them.
            if (array != null)
            {
                // Display only; setDataToDialog fills it with the project's standard, and
                // getDataFromDialog never reads it back.
                RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_Standard), array, index++, false);
            }

            // Selection Property Group
            res = properties.createPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupSelection), 1);

            if (array != null)
            {
                RrxPropertyInteger.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_RoomNumber), array, index++, false);
                RrxPropertyInteger.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_RoomGroupNumber), array, index++, false);
                // The selection button carries a copy of mSelection that setDataToDialog sets and
                // getDataFromDialog reads back.
                RrxPropertyButton.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropSelection), array, index++, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropSelectionButton));
            }

            // Calculation Range Style Property Group
            mCalculationRangeStyle.createProperties(properties);

            // Export Property Group
            int groupPosition = properties.size();

            // Export and output groups are appended at the current group count, after whatever the
            // range style added; e.g. with four groups present, the export group gets position 4
            // and the output group 5.
            properties.createPropertyArray(ref array, true, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupExportToSchedule), groupPosition);

            if (array != null)
            {
                // The master checkbox comes first, then the six kind checkboxes in the order of
                // bit indices 0–5 used by the dialog methods.
                RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToSchedule), array, index++, false);
                RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleWall), array, index++, false);
                RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFloor), array, index++, false);
                RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleCeiling), array, index++, false);
                RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleRoomCircumference), array, index++, false);
                RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFurnitureObjects), array, index++, false);
                RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleAllRoomQuantities), array, index++, false);
            }

            // Output Property Group
            groupPosition = properties.size();

            // res takes this group's status; the export group's status above is not kept.
            res = properties.createPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupOutput), groupPosition);

            if (array != null)
            {
                // outputs collects template file names and types collects output type names; both
                // arrays are disposed when the block ends.
                using (RrxUtils.RrxArray outputs = new RrxUtils.RrxArray())
                using (RrxUtils.RrxArray types = new RrxUtils.RrxArray(false, true, -1))
                {
                    RrxUiConvertRmq.outputTypes(types);
                    RrxPropertyStringList.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputType), array, index++, types, false);

                    // Template files are listed only when this group has no output property yet.
                    if (array.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutput)) == null)
                    {
                        res = RrxRoomQuantityCalculationManager.instance().getOutputTemplateFiles(outputs);
                    }

                    // The output property holds one template list per output type; setDataToDialog
                    // makes the one matching mOutputType current.
                    RrxPropertyMultiple multiProperty = RrxPropertyMultiple.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutput),
                                                                      array, index++);

                    // Type sub property
                    if (multiProperty != null)
                    {
                        // With no template files, the Excel list gets a single placeholder entry
                        // so it is never empty.
                        if (outputs.size() <= 0)
                        {
                            outputs.add(stringManager.getString("EXCEL_NoTemplate"));
                        }
                        // Template_Excel, Template_CSV and Template_QTO are the keys both dialog
                        // methods use; positions 0–2 follow the EOutputType values.
                        RrxPropertyStringList.createProperty("Template_Excel", multiProperty.Properties, 0, outputs, false);

                        // CSV and QTO get no template files, only their placeholders.
                        outputs.removeAll();
                        outputs.add(stringManager.getString("CSV_NoTemplate"));
                        RrxPropertyStringList.createProperty("Template_CSV", multiProperty.Properties, 1, outputs, false);

                        outputs.removeAll();
                        outputs.add(stringManager.getString("QTO_NoTemplate"));
                        RrxPropertyStringList.createProperty("Template_QTO", multiProperty.Properties, 2, outputs, false);

                        // set current multiProperty
                        multiProperty.setCurrentProperty("Template_Excel");
                    }

                    // The last property of the method, so index is not incremented.
                    RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputIncludeSketch), array, index, false);
                }
            }

            // Returns the status of the last step that set res, which may be the template lookup
            // instead of a group creation.
            return res;
        }
        /// <summary>
        /// RrxIDictionaryItemData.setDataToDialog
        /// </summary>
        public virtual ResultStatus setDataToDialog(RrxPropertyArrayArray properties, [MarshalAs(UnmanagedType.U1)] bool bAdd)
        {
            RrxPropertyArray array = null;
            RrxResourceManager stringManager = null;

            // parameters is reused for every value below and disposed when the method returns,
            // including the early returns.
            using (RrxPropertyParameters parameters = new RrxPropertyParameters())
            {
                if (properties == null)
                {
                    return ResultStatus.kNullReference;
                }

                stringManager = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi);
                if (stringManager == null)
                {
                    return ResultStatus.kNullReference;
                }

                // Called before any value is set, with the same bAdd that every value below
                // receives.
                properties.beginSetingData(this, bAdd);

                // Standard Tab

                // No Setactive function, only display project calculation std. !!!
                properties.getPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupStandard));
                if (array != null)
                {
                    // Shows the project-wide standard, not a value held by this style.
                    String sStandard = RrxUiConvertRmq.standardToString(RrxRoomQuantityCalculationManager.instance().RoomBookStandardByProject);
                    parameters.setStringValue(sStandard, bAdd, true, false);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_Standard), array, parameters);
                }

                // Selection Tab
                mSelection.updateRoomSelection();

                properties.getPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupSelection));

                if (array != null)
                {
                    // The count comes from the room manager after updateRoomSelection has
                    // refreshed the selection.
                    int count = RrxRoomManagerBase.instanceBase().countNotDeletedRooms(mSelection.Rooms);

                    parameters.setIntValue(count, bAdd, true, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_RoomNumber), array, parameters);

                    parameters.setIntValue(mSelection.RoomGroups.Size, bAdd, true, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_RoomGroupNumber), array, parameters);

                    // The button gets a copy, so edits in the dialog change mSelection only when
                    // getDataFromDialog copies them back.
                    RrxRoomQuantitySelectionData selectionData = new RrxRoomQuantitySelectionData();
                    if (selectionData != null)
                    {
                        selectionData.copyFrom(mSelection);
                    }

                    parameters.setValue(selectionData, bAdd, false, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropSelection), array, parameters);
                }

                // The range style fills the groups it created in createProperties.
                mCalculationRangeStyle.setDataToDialog(properties, bAdd);

                // Output tab
                properties.getPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupOutput));

                if (array != null)
                {
                    using (RrxUtils.RrxArray outputs = new RrxUtils.RrxArray())
                    using (RrxUtils.RrxArray types = new RrxUtils.RrxArray(false, true, -1))
                    {
                        RrxUiConvertRmq.outputTypes(types);

                        parameters.setStringValue(RrxUiConvertRmq.outputTypeToString(mOutputType), bAdd, false, false);
                        RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputType), array, parameters);

                        // The file list is used here only to check the stored template name.
                        RrxRoomQuantityCalculationManager.instance().getOutputTemplateFiles(outputs);

                        if (outputs.size() <= 0)
                        {
                            outputs.add(stringManager.getString("EXCEL_NoTemplate"));
                        }

                        // Worked case: with files A.xlsx and B.xlsx and a stored C.xlsx, A.xlsx is
                        // picked; with no files, the placeholder is picked. The choice is written
                        // into msOutputTemplate, so showing the dialog can change the style.
                        if (msOutputTemplate == null || String.IsNullOrEmpty(msOutputTemplate) || !outputs.find(msOutputTemplate))
                        {
                            if (outputs.size() > 0)
                            {
                                // Take first file in the list!!! 
                                msOutputTemplate = (String)outputs.getAt(0);
                            }
                        }

                        RrxPropertyMultiple property = array.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutput)) as RrxPropertyMultiple;

                        if (property != null)
                        {
                            // Only the Excel list shows the stored template; CSV and QTO always
                            // show their placeholders.
                            parameters.setStringValue(msOutputTemplate, bAdd, false, false);
                            RrxPropertyBase.setPropertyValue("Template_Excel", property.Properties, parameters);

                            parameters.setStringValue(stringManager.getString("CSV_NoTemplate"), bAdd, false, false);
                            RrxPropertyBase.setPropertyValue("Template_CSV", property.Properties, parameters);

                            parameters.setStringValue(stringManager.getString("QTO_NoTemplate"), bAdd, false, false);
                            RrxPropertyBase.setPropertyValue("Template_QTO", property.Properties, parameters);

                            // set current Property
                            if (mOutputType == EOutputType.kExcel)
                            {
                                property.setCurrentProperty("Template_Excel");
                            }
                            else if (mOutputType == EOutputType.kCSV)
                            {
                                property.setCurrentProperty("Template_CSV");
                            }
                            else if (mOutputType == EOutputType.kQTO)
                            {
                                property.setCurrentProperty("Template_QTO");
                            }

                        }

                        parameters.setValue(mbIncludeSketch, bAdd, false, false, null);
                        RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputIncludeSketch), array, parameters);
                    }
                }



                // Export Tab
                properties.getPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupExportToSchedule));

                if (array != null)
                {
                    parameters.setValue(mbExportToSchedule, bAdd, false, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToSchedule), array, parameters);

                    // wall export property
                    byte bOn = (byte)(mbExportToSchedule ? 0 : 1);
                    // Bits are addressed by literal index 0–5 in checkbox order, while
                    // setParameters tests the all-room-quantities bit through
                    // RoomBookExportToScheduleType, so the two numberings must agree.
                    parameters.setValue(mExportToScheduleType.isSetFlag(0), bAdd, bOn != 0, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleWall), array, parameters);

                    // floor export property
                    bOn = (byte)(mbExportToSchedule ? 0 : 1);
                    parameters.setValue(mExportToScheduleType.isSetFlag(1), bAdd, bOn != 0, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFloor), array, parameters);

                    // ceiling export property
                    bOn = (byte)(mbExportToSchedule ? 0 : 1);
                    parameters.setValue(mExportToScheduleType.isSetFlag(2), bAdd, bOn != 0, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleCeiling), array, parameters);

                    // room circumference export property
                    bOn = (byte)(mbExportToSchedule ? 0 : 1);
                    parameters.setValue(mExportToScheduleType.isSetFlag(3), bAdd, bOn != 0, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleRoomCircumference), array, parameters);

                    // furnitures export property
                    bOn = (byte)(mbExportToSchedule ? 0 : 1);
                    parameters.setValue(mExportToScheduleType.isSetFlag(4), bAdd, bOn != 0, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFurnitureObjects), array, parameters);

                    // allRoomQuantities export property
                    bOn = (byte)(mbExportToSchedule ? 0 : 1);
                    parameters.setValue(mExportToScheduleType.isSetFlag(5), bAdd, bOn != 0, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleAllRoomQuantities), array, parameters);
                }

                // Returns kOk even when a group was not found.
                return ResultStatus.kOk;
            }
        }
        /// <summary>
        /// RrxIDictionaryItemData.getDataFromDialog
        /// </summary>
        public virtual ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
        {
            RrxPropertyArray array = null;
            String sName = null;
            object selection = null;
            RrxPropertyMultiple propertyOutput;
            // bName is reused for every checkbox read below.
            Boolean bName = true;

            if (properties == null)
            {
                return ResultStatus.kNullReference;
            }

            // Pairs with beginSetingData; properties are looked up by the same UI string keys used
            // to create them.
            properties.beginGettingData(this);

            // Selection Group
            properties.getPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupSelection));
            if (array != null)
            {
                if (RrxPropertyButton.getPropertyValue(ref selection, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropSelection), array) == ResultStatus.kOk)
                {
                    RrxRoomQuantitySelectionData selectionData = selection as RrxRoomQuantitySelectionData;
                    if (selectionData != null)
                    {
                        // Copies the dialog's selection back and refreshes it, the counterpart of
                        // the copy made in setDataToDialog.
                        mSelection.copyFrom(selectionData);

                        mSelection.updateRoomSelection();
                    }
                }
            }

            mCalculationRangeStyle.getDataFromDialog(properties);

            // Output Group
            properties.getPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupOutput));

            if (array != null)
            {
                if (RrxPropertyStringList.getPropertyValue(ref sName, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputType), array) == ResultStatus.kOk)
                {
                    // The shown name is converted back by the same converter class that produced
                    // it in setDataToDialog.
                    mOutputType = RrxUiConvertRmq.stringToOutputType(sName);
                }

                propertyOutput = array.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutput)) as RrxPropertyMultiple;
                if (propertyOutput != null)
                {
                    // Only the Excel template is read back; the CSV and QTO lists hold only
                    // placeholders.
                    RrxPropertyStringList.getPropertyValue(ref msOutputTemplate, "Template_Excel", propertyOutput.Properties);
                }

                if (RrxPropertyCheckBox.getPropertyValue(ref bName, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropOutputIncludeSketch), array) == ResultStatus.kOk)
                {
                    mbIncludeSketch = bName;
                }
            }

            // Export Tab
            properties.getPropertyArray(ref array, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropGroupExportToSchedule));

            if (array != null)
            {
                // Each value is taken only when its read succeeds, so a missing checkbox keeps the
                // previous setting.
                if (RrxPropertyCheckBox.getPropertyValue(ref bName, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToSchedule), array) == ResultStatus.kOk)
                {
                    mbExportToSchedule = bName;
                }

                if (RrxPropertyCheckBox.getPropertyValue(ref bName, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleWall), array) == ResultStatus.kOk)
                {
                    // Same bit indices 0–5 as setDataToDialog.
                    mExportToScheduleType.setFlag(0, bName);
                }

                if (RrxPropertyCheckBox.getPropertyValue(ref bName, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFloor), array) == ResultStatus.kOk)
                {
                    mExportToScheduleType.setFlag(1, bName);
                }

                if (RrxPropertyCheckBox.getPropertyValue(ref bName, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleCeiling), array) == ResultStatus.kOk)
                {
                    mExportToScheduleType.setFlag(2, bName);
                }

                if (RrxPropertyCheckBox.getPropertyValue(ref bName, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleRoomCircumference), array) == ResultStatus.kOk)
                {
                    mExportToScheduleType.setFlag(3, bName);
                }

                if (RrxPropertyCheckBox.getPropertyValue(ref bName, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleFurnitureObjects), array) == ResultStatus.kOk)
                {
                    mExportToScheduleType.setFlag(4, bName);
                }

                if (RrxPropertyCheckBox.getPropertyValue(ref bName, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kCalculationType_PropExportToScheduleAllRoomQuantities), array) == ResultStatus.kOk)
                {
                    mExportToScheduleType.setFlag(5, bName);
                }
            }

            // Returns kOk whether or not any group was found.
            return ResultStatus.kOk;
        }
        /// <summary>
        /// RrxIDictionaryItemData.onPropertyModified
        /// </summary>
        public virtual ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
        {
            // Property changes need no reaction from this style.
            return ResultStatus.kOk;
        }
        /// <summary>
        /// RrxIDictionaryItemData.highlight
        /// </summary>
        public virtual ResultStatus highlight(object obj)
        {
            // Highlighting is not offered for calculation styles.
            return ResultStatus.kNotImplementable;
        }

        #endregion

        #region RrxRoomQuantityCalculationStyle

        /// <summary>
        /// Get data or create new quantity room data if it doesn't exist
        /// </summary>
        public RrxRoomQuantityData getRoomQuantityData(Room room, RevitLinkInstance linkInstance, [MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist)
        {
            // A null room returns null without creating anything, even when bCreateIfNotExist is
            // set.
            if (room == null)
            {
                return null;
            }

            RrxRoomQuantityData data;

            if (linkInstance == null)
            {
                // Host rooms are looked up by the room itself.
                data = mRoomQuantityDataArray.get(room) as RrxRoomQuantityData;
            }
            else
            {
                // Linked rooms are looked up by an integer key combining the link and room ids;
                // e.g. link id 12 and room id 345 give 12 × 100000 + 345 = 1200345.
                int iOffsetRoomID = (linkInstance.Id.IntegerValue * 100000);
                int iRoomID = room.Id.IntegerValue + iOffsetRoomID;

                data = mRoomQuantityDataArray.get(iRoomID) as RrxRoomQuantityData;
            }

            // New data is created only on request and gets its room and link before it is added to
            // the array.
            if (data == null && bCreateIfNotExist)
            {
                data = new RrxRoomQuantityData();
                if (data == null)
                {
                    return null;
                }

                data.Room = room;
                data.LinkInstance = linkInstance;

                mRoomQuantityDataArray.add(data);
            }

            return data;
        }

        /// <summary>
        /// Get data or create new quantity room data if it doesn't exist
        /// </summary>
        public RrxRoomQuantityData getRoomQuantityData(Room room, [MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist)
        {
            // Host-model form, without a link instance.
            return getRoomQuantityData(room, null, bCreateIfNotExist);
        }

        /// <summary>
        /// Clean all RrxRoomQuantityData if room is not in the room selection array
        /// </summary>
        public ResultStatus cleanRoomQuantityData()
        {
            int i;
            int index = 0;
            RrxRoomQuantityData roomQuantityData;
            ResultStatus res;

            // allRooms holds a sorted copy of the current selection for the membership tests and
            // is disposed when the method ends.
            using (RrxElementSortedArray allRooms = new RrxElementSortedArray())
            {
                // Walks down from the last index, so removeAt never shifts an entry not yet
                // visited.
                i = mRoomQuantityDataArray.size() - 1;

                res = allRooms.addSorted(mSelection.RoomSelection);

                // An empty room data array returns the status of sorting the selection.
                if (i < 0)
                {
                    return res;
                }
                do
                {
                    // Delete RrxRoomQuantityData if Room is not in the room selection
                    roomQuantityData = mRoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
                    // Entries whose cast gives null are kept; only data whose room is missing from
                    // the selection is removed.
                    if (roomQuantityData != null && !allRooms.find(roomQuantityData.Room, ref index))
                    {
                        mRoomQuantityDataArray.removeAt(i);
                    }

                    i--;
                }
                while (i >= 0);
            }

            // The result is the sorting status, not any removal result.
            return res;
        }

        /// <summary>
        /// Update RrxRoomQuantityData with calculation style or calculation options
        /// </summary>
        /// <parameter name="style">RrxRoomQuantityStyle</parameter>
        /// <parameter name="bUpdateArea">Update arrea calculation (without the setup data)!!!</parameter>
        public ResultStatus update(RrxRoomQuantityCalculationStyle style, [MarshalAs(UnmanagedType.U1)] bool bUpdateArea)
        {
            // style is needed only when room data is taken from another style; an area update
            // works without it.
            if ((style == null) && (bUpdateArea == false))
            {
                return ResultStatus.kNullReference;
            }

            // Taking data from a style marks this style updated and stamps its project version; an
            // area-only update changes neither.
            if (bUpdateArea == false)
            {
                mbUpdated = true;
                mProjectVersion = ProjectVersion.kRBI2012;
            }

            int i = mRoomQuantityDataArray.size() - 1;
            ResultStatus res = ResultStatus.kOk;

            using (RrxElementSortedArray allRooms = new RrxElementSortedArray())
            {
                // An empty array returns kOk, after the updated flag and version may already have
                // changed.
                if (i < 0)
                {
                    return ResultStatus.kOk; // nothing to change
                }

                // Get Room data and update it
                RrxRoomQuantityData roomQuantityData;
                RrxRoomQuantityData styleRoomQuantityData;

                do
                {

                    roomQuantityData = mRoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
                    if (roomQuantityData != null)
                    {
                        if (bUpdateArea == false)
                        {
                            // Style with new calculation data
                            styleRoomQuantityData = style.getRoomQuantityData(roomQuantityData.Room, false);
                            if (styleRoomQuantityData != null)
                            {
                                res = roomQuantityData.update(styleRoomQuantityData, false);
                            }
                        }
                        else
                        {
                            // With Room area update!
                            res = roomQuantityData.update(null, bUpdateArea);
                        }
                    }

                    i--;
                }
                while (i >= 0);

            }

            // res is the status of the last room updated, at the lowest index; later results
            // overwrite earlier failures.
            return res;
        }

        /// <summary>
        /// Update calculation options
        /// </summary>
        /// <parameter name="options">RrxCalculationOptions</parameter>
        public ResultStatus updateCalculationOptions(RrxCalculationOptions options)
        {
            // Only checks for null; non-null options return kOk and change nothing here.
            if (options == null)
            {
                return ResultStatus.kNullReference;
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Callback function for debug dialogs and log files
        /// </summary>
        /// <parameter name="stream">textstream</parameter>
        /// <returns>void</returns>
        public void listAllParameters(RrxStreamWriterText stream)
        {
            if (stream == null)
            {
                return;
            }

            // Writes one block: name, export view selection, range style, selection, template and
            // output type, then each room's data in array order.
            stream.writeBlockStart("RrxRoomQuantityCalculationStyle");

            stream.writeLine("Name: ", msName);
            mExportViewSelection.listAllParameters(stream);

            mCalculationRangeStyle.listAllParameters(stream);

            mSelection.listAllParameters(stream);

            stream.writeLine("OutputTemplate: ", msOutputTemplate);
            stream.writeLine("OutputType: ", RrxUiConvertRmq.outputTypeToString(mOutputType));

            RrxRoomQuantityData roomQuantityData;

            int i = 0;
            int size = mRoomQuantityDataArray.size();

            while (i < size)
            {
                roomQuantityData = mRoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
                if (roomQuantityData != null)
                {
                    roomQuantityData.listAllParameters(stream);
                }

                i++;
            }

            stream.writeBlockEnd("RrxRoomQuantityCalculationStyle");
        }
           
        /// <summary>
        /// Process commands
        /// </summary>
        /// <param name="processType">ProcessType</param>
        /// <param name="data">Data</param>
        /// <returns>ResultStatus</returns>
        public ResultStatus process(ProcessType processType, object data)
        {
            int i = 0;
            int size = mRoomQuantityDataArray.size();

            RrxRoomQuantityData roomQuantityData;
            // Stays kNotSet when the array is empty or holds no room data.
            ResultStatus res = ResultStatus.kNotSet;

            while (i < size)
            {
                roomQuantityData = mRoomQuantityDataArray.getAt(i) as RrxRoomQuantityData;
                if (roomQuantityData != null)
                {
                    // Every room is processed whatever the earlier results were; the return value
                    // is the last room's status.
                    res = roomQuantityData.process(processType, data);
                }

                i++;
            }

            return res;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Exposes the live array as RrxArray, so callers that add or remove entries change this
        /// style's room data directly.
        /// </summary>
        public RrxUtils.RrxArray RoomQuantityDataArray
        {
            get { return mRoomQuantityDataArray; }
        }

        public String OutputTemplate
        {
            get { return msOutputTemplate; }
            set { msOutputTemplate = value; }
        }

        public EOutputType OutputType
        {
            get { return mOutputType; }
            set { mOutputType = value; }
        }

        /// <summary>
        /// Returns the style's own selection object; the readonly field keeps the reference fixed,
        /// though its contents can change.
        /// </summary>
        public RrxRoomQuantitySelectionData Selection
        {
            get { return mSelection; }
        }

        public RrxCalculationRangeStyle CalculationRangeStyle
        {
            get { return mCalculationRangeStyle; }
        }

        public RrxViewSelectionData ExportViewSelection
        {
            get { return mExportViewSelection; }
        }

        public bool Updated
        {
            // U1 marshals the bool as one byte for interop callers; the same holds for every bool
            // accessor below.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbUpdated; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbUpdated = value; }
        }

        /// <summary>
        /// Properties for calculation
        /// </summary>
        public bool SkipCalculation
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbSkipCalculation; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbSkipCalculation = value; }
        }

        public bool IsTypeImportedAndNotUpdated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbIsTypeImportedAndNotUpdated; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbIsTypeImportedAndNotUpdated = value; }
        }

        /// <summary>
        /// The live flag object, changed in place through setFlag and op_Assign.
        /// </summary>
        public RrxBitFlag ExportToScheduleType
        {
            get { return mExportToScheduleType; }
        }

        public bool ExportToSchedule
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbExportToSchedule; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbExportToSchedule = value; }
        }

        // True if one calculation per Type
        public bool CalculationUpdated
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbCalculationUpdated; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbCalculationUpdated = value; }
        }

        // Flag if display and export 2D information from the revit model as there are curves, the outline of the room with dimensions, furniture, furniture systems
        public bool IncludeSketch
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbIncludeSketch; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbIncludeSketch = value; }
        }

        // Project Version Flag
        public ProjectVersion ProjectVersion
        {
            get { return mProjectVersion; }
            set { mProjectVersion = value; }
        }

        #endregion

        /// <summary>
        /// Order on disposal: room data emptied, then the base, then each member in turn; each step
        /// sits in a finally, so a throw in one step still runs every later one.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    cleanup();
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
                            mExportToScheduleType.Dispose();
                        }
                        finally
                        {
                            try
                            {
                                mExportViewSelection.Dispose();
                            }
                            finally
                            {
                                try
                                {
                                    mCalculationRangeStyle.Dispose();
                                }
                                finally
                                {
                                    try
                                    {
                                        mSelection.Dispose();
                                    }
                                    finally
                                    {
                                        mRoomQuantityDataArray.Dispose();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Finalizer path: members are not touched, and only the base runs.
                base.Dispose(false);
            }
        }
    }
}
