/*
 * Keeps an ordered collection of parameter definitions and builds shared, extended and family
 * definitions into it, each also registered with the parameter group it is given. The add methods
 * fill in a new definition's name, id, group and Revit type, then pass it to
 * addParameterDefinition. That method validates it and then either appends it or, in the
 * id-indexed mode, stores it at the slot named by its first id. Lookups go by name, by parameter
 * id or by position. reset and remove forward to each stored definition, and Dispose releases the
 * underlying array.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.DrxUtils;
using Jalranix.DrxUi;
using Jalranix.DrxData;
using Jalranix.DrxEnums;
using Jalranix.DrxDataManagers;

namespace Jalranix.DrxParameters
{
    public class DrxParameterDefinitionArray : IDisposable
    {
        /// <summary>
        /// Backing store. In the id-indexed mode a definition's Id1 is its slot number, and a slot
        /// still holding DrxParameterDefinition.mDefaultData is treated as unset.
        /// </summary>
        private readonly DrxArray mParameterDefinitionArray = new DrxArray(false, false, -1);
        /// <summary>
        /// When true, definitions are placed and found with their parameter id as the array index,
        /// instead of being appended and looked up by key.
        /// </summary>
        private bool mbUseParametersEnum;

        /// <summary>
        /// Validates a definition and stores it. A null definition, name or group gives
        /// kInvalidInput, and an empty name gives kInvalidData. The type and category checks below
        /// apply only when the runtime type is exactly DrxParameterDefinitionShared, so subclasses
        /// such as DrxParameterDefinitionExtended skip them.
        /// </summary>
        public ResultStatus addParameterDefinition(
            DrxParameterDefinition parameterDefinition)
        {
            if (parameterDefinition == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterDefinition.Name == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterDefinition.Name.Length <= 0)
            {
                return (ResultStatus.kInvalidData);
            }

            if (parameterDefinition.ParameterGroup == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterDefinition.GetType() == typeof(DrxParameterDefinitionShared))
            {
                DrxParameterDefinitionShared pDefShared;
                pDefShared = parameterDefinition as DrxParameterDefinitionShared;
                if (pDefShared != null)
                {
                    if (pDefShared.Type == Autodesk.Revit.DB.ParameterType.Invalid)
                    {
                        return (ResultStatus.kInvalidData);
                    }

                    if (pDefShared.BuiltInCategory == BuiltInCategory.INVALID)
                    {
                        return (ResultStatus.kInvalidData);
                    }
                }
            }

            // In the id-indexed mode a null id gives kInvalidData. An occupied slot only logs a
            // debug message and is then overwritten by setAt, so the last definition added for an
            // id wins.
            if (mbUseParametersEnum)
            {
                DrxIntIntId id = parameterDefinition.Id;
                if (id == null)
                {
                    DrxUtil.dbgMessage("DrxParameterDefinitionArray::addParameterDefinition; " + 
                        "parameter definition id invalid!");
                    return (ResultStatus.kInvalidData);
                }

                if ( !Object.ReferenceEquals(mParameterDefinitionArray.getAt (id.Id1), 
                    DrxParameterDefinition.mDefaultData))
                {
                    DrxUtil.dbgMessage("DrxParameterDefinitionArray::addParameterDefinition; " + 
                        "parameter definition allready set for this id!");
                }

                return (mParameterDefinitionArray.setAt (id.Id1, parameterDefinition));
            }

            // Otherwise the definition is appended, and the status comes from the array's add.
            return (mParameterDefinitionArray.add (parameterDefinition));
        }

        /// <summary>
        /// Fills in a fresh shared definition and registers it. The resource name is set before the
        /// id range check, so a definition rejected for its id still carries the name. paramId must
        /// lie within kParFirst..kParLast inclusive. Id1 takes the enum value and Id2 the caller's
        /// index, which extended definitions use for their numbered parameters.
        /// </summary>
        private ResultStatus addParameterDefinitionShared(
            DrxParameterDefinitionShared newParameterDefinitionShared,
            String paramName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bParamNameIsResourceName,
            Parameters paramId,
            Int32 paramIdIndex,
            DrxParameterDefinitionGroup parameterGroup,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool visible,
            Autodesk.Revit.DB.ParameterType paramType,
            Autodesk.Revit.DB.BuiltInCategory builtInCategory)
        {
            if (newParameterDefinitionShared == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (paramName == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterGroup == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            newParameterDefinitionShared.ResourceName.set (paramName,
                bParamNameIsResourceName, Modules.kDrxBase, 
                DrxResourceManagerProvider.getProjectCulture());

            if (paramId < Parameters.kParFirst ||
                paramId > Parameters.kParLast)
            {
                DrxUtil.dbgMessage("DrxParameterDefinitionArray::addParameterDefinitionShared(); invalid parameter id!");
                return (ResultStatus.kInvalidData);
            }

            newParameterDefinitionShared.Id.Id1 = (Int32)paramId;
            newParameterDefinitionShared.Id.Id2 = paramIdIndex;
            newParameterDefinitionShared.ParameterGroup = parameterGroup;
            newParameterDefinitionShared.Visible = visible;
            newParameterDefinitionShared.Type = paramType;
            newParameterDefinitionShared.BuiltInCategory = builtInCategory;
            // If this array rejects the definition its status is returned and the group is left
            // untouched; otherwise the returned status comes from adding to the group.
            ResultStatus arrayStatus = addParameterDefinition(newParameterDefinitionShared);
            if (arrayStatus != ResultStatus.kOk)
            {
                return (arrayStatus);
            }

            return (parameterGroup.addParameterDefinition(newParameterDefinitionShared));
        }

        /// <summary>
        /// Creates the shared definition and hands it to the caller through the ref argument once
        /// the name and group pass their null checks. The caller therefore receives the object even
        /// when validation or adding returns a status other than kOk.
        /// </summary>
        public ResultStatus addParameterDefinitionShared(
            String paramName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bParamNameIsResourceName,
            Parameters paramId,
            Int32 paramIdIndex,
            DrxParameterDefinitionGroup parameterGroup,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool visible,
            Autodesk.Revit.DB.ParameterType paramType,
            Autodesk.Revit.DB.BuiltInCategory builtInCategory,
            ref DrxParameterDefinitionShared parameterDefinitionShared)
        {
            if (paramName == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterGroup == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            DrxParameterDefinitionShared pDefShared;
            pDefShared = new DrxParameterDefinitionShared();
            parameterDefinitionShared = pDefShared;
            if (pDefShared == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            return (addParameterDefinitionShared(pDefShared, paramName,
                bParamNameIsResourceName, paramId, paramIdIndex, parameterGroup,
                visible, paramType, builtInCategory));
        }

        /// <summary>
        /// Builds an extended definition as a hidden text parameter with index 0 and a name taken
        /// literally rather than as a resource name. Its runtime type is not exactly
        /// DrxParameterDefinitionShared, so addParameterDefinition does not apply its type and
        /// category checks to it.
        /// </summary>
        public ResultStatus
        addParameterDefinitionExtended(
            String paramName,
            Parameters paramId,
            DrxParameterDefinitionGroup parameterGroup,
            Autodesk.Revit.DB.BuiltInCategory builtInCategory,
            ref DrxParameterDefinitionExtended parameterDefinitionExtended)
        {
            if (paramName == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterGroup == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            DrxParameterDefinitionExtended pDefExt;
            pDefExt = new DrxParameterDefinitionExtended();
            parameterDefinitionExtended = pDefExt;
            if (pDefExt == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            return (addParameterDefinitionShared(pDefExt, paramName, false,
                paramId, 0, parameterGroup, false /* visible */,
                Autodesk.Revit.DB.ParameterType.Text, builtInCategory));
        }

        /// <summary>
        /// Builds a family definition whose name has no module and an invalid culture, with Id2 of
        /// 0. Unlike the shared path, paramId is not range-checked here.
        /// </summary>
        public ResultStatus
        addParameterDefinitionFamily(
            String paramName,
            Parameters paramId,
            DrxParameterDefinitionGroup parameterGroup)
        {
            if (paramName == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterGroup == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            DrxParameterDefinitionFamily pDefFam;
            pDefFam = new DrxParameterDefinitionFamily();

            if (pDefFam == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            pDefFam.ResourceName.set(paramName, false, Modules.kNone,
                Culture.kInvalid);

            pDefFam.Id.Id1 = (Int32)paramId;
            pDefFam.Id.Id2 = 0;
            pDefFam.ParameterGroup = parameterGroup;

            // The status of adding to this array is not examined; the value returned is the
            // group's status alone.
            addParameterDefinition(pDefFam);

            return (parameterGroup.addParameterDefinition(pDefFam));
        }

        /// <summary>
        /// Returns the definition whose Name equals name by ordinal comparison, or null; a null
        /// name returns null at once.
        /// </summary>
        public DrxParameterDefinition
        getParameterDefinitionByName(String name)
        {
            Int32 i = 0;
            DrxParameterDefinition pDef;
            Int32 count = mParameterDefinitionArray.size();

            if (name == null)
            {
                return (null);
            }

            if (mParameterDefinitionArray.Context ==
                -2)
            {
                /// the faster one, because it is an indexed array
                return (mParameterDefinitionArray.get (name) as DrxParameterDefinition);
            }

            /// Sigh, gotta go through the whole array anyway
            if (0 < count)
            {
                // Scans in storage order and stops at the first match, so among duplicate names
                // the earliest one wins. Entries that are not DrxParameterDefinition are skipped.
                do
                {
                    pDef = mParameterDefinitionArray.getAt (i) as DrxParameterDefinition;
                    if (pDef != null)
                    {
                        if (pDef.Name == name)
                        {
                            return (pDef);
                        }
                    }
                    i += 1;
                }
                while (i < count);
            }

            return (null);
        }

        /// <summary>
        /// Calls reset on each stored definition; the array keeps all its entries.
        /// </summary>
        public void reset()
        {
            Int32 i = 0;
            DrxParameterDefinition pDef;
            Int32 count = mParameterDefinitionArray.size();

            if (0 < count)
            {
                do
                {
                    pDef = mParameterDefinitionArray.getAt (i) as DrxParameterDefinition;
                    if (pDef != null)
                    {
                        pDef.reset();
                    }
                    i += 1;
                }
                while (i < count);
            }
        }

        /// <summary>
        /// Calls remove on each stored definition. Their statuses are discarded, so this returns
        /// kOk whatever they report.
        /// </summary>
        public ResultStatus remove()
        {
            Int32 i = 0;
            DrxParameterDefinition pDef;
            Int32 count = mParameterDefinitionArray.size();

            if (0 < count)
            {
                do
                {
                    pDef = mParameterDefinitionArray.getAt (i) as DrxParameterDefinition;
                    if (pDef != null)
                    {
                        pDef.remove();
                    }
                    i += 1;
                }
                while (i < count);
            }

            return (ResultStatus.kOk);
        }

        public Int32 Count
        {
            get 
            { 
                return (mParameterDefinitionArray.size()); 
            }
        }

        /// <summary>
        /// In the id-indexed mode the enum value is the array index. Otherwise a temporary key of
        /// (paramId, 0) is looked up, so only a definition whose Id2 is 0 can match. The key is
        /// disposed when the using block ends.
        /// </summary>
        public DrxParameterDefinition get_ItemById(Parameters paramId)
        {
            if (mbUseParametersEnum)
            {
                return (mParameterDefinitionArray.getAt ((Int32)paramId)
                    as DrxParameterDefinition);
            }

            DrxParameterDefinition pDef;
            using (DrxIntIntId id = new DrxIntIntId ((Int32)paramId, 0))
            {
                pDef = mParameterDefinitionArray.get (id) as DrxParameterDefinition;
            }
            return (pDef);
        }

        /// <summary>
        /// Positional access; the result is null when the entry is not a DrxParameterDefinition.
        /// </summary>
        public DrxParameterDefinition this[Int32 index]
        {
            get 
            {
                return (mParameterDefinitionArray.getAt (index) 
                    as DrxParameterDefinition);
            }
        }

        //-----------------------------------------------------------
        public void od()
        {
            return;
        }

        /// <summary>
        /// Releases the underlying array only when disposing is true; the finally block makes the
        /// release run even if the try block throws.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                }
                finally
                {
                    mParameterDefinitionArray.Dispose();
                }
            }
        }

        /// <summary>
        /// Releases the array and tells the garbage collector that no finalizer pass is needed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
