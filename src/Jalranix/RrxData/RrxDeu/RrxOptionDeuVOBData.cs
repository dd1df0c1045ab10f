using System;

using Jalranix.RrxUtils;
using Jalranix.RrxEnums;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxDataManagers.RrxDeu;
using Jalranix.RrxUi;


namespace Jalranix.RrxData.RrxDeu
{
  #region RrxOptionDeuVOBData

  /// <summary>
  /// Class for DIN-VOB options.
  /// </summary>
  [System.Runtime.InteropServices.Guid("AEDF78EC-40A1-4e79-B9B7-D2D17CA85355")]
  public class RrxOptionDeuVOBData : RrxCustomData
  {
    #region Construction

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <remarks>
    /// This constructor sets default values to class members.
    /// <br></br><b>Ownership is not transferred.</b>
    /// </remarks>
    public RrxOptionDeuVOBData()
    {
      try
      {
        // Defaults are to count openings with a minimum area of 0. The minimum-area field is
        // read-only in the dialog while IgnoreOpenings is kNo.
        mIgnoreOpenings = Jalranix.RrxEnums.YesNo.kNo;
        mdMinArea = 0;

        // The last-computation flag starts as kYes while IgnoreOpenings starts as kNo. Because the
        // two differ, setDataToDialog always treats a freshly constructed object as changed and
        // clears the copy flag.
        mLastComputationIgnoreOpenings = Jalranix.RrxEnums.YesNo.kYes;
        mdLastComputationMinArea = 0;
      }
      catch { base.Dispose(true); throw; }
    }

    /// <summary>
    /// Destructor.
    /// </summary>
    /// <remarks>
    /// This destructor releases memory occupied by class members.
    /// <br></br><b>Ownership is not transferred.</b>
    /// </remarks>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      // There are no members of its own to release, so both paths only forward to the base class.
      // The finally block makes sure the base still runs if cleanup code is later added to the try
      // block.
      if (disposing)
      {
        try
        {
        }
        finally
        {
          base.Dispose(disposing);
        }
      }
      else
      {
        base.Dispose(disposing);
      }
    }
    #endregion

    #region Overrides

    /// <summary>
    /// Creates a new object of the same type as the current object.
    /// </summary>
    /// <remarks>
    /// <i><b>PURE</b> virtual function. You must implement this method.</i>
    /// </remarks>
    /// <returns>
    /// <para>Returns a new object of the same type as the current object on success.</para>
    /// <para>Returns null on failure.</para>
    /// </returns>
    public override object createNew()
    {
      return new RrxOptionDeuVOBData();
    }

    /// <summary>
    /// Create properties.
    /// </summary>
    /// <remarks>
    /// <i><b>PURE</b> virtual function. You must implement this method.</i>
    /// </remarks>
    /// <param name="properties">out: An array of properties for editing.</param>
    /// <returns></returns>
    public override ResultStatus createProperties(RrxPropertyArrayArray properties)
    {
      RrxPropertyArray propertyArray = null;
      // properties.size() is called before the null check below, so a null array throws here
      // instead of returning kError.
      int arraySize = properties.size();

      //Create the property group and an array of properties.
      propertyArray = null;
      string propertyGroupName = getPropertyGroupName();

      //Get parameters.
      RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
      if (resourceManager == null)
        return ResultStatus.kError;

      if (propertyGroupName == null)
        return ResultStatus.kError;

      if (properties == null)
        return ResultStatus.kError;
      
      // The array is sized from the size of the outer collection. Indices 0 and 1 below are the
      // only slots this group uses.
      properties.createPropertyArray(ref propertyArray, propertyGroupName, arraySize);

      //Create the individual elements in this group, which is how the user edits the data.
      if (propertyArray != null)
      {
        //##   Property: Ignore openings (Y/N)
        RrxPropertyUtil.createPropertyStringListYesNo(resourceManager.getString("CalculationOptionsDeuVOB_PropIgnore"), propertyArray, 0, false/*bExtended*/);

        //##   Property: MinArea (m2)
        RrxPropertyFloat propertyMinArea = RrxPropertyFloat.createProperty(resourceManager.getString("CalculationOptionsDeuVOB_PropMinArea"), propertyArray, 1, Units.kArea, false/*bExtended*/);

        // The upper bound is 1,000,000 divided by the area scale, so the same limit holds in
        // whatever display unit is active. For example, with a scale of 10,000 (cm² to m²) the
        // bound becomes 100 in displayed units. It matches the raw check in process().
        RrxDataValidationFloatRange validateMinArea = new RrxDataValidationFloatRange(0, 1000000 / RrxContext.currentContext().units().getScaleArea(), ValidationRangeType.kLeftClosedRightClosed, true/*applyAfterUnitConversionWithHighPrecision*/, Units.kArea);
        validateMinArea.ErrorProvider = RrxErrorProvider.instance();
        // Passing the property itself ties any range error to this property's cell through the
        // shared error provider.
        propertyMinArea.ValidationArray.add(validateMinArea, propertyMinArea);
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Initializes the property with values stored in internal data structures.
    /// </summary>
    /// <remarks>
    /// <i><b>PURE</b> virtual function. You must implement this method.</i>
    /// This method may be called when you need to move the edit information from the
    /// ui dialog to the event data associated with the propertyBase object.
    /// <para><i>** This method is a good place to disable specific property controls
    /// based on the data obtained from the dialog **</i></para>
    /// </remarks>
    /// <param name="properties">out: An array of properties for editing.</param>
    /// <param name="bAdd">true to initialize properties with existing values, otherwise false.</param>
    /// <returns>
    /// <para>Returns kOk in case of success.</para>
    /// <para>Otherwise returns the categorized return value(s).</para>
    /// </returns>
    public override ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
    {
      using (RrxPropertyParameters parameters = new RrxPropertyParameters())
      {
        //Get parameters.
        string propertyGroupName = getPropertyGroupName();
        RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
        if (resourceManager == null)
          return ResultStatus.kError;
        if (propertyGroupName == null)
          return ResultStatus.kError;
        if (properties == null)
          return ResultStatus.kError;

        RrxPropertyArray propertyArray = null;
        // A missing group is not an error here. Another type's group may be the one on screen, so
        // the method returns kOk and leaves the data untouched.
        properties.getPropertyArray(ref propertyArray, propertyGroupName);

        if (propertyArray == null)
          return ResultStatus.kOk;

        //First, set the copy flags
        switch (mnType)
        {
          // Each case first sets its copy flag to true, on the assumption that the previous VOB
          // result can be reused. The flag is cleared further down if the settings differ from the
          // last computation.
          case (int)Jalranix.RrxDataManagers.RrxDeu.DeuComponents.kWallOpenings:
            RrxManagerDeu.instance().CopyVobForWallArea = true;
            break;

          case (int)Jalranix.RrxDataManagers.RrxDeu.DeuComponents.kFloorOpenings:
            RrxManagerDeu.instance().CopyVobForFloorSlabArea = true;
            break;
        }

        //Properties: IgnoreOpenings (Y/N)
        bool bIgnoreOpenings = (IgnoreOpenings == Jalranix.RrxEnums.YesNo.kYes) ? true : false;
        RrxPropertyUtil.setPropertyValueStringListYesNo(bIgnoreOpenings, resourceManager.getString("CalculationOptionsDeuVOB_PropIgnore"), propertyArray, bAdd, false/*bExtended*/, false/*bInvert*/);

        //Properties: MinArea (m2)
        parameters.setFloatValue(MinArea, bAdd, false, false, null);
        RrxPropertyBase.setPropertyValue(resourceManager.getString("CalculationOptionsDeuVOB_PropMinArea"), propertyArray, parameters);

        //Check if this is a new VOB data set -> calculation needed
        if (mLastComputationIgnoreOpenings == IgnoreOpenings && RrxUtilDb.compare(mdLastComputationMinArea, MinArea) == Jalranix.RrxEnums.CompareStatus.kEquals)
        {
          // The settings are unchanged since the last computation, so the copy flag stays true and
          // no recalculation is requested.
          return ResultStatus.kOk;
        }
        //otherwise start
        switch (mnType)
        {
          // The settings differ, so clearing the flag makes the manager compute the area again
          // instead of copying it. Types other than wall and floor never touch any flag.
          case (int)Jalranix.RrxDataManagers.RrxDeu.DeuComponents.kWallOpenings:
            RrxManagerDeu.instance().CopyVobForWallArea = false;
            break;

          case (int)Jalranix.RrxDataManagers.RrxDeu.DeuComponents.kFloorOpenings:
            RrxManagerDeu.instance().CopyVobForFloorSlabArea = false;
            break;
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Reads the values the user changed in this data's group back: IgnoreOpenings (Yes/No) and
    /// MinArea. A value left unchanged keeps the data's value.
    /// </summary>
    /// <param name="properties">The dialog's properties.</param>
    /// <returns>kOk; the read's status when a changed value cannot be read.</returns>
    public override ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
    {
      string propertyGroupName = getPropertyGroupName();
      RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
      if (resourceManager == null || propertyGroupName == null || properties == null)
        return ResultStatus.kError;

      RrxPropertyArray propertyArray = null;
      properties.getPropertyArray(ref propertyArray, propertyGroupName);
      if (propertyArray == null)
        return ResultStatus.kOk;

      bool bIgnoreOpenings = false;
      ResultStatus status = RrxPropertyUtil.getPropertyValueStringListYesNo(ref bIgnoreOpenings, resourceManager.getString("CalculationOptionsDeuVOB_PropIgnore"), propertyArray);
      if (status == ResultStatus.kOk)
        IgnoreOpenings = bIgnoreOpenings ? Jalranix.RrxEnums.YesNo.kYes : Jalranix.RrxEnums.YesNo.kNo;
      else if (status != ResultStatus.kNotModified)
        return status;

      double dMinArea = MinArea;
      status = RrxPropertyFloat.getPropertyValue(ref dMinArea, resourceManager.getString("CalculationOptionsDeuVOB_PropMinArea"), propertyArray, true);
      if (status == ResultStatus.kOk)
        MinArea = dMinArea;
      else if (status != ResultStatus.kNotModified)
        return status;

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Handles the property's ModifiedEvent notification by updating the
    /// read-only status of the minimum area property.
    /// </summary>
    /// <remarks>
    /// Notification occurs whenever a standard part dialog control has completed modifying property data.
    /// <br>You must implement this method if, when the user interacts with a standard part dialog
    /// control, you need to update other parts of your dialog.</br>
    /// </remarks>
    /// <param name="propertyModified">The modified property.</param>
    /// <returns>To be supplied.</returns>
    public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
    {
      //Validate the input
      if (propertyModified == null)
        return ResultStatus.kError;

      if (propertyModified.Parent == null)
        return ResultStatus.kError;

      if (propertyModified.Parent.Parent == null)
        return ResultStatus.kError;

      if (propertyModified.Parent.Parent.DataGridView == null)
        return ResultStatus.kError;

      //Initialize
      RrxPropertyArray propertyArray = null;
      RrxPropertyArrayArray propertyArrayArray = propertyModified.Parent.Parent;
      // The cast is not checked. If the grid is not an RrxUiPropertyListView, setStatus below
      // throws a NullReferenceException.
      RrxUiPropertyListView propertyListView = propertyArrayArray.DataGridView as RrxUiPropertyListView;
      string propertyGroupName = getPropertyGroupName();
      RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
      RrxPropertyFloat propertyMinArea = null;

      /* Toggle the read-only status of MinArea based on whether "Yes" or "No" is selected
       * for the Ignore openings parameter. */
      if (propertyModified.Parent.Name == propertyGroupName)
      {
        propertyArray = null;
        propertyArrayArray.getPropertyArray(ref propertyArray, propertyGroupName);

        if (propertyArray != null)
        {
          bool bIgnoreOpenings = false;
          // The value is read back from the grid rather than from mIgnoreOpenings, because the
          // edit has not yet been committed to the data members.
          ResultStatus resultStatus = Jalranix.RrxData.RrxProperties.RrxPropertyUtil.getPropertyValueStringListYesNo(ref bIgnoreOpenings, resourceManager.getString("CalculationOptionsDeuVOB_PropIgnore"), propertyArray);
          if (resultStatus != ResultStatus.kOk)
            return ResultStatus.kInvalidInput;

          propertyMinArea = propertyArray.get(resourceManager.getString("CalculationOptionsDeuVOB_PropMinArea")) as RrxPropertyFloat;
          if (propertyMinArea == null)
            return ResultStatus.kError;

          //Assign the new read-only/read-write attribute for this property
          propertyListView.setStatus(propertyMinArea, PropertyStatus.kUiReadOnly, !bIgnoreOpenings);
        }
      }

      return ResultStatus.kOk;
    }

    /// <summary>
    /// Highlights the specified object.
    /// </summary>
    /// <remarks>
    /// <i><b>PURE</b> virtual function. You must implement this method.</i></remarks>
    /// <param name="obj">The input object to highlight.</param>
    /// <returns>
    /// Returns: kOk; kNotImplemented if the method is not supported; 
    /// Error code otherwise
    /// </returns>
    public override ResultStatus highlight(object obj)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// Called after property's data is set to dialog.
    /// </summary>
    /// <remarks>
    /// This method implements any code of options pages to be
    /// executed after this property's data is set to the dialog.
    /// <br></br><b><i>Ownership is not transferred.</i></b></remarks>
    /// <param name="properties">The array of properties this object item is data
    /// for.
    /// <br></br><b>It is used to update read-only / read-write status of properties</b></param>
    /// <returns>
    /// <para>Returns kOk in case of success.</para>
    /// <para>Otherwise returns the categorized return value(s).</para>
    /// </returns>
    public override ResultStatus afterSetDataToDialog(RrxPropertyArrayArray properties)
    {
      //Validate the input
      using (RrxPropertyParameters parameters = new RrxPropertyParameters())
      {
        RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
        if (resourceManager == null)
          return ResultStatus.kError;

        //Get parameters.
        string propertyGroupName = getPropertyGroupName();
        if (propertyGroupName == null)
          return ResultStatus.kError;

        //Get parameters.
        if (properties == null)
          return ResultStatus.kError;
        if (properties.DataGridView == null)
          return ResultStatus.kError;

        RrxPropertyArray propertyArray = null;
        properties.getPropertyArray(ref propertyArray, propertyGroupName);
        if (propertyArray == null)
          return ResultStatus.kOk;

        // Initialize
        RrxPropertyFloat propertyMinArea = propertyArray.get(resourceManager.getString("CalculationOptionsDeuVOB_PropMinArea")) as RrxPropertyFloat;
        if (propertyMinArea == null)
          return ResultStatus.kError;

        RrxUiPropertyListView propertyListView = properties.DataGridView as RrxUiPropertyListView;

        // Set MinArea Read-Only if openings are not ignored
        propertyListView.setStatus(propertyMinArea, PropertyStatus.kUiReadOnly, IgnoreOpenings == Jalranix.RrxEnums.YesNo.kNo ? true : false);
      }
      return ResultStatus.kOk;

    }// end afterSetDataToDialog
    /// <summary>
    /// Reset to default
    /// </summary>
    /// <remarks>
    /// <i><b>PURE</b> virtual function. You must implement this method.</i>
    /// </remarks>
    /// <returns>
    /// Returns: kOk if success; Error code otherwise
    /// </returns>
    public override ResultStatus resetToDefault()
    {
      ResultStatus resultStatus = ResultStatus.kOk;

      // Open the file
      using (RrxXMLParser xmlParser = new RrxXMLParser())
      {
        string sXMLFile = RrxRoomQuantityCalculationManager.instance().getXMLRoomBookStandardsFile();
        RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
        try
        {
          // Setting this object as DataReader means getData pushes the parsed values straight into
          // this instance.
          xmlParser.DataReader = this;
          // With a null file path nothing is read and the method still returns kOk, so the current
          // values are kept.
          if (sXMLFile != null)
          {
            xmlParser.init(sXMLFile);
            xmlParser.getData();
          }
        }
        catch (System.Exception)
        {
          // Any parse failure shows an error dialog naming the file and returns kFailure. The same
          // resource string is used for both the title and the formatted header.
          RrxUiManager.instance().showTaskDialog_Error(RrxUiManager.instance().getCurrentDialog(),
                                                        resourceManager.getString("Task_Dialog_Error_XML"),
                                                        string.Format(resourceManager.getString("Task_Dialog_Error_XML"), resourceManager.getString("ModuleNameBase")),
                                                        sXMLFile + " " + resourceManager.getString("Task_Dialog_Error_XML_Desc"));
          return ResultStatus.kFail;
        }
      }
      return resultStatus;
    }

    /// <summary>
    /// With the standards file's parser: the variation of this data's component (variation_wall
    /// or variation_floor) under the German standard's (Submodule UID 101) calculation_options_VOB
    /// gives IgnoreOpenings (0/1) and MinArea (m²). Otherwise the two values from the buffer, in
    /// the order setParameters writes them.
    /// </summary>
    public override ResultStatus getParameters(RrxPersistencyContext context)
    {
      if (context == null)
        return ResultStatus.kNullReference;
      RrxXMLParser parser = context.XMLParser;
      if (parser != null)
      {
        int nValue = 0;
        string sValue = null;
        string sVariation = mnType == (int)DeuComponents.kWallOpenings ? "variation_wall" : "variation_floor";
        if (parser.CurrentRecordName == "Submodule" && parser.getAttributeValue("UID", ref nValue) == ResultStatus.kOk
            && RrxApplicationOptions.getRoomBookStandardFromId(nValue) == Jalranix.RrxEnums.RoomBookStandard.kDeu)
          parser.pushStatus((int)EXMLStatus.kSubModuleDeu);
        else if (parser.isStatus((int)EXMLStatus.kSubModuleDeu) && parser.CurrentRecordName == "calculation_options_VOB")
          parser.pushStatus((int)EXMLStatus.kVOB);
        else if (parser.isStatus((int)EXMLStatus.kVOB) && parser.CurrentRecordName == sVariation)
        {
          if (parser.getAttributeValue("IgnoreOpenings", ref nValue) == ResultStatus.kOk)
            mIgnoreOpenings = nValue != 0 ? Jalranix.RrxEnums.YesNo.kYes : Jalranix.RrxEnums.YesNo.kNo;
          if (parser.getAttributeValue("MinArea", ref sValue) == ResultStatus.kOk)
            mdMinArea = RrxContext.currentContext().units().convertMeterToFeetArea(double.Parse(sValue, System.Globalization.CultureInfo.InvariantCulture));
        }
        return ResultStatus.kOk;
      }
      if (context.BufferData == null)
        return ResultStatus.kNullReference;
      int nIgnoreOpenings = 0;
      ResultStatus status = context.BufferData.getParameter(ref nIgnoreOpenings);
      if (status == ResultStatus.kOk)
        status = context.BufferData.getParameter(ref mdMinArea);
      mIgnoreOpenings = (Jalranix.RrxEnums.YesNo)nIgnoreOpenings;
      return status;
    }

    public override ResultStatus setParameters(RrxPersistencyContext context)
    {
      if (context == null || context.BufferData == null)
        return ResultStatus.kNullReference;
      context.BufferData.addParameter((int)mIgnoreOpenings);
      return context.BufferData.addParameter(mdMinArea);
    }

    /// <summary>
    /// Execute a process
    /// </summary>
    /// <param name="processType">The process type to use.</param>
    /// <param name="data">The data to process</param>
    /// <returns>The result.</returns>
    public override ResultStatus process(Jalranix.RrxEnums.ProcessType processType, object data)
    {
      switch (processType)
      {
        case Jalranix.RrxEnums.ProcessType.kIsValid:

          // This checks the raw stored value against 0..1,000,000 inclusive with no unit scaling,
          // unlike the scaled bound used in the dialog validator.
          if (mdMinArea < 0 || mdMinArea > 1000000)
            return ResultStatus.kOutOfRange;

          break;
      }
      return ResultStatus.kOk;
    }
    #endregion
    #region Data members

    /// <summary>
    /// Data handling for default data object. Generally for "empty" data.</summary>
    public static RrxOptionDeuVOBData mDefaultData = new RrxOptionDeuVOBData();

    /// <summary>
    /// Type of EXMLStatus.
    /// </summary>
    public enum EXMLStatus
    {
      /// <summary> Invalid state.</summary>
      kInvalid = -1,
      /// <summary> Initial state</summary>
      kInitial = 0,
      /// <summary> state "DACH_Options" </summary>
      kDACH_Options,
      /// <summary> state "Module" </summary>
      kModule,
      /// <summary> state "Module_RoomBookInternational" </summary>
      kModuleRoomBookInternational,
      /// <summary> state "submodule" </summary>
      kSubModule,
      /// <summary> state "Submodule_DEU" </summary>
      kSubModuleDeu,
      /// <summary> state "calculation_options_VOB" </summary>
      kVOB,
      /// <summary> state "variation_wall" </summary>
      kVOBWall,
      /// <summary> state "variation_floor" </summary>
      kVOBFloor,
    };

    /// <summary>
    /// Ignore openings
    /// </summary>
    protected Jalranix.RrxEnums.YesNo mIgnoreOpenings;

    /// <summary>
    /// Minimum Area
    /// </summary>
    protected double mdMinArea;

    #endregion
    #region Accessors

    /// <summary>
    /// Gets or sets IgnoreOpenings flag.
    /// </summary>
    public Jalranix.RrxEnums.YesNo IgnoreOpenings
    {
      set { mIgnoreOpenings = value; }
      get { return mIgnoreOpenings; }
    }

    /// <summary>
    /// Gets or sets MinArea.
    /// </summary>
    public double MinArea
    {
      set { mdMinArea = value; }
      get { return mdMinArea; }
    }

    #endregion
    #region Methods
    /// <summary>
    /// Gets the property group name
    /// </summary>
    /// <returns>
    /// <para>Returns name of property group.</para>
    /// <para>Returns null in failure.</para>
    /// </returns>
    protected string getPropertyGroupName()
    {
      string sGroupName = null;
      RrxResourceManager resourceManager = RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);
      if (resourceManager == null)
        return null;

      // The group name depends on mnType. Any type other than wall or floor returns null, and the
      // callers treat null as kError.
      switch (mnType)
      {
        case (int)Jalranix.RrxDataManagers.RrxDeu.DeuComponents.kWallOpenings:
          sGroupName = resourceManager.getString("CalculationOptionsDeuVOB_PropGroupWall");
          break;

        case (int)Jalranix.RrxDataManagers.RrxDeu.DeuComponents.kFloorOpenings:
          sGroupName = resourceManager.getString("CalculationOptionsDeuVOB_PropGroupFloor");
          break;
      }
      return sGroupName;
    }

    #endregion
    #region Private
    /// <summary>
    /// Flag from last computation
    /// </summary>
    private Jalranix.RrxEnums.YesNo mLastComputationIgnoreOpenings;
    /// <summary>
    /// MinArea from last computation
    /// </summary>
    private double mdLastComputationMinArea;

    #endregion
  };

  #endregion

}   //end namespace
