using System;
using Jalranix.BrxEnums;
using Jalranix.BrxData.BrxProperties;

namespace Jalranix.BrxData
{
    /// <summary>
    /// This is the base class for custom data
    /// </summary>
    public class BrxCustomData : BrxIPersistency, BrxIDataProperties, IDisposable
    {
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// The custom data type
        /// </summary>
        protected int mnType;
        /// <summary>
        /// The standard data owning this custom data
        /// </summary>
        protected BrxStandardData mParentStandardData;

        /// <summary>
        /// Constructor
        /// </summary>
        public BrxCustomData() : base()
        {
            // A type of -1 marks custom data that has not been assigned a type yet.
            mnType = -1;
            mParentStandardData = null;
        }


        /// <summary>
        /// Compare context.
        /// </summary>
        /// <param name="obj">The object to compare</param>
        /// <param name="context">The compare context</param>
        /// <returns>The comparison of the custom data types, 1 if obj is null, -1 if not comparable</returns>
        public virtual int CompareTo(object obj, int context)
        {
            // Null always sorts below this object, whatever the context.
            if (null == obj)
                return 1;
            // Only context -1 (compare by type) is supported; any other context returns -1 as "not
            // comparable", which callers cannot tell apart from "less".
            if (-1 == context)
            {
                BrxCustomData dataCompared = obj as BrxCustomData;
                if (null != dataCompared)
                {
                    int nType = this.mnType;
                    return nType.CompareTo(dataCompared.mnType);
                }
                // A boxed int is compared directly as a type, so lookups can pass a type number
                // instead of an instance. For example, type 3 compared with 5 gives -1.
                if (typeof(int) == obj.GetType())
                {
                    int nType = this.mnType;
                    return nType.CompareTo((int)obj);
                }
            }
            return -1;
        }

        /// <summary>
        /// Compare with custom data type as context.
        /// </summary>
        /// <param name="obj">The custom data to compare</param>
        /// <returns>
        /// iSame(0): The custom data are the same
        /// iGreater(1): The current custom data is greater than the compared one
        /// iLess(-1): The current custom data is less than the compared one
        /// </returns>
        public virtual int CompareTo(object obj)
        {
            // The single-argument form always compares by type.
            return CompareTo(obj, -1);
        }

        /// <summary>
        /// Get the custom data id
        /// </summary>
        /// <param name="context">The context</param>
        /// <returns>The custom data id</returns>
        public virtual object getDataId(int context)
        {
            return mnType;
        }

        /// <summary>
        /// The base returns null, so clone() of plain custom data yields null unless a subclass
        /// creates an instance.
        /// </summary>
        public virtual object createNew(NewDataType newDataType)
        {
            return null;
        }

        public virtual void copyFrom(object obj, int context)
        {
            // Only the type and the parent link are copied. The parent is shared by reference, so
            // callers re-parent the copy afterwards.
            BrxCustomData dataCopyFrom = obj as BrxCustomData;
            if (null != dataCopyFrom)
            {
                mnType = dataCopyFrom.mnType;
                mParentStandardData = dataCopyFrom.mParentStandardData;
            }
        }

        /// <summary>
        /// Create properties
        /// </summary>
        /// <param name="context">The properties context</param>
        /// <returns>
        /// ResultStatus.kNotImplementedYet: Not implemented
        /// </returns>
        public virtual ResultStatus createProperties(BrxPropertiesContext context)
        {
            // These dialog hooks are no-ops by default; a subclass overrides only the ones it
            // takes part in.
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus setDataToDialog(BrxPropertiesContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus getDataFromDialog(BrxPropertiesContext context)
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Modification notifications report not-supported by default rather than not-implemented,
        /// so callers can tell the two cases apart.
        /// </summary>
        public virtual ResultStatus onPropertyModified(BrxPropertyBase propertyModified, BrxPropertiesContext context)
        {
            return ResultStatus.kNotImplementable;
        }

        /// <summary>
        /// Highlight the object
        /// </summary>
        /// <param name="obj">The object to highlight</param>
        /// <returns>
        /// rsNotImplemented(11): Function is not implemented in current class
        /// </returns>
        public virtual ResultStatus highlight(object obj)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus afterSetDataToDialog(BrxPropertyArrayArray properties)
        {
            return ResultStatus.kNotImplementable;
        }

        /// <summary>
        /// Clone is built in two steps: createNew makes the right concrete type, then copyFrom
        /// fills it. If createNew returns null, cloning fails.
        /// </summary>
        public virtual object clone()
        {
            BrxCustomData iterator = this.createNew(NewDataType.kNewInstance) as BrxCustomData;
            if (null == iterator)
            {
                return null;
            }
            iterator.copyFrom(this, -1);
            return iterator;
        }

        /// <summary>
        /// Reset the custom data to its default values
        /// </summary>
        /// <returns>
        /// rsOk(0): OK
        /// </returns>
        public virtual ResultStatus resetToDefault()
        {
            // There is nothing to reset in the base class, so this reports success.
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Processing, updating and parameter import are opt-in; the base reports them as not
        /// implemented.
        /// </summary>
        public virtual ResultStatus process(ProcessType processType, object data)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus update(BrxCustomData customDataFrom)
        {
            return ResultStatus.kNotImplementedYet;
        }

        public virtual ResultStatus importParameter(int parameterType, object parameterValue)
        {
            return ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// Get or set the custom data type
        /// </summary>
        public int Type
        {
            get
            {
                return mnType;
            }
            set
            {
                mnType = value;
            }
        }

        /// <summary>
        /// Get or set the parent standard data of this custom data
        /// </summary>
        public BrxStandardData ParentStandardData
        {
            get
            {
                return mParentStandardData;
            }
            set
            {
                mParentStandardData = value;
            }
        }

        /// <summary>
        /// The base holds nothing disposable; derived classes override this to release members.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
        }

        public void Dispose()
        {
            // Public Dispose routes into the virtual overload so that derived members are released
            // too.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
