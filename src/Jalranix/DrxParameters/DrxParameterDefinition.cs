/*
 * Holds one parameter definition: a culture-dependent name, an id used for ordering, a group and a
 * cached Revit Definition. Every typed getParameter and setParameter overload goes through the
 * virtual getParameter(Element, bool, ref Parameter): readers pass false for creation and writers
 * pass true. The base lookup never supplies a parameter, so on this class the readers end in
 * kParameterNotInitialized and the writers in kInvalidInput, and only subclasses give real
 * results. Integer lists are stored as one string and converted with DrxUtil in each direction.
 */
using Jalranix.DrxEnums;
using System;
using System.Collections.Generic;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;
using Jalranix.DrxData;

namespace Jalranix.DrxParameters
{
  public class DrxParameterDefinition : DrxIData, IDisposable
  {
    /// <summary>
    /// A single static instance built by the default constructor; every user of it shares the same
    /// object.
    /// </summary>
    public static DrxParameterDefinition mDefaultData = new DrxParameterDefinition();
    /// <summary>
    /// Only context -1 is compared, by delegating to the one-argument overload; any other context
    /// gives -2.
    /// </summary>
    public virtual int CompareTo(object obj, int context_)
    {
      if(context_ == -1)
      {
        return CompareTo(obj);
      }
      return -2;
    }
    /// <summary>
    /// Ordering is by mId alone: against another definition its id is compared, and a bare
    /// DrxIntIntId is compared directly; anything else, null included, gives 1.
    /// </summary>
    public virtual int CompareTo(object obj)
    {
      if(obj is DrxParameterDefinition param)
      {
        return mId.CompareTo((object)param.mId);
      }
      if(obj is DrxIntIntId drxIntIntId)
      {
        return mId.CompareTo((object)drxIntIntId);
      }
      return 1;
    }
    /// <summary>
    /// The id is the name's current string for every context, so it changes whenever the name is
    /// reset to another culture.
    /// </summary>
    public virtual object getDataId(int context_)
    {
      return mName.StringValue;
    }
    public virtual object createNew()
    {
      return null;
    }
    /// <summary>
    /// mName is readonly, so the other name is copied into it with op_Assign. Group and cached
    /// definition are copied too, but mId is not; an object of any other type leaves this one
    /// unchanged.
    /// </summary>
    public virtual void copyFrom(object obj, int context_)
    {
      DrxParameterDefinition parameterDefinition = obj as DrxParameterDefinition;
      if (parameterDefinition != null)
      {
        mName.op_Assign(parameterDefinition.mName);
        mParameterGroup = parameterDefinition.mParameterGroup;
        mDefinition = parameterDefinition.mDefinition;
      }
    }
    /// <summary>
    /// Only the cached Definition is cleared, so the next lookup must resolve it again; name, id
    /// and group stay.
    /// </summary>
    public virtual void reset()
    {
      mDefinition = null;
    }
    /// <summary>
    /// A null list fails with kInvalidInput before any lookup. The value is read as a string and
    /// then parsed into the caller's list, and a failed read returns its status unchanged.
    /// </summary>
    public ResultStatus getParameter(Element elem_, List<int> value_)
    {
      if(value_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      string value = null;
      var rs = getParameter(elem_, ref value);
      if(rs != ResultStatus.kOk)
      {
        return rs;
      }
      rs = DrxUtil.convertStringToIntList(value, value_);
      return rs;
    }
    /// <summary>
    /// When the parameter holds no string, the result is an empty string rather than null.
    /// </summary>
    public ResultStatus getParameter(Element elem_, ref string value_)
    {
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      Parameter parameter = null;
      this.getParameter(elem_, false, ref parameter);
      if(parameter == null)
      {
        return ResultStatus.kParameterNotInitialized;
      }
      string parameterAsString = parameter.AsString();
      value_ = parameterAsString;
      if(null == parameterAsString)
      {
        value_ = string.Empty;
      }
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Any nonzero stored integer counts as true; for example 2 gives true and 0 gives false.
    /// </summary>
    public ResultStatus getParameter(Element elem_, ref bool value_)
    {
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      Parameter parameter = null;
      this.getParameter(elem_, false, ref parameter);
      if(parameter == null)
      {
        return ResultStatus.kParameterNotInitialized;
      }
      int num = (parameter.AsInteger() != 0) ? 1 : 0;
      value_ = (0 != num);
      return ResultStatus.kOk;
    }
    public ResultStatus getParameter(Element elem_, ref int value_)
    {
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      Parameter parameter = null;
      this.getParameter(elem_, false, ref parameter);
      if(parameter == null)
      {
        return ResultStatus.kParameterNotInitialized;
      }
      value_ = parameter.AsInteger();
      return ResultStatus.kOk;
    }
    public ResultStatus getParameter(Element elem_, ref double value_)
    {
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      Parameter parameter = null;
      this.getParameter(elem_, false, ref parameter);
      if(parameter == null)
      {
        return ResultStatus.kParameterNotInitialized;
      }
      parameter.AsString();
      value_ = parameter.AsDouble();
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Base lookup: it reports kInvalidData and leaves parameter_ untouched, so callers that start
    /// from null see no parameter.
    /// </summary>
    public virtual ResultStatus getParameter(Element elem_, bool bCreateIfNotExist_, ref Parameter parameter_)
    {
      return ResultStatus.kInvalidData;
    }
    /// <summary>
    /// Stored as 1 or 0 through the integer overload.
    /// </summary>
    public ResultStatus setParameter(Element elem_, bool value_)
    {
      return setParameter(elem_, value_ ? 1 : 0);
    }
    /// <summary>
    /// Unlike the readers, a missing parameter gives kInvalidInput here. A read-only parameter
    /// gives kNotModified and is not written; otherwise kOk follows the Set call.
    /// </summary>
    public ResultStatus setParameter(Element elem_, string value_)
    {
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      Parameter parameter = null;
      this.getParameter(elem_, true, ref parameter);
      if(parameter == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if(parameter.IsReadOnly)
      {
        return ResultStatus.kNotModified;
      }
      parameter.Set(value_);
      return ResultStatus.kOk;
    }
    /// <summary>
    /// The list is turned into a single string and written through the string overload; a
    /// conversion failure returns its status and nothing is written.
    /// </summary>
    public ResultStatus setParameter(Element elem_, System.Collections.Generic.List<int> value_)
    {
      string value = string.Empty;
      if(value_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      var rs = DrxUtil.convertIntListToString(value_, ref value);
      if(rs != ResultStatus.kOk)
      {
        return rs;
      }
      rs = setParameter(elem_, value);
      return rs;
    }
    public ResultStatus setParameter(Element elem_, ElementId value_)
    {
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      Parameter parameter = null;
      this.getParameter(elem_, true, ref parameter);
      if(parameter == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if(parameter.IsReadOnly)
      {
        return ResultStatus.kNotModified;
      }
      parameter.Set(value_);
      return ResultStatus.kOk;
    }
    public ResultStatus setParameter(Element elem_, double value_)
    {
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      Parameter parameter = null;
      this.getParameter(elem_, true, ref parameter);
      if(parameter == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if(parameter.IsReadOnly)
      {
        return ResultStatus.kNotModified;
      }
      parameter.Set(value_);
      return ResultStatus.kOk;
    }
    public ResultStatus setParameter(Element elem_, int value_)
    {
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      Parameter parameter = null;
      this.getParameter(elem_, true, ref parameter);
      if(parameter == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if(parameter.IsReadOnly)
      {
        return ResultStatus.kNotModified;
      }
      parameter.Set(value_);
      return ResultStatus.kOk;
    }
    /// <summary>
    /// The base has nothing to remove and reports kInvalidData.
    /// </summary>
    public virtual ResultStatus remove()
    {
      return ResultStatus.kInvalidData;
    }
    public Definition Definition
    {
      get
      {
        return mDefinition;
      }
      set
      {
        mDefinition = value;
      }
    }
    public string Name
    {
      get { return mName.StringValue; }
    }
    public DrxStringResource ResourceName
    {
      get
      {
        return mName;
      }
    }
    public DrxIntIntId Id
    {
      get
      {
        return mId;
      }
    }
    public DrxParameterDefinitionGroup ParameterGroup
    {
      get
      {
        return mParameterGroup;
      }
      set
      {
        mParameterGroup = value;
      }
    }
    protected readonly DrxStringResource mName = new DrxStringResource();
    /// <summary>
    /// Never reassigned after construction; CompareTo orders by it.
    /// </summary>
    protected readonly DrxIntIntId mId = new DrxIntIntId();
    protected DrxParameterDefinitionGroup mParameterGroup;
    /// <summary>
    /// Null means not resolved yet; reset clears it.
    /// </summary>
    protected Definition mDefinition;

    /// <summary>
    /// Only the id and name are disposed; the group and the Revit definition are left alone.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        mId.Dispose();
        mName.Dispose();
      }
    }
    public void Dispose()
    {
      Dispose(true);
      // Tell the garbage collector we've finished.
      GC.SuppressFinalize(this);
    }
  }
}
