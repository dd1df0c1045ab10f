/*
 * Holds the room book calculation settings (standard, view detail level, computation height, first
 * culture, minimum solid volume) and moves them between the property dialog, the project's options
 * parameter and the standards XML file. getParameters serves two callers. One is the XML parser,
 * which calls it back for each record while getRoomBookStandards runs. The other is a direct load
 * from the project information, which setParameters writes in the same order. The static
 * mCalculationStandardArray is the only link between getRoomBookStandards and those callbacks, so
 * it is set just for one parse.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.RrxEnums;
using Jalranix.RrxParameters;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxUtils;
using Jalranix.RrxUi;
using Jalranix.RrxDataManagers;

namespace Jalranix.RrxData
{
  public class RrxCalculationOptions : RrxStandardData, IDisposable
  {
    /// <summary>
    /// Enums start as Undefined or kInvalid and the volume as 0; they hold real values only after
    /// resetToDefault, getParameters or a setter runs.
    /// </summary>
    public RrxCalculationOptions()
      : base()
    {
      mCalculationDetailLevel = ViewDetailLevel.Undefined;

      mComputationHeight = ComputationHeight.kUndefined;
      mFirstCalculationCulture = Culture.kInvalid;
      mCalculationStandard = RoomBookStandard.kInvalid;

      mdSolidMinimVolume = 0;
    }

    public ViewDetailLevel CalculationDetailLevel
    {
      get { return mCalculationDetailLevel; }
      set { mCalculationDetailLevel = value; }
    }

    public ComputationHeight ComputationHeight
    {
      get { return mComputationHeight; }
      set { mComputationHeight = value; }
    }

    public Culture FirstCalculationCulture
    {
      get { return mFirstCalculationCulture; }
      set { mFirstCalculationCulture = value; }
    }

    public RoomBookStandard CalculationStandard
    {
      get { return mCalculationStandard; }
      set { mCalculationStandard = value; }
    }

    public double SolidMinimVolume
    {
      get { return mdSolidMinimVolume; }
      set { mdSolidMinimVolume = value; }
    }

    public override ResultStatus createProperties(RrxPropertyArrayArray properties)
    {
      if (properties == null)
      {
        return ResultStatus.kNullReference;
      }
      base.createProperties(properties);
      return ResultStatus.kOk;
    }

    public override ResultStatus setDataToDialog(RrxPropertyArrayArray properties, bool bAdd)
    {
      using (RrxPropertyParameters _rpp = new RrxPropertyParameters())
      {
        if (properties == null)
        {
          return ResultStatus.kNullReference;
        }
        // The property array is bound to this object and the add mode before the base class writes
        // the values into it.
        properties.beginSetingData(this, bAdd);
        base.setDataToDialog(properties, bAdd);
        return ResultStatus.kOk;
      }
    }

    public override ResultStatus getDataFromDialog(RrxPropertyArrayArray properties)
    {
      if (properties == null)
      {
        return ResultStatus.kNullReference;
      }

      properties.beginGettingData(this);
      return base.getDataFromDialog(properties);
    }

    public override ResultStatus onPropertyModified(RrxPropertyBase propertyModified)
    {
      if (propertyModified == null)
      {
        return ResultStatus.kNullReference;
      }

      base.onPropertyModified(propertyModified);
      return ResultStatus.kOk;
    }

    public override ResultStatus highlight(object obj)
    {
      return ResultStatus.kNotImplementedYet;
    }

    /// <summary>
    /// With the standards file's parser: each record of the file, a Submodule naming a standard
    /// that the file offers, and every record to the custom data (their defaults). Without a
    /// context: the options stored in the project's options parameter (standard, detail level,
    /// computation height, first culture and the custom data in their order); kFileNotFound when
    /// the project holds none yet.
    /// </summary>
    public override ResultStatus getParameters(RrxPersistencyContext context)
    {
      // A parser on the context means the call comes from the parse started by
      // getRoomBookStandards; any other context, including null, falls through to reading the
      // project parameter.
      if (context != null && context.XMLParser != null)
      {
        int nId = 0;
        // Standards are collected only when getRoomBookStandards was given an array, and only for
        // a UID that maps to a valid standard; a Submodule whose UID maps to kInvalid adds
        // nothing.
        if (mCalculationStandardArray != null && context.XMLParser.CurrentRecordName == "Submodule"
            && context.XMLParser.getAttributeValue("UID", ref nId) == ResultStatus.kOk
            && RrxApplicationOptions.getRoomBookStandardFromId(nId) != RoomBookStandard.kInvalid)
        {
          mCalculationStandardArray.add(RrxApplicationOptions.getRoomBookStandardFromId(nId));
        }
        // Every custom data item sees every record, so their defaults load from the file even when
        // no array is collecting standards.
        for (int i = 0; i < mCustomDataArray.size(); i++)
        {
          RrxCustomData data = mCustomDataArray.getAt(i) as RrxCustomData;
          if (data != null)
            data.getParameters(context);
        }
        return ResultStatus.kOk;
      }

      RrxParameterDefinitionShared definition = getParameterDefinition();
      if (definition == null)
        return ResultStatus.kSharedParameterDefinitionNotFound;
      using (RrxParameterBufferData buffer = new RrxParameterBufferData())
      using (RrxPersistencyContext dataContext = new RrxPersistencyContext(PersistencyType.kElementParameters))
      {
        int nVersion = 0, nStandard = 0, nDetailLevel = 0, nComputationHeight = 0, nCulture = 0, nCount = 0;
        ResultStatus status = buffer.beginGetParameters(RrxContext.currentContext().document().ProjectInformation, definition, ref nVersion);
        // A project whose options parameter is missing or empty holds no options yet.
        if (status != ResultStatus.kOk || buffer.Length == 0)
          return ResultStatus.kFileNotFound;
        // Four ints in the order setParameters writes them, each cast straight back to its enum,
        // so the stored integer values of these enums must stay stable.
        buffer.getParameter(ref nStandard);
        buffer.getParameter(ref nDetailLevel);
        buffer.getParameter(ref nComputationHeight);
        buffer.getParameter(ref nCulture);
        mCalculationStandard = (RoomBookStandard)nStandard;
        mCalculationDetailLevel = (ViewDetailLevel)nDetailLevel;
        mComputationHeight = (ComputationHeight)nComputationHeight;
        mFirstCalculationCulture = (Culture)nCulture;
        buffer.getParameter(ref nCount);
        // After the count, the custom data read on from the same buffer through this context.
        dataContext.BufferData = buffer;
        // Bounded by both the stored count and the array size: with a count of 3 and 5 items,
        // items 0 to 2 are read and items 3 and 4 keep their values.
        for (int i = 0; i < nCount && i < mCustomDataArray.size(); i++)
        {
          RrxCustomData data = mCustomDataArray.getAt(i) as RrxCustomData;
          if (data != null)
            data.getParameters(dataContext);
        }
        return buffer.endGetParameters();
      }
    }

    /// <summary>
    /// Stores the options in the project's options parameter, as getParameters reads them.
    /// </summary>
    public override ResultStatus setParameters(RrxPersistencyContext context)
    {
      RrxParameterDefinitionShared definition = getParameterDefinition();
      if (definition == null)
        return ResultStatus.kSharedParameterDefinitionNotFound;
      using (RrxParameterBufferData buffer = new RrxParameterBufferData())
      using (RrxPersistencyContext dataContext = new RrxPersistencyContext(PersistencyType.kElementParameters))
      {
        // Version 0 comes first, and the field order must match getParameters. SolidMinimVolume is
        // not part of the stored data.
        buffer.beginSetParameters(0);
        buffer.addParameter((int)mCalculationStandard);
        buffer.addParameter((int)mCalculationDetailLevel);
        buffer.addParameter((int)mComputationHeight);
        buffer.addParameter((int)mFirstCalculationCulture);
        // getParameters expects a count here, followed by the entries in array order.
        buffer.addParameter(mCustomDataArray, dataContext);
        return buffer.endSetParameters(RrxContext.currentContext().document().ProjectInformation, definition);
      }
    }

    public override ResultStatus resetToDefault()
    {
      // 2e-05 cubic meters converts to about 0.000706 cubic feet.
      mCalculationDetailLevel = ViewDetailLevel.Medium;
      mComputationHeight = ComputationHeight.kByLevel;
      mdSolidMinimVolume = (RrxContext.currentContext().units().convertMeterToFeetVolume(2e-05));

      // Re-parses the standards file without collecting standards so the custom data take their
      // defaults from it; this status, not the base's, is returned.
      ResultStatus rs = getRoomBookStandard();

      base.resetToDefault();
      return rs;
    }

    public override ResultStatus process(ProcessType processType, object data)
    {
      ResultStatus result = base.process(processType, data);

      return result;
    }

    public ResultStatus resetParameterDefinition()
    {
      RrxParameterDefinitionShared _rpds = getParameterDefinition();
      if (_rpds == null)
      {
        return ResultStatus.kNullReference;
      }

      _rpds.reset();
      return ResultStatus.kOk;
    }

    public ResultStatus getRoomBookStandard()
    {
      return getRoomBookStandards(null);
    }

    /// <summary>
    /// Static and shared by all instances; non-null only while getRoomBookStandards parses with a
    /// caller's array, which tells getParameters to collect standards.
    /// </summary>
    static RrxArray mCalculationStandardArray = null;

    public ResultStatus getRoomBookStandards(RrxArray arr)
    {
      ResultStatus _er = ResultStatus.kOk;

      RrxResourceManager _rrm = RrxDataManagers.RrxResourceManagerProvider.getResourceManager(Modules.kRoomBookInternational);

      using (RrxXMLParser _rxp = new RrxXMLParser())
      {
        string xmlFile = RrxDataManagers.RrxRoomQuantityCalculationManager.instance().getXMLRoomBookStandardsFile();
        try
        {
          _rxp.DataReader = this;
          if (xmlFile == null)
          {
            return ResultStatus.kNullReference;
          }
          _rxp.init(xmlFile);   // file

          // Must be set before getData so the callbacks see it, and cleared right after so later
          // parses collect nothing.
          mCalculationStandardArray = arr;

          _er = _rxp.getData();

          mCalculationStandardArray = null; // remove the argument
        }
        catch (System.Exception)
        {
          // Any exception while reading the file shows an error dialog naming the file, then
          // returns kOk, so callers continue as after a successful parse.
          RrxUiManager.instance().showTaskDialog_Error(RrxUiManager.instance().getCurrentDialog(),
            _rrm.getString("Task_Dialog_Error_XML"),
            string.Format(_rrm.getString("Task_Dialog_Error_XML"), _rrm.getString("ModuleNameBase")),
            xmlFile + " " + _rrm.getString("Task_Dialog_Error_XML_Desc"));
          return ResultStatus.kOk;
        }
      }

      return _er;
    }

    public ResultStatus getRoomBookStandardNames(RrxArray arr)
    {
      using (RrxArray _arr = new RrxArray())
      {
        if (arr == null)
        {
          return ResultStatus.kNullReference;
        }

        // The caller's array is cleared first, so it holds only this call's names.
        arr.removeAll();

        ResultStatus _rs = getRoomBookStandards(_arr);
        if (_rs != ResultStatus.kOk)
        {
          return _rs;
        }

        // A file offering no standard still yields one entry, the converted name of kInvalid.
        if (_arr.size() == 0)
        {
          _arr.add(RoomBookStandard.kInvalid);
        }
        for (int i = 0, n = _arr.size(); i < n; i++)
        {
          string sName = RrxUiConvertRmq.standardToString((RoomBookStandard)_arr.getAt(i));
          // Standards without a display string are dropped, so arr can hold fewer names than
          // standards found.
          if (sName != null)
          {
            arr.add(sName);
          }
        }
      }

      return ResultStatus.kOk;
    }

    public double getSolidMinimVolume()
    {
      double _volume = RrxBodyManager.instance().SolidMinimVolume;
      // A negative value in the body manager counts as not set yet.
      if (_volume < 0)
      {
        // Reloads the defaults from the standards file, then caches this object's volume in the
        // body manager so later calls skip the parse.
        getRoomBookStandard();
        RrxBodyManager.instance().SolidMinimVolume = mdSolidMinimVolume;
        _volume = mdSolidMinimVolume;
      }
      return _volume;
    }

    private void releaseResources()
    {
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {
          releaseResources();
        }
        finally
        {
          // The finally makes sure the base still disposes if releaseResources throws.
          base.Dispose(true);
        }
      }
      else
      {
        base.Dispose(disposing);
      }
    }

    private ViewDetailLevel mCalculationDetailLevel;
    private ComputationHeight mComputationHeight;
    private Culture mFirstCalculationCulture;
    private RoomBookStandard mCalculationStandard;
    private double mdSolidMinimVolume;

    private RrxParameterDefinitionShared getParameterDefinition()
    {
      RrxParameterDefinitionShared _rpds;
      RrxParameterDefinition _rpd = null;
      // The result is null when no definition is registered under kParRbiOptions or it is not a
      // shared definition.
      RrxParametersManager.instance().ParameterDefinitionGroupArray.getDefinition(Parameters.kParRbiOptions, ref _rpd);
      _rpds = _rpd as RrxParameterDefinitionShared;
      if (_rpds == null)
      {
        return null;
      }
      else
      {
        return _rpds;
      }
    }
  }
}
