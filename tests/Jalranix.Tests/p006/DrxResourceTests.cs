/*
 * Tests the static resource manager provider and the localisation helpers. The provider caches
 * managers per module and culture, maps modules to resource namespaces, and fixes the project
 * culture on its first set until reset. The tests also cover the text given for a missing string
 * and the replacement of {MODULE} with the project's module name. The UI culture is kept per
 * current project. Because all of this is static state, tests that change the current project set
 * it back to kNone.
 */
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Xunit;

namespace Jalranix.Tests.p006
{
    // One class, so the provider's static caches are not used by two tests at once.
    public class DrxResourceTests
    {
        /// <summary>
        /// The assembly holding DrxResourceManager serves as the resource source for every module
        /// here.
        /// </summary>
        private static readonly System.Reflection.Assembly Asm = typeof(DrxResourceManager).Assembly;

        [Fact]
        public void ProviderKeepsOneManagerPerCultureAndModule()
        {
            // The base module's assembly is registered because the {MODULE} replacement reads from
            // the base resources.
            DrxResourceManagerProvider.setResourceAssembly(Modules.kDrxBase, Asm);
            DrxResourceManager neutral = DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational, Asm, Culture.kNeutral);
            // The overload without an assembly returns the manager cached by the first call.
            Assert.Same(neutral, DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational, Culture.kNeutral));
            // A different culture or a different module gets its own manager.
            Assert.NotSame(neutral, DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational, Culture.kGerman));
            Assert.NotSame(neutral, DrxResourceManagerProvider.getResourceManager(Modules.kRoomQuantities, Asm, Culture.kNeutral));
            // The assembly passed when creating a manager is remembered for that module.
            Assert.Same(Asm, DrxResourceManagerProvider.getResourceAssembly(Modules.kAreaCalculationInternational));

            Assert.Equal("Jalranix.DrxUi.ResAreaCalculation", DrxResourceManagerProvider.getNameSpaceForModule(Modules.kAreaCalculationInternational));
            Assert.Equal("Jalranix.DrxPrj", DrxResourceManagerProvider.getNameSpaceForModule(Modules.kDrxBase_Project));
            // kAreaCalculation maps to no namespace at all.
            Assert.Equal("", DrxResourceManagerProvider.getNameSpaceForModule(Modules.kAreaCalculation));

            // Only the project resource module is served as project resources.
            Assert.True(DrxResourceManagerProvider.isProjectResourceManager(Modules.kDrxBase_Project));
            Assert.False(DrxResourceManagerProvider.isProjectResourceManager(Modules.kDrxBase));

            DrxResourceManagerProvider.setProjectCulture(Culture.kGerman);
            Assert.Equal(Culture.kGerman, DrxResourceManagerProvider.getProjectCulture());
            DrxResourceManagerProvider.setProjectCulture(Culture.kFrench);
            // The second set is ignored; the first culture stays until reset.
            Assert.Equal(Culture.kGerman, DrxResourceManagerProvider.getProjectCulture());
            // reset clears the culture to kInvalid and drops cached managers, so the next request
            // creates a new one.
            DrxResourceManagerProvider.reset();
            Assert.Equal(Culture.kInvalid, DrxResourceManagerProvider.getProjectCulture());
            Assert.NotSame(neutral, DrxResourceManagerProvider.getResourceManager(Modules.kAreaCalculationInternational, Culture.kNeutral));
        }

        [Fact]
        public void MissingStringShowsItsIdAndModuleName()
        {
            DrxResourceManagerProvider.setResourceAssembly(Modules.kDrxBase, Asm);
            using (var resMgr = new DrxResourceManager("Jalranix.DrxUi.ResAreaCalculation", Asm, Culture.kNeutral))
            {
                string text = "stale";
                // The lookup fails and the "stale" text is cleared to null or empty.
                Assert.NotEqual(ResultStatus.kOk, resMgr.getString(false, "RoomName", ref text));
                Assert.True(string.IsNullOrEmpty(text));
                // The overload without ref returns readable text naming the id and the namespace
                // instead of failing.
                Assert.Equal("Missing String [RoomName] from [Jalranix.DrxUi.ResAreaCalculation]", resMgr.getString(false, "RoomName"));
            }
            using (var none = new DrxResourceManager("", Asm, Culture.kNeutral))
            {
                string text = null;
                // A manager with an empty namespace reports kNotFound.
                Assert.Equal(ResultStatus.kNotFound, none.getString(false, "RoomName", ref text));
            }

            // {MODULE} becomes the current project's module name, read from the base resources.
            DrxResourceManagerProvider.setCurrentProject(Projects.kAreaCalculation);
            string replaced = DrxResourceManagerProvider._replaceFirstPlaceholderWithProjectName("{MODULE}: {MODULE}");
            // Both occurrences are replaced here.
            Assert.Equal("Area Calculation: Area Calculation", replaced);
            DrxResourceManagerProvider.setCurrentProject(Projects.kNone);
        }

        [Fact]
        public void UiCultureIsKeptPerProjectAndNamedForConfig()
        {
            // The UI culture is stored per project, and a project never given one reads kInvalid.
            DrxResourceManagerProvider.setCurrentProject(Projects.kRoomBook);
            Assert.Equal(Culture.kInvalid, DrxLocalisation.getUiCulture());
            DrxLocalisation.setUiCulture(Culture.kPolish);
            Assert.Equal(Culture.kPolish, DrxLocalisation.getUiCulture());
            DrxResourceManagerProvider.setCurrentProject(Projects.kBuildingParts);
            Assert.Equal(Culture.kInvalid, DrxLocalisation.getUiCulture());
            DrxResourceManagerProvider.setCurrentProject(Projects.kNone);

            // The config text is the lowercase three-letter form, and parsing ignores case.
            Assert.Equal("deu", DrxLocalisation.getTextForConfigFromCulture(Culture.kGerman));
            Assert.Equal(Culture.kGerman, DrxLocalisation.getCultureFromText("DEU"));
            // Culture to text and back round-trips.
            Assert.Equal(Culture.kBrazil, DrxLocalisation.getCultureFromText(DrxLocalisation.getTextFromCulture(Culture.kBrazil)));
            // Empty text gives kFirst, while text matching no culture gives kInvalid.
            Assert.Equal(Culture.kFirst, DrxLocalisation.getCultureFromText(""));
            Assert.Equal(Culture.kInvalid, DrxLocalisation.getCultureFromText("xx-yy"));
        }
    }
}
