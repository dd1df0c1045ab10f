namespace Jalranix.RrxEnums
{
    public enum PromptType
    {
        kNone = -1,
        kPickOneElement = 0,
        kSelectElements = 1,
        kHighlight = 2
    }
}
