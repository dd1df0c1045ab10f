/*
 * Describes one parameter by a localized name, a numeric id, and optionally the platform
 * Definition and the group it belongs to, and reads or writes that parameter on elements. Every
 * typed getter and setter goes through the virtual getParameter(elem, bCreateIfNotExist, ref
 * parameter) lookup. That lookup finds nothing in this class, so subclasses supply the real lookup
 * or creation. Getters ask only for an existing parameter, setters ask for it to be created if
 * missing, and integer lists are stored as strings. Ordering uses the id, while getDataId returns
 * the name.
 */
namespace Jalranix.BrxParameters
{
    using Jalranix.BrxData;
    using Jalranix.BrxEnums;
    using Jalranix.BrxUtils;
    using Autodesk.Revit.DB;
    using System;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;

    public class BrxParameterDefinition : BrxIData, IDisposable
    {
        /// <summary>
        /// A single shared instance of the base type, created once with the class and reachable by
        /// every caller through this public static field.
        /// </summary>
        public static BrxParameterDefinition mDefaultData = new BrxParameterDefinition();
        protected readonly BrxStringResource mName = new BrxStringResource();
        protected readonly BrxIntIntId mId = new BrxIntIntId();
        /// <summary>
        /// mParameterGroup and mDefinition are plain references: copyFrom shares them and Dispose
        /// does not dispose them.
        /// </summary>
        protected BrxParameterDefinitionGroup mParameterGroup;
        protected Definition mDefinition;

        /// <summary>
        /// Only context -1 compares; every other context returns -2 without looking at obj.
        /// </summary>
        public virtual int CompareTo(object obj, int context)
        {
            if (context == -1)
            {
                return this.CompareTo(obj);
            }
            return -2;
        }

        /// <summary>
        /// Compares ids with another definition or with a bare BrxIntIntId. Any other object, null
        /// included, returns 1, which sorts this definition after it.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            BrxParameterDefinition definition = obj as BrxParameterDefinition;
            if (definition != null)
            {
                return this.mId.CompareTo(definition.mId);
            }
            BrxIntIntId id = obj as BrxIntIntId;
            if (id != null)
            {
                return this.mId.CompareTo(id);
            }
            return 1;
        }

        /// <summary>
        /// The data id is the current localized name text, not mId, so it changes when the name is
        /// reset to another culture.
        /// </summary>
        public virtual object getDataId(int context)
        {
            return this.mName.StringValue;
        }

        /// <summary>
        /// Copies the name (all of its fields, through op_Assign), the group and the Definition.
        /// mId is not copied, so the target keeps its own id.
        /// </summary>
        public virtual void copyFrom(object obj, int context)
        {
            BrxParameterDefinition definition = obj as BrxParameterDefinition;
            if (definition != null)
            {
                this.mName.op_Assign(definition.mName);
                this.mParameterGroup = definition.mParameterGroup;
                this.mDefinition = definition.mDefinition;
            }
        }

        public virtual object createNew(NewDataType newDataType)
        {
            return null;
        }

        /// <summary>
        /// Only the owned id and name are disposed, each in its own finally, so a throw from the id
        /// still lets the name be released.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    try
                    {
                        this.mId.Dispose();
                    }
                    finally
                    {
                        try
                        {
                            this.mName.Dispose();
                        }
                        finally
                        {
                        }
                    }
                }
            }
        }

        public void releaseResources()
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Reads the value as a double and tells a missing parameter (kNotFound) apart from one
        /// that exists but has no value (kParameterHasNoValue). The status of the virtual lookup is
        /// not checked; only whether it produced a parameter counts.
        /// </summary>
        public BrxEnums.ResultStatus getParameter(Element elem, ref double value)
        {
            if (elem == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            Parameter parameter = null;
            this.getParameter(elem, false, ref parameter);
            if (parameter == null)
            {
                return BrxEnums.ResultStatus.kNotFound;
            }
            if (!parameter.HasValue)
            {
                return BrxEnums.ResultStatus.kParameterHasNoValue;
            }
            parameter.AsString();
            value = parameter.AsDouble();
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Any non-zero integer reads as true. HasValue is not checked here, so an unset parameter
        /// yields whatever AsInteger returns.
        /// </summary>
        public BrxEnums.ResultStatus getParameter(Element elem, ref bool value)
        {
            if (elem == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            Parameter parameter = null;
            this.getParameter(elem, false, ref parameter);
            if (parameter == null)
            {
                return BrxEnums.ResultStatus.kNotFound;
            }
            value = parameter.AsInteger() != 0;
            return BrxEnums.ResultStatus.kOk;
        }

        public BrxEnums.ResultStatus getParameter(Element elem, ref int value)
        {
            if (elem == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            Parameter parameter = null;
            this.getParameter(elem, false, ref parameter);
            if (parameter == null)
            {
                return BrxEnums.ResultStatus.kNotFound;
            }
            value = parameter.AsInteger();
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Reads the parameter as text and parses it into value. value is checked before any
        /// lookup, and a null elem is caught by the string getter.
        /// </summary>
        public BrxEnums.ResultStatus getParameter(Element elem, BrxIntArray value)
        {
            BrxEnums.ResultStatus status;
            string sValue = null;
            if (value == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            status = this.getParameter(elem, ref sValue);
            if (status != BrxEnums.ResultStatus.kOk)
            {
                return status;
            }
            return BrxUtil.convertStringToIntList(sValue, value);
        }

        /// <summary>
        /// This is the lookup hook used by every getter and setter here. The base version leaves
        /// parameter null and returns kNotImplementedYet, so on this class the getters return
        /// kNotFound and the setters return kInvalidData.
        /// </summary>
        public virtual BrxEnums.ResultStatus getParameter(Element elem, [MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist, ref Parameter parameter)
        {
            return BrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// When AsString gives null, the result is reported as an empty string with kOk, so callers
        /// never receive null on success.
        /// </summary>
        public BrxEnums.ResultStatus getParameter(Element elem, ref string value)
        {
            if (elem == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            Parameter parameter = null;
            this.getParameter(elem, false, ref parameter);
            if (parameter == null)
            {
                return BrxEnums.ResultStatus.kNotFound;
            }
            string str = parameter.AsString();
            value = str;
            if (null == str)
            {
                value = string.Empty;
            }
            return BrxEnums.ResultStatus.kOk;
        }

        public virtual BrxEnums.ResultStatus remove()
        {
            return BrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Drops only the cached Definition; the name, id and group are kept.
        /// </summary>
        public virtual void reset()
        {
            this.mDefinition = null;
        }

        /// <summary>
        /// Asks the lookup to create the parameter if it is missing. A lookup that still yields
        /// nothing is reported as kInvalidData, not kNotFound.
        /// </summary>
        public BrxEnums.ResultStatus setParameter(Element elem, ElementId value)
        {
            if (elem == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            if (value == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            Parameter parameter = null;
            this.getParameter(elem, true, ref parameter);
            if (parameter == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            parameter.Set(value);
            return BrxEnums.ResultStatus.kOk;
        }

        public BrxEnums.ResultStatus setParameter(Element elem, double value)
        {
            if (elem == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            Parameter parameter = null;
            this.getParameter(elem, true, ref parameter);
            if (parameter == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            parameter.Set(value);
            return BrxEnums.ResultStatus.kOk;
        }

        public BrxEnums.ResultStatus setParameter(Element elem, int value)
        {
            if (elem == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            Parameter parameter = null;
            this.getParameter(elem, true, ref parameter);
            if (parameter == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            parameter.Set(value);
            return BrxEnums.ResultStatus.kOk;
        }

        /// <summary>
        /// Converts the list to its string form and stores it through the string setter, so the
        /// stored text is in the form the list getter parses back.
        /// </summary>
        public BrxEnums.ResultStatus setParameter(Element elem, BrxIntArray value)
        {
            BrxEnums.ResultStatus status;
            string str = null;
            str = string.Empty;
            if (elem == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            if (value == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            status = BrxUtil.convertIntListToString(value, ref str);
            if (status != BrxEnums.ResultStatus.kOk)
            {
                return status;
            }
            return this.setParameter(elem, str);
        }

        /// <summary>
        /// A null string is rejected, while an empty string is accepted and written.
        /// </summary>
        public BrxEnums.ResultStatus setParameter(Element elem, string value)
        {
            if (elem == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            if (value == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            Parameter parameter = null;
            this.getParameter(elem, true, ref parameter);
            if (parameter == null)
            {
                return BrxEnums.ResultStatus.kInvalidData;
            }
            parameter.Set(value);
            return BrxEnums.ResultStatus.kOk;
        }

        public Definition Definition
        {
            get
            {
                return this.mDefinition;
            }
            set
            {
                this.mDefinition = value;
            }
        }

        public BrxIntIntId Id
        {
            get
            {
                return this.mId;
            }
        }

        public string Name
        {
            get
            {
                return this.mName.StringValue;
            }
        }

        public BrxStringResource ResourceName
        {
            get
            {
                return this.mName;
            }
        }

        public BrxParameterDefinitionGroup ParameterGroup
        {
            get
            {
                return this.mParameterGroup;
            }
            set
            {
                this.mParameterGroup = value;
            }
        }
    }
}
