/*
 * Keeps a list of parameter definitions in a BrxArray. It also builds shared, extended and family
 * definitions, each registered both here and in its BrxParameterDefinitionGroup. The instance add
 * paths all pass through addParameterDefinition, which checks the definition. It then either
 * appends it or, in enum mode, writes it at the slot given by its Id.Id1. The static overload
 * turns one seven-field string record into a shared definition and puts it straight into a group's
 * array. Lookups work by name, by Parameters id or by position, and reset and remove visit every
 * stored entry.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxParameters
{
    public class BrxParameterDefinitionArray : IDisposable
    {
        /// <summary>
        /// Owns the stored definitions. Its Context decides whether getParameterDefinitionByName
        /// can use the keyed get(name), and Dispose(bool) disposes it.
        /// </summary>
        private readonly BrxArray mParameterDefinitionArray = new BrxArray(false, false, -1);
        /// <summary>
        /// When true, entries are addressed by Parameters value: addParameterDefinition writes
        /// index Id.Id1 and get_ItemById reads that index directly. When false, entries are
        /// appended and found through a (paramId, 0) key.
        /// </summary>
        private bool mbUseParametersEnum;

        /// <summary>
        /// Returns kInvalidInput for a null definition, a null or empty Name, or a null
        /// ParameterGroup, and nothing is stored in those cases. Otherwise the status comes from
        /// the array's setAt or add.
        /// </summary>
        public ResultStatus addParameterDefinition(
            BrxParameterDefinition parameterDefinition)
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
                return (ResultStatus.kInvalidInput);
            }

            if (parameterDefinition.ParameterGroup == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            // The Type and BuiltInCategory checks run only when the runtime type is exactly
            // BrxParameterDefinitionShared. A derived shared type such as
            // BrxParameterDefinitionExtended passes without them.
            if (parameterDefinition.GetType() == typeof(BrxParameterDefinitionShared))
            {
                BrxParameterDefinitionShared pDefShared;
                pDefShared = parameterDefinition as BrxParameterDefinitionShared;
                if (pDefShared != null)
                {
                    if (pDefShared.Type == Autodesk.Revit.DB.ParameterType.Invalid)
                    {
                        return (ResultStatus.kInvalidInput);
                    }

                    if (pDefShared.BuiltInCategory == BuiltInCategory.INVALID)
                    {
                        return (ResultStatus.kInvalidInput);
                    }
                }
            }

            // A slot still holding BrxParameterDefinition.mDefaultData counts as free. An occupied
            // slot is only logged and then overwritten by setAt, whose status is returned.
            if (mbUseParametersEnum)
            {
                BrxIntIntId id = parameterDefinition.Id;
                if (id == null)
                {
                    BrxUtil.dbgMessage("BrxParameterDefinitionArray::addParameterDefinition; " + 
                        "parameter definition id invalid!");
                    return (ResultStatus.kInvalidInput);
                }

                if ( !Object.ReferenceEquals(mParameterDefinitionArray.getAt (id.Id1), 
                    BrxParameterDefinition.mDefaultData))
                {
                    BrxUtil.dbgMessage("BrxParameterDefinitionArray::addParameterDefinition; " + 
                        "parameter definition allready set for this id!");
                }

                return (mParameterDefinitionArray.setAt (id.Id1, parameterDefinition));
            }

            return (mParameterDefinitionArray.add (parameterDefinition));
        }

        /// <summary>
        /// Fills a caller-created shared definition, then adds it here and to parameterGroup. The
        /// name is written before paramId is range-checked, so a definition rejected for an id
        /// outside kParFirst..kParLast already carries the new name. paramIdIndex becomes Id.Id2,
        /// so paramId kParFirst with index 2 gives Id (kParFirst, 2).
        /// </summary>
        private ResultStatus addParameterDefinitionShared(
            BrxParameterDefinitionShared newParameterDefinitionShared,
            String paramName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bParamNameIsResourceName,
            Parameters paramId,
            Int32 paramIdIndex,
            BrxParameterDefinitionGroup parameterGroup,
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
                bParamNameIsResourceName, Modules.kBrxBase, 
                BrxResourceManagerProvider.getProjectCulture());

            if (paramId < Parameters.kParFirst ||
                paramId > Parameters.kParLast)
            {
                BrxUtil.dbgMessage("BrxParameterDefinitionArray::addParameterDefinitionShared(); invalid parameter id!");
                return (ResultStatus.kInvalidInput);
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
        /// Parses a record of exactly seven fields: PARAM, a GUID string, the name, a type token,
        /// the group id, visible and user-modifiable. The last two are true only for the exact
        /// string 1. For example {PARAM, guid, Width, LENGTH, 3, 1, 0} gives a visible, not
        /// user-modifiable Length definition in group 3. Any other length, or a first field other
        /// than PARAM in that exact case, gives kNotImplementedYet.
        /// </summary>
        public static ResultStatus
        addParameterDefinitionShared(
            String[] strArray,
            BrxParameterDefinitionGroupArray parameterDefinitionGroupArray)
        {
            ResultStatus retValue = ResultStatus.kOk;
            if (parameterDefinitionGroupArray == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (strArray == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (strArray.Length == 7 &&
                String.Compare(strArray[0], "PARAM", false/*ignorecase*/) == 0)
            {
                BrxParameterDefinitionShared pDefShared;

                Autodesk.Revit.DB.ParameterType paramType;
                paramType = BrxParameterDefinitionShared.convertStringParameterType(strArray[3]);

                BrxParameterDefinitionGroup pGrp;
                pGrp = null;

                Culture culture;
                Int32 parameterGroupId;

                System.Guid guid;
                bool bVisible;
                bool bUserModifiable;

                // Convert.ToInt32 throws on a non-numeric group field rather than returning a
                // status.
                parameterGroupId = Convert.ToInt32 (strArray[4]);

                bVisible = (Byte)(String.Compare(strArray[5], "1", false/*ignorecase*/) == 0 ? 1 : 0) != 0;
                bUserModifiable = (Byte)(String.Compare(strArray[6], "1", false/*ignorecase*/) == 0 ? 1 : 0) != 0;

                culture = BrxParametersManager.instance().ProjectCulture;
                // Groups are looked up only for the neutral and German cultures. For any other
                // culture, or when no group has this id, pGrp stays null and kOk is returned with
                // nothing added.
                switch (culture)
                {
                case Culture.kNeutral:
                case Culture.kGerman:
                    {
                        pGrp = parameterDefinitionGroupArray.getGroupById (parameterGroupId);
                    }
                    break;
                default:
                    break;
                }

                if (pGrp != null)
                {
                    pDefShared = new BrxParameterDefinitionShared();

                    if (pDefShared == null)
                    {
                        return (ResultStatus.kInvalidInput);
                    }

                    // The name is stored as a literal string, not as a resource key.
                    pDefShared.ResourceName.set (strArray[2],
                        false /* bResourceName */, Modules.kBrxBase,
                        BrxResourceManagerProvider.getProjectCulture());
                    pDefShared.ParameterGroup = pGrp;
                    pDefShared.Visible = bVisible;
                    pDefShared.Type = paramType;
                    pDefShared.UserModifiable = bUserModifiable;

                    // The GUID goes only into the slot of the current project culture. new Guid
                    // throws when field 1 is not a valid GUID string.
                    switch (culture)
                    {
                    case Culture.kNeutral:
                    case Culture.kGerman:
                        {
                            guid = new System.Guid (strArray[1]);
                            pDefShared[culture] = guid;
                        }
                        break;
                    default:
                        break;
                    }

                    // Adds directly to the group's own array, so addParameterDefinition's checks
                    // are not applied and BuiltInCategory is left unset.
                    retValue = pGrp.mParameterDefinitionArray.add (pDefShared);
                }
            }
            else
            {
                retValue = ResultStatus.kNotImplementedYet;
            }

            return (retValue);
        }

        /// <summary>
        /// The new definition is handed back through the ref parameter before it is filled. The
        /// caller therefore receives it even when the private overload rejects it. On a null name
        /// or group the ref value is left unchanged.
        /// </summary>
        public ResultStatus addParameterDefinitionShared(
            String paramName,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bParamNameIsResourceName,
            Parameters paramId,
            Int32 paramIdIndex,
            BrxParameterDefinitionGroup parameterGroup,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool visible,
            Autodesk.Revit.DB.ParameterType paramType,
            Autodesk.Revit.DB.BuiltInCategory builtInCategory,
            ref BrxParameterDefinitionShared parameterDefinitionShared)
        {
            if (paramName == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterGroup == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            BrxParameterDefinitionShared pDefShared;
            pDefShared = new BrxParameterDefinitionShared();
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
        /// Builds an extended definition with fixed settings: a literal name, Id2 of 0, hidden, and
        /// Text type. It goes through the shared path, but being a derived type it skips the
        /// BuiltInCategory check in addParameterDefinition. The ref parameter receives the object
        /// before it is added.
        /// </summary>
        public ResultStatus
        addParameterDefinitionExtended(
            String paramName,
            Parameters paramId,
            BrxParameterDefinitionGroup parameterGroup,
            Autodesk.Revit.DB.BuiltInCategory builtInCategory,
            ref BrxParameterDefinitionExtended parameterDefinitionExtended)
        {
            if (paramName == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterGroup == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            BrxParameterDefinitionExtended pDefExt;
            pDefExt = new BrxParameterDefinitionExtended();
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
        /// Family definitions get a literal name with no module and an invalid culture, and the Id
        /// (paramId, 0). Only the group's add status is returned.
        /// </summary>
        public ResultStatus
        addParameterDefinitionFamily(
            String paramName,
            Parameters paramId,
            BrxParameterDefinitionGroup parameterGroup)
        {
            if (paramName == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            if (parameterGroup == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            BrxParameterDefinitionFamily pDefFam;
            pDefFam = new BrxParameterDefinitionFamily();

            if (pDefFam == null)
            {
                return (ResultStatus.kInvalidInput);
            }

            pDefFam.ResourceName.set(paramName, false, Modules.kNone,
                Culture.kInvalid);

            pDefFam.Id.Id1 = (Int32)paramId;
            pDefFam.Id.Id2 = 0;
            pDefFam.ParameterGroup = parameterGroup;

            addParameterDefinition(pDefFam);

            return (parameterGroup.addParameterDefinition(pDefFam));
        }

        /// <summary>
        /// Returns null for a null name or when nothing matches. When the array compares by name
        /// field only, the keyed get(name) is used; this relies on the definitions' CompareTo
        /// accepting a String in that context. Otherwise every slot is scanned, and the first entry
        /// whose Name is equal by ordinal, case-sensitive comparison is returned.
        /// </summary>
        public BrxParameterDefinition
        getParameterDefinitionByName(String name)
        {
            Int32 i = 0;
            BrxParameterDefinition pDef;
            Int32 count = mParameterDefinitionArray.size();

            if (name == null)
            {
                return (null);
            }

            if (mParameterDefinitionArray.Context ==
                (Int32)BrxConstants.CompareContext.cmprOnlyNameFieldStringValue)
            {
                /// the faster one, because it is an indexed array
                return (mParameterDefinitionArray.get (name) as BrxParameterDefinition);
            }

            /// Sigh, gotta go through the whole array anyway
            if (0 < count)
            {
                do
                {
                    // Slots holding anything other than a BrxParameterDefinition become null
                    // through the as-cast and are skipped.
                    pDef = mParameterDefinitionArray.getAt (i) as BrxParameterDefinition;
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
        /// Calls reset on every stored definition; slots that are not definitions are skipped.
        /// </summary>
        public void reset()
        {
            Int32 i = 0;
            BrxParameterDefinition pDef;
            Int32 count = mParameterDefinitionArray.size();

            if (0 < count)
            {
                do
                {
                    pDef = mParameterDefinitionArray.getAt (i) as BrxParameterDefinition;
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
        /// Calls remove on every stored definition and returns kOk whatever the individual statuses
        /// are. For example, kAlreadyInList from a shared definition that was never bound does not
        /// reach the caller.
        /// </summary>
        public ResultStatus remove()
        {
            Int32 i = 0;
            BrxParameterDefinition pDef;
            Int32 count = mParameterDefinitionArray.size();

            if (0 < count)
            {
                do
                {
                    pDef = mParameterDefinitionArray.getAt (i) as BrxParameterDefinition;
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
        /// In enum mode the Parameters value is the index. Otherwise a temporary (paramId, 0) key
        /// drives the array's keyed get and is disposed right after the lookup.
        /// </summary>
        public BrxParameterDefinition get_ItemById(Parameters paramId)
        {
            if (mbUseParametersEnum)
            {
                return (mParameterDefinitionArray.getAt ((Int32)paramId)
                    as BrxParameterDefinition);
            }

            BrxParameterDefinition pDef;
            using (BrxIntIntId id = new BrxIntIntId ((Int32)paramId, 0))
            {
                pDef = mParameterDefinitionArray.get (id) as BrxParameterDefinition;
            }
            return (pDef);
        }

        /// <summary>
        /// Positional access by storage index. Returns null when the slot holds something other
        /// than a BrxParameterDefinition.
        /// </summary>
        public BrxParameterDefinition this[Int32 index]
        {
            get 
            {
                return (mParameterDefinitionArray.getAt (index) 
                    as BrxParameterDefinition);
            }
        }

        //-----------------------------------------------------------
        public void od()
        {
            return;
        }

        /// <summary>
        /// With disposing true the internal array is disposed; with disposing false nothing is
        /// released.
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
        /// Runs the disposing path, then removes this object from finalization.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
