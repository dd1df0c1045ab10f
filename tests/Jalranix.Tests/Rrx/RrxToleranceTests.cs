using Jalranix.RrxUtils;
using Xunit;

namespace Jalranix.Tests.Rrx
{
    public class RrxToleranceTests
    {
        [Fact]
        public void ScopedToleranceIsSharedAndRestoredOnDispose()
        {
            double before = RrxTolerance.tolerance().distanceTolerance();
            using (new RrxTolerance(0.1, 0.2, 0.3))
            {
                Assert.Equal(0.1, RrxTolerance.tolerance().distanceTolerance());
                Assert.Equal(0.2, RrxTolerance.tolerance().pointTolerance());
                Assert.Equal(0.3, RrxTolerance.tolerance().vectorTolerance());
            }
            Assert.Equal(before, RrxTolerance.tolerance().distanceTolerance());
        }
    }
}
