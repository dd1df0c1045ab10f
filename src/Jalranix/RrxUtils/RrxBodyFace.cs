/*
 * Wraps a raw face pointer, which starts null until a caller assigns it.
 */
namespace Jalranix.RrxUtils
{
    public class RrxBodyFace
    {
        public unsafe AModeler.Face* mFace;

        public unsafe RrxBodyFace()
        {
            mFace = null;
        }
    }
}
