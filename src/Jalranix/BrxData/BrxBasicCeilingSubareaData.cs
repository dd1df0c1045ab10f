/*
 * Holds the quantity data for one subarea of a basic ceiling: the host element ids it covers, an
 * outline face whose grid lines can be drawn, and fields for count, name, quantity ids, surface,
 * circumference, ignore, sign, quantity type and a VOB surface flag. registerFields defines those
 * fields once with the fields manager, and registerData binds nine of them to the international
 * standard and then calls registerFields. New objects come from createInstance, which takes a
 * cached prototype from the cache manager and lets the active standard manager build the concrete
 * object. process answers UI questions about highlight methods, field validity and read-only
 * state, mostly from the quantity type field. highlight fills a shared highlight context with
 * element ids, face curves or isolate lists, and may hand the context to the parent ceiling data
 * with some settings changed for the length of that call.
 */
using System;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
   /// <summary>
   /// Represents the ceiling subarea item data.
   /// </summary>
   [System.Runtime.InteropServices.Guid("00DDA4E5-E8EC-4268-88F6-A4EB63F62E65")]
   public class BrxBasicCeilingSubareaData : BrxQuantityElementBaseData
   {
      /// <summary>
      /// Represents the additional fields used by BrxBasicCeilingSubarea data.
      /// </summary>
      ///
      public enum EFields
      {
         /// <summary>
         /// Data indices start at 0 with kCount, so kName is 1, kQuantityId 2, kSurface 3,
         /// kCircumference 4, kIgnore 5, kSign 6, kQuantityType 7, kSize 8 and kRentalOat 9; kNone
         /// at -1 lies outside that range.
         /// </summary>
         kNone = -1,
         kCount = 0,
         kName,
         kQuantityId,
         kSurface,
         kCircumference,
         kIgnore,
         kSign,
         kQuantityType,
         kSize,
         kRentalOat
      }
      /// <summary>
      /// Represents the additional fields only used in german by BrxBasicCeilingSubarea data.
      /// </summary>
      ///
      public enum EFieldsDEU
      {
         /// <summary>
         /// With EFields.kSize being 8, kSurfaceVOB is data index 8 and the following kSize here
         /// becomes 9, the same number as EFields.kRentalOat.
         /// </summary>
         kSurfaceVOB = EFields.kSize,    // continues at kSize
         kSize,
      }

      #region member

      /// <summary>
      /// Gets the element ids. 
      /// </summary>
      public BrxElementIdArray ElementIds
      {
         // Returns the stored array itself, so a caller that changes it changes this object's
         // element list.
         get { return mElementIds; }
      }

      /// <summary>
      /// Gets the face circumference. 
      /// </summary>
      public BrxFaceData FaceCircumference
      {
         // Returns the stored face object, the one whose grid lines highlight draws and counts.
         get { return mFaceCircumference; }
      }

      /// <summary>
      /// Created together with the object and never replaced, because the field is readonly;
      /// copyFrom adds to it and Dispose releases it.
      /// </summary>
      protected readonly BrxElementIdArray mElementIds = new BrxElementIdArray();
      /// <summary>
      /// Copied in place by copyFrom rather than replaced, and released in Dispose after the base
      /// data.
      /// </summary>
      protected readonly BrxFaceData mFaceCircumference = new BrxFaceData();
      #endregion

      #region methods

      /// <summary>
      /// Compares two data objects.
      /// </summary>
      /// <param name="obj">Is an object implementing the interface IBrxData.<!DOCLOC
      ///            REF="BrxIData.obj">obj</!DOCLOC>.</param>
      /// <param name="context">Is the context.<!DOCLOC REF="BrxIData.context">context</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.compare">compare</!DOCLINK>
      ///          (<!DOCLOC REF="BrxIData.compare.obj">obj</!DOCLOC>, <!DOCLOC
      ///          REF="BrxIData.compare.context">context</!DOCLOC>).</returns>
      public override int CompareTo(Object obj, int context)
      {
         // The base comparison is the default answer; the steps below can only turn it into 0,
         // never into another non-zero value.
         int bResult = base.CompareTo(obj, context);

         // Only the area-consumption context applies the extra sign and ignore rule; every other
         // context keeps the base result unchanged.
         if (context != (int)QuantityDataContextTypes.kForAreaConsumption)
         {
            return bResult;
         }

         // An object of another type cannot be read with this class's field indices, so the base
         // result stands.
         BrxBasicCeilingSubareaData otherSubareaData = obj as BrxBasicCeilingSubareaData;
         if (otherSubareaData == null)
         {
            return bResult;
         }

         bool bOtherQuantityTypeSubareaCalculated = false;
         bool bOtherCountFieldCalculated = false;

         // The other object's sign goes into bOtherCountFieldCalculated and this object's sign
         // into bOtherQuantityTypeSubareaCalculated; both flags are reused for the ignore values
         // below.
         otherSubareaData.getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kSign, ref bOtherCountFieldCalculated);
         getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kSign, ref bOtherQuantityTypeSubareaCalculated);
         // Subareas with different signs keep the base order, so an added and a subtracted area
         // are never merged as equal.
         if (BrxUtilDb.compare(bOtherQuantityTypeSubareaCalculated ? 1 : 0, bOtherCountFieldCalculated ? 1 : 0) != CompareStatus.kEquals)
         {
            return bResult;
         }

         // Same pattern as for the sign: the other object's ignore flag into the first variable,
         // this object's into the second.
         otherSubareaData.getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kIgnore, ref bOtherCountFieldCalculated);
         getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kIgnore, ref bOtherQuantityTypeSubareaCalculated);
         // Same sign and same ignore flag make the two subareas equal for area consumption. For
         // example, a base result of -1 with both signs true and both ignore flags false becomes
         // 0; with ignore flags true and false it stays -1.
         return BrxUtilDb.compare(bOtherQuantityTypeSubareaCalculated ? 1 : 0, bOtherCountFieldCalculated ? 1 : 0) == CompareStatus.kEquals ? 0 : bResult;
      }

      /// <summary>
      /// Creates a new instance of this object.
      /// </summary>
      /// <param name="newDataType">Indicates how should be initalized the new date object. The new object could have: a new unique
      ///             ID (kNewUniqueId), a new unique ID only for the object (kNewUniqueIdOnlyObject), a new unique ID
      ///             for the object and sub and super data object (kNewUniqueIdAllData) or the same ID
      ///             (kSameId).<!DOCLOC REF="NewDataType">NewDataType</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.createNew">createNew</!DOCLINK>(<!DOCLOC
      ///          REF="BrxIData.createNew.newDataType">newDataType</!DOCLOC>).</returns>
      public override object createNew(NewDataType newDataType)
      {
         // kNewInstance is the only value that builds this exact class directly; every other
         // NewDataType value goes through the standard manager.
         if (newDataType == NewDataType.kNewInstance)
            return new BrxBasicCeilingSubareaData();
         else
         {
            BrxIData subareaData = null;
            // The standard manager belongs to the internationalization manager singleton; without
            // it no data can be created, so null is returned after a debug message.
            BrxIStandardManager standardManager = BrxBuildingBookInternationalizationManager.instance().StandardManager;
            if (standardManager == null)
            {
               BrxUtil.dbgMessage(string.Format("{0}::createInstance; standard manager not set!", typeof(BrxBasicCeilingSubareaData).Name));
               return null;
            }

            // The standard manager fills subareaData for the given data type, which lets the
            // active standard supply the object for this data type.
            standardManager.createData(ref subareaData, DataType.kBbiBasicCeilingSubareaData);
            // Whatever the manager returned must be this class or derive from it; any other type,
            // or none, ends in null.
            BrxBasicCeilingSubareaData newSubareaData = subareaData as BrxBasicCeilingSubareaData;
            if (newSubareaData == null)
            {
               BrxUtil.dbgMessage(string.Format("{0}::createInstance; failed!", typeof(BrxBasicCeilingSubareaData).Name));
               return null;
            }

            return newSubareaData;
         }
      }
      /// <summary>
      /// Copies all field values from the specified object to this object.
      /// </summary>
      /// <param name="obj">Object to copy from.<!DOCLOC REF="BrxIData.obj">obj</!DOCLOC>.</param>
      /// <param name="context">Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.copyFrom">copyFrom</!DOCLINK>
      ///          (<!DOCLOC REF="BrxIData.copyFrom.obj">obj</!DOCLOC>, <!DOCLOC REF="BrxQuantityData.copyFrom.context">context</!DOCLOC>).</param>
      public override void copyFrom(object obj, int context)
      {
         // Only another subarea data object is copied; for any other type nothing is copied, not
         // even the base fields.
         BrxBasicCeilingSubareaData otherSubareaData = obj as BrxBasicCeilingSubareaData;
         if (otherSubareaData != null)
         {
            // The other object's ids are added to this array, which is not cleared first, so ids
            // already held here stay.
            mElementIds.add(otherSubareaData.mElementIds);
            mFaceCircumference.copyFrom(otherSubareaData.mFaceCircumference);
            // Base fields are copied last, after the element ids and the outline face.
            base.copyFrom(obj, context);
         }
      }

      /// <summary>
      /// Gets the data id of this instance.
      /// </summary>
      /// <param name="context">Is the context.<!DOCLOC REF="BrxIData.getDataId.context">context</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.getDataId">getDataId</!DOCLINK>(<!DOCLOC
      ///          REF="BrxIData.getDataId.context">context</!DOCLOC>).</returns>
      public override Object getDataId(int context)
      {
         // The element-ids context returns the live id array instead of the object id, so callers
         // can compare subareas by the elements they cover.
         if (context == (int)QuantityDataContextTypes.kForElementIds)
         {
            return mElementIds;
         }
         // mnId is the object id kept by the base data.
         return mnId;
      }

      /// <summary>
      /// Creates the properties for the dialog.
      /// </summary>
      /// <param name="context">Is the context data.<!DOCLOC
      ///            REF="BrxIData.createProperties.context">context</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.createProperties">createProperties</!DOCLINK>(<!DOCLOC
      ///          REF="BrxIData.createProperties.context">context</!DOCLOC>).</returns>
      public override ResultStatus createProperties(BrxPropertiesContext context)
      {
         // The property context, its property set and the grid view are all needed further down,
         // so each missing link ends with kInvalidInput before anything is created.
         if (context == null)
            return ResultStatus.kInvalidInput;

         if (context.Properties == null)
            return ResultStatus.kInvalidInput;

         if (context.Properties.DataGridView == null)
            return ResultStatus.kInvalidInput;

         // The context menu is built before the base properties; a failure stops here and the base
         // properties are never created.
         ResultStatus eResult = createContextMenu(context, true, true, true, false, false, false, true);
         if (eResult != ResultStatus.kOk)
            return eResult;

         // Base properties must succeed before the subarea's own field group is added.
         eResult = base.createProperties(context);
         if (eResult != ResultStatus.kOk)
            return eResult;

         // An empty invisible-columns object is passed, so this method itself hides no columns of
         // the group.
         BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData();
         // The group key matches the name given to the field group in registerFields.
         return createInvisiblePropertiesToDialog("FieldGroupBbiBasicCeilingSubarea", context, invisibleColumns);
      }

      /// <summary>
      /// Called when a property has value has been modified.
      /// </summary>
      /// <param name="propertyModified">Contains the property.<!DOCLOC REF="BrxIData.onPropertyModified.propertyModified">propertyModified</!DOCLOC>.</param>
      /// <param name="context">Is the context.<!DOCLOC REF="BrxIData.onPropertyModified.context">context</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.onPropertyModified">onPropertyModified</!DOCLINK>(<!DOCLOC
      ///          REF="BrxIData.onPropertyModified.propertyModified">propertyModified</!DOCLOC>, <!DOCLOC
      ///          REF="BrxIData.onPropertyModified.context">context</!DOCLOC>).</returns>
      public override ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
      {
         // The base handler runs first and its error is returned as is, so it sees the property
         // even when the checks below would reject it.
         ResultStatus eResult = base.onPropertyModified(propertyModified, context);
         if (eResult != ResultStatus.kOk)
            return eResult;

         // The checks below walk property, parent row, grid and value; none of them changes data,
         // they only turn a missing link into kInvalidInput.
         if (propertyModified == null)
            return ResultStatus.kInvalidInput;

         if (propertyModified.Parent == null)
            return ResultStatus.kInvalidInput;

         BrxPropertyArrayArray parentData = propertyModified.Parent.Parent;
         if (parentData == null)
            return ResultStatus.kInvalidInput;

         if (parentData.DataGridView == null)
            return ResultStatus.kInvalidInput;

         if (propertyModified.Value == null)
            return ResultStatus.kInvalidInput;

         if (propertyModified.Value.ValueCurrent == null)
            return ResultStatus.kInvalidInput;
         // With every link present nothing else is done here; any update work is left to the base
         // handler.
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Sets the data to a dialog.
      /// </summary>
      /// <param name="context">Is the context information.<!DOCLOC
      ///            REF="BrxIData.setDataToDialog.context">context</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.setDataToDialog">setDataToDialog</!DOCLINK>(<!DOCLOC
      ///          REF="BrxIData.setDataToDialog.context">context</!DOCLOC>).</returns>
      public override ResultStatus setDataToDialog(BrxPropertiesContext context)
      {
         // No subarea-specific dialog data; the base class fills the dialog.
         return base.setDataToDialog(context);
      }

      /// <summary>
      /// Highlight this object.
      /// </summary>
      /// <param name="obj">Is an object.<!DOCLOC REF="BrxIData.highlight.obj">obj</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.highlight">highlight</!DOCLINK>(<!DOCLOC
      ///          REF="BrxIData.highlight.obj">obj</!DOCLOC>).</returns>
      public override ResultStatus highlight(object obj)
      {
         // Only a highlight context is accepted; any other argument returns kInvalidInput without
         // touching the base highlight.
         BrxHighlightContext highlightContext = obj as BrxHighlightContext;
         if (highlightContext == null)
         {
            return ResultStatus.kInvalidInput;
         }

         // Cleared only in element mode, where this method collects the element ids itself and the
         // base highlight must not run as well.
         bool bUseBaseHighlight = true;
         // The parent is treated as ceiling data when it is one; it is null otherwise, and every
         // step that needs the parent is then skipped.
         BrxBasicCeilingData memberbbiBasicCeilingData = mParentData as BrxBasicCeilingData;
         // In counting mode nothing is drawn; a subarea adds one to the face total only when the
         // method is face highlighting and its outline has at least one grid line.
         if (highlightContext.CountFacesForHighlightEnabled == true)
         {
            if (highlightContext.HighlightMethod == HighlightMethod.kHighlightFaces)
            {
               if (mFaceCircumference.GridLines != null)
               {
                  if (mFaceCircumference.GridLines.Size > 0)
                  {
                     highlightContext.TotalCountOfFacesForHighlight = highlightContext.TotalCountOfFacesForHighlight + 1;
                  }
               }
            }
         }
         else
         {
            // Collecting for elements happens only when the context asks for element highlighting;
            // otherwise only the isolate step below may run.
            if (highlightContext.HighlightElements == true)
            {
               if (highlightContext.HighlightMethod == HighlightMethod.kElement)
               {
                  // From here on the base highlight is skipped, including at the early return in
                  // the isolate branch.
                  bUseBaseHighlight = false;
                  for (int idx = 0; idx < mElementIds.Size; idx++)
                  {
                     // Ids that no longer resolve to an element are skipped without an error.
                     Autodesk.Revit.DB.Element element = mElementIds.getElementAt(idx);
                     if (element != null)
                     {
                        highlightContext.ElementIds.add(element.Id);
                        // For a stacked wall, the walls it consists of are added too, read from
                        // the cache manager into a temporary array that is released when the block
                        // ends.
                        if (BrxUtil.isElementStackedWall(element) == true)
                        {
                           using (Autodesk.Revit.DB.ElementArray stackedWalls = new Autodesk.Revit.DB.ElementArray())
                           {
                              BrxCacheManager.instance().getStackedWallWalls(element, stackedWalls);
                              highlightContext.ElementIds.add(stackedWalls);
                           }
                        }
                     }
                  }
               }
               else
               {
                  // Face highlighting adds the outline's grid lines as curves; a null grid line
                  // list adds nothing.
                  if (highlightContext.HighlightMethod == HighlightMethod.kHighlightFaces)   // on purpose dont use the required highlight method itemData here
                  {
                     if (mFaceCircumference.GridLines != null)
                     {
                        highlightContext.addCurves(mFaceCircumference.GridLines, true, 1);
                     }
                  }
               }

               // For any method other than element highlighting the parent ceiling is also
               // involved, either through the transparency list or a nested call.
               if (highlightContext.HighlightMethod != HighlightMethod.kElement)
               {
                  // kUndefined adds this subarea's isolate elements to the transparency list
                  // instead of calling the parent.
                  if (highlightContext.HighlightMethod == HighlightMethod.kUndefined)    // then this is the gui element
                  {
                     BrxBuildingBookManager.instance().getElementsForIsolate(mElementIds, highlightContext.ElementToSetTransparencyIds);
                  }
                  else   // set to element view before generation
                  {
                     // Without a parent ceiling there is nothing to show behind the subarea, so
                     // this step is skipped.
                     if (memberbbiBasicCeilingData != null)
                     {
                        // The parent is called with method kUndefined and isolation off, and both
                        // values are restored right after, so the caller's context ends as it was.
                        HighlightMethod eOldHighlightMethod = highlightContext.HighlightMethod;
                        highlightContext.HighlightMethod = HighlightMethod.kUndefined;

                        bool bOldIsolateElements = highlightContext.IsolateElements;
                        highlightContext.IsolateElements = false;

                        memberbbiBasicCeilingData.highlight(highlightContext);

                        highlightContext.HighlightMethod = eOldHighlightMethod;
                        highlightContext.IsolateElements = bOldIsolateElements;
                     }
                  }
               }
            }
         }

         // Isolation runs after the collecting steps and also in counting mode.
         if (highlightContext.IsolateElements == true)
         {
            // Only the balcony isolate method is handled here; for other isolate methods only the
            // base highlight may follow.
            if (highlightContext.HighlightIsolateMethod == HighlightIsolateMethod.kIsolateBalcony)
            {
               // When elements are not highlighted, this subarea's own elements are added to the
               // isolate list.
               if (highlightContext.HighlightElements == false)
               {
                  BrxBuildingBookManager.instance().getElementsForIsolate(mElementIds, highlightContext.ElementToIsolateIds);
               }
               else
               {
                  // With a parent ceiling present, the parent handles isolation with element
                  // highlighting turned off; without one, the subarea's own elements are isolated
                  // instead.
                  if (memberbbiBasicCeilingData != null)
                  {
                     // HighlightElements is true in this branch, so setting it back to true
                     // afterwards restores the caller's value.
                     highlightContext.HighlightElements = false;    // no highlighting of elements desired at this stage
                     ResultStatus eResult = memberbbiBasicCeilingData.highlight(highlightContext);
                     highlightContext.HighlightElements = true;     // reset the flag

                     // Leaves the method early: the base highlight result when base highlighting
                     // is still on, otherwise the parent's result.
                     if (bUseBaseHighlight == true)
                        return base.highlight(obj);
                     else
                        return eResult;
                  }
                  else
                  {
                     // Fallback with no parent ceiling: isolate this subarea's own elements.
                     BrxBuildingBookManager.instance().getElementsForIsolate(mElementIds, highlightContext.ElementToIsolateIds);
                  }
               }
            }
         }

         // Base highlighting runs unless element mode collected the ids itself.
         if (bUseBaseHighlight == true)
         {
            base.highlight(obj);
         }
         // The base result is not passed on; reaching this point always gives kOk.
         return ResultStatus.kOk;
      }
      /// <summary>
      /// Registers this object to the building book manager.
      /// </summary>
      /// <param name="registerContextData">Gets or sets the context.<!DOCLOC
      ///            REF="BrxIData.registerData.registerContextData">registerContextData</!DOCLOC>.</param>
      public override void registerData(BrxRegisterContextData registerContextData)
      {
         // A priority query only sets the priority to sub-element data and registers nothing; a
         // null context or any other type takes the registration branch.
         if (registerContextData != null && registerContextData.Type == BrxRegisterContextData.EType.kGetRegistrationPriority)
         {
            registerContextData.Priority = BrxRegisterContextData.EPriority.kSubelementData;
         }
         else
         {
            // Lists the fields that belong to the international standard for this data type before
            // registering with it.
            Jalranix.CyvivikData.CyvivikQuantityConfigurationData memberData = new Jalranix.CyvivikData.CyvivikQuantityConfigurationData();
            if (memberData != null)
            {
               // Nine fields are listed, count through quantity type and then the VOB surface
               // flag; the EFields kSize and kRentalOat slots are not in the list.
               memberData.addField(BuildingBookStandard.kInternational, Fields.kBbiBasicCeilingSubareaCount);
               memberData.addField(BuildingBookStandard.kInternational, Fields.kBbiBasicCeilingSubareaName);
               memberData.addField(BuildingBookStandard.kInternational, Fields.kBbiBasicCeilingSubareaQuantityId);
               memberData.addField(BuildingBookStandard.kInternational, Fields.kBbiBasicCeilingSubareaSurface);
               memberData.addField(BuildingBookStandard.kInternational, Fields.kBbiBasicCeilingSubareaCircumference);
               memberData.addField(BuildingBookStandard.kInternational, Fields.kBbiBasicCeilingSubareaIgnore);
               memberData.addField(BuildingBookStandard.kInternational, Fields.kBbiBasicCeilingSubareaSign);
               memberData.addField(BuildingBookStandard.kInternational, Fields.kBbiBasicCeilingSubareaQuantityType);

               memberData.addField(BuildingBookStandard.kInternational, Fields.kBbiBasicCeilingSubareaSurfaceVOB);
            }
            // Registration with the configuration comes before the field definitions are added by
            // registerFields.
            registerData(registerContextData, memberData);

            // registerFields is static and runs again on every registration call that is not a
            // priority query.
            registerFields();
         }
      }

      /// <summary>
      /// Processes additional processes tasks.
      /// </summary>
      /// <param name="processType">Indicates the type of process.<!DOCLOC
      ///            REF="BrxIData.process.processType">processType</!DOCLOC>.</param>
      /// <param name="context">Has no documentation.<!DOCLOC REF="BrxIData.process.context">context</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.process">process</!DOCLINK>(<!DOCLOC
      ///          REF="BrxIData.process.processType">processType</!DOCLOC>, <!DOCLOC
      ///          REF="BrxIData.process.context">context</!DOCLOC>).</returns>
      public override ResultStatus process(ProcessType processType, BrxProcessContextData context)
      {
         // Process types not listed here, kUpdate among them, skip the switch and return kOk
         // without calling the base class.
         switch (processType)
         {
            case ProcessType.kImport:
               {
                  // Import is passed to the base class, but its result is not returned; this case
                  // always gives kOk.
                  base.process(processType, context);
                  break;
               }
            case ProcessType.kIsHighlightMethodAvailable:
               {
                  // The highlight method being asked about arrives as an integer in the context.
                  HighlightMethod eHighlightMethod = (HighlightMethod)context.IntValue;
                  int nQuantityTypeValue = -1;
                  // Component subareas offer no highlight method at all, whatever method is asked
                  // for.
                  getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kQuantityType, ref nQuantityTypeValue);

                  // should not be available for this quantity type
                  if (nQuantityTypeValue == (int)QuantityType.kComponent)
                  {
                     return ResultStatus.kNotSet;
                  }

                  // Element highlighting needs a parent quantity element whose element id still
                  // resolves to an element.
                  if (eHighlightMethod == HighlightMethod.kElement)
                  {
                     // A parent of another type, or none, gives kInvalidInput; a parent whose
                     // element is gone gives kNotFound.
                     BrxQuantityElementBaseData parentData = mParentData as BrxQuantityElementBaseData;
                     if (parentData == null)
                        return ResultStatus.kInvalidInput;

                     if (parentData.ElementId.getElement() == null)
                        return ResultStatus.kNotFound;
                     // A resolvable parent element makes element highlighting available: the
                     // switch ends and kOk is returned.
                     break;
                  }
                  // Any other highlight method is decided by the base class.
                  return base.process(processType, context);
               }
            // Reports through context.IntValue whether the field in FieldDefinitionData is flagged
            // for this subarea; later steps may set the value again.
            case ProcessType.kIsFieldValueValid:
               {
                  if (context == null)
                  {
                     return ResultStatus.kInvalidInput;
                  }
                  if (context.FieldDefinitionData == null)
                  {
                     return ResultStatus.kInvalidInput;
                  }

                  // A failing read of the quantity type is returned as is, before IntValue is set.
                  int nQuantityTypeValue = -1;
                  {
                     ResultStatus eResult = getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kQuantityType, ref nQuantityTypeValue);
                     if (eResult != ResultStatus.kOk)
                     {
                        return eResult;
                     }
                  }

                  // should not be available for this quantity type
                  if (nQuantityTypeValue == (int)QuantityType.kComponent)
                  {
                     // A component subarea first gets 0 for every field, and the quantity type
                     // kAdditionalQuantity flags only the ignore field; other quantity types leave
                     // IntValue as the caller set it.
                     context.IntValue = 0;
                  }
                  else if (nQuantityTypeValue == (int)QuantityType.kAdditionalQuantity)
                  {
                     if ((int)context.FieldDefinitionData.DataField == (int)Fields.kBbiBasicCeilingSubareaIgnore)
                       context.IntValue = 1;
                     else
                       context.IntValue = 0;
                  }

                  // A ref argument need not be assigned by the callee, so the -1.0 start makes an
                  // unread surface count as negative.
                  double dValue = -1.0;
                  getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kSurface, ref dValue);
                  // A negative surface flags the surface field with 1 after the quantity type
                  // steps. For example, a component subarea with surface -2.0 first gets 0 and
                  // then 1 when the field asked about is the surface.
                  if (((int)context.FieldDefinitionData.DataField == (int)Fields.kBbiBasicCeilingSubareaSurface) && dValue < 0.0)
                  {
                     context.IntValue = 1;
                  }

                  dValue = -1.0;
                  getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kCircumference, ref dValue);
                  // Same rule for the circumference field: a negative circumference gives 1.
                  if (((int)context.FieldDefinitionData.DataField == (int)Fields.kBbiBasicCeilingSubareaCircumference) && dValue < 0.0)
                  {
                     context.IntValue = 1;
                  }
                  break;
               }
            // Three methods are offered in the UI: element, bounding box and faces, returned as a
            // list in ExtraData.
            case ProcessType.kUiGetSupportedHighlightMethods:
               {
                  BrxIntArray highlightMethods = new BrxIntArray();
                  highlightMethods.Add((int)HighlightMethod.kElement);
                  highlightMethods.Add((int)HighlightMethod.kHighlightBoundingBox);
                  highlightMethods.Add((int)HighlightMethod.kHighlightFaces);
                  context.ExtraData = highlightMethods;
                  break;
               }
            // Reports through context.IntValue whether the given field is read-only: 0 for every
            // field of a component subarea, otherwise 1 for surface and circumference and 0 for
            // all other fields.
            case ProcessType.kIsFieldValueReadOnly:
               {
                  int nQuantityTypeValue = -1;
                  {
                     ResultStatus eResult = getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kQuantityType, ref nQuantityTypeValue);
                     if (eResult != ResultStatus.kOk)
                     {
                        return eResult;
                     }
                  }

                  // should not be available for this quantity type
                  if (nQuantityTypeValue == (int)QuantityType.kComponent)
                  {
                     context.IntValue = 0;
                  }
                  else
                  {
                     // This null check only covers the non-component branch.
                     if (context == null)
                        return ResultStatus.kInvalidInput;

                     BrxFieldDefinitionData fieldDefinitionData = context.FieldDefinitionData;
                     if (fieldDefinitionData == null)
                        return ResultStatus.kInvalidInput;

                     // Surface and circumference are also marked UiReadOnly in registerFields;
                     // here they stay read-only for every quantity type except component.
                     switch (fieldDefinitionData.DataField)
                     {
                        case Fields.kBbiBasicCeilingSubareaSurface:
                        case Fields.kBbiBasicCeilingSubareaCircumference:
                           {
                              context.IntValue = 1;
                           }
                           break;
                        default:
                           {
                              context.IntValue = 0;
                           }
                           break;
                     }
                  }
                  break;
               }

         }
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Gets the type of the data.
      /// </summary>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.getDataType">getDataType</!DOCLINK>().</returns>
      public override DataType getDataType()
      {
         // Matches the type passed to the standard manager in createNew and to the cache manager
         // in createInstance.
         return DataType.kBbiBasicCeilingSubareaData;
      }

      /// <summary>
      /// Updates the object with new data.
      /// </summary>
      /// <param name="oldData">Contains the old data.<!DOCLOC
      ///            REF="BrxIData.update.oldData">oldData</!DOCLOC>.</param>
      /// <param name="context">Is a context class.<!DOCLOC REF="BrxIData.update.context">context</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.update">update</!DOCLINK>(<!DOCLOC
      ///          REF="BrxIData.update.oldData">oldData</!DOCLOC>, <!DOCLOC
      ///          REF="BrxIData.update.context">context</!DOCLOC>).</returns>
      public override ResultStatus update(BrxQuantityData oldData, BrxPropertiesContext context)
      {
         // The base update's result is not returned; this method always gives kOk.
         base.update(oldData, context);
         // kUpdate has no case in process, so this call returns kOk without doing any work, and
         // the null context is never read.
         process(ProcessType.kUpdate, null);
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Translates general field indices into this class's data indices: surface and circumference
      /// as doubles, anything else kNotImplementedYet.
      /// </summary>
      public override ResultStatus getGeneralFieldValueExt(int nIndex, ref double dValue)
      {
         // we need these helper funcs so that external dlls can access these values although the corresponding fieldinfo cannot be imported via idl

         if (nIndex == (int)GeneralFields.kSurface)
         {
            return base.getFieldValueExt((int)BrxBasicCeilingSubareaData.EFields.kSurface, ref dValue);
         }

         if (nIndex == (int)GeneralFields.kCircumference)
         {
            return base.getFieldValueExt((int)BrxBasicCeilingSubareaData.EFields.kCircumference, ref dValue);
         }

         return ResultStatus.kNotImplementedYet;
      }

      /// <summary>
      /// The integer overload answers only the quantity type.
      /// </summary>
      public override ResultStatus getGeneralFieldValueExt(int nIndex, ref int dValue)
      {
         // we need these helper funcs so that external dlls can access these values although the corresponding fieldinfo cannot be imported via idl

         if (nIndex == (int)GeneralFields.kQuantityType)
         {
            return base.getFieldValueExt((int)BrxBasicCeilingSubareaData.EFields.kQuantityType, ref dValue);
         }
         return ResultStatus.kNotImplementedYet;
      }

      /// <summary>
      /// The boolean overload answers only the ignore flag.
      /// </summary>
      public override ResultStatus getGeneralFieldValueExt(int nIndex, ref bool bValue)
      {
         // we need these helper funcs so that external dlls can access these values although the corresponding fieldinfo cannot be imported via idl

         if (nIndex == (int)GeneralFields.kIgnore)
         {
            return base.getFieldValueExt((int)BrxBasicCeilingSubareaData.EFields.kIgnore, ref bValue);
         }
         return ResultStatus.kNotImplementedYet;
      }

      /// <summary>
      /// Adds the subarea field group's columns to a dialog that already exists, where
      /// createProperties builds them for a new one; no columns are hidden.
      /// </summary>
      public override ResultStatus setAdditionalDataToDialog(BrxPropertiesContext context)
      {
         BrxInvisibleColumnsData invisibleColumns = new BrxInvisibleColumnsData();
         return addInvisiblePropertiesToDialog("FieldGroupBbiBasicCeilingSubarea", context, invisibleColumns);
      }

      /// <summary>
      /// Creates an instance of this object.
      /// </summary>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.createInstance">createInstance</!DOCLINK>().</returns>
      new public static BrxBasicCeilingSubareaData createInstance()
      {
         // The cache manager holds a prototype for each data type; without one there is nothing to
         // clone and null is returned.
         BrxBasicCeilingSubareaData memberData = BrxCacheManager.getObject(DataType.kBbiBasicCeilingSubareaData) as BrxBasicCeilingSubareaData;
         if (memberData == null)
         {
            return null;
         }

         // kNewCompleteData is not kNewInstance, so createNew takes the standard manager path, and
         // the result may be null if that manager is missing.
         return memberData.createNew(NewDataType.kNewCompleteData) as BrxBasicCeilingSubareaData;
      }

      /// <summary>
      /// Registers the customer fields to the building book.
      /// </summary>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.registerFields">registerFields</!DOCLINK>().</returns>
      public static ResultStatus registerFields()
      {
         // Each registration below replaces eResult, so the value returned is the status of the
         // last call made, the circumference field's when every step runs.
         ResultStatus eResult = ResultStatus.kOk;
         BrxFieldsManager memberFieldsManager = BrxFieldsManager.instance();
         if (memberFieldsManager == null)
         {
            return ResultStatus.kInvalidInput;
         }

         // The group is registered before its fields because every field definition points to it
         // through UiGroupData.
         BrxFieldDefinitionGroupData ceilingSubareaFieldGroup = new BrxFieldDefinitionGroupData();
         if (ceilingSubareaFieldGroup != null)
         {
            ceilingSubareaFieldGroup.Name.@set("FieldGroupBbiBasicCeilingSubarea", false, Modules.kNone, Culture.kInvalid);
            ceilingSubareaFieldGroup.Index = 0;
            ceilingSubareaFieldGroup.TreeLevels = 0;
            // The group is keyed by both the field group id and the data type, linking it to
            // kBbiBasicCeilingSubareaData.
            eResult = memberFieldsManager.addFieldDefinitionGroup(FieldGroups.kBbiBasicCeilingSubarea, DataType.kBbiBasicCeilingSubareaData, ceilingSubareaFieldGroup);

            BrxStringResource strNotAvailable = new BrxStringResource();
            if (strNotAvailable == null)
            {
               return ResultStatus.kInvalidInput;
            }
            // One shared "not available" string is shown by the quantity id and circumference
            // fields when they have no value.
            strNotAvailable.@set("StrValueNotAvailable", true, Modules.kBuildingBookInternational, Culture.kNeutral);

            BrxFieldDefinitionDataInteger fieldCount = new BrxFieldDefinitionDataInteger();
            if (fieldCount != null)
            {
               fieldCount.Name.@set("FieldCount", true, Modules.kBuildingBookInternational, Culture.kNeutral);
               fieldCount.UiGroupData = ceilingSubareaFieldGroup;
               // UI column and data index are both 0 for the count; several later fields use a UI
               // column that differs from their data index.
               fieldCount.UiIndex = (int)EFields.kCount;
               fieldCount.DataIndex = (int)EFields.kCount;
               fieldCount.UiEditable = true;
               fieldCount.UIColumnCanBeHidden = false;
               eResult = memberFieldsManager.addFieldDefinition(Fields.kBbiBasicCeilingSubareaCount, fieldCount);
            }

            BrxFieldDefinitionDataString fieldName = new BrxFieldDefinitionDataString();
            if (fieldName != null)
            {
               fieldName.Name.@set("FieldElement", true, Modules.kBuildingBookInternational, Culture.kNeutral);
               fieldName.UiGroupData = ceilingSubareaFieldGroup;
               fieldName.UiIndex = (int)EFields.kName;
               fieldName.DataIndex = (int)EFields.kName;
               fieldName.UiEditable = true;
               fieldName.UiProcessModified = false;
               fieldName.UiReadOnly = false;
               fieldName.UiProcessReadOnly = true;
               fieldName.UiMultiEdit = true;
               fieldName.UIColumnCanBeHidden = false;
               fieldName.UiFormatType = BrxFieldDefinitionDataString.EFormatType.kString;
               eResult = memberFieldsManager.addFieldDefinition(Fields.kBbiBasicCeilingSubareaName, fieldName);
            }

            BrxFieldDefinitionDataIntegerArray fieldQuantityIDs = new BrxFieldDefinitionDataIntegerArray();
            if (fieldQuantityIDs != null)
            {
               fieldQuantityIDs.Name.@set("FieldQuantityId", true, Modules.kBuildingBookInternational, Culture.kNeutral);
               fieldQuantityIDs.UiGroupData = ceilingSubareaFieldGroup;
               // UI column 6 versus data index 2: the quantity ids appear after circumference in
               // the grid.
               fieldQuantityIDs.UiIndex = 6;
               fieldQuantityIDs.DataIndex = (int)EFields.kQuantityId;
               fieldQuantityIDs.UiEditable = true;
               fieldQuantityIDs.Sorted = true;
               fieldQuantityIDs.UiShowWhenValueNotSet = strNotAvailable;
               eResult = memberFieldsManager.addFieldDefinition(Fields.kBbiBasicCeilingSubareaQuantityId, fieldQuantityIDs);
            }

            BrxFieldDefinitionDataBoolean ignoreField = new BrxFieldDefinitionDataBoolean();
            if (ignoreField != null)
            {
               ignoreField.Name.@set("FieldIgnore", true, Modules.kBuildingBookInternational, Culture.kNeutral);
               ignoreField.UiGroupData = ceilingSubareaFieldGroup;
               // UI column 7 versus data index 5.
               ignoreField.UiIndex = 7;
               ignoreField.DataIndex = (int)EFields.kIgnore;
               ignoreField.UiEditable = true;
               ignoreField.UiReadOnly = false;
               ignoreField.UiProcessModified = true;
               ignoreField.UiProcessReadOnly = true;
               ignoreField.UiProcessNotAvailable = true;
               ignoreField.UiMultiEdit = true;
               ignoreField.UiValidationArray.add(memberFieldsManager.ValidatorBool);
               ignoreField.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kYesNo;
               ignoreField.UIColumnCanBeHidden = false;
               eResult = memberFieldsManager.addFieldDefinition(Fields.kBbiBasicCeilingSubareaIgnore, ignoreField);
               // The group records this field as its ignore field, which the group can then use to
               // find the ignore value of a row.
               ceilingSubareaFieldGroup.IgnoreFieldDefinitionData = ignoreField;
            }

            BrxFieldDefinitionDataBoolean signField = new BrxFieldDefinitionDataBoolean();
            if (signField != null)
            {
               signField.Name.@set("FieldSign", true, Modules.kBuildingBookInternational, Culture.kNeutral);
               signField.UiGroupData = ceilingSubareaFieldGroup;
               // Sign is shown in column 2 but stored at data index 6.
               signField.UiIndex = 2;
               signField.DataIndex = (int)EFields.kSign;
               signField.UiEditable = true;
               signField.UiFormatType = BrxFieldDefinitionDataBoolean.EFormatType.kSign;
               signField.UiReadOnly = false;
               signField.UiProcessReadOnly = true;
               signField.UiMultiEdit = true;
               eResult = memberFieldsManager.addFieldDefinition(Fields.kBbiBasicCeilingSubareaSign, signField);
            }

            BrxFieldDefinitionDataInteger quantityTypeField = new BrxFieldDefinitionDataInteger();
            if (quantityTypeField != null)
            {
               quantityTypeField.Name.@set("FieldQuantityType", true, Modules.kBuildingBookInternational, Culture.kNeutral);
               quantityTypeField.UiGroupData = ceilingSubareaFieldGroup;
               quantityTypeField.UiIndex = 8;
               quantityTypeField.DataIndex = (int)EFields.kQuantityType;
               quantityTypeField.UiEditable = true;
               quantityTypeField.UiFormatType = BrxFieldDefinitionDataInteger.EFormatType.kEnumItem;
               // The quantity type is edited as an enum item whose entries come from the building
               // part type handler.
               quantityTypeField.EnumHandleData = new BrxBuildingPartTypeEnumHandleData();
               quantityTypeField.MainDataIdValue = 3;
               eResult = memberFieldsManager.addFieldDefinition(Fields.kBbiBasicCeilingSubareaQuantityType, quantityTypeField);
               // The group uses the quantity type field as the field that tells a row's child data
               // type.
               ceilingSubareaFieldGroup.ChildDataTypeFieldDefinitionData = quantityTypeField;
            }

            BrxFieldDefinitionDataBoolean surfaceVOBField = new BrxFieldDefinitionDataBoolean();
            if (surfaceVOBField != null)
            {
               surfaceVOBField.Name.@set("FieldSurfaceVOB", true, Modules.kBuildingBookInternational, Culture.kNeutral);
               surfaceVOBField.UiGroupData = ceilingSubareaFieldGroup;
               surfaceVOBField.UiIndex = 4;
               // Stored at the DEU index 8; in the grid it sits in column 4, between surface and
               // circumference.
               surfaceVOBField.DataIndex = (int)EFieldsDEU.kSurfaceVOB;
               surfaceVOBField.UiEditable = true;
               surfaceVOBField.UiReadOnly = false;
               surfaceVOBField.UiProcessReadOnly = true;
               surfaceVOBField.UiMultiEdit = true;
               eResult = memberFieldsManager.addFieldDefinition(Fields.kBbiBasicCeilingSubareaSurfaceVOB, surfaceVOBField);
            }

            BrxFieldDefinitionDataDouble surfaceField = new BrxFieldDefinitionDataDouble();
            // surfaceField is created before its calculation data is fetched so the calculation
            // can be linked to it before the field is registered.
            BrxFieldCalculationData fieldCalculationDataForSurface = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiBasicCeilingSubareaSurface, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
            if (fieldCalculationDataForSurface != null)
            {
               // The surface calculation combines this value with the sign, count and VOB filter
               // fields, so those three must be created before this point.
               fieldCalculationDataForSurface.ChildFieldDefinitionData = surfaceField;
               fieldCalculationDataForSurface.ChildSignFieldDefinitionData = signField;
               fieldCalculationDataForSurface.ChildCountFieldDefinitionData = fieldCount;
               fieldCalculationDataForSurface.ChildCalculationFilterFieldDefinitionData = surfaceVOBField;
            }
            if (surfaceField != null)
            {
               surfaceField.Name.@set("FieldSurface", true, Modules.kBuildingBookInternational, Culture.kNeutral);
               surfaceField.UiGroupData = ceilingSubareaFieldGroup;
               surfaceField.UiIndex = (int)EFields.kSurface;
               surfaceField.DataIndex = (int)EFields.kSurface;
               surfaceField.UiEditable = true;
               surfaceField.UiProcessReadOnly = true;
               surfaceField.UiProcessModified = true;
               surfaceField.UiCanBeOverriden = true;
               surfaceField.UiProcessCanBeOverriden = true;
               // Read-only by default but overridable, so a calculated surface can be replaced by
               // a value entered by hand.
               surfaceField.UiReadOnly = true;
               surfaceField.UiUnits = Units.kArea;
               surfaceField.UiProcessNotAvailable = true;
               surfaceField.UiValidationArray.add(memberFieldsManager.ValidatorArea);
               surfaceField.FieldCalculationData = fieldCalculationDataForSurface;
               eResult = memberFieldsManager.addFieldDefinition(Fields.kBbiBasicCeilingSubareaSurface, surfaceField);
            }

            BrxFieldDefinitionDataDouble circumferenceField = new BrxFieldDefinitionDataDouble();
            // The circumference calculation is fetched for Fields.kBbiBasicCeilingCircumference
            // and is linked to the same sign, count and VOB fields as the surface.
            BrxFieldCalculationData fieldCalculationDataForCircumference = BrxFieldCalculationData.getFieldCalculationData(Fields.kBbiBasicCeilingCircumference, BrxFieldCalculationData.EType.kIgnoreSignCountFilter);
            if (fieldCalculationDataForCircumference != null)
            {
               fieldCalculationDataForCircumference.ChildFieldDefinitionData = circumferenceField;
               fieldCalculationDataForCircumference.ChildSignFieldDefinitionData = signField;
               fieldCalculationDataForCircumference.ChildCountFieldDefinitionData = fieldCount;
               fieldCalculationDataForCircumference.ChildCalculationFilterFieldDefinitionData = surfaceVOBField;
            }
            if (circumferenceField != null)
            {
               circumferenceField.Name.@set("FieldCircumference", true, Modules.kBuildingBookInternational, Culture.kNeutral);
               circumferenceField.UiGroupData = ceilingSubareaFieldGroup;
               // UI column 5 versus data index 4.
               circumferenceField.UiIndex = 5;
               circumferenceField.DataIndex = (int)EFields.kCircumference;
               circumferenceField.UiEditable = true;
               circumferenceField.UiUnits = Units.kLength;
               circumferenceField.UiProcessModified = true;
               circumferenceField.UiCanBeOverriden = true;
               circumferenceField.UiProcessCanBeOverriden = true;
               circumferenceField.UiReadOnly = true;
               circumferenceField.UiProcessReadOnly = true;
               circumferenceField.UiProcessNotAvailable = true;
               circumferenceField.UiShowWhenValueNotSet = strNotAvailable;
               circumferenceField.UiValidationArray.add(memberFieldsManager.ValidatorLength);
               circumferenceField.FieldCalculationData = fieldCalculationDataForCircumference;
               eResult = memberFieldsManager.addFieldDefinition(Fields.kBbiBasicCeilingSubareaCircumference, circumferenceField);
            }
         }
         // Returns only the latest status; an earlier failed registration does not stop the steps
         // that follow it.
         return eResult;
      }

      /// <summary>
      /// Sets the id with the data out of the element.
      /// </summary>
      /// <param name="elem">Is the element.<!DOCLOC REF="BrxBasicCeilingSubareaData.setQuantityId.elem">elem</!DOCLOC>.</param>
      /// <param name="bodyCentroid">Is the centroid of the body.<!DOCLOC
      ///            REF="BrxBasicCeilingSubareaData.setQuantityId.bodyCentroid">bodyCentroid</!DOCLOC>.</param>
      /// <param name="bCreateUniqueQuantityId">Indicates whether a unique quantity id is created.<!DOCLOC
      ///            REF="BrxBasicCeilingSubareaData.setQuantityId.bCreateUniqueQuantityId">bCreateUniqueQuantityId</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.setQuantityId">setQuantityId</!DOCLINK>(<!DOCLOC
      ///          REF="BrxBasicCeilingSubareaData.setQuantityId.elem">elem</!DOCLOC>, <!DOCLOC
      ///          REF="BrxBasicCeilingSubareaData.setQuantityId.bodyCentroid">bodyCentroid</!DOCLOC>, <!DOCLOC
      ///          REF="BrxBasicCeilingSubareaData.setQuantityId.bCreateUniqueQuantityId">bCreateUniqueQuantityId</!DOCLOC>).</returns>
      public ResultStatus setQuantityId(Autodesk.Revit.DB.Element elem, Autodesk.Revit.DB.XYZ bodyCentroid, bool bCreateUniqueQuantityId)
      {
         // Collects quantity id data in a temporary array released at the end of the block, then
         // appends each id not yet held to the subarea's quantity id list.
         using (BrxArray quantityIds = new BrxArray())
         {
            BrxBbiQuantityIdData quantityIdData = null;
            BrxIntArray memberQuantityIds = null;
            if (elem == null)
               return ResultStatus.kInvalidInput;

            memberQuantityIds = null;
            // The quantity id list is read through the base class; a missing list gives
            // kInvalidInput before any id is looked up.
            base.getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kQuantityId, ref memberQuantityIds);
            if (memberQuantityIds == null)
               return ResultStatus.kInvalidInput;

            // When no unique id is requested, nothing is collected and kOk is returned with the
            // list unchanged.
            if (bCreateUniqueQuantityId)
            {
               // kDoubleDefinition with data from the lookup means an id already exists for this
               // element and centroid, and that id is reused.
               if (BrxBbiQuantityIdManager.instance().getQuantityId(elem, bodyCentroid, ref quantityIdData) == ResultStatus.kDoubleDefinition && quantityIdData != null)
               {
                  quantityIds.add(quantityIdData);
               }
               else
               {
                  // Otherwise a new id is created for the element at this centroid, on the
                  // element's level.
                  Autodesk.Revit.DB.Level level = null;
                  BrxUtil.getLevel(elem, ref level);
                  if (BrxBbiQuantityIdManager.instance().createQuantityId(elem, bodyCentroid, level, ref quantityIdData) == ResultStatus.kOk && quantityIdData != null)
                  {
                     quantityIds.add(quantityIdData);
                  }

                  // Id data still at hand after creation is appended directly; the loop below then
                  // finds it already in the list. For example, a newly created id 42 ends up in
                  // the list once.
                  if (quantityIdData != null)
                     memberQuantityIds.Add(quantityIdData.Id);
               }
            }

            // An entry that is not quantity id data stops the loop with kInvalidInput; ids added
            // before it stay in the list.
            for (int idx = 0; idx < quantityIds.size(); ++idx)
            {
               quantityIdData = quantityIds.getAt(idx) as BrxBbiQuantityIdData;
               if (quantityIdData == null)
                  return ResultStatus.kInvalidInput;

               // The Contains check keeps each quantity id only once in the list.
               if (!memberQuantityIds.Contains(quantityIdData.Id))
                  memberQuantityIds.Add(quantityIdData.Id);
            }
         }
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Sets the id with the data out of the element.
      /// </summary>
      /// <param name="elem">Is the element.<!DOCLOC REF="BrxBasicCeilingSubareaData.setQuantityId.elem">elem</!DOCLOC>.</param>
      /// <param name="bCreateUniqueQuantityId">Indicates whether a unique quantity id is created.<!DOCLOC REF="BrxBasicCeilingSubareaData.setQuantityId.bCreateUniqueQuantityId">bCreateUniqueQuantityId</!DOCLOC>.</param>
      /// <returns>Has no documentation.<!DOCLINK REF="BrxBasicCeilingSubareaData.setQuantityId">setQuantityId</!DOCLINK>(<!DOCLOC
      ///          REF="BrxBasicCeilingSubareaData.setQuantityId.elem">elem</!DOCLOC>, <!DOCLOC
      ///          REF="BrxBasicCeilingSubareaData.setQuantityId.bCreateUniqueQuantityId">bCreateUniqueQuantityId</!DOCLOC>).</returns>
      public ResultStatus setQuantityId(Autodesk.Revit.DB.Element elem, bool bCreateUniqueQuantityId)
      {
         // Same procedure as the overload with a centroid, but existing ids are looked up by
         // element id alone and new ones are created without a centroid.
         using (BrxArray quantityIds = new BrxArray())
         {
            BrxBbiQuantityIdData quantityIdData = null;
            BrxIntArray memberQuantityIds = null;
            if (elem == null)
               return ResultStatus.kInvalidInput;

            memberQuantityIds = null;
            base.getFieldValue((int)BrxBasicCeilingSubareaData.EFields.kQuantityId, ref memberQuantityIds);
            if (memberQuantityIds == null)
               return ResultStatus.kInvalidInput;

            if (bCreateUniqueQuantityId)
            {
               // Here kOk with data from the lookup, not kDoubleDefinition, marks an existing id
               // to reuse.
               if (BrxBbiQuantityIdManager.instance().getQuantityIdDataFromElementId(elem.Id, ref quantityIdData) == ResultStatus.kOk && quantityIdData != null)
               {
                  quantityIds.add(quantityIdData);
               }
               else
               {
                  Autodesk.Revit.DB.Level level = null;
                  BrxUtil.getLevel(elem, ref level);
                  // Creation uses only the element and its level.
                  if (BrxBbiQuantityIdManager.instance().createQuantityId(elem, level, ref quantityIdData) == ResultStatus.kOk && quantityIdData != null)
                  {
                     quantityIds.add(quantityIdData);
                  }

                  if (quantityIdData != null)
                     memberQuantityIds.Add(quantityIdData.Id);
               }
            }

            // Same duplicate-free append as in the other overload.
            for (int idx = 0; idx < quantityIds.size(); ++idx)
            {
               quantityIdData = quantityIds.getAt(idx) as BrxBbiQuantityIdData;
               if (quantityIdData == null)
                  return ResultStatus.kInvalidInput;

               if (!memberQuantityIds.Contains(quantityIdData.Id))
                  memberQuantityIds.Add(quantityIdData.Id);
            }
         }
         return ResultStatus.kOk;
      }

      /// <summary>
      /// Releases the element ids and the face circumference.
      /// </summary>
      /// <param name="disposing">Indicates whether managed resources are released.</param>
      protected override void Dispose(bool disposing)
      {
         // Managed members are released only on explicit disposal; the finalizer path calls only
         // the base class.
         if (disposing)
         {
            try
            {
               // Base data is released first; the nested finally blocks still release the face and
               // the element ids if an earlier step throws.
               base.Dispose(true);
            }
            finally
            {
               try
               {
                  // Released before the element ids, and even if the base dispose threw.
                  mFaceCircumference.Dispose();
               }
               finally
               {
                  mElementIds.Dispose();
               }
            }
         }
         else
         {
            // Finalizer path: member objects are not touched here, only the base class is called.
            base.Dispose(false);
         }
      }
      #endregion
   }
}
