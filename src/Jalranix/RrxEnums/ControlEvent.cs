/*
 * Property grid cell events for click, validating and end edit; -1 is invalid.
 */
namespace Jalranix.RrxEnums
{
    public enum ControlEvent
    {
        kInvalid = -1,
        kPropertyGridViewCellClick = 0,
        kPropertyGridViewCellValidating = 1,
        kPropertyGridViewCellEndEdit = 2
    }
}
