/*
 * Captures every parameter of a Revit element into a DrxArray of DrxParameterData items and later
 * writes them back by name. Both directions act only when the context type is
 * kElementParametersImport and the context carries an element. Each Parameter is handed to its
 * item through the context's AdditionalData, so the caller's context is changed as a side effect.
 * Capture empties the array first and adds one item per parameter that is not excluded. Restore
 * looks up each parameter of the element by definition name and lets the matching item write it.
 * CompareTo orders arrays by Name.
 */
using System;

using DrxArray = Jalranix.DrxUtils.DrxArray;
using EnumDefs = Jalranix.DrxEnums;
using DrxUtil = Jalranix.DrxUtils.DrxUtil;
using DrxUtilDb = Jalranix.DrxUtils.DrxUtilDb;
using DrxContext = Jalranix.DrxUtils.DrxContext;

using DBDocument = Autodesk.Revit.DB.Document;
using DBParamater = Autodesk.Revit.DB.Parameter;
using DBDefinitionType = Autodesk.Revit.DB.InternalDefinition;
using DBBuiltInParameter = Autodesk.Revit.DB.BuiltInParameter;

namespace Jalranix
{
    namespace DrxParameters
    {
        /// <summary>
        /// Named collection of parameter values for one element, captured and restored as a whole.
        /// </summary>
        public class DrxParameterDataArray : DrxArray, Jalranix.DrxData.DrxIPersistency
        {
            /// <summary>
            /// These two built-in parameters are never captured, so setParameters never writes them
            /// back.
            /// </summary>
            private const DBBuiltInParameter kExcludedParameter1 = (DBBuiltInParameter)(-1002053);
            private const DBBuiltInParameter kExcludedParameter2 = (DBBuiltInParameter)(-1002067);

            private string msName;
            private EnumDefs.FamilyId mFamilyId;

            public DrxParameterDataArray()
            {
                // If initialization throws, the base array is disposed before the exception
                // propagates.
                try
                {
                    msName = null;
                    mFamilyId = EnumDefs.FamilyId.kInvalid;
                }
                catch
                {
                    base.Dispose(true);
                    throw;
                }
            }

            /// <summary>
            /// Follows the same rule as DrxParameterData: an object of exactly this type, or a
            /// string, is compared by Name, and anything else or null gives 1.
            /// </summary>
            public override int CompareTo(object obj)
            {
                if (obj == null)
                    return 1;

                if (obj.GetType() == typeof(DrxParameterDataArray))
                    return (int)DrxUtilDb.compare(msName, ((DrxParameterDataArray)obj).msName);
                if (obj.GetType() == typeof(string))
                {
                    if ((string)obj == null)
                        return 1;

                    return (int)DrxUtilDb.compare(msName, (string)obj);
                }

                return 1;
            }

            public virtual EnumDefs.ResultStatus getParameters(DrxData.DrxPersistencyContext context)
            {
                EnumDefs.ResultStatus nResult = EnumDefs.ResultStatus.kOk;
                if (context == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                // Only kComplete persistency does anything; other types return success with no
                // change.
                if(context.Type == EnumDefs.PersistencyType.kElementParametersImport)
                {
                    if (context.Element == null)
                        return EnumDefs.ResultStatus.kInvalidInput;
                    // Capture replaces the whole previous content.
                    removeAll();
                    foreach (DBParamater parameter in context.Element.Parameters)
                    {
                        if (parameter == null)
                            continue;

                        // The exclusion test applies only when the definition's exact type is
                        // InternalDefinition; parameters with other definition types are captured
                        // without that check.
                        if (parameter.Definition != null)
                            if (parameter.Definition.GetType() == typeof(DBDefinitionType))
                            {
                                DBDefinitionType definition = parameter.Definition as DBDefinitionType;
                                if (definition == null)
                                    continue;
                                if ( definition.BuiltInParameter == kExcludedParameter1 ||
                                     definition.BuiltInParameter == kExcludedParameter2
                                    )
                                    continue;
                            }

                        // The item is added even when its own capture fails, for example on a null
                        // Definition, leaving it with a null Name and None storage so it never
                        // writes anything.
                        DrxParameterData data = new DrxParameterData();
                        if (data == null)
                            continue;
                        // Each parameter is passed to the item through AdditionalData, overwriting
                        // whatever the caller put there.
                        context.AdditionalData = parameter;
                        // The item's own result is ignored; only the add status is kept, and only
                        // the last one is returned.
                        EnumDefs.ResultStatus nResult0 = data.getParameters(context);
                        nResult = add(data);
                    }
                }
                // Returns kOk unchanged when the context type differs or the element has no
                // parameters.
                return nResult;
            }

            public virtual EnumDefs.ResultStatus setParameters(DrxData.DrxPersistencyContext context)
            {
                EnumDefs.ResultStatus nResult = EnumDefs.ResultStatus.kOk;
                if (context == null)
                    return EnumDefs.ResultStatus.kInvalidInput;

                // Restoring uses the same context type gate as capture.
                if (context.Type == EnumDefs.PersistencyType.kElementParametersImport)
                {
                    if (context.Element == null)
                        return EnumDefs.ResultStatus.kInvalidInput;

                    // Walks the target element's parameters, not the saved items, so a saved value
                    // with no parameter of that name is simply not used.
                    foreach (DBParamater parameter in context.Element.Parameters)
                    {
                        if (parameter == null)
                            continue;
                        // Items are matched by definition name, so parameters sharing a name all
                        // receive the same saved value.
                        DrxParameterData data = get(parameter.Definition.Name) as DrxParameterData;
                        // Parameters without a saved item of that name keep their current value.
                        if (data == null)
                            continue;
                        context.AdditionalData = parameter;
                        // Only the last item's status is returned; earlier failures are
                        // overwritten.
                        nResult = data.setParameters(context);
                    }
                }
                // With no matching items the result stays kOk.
                return nResult;
            }

            public string Name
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

            /// <summary>
            /// Stored only as a label; nothing in this class reads it.
            /// </summary>
            public EnumDefs.FamilyId FamilyId
            {
                get
                {
                    return mFamilyId;
                }
                set
                {
                    mFamilyId = value;
                }
            }


            /// <summary>
            /// Passes the disposing flag straight to DrxArray's Dispose; no extra state is released
            /// here.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (disposing == true)
                {
                    try
                    {
                    }
                    finally
                    {
                        base.Dispose(true);
                    }
                }
                else
                    base.Dispose(false);
            }
        }
    }
}
