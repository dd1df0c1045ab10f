/*
 * Moves element and family-type parameter values in and out of snapshot objects.
 * BrxParameterDataArray is a named list of BrxParameterData entries. Its getParameters rebuilds
 * the list from the element in a BrxPersistencyContext, handing each Revit Parameter to a new
 * entry through the context's AdditionalData. Its setParameters walks the element's parameters
 * again and gives each one to the saved entry of the same name. BrxParameterUtil drives this per
 * family type: on read it makes one array per type, and on write it matches an array to a type by
 * name. BrxParameterData's own read and write here only return kNotImplementedYet, and
 * BrxParameterDefinitionId holds a definition's identity for ordering.
 */
using System;

using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB;

using Jalranix.BrxData;

namespace Jalranix.BrxParameters
{
    public class BrxParameterUtil : IDisposable
    {
        public BrxParameterUtil()
        {
        }

        /// <summary>
        /// Reads the parameters of each type of the family into one BrxParameterDataArray per type
        /// (named after the type), added to typeDataArray.
        /// </summary>
        public static ResultStatus getParametersFromFamilyTypes(Family family, FamilyId familyId, BrxArray typeDataArray)
        {
            // A family with no types returns kOk and adds nothing.
            if (family == null || typeDataArray == null)
                return ResultStatus.kInvalidInput;
            Document document = family.Document;
            foreach (ElementId symbolId in family.GetFamilySymbolIds())
            {
                Element symbol = document.GetElement(symbolId);
                if (symbol == null)
                    continue;
                // Each array is named after its type so setParametersFromFamilyTypes can find the
                // type again. It is added whatever getParameters returns, so an array may be empty
                // or partial.
                BrxParameterDataArray typeData = new BrxParameterDataArray();
                typeData.Name = symbol.Name;
                typeData.FamilyId = familyId;
                // The context is disposed right after the read.
                using (BrxPersistencyContext context = new BrxPersistencyContext(PersistencyType.kElementParametersImport))
                {
                    context.Element = symbol;
                    typeData.getParameters(context);
                }
                typeDataArray.add(typeData);
            }
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Writes the saved parameters back to the family type of the same name.
        /// </summary>
        public static ResultStatus setParametersFromFamilyTypes(BrxIElementHandler elementHandler, BrxParameterDataArray typeData)
        {
            // Only a BrxFamily with a DB family is accepted; any other handler gives
            // kInvalidInput.
            BrxFamily family = elementHandler as BrxFamily;
            if (family == null || family.DBFamily == null || typeData == null)
                return ResultStatus.kInvalidInput;
            Document document = family.DBFamily.Document;
            foreach (ElementId symbolId in family.DBFamily.GetFamilySymbolIds())
            {
                Element symbol = document.GetElement(symbolId);
                // Names are compared with the string != operator, so matching is exact and
                // case-sensitive. The first matching type is written and its status returned, and
                // the context is still disposed on that return. kNotFound means no type carried
                // the name.
                if (symbol == null || symbol.Name != typeData.Name)
                    continue;
                using (BrxPersistencyContext context = new BrxPersistencyContext(PersistencyType.kElementParametersImport))
                {
                    context.Element = symbol;
                    return typeData.setParameters(context);
                }
            }
            return ResultStatus.kNotFound;
        }

        private void ReleaseResources()
        {
        }

        #region IDisposable Members

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    public partial class BrxParameterData : IComparable, BrxIPersistency, IDisposable
    {
        /// <summary>
        /// Returns kNotImplementedYet without touching the context, so the entry keeps its
        /// constructed values.
        /// </summary>
        public virtual Jalranix.BrxEnums.ResultStatus getParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        public virtual Jalranix.BrxEnums.ResultStatus setParameters(BrxPersistencyContext context)
        {
            return Jalranix.BrxEnums.ResultStatus.kNotImplementedYet;
        }

        /// <summary>
        /// The name is the key used by CompareTo; StorageType and Value are only stored and
        /// returned by their properties, and mnId is set only by the constructor.
        /// </summary>
        private string msName;
        private Autodesk.Revit.DB.StorageType mStorageType;
        private object mValue;
        private int mnId;

        public BrxParameterData()
        {
            msName = null;
            mStorageType = 0;
            mValue = null;
            mnId = 0;
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Orders by name through BrxUtilDb.compare, against either another BrxParameterData or a
        /// bare String, so entries can be matched with a parameter name. The type test is exact: a
        /// subclass instance, null or any other type gives 1.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            if (obj.GetType() == typeof(BrxParameterData))
            {
                return (int)BrxUtilDb.compare(this.msName, (obj as BrxParameterData).msName);
            }
            else if (obj.GetType() == typeof(String))
            {
                return (int)BrxUtilDb.compare(this.msName, obj as String);
            }

            return 1;
        }

        public String Name
        {
            get
            {
                return msName;
            }
            set
            {
                msName = value;
            }
        }

        public Autodesk.Revit.DB.StorageType StorageType
        {
            get
            {
                return mStorageType;
            }
            set
            {
                mStorageType = value;
            }
        }

        public object Value
        {
            get
            {
                return mValue;
            }
            set
            {
                mValue = value;
            }
        }

        #region IDisposable Members

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }

    public class BrxParameterDataArray : BrxArray, BrxIPersistency
    {
        private string msName;
        private FamilyId mFamilyId;

        public BrxParameterDataArray()
        {
            // The flag stays false only if an assignment threw, and then the base array is
            // disposed before the exception leaves the constructor.
            bool constructed = false;
            try
            {
                this.msName = null;
                this.mFamilyId = FamilyId.kInvalid;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Same rule as BrxParameterData.CompareTo, keyed on the array's name, so per-type arrays
        /// can be ordered and found by type name.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj == null)
            {
                return 1;
            }

            if (obj.GetType() == typeof(BrxParameterDataArray))
            {
                return (int)BrxUtilDb.compare(this.msName, (obj as BrxParameterDataArray).msName);
            }
            else if (obj.GetType() == typeof(String))
            {
                String strObj = obj as String; 
                if (null == strObj)
                {
                    return 1;
                }

                return (int)BrxUtilDb.compare(this.msName, strObj);
            }

            return 1;
        }

        /// <summary>
        /// This acts only for PersistencyType.kElementParameters. Any other type returns Succeeded and
        /// leaves the list untouched. Otherwise the list is cleared first, so a failure partway
        /// through leaves a partial snapshot.
        /// </summary>
        public virtual ResultStatus getParameters(BrxPersistencyContext context)
        {
            ResultStatus status = ResultStatus.kOk;

            if (context == null)
            {
                return ResultStatus.kInvalidData;
            }

            if (context.Type == PersistencyType.kElementParameters)
            {
                if (context.Element == null)
                {
                    return ResultStatus.kInvalidData;
                }
                // The list is cleared only after the context checks pass, so an invalid context
                // leaves the old snapshot in place.
                this.removeAll();

                foreach (Parameter p in context.Element.Parameters)
                {
                    if (p == null)
                    {
                        continue;
                    }

                    // The exact-type test screens only definitions whose runtime type is
                    // InternalDefinition; of those, the level and host parameters are skipped and
                    // all other parameters are kept.
                    if ((null != p.Definition) && (p.Definition.GetType() == typeof(InternalDefinition)))
                    {
                        InternalDefinition id = p.Definition as InternalDefinition;
                        if (id == null)
                        {
                            continue;
                        }
                        if ((id.BuiltInParameter == BuiltInParameter.FAMILY_LEVEL_PARAM) ||
                            (id.BuiltInParameter == BuiltInParameter.FAMILY_HOST_PARAM))
                        {
                            continue;
                        }
                    }

                    BrxParameterData parameterData = new BrxParameterData();
                    if (parameterData == null)
                    {
                        continue;
                    }


                    // The Parameter travels through the shared context, so after the loop
                    // AdditionalData still holds the last parameter visited.
                    context.AdditionalData = p;

                    // The entry's own status is not checked; every created entry is added.
                    ResultStatus res = parameterData.getParameters(context);


                    // status ends as the result of the last add, overwriting earlier ones; an
                    // element with no parameters returns kOk.
                    status = this.add(parameterData);


                }
            }
            return status;
        }

        public virtual ResultStatus setParameters(BrxPersistencyContext context)
        {
            ResultStatus status = ResultStatus.kOk;
            if (context == null)
            {
                return ResultStatus.kInvalidData;
            }

            // As in getParameters, only kElementParameters acts; any other type returns kOk and
            // writes nothing.
            if (context.Type == PersistencyType.kElementParameters)
            {
                if (context.Element == null)
                {
                    return ResultStatus.kInvalidData;
                }

                foreach (Parameter p in context.Element.Parameters)
                {
                    if (p == null)
                    {
                        continue;
                    }
                    // Entries are found by definition name through the array's get. Element
                    // parameters with no saved entry are left alone, and saved entries with no
                    // matching parameter are ignored.
                    BrxParameterData pd = (p.Definition == null) ? null : this.get(p.Definition.Name) as BrxParameterData;
                    if (pd == null)
                    {
                        continue;
                    }

                    context.AdditionalData = p;
                    // Only the last write's status is returned, so an earlier failure followed by
                    // a success reports kOk.
                    status = pd.setParameters(context);
                }

            }

            return status;
        }

        public string Name
        {
            get
            {
                return this.msName;
            }
            set
            {
                this.msName = value;
            }
        }

        public FamilyId FamilyId
        {
            get
            {
                return this.mFamilyId;
            }
            set
            {
                this.mFamilyId = value;
            }
        }

        #region IDisposable Members

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
        {
            // base.Dispose(true) runs in finally, so the base array is released even if
            // ReleaseResources throws; the false case is passed on to the base unchanged.
            if (disposing)
            {
                try
                {
                    ReleaseResources();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);                
            }
        }
        #endregion
    }
}

namespace Jalranix.BrxParameters
{
    public class BrxParameterDefinitionId : IComparable, IDisposable
    {
        /// <summary>
        /// Identity keys read by CompareTo; mDefinition is only stored and returned through
        /// Definition.
        /// </summary>
        private string msName;
        private System.Guid mGuid;
        private BuiltInParameter mBuiltInParameter;
        private Definition mDefinition;

        public BrxParameterDefinitionId()
        {
            this.msName = null;
            this.mGuid = System.Guid.Empty;
            this.mBuiltInParameter = BuiltInParameter.INVALID;
            this.mDefinition = null;
        }

        private void ReleaseResources()
        {
        }

        /// <summary>
        /// The key is chosen from this instance: its GUID if set, else its built-in parameter, else
        /// its name. When the other side lacks that key, -1 is returned.
        /// </summary>
        /// <summary>
        /// Takes the definition's identity: its name, the GUID of a shared definition and the
        /// built-in parameter of an internal one (the other two stay empty/INVALID).
        /// </summary>
        public void set(Definition definition)
        {
            // Every key is overwritten, with empty values where the definition has none, so
            // nothing from a previous definition survives; null resets all of them.
            mDefinition = definition;
            msName = (definition != null) ? definition.Name : null;
            ExternalDefinition externalDefinition = definition as ExternalDefinition;
            mGuid = (externalDefinition != null) ? externalDefinition.GUID : System.Guid.Empty;
            InternalDefinition internalDefinition = definition as InternalDefinition;
            mBuiltInParameter = (internalDefinition != null) ? internalDefinition.BuiltInParameter : BuiltInParameter.INVALID;
        }

        /// <summary>
        /// Any object that isn't a BrxParameterDefinitionId, null included, gives 1. Example: an id
        /// with only a built-in parameter sorts before one with only a name (-1). A null name sorts
        /// after everything, even another null name (1). Names use String.Compare, which is
        /// culture-sensitive.
        /// </summary>
        public virtual int CompareTo(object obj)
        {
            BrxParameterDefinitionId mObj = obj as BrxParameterDefinitionId;
            if (null == mObj)
            {
                return 1;
            }

            if (this.mGuid != System.Guid.Empty)
            {
                if (mObj.mGuid != System.Guid.Empty)
                {
                    return this.mGuid.CompareTo(mObj.mGuid);
                }
                else
                    return -1;
            }
            else
            {
                if (mObj.mGuid != System.Guid.Empty)
                {
                    return 1;
                }
                if (this.mBuiltInParameter != BuiltInParameter.INVALID)
                {
                    BuiltInParameter thisBuiltInParameter = this.mBuiltInParameter;
                    if (mObj.mBuiltInParameter != BuiltInParameter.INVALID)
                    {
                        return thisBuiltInParameter.CompareTo(mObj.mBuiltInParameter);
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    if (this.msName == null)
                    {
                        return 1;
                    }
                    if (mObj.msName == null)
                    {
                        return -1;
                    }
                    return String.Compare(this.msName, mObj.msName);
                }
            }
        }
        /// <summary>
        /// Unlike set, this ignores null and assigns only the key the definition has, a GUID or a
        /// built-in parameter, without clearing the other. An instance reused for a second
        /// definition can therefore keep a key from the first.
        /// </summary>
        public void SetDefinition(Definition definition)
        {
            if (null != definition)
            {
                this.msName = definition.Name;
                this.mDefinition = definition;
                ExternalDefinition tempExtDef = definition as ExternalDefinition;
                if (null != tempExtDef)
                {
                    this.mGuid = tempExtDef.GUID;                
                }
                else
                {
                    InternalDefinition tempInnerDef = definition as InternalDefinition;
                    if (null != tempInnerDef)
                    {
                        this.mBuiltInParameter = tempInnerDef.BuiltInParameter;
                    }
                }
            }
        }

        /// <summary>
        /// The setter changes only the stored Definition; the name, GUID and built-in parameter,
        /// and so CompareTo, don't follow it.
        /// </summary>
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


        #region IDisposable Members

        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool disposing)
        {
            if (disposing)
            {
                this.ReleaseResources();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
