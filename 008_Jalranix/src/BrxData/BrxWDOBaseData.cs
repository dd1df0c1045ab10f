namespace Jalranix.BrxData
{
    /// @brief Base class of the window, door and opening data: the element data with the field
    /// indexes the three share (their own fields start at 11).
    public class BrxWDOBaseData : BrxQuantityElementBaseData
    {
        /// @brief Class default constructor.
        public BrxWDOBaseData() : base()
        {
        }

        /// @brief Values of the shared fields.
        public enum EFields
        {
            kNone = -1,           ///< No value.
            kType = 0,            ///< Type name.
            kLevel = 1,           ///< Level id.
            kQuantityIds = 2,     ///< Quantity ids.
            kMeasuredHeight = 3,  ///< Measured height.
            kMeasuredWidth = 4,   ///< Measured width.
            kQuantity = 5,        ///< Quantity.
            kCost = 7,            ///< Cost.
            kOriented = 9,        ///< Marked as oriented.
            kSize = 11,           ///< Size. Number of fields.
        }
    }
}
