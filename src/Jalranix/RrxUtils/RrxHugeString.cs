/*
 * Holds a long text as a linked list of appended string pieces and returns any character range as
 * one string, without joining the whole text. Substring finds the piece holding the start through
 * gotoNode, then appends piece tails with a StringBuilder until sLen characters are gathered. The
 * cursor fields mNodeIt and mLengthAtIt persist between calls, so searches start from the piece
 * last read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalranix.RrxUtils
{
	//! class for accesing huge string like memory (range constraint is like 2GB)
	public class RrxHugeString : IDisposable
	{

		public RrxHugeString()
		{
			mList = new LinkedList<string>();
			mNodeIt = null;
			mLengthAtIt = 0;
			mLength = 0;
		}

		void CleanUp()
		{
			if (null != mList)
				mList.Clear();
			mList = null;
			mNodeIt = null;
			mLengthAtIt = 0;
			mLength = 0;
		}

		// parameters ref for easy of implementation
		public void Append(ref string val)
		{
			if (string.IsNullOrEmpty(val) == true)
				return;

			mList.AddLast(val);
			mLength += val.Length;
		}

		public int Length()
		{
			return mLength;
		}

		public string Substring(int stPos, int sLen)
		{
			if (stPos < 0 || sLen <= 0)
				return null;

			if (false == gotoNode(stPos))
				return null;
			if (null == mNodeIt)
				return null;

			// Capacity is sLen, since a successful read yields exactly that many characters.
			StringBuilder sb = new StringBuilder(sLen);

			int fromIt = stPos - mLengthAtIt;
			int toLen = 0;
			while (toLen < sLen)
			{
				int sizeEnd = sLen - toLen;
				if (sizeEnd > (mNodeIt.Value.Length - fromIt))
				{
					sb.Append(mNodeIt.Value.Substring(fromIt, (mNodeIt.Value.Length - fromIt)));
					toLen += (mNodeIt.Value.Length - fromIt);
					if (gotoNext() == false)
						break;
				}
				else
				{
					sb.Append(mNodeIt.Value.Substring(fromIt, sizeEnd));
					toLen = sLen;
				}
				fromIt = 0;
			}

			// Returns null rather than a shorter string when the range runs past the last piece.
			// For pieces of 3 and 2 characters, Substring(4,2) copies 1 character and fails.
			if (sLen != toLen)
				return null;


			return sb.ToString();
		}

		public bool IsEmpty()
		{
			return null == mList.First;
		}

		bool gotoNode(int pos)
		{
			if (null == mNodeIt)
				mLengthAtIt = 0;

			if (0 == mLengthAtIt)
				mNodeIt = mList.First;

			if (null == mNodeIt)
				return false;

			while (true)
			{
				if (pos >= mLengthAtIt && pos < mLengthAtIt + mNodeIt.Value.Length)
					return true;


				if (pos < mLengthAtIt)
				{
					if (gotoPrevious() == false)
						break;
					continue;
				}

				if (gotoNext() == false)
					break;
			}

			return false;
		}

		bool gotoNext()
		{
			if (null == mNodeIt)
				return false;

			var itNow = mNodeIt;
			if (itNow == mList.Last)
				return false;

			// Adds the length of the piece being left, so mLengthAtIt stays equal to the start
			// offset of mNodeIt.
			mLengthAtIt += itNow.Value.Length;
			mNodeIt = mNodeIt.Next;

			return true;
		}

		bool gotoPrevious()
		{
			if (null == mNodeIt)
				return false;

			var itNow = mNodeIt;
			if (itNow == mList.First)
				return false;

			var it = itNow.Previous;
			mNodeIt = it;
			// Moving back subtracts the length of the piece just entered.
			mLengthAtIt -= it.Value.Length;

			return true;
		}


		//! member variables
		private LinkedList<string> mList;
		private LinkedListNode<string> mNodeIt;
		private int mLengthAtIt;
		private int mLength;


		#region IDisposable 
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				CleanUp();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion 

	}

}
