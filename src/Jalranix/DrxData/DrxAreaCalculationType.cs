/*
 * Holds one area calculation type of a project dictionary: output type, output format and Excel
 * template, the room and room group selection, six subarea detection and contour flags and the
 * schedule export bits. createNew, copyFrom and mDefaultData let the dictionary make and copy
 * items. A page of the area calculation dialog is built by createProperties, filled by
 * setDataToDialog and read back by getDataFromDialog; all three find groups and rows by localized
 * resource names, so they must use the same keys in the same groups. setParameters and
 * getParameters either store the settings in a parameter buffer, in one fixed order that both
 * sides share, or, for a schedule context, export the selection's rooms, room groups and sub-areas
 * row by row.
 */
using System;
using System.Runtime.InteropServices;

using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUi;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
    /// <summary>
    /// An item of the area calculation type dictionary: what a calculation puts out (output type),
    /// in which form (output format and template), which rooms and room groups it takes
    /// (selection) and what it exports to schedules.
    /// </summary>
    public class DrxAreaCalculationType : DrxDictionaryItemData, DrxIDataProperties
    {
        /// <summary>
        /// The enum values index sOutputFormats, and getDataFromDialog turns the chosen text back
        /// into an enum by that index, so the order of both must stay the same.
        /// </summary>
        public enum EOutputFormat
        {
            kExcel = 0,
            kCSV = 1,
            kQTO = 2
        }

        /// <summary>The default item new dictionary items are copied from.</summary>
        public static DrxAreaCalculationType mDefaultData = new DrxAreaCalculationType();

        /// <summary>
        /// Written to and read from the buffer as an int.
        /// </summary>
        private EOutputType mOutputType;
        private EOutputFormat mOutputFormat;
        /// <summary>
        /// Stored in a buffer as three strings: display name, path and extension; a null template
        /// is written as three empty strings.
        /// </summary>
        private DrxFileInfo mOutputTemplate;
        /// <summary>
        /// Readonly: copyFrom and getParameters change this object in place rather than replacing
        /// it, so the reference handed out by Selection stays valid.
        /// </summary>
        private readonly DrxAreaCalculationSelectionData mSelection;
        /// <summary>Export-to-schedule flags; bit 0 switches the export on.</summary>
        private readonly DrxBitFlag mExportToSchedule;
        /// <summary>The subareas looked for (under stairs, under the roof, niches) and the contours drawn of them.</summary>
        private bool mbDetectUnderStair, mbDetectUnderRoof, mbDetectNiche, mbStairContours, mbRoofContours, mbNicheContours;

        /// <summary>
        /// A new item produces room output in Excel format using the Standard.xltx template from
        /// the add-in's folder, with an empty selection; every detection and contour flag starts
        /// false.
        /// </summary>
        public DrxAreaCalculationType()
        {
            mOutputType = EOutputType.kRoom;
            mOutputFormat = EOutputFormat.kExcel;
            // The plain template shipped beside the add-in.
            mOutputTemplate = new DrxFileInfo("Standard.xltx", DrxUtilDb.getRevitExtendedApplicationPath() + "Standard.xltx", ".xltx");
            mSelection = new DrxAreaCalculationSelectionData();
            mExportToSchedule = new DrxBitFlag(32u);
        }

        /// <summary>
        /// The default item takes its name from the resources of the current UI language, so it is
        /// made again whenever a command starts.
        /// </summary>
        public static void recreateDefaultData()
        {
            // The item is fully built, name included, before it replaces mDefaultData, so the
            // field never holds an item without its localized name.
            DrxAreaCalculationType defaultData = new DrxAreaCalculationType();
            defaultData.msName = DrxUiStringResources.getString(DrxUiStringResources.EStrings.kAreaCalculationType_DefaultDictionaryItemName);
            mDefaultData = defaultData;
        }

        public override object createNew()
        {
            return new DrxAreaCalculationType();
        }

        /// <summary>
        /// The base part is copied first; when obj is not an area calculation type, only that base
        /// part is taken over.
        /// </summary>
        public override void copyFrom(object obj, int context)
        {
            base.copyFrom(obj, context);
            DrxAreaCalculationType source = obj as DrxAreaCalculationType;
            if (source == null)
            {
                return;
            }
            mOutputType = source.mOutputType;
            mOutputFormat = source.mOutputFormat;
            mOutputTemplate = source.mOutputTemplate;
            // The selection and the bit flags are copied into this item's own objects instead of
            // sharing the source's.
            mSelection.copyFrom(source.mSelection);
            mExportToSchedule.op_Assign(source.mExportToSchedule);
            mbDetectUnderStair = source.mbDetectUnderStair;
            mbDetectUnderRoof = source.mbDetectUnderRoof;
            mbDetectNiche = source.mbDetectNiche;
            mbStairContours = source.mbStairContours;
            mbRoofContours = source.mbRoofContours;
            mbNicheContours = source.mbNicheContours;
        }

        #region Properties of the area calculation dialog

        // The type's page of the area calculation dialog: the groups and rows its dialog looks up
        // by name (selection, range, visual representation, project data, output).

        private static readonly string[] sGenerateFlags = { "AreaCalculationType_PropGenerateProjectData", "AreaCalculationType_PropGenerateRoom",
            "AreaCalculationType_PropGenerateSubroom", "AreaCalculationType_PropGenerateRoomgroup", "AreaCalculationType_PropGenerateFloorArea" };
        /// <summary>
        /// Position i is the display text of EOutputFormat value i: kExcel 0, kCSV 1, kQTO 2.
        /// </summary>
        private static readonly DrxUiStringResources.EStrings[] sOutputFormats = { DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputTypeExcel,
            DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputTypeCSV, DrxUiStringResources.EStrings.kAreaCalculationType_PropOutputTypeQTO };

        /// <summary>
        /// Every group and row label comes from the area calculation resources, and the labels
        /// double as lookup keys for setDataToDialog and getDataFromDialog.
        /// </summary>
        private static string res(string key)
        {
            return DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational).getString(key);
        }

        /// <summary>
        /// A snapshot in sFlagNames order, which is also the order setParameters writes and
        /// getParameters reads; changing the array leaves the fields untouched.
        /// </summary>
        private bool[] flags()
        {
            return new[] { mbDetectUnderStair, mbDetectUnderRoof, mbDetectNiche, mbStairContours, mbRoofContours, mbNicheContours };
        }

        /// <summary>
        /// The first three rows belong to the Range group and the last three to the Visual
        /// Representation group; index i matches flags() and the if-chain in getDataFromDialog.
        /// </summary>
        private static readonly string[] sFlagNames = { "AreaCalculationType_PropDetectUnderStair", "AreaCalculationType_PropDetectUnderRoof",
            "AreaCalculationType_PropDetectNiche", "AreaCalculationType_PropStairContours", "AreaCalculationType_PropRoofContours", "AreaCalculationType_PropNicheContours" };

        /// <summary>
        /// Creates five groups, numbered 0 to 4, and numbers the rows across all of them: selection
        /// rows 0 to 2, range 3 to 5, visual representation 6 to 8, project data 9 to 13 and output
        /// format 14. A group whose array could not be made gets no rows, and the indexes that
        /// follow move down.
        /// </summary>
        public virtual ResultStatus createProperties(DrxPropertiesContext context)
        {
            DrxPropertyArrayArray properties = context?.Properties;
            if (properties == null)
                return ResultStatus.kNullReference;
            int index = 0;
            DrxPropertyArray array = null;
            // The same array variable is reused; each createPropertyArray call makes it point to
            // the newly created group.
            properties.createPropertyArray(ref array, res("AreaCalculationType_PropGroupSelection"), 0);
            if (array != null)
            {
                DrxPropertyInteger.createProperty(res("AreaCalculationType_RoomNumber"), array, index++, false);
                DrxPropertyInteger.createProperty(res("AreaCalculationType_RoomGroupNumber"), array, index++, false);
                DrxPropertyButton.createProperty(res("AreaCalculationType_PropSelection"), array, index++, "...");
            }
            properties.createPropertyArray(ref array, res("AreaCalculationType_PropGroupRange"), 1);
            for (int i = 0; i < 3 && array != null; i++)
                DrxPropertyCheckBox.createProperty(res(sFlagNames[i]), array, index++, false);
            properties.createPropertyArray(ref array, res("AreaCalculationType_PropGroupVisualRepresentation"), 2);
            for (int i = 3; i < 6 && array != null; i++)
                DrxPropertyCheckBox.createProperty(res(sFlagNames[i]), array, index++, false);
            properties.createPropertyArray(ref array, res("AreaCalculationType_PropGroupGenerateProjectData"), 3);
            // Row i of this group stands for bit i of mExportToSchedule, as setDataToDialog and
            // getDataFromDialog read and write it.
            for (int i = 0; i < sGenerateFlags.Length && array != null; i++)
                DrxPropertyCheckBox.createProperty(res(sGenerateFlags[i]), array, index++, false);
            properties.createPropertyArray(ref array, res("AreaCalculationType_PropGroupOutput"), 4);
            if (array != null)
            {
                DrxArray formats = new DrxArray();
                foreach (DrxUiStringResources.EStrings format in sOutputFormats)
                    formats.add(DrxUiStringResources.getString(format));
                DrxPropertyStringList.createProperty(res("AreaCalculationType_PropOutputFormat"), array, index++, formats, false);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Fills the page with this item's current values; the rows are looked up by the same
        /// resource names createProperties gave them.
        /// </summary>
        public virtual ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            DrxPropertyArrayArray properties = context?.Properties;
            if (properties == null)
                return ResultStatus.kNullReference;
            bool bAdd = context.Add;
            properties.beginSetingData(this, bAdd);
            DrxPropertyArray array = null;
            using (DrxPropertyParameters parameters = new DrxPropertyParameters())
            {
                // The selection is refreshed before counting, and the room count then includes
                // only rooms that are not deleted, whereas the room group count is the raw size of
                // the stored array.
                mSelection.updateRoomSelection();
                properties.getPropertyArray(ref array, res("AreaCalculationType_PropGroupSelection"));
                if (array != null)
                {
                    parameters.setIntValue(DrxRoomManagerBase.instanceBase().countNotDeletedRooms(mSelection.Rooms), bAdd, true, false, null);
                    DrxPropertyBase.setPropertyValue(res("AreaCalculationType_RoomNumber"), array, parameters);
                    parameters.setIntValue(mSelection.RoomGroups.Size, bAdd, true, false, null);
                    DrxPropertyBase.setPropertyValue(res("AreaCalculationType_RoomGroupNumber"), array, parameters);
                    // The button works on a copy; getDataFromDialog takes it over.
                    DrxAreaCalculationSelectionData selection = new DrxAreaCalculationSelectionData();
                    selection.copyFrom(mSelection);
                    parameters.setValue(selection, bAdd, false, false, null);
                    DrxPropertyBase.setPropertyValue(res("AreaCalculationType_PropSelection"), array, parameters);
                }
                bool[] values = flags();
                for (int i = 0; i < sFlagNames.Length; i++)
                {
                    // Rows 0 to 2 are looked up in the Range group, rows 3 to 5 in Visual
                    // Representation; a missing group only skips writing that row.
                    properties.getPropertyArray(ref array, res(i < 3 ? "AreaCalculationType_PropGroupRange" : "AreaCalculationType_PropGroupVisualRepresentation"));
                    parameters.setValue(values[i], bAdd, false, false, null);
                    if (array != null)
                        DrxPropertyBase.setPropertyValue(res(sFlagNames[i]), array, parameters);
                }
                properties.getPropertyArray(ref array, res("AreaCalculationType_PropGroupGenerateProjectData"));
                for (int i = 0; i < sGenerateFlags.Length && array != null; i++)
                {
                    // Bit i of the export flags becomes the checked state of project data row i.
                    parameters.setValue(mExportToSchedule.isSetFlag((uint)i), bAdd, false, false, null);
                    DrxPropertyBase.setPropertyValue(res(sGenerateFlags[i]), array, parameters);
                }
                properties.getPropertyArray(ref array, res("AreaCalculationType_PropGroupOutput"));
                if (array != null)
                {
                    // The enum value picks its text from sOutputFormats, so kQTO (2) shows the
                    // third string.
                    parameters.setStringValue(DrxUiStringResources.getString(sOutputFormats[(int)mOutputFormat]), bAdd, false, false);
                    DrxPropertyBase.setPropertyValue(res("AreaCalculationType_PropOutputFormat"), array, parameters);
                }
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// A row that cannot be found or read leaves its field as it was, so a partly built page
        /// changes only what it shows.
        /// </summary>
        public virtual ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            DrxPropertyArrayArray properties = context?.Properties;
            if (properties == null)
                return ResultStatus.kNullReference;
            properties.beginGettingData(this);
            DrxPropertyArray array = null;
            object selection = null;
            properties.getPropertyArray(ref array, res("AreaCalculationType_PropGroupSelection"));
            // The button's value counts only if it is still an area calculation selection; it is
            // then copied into the item's own selection and refreshed.
            if (array != null && DrxPropertyButton.getPropertyValue(ref selection, res("AreaCalculationType_PropSelection"), array) == ResultStatus.kOk
                && selection is DrxAreaCalculationSelectionData selectionData)
            {
                mSelection.copyFrom(selectionData);
                mSelection.updateRoomSelection();
            }
            bool value = false;
            for (int i = 0; i < sFlagNames.Length; i++)
            {
                properties.getPropertyArray(ref array, res(i < 3 ? "AreaCalculationType_PropGroupRange" : "AreaCalculationType_PropGroupVisualRepresentation"));
                if (array == null || DrxPropertyCheckBox.getPropertyValue(ref value, res(sFlagNames[i]), array) != ResultStatus.kOk)
                    continue;
                // Index i maps to the fields in sFlagNames order.
                if (i == 0) mbDetectUnderStair = value;
                else if (i == 1) mbDetectUnderRoof = value;
                else if (i == 2) mbDetectNiche = value;
                else if (i == 3) mbStairContours = value;
                else if (i == 4) mbRoofContours = value;
                else mbNicheContours = value;
            }
            properties.getPropertyArray(ref array, res("AreaCalculationType_PropGroupGenerateProjectData"));
            for (int i = 0; i < sGenerateFlags.Length && array != null; i++)
            {
                // Each row sets or clears its bit separately; rows that fail to read keep their
                // bit.
                if (DrxPropertyCheckBox.getPropertyValue(ref value, res(sGenerateFlags[i]), array) == ResultStatus.kOk)
                    mExportToSchedule.setFlag((uint)i, value);
            }
            string format = null;
            properties.getPropertyArray(ref array, res("AreaCalculationType_PropGroupOutput"));
            if (array != null && DrxPropertyStringList.getPropertyValue(ref format, res("AreaCalculationType_PropOutputFormat"), array) == ResultStatus.kOk)
            {
                // Finds the format by comparing localized texts: the text for kCSV gives index 1
                // and mOutputFormat becomes kCSV, while an unknown text keeps the old format.
                int found = System.Array.FindIndex(sOutputFormats, f => DrxUiStringResources.getString(f) == format);
                if (found >= 0)
                    mOutputFormat = (EOutputFormat)found;
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Edits on the page need no immediate reaction; values are taken over in
        /// getDataFromDialog.
        /// </summary>
        public virtual ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
        {
            return ResultStatus.kOk;
        }

        #endregion

        /// <summary>
        /// The type's export to schedule (kSchedule surface context, DrxAlgorithmExportToSchedule's
        /// counting and export passes): the rooms, then the room groups of its selection each put
        /// their row out, then the rooms' sub-areas, with their data as the calculation left it. In a buffer (the types kept
        /// in the project, DrxDictionaryData): the type's id, name and the settings copyFrom
        /// copies, as getParameters reads them.
        /// </summary>
        public override ResultStatus setParameters(DrxPersistencyContext context)
        {
            DrxSurfacePersistencyContext scheduleContext = context as DrxSurfacePersistencyContext;
            DrxParameters.DrxParameterBufferData buffer = context?.BufferData;
            // Buffer mode applies whenever the context is not a kSchedule surface context and has
            // a buffer. The order written here, handle, name, output type, output format, three
            // template strings, export bits, six flags, rooms, room groups and the two add-all
            // switches, is exactly the order getParameters reads, so changing one needs the same
            // change in the other.
            if ((scheduleContext == null || context.Type != PersistencyType.kSchedule) && buffer != null)
            {
                getHandle().setParameters(context);
                buffer.addParameter(msName ?? "");
                buffer.addParameter((int)mOutputType);
                buffer.addParameter((int)mOutputFormat);
                buffer.addParameter(mOutputTemplate?.DisplayName ?? "");
                buffer.addParameter(mOutputTemplate?.Path ?? "");
                buffer.addParameter(mOutputTemplate?.Extension ?? "");
                buffer.addParameter(mExportToSchedule.Bits);
                foreach (bool flag in flags())
                    buffer.addParameter(flag);
                buffer.addParameter(mSelection.Rooms);
                buffer.addParameter(mSelection.RoomGroups);
                buffer.addParameter(mSelection.AddAllNewRoomsToSelection);
                // The status of this last write is the one returned.
                return buffer.addParameter(mSelection.AddAllNewRoomGroupsToSelection);
            }
            // With neither a buffer nor a schedule context, the base class handles the call.
            if (scheduleContext == null || context.Type != PersistencyType.kSchedule)
                return base.setParameters(context);
            // In schedule mode a failing element marks the result kFail, but the loops go on so
            // every other element still exports its row.
            ResultStatus status = ResultStatus.kOk;
            scheduleContext.TagType = AreaBookScheduleTagType.kRoom;
            scheduleContext.ExportToScheduleStep = AreaBookScheduleExportStep.kRoom;
            foreach (Autodesk.Revit.DB.Element room in mSelection.RoomSelection)
            {
                PrilavelData.PrilavelRoomData roomData = null;
                scheduleContext.Element = room;
                // When getRoomData fails, the short-circuit keeps setParameters from being called
                // on missing room data.
                if (DrxRoomManager.instance().getRoomData(room, ref roomData) != ResultStatus.kOk || roomData.setParameters(scheduleContext) != ResultStatus.kOk)
                    status = ResultStatus.kFail;
            }
            scheduleContext.TagType = AreaBookScheduleTagType.kRoomGroup;
            scheduleContext.ExportToScheduleStep = AreaBookScheduleExportStep.kRoomGroup;
            foreach (Autodesk.Revit.DB.Element roomGroup in mSelection.RoomGroups)
            {
                DrxRoomGroupData roomGroupData = null;
                scheduleContext.Element = roomGroup;
                if (DrxRoomGroupManager.instance().getRoomGroupData(roomGroup, false, ref roomGroupData) != ResultStatus.kOk || roomGroupData.setParameters(scheduleContext) != ResultStatus.kOk)
                    status = ResultStatus.kFail;
            }
            // Then each room's sub-areas but its main area (the room's own row).
            scheduleContext.TagType = AreaBookScheduleTagType.kSubArea;
            scheduleContext.ExportToScheduleStep = AreaBookScheduleExportStep.kSubArea;
            foreach (Autodesk.Revit.DB.Element room in mSelection.RoomSelection)
            {
                PrilavelData.PrilavelRoomData roomData = null;
                scheduleContext.Element = room;
                // A room with no data gives no sub-area rows here; its failure was already counted
                // in the room pass.
                DrxRoomManager.instance().getRoomData(room, ref roomData);
                for (int i = 0; roomData != null && i < roomData.SubRoomDatas.size(); i++)
                {
                    // Only DrxSubRoomData entries other than the main area export, since the main
                    // area is already the room's own row.
                    if (roomData.SubRoomDatas.getAt(i) is DrxSubRoomData subRoom && subRoom.SubRoomType != SubRoomType.kMainArea && subRoom.setParameters(scheduleContext) != ResultStatus.kOk)
                        status = ResultStatus.kFail;
                }
            }
            return status;
        }

        /// <summary>
        /// Reads from the context's buffer what setParameters writes there; a room or room group
        /// deleted since is left out of the selection.
        /// </summary>
        public override ResultStatus getParameters(DrxPersistencyContext context)
        {
            DrxParameters.DrxParameterBufferData buffer = context?.BufferData;
            // Without a buffer there is nothing of this item's format to read, so the base class
            // reads.
            if (buffer == null)
                return base.getParameters(context);
            // Values go into locals and are assigned only after every read has succeeded, so a
            // short or broken buffer leaves the settings as they were, except msName, which is
            // read in place.
            int outputType = 0, outputFormat = 0;
            string templateName = null, templatePath = null, templateExtension = null;
            bool[] values = flags();
            bool addRooms = false, addRoomGroups = false;
            Autodesk.Revit.DB.ElementArray rooms = new Autodesk.Revit.DB.ElementArray(), roomGroups = new Autodesk.Revit.DB.ElementArray();
            ResultStatus status = getHandle().getParameters(context);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref msName);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref outputType);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref outputFormat);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref templateName);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref templatePath);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref templateExtension);
            if (status == ResultStatus.kOk) status = buffer.getParameter(mExportToSchedule.Bits);
            for (int i = 0; i < values.Length; i++)
                if (status == ResultStatus.kOk) status = buffer.getParameter(ref values[i]);
            // An element array whose element is gone reads kFail, the others read.
            foreach (Autodesk.Revit.DB.ElementArray elements in new[] { rooms, roomGroups })
            {
                Autodesk.Revit.DB.ElementArray read = elements;
                // Any status other than kOk or kFail still ends the read, and the remaining reads
                // are skipped.
                if (status == ResultStatus.kOk && (status = buffer.getParameter(ref read)) == ResultStatus.kFail) status = ResultStatus.kOk;
            }
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref addRooms);
            if (status == ResultStatus.kOk) status = buffer.getParameter(ref addRoomGroups);
            if (status != ResultStatus.kOk)
                return status;
            mOutputType = (EOutputType)outputType;
            mOutputFormat = (EOutputFormat)outputFormat;
            mOutputTemplate = new DrxFileInfo(templateName, templatePath, templateExtension);
            mbDetectUnderStair = values[0]; mbDetectUnderRoof = values[1]; mbDetectNiche = values[2];
            mbStairContours = values[3]; mbRoofContours = values[4]; mbNicheContours = values[5];
            mSelection.Rooms = rooms;
            mSelection.RoomGroups = roomGroups;
            mSelection.AddAllNewRoomsToSelection = addRooms;
            mSelection.AddAllNewRoomGroupsToSelection = addRoomGroups;
            // The restored selection is refreshed right away so the item's room selection matches
            // the stored elements.
            mSelection.updateRoomSelection();
            return ResultStatus.kOk;
        }

        /// <summary>
        /// The key under which the project dictionary of these items is kept.
        /// </summary>
        public override string dictionaryName()
        {
            return "JALRANIX_DICTIONARY_AREA_CALCULATION_TYPE";
        }

        public EOutputType OutputType
        {
            get { return mOutputType; }
            set { mOutputType = value; }
        }

        public EOutputFormat OutputFormat
        {
            get { return mOutputFormat; }
            set { mOutputFormat = value; }
        }

        public DrxFileInfo OutputTemplate
        {
            get { return mOutputTemplate; }
            set { mOutputTemplate = value; }
        }

        /// <summary>
        /// The item's own selection object, not a copy; changes through it act on the item
        /// directly.
        /// </summary>
        public DrxAreaCalculationSelectionData Selection
        {
            get { return mSelection; }
        }

        public DrxBitFlag ExportToSchedule
        {
            get { return mExportToSchedule; }
        }

        /// <summary>
        /// The selection is released before the base class disposes its own part.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                mSelection.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
