using System;
using System.Collections.Generic;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Jalranix.RrxData;
using Jalranix.RrxEnums;
using Jalranix.RrxUtils;
using System.Runtime.ExceptionServices;
using StorageType = Jalranix.RrxEnums.StorageType;

namespace Jalranix.RrxParameters
{
	/// <summary>
	/// 
	/// The main object that stores and sets/retrieves Extensible Storage data.
	/// 
	/// All setting into and retrieving from parameter data needs to occur
	/// through this object.
	/// 
	/// </summary>
	public class RrxParameterBufferDataNew : RrxParameterBufferData
	{
        /// <summary>
        /// 
        /// Constructor.
        /// 
        /// </summary>
        public RrxParameterBufferDataNew() :
			base()
		{
			mTempBuffer = null;
			tempBufferSize = 0;
			mElem = null;
			mParameterDefinition = null;
			mFirstParam = true;
			mbUseGCCollect = true;
		}


        /// <summary>
        /// 
        /// If this is true, will use GC.Collect().
        /// </summary>
        public bool UseGCCollect
		{
			get { return mbUseGCCollect; }
			set { this.mbUseGCCollect = value; }
		}


        /// <summary>
        /// 
        /// Begin settting parametes function.
        /// 
        /// </summary>
        /// <param name="version">Input version number.</param>
        /// <param name="elem">Input element.</param>
        /// <param name="parameterDefinition">Input parameter definition.</param>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public virtual ResultStatus beginSetParameters(int version,
			Element elem,
			RrxParameterDefinitionShared parameterDefinition)
		{
			// The element and definition are kept for the writes that follow; mFirstParam marks
			// that the next write starts a new sequence of parameters.
			mElem = elem;
			mParameterDefinition = parameterDefinition;

			mFirstParam = true;

			return beginSetParameters(version);
		} //beginSetParameters()


        /// <summary>
        /// 
        /// Add a block of raw binary data (one or more bytes) to the buffer.
        /// 
        /// The type is a single byte that specifies what type of data is being
        /// added to the object. This is used when the data is read later on,
        /// to validate the type of the incoming stored data with what the
        /// reader is trying to get out.
        ///
        /// For backwards compatibility, after the StorageType byte, a 4-byte
        /// integer is needed that specifies how big the data block (in bytes)
        /// is. This is necessarily for the reading function so it knows how
        /// big a block to allocate and read from the buffer stream.
        /// 
        /// </summary>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        protected override ResultStatus addParameter(StorageType type, byte[] bytearr, byte[] bytearr2)
		{
			byte[] buffer = null;
			// One leading byte holds the storage type, so the record size is 1 + both payload
			// lengths; e.g. a string header gives 1 + 4 = 5 bytes.
			int n = 1;

			if (bytearr != null)
			{
				n += bytearr.Length;
			}
			if (bytearr2 != null)
			{
				n += bytearr2.Length;
			}

			Array.Resize(ref buffer, n);
			if (buffer == null)
				return (ResultStatus.kNotImplementable);

			buffer[0] = Convert.ToByte(type);

			int index = 1;

			if (bytearr != null)
			{
				Array.Copy(bytearr, 0, buffer, 1, bytearr.Length);
				// The second block starts right after the type byte and the first block, or at
				// offset 1 when the first block is null.
				index = bytearr.Length + 1;
			}

			if (bytearr2 != null)
			{
				Array.Copy(bytearr2, 0, buffer, index, bytearr2.Length);
			}

			return (writeDataToOutput(buffer));
		} //addParameter()


        /// <summary>
        /// 
        /// AddParameter function.
        /// 
        /// </summary>
        /// <param name="value"></param>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        public override ResultStatus addParameter(string value)
		{
			if (value == null)
				return (ResultStatus.kFail);

			msBufferString.Append(value);

			// Only the type byte and the 4-byte length go to the binary stream; the characters
			// themselves go to msBufferString and are written separately.
			return (addParameter(StorageType.kString,
				System.BitConverter.GetBytes((Int32)value.Length), null));
		} //addParameter()


		/// <summary>
		/// 
		/// Output a block of chars to an extensible storage parameter.
		/// 
		/// Takes care of the detail of checking size, potentially breaking
		/// the block up into pieces, etc.
		/// 
		/// </summary>
		/// <param name="buffer">Input data, a block of chars to be written.</param>
		protected virtual ResultStatus writeDataToOutput(byte[] buffer)
		{
			ResultStatus result = ResultStatus.kOk;

			if (buffer != null && buffer.Length > 0)
			{
				if (mTempBuffer == null)
				{
					// Data is staged in a fixed 49000-byte block; only a full block is passed to
					// the parameter here, so a partial tail stays in mTempBuffer until flushed
					// elsewhere.
					Array.Resize<byte>(ref mTempBuffer, 49000);
					tempBufferSize = 0;
				}

				int length = buffer.Length;
				int startLoc = 0;

				while (true)
				{
					int n;
					// Copies as much as fits in the block; e.g. 1000 bytes in the block and 50000
					// to write gives 48000 now and 2000 in the next pass.
					n = Math.Min(49000 - tempBufferSize, length - startLoc);
					Array.Copy(buffer, startLoc, mTempBuffer, tempBufferSize, n);

					tempBufferSize += n;
					startLoc += n;

					if (tempBufferSize == 49000)
					{
						result = setDataToRevitParam(mTempBuffer, 49000, false);

						// The block is cleared and the fill count reset before the result is
						// checked, so a failed write still leaves an empty block.
						Array.Clear(mTempBuffer, 0, 49000);
						tempBufferSize = 0;
						if (result != ResultStatus.kOk)
							return (result);
					}
					if (startLoc >= length)
						break;
				}
			}

			return (result);
		} //writeDataToOutput()


		/// <summary>
		/// 
		/// Output string into an extensible storage parameter.
		/// 
		/// </summary>
		protected virtual ResultStatus writeStringToOutput()
		{
			if (msBufferString.Length > 0)
			{
				ResultStatus r;
				while (true)
				{
					// The string is written in slices of at most 49000 characters; e.g. 100000
					// characters give slices of 49000, 49000 and 2000.
					int len = Math.Min(msBufferString.Length, 49000);
					r = setStringToRevitParam(msBufferString.ToString(0, len));
					// Each slice is removed even when its write fails, so after a failure the
					// unwritten remainder begins past the failed slice.
					msBufferString.Remove(0, len);

					if (r == ResultStatus.kOk)
					{
						if (msBufferString.Length > 0)
							continue;
					}
					else
						return (r);

					break;
				}
				return (r);
			}

			return (ResultStatus.kOk);
		} //writeStringToOutput()


        /// <summary>
        /// 
        /// New method for retrieving extensible storage parameter values.
        /// 
        /// This is in preparation for 64KB limit removal.
        /// 
        /// </summary>
        /// <param name="parameterDefinition">Description of what kind of
        /// extended parameters to retrieve.</param>
        /// <returns>Returns the status of the operation. If not Succeeded,
        /// this indicates an error occurred during the operation.</returns>
        protected override ResultStatus getParameters(Element elem,
					RrxParameterDefinitionShared parameterDefinition)
		{
			string s;
			ResultStatus r;
			Parameter elemparam = null;
			int dataIndex = 0;

			r = ResultStatus.kOk;
			s = null;

			string stmp = string.Empty;

			elemparam = null;

			if (elem == null)
				return (ResultStatus.kFail);
			if (parameterDefinition == null)
				return (ResultStatus.kFail);

			RrxParameterDefinitionExtended pd = parameterDefinition as RrxParameterDefinitionExtended;

			// The chain of parameters is read up to 10001 entries; reading stops earlier on
			// OutOfRange or at a piece whose last character is "0".
			for (int i = 0; i <= 10000; i++)
			{
				if (i == 0)
				{
					r = parameterDefinition.getParameter(elem, ref elemparam);
				}
				else
				{
					elemparam = pd.getNextParameter(false);
				}

				if (r == ResultStatus.kOutOfRange)
				{
					break;
				}

				if (elemparam == null)
				{
					// A gap in the chain fails the whole read, even after earlier pieces were
					// decoded.
					return (ResultStatus.kFail);
				}
				else
				{
					s = elemparam.AsString();
					if (s == null)
						s = string.Empty;
					if (s.Length > 0)
					{
						// The last character of each stored piece is a marker rather than data; it
						// is stripped before decoding, and "0" ends the chain.
						stmp = s.Substring(s.Length - 1);
						s = s.Remove(s.Length - 1);
						if (s.Length > 0)
						{
							r = decodeBufferFromString(ref s, ref dataIndex, i == 0 ? true : false);
							// Data written with a version below 103 is handed to the base reader,
							// which reads it in the older format.
							if (i == 0 && mnVersion < 103)
								return (base.getParameters(elem, parameterDefinition));
							if (r != ResultStatus.kOk)
							{
								mnDataIndex = 0;
								return (r);
							}
						}
					}
					else
						stmp = "0";

					// Without an extended definition there is no next parameter to fetch, so only
					// the first piece is read.
					if (stmp == "0" || pd == null)
						break;
				}
			}

			// The read position is rewound so callers start reading decoded data from the
			// beginning.
			mnDataIndex = 0;

			mnBufferLength = mBuffer.Length();

			return (r);
		} //getParameters()


        /// <summary>
        /// 
        /// Function is called when Revit actually wants to remove the
        /// object from the Revit database.
        /// 
        /// </summary>
        /// <param name="Param1">If true, perform final cleanup; if false,
        /// return because this could be called from the garbage collector
        /// finalizer.</param>
        [HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool Param1)
		{
			if (Param1)
			{
				base.Dispose(true);
			}
			else
			{
				base.Dispose(false);
			}
		} //Dispose()


		private byte[] mTempBuffer;
		private int tempBufferSize;

		private Element mElem;
		private RrxParameterDefinitionShared mParameterDefinition;

		private bool mFirstParam;


		private bool mbUseGCCollect;
	} //RrxParameterBufferDataNew
}
