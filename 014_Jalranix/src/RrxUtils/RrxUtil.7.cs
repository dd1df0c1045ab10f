namespace Jalranix.RrxUtils
{
	using System;
	using System.Collections;

	using Autodesk.Revit.DB;

	using Jalranix.RrxEnums;

	/// <summary>
	/// Element, parameter and container helpers the other parts of RrxUtil call.
	/// </summary>
	public partial class RrxUtil
	{
		/// <summary>
		/// A null element, or one deleted from or not part of its document, is not valid.
		/// </summary>
		public static bool isValidElement(Element element)
		{
			return element != null && element.IsValidObject;
		}

		/// <summary>
		/// Deletes the element from the current document; with bRemoveFromCache the cached
		/// lookups are dropped too, so no cache refers to it afterwards.
		/// </summary>
		public static ResultStatus deleteElement(ElementId elementId, bool bRemoveFromCache)
		{
			if (elementId == null || elementId == ElementId.InvalidElementId)
				return ResultStatus.kInvalidInput;
			Document document = RrxContext.currentContext().document();
			if (document == null)
				return ResultStatus.kNullReference;
			document.Delete(elementId);
			if (bRemoveFromCache)
				RrxCacheManager.instance().reset();
			return ResultStatus.kOk;
		}

		public static ResultStatus deleteElement(Element element, bool bRemoveFromCache)
		{
			if (!isValidElement(element))
				return ResultStatus.kInvalidInput;
			return deleteElement(element.Id, bRemoveFromCache);
		}

		/// <summary>
		/// Inverse of convert(Element, ref string, bool): the element of the unique id in document;
		/// the all-zero placeholder id gives null, which only passes with bAllowNullReferences.
		/// </summary>
		public static ResultStatus convert(string elemUniqueId, Document document, ref Element element, bool bAllowNullReferences)
		{
			element = null;
			if (elemUniqueId == null || document == null)
				return ResultStatus.kInvalidInput;
			if (elemUniqueId != "00000000-0000-0000-0000-000000000000-00000000")
				element = document.GetElement(elemUniqueId);
			if (element == null && !bAllowNullReferences)
				return ResultStatus.kFail;
			return ResultStatus.kOk;
		}

		/// <summary>
		/// A family of the current document named like familyName without its file extension.
		/// </summary>
		public static ResultStatus isFamilyLoaded(string familyName, ref Family family)
		{
			family = null;
			if (familyName == null)
				return ResultStatus.kInvalidInput;
			Document document = RrxContext.currentContext().document();
			if (document == null)
				return ResultStatus.kNullReference;
			string name = getFileNameWithoutExtension(System.IO.Path.GetFileName(familyName));
			FilteredElementCollector collector = new FilteredElementCollector(document);
			foreach (Element element in collector.OfClass(typeof(Family)))
			{
				if (element.Name == name)
				{
					family = element as Family;
					return ResultStatus.kOk;
				}
			}
			return ResultStatus.kFamilyNotFound;
		}

		/// <summary>
		/// Loads the family file into the current document; a family of that name already there
		/// is returned as it is.
		/// </summary>
		public static ResultStatus loadFamily(string filePath, ref Family family)
		{
			if (filePath == null)
				return ResultStatus.kNullReference;
			if (isFamilyLoaded(filePath, ref family) == ResultStatus.kOk)
				return ResultStatus.kOk;
			if (!System.IO.File.Exists(filePath))
				return ResultStatus.kFileNotFound;
			Document document = RrxContext.currentContext().document();
			if (document.LoadFamily(filePath, out family) && family != null)
				return ResultStatus.kOk;
			return isFamilyLoaded(filePath, ref family);
		}

		/// <summary>
		/// Files curve under the plane it lies in (through its start point, with the given normal);
		/// each plane key of map holds a CurveArray. Without a normal the curve is not filed.
		/// </summary>
		public static ResultStatus addCurveToPlanesMap(Curve curve, XYZ normal, RrxMap map)
		{
			if (curve == null || map == null)
				return ResultStatus.kInvalidInput;
			if (normal == null)
				return ResultStatus.kNullReference;
			Jalranix.RrxGeometry.RrxPlane plane = new Jalranix.RrxGeometry.RrxPlane(normal, curve.GetEndPoint(0));
			CurveArray curves = map.getValue(plane) as CurveArray;
			if (curves == null)
			{
				curves = new CurveArray();
				map.add(plane, curves);
			}
			curves.Append(curve);
			return ResultStatus.kOk;
		}

		/// <summary>
		/// The element's parameter of that name, or null with kNotFound.
		/// </summary>
		public static ResultStatus getParameterByName(Element element, string parameterName, ref Parameter parameter)
		{
			parameter = null;
			if (element == null || parameterName == null)
				return ResultStatus.kInvalidInput;
			parameter = element.LookupParameter(parameterName);
			return parameter != null ? ResultStatus.kOk : ResultStatus.kNotFound;
		}

		/// <summary>
		/// Empties a container held as object: the items of a list are disposed when they are
		/// disposable and the list is cleared; Revit curve and face arrays are cleared. The
		/// reference itself is kept.
		/// </summary>
		public static void clearObject(ref object obj)
		{
			IList list = obj as IList;
			if (list != null)
			{
				foreach (object item in list)
				{
					IDisposable disposable = item as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				}
				if (!list.IsFixedSize && !list.IsReadOnly)
					list.Clear();
				return;
			}
			CurveArrArray curveArrArray = obj as CurveArrArray;
			if (curveArrArray != null)
			{
				curveArrArray.Clear();
				return;
			}
			CurveArray curveArray = obj as CurveArray;
			if (curveArray != null)
			{
				curveArray.Clear();
				return;
			}
			FaceArray faceArray = obj as FaceArray;
			if (faceArray != null)
				faceArray.Clear();
		}

		/// <summary>
		/// The number format for a display accuracy: one decimal place per power of ten below 1,
		/// e.g. "0.00" for 0.01. An accuracy that is not a power of ten (a fraction such as 1/8)
		/// marks the format as special.
		/// </summary>
		public unsafe static string getFormatString(double accuracy, bool* isSpecialFormat)
		{
			int digits = 0;
			bool bSpecial = false;
			if (accuracy > 0.0 && accuracy < 1.0)
			{
				double exponent = -Math.Log10(accuracy);
				digits = (int)Math.Ceiling(exponent - 1e-9);
				bSpecial = Math.Abs(exponent - Math.Round(exponent)) > 1e-9;
			}
			else if (accuracy > 1.0)
			{
				double exponent = Math.Log10(accuracy);
				bSpecial = Math.Abs(exponent - Math.Round(exponent)) > 1e-9;
			}
			if (isSpecialFormat != null)
				*isSpecialFormat = bSpecial;
			return digits > 0 ? "0." + new string('0', digits) : "0";
		}
	}
}
