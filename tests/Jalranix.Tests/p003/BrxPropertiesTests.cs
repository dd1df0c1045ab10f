/*
 * Tests for string properties, their validation, value status flags and maximum index, for a
 * multiple property that switches between child properties, and for the caching in the resource
 * manager provider. Owner is a minimal data object whose only behaviour is counting
 * onPropertyModified calls. stringProperty builds a group named General holding one string
 * property named Code with an initial value, which the tests then validate or read back through
 * that group. The BrxPropertyArrayArray that owns the groups also carries the data object that is
 * told about changes.
 */
using Jalranix.BrxData;
using Jalranix.BrxData.BrxProperties;
using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using Xunit;

namespace Jalranix.Tests.p003
{
    public class BrxPropertiesTests
    {
        class Owner : BrxIDataProperties
        {
            /// <summary>
            /// Counts calls to onPropertyModified, so a test can tell whether a valid edit reached
            /// the data object.
            /// </summary>
            public int Modified;
            public int CompareTo(object obj, int context) => 0;
            public int CompareTo(object obj) => 0;
            public object getDataId(int context) => null;
            public object createNew(NewDataType newDataType) => new Owner();
            public void copyFrom(object obj, int context) { }
            public ResultStatus createProperties(BrxPropertiesContext context) => ResultStatus.kOk;
            public ResultStatus setDataToDialog(BrxPropertiesContext context) => ResultStatus.kOk;
            public ResultStatus getDataFromDialog(BrxPropertiesContext context) => ResultStatus.kOk;
            public ResultStatus onPropertyModified(BrxPropertyBase p, BrxPropertiesContext c) { Modified++; return ResultStatus.kOk; }
            public ResultStatus highlight(object obj) => ResultStatus.kOk;
        }

        static BrxPropertyString stringProperty(BrxPropertyArrayArray groups, string initial)
        {
            BrxPropertyArray group = null;
            // The group is created under the name General at index 0, and the property is attached
            // to it at index 0.
            groups.createPropertyArray(ref group, "General", 0);
            BrxPropertyString prop = BrxPropertyString.createProperty("Code", group, 0, false);
            using (var pp = new BrxPropertyParameters())
            {
                pp.setStringValue(initial, true, false, false);
                // The value set here is the initial one: getPropertyValue reports kNotModified for
                // it until a validated edit changes it.
                Assert.Equal(ResultStatus.kOk, prop.setValue(pp));
            }
            return prop;
        }

        [Fact]
        public void ValidInputIsStoredAndReportedInvalidInputIsRejected()
        {
            var owner = new Owner();
            // WorkWithData names the object that receives onPropertyModified when a property in
            // these groups changes.
            var groups = new BrxPropertyArrayArray { WorkWithData = owner };
            BrxPropertyString prop = stringProperty(groups, "12");
            // With the integer filter only whole numbers, signed ones included, pass validation.
            prop.ValidationArray.add(new BrxDataValidationCharFilter { Type = BrxDataValidationCharFilter.EType.kNumberInteger });
            BrxPropertyArray group = prop.Parent;
            string value = null;
            Assert.Equal(ResultStatus.kNotModified, BrxPropertyString.getPropertyValue(ref value, "Code", group));

            using (var context = new BrxPropertiesContext(groups))
            {
                // "1.5" fails the integer filter: validate returns kInvalidInput, the current
                // value stays "12" and the owner is not notified.
                Assert.Equal(ResultStatus.kInvalidInput, prop.validate("1.5", context));
                Assert.Equal("12", prop.Value.ValueCurrent);
                Assert.Equal(0, owner.Modified);
                // "-7" passes, and by the time the context is disposed the owner has been notified
                // exactly once.
                Assert.Equal(ResultStatus.kOk, prop.validate("-7", context));
            }
            Assert.Equal(1, owner.Modified);
            // After the edit the status is kOk and the new text is handed out.
            Assert.Equal(ResultStatus.kOk, BrxPropertyString.getPropertyValue(ref value, "Code", group));
            Assert.Equal("-7", value);
        }

        [Fact]
        public void ParametersSetTheValueStatus()
        {
            var groups = new BrxPropertyArrayArray();
            BrxPropertyArray group = null;
            groups.createPropertyArray(ref group, "General", 0);
            BrxPropertyString prop = BrxPropertyString.createProperty("Code", group, 0, false);
            using (var pp = new BrxPropertyParameters())
            {
                // With these arguments the value is marked not available, read-only and with a
                // read-only text box, while its button stays disabled; nothing counts as modified
                // yet.
                pp.setTextButtonValue("x", true, false, true, true, false);
                prop.setValue(pp);
            }
            Assert.Equal("x", prop.Value.ValueInitial);
            Assert.True(prop.Value[PropertyStatus.kNotAvailable]);
            Assert.True(prop.Value[PropertyStatus.kUiReadOnly]);
            Assert.True(prop.Value[PropertyStatus.kUiTextBoxBtnReadOnly]);
            Assert.False(prop.Value[PropertyStatus.kUiTextBoxBtnEnableButton]);
            Assert.False(prop.Value[PropertyStatus.kModified]);
        }

        [Fact]
        public void CharFilterChecksForbiddenTextsAndCharacters()
        {
            var forbidden = new BrxArray();
            forbidden.add("Admin");
            // kAllExceptSpecial accepts ordinary characters and rejects special ones;
            // ForbiddenTexts lists whole values that may not be entered.
            var filter = new BrxDataValidationCharFilter { Type = BrxDataValidationCharFilter.EType.kAllExceptSpecial, ForbiddenTexts = forbidden };
            object interpreted = null;
            // Comparison with the forbidden texts ignores case by default, so "ADMIN" matches
            // "Admin" and gives kAlreadyInList.
            Assert.Equal(ResultStatus.kAlreadyInList, filter.validate("ADMIN", null, null, ref interpreted));
            filter.CaseSensitive = true;
            // Once CaseSensitive is set the same text no longer matches and passes.
            Assert.Equal(ResultStatus.kOk, filter.validate("ADMIN", null, null, ref interpreted));
            // The colon counts as a special character.
            Assert.Equal(ResultStatus.kContainsSpecialChars, filter.validate("a:b", null, null, ref interpreted));
            // Empty input is refused even though it holds no forbidden text or character.
            Assert.Equal(ResultStatus.kEmptyString, filter.validate("", null, null, ref interpreted));
        }

        [Fact]
        public void MaxIndexIsTheHighestNumberAfterTheName()
        {
            var groups = new BrxPropertyArrayArray();
            BrxPropertyString prop = stringProperty(groups, "Room 3");
            using (var pp = new BrxPropertyParameters())
            {
                pp.setStringValue("Room 12", true, false, false);
                prop.setValue(pp);
                pp.setStringValue("Roof 40", true, false, false);
                prop.setValue(pp);
            }
            int max = -1;
            // All values set are searched: "Room 3" and "Room 12" give 3 and 12, while "Roof 40"
            // does not start with Room and is skipped, so the maximum is 12.
            prop.getMaxIndex("Room", ref max);
            Assert.Equal(12, max);
        }

        // A multiple property asked for a child it does not have is left with no current child,
        // and a child named later becomes current again.
        [Fact]
        public void MultiplePropertyAskedForAnUnknownChildHasNoCurrentChild()
        {
            var groups = new BrxPropertyArrayArray();
            BrxPropertyArray group = null;
            groups.createPropertyArray(ref group, "Output", 0);
            // The multiple property keeps its children in its own Properties group; each child is
            // a string list offering the single entry No template.
            BrxPropertyMultiple output = BrxPropertyMultiple.createProperty("Template", group, 0);
            var templates = new BrxArray();
            templates.add("No template");
            BrxPropertyStringList.createProperty("Template_Excel", output.Properties, 0, templates, false);
            BrxPropertyStringList.createProperty("Template_CSV", output.Properties, 1, templates, false);
            output.setCurrentProperty("Template_Excel");
            // With a current child set, a grid cell can be made.
            output.createDataGridViewCell();

            // An unknown name clears the current child instead of keeping Template_Excel.
            output.setCurrentProperty("Template_PDF");
            Assert.Null(output.CurrentProperty);
            // Without a current child no cell is made and null comes back.
            Assert.Null(output.createDataGridViewCell());
            output.setCurrentProperty("Template_CSV");
            Assert.Equal("Template_CSV", output.CurrentProperty.Name);
        }

        [Fact]
        public void ProviderCachesManagersAndKeepsProjectCultures()
        {
            // The provider keeps its managers and project culture in static state, so the test
            // resets it first and last to stay independent of other tests.
            BrxResourceManagerProvider.reset();
            // kBuildingBookInternational maps to the Jalranix.BrxUi.ResBuildingBook namespace.
            Assert.Equal("Jalranix.BrxUi.ResBuildingBook", BrxResourceManagerProvider.getNameSpaceForModule(Modules.kBuildingBookInternational));
            var asm = typeof(BrxPropertiesTests).Assembly;
            BrxResourceManager first = BrxResourceManagerProvider.getResourceManager(Modules.kBuildingPartQuantities, asm, Culture.kGerman);
            // A second request with the same module, assembly and culture returns the cached
            // manager; a different culture gets a new one.
            Assert.Same(first, BrxResourceManagerProvider.getResourceManager(Modules.kBuildingPartQuantities, asm, Culture.kGerman));
            Assert.NotSame(first, BrxResourceManagerProvider.getResourceManager(Modules.kBuildingPartQuantities, asm, Culture.kFrench));
            BrxResourceManagerProvider.setProjectCulture(Culture.kGerman);
            // Only the first project culture set sticks: German stays after French is set.
            BrxResourceManagerProvider.setProjectCulture(Culture.kFrench);
            Assert.Equal(Culture.kGerman, BrxResourceManagerProvider.getProjectCulture());
            BrxResourceManagerProvider.reset();
            Assert.Equal(Culture.kInvalid, BrxResourceManagerProvider.getProjectCulture());
        }
    }
}
