/*
 * Converts filter operators both ways between their integer enum values and the localized labels
 * shown in the UI. Both overrides fetch the base UI resource manager on every call and walk the
 * same eight operators in the same order, so an operator's resource key must stay identical in
 * both chains or its label would no longer convert back. Text-to-number returns -1 when nothing
 * matches, while number-to-text returns null.
 */
namespace Jalranix.BrxUi
{
    public class BrxFilterOperatorEnumHandleData : BrxEnumHandleData
    {
        /// <summary>
        /// Returns the label stored under the operator's "Filter_Operator_" resource key, or null
        /// when the manager is missing or the value is not one of the eight listed operators.
        /// </summary>
        public override string convertEnumItemToString(int item)
        {
            Jalranix.BrxDataManagers.BrxResourceManager resourceManager = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            if (resourceManager == null)
            {
	            return null;
            }

            if (item == ((int)Jalranix.BrxEnums.FilterOperator.kEquals))
            {
	            return resourceManager.getString("Filter_Operator_Equals");
            }
            else if (item == ((int)Jalranix.BrxEnums.FilterOperator.kDiffers))
            {
	            return resourceManager.getString("Filter_Operator_Differs");
            }
            else if (item == ((int)Jalranix.BrxEnums.FilterOperator.kContains))
            {
	            return resourceManager.getString("Filter_Operator_Contains");
            }
            else if (item == ((int)Jalranix.BrxEnums.FilterOperator.kDoesNotContain))
            {
	            return resourceManager.getString("Filter_Operator_DoesNotContain");
            }
            else if (item == ((int)Jalranix.BrxEnums.FilterOperator.kLess))
            {
	            return resourceManager.getString("Filter_Operator_Less");
            }
            else if (item == ((int)Jalranix.BrxEnums.FilterOperator.kLessOrEqual))
            {
	            return resourceManager.getString("Filter_Operator_LessOrEqual");
            }
            else if (item == ((int)Jalranix.BrxEnums.FilterOperator.kBigger))
            {
	            return resourceManager.getString("Filter_Operator_Bigger");
            }
            else if (item == ((int)Jalranix.BrxEnums.FilterOperator.kBiggerOrEqual))
            {
	            return resourceManager.getString("Filter_Operator_BiggerOrEqual");
            }
	        return null;
        }

        /// <summary>
        /// Inverse of convertEnumItemToString: passing the exact text returned for kLess yields
        /// (int)FilterOperator.kLess. The match is an exact, case-sensitive string comparison
        /// against the current localized labels, so text produced under a different resource
        /// language would not match.
        /// </summary>
        public override int convertStringToEnumItem(string str)
        {
            Jalranix.BrxDataManagers.BrxResourceManager resourceManager = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            if (resourceManager == null)
            {
	            return -1;
            }

            // Labels are checked in order and the first equal one wins; if two operators had the
            // same localized text, the later one could never be returned.
            if (resourceManager.getString("Filter_Operator_Equals") == str)
            {
	            return (int)Jalranix.BrxEnums.FilterOperator.kEquals;
            }
            else if (resourceManager.getString("Filter_Operator_Differs") == str)
            {
	            return (int)Jalranix.BrxEnums.FilterOperator.kDiffers;
            }
            else if (resourceManager.getString("Filter_Operator_Contains") == str)
            {
	            return (int)Jalranix.BrxEnums.FilterOperator.kContains;
            }
            else if (resourceManager.getString("Filter_Operator_DoesNotContain") == str)
            {
	            return (int)Jalranix.BrxEnums.FilterOperator.kDoesNotContain;
            }
            else if (resourceManager.getString("Filter_Operator_Less") == str)
            {
	            return (int)Jalranix.BrxEnums.FilterOperator.kLess;
            }
            else if (resourceManager.getString("Filter_Operator_LessOrEqual") == str)
            {
	            return (int)Jalranix.BrxEnums.FilterOperator.kLessOrEqual;
            }
            else if (resourceManager.getString("Filter_Operator_Bigger") == str)
            {
	            return (int)Jalranix.BrxEnums.FilterOperator.kBigger;
            }
            else if (resourceManager.getString("Filter_Operator_BiggerOrEqual") == str)
            {
	            return (int)Jalranix.BrxEnums.FilterOperator.kBiggerOrEqual;
            }
	        // -1 is the shared failure value, also returned above when no resource manager is
	        // available.
	        return -1;
        }
    }
}
