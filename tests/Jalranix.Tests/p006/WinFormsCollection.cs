using Xunit;

namespace Jalranix.Tests.p006
{
    // Tests that build Windows Forms controls run alone: libgdiplus crashes when forms are made on
    // two threads at once.
    [CollectionDefinition("p006 WinForms", DisableParallelization = true)]
    public class WinFormsCollection
    {
    }
}
