/*
 * Handles one logical parameter spread over a numbered series of shared parameters on an element.
 * The base parameter is found by its name, with "1" appended when FirstParameterNameSuffixIs1 is
 * set, and continuation parameters carry the following numbers. getParameter finds or creates the
 * base parameter and records the element and a cursor. Repeated getNextParameter calls then walk
 * the series, keeping one shared definition per suffix in the owned array. The base Definition is
 * cached in mDefinition across calls. remove unbinds the base definition, plus continuation
 * definitions when the base is found on the project information element, then calls the array's
 * remove.
 */
using System;
using Autodesk.Revit.DB;
using BrxEnums = Jalranix.BrxEnums;
using BrxDataManagers = Jalranix.BrxDataManagers;
using BrxUtils = Jalranix.BrxUtils;
using BrxUtilDb = Jalranix.BrxUtils.BrxUtilDb;

namespace Jalranix.BrxParameters
{
	public class BrxParameterDefinitionExtended : BrxParameterDefinitionShared
	{
		private readonly BrxParameterDefinitionArray mParameterDefinitionArray = new BrxParameterDefinitionArray(); // created in the constructor; destroyed in the destructor; the BrxParameterDefinition objects in the array are owned by this object

		private Element mElement; // set in getParameter
		private int mnParameterDefinitionIndex; // set in getParameter
		/// <summary>
		/// When true, the base name gets suffix 1 and continuation numbering starts at 2 instead of
		/// 1.
		/// </summary>
		private bool mbFirstParameterNameSuffixIs1;

		public void releaseMembers()
		{
		}

		// this is called by the destructor; so no calls to virtual functions are allowed
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool bDisposing)
		{
			// Order is releaseMembers, then the base class, then the owned array; the nested
			// finally blocks make sure the array is disposed even if an earlier step throws.
			if (bDisposing)
			{
				try
				{
				releaseMembers();
				}
				finally
				{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					this.mParameterDefinitionArray.Dispose();
				}
				}
			}
			else
			base.Dispose(false);
		}

		//#####################################################################################################################

		public override BrxEnums.ResultStatus getParameter(Element elem, bool bCreateIfNotExist, ref Parameter parameter)
		{
			{
				Parameter parameterByName;
				// Tries the cached definition or the name lookup first; base-class creation is
				// attempted only when this finds nothing and creation is allowed.
				parameterByName = this.getParameterByName(elem);
				parameter = parameterByName;
				if (parameterByName == null)
				{
					if (bCreateIfNotExist)
					{
						// The status returned by the base class is not used; the outcome is judged
						// by whether parameter was filled in, giving kFail below if it is still
						// null.
						base.getParameter(elem, true, ref parameter);
					}
					else
					{
						return BrxEnums.ResultStatus.kNotFound;
					}  
				}
			}

			if (parameter == null)
			{
				return BrxEnums.ResultStatus.kFail;
			}			
    
			// Every successful getParameter restarts the getNextParameter cursor at the first
			// continuation parameter on this element.
			mElement = elem;
			mnParameterDefinitionIndex = 0;

			return BrxEnums.ResultStatus.kOk;
		}

		public override void reset()
		{
			// Clearing the cached definition makes the next getParameterByName look the base
			// parameter up by name again.
			mDefinition = null;

			mParameterDefinitionArray.reset();
		}

		public override BrxEnums.ResultStatus remove()  // this removes the parameter bindings that are associated with the extended parameter definition
		{
			Autodesk.Revit.DB.Parameter parameter = null;
			string strParameterName;
			BrxEnums.ResultStatus resultStatus = BrxEnums.ResultStatus.kOk;
			Autodesk.Revit.DB.BindingMap bindingMap = Jalranix.BrxUtils.BrxContext.currentContext().document().ParameterBindings;

  	  	// With no cached definition, the parameters manager is asked to check this definition
  	  	// first; mDefinition is tested again right after.
  	  	if(mDefinition == null)
        	BrxParametersManager.instance().checkParameterDefinition( this, false ); // bGeneratesWarnings is false, because we don't know whether such a parameter should exist
 
  	  	// In this branch only the base binding is removed; the continuation bindings are not
  	  	// touched here.
  	  	if( mDefinition != null && bindingMap.Contains(mDefinition))
  	  	{
		    bindingMap.Remove(mDefinition); 
		    mDefinition = null;
  	  	}
  	  	else // look for this definition in the project information element
  	  	{
  	      parameter = null;
          Element elem = Jalranix.BrxUtils.BrxContext.currentContext().document().ProjectInformation;    
     	  strParameterName = String.Empty;
      	  // This lookup's status becomes the method's result when the parameter is found;
      	  // kNotFound is used when it is not.
      	  resultStatus = BrxUtils.BrxUtil.getParameterByName(elem, mName.StringValue, ref parameter);
		  if ( parameter != null && parameter.Definition != null )
          {
              mDefinition = parameter.Definition;
			  mElement = elem;
			  mnParameterDefinitionIndex = 0;
			  // Walks up to 1001 continuation slots without creating any. Each found parameter's
			  // binding is removed, and the walk stops at a parameter whose string value ends in
			  // "0" or is empty or null. For example, "abc5" continues and "abc0" stops.
			  for(int i = 0; i <= 1000; i++ )
			  {
				  parameter = getNextParameter( false );
				  if ( parameter != null )
				  {
					  if ( parameter.Definition != null )
						  bindingMap.Remove(parameter.Definition);

					  strParameterName = parameter.AsString();
					  if ( strParameterName == null )
						  strParameterName = String.Empty;

					  string strSuffix;
					  // A null or empty value is treated as suffix "0", which ends the walk.
					  if(strParameterName.Length > 0)
						  strSuffix = strParameterName.Substring(strParameterName.Length - 1);
					  else
						  strSuffix = "0";

					  if ( strSuffix == "0" )
						  break;
				  }
			  }

			  // The base binding is removed only after its continuations.
			  bindingMap.Remove(mDefinition);
			  mDefinition = null;
          }
          else
              resultStatus = BrxEnums.ResultStatus.kNotFound;
  	  	}

		// The owned array's remove runs only when everything so far returned kOk; otherwise the
		// failing status is passed back.
		return resultStatus == BrxEnums.ResultStatus.kOk ? mParameterDefinitionArray.remove() : resultStatus;
	}

		/// <summary>
		/// Returns the continuation parameter at the cursor and advances the cursor only when one
		/// is returned, so after a null result the next call tries the same suffix again. The
		/// suffix is cursor+1, or cursor+2 when FirstParameterNameSuffixIs1 is set: base name
		/// "Note", cursor 0, flag true gives "Note2". The element comes from getParameter, so that
		/// must be called first.
		/// </summary>
		public Autodesk.Revit.DB.Parameter getNextParameter([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bCreateIfNotExist)
		{
			Autodesk.Revit.DB.Parameter parameter = null;
			
			BrxParameterDefinitionShared parameterDefinitionShared = null;

			if ( mElement == null )
				return null;

			if ( mnParameterDefinitionIndex < 0 )
				return null;

			// When the cursor is past the end of the array, a new shared Text definition is added
			// only if the parameter already exists on the element or creation is allowed. Its id
			// comes from mId.Id1.
			if ( mParameterDefinitionArray.Count <= mnParameterDefinitionIndex ) // create new array element
			{
				string strParameterName = mName.StringValue;
				strParameterName = strParameterName + Convert.ToString(mnParameterDefinitionIndex + (mbFirstParameterNameSuffixIs1 ? 2 : 1));
				BrxUtils.BrxUtil.getParameterByName(mElement, strParameterName, ref parameter);
				if ( parameter != null || bCreateIfNotExist )
					mParameterDefinitionArray.addParameterDefinitionShared(strParameterName, false, (BrxEnums.Parameters)mId.Id1, mnParameterDefinitionIndex + (mbFirstParameterNameSuffixIs1 ? 2 : 1), mParameterGroup, false, ParameterType.Text, mBuiltInCategory, ref parameterDefinitionShared);
			}
			else // this parameter definition already exists in the array
			{
				int nIndex = mnParameterDefinitionIndex;	  
				// The entry exists but has no definition yet, so a name lookup fills it in when
				// the parameter is found.
				if ( nIndex < mParameterDefinitionArray.Count && mParameterDefinitionArray[nIndex].Definition == null )
				{
					string strParameterName = mName.StringValue;
					strParameterName = strParameterName + Convert.ToString(mnParameterDefinitionIndex + (mbFirstParameterNameSuffixIs1 ? 2 : 1));
					BrxUtils.BrxUtil.getParameterByName(mElement, strParameterName, ref parameter);
					if ( parameter != null )
					{
						Definition definition = parameter.Definition;
						mParameterDefinitionArray[mnParameterDefinitionIndex].Definition = definition; // cache the definition in the array
					}
				}
			}

			{
				int nIndex = mnParameterDefinitionIndex;
				// If there is still no entry at the cursor, because nothing was found and creation
				// was not allowed, parameter stays null.
				if ( nIndex < mParameterDefinitionArray.Count ) 
				{
					// Falls back to the shared definition, which creates the parameter in the
					// document when the name lookup found nothing and creation is allowed.
					if ( parameter == null ) 
					{
						// here is where the definition actually gets stored in the document, whenever we retrieve a new extended parameter
						parameterDefinitionShared = mParameterDefinitionArray[nIndex] as BrxParameterDefinitionShared;
						// An entry that is not a shared definition ends the call with null and
						// leaves the cursor unchanged.
						if ( parameterDefinitionShared == null )
							return null;

						parameterDefinitionShared.getParameter(mElement, bCreateIfNotExist, ref parameter);
					}
				}
			}

			if ( parameter != null )
				mnParameterDefinitionIndex++;

			return parameter;
		}


		public BrxParameterDefinitionArray ParameterDefinitionArray
		{
			get
			{
				return mParameterDefinitionArray;
			}
		}

		public bool FirstParameterNameSuffixIs1 
		{
			[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return mbFirstParameterNameSuffixIs1;
			}
			[param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				mbFirstParameterNameSuffixIs1 = value;
			}
		}

		/// <summary>
		/// With a cached definition the element is queried directly. Otherwise the lookup goes by
		/// name, and a found parameter's definition is cached, so later calls skip the name lookup.
		/// </summary>
		private Autodesk.Revit.DB.Parameter getParameterByName(Element elem)
		{
			Autodesk.Revit.DB.Parameter parameter = null;
			Definition definition = mDefinition;

			if ( definition == null )
			{		  
				string strParameterName = mName.StringValue;
				if ( elem == null )
					return null;

				if(mbFirstParameterNameSuffixIs1)
					strParameterName = strParameterName + "1";

				BrxUtils.BrxUtil.getParameterByName(elem, strParameterName, ref parameter); // get first element

				if ( parameter != null )
					mDefinition = parameter.Definition;
			}
			else
				parameter = elem.get_Parameter(definition);

			return parameter;
		}
	}
}
