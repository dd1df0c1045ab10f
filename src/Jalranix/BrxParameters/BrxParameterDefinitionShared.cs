/*
 * Describes one shared Revit parameter: its name, per-culture GUIDs, visibility, type, category
 * and flags. It links this description to the Revit Definition cached in mDefinition.
 * getParameter, remove and isCreated each try to obtain mDefinition through BrxParametersManager,
 * then consult the current document's bindings or the element. They therefore depend on
 * BrxContext's current document and on the manager's project culture. CompareTo serves three
 * compare contexts used for sorting and keyed lookup in arrays. isCreated and purgeProjectResource
 * step the definition, its name and other shared settings through the cultures from kNeutral to
 * kGerman, and isCreated restores them afterwards.
 */
using System;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB;
using Jalranix.BrxUtils;
using Jalranix.BrxUi;
using Jalranix.BrxData;
using Jalranix.BrxEnums;
using Jalranix.BrxDataManagers;

namespace Jalranix.BrxParameters
{
    public class BrxParameterDefinitionShared : BrxParameterDefinition,
        BrxIProjectResourceHandler
    {
        protected bool mbIsReadOnly;

        /// <summary>
        /// Six GUID slots indexed by (int)Culture, each starting as Guid.Empty. The indexer and
        /// getGuid reject any culture below kNeutral or at or beyond the slot count.
        /// </summary>
        protected readonly System.Collections.Generic.List<System.Guid> mGuids = new System.Collections.Generic.List<System.Guid>(new System.Guid[6]);
        protected bool mbVisible;
        protected bool mbUserModifiable;
        protected bool mbSetAsProjectParameter;
        protected ParameterType mType;

        /// <summary>
        /// Finds the element's parameter of this definition. When the element lacks it and
        /// bCreateIfNotExist is set, the shared parameter is created and bound first; kNotFound when
        /// there is still none.
        /// </summary>
        public override ResultStatus getParameter(Element elem, [MarshalAs(UnmanagedType.U1)] bool bCreateIfNotExist, ref Parameter parameter)
        {
            // Cleared first, so every failure leaves the caller holding null.
            parameter = null;
            if (elem == null)
                return ResultStatus.kInvalidInput;
            // The manager fills mDefinition only when nothing is cached. The null check is
            // repeated afterwards because that call may leave it null.
            if (mDefinition == null)
                BrxParametersManager.instance().checkParameterDefinition(this, false);
            if (mDefinition != null)
                parameter = elem.get_Parameter(mDefinition);
            // Creation is tried only when the lookup failed and the caller allows it. The element
            // is queried again only if the manager reports kOk and mDefinition is now set.
            if (parameter == null && bCreateIfNotExist && BrxParametersManager.instance().createParameterDefinition(this) == ResultStatus.kOk && mDefinition != null)
                parameter = elem.get_Parameter(mDefinition);
            return parameter != null ? ResultStatus.kOk : ResultStatus.kNotFound;
        }
        protected BuiltInParameterGroup mRevitParameterGroup;
        protected BuiltInCategory mBuiltInCategory;
        protected CategorySet mCategorySet;

        /// <summary>
        /// One bit per culture up to kLast. remove reads the project culture's bit to decide
        /// whether to search the document bindings by name.
        /// </summary>
        protected readonly BrxBitFlag mAlteredDefinition = new BrxBitFlag((uint)Culture.kLast);

        /// <summary>
        /// cmprtUnknown defers to the one-argument CompareTo. In the other contexts a null obj
        /// returns 1, and any context not handled below returns -999.
        /// </summary>
        public override Int32 CompareTo(Object obj, Int32 context)
        {
            if (context == (Int32)BrxConstants.CompareContext.cmprtUnknown)
            {
                return (CompareTo(obj));
            }

            Int32 compareResult;
            String cmprName;
            BrxParameterDefinitionShared cmprDef, cmprDefShared, cmprDefPartner;

            String name = mName.StringValue;
            cmprName = null;
            if (obj == null)
            {
                return (1); // first in list
            }

            // A partner that is not a BrxParameterDefinitionShared, or that has a null name,
            // returns 1. Visibility orders hidden before visible. For type the operands are
            // swapped, so a larger ParameterType value sorts first. For example, two definitions
            // named Width where this one is visible and the other hidden give 1.CompareTo(0) = 1.
            if (context == (Int32)BrxConstants.CompareContext.cmprVariableDefinitionProvider)
            {
                cmprDef = obj as BrxParameterDefinitionShared;
                if (cmprDef == null)
                {
                    return (1);
                }

                cmprName = cmprDef.mName.StringValue;
                if (cmprName == null)
                {
                    return (1);
                }

                /// first by name
                compareResult = name.CompareTo(cmprName);
                if (compareResult != 0)
                {
                    return (compareResult);
                }

                /// secondly by visibility
                Int32 cmprDefVisible = cmprDef.mbVisible ? 1 : 0;
                Int32 thisVisible = mbVisible ? 1 : 0;
                compareResult = thisVisible.CompareTo(cmprDefVisible);
                if (compareResult != 0)
                {
                    return (compareResult);
                }

                /// lastly by parameter type
                compareResult = cmprDef.mType.CompareTo(mType);

                return (compareResult);

            }
            else if (context == 
                (Int32)BrxConstants.CompareContext.cmprDefinitionWithCultureId)
            {
                // Compares the GUIDs stored for the manager's current project culture. Any culture
                // other than neutral or German returns -2. Unset slots are Guid.Empty, so two
                // definitions without a GUID for that culture compare equal.
                Culture culture = BrxParametersManager.instance().ProjectCulture;

                cmprDefPartner = obj as BrxParameterDefinitionShared;
                if (cmprDefPartner == null)
                {
                    return (1);
                }

                switch (culture)
                {
                case Culture.kNeutral:
                case Culture.kGerman:
                    {
                        Guid cmprGuid;
                        Guid mGuid;

                        cmprGuid = cmprDefPartner.mGuids[(int)culture];
                        mGuid = mGuids[(int)culture];
                        compareResult = mGuid.CompareTo(cmprGuid);
                    }
                    break;
                default:
                    {
                        return (-2);
                    }
                }

                return (compareResult);
            }
            else if (context == 
                (Int32)BrxConstants.CompareContext.cmprOnlyNameFieldStringValue)
            {
                // Accepts an object of exactly this type, or a String, which lets a name-indexed
                // BrxArray be searched with a plain string. A derived-type object or any other
                // type leaves cmprName null and returns 1.
                if (obj.GetType() == typeof(BrxParameterDefinitionShared))
                {
                    cmprDefShared = obj as BrxParameterDefinitionShared;
                    if (cmprDefShared == null)
                    {
                        return (1);
                    }

                    cmprName = cmprDefShared.mName.StringValue;
                }
                else if (obj.GetType() == typeof(String))
                {
                    cmprName = obj as String;
                }

                if (cmprName == null)
                {
                    return (1);
                }

                compareResult = name.CompareTo(cmprName);
            }
            else
            {
                compareResult = -999;
            }

            return (compareResult);
        }

        /// <summary>
        /// Removes this definition's binding from the current document and clears mDefinition.
        /// kAlreadyInList means no definition could be resolved or it was not bound. kInvalidInput
        /// means the category, the binding map or its iterator was unavailable.
        /// </summary>
        public override ResultStatus remove()
        {
            ResultStatus retValue;
            Autodesk.Revit.DB.BindingMap parameterBindings;
            Autodesk.Revit.DB.DefinitionBindingMapIterator bindingMapIterator = null;
            Autodesk.Revit.DB.InstanceBinding instanceBinding;
            Autodesk.Revit.DB.Definition parameterDefinition = null;
            Autodesk.Revit.DB.Category r_category = null;

            retValue = ResultStatus.kOk;
            if (mDefinition == null)
            {
                // The name search runs only for the neutral or German project culture with this
                // culture's altered-definition bit set. It looks for an instance binding on the
                // speciality equipment category whose definition has this name. In every other
                // case the manager is asked instead.
                Culture projectCulture = BrxParametersManager.instance().ProjectCulture;
                if ((projectCulture == Culture.kNeutral ||
                    projectCulture == Culture.kGerman) &&
                    mAlteredDefinition.isSetFlag ((UInt32)projectCulture))
                {
                    Autodesk.Revit.DB.BindingMap pBindings =
                        BrxContext.currentContext().document().
                        ParameterBindings;
                    bool bSuccess = false;
                    r_category = null;
                    String pcName = mName.StringValue;
                    BrxCacheManager.instance().getCategory (
                        BuiltInCategory.OST_SpecialityEquipment, ref r_category);
                    if (r_category == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    if (pBindings == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    bindingMapIterator = pBindings.ForwardIterator();
                    if (bindingMapIterator == null)
                    {
                        return ResultStatus.kInvalidInput;
                    }

                    bindingMapIterator.Reset();
                    // MoveNext is called before the first Current, so an empty binding map skips
                    // the loop entirely.
                    if ( bindingMapIterator.MoveNext())
                    {
                        do
                        {
                            instanceBinding = bindingMapIterator.Current
                                as Autodesk.Revit.DB.InstanceBinding;
                            if (instanceBinding != null)
                            {
                                /// only have one category specified in the
                                /// binding allow us to delete
                                if (instanceBinding.Categories.Size == 1 &&
                                    instanceBinding.Categories.Contains(r_category))
                                {
                                    parameterDefinition = bindingMapIterator.Key;
                                    if ((parameterDefinition != null) &&
                                        (parameterDefinition.Name == pcName))
                                    {
                                        bSuccess = true;
                                        break;
                                    }
                                }
                            }
                        }
                        while (bindingMapIterator.MoveNext());
                    }

                    // Without a match mDefinition stays null, and the method ends with
                    // kAlreadyInList.
                    if ( bSuccess)
                    {
                        mDefinition = parameterDefinition;
                    }
                }
                else
                {
                     BrxParametersManager.instance().
                        checkParameterDefinition (this, false);
                }
            }

            if (mDefinition != null)
            {
                parameterBindings = BrxContext.currentContext().document().
                    ParameterBindings;

                // Contains guards Remove, so an unbound definition yields kAlreadyInList. After a
                // removal mDefinition is cleared, so the next lookup resolves it again.
                if (parameterBindings.Contains (mDefinition))
                {
                    parameterBindings.Remove (mDefinition);
                    mDefinition = null;
                }
                else
                {
                    retValue = ResultStatus.kAlreadyInList;
                }
            }
            else
            {
                retValue = ResultStatus.kAlreadyInList;
            }

            return (retValue);
        }

        public virtual ResultStatus resetProjectResource()
        {
            return (remove());
        }

        /// <summary>
        /// A name that is a string resource is removed once. Otherwise, for each culture from
        /// kNeutral to kGerman, the object is reset, its name is switched to that culture and its
        /// binding is removed, with a final reset at the end. kOk is returned in every case.
        /// </summary>
        public virtual ResultStatus purgeProjectResource()
        {
            Culture cul;
            if (mName.Type == BrxStringResource.EType.kStringResource)
            {
                resetProjectResource();
            }
            else
            {
                /// We have to delete for each culture
                cul = Culture.kNeutral;
                do
                {
                    reset();
                    mName.reset (cul);
                    resetProjectResource();

                    cul++;
                }
                while (cul <= Culture.kGerman);

                reset();
            }

            return (ResultStatus.kOk);
        }

        /// <summary>
        /// Clears cached state with reset before switching the name's culture; the returned status
        /// is the name's.
        /// </summary>
        public virtual ResultStatus setCultureToProjectResource (Culture culture)
        {
            reset();
            return (mName.reset (culture));
        }
        
        /// <summary>
        /// With bCheckForOneCulture it checks only under the current settings and leaves culture
        /// untouched. Otherwise it tries each culture from kNeutral to kGerman and reports the
        /// first one whose definition is bound in the document. For each attempt it switches the
        /// manager, this definition, its group and the resource provider to that culture. Returns
        /// false, with nothing changed, when there is no current document.
        /// </summary>
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool isCreated (       
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCheckForOneCulture,
            ref Culture culture)
        {
            Culture cul;
            Autodesk.Revit.DB.BindingMap bindingMap;
            // The name's and the group's cultures are saved so that the manager, the name, the group
            // and the resource provider can be restored after the loop.
            Culture projectCulture = mName.Culture;
            Culture groupCulture = (mParameterGroup != null) ? mParameterGroup.ResourceName.Culture : Culture.kInvalid;

            cul = Culture.kNeutral;
            Autodesk.Revit.DB.Document pDoc;
            bool bIsCreated = false;

            pDoc = BrxContext.currentContext().document();
            if (pDoc == null)
            {
                return (false);
            }

            if (bCheckForOneCulture)
            {
                if (BrxParametersManager.instance().
                    checkParameterDefinition(this, false) == ResultStatus.kOk)
                {
                    if (mDefinition != null)
                    {
                        bindingMap = pDoc.ParameterBindings;
                        if (bindingMap != null)
                        {
                            if (bindingMap.Contains(mDefinition) == true)
                            {
                                bIsCreated = true;
                            }
                        }
                    }
                }

                return (bIsCreated);
            }

            bindingMap = pDoc.ParameterBindings;
            // Each pass resets the manager before setting its culture. It then sets this
            // definition, its group and the resource provider to the same culture before checking
            // the binding.
            do
            {
                BrxParametersManager.instance().reset (true);
                BrxParametersManager.instance().ProjectCulture = cul;
                setCultureToProjectResource(cul);

                BrxParameterDefinitionGroup grp = mParameterGroup;
                if (grp != null)
                {
                    grp.setCultureToProjectResource (cul);
                }

                BrxResourceManagerProvider.setProjectCulture (cul);

                if (BrxParametersManager.instance().checkParameterDefinition(
                    this, false) == ResultStatus.kOk)
                {
                    if (mDefinition != null)
                    {
                        if (bindingMap != null)
                        {
                            if(bindingMap.Contains(mDefinition) == true)
                            {
                                // culture is written only on a match, so the caller's value
                                // survives when no culture is bound.
                                culture = cul;
                                bIsCreated = true;
                                break;
                            }
                        }
                    }
                }

                cul++;
            }
            while (cul <= Culture.kGerman);

            // Restoration runs whether or not a match was found. The manager gets the name's
            // culture saved at the start, and a saved kInvalid resets the provider instead of
            // setting it.
            BrxParametersManager.instance().reset(true);
            BrxParametersManager.instance().ProjectCulture = projectCulture;
            reset();
            mName.reset(projectCulture);
            if (mParameterGroup != null)
            {
                mParameterGroup.setCultureToProjectResource (groupCulture);
            }
            if (projectCulture == Culture.kInvalid)
            {
                BrxResourceManagerProvider.reset();
            }
            else
            {
                BrxResourceManagerProvider.setProjectCulture (projectCulture);
            }

            return (bIsCreated);
        }

        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public virtual bool isReadOnly()
        {
            return (mbIsReadOnly);
        }

        public virtual void setIsReadOnly(
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value)
        {
            mbIsReadOnly = value;
        }

        /// <summary>
        /// Maps the six upper-case tokens TEXT, INTEGER, LENGTH, AREA, VOLUME and MATERIAL. The
        /// compare is case-sensitive, so Text, an unknown token or null all give
        /// ParameterType.Invalid.
        /// </summary>
        public static ParameterType convertStringParameterType(String str)
        {
            if (str == null)
            {
                return (ParameterType.Invalid);
            }

            if (String.Compare(str, "TEXT", false/*ignorecase*/) == 0)
            {
                return (ParameterType.Text);
            }

            if (String.Compare(str, "INTEGER", false/*ignorecase*/) == 0)
            {
                return (ParameterType.Integer);
            }

            if (String.Compare(str, "LENGTH", false/*ignorecase*/) == 0)
            {
                return (ParameterType.Length);
            }

            if (String.Compare(str, "AREA", false/*ignorecase*/) == 0)
            {
                return (ParameterType.Area);
            }

            if (String.Compare(str, "VOLUME", false/*ignorecase*/) == 0)
            {
                return (ParameterType.Volume);
            }

            if (String.Compare(str, "MATERIAL", false/*ignorecase*/) == 0)
            {
                return (ParameterType.Material);
            }

            return (ParameterType.Invalid);
        }

        /// <summary>
        /// Built lazily with the single category from mBuiltInCategory. When the category lookup
        /// fails it returns null and drops the empty set, so the next call tries again.
        /// </summary>
        public Autodesk.Revit.DB.CategorySet Categoryset
        {
            get
            {
                if (mCategorySet == null)
                {
                    Autodesk.Revit.DB.Category cat = null;
                    // Without a valid application no set is created and null is returned, so the
                    // next get tries again.
                    if (BrxContext.currentContext().isApplicationValid())
                    {
                        mCategorySet = BrxContext.currentContext().application().
                            Create.NewCategorySet();
                    }

                    if (mCategorySet == null)
                    {
                        return (null);
                    }

                    BrxCacheManager.instance().getCategory(mBuiltInCategory, ref cat);
                    if (cat == null)
                    {
                        mCategorySet = null;
                        return (null);
                    }

                    // Once built, the set is kept, so a later change of BuiltInCategory does not
                    // rebuild it.
                    mCategorySet.Insert(cat);
                }

                return (mCategorySet);
            }
        }
        /// <summary>
        /// Second sort key in the cmprVariableDefinitionProvider compare.
        /// </summary>
        public bool Visible
        {
            [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get 
            { 
                return (mbVisible); 
            }
            [param: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set    
            { 
                mbVisible = value; 
            }
        }
        public bool UserModifiable
        {
            [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get 
            { 
                return (mbUserModifiable); 
            }
            [param: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set 
            { 
                mbUserModifiable = value; 
            }
        }
        /// <summary>
        /// Third sort key in the cmprVariableDefinitionProvider compare.
        /// BrxParameterDefinitionArray.addParameterDefinition rejects Invalid here for definitions
        /// of exactly this type.
        /// </summary>
        public ParameterType Type
        {
            get 
            { 
                return (mType); 
            }
            set 
            { 
                mType = value; 
            }
        }
        /// <summary>
        /// Source of the single category that Categoryset inserts.
        /// BrxParameterDefinitionArray.addParameterDefinition rejects INVALID for definitions of
        /// exactly this type.
        /// </summary>
        public BuiltInCategory BuiltInCategory
        {
            get
            {
                return (mBuiltInCategory);
            }
            set 
            { 
                mBuiltInCategory = value; 
            }
        }
        public bool SetAsProjectParameter
        {
            [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            get 
            {
                return (mbSetAsProjectParameter);
            }
            [param: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
            set 
            { 
                mbSetAsProjectParameter = value; 
            }
        }
        public BuiltInParameterGroup RevitParameterGroup
        {
            get
            {
                return (mRevitParameterGroup);
            }
            set 
            { 
                mRevitParameterGroup = value; 
            }
        }

        /// <summary>
        /// Returns the flag object itself, so callers can set the per-culture bits that remove
        /// reads.
        /// </summary>
        public BrxBitFlag AlteredDefinition
        {
            get { return mAlteredDefinition; }
        }

        /// <summary>
        /// The setter logs and ignores an out-of-range culture, and ignores a null value. Any other
        /// value must be a boxed Guid, or the cast throws InvalidCastException. The getter returns
        /// the boxed slot value, or null for an out-of-range culture. IndexerName gives the indexer
        /// the compiled property name Guid.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Guid")]
        public System.ValueType this[Culture culture]
        {
            get
            {
                return getGuid(culture, true);
            }
            set
            {
                if (culture < Culture.kNeutral || 
                    (Int32)culture >= mGuids.Count)
                {
                    BrxUtil.dbgMessage ("Invalid project culture!");
                    return;
                }

                if (value == null)
                {
                    return;
                }

                Guid guid = (Guid)value;
                mGuids[(int)culture] = guid;
            }
        }

        /// <summary>
        /// Returns the stored Guid boxed as ValueType. Returns null when culture lies outside
        /// kNeutral up to the slot count minus one, logging only if bShowErrorMessage is set.
        /// </summary>
        protected System.ValueType getGuid(Culture culture, 
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
            bool bShowErrorMessage)
        {
            if (culture < Culture.kNeutral ||
                (Int32)culture >= mGuids.Count)
            {
                if (bShowErrorMessage)
                {
                    BrxUtil.dbgMessage("Invalid project culture!");
                }
                return null;
            }

            return mGuids[(int)culture];
        }

        public void oc()
        {
        }

        /////////////////////////////////////////////////////////////////////////////
        /// protected members
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(
            [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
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
                        base.Dispose(true);
                    }
                    finally
                    {
                        mAlteredDefinition.Dispose();
                    }
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    };
}
