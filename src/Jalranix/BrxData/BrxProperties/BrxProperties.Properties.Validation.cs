/*
 * Defines validators for property values: integer and floating-point range settings, a character
 * filter for text, and minimal boolean and array validators, all derived from BrxDataValidation.
 * Only the floating-point range and the character filter carry validation logic. Each of these
 * takes a raw value, returns a ResultStatus, and on kOk writes the accepted value into the
 * caller's interpretedValue. The float range first turns text into a number, through either the
 * shared unit converter or a culture-aware parse, then tests it against the bounds chosen by
 * RangeType. The character filter checks type, emptiness and a list of forbidden texts, then tests
 * each character against per-type sets built by its two static helpers.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;

using Jalranix.BrxDataManagers;
using Jalranix.BrxUtils;
using Jalranix.BrxEnums;


namespace Jalranix.BrxData.BrxProperties
{
    /// <summary>
    /// Stores an integer range with its RangeType, a unit and an interpreted value, exposed through
    /// the properties below; the class declares no validate override of its own.
    /// </summary>
    public class BrxDataValidationIntRange : BrxDataValidation
    {
        #region  members
        protected int mnRangeMin;
        protected int mnRangeMax;
        /// <summary>
        /// Written only through the InterpretedValue setter; no method in this class assigns it.
        /// </summary>
        protected int mnInterpretedValue;
        protected bool mbUseUnitConversion;
        protected Units mUnit;
        protected ValidationRangeType mRangeType;
        #endregion

        private void cleanUp()
        {
        }

        #region properties
        public int RangeMin
        {
            get { return mnRangeMin; }
            set { mnRangeMin = value; }
        }

        public int RangeMax
        {
            get { return mnRangeMax; }
            set { mnRangeMax = value; }
        }
        public int InterpretedValue
        {
            get { return mnInterpretedValue; }
            set { mnInterpretedValue = value; }
        }

        public bool UseUnitConversion
        {
            // U1 makes interop callers see the flag as a one-byte value rather than the default
            // four-byte BOOL; the other bool properties in this file use the same marshalling.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbUseUnitConversion; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbUseUnitConversion = value; }
        }

        public Units Unit
        {
            get { return mUnit; }
            set { mUnit = value; }
        }

        public ValidationRangeType RangeType
        {
            get { return mRangeType; }
            set { mRangeType = value; }
        }
        #endregion
        /// <summary>
        /// With disposing true, the empty try returns at once and the finally still calls
        /// base.Dispose(true), so base disposal runs once on either branch. The last line is
        /// reached only when disposing is false.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {

                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
    /// <summary>
    /// Range validator for doubles. On success, validate stores the accepted number both in
    /// InterpretedValue and in the caller's ref argument.
    /// </summary>
    public class BrxDataValidationFloatRange : BrxDataValidation
    {
        #region  members
        /// <summary>
        /// Which of the two bounds applies, and whether it is inclusive, depends on mRangeType.
        /// </summary>
        protected double mdRangeMin;
        protected double mdRangeMax;
        protected double mdInterpretedValue;
        protected bool mbUseUnitConversion;
        protected Units mUnit;
        protected ValidationRangeType mRangeType;
        #endregion

        private void cleanUp()
        {
        }

        #region properties
        public double RangeMin
        {
            get { return mdRangeMin; }
            set { mdRangeMin = value; }
        }

        public double RangeMax
        {
            get { return mdRangeMax; }
            set { mdRangeMax = value; }
        }
        public double InterpretedValue
        {
            get { return mdInterpretedValue; }
            set { mdInterpretedValue = value; }
        }

        public ValidationRangeType RangeType
        {
            get { return mRangeType; }
            set { mRangeType = value; }
        }

        public Units Unit
        {
            get { return mUnit; }
            set { mUnit = value; }
        }

        public bool UseUnitConversion
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbUseUnitConversion; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbUseUnitConversion = value; }
        }

        #endregion
        /// <summary>
        /// A number, or a text read as a number (in the unit, when the unit converter is used), is
        /// taken when it lies in the range and handed back as the interpreted value; one outside
        /// the range gives kOutOfRange, whose message names the range.
        /// </summary>
        public override ResultStatus validate(object value, BrxPropertyBase property, BrxPropertiesContext context, ref object interpretedValue)
        {
            double number = 0.0;
            // Text is parsed first, and a failed parse returns its status before any range test,
            // so kOutOfRange is only reported for values that became numbers.
            if (value is string text)
            {
                // With unit conversion, the converter's own status is passed through. Otherwise
                // NumberStyles.Float with the current culture is used, so "1,5" is 1.5 under a
                // comma-decimal culture but kNotNumeric under en-US, because Float does not allow
                // thousands separators.
                ResultStatus status = mbUseUnitConversion ? BrxUtilDb.unitConverter.fromString(mUnit, text, ref number)
                    : (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number) ? ResultStatus.kOk : ResultStatus.kNotNumeric);
                if (status != ResultStatus.kOk)
                    return status;
            }
            else if (value is double d)
                number = d;
            else
                return value == null ? ResultStatus.kNullReference : ResultStatus.kNotNumeric;
            // By here the number came from text or from a boxed double; a boxed int or float has
            // already returned kNotNumeric, and null kNullReference. inRange starts true, so a
            // RangeType not listed below accepts any number.
            bool inRange = true;
            switch (mRangeType)
            {
                // Example with min 0 and max 10: the value 10 passes here but fails the right-open
                // case below, since 10 < 10 is false; the value 0 fails both left-open cases.
                case ValidationRangeType.kLeftClosedRightClosed: inRange = mdRangeMin <= number && number <= mdRangeMax; break;
                case ValidationRangeType.kLeftClosedRightOpened: inRange = mdRangeMin <= number && number < mdRangeMax; break;
                case ValidationRangeType.kLeftOpenedRightClosed: inRange = mdRangeMin < number && number <= mdRangeMax; break;
                case ValidationRangeType.kLeftOpenedRightOpened: inRange = mdRangeMin < number && number < mdRangeMax; break;
                // The infinite cases ignore one bound entirely: mdRangeMin is not read for
                // left-infinite types, and mdRangeMax is not read for right-infinite ones.
                case ValidationRangeType.kLeftInfiniteRightClosed: inRange = number <= mdRangeMax; break;
                case ValidationRangeType.kLeftInfiniteRightOpened: inRange = number < mdRangeMax; break;
                case ValidationRangeType.kLeftOpenedRightInfinite: inRange = mdRangeMin < number; break;
                case ValidationRangeType.kLeftClosedRightInfinite: inRange = mdRangeMin <= number; break;
            }
            // A rejected number leaves both InterpretedValue and the caller's interpretedValue
            // unchanged.
            if (!inRange)
                return ResultStatus.kOutOfRange;
            // The stored value is the parsed or converted number, not the original text, and the
            // caller receives it boxed as a double.
            mdInterpretedValue = number;
            interpretedValue = number;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Same disposal pattern as the integer range: base disposal runs once, whichever branch is
        /// taken.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {

                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
    /// <summary>
    /// Validates strings against a character set chosen by Type, an optional list of forbidden
    /// whole texts and an empty-string rule; its compare and toString return fixed values.
    /// </summary>
    public class BrxDataValidationCharFilter : BrxDataValidation
    {
        #region  members
        protected EType mType;
        /// <summary>
        /// Optional; when it is null, the whole-text check is skipped.
        /// </summary>
        protected BrxArray mForbiddenTexts;
        protected bool mbCaseSensitive;
        /// <summary>
        /// When false, an empty string gets kEmptyString. When true, an empty string goes on
        /// through the remaining checks and, having no characters to scan, ends in kOk unless
        /// mForbiddenTexts finds it.
        /// </summary>
        protected bool mbAllowEmptyString;
        #endregion

        private void cleanUp()
        {
        }

        #region overrides
        /// <summary>
        /// Checks run in a fixed order and the first failure wins: null, character set, type,
        /// emptiness, forbidden texts, then characters. So a text that is in the forbidden list and
        /// also holds bad characters reports kAlreadyInList.
        /// </summary>
        public override ResultStatus validate(object value, BrxPropertyBase property, BrxPropertiesContext context, ref object interpretedValue)
        {
            if (value == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }

            // The helper returns string.Empty for kInvalid, which later skips the
            // allowed-character scan.
            string textsToFind = getAllowedCharsForType(mType);
            if (textsToFind == null)
            {
                GC.KeepAlive(this);
                return ResultStatus.kNullReference;
            }

            // This is an exact type comparison, so any non-string value, such as a boxed number,
            // gives kNotThatKindOfElement.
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

            if (string.IsNullOrEmpty((string)value) && !mbAllowEmptyString)
            {
                return ResultStatus.kEmptyString;
            }

            if (mForbiddenTexts != null)
            {
                // The array's case flag is rewritten from mbCaseSensitive on every call, so a
                // change to CaseSensitive takes effect at the next validation.
                mForbiddenTexts.KeyIsStringNotCaseSensitive = !mbCaseSensitive;
                //! check for forbidden text
                if (mForbiddenTexts.find(value))
                {
                    GC.KeepAlive(this);
                    return ResultStatus.kAlreadyInList;
                }
            }

            // Only kAllExceptSpecial has forbidden characters. For that type the allowed-character
            // scan in the else branch is skipped, so characters outside both sets, such as
            // accented letters, pass.
            string forbiddenTexts = getForbiddenCharsForType(mType);
            if (!string.IsNullOrEmpty(forbiddenTexts))
            {
                //! check for forbidden characters
                for (int i = 0, n = ((string)value).Length; i < n; i++)
                {
                    // Example for kAllExceptSpecial: "a:b" stops at ':' and returns
                    // kContainsSpecialChars; a tab also stops the scan, because it is one of the
                    // escape characters.
                    if (forbiddenTexts.IndexOf(((string)value)[i]) >= 0)
                    {
                        // Only kAllExceptSpecial has its own status; every other type leaves the
                        // switch and returns kInvalidInput.
                        switch (mType)
                        {
                            case EType.kInvalid:
                            case EType.kNumberInteger:
                            case EType.kNumberFloat:
                            case EType.kAllChars:
                            case EType.kAlphaNumeric:
                                break;
                            case EType.kAllExceptSpecial:
                                GC.KeepAlive(this);
                                return ResultStatus.kContainsSpecialChars;
                            default:
                                break;
                        }
                        GC.KeepAlive(this);
                        return ResultStatus.kInvalidInput;
                    }
                }
            }
            else
            {
                //! check for all texts that are allowed to find
                if (!string.IsNullOrEmpty(textsToFind))
                {
                    // Every character must be in the allowed set. Only membership is tested, not
                    // order, so "1-2" and "+-" pass for kNumberInteger, while "12a" fails on 'a'
                    // with kInvalidInput.
                    for (int i = 0, n = ((string)value).Length; i < n; i++)
                    {
                        if (textsToFind.IndexOf(((string)value)[i]) < 0)
                        {
                            switch (mType)
                            {
                                case EType.kInvalid:
                                case EType.kNumberInteger:
                                case EType.kNumberFloat:
                                case EType.kAllChars:
                                case EType.kAlphaNumeric:
                                    break;
                                case EType.kAllExceptSpecial:
                                    GC.KeepAlive(this);
                                    return ResultStatus.kContainsSpecialChars;
                                default:
                                    break;
                            }
                            GC.KeepAlive(this);
                            return ResultStatus.kInvalidInput;
                        }
                    }
                }
            }
            // The accepted value is handed back unchanged, as the original string.
            interpretedValue = value;
            return ResultStatus.kOk;
        }

        public override CompareStatus compare(object value1, object value2, BrxPropertiesContext context)
        {
            // Gives kInvalid for any pair of values.
            return CompareStatus.kInvalid;
        }
        public override string toString(object value)
        {
            // Returns an empty string for every value.
            return string.Empty;
        }
        /// <summary>
        /// Builds the allowed set by joining constant groups. kAllChars covers digits, signs, both
        /// letter cases, the separator and special groups and a space, but no tab, newline or
        /// non-ASCII letter.
        /// </summary>
        public static string getAllowedCharsForType(EType type)
        {
            string allowed = string.Empty;
            const string alpha = "ABCDEFGHIJKLMNOPQRSTUVXYWZ";
            const string digits = "0123456789";
            const string alphaMinus = "abcdefghijklmnopqrstuvxywz";
            const string specialChars = "\\:{}[]|;<>?`~";
            const string separator = "!@#$%^&*()\"',./_=";
            const string signs = "-+";
            const string spaces = " ";

            switch (type)
            {
                case EType.kNumberInteger:
                    {
                        allowed = digits + signs;
                        break;
                    }
                case EType.kNumberFloat:
                    {
                        allowed = digits + signs;
                        // The separator is read from the current culture on each call, so for
                        // kNumberFloat "1.5" is accepted under a point-decimal culture and
                        // rejected under a comma-decimal one.
                        allowed += CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                        break;
                    }
                case EType.kAllChars:
                    {
                        allowed = digits + signs;
                        allowed += alphaMinus + alpha + separator + specialChars + spaces;
                        break;
                    }
                case EType.kAlphaNumeric:
                    {
                        // kAlphaNumeric has no signs, separators or spaces, so "a b" and "-1" both
                        // fail.
                        allowed = digits;
                        allowed += alphaMinus + alpha;
                        break;
                    }
                case EType.kAllExceptSpecial:
                    {
                        allowed = digits + signs;
                        allowed += alphaMinus + alpha + separator + spaces;
                        break;
                    }
                default:
                    break;
            }
            return allowed;
        }
        /// <summary>
        /// Non-empty only for kAllExceptSpecial, where it is the special group that kAllChars
        /// allows plus form feed, newline, carriage return, tab and vertical tab.
        /// </summary>
        public static string getForbiddenCharsForType(EType type)
        {
            string forbidden = string.Empty;
            const string specialChars = "\\:{}[]|;<>?`~";
            const string escapeChars = "\f\n\r\t\v";

            switch (type)
            {
                case EType.kAllExceptSpecial:
                    {
                        forbidden = specialChars + escapeChars;
                        break;
                    }
                default:
                    break;
            }
            return forbidden;
        }

        #endregion

        #region enums
        public enum EType
        {
            /// <summary>
            /// kInvalid gives empty allowed and forbidden sets, so validate accepts any string for
            /// this type once the earlier checks pass.
            /// </summary>
            kInvalid = -1,
            kNumberInteger,
            kNumberFloat,
            kAllChars,
            kAlphaNumeric,
            kAllExceptSpecial
        };
        #endregion
        #region properties
        public EType Type
        {
            get { return mType; }
            set { mType = value; }
        }

        public BrxArray ForbiddenTexts
        {
            get { return mForbiddenTexts; }
            set { mForbiddenTexts = value; }
        }

        public bool CaseSensitive
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbCaseSensitive; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbCaseSensitive = value; }
        }

        public bool AllowEmptyString
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mbAllowEmptyString; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { mbAllowEmptyString = value; }
        }
        #endregion

        /// <summary>
        /// Base disposal runs once on either branch, as in the range validators.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {

                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
    /// <summary>
    /// Adds only a toString that returns an empty string for every value; validation and comparison
    /// are left to the base class.
    /// </summary>
    public class BrxDataValidationBool : BrxDataValidation
    {
        private void cleanUp()
        {
        }

        #region overrides
        public override string toString(object value)
        {
            return string.Empty;
        }
        #endregion

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {

                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
    /// <summary>
    /// Holds a Unit alongside a toString that returns an empty string; nothing in this class reads
    /// mUnit.
    /// </summary>
    public class BrxDataValidationForArray : BrxDataValidation
    {
        #region  members
        protected Units mUnit;
        #endregion

        private void cleanUp()
        {
        }

        #region overrides
        public override string toString(object value)
        {
            return string.Empty;
        }
        #endregion
        #region properties

        public Units Unit
        {
            get { return mUnit; }
            set { mUnit = value; }
        }
        #endregion

        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {

                    return;
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            base.Dispose(false);
        }
    }
}
