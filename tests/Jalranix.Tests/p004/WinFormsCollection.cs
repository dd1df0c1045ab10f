using Xunit;

namespace Jalranix.Tests.p004
{
    // Tests that make forms (the controls here, and the dialogs of other tests) run alone:
    // libgdiplus crashes on forms made on two threads at once.
    [CollectionDefinition("p004 WinForms", DisableParallelization = true)]
    public class WinFormsCollection
    {
    }
}
