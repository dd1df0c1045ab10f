using Jalranix.DrxData;
using Jalranix.DrxData.DrxDeu;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Xunit;

namespace Jalranix.Tests.p001
{
    public class DrxDeuAreaCalculationOptionsTests
    {
        // DIN 277 options: the minimum sub-room height (1.5 m by default) reaches the algorithm
        // only while its rule is switched on; switched off, 0 is passed so no sub-room drops out.
        [Fact]
        public void SubRoomHeightMinIsPassedOnlyWhileItsRuleIsOn()
        {
            var app = new Autodesk.Revit.ApplicationServices.Application();
            using (new DrxContext(app.NewProjectDocument("")))
            {
                var options = new DrxDeuAreaCalculationOptionsData();
                Assert.Equal(1.5 / 0.3048, options.SubRoomHeightMin, 6);

                var context = new DrxAlgorithmContextData();
                Assert.Equal(ResultStatus.kOk, options.process(ProcessType.kIgnoreSubRoomHeightMin, context));
                Assert.Equal(options.SubRoomHeightMin, context.mdValue, 9);

                options.IgnoreSubRoomHeightMin = false;
                options.process(ProcessType.kIgnoreSubRoomHeightMin, context);
                Assert.Equal(0.0, context.mdValue);

                Assert.Equal(ResultStatus.kInvalidInput, options.process(ProcessType.kIgnoreSubRoomHeightMin, null));
            }
        }
    }
}
