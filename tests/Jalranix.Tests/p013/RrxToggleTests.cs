using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Jalranix.RrxApplication;
using Xunit;

namespace Jalranix.Tests.p013
{
    public class RrxToggleTests
    {
        // Calculate as a user runs it (RrxCalculationTests), then each toggle twice: the first
        // hides what the calculation placed in the active view, the second shows it again.
        [Fact]
        public void TogglesHideAndShowWhatTheCalculationPlaced()
        {
            Host.Open(RrxCalculationTests.Model, uiapp =>
            {
                Document document = uiapp.ActiveUIDocument.Document;
                // The answer runs once the dialog has filled its grid (as in RrxCalculationTests).
                Dialogs.Answer(form => form.BeginInvoke(new System.Action(() =>
                {
                    RrxCalculationTests.tickRanges(form, "CSV");
                    Dialogs.Press(form, "mButtonCompute");
                    Dialogs.Press(form, "OK");
                })));
                string message = "";
                Assert.Equal(Result.Succeeded, new RrxCalculationStyleCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                // Each calculated surface got a finish symbol and its quantity id in the active view
                // (the Office's and the Store's floor, ceiling and four walls).
                View view = document.ActiveView;
                var symbols = new FilteredElementCollector(document).OfClass(typeof(FamilyInstance)).Where(e => e.Name == "Finish Symbol").Select(e => e.Id).ToList();
                var ids = new FilteredElementCollector(document).OfClass(typeof(AnnotationSymbol)).Where(e => e.Name == "Quantity Id").Select(e => e.Id).ToList();
                Assert.Equal(12, symbols.Count);
                Assert.Equal(12, ids.Count);
                foreach (bool hidden in new[] { true, false })
                {
                    Assert.Equal(Result.Succeeded, new RrxCalculationToggleQIDCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                    Assert.All(ids, id => Assert.Equal(hidden, view.IsHidden(id)));
                    Assert.All(symbols, id => Assert.False(view.IsHidden(id)));
                }
                foreach (bool hidden in new[] { true, false })
                {
                    Assert.Equal(Result.Succeeded, new RrxCalculationToggleFinishSymCmd().Execute(new ExternalCommandData(uiapp), ref message, new ElementSet()));
                    Assert.All(symbols, id => Assert.Equal(hidden, view.IsHidden(id)));
                    Assert.All(ids, id => Assert.False(view.IsHidden(id)));
                }
            }, new RrxCommonApp(), new RrxRoomBookInternationalApp());
        }
    }
}
