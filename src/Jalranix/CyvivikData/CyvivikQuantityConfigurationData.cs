/*
 * Holds the field ids of one data type for each of the two supported building-book standards: slot
 * 0 for kInternational and slot 1 for kDeu. Fields are added through addField, which uses
 * getFieldArray to choose the slot. After all data is registered, the manager calls
 * checkQuantityData, which rebuilds each list so that only fields with a known definition remain.
 * The manager sets DataType when it registers the object.
 */
using Jalranix.BrxData;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Jalranix.CyvivikDataManagers;

namespace Jalranix.CyvivikData
{
    public class CyvivikQuantityConfigurationData
    {
        /// <summary>
        /// Stays kInvalid until the manager registers this object.
        /// </summary>
        protected DataType mDataType;
        /// <summary>
        /// The constructor creates exactly two entries, and getFieldArray's slot mapping depends on
        /// their order.
        /// </summary>
        protected readonly System.Collections.Generic.List<BrxIntArray> mFields = new System.Collections.Generic.List<BrxIntArray>();
        public CyvivikQuantityConfigurationData()
        {
            BrxIntArray ozfield = new BrxIntArray();

            mFields.Add(ozfield);

            BrxIntArray onfield = new BrxIntArray();

            mFields.Add(onfield);

            mDataType = DataType.kInvalid;
        }

        /// <summary>
        /// Returns eInvalidInput for any standard other than the two mapped ones. Duplicates are not
        /// rejected here.
        /// </summary>
        public ResultStatus addField(BuildingBookStandard standard, Fields field)
        {
            BrxIntArray fieldArray = getFieldArray(standard);

            if (null == fieldArray)
            {
                return ResultStatus.kInvalidInput;
            }

            fieldArray.Add((int)field);

            return ResultStatus.kOk;
        }

        /// <summary>
        /// kInternational maps to slot 0 and kDeu to slot 1. Any other standard, or a missing or
        /// null slot, gives null. The array returned is the stored one, so adding to it changes
        /// this object.
        /// </summary>
        public BrxIntArray getFieldArray(BuildingBookStandard standard)
        {
            int index;
            switch (standard)
            {
                case BuildingBookStandard.kInternational:
                    index = 0;
                    break;
                case BuildingBookStandard.kDeu:
                    index = 1;
                    break;
                default:
                    return null;
            }

            if (index < mFields.Count)
            {
                BrxIntArray fields = mFields[index];

                if (null != fields)
                {
                    return fields;
                }
            }

            return null;
        }

        /// <summary>
        /// For each standard's list, each field is paired with its definition's DataIndex, and
        /// fields with no definition are dropped. The list is then cleared and refilled with the
        /// field ids from those pairs, in whatever order BrxArray yields them. For example, a list
        /// of A, B and C where only B lacks a definition ends up holding A and C.
        /// </summary>
        public void checkQuantityData()
        {
            using (BrxArray objArray = new BrxArray())
            {
                BrxFieldsManager fieldsManager = BrxFieldsManager.instance();

                // Without a fields manager the method returns and leaves every list unchanged.
                if (null == fieldsManager)
                {
                    return;
                }

                for (int index = 0; index < mFields.Count; index++)
                {
                    BrxIntArray fieldArray = mFields[index];

                    if (null != fieldArray)
                    {
                        // objArray is shared by both lists, so it is emptied before each one is
                        // processed.
                        objArray.removeAll();

                        for (int subindex = 0; subindex < fieldArray.Count; subindex++)
                        {
                            Fields field = (Fields)fieldArray[subindex];

                            BrxFieldDefinitionData fieldDefinition = fieldsManager.getFieldDefinition(field);

                            if (null != fieldDefinition)
                            {
                                BrxIntIntId key = new BrxIntIntId(fieldDefinition.DataIndex, (int)field);

                                if (null != key)
                                {
                                    objArray.add(key);
                                }
                            }
                        }

                        fieldArray.Clear();

                        for (int subindex = 0; subindex < objArray.size(); subindex++)
                        {
                            BrxIntIntId key = objArray.getAt(subindex) as BrxIntIntId;

                            if (null != key)
                            {
                                fieldArray.Add(key.Id2);
                            }
                        }
                    }
                }
            }
        }

        public DataType DataType { get { return mDataType; } set { mDataType = value; } }
    }
}
