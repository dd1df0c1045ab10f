using System;
using Jalranix.BrxData.BrxProperties;
using System.Windows.Forms;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;

namespace Jalranix.BrxData.BrxProperties
{
    public partial class BrxPropertyCheckBox : BrxPropertyBase
    {

        public BrxPropertyCheckBox()
		{
            
        }

        private void InternalDispose()
        {
        }

        /// <summary>
        /// Checks a candidate value before it is stored. The base checks run only when the value
        /// actually changes or during a multi-edit, so re-entering the current value skips them.
        /// </summary>
        public override ResultStatus validate(object value, BrxPropertiesContext context)
        {
            // Always check all entry and return values for errors.
            
            ResultStatus retVal = ResultStatus.kOk;
            
            /* Make sure this Property Object has been initialized with a Property Value of the appropriate
            type. */
            if (( Value == null ))
            {
                // This object cannot compare against a current value until its property value has
                // been set.
                return ResultStatus.kNullReference;
            }

            if (( value == null ))
            {
                return ResultStatus.kNullReference;
            }
            
            /* Make sure the value given is of the appropriate type, and other validation requirements are
               met. */
            
            if (( value.GetType() != typeof( bool )))
            {
                // This member simply accesses an argument or member variable and must not directly
                // or indirectly release this object or free the memory backing it.
                // When that is the case, the call below to GC::KeepAlive(Object^) can be removed.
                GC.KeepAlive( this );
                
                return ResultStatus.kInvalidInput;
            }

            // The unboxing is safe here because the exact-type check above rejected anything that
            // is not a bool.
            bool newValue = (bool) value;

            // This assumes the stored current value is a bool; any other type throws an
            // InvalidCastException instead of returning a status.
            bool currentValue = (bool)Value.ValueCurrent;
            
            // In a multi-edit the same value can still differ across the edited objects, so the
            // base checks must run even when it matches this one.
            if (( (currentValue != newValue) || (context.Type == PropertiesContextType.kEventHandleMultiEdit) ))
            {
                retVal = base.validate( value, context);
                if (( retVal != ResultStatus.kOk ))
                {
                    return retVal;
                }
                
            } // if ( ( currentValue != newValue ) ||  ( eContext == kEventHandleMultiEdit ) )
            
            return retVal;
        }
        
        /// <summary>
        /// Produces the localized text for true or false. On any failure the converted string is
        /// left unchanged.
        /// </summary>
        public override ResultStatus convertValueToString(object value, BrxPropertiesContext context, ref string converted)
        {
            /* Make sure the value given is of the appropriate type. */
            
            if (( value == null ))
            {
                return ResultStatus.kNullReference;
            }
            
            if (( value.GetType() != typeof( bool )))
            {
                // This member simply accesses an argument or member variable and must not directly
                // or indirectly release this object or free the memory backing it.
                // When that is the case, the call below to GC::KeepAlive(Object^) can be removed.
                GC.KeepAlive( this );
                
                return ResultStatus.kInvalidInput;
            }

            // Without the base module's resource manager there is no localized text, so this is
            // reported as a null reference rather than falling back to fixed text.
            BrxResourceManager resourceMngr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase );
            if (( resourceMngr == null ))
            {
                // This member simply accesses an argument or member variable and must not directly
                // or indirectly release this object or free the memory backing it.
                // When that is the case, the call below to GC::KeepAlive(Object^) can be removed.
                GC.KeepAlive( this );
                
                return ResultStatus.kNullReference;
            }

            bool boolValue = (bool)value;
            
            if (boolValue)
                converted = resourceMngr.getString( ("PropertyValue_True") );
            else
                converted = resourceMngr.getString( ("PropertyValue_False") );

            // This member simply accesses an argument or member variable and must not directly
            // or indirectly release this object or free the memory backing it.
            // When that is the case, the call below to GC::KeepAlive(Object^) can be removed.
            GC.KeepAlive( this );

            return ResultStatus.kOk;
        }
        
        /// <summary>
        /// Delegates to the bool overload and boxes the result. The converted value is written only
        /// on success, so a caller's previous value survives a failed parse.
        /// </summary>
        public override ResultStatus convertValueFromString(string value, BrxPropertiesContext context, ref object converted)
        {
            ResultStatus retVal;
            bool val = false;
            retVal = convertValueFromString( value, context, ref val);
            if (( retVal == ResultStatus.kOk ))
                converted = val;

            return retVal;
        }
        
        /// <summary>
        /// The inverse of convertValueToString: the localized text for true or false, in any case.
        /// Other text gives kInvalidInput and leaves converted unchanged.
        /// </summary>
        public ResultStatus convertValueFromString(string value, BrxPropertiesContext context, ref bool converted)
        {
            if (( value == null ))
            {
                return ResultStatus.kNullReference;
            }

            BrxResourceManager resourceMngr = BrxResourceManagerProvider.getResourceManager(Modules.kBrxBase );
            if (( resourceMngr == null ))
            {
                return ResultStatus.kNullReference;
            }

            if (String.Compare( value, resourceMngr.getString( ("PropertyValue_True") ), true ) == 0)
                converted = true;
            else if (String.Compare( value, resourceMngr.getString( ("PropertyValue_False") ), true ) == 0)
                converted = false;
            else
                return ResultStatus.kInvalidInput;

            return ResultStatus.kOk;
        }

        /// <summary>
        /// Binds the control through the base class and then shows the current value in it.
        /// </summary>
        public override ResultStatus connectToControl(Control control, BrxPropertiesContext context)
        {
            ResultStatus retVal;
            BrxPropertyValue value;
            
            retVal = base.connectToControl( control, context );
            value = Value;
            // A missing value is reported before the base result, so kNullReference takes
            // precedence over any base failure.
            if (( value == null ))
            {
                return ResultStatus.kNullReference;
            }
            
            if (( retVal != ResultStatus.kOk ))
            {
                return retVal;
            }
            
            retVal = setValueToControl( value.ValueCurrent, context);
            
            // This member simply accesses an argument or member variable and must not directly
            // or indirectly release this object or free the memory backing it.
            // When that is the case, the call below to GC::KeepAlive(Object^) can be removed.
            GC.KeepAlive( this );
            
            return retVal;
        }

        /// <summary>
        /// Only an exact bool is passed on to the base class, so the control never receives another
        /// type through this property.
        /// </summary>
        public override ResultStatus setValueToControl(object value, BrxPropertiesContext context)
        {
            // Always check all entry and return values for errors.
            
            /* Make sure the value given is of the appropriate type. */
            
            if (( value == null ))
            {
                return ResultStatus.kNullReference;
            }
            
            if (( value.GetType() != typeof( bool )))
            {
                // This member simply accesses an argument or member variable and must not directly
                // or indirectly release this object or free the memory backing it.
                // When that is the case, the call below to GC::KeepAlive(Object^) can be removed.
                GC.KeepAlive( this );
                
                return ResultStatus.kInvalidInput;
            }

            return base.setValueToControl( value, context);
        }
        
        /// <summary>
        /// Creates a new boolean property in the specified properties object.
        /// </summary>
        static public BrxPropertyCheckBox createProperty(string name, BrxPropertyArray properties, int index, bool multiEdit)
        {
            // Returns null instead of throwing, so callers must check the result.
            if (( name == null ))
            {
                return null;
            }

            if (( properties == null ))
            {
                return null;
            }

            /* Find the property if it exists */
            BrxPropertyCheckBox newProperty = properties.get( name ) as BrxPropertyCheckBox;
            // If a property with this name exists but is not this type, the as cast yields null
            // and a second property with the same name is added.
            if (newProperty == null)
            {
                newProperty = new BrxPropertyCheckBox();
                if (( newProperty == null ))
                {
                    return null;
                }

                // The control name is the property name, so the on-screen control must be named
                // after the property.
                newProperty.msName = name;
                newProperty.mnIndex = index;
                newProperty.msControlName = name;
                newProperty.mbMultiEdit = multiEdit;

                // Insert the property into the list
                properties.add( newProperty );
            }

            return newProperty;
        }

		/// <summary>
        /// Obtains the boolean value of the specified property.
        /// </summary>
        static public ResultStatus getPropertyValue(ref bool value, string name, BrxPropertyArray properties)
        {
            if (( name == null ))
            {
                return ResultStatus.kNullReference;
            }

            if (( properties == null ))
            {
                return ResultStatus.kNullReference;
            }

            /* Never expect to get a NULL pointer here since the properties engine always has these properties
             * defined for it. */
            BrxPropertyCheckBox property = properties.get( name ) as BrxPropertyCheckBox;
            if (( property == null))
            {
                return ResultStatus.kNullReference;
            }

            // This throws rather than returning a status if the value object is missing or does
            // not hold a bool.
            value = (bool)property.Value.ValueCurrent;

            if ( property.Value[ PropertyStatus.kModified ] )
                return ResultStatus.kOk;
            else
                return ResultStatus.kNotModified;
        }

        /// <summary>
        /// The filter text is parsed with the same rules as user input. A filter that cannot be
        /// parsed stops here with the parser's status and does not filter anything out.
        /// </summary>
        public override ResultStatus isValueFilteredOut(object value, string filter, FilterOperator filterOperator)
        {
            bool filterValue = false;
            
            BrxPropertiesContext context = null;

            if (value == null)
            {
                return ResultStatus.kNullReference;
            }
			
            if (filter == null)
            {
                // This member simply accesses an argument or member variable and must not directly
                // or indirectly release this object or free the memory backing it.
                // When that is the case, the call below to GC::KeepAlive(Object^) can be removed.
                GC.KeepAlive( this );
                
                return ResultStatus.kNullReference;
            }
			
            if (value.GetType() != typeof(bool))
            {
                // This member simply accesses an argument or member variable and must not directly
                // or indirectly release this object or free the memory backing it.
                // When that is the case, the call below to GC::KeepAlive(Object^) can be removed.
                GC.KeepAlive( this );
                
                return ResultStatus.kInvalidInput;
            }

            // The context only has to live for the parse, so it is disposed before the comparison.
            using ( context = new BrxPropertiesContext() )
            {
				ResultStatus retVal = convertValueFromString(filter, context, ref filterValue);
				if (retVal != ResultStatus.kOk)
				{
					return retVal;
				}
			}

            bool boolValue = (bool)value;

            if ( filterOperator == FilterOperator.kEquals )
            {
                if ( boolValue == filterValue )
                {
                    return ResultStatus.kDoNotFilterOut;
                }
                else
                {
                    return ResultStatus.kFilterOut;
                }
            }
            else if ( filterOperator == FilterOperator.kDiffers )
            {
                if ( boolValue != filterValue )
                {
                    return ResultStatus.kDoNotFilterOut;
                }
                else
                {
                    return ResultStatus.kFilterOut;
                }
            }
            
            // Any operator other than equals or differs keeps every row.
            return ResultStatus.kDoNotFilterOut;
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                if ( disposing )
                {
                    // Own cleanup runs only on an explicit dispose, and the finally block makes
                    // sure the base class is disposed even if that cleanup throws.
                    InternalDispose();
                }
            }
            finally
            {
                base.Dispose( disposing );
            }
        }
    }
}
