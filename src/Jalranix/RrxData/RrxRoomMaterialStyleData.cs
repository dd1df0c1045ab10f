using System;
using System.Runtime.ExceptionServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Windows.Forms;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxParameters;
using Jalranix.RrxUi;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;


namespace Jalranix.RrxData
{
    /// <summary>
    /// class definition RrxRoomMaterialStyleData
    /// </summary>
    public class RrxRoomMaterialStyleData : RrxIDataProperties, IDisposable
    {
        //////////////////////////////
        // public static data members
        //////////////////////////////

        public static RrxRoomMaterialStyleData      mDefaultData = new RrxRoomMaterialStyleData();

        /// <summary>
        /// An enumerator that is set to tell the user interface if the rows are used for material style selection or room selection.
        /// </summary>
        public enum         EStatus
        {
            /// <summary>
            /// Rows show a style drop-down and write the chosen style back to the room.
            /// </summary>
            kMaterialStyleSelection,
            /// <summary>
            /// Rows add a selection checkbox in front and show the style as read-only text.
            /// </summary>
            kRoomSelection,
        }
        
        /// <summary>
        /// This is static, so the mode applies to every row at once. It must be set before
        /// properties are created, because it decides which rows and controls exist and how the row
        /// indices line up.
        /// </summary>
        public static EStatus           mStatus = EStatus.kMaterialStyleSelection;

        ////////////////////////////
        // private data members
        ////////////////////////////
        
        /// <summary>
        /// The unique RrxElementId of the Room element that this RrxRoomMaterialStyleData data instance stores.
        /// </summary>
        private RrxElementId            mRoomId;

        /// <summary>
        /// The name of the material style.
        /// </summary>
        private string                  msMaterialStyleName;        
        
        /// <summary>
        /// Tells if the room is selected.
        /// </summary>
        private bool                    mbSelected;

        //////////////////////////////////
        // constructors 
        //////////////////////////////////

        /// <summary>
        /// RrxRoomMaterialStyleData default constructor
        /// </summary>
        public RrxRoomMaterialStyleData()
        {           
            msMaterialStyleName       = string.Empty;
            mRoomId                   = null;
            mbSelected                = false;
        }
        
        ////////////////////////////
        // public member functions
        ////////////////////////////
        
        #region RrxIData Members
        
        /// <summary>
        /// Function to override the IComparable functions.
        /// called by the collection classes arrays and lists
        /// 2) Compares the current instance with another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// Less than zero means this instance is less than... if less than return -1.
        /// Zero means this instance is equal to... if it is equal then return 0.
        /// Greater than zero means this instance is greater than... if it is greater than return 1.
        /// Special value of -10 means item is not comparable.
        /// </returns>
        public virtual int CompareTo(
                object                          obj,
                int                             context)
        {
              // Only context -1 is handled, and it uses the plain comparison. Every other context
              // reports -10, not handled.
              if (context == -1) 
            {
                           return CompareTo(obj);
            }
            return(-10); //means not handled
        }
        
        /// <summary>
        /// Function to override the IComparable interface functions. 
        /// 2) Compares the current instance with another object of the same type
        /// </summary>
        /// <param name="obj">An object to compare with this instance.</param>
        /// <returns>
        /// Less than zero means this instance is less than... if less than return -1.
        /// Zero means this instance is equal to... if it is equal then return 0.
        /// Greater than zero means this instance is greater than... if it is greater than return 1.
        /// Special value of -10 means item is not comparable.
        /// </returns>
        public virtual int CompareTo(
                object                          obj)
        {
            RrxRoomMaterialStyleData pObject = obj as RrxRoomMaterialStyleData;                  

            // -10 marks the pair as not comparable, not as "less than". Callers that sort must
            // treat it as a special value, because it is also negative.
            if (mRoomId == null)
                return (-10); //means not handled

            //Compares the current instance with another object of the same type
            if (pObject != null)
            {
                if (pObject.mRoomId == null)
                    return (-10); //means not handled
                    
                // Rows are ordered by the integer value of the room element id, so two rows for
                // the same room compare as equal.
                return (mRoomId.ElementId.IntegerValue.CompareTo(pObject.mRoomId.ElementId.IntegerValue));
            }
            
            //If obj is not a RrxRoomMaterialStyleData,
            //then check for ELement 
            return (int)(RrxUtil.compare(Room ,obj));                           
        }
        
        /// <summary>
        /// Function to get the data ID - used as a unique ID for RrxData objects. 
        /// </summary>
        /// <returns>
        /// return unique data ID    
        /// </returns>
        public virtual object getDataId(
                int                             context)
        {   
            // Without a room id this returns the boxed int -10, so callers comparing data ids get
            // the same id for every row that has no room.
            if (mRoomId == null) 
                return (-10); //-10 is not handled...
                
            // The data id is the room's element id as a boxed int, which keeps it unique per room
            // within one document.
            return mRoomId.ElementId.IntegerValue;
        }

        /// <summary>
        /// Function to create new object
        /// </summary>
        /// <returns>
        /// new object
        /// </returns>
        public virtual object createNew()
        {           
            return null;
        }
        
        /// <summary>
        /// Copy the data from the input object into this object.  
        /// This is a very important function, as it is a fast way to overwrite the data
        /// when the class is being used as the template containing new data to replace
        /// older data in an existing object instance.
        /// </summary>
        /// <param name="obj">source class to be copied from</param>
        /// <param name="context">a unit of type CopyContext that describes what this copy operation is supposed to do.</param>
        public virtual void copyFrom(
                Object                          obj,
                int                             context)
        {            
        }

        /// <summary>
        /// This function is used by the base classes and data managers to set up data for the dialog
        /// i.e. group names, property names, property types and create all the UI controls.
        /// </summary>
        /// <param name="properties">RrxPropertyArrayArray in which properties are created to be shown in dialog</param>
        /// <returns>returns ResultStatus.kOk if success, else returns the appropriate status</returns>
        public virtual ResultStatus     createProperties(
                RrxPropertyArrayArray           properties)
        {                                                   
            if (properties == null)
                return(ResultStatus.kInvalidInput);
                
            createContextMenu(properties);                        
                        
            RrxPropertyArray pPropArray   = null;
            ResultStatus     status       = properties.createPropertyArray(ref pPropArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropGroup), 0);
            
            if (pPropArray != null)
            {
                int rowNumber = 0;
                if (mStatus == EStatus.kRoomSelection)
                {
                    ++rowNumber;
                    RrxPropertyCheckBox.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropSelected), pPropArray, 0, true);
                }
                               
                // Row indices shift by one in room-selection mode, because the checkbox takes row
                // 0 and the room number moves to row 1; in material-style mode the room number is
                // row 0.
                int firstRow = rowNumber;
                ++rowNumber;
                RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropRoomNumber), pPropArray, firstRow, false);
                               
                int secondRow = rowNumber;
                ++rowNumber;
                RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropRoomName), pPropArray, secondRow, false);   
                if (mStatus == EStatus.kMaterialStyleSelection) 
                {                                     
                    RrxArray materialStyleNames = RrxMaterialsManager.instance().getMaterialStyleNames();
                    RrxHandle defaultMaterialStyleHandle = null;
                    // The first name in the material style list serves as the default entry of the
                    // drop-down. Without at least one style that resolves to a handle, the whole
                    // property group is rejected.
                    if(materialStyleNames !=null && materialStyleNames.size() >0)
                    {
                        defaultMaterialStyleHandle = RrxMaterialsManager.instance().getMaterialHandleFromStyleName(materialStyleNames.getAt(0) as string);
                    }
                    // This return leaves the room number and name rows already created in the
                    // array while the status reports failure.
                    if (defaultMaterialStyleHandle == null)
                        return(ResultStatus.kInvalidInput);
                    
                    int thirdRow = rowNumber;
                    ++rowNumber;
                    RrxPropertyUtil.createPropertyStringListDictionaryItems(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropMaterialTypeName), pPropArray, thirdRow, defaultMaterialStyleHandle, false);
                } 
                else if (mStatus == EStatus.kRoomSelection)
                {        
                    int fourthRow = rowNumber;
                    ++rowNumber;                
                    RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropMaterialTypeName), pPropArray, fourthRow, false);
                }
                
                // The level row index is not advanced afterwards, because the phase row is derived
                // from it instead.
                int fifthRow = rowNumber;
                RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropRoomLevel), pPropArray, fifthRow, false);   
                // The phase row is always the row right after the level row. In material-style
                // mode level is row 3 and phase row 4; in room-selection mode level is row 4 and
                // phase row 5.
                int sixRow = fifthRow + 1;
                RrxPropertyString.createProperty(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropRoomPhase), pPropArray, sixRow, false);
            }

            return(status);
        }

        /// <summary>
        /// Copy the data from the input object into the input RrxPropertyArrayArray object
        /// The RrxPropertyArrayArray has references to the RrxIUiDataGridView object -<DataGridView>.
        /// so this method in turn copies the data to UI.
        /// Special notes, please note that the RrxIUiDataGridView is not thread-safe, so this function 
        /// is not threadsafe either!
        /// </summary>
        /// <param name="properties">RrxPropertyArrayArray in which properties are set to be displayed in dialog</param>
        /// <param name="bAdd">  true - to add data to dialog; false - not to add data to dialog.</param>
        /// <returns>returns ResultStatus.kOk if success, else returns the appropriate status</returns>
        public virtual ResultStatus     setDataToDialog(
                RrxPropertyArrayArray           properties, 
                bool                            bAdd)
        {
            using(RrxPropertyParameters prParams = new RrxPropertyParameters())
            {
                if (properties == null) 
                    return(ResultStatus.kInvalidInput);
                if (mRoomId == null) 
                    return(ResultStatus.kInvalidInput);
                
                Room room = Room;
                if (room == null) 
                    return(ResultStatus.kInvalidInput);
                    
                // Data setting begins only after the room has been resolved, so an invalid row
                // returns before the grid is told that data is coming.
                properties.beginSetingData(this, bAdd);
                    
                RrxPropertyArray pPropArray = null;                      
                properties.getPropertyArray(ref pPropArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropGroup));               
                // A missing property group counts as success; there is simply nothing to fill.
                if (pPropArray == null) 
                    return(ResultStatus.kOk);   
               
                if (mStatus == EStatus.kRoomSelection)
                {
                    prParams.setValue(mbSelected, bAdd, false, false, null);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropSelected), pPropArray, prParams);
                }
                   
                prParams.setStringValue(room.Number, bAdd, true, false);
                RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropRoomNumber), pPropArray, prParams);
                
                string zName = string.Empty;                
                RrxParametersManager.instance().getParameter(room, "Name", ref zName);

                RoomState roomState = RrxRoomManagerBase.instanceBase().getRoomState(room);
                // Complex and conflicting rooms get their state name appended to the displayed
                // name, for example "Office (…)", so the user can tell them apart in the grid.
                if ((roomState == RoomState.kRedundant) ||
                    (roomState == RoomState.kNotEnclosed))
                {
                    zName += ("" + " (" + RrxRoomManagerBase.getRoomStateName(roomState) + ")" + "");
                }

                prParams.setStringValue(zName, bAdd, true, false);
                RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropRoomName), pPropArray, prParams);

                 //Set MaterialStyle to dialog.
                string materialStyleName = RrxMaterialsManager.instance().getMaterialStyleNameFromRoom(room);
                // A room without a resolvable material style stops filling here, leaving the level
                // and phase cells unset for this row.
                if (materialStyleName == null) 
                    return(ResultStatus.kInvalidInput);
                
                if (mStatus == EStatus.kMaterialStyleSelection)
                {          
                    // In material-style mode the drop-down is driven by a handle, not by text, so
                    // the style name must map back to a known handle.
                    RrxHandle handle = RrxMaterialsManager.instance().getMaterialHandleFromStyleName(materialStyleName);
                    if (handle == null) 
                       return(ResultStatus.kInvalidInput);
                       
                    RrxPropertyUtil.setPropertyValueStringListDictionaryItems(handle, 
                                                                              RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropMaterialTypeName), 
                                                                              pPropArray, 
                                                                              bAdd);
                } 
                else if (mStatus == EStatus.kRoomSelection)
                {                
                    prParams.setStringValue(materialStyleName, bAdd, true, false);
                    RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropMaterialTypeName), pPropArray, prParams);
                }               
                
                Level level = null;
                // A room without a level shows an empty level name rather than failing.
                RrxUtil.getLevel(room, ref level);                
                string zLevelName;
                if (level != null)
                {
                   zLevelName = level.Name;
                }
                else 
                {
                    zLevelName = String.Empty;
                }

                prParams.setStringValue(zLevelName, bAdd, true, false);
                RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropRoomLevel), pPropArray, prParams);                               

                // The phase is required. A room without a phase parameter or phase element makes
                // the whole row invalid, even though the earlier cells are already written.
                Parameter phaseParam = room.get_Parameter(BuiltInParameter.ROOM_PHASE);
                if (phaseParam == null) 
                    return(ResultStatus.kInvalidInput);
                
                Element phaseElement = RrxElementId.getElement(phaseParam.AsElementId());
                if (phaseElement == null) 
                    return(ResultStatus.kInvalidInput);
                
                prParams.setStringValue(phaseElement.Name, bAdd, true, false);
                RrxPropertyBase.setPropertyValue(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropRoomPhase), pPropArray, prParams);
            }
                
            return(ResultStatus.kOk);                   
        }

        /// <summary>
        /// Copy the data from the RrxPropertyArrayArray object into this object.
        /// The RrxPropertyArrayArray has references to the RrxIUiDataGridView object -<DataGridView>.
        /// so this method in turn copies the data from UI.
        /// </summary>
        /// <param name="properties">RrxPropertyArrayArray containing properties to be fetched from dialog</param>
        /// <returns>returns ResultStatus.kOk if success, else returns the appropriate status</returns>
        public virtual ResultStatus     getDataFromDialog(
                RrxPropertyArrayArray           properties)
        {
            // The temporary handle is disposed when the method leaves, on every return path.
            using(RrxHandle handle = new RrxHandle(true))
            {
                if (properties == null) 
                    return(ResultStatus.kInvalidInput);
                if (mRoomId == null) 
                    return(ResultStatus.kInvalidInput);
                       
                properties.beginGettingData(this);
                
                RrxPropertyArray pPropArray = null;
                properties.getPropertyArray(ref pPropArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropGroup));               
                if (pPropArray == null) 
                    return(ResultStatus.kOk);             
                    
                // The selected flag is read back only in room-selection mode, because only that
                // mode creates the checkbox.
                if (mStatus == EStatus.kRoomSelection)
                    RrxPropertyCheckBox.getPropertyValue(ref mbSelected, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropSelected), pPropArray);
                
                if (mStatus == EStatus.kMaterialStyleSelection)
                {                                             
                    // The handle is seeded from the shared default material style data before the
                    // drop-down value is read into it.
                    handle.setHandle(RrxMaterialStyleData.mDefaultData.getHandle());
                    if (RrxPropertyUtil.getPropertyValueStringListDictionaryItems(handle, 
                                                                                  RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropMaterialTypeName), 
                                                                                  pPropArray) != ResultStatus.kOk)
                        return(ResultStatus.kOk);
                                            
                    string materialStyleName = RrxMaterialsManager.instance().getMaterialStyleNameFromHandle(handle);
                    if (materialStyleName == null) 
                        return(ResultStatus.kInvalidInput);
                       
                    // The chosen style is written straight to the room. This runs once per row
                    // that is read back, in material-style mode only.
                    RrxMaterialsManager.instance().setMaterialStyleNameToRoom(Room, materialStyleName);
                }
            }
                 
            return(ResultStatus.kOk);      
        }

        /// <summary>
        /// Datagridview cell content change callback function.
        /// </summary>
        /// <param name="propertyModified">property index of the property modified from the dataGridView</param>
        /// <returns>returns ResultStatus.kOk if success, else returns the appropriate status</returns>
        public virtual ResultStatus     onPropertyModified(
                RrxPropertyBase                 propertyModified    //the property that has been modified
                )
        {
            // Edits are accepted without further checks; only a null property is rejected.
            return (propertyModified != null) ? ResultStatus.kOk : ResultStatus.kInvalidInput;
        }

        /// <summary>
        /// Graphisc highligh. This is a virtual function. Eventhough it could be the same for all 
        /// the derived classes, graphics highlight will call this function for all instances. So, for each instance
        /// it tries to highligt the appropriate object.  
        /// </summary>
        /// <param name="obj">object to be highlighted</param>
        /// <returns>returns ResultStatus.kOk if success, else returns the appropriate status</returns>
        public virtual ResultStatus     highlight(
                object                          obj)
        {
            // This row type does no highlighting, so eNotHandled lets the caller fall back to
            // other handling.
            return ResultStatus.kNotImplementable;
        }

        /// <summary>
        /// Helper function to retrieve the property for the checkbox that describes if the room 
        /// should be selected. 
        /// </summary>       
        public static RrxPropertyCheckBox getPropertyRoomSelected(
                RrxPropertyArrayArray           propertyArrayArray)
        {               
                       
            if (propertyArrayArray == null) 
               return null;
            // An empty array has no property group, so there is no checkbox to return.
            if (propertyArrayArray.size() == 0) 
               return null;
               
            RrxPropertyArray pPropArray = null;
            propertyArrayArray.getPropertyArray(ref pPropArray, RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropGroup));  
            if (pPropArray == null) 
               return null;
            
            // This returns null when the checkbox property is absent, as it is in material-style
            // mode.
            return pPropArray.get(RrxUiStringResources.getString(RrxUiStringResources.EStrings.kRoomMaterial_PropSelected)) as RrxPropertyCheckBox;
        }

        #endregion

        #region Context Menu

        /// <summary>
        /// The context menu is attached to the grid itself, so each call to createProperties
        /// replaces the grid's previous menu.
        /// </summary>
        public ResultStatus             createContextMenu(
                RrxPropertyArrayArray           propertyArrayArray)
        {
            RrxResourceManager  resourceManger = RrxResourceManagerProvider.getResourceManager(Modules.kRrxBase);
            if (propertyArrayArray == null ||
                propertyArrayArray.DataGridView == null ||
                resourceManger == null) return(ResultStatus.kInvalidInput);

            // The grid must also act as a context-menu provider, because the menu item routes its
            // click through it.
            RrxIUiContextMenu contextMenuProvider = propertyArrayArray.DataGridView as RrxIUiContextMenu;
            if (contextMenuProvider == null) 
                return (ResultStatus.kInvalidInput);

            ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
            if (contextMenuStrip == null) return(ResultStatus.kInvalidInput);

            RrxUiMenuItem.addMenuItem(contextMenuStrip, contextMenuProvider,
                                      resourceManger.getString("MenuItem_Highlight"),
                                      MenuItems.kHighlight,
                                      propertyArrayArray.getImageForIndex(0));

            propertyArrayArray.DataGridView.ContextMenuStrip = contextMenuStrip;

            return ResultStatus.kOk;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets and Sets Room.
        /// </summary>
        public Room Room
        {
            get
            {
                if (mRoomId == null) 
                   return null;
                   
                // This yields null when the stored element is missing or is not a room.
                return mRoomId.getElement() as Room;
            }
            set
            {
                // A room id is created lazily on first assignment, so a default-constructed row
                // reads its Room as null until a room is set.
                if (mRoomId == null) 
                    mRoomId = new RrxElementId();
                if (mRoomId != null) 
                    mRoomId.setElement(value);
            }
        }


        /// <summary>
        /// The name of the material style that this RrxRoomMaterialStyleData instance represents.
        /// <zDoc:Include ref="RrxRoomMaterialStyleDataProperties.xml"  path='RrxRoomMaterialStyleDataProperties/msMaterialStyleName/ref[@name="getset"]'/>
        /// </summary>
        public string MaterialStyleName
        {            
            get
            {
                return msMaterialStyleName;
            }
            set
            {
                msMaterialStyleName = value;
            }
        }


        /// <summary>
        /// Gets and sets whether the room is selected.
        /// </summary>
        public bool Selected
        {            
            get
            {
                return mbSelected;
            }
            set
            {
                mbSelected = value;
            }
        }

        #endregion Properties

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        public void Dispose()
        {
            // Finalization is suppressed after disposal, so the disposing path runs only once
            // through this call.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Members

    } // class definition RrxRoomMaterialStyleData
    
    
    public class RrxRoomMaterialStyleDataArray : RrxArray 
    {
        /// <summary>
        /// default constructor
        /// </summary>
        public RrxRoomMaterialStyleDataArray()
        {
            try
            {
                // All arrays of this type share the single static default instance as their
                // template row.
                mDefaultData = RrxRoomMaterialStyleData.mDefaultData;
            }
            catch
            {
               // If setup fails, the base resources are released before the exception is passed
               // on, because the caller never receives the object to dispose it.
               base.Dispose(true);
               throw;
            }
        }

        /// <summary>
        /// dispose of remaining contents
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {

            if (disposing) // explicit on the client side = true
            {
                try
                {

                }
                finally
                {
                    // The base is always disposed on the explicit path, even if the cleanup block
                    // throws.
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path, only the base's own unmanaged cleanup runs.
                base.Dispose(false);
            }
        }

    } // class definition RrxRoomMaterialStyleDataArray
}
