/*
 * Type converters that let a property grid show RrxUiCustomProperty values as strings, offer a
 * drop-down of the property's List, and check typed input against the property's range. All four
 * read the property through an RrxUiCustomPropertyDescriptor on the context. The drop-down is
 * offered only when List has items, and it is taken from the item that the
 * RrxUiCustomPropertyGridClass instance returns for the descriptor's ID. The two non-validating
 * converters first add the current Value to that list. The two validating ones instead run
 * RrxDataValidation on string input, store rejected text in TempValue, signal failure with a
 * FormatException and format output with the property's Units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.ComponentModel;
using Jalranix.RrxData;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUi
{
	/// <summary>
	/// RrxUiCustomPropertyList carries no data; a property whose Type is this class is shown
	/// through RrxUiCustomConverterEditable, and RrxUiCustomProperty.initialize matches it by name.
	/// </summary>
	[TypeConverter(typeof(RrxUiCustomConverterEditable))]

	public class RrxUiCustomPropertyList
	{
		public RrxUiCustomPropertyList()
		{
		}
	}

	/// <summary>
	/// Built on StringConverter, so values stay strings, and the drop-down list gains the
	/// property's current value each time the standard values are requested.
	/// </summary>
	public class RrxUiCustomConverterEditable : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			// context must not be null, and its descriptor must be an
			// RrxUiCustomPropertyDescriptor or null; any other descriptor type makes the cast
			// throw InvalidCastException.
			RrxUiCustomPropertyDescriptor lDescriptor = (RrxUiCustomPropertyDescriptor)context.PropertyDescriptor;
			if (lDescriptor == null) //sanity check
			{
				return false;
			}
			RrxUiCustomProperty lProperty = lDescriptor.Property;
			if (lProperty == null) //sanity check
			{
				return false;
			}
			// A null or empty List means no drop-down is offered.
			if (lProperty.List != null && lProperty.List.Count > 0)
			{
				return true;
			}
			return false;
		}
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			RrxUiCustomPropertyDescriptor lDescriptor = (RrxUiCustomPropertyDescriptor)context.PropertyDescriptor;
			RrxUiCustomPropertyGridClass lGridObject = (RrxUiCustomPropertyGridClass)context.Instance; //returns the object from RrxUiCustomPropertyGridClass
			if (lDescriptor != null)
			{
				if (lGridObject != null)
				{
					// The property is looked up on the grid object by ID rather than taken from
					// the descriptor, so the list comes from the grid's own item.
					RrxUiCustomProperty lProperty = lGridObject.GetItemByID(lDescriptor.ID);
					if (lProperty != null)
					{
						// Adding the current Value first makes it appear in the list;
						// AddItemToList stores it as text, skips duplicates and ignores a null
						// Value.
						lProperty.AddItemToList(lProperty.Value);
						return new StandardValuesCollection(lProperty.List);
					}
				}
			}
			// Null is returned when the descriptor, the grid object or the item is missing.
			return null;
		}
	}

	/// <summary>
	/// Same drop-down behaviour as RrxUiCustomConverterEditable, but derived from TypeConverter
	/// instead of StringConverter.
	/// </summary>
	public class RrxUiCustomConverter : TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			RrxUiCustomPropertyDescriptor lDescriptor = (RrxUiCustomPropertyDescriptor)context.PropertyDescriptor;
			if (lDescriptor == null) //sanity check
			{
				return false;
			}
			RrxUiCustomProperty lProperty = lDescriptor.Property;
			if (lProperty == null) //sanity check
			{
				return false;
			}
			if (lProperty.List != null && lProperty.List.Count > 0)
			{
				return true;
			}
			return false;
		}
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			RrxUiCustomPropertyDescriptor lDescriptor = (RrxUiCustomPropertyDescriptor)context.PropertyDescriptor;
			RrxUiCustomPropertyGridClass lGridObject = (RrxUiCustomPropertyGridClass)context.Instance;
			if (lDescriptor != null)
			{
				if (lGridObject != null)
				{
					RrxUiCustomProperty lProperty = lGridObject.GetItemByID(lDescriptor.ID);
					if (lProperty != null)
					{
						lProperty.AddItemToList(lProperty.Value);
						return new StandardValuesCollection(lProperty.List);
					}
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Unlike the non-validating converters, the drop-down shows List as it is, without adding the
	/// current Value; new entries reach List only when typed text validates.
	/// </summary>
	public class RrxUiCustomConverterEditableValidation : StringConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			RrxUiCustomPropertyDescriptor lDescriptor = (RrxUiCustomPropertyDescriptor)context.PropertyDescriptor;
			if (lDescriptor == null) //sanity check
			{
				return false;
			}
			RrxUiCustomProperty lProperty = lDescriptor.Property;
			if (lProperty == null) //sanity check
			{
				return false;
			}
			if (lProperty.List != null && lProperty.List.Count > 0)
			{
				return true;
			}
			return false;
		}
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			RrxUiCustomPropertyDescriptor lDescriptor = (RrxUiCustomPropertyDescriptor)context.PropertyDescriptor;
			RrxUiCustomPropertyGridClass lGridObject = (RrxUiCustomPropertyGridClass)context.Instance;
			if (lDescriptor != null)
			{
				if (lGridObject != null)
				{
					RrxUiCustomProperty lProperty = lGridObject.GetItemByID(lDescriptor.ID);
					if (lProperty != null)
					{
						return new StandardValuesCollection(lProperty.List);
					}
				}
			}
			return null;
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string) || base.CanConvertFrom(context, sourceType))
			{
				return true;
			}
			return false;
		}
		/// <summary>
		/// value must not be null, since its type is read first, and non-string input goes to the
		/// base converter. Accepted string input is returned as it is, never parsed.
		/// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value.GetType() != typeof(string))
			{
				return base.ConvertFrom(context, culture, value);
			}
			// Without an RrxUiCustomPropertyDescriptor the text is returned without any check.
			RrxUiCustomPropertyDescriptor lDescriptor = context.PropertyDescriptor as RrxUiCustomPropertyDescriptor;
			if (lDescriptor != null)
			{
				RrxUiCustomProperty lProperty = lDescriptor.Property;
				using (RrxDataValidation lValidation = new RrxDataValidation(null))
				{
					// ShowErrors is turned off so validation only reports a status; the caller
					// learns of a failure through the exception below.
					lValidation.ShowErrors = false;
					// kGeneric properties skip range checking and go to StringConverter's own
					// conversion.
					if (lProperty.Format != Jalranix.RrxEnums.Units.kGeneric)
					{
						RrxEnums.ValidationStatus lStatus = lValidation.validateRange(value, lProperty.ValueMin, lProperty.ValueMax,
							lProperty.RangeType, lProperty.Format, null, null);
						if (lStatus != RrxEnums.ValidationStatus.kNoError)
						{
							// The rejected text is kept in TempValue before throwing, so it can be
							// read back after the failure.
							lProperty.TempValue = value;
							// The message text is the signal: the -RESET- variant marks a property
							// that has a non-empty list, the other one a property without.
							if (null != lProperty.List && lProperty.List.Count > 0)
							{
								throw new FormatException("--VALIDATION-ERROR-RESET-");
							}
							else
							{
								throw new FormatException("--VALIDATION-ERROR-");
							}
						}
						else
						{
							// Accepted input is added to List as text, so later drop-downs offer
							// it.
							lProperty.AddItemToList(value);
						}
					}
					else
					{
						return base.ConvertFrom(context, culture, value);
					}
				}
			}
			return value;
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			// A null destination type throws ArgumentNullException. String output falls back to
			// "-" when no descriptor or property is available; otherwise it is the value formatted
			// with the property's Units, without scaling. Other destination types go to the base
			// converter.
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			if (destinationType == typeof(string))
			{
				string lsText = "-";
				RrxUiCustomPropertyDescriptor lDescriptor = context.PropertyDescriptor as RrxUiCustomPropertyDescriptor;
				if (lDescriptor != null)
				{
					RrxUiCustomProperty lProperty = lDescriptor.Property;
					if (lProperty != null)
					{
						lsText = RrxUiManager.instance().convertObjectToStringNoScaling(value, lProperty.Format);
					}
				}
				return lsText;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}

	/// <summary>
	/// Validates like RrxUiCustomConverterEditableValidation but never adds accepted values to
	/// List.
	/// </summary>
	public class RrxUiCustomConverterValidation : TypeConverter
	{
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			RrxUiCustomPropertyDescriptor lDescriptor = (RrxUiCustomPropertyDescriptor)context.PropertyDescriptor;
			if (lDescriptor == null) //sanity check
			{
				return false;
			}
			RrxUiCustomProperty lProperty = lDescriptor.Property;
			if (lProperty == null) //sanity check
			{
				return false;
			}
			if (lProperty.List != null && lProperty.List.Count > 0)
			{
				return true;
			}
			return false;
		}
		public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			RrxUiCustomPropertyDescriptor lDescriptor = (RrxUiCustomPropertyDescriptor)context.PropertyDescriptor;
			RrxUiCustomPropertyGridClass lGridObject = (RrxUiCustomPropertyGridClass)context.Instance;
			if (lDescriptor != null)
			{
				if (lGridObject != null)
				{
					RrxUiCustomProperty lProperty = lGridObject.GetItemByID(lDescriptor.ID);
					if (lProperty != null)
					{
						return new StandardValuesCollection(lProperty.List);
					}
				}
			}
			return null;
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string) || base.CanConvertFrom(context, sourceType))
			{
				return true;
			}
			return false;
		}
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value.GetType() != typeof(string))
			{
				return base.ConvertFrom(context, culture, value);
			}
			RrxUiCustomPropertyDescriptor lDescriptor = context.PropertyDescriptor as RrxUiCustomPropertyDescriptor;
			if (lDescriptor != null)
			{
				RrxUiCustomProperty lProperty = lDescriptor.Property;
				// kGeneric input is returned directly, because handing a string to TypeConverter's
				// base ConvertFrom would throw NotSupportedException.
				if (lProperty.Format != Jalranix.RrxEnums.Units.kGeneric)
				{
					using (RrxDataValidation lValidation = new RrxDataValidation(null))
					{
						lValidation.ShowErrors = false;
						RrxEnums.ValidationStatus lStatus = lValidation.validateRange(value, lProperty.ValueMin, lProperty.ValueMax,
							lProperty.RangeType, lProperty.Format, null, null);
						// Failure handling matches the editable validating converter: TempValue is
						// set, then one of the two FormatException messages is thrown.
						if (lStatus != RrxEnums.ValidationStatus.kNoError)
						{
							lProperty.TempValue = value;
							if (null != lProperty.List && lProperty.List.Count > 0)
							{
								throw new FormatException("--VALIDATION-ERROR-RESET-");
							}
							else
							{
								throw new FormatException("--VALIDATION-ERROR-");
							}
						}
					}
				}
				else
				{
					return value;
				}
			}
			// Input that passes validation, or arrives without a matching descriptor, is returned
			// unchanged.
			return value;
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == null)
			{
				throw new ArgumentNullException("destinationType");
			}
			if (destinationType == typeof(string))
			{
				string lsText = "-";
				RrxUiCustomPropertyDescriptor lDescriptor = context.PropertyDescriptor as RrxUiCustomPropertyDescriptor;
				if (lDescriptor != null)
				{
					RrxUiCustomProperty lProperty = lDescriptor.Property;
					if (lProperty != null)
					{
						lsText = RrxUiManager.instance().convertObjectToStringNoScaling(value, lProperty.Format);
					}
				}
				return lsText;
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
