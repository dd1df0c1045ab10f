using Jalranix.DrxEnums;

namespace Jalranix.DrxData.DrxProperties;

/// <summary>
/// DrxDataValidation base class is meant to be subclassed to provide
/// custom validation of data values.
///
/// All the critical functionality is provided in three methods:
///
/// The validation method takes a value and returns a ResultStatus code.
/// If the validation is successfull, it will return kSuccess. If validation fails
/// it will return one of the other error codes. The validation method may also
/// hand back an interpreted value.
///
/// The comparison method returns a compared status which says whether the new data value
/// is different from the current, or indicates an error while comparing.
///
/// The final method is the toString, which allows the editor dialogs to get a string value
/// for any given data value.
///
/// The base implementations do no validation; a subclass must override them.
///
/// Validation objects come with an optional error provider, which is told about
/// failed validations.
///
/// The validation objects are connected to properties via the Property member.
/// </summary>
public class DrxDataValidation : DrxIDataValidation, System.IDisposable
{
	protected DrxPropertyBase mProperty;
	protected DrxErrorProviderBase mErrorProvider;

	public DrxDataValidation()
	{
		mProperty = null;
		mErrorProvider = null;
	}

	/// <summary>
	/// The base result is never kSuccess, so an attached provider reports every value as failed
	/// unless a subclass overrides this.
	/// </summary>
	public virtual ResultStatus validate(object value, ref object interpretedValue)
	{
		return ResultStatus.kNotImplementable;
	}

	/// <summary>
	/// Whether value lies in the range of min and max its range type gives (its bounds taken in
	/// or left out; an infinite side has no bound). Used by the range validators.
	/// </summary>
	protected static bool isInRange(double value, double min, double max, ValidationRangeType rangeType)
	{
		switch (rangeType)
		{
			case ValidationRangeType.kLeftClosedRightClosed: return min <= value && value <= max;
			case ValidationRangeType.kLeftClosedRightOpened: return min <= value && value < max;
			case ValidationRangeType.kLeftOpenedRightClosed: return min < value && value <= max;
			case ValidationRangeType.kLeftOpenedRightOpened: return min < value && value < max;
			case ValidationRangeType.kLeftInfiniteRightClosed: return value <= max;
			case ValidationRangeType.kLeftInfiniteRightOpened: return value < max;
			case ValidationRangeType.kLeftOpenedRightInfinite: return min < value;
			case ValidationRangeType.kLeftClosedRightInfinite: return min <= value;
		}
		return true;
	}

	public virtual CompareStatus compare(object value1, object value2)
	{
		return CompareStatus.kInvalid;
	}

	public virtual string toString(object value)
	{
		return System.String.Empty;
	}

	/// <summary>
	/// Here the caller decides via showError, and the report passes a null property, so Property
	/// and its ShowErrors are ignored.
	/// </summary>
	public ResultStatus validateAndProvideError(object value, bool showError, ref object interpretedValue)
	{
		ResultStatus funcResult = validate(value, ref interpretedValue);

		// The field is read once so the provider that is checked is the one that gets called.
		DrxErrorProviderBase errorProvider = mErrorProvider;
		if (errorProvider != null && showError && funcResult != ResultStatus.kOk)
		{
			errorProvider.showError(null, funcResult);
		}

		// Keeps this object reachable until validation and reporting have finished.
		System.GC.KeepAlive(this);
		return funcResult;
	}

	/// <summary>
	/// This overload takes the decision from the attached Property's ShowErrors. With no Property
	/// attached, nothing is reported, even on failure.
	/// </summary>
	public ResultStatus validateAndProvideError(object value, ref object interpretedValue)
	{
		ResultStatus funcResult = validate(value, ref interpretedValue);

		if (mErrorProvider != null)
		{
			DrxPropertyBase prop = mProperty;
			if (prop != null && prop.ShowErrors && funcResult != ResultStatus.kOk)
			{
				mErrorProvider.showError(mProperty, funcResult);
			}
		}

		System.GC.KeepAlive(this);
		return funcResult;
	}

	public DrxPropertyBase Property
	{
		get { return mProperty; }
		set { mProperty = value; }
	}

	public DrxErrorProviderBase ErrorProvider
	{
		get { return mErrorProvider; }

		set
		{
			mErrorProvider = value;
			//if the error provider has no validator yet then make this one its validator.
			if (value.Validator == null)
			{
				mErrorProvider.Validator = this;
			}
		}
	}

	protected virtual void Dispose(bool disposing)
	{
	}

	public void Dispose()
	{
		Dispose(true);
		System.GC.SuppressFinalize(this);
		System.GC.KeepAlive(this);
	}
}
