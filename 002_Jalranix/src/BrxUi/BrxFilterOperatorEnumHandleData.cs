namespace Jalranix.BrxUi
{
    /// <summary>
    /// Maps filter operator enum values to localized display strings and back, using the common UI
    /// resource module for both directions.
    /// </summary>
    public class BrxFilterOperatorEnumHandleData : BrxEnumHandleData
    {
        /// <summary>
        /// Returns null when the resource manager is unavailable or the value is not one of the
        /// eight operators, so callers must handle a null label.
        /// </summary>
        public override string convertEnumItemToString(int item)
        {
            Jalranix.BrxDataManagers.BrxResourceManager resourceManager = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            if (resourceManager == null)
            {
	            return null;
            }

            if (item == ((int)BrxFilterFieldDataManager.EOperator.kEqual))
            {
	            return resourceManager.getString("Filter_Operator_Equals");
            }
            else if (item == ((int)BrxFilterFieldDataManager.EOperator.kDiffer))
            {
	            return resourceManager.getString("Filter_Operator_Differs");
            }
            else if (item == ((int)BrxFilterFieldDataManager.EOperator.kContain))
            {
	            return resourceManager.getString("Filter_Operator_Contains");
            }
            else if (item == ((int)BrxFilterFieldDataManager.EOperator.kDoesNotContain))
            {
	            return resourceManager.getString("Filter_Operator_DoesNotContain");
            }
            else if (item == ((int)BrxFilterFieldDataManager.EOperator.kLess))
            {
	            return resourceManager.getString("Filter_Operator_Less");
            }
            else if (item == ((int)BrxFilterFieldDataManager.EOperator.kLessOrEqual))
            {
	            return resourceManager.getString("Filter_Operator_LessOrEqual");
            }
            else if (item == ((int)BrxFilterFieldDataManager.EOperator.kBigger))
            {
	            return resourceManager.getString("Filter_Operator_Bigger");
            }
            else if (item == ((int)BrxFilterFieldDataManager.EOperator.kBiggerOrEqual))
            {
	            return resourceManager.getString("Filter_Operator_BiggerOrEqual");
            }
	        return null;
        }

        /// <summary>
        /// Reverse lookup by exact, case-sensitive comparison against the current localized
        /// strings; a label saved under another UI language will not match.
        /// </summary>
        public override int convertStringToEnumItem(string str)
        {
            Jalranix.BrxDataManagers.BrxResourceManager resourceManager = Jalranix.BrxDataManagers.BrxResourceManagerProvider.getResourceManager(Jalranix.BrxEnums.Modules.kBaseUi);
            // -1 is the "no match" result here and below, so it must never be used as an operator
            // value.
            if (resourceManager == null)
            {
	            return -1;
            }

            // Checks run in a fixed order; if two resource strings were ever identical, the first
            // matching operator wins.
            if (resourceManager.getString("Filter_Operator_Equals") == str)
            {
	            return (int)BrxFilterFieldDataManager.EOperator.kEqual;
            }
            else if (resourceManager.getString("Filter_Operator_Differs") == str)
            {
	            return (int)BrxFilterFieldDataManager.EOperator.kDiffer;
            }
            else if (resourceManager.getString("Filter_Operator_Contains") == str)
            {
	            return (int)BrxFilterFieldDataManager.EOperator.kContain;
            }
            else if (resourceManager.getString("Filter_Operator_DoesNotContain") == str)
            {
	            return (int)BrxFilterFieldDataManager.EOperator.kDoesNotContain;
            }
            else if (resourceManager.getString("Filter_Operator_Less") == str)
            {
	            return (int)BrxFilterFieldDataManager.EOperator.kLess;
            }
            else if (resourceManager.getString("Filter_Operator_LessOrEqual") == str)
            {
	            return (int)BrxFilterFieldDataManager.EOperator.kLessOrEqual;
            }
            else if (resourceManager.getString("Filter_Operator_Bigger") == str)
            {
	            return (int)BrxFilterFieldDataManager.EOperator.kBigger;
            }
            else if (resourceManager.getString("Filter_Operator_BiggerOrEqual") == str)
            {
	            return (int)BrxFilterFieldDataManager.EOperator.kBiggerOrEqual;
            }
	        return -1;
        }
    }
}
