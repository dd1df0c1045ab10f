using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxData;
using System.Collections.Generic;
using DB = Autodesk.Revit.DB;
using System.IO;

namespace Jalranix.DrxParameters
{
	/// <summary>
	/// class to manage the parameters of DRX
	/// </summary>
	public class DrxParametersManager : System.IDisposable
	{
		/// <summary>
		/// return the the single instance of this class
		/// </summary>
		/// <returns></returns>
		public static DrxParametersManager instance()
		{
			// The instance is created lazily on first call and kept for the process lifetime; this
			// check-then-create has no locking, so it relies on being called from a single thread.
			if (mpManager == null)
			{
				mpManager = new DrxParametersManager();

				if (mpManager == null)
				{
					return null;
				}
			}

			return mpManager;
		}

		/// <summary>
		/// This method reads a parameterName from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">if parameter is found, a revit-element with delivered id is returned, else null</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, string parameterName, ref DB.Element value)
		{
			DB.Parameter parameter = null;
			DB.ElementId parameterId = null;
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;

			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			// Name lookup goes through the helper; any non-success status from it is passed back
			// unchanged, so callers see the helper's own failure codes.
			resultStatus = DrxUtil.getParameterByName(elem, parameterName, ref parameter);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			// An unset element-id parameter yields an id with a non-positive integer value, which
			// is treated as "no element" rather than an error.
			parameterId = parameter.AsElementId();

			if ((parameterId != null) && (parameterId.IntegerValue > 0))
			{
				// Only ids with a positive integer value are resolved, so built-in negative ids
				// never reach the element lookup.
				value = DrxElementId.getElement(parameterId);
			}
			else
			{
				value = null;
			}

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method reads a parameterName from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else empty string</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, string parameterName, List<int> value)
		{
			System.String tmp = null;
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;

			if (value == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			// The list is filled from the parameter's string form, so the stored text must be in
			// the format the conversion helper parses.
			resultStatus = getParameter(elem, parameterName, ref tmp);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			// The list is appended to or filled by the helper; callers should pass an empty list
			// if they want only this parameter's values.
			resultStatus = DrxUtil.convertStringToIntList(tmp, value);

			return resultStatus;
		}

		/// <summary>
		/// This method reads a parameterName from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else empty string</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, string parameterName, ref string value)
		{
			string parameterValue = null;
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;
			DB.Parameter parameter = null;

			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			resultStatus = DrxUtil.getParameterByName(elem, parameterName, ref parameter);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			// A parameter with no string value returns null here; it is mapped to an empty string
			// so callers never receive null on success.
			parameterValue = parameter.AsString();
			value = parameterValue;

			if (null == parameterValue)
			{
				value = string.Empty;
			}
			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method reads a parameterName from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else 0</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, string parameterName, ref double value)
		{
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;
			DB.Parameter parameter = null;

			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			resultStatus = DrxUtil.getParameterByName(elem, parameterName, ref parameter);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			// The raw double is returned as stored, in internal units, with no unit conversion.
			value = parameter.AsDouble();

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method reads a parameterName from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else false</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, string parameterName, ref bool value)
		{
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;
			DB.Parameter parameter = null;

			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			resultStatus = DrxUtil.getParameterByName(elem, parameterName, ref parameter);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			// Any non-zero stored integer counts as true, so values such as 2 or -1 read as true,
			// not only 1.
			int tmp = (parameter.AsInteger() == 0)?0:1;
			value = (tmp != 0);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method reads a parameterName from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else false</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, string parameterName, ref int value)
		{
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;
			DB.Parameter parameter = null;

			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			resultStatus = DrxUtil.getParameterByName(elem, parameterName, ref parameter);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			value = parameter.AsInteger();

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method reads a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else empty string</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, DrxEnums.Parameters parameter ,List<int> value)
		{
			System.String tmp = null;
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;

			if (value == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			resultStatus = getParameter(elem, parameter, ref tmp);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			resultStatus = DrxUtil.convertStringToIntList(tmp, value);

			return resultStatus;
		}

		/// <summary>
		/// This method reads a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else empty string</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, DrxEnums.Parameters parameter, ref string value)
		{
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DrxParameterDefinitionShared parameterDefinition = null;
			DB.Parameter revitParameter = null;
			// The returned status is ignored; a missing or non-shared definition simply leaves the
			// definition null and ends as ParameterNotFound below.
			getParameterDefinition(parameter, ref parameterDefinition);
			if (parameterDefinition != null)
			{
				// Reads never create the parameter, so an element without it reports
				// ParameterNotFound instead of getting a new binding.
				parameterDefinition.getParameter(elem, false, ref revitParameter); // get parameter from element
			}
			if (revitParameter == null)
			{
				return DrxEnums.ResultStatus.kNotFound;
			}

			string parameterValue = null;
			parameterValue = revitParameter.AsString();
			value = parameterValue;

			if (null == parameterValue)
			{
				value = string.Empty;
			}
			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method reads a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else 0</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, DrxEnums.Parameters parameter, ref double value)
		{
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DB.Parameter revitParameter = null;
			DrxParameterDefinitionShared parameterDefinition = null;
			getParameterDefinition(parameter, ref parameterDefinition);
			if (parameterDefinition != null)
			{
				parameterDefinition.getParameter(elem, false, ref revitParameter); // get parameter from element
			}

			if (revitParameter == null)
			{
				return DrxEnums.ResultStatus.kNotFound;
			}

			string stringValue = revitParameter.AsString(); // Actually, this line can be removed but the stringvalue is not used beneath; keep it for clarification; Every parameter can get a string value 
			value = revitParameter.AsDouble();

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method reads a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else false</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, DrxEnums.Parameters parameter, ref bool value)
		{
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DrxParameterDefinitionShared parameterDefinition = null;
			getParameterDefinition(parameter, ref parameterDefinition);
			DB.Parameter revitParameter = null;
			if (parameterDefinition != null)
			{
				parameterDefinition.getParameter(elem, false, ref revitParameter); // get parameter from element
			}

			if (revitParameter == null)
			{
				return DrxEnums.ResultStatus.kNotFound;
			}

			// Same rule as the name-based reader: any non-zero integer reads as true.
			int tmp = (revitParameter.AsInteger() == 0)?0:1;
			value = (tmp != 0);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method reads a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">if parameter is found, the value is returned, else 0</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameter(DB.Element elem, DrxEnums.Parameters parameter, ref int value)
		{
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			DB.Parameter revitParameter = null;
			DrxParameterDefinitionShared parameterDefinition = null;
			getParameterDefinition(parameter, ref parameterDefinition);
			if (parameterDefinition != null)
			{
				parameterDefinition.getParameter(elem, false, ref revitParameter); // get parameter from element
			}

			if (revitParameter == null)
			{
				return DrxEnums.ResultStatus.kNotFound;
			}

			value = revitParameter.AsInteger();

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method returns the revit-parameter for the elem and parameter param; if param doesn't exist, it'll create one if bCreateIfNotExist is true
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="bCreateIfNotExist">Flag, if parameter should be created if it doesn't exist</param>
		/// <returns></returns>
		public DB.Parameter getParameter(DB.Element elem, DrxEnums.Parameters parameter, bool bCreateIfNotExist)
		{
			DrxParameterDefinitionShared parameterDefinition = null;
			DB.Parameter revitParameter = null;

			if (elem == null)
			{
				return null;
			}

			getParameterDefinition(parameter, ref parameterDefinition);

			if (parameterDefinition == null)
			{
				return null;
			}

			// With bCreateIfNotExist true the definition may add the parameter to the element; the
			// result can still be null if that fails.
			parameterDefinition.getParameter(elem, bCreateIfNotExist, ref revitParameter);
			return revitParameter;
		}

		/// <summary>
		/// This method writes a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to set a parameter</param>
		/// <param name="parameterId">buildInId of the searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public static DrxEnums.ResultStatus setParameter(DB.Element elem, DB.BuiltInParameter parameterId, double value)
		{
			// This overload is static and needs no shared-parameter setup, because it uses Revit's
			// built-in parameter ids directly.
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DB.Parameter parameter = elem.get_Parameter(parameterId);

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			else if (parameter.IsReadOnly)
			{
				return DrxEnums.ResultStatus.kNotModified;
			}

			// The status returned by Set is not checked, so a type mismatch still reports success;
			// a Revit transaction must be open for the write to apply.
			parameter.Set(value);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method writes a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, string parameterName, double value)
		{
			DB.Parameter parameter = null;
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;

			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			resultStatus = DrxUtil.getParameterByName(elem, parameterName, ref parameter);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			else if (parameter.IsReadOnly)
			{
				return DrxEnums.ResultStatus.kNotModified;
			}

			parameter.Set(value);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method writes a parameter of the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to set a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, string parameterName, DB.Element value)
		{
			DB.Parameter parameter = null;
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;
			// A null element is written as InvalidElementId, which clears the reference instead of
			// failing.
			DB.ElementId parameterId = DB.ElementId.InvalidElementId;

			if (value != null)
			{
				parameterId = value.Id;
			}
			// Unlike the other setters, elem is not checked for null here, so a null element goes
			// straight to the name lookup.
			resultStatus = DrxUtil.getParameterByName(elem, parameterName, ref parameter);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			else if (parameter.IsReadOnly)
			{
				return DrxEnums.ResultStatus.kNotModified;
			}

			parameter.Set(parameterId);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method writes a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, string parameterName, int value)
		{
			DB.Parameter parameter = null;
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;

			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			resultStatus = DrxUtil.getParameterByName(elem, parameterName, ref parameter);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			else if (parameter.IsReadOnly)
			{
				return DrxEnums.ResultStatus.kNotModified;
			}

			parameter.Set(value);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method writes a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, string parameterName, bool value)
		{
			// Booleans are stored as 1 or 0, matching the readers that treat any non-zero value as
			// true.
			int tmp = (value)?(1):(0);
			return (setParameter(elem, parameterName, tmp));
		}

		/// <summary>
		/// This method writes a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to set a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">New value of parameter (converted into a string to set it on element)</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, string parameterName, List<int> value)
		{
			System.String tmp;
			tmp = string.Empty;

			if (value == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			// The list is stored as a single string; a conversion failure stops the write before
			// the element is touched.
			DrxEnums.ResultStatus resultStatus = DrxUtil.convertIntListToString(value, ref tmp);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			resultStatus = setParameter(elem, parameterName, tmp);

			return resultStatus;
		}

		/// <summary>
		/// This method writes a parameter from the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameterName">Name of searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, string parameterName, string value)
		{
			DB.Parameter parameter = null;
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kFail;

			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			resultStatus = DrxUtil.getParameterByName(elem, parameterName, ref parameter);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			if (parameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			else if (parameter.IsReadOnly)
			{
				return DrxEnums.ResultStatus.kNotModified;
			}

			parameter.Set(value);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method writes a parameter for the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, DrxEnums.Parameters parameter, double value)
		{
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DrxParameterDefinitionShared parameterDefinition = null;
			DB.Parameter revitParameter = null;
			getParameterDefinition(parameter, ref parameterDefinition);
			if (parameterDefinition != null)
			{
				// Writes pass true so the parameter is created on the element when missing; a null
				// result then means creation failed, reported as InvalidDataType rather than
				// ParameterNotFound.
				parameterDefinition.getParameter(elem, true, ref revitParameter); // get parameter from element
			}

			if (revitParameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			else if (revitParameter.IsReadOnly)
			{
				return DrxEnums.ResultStatus.kNotModified;
			}

			revitParameter.Set(value);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method writes a parameter for the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, DrxEnums.Parameters parameter, int value)
		{
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DrxParameterDefinitionShared parameterDefinition = null;
			DB.Parameter revitParameter = null;
			getParameterDefinition(parameter, ref parameterDefinition);
			if (parameterDefinition != null)
			{
				parameterDefinition.getParameter(elem, true, ref revitParameter); // get parameter from element
			}

			if (revitParameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			else if (revitParameter.IsReadOnly)
			{
				return DrxEnums.ResultStatus.kNotModified;
			}

			revitParameter.Set(value);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method writes a parameter for the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, DrxEnums.Parameters parameter, bool value)
		{
			int tmp = (value)?(1):(0);
			return (setParameter(elem, parameter, tmp));
		}

		/// <summary>
		/// This method writes a parameter for the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to set a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">New value of parameter (converted into a string to set it on element)</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, DrxEnums.Parameters parameter, List<int> value)
		{
			System.String tmp;
			tmp = string.Empty;
			if (value == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DrxEnums.ResultStatus resultStatus = DrxUtil.convertIntListToString(value, ref tmp);

			if (resultStatus != DrxEnums.ResultStatus.kOk)
			{
				return resultStatus;
			}

			resultStatus = setParameter(elem, parameter, tmp);

			return resultStatus;
		}

		/// <summary>
		/// This method writes a parameter for the element that is provided by param.ep/left
		/// </summary>
		/// <param name="elem">Element for which we want to get a parameter</param>
		/// <param name="parameter">Enum of searched parameter</param>
		/// <param name="value">New value of parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus setParameter(DB.Element elem, DrxEnums.Parameters parameter, string value)
		{
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DrxParameterDefinitionShared parameterDefinition = null;
			DB.Parameter revitParameter = null;
			getParameterDefinition(parameter, ref parameterDefinition);
			if (parameterDefinition != null)
			{
				parameterDefinition.getParameter(elem, true, ref revitParameter); // get parameter from element
			}

			if (revitParameter == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			else if (revitParameter.IsReadOnly)
			{
				return DrxEnums.ResultStatus.kNotModified;
			}

			revitParameter.Set(value);

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method returns a pointer to the definition of the parameter identified by the
		/// passed parameter name; the definition contains basic properties of the parameter like
		/// name, type and visibility
		/// </summary>
		/// <param name="paramName">Name of searched parameter</param>
		/// <returns></returns>
		private DrxEnums.ResultStatus getParameterDefinition(string paramName)
		{
			if (mDefinitionGroup == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			if (paramName == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			// if the parameter is already defined in the range of this group, return it (it'll override the variable from the last invokation)

			mParameterDefinition = mDefinitionGroup.Definitions[paramName];

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method returns a pointer to the definition of the parameter identified by the
		/// passed parameter id; the definition contains basic properties of the parameter like
		/// name, type and visibility
		/// </summary>
		/// <param name="parameterId">Id of the searched parameter</param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameterDefinition(DrxEnums.Parameters parameterId, ref DrxParameterDefinitionShared parameterDefinition)
		{
			DrxEnums.ResultStatus resultStatus = DrxEnums.ResultStatus.kOk;

			// Only definitions of the shared kind are accepted; an entry of another kind returns
			// InvalidDataType while the out value is set to null.
			DrxParameterDefinition drxParameterDefinition = mParameterDefinitionGroupArray.ParameterDefinitionArray.get_ItemById(parameterId);
			if (drxParameterDefinition != null)
			{
				DrxParameterDefinitionShared sharedDefinition = drxParameterDefinition as DrxParameterDefinitionShared;
				parameterDefinition = sharedDefinition;
				if (sharedDefinition == null)
				{
					return DrxEnums.ResultStatus.kInvalidData;
				}
			}
			else
			{
				// An unknown id returns NoData and leaves the caller's definition reference
				// unchanged.
				resultStatus = DrxEnums.ResultStatus.kNotSet;
			}

			return resultStatus;
		}

		/// <summary>
		/// This method reset the instance completely
		/// </summary>
		public void reset(bool bFullReset)
		{
			// A partial reset drops only the cached group, definition and binding; a full reset
			// also empties the definition array and forces the shared-parameter file to be
			// reopened.
			mDefinitionGroup = null;
			mParameterDefinition = null;
			mBindingInstance = null;

			if (bFullReset)
			{
				mParameterDefinitionGroupArray.ParameterDefinitionArray.reset();
				mDefinitionFile = null;
            }
		}

		public DrxParameterDefinitionGroupArray ParameterDefinitionGroupArray
		{
			get
			{
				return mParameterDefinitionGroupArray;
			}
		}

		public DrxEnums.Culture ProjectCulture
		{
			get
			{
				return mProjectCulture;
			}
			set
			{
				mProjectCulture = value;
			}
		}

		/// <summary>
		/// This method creates a new parameter group with the passed name
		/// </summary>
		/// <param name="groupName">Name of the parameter group</param>
		/// <returns></returns>
		private DrxEnums.ResultStatus getDefinitionGroup(string groupName)
		{
			if (groupName == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			// The calculation-data group is kept under a separate name for German projects, so
			// German and other projects use different groups in the same file.
			if ((!string.IsNullOrEmpty(groupName)) && (groupName.CompareTo("Roombook Calculation Data") == 0))
			{
				if (Jalranix.DrxDataManagers.DrxResourceManagerProvider.getProjectCulture() == Jalranix.DrxEnums.Culture.kGerman)
				{
					groupName = "Roombook Calculation Data German";
				}
			}

			DB.DefinitionGroup tmpDefinitionGroup = mDefinitionGroup;
			// The cached group is reused when the name matches, which skips the file lookup on
			// repeated calls for the same group.
			if (tmpDefinitionGroup != null && tmpDefinitionGroup.Name.CompareTo(groupName) == 0)
			{
				return DrxEnums.ResultStatus.kOk;
			}

			// mDefinitionFile must already be opened by getSharedParametersFile, otherwise this
			// dereference fails.
			DB.DefinitionGroups definitionGroups = mDefinitionFile.Groups;
			mDefinitionGroup = null;

			if (definitionGroups == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			if (groupName == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			mDefinitionGroup = definitionGroups[groupName];

			if (mDefinitionGroup == null)
			{
                // Create is called for its side effect only and the group is then looked up again
                // by name, so a failed creation shows up as a null group and an InvalidDataType
                // result.
                definitionGroups.Create(groupName);
				// if definiton is null, container is empty, e.g. first start -> the retrieval failed, 
				// if we create the parameter, we have to retrieve it afterwards
				mDefinitionGroup = definitionGroups[groupName]; // retrieve again
			}

			DrxEnums.ResultStatus result = (mDefinitionGroup != null) ? DrxEnums.ResultStatus.kOk : DrxEnums.ResultStatus.kInvalidData;

			return result;
		}

		/// <summary>
		/// This method returns a pointer to the definition of the parameter identified by the
		/// passed parameter name; the definition contains basic properties of the parameter like
		/// name, type and visibility
		/// </summary>
		/// <param name="paramName">Name of searched parameter</param>
		/// <param name="paramType">Revit type of searched parameter</param>
		/// <param name="paramVisible">Flag, that tells if parameter is visible or not</param>
		/// <returns></returns>
		private DrxEnums.ResultStatus createParameterDefinition(string paramName, DB.ParameterType paramType, bool paramVisible)
		{
			DB.ExternalDefinitionCreationOptions optionsCreate = null;

			if (mDefinitionGroup == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			if (paramName == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			DB.Definition tmpDefinition = null;
			// An existing definition with this name is reused as is; the requested type and
			// visibility are applied only when a new one is created.
			tmpDefinition = mDefinitionGroup.Definitions[paramName];
			mParameterDefinition = tmpDefinition;

			if (tmpDefinition == null) // container is empty, e.g. when first start
			{
				// The options object is disposed after the definition is created; the definition
				// is then read back by name, since the file's collection is what later callers
				// use.
				using (optionsCreate = new DB.ExternalDefinitionCreationOptions(paramName, paramType))
				{
					optionsCreate.Visible = paramVisible; // set visibility
					mDefinitionGroup.Definitions.Create(optionsCreate);

					// if definiton is null, container is empty, e.g. first start -> the retrieval failed, 
					// if we create the parameter, we have to retrieve it afterwards
					mParameterDefinition = mDefinitionGroup.Definitions[paramName]; // retrieve again

					if (mParameterDefinition == null)
					{
						return DrxEnums.ResultStatus.kInvalidData;
					}
				}
			}

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method returns a pointer to the binding instance of the defined paramter; it depends on the categorySet of the element
		/// </summary>
		/// <param name="categorySet">Variable that should contain the relevant categories of the element for which the parameter is set</param>
		/// <returns></returns>
		private DrxEnums.ResultStatus getBindingInstance(DB.CategorySet categorySet)
		{
			if (mParameterDefinition == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			if (categorySet == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			if (DrxContext.currentContext().isApplicationValid())
			{
				// A new binding is created on each call and replaces the cached one; without a
				// valid application the previous binding, if any, is reused.
				mBindingInstance = DrxContext.currentContext().application().Create.NewInstanceBinding();
			}

			DB.InstanceBinding bindingInstance = mBindingInstance;
			if (bindingInstance == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			// The binding covers exactly the given categories; an empty set produces a binding
			// that applies to no category.
			bindingInstance.Categories = categorySet;

			return DrxEnums.ResultStatus.kOk;
		}

		#region disposable stuff
		public void cleanUp()
		{
		}
		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				cleanUp();
				// The group array is owned by this manager and disposed with it; the static
				// instance still refers to the disposed manager afterwards.
				if (mParameterDefinitionGroupArray != null)
				{
					((System.IDisposable)mParameterDefinitionGroupArray).Dispose();
				}
			}
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		#endregion disposable stuff

		/// <summary>
		/// Resolves the Revit definition of a shared definition from the document's parameter
		/// bindings, by name. With bCreateIfNotExist a definition not bound yet is created in the
		/// shared parameter file, in its group, and bound to its category as an instance
		/// parameter; the document must be open for changes.
		/// </summary>
		public DrxEnums.ResultStatus checkParameterDefinition(DrxParameterDefinitionShared definition, bool bCreateIfNotExist)
		{
			if (definition == null || definition.Name == null)
				return DrxEnums.ResultStatus.kInvalidInput;
			if (definition.Definition != null)
				return DrxEnums.ResultStatus.kOk;
			DB.Document document = DrxContext.currentContext() != null ? DrxContext.currentContext().document() : null;
			if (document == null)
				return DrxEnums.ResultStatus.kNullReference;

			DB.DefinitionBindingMapIterator iterator = document.ParameterBindings.ForwardIterator();
			while (iterator.MoveNext())
			{
				DB.Definition revitDefinition = iterator.Key;
				if (revitDefinition != null && revitDefinition.Name == definition.Name)
				{
					definition.Definition = revitDefinition;
					return DrxEnums.ResultStatus.kOk;
				}
			}
			if (!bCreateIfNotExist)
				return DrxEnums.ResultStatus.kNotFound;

			DrxEnums.ResultStatus status = getSharedParametersFile();
			if (status != DrxEnums.ResultStatus.kOk)
				return status;
			if (mDefinitionFile == null)
				return DrxEnums.ResultStatus.kSharedParameterFileNotfound;
			string groupName = (definition.ParameterGroup != null && definition.ParameterGroup.Name != null) ? definition.ParameterGroup.Name : "Jalranix";
			status = getDefinitionGroup(groupName);
			if (status != DrxEnums.ResultStatus.kOk)
				return status;
			status = createParameterDefinition(definition.Name, definition.Type, definition.Visible);
			if (status != DrxEnums.ResultStatus.kOk)
				return status;

			DB.CategorySet categorySet = new DB.CategorySet();
			DB.Category category = document.Settings.Categories.get_Item(definition.BuiltInCategory);
			if (category == null)
				return DrxEnums.ResultStatus.kNotFound;
			categorySet.Insert(category);
			DB.InstanceBinding binding = new DB.InstanceBinding(categorySet);
			document.ParameterBindings.Insert(mParameterDefinition, binding, definition.RevitParameterGroup);
			definition.Definition = mParameterDefinition;
			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// This method sets the shared parameters file of the current document; if it is already set, it returns the mDefinitionFile (if defined)
		/// </summary>
		/// <returns></returns>
		public DrxEnums.ResultStatus getSharedParametersFile()
		{
			// The file is opened only once; later calls return success without checking whether
			// the application's shared-parameter file setting has changed since.
			if (mDefinitionFile != null) // already set, return it
			{
				return DrxEnums.ResultStatus.kOk;
			}

			var mResourceManager = DrxDataManagers.DrxResourceManagerProvider.getProjectResourceManager(Jalranix.DrxEnums.Modules.kDrxBase_Project, DrxUtil.getCommonAssembly());

			// assumed, that shared parameters file is located next to application
			if (mResourceManager == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			string fileName = string.Empty;
			fileName = DrxUtilDb.getRevitExtendedApplicationPath();
			// The file name comes from the project resources and is appended directly, so the base
			// path must end with a directory separator.
			fileName += mResourceManager.getString("FileTxtSharedParameters");

			FileInfo tmp = new FileInfo(fileName);
			bool fileExists = tmp.Exists;

			if (!fileExists)
			{
				return DrxEnums.ResultStatus.kFileNotFound;
			}

			// Setting the filename changes the application-wide shared-parameter file, not just
			// this document's; without a valid application this still returns success with no file
			// opened.
			if (DrxContext.currentContext().isApplicationValid()) // set the file name and open the shared parameters file
			{
				DrxContext.currentContext().application().SharedParametersFilename = fileName;
				mDefinitionFile = DrxContext.currentContext().application().OpenSharedParameterFile();
			}

			return DrxEnums.ResultStatus.kOk;
		}

		/// <summary>
		/// get the parameter of an element that indicates if the element is roombounding
		/// </summary>
		/// <param name="elem"></param>
		/// <param name="bRoomBounding"></param>
		/// <returns></returns>
		public DrxEnums.ResultStatus getParameterRoomBounding(DB.Element elem, ref bool bRoomBounding)
		{
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DB.Parameter p = elem.get_Parameter(DB.BuiltInParameter.WALL_ATTR_ROOM_BOUNDING);
			if (p == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}
			//revit stores the flag as integer value, so we have to convert it
			int tmp = (p.AsInteger() == 0)?0:1;
			bRoomBounding = (tmp != 0);

			return DrxEnums.ResultStatus.kOk;
		}

		public DrxEnums.ResultStatus getParameterRoomName(DB.Element elem, ref string sName)
		{
			sName = "";

			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			//try to get the revit "ROOM_NAME" parameter
			DB.Parameter p = elem.get_Parameter(DB.BuiltInParameter.ROOM_NAME);
			if (p != null)
			{
				// AsString can return null here, so sName may be null even though the method
				// reports success.
				sName = p.AsString();
			}
			else
			{
				//if the element doesn't have the ROOM_NAME parameter we simply take the elem's name
				//This might be a portal Room of Revit2014+
				if (elem.Name != null)
				{
					sName = elem.Name;
				}
			}

			return DrxEnums.ResultStatus.kOk;
		}

		public DrxEnums.ResultStatus getParameterWallSweepOfset(DB.Element elem, ref double dOffset)
		{
			if (elem == null)
			{
				return DrxEnums.ResultStatus.kInvalidData;
			}

			DB.Parameter p = elem.get_Parameter(DB.BuiltInParameter.WALL_SWEEP_OFFSET_PARAM);
			// A missing offset parameter leaves dOffset unchanged and still reports success, so
			// callers should preset it.
			if (p != null)
			{
				dOffset = p.AsDouble();
			}

			return DrxEnums.ResultStatus.kOk;
		}

		private static DrxParametersManager mpManager = null;

		private DB.DefinitionFile mDefinitionFile;
		private DB.DefinitionGroup mDefinitionGroup;
		private DB.Definition mParameterDefinition;

		private DB.InstanceBinding mBindingInstance;

		private readonly DrxParameterDefinitionGroupArray mParameterDefinitionGroupArray = new DrxParameterDefinitionGroupArray();
		private DrxEnums.Culture mProjectCulture;
	}
}
