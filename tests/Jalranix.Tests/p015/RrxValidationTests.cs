/*
 * Tests text validation. A character filter is checked with a list of forbidden words and with
 * flags for case and empty text. A property's validator array is checked running its filters in
 * turn. The tests also check finding the highest number after a name and converting between
 * culture texts and the Culture enum in both directions.
 */
using Jalranix.RrxData;
using Jalranix.RrxData.RrxProperties;
using Jalranix.RrxDataManagers;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.p015
{
    public class RrxValidationTests
    {
        [Fact]
        public void CharFilterRejectsForbiddenTextsEmptyTextAndForeignChars()
        {
            RrxArray forbidden = new RrxArray();
            forbidden.add("Wall");
            RrxDataValidationCharFilter filter = new RrxDataValidationCharFilter(RrxDataValidationCharFilter.EType.kAlphaNumeric, forbidden);
            object interpreted = null;
            // Before CaseSensitive is turned off, "wall" does not match the forbidden "Wall", so
            // it passes and comes back unchanged as interpreted.
            Assert.Equal(ResultStatus.kOk, filter.validate("wall", ref interpreted));
            Assert.Equal("wall", interpreted);
            filter.CaseSensitive = false;
            // Once case is ignored, "wall" matches "Wall" and the filter reports kAlreadyInList.
            Assert.Equal(ResultStatus.kAlreadyInList, filter.validate("wall", ref interpreted));
            // The hyphen is not alphanumeric, so the filter rejects the text.
            Assert.Equal(ResultStatus.kInvalidInput, filter.validate("wall-2", ref interpreted));
            // Empty text is rejected until AllowEmptyString is set.
            Assert.Equal(ResultStatus.kEmptyString, filter.validate("", ref interpreted));
            filter.AllowEmptyString = true;
            Assert.Equal(ResultStatus.kOk, filter.validate("", ref interpreted));
        }

        [Fact]
        public void PropertyValidatorsRunInTurnUntilOneFails()
        {
            RrxPropertyBase property = new RrxPropertyBase();
            RrxDataValidationArray validators = property.ValidationArray;
            // Adding a validator with a null property is expected to return kNullReference.
            Assert.Equal(ResultStatus.kNullReference, validators.add(new RrxDataValidationCharFilter(RrxDataValidationCharFilter.EType.kNumberInteger, null), null));
            validators.add(new RrxDataValidationCharFilter(RrxDataValidationCharFilter.EType.kNumberInteger, null), property);
            validators.add(new RrxDataValidationCharFilter(RrxDataValidationCharFilter.EType.kAlphaNumeric, null), property);
            object interpreted = null;
            // "12" passes both the integer filter and the alphanumeric filter.
            Assert.Equal(ResultStatus.kOk, validators.validate("12", ref interpreted));
            Assert.Equal("12", interpreted);
            // The minus sign is not accepted by every filter, so validation ends with
            // kInvalidInput.
            Assert.Equal(ResultStatus.kInvalidInput, validators.validate("-12", ref interpreted));
            Assert.Equal(ResultStatus.kNullReference, validators.validate(null, ref interpreted));
        }

        [Fact]
        public void StringPropertyFindsTheHighestIndexAfterAName()
        {
            RrxPropertyString property = new RrxPropertyString();
            property.Values.add(new RrxPropertyValue("Wall 2"));
            property.Values.add(new RrxPropertyValue("Wall 7"));
            property.Values.add(new RrxPropertyValue("Door 9"));
            property.Values.add(new RrxPropertyValue("Wallpaper"));
            int maxIndex = -1;
            // "Wall 2" and "Wall 7" give 2 and 7. "Door 9" starts with another name, and
            // "Wallpaper" has no number after "Wall", so the maximum is 7.
            property.getMaxIndex("Wall", ref maxIndex);
            Assert.Equal(7, maxIndex);
        }

        [Fact]
        public void CultureTextsReadBothWays()
        {
            // Both the three-letter "DEU" and "fr-FR" are read; an unknown text gives kInvalid,
            // and the reverse conversion gives lower-case "de-de".
            Assert.Equal(Culture.kGerman, RrxLocalisation.getCultureFromText("DEU"));
            Assert.Equal(Culture.kFrench, RrxLocalisation.getCultureFromText("fr-FR"));
            Assert.Equal(Culture.kInvalid, RrxLocalisation.getCultureFromText("xx-xx"));
            Assert.Equal("de-de", RrxLocalisation.getTextFromCulture(Culture.kGerman));
        }
    }
}
