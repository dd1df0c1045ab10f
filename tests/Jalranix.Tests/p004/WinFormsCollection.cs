using Xunit;

namespace Jalranix.Tests.p004
{
    // The 004 control tests make forms and run alone: libgdiplus crashes on forms made on two
    // threads at once.
    [CollectionDefinition("p004 WinForms", DisableParallelization = true)]
    public class WinFormsCollection
    {
    }
}
