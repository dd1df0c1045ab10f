// The parameter definitions compare definitions under these contexts.
namespace Jalranix.BrxParameters
{
    public static class BrxConstants
    {
        /// <summary>
        /// The contexts parameter definitions compare under; cmprtUnknown is -1, the context an
        /// array holds when none is set.
        /// </summary>
        public enum CompareContext
        {
            cmprtUnknown = -1,
            cmprOnlyNameFieldStringValue = 0,
            cmprVariableDefinitionProvider = 1,
            cmprDefinitionWithCultureId = 2,
        }
    }
}
