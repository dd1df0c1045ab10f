/*
 * Holds one string that is either a literal value or the name of a resource, which is resolved for
 * a module and culture through the resource manager. SetSource picks the mode and resolves at
 * once, and reset re-resolves for another culture; StringValue returns the last resolved text. A
 * literal string is never looked up, so reset does nothing for it.
 */
using System;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
    public class RrxStringResource : IDisposable
    {
         protected String                   msStringName;
         protected String                   msStringValue;
         protected Modules                 mModule;
         protected Culture                 mCulture;

         public RrxStringResource()
        {
            msStringName = null;
            msStringValue = null;
            mModule = Modules.kNone;
            mCulture = Culture.kInvalid;
        }
        /// <summary>
        /// A null argument is ignored and leaves every field unchanged.
        /// </summary>
        public void op_Assign( RrxStringResource data)
        {
            if (data != null)
            {
                msStringName = data.msStringName;
                msStringValue = data.msStringValue;
                mModule = data.mModule;
                mCulture = data.mCulture;
            }
        }
        /// <summary>
        /// A null str returns kInvalidInput and leaves the previous source intact. The status from
        /// reset is not passed on, so a failed lookup still returns kOk with StringValue null.
        /// </summary>
        public ResultStatus SetSource( String str,  bool bIsStringResource,  Modules module,  Culture culture)
        {
            if (str == null)
                return ResultStatus.kInvalidInput;
            if (bIsStringResource)
            {
                msStringName = str;
                msStringValue = null;
            }
            else
            {
                msStringName = null;
                msStringValue = str;
            }
            mModule = module;
            reset(culture);
            return ResultStatus.kOk;
        }
        /// <summary>
        /// When the resource manager is missing, the old value is kept. When the string is missing,
        /// the value becomes null and mCulture keeps the previous culture.
        /// </summary>
        public ResultStatus reset( Culture culture)
        {
            if (!String.IsNullOrEmpty(msStringName))
            {
                String str;
                RrxResourceManager pResource = RrxResourceManagerProvider.getResourceManager(mModule, culture);
                if (pResource == null)
                {
                    RrxUtil.dbgMessage("RrxStringResource::StringValue() could not find resource manager");
                    return ResultStatus.kOutOfRange;
                }
                str = pResource.getString(msStringName);
                msStringValue = str;
                if (str == null)
                {
                    RrxUtil.dbgMessage("RrxStringResource::StringValue() could not find string resource");
                    return ResultStatus.kOutOfRange;
                }
                mCulture = culture;
            }
            return ResultStatus.kOk;
        }
        public String StringValue => msStringValue;
#region IDisposable Members
        
        /// <summary>
        /// There is nothing to release; the method exists so that subclasses can override it.
        /// </summary>
        protected virtual  void Dispose( bool disposing)
        {
        }
        
        public  void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

#endregion
    }
}
