/*
 * Stores one length offset and an integer tag, and exposes the offset through the
 * DrxIDataProperties property-dialog protocol. createProperties builds a named group holding a
 * single validated float length property, setDataToDialog pushes the stored offset into it, and
 * getDataFromDialog reads it back into the field. All three find the group and the property by
 * localized strings from the area-calculation resource manager, so they must use the same resource
 * keys. Identity and ordering come only from the tag.
 */
namespace Jalranix.DrxData
{
    using Jalranix;
    using Jalranix.DrxData;
    using Jalranix.DrxDataManagers;
    using Jalranix.DrxEnums;
    using Jalranix.DrxUi;
    using System;
    using System.Windows.Forms;

    public class DrxRoomEditOffsetData : Jalranix.DrxData.DrxProperties.DrxIDataProperties, System.IDisposable
    {
        /// <summary>
        /// Identifier returned by getDataId and compared by CompareTo; the constructor starts it at
        /// -1.
        /// </summary>
        private int mnTag;
        /// <summary>
        /// Offset in length units, starting at 0. Only OffsetValue and a successful
        /// getDataFromDialog change it.
        /// </summary>
        private double mdOffsetValue;

        public DrxRoomEditOffsetData()
        {
            this.mdOffsetValue = 0;
            this.mnTag = -1;
        }

        /// <summary>
        /// releaseResources has an empty body, so disposing has no effect beyond the
        /// GC.SuppressFinalize call in Dispose().
        /// </summary>
        protected virtual void Dispose(System.Boolean disposing)
        {
            if (disposing == true)
            {
                this.releaseResources();
            }
            return;
        }

        public void Dispose()
        {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
            return;
        }

        private void releaseResources()
        {
            return;
        }

        /// <summary>
        /// A context of -1 falls through to the plain tag comparison. Any other context returns -1,
        /// which ranks this object before the argument whatever its value.
        /// </summary>
        public virtual int CompareTo(System.Object obj, System.Int32 context)
        {
            if (context == -1)
            {
                return this.CompareTo(obj);
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// For another instance the result comes from the two tags, e.g. tag 3 against tag 5 gives
        /// a negative number. Any other argument is unboxed as Int32, so passing null throws
        /// NullReferenceException and passing a non-int object throws InvalidCastException.
        /// </summary>
        public virtual int CompareTo(System.Object obj)
        {
            DrxRoomEditOffsetData other = obj as DrxRoomEditOffsetData;
            if (other != null)
            {
                return this.mnTag.CompareTo(other.mnTag);
            }
            else
            {
                return this.mnTag.CompareTo((System.Int32)obj);
            }
        }

        /// <summary>
        /// Returns the boxed tag whatever the context.
        /// </summary>
        public virtual System.Object getDataId(System.Int32 context)
        {
            return this.mnTag;
        }

        public virtual System.Object createNew()
        {
            return null;
        }

        public virtual void copyFrom(System.Object obj, System.Int32 context)
        {
            return;
        }

        public virtual Jalranix.DrxEnums.ResultStatus createProperties(DrxPropertiesContext context)
        {
            // Each prerequisite is checked in turn: context, its property container and the
            // resource manager. A missing one returns kFail before anything is created.
            if (context == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }
            Jalranix.DrxData.DrxProperties.DrxPropertyArrayArray properties = context.Properties;
            if (properties == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }
            DrxResourceManager resourceManager = Jalranix.DrxDataManagers.DrxResourceManagerProvider.getResourceManager(Jalranix.DrxEnums.Modules.kAreaCalculationInternational);
            if (resourceManager == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }
            Jalranix.DrxData.DrxProperties.DrxPropertyArray propertyArray = null;
            // The status of the group creation is what the method returns. If no array comes back,
            // no offset property is added, yet that status still goes to the caller.
            Jalranix.DrxEnums.ResultStatus status = properties.createPropertyArray(ref propertyArray, resourceManager.getString("RoomEditOffsetData_PropGroup"), 0);
            if (propertyArray != null)
            {
                Jalranix.DrxData.DrxProperties.DrxPropertyBase offsetProperty = Jalranix.DrxData.DrxProperties.DrxPropertyFloat.createProperty(resourceManager.getString("RoomEditOffsetData_PropOffset"), propertyArray, 0, Jalranix.DrxEnums.Units.kLength, true);
                // Turning off sorting applies only to this offset property.
                offsetProperty.Sortable = false;
                // Accepts offsets from -1,000,000 to 1,000,000 in length units, with both ends
                // inclusive because of kLeftClosedRightClosed.
                Jalranix.DrxData.DrxProperties.DrxDataValidationFloatRange rangeValidation = new Jalranix.DrxData.DrxProperties.DrxDataValidationFloatRange(-1000000, 1000000, Jalranix.DrxEnums.ValidationRangeType.kLeftClosedRightClosed, true, Jalranix.DrxEnums.Units.kLength);
                Jalranix.DrxData.DrxProperties.DrxErrorProvider errorProvider = new Jalranix.DrxData.DrxProperties.DrxErrorProvider();
                // The validator and the error provider are wired to each other in both directions
                // before the validator is attached to the property.
                rangeValidation.ErrorProvider = errorProvider;
                errorProvider.Validator = rangeValidation;
                offsetProperty.ValidationArray.add(rangeValidation, offsetProperty);
            }
            return status;
        }

        public virtual Jalranix.DrxEnums.ResultStatus setDataToDialog(DrxPropertiesContext context)
        {
            // The using block disposes the parameters on every exit, including the early kFail
            // returns inside it.
            using (Jalranix.DrxData.DrxProperties.DrxPropertyParameters parameters = new Jalranix.DrxData.DrxProperties.DrxPropertyParameters())
            {
                if (context == null)
                {
                    return Jalranix.DrxEnums.ResultStatus.kFail;
                }
                Jalranix.DrxData.DrxProperties.DrxPropertyArrayArray properties = context.Properties;
                bool isAdd = context.Add;
                if (properties == null)
                {
                    return Jalranix.DrxEnums.ResultStatus.kFail;
                }
                Jalranix.DrxDataManagers.DrxResourceManager resourceManager = Jalranix.DrxDataManagers.DrxResourceManagerProvider.getResourceManager(Jalranix.DrxEnums.Modules.kAreaCalculationInternational);
                if (resourceManager == null)
                {
                    return Jalranix.DrxEnums.ResultStatus.kFail;
                }
                // The setting session is opened with this object and the add flag before the group
                // lookup runs.
                properties.beginSetingData(this, context.Add);
                Jalranix.DrxData.DrxProperties.DrxPropertyArray propertyArray = null;
                properties.getPropertyArray(ref propertyArray, resourceManager.getString("RoomEditOffsetData_PropGroup"));
                if (propertyArray != null)
                {
                    double offsetValue = this.mdOffsetValue;
                    parameters.setFloatValue(offsetValue, isAdd, false, false, null);
                    Jalranix.DrxData.DrxProperties.DrxPropertyBase.setPropertyValue(resourceManager.getString("RoomEditOffsetData_PropOffset"), propertyArray, parameters);
                }
            }
            // Returns kOk even when the group was not found and no value was written.
            return Jalranix.DrxEnums.ResultStatus.kOk;
        }

        public virtual Jalranix.DrxEnums.ResultStatus getDataFromDialog(DrxPropertiesContext context)
        {
            if (context == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }
            Jalranix.DrxData.DrxProperties.DrxPropertyArrayArray properties = context.Properties;
            if (properties == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }
            Jalranix.DrxDataManagers.DrxResourceManager resourceManager = Jalranix.DrxDataManagers.DrxResourceManagerProvider.getResourceManager(Jalranix.DrxEnums.Modules.kAreaCalculationInternational);
            if (resourceManager == null)
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }
            // Opens the getting session before the group lookup, mirroring setDataToDialog.
            properties.beginGettingData(this);
            Jalranix.DrxData.DrxProperties.DrxPropertyArray propertyArray = null;
            properties.getPropertyArray(ref propertyArray, resourceManager.getString("RoomEditOffsetData_PropGroup"));
            if (propertyArray != null)
            {
                System.Double offsetValue = 0;
                // The value is read into a local first. A failed read returns its status and
                // leaves mdOffsetValue unchanged.
                Jalranix.DrxEnums.ResultStatus result = Jalranix.DrxData.DrxProperties.DrxPropertyFloat.getPropertyValue(ref offsetValue, resourceManager.getString("RoomEditOffsetData_PropOffset"), propertyArray);
                if (result != Jalranix.DrxEnums.ResultStatus.kOk)
                {
                    return result;
                }
                this.mdOffsetValue = offsetValue;
            }
            // A missing group also yields kOk with the field untouched.
            return Jalranix.DrxEnums.ResultStatus.kOk;
        }

        public virtual Jalranix.DrxEnums.ResultStatus onPropertyModified(Jalranix.DrxData.DrxProperties.DrxPropertyBase propertyModified)
        {
            // Only a null argument is rejected. Any modified property is accepted without checking
            // its value.
            if (propertyModified != null)
            {
                return Jalranix.DrxEnums.ResultStatus.kOk;
            }
            else
            {
                return Jalranix.DrxEnums.ResultStatus.kFail;
            }
        }

        public double OffsetValue
        {
            get
            {
                return this.mdOffsetValue;
            }
            set
            {
                this.mdOffsetValue = value;
            }
        }

        public int Tag
        {
            get
            {
                return this.mnTag;
            }
            set
            {
                this.mnTag = value;
            }
        }

        /// <summary>
        /// One shared instance with tag -1 and offset 0. The field is public and static, so a
        /// change made through it is seen by every user of mDefaultData.
        /// </summary>
        public static Jalranix.DrxData.DrxRoomEditOffsetData mDefaultData = new Jalranix.DrxData.DrxRoomEditOffsetData();
    }
}
