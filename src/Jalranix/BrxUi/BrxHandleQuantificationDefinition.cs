// BrxEnumColumnStyleData reads a column's style as the host's slanted-or-vertical column type.
namespace Jalranix.BrxUi
{
    public class BrxHandleQuantificationDefinition
    {
        /// <summary>The column styles, in the order of the host's column type values.</summary>
        public enum ColumnStyle
        {
            Vertical = 0,
            Slanted_Angle = 1,
            Slanted_EndPoint = 2,
        }
    }
}
