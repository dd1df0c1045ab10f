/*
 * Computes a parent quantity field from its child quantities and stores the result, with mType
 * choosing the formula. calculate sends the call to one of six calculate_ methods. Each one checks
 * the field definitions it needs and resolves the per-child ignore and data-type definitions
 * through getIgnoreAndDataType, or through getIgnore for kIgnore. It then loops over the
 * non-ignored children, adding value, count, sign or filter terms as its variant requires, and
 * writes the total. When the parent field is listed as user-modified, setCalculatedValue keeps the
 * parent's value and moves the difference into the main child. mdValue and mbValueNotSet hold the
 * outcome of the last call on the instance.
 */
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System;
using System.Runtime.InteropServices;

#region Namespace "Jalranix"

namespace Jalranix
{
    #region Namespace "BrxData"

    namespace BrxData
    {
        /// <summary>
        /// Instances can be shared: getFieldCalculationData returns the object stored on a field
        /// definition, so Value and ValueNotSet reflect whichever caller calculated last on that
        /// definition.
        /// </summary>
        public class BrxFieldCalculationData : System.IDisposable
        {
            /// <summary>
            /// Only the six members from 0 to 5 have a calculation in calculate. kNone and every
            /// member from kArea on fall through to kNotCompatible. kArea takes 6 because it
            /// follows kIgnore = 5, and each later member counts up from there, so inserting a
            /// member shifts the values after it.
            /// </summary>
            public enum EType
            {
                kNone = -1,
                kIgnoreSignCountFilter = 0,
                kIgnoreCountFilter = 1,
                kIgnoreSignCount = 2,
                kIgnoreSignValueExt = 3,
                kIgnoreCount = 4,
                kIgnore = 5,
                kArea,
                kBbiCurtainPanelArea,
                kCalcFields,
                kCircumference,
                kMultiply,
                kNoForce,
                kNumericalQuantity,
                kNumericalQuantityExt,
                kRelatedMinMax,
                kSideArea,
                kSimpleMinMax,
                kSum,
                kSumOfSide,
                kSurface,
                kVolume
            }

            /// <summary>
            /// Set to true by calculate_IgnoreCountFilter and calculate_IgnoreSignValueExt when a
            /// counted child reports kParameterHasNoValue for its value field and the parent is not
            /// overridden. Those two methods clear it at their start and after writing the parent.
            /// The other calculations never change it.
            /// </summary>
            protected bool mbValueNotSet;
            /// <summary>
            /// Selects the calculation run by calculate and decides the result of
            /// isChildMainToParentNetSyncronized; starts as kNone.
            /// </summary>
            protected BrxFieldCalculationData.EType mType;
            /// <summary>
            /// Child bool field that, when it reads successfully, decides whether a child takes
            /// part in the filtered sums; a failed read leaves the child counted.
            /// </summary>
            protected BrxFieldDefinitionData mChildCalculationFilterFieldDefinitionData;
            /// <summary>
            /// Child integer field multiplied into each child's value by the Count variants.
            /// </summary>
            protected BrxFieldDefinitionData mChildCountFieldDefinitionData;
            /// <summary>
            /// Child numeric field summed into the parent; with an override, the main child's copy
            /// of this field receives the remainder.
            /// </summary>
            protected BrxFieldDefinitionData mChildFieldDefinitionData;
            /// <summary>
            /// Child bool field giving the sign of a child's term: true adds the value, false
            /// subtracts it.
            /// </summary>
            protected BrxFieldDefinitionData mChildSignFieldDefinitionData;
            /// <summary>
            /// Target field. Its DataIndex receives the result, and its DataField is looked up in
            /// ModifiedFields to detect an override. kIgnore also reads each child's value at this
            /// same DataIndex.
            /// </summary>
            protected BrxFieldDefinitionData mParentFieldDefinitionData;
            /// <summary>
            /// Running total during a calculation. After setCalculatedValue takes the override
            /// branch it holds the parent's overriding value instead of the sum.
            /// </summary>
            protected double mdValue;

            /// <summary>
            /// Leaves every definition null, so calculate returns kNotCompatible for any type until
            /// ParentFieldDefinitionData and the definitions the chosen type needs have been
            /// assigned.
            /// </summary>
            public BrxFieldCalculationData()
            {
                this.mParentFieldDefinitionData = null;
                this.mChildFieldDefinitionData = null;
                this.mChildSignFieldDefinitionData = null;
                this.mChildCountFieldDefinitionData = null;
                this.mChildCalculationFilterFieldDefinitionData = null;
                this.mdValue = 0.0;
                this.mType = BrxFieldCalculationData.EType.kNone;
                this.mbValueNotSet = false;
            }

            /// <summary>
            /// Holds no work; Dispose(true) calls it.
            /// </summary>
            private void releaseResources()
            {
            }

            public BrxFieldDefinitionData ChildCalculationFilterFieldDefinitionData
            {
                get
                {
                    return this.mChildCalculationFilterFieldDefinitionData;
                }

                set
                {
                    this.mChildCalculationFilterFieldDefinitionData = value;
                }
            }

            public BrxFieldDefinitionData ChildCountFieldDefinitionData
            {
                get
                {
                    return this.mChildCountFieldDefinitionData;
                }

                set
                {
                    this.mChildCountFieldDefinitionData = value;
                }
            }

            public BrxFieldDefinitionData ChildFieldDefinitionData
            {
                get
                {
                    return this.mChildFieldDefinitionData;
                }

                set
                {
                    this.mChildFieldDefinitionData = value;
                }
            }

            public BrxFieldDefinitionData ChildSignFieldDefinitionData
            {
                get
                {
                    return this.mChildSignFieldDefinitionData;
                }

                set
                {
                    this.mChildSignFieldDefinitionData = value;
                }
            }

            public BrxFieldDefinitionData ParentFieldDefinitionData
            {
                get
                {
                    return this.mParentFieldDefinitionData;
                }

                set
                {
                    this.mParentFieldDefinitionData = value;
                }
            }

            public BrxFieldCalculationData.EType Type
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

            /// <summary>
            /// Each calculation that gets past its checks resets this to 0 before summing, so a
            /// value set from outside only lasts until the next such calculation.
            /// </summary>
            public double Value
            {
                get
                {
                    return this.mdValue;
                }

                set
                {
                    this.mdValue = value;
                }
            }

            /// <summary>
            /// MarshalAs U1 makes the bool a single byte when marshalled to unmanaged code. After
            /// calculate_IgnoreCountFilter or calculate_IgnoreSignValueExt, true means the parent
            /// was left unwritten because a child value was missing.
            /// </summary>
            public bool ValueNotSet
            {
                [return: MarshalAs(UnmanagedType.U1)] get
                {
                    return this.mbValueNotSet;
                }
                [param: MarshalAs(UnmanagedType.U1)] set
                {
                    this.mbValueNotSet = value;
                }
            }

            /// <summary>
            /// childDataArray may be null; the helpers then fetch the children from quantityData.
            /// The status of the chosen helper is returned unchanged, so kEmptyArray or
            /// kNullReference from getIgnoreAndDataType or getIgnore reach the caller as they are.
            /// </summary>
            public ResultStatus calculate(BrxQuantityData quantityData, BrxQuantityDataArray childDataArray, BrxPropertiesContext context)
            {
                switch (this.mType)
                {
                    case BrxFieldCalculationData.EType.kIgnoreSignCountFilter:
                        return this.calculate_IgnoreSignCountFilter(quantityData, childDataArray, context);

                    case BrxFieldCalculationData.EType.kIgnoreCountFilter:
                        return this.calculate_IgnoreCountFilter(quantityData, childDataArray, context);

                    case BrxFieldCalculationData.EType.kIgnoreSignCount:
                        return this.calculate_IgnoreSignCount(quantityData, childDataArray, context);

                    case BrxFieldCalculationData.EType.kIgnoreSignValueExt:
                        return this.calculate_IgnoreSignValueExt(quantityData, childDataArray, context);

                    case BrxFieldCalculationData.EType.kIgnoreCount:
                        return this.calculate_IgnoreCount(quantityData, childDataArray, context);

                    case BrxFieldCalculationData.EType.kIgnore:
                        return this.calculate_Ignore(quantityData, childDataArray, context);
                }
                // Reached for kNone and every type from kArea on, without touching mdValue or any
                // field.
                return ResultStatus.kNotCompatible;
            }

            /// <summary>
            /// True for every type except kIgnore, kNone included. kIgnore is the one dispatched
            /// calculation that writes the parent directly and never moves an override into the
            /// main child through setCalculatedValue.
            /// </summary>
            [return: MarshalAs(UnmanagedType.U1)]
            public bool isChildMainToParentNetSyncronized()
            {
                return this.mType != BrxFieldCalculationData.EType.kIgnore;
            }

            /// <summary>
            /// Looks up the definition for dataField through the BrxFieldsManager singleton. If it
            /// exists and carries calculation data, that shared object is returned and type is
            /// ignored. Otherwise a new object with only mType set is returned, and its null
            /// definitions make calculate return kNotCompatible until they are filled in.
            /// </summary>
            public static BrxFieldCalculationData getFieldCalculationData(Fields dataField, BrxFieldCalculationData.EType type)
            {
                BrxFieldCalculationData result;
                BrxFieldDefinitionData brxFieldDefinitionData = null;
                if (BrxFieldsManager.instance().checkFieldDefinition(dataField, ref brxFieldDefinitionData) == ResultStatus.kOk && brxFieldDefinitionData != null && brxFieldDefinitionData.FieldCalculationData != null)
                {
                    result = brxFieldDefinitionData.FieldCalculationData;
                }
                else
                {
                    result = new BrxFieldCalculationData
                    {
                        mType = type
                    };
                }
                return result;
            }

            /// <summary>
            /// Sums sign × value × count over the non-ignored children whose filter allows them.
            /// Example: a child with value 2.5, sign true and count 2, plus one with value 1.0,
            /// sign false and count 3, give 5 − 3 = 2. All five definitions must be set; a null one
            /// returns kNotCompatible before any child is read.
            /// </summary>
            protected ResultStatus calculate_IgnoreSignCountFilter(BrxQuantityData quantityData, BrxQuantityDataArray childDataArray, BrxPropertiesContext context)
            {
                ResultStatus result;
                if (this.mParentFieldDefinitionData == null || this.mChildFieldDefinitionData == null || this.mChildSignFieldDefinitionData == null || this.mChildCountFieldDefinitionData == null || this.mChildCalculationFilterFieldDefinitionData == null)
                {
                    result = ResultStatus.kNotCompatible;
                }
                else
                {
                    BrxFieldDefinitionData childIgnoreFieldDefinitionData = null;
                    BrxFieldDefinitionData childDataTypeFieldDefinitionData = null;
                    int nMainChildDataIdValue = -1;
                    result = this.getIgnoreAndDataType(quantityData, ref childDataArray, ref childIgnoreFieldDefinitionData, ref childDataTypeFieldDefinitionData, ref nMainChildDataIdValue);
                    if (result == ResultStatus.kOk)
                    {
                        this.mdValue = 0.0;
                        int nModifiedIndex = 0;
                        // An override exists when the parent's DataField appears in
                        // quantityData.ModifiedFields, searched from index 0.
                        bool bIsFieldOverride = quantityData.ModifiedFields.find((int)this.mParentFieldDefinitionData.DataField, 0, ref nModifiedIndex);
                        BrxQuantityData mainChildData = null;
                        bool bFlag = true;
                        bool bFilter = true;
                        int nDataIdValue = 0;
                        int nCount = 0;
                        double dChildValue = 0.0;
                        int nSize = childDataArray.size();
                        for (int i = 0; i < nSize; i++)
                        {
                            // Entries that are not BrxQuantityData are skipped silently.
                            BrxQuantityData childData = childDataArray.getAt(i) as BrxQuantityData;
                            if (childData != null)
                            {
                                childData.getFieldValue(childIgnoreFieldDefinitionData.DataIndex, ref bFlag);
                                if (!bFlag)
                                {
                                    childData.getFieldValue(childDataTypeFieldDefinitionData.DataIndex, ref nDataIdValue);
                                    // The last non-ignored child whose data type equals the main
                                    // id becomes mainChildData; setCalculatedValue adjusts only
                                    // that child.
                                    if (nDataIdValue == nMainChildDataIdValue)
                                    {
                                        mainChildData = childData;
                                    }
                                    childData.getFieldValue(this.mChildFieldDefinitionData.DataIndex, ref dChildValue);
                                    childData.getFieldValue(this.mChildSignFieldDefinitionData.DataIndex, ref bFlag);
                                    childData.getFieldValue(this.mChildCountFieldDefinitionData.DataIndex, ref nCount);
                                    bool bUseValue = true;
                                    // A failed filter read leaves bUseValue true, so children
                                    // without a filter field are counted.
                                    if (childData.getFieldValue(this.mChildCalculationFilterFieldDefinitionData.DataIndex, ref bFilter) == ResultStatus.kOk)
                                    {
                                        bUseValue = bFilter;
                                    }
                                    // With an override, every child carrying the main id is left
                                    // out of the sum, because setCalculatedValue then sets the
                                    // main child to whatever makes the total equal the override.
                                    if (!bIsFieldOverride || nDataIdValue != nMainChildDataIdValue)
                                    {
                                        if (bUseValue)
                                        {
                                            double dSign = bFlag ? 1.0 : -1.0;
                                            this.mdValue += dSign * dChildValue * nCount;
                                        }
                                    }
                                }
                            }
                        }
                        // With an override but no non-ignored child having the main id,
                        // mainChildData is null, so the sum is written to the parent and replaces
                        // the override.
                        result = this.setCalculatedValue(bIsFieldOverride, mainChildData, quantityData, context);
                    }
                }
                return result;
            }

            /// <summary>
            /// Sums count × value over the non-ignored, filter-allowed children, with no sign.
            /// Child values are read with getFieldValueExt, so a missing value can be told apart
            /// from zero. Example: counts 2 and 3 with values 1.5 and 4 give 3 + 12 = 15.
            /// </summary>
            protected ResultStatus calculate_IgnoreCountFilter(BrxQuantityData quantityData, BrxQuantityDataArray childDataArray, BrxPropertiesContext context)
            {
                ResultStatus result;
                if (this.mParentFieldDefinitionData == null || this.mChildFieldDefinitionData == null || this.mChildCountFieldDefinitionData == null || this.mChildCalculationFilterFieldDefinitionData == null)
                {
                    result = ResultStatus.kNotCompatible;
                }
                else
                {
                    BrxFieldDefinitionData childIgnoreFieldDefinitionData = null;
                    BrxFieldDefinitionData childDataTypeFieldDefinitionData = null;
                    int nMainChildDataIdValue = -1;
                    result = this.getIgnoreAndDataType(quantityData, ref childDataArray, ref childIgnoreFieldDefinitionData, ref childDataTypeFieldDefinitionData, ref nMainChildDataIdValue);
                    if (result == ResultStatus.kOk)
                    {
                        this.mdValue = 0.0;
                        // Cleared here so that only this call's children decide whether the parent
                        // write below is skipped.
                        this.mbValueNotSet = false;
                        int nModifiedIndex = 0;
                        bool bIsFieldOverride = quantityData.ModifiedFields.find((int)this.mParentFieldDefinitionData.DataField, 0, ref nModifiedIndex);
                        BrxQuantityData mainChildData = null;
                        bool bIgnore = false;
                        bool bFilter = true;
                        int nDataIdValue = 0;
                        int nCount = 0;
                        double dChildValue = 0.0;
                        int nSize = childDataArray.size();
                        for (int i = 0; i < nSize; i++)
                        {
                            BrxQuantityData childData = childDataArray.getAt(i) as BrxQuantityData;
                            if (childData != null)
                            {
                                // result is overwritten by the reads in this loop. If the parent
                                // write is skipped, the method returns the status of the last such
                                // read rather than one from setCalculatedValue.
                                result = childData.getFieldValue(childIgnoreFieldDefinitionData.DataIndex, ref bIgnore);
                                if (!bIgnore)
                                {
                                    childData.getFieldValue(childDataTypeFieldDefinitionData.DataIndex, ref nDataIdValue);
                                    if (nDataIdValue == nMainChildDataIdValue)
                                    {
                                        mainChildData = childData;
                                    }
                                    bool bUseValue = true;
                                    // Under an override, a missing value neither sets the flag nor
                                    // removes the child from the sum.
                                    if (childData.getFieldValueExt(this.mChildFieldDefinitionData.DataIndex, ref dChildValue) == ResultStatus.kParameterHasNoValue && !bIsFieldOverride)
                                    {
                                        this.mbValueNotSet = true;
                                        bUseValue = false;
                                    }
                                    childData.getFieldValue(this.mChildCountFieldDefinitionData.DataIndex, ref nCount);
                                    result = childData.getFieldValue(this.mChildCalculationFilterFieldDefinitionData.DataIndex, ref bFilter);
                                    if (result == ResultStatus.kOk)
                                    {
                                        // A successful filter read can only turn bUseValue off; a
                                        // child already dropped for a missing value stays dropped.
                                        bUseValue = bUseValue && bFilter;
                                    }
                                    if (!bIsFieldOverride || nDataIdValue != nMainChildDataIdValue)
                                    {
                                        if (bUseValue)
                                        {
                                            this.mdValue += nCount * dChildValue;
                                        }
                                    }
                                }
                            }
                        }
                        // The parent is left unwritten only when the total is below 1E-07 and some
                        // child had no data. A positive total is written even though a child was
                        // missing. mbValueNotSet stays true after a skip until the next call on
                        // this object clears it.
                        if (!(this.mdValue < 1E-07) || !this.mbValueNotSet)
                        {
                            result = this.setCalculatedValue(bIsFieldOverride, mainChildData, quantityData, context);
                            // Cleared after a write, so ValueNotSet is true afterwards only when
                            // the write was skipped.
                            this.mbValueNotSet = false;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// The same signed sum as calculate_IgnoreSignCountFilter but with no filter field, so
            /// every non-ignored child counts. Values are read with getFieldValue, so a missing
            /// value never stops the parent write and mbValueNotSet is left as it was.
            /// </summary>
            protected ResultStatus calculate_IgnoreSignCount(BrxQuantityData quantityData, BrxQuantityDataArray childDataArray, BrxPropertiesContext context)
            {
                ResultStatus result;
                if (this.mParentFieldDefinitionData == null || this.mChildFieldDefinitionData == null || this.mChildSignFieldDefinitionData == null || this.mChildCountFieldDefinitionData == null)
                {
                    result = ResultStatus.kNotCompatible;
                }
                else
                {
                    BrxFieldDefinitionData childIgnoreFieldDefinitionData = null;
                    BrxFieldDefinitionData childDataTypeFieldDefinitionData = null;
                    int nMainChildDataIdValue = -1;
                    result = this.getIgnoreAndDataType(quantityData, ref childDataArray, ref childIgnoreFieldDefinitionData, ref childDataTypeFieldDefinitionData, ref nMainChildDataIdValue);
                    if (result == ResultStatus.kOk)
                    {
                        this.mdValue = 0.0;
                        int nModifiedIndex = 0;
                        bool bIsFieldOverride = quantityData.ModifiedFields.find((int)this.mParentFieldDefinitionData.DataField, 0, ref nModifiedIndex);
                        BrxQuantityData mainChildData = null;
                        bool bFlag = true;
                        int nDataIdValue = 0;
                        int nCount = 0;
                        double dChildValue = 0.0;
                        int nSize = childDataArray.size();
                        for (int i = 0; i < nSize; i++)
                        {
                            BrxQuantityData childData = childDataArray.getAt(i) as BrxQuantityData;
                            if (childData != null)
                            {
                                childData.getFieldValue(childIgnoreFieldDefinitionData.DataIndex, ref bFlag);
                                if (!bFlag)
                                {
                                    childData.getFieldValue(childDataTypeFieldDefinitionData.DataIndex, ref nDataIdValue);
                                    if (nDataIdValue == nMainChildDataIdValue)
                                    {
                                        mainChildData = childData;
                                    }
                                    childData.getFieldValue(this.mChildFieldDefinitionData.DataIndex, ref dChildValue);
                                    childData.getFieldValue(this.mChildSignFieldDefinitionData.DataIndex, ref bFlag);
                                    childData.getFieldValue(this.mChildCountFieldDefinitionData.DataIndex, ref nCount);
                                    // Main-id children are skipped only when the parent is
                                    // overridden; otherwise they are summed like any other child.
                                    if (!bIsFieldOverride || nDataIdValue != nMainChildDataIdValue)
                                    {
                                        double dSign = bFlag ? 1.0 : -1.0;
                                        this.mdValue += dSign * dChildValue * nCount;
                                    }
                                }
                            }
                        }
                        result = this.setCalculatedValue(bIsFieldOverride, mainChildData, quantityData, context);
                    }
                }
                return result;
            }

            /// <summary>
            /// Signed sum of child values with no count factor and no filter: sign true adds, false
            /// subtracts. Like calculate_IgnoreCountFilter, it uses getFieldValueExt to detect
            /// children with no value and may leave the parent unwritten.
            /// </summary>
            protected ResultStatus calculate_IgnoreSignValueExt(BrxQuantityData quantityData, BrxQuantityDataArray childDataArray, BrxPropertiesContext context)
            {
                ResultStatus result;
                if (this.mParentFieldDefinitionData == null || this.mChildFieldDefinitionData == null || this.mChildSignFieldDefinitionData == null)
                {
                    result = ResultStatus.kNotCompatible;
                }
                else
                {
                    BrxFieldDefinitionData childIgnoreFieldDefinitionData = null;
                    BrxFieldDefinitionData childDataTypeFieldDefinitionData = null;
                    int nMainChildDataIdValue = -1;
                    result = this.getIgnoreAndDataType(quantityData, ref childDataArray, ref childIgnoreFieldDefinitionData, ref childDataTypeFieldDefinitionData, ref nMainChildDataIdValue);
                    if (result == ResultStatus.kOk)
                    {
                        this.mdValue = 0.0;
                        this.mbValueNotSet = false;
                        int nModifiedIndex = 0;
                        bool bIsFieldOverride = quantityData.ModifiedFields.find((int)this.mParentFieldDefinitionData.DataField, 0, ref nModifiedIndex);
                        BrxQuantityData mainChildData = null;
                        bool bFlag = true;
                        int nDataIdValue = 0;
                        double dChildValue = 0.0;
                        int nSize = childDataArray.size();
                        for (int i = 0; i < nSize; i++)
                        {
                            BrxQuantityData childData = childDataArray.getAt(i) as BrxQuantityData;
                            if (childData != null)
                            {
                                result = childData.getFieldValue(childIgnoreFieldDefinitionData.DataIndex, ref bFlag);
                                if (!bFlag)
                                {
                                    childData.getFieldValue(childDataTypeFieldDefinitionData.DataIndex, ref nDataIdValue);
                                    if (nDataIdValue == nMainChildDataIdValue)
                                    {
                                        mainChildData = childData;
                                    }
                                    bool bUseValue = true;
                                    if (childData.getFieldValueExt(this.mChildFieldDefinitionData.DataIndex, ref dChildValue) == ResultStatus.kParameterHasNoValue && !bIsFieldOverride)
                                    {
                                        this.mbValueNotSet = true;
                                        bUseValue = false;
                                    }
                                    // The sign is read even for a child dropped for a missing
                                    // value; it matters only when bUseValue is true.
                                    result = childData.getFieldValue(this.mChildSignFieldDefinitionData.DataIndex, ref bFlag);
                                    if (!bIsFieldOverride || nDataIdValue != nMainChildDataIdValue)
                                    {
                                        if (bUseValue)
                                        {
                                            double dSign = bFlag ? 1.0 : -1.0;
                                            this.mdValue += dSign * dChildValue;
                                        }
                                    }
                                }
                            }
                        }
                        // Because the total is signed, a negative sum also falls below 1E-07.
                        // Example: a child with value 3 and sign false plus a child with no value
                        // gives −3, so the parent keeps its old value and ValueNotSet stays true.
                        if (!(this.mdValue < 1E-07) || !this.mbValueNotSet)
                        {
                            result = this.setCalculatedValue(bIsFieldOverride, mainChildData, quantityData, context);
                            this.mbValueNotSet = false;
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Unsigned sum of count × value over the non-ignored children. With no filter and
            /// plain getFieldValue reads, the parent is written whenever the checks pass. Example:
            /// counts 4 and 0 with values 2 and 9 give 8.
            /// </summary>
            protected ResultStatus calculate_IgnoreCount(BrxQuantityData quantityData, BrxQuantityDataArray childDataArray, BrxPropertiesContext context)
            {
                ResultStatus result;
                if (this.mParentFieldDefinitionData == null || this.mChildFieldDefinitionData == null || this.mChildCountFieldDefinitionData == null)
                {
                    result = ResultStatus.kNotCompatible;
                }
                else
                {
                    BrxFieldDefinitionData childIgnoreFieldDefinitionData = null;
                    BrxFieldDefinitionData childDataTypeFieldDefinitionData = null;
                    int nMainChildDataIdValue = -1;
                    result = this.getIgnoreAndDataType(quantityData, ref childDataArray, ref childIgnoreFieldDefinitionData, ref childDataTypeFieldDefinitionData, ref nMainChildDataIdValue);
                    if (result == ResultStatus.kOk)
                    {
                        this.mdValue = 0.0;
                        int nModifiedIndex = 0;
                        bool bIsFieldOverride = quantityData.ModifiedFields.find((int)this.mParentFieldDefinitionData.DataField, 0, ref nModifiedIndex);
                        BrxQuantityData mainChildData = null;
                        bool bIgnore = false;
                        int nDataIdValue = 0;
                        int nCount = 0;
                        double dChildValue = 0.0;
                        int nSize = childDataArray.size();
                        for (int i = 0; i < nSize; i++)
                        {
                            BrxQuantityData childData = childDataArray.getAt(i) as BrxQuantityData;
                            if (childData != null)
                            {
                                childData.getFieldValue(childIgnoreFieldDefinitionData.DataIndex, ref bIgnore);
                                if (!bIgnore)
                                {
                                    childData.getFieldValue(childDataTypeFieldDefinitionData.DataIndex, ref nDataIdValue);
                                    if (nDataIdValue == nMainChildDataIdValue)
                                    {
                                        mainChildData = childData;
                                    }
                                    childData.getFieldValue(this.mChildFieldDefinitionData.DataIndex, ref dChildValue);
                                    childData.getFieldValue(this.mChildCountFieldDefinitionData.DataIndex, ref nCount);
                                    if (!bIsFieldOverride || nDataIdValue != nMainChildDataIdValue)
                                    {
                                        this.mdValue += nCount * dChildValue;
                                    }
                                }
                            }
                        }
                        result = this.setCalculatedValue(bIsFieldOverride, mainChildData, quantityData, context);
                    }
                }
                return result;
            }

            /// <summary>
            /// Sums, over the children not marked ignored, each child's value stored at the
            /// parent's own DataIndex. The value is multiplied by the child's count when
            /// ComponentCountIndex is 0 or more. Example: values 2 and 3 with counts 4 and 1 give
            /// 11; with ComponentCountIndex −1 the same children give 5. The result goes straight
            /// to the parent, with no override handling.
            /// </summary>
            protected ResultStatus calculate_Ignore(BrxQuantityData quantityData, BrxQuantityDataArray childDataArray, BrxPropertiesContext context)
            {
                ResultStatus result;
                if (this.mParentFieldDefinitionData == null)
                {
                    result = ResultStatus.kNotCompatible;
                }
                else
                {
                    BrxFieldDefinitionData brxFieldDefinitionData = null;
                    // The ignore definition comes from the parent definition's UiGroupData, not
                    // from the first child's group as in the other variants.
                    ResultStatus ignore = this.getIgnore(quantityData, ref childDataArray, ref brxFieldDefinitionData);
                    if (ignore != ResultStatus.kOk)
                    {
                        result = ignore;
                    }
                    else
                    {
                        this.mdValue = 0.0;
                        bool bIgnore = false;
                        int nCount = 1;
                        double value = 0.0;
                        int nSize = childDataArray.size();
                        for (int i = 0; i < nSize; i++)
                        {
                            BrxQuantityData brxQuantityData = childDataArray.getAt(i) as BrxQuantityData;
                            if (brxQuantityData != null)
                            {
                                brxQuantityData.getFieldValue(brxFieldDefinitionData.DataIndex, ref bIgnore);
                                if (!bIgnore)
                                {
                                    brxQuantityData.getFieldValue(this.mParentFieldDefinitionData.DataIndex, ref value);
                                    if (this.mParentFieldDefinitionData.ComponentCountIndex >= 0)
                                    {
                                        brxQuantityData.getFieldValue(this.mParentFieldDefinitionData.ComponentCountIndex, ref nCount);
                                        value = nCount * value;
                                    }
                                    this.mdValue += value;
                                }
                            }
                        }
                        // Returns the status of this write; the statuses of the reads in the loop
                        // are discarded.
                        result = quantityData.setFieldValue(this.mParentFieldDefinitionData.DataIndex, this.mdValue);
                    }
                }
                return result;
            }

            /// <summary>
            /// Resolves, from the first child's BrxFieldDefinitionGroupData, the definitions of the
            /// child ignore and data-type fields and the main data id. The calculate_ methods apply
            /// these definitions to every child, so all children are read with that group's layout.
            /// Returns kOk only when all three are found.
            /// </summary>
            protected ResultStatus getIgnoreAndDataType(BrxQuantityData quantityData, ref BrxQuantityDataArray childDataArray, ref BrxFieldDefinitionData childIgnoreFieldDefinitionData, ref BrxFieldDefinitionData childDataTypeFieldDefinitionData, ref int nMainChildDataIdValue)
            {
                ResultStatus result;
                if (quantityData == null)
                {
                    result = ResultStatus.kNullReference;
                }
                else
                {
                    // The array is passed by ref, so the calling calculate_ method loops over the
                    // array fetched here.
                    if (childDataArray == null)
                    {
                        quantityData.getChildDataArray(ref childDataArray);
                    }
                    if (childDataArray == null)
                    {
                        result = ResultStatus.kNullReference;
                    }
                    else if (childDataArray.size() == 0)
                    {
                        // An empty array yields kEmptyArray, so the calculate_ methods neither
                        // reset mdValue nor write the parent when there are no children.
                        result = ResultStatus.kEmptyArray;
                    }
                    else
                    {
                        BrxQuantityData brxQuantityData = childDataArray.getAt(0) as BrxQuantityData;
                        if (brxQuantityData == null)
                        {
                            result = ResultStatus.kNullReference;
                        }
                        else
                        {
                            BrxFieldDefinitionGroupData fieldDefinitionGroupData = brxQuantityData.FieldDefinitionGroupData;
                            if (fieldDefinitionGroupData == null)
                            {
                                // Failures are reported through BrxUtil.dbgMessage and the
                                // returned status, not through exceptions.
                                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldCalculationData::calculate, child data childFieldDefinitionGroupData not set!");
                                result = ResultStatus.kNotCompatible;
                            }
                            else
                            {
                                childIgnoreFieldDefinitionData = fieldDefinitionGroupData.IgnoreFieldDefinitionData;
                                if (childIgnoreFieldDefinitionData == null)
                                {
                                    BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldCalculationData::calculate, child data IgnoreFieldDefinitionData not set!");
                                    // A missing ignore definition gives kNotFound; every other
                                    // missing piece in this method gives kNotCompatible.
                                    result = ResultStatus.kNotFound;
                                }
                                else
                                {
                                    childDataTypeFieldDefinitionData = fieldDefinitionGroupData.ChildDataTypeFieldDefinitionData;
                                    if (childDataTypeFieldDefinitionData == null)
                                    {
                                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldCalculationData::calculate, child data ChildDataTypeFieldDefinitionData not set!");
                                        result = ResultStatus.kNotCompatible;
                                    }
                                    else if (childDataTypeFieldDefinitionData.MainDataIdValue == null)
                                    {
                                        BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldCalculationData::calculate, child data MainDataIdValue not set!");
                                        result = ResultStatus.kNotCompatible;
                                    }
                                    else
                                    {
                                        // MainDataIdValue must be a boxed int exactly. A boxed
                                        // long, a short or a string gives kNotCompatible and
                                        // leaves nMainChildDataIdValue at the caller's value.
                                        if (childDataTypeFieldDefinitionData.MainDataIdValue.GetType() == typeof(int))
                                        {
                                            nMainChildDataIdValue = (int)childDataTypeFieldDefinitionData.MainDataIdValue;
                                            result = ResultStatus.kOk;
                                        }
                                        else
                                        {
                                            result = ResultStatus.kNotCompatible;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Lighter variant for calculate_Ignore. It fetches the children the same way, but
            /// takes the ignore definition from the parent definition's UiGroupData and needs no
            /// data type or main id. It reads mParentFieldDefinitionData without a null check,
            /// relying on calculate_Ignore having tested it first.
            /// </summary>
            protected ResultStatus getIgnore(BrxQuantityData quantityData, ref BrxQuantityDataArray childDataArray, ref BrxFieldDefinitionData ignoreFieldDefinitionData)
            {
                ResultStatus result;
                if (quantityData == null)
                {
                    result = ResultStatus.kNullReference;
                }
                else
                {
                    if (childDataArray == null)
                    {
                        quantityData.getChildDataArray(ref childDataArray);
                    }
                    if (childDataArray == null)
                    {
                        result = ResultStatus.kNullReference;
                    }
                    else if (childDataArray.size() == 0)
                    {
                        result = ResultStatus.kEmptyArray;
                    }
                    else
                    {
                        BrxFieldDefinitionGroupData uiGroupData = this.mParentFieldDefinitionData.UiGroupData;
                        if (uiGroupData == null)
                        {
                            BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldCalculationData::calculate, data fieldDefinitionGroupData not set!");
                            result = ResultStatus.kNotCompatible;
                        }
                        else
                        {
                            ignoreFieldDefinitionData = uiGroupData.IgnoreFieldDefinitionData;
                            if (ignoreFieldDefinitionData == null)
                            {
                                BrxUtil.dbgMessage("Jalranix ERROR, BrxFieldCalculationData::calculate, data IgnoreFieldDefinitionData not set!");
                                result = ResultStatus.kNotFound;
                            }
                            else
                            {
                                result = ResultStatus.kOk;
                            }
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// With an override and a main child, the parent keeps its overriding value and the
            /// main child absorbs the difference. Example: a parent of 10 and a sum of 7 over the
            /// other children set the main child's value field to 3 and mdValue to 10. Otherwise
            /// the computed sum is written to the parent.
            /// </summary>
            protected ResultStatus setCalculatedValue([MarshalAs(UnmanagedType.U1)] bool bIsFieldOverride, BrxQuantityData mainChildData, BrxQuantityData quantityData, BrxPropertiesContext context)
            {
                ResultStatus result;
                if (bIsFieldOverride && mainChildData != null)
                {
                    BrxIntInfoSortedArray brxIntInfoSortedArray = null;
                    double fieldValue = 0.0;
                    // The backup array is optional. With no context, properties or editor, the
                    // adjustment still happens but no original value is recorded.
                    if (context != null && context.Properties != null && context.Properties.DataPropertyEditor != null)
                    {
                        brxIntInfoSortedArray = context.Properties.DataPropertyEditor.getPropertyValueBackupArray();
                    }
                    if (brxIntInfoSortedArray != null)
                    {
                        // getDataId(-1) must return a boxed int for a backup to be recorded; any
                        // other result skips only the backup.
                        object dataId = mainChildData.getDataId(-1);
                        if (dataId != null && dataId.GetType() == typeof(int))
                        {
                            int intDataId = (int)dataId;
                            // The main child's value is recorded under its data id and field only
                            // when no entry exists yet, so repeated recalculations keep the value
                            // from before the first adjustment.
                            if (brxIntInfoSortedArray.getAt_IntInfoSortedArray(intDataId, (int)this.mChildFieldDefinitionData.DataField) == null)
                            {
                                mainChildData.getFieldValue(this.mChildFieldDefinitionData.DataIndex, ref fieldValue);
                                brxIntInfoSortedArray.insertSorted_IntInfoSortedArray(intDataId, (int)this.mChildFieldDefinitionData.DataField, fieldValue);
                            }
                        }
                    }
                    // fieldValue is reused: whatever the backup step read is replaced by the
                    // parent's current value, which is the override.
                    quantityData.getFieldValue(this.mParentFieldDefinitionData.DataIndex, ref fieldValue);
                    result = mainChildData.setFieldValue(this.mChildFieldDefinitionData.DataIndex, fieldValue - this.mdValue);
                    // The branch returns the status of setting the main child; the parent field
                    // itself is not written here.
                    this.mdValue = fieldValue;
                }
                else
                {
                    result = quantityData.setFieldValue(this.mParentFieldDefinitionData.DataIndex, this.mdValue);
                }
                return result;
            }

            /// <summary>
            /// With bDisposing true it runs releaseResources, which holds no work; with false it
            /// only keeps this object reachable up to this point.
            /// </summary>
            protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool bDisposing)
            {
                if (bDisposing)
                {
                    this.releaseResources();
                }
                else
                {
                    System.GC.KeepAlive(this);
                }
            }

            /// <summary>
            /// Finalization is suppressed once disposal has run.
            /// </summary>
            public void Dispose()
            {
                this.Dispose(true);
                System.GC.SuppressFinalize(this);
            }
        }
    }

    #endregion
}

#endregion
