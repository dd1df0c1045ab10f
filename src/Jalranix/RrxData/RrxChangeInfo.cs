/*
 * Holds a name, a value and that value's type. The constructor sets all three and read-only
 * properties return them unchanged.
 */
using System;
using Jalranix.RrxUtils;

namespace Jalranix.RrxData
{
	public class RrxChangeInfo
	{
		public RrxChangeInfo(System.String name, System.Object value, System.Type type)
		{
			this.name = name;
			this.value = value;
			this.type = type;
		}

		public System.String Name
		{
			get { return name; }
		}
		public System.Object Value
		{
			get { return value; }
		}
		public System.Type Type
		{
			get { return type; }
		}

		private System.String name;
		private System.Type type;
		private System.Object value;
	}
}
