/*
 * Tests the validators: the character filter's type, empty-text and taken-name rules, and error
 * reporting that happens only when asked and when a property allows it. It also covers a
 * property's ordered validation array and how an error provider reads the range and unit from a
 * validator. RecordingProvider counts showError calls and exposes the protected getValidatorData.
 */
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Xunit;

namespace Jalranix.Tests.p006
{
    public class DrxValidationTests
    {
        /// <summary>
        /// Runs the filter and discards the interpreted value when only the status matters.
        /// </summary>
        private static ResultStatus Check(DrxDataValidationCharFilter filter, object value)
        {
            object interpreted = null;
            return filter.validate(value, ref interpreted);
        }

        [Fact]
        public void CharFilterChecksEmptyTextThenCharacters()
        {
            var integer = new DrxDataValidationCharFilter(DrxDataValidationCharFilter.EType.kNumberInteger, null);
            object interpreted = null;
            Assert.Equal(ResultStatus.kOk, integer.validate("-12", ref interpreted));
            // The interpreted value is the same text, not a parsed number.
            Assert.Equal("-12", interpreted);
            Assert.Equal(ResultStatus.kInvalidInput, Check(integer, "12a"));
            // Empty text is checked before any characters, giving kEmptyString, and a non-string
            // gives kNotThatKindOfElement.
            Assert.Equal(ResultStatus.kEmptyString, Check(integer, ""));
            Assert.Equal(ResultStatus.kNotThatKindOfElement, Check(integer, 12));
            integer.AllowEmptyString = true;
            Assert.Equal(ResultStatus.kOk, Check(integer, ""));

            var name = new DrxDataValidationCharFilter(DrxDataValidationCharFilter.EType.kAllExceptSpecial, null);
            // Spaces and dots pass kAllExceptSpecial, while a colon or a tab is refused.
            Assert.Equal(ResultStatus.kOk, Check(name, "Room 1.2"));
            Assert.Equal(ResultStatus.kContainsSpecialChars, Check(name, "Room:1"));
            Assert.Equal(ResultStatus.kContainsSpecialChars, Check(name, "Room\t1"));
        }

        [Fact]
        public void CharFilterRefusesTakenNamesWithOrWithoutCase()
        {
            var taken = new DrxArray();
            taken.add("Office");
            taken.add("Kitchen");
            var filter = new DrxDataValidationCharFilter(DrxDataValidationCharFilter.EType.kAllChars, taken);
            // Comparison is case-sensitive by default, so "office" does not match "Office".
            Assert.Equal(ResultStatus.kAlreadyInList, Check(filter, "Office"));
            Assert.Equal(ResultStatus.kOk, Check(filter, "office"));
            // Without case sensitivity, "KITCHEN" matches "Kitchen".
            filter.CaseSensitive = false;
            Assert.Equal(ResultStatus.kAlreadyInList, Check(filter, "KITCHEN"));
            Assert.Equal(ResultStatus.kOk, Check(filter, "Hall"));
        }

        /// <summary>
        /// Counts calls and keeps the last status instead of showing anything.
        /// </summary>
        private class RecordingProvider : DrxErrorProviderBase
        {
            public int Calls;
            public ResultStatus Last;
            public override ResultStatus showError(DrxPropertyBase _property, ResultStatus res)
            {
                Calls++;
                Last = res;
                return ResultStatus.kOk;
            }

            /// <summary>
            /// Exposes the protected base helper so tests can read what it extracts.
            /// </summary>
            public ResultStatus ReadData(DrxIDataValidation validator, ref Units unit, ref double min, ref double max, ref ValidationRangeType type)
            {
                return getValidatorData(validator, ref unit, ref min, ref max, ref type);
            }
        }

        [Fact]
        public void FailedValidationIsReportedOnlyWhenAsked()
        {
            var filter = new DrxDataValidationCharFilter(DrxDataValidationCharFilter.EType.kAlphaNumeric, null);
            var provider = new RecordingProvider();
            filter.ErrorProvider = provider;
            // Assigning ErrorProvider also links the provider back to the filter.
            Assert.Same(filter, provider.Validator);

            object interpreted = null;
            Assert.Equal(ResultStatus.kOk, filter.validateAndProvideError("abc1", true, ref interpreted));
            // A false flag keeps the failure silent.
            Assert.Equal(ResultStatus.kInvalidInput, filter.validateAndProvideError("a-b", false, ref interpreted));
            Assert.Equal(0, provider.Calls);
            Assert.Equal(ResultStatus.kInvalidInput, filter.validateAndProvideError("a-b", true, ref interpreted));
            Assert.Equal(1, provider.Calls);
            Assert.Equal(ResultStatus.kInvalidInput, provider.Last);
            // Without a property attached nothing is reported.
            Assert.Equal(ResultStatus.kInvalidInput, filter.validateAndProvideError("a-b", ref interpreted));
            Assert.Equal(1, provider.Calls);
        }

        [Fact]
        public void PropertyValidatorsRunInOrderAndReportForTheProperty()
        {
            var property = new DrxPropertyCheckBox { Name = "Name" };
            var provider = new RecordingProvider();
            var alphaNumeric = new DrxDataValidationCharFilter(DrxDataValidationCharFilter.EType.kAlphaNumeric, null) { ErrorProvider = provider };
            var taken = new DrxArray();
            taken.add("Office1");
            var unique = new DrxDataValidationCharFilter(DrxDataValidationCharFilter.EType.kAllChars, taken) { ErrorProvider = provider };
            // Adding with no property is refused with kNullReference.
            Assert.Equal(ResultStatus.kNullReference, property.ValidationArray.add(unique, null));
            property.ValidationArray.add(alphaNumeric, property);
            property.ValidationArray.add(unique, property);
            // A successful add records the owning property on the validator.
            Assert.Same(property, unique.Property);

            object interpreted = null;
            Assert.Equal(ResultStatus.kOk, property.ValidationArray.validate("Office2", ref interpreted));
            Assert.Equal("Office2", interpreted);
            // The space fails the alphanumeric filter first, which gives kInvalidInput.
            Assert.Equal(ResultStatus.kInvalidInput, property.ValidationArray.validate("Office 2", ref interpreted));
            // "Office1" passes the alphanumeric filter and then fails the taken-name one, so the
            // first failing validator sets the status.
            Assert.Equal(ResultStatus.kAlreadyInList, property.ValidationArray.validate("Office1", ref interpreted));
            // One report for each of the two failures.
            Assert.Equal(2, provider.Calls);
            property.ShowErrors = false;
            // With ShowErrors off the status still comes back but nothing is reported.
            Assert.Equal(ResultStatus.kAlreadyInList, property.ValidationArray.validate("Office1", ref interpreted));
            Assert.Equal(2, provider.Calls);
        }

        [Fact]
        public void ErrorProviderReadsRangeAndUnitFromValidator()
        {
            var provider = new RecordingProvider();
            Units unit = Units.kInvalid;
            double min = 0, max = 0;
            ValidationRangeType type = ValidationRangeType.kLeftOpenedRightOpened;

            // Integer range 0 to 100, closed on both ends, in percent.
            var percent = new DrxDataValidationIntRange(0, 100, ValidationRangeType.kLeftClosedRightClosed, true, Units.kPercent);
            Assert.Equal(ResultStatus.kOk, provider.ReadData(percent, ref unit, ref min, ref max, ref type));
            Assert.Equal(Units.kPercent, unit);
            Assert.Equal(100.0, max);
            Assert.Equal(ValidationRangeType.kLeftClosedRightClosed, type);

            // Float range with only a lower bound of 2.5 and no upper end.
            var height = new DrxDataValidationFloatRange(2.5, true, ValidationRangeType.kLeftClosedRightInfinite, true, Units.kLength);
            Assert.Equal(ResultStatus.kOk, provider.ReadData(height, ref unit, ref min, ref max, ref type));
            Assert.Equal(Units.kLength, unit);
            Assert.Equal(2.5, min);
            // max was 100 after the previous call and is overwritten with 0.0 for the open upper
            // end.
            Assert.Equal(0.0, max);

            var text = new DrxDataValidationCharFilter(DrxDataValidationCharFilter.EType.kAllChars, null);
            Assert.Equal(ResultStatus.kOk, provider.ReadData(text, ref unit, ref min, ref max, ref type));
            // A character filter reports kString and kDontCare instead of a numeric range.
            Assert.Equal(Units.kString, unit);
            Assert.Equal(ValidationRangeType.kDontCare, type);
            // A null validator gives kNullReference.
            Assert.Equal(ResultStatus.kNullReference, provider.ReadData(null, ref unit, ref min, ref max, ref type));
        }
    }
}
