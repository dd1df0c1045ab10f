/*
 * Holds one piece of display text in one of three modes: a resource name looked up per module and
 * culture, a fixed coded string, or a set of coded strings indexed by the culture's enum value.
 * set picks one of the first two modes and resolves the value at once through reset, while the
 * by-culture methods fill per-culture slots. StringValue and ToString return the last resolved
 * text, which may be null.
 */
namespace Jalranix.BrxUtils
{
    using Jalranix.BrxDataManagers;
    using Jalranix.BrxEnums;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class BrxStringResource : IDisposable
    {
        protected string msStringName;
        protected string msStringValue;
        protected Modules mModule;
        protected BrxEnums.Culture mCulture;
        protected EType mType;
        /// <summary>
        /// Per-culture strings for the by-culture mode, indexed by the numeric value of the culture
        /// enum, so a culture whose value is 1 reads slot 1.
        /// </summary>
        protected readonly BrxArray mStringValueByCultureArray = new BrxArray(false, false, -1);

        /// <summary>
        /// Null input is rejected with nothing changed. The status of reset is not passed on, so a
        /// resource name that cannot be resolved still returns kOk and leaves StringValue null.
        /// </summary>
        public BrxEnums.ResultStatus @set(string str, [MarshalAs(UnmanagedType.U1)] bool bIsStringResource, Modules module, BrxEnums.Culture culture)
        {
            if (str != null)
            {
                if (bIsStringResource)
                {
                    this.mType = EType.kStringResource;
                    this.msStringName = str;
                    this.msStringValue = null;
                }
                else
                {
                    this.mType = EType.kCodedString;
                    this.msStringName = null;
                    this.msStringValue = str;
                }
                this.mModule = module;
                this.reset(culture);
                return BrxEnums.ResultStatus.kOk;
            }
            return BrxEnums.ResultStatus.kInvalidData;
        }

        /// <summary>
        /// Switches to by-culture mode with this text in slot 0 and as the current value; mCulture
        /// stays unchanged until the next reset.
        /// </summary>
        public BrxEnums.ResultStatus setCodedStringByCulture(string sCodedStrByCultureEnu)
        {
            if (sCodedStrByCultureEnu == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            this.mType = EType.kCodedStringByCulture;
            this.mStringValueByCultureArray.setAt(0, sCodedStrByCultureEnu);
            this.msStringValue = sCodedStrByCultureEnu;
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Null strings are ignored. Neither the mode nor the current value is touched, so the text
        /// only appears after a reset with that culture in by-culture mode.
        /// </summary>
        public void addCodedStringByCulture(string sCodedStrByCulture, BrxEnums.Culture culture)
        {
            if (sCodedStrByCulture != null)
            {
                this.mStringValueByCultureArray.setAt((int) culture, sCodedStrByCulture);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    this.releaseResources();
                }
                finally
                {
                    this.mStringValueByCultureArray.Dispose();
                }
            }
        }

        private void releaseResources()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resolves the value according to the mode. Resource mode asks the module's resource
        /// manager for the culture, and by-culture mode reads that culture's slot. Coded-string
        /// mode keeps its value and culture and returns kOk.
        /// </summary>
        public BrxEnums.ResultStatus reset(BrxEnums.Culture culture)
        {
            switch (this.mType)
            {
                case EType.kStringResource:
                {
                    if (string.IsNullOrEmpty(this.msStringName))
                    {
                        BrxUtil.dbgMessage("BrxStringResource::reset() string resource name not defined!");
                        return BrxEnums.ResultStatus.kInvalidData;
                    }
                    BrxResourceManager resourceManager = BrxResourceManagerProvider.getResourceManager(this.mModule, culture);
                    if (resourceManager == null)
                    {
                        BrxUtil.dbgMessage("BrxStringResource::reset() could not find resource manager");
                        return BrxEnums.ResultStatus.kInvalidData;
                    }
                    // The looked-up value is stored before the null check, so a missing resource
                    // clears the previous text, while mCulture keeps the old culture.
                    string sValue = resourceManager.getString(this.msStringName);
                    this.msStringValue = sValue;
                    if (sValue == null)
                    {
                        BrxUtil.dbgMessage("BrxStringResource::reset() could not find string resource");
                        return BrxEnums.ResultStatus.kInvalidData;
                    }
                    this.mCulture = culture;
                    break;
                }
                case EType.kCodedStringByCulture:
                    // A slot whose content is not a string, or is null, gives a null value here,
                    // yet the culture is still recorded and kOk is returned.
                    this.msStringValue = this.mStringValueByCultureArray.getAt((int) culture) as string;
                    this.mCulture = culture;
                    break;
            }
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Copies the mode, name, value, module and culture, then only culture slots 1 and 0;
        /// higher slots keep this instance's own strings. A null source changes nothing.
        /// </summary>
        public void op_Assign(BrxStringResource data)
        {
            if (data != null)
            {
                this.mType = data.mType;
                this.msStringName = data.msStringName;
                this.msStringValue = data.msStringValue;
                this.mModule = data.mModule;
                this.mCulture = data.mCulture;
                for (int i = 1; i >= 0; i--)
                {
                    this.mStringValueByCultureArray.setAt(i, data.mStringValueByCultureArray.getAt(i));
                }
            }
        }

        public override string ToString()
        {
            return this.msStringValue;
        }

        public BrxEnums.Culture Culture
        {
            get
            {
                return this.mCulture;
            }
        }

        public string StringValue
        {
            get
            {
                return this.msStringValue;
            }
        }

        /// <summary>
        /// Setting the mode changes no stored text; it only decides what the next reset resolves.
        /// </summary>
        public EType Type
        {
            get
            {
                return this.mType;
            }
            set
            {
                this.mType = value;
            }
        }

        public enum EType
        {
            kCodedString = 0,
            kCodedStringByCulture = 2,
            kInvalid = -1,
            kStringResource = 1
        }
    }
}
