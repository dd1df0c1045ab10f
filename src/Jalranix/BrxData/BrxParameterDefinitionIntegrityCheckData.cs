/*
 * Holds four validity flags from a parameter definition check, for name and guid, each in an ENU
 * and a DEU variant, plus an owned list of error lines. setValidName and setValidGuid pick the
 * flag by culture. IsValid combines all four flags, and getErrorReport joins the collected lines
 * into one string. Dispose releases the error list.
 */
using System;
using BrxEnums = Jalranix.BrxEnums;
using BrxUtils = Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
	public class BrxParameterDefinitionIntegrityCheckData : IDisposable
	{
		/// <summary>
		/// All four flags start true, so a flag that the check never sets counts as valid.
		/// </summary>
		private bool mbValidNameENU = true;
		private bool mbValidNameDEU = true;
		private bool mbValidGuidENU = true;
		private bool mbValidGuidDEU = true;

		private readonly BrxUtils.BrxStringArray mErrorReport = new BrxUtils.BrxStringArray(); // destroyed in the destructor

		public void setValidName([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIsValid, BrxEnums.Culture culture)
		{
			// Only kNeutral (the ENU flag) and kGerman (the DEU flag) select a flag; any other
			// culture leaves every flag unchanged.
			if ( culture == BrxEnums.Culture.kNeutral )
				this.mbValidNameENU = bIsValid;
			else if ( culture == BrxEnums.Culture.kGerman )
				this.mbValidNameDEU = bIsValid;
		}

		public void setValidGuid([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bIsValid, BrxEnums.Culture culture)
		{
			if ( culture == BrxEnums.Culture.kNeutral )
				this.mbValidGuidENU = bIsValid;
			else if ( culture == BrxEnums.Culture.kGerman )
				this.mbValidGuidDEU = bIsValid;
		}

		/// <summary>
		/// Appends Environment.NewLine after every entry, including the last: entries "a" and "b"
		/// give "a", newline, "b", newline. An empty list gives String.Empty.
		/// </summary>
		public string getErrorReport()
		{
			string strErrorReport = String.Empty;

			int i = 0;
			int nNumItems = mErrorReport.Count;
			// This guard keeps the do-while from reading element 0 of an empty list.
			if ( i < nNumItems )
			{
			do{    
				strErrorReport = strErrorReport + mErrorReport[i];
				strErrorReport = strErrorReport + Environment.NewLine;
				++i;}while ( i < nNumItems );
			}

			return strErrorReport;
		}

		/// <summary>
		/// True only when all four flags are true; a single false flag, e.g. ValidGuidDEU, makes
		/// the whole check invalid.
		/// </summary>
		public bool IsValid
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				bool bIsValid;
  				if ( mbValidNameENU && mbValidNameDEU && mbValidGuidENU && mbValidGuidDEU )
    				bIsValid = true;
				else 
					bIsValid = false;

				return bIsValid;
			}
		}

		public bool ValidNameENU 
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return mbValidNameENU;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				mbValidNameENU = value;
			}
		}

		public bool ValidNameDEU 
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return mbValidNameDEU;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				mbValidNameDEU = value;
			}
		}

		public bool ValidGuidENU 
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return mbValidGuidENU;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				mbValidGuidENU = value;
			}
		}

		public bool ValidGuidDEU 
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return mbValidGuidDEU;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				mbValidGuidDEU = value;
			}
		}

		public BrxUtils.BrxStringArray ErrorReport 
		{
			get
			{
				return mErrorReport;
			}
		}

		public void releaseMembers()
		{
		}

		// this is called by the destructor; so no calls to virtual functions are allowed
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bDisposing)
		{
			// The error list is released only on the disposing path; with false this method does
			// nothing.
			if (bDisposing)
			{
				try
				{
				releaseMembers();
				}
				finally
				{
				// Runs in finally, so the error list is disposed even if releaseMembers throws.
				this.mErrorReport.Dispose();
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
