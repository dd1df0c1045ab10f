/*
 * Holds one room area range for a German floor-area data set and moves it between this object and
 * the CFA and GFA property dialogs. createProperties builds a property group holding a sector list
 * with the choices a, b and c. setDataToDialog writes the current range into that list as text,
 * and getDataFromDialog reads the chosen text back into the range. Both of those find the group by
 * the name createProperties gave it, so createProperties must run first. A throwaway
 * DrxFloorAreaCFAData instance supplies the property names and the read-only flag, and
 * importParameter sets the range with no dialog at all.
 */
using System;
using System.Linq;

using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxData.DrxProperties;

namespace Jalranix.DrxData.DrxDeu
{
    /// <summary>
    /// The Guid attribute fixes the value Type.GUID reports for this class, so it stays the same
    /// across builds.
    /// </summary>
    [System.Runtime.InteropServices.Guid("B64F3747-56F6-415e-9CC6-DD295F40848F")]
    public class DrxDeuFloorAreaCFAData : DrxCustomData
    {
        /// <summary>
        /// The only state of the object; it starts as kRangeA and is changed by the Range setter,
        /// getDataFromDialog and importParameter.
        /// </summary>
        private RoomAreaRange mRange;

        #region Construction Destruction

        /// <summary>
        /// Shared instance made when the type is first used; createNew returns fresh objects and
        /// does not copy its range.
        /// </summary>
        public static DrxDeuFloorAreaCFAData mDefaultData = new DrxDeuFloorAreaCFAData();

        public DrxDeuFloorAreaCFAData()
            : base()
        {
            mRange = RoomAreaRange.kRangeA;
        }
        private void Dispose()
        {
        }
        /// <summary>
        /// When disposing, the empty private Dispose runs and base.Dispose(true) is still reached
        /// through finally if it throws; on the finalizer path (false) only the base runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposing)
            {
                base.Dispose(false);
                return;
            }
            try
            {
                Dispose();
            }
            finally
            {
                base.Dispose(true);
            }
        }
        #endregion

        #region Getters & Setters

        public RoomAreaRange Range
        {
            get
            {
                return mRange;
            }
            set
            {
                mRange = value;
            }
        }

        #endregion

        #region Overriden methods
	    public override int CompareTo(object obj, int context)
	    {
            //	were not to use
		    return -10;
	    }

        public override int CompareTo(object obj)
	    {
            //	were not to use
            return -10;
	    }

	    public override object getDataId(int context)
	    {
            return null;
        }

        /// <summary>
        /// The new object carries the constructor default kRangeA, not this object's range.
        /// </summary>
        public override object createNew()
        {
            return new DrxDeuFloorAreaCFAData();
        }

        public override void copyFrom(object obj, int context)
        {
        }

        //!	Construct parameters regarding the data types be handeled
        //!	\param context : 	Interface Context
        //!	\return : 			Operation status
        public override ResultStatus createProperties(DrxPropertiesContext context)
        {
	        DrxPropertyArrayArray		lProperties = null;
            DrxPropertyArray			lProperty = null;

            if (context == null)
                return ResultStatus.kNotSet;
		
	        lProperties     = context.Properties;
	        int	liNumPropertiesBefore = lProperties.size();
	        lProperty		= null;

            using (DrxArray lstrSectors = new DrxArray())
            {
	            if(lProperties == null)
                    return ResultStatus.kNotSet;

	            int liNumProperties = lProperties.size();
	            ParametersType leType = (ParametersType)context.Type;

                // CFA and GFA dialogs get the same group; any other dialog type adds nothing and
                // the method still returns kOk.
                switch (leType)
	            {
	            case ParametersType.kDlgCFA:
	            case ParametersType.kDlgGFA:
			            lProperties.createPropertyArray(ref lProperty, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup), liNumProperties);
			            // If the group could not be created, the sector list is skipped but kOk is
			            // returned, so callers see no failure.
			            if (lProperty == null)
				            return ResultStatus.kOk;

			            // These three entries are the strings that convertRangeToRoomAreaRange
			            // later receives from the dialog.
			            lstrSectors.add("a");
			            lstrSectors.add("b");
			            lstrSectors.add("c");

                        // The list is registered under the kSector property name, which is the key
                        // setDataToDialog and getDataFromDialog look it up by.
                        DrxPropertyStringList.createProperty(DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kSector), lProperty, (int)DrxFloorAreaCFAData.EProperty.kSector, lstrSectors, true);
			            break;
	            }
            }

	        return ResultStatus.kOk;
        }
        
        public override ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
	        using (DrxPropertyParameters loParam = new DrxPropertyParameters())
            {
	            if(context == null)
                    return ResultStatus.kNotSet;

                DrxPropertyArrayArray  lProperties = context.Properties;
                // The Add flag of the context is passed through to setStringValue unchanged.
                bool liAdd = context.Add;

                if(lProperties == null)
                    return ResultStatus.kNotSet;

	            // A temporary DrxFloorAreaCFAData used only to ask whether the sector property is
	            // read-only; it is disposed when the switch ends.
	            using (DrxFloorAreaCFAData loACFA = new DrxFloorAreaCFAData())
                {
                    DrxPropertyArray lProperty = null;
                    DrxFloorAreaCFAData loADin277 = loACFA;
	                ParametersType leType = (ParametersType)context.Type;

	                // Both branches are identical: find the group by name, return kOk if it is
	                // absent, otherwise write the range as text into the sector property.
	                switch(leType)
	                {
	                case ParametersType.kDlgCFA:
		                lProperties.getPropertyArray(ref lProperty, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup));
		                if(lProperty == null)
                            return ResultStatus.kOk;

		                string lpcData = null;
                        // Converts Range to text through DrxDeuRoomCategoryData, the same helper
                        // class whose reverse conversion getDataFromDialog uses.
                        DrxDeuRoomCategoryData.convertRangeToString(Range, ref lpcData);
                        loParam.setStringValue(lpcData, liAdd, loADin277.getPropertyReadOnly(DrxFloorAreaCFAData.EProperty.kSector), false);
                        DrxPropertyBase.setPropertyValue(DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kSector), lProperty, loParam);
		                break;
	
	                case ParametersType.kDlgGFA:
		                lProperties.getPropertyArray(ref lProperty, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup));
		                if(lProperty == null)
                            return ResultStatus.kOk;

                        lpcData = null;
                        DrxDeuRoomCategoryData.convertRangeToString(Range, ref lpcData);
		                loParam.setStringValue(lpcData, liAdd, loADin277.getPropertyReadOnly(DrxFloorAreaCFAData.EProperty.kSector), false);
                        DrxPropertyBase.setPropertyValue(DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kSector), lProperty, loParam);
		                break;
	                }
                }
            }

	        return ResultStatus.kOk;
        }
        
        public override ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
	        using (DrxPropertyParameters loParam = new DrxPropertyParameters())
            {
	            if(context == null)
                    return ResultStatus.kNotSet;

	            DrxPropertyArrayArray	lProperties = context.Properties;
	            bool liAdd								= context.Add;

                if (lProperties == null)
                    return ResultStatus.kNotSet;

	            using (DrxFloorAreaCFAData loACFA = new DrxFloorAreaCFAData())
                {
                    DrxPropertyArray			lProperty = null;
	                DrxFloorAreaCFAData	loADin277 = loACFA;
	                ParametersType			lType = (ParametersType)context.Type;
                    string					lpcData=null;

	                switch(lType)
	                {
	                case ParametersType.kDlgCFA:
                        lProperties.getPropertyArray(ref lProperty, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup));
		                if(lProperty == null)
                            return ResultStatus.kOk;

                        // If the sector value cannot be read, mRange keeps its old value and kOk
                        // is still returned.
                        if (DrxPropertyStringList.getPropertyValue(ref lpcData, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kSector), lProperty) != ResultStatus.kOk)
			                return ResultStatus.kOk;

                        // mRange is passed by reference, so the converter sets the field directly
                        // without going through the Range setter.
                        DrxDeuRoomCategoryData.convertRangeToRoomAreaRange(lpcData, ref mRange);
		                break;

	                case ParametersType.kDlgGFA:
                        lProperties.getPropertyArray(ref lProperty, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kPropertyGroup));
		                if(lProperty == null)
                            return ResultStatus.kOk;

                        if (DrxPropertyStringList.getPropertyValue(ref lpcData, DrxFloorAreaCFAData.getPropertyName(DrxFloorAreaCFAData.EProperty.kSector), lProperty) != ResultStatus.kOk)
			                return ResultStatus.kOk;
                        DrxDeuRoomCategoryData.convertRangeToRoomAreaRange(lpcData, ref mRange);
		                break;
	                }
                }
            }

	        return ResultStatus.kOk;
        }
        
        public override ResultStatus onPropertyModified(DrxPropertyBase propertyModified)
        {
	        // Each level up to the grid view must exist, else kNotSet; past those checks the
	        // result is kOk whatever the parent's name, and no state changes.
	        if(propertyModified == null)
                return ResultStatus.kNotSet;

	        if (propertyModified.Parent == null)
                return ResultStatus.kNotSet;
	
	        if(propertyModified.Parent.Parent == null)
                return ResultStatus.kNotSet;
            if (propertyModified.Parent.Parent.DataGridView == null)
                return ResultStatus.kNotSet;

	        string lpcGroupName=getPropertyGroupName();
	        if(propertyModified.Parent.Name== lpcGroupName)
	        {
		        return ResultStatus.kOk;
	        }

	        return ResultStatus.kOk;
        }

        //! AAMLGroup import without any intervention from the user
        //! \param parameterType [in]	type of adjustable parameter
        //! \param parameterValue [in]	new value of parameter
        public ResultStatus importParameter(int parameterType, object parameterValue)
        {
	        // Only kParACIRoomRange is taken; other parameter types are ignored with kOk. The
	        // value must be a boxed RoomAreaRange or its underlying integer type, or the unboxing
	        // cast throws InvalidCastException; a null value throws NullReferenceException.
	        if(parameterType == (int)Parameters.kParACIRoomRange)
		        Range = (RoomAreaRange)parameterValue;
	        return ResultStatus.kOk;
        }
        #endregion

        protected string getPropertyGroupName()
        {
            return null;
        }
    }
}
