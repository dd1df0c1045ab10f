/*
 * Describes a shared parameter: one GUID per culture, visibility, value type, category, Revit
 * group and project flags. Finding its Definition is left to
 * DrxParametersManager.checkParameterDefinition, and the definition is used only when that check
 * returns kOk and leaves mDefinition set. Because the name resolves per culture, each culture
 * switch first clears the cached definition with reset() so that the next check resolves it again
 * under the new name. Removal unbinds the definition from the current document's
 * ParameterBindings. isCreatedInCurrentProject switches shared manager, name and resource-provider
 * state to each culture in turn and then restores the project culture.
 */
using System;
using System.Collections.Generic;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using Jalranix.DrxDataManagers;
using Autodesk.Revit.DB;

namespace Jalranix.DrxParameters
{
  public class DrxParameterDefinitionShared : DrxParameterDefinition, DrxIProjectResourceHandler
  {
    /// <summary>
    /// Six GUID slots start as Guid.Empty and are indexed by culture number; category and Revit
    /// group start at -1 cast to their enums.
    /// </summary>
    public DrxParameterDefinitionShared()
    {
      mGuids = new List<Guid>();
      mCategorySet = null;
      mbVisible = true;
      mbCanCreateSharedParameterDefinition = true;
      mbSetAsProjectParameter = false;
      mType = ParameterType.Invalid;
      mBuiltInCategory = (BuiltInCategory)(-1);
      mRevitParameterGroup = (BuiltInParameterGroup)(-1);
      int i = 6;
      do
      {
        mGuids.Add(Guid.Empty);
        --i;
      } while (i > 0);
    }
    /// <summary>
    /// The element's parameter of this definition, found through the project's bindings; with
    /// bCreateIfNotExist_ a definition not bound yet is created and bound first. kNotFound when
    /// the element has none.
    /// </summary>
    public override ResultStatus getParameter(Element elem_, bool bCreateIfNotExist_, ref Parameter parameter_)
    {
      // Cleared first, so every failure path leaves null.
      parameter_ = null;
      if(elem_ == null)
      {
        return ResultStatus.kInvalidInput;
      }
      // The manager's own status is not passed on: a failed check and an element without the
      // parameter both give kNotFound.
      if(DrxParametersManager.instance().checkParameterDefinition(this, bCreateIfNotExist_) == ResultStatus.kOk && mDefinition != null)
      {
        parameter_ = elem_.get_Parameter(mDefinition);
      }
      return parameter_ != null ? ResultStatus.kOk : ResultStatus.kNotFound;
    }
    public override ResultStatus remove()
    {
      ResultStatus status = ResultStatus.kOk;
      // Tries to resolve a definition that is not cached, without creating one.
      if (mDefinition == null)
      {
        DrxParametersManager.instance().checkParameterDefinition(this, false);
      }
      Definition definition = mDefinition;
      if (definition != null)
      {
        // The binding is removed and the cache cleared only when the document holds it; otherwise,
        // and also when nothing resolved, the result is kSharedParameterDefinitionNotFound.
        if (DrxContext.currentContext().document().ParameterBindings.Contains(definition))
        {
          DrxContext.currentContext().document().ParameterBindings.Remove(mDefinition);
          mDefinition = null;
        }
        else
        {
            status = ResultStatus.kSharedParameterDefinitionNotFound;
        }
      }
      else
      {
          status = ResultStatus.kSharedParameterDefinitionNotFound;
      }
      return status;
    }
    public virtual ResultStatus resetProjectResource()
    {
      return remove();
    }
    /// <summary>
    /// For each culture from kFirst to kLast, it clears the cache, switches the name and removes
    /// the binding found under that name. Each removal's status is ignored and the result is kOk;
    /// the name keeps the last culture it was reset to.
    /// </summary>
    public virtual ResultStatus purgeProjectResource()
    {
      Culture culture = Culture.kFirst;
      do
      {
        reset();
        mName.reset(culture);
        resetProjectResource();
        culture = culture + 1;
      } while (culture <= Culture.kLast);
      reset();
      return ResultStatus.kOk;
    }
    /// <summary>
    /// The cache is cleared first so that the next lookup uses the name for the new culture.
    /// </summary>
    public virtual ResultStatus setCultureToProjectResource(Culture culture_)
    {
      reset();
      return mName.reset(culture_);
    }
    /// <summary>
    /// Equality needs the same name string, visibility and type; GUIDs, category and group are not
    /// compared. A null argument or a null name on it gives false.
    /// </summary>
    public bool equalsTo(DrxParameterDefinitionShared param)
    {
      if(param == null)
      {
        return false;
      }
      var sThis = mName.StringValue;
      var sParam = param.mName.StringValue;
      if(sParam == null)
      {
        return false;
      }
      if(sParam.CompareTo(sThis) != 0)
      {
        return false;
      }
      if(param.mbVisible != this.mbVisible)
      {
        return false;
      }
      if(param.mType != mType)
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Built on first use with the single category for mBuiltInCategory, which needs a valid
    /// application. If that category is not found, the set is dropped and null returned, so the
    /// next access tries again.
    /// </summary>
    public CategorySet Categoryset
    {
      get
      {
        if(mCategorySet == null)
        {
          Autodesk.Revit.DB.Category category = null;
          if(DrxContext.currentContext().isApplicationValid())
          {
            mCategorySet = DrxContext.currentContext().application().Create.NewCategorySet();
          }
          if(mCategorySet == null)
          {
            return null;
          }
          DrxCacheManager.instance().getCategory(mBuiltInCategory, ref category);
          if(category == null)
          {
            mCategorySet = null;
            return null;
          }
          mCategorySet.Insert(category);
        }
        return mCategorySet;
      }
    }
    /// <summary>
    /// Probes each culture in turn and reports the first one whose definition the document has
    /// bound; culture_ is left unchanged when none is.
    /// </summary>
    public bool isCreatedInCurrentProject(ref Culture culture_)
    {
      var cultureCurrentProject = mName.Culture;
      bool bFound = false;
      for(var culture = Culture.kFirst; culture <= Culture.kLast;
          ++culture)
      {
        // Manager, definition cache, name and resource provider are all switched to the probed
        // culture before checking without creating.
        DrxParametersManager.instance().reset(true);
        DrxParametersManager.instance().ProjectCulture = culture;
        reset();
        mName.reset(culture);
        DrxResourceManagerProvider.setProjectCulture(culture);
        if(DrxParametersManager.instance().checkParameterDefinition(this, false) ==
            ResultStatus.kOk)
        {
          var definition = mDefinition;
          if(definition != null && DrxContext.currentContext().document().ParameterBindings.Contains(definition))
          {
            culture_ = culture;
            bFound = true;
            break;
          }
        }
      }
      // Restore current culture.
      DrxParametersManager.instance().reset(true);
      DrxParametersManager.instance().ProjectCulture = cultureCurrentProject;
      reset();
      mName.reset(cultureCurrentProject);
      // With no valid previous culture, the provider is reset instead of being set.
      if(cultureCurrentProject == Culture.kInvalid)
      {
        DrxResourceManagerProvider.reset();
      }
      else
      {
        DrxResourceManagerProvider.setProjectCulture(cultureCurrentProject);
      }
      return bFound;
    }
    public bool Visible
    {
      get
      {
        return mbVisible;
      }
      set
      {
        mbVisible = value;
      }
    }
    public ParameterType Type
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
    public BuiltInCategory BuiltInCategory
    {
      get
      {
        return mBuiltInCategory;
      }
      set
      {
        mBuiltInCategory = value;
      }
    }
    public bool CanCreateSharedParameterDefinition
    {
      get
      {
        return mbCanCreateSharedParameterDefinition;
      }
      set
      {
        mbCanCreateSharedParameterDefinition = value;
      }
    }
    public bool SetAsProjectParameter
    {
      get
      {
        return mbSetAsProjectParameter;
      }
      set
      {
        mbSetAsProjectParameter = value;
      }
    }
    public BuiltInParameterGroup RevitParameterGroup
    {
      get
      {
        return mRevitParameterGroup;
      }
      set
      {
        mRevitParameterGroup = value;
      }
    }
    /// <summary>
    /// Named Guid. The getter gives the boxed Guid, or null for a culture outside the slots. The
    /// setter ignores null, logs an out-of-range culture, and needs a boxed Guid for the cast.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Guid")]
    public ValueType this[Culture culture_]
    {
      get
      {
        return getGuid(culture_, true);
      }
      set
      {
        if((int)culture_ >= 0 && (int)culture_ < mGuids.Count)
        {
          if(value != null)
          {
            mGuids[(int)culture_] = (Guid)value;
          }
        }
        else
        {
          // Invalid project culture.
          DrxUtil.dbgMessage("Invalid project culture!");
        }
      }
    }
    /// <summary>
    /// The range is checked against the six slots; bShowErrorMessage_ decides whether an
    /// out-of-range culture is logged.
    /// </summary>
    protected ValueType getGuid(Culture culture_, bool bShowErrorMessage_)
    {
      if((int)culture_ >= 0 && (int)culture_ < mGuids.Count)
      {
        return mGuids[(int)culture_];
      }
      else
      {
        if(bShowErrorMessage_)
        {
          // Invalid project culture.
          DrxUtil.dbgMessage("Invalid project culture!");
        }
      }
      return null;
    }
    protected readonly List<Guid> mGuids;

    protected bool mbVisible;
    protected bool mbCanCreateSharedParameterDefinition;
    protected bool mbSetAsProjectParameter;
    protected ParameterType mType;
    protected BuiltInParameterGroup mRevitParameterGroup;
    protected BuiltInCategory mBuiltInCategory;
    /// <summary>
    /// Cached by Categoryset; null until built or after a failed build.
    /// </summary>
    protected CategorySet mCategorySet;
  }
}
