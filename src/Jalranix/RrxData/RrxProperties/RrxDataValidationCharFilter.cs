/*
 * Checks a candidate value against a character set chosen by EType and against a list of forbidden
 * whole texts. validate runs its checks in a fixed order and returns the first failing
 * ResultStatus: null and type checks, then the empty-string rule, then the forbidden-text lookup,
 * then a per-character scan. The character sets are rebuilt by the two static builders on every
 * call, so a culture change is picked up by the next validation. compare and toString give no real
 * result for this filter.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData.RrxProperties;

public class RrxDataValidationCharFilter : RrxDataValidation
{
	public enum EType
	{
		kInvalid = -1,
		kNumberInteger = 0,
		kNumberFloat = 1,
		kAllChars = 2,
		kAlphaNumeric = 3,
		kAllExceptSpecial = 4
	}

	protected EType mType;

	/// <summary>
	/// Whole texts that are rejected outright with kAlreadyInList; a null array skips that check.
	/// </summary>
	protected RrxArray mForbiddenTexts;

	protected bool mbCaseSensitive;

	protected bool mbAllowEmptyString;

	public EType Type
	{
		get
		{
			return mType;
		}
		set
		{
			mType = value;
		}
	}

	public RrxArray ForbiddenTexts
	{
		get
		{
			return mForbiddenTexts;
		}
		set
		{
			mForbiddenTexts = value;
		}
	}

	public bool CaseSensitive
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return mbCaseSensitive;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			mbCaseSensitive = value;
		}
	}

	public bool AllowEmptyString
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return mbAllowEmptyString;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			mbAllowEmptyString = value;
		}
	}

	/// <summary>
	/// Starts case-sensitive and rejecting empty strings; the properties change these after
	/// construction.
	/// </summary>
	public RrxDataValidationCharFilter(EType type, RrxArray forbiddenTexts)
	{
		bool constructed = false;
		try
		{
			mType = type;
			mForbiddenTexts = forbiddenTexts;
			mbCaseSensitive = true;
			mbAllowEmptyString = false;
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				base.Dispose(true);
			}
		}
	}

	public override ResultStatus validate(object value, ref object interpretedValue)
	{
		string allowedChars = getAllowedCharsForType(mType);
		string forbiddenChars = getForbiddenCharsForType(mType);
		if (value == null)
		{
			GC.KeepAlive(this);
			return ResultStatus.kNullReference;
		}
		if (allowedChars == null)
		{
			GC.KeepAlive(this);
			return ResultStatus.kNullReference;
		}
		// Exact type check: any object other than a string gets kNotThatKindOfElement, even one
		// whose text would pass.
		if (value.GetType() != typeof(string))
		{
			GC.KeepAlive(this);
			return ResultStatus.kNotThatKindOfElement;
		}
		if ((string)value == null)
		{
			GC.KeepAlive(this);
			return ResultStatus.kNullReference;
		}
		// When empty strings are allowed, an empty value runs the scans below with zero iterations
		// and returns kOk, unless the forbidden list contains it.
		if (string.IsNullOrEmpty((string)value) && !mbAllowEmptyString)
		{
			return ResultStatus.kEmptyString;
		}
		RrxArray rrxArray = mForbiddenTexts;
		if (rrxArray != null)
		{
			// The case flag is written onto the array before each lookup, so an array shared by
			// several filters matches in the mode of whichever filter last validated through it.
			bool keyIsStringNotCaseSensitive = !mbCaseSensitive;
			rrxArray.KeyIsStringNotCaseSensitive = keyIsStringNotCaseSensitive;
			if (mForbiddenTexts.find(value))
			{
				GC.KeepAlive(this);
				return ResultStatus.kAlreadyInList;
			}
		}
		string text = (string)value;
		// Only kAllExceptSpecial has forbidden characters, so it takes this branch and its allowed
		// set is never consulted. Every other type uses the allowed-set scan, and for kInvalid
		// that set is empty, so no character is checked.
		if (!string.IsNullOrEmpty(forbiddenChars))
		{
			for (int i = 0; i < text.Length; i++)
			{
				if (forbiddenChars.IndexOf(text[i]) >= 0)
				{
					GC.KeepAlive(this);
					return (mType == EType.kAllExceptSpecial) ? ResultStatus.kContainsSpecialChars : ResultStatus.kInvalidInput;
				}
			}
		}
		else if (!string.IsNullOrEmpty(allowedChars))
		{
			// Each character is tested for membership only, not position: for kNumberInteger,
			// "1-2" passes because '1', '-' and '2' are all in the set.
			for (int i = 0; i < text.Length; i++)
			{
				if (allowedChars.IndexOf(text[i]) < 0)
				{
					GC.KeepAlive(this);
					return (mType == EType.kAllExceptSpecial) ? ResultStatus.kContainsSpecialChars : ResultStatus.kInvalidInput;
				}
			}
		}
		interpretedValue = value;
		return ResultStatus.kOk;
	}

	public override CompareStatus compare(object value1, object value2)
	{
		return CompareStatus.kInvalid;
	}

	public override string toString(object value)
	{
		return string.Empty;
	}

	public static string getAllowedCharsForType(EType type)
	{
		string text = string.Empty;
		switch (type)
		{
		case EType.kNumberInteger:
			text += "0123456789";
			text += "-+";
			break;
		case EType.kNumberFloat:
		{
			text += "0123456789";
			text += "-+";
			string digits = text;
			CultureInfo currentCulture = CultureInfo.CurrentCulture;
			// The separator comes from the current culture, giving "0123456789-+." under a culture
			// with a period separator and "0123456789-+," under one with a comma.
			text = digits + currentCulture.NumberFormat.NumberDecimalSeparator;
			break;
		}
		case EType.kAllChars:
		{
			string space = " ";
			string specialChars = "\\:{}[]|;<>?`~";
			string punctuation = "!@#$%^&*()\"',./_=";
			string upper = "ABCDEFGHIJKLMNOPQRSTUVXYWZ";
			string lower = "abcdefghijklmnopqrstuvxywz";
			text += "0123456789";
			text += "-+";
			text = text + lower + upper + punctuation + specialChars + space;
			break;
		}
		case EType.kAlphaNumeric:
		{
			string upper = "ABCDEFGHIJKLMNOPQRSTUVXYWZ";
			text += "0123456789";
			text = text + "abcdefghijklmnopqrstuvxywz" + upper;
			break;
		}
		// Same set as kAllChars minus the backslash-to-tilde group, which getForbiddenCharsForType
		// lists instead.
		case EType.kAllExceptSpecial:
		{
			string space = " ";
			string punctuation = "!@#$%^&*()\"',./_=";
			string upper = "ABCDEFGHIJKLMNOPQRSTUVXYWZ";
			string lower = "abcdefghijklmnopqrstuvxywz";
			text += "0123456789";
			text += "-+";
			text = text + lower + upper + punctuation + space;
			break;
		}
		}
		return text;
	}

	public static string getForbiddenCharsForType(EType type)
	{
		string text = string.Empty;
		if (type == EType.kAllExceptSpecial)
		{
			// Adds form feed, newline, carriage return and the tabs, so a multi-line value fails
			// with kContainsSpecialChars.
			text = text + "\\:{}[]|;<>?`~" + "\f\n\r\t\v";
		}
		return text;
	}

	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			base.Dispose(true);
		}
		else
		{
			base.Dispose(false);
		}
	}
}
