/*
 * Pairs an int and a double id; CompareTo returns -1 for every argument, including null.
 */
using System;

namespace Jalranix.RrxUtils
{
	public class RrxIntDoubleId : IComparable
	{
		public int mnId;

		public double mdId;

		public RrxIntDoubleId()
		{
			this.mnId = 0;
			this.mdId = 0.0;
		}

		public virtual int CompareTo(object obj)
		{
			return -1;
		}
	}
}
