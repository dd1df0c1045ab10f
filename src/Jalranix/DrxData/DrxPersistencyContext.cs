/*
 * Carries the state that persistency calls share: the parameter buffer being read or written, the
 * related element, an XML parser, a data type code, the persistency type and any extra object. A
 * context is built with its type and filled through the properties. It is then handed to
 * DrxIPersistency getParameters or setParameters, which read BufferData from it.
 */
namespace Jalranix.DrxData
{
	using System;
	using Jalranix.DrxEnums;
	using Jalranix.DrxUtils;
	using Autodesk.Revit.DB;
	using Jalranix.DrxParameters;
	using Jalranix.DrxDataManagers;
	using System.Diagnostics.CodeAnalysis;

	#region Struct
	public class DrxPersistencyContext:IDisposable
	{
		protected DrxParameterBufferData mBufferData;
		
		protected Element mElement = null;
		protected DrxXMLParser mXMLParser = null;
		/// <summary>
		/// Starts at -1 until DataType is set.
		/// </summary>
		protected int mDataType = -1;
		protected PersistencyType mType;
		protected object mAdditionalData = null;
		
		public DrxPersistencyContext(PersistencyType type)
		{
			mBufferData = null;
			mElement = null;
			mXMLParser = null;
			mDataType = -1;
			mType = type;
			mAdditionalData = null;
		}

		#region Finalizing & Disposing
		private void DisposeInternal()
		{
           
		}
		protected virtual void Dispose(bool disposing)
		{
            if (disposing)
                DisposeInternal();
			
		}
		/// <summary>
		/// Disposing releases none of the buffer, element, parser or extra object the context
		/// holds.
		/// </summary>
		public void Dispose()
		{ 
            Dispose(true);			
			GC.SuppressFinalize(this);
        }
        #endregion
		
		/// <summary>
		/// Copies all six fields from data; null data leaves this context unchanged.
		/// </summary>
		public void op_Assign(DrxPersistencyContext data)
		{
			if (data == null)
				   return;
			mBufferData = data.mBufferData;
			mElement = data.mElement;
			mXMLParser = data.mXMLParser;
			mDataType = data.mDataType;
			mType = data.mType;
			mAdditionalData = data.mAdditionalData;
		}
		
		/// <summary>
		/// Passes this context to setParameters of each item that implements DrxIPersistency and
		/// skips the rest; their returned statuses are ignored, so a non-null arr always gives kOk.
		/// </summary>
		public ResultStatus setParameters(DrxArray arr)
		{
			if (arr == null)
				return ResultStatus.kNullReference;
				
			int index = 0;
			int arraySize = arr.size();
			while (index < arraySize)
			{
				DrxIPersistency persData = arr.getAt(index) as DrxIPersistency;
				if (persData != null)
					   persData.setParameters(this);
				
				index = index + 1;
			}
			
			return ResultStatus.kOk;
		}

		#region Properties
		public DrxParameterBufferData BufferData
		{
			get
			{
				return mBufferData;
			}
			set
			{
				mBufferData = value;
			}
		}
		public Element Element
		{
			get
			{
				return mElement;
			}
			set
			{
				mElement = value;
			}
		}
		
		public DrxXMLParser XMLParser
		{
			get
			{
				return mXMLParser;
			}
			set
			{
				mXMLParser = value;
			}
		}
		
		public int DataType
		{
			get
			{
				return mDataType;
			}
			set
			{
				mDataType = value;
			}
		}
		
		public PersistencyType Type
		{
			get
			{
				return mType;
			}
			set
			{
				mType = value;
			}
		}
		
		public object AdditionalData
		{
			get
			{
				return mAdditionalData;
			}
			set
			{
				mAdditionalData = value;
			}
		}
		#endregion
    }
    #endregion
}
