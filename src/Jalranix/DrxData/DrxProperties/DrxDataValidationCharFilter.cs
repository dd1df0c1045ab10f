/*
 * Checks that a string property value is acceptable text: not empty unless allowed, not one of a
 * list of forbidden texts, and made only of characters that the filter type permits or free of
 * those it forbids. validate gets both character sets from the two static helpers on each call, so
 * a change made through Type takes effect on the next validation. The forbidden-text list is held
 * by reference, and its case sensitivity is switched to match this filter each time validate
 * reaches the list check. compare and toString give no real result for this validator.
 */
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Jalranix.DrxData.DrxProperties;

public class DrxDataValidationCharFilter : DrxDataValidation
{
    /// <summary>
    /// kNumberInteger, kNumberFloat, kAllChars and kAlphaNumeric are checked against an allowed
    /// set, and kAllExceptSpecial against a forbidden set. kInvalid has neither set, so any
    /// non-empty text passes its character check.
    /// </summary>
    public enum EType
    {
        kInvalid = -1,
        kNumberInteger,
        kNumberFloat,
        kAllChars,
        kAlphaNumeric,
        kAllExceptSpecial
    }

    protected EType mType;
    protected DrxArray mForbiddenTexts;
    protected bool mbCaseSensitive;
    protected bool mbAllowEmptyString;

    /// <summary>
    /// Case sensitivity starts on and empty strings start rejected; forbiddenTexts may be null,
    /// which skips the list check. If an assignment throws, the finally block disposes the base
    /// before the exception leaves.
    /// </summary>
    public DrxDataValidationCharFilter(EType type, DrxArray forbiddenTexts) 
    { 
    bool b = false ;
 try {
    mType = type;
    mForbiddenTexts = forbiddenTexts;
    mbCaseSensitive = true;
    mbAllowEmptyString = false;
        b = true;
    } finally{
        if (!b){
            base.Dispose(true);
        }
    }
}

    private void cleanup()
    {

    }

    /// <summary>
    /// Checks run in a fixed order and the first failure wins: null value, non-string (exact type
    /// match), empty string, forbidden text, then each character. On success the same string is
    /// handed back unchanged as interpretedValue; on failure interpretedValue keeps what the caller
    /// passed.
    /// </summary>
    public override ResultStatus validate(object value, ref object interpretedValue)
    {
        string allowedChars = DrxDataValidationCharFilter.getAllowedCharsForType(mType);
        string forbiddenChars = DrxDataValidationCharFilter.getForbiddenCharsForType(mType);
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
        // With AllowEmptyString on, an empty string gets past this check and then through the
        // character loops, which have nothing to check, so it ends in kOk unless the
        // forbidden-text list finds it.
        if (string.IsNullOrEmpty((string)value) && !mbAllowEmptyString)
        {
            return ResultStatus.kEmptyString;
        }
        if (mForbiddenTexts != null)
        {
            // The list's key comparison is set from this filter's flag before the search, so a
            // list that other code also uses is left in this filter's case mode afterwards.
            byte notCaseSensitive = (byte)((!mbCaseSensitive) ? 1 : 0);
            mForbiddenTexts.KeyIsStringNotCaseSensitive = (notCaseSensitive != 0);
            if (mForbiddenTexts.find(value))
            {
                GC.KeepAlive(this);
                return ResultStatus.kAlreadyInList;
            }
        }
        string text = (string)value;
        // Only kAllExceptSpecial has forbidden characters, so that type never consults its allowed
        // set: an accented letter passes it, while a tab fails with kContainsSpecialChars.
        if (!string.IsNullOrEmpty(forbiddenChars))
        {
            for (int index = 0; index < text.Length; index++)
            {
                if (forbiddenChars.IndexOf(text[index]) >= 0)
                {
                    GC.KeepAlive(this);
                    return (mType == EType.kAllExceptSpecial) ? ResultStatus.kContainsSpecialChars : ResultStatus.kInvalidInput;
                }
            }
        }
        else if (!string.IsNullOrEmpty(allowedChars))
        {
            for (int index = 0; index < text.Length; index++)
            {
                if (allowedChars.IndexOf(text[index]) < 0)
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

    /// <summary>
    /// Gives an empty string for kInvalid, never null. The set built for kAllExceptSpecial is not
    /// used by validate, because that type's forbidden set is non-empty and is checked instead.
    /// </summary>
    public static string getAllowedCharsForType(EType type)
    {
        string result = string.Empty;
        switch (type)
        {
        case EType.kNumberInteger:
            {
                string digits = "0123456789";
                string signs = "-+";
                result = digits + signs;
                break;
            }
        case EType.kNumberFloat:
            {
                string digits = "0123456789";
                string signs = "-+";
                result = digits + signs;
                // The separator comes from the current culture at call time, so under a culture
                // that uses a comma "1,5" passes and "1.5" fails.
                result += (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator ?? "");
                break;
            }
        case EType.kAllChars:
            {
                string space = " ";
                string special = "\\:{}[]|;<>?`~";
                string punctuation = "!@#$%^&*()\"',./_=";
                string upper = "ABCDEFGHIJKLMNOPQRSTUVXYWZ";
                string lower = "abcdefghijklmnopqrstuvxywz";
                string digits = "0123456789";
                string signs = "-+";
                result = ((digits + signs + lower + upper + punctuation + special + space) ?? "");
                break;
            }
        case EType.kAlphaNumeric:
            {
                string upper = "ABCDEFGHIJKLMNOPQRSTUVXYWZ";
                string lower = "abcdefghijklmnopqrstuvxywz";
                string digits = "0123456789";
                result = digits + lower + upper;
                break;
            }
        case EType.kAllExceptSpecial:
            {
                string space = " ";
                string punctuation = "!@#$%^&*()\"',./_=";
                string upper = "ABCDEFGHIJKLMNOPQRSTUVXYWZ";
                string lower = "abcdefghijklmnopqrstuvxywz";
                string digits = "0123456789";
                string signs = "-+";
                result = digits + signs + lower + upper + punctuation + space;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Only kAllExceptSpecial forbids anything: the special symbols plus form feed, newline,
    /// carriage return, tab and vertical tab. Every other type gets an empty string.
    /// </summary>
    public static string getForbiddenCharsForType(EType type)
    {
        string result = string.Empty;
        if (type == EType.kAllExceptSpecial)
        {
            string special = "\\:{}[]|;<>?`~";
            string whitespace = "\f\n\r\t\v";
            result = special + whitespace;
        }
        return result;
    }

    public EType Type {
        get { return mType; }
        set { mType = value; }
    }

    public DrxArray ForbiddenTexts {
        get { return mForbiddenTexts; }
        set { mForbiddenTexts = value; }
    }

    public bool CaseSensitive {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return mbCaseSensitive; }
        [param: MarshalAs(UnmanagedType.U1)]
        set { mbCaseSensitive = value; }
    }

    public bool AllowEmptyString {
        [return: MarshalAs(UnmanagedType.U1)]
        get { return mbAllowEmptyString; }
        [param: MarshalAs(UnmanagedType.U1)]
        set { mbAllowEmptyString = value; }
    }

    /// <summary>
    /// cleanup runs inside try, so the base is disposed even if cleanup throws.
    /// </summary>
    protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            try {cleanup(); }
            finally {
                base.Dispose(true);
            }
        }
        else
        {
            base.Dispose(false);
        };
    }

}
