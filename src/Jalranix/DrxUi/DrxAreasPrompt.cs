/*
 * Supplies the static prompts and checks that area calculation commands use before or while
 * working with rooms and floor areas. The check methods read state from the room, floor, family
 * and dictionary managers. They show task dialogs through the UI manager and report by a Boolean
 * or a ResultStatus whether the caller may go on. Some of them also start the area calculation
 * command or write parameters through a persistency context themselves. The selection methods let
 * the user pick elements, detect closed contours from them through the contour detection manager,
 * and append entries to a floor's gross or construction floor area data or to a room's sub-areas.
 * selectGFAContours is the only code that fills the two instance fields, on a fresh instance,
 * before it calls the private detection method that reads them.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;

using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxDeu;

using Jalranix.DrxDataManagers;
using Jalranix.DrxDataManagers.DrxDeu;
using Jalranix.DrxApplication;

using Jalranix.PrilavelData;

namespace Jalranix.DrxUi
{
  /// <summary>
  /// Prompt Base Class for the selection of Areas.
  /// </summary>
  public class DrxAreasPrompt : DrxPrompt
  {
    /// <summary>
    /// Floor whose gross floor area list GFA_AutomaticDetection appends to; selectGFAContours sets
    /// it before calling that method, which dereferences it without a null check.
    /// </summary>
    private DrxFloorData mFloorData = null;
    /// <summary>
    /// References picked by the user in selectGFAContours; GFA_AutomaticDetection iterates them and
    /// sizes its progress range from their count, so it must be set first.
    /// </summary>
    IList<Reference> mContourElementsList = null;

    // Error types reported by the area calculation checks.
    public enum ErrorType
    {
      kNoCalculationMade,
      kNoRoomsInDrawing,
      /// <summary>
      /// Only kNoAssignmentsFile and kNoAssignmentsFileDefaultsUsed select dialog texts in
      /// checkRoomAssignmentsFile; any other value leaves that dialog's title and text empty.
      /// </summary>
      kNoAssignmentsFile,
      kNoAssignmentsFileDefaultsUsed
    }

    // Enum defining a specific selection filter
    // for the Construction Area selection.
    public enum SelectCFAElementsFilterType
    {
      /// <summary>
      /// kConstructionElements makes selectCFAContours take each picked element with its own outer
      /// contour, while kClosedContours groups the picked lines into closed contours.
      /// </summary>
      kConstructionElements,
      kClosedContours
    }

    #region methods

    #region public
    /// <summary>
    /// Builds the localized label for sub-rooms below the height threshold. The resource string
    /// chosen by forOutput receives the threshold, scaled to display units with two decimals, and
    /// the length unit symbol. The threshold is the built-in internal value unless the DEU options
    /// exist with IgnoreSubRoomHeightMin set, in which case SubRoomHeightMin is used. Returns null
    /// when the base resource manager is missing. For example, a scale of 2.0 applied to a stored
    /// 3.0 is shown as 6.00.
    /// </summary>
    public static String getTextForHeightLess(Boolean forOutput)
    {
      DrxResourceManager lIDSManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      if (lIDSManager == null) return null;

      String lString = "";
      if (forOutput)
        lString = lIDSManager.getString("IDS_HEIGHT_LESS_THAN_OUTPUT");
      else
        lString = lIDSManager.getString("IDS_HEIGHT_LESS_THAN");

      // Default threshold in internal length units; it stays in effect when no DEU options are
      // returned or their override flag is off.
      Double lDoubleHeight = 4.92125984;

      DrxDeuAreaCalculationOptionsData lData = DrxManagerDeu.instance().getDeuAreaCalculationOptionsData(null);
      if (null != lData && lData.IgnoreSubRoomHeightMin == true)
      {
        lDoubleHeight = lData.SubRoomHeightMin;
      }

      // Scaling by the current context's length factor makes the shown value follow the project's
      // display units rather than the internal ones.
      Double lDoubleHeightForDisplay = DrxContext.currentContext().units().getScaleLength() * lDoubleHeight;

      // The resource string is expected to hold {0} for the number and {1} for the unit symbol;
      // the number is always formatted with exactly two decimals.
      return String.Format(lString, lDoubleHeightForDisplay.ToString("0.00"), DrxUtilDb.unitConverter.getUnitSymbol(Jalranix.DrxEnums.Units.kLength));
    }

    /// <summary>
    /// Mirrors getTextForHeightLess with the 'more than' strings and its own copy of the same
    /// threshold logic; a change to the threshold rule has to be made in both methods for the two
    /// labels to agree.
    /// </summary>
    public static String getTextForHeightMore(Boolean forOutput)
    {
      DrxResourceManager lIDSManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      if (lIDSManager == null) return null;

      String lString = "";
      if (true == forOutput)
        lString = lIDSManager.getString("IDS_HEIGHT_MORE_THAN_OUTPUT");
      else
        lString = lIDSManager.getString("IDS_HEIGHT_MORE_THAN");

      Double lDoubleHeight = 4.92125984;

      DrxDeuAreaCalculationOptionsData lData = DrxManagerDeu.instance().getDeuAreaCalculationOptionsData(null);
      if (null != lData && lData.IgnoreSubRoomHeightMin == true)
      {
        lDoubleHeight = lData.SubRoomHeightMin;
      }
      Double lDoubleHeightForDisplay = DrxContext.currentContext().units().getScaleLength() * lDoubleHeight;

      return String.Format(lString, lDoubleHeightForDisplay.ToString("0.00"), DrxUtilDb.unitConverter.getUnitSymbol(Jalranix.DrxEnums.Units.kLength));
    }

    /// <summary>
    /// Returns true only when the room manager reports that an area calculation has been made.
    /// Otherwise it asks the user whether to calculate now. On Yes it runs DrxAreaCalculationCmd
    /// and leaves that command's result in uiResult; on No uiResult stays Failed. Either way the
    /// return value is false, so the caller stops its own command even after the calculation ran.
    /// </summary>
    public static Boolean checkIfAreaCalculated(ref Result uiResult)
    {
      DrxResourceManager lResourceManager;
      YesNo lAreaCalculated = YesNo.kNo;
      String lCommandName = null;

      // Only the calculated flag is used below; the standard and DIN status outputs are required
      // by the call but ignored here.
      Int32 lDummyI = 0;

      EDIN277_2016Status lDummyDIN = EDIN277_2016Status.kNotActivated;

      // Try to get the calculation parameters.
      uiResult = Result.Failed;
      DrxRoomManagerBase.instanceBase().getAreaCalculationParameters(
        ref lAreaCalculated,
        ref lDummyI,
        ref lDummyDIN);

      // On this path uiResult keeps the Failed value set before the query unless the user accepts
      // and the calculation command overwrites it.
      if (lAreaCalculated == YesNo.kNo)
      {
        lResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
        // Without resources no dialog can be shown, so the method reports 'not calculated' without
        // asking.
        if (lResourceManager == null) return false;

        if (TaskDialogButtons.kYes == DrxUiManager.instance().showTaskDialog_InstructionContent(DrxUiManager.instance().getCurrentDialog(),
              lResourceManager.getString("TaskDialog_Title_NoCalculationMade"),
              lResourceManager.getString("TaskDialog_Warning_NoCalculationMade"),
              null,
              TaskDialogButtons.kYesNo))
        {
          uiResult = DrxAreaCalculationCmd.runCommand(ref lCommandName, true);
        }
        return false;
      }
      else
        return true;
    }


    /// <summary>
    /// Acts only when a calculation exists and DIN 277-2016 is not activated; otherwise it returns
    /// true without touching anything. For standard 152 the user is offered a switch. Option 1
    /// resets the project to standard 153, activates DIN 277-2016 in the options, reruns the
    /// calculation and returns false so the caller stops. Every other answer or standard leaves the
    /// options' DIN status set to not activated. The options, when present, are then written as
    /// element parameters inside the persistency context.
    /// </summary>
    public static Boolean checkAreaCalculationOnDIN277_2016(ref Result uiResult)
    {
      DrxResourceManager lResourceManager;
      YesNo lAreaCalculated = YesNo.kNo;

      Boolean lReturnValue = true;

      int lCurrentStandard = 0;

      EDIN277_2016Status lDIN277Status = EDIN277_2016Status.kNotActivated;

      // Try to get the calculation parameters.
      DrxRoomManagerBase.instanceBase().getAreaCalculationParameters(
        ref lAreaCalculated,
        ref lCurrentStandard,
        ref lDIN277Status);

      // Already activated or not yet calculated: nothing is asked and nothing is persisted.
      if (lAreaCalculated == YesNo.kYes && lDIN277Status == EDIN277_2016Status.kNotActivated)
      {
        lResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

        // Create Persistency context
        using (DrxPersistencyContext lContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
        {
          // Returning here disposes the persistency context through the using block without
          // writing any parameters.
          if (lResourceManager == null) return false;

          DrxAreaCalculationOptionsData lDrxData;

          // Only this standard value leads to the switch offer; any other standard just persists
          // the options below.
          if (lCurrentStandard == 152)
          {
            TaskDialogButtons lResult = DrxUiManager.instance().showTaskDialog_OptionsCommandLinks(DrxUiManager.instance().getCurrentDialog(),
              lResourceManager.getString("TaskDialog_Title_NoCalculationMadeWithDIN277_2016"),
              lResourceManager.getString("TaskDialog_Warning_NoCalculationMadeWithDIN277_2016"),
              null,
              TaskDialogButtons.kClose,
              lResourceManager.getString("Task_Dialog_ContinueAndChange"),
              lResourceManager.getString("TaskDialog_NoCalculationMadeWithDIN277_2016_ContinueAndChangeDetailed"),
              lResourceManager.getString("Task_Dialog_ContinueAndKeep"),
              lResourceManager.getString("Task_Dialog_ContinueAndKeepDetailed"),
              null,
              null,
              null,
              null,
              TaskDialogButtons.kCancel);
            // kOption1 is the first command link, 'continue and change'; the second link, Close
            // and Cancel all take the else branch and keep the standard.
            if (TaskDialogButtons.kOption1 == lResult)
            {
              String lDummyString = null;

              // The project standard is reset before the options are fetched, so the data read
              // next reflects the reset and is then set to the new standard and activated status.
              DrxAreaCalculationInternationalizationManager.instance().resetStandardByProject(153);

              lDrxData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
              if (null != lDrxData)
              {
                lDrxData.CurrentStandard = 153;
                lDrxData.DIN277_2016Status = EDIN277_2016Status.kActivated;
              }
              uiResult = DrxAreaCalculationCmd.runCommand(ref lDummyString, true);
              // false tells the caller the calculation was rerun here, and it also skips the
              // deactivation below.
              lReturnValue = false;
            }
            else
              lDrxData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
          }
          else
            lDrxData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;

          // Every path that did not switch writes kNotActivated back into the options before they
          // are persisted.
          if (true == lReturnValue && null != lDrxData)
          {
            lDrxData.DIN277_2016Status = EDIN277_2016Status.kNotActivated;
          }
          // commit parameters
          if (null != lDrxData)
          {
            // With option 1 this write happens after the calculation command has already run.
            lDrxData.setParameters(lContext);
          }
        }
      }
      return lReturnValue;
    }

    /// <summary>
    /// Check whether the room assignment file exist or not.
    /// </summary>
    /// <param name="errorType"></param>
    /// <returns></returns>
    public static Boolean checkRoomAssignmentsFile(ErrorType errorType)
    {
      // A dialog appears only when the room manager found no assignments file. The result is then
      // the user's Yes, or false on No or when resources are missing; with a found file the method
      // returns true without asking.
      if (DrxRoomManager.instance().RoomAssignmentsFileFound == YesNo.kNo)
      {
        DrxResourceManager lResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
        if (lResourceManager == null) return false;

        String lRooms = "", lItems = "";

        lItems = lRooms = "";
        // errorType picks the warning text (lItems) and the title (lRooms) shown in the dialog.
        if (errorType == ErrorType.kNoAssignmentsFile)
        {
          lItems = lResourceManager.getString("TaskDialog_Warning_AssignmentFileMissing");
          lRooms = lResourceManager.getString("TaskDialog_Title_AssignmentFileMissing");
        }
        else if (errorType == ErrorType.kNoAssignmentsFileDefaultsUsed)
        {
          lItems = lResourceManager.getString("TaskDialog_Warning_AssignmentFileMissingDefaultsUsed");
          lRooms = lResourceManager.getString("TaskDialog_Title_AssignmentFileMissingDefaultsUsed");
        }

        if (TaskDialogButtons.kYes == DrxUiManager.instance().showTaskDialog_Instruction(DrxUiManager.instance().getCurrentDialog(),
          lRooms, lItems, TaskDialogButtons.kYesNo))
        {
          return true;
        }
        else
          return false;
      }
      return true;
    }
    #endregion

    #region static methods
    /// <summary>
    /// Lets the user pick a model or detail line of a closed chain in the active view; the
    /// chain's contour becomes a manual sub-area of the room.
    /// </summary>
    public static ResultStatus selectManualSubRoom(PrilavelRoomData roomData)
    {
      // Fails fast with kInvalidInput when there is no room data or room element, before any
      // selection starts.
      if (roomData == null || roomData.Element == null)
        return ResultStatus.kInvalidInput;
      DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational);
      Element line = null;
      // The menu item text, or an empty string without resources, is the prompt; a cancel or
      // failure status from the pick is returned unchanged.
      ResultStatus status = selectModelLine(resMgr != null ? resMgr.getString("MenuItem_AddManualSubareas") : "", ref line);
      if (status != ResultStatus.kOk)
        return status;
      ElementArray curves = new ElementArray();
      DrxGeRing ring = null;
      // Detection builds the ring of the closed chain that contains the picked line; a kOk status
      // that still leaves no ring is treated as kFail.
      status = DrxContourDetectionManager.instance().detectCurveCountour(line, curves, ref ring, DrxRoomManagerBase.instanceBase());
      if (status != ResultStatus.kOk)
        return status;
      if (ring == null)
        return ResultStatus.kFail;
      // The sub-area keeps the lines of the whole chain (detection hands on the picked one only):
      // its validation builds the contour from them again.
      List<Element> chain = new List<Element>();
      // Only model and detail lines and arcs count as chain members; the chain then replaces
      // whatever detection put into curves.
      DrxContourDetectionManager.instance().getJoinedElements(new List<Type> { typeof(ModelLine), typeof(ModelArc), typeof(DetailLine), typeof(DetailArc) }, line, chain, DrxRoomManagerBase.instanceBase());
      curves.Clear();
      foreach (Element element in chain)
        curves.Append(element);
      DrxSubRoomData subRoom = new DrxSubRoomData();
      // The display name of the manual sub-area type is the base name; getIndexedName adjusts it
      // by ref against the room's existing sub-areas.
      string name = DrxUiConvertAreas.subareaTypeToString(SubRoomType.kManualArea) ?? string.Empty;
      roomData.SubRoomDatas.getIndexedName(ref name);
      status = subRoom.initFromManualSelection(ring, curves, name, roomData.Element);
      if (status != ResultStatus.kOk)
        return status;
      // The data id is the list size before adding, so with two sub-areas already present the new
      // one gets id 2.
      subRoom.setDataId(roomData.SubRoomDatas.size());
      return roomData.SubRoomDatas.add(subRoom);
    }

    /// <summary>
    /// Lets the user pick the elements of gross floor areas (walls, curtain systems or lines for
    /// the automatic detection, kSelectElements; one line of a closed chain for a contour,
    /// kPickOneElement) and adds a gross floor area entry for each contour detected from them.
    /// </summary>
    public static ResultStatus selectGFAContours(DrxFloorData floorData, PromptType promptType)
    {
      if (floorData == null)
        return ResultStatus.kInvalidInput;
      // A fresh instance carries the floor and the picked references into GFA_AutomaticDetection,
      // which reads them only from its fields.
      DrxAreasPrompt prompt = new DrxAreasPrompt();
      prompt.mFloorData = floorData;
      DrxResourceManager resMgr = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      string statusPrompt = resMgr != null ? resMgr.getString("PROMPT_GFA_Contour") : "";
      Autodesk.Revit.UI.Selection.Selection selection = DrxContext.currentContext().uiDocument().Selection;
      try
      {
        // kPickOneElement picks one element through the closed-contour filter and wraps it in a
        // list; every other prompt type allows several elements through the automatic-detection
        // filter.
        if (promptType == PromptType.kPickOneElement)
          prompt.mContourElementsList = new List<Reference> { selection.PickObject(Autodesk.Revit.UI.Selection.ObjectType.Element, new DrxGFAClosedContoursElementsFilter(), statusPrompt) };
        else
          prompt.mContourElementsList = selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, new DrxGFAAutomaticDetectionElementsFilter(), statusPrompt);
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        // Revit's pick raises OperationCanceledException when the user cancels; that is reported
        // as no selection rather than as an error.
        return ResultStatus.kNoSelection;
      }
      // The entry count before detection is the baseline. The result is kOk only if at least one
      // entry was added, so picks whose contours all fail detection return kNoSelection.
      int count = floorData.GFASelectionData.size();
      // Called directly with the prompt as sender and empty arguments; the method ignores both.
      prompt.GFA_AutomaticDetection(prompt, EventArgs.Empty);
      return (floorData.GFASelectionData.size() > count) ? ResultStatus.kOk : ResultStatus.kNoSelection;
    }

    /// <summary>
    /// Lets the user pick the elements of construction floor areas and adds a construction floor
    /// area entry for each: a construction element (wall, column, curtain system;
    /// kConstructionElements) with its projected outer contour and the floor manager's
    /// construction area, or each closed contour that the picked lines form (kClosedContours).
    /// </summary>
    public static unsafe ResultStatus selectCFAContours(DrxFloorData floorData, SelectCFAElementsFilterType filterType)
    {
      if (floorData == null)
        return ResultStatus.kInvalidInput;
      // The conditional needs the cast so that both filter classes share the ISelectionFilter
      // type.
      Autodesk.Revit.UI.Selection.ISelectionFilter filter = (filterType == SelectCFAElementsFilterType.kConstructionElements)
        ? new DrxCFAConstructionElementsFilter() : (Autodesk.Revit.UI.Selection.ISelectionFilter)new DrxCFAClosedContoursElementsFilter();
      IList<Reference> references;
      try
      {
        references = DrxContext.currentContext().uiDocument().Selection.PickObjects(Autodesk.Revit.UI.Selection.ObjectType.Element, filter);
      }
      catch (Autodesk.Revit.Exceptions.OperationCanceledException)
      {
        return ResultStatus.kNoSelection;
      }
      int count = floorData.CFASelectionData.size();
      ElementArray elements = new ElementArray();
      // Picked references are resolved in the current document, and the array keeps pick order.
      foreach (Reference reference in references)
        elements.Append(DrxContext.currentContext().document().GetElement(reference.ElementId));
      if (filterType == SelectCFAElementsFilterType.kConstructionElements)
      {
        foreach (Element element in elements)
        {
          double area = 0.0;
          // Only the outer contour of the projected profile is used, and of that only its first
          // ring becomes the entry's contour.
          DrxGeProfile profile = DrxFullGeometryManager.instance().getProjectedProfile(element, true)?.getOuterContour();
          // Elements without a projected outer ring, or whose construction area the floor manager
          // cannot compute, are skipped without notice. The area is returned through a pointer to
          // a local, which is why the method is unsafe.
          if (profile == null || profile.RingCount == 0 || DrxFloorManager.instance().getElementConstructionArea(element, &area) != ResultStatus.kOk)
            continue;
          ElementArray entryElements = new ElementArray();
          entryElements.Append(element);
          // Each entry holds only its own element. The new entry is the last in the list, and it
          // is cast to DrxFloorAreaCFAData so the computed area can be set on it.
          floorData.CFASelectionData.addData(profile[0], entryElements);
          ((DrxFloorAreaCFAData)floorData.CFASelectionData.getAt(floorData.CFASelectionData.size() - 1)).Area = area;
        }
      }
      else
      {
        List<ElementArray> contourCurves = new List<ElementArray>();
        List<DrxGeRing> contours = new List<DrxGeRing>();
        // Contours and their curve arrays come back as parallel lists, where index i of one
        // belongs to index i of the other; on a failed filtering nothing is added.
        if (DrxContourDetectionManager.instance().filterCurveCountours(elements, contourCurves, contours) == ResultStatus.kOk)
        {
          for (int i = 0; i < contours.Count; i++)
            floorData.CFASelectionData.addData(contours[i], contourCurves[i]);
        }
      }
      // Same baseline rule as the GFA selection: kOk only when entries were added.
      return (floorData.CFASelectionData.size() > count) ? ResultStatus.kOk : ResultStatus.kNoSelection;
    }

    /// <summary>
    /// Shows what a check found. It first brings the level of the first element of
    /// firstContourElements into view. It then draws each contour ring as temporary red elements in
    /// the active view and highlights those together with elementIds. Finally it deletes the drawn
    /// elements again. The result is the status of the last deletion, or of highlight when nothing
    /// was drawn.
    /// </summary>
    public static ResultStatus highlightContoursAndElements(ElementSet firstContourElements, List<DrxGeRing> contours, List<ElementId> elementIds)
    {
      ResultStatus lResult = ResultStatus.kOk;

      // Change the active view to the floor plan foe the elements.
      ViewPlan lViewPlan = null;
      Level lLevel = null;
      List<ElementId> lListIdsToHighlight = new List<ElementId>();
      List<ElementId> lListIdsToHighlightContour = new List<ElementId>();
      // Every drawn contour element is collected here so it can be deleted after highlighting.
      ElementSet lSetToDelete = new ElementSet();

      // First highlight elements in the set.
      if (null != firstContourElements && firstContourElements.Size > 0)
      {
        ElementSetIterator iter = firstContourElements.ForwardIterator();
        // Only the first element of the set decides which view is shown.
        if (true == iter.MoveNext())
        {
          Element lElement = (Element)iter.Current;

          if (null != lElement)
          {
            lLevel = null;
            lViewPlan = null;

            // Switch to the best view
            if (ResultStatus.kOk == DrxUtil.getLevel(lElement, true, ref lLevel))
            {
              // Get the optimal view.
              DrxAreaCalculationOptionsData lOptData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;

              // The plan view registered as active for the element's level in the area calculation
              // options is preferred.
              if (null != lOptData) lOptData.LevelPlanViewData.getActiveViewPlanForLevel(lLevel, ref lViewPlan);
            }

            // Without such a plan, Revit's ShowElements shows the whole set instead of switching
            // to a level plan.
            if (null != lViewPlan)
            {
              DrxViewsManager.instance().setActiveView(lViewPlan, true);
            }
            else
            {
              // Use the simple method and the entire element set.
              DrxContext.currentContext().uiDocument().ShowElements(firstContourElements);
            }
          }
        }
      }
      if (null != contours)
      {
        foreach (DrxGeRing ring in contours)
        {
          // The id list is cleared for each ring because displayRing appends the ids of the
          // elements it creates for that ring.
          lListIdsToHighlightContour.Clear();
          ring.displayRing(Colors.kRed, Colors.kRed, 0, DrxContext.currentContext().document().ActiveView, lListIdsToHighlightContour);

          foreach (ElementId lID in lListIdsToHighlightContour)
          {
            // A null id, or an id without an element, ends the method with kError at once.
            if (lID == null) return ResultStatus.kError;
            Element lElement = DrxContext.currentContext().document().GetElement(lID);
            if (null == lElement) return ResultStatus.kError;
            lSetToDelete.Insert(lElement);
            lListIdsToHighlight.Add(lElement.Id);
          }
        }
      }

      if (null != elementIds)
      {
        foreach (ElementId lId in elementIds)
        {
          lListIdsToHighlight.Add(lId);
        }
      }

      // Drawn contour elements and the passed ids are highlighted in one call.
      lResult = DrxPrompt.highlight(lListIdsToHighlight);

      // Delete the elements again.
      foreach (Element lElement in lSetToDelete)
      {
        // Each deletion overwrites lResult, so the returned status is that of the last deleted
        // element.
        lResult = DrxUtil.deleteElement(lElement, false);
      }

      return lResult;
    }

    /// <summary>
    /// Checks for clones in "room" Elements.
    /// </summary>
    /// <returns></returns>
    public static ResultStatus checkForClonedElements(Boolean bAddOptions, String strCmdName, ref TaskDialogButtons dialogResult)
    {
      //First of all, check for cloned IDs
      DrxResourceManager lResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      ResultStatus lResult = ResultStatus.kOk;

      String lMainInstruction = String.Empty;
      String lContentText = String.Empty;
      String lDetailedText = String.Empty;

      // The shared cloned-elements instance receives the managers to check; missing resources or a
      // missing instance end the method with kError before anything is checked.
      DrxClonedElementsInstance lInstance = DrxClonedElementsInstance.currentInstance();
      Boolean lClonesFixed = false;
      dialogResult = TaskDialogButtons.kInvalid;
      if (lResourceManager == null) return ResultStatus.kError;
      if (null == lInstance) return ResultStatus.kError;

      // Add all instances that should be checked.
      lInstance.add(DrxRoomManager.instance());
      lInstance.add(DrxRoomGroupManager.instance());
      lInstance.add(DrxDissectionManager.instance());
      lInstance.add(DrxHeightUnderRoofRepManager.instance());
      lInstance.add(DrxFloorManager.instance());

      Boolean roomGroups = false, rooms = false;
      // The two flags report clones among room groups and among rooms; either one triggers the
      // dialog.
      lResult = lInstance.checkForClonedElements(ref roomGroups, ref rooms);
      Boolean lShowDialog = rooms || roomGroups;
      if (lShowDialog == true)
      {
        lMainInstruction = String.Format(lResourceManager.getString("TaskDialog_Warning_ElementsCloned_MainInstruction"),
          strCmdName);
        lContentText = lResourceManager.getString("TaskDialog_Warning_ElementsCloned_ContentText");
        lDetailedText = lResourceManager.getString("TaskDialog_Warning_ElementsCloned_DetailsText");
        TaskDialogButtons lDialogResult = DrxUiManager.instance().showTaskDialog_InstructionContentDetails(DrxUiManager.instance().getCurrentDialog(),
          lResourceManager.getString("TaskDialog_Title_InvalidElements"),
          lMainInstruction,
          lContentText,
          lDetailedText,
          TaskDialogButtons.kYesNo);
        dialogResult = lDialogResult;
        // Without bAddOptions the user's answer is overridden to Yes, so clones are always fixed;
        // with it, No becomes kCancel for the caller. For example, bAddOptions false and a click
        // on No still yield kYes and run fixClonedElements.
        if (!bAddOptions)
          dialogResult = TaskDialogButtons.kYes;
        else if (lDialogResult == TaskDialogButtons.kNo)
          dialogResult = TaskDialogButtons.kCancel;

        if (TaskDialogButtons.kYes == dialogResult)
        {
          // The fix status replaces the check status in lResult.
          lResult = lInstance.fixClonedElements();
          lClonesFixed = true;
        }
      }

      // Very Ugly code right now.
      // We need to check the Scheduled element for the room element and the subroom.
      // For both we have to generate a list of all element ids used by the rooms and then check for
      // duplicates in this list. If there are duplicates the one in the rooms must be marked and 
      // the scheduel element id must be determined new.
      // The same is true for the Floor area ids.

      // Time to do it
      Int32 lCount = DrxRoomManager.instance().CacheRooms.size();
      // First build up a list with all eleemnt ids.
      int lIndex = 0;
      Element lElement = null;
      object lObject = null;
      int lValueIndex = 0;

      // lIds collects schedule element ids in cache order. An id already seen is reset on the
      // later room, so the earlier room keeps it. For example, if rooms 0 and 3 share an id, room
      // 3's id is reset and room 3 is written back.
      DrxElementIdArray lIds = new DrxElementIdArray();
      using (lIds)
      {
        // All changed rooms are written as element parameters through one persistency context,
        // pointed at each room's element before its write.
        using (DrxPersistencyContext lPersistencyContext = new DrxPersistencyContext(PersistencyType.kElementParameters))
        {
          for (; lIndex < lCount; ++lIndex)
          {
            // getAt overwrites lResult on every iteration, so once any room is cached the check or
            // fix status is no longer what is returned.
            lResult = DrxRoomManager.instance().CacheRooms.getAt(lIndex, ref lElement, ref lObject);
            DrxCacheRoomData lBase = lObject as DrxCacheRoomData;
            if (lBase != null)
            {
              PrilavelRoomData lRoomData = lBase.mRoomData;
              if (null != lRoomData && lElement != null)
              {
                Boolean lElementChanged = false;
                // The room schedule id, the first sub-area id and the floor area id share one
                // list, so a clash between any two of them also counts as a duplicate.
                if (lIds.find(lRoomData.ScheduleElementId.ElementId, ref lValueIndex))
                {
                  lBase.mRoomData.ScheduleElementId.reset();
                  lElementChanged = true;
                }
                else
                {
                  lIds.add(lBase.mRoomData.ScheduleElementId.ElementId);
                }

                // Check if subrooms exist.
                if (lBase.mRoomData.SubRoomDatas.size() > 0)
                {
                  // just take the mainarea tag id.
                  DrxSubRoomData lSubRoomData = lBase.mRoomData.SubRoomDatas.getAt(0) as DrxSubRoomData;
                  // Sub-areas after the first are not checked and keep their ids.
                  if (null != lSubRoomData)
                  {
                    if (lIds.find(lSubRoomData.ScheduleElementId.ElementId, ref lValueIndex))
                    {
                      lSubRoomData.ScheduleElementId.reset();
                      lElementChanged = true;
                    }
                    else
                    {
                      lIds.add(lSubRoomData.ScheduleElementId.ElementId);
                    }
                  }
                }

                if (lIds.find(lBase.mRoomData.ScheduleElementId4FloorArea.ElementId, ref lValueIndex))
                {
                  lBase.mRoomData.ScheduleElementId4FloorArea.reset();
                  lElementChanged = true;
                }
                else
                {
                  lIds.add(lBase.mRoomData.ScheduleElementId4FloorArea.ElementId);
                }

                // Rooms belonging to a room group are written back even when none of their ids
                // changed.
                if (lBase.mRoomData.RoomGroupIds.Count > 0 || lElementChanged == true)
                {
                  // Send changes to database.
                  lPersistencyContext.Element = lElement;
                  lResult = lBase.mRoomData.setParameters(lPersistencyContext);
                }
              }
            }
          }
          // Runs only when clones were fixed in this call; otherwise the room group manager and
          // the dictionary are left as they are.
          if (true == lClonesFixed)
          {
            // Propagate changes to save global variables.
            DrxRoomGroupManager.instance().reset();

            DrxDictionaryData lDictionary = DrxDictionaryManager.instance().getDictionary("JALRANIX_DICTIONARY_AREA_CALCULATION_TYPE") as DrxDictionaryData;
            if (null != lDictionary)
            {
              lDictionary.reset();
            }
          }
        }
      }
      return lResult;
    }

    /// <summary>
    /// Collects the families the requested scope needs. With roomGroupOnly it takes the room group
    /// family only. Otherwise floorAreaOnly takes the floor area family, then
    /// exportToScheduleRelatedOnly takes the finish material family, and by default the full set
    /// plus the room assignment style's default family. A family that is not loaded and has no file
    /// turns the result into kFileNotFound. A dialog then lists the names with the library path, or
    /// reports the missing library entry.
    /// </summary>
    public static ResultStatus checkFamilyFiles(Boolean roomGroupOnly, Boolean floorAreaOnly, Boolean exportToScheduleRelatedOnly)
    {
      List<DrxFamily> lListFamilies = new List<DrxFamily>();
      String lMissingFamilies = String.Empty;
      ResultStatus lResult = ResultStatus.kOk;

      // Get the DrxFamilyGroup for the Room Assignment Style and 
      // take the default family to show the user which family is used.
      DrxDictionaryFamilyGroupData lDrxFamilyGroupData = DrxDictionaryManager.instance().getDictionary(
          "JALRANIX_DICTIONARY_ROOM_ASSIGNEMENT_STYLE",
          false) as DrxDictionaryFamilyGroupData;

      // Add all families that are required.
      if (!roomGroupOnly)
      {
        // floorAreaOnly wins over exportToScheduleRelatedOnly when both are set.
        if (floorAreaOnly == true)
          lListFamilies.Add(DrxFloorManager.instance().FloorAreaFamily);
        else if (exportToScheduleRelatedOnly == true)
          lListFamilies.Add(DrxAreaTagManager.instance().FinishMaterialFamily);
        else
        {
          lListFamilies.Add(DrxDissectionManager.instance().DissectionNumberFamily);
          lListFamilies.Add(DrxDissectionManager.instance().DissectionTagFamily);
          lListFamilies.Add(DrxHeightUnderRoofRepManager.instance().HeightUnderRoofFamily);
          lListFamilies.Add(DrxRoomManager.instance().RoomTagMap.RoomFamily);
          lListFamilies.Add(DrxRoomManager.instance().RoomTagMap.SubRoomFamily);
          lListFamilies.Add(DrxRoomGroupManager.instance().RoomGroupFamily);
          lListFamilies.Add(DrxFloorManager.instance().FloorAreaFamily);

          // The style dictionary is optional; without it, its default family is not checked.
          if (null != lDrxFamilyGroupData)
          {
            lListFamilies.Add(lDrxFamilyGroupData.FamilyGroup.DefaultFamily);
          }
        }
      }
      else
        lListFamilies.Add(DrxRoomGroupManager.instance().RoomGroupFamily);

      // Check whether all families exist.
      int lFamilyCount = 0;
      foreach (DrxFamily lDrxFamily in lListFamilies)
      {
        // Null families and families the module names no file for (dissection and height under
        // roof) are skipped and left out of the listed names; the list shows every required
        // family, not only the missing ones.
        if (null != lDrxFamily && !String.IsNullOrEmpty(lDrxFamily.Name))
        {
          // Names are joined with line breaks, each indented by four spaces, so two families give
          // '    A', a line break and '    B'.
          if (lFamilyCount > 0) lMissingFamilies += System.Environment.NewLine;
          lMissingFamilies += "    ";
          lMissingFamilies += lDrxFamily.Name;
          // Loaded families pass without a file check, and once kFileNotFound is set a later
          // existing file does not clear it.
          if (lDrxFamily.isFamilyLoaded() == false)
          {
            lResult = lDrxFamily.familyFileExist() ? lResult :  ResultStatus.kFileNotFound;
          }
          lFamilyCount++;
        }
      }

      // Check if any family is missing and show it to the user.
      if(lResult == ResultStatus.kFileNotFound)
      {
        DrxResourceManager lResourceManager_Drx = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
        DrxResourceManager lResourceManager_InterD = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

        // Revit's library paths map names to folders; the folder under 'Areabook Library' is
        // inserted into the error text together with the family list.
        IDictionary<string, string> pathsInfo = DrxContext.currentContext().application().GetLibraryPaths();

        // Missing resources or paths end with kError and no dialog, replacing kFileNotFound.
        if (null == lResourceManager_InterD || null == lResourceManager_Drx || null == pathsInfo)
          return ResultStatus.kError;

        if (pathsInfo.ContainsKey("Areabook Library"))
        {
          String lErrorString = String.Format(lResourceManager_Drx.getString("ERROR_MissingFamily_AreaCalculationDetails"), pathsInfo["Areabook Library"], lMissingFamilies);
          DrxUiManager.instance().showTaskDialog_InstructionContent(DrxUiManager.instance().getCurrentDialog(),
            lResourceManager_Drx.getString("TaskDialog_Title_MissingFamily_AreaCalculation"),
            lResourceManager_Drx.getString("ERROR_MissingFamily_AreaCalculation"), 
            lErrorString,
            TaskDialogButtons.kOk);
        }
        else
        {
          // Without that library entry the dialog explains the missing library name instead of
          // listing families.
          DrxUiManager.instance().showTaskDialog_InstructionContent(DrxUiManager.instance().getCurrentDialog(),
            lResourceManager_InterD.getString("TaskDialog_Title_MissingAreaCalculationLibraryName"),
            lResourceManager_InterD.getString("ERROR_MissingAreaCalculationLibraryName"),
            lResourceManager_InterD.getString("ERROR_MissingAreaCalculationLibraryName_Details"),
            TaskDialogButtons.kOk);
        }
      }

      // kFileNotFound is still returned after either dialog, leaving the caller to decide whether
      // to stop.
      return lResult;
    }

        /// <summary>
        /// check for rooms not enclosed at level elevation
        /// </summary>
        /// <returns></returns>
        public static ResultStatus checkRoomsNotEnclosedAtLevelElevation()
        {
          // Lists every cached room flagged as not enclosed at its level elevation in one details
          // dialog. Returns kOk without a dialog when none is flagged, and kError when the
          // resources or the line format are missing.
          DrxResourceManager lResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
          if (null == lResourceManager) return ResultStatus.kError;

          // Per-room line format that receives the category name, the room number and the
          // element's integer id.
          String lTitle = lResourceManager.getString("TaskDialog_Warning_RoomsNotEclosedAtLevelElevation_Format");
          if (null == lTitle) return ResultStatus.kError;

          // iterate through the rooms and check for the room not enclosed at level elevation flag.

          Int32 lCount = DrxRoomManager.instance().CacheRooms.size();
          int lIndex = 0;
          Element lElement = null;

          String lDetails = String.Empty;
          int count = 0;

          ResultStatus result = ResultStatus.kOk;
          object cache = null;
          if (0 < lCount)
          {
            for (; lIndex < lCount; ++lIndex)
            {
              // result keeps the status of the last cache read, and that status is returned after
              // the dialog.
              result = DrxRoomManager.instance().CacheRooms.getAt(lIndex, ref lElement, ref cache);
              DrxCacheRoomData dataCache = cache as DrxCacheRoomData;

              // Besides the flag, a room needs an element, cache data and room data; any other
              // room is left out of the count and the list.
              if (null != lElement && null != dataCache && null !=dataCache.mRoomData && dataCache.NotEclosedAtLevelElevation)
              {
             
                count++;
            
                // Add information to detailed text list.
                String lRoomIssue = String.Format(lTitle, dataCache.mRoomData.CategoryData.Name, dataCache.mRoomData.Number, lElement.Id.IntegerValue);
                // Each line is preceded by a line break, so the details text starts with an empty
                // line.
                lDetails += System.Environment.NewLine;
                lDetails += lRoomIssue;
              }
            }
          }
          if (count == 0) return ResultStatus.kOk;
          // we have some issues, so generate a resulting message
          String lDialogTitle = lResourceManager.getString("TaskDialog_Warning_RoomsNotEclosedAtLevelElevation");
          String lInstruction = lResourceManager.getString("TaskDialog_Title_RoomsNotEclosedAtLevelElevation");
          String lContent = lResourceManager.getString("TaskDialog_Warning_RoomsNotEclosedAtLevelElevation_Hint");

          // The dialog only offers OK and does not change the returned status.
          DrxUiManager.instance().showTaskDialog_InstructionContentDetails(DrxUiManager.instance().getCurrentDialog(),
            lInstruction,
            lDialogTitle,
            lContent,
            lDetails,
            TaskDialogButtons.kOk);

          return result;
        }


    #endregion

    #region privates

    /// <summary>
    /// Turns the picked references into gross floor area entries. Walls and curtain systems go
    /// through wall contour detection, and model and detail lines and arcs through curve chain
    /// detection. Each successful detection appends the ring and its elements to mFloorData. Other
    /// element types, null references and failed detections add nothing, and both parameters are
    /// ignored.
    /// </summary>
    void GFA_AutomaticDetection(object sender, EventArgs e)
    {
      DrxResourceManager lResourceManager = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
      if (null != lResourceManager)
      {
        String lStatusString = lResourceManager.getString("PROMPT_GFA_Contour");
        // Progress is reported only when a progress dialog is already open; the range is set to
        // five times the reference count, and the loop below steps once per reference.
        if (null != DrxUiManager.instance().getCurrentProgressDialog())
        {
          DrxUiManager.instance().UpdateProgressDialog(
            false,
             lResourceManager.getString("TaskDialog_Title_Progress_GFADetection"),
            lResourceManager.getString("TaskDialog_Progess_GFADetection"),
             0,
            mContourElementsList.Count * 5,
            0);
        }

        foreach (Reference lReference in mContourElementsList)
        {
          if (null != DrxUiManager.instance().getCurrentProgressDialog())
          {
            DrxUiManager.instance().ProgressDialogPerfomStep(false);
          }

          if (null != lReference)
          {
            Element lElement = DrxContext.currentContext().document().GetElement(lReference.ElementId);
            if (null != lElement)
            {
              Type lElementType = lElement.GetType();

              // The type test is an exact comparison, so subclasses of these types match neither
              // branch.
              if (lElementType == typeof(Wall) || lElementType == typeof(CurtainSystem))
              {
                ElementArray lElementToBeDeleted = new ElementArray();
                DrxGeRing lContourRing = null;
                // The element array receives the elements of the detected contour and is stored
                // with the ring in the new entry.
                if (DrxContourDetectionManager.instance().detectWallCountour(lElement,
                  lElementToBeDeleted, ref lContourRing) == ResultStatus.kOk)
                {
                  mFloorData.GFASelectionData.addData(lContourRing, lElementToBeDeleted);
                  lStatusString = lResourceManager.getString("PROMPT_GFA_Contour");
                }
                else
                  lStatusString = lResourceManager.getString("PROMPT_ERROR_InvalidContour");
              }
              else if (lElementType == typeof(ModelLine) || lElementType == typeof(ModelArc) ||
                lElementType == typeof(DetailLine) || lElementType == typeof(DetailArc))
              {
                ElementArray lElementToBeDeleted = new ElementArray();
                DrxGeRing lContourRing = null;

                // Curve detection walks the joined chain with the room manager base, as
                // selectManualSubRoom does.
                if (DrxContourDetectionManager.instance().detectCurveCountour(lElement,
                  lElementToBeDeleted, ref lContourRing,DrxRoomManagerBase.instanceBase()) == ResultStatus.kOk)
                {
                  mFloorData.GFASelectionData.addData(lContourRing, lElementToBeDeleted);

                  lStatusString = lResourceManager.getString("PROMPT_GFA_Contour");
                }
                else
                  lStatusString = lResourceManager.getString("PROMPT_ERROR_InvalidContour");
              }
            }
          }
        }
      }
    }

    #endregion

    #endregion ======= methods ========

  }//end of DrxAreasPrompt
}// namespace
