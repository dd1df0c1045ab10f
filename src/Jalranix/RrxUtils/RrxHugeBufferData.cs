/*
 * Stores a large byte sequence as a linked list of appended chunks and reads any byte range back
 * as a byte array or as Base64 text. Append adds chunks and grows mLength. Substring finds the
 * chunk holding the start through gotoNode, then moves forward with gotoNext, copying across chunk
 * boundaries. mNodeIt and mLengthAtIt form a cursor kept between calls, so each search starts from
 * the chunk last reached.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalranix.RrxUtils
{
	public class RrxHugeBufferData : IDisposable
	{
		public RrxHugeBufferData()
		{
			mList = new LinkedList<byte[]>();
			mNodeIt = null;
			mLengthAtIt = 0;
			mLength = 0;
		}

		void CleanUp()
		{
			if (0 != mLength)
				mList.Clear();
			mList = null;
			mNodeIt = null;
			mLengthAtIt = 0;
			mLength = 0;
		}

		public void Append(string val)
		{
			if (string.IsNullOrEmpty(val) == true)
				return;

			byte[] buff = Convert.FromBase64String(val);

			mList.AddLast(buff);
			mLength += buff.Length;
		}

		public void Append(byte[] val)
		{
			if (null == val)
				return;
			int nLen = val.Length;
			if (0 == nLen)
				return;

			mList.AddLast(val);
			mLength += nLen;
		}

		public int Length()
		{
			return mLength;
		}

		public int LengthCoded64bit()
		{
			// Predicts the Base64 length of all bytes: 4 characters per 3 bytes, rounded up to a
			// multiple of 4. For example, 10 bytes give 13, plus 3 padding, so 16.
			int nLen64 = (int)(mLength * (4d / 3d));
			int nAdd = nLen64 % 4;
			if (0 != nAdd)
				nLen64 += 4 - nAdd;
			return nLen64;
		}


		public byte[] Substring(int stPos, int sLen)
		{
			if (stPos < 0 || sLen <= 0)
				return null;

			byte[] buff = null;

			if (false == gotoNode(stPos))
				return null;
			if (null == mNodeIt)
				return null;

			Array.Resize(ref buff, sLen);

			// Offset inside the found chunk. With chunks of 4 and 6 bytes, Substring(2,5) takes 2
			// bytes from the first chunk, then 3 from the second.
			int fromIt = stPos - mLengthAtIt;
			int toLen = 0;
			while (toLen < sLen)
			{
				int sizeEnd = sLen - toLen;
				if (sizeEnd > (mNodeIt.Value.Length - fromIt))
				{
					Array.Copy(mNodeIt.Value, fromIt, buff, toLen, (mNodeIt.Value.Length - fromIt));
					toLen += (mNodeIt.Value.Length - fromIt);
					if (gotoNext() == false)
						break;
				}
				else
				{
					Array.Copy(mNodeIt.Value, fromIt, buff, toLen, sizeEnd);
					toLen = sLen;
				}
				fromIt = 0;
			}


			// The copy stopped at the last chunk before sLen bytes were gathered, meaning the
			// range runs past the end, so nothing is returned.
			if (sLen != toLen)
				return null;


			return buff;
		}

		public string SubStringCoded64bit(int stPos, int sLen)
		{
			byte[] buff = Substring(stPos, sLen);
			if (null == buff)
				return null;

			return Convert.ToBase64String(buff, 0, sLen);
		}

		public bool IsEmpty()
		{
			// After Dispose the list is null, so the buffer reports empty.
			if (null == mList)
				return true;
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
				// Found when pos lies in [mLengthAtIt, mLengthAtIt + chunk length); otherwise the
				// cursor steps one chunk toward pos.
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
			mLengthAtIt -= it.Value.Length;

			return true;
		}


		private LinkedList<byte[]> mList;
		private LinkedListNode<byte[]> mNodeIt;
		/// <summary>
		/// Total length of all chunks before mNodeIt, which is the start offset of the cursor
		/// chunk.
		/// </summary>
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
