/*
 * Holds a room's DIN 277 2016 category values (an area type text, an NRA subdivision text and a
 * regular or special enclosure case) and moves them between this object and property dialogs.
 * createProperties builds the dialog entries for one of three layouts, chosen by the context type:
 * room edit, NFA, or any other type, which uses the room assignment group. setDataToDialog writes
 * the three fields into those entries and getDataFromDialog reads them back; both look the groups
 * up by name and skip a group that is not there, so createProperties must first run for the same
 * context type. Two static converters map the enclosure between its resource text and the
 * RoomEnclosure value. createNew and copyFrom let callers duplicate an instance, and mDefaultData
 * is a shared instance holding the constructor defaults.
 */
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using System;
using System.Runtime.InteropServices;
using Jalranix.DrxUtils;
using Jalranix.DrxData.DrxProperties;

namespace Jalranix.DrxData.DrxDeu
{
    /// <summary>
    /// Implementation of Deutschland UI Categary Data DIN277 2016 in Room Editor
    /// </summary>
    [GuidAttribute("5DF0F023-B156-4383-932E-0F624D0BF163")]
    public class DrxDeuRoomCategoryDataDIN277_2016 : DrxCustomData
    {
        /// <summary>
        /// Shared instance created during type initialization, so building it runs the constructor
        /// and its resource manager lookup once.
        /// </summary>
        public static DrxDeuRoomCategoryDataDIN277_2016 mDefaultData = new DrxDeuRoomCategoryDataDIN277_2016();

        /// <summary>
        /// The fields are given empty strings and the regular case before the resource lookup, so
        /// an instance is still usable when no resource manager is available. Both string fields
        /// then receive the same resource text keyed DEFAULT_ASSIGNMENTS_NOT_DEFINED.
        /// </summary>
        public DrxDeuRoomCategoryDataDIN277_2016() : base()
        {
            mAreaTypeDIN277_2016 = string.Empty;
            mNRASubdivisionDIN277_2016 = string.Empty;
            mRoomEnclosure = RoomEnclosure.kRegularCaseR;

            // When the area calculation resource manager is unavailable, the constructor returns
            // early and the two strings stay empty.
            DrxResourceManager assignmentCople = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (assignmentCople == null)
            {
                return;
            }

            mAreaTypeDIN277_2016 = assignmentCople.getString("DEFAULT_ASSIGNMENTS_NOT_DEFINED");
            mNRASubdivisionDIN277_2016 = assignmentCople.getString("DEFAULT_ASSIGNMENTS_NOT_DEFINED");
        }

        /// <summary>
        /// Returns -10 for any argument and any context without inspecting obj.
        /// </summary>
        public override int CompareTo(object obj, int context)
        {
            return -10;
        }

        /// <summary>
        /// Same fixed result as the context overload: -10 whatever obj is.
        /// </summary>
        public override int CompareTo(object obj)
        {
            return -10;
        }

        /// <summary>
        /// Gets the data ID.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The data ID.</returns>
        public override object getDataId(int context)
        {
            // No identifier is produced for this data; the result is null for every context value.
            return null;
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public override object createNew()
        {
            // Returns a fresh instance holding the constructor defaults, not the current values;
            // callers that need a duplicate follow this with copyFrom.
            return new DrxDeuRoomCategoryDataDIN277_2016();
        }

        /// <summary>
        /// Copies the data from the provided object.
        /// </summary>
        /// <param name="obj">The data object.</param>
        /// <param name="context">The context.</param>
        public override void copyFrom(object obj, int context)
        {
            // The cast yields null when obj is not this type, in which case only the base class
            // state is copied.
            DrxDeuRoomCategoryDataDIN277_2016 retVal = obj as DrxDeuRoomCategoryDataDIN277_2016;

            // Base state is copied first, whatever the type of obj, and the three DIN 277 fields
            // are copied afterwards only on a successful cast.
            base.copyFrom(obj, context);
            if (retVal != null)
            {
                mAreaTypeDIN277_2016 = retVal.mAreaTypeDIN277_2016;
                mNRASubdivisionDIN277_2016 = retVal.mNRASubdivisionDIN277_2016;
                mRoomEnclosure = retVal.mRoomEnclosure;
            }
        }

        /// <summary>
        /// Creates the properties.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>Task status.</returns>
        public override ResultStatus createProperties(DrxPropertiesContext context)
        {
            // A null context or a null property collection returns kInvalidInput before any group
            // is created.
            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }

            DrxPropertyArrayArray props = context.Properties;
            if (props == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // Implementation of Drx Resource String Properties
            DrxPropertyArray createdPropertyArrayArray = null;
            // The pick list holds the regular and special enclosure texts in that order. The using
            // block disposes it on every return path, including the early ones.
            using (DrxArray picklistDrxArray = new DrxArray()) 
            {
                // A missing resource manager returns kInvalidInput for every dialog type, even the
                // room edit type, whose branch does not use this pick list.
                DrxResourceManager drxProjectRM = DrxResourceManagerProvider.getResourceManager(Jalranix.DrxEnums.Modules.kAreaCalculationInternational);
                if (drxProjectRM == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                picklistDrxArray.add(drxProjectRM.getString("ParamRoomAssignmentsEnclosureRegularCaseRDIN277-2016")); // no localization required, as qant relies on it.
                picklistDrxArray.add(drxProjectRM.getString("ParamRoomAssignmentsEnclosureSpecialCaseSDIN277-2016")); // no localization required, as qant relies on it.                    
                // The context type chooses the layout: the room edit dialog, the NFA dialog, or,
                // for any other value, the room assignment group.
                ParametersType paramType = (ParametersType)context.Type;

                // room assignments
                if (paramType == ParametersType.kDlgRoomEdit)
                {
                    // Pick lists provided by the room edit context.
                    DrxArray enclosureList = null;
                    // The lists stay null unless the context is the room edit specialization, so
                    // the string list properties are then created with null lists.
                    DrxArray areaTypeList = null;
                    DrxArray nraSubdivisionList = null;
                    DrxPropertiesContextDeuRoomEdit contextRoomEdit = context as DrxPropertiesContextDeuRoomEdit;
                    if (contextRoomEdit != null)
                    {
                        enclosureList = contextRoomEdit.RoomEnclosure;
                        areaTypeList = contextRoomEdit.AreaTypeDIN277_2016;
                        nraSubdivisionList = contextRoomEdit.NRASubdivisionDIN277_2016;
                    }

                    // create group
                    props = context.Properties;
                    if (props == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    /* Add Enclosure as Property */
                    // Get the Group Data of Category_Group GUI_Group_001.
                    DrxPropertyArray roomCategory = null;
                    // The room category group is looked up by its display name and created at the
                    // end of the collection only when it is absent.
                    props.getPropertyArray(ref roomCategory, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatRoom));
                    if (roomCategory == null)
                    {
                        props.createPropertyArray(ref roomCategory, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatRoom), props.size());
                    }

                    if (roomCategory != null)
                    {
                        // Get the GUI_Group_Index where Enclosure Entry would be Inserted.
                        int GUI_Group_Index = roomCategory.size();

                        // The enclosure entry is appended after the entries the room group already
                        // holds, since the index equals the group's current size.
                        DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditEnclosure), roomCategory, GUI_Group_Index, enclosureList, false);
                    }

                    // Subgroup
                    // update indexes
                    for (int i = 0, n = props.size(); i < n; ++i)
                    {
                        // Groups whose Index is 2 or higher move down by 2, which frees the slot
                        // at index 2 for the DIN 277 group created next. For example, groups at 0,
                        // 1, 2 and 3 end up at 0, 1, 4 and 5.
                        createdPropertyArrayArray = props.getAt(i) as DrxPropertyArray;
                        if (createdPropertyArrayArray != null)
                        {
                            if (createdPropertyArrayArray.Index >= 2)
                            {
                                createdPropertyArrayArray.Index += 2;
                            }
                        }
                    }

                    // create group
                    props.createPropertyArray(ref createdPropertyArrayArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCat_DIN277_2016), 2);
                    // Returning kOk here ends the method quietly when no group could be created,
                    // and no DIN 277 entries are added.
                    if (createdPropertyArrayArray == null)
                    {
                        return ResultStatus.kOk;
                    }
                    // Area type goes into the first free slot of the new group and NRA subdivision
                    // into the slot after it. With an empty group these are 0 and 1.
                    int index0 = createdPropertyArrayArray.size(); // also first free index
                    int index = index0; // also first free index
                    DrxPropertyStringList areaTypeProp;
                    areaTypeProp = DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditAreaTypeDIN277_2016), createdPropertyArrayArray, index0, areaTypeList, false) as DrxPropertyStringList;
                    if (areaTypeProp != null)
                    {
                        // Users may type an area type that is not in the list, in addition to
                        // choosing an entry from it.
                        areaTypeProp.AddNewStringEntry = true;
                    }
                    index++; // also next free index
                    DrxPropertyStringList propAssignment;
                    propAssignment = DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditNRASubdivisionDIN277_2016), createdPropertyArrayArray, index, nraSubdivisionList, false) as DrxPropertyStringList;
                    if (propAssignment == null)
                    {
                        // If the NRA subdivision property is not a string list, the method still
                        // reports kOk without setting the flag.
                        return ResultStatus.kOk;
                    }
                    propAssignment.AddNewStringEntry = true;
                }
                else if (paramType == ParametersType.kDlgNFA)
                {
                    // NFA layout: one group appended at the end of the collection, with the three
                    // entries placed at indexes 4, 5 and 6 inside it.
                    DrxPropertyArray createdPropertyArray = null;

                    // create room enclosure group
                    int size = props.size();
                    props.createPropertyArray(ref createdPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAPropertyGroup), size);
                    if (createdPropertyArray == null)
                    {
                        return ResultStatus.kOk;
                    }

                    // Subgroup
                    // update indexes
                    for (int i = 0, n = createdPropertyArray.size(); i < n; ++i)
                    {
                        // Entries in the group with Index 4 or higher are shifted by 5, so an
                        // entry at 4 moves to 9 and slots 4 to 6 become free for the entries
                        // created below.
                        DrxPropertyBase propCurr = createdPropertyArray.getAt(i) as DrxPropertyBase;
                        if (propCurr != null)
                        {
                            if (propCurr.Index >= 4)
                            {
                                propCurr.Index += 5;
                            }
                        }
                    }

                    // Enclosure parameter edit
                    DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAEnclosure), createdPropertyArray, 4, picklistDrxArray, false);

                    // area type
                    DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAAreaTypeDIN277_2016), createdPropertyArray, 5, false);

                    // Nra subdivision
                    DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFANRASubdivisionDIN277_2016), createdPropertyArray, 6, false);
                }
                else
                {
                    // Layout for every other context type: the room assignment group at the end,
                    // with its entries at indexes 2, 3 and 4.
                    DrxPropertyArray createdPropertyArray = null;
                    // create room enclosure group
                    int propertyIndex = context.Properties.size();

                    props.createPropertyArray(ref createdPropertyArray, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentGroup), propertyIndex);
                    if (createdPropertyArray == null)
                    {
                        return ResultStatus.kOk;
                    }

                    // Subgroup
                    // update indexes
                    for (int i = 0, n = createdPropertyArray.size(); i < n; ++i)
                    {
                        // Entries with Index 2 or higher are shifted by 4, so one at 2 moves to 6
                        // and slots 2 to 4 are left for enclosure, area type and NRA subdivision.
                        DrxPropertyBase propCurr = createdPropertyArray.getAt(i) as DrxPropertyBase;
                        if (propCurr != null)
                        {
                            if (propCurr.Index >= 2)
                            {
                                propCurr.Index += 4;
                            }
                        }
                    }
                    // Enclosure parameter edit
                    DrxPropertyStringList.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentEnclosure), createdPropertyArray, 2, picklistDrxArray, false);

                    // area type
                    DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentAreaTypeDIN277_2016), createdPropertyArray, 3, false);

                    // Nra subdivision
                    DrxPropertyString.createProperty(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentNRASubdivisionDIN277_2016), createdPropertyArray, 4, false);
                }

                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Sets the data to the edit dialog.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>Task status.</returns>
        public override ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            // One parameter object is reused for every value written. Its string is replaced
            // before each setPropertyValue call, and it is disposed when the method returns.
            using (DrxPropertyParameters pString = new DrxPropertyParameters())
            {
                if (context == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                DrxPropertyArrayArray props = context.Properties;
                // The context's Add flag is passed as the second argument of every setStringValue
                // call in all three branches.
                bool add = context.Add;

                if (props == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                ParametersType paramType = (ParametersType)context.Type;

                // room assignments
                if (paramType == ParametersType.kDlgRoomEdit)
                {
                    DrxPropertyArray roomProp = null;
                    // If the room category group is missing, only the enclosure is skipped; the
                    // method still goes on to the DIN 277 group.
                    props.getPropertyArray(ref roomProp, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatRoom));
                    if (roomProp != null)
                    {
                        string NRAEnclosure = null;
                        // Only this branch returns the conversion status, so a missing resource
                        // manager stops the room edit dialog before anything is written.
                        ResultStatus rslt = convertRoomEnclosureToString(mRoomEnclosure, ref NRAEnclosure);
                        if (rslt != ResultStatus.kOk)
                        {
                            return rslt;
                        }
                        pString.setStringValue(NRAEnclosure, add, false, false);
                        DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditEnclosure), roomProp, pString);
                    }


                    // roomProp is reused for the second lookup. When the DIN 277 group is absent
                    // the method returns kOk with only the enclosure set.
                    props.getPropertyArray(ref roomProp, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCat_DIN277_2016));
                    if (roomProp == null)
                    {
                        return ResultStatus.kOk;
                    }
                    // Area Type
                    pString.setStringValue(mAreaTypeDIN277_2016, add, false, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditAreaTypeDIN277_2016), roomProp, pString);


                    // NRA Subdivision
                    pString.setStringValue(mNRASubdivisionDIN277_2016, add, false, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditNRASubdivisionDIN277_2016), roomProp, pString);
                }
                else if (paramType == ParametersType.kDlgNFA)
                {
                    DrxPropertyArray NFAProp = null;
                    props.getPropertyArray(ref NFAProp, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAPropertyGroup));
                    if (NFAProp == null)
                    {
                        return ResultStatus.kOk;
                    }

                    // When ExtraData is set, it is unboxed as a bool and controls the third
                    // argument of the enclosure value only; any other boxed type makes the cast
                    // throw InvalidCastException.
                    bool bUpdate = true;
                    if (context.ExtraData != null)
                    {
                        bUpdate = (bool)context.ExtraData;
                    }

                    // Add RoomEnclosure Property to NFAProp
                    string NRAEnclosure = null;
                    // The conversion status is not examined in this branch; NRAEnclosure stays
                    // null if the resource manager is missing.
                    convertRoomEnclosureToString(mRoomEnclosure, ref NRAEnclosure);
                    pString.setStringValue(NRAEnclosure, add, bUpdate, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAEnclosure), NFAProp, pString);

                    // Area Type
                    pString.setStringValue(mAreaTypeDIN277_2016, add, true, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAAreaTypeDIN277_2016), NFAProp, pString);

                    // Nra Subdivision
                    pString.setStringValue(mNRASubdivisionDIN277_2016, add, true, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFANRASubdivisionDIN277_2016), NFAProp, pString);
                }
                else
                {
                    DrxPropertyArray assignmentsProp = null;
                    // Any other context type writes into the room assignment group, with false as
                    // the third argument for all three values.
                    props.getPropertyArray(ref assignmentsProp, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentGroup));
                    if (assignmentsProp == null)
                    {
                        return ResultStatus.kOk;
                    }

                    string NRAEnclosure = null;
                    // As in the NFA branch, the conversion result is not checked here before the
                    // value is set.
                    convertRoomEnclosureToString(mRoomEnclosure, ref NRAEnclosure);
                    pString.setStringValue(NRAEnclosure, add, false, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentEnclosure), assignmentsProp, pString);

                    // Area Type
                    pString.setStringValue(mAreaTypeDIN277_2016, add, false, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentAreaTypeDIN277_2016), assignmentsProp, pString);

                    // Nra Subdivision
                    pString.setStringValue(mNRASubdivisionDIN277_2016, add, false, false);
                    DrxPropertyBase.setPropertyValue(DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentNRASubdivisionDIN277_2016), assignmentsProp, pString);
                }

                return ResultStatus.kOk;
            }
        }

        /// <summary>
        /// Gets the data from the edit dialog.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>Task status.</returns>
        public override ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            //Check null
            if (context == null)
            {
                // Null input is reported as kInvalidInput; every other path returns kOk, even when
                // no group or property was found.
                return ResultStatus.kInvalidInput;
            }

            DrxPropertyArrayArray props = context.Properties;
            if (props == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // init data
            DrxPropertyArray propertyParameters = null;
            // The same str variable receives each value read. A field is overwritten only when its
            // read returns kOk, so a failed read leaves that field as it was.
            string str = string.Empty;

            ParametersType paramType = (ParametersType)context.Type;
            // The room edit branch converts into this local and then assigns mRoomEnclosure; the
            // other branches convert directly into the field. Text that matches neither case sets
            // the default enum value either way.
            RoomEnclosure enc = default(RoomEnclosure);

            if (paramType == ParametersType.kDlgRoomEdit)
            {
                // In the room edit layout the enclosure lives in the room category group and the
                // other two values in the separate DIN 277 group, so two lookups are needed.
                props.getPropertyArray(ref propertyParameters, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCatRoom));
                if ((propertyParameters != null)
                     && (DrxPropertyStringList.getPropertyValue(ref str, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditEnclosure), propertyParameters) == ResultStatus.kOk))
                {
                    convertStringToRoomEnclosure(str, ref enc);
                    mRoomEnclosure = enc;
                }

                props.getPropertyArray(ref propertyParameters, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditCat_DIN277_2016));
                if (propertyParameters != null)
                {

                    if (DrxPropertyStringList.getPropertyValue(ref str, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditAreaTypeDIN277_2016), propertyParameters) == ResultStatus.kOk)
                    {
                        mAreaTypeDIN277_2016 = str;
                    }

                    if (DrxPropertyStringList.getPropertyValue(ref str, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomEditNRASubdivisionDIN277_2016), propertyParameters) == ResultStatus.kOk)
                    {
                        mNRASubdivisionDIN277_2016 = str;
                    }
                }
            }
            else if (paramType == ParametersType.kDlgNFA)
            {
                // Only the enclosure is read back from the NFA group; the area type and NRA
                // subdivision entries shown there do not change the fields.
                props.getPropertyArray(ref propertyParameters, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAPropertyGroup));
                if ((propertyParameters != null)
                     && (DrxPropertyStringList.getPropertyValue(ref str, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kNFAEnclosure), propertyParameters) == ResultStatus.kOk))
                {
                    convertStringToRoomEnclosure(str, ref mRoomEnclosure);
                }
            }
            else
            {
                // Here area type and NRA subdivision are read through DrxPropertyString, matching
                // the plain string properties createProperties adds in this layout.
                props.getPropertyArray(ref propertyParameters, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentGroup));
                if (propertyParameters != null)
                {
                    if (DrxPropertyStringList.getPropertyValue(ref str, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentEnclosure), propertyParameters) == ResultStatus.kOk)
                    {
                        convertStringToRoomEnclosure(str, ref mRoomEnclosure);
                    }

                    if (DrxPropertyString.getPropertyValue(ref str, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentAreaTypeDIN277_2016), propertyParameters) == ResultStatus.kOk)
                    {
                        mAreaTypeDIN277_2016 = str;
                    }

                    if (DrxPropertyString.getPropertyValue(ref str, DrxUiStringResources.getString(DrxUiStringResources.EStrings.kRoomAssignmentNRASubdivisionDIN277_2016), propertyParameters) == ResultStatus.kOk)
                    {
                        mNRASubdivisionDIN277_2016 = str;
                    }
                }
            }

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Property has been changed by user.
        /// </summary>
        /// <param name="propertyModified">The property modified.</param>
        /// <returns>Task status.</returns>
        /// <remarks>This plugin does not depend on the changed property.</remarks>
        public override ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
        {
            // The modified property must have a parent, a grandparent, and a DataGridView on the
            // grandparent; any missing link returns kInvalidInput.
            if (propertyModified == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (propertyModified.Parent == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (propertyModified.Parent.Parent == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (propertyModified.Parent.Parent.DataGridView == null)
            {
                return ResultStatus.kInvalidInput;
            }

            // With the checks passed the result is kOk. getPropertyGroupName returns null in this
            // class, so the value stored here is null.
            string CategoryRoomAssignmentGroup = getPropertyGroupName();

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Retrieve a parameter value for the given parameter type.
        /// </summary>
        /// <param name="parameterType">Parameter type.</param>
        /// <param name="parameterValue">Parameter value. Caller is responsible for casting to correct type.</param>
        /// <returns>Task status.</returns>
        public ResultStatus importParameter(int parameterType, object parameterValue)
        {
            // Always reports kNotModified; neither argument is read and no field changes.
            return ResultStatus.kNotModified; // do nothing
        }

        /// <summary>
        /// Plain accessor with no checks; null or any text is stored as given.
        /// </summary>
        public string AreaTypeDIN277_2016
        {
            get { return mAreaTypeDIN277_2016; }
            set { mAreaTypeDIN277_2016 = value; }
        }

        public string NRASubdivisionDIN277_2016
        {
            get { return mNRASubdivisionDIN277_2016; }
            set { mNRASubdivisionDIN277_2016 = value; }
        }
        /// <summary>
        /// Plain accessor; setting it changes which text convertRoomEnclosureToString produces for
        /// the dialogs.
        /// </summary>
        public RoomEnclosure RoomEnclosure
        {
            get { return mRoomEnclosure; }
            set { mRoomEnclosure = value; }
        }

        /// <summary>
        /// Holds the area type text. It is set by the constructor, copyFrom, this property and
        /// getDataFromDialog in the room edit layout and in the layout for other context types.
        /// </summary>
        private string mAreaTypeDIN277_2016;
        private string mNRASubdivisionDIN277_2016;
        /// <summary>
        /// Holds the enclosure case, which every dialog layout shows as one of the two resource
        /// texts.
        /// </summary>
        private RoomEnclosure mRoomEnclosure;


        /// <summary>
        /// Maps kSpecialCaseS to the special case text and every other value to the regular case
        /// text. The text comes from the area calculation resource manager, and the result is
        /// kInvalidInput, with toStr unchanged, when that manager is missing.
        /// </summary>
        public static ResultStatus convertRoomEnclosureToString(RoomEnclosure fromRoomEnclosure, ref string toStr)
        {
            DrxResourceManager resMn = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
            if (resMn == null)
            {
                return ResultStatus.kInvalidInput;
            }
            if (fromRoomEnclosure == RoomEnclosure.kSpecialCaseS)
            {
                 toStr = resMn.getString("ParamRoomAssignmentsEnclosureSpecialCaseSDIN277-2016");
            }
            else
            {
                toStr = resMn.getString("ParamRoomAssignmentsEnclosureRegularCaseRDIN277-2016");
            }           
           
            return ResultStatus.kOk;
        }


        /// <summary>
        /// Tries the enclosure texts of each Culture from kGerman up to, but not including,
        /// kNeutral, in order of their underlying values, and stops at the first exact match. When
        /// no culture matches, the result keeps the default enum value and the method still returns
        /// kOk.
        /// </summary>
        public static ResultStatus convertStringToRoomEnclosure(string fromStr, ref RoomEnclosure toRoomEnclosure)
        {

            toRoomEnclosure = default(RoomEnclosure);
            Culture cultureLang = Culture.kGerman; 
            do
            {
                // These texts come from the kDrxBase_Project project resources for the culture
                // being tried, not from the area calculation manager used by
                // convertRoomEnclosureToString.
                DrxResourceManager resMn = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project, DrxUtil.getCommonAssembly(), cultureLang);
                if (resMn == null)
                {
                    return ResultStatus.kInvalidInput;
                }

                // The null check runs inside the loop after the resource lookup, so a missing
                // first resource manager returns kInvalidInput even when fromStr is also null.
                if (fromStr == null)
                {
                    return ResultStatus.kInvalidInput;
                }
                // string.CompareTo returns 0 only for equal text. The regular case is tested
                // before the special case for each culture.
                if (fromStr.CompareTo(resMn.getString("ParamRoomAssignmentsEnclosureRegularCaseRDIN277-2016")) == 0)
                {
                    toRoomEnclosure = RoomEnclosure.kRegularCaseR;
                    break;
                }
                
                if (fromStr.CompareTo(resMn.getString("ParamRoomAssignmentsEnclosureSpecialCaseSDIN277-2016")) == 0)
                {
                    toRoomEnclosure = RoomEnclosure.kSpecialCaseS;
                    break;
                }
                // Incrementing the enum moves to the next Culture value; the loop ends when that
                // value reaches kNeutral.
                cultureLang++;
            }
            while (cultureLang < Culture.kNeutral);


            return ResultStatus.kOk;
        }

        /// <summary>
        /// Returns null; onPropertyModified is its only caller in this class.
        /// </summary>
        protected string getPropertyGroupName()
        {
            return null; //do nothing in this file
        }
    }
}
