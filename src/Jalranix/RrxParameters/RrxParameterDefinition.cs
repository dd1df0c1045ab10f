/*
 * Wraps one named, id-keyed parameter and reads or writes its value on Revit elements through
 * typed helpers. Every typed getter and setter goes through the virtual getParameter overloads
 * that return a Revit Parameter. Here those overloads return kNotImplementedYet and leave the
 * parameter null, so the helpers report kInvalidInput unless a derived class supplies the lookup.
 * Values are read with AsString, AsDouble or AsInteger and written with Parameter.Set, with bool
 * values stored as integers and integer lists stored as strings. Comparison uses the mId pair,
 * while getDataId and Name expose the resolved mName string; the name and id objects are owned and
 * disposed with the definition.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Runtime.ExceptionServices;
using System.Resources;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Jalranix.RrxData;


namespace Jalranix.RrxParameters
{
    public class RrxParameterDefinition : RrxIData, IDisposable
    {
        /// <summary>
        /// Only the kType context is supported, and it delegates to the single-argument CompareTo.
        /// Any other context returns kInvalid cast to int rather than an ordering value.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            int retVal;
	
	        if (context == (int)RrxEnums.CompareContext.kType)
	        {
		        retVal = CompareTo(obj);
	        }
	        else
	        {
		        retVal = (int)RrxEnums.CompareStatus.kInvalid;
	        }

            return retVal;
        }

        /// <summary>
        /// Orders by mId and accepts either another definition or a bare RrxIntIntId, so a key can
        /// be compared directly against a definition. Any other object, including null, yields 1,
        /// which places this definition after it.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            int retVal;

            var pData = obj as RrxParameterDefinition;

	        if (pData != null)
	        {
		        retVal = mId.CompareTo(pData.mId); 
	        }
	        else
	        {
                RrxIntIntId pId = obj as RrxIntIntId;
    
		        if (pId != null)
		        {
			        retVal = mId.CompareTo(pId);
                }
		        else
		        {
			        retVal = 1;
		        }
	        }

            return retVal;
        }

        /// <summary>
        /// Ignores the context and returns the resolved name string, so two definitions with the
        /// same name give equal data ids even when their mId pairs differ.
        /// </summary>
        public virtual object getDataId(int context)
        {
            return mName.StringValue;
        }

        /// <summary>
        /// The base class returns null and produces no instance.
        /// </summary>
        public virtual object createNew()
        {
            return null;
        }

        /// <summary>
        /// Copies the name, group and cached Revit Definition from another definition. mId is not
        /// copied, so the target keeps its own id. Objects of any other type are ignored and no
        /// status is reported.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            RrxParameterDefinition pSrc = obj as RrxParameterDefinition;

            if (pSrc != null)
            {
                mName.op_Assign(pSrc.mName);
                this.ParameterGroup = pSrc.mParameterGroup;
                this.Definition = pSrc.mDefinition;
            }
        }

        /// <summary>
        /// Reads the parameter as a string and hands it to RrxUtil.convertStringToIntList to fill
        /// the caller's list. A null list is rejected before the element is touched, and a failing
        /// read status is returned without calling the converter.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus getParameter(Element elem, bool bCreateIfNotExist, List<int> value)
        {
            string paramValue = null;

            if (value == null)
            {
                return RrxEnums.ResultStatus.kInvalidInput;
            }

            Jalranix.RrxEnums.ResultStatus resStatus = getParameter(elem, bCreateIfNotExist, ref paramValue);

            if (resStatus != RrxEnums.ResultStatus.kOk)
            {
                return resStatus;
            }

            resStatus = RrxUtil.convertStringToIntList(paramValue, value);

            return resStatus;
        }

        /// <summary>
        /// Convenience overload that passes true for bCreateIfNotExist.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus getParameter(Element elem, ref string value)
        {
            return getParameter(elem, true, ref value);
        }

        public Jalranix.RrxEnums.ResultStatus getParameter(Element elem, bool bCreateIfNotExist, ref string value)
        {
            if (null == elem)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            Parameter parameter = null;

            // The status returned by the Parameter lookup is not inspected. A null parameter is
            // the only failure signal and, like a null element, is reported as kInvalidInput.
            getParameter(elem, bCreateIfNotExist, ref parameter);

            if (null == parameter)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            string v = parameter.AsString();

            value = v;
            // On success the caller never receives null, because a null result from AsString is
            // turned into an empty string.
            if (null == v)
            {
                value = string.Empty;
            }

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        public Jalranix.RrxEnums.ResultStatus getParameter(Element elem, ref double value)
        {
            return getParameter(elem, true, ref value);
        }

        public Jalranix.RrxEnums.ResultStatus getParameter(Element elem, bool bCreateIfNotExist, ref double value)
        {
            if (null == elem)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            Parameter parameter = null;

            getParameter(elem, bCreateIfNotExist, ref parameter);

            if (null == parameter)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            // The raw double is passed through as stored; no unit conversion happens here.
            double v = parameter.AsDouble();

            value = v;

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        public Jalranix.RrxEnums.ResultStatus getParameter(Element elem, bool bCreateIfNotExist, ref bool value)
        {
            if (null == elem)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            Parameter parameter = null;

            getParameter(elem, bCreateIfNotExist, ref parameter);

            if (null == parameter)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            int v = parameter.AsInteger();
            // Any nonzero stored integer counts as true. For example, 2 gives true and 0 gives
            // false.
            bool bVal = (v == 0) ? false : true;

            value = bVal;

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        public Jalranix.RrxEnums.ResultStatus getParameter(Element elem, bool bCreateIfNotExist, ref int value)
        {
            if (null == elem)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            Parameter parameter = null;

            getParameter(elem, bCreateIfNotExist, ref parameter);

            if (null == parameter)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            int v = parameter.AsInteger();

            value = v;

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// The base implementations find nothing: they return kNotImplementedYet and leave the
        /// parameter null, which every typed accessor turns into kInvalidInput.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus getParameter(Element elem, ref Parameter parameter)
        {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.RrxEnums.ResultStatus getParameter(Element elem, bool bCreateIfNotExist, ref Parameter parameter)
        {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// The base class removes nothing and reports kNotImplementedYet.
        /// RrxParameterDefinitionArray.remove calls this on every stored entry.
        /// </summary>
        public virtual Jalranix.RrxEnums.ResultStatus remove()
        {
            return Jalranix.RrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Setters look the parameter up with the two-argument overload. A null element or a
        /// missing parameter gives kInvalidInput, and a read-only parameter gives kNotCompatible.
        /// Only after both checks pass is Set called and kOk returned.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus setParameter(Element elem, ElementId value)
        {
            if (null == elem)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            Parameter parameter = null;

            getParameter(elem, ref parameter);

            if (null == parameter)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameter.IsReadOnly == true)
            {
                return Jalranix.RrxEnums.ResultStatus.kNotCompatible;
            }

            parameter.Set(value);

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        public Jalranix.RrxEnums.ResultStatus setParameter(Element elem, double value)
        {
            if (null == elem)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            Parameter parameter = null;

            getParameter(elem, ref parameter);

            if (null == parameter)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameter.IsReadOnly == true)
            {
                return Jalranix.RrxEnums.ResultStatus.kNotCompatible;
            }

            parameter.Set(value);

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        public Jalranix.RrxEnums.ResultStatus setParameter(Element elem, int value)
        {
            if (null == elem)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            Parameter parameter = null;

            getParameter(elem, ref parameter);

            if (null == parameter)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameter.IsReadOnly == true)
            {
                return Jalranix.RrxEnums.ResultStatus.kNotCompatible;
            }

            parameter.Set(value);

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        public Jalranix.RrxEnums.ResultStatus setParameter(Element elem, bool value)
        {
            // Stores true as 1 and false as 0 through the integer overload, so it returns the same
            // statuses as that overload.
            Jalranix.RrxEnums.ResultStatus resStatus = setParameter(elem, (value ? 1 : 0));

            return resStatus;
        }

        /// <summary>
        /// The list is serialized by RrxUtil.convertIntListToString and written through the string
        /// overload. A null list or a failed conversion returns before the element is touched.
        /// </summary>
        public Jalranix.RrxEnums.ResultStatus setParameter(Element elem, List<int> value)
        {
            string strParamValue = null;

            strParamValue = string.Empty;

            if (value == null)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            Jalranix.RrxEnums.ResultStatus resStatus = RrxUtil.convertIntListToString(value, ref strParamValue);

            if (resStatus != Jalranix.RrxEnums.ResultStatus.kOk)
            {
                return resStatus;
            }

            resStatus = setParameter(elem, strParamValue);

            return resStatus;
        }

        public Jalranix.RrxEnums.ResultStatus setParameter(Element elem, string value)
        {
            if (null == elem)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            Parameter parameter = null;

            getParameter(elem, ref parameter);

            if (null == parameter)
            {
                return Jalranix.RrxEnums.ResultStatus.kInvalidInput;
            }

            if (parameter.IsReadOnly == true)
            {
                return Jalranix.RrxEnums.ResultStatus.kNotCompatible;
            }

            parameter.Set(value);

            return Jalranix.RrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Drops only the cached Revit Definition; the name, id and group are kept.
        /// </summary>
        public virtual void reset()
        {
            mDefinition = null;
        }

        public string Name
        {
            get
            {
                return mName.StringValue;
            }
        }

        public RrxStringResource ResourceName
        {
            get
            {
                return mName;
            }
        }

        /// <summary>
        /// Cached Revit definition, copied by copyFrom and cleared by reset.
        /// </summary>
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

        public RrxIntIntId Id
        {
            get 
            {
                return mId;
            }
        }

        public RrxParameterDefinitionGroup ParameterGroup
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

        // ---------------------------------------------------------------------
        // Protected Members
        // ---------------------------------------------------------------------

        protected readonly RrxStringResource mName = new RrxStringResource();
        /// <summary>
        /// Both readonly objects are created with the instance and owned by it, and Dispose
        /// releases them. The group and Definition are only references and are not disposed here.
        /// </summary>
        protected readonly RrxIntIntId mId = new RrxIntIntId();
        protected RrxParameterDefinitionGroup mParameterGroup;
        protected Definition mDefinition;



        #region IDisposable Members
        /// <summary>
        /// The nested try/finally makes sure mName is disposed even if disposing mId throws.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (mId != null)
                    {
                        mId.Dispose();
                    }
                }
                finally
                {
                    try
                    {
                        if (mName != null)
                        {
                            mName.Dispose();
                        }
                    }
                    finally
                    {
                        // Free any other managed objects here.
                    }
                }
            }
        }
        /// <summary>
        /// Suppresses finalization once the managed members have been released.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
