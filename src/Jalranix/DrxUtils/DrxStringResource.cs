using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using System;
namespace Jalranix.DrxUtils
{
  /// <summary>
  /// This class provides an interface to define strings which are coded
  /// within the application itself ("coded strings"),
  /// or an interface to string resources which are stored within string
  /// resource managers that are defined in other modules (DrxCommon::DrxUtils::DrxResourceManager).
  /// To use an existing string resource, the string resource file has to be defined and stored within
  /// a resource manager in resources/*.resx, and the module in which the string resource manager has been defined
  /// has to be linked with the calling application.
  /// Use the method set() to define a string resource. 
  /// </summary>
  public class DrxStringResource : IDisposable
  {
    /// <summary>
    /// The numeric values of the kinds are fixed, so a stored or compared value keeps its meaning;
    /// kInvalid is never assigned by this class.
    /// </summary>
    public enum EType
    {
      kInvalid = -1,
      kCodedString = 0,
      kStringResource = 1,
      kCodedStringByCulture = 2,
    };
    /// <summary>
    /// For a string resource this stays null until reset() finds the name in the resource manager
    /// of the module.
    /// </summary>
    public String StringValue
    {
      get
      {
        return msStringValue;
      }
    }
    public EType Type
    {
      get
      {
        return mType;
      }
      set
      {
        mType = value;
      }
    }
    public Culture Culture
    {
      get { return mCulture; }
    }

    public DrxStringResource()
    {
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void op_Assign(DrxStringResource data_)
    {
      if(data_ != null)
      {
        mType = data_.mType;
        msStringName = data_.msStringName;
        msStringValue = data_.msStringValue;
        mModule = data_.mModule;
        mCulture = data_.mCulture;
        for(int i = ((int)Culture.kLast + 1); --i >= 0; )
        {
          mStringValueByCultureArray.setAt(i, data_.mStringValueByCultureArray.getAt(i));
        }
      }
    }
    /// <summary>
    /// A null string is rejected and leaves the object untouched. The string is taken as a resource
    /// name or as the literal text, and the other field is cleared so the two kinds never mix.
    /// </summary>
    public ResultStatus set(String str_, bool bIsStringResource_, Modules module_, Culture culture_)
    {
      if(str_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      if(bIsStringResource_)
      {
        mType = EType.kStringResource;
        msStringName = str_;
        msStringValue = null;
      }
      else
      {
        mType = EType.kCodedString;
        msStringName = null;
        msStringValue = str_;
      }
      mModule = module_;
      // The result of reset() is ignored here, so set() succeeds even when the resource lookup
      // fails and StringValue stays null.
      reset(culture_);
      return ResultStatus.kOk;
    }
    /// <summary>
    /// The given string fills the slot of the first culture and also becomes the current value, so
    /// the object has a usable value before any other culture is added.
    /// </summary>
    public ResultStatus setCodedStringByCulture(String sCodedStrByCultureEnu_)
    {
      if(sCodedStrByCultureEnu_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      mType = EType.kCodedStringByCulture;
      mStringValueByCultureArray.setAt((int)Culture.kFirst, sCodedStrByCultureEnu_);
      msStringValue = sCodedStrByCultureEnu_;
      return ResultStatus.kOk;
    }
    /// <summary>
    /// Only fills a slot; StringValue changes only on the next reset() with that culture.
    /// </summary>
    public void addCodedStringByCulture(String sCodedStrByCulture_, Culture culture_)
    {
      if(sCodedStrByCulture_ != null)
      {
        mStringValueByCultureArray.setAt((int)culture_, sCodedStrByCulture_);
      }
    }
    /// <summary>
    /// Reloads StringValue for the given culture. A coded string ignores the culture and keeps its
    /// value and its culture.
    /// </summary>
    public ResultStatus reset(Culture culture_)
    {
      switch(mType)
      {
        case EType.kStringResource:
        {
          if(string.IsNullOrEmpty(msStringName))
          {
            DrxUtil.dbgMessage("DrxStringResource::reset() string resource name not defined!");
            return ResultStatus.kError;
          }
          var resourceManager = DrxResourceManagerProvider.getResourceManager(mModule, culture_);
          if(resourceManager == null)
          {
            DrxUtil.dbgMessage("DrxStringResource::reset() could not find resource manager");
            return ResultStatus.kError;
          }
          var s = resourceManager.getString(msStringName);
          // The value is cleared before the null check, so a failed lookup leaves StringValue null
          // while Culture keeps the previous value.
          msStringValue = s;
          if(s == null)
          {
            DrxUtil.dbgMessage("DrxStringResource::reset() could not find string resource");
            return ResultStatus.kError;
          }
          mCulture = culture_;
        }
        break;
        case EType.kCodedStringByCulture:
        {
          // A culture that was never added gives its empty slot here, and that becomes the
          // current value.
          msStringValue = mStringValueByCultureArray.getAt((int)culture_) as String;
          mCulture = culture_;
        }
        break;
      };
      return ResultStatus.kOk;
    }
    protected String msStringName;
    protected String msStringValue;
    protected Modules mModule;
    protected Culture mCulture;
    protected EType mType;
    /// <summary>
    /// There is one slot per culture, so any culture up to kLast can be used as an index.
    /// </summary>
    protected readonly DrxArray mStringValueByCultureArray = newCultureSlots();

    /// <summary>
    /// One empty slot per culture, unsorted, as setAt and getAt by culture index need.
    /// </summary>
    static DrxArray newCultureSlots()
    {
      DrxArray slots = new DrxArray(false, false, -1);
      for(int i = 0; i <= (int)Culture.kLast; i++)
      {
        slots.add(string.Empty);
      }
      return slots;
    }
    protected virtual void Dispose(bool disposing)
    {
      if(disposing)
      {
        // Release managed resources:
        mStringValueByCultureArray.Dispose();
      }
    }
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }
}
