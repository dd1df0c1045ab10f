/*
 * Abstract contract for converting one enum's items to and from display strings, listing those
 * strings and describing the enum.
 */
using Jalranix.RrxUtils;

namespace Jalranix.RrxUi
{
	public abstract class RrxEnumHandleData
	{
		public RrxEnumHandleData()
		{
		}

		public abstract void getAllEnumItemStrings(RrxArray arr);

		public abstract string enumDescription();

		public abstract string convertEnumItemToString(int item);

		public abstract int convertStringToEnumItem(string str);
	}
}
