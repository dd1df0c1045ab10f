/*
 * Handles property events from the results dialog's grid, menus and ribbon filter, and supports
 * highlighting and writing dialog values back to quantity data. onPropertyEvent dispatches on the
 * event kind: menu clicks go to highlight or navigation, override context-menu clicks walk the
 * selected grid rows, and ribbon changes refresh filter controls. Several paths share state: the
 * calculation type's UiUpdated flag gates override buttons and getDlgData, and mbUpdatingData
 * suppresses re-entrant ribbon handling while element counts refresh. initHighlightContext and
 * canItemBeHighlighted prepare and validate a highlight from the dialog's current control
 * settings.
 */
using System;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Jalranix.BrxEnums;
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxUtils;
using Jalranix.BrxDataManagers;
using Autodesk.Revit.DB.Architecture;
using System.Linq;

namespace Jalranix.BrxUi
{
    public partial class BrxUiDialogBbiViewResults :
        BrxUiDialog,
        BrxIDataPropertiesEditor
    {

        #region virtual methods from BrxUiDialogTemplate

        /// <summary>
        /// Returns kFail only when the base resource manager is missing or, for override menu
        /// items, when the grid has no property array. Every other path, including unhandled event
        /// kinds, returns kOk.
        /// </summary>
        public virtual BrxEnums.ResultStatus onPropertyEvent( Control ctrl, object obj, PropertyEvent propEvent, ref object result )
        {
            // The resource manager is fetched first because the ribbon branch compares a parameter
            // name against its localized "FieldIgnore" string.
            var resourceManager = BrxResourceManagerProvider.getResourceManager( BrxEnums.Modules.kBrxBase);
            if (resourceManager == null)
                return BrxEnums.ResultStatus.kFail;

            // Selecting tabMatTotals and then tabCalcQnt forces a real tab change that ends on
            // tabCalcQnt. The flag is raised around the switch, and LastTabChangeFailed is cleared
            // afterwards, so this runs once per reported failure.
            if(tabCtrl.LastTabChangeFailed)// handle a glitch that happens upon UI load up
            {
                mbTabControlBugHandling = true;
                tabCtrl.SelectedTab = tabMatTotals;
                tabCtrl.SelectedTab = tabCalcQnt;
                mbTabControlBugHandling = false;
                tabCtrl.LastTabChangeFailed = false;
            }

            // Any event raised by the BBI grid, menu clicks included, marks the calculation
            // summary as not calculated.
            if (ctrl == mGridBbi)
                mCalculationSummary.Calculated = false;
            
            if ( propEvent == PropertyEvent.kMenuItemClicked )
            {
                // For menu events obj is expected to hold a boxed MenuItems value, and the cast
                // relies on that.
                MenuItems menuItem = (MenuItems)obj;
                if( menuItem == MenuItems.kHighlight )
                {
                    // Reuses the highlight button's click handler with null sender and arguments.
                    this.btnQuantitiesHighlight_Click(null,null);
                }
                else if( menuItem == MenuItems.kGoToElement )
                {
                    this.goToElement();
                }
                else if ( menuItem == MenuItems.kGoToHostElement )
                {
                    this.goToHostElement();
                }
            }
            else if ( propEvent == PropertyEvent.kContextMenuItemClicked )
            {
                MenuItems contextMenuItem = (MenuItems)obj;
                // Only the set and remove override items are handled here; other context items
                // fall through to the kOk return.
                if(contextMenuItem == MenuItems.kSetOverride || contextMenuItem == MenuItems.kRemoveOverride)
                {
                    // The grid's property array backs both the properties context and the row
                    // cursor moved by the loop below.
                    BrxPropertyArrayArray propertyArrayArray = mGridBbi.getPropertyArrayArray();

                    if ( propertyArrayArray == null )
                        return BrxEnums.ResultStatus.kFail;

                    using ( BrxPropertiesContext propertiesContext = new BrxPropertiesContext(propertyArrayArray) )
                    {
                        using (BrxArray dataFromTree = new BrxArray())
                        {
                            using (BrxArray dataArr = new BrxArray())
                            {
                                // Fills dataFromTree with the data of the selected grid rows,
                                // taken from the current tree quantity array.
                                mGridBbi.getSelectedData(this.getCurrentQuantityDataArrayFromTree(false), true, dataFromTree);
                                // The loop moves the row cursor with setCurrentRowById, so the
                                // starting row is saved here and restored by index after the loop.
                                int currentRow = propertyArrayArray.CurrentRow;
                                // For removal, the caller's result context lists the data chosen
                                // for removal in ExtraDataArray. When it is null, or the list is
                                // missing, no layer passes the removal check.
                                BrxPropertiesContext context = result as BrxPropertiesContext;
                                int index = 0;

                                for ( int i = dataFromTree.size() - 1; i >= 0; --i )
                                {
                                    BrxQuantityData quantityData = dataFromTree.getAt( i ) as BrxQuantityData;
                                    if ( quantityData == null )
                                        continue;

                                    Type dataType = quantityData.GetType();
                                    // The checks compare exact types rather than using "is", so a
                                    // subclass of these layer or subcomponent types takes the else
                                    // branch.
                                    if ( ( dataType == typeof( BrxWallLayerData ) ) ||
                                         ( dataType == typeof( BrxFloorLayerData ) ) ||
                                         ( dataType == typeof( BrxStructuralFramingLayerData ) ) ||
                                         ( dataType == typeof( BrxCeilingLayerData ) ) ||
                                         ( dataType == typeof( BrxRoofLayerData ) ) ||
                                         ( dataType == typeof( BrxRoofSoffitLayerData ) ) ||
                                         ( dataType == typeof( BrxFoundationSlabLayerData ) ) ||
                                         ( dataType == typeof( BrxStairSubcomponentData ) ) ||
                                         ( dataType == typeof( BrxIsolatedFoundationSubcomponentData ) ) )
                                    {
                                        BrxQuantityData parentData = quantityData.ParentData as BrxQuantityData;
                                        // Places the row cursor on this layer's row, found by
                                        // getDataId(-1), before its override flag is written into
                                        // the context.
                                        propertyArrayArray.setCurrentRowById( quantityData.getDataId( -1 ) );
                                        bool quantityDataIsOverriden = quantityData.isOverriden( true );
                                        // Writes the layer's current isOverriden(true) state into
                                        // the "FieldHaveOverride" dialog field, for both set and
                                        // remove.
                                        BrxBuildingbookUtil.boolParameterSetDataToDialog( propertiesContext, quantityDataIsOverriden, "FieldHaveOverride", null, false, false );
                                        // When removing, a layer not listed in the caller's
                                        // ExtraDataArray keeps only the flag refresh above and is
                                        // not applied to its parent.
                                        if ( contextMenuItem == MenuItems.kRemoveOverride &&
                                             ( context == null || context.ExtraDataArray == null || !context.ExtraDataArray.Contains( quantityData ) ) )
                                        {
                                            continue;
                                        }
                                        // The parent is recorded so that its own row is skipped
                                        // later. A parent with several selected layers is added
                                        // once per layer, which is harmless because find only
                                        // needs one match.
                                        dataArr.add( parentData );

                                        // Reads the dialog values back into the layer, including
                                        // the override flag written just above.
                                        quantityData.getDataFromDialog( propertiesContext );

                                        // Moves the cursor to the parent's row, so that the
                                        // following refresh and override mark apply to the parent
                                        // rather than the layer.
                                        propertyArrayArray.setCurrentRowById( parentData.getDataId( -1 ) );
                                        if ( contextMenuItem == MenuItems.kRemoveOverride )
                                        {
                                            // Removal clears the parent's value override, then
                                            // redraws the parent row using the quantity-values
                                            // context type. That Type stays set on
                                            // propertiesContext for later iterations.
                                            parentData.process( BrxEnums.ProcessType.kValueRemoveOverride, null );
                                            propertiesContext.Type = BrxEnums.PropertiesContextType.kQuantityValues;
                                            parentData.setDataToDialog( propertiesContext );
                                        }

                                        // The parent row's override mark follows the parent's own
                                        // isOverriden(true) after the layer change.
                                        bool parentOverriden = parentData.isOverriden( true );
                                        mGridBbi.markCurrentRowAsOverriden( parentOverriden );

                                        continue;
                                    }
                                    else
                                    {
                                        // A non-layer row that was not already recorded as a
                                        // parent only gets its override flag refreshed; the index
                                        // found by find is not used further.
                                        if ( !dataArr.find( quantityData, ref index ) )
                                        {
                                            propertyArrayArray.setCurrentRowById( quantityData.getDataId( -1 ) );
                                            bool dataOverriden = quantityData.isOverriden( true );
                                            BrxBuildingbookUtil.boolParameterSetDataToDialog( propertiesContext, dataOverriden, "FieldHaveOverride", null, false, false );
                                        }
                                    }
                                }

                                propertyArrayArray.setCurrentRowByIndex( currentRow );
                                // Refreshes the element count after the override changes.
                                updateElementCount();
                            }
                        }
                    }
                }
            }
            else if ( propEvent == PropertyEvent.kRibbonChange )
            {
                // Guards re-entry: while updateElementCount runs below with the flag set, any
                // ribbon change it raises returns here at once.
                if ( mbUpdatingData == true )
                {
                    return BrxEnums.ResultStatus.kOk;
                }

                BrxPropertyBase genericFilterParam = obj as BrxPropertyBase;

                if ( genericFilterParam != null )
                {
                    // Button properties raise ribbon changes too, but they are ignored without
                    // touching the filters. The check matches the exact type only.
                    if ( genericFilterParam.GetType() == typeof(BrxPropertyButton) )
                    {
                        return BrxEnums.ResultStatus.kOk;
                    }

                    // The ignore parameter is recognised by its localized name, so the comparison
                    // depends on the resource string matching the property's Name.
                    if ( genericFilterParam.Name == resourceManager.getString( "FieldIgnore" ) )
                    {
                        mbUpdatingData = true;
                        updateElementCount();
                        mbUpdatingData = false;
                    }
                }

                // Swaps the filter button image from index 10 to 9, but only when the event
                // carries a non-null object.
                if ( btnFilter.ImageIndex == 10 && obj != null )
                {
                    updateFilterButtonImage( 9 );
                }

                // Both filter field/value combo pairs are refreshed with the changed parameter.
                // genericFilterParam can be null here when obj was not a BrxPropertyBase.
                updateFilterCombobox( genericFilterParam, cmbFilterField, cmbFilterValue );
                updateFilterCombobox( genericFilterParam, cmbFilterField2, cmbFilterValue2 );

            }
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Only BrxQuantityIntIdData yields sub-data: general field 485 is read into dataArr, and a
        /// null result gives kFail. Any other data, including null, leaves dataArr unchanged and
        /// returns kOk.
        /// </summary>
        public virtual BrxEnums.ResultStatus getSubDataArray( BrxIDataProperties data, ref BrxArray dataArr )
        {
            BrxQuantityIntIdData intIdData = data as BrxQuantityIntIdData;
            
            BrxQuantityDataArray subDataArr = null;
            
            if ( intIdData != null )
            {
                intIdData.getGeneralFieldValue( 485, ref subDataArr );
                if ( subDataArr == null )
                    return BrxEnums.ResultStatus.kFail;

                dataArr = subDataArr;
            }
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Forwards to the owning form when it also implements BrxIDataPropertiesEditor. Otherwise
        /// it returns null.
        /// </summary>
        public virtual BrxIntInfoSortedArray getPropertyValueBackupArray()
        {
            BrxIDataPropertiesEditor dataPropertiesEditor = Owner as BrxIDataPropertiesEditor;
            if ( dataPropertiesEditor != null )
                return dataPropertiesEditor.getPropertyValueBackupArray();
            return null;
        }

        /// <summary>
        /// On kStatusChanged, both override buttons follow the grid's enabled status, but both are
        /// disabled while the edited calculation type is not UiUpdated. For example,
        /// overrideEnabled true with UiUpdated false leaves mBtnSetOverride disabled.
        /// </summary>
        public override void onPropertyGridViewEvent( BrxUiPropertyGridView propertyGridView, object data, BrxEnums.ControlEvent @event )
        {
            if ( @event == BrxEnums.ControlEvent.kStatusChanged )
            {
                bool overrideEnabled = false;
                bool removeOverrideEnabled = false;
                mGridBbi.getOverrideEnabledStatus( ref overrideEnabled, ref removeOverrideEnabled );

                bool calculationTypeModified = false;

                BrxBuildingBookCalculationTypeData calcType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;
                if ( calcType != null )
                {
                    // Starts from false, so the value is true exactly when a calculation type is
                    // being edited and its UI is not updated.
                    calculationTypeModified |= !calcType.UiUpdated;
                }

                mBtnSetOverride.Enabled = ( overrideEnabled && !calculationTypeModified );
                mBtnRemoveOveride.Enabled = ( removeOverrideEnabled && !calculationTypeModified );
            }
        }
        
        #endregion
        
        #region virtual methods from Building book elements

        /// <summary>
        /// Resets the context and fills it from the dialog's current controls. It may switch
        /// Revit's active view to the one chosen in cmbUseView. A null context is ignored.
        /// </summary>
        public void initHighlightContext(BrxHighlightContext highlightContext )
        {
            if (highlightContext != null)
            {
                highlightContext.reset();
                highlightContext.Dialog = this;
                // Both highlight modes are parsed from the combo boxes' displayed text.
                highlightContext.HighlightMethod = BrxUiConvertBuildingBook.stringToHighlightMethod(cmbHighlightType.Text);
                highlightContext.HighlightIsolateMethod = BrxUiConvertBuildingBook.stringToHighlightIsolateMethod(cmbHighlightIsolateType.Text);
                // The trackbar value is cast directly to HatchDetailLevel, so the trackbar range
                // has to line up with that enum's values.
                highlightContext.HatchDetailLevel = (HatchDetailLevel)mTrack.Value;
                highlightContext.DisplayStyle = BrxViewsManager.getDisplayStyleFromString(this.mCmbViewDisplayStyle.Text);

                Element newView = null;

                if (cmbUseView.Items.Count > 0)
                {
                    // The combo's SelectedIndex indexes mViews, so the combo items must stay in
                    // the same order as mViews.
                    newView = BrxElementId.getElement(mViews[cmbUseView.SelectedIndex].uniqueId);

                    if (newView != null)
                        highlightContext.ViewId.setElement(newView);
                }

                if (newView != null)
                {
                    // Compare returns non-zero when the ids differ, so the view is activated only
                    // when it is not already the active one.
                    if (BrxContext.currentContext().document().ActiveView.Id.Compare(newView.Id) != 0)
                    {
                        var revitView = newView as Autodesk.Revit.DB.View;
                        BrxViewsManager.instance().setActiveView(revitView);
                    }
                }

                // Tells the highlight whether it was triggered from the grid, using the dialog's
                // mbHighlightFromGrid flag.
                highlightContext.HighlightForGrid = mbHighlightFromGrid;
            }
        }

        /// <summary>
        /// Returns null when the tree has a multi-selection for the given mode. With no selection,
        /// it falls back to the first root node, and it returns null when the tree is empty.
        /// </summary>
        public TreeNode getTreeCategorySelectedNode(bool forSummary)
        {
            TreeNode selectedNode = mTreeCategory.SelectedNode;
            if (treeHasMultiSelection(forSummary))
                selectedNode = null;
            else if (selectedNode == null && mTreeCategory.Nodes != null && mTreeCategory.Nodes.Count > 0)
                selectedNode = mTreeCategory.Nodes[0];

            return selectedNode;
        }


        #endregion

        #region methods

        /// <summary>
        /// Disposes the designer component container if one was created.
        /// </summary>
        private void disposeComponents()
        {            
            if (components != null) 
            {
                components.Dispose();
            }
        }

        /// <summary>
        /// This function checks if a Bbi element can be highlighted before calling the highlight function of Bbi dialog.
        /// It returns the error message and title, which are filled internally according
        /// to the error processed.
        /// It also verifies other errors, such als zero value included.
        /// </summary>
        public bool canItemBeHighlighted(BrxQuantityIntIdData itemData, BrxEnums.HighlightMethod highlightMethod, ref string errTitle, ref string errMsg)
        {
            // On an early false return (null item or missing resource manager), errTitle and
            // errMsg are left untouched, as they are when the method returns true.
            if (itemData == null)
                return false;
                
            //need to do the following checks, because CalcAttribute might mark a parameter invalid due to modification done by the user
            BrxResourceManager resManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
            if (resManager == null)
                return false;

            string strTitle, strMsg;

            // The highlight method travels to the existence check as an int in the process
            // context. Any status other than kOk makes the item non-highlightable.
            BrxProcessContextData processCtxData = new BrxProcessContextData();
            processCtxData.IntValue = (int)highlightMethod;
            BrxEnums.ResultStatus status = itemData.process( BrxEnums.ProcessType.kValuePrecalcExistanceVerify, processCtxData );

            if ( status != BrxEnums.ResultStatus.kOk )
            {
                strMsg = resManager.getString("ERROR_Highlight_ValueBad");
                strTitle = resManager.getString("TaskDialog_Title_CannotHighlight_ValueBad");

                string attributeStr = BrxUiConvertBuildingBook.highlightMethodToString(highlightMethod);
                // {VALUETYPE} is filled with the highlight method's display name in both templates
                // first. The switch below then fills {VALUE} only for the value-related statuses.
                strTitle = strTitle.Replace("{VALUETYPE}", attributeStr);
                strMsg = strMsg.Replace("{VALUETYPE}", attributeStr);
                switch (status)
                {
                    // Zero-existence and not-available statuses, for both plain and density
                    // values, all share the "value zero" title and message.
                    case BrxEnums.ResultStatus.kBbiCostExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiCarbonExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiLeedExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiMassExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiIsvtExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiGhgExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiCostNotAvail:
                    case BrxEnums.ResultStatus.kBbiCarbonNotAvail:
                    case BrxEnums.ResultStatus.kBbiLeedNotAvail:
                    case BrxEnums.ResultStatus.kBbiMassNotAvail:
                    case BrxEnums.ResultStatus.kBbiIsvtNotAvail:
                    case BrxEnums.ResultStatus.kBbiGhgNotAvail:
                    case BrxEnums.ResultStatus.kBbiCostDensityExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiCarbonDensityExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiLeedDensityExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiMassDensityExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiIsvtDensityExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiGhgDensityExistanceIsZero:
                    case BrxEnums.ResultStatus.kBbiCostDensityNotAvail:
                    case BrxEnums.ResultStatus.kBbiCarbonDensityNotAvail:
                    case BrxEnums.ResultStatus.kBbiLeedDensityNotAvail:
                    case BrxEnums.ResultStatus.kBbiMassDensityNotAvail:
                    case BrxEnums.ResultStatus.kBbiIsvtDensityNotAvail:
                    case BrxEnums.ResultStatus.kBbiGhgDensityNotAvail:
                        {
                            errTitle = strTitle.Replace("{VALUE}", resManager.getString("TaskDialog_Title_ValueZero"));
                            errMsg = strMsg.Replace("{VALUE}", resManager.getString("ERROR_Value_ZERO"));
                            break;
                        }
                    // Not-valid statuses, plain and density, share the "not available" wording
                    // instead.
                    case BrxEnums.ResultStatus.kBbiCostDensityNotValid:
                    case BrxEnums.ResultStatus.kBbiCarbonDensityNotValid:
                    case BrxEnums.ResultStatus.kBbiLeedDensityNotValid:
                    case BrxEnums.ResultStatus.kBbiMassDensityNotValid:
                    case BrxEnums.ResultStatus.kBbiIsvtDensityNotValid:
                    case BrxEnums.ResultStatus.kBbiGhgDensityNotValid:
                    case BrxEnums.ResultStatus.kBbiCostNotValid:
                    case BrxEnums.ResultStatus.kBbiCarbonNotValid:
                    case BrxEnums.ResultStatus.kBbiLeedNotValid:
                    case BrxEnums.ResultStatus.kBbiMassNotValid:
                    case BrxEnums.ResultStatus.kBbiIsvtNotValid:
                    case BrxEnums.ResultStatus.kBbiGhgNotValid:
                        {
                            errTitle = strTitle.Replace("{VALUE}", resManager.getString("TaskDialog_Title_ValueNA"));
                            errMsg = strMsg.Replace("{VALUE}", resManager.getString("ERROR_Value_NA"));
                            break;
                        }
                    // The remaining named statuses use their own resource strings and ignore the
                    // {VALUETYPE} templates built above.
                    case BrxEnums.ResultStatus.kNoHighlightInvalidElement:
                        {
                            errTitle = resManager.getString("TaskDialog_Title_CannotHighlight_InvalidElement");
                            errMsg = resManager.getString("ERROR_Highlight_InvalidElement");
                            break;
                        }
                    case BrxEnums.ResultStatus.kNoHighlightValueOverriden:
                        {
                            errTitle = resManager.getString("TaskDialog_Title_CannotHighlight_ValueOverridden");
                            errMsg = resManager.getString("ERROR_Highlight_ValueOverridden");
                            break;
                        }
                    case BrxEnums.ResultStatus.kNoHighlightNotCalculated:
                        {
                            errTitle = resManager.getString("TaskDialog_Title_CannotHighlight_NotCalculated");
                            errMsg = resManager.getString("ERROR_Highlight_NotCalculated");
                            // The not-calculated message is a format string whose {0} receives the
                            // highlight method's display name.
                            errMsg = String.Format( errMsg, BrxUiConvertBuildingBook.highlightMethodToString(highlightMethod) );
                            break;
                        }
                    case BrxEnums.ResultStatus.kNoHighlightNumericValue:
                        {
                            errTitle = resManager.getString("TaskDialog_Title_CannotHighlight_ValueNumeric");
                            errMsg = resManager.getString("ERROR_Highlight_ValueNumeric");
                            break;
                        }
                    // Unrecognised statuses get fixed, non-localized English texts.
                    default:
                        {
                            errTitle = "UnKnOwN Error";
                            errMsg = "The element cannot be highlighted";
                            break;
                        }
                }
                return false;
            }
            return true;
        }

        protected void updateData(bool updateGrid, bool getDlgData)
        {
            var bbiResourceManager = BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBuildingBookInternational);
            if (bbiResourceManager == null)
                return;
        }

        protected void updateRow()
        {
        }

        /// <summary>
        /// Writes the dialog's values back to the selected elements and their layers. It is refused
        /// with kBbiAttemptingToModifyObsoleteCalculationType while the edited calculation type is
        /// not UiUpdated.
        /// </summary>
        protected BrxEnums.ResultStatus getDlgData()
        {
            BrxBuildingBookCalculationTypeData calcType = BrxBuildingBookManager.instance().CurrentEditedCalculationType;

            //This dialog is not allowed to modifie data when the calculation type did not run and was updated
            if ( calcType != null && !calcType.UiUpdated )
            {
                return BrxEnums.ResultStatus.kBbiAttemptingToModifyObsoleteCalculationType;
            }

            using ( BrxArray subDataArr = new BrxArray( false, false, -1 ) )
            {
                // Starts from the data array of the current tree quantities; when it is null, an
                // empty array is passed on at the end.
                BrxArray dataArray = this.getCurrentQuantityDataArrayFromTree( false );
                // A single holder is reused for each element's layer list across all type branches
                // and iterations.
                BrxQuantityDataArray subDataItemElements = null;

                if ( dataArray != null )
                {
                    for ( int i = 0; i < dataArray.size(); ++i )
                    {
                        // Element is a wall quantity.
                        BrxWallData wall = dataArray.getAt( i ) as BrxWallData;
                        // For each matching element type, the element is added first and its
                        // layers follow, so every parent precedes its own layers in subDataArr.
                        // The continue on a missing layer list skips the remaining type checks for
                        // that item.
                        if ( wall != null )
                        {
                            subDataArr.add( wall );
                            // Field 1 is read as the element's sub-item list; entries that are not
                            // of the expected layer type are skipped.
                            wall.getFieldValue( 1, ref subDataItemElements );
                            if ( subDataItemElements == null )
                                continue;

                            for ( int j = 0; j < subDataItemElements.size(); ++j )
                            {
                                BrxWallLayerData layer = subDataItemElements.getAt( j ) as BrxWallLayerData;
                                if ( layer == null )
                                    continue;

                                subDataArr.add( layer );
                            }
                        }

                        // Element is a floor quantity.
                        BrxFloorData floor = dataArray.getAt( i ) as BrxFloorData;
                        if ( floor != null )
                        {
                            subDataArr.add( floor ); 
                            floor.getFieldValue( 1, ref subDataItemElements );
                            if ( subDataItemElements == null )
                                continue;

                            for ( int j = 0; j < subDataItemElements.size(); ++j )
                            {
                                BrxFloorLayerData layer = subDataItemElements.getAt( j ) as BrxFloorLayerData;
                                if ( layer == null )
                                    continue;

                                subDataArr.add( layer );
                            }
                        }

                        // Element is a ceiling quantity.
                        BrxCeilingData ceiling = dataArray.getAt( i ) as BrxCeilingData;
                        if ( ceiling != null )
                        {
                            subDataArr.add( ceiling );
                            ceiling.getFieldValue( 1, ref subDataItemElements );
                            if ( subDataItemElements == null )
                                continue;

                            for ( int j = 0; j < subDataItemElements.size(); ++j )
                            {
                                BrxCeilingLayerData layer = subDataItemElements.getAt( j ) as BrxCeilingLayerData;
                                if ( layer == null )
                                    continue;

                                subDataArr.add( layer );
                            }
                        }

                        // Element is a roof quantity.
                        BrxRoofData roof = dataArray.getAt( i ) as BrxRoofData;
                        if ( roof != null )
                        {
                            subDataArr.add( roof );
                            roof.getFieldValue( 1, ref subDataItemElements );
                            if ( subDataItemElements == null )
                                continue;

                            for ( int j = 0; j < subDataItemElements.size(); ++j )
                            {
                                BrxRoofLayerData layer = subDataItemElements.getAt( j ) as BrxRoofLayerData;
                                if ( layer == null )
                                    continue;

                                subDataArr.add( layer );
                            }
                        }

                        // Element is a roof soffit quantity.
                        BrxRoofSoffitData roofSoffit = dataArray.getAt( i ) as BrxRoofSoffitData;
                        if ( roofSoffit != null )
                        {
                            subDataArr.add( roofSoffit );
                            roofSoffit.getFieldValue( 1, ref subDataItemElements );
                            if ( subDataItemElements == null )
                                continue;

                            for ( int j = 0; j < subDataItemElements.size(); ++j )
                            {
                                BrxRoofSoffitLayerData layer = subDataItemElements.getAt( j ) as BrxRoofSoffitLayerData;
                                if ( layer == null )
                                    continue;

                                subDataArr.add( layer );
                            }
                        }
                        
                        // Element is a foundation slab quantity.
                        BrxFoundationSlabData slab = dataArray.getAt( i ) as BrxFoundationSlabData;
                        if ( slab != null )
                        {
                            subDataArr.add( slab );
                            slab.getFieldValue( 1, ref subDataItemElements );
                            if ( subDataItemElements == null )
                                continue;

                            for ( int j = 0; j < subDataItemElements.size(); ++j )
                            {
                                BrxFoundationSlabLayerData layer = subDataItemElements.getAt( j ) as BrxFoundationSlabLayerData;
                                if ( layer == null )
                                    continue;

                                subDataArr.add( layer );
                            }
                        }

                        // Element is an isolated foundation quantity.
                        BrxIsolatedFoundationData foundation = dataArray.getAt( i ) as BrxIsolatedFoundationData;
                        if ( foundation != null )
                        {
                            subDataArr.add( foundation );
                            // Isolated foundations read their subcomponents from field 8 rather
                            // than field 1 and keep only BrxIsolatedFoundationSubcomponentData
                            // entries.
                            foundation.getFieldValue( 8, ref subDataItemElements );
                            if ( subDataItemElements == null )
                                continue;

                            for ( int j = 0; j < subDataItemElements.size(); ++j )
                            {
                                BrxIsolatedFoundationSubcomponentData subcomponent = subDataItemElements.getAt( j ) as BrxIsolatedFoundationSubcomponentData;
                                if ( subcomponent == null )
                                    continue;

                                subDataArr.add( subcomponent );
                            }
                        }
                    }
                }

                // The property array reads dialog values into each collected item, and its status
                // becomes this method's result.
                return this.mGridBbi.getPropertyArrayArray().getDataFromDialog( subDataArr );
            }
        }
        
        #endregion

    }
}
