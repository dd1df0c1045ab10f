using Jalranix.DrxEnums;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
    /// <summary>
    /// Data the updater keeps for one element, with its update status.
    /// </summary>
    public class DrxUpdaterElementData
    {
        protected UpdateStatus mUpdateStatus = UpdateStatus.kNotUpdated;

        public virtual UpdateStatus getUpdateStatus()
        {
            return mUpdateStatus;
        }
    }

    /// <summary>The body the updater keeps for an element.</summary>
    public class DrxUpdaterElementBodyData : DrxUpdaterElementData
    {
        protected DrxBody mBody;

        public DrxBody Body
        {
            get { return mBody; }
        }
    }
}
