/*
 * Holds one gross floor area (GFA) entry and moves it between Revit schedule parameters, the
 * properties dialog and a contour built from the selected elements. The entry is a signed area
 * with a name, comment, level and source elements. setParameters either counts schedule items or
 * writes this entry onto a schedule tag element, creating, repositioning or deleting that tag as
 * the export flags require, then passes a child context to each custom data item. setDataToDialog
 * fills the dialog's property group with the same values, and validateData recomputes Area from a
 * wall, curtain system or curve contour. New instances come from the standard manager, and one
 * shared default instance is cached in a static field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using System.Xml.Serialization;
using Jalranix.DrxGeometry;
using Jalranix.DrxEnums;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxUtils;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using SpatialElement = Autodesk.Revit.DB.SpatialElement;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Класс, содержащий информацию о площади здания (GFA).
    /// </summary>
    [System.Runtime.InteropServices.Guid("2D8E08D5-E050-4d4f-9ACE-A0E70A887C4D")]
    public class DrxFloorAreaGFAData : DrxFloorAreaCFAData
    {
        // Производить вычитание или добавление площади
        // к общей сумме
        private YesNo mSign = YesNo.kYes;

        /// <summary>
        /// Default constructor of DrxFloorAreaGFAData.
        /// </summary>
        public DrxFloorAreaGFAData()
        {
            // Nothing is set up here; if construction throws, the object is disposed through the
            // disposing path before the exception is rethrown.
            try
            {
            }
            catch
            {
                // dispose
                Dispose(true);
                throw;
            }
        }



        /// <summary>
        /// Shared default entry for every caller in the process, filled lazily by getDefaultData
        /// and replaced by setDefaultData. It stays null when creation fails, so the next
        /// getDefaultData call tries again.
        /// </summary>
        private static DrxFloorAreaGFAData mDefaultGFAData = null;

        #region IData members

        /// <summary>
        /// Set data to the element parameter.
        /// </summary>
        /// <param name="context">Persistency context.</param>
        /// <returns>Result status.</returns>
        public override ResultStatus setParameters(DrxPersistencyContext context)
        {
            // Project resources supply localized values such as the GFA type text, while the
            // neutral-culture manager supplies the subcategory label; both must exist or nothing
            // is written.
            DrxResourceManager rm = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
            DrxResourceManager englishRm = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase, Culture.kNeutral) /* always English */;

            if (rm == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (englishRm == null)
            {
                return ResultStatus.kInvalidInput;
            }

            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }

            Element element = null;
            DrxSurfacePersistencyContext sc;
            DrxSurfacePersistencyContext childContext = null;
            // Stays kOk unless a tag count or a parameter write below reports otherwise, and it is
            // what the method returns. An export type other than counting or exporting returns kOk
            // with nothing done.
            ResultStatus status = ResultStatus.kOk;

            // Only kElementParameters contexts reach the export logic; any other persistency type
            // falls through and returns kOk.
            switch (context.Type)
            {
                case PersistencyType.kElementParameters: // create new elements
                    switch (context.Type)
                    {
                        case PersistencyType.kElementParameters: // create new elements
                            element = null;
                            sc = context as DrxSurfacePersistencyContext;
                            if (sc == null 
                                || sc.AreaCalculationType == null)
                            {
                                return ResultStatus.kInvalidInput;
                            }

                            // Counting pass: bumps the shared item counter once per entry and adds
                            // the existing tag id, if any, to the context's id array. No
                            // parameters are written in this pass.
                            if (sc.ExportToScheduleType == DrxSurfacePersistencyContext.EExportToScheduleType.kCountItems)
                            {
                                sc.ExportToScheduleItemNumber++;

                                if (!mScheduleElementId.isNull())
                                {
                                    status = sc.ElementIdArray.add(mScheduleElementId.ElementId);
                                }
                                // Leaves the inner switch; status holds the result of the id add,
                                // or kOk when there was no saved tag.
                                break;
                            }
                            else if (sc.ExportToScheduleType == DrxSurfacePersistencyContext.EExportToScheduleType.kExportData)
                            {
                                // May be null when no tag was saved yet or the id no longer
                                // resolves; the null case creates a new tag below.
                                element = mScheduleElementId.getElement();

                                // Both export flags must be set for the tag to be written;
                                // otherwise an existing tag is deleted and its id cleared.
                                if (sc.AreaCalculationType.ExportToSchedule.isSetFlag((uint)AreaBookExportToSchedule.kGenerateProjectData)
                                    && sc.AreaCalculationType.ExportToSchedule.isSetFlag((uint)AreaBookExportToSchedule.kFloorData))
                                {
                                    // flag is 1 only when Elements exists and is empty, and a null
                                    // Elements gives 0. Example: 3 elements give 0, an empty list
                                    // gives 1.
                                    int flag =
                                        Elements != null
                                            &&
                                        Elements.Count <= 0
                                            ?
                                        1
                                            :
                                        0;

                                    bool isWallOrCWArea = 
                                        flag == 0
                                            ?
                                        false
                                            :
                                        true;

                                    // A new tag is created at the context's element and its id is
                                    // stored, so the next export finds it and repositions it
                                    // instead of creating another.
                                    if (element == null)
                                    {
                                        DrxAreaTagManager.instance().createScheduleTag(
                                            sc.Element,
                                            AreaBookScheduleTagType.kFloorArea,
                                            ref element);

                                        // save element id
                                        mScheduleElementId.setElement(element);
                                    }
                                    else
                                    {
                                        // Existing tag: moved to match the context element without
                                        // saving positions, then marked as exported.
                                        DrxAreaTagManager.instance().repositionScheduleTag(
                                            sc.Element,
                                            sc.TagType,
                                            false /* not save positions */,
                                            false /* no draggable flag */,
                                            element);
                                        DrxAreaTagManager.instance().markFloorAreaScheduleTagExported(element);
                                    }

                                    // When an export algorithm is supplied, it is advanced by two
                                    // steps for each exported entry.
                                    if (sc.ExportToScheduleAlgorithm != null)
                                    {
                                        sc.ExportToScheduleAlgorithm.makeStep();
                                        sc.ExportToScheduleAlgorithm.makeStep2();
                                    }

                                    // A missing parameters manager returns kInvalidInput after the
                                    // tag has already been created or moved.
                                    DrxScheduleParametersManager psm = DrxScheduleParametersManager.instance();

                                    if (psm == null)
                                    {
                                        return ResultStatus.kInvalidInput;
                                    }

                                    // subcategory
                                    psm.setParameter(
                                        element,
                                        Parameters.kABLabel,
                                        englishRm.getString("ScheduleParamValue_AB_Subcategory_FloorArea"));

                                    // The name is written only when non-empty, so an empty name
                                    // leaves whatever the tag already holds under that parameter.
                                    if (!String.IsNullOrEmpty(Name))
                                    {
                                        // set tag value
                                        psm.setParameter(
                                            element,
                                            Parameters.kABFloorAreaName,
                                            Name);
                                    }

                                    //type 
                                    psm.setParameter(
                                             element,
                                             Parameters.kABFloorAreaType,
                                             rm.getString("ScheduleParamValue_AB_FloorAreaType_GFA"));

                                    if (!String.IsNullOrEmpty(Name))
                                    {
                                        // set comment value
                                        psm.setParameter(
                                            element,
                                            Parameters.kABFloorAreaName,
                                            Name);
                                    }

                                 // level
                                 string str = "";
                                 // The level name is written only for an entry that has a level
                                 // and at least one element; otherwise an empty string is written
                                 // to the level parameter.
                                 if (Level != null
                                        && Elements.Count > 0 )
                                 {
                                     // set wall area, revit area
                                     str = Level.Name;
                                 }

                                 psm.setParameter(
                                        element,
                                        Parameters.kABFloorAreaLevel,
                                        str);

                                    // sign
                                    string strSign;
                                    // The minus text appears only when Sign is not kYes and flag
                                    // is 0, so entries with an empty element list always show
                                    // plus. Example: Sign kNo with 3 elements gives "-".
                                    if (YesNo.kYes != Sign && flag == 0 )
                                    { 
                                        strSign = "-";
                                    }
                                    else
                                    {
                                        strSign = "+";
                                    }
                                    // set comment value
                                    psm.setParameter(
                                        element,
                                        Parameters.kABFloorAreaSign,
                                        strSign);

                                    // The written value is negated for kNo whatever flag is, so
                                    // with Sign kNo an Area of 50 is written as -50; Area itself
                                    // keeps 50.
                                    double fArea = Area;
                                    if (YesNo.kNo == Sign)
                                    {
                                        fArea = -fArea;
                                    }

                                    // set wall area, revit area
                                    status = psm.setParameter(
                                        element,
                                        Parameters.kABFloorAreaGFA,
                                        fArea);

                                    // When a comment exists, the result of writing it replaces the
                                    // area write result in status.
                                    if (!String.IsNullOrEmpty(Comment))
                                    {
                                        // set comment value
                                        status = psm.setParameter(
                                            element,
                                            Parameters.kABComments,
                                            Comment);
                                    }

                                    // export child data
                                    DrxSurfacePersistencyContext childC = new DrxSurfacePersistencyContext(context);
                                    // The child context carries the tag element and the unsigned
                                    // Area to every custom data item. It is disposed in the
                                    // finally block even if an item throws, and the items' results
                                    // do not change status.
                                    try
                                    {
                                        childContext = childC;
                                        childContext.Element = element;
                                        childContext.AdditionalData = Area;
                                        childContext.MaxSurfaceID = 2;
                                        int n = CustomDataArray.size();
                                        for (int i = 0; i < n; i++)
                                        {
                                            DrxCustomData customData = CustomDataArray.getAt(i) as DrxCustomData;

                                            if (customData != null)
                                            {
                                                customData.setParameters(childContext);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        childContext.Dispose();
                                    }
                                }
                                else if (element != null)
                                {
                                    // delete tag
                                    status = DrxUtil.deleteElement(element,
                                        false /* no dependent elements */);
                                    // Clearing the id makes the next enabled export create a fresh
                                    // tag instead of looking up the deleted one.
                                    mScheduleElementId.reset();
                                }
                            }
                            break;
                    }
                    break;
            }

            return status;
        }

        /// <summary>
        /// Set auxiliary data to dialog template.
        /// By default external data is sent to a element parameter.
        /// This function allow to send external data to a dialog by another way.
        /// </summary>
        /// <param name="context">Properties context.</param>
        /// <returns>Result status.</returns>
        public override ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            // Values written to the dialog are never flagged as modified.
            const bool modifiedFlag = false;

            if (context == null)
            {
                return ResultStatus.kInvalidInput;
            }

            DrxPropertyArrayArray paa = context.Properties;
            bool add = context.Add;

            if (paa == null)
            {
                return ResultStatus.kInvalidInput;
            }

            DrxPropertyArray pal = null;

            using (DrxPropertyParameters propertyParameters = new DrxPropertyParameters())
            {
                // The context type is switched to the GFA dialog type before any data is set. It
                // stays switched after return, and the custom data calls below also see it.
                context.Type = (int)ParametersType.kDlgGFA;
                paa.beginSetingData(this, context.Add);

                // The property group is looked up by its localized name; if the dialog has no such
                // group, only the custom data is filled.
                paa.getPropertyArray(ref pal, getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup));
                if (pal != null)
                {
                    // Set level parameter
                    int flag =
                        Elements != null
                            &&
                        Elements.Count <= 0
                            ?
                        1
                            :
                        0;

                    // true only for an entry whose element list exists and is empty; it forces the
                    // level and sign fields read-only.
                    bool isWallOrCWArea =
                        flag == 0
                            ?
                        false
                            :
                        true;

                    // Level text follows the same rule as the sign: shown only when flag is 0 and
                    // a level is set, otherwise an empty string.
                    string levelText = flag == 0
                                        && Level != null
                            ?
                        Level.Name
                            :
                        ""; // set empty space

                    propertyParameters.setStringValue(
                        levelText,
                        add,
                        isWallOrCWArea
                            ||
                        getPropertyReadOnly(DrxFloorAreaCFAData.EProperty.kLevel),
                        modifiedFlag);
                    DrxPropertyBase.setPropertyValue(getPropertyName(DrxFloorAreaCFAData.EProperty.kLevel), pal, propertyParameters);

                    // Set name parameter
                    propertyParameters.setStringValue(
                        Name,
                        add,
                        getPropertyReadOnly(DrxFloorAreaCFAData.EProperty.kName),
                        modifiedFlag);
                    DrxPropertyBase.setPropertyValue(getPropertyName(DrxFloorAreaCFAData.EProperty.kName), pal, propertyParameters);

                    string strSign;
                    // Same sign rule as the schedule export: minus only when Sign is not kYes and
                    // flag is 0.
                    if (YesNo.kYes != Sign && flag  == 0 )
                    {
                        strSign = "-";
                    }
                    else
                    {
                        strSign = "+";
                    }
                    propertyParameters.setStringValue(
                        strSign,
                        add,
                        isWallOrCWArea 
                            ||
                        getPropertyReadOnly(DrxFloorAreaCFAData.EProperty.kSign),
                        modifiedFlag);
                    DrxPropertyBase.setPropertyValue(getPropertyName(DrxFloorAreaCFAData.EProperty.kSign), pal, propertyParameters);

                    // Set Floor Area parameter
                    propertyParameters.setFloatValue(
                        Area,
                        add,
                        getPropertyReadOnly(DrxFloorAreaCFAData.EProperty.kGFA),
                        modifiedFlag, null);
                    // The unsigned Area is shown, and the sign is given only by the separate sign
                    // field.
                    DrxPropertyBase.setPropertyValue(getPropertyName(DrxFloorAreaCFAData.EProperty.kGFA), pal, propertyParameters);
                    
                    // Set comment parameter
                    propertyParameters.setStringValue(
                        Comment,
                        add,
                        getPropertyReadOnly(DrxFloorAreaCFAData.EProperty.kComment),
                        modifiedFlag);
                    DrxPropertyBase.setPropertyValue(getPropertyName(DrxFloorAreaCFAData.EProperty.kComment), pal, propertyParameters);
                }

                // Set custom data
                int n = CustomDataArray.size();
                // Custom data is filled even when the property group was not found, using the same
                // context with its changed type.
                for (int i = 0; i < n; i++)
                {
                    DrxCustomData customData = CustomDataArray.getAt(i) as DrxCustomData;

                    if (customData != null)
                    {
                        customData.setDataToDialog(context);
                    }
                }
            }

            // Returns kOk whenever the context and its property array pass the null checks.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Method is called by the 
        /// DrxProperty* class when modification is
        /// done for instance using mouse.
        /// </summary>
        /// <param name="propertyModified">Modified property.</param>
        /// <returns>Result status.</returns>
        public override ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
        {
            // Dialog edits are not applied to this entry here; the call returns kOk without
            // changing anything.
            return ResultStatus.kOk;
        }
        #endregion

        #region static method

        /// <summary>
        /// Create instance of this class.
        /// </summary>
        /// <returns>New instance.</returns>
        public static DrxFloorAreaGFAData createInstance()
        {
            // Instances are created by the current standard manager under the GFA data index
            // rather than with new. A missing manager logs a debug message and yields null.
            DrxIStandardManager dataManager = DrxAreaCalculationInternationalizationManager.instance().StandardManager;

            if (dataManager == null)
            {
                DrxUtil.dbgMessage(String.Format(
                    "{0}::createInstance; standard manager not set!",
                    typeof(DrxFloorAreaGFAData).Name));
                return null;
            }

            DrxStandardData data = null;
            dataManager.createData(ref data, (int)DrxAreaCalculationInternationalizationManager.DataIndexes.kFloorAreaGFAData);

            // The manager may hand back another type for this index; anything that is not a
            // DrxFloorAreaGFAData is logged as a failure and yields null.
            DrxFloorAreaGFAData data2 = data as DrxFloorAreaGFAData;
            if (data2 == null)
            {
                DrxUtil.dbgMessage(String.Format(
                    "{0}::createInstance; failed!",
                    typeof(DrxFloorAreaGFAData).Name));
                return null;
            }

            return data2;
        }

        /// <summary>
        /// Returns the default data.
        /// </summary>
        /// <returns></returns>
        public static DrxFloorAreaGFAData getDefaultData()
        {
            // The first call creates the shared default. A null result is not cached, so later
            // calls retry the creation.
            if (mDefaultGFAData == null)
            {
                mDefaultGFAData = createInstance();
            }

            return mDefaultGFAData;
        }

        /// <summary>
        /// Set the default data.
        /// </summary>
        /// <param name="data">Default generated floor area.</param>
        public static void setDefaultData(DrxFloorAreaGFAData data)
        {
            // Replaces the shared default for all later getDefaultData calls. Passing null makes
            // the next call create a new one.
            mDefaultGFAData = data;
        }
        #endregion

        #region public member functions

        /// <summary>
        /// Validate data parameters.
        /// </summary>
        /// <returns>Result status.</returns>
        public ResultStatus validateData()
        {
            ResultStatus status = ResultStatus.kOk;
            List<DrxGeRing> contourRingList;
            DrxGeRing validatedContour = null;
            ElementArray contourCurves = null;

            // At least one element and a resolvable level are required; these early failures leave
            // the previous mValidatedContour untouched.
            if (mElements.Size == 0)
            {
                return ResultStatus.kNoSelection;
            }

            if (mLevel.getElement() == null)
            {
                return ResultStatus.kNoSelection;
            }

            ElementArray selElements = new ElementArray();

            validatedContour = null;
            // From here on, every failure leaves mValidatedContour null, and it is set again only
            // after a contour is found.
            mValidatedContour = null;

            // The first element picks the detection path. The wall test is an exact type match, so
            // only Wall and CurtainSystem themselves take it, while the curve test accepts any
            // subclass of ModelCurve or DetailCurve.
            if (mElements[0].GetType() == typeof(Wall)
                ||
                mElements[0].GetType() == typeof(CurtainSystem))
            {
                Element element = mElements[0];

                if (element == null)
                {
                    return ResultStatus.kNoSelection;
                }

                // The wall path passes only the first element to contour detection.
                if (DrxContourDetectionManager.instance().detectWallCountour(element, selElements, ref validatedContour)
                    != ResultStatus.kOk)
                {
                    return ResultStatus.kNoSelection;
                }
            }
            else if (mElements[0].GetType().IsSubclassOf(typeof(ModelCurve))
                ||
                mElements[0].GetType().IsSubclassOf(typeof(DetailCurve)))
            {

                // One curve: contour detection starts from that curve alone and is given the room
                // manager base instance.
                if (mElements.Size == 1)
                {
                    if (DrxContourDetectionManager.instance().detectCurveCountour(
                        mElements[0],
                        selElements,
                        ref validatedContour,
                        DrxRoomManagerBase.instanceBase())
                            !=
                        ResultStatus.kOk)
                    {
                        return ResultStatus.kNoSelection;
                    }
                }
                else
                {
                    // Several curves: all are converted and filtered into candidate contours. The
                    // result is accepted only if exactly one ring remains and it is closed and
                    // valid, so two separate loops give kNoSelection.
                    List<ElementArray> contours = new List<ElementArray>();

                    contourRingList = new List<DrxGeRing>();

                    contourCurves = new ElementArray();

                    try
                    {
                        status = mElements.convertToElementArray(contourCurves);

                        // filter contours
                        if (DrxContourDetectionManager.instance().filterCurveCountours(
                            contourCurves,
                            contours,
                            contourRingList) != ResultStatus.kOk)
                        {
                            return ResultStatus.kNoSelection;
                        }

                        // use filtered contour only if it is single, closed and a valid ring
                        if (contourRingList.Count == 1
                            && contourRingList[0].isClosed()
                            && contourRingList[0].isValidRing())
                        {
                            validatedContour = contourRingList[0];
                        }
                    }
                    finally
                    {
                        // The temporary curve array is disposed on every exit, including the early
                        // return inside the try block.
                        contourCurves.Dispose();
                    }
                }
            }

            // A failed conversion status is returned here even when filtering succeeded.
            if (status != ResultStatus.kOk)
            {
                return status;
            }

            // Any other first-element type, or a path that found no ring, ends here with
            // kNoSelection.
            if (validatedContour == null)
            {
                return ResultStatus.kNoSelection;
            }

            // Area and the stored contour change together, and only when validation succeeds.
            Area = validatedContour.Area;
            mValidatedContour = validatedContour;

            return status;
        }

        /// <summary>
        /// Get/set operation on member variable.
        /// </summary>
        public YesNo Sign
        {
            get { return mSign; }
            set { mSign = value; }
        }

        private void releaseManagedResources()
        {
        }

        // Override the Dispose method to
        // explictly free managed resource
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Finalizer path: only the base class is called, and this class releases nothing.
            if (!disposing)
            {
                base.Dispose(disposing);
                return;
            }
            // dispose of managed resources
            try
            {
                // The finally block makes the base dispose run even if releasing this class's
                // resources throws.
                releaseManagedResources();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        #endregion
    }
}
