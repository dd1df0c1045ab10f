/*
 * Static helpers on the partial BrxUtil class: they pack and unpack 45-character Revit unique id
 * strings into 10-character or 20-byte forms, find the Level of an element through a chain of
 * fallbacks, and cover element deletion, id and name list conversion, int list parsing, bitmap
 * transparency, file-name splitting, rounding and unit format lookup. The level helpers call one
 * another. getLevelAsString and getLevelForElement try category-specific lookups and hosts.
 * getElementLevel walks from the element's own LevelId to its host, then to the height of either
 * one's location. Many methods report through BrxEnums.ResultStatus and write results into ref
 * parameters or caller-supplied collections.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit;
using System.Drawing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.Attributes;
using System.Windows;
using Jalranix.BrxData;

namespace Jalranix.BrxUtils
{
	public partial class BrxUtil : BrxUtilDb
	{
		/// <summary>
		/// Adds point only if no point already in the list lies strictly closer than tol. This is a
		/// linear scan, so each call costs one DistanceTo per stored point. With tol of 0 the test
		/// can never pass, so every point is appended.
		/// </summary>
		public static void appendUnique(XYZ point, List<XYZ> pointArray, double tol)
		{
			foreach (XYZ other in pointArray)
			{
				if (point.DistanceTo(other) < tol)
				{
					return;
				}
			}
			pointArray.Add(point);
		}
		/// <summary>
		/// Packs the 40 hex digits of a 45-character id (groups of 8-4-4-4-12-8 joined by five
		/// hyphens) into 10 chars, one per 4 hex digits, each holding a 16-bit value. Any other
		/// length yields an empty string. decompressUniqueId reverses this.
		/// </summary>
		public static string compressUniqueId(string id)
		{
			string text = "";
			if (id.Length != 45)
			{
				return text;
			}
			int i = 0;
			do
			{
				// On a hyphen, stepping back 3 and then forward 4 moves i by exactly one, so the
				// next group starts right after the hyphen. For example, i=8 becomes 5 and then 9.
				if ('-' == id[i])
				{
					i -= 3;
				}
				else
				{
					byte digit0 = 0;
					digit0 = Convert.ToByte(id[i].ToString(), 16);
					byte digit1 = 0;
					digit1 = Convert.ToByte(id[i + 1].ToString(), 16);
					byte digit2 = 0;
					digit2 = Convert.ToByte(id[i + 2].ToString(), 16);
					byte digit3 = 0;
					digit3 = Convert.ToByte(id[i + 3].ToString(), 16);
					// Builds d0*4096 + d1*256 + d2*16 + d3. For example, "1a2b" gives 0x1A2B =
					// 6699. Convert.ToByte with base 16 accepts either letter case and throws on a
					// non-hex character.
					ushort packed = (ushort)(digit3 + ((digit0 * 16 + digit1) * 16 + digit2) * 16);
					text += (char)packed;
				}
				i += 4;
			}
			while (i < 45);
			return text;
		}
		/// <summary>
		/// Same parsing as compressUniqueId, but two hex digits make one byte, so the 40 digits
		/// fill exactly 20 bytes. A wrong length returns null.
		/// </summary>
		public static byte[] compressUniqueIdToBytes(string id)
		{
			byte[] array = new byte[20];
			if (array == null)
			{
				return null;
			}
			if (id.Length != 45)
			{
				return null;
			}
			int i = 0;
      int byteIndex = 0;
			do
			{
				if ('-' == id[i])
				{
					// i-- followed by i += 2 advances past the hyphen by one position.
					i--;
				}
				else
				{
					byte high = 0;
					high = Convert.ToByte(id[i].ToString(), 16);
					byte low = 0;
					low = Convert.ToByte(id[i + 1].ToString(), 16);
					array[byteIndex] = (byte)(high * 16 + low);
					byteIndex++;
				}
				i += 2;
			}
			while (i < 45);
			return array;
		}
    /// <summary>
    /// Expects the 10-char form from compressUniqueId and rebuilds the 45-character id. Each char
    /// expands to 4 hex digits, so every letter comes out lower case whatever case was packed.
    /// </summary>
    public static string decompressUniqueId(string id)
		{
			string text = "";
			if (id.Length != 10)
			{
				return text;
			}
			int i = 0;
			do
			{
				// Hyphens go before chars 2, 3, 4, 5 and 8. That restores groups of 8, 4, 4, 4, 12
				// and 8 digits (chars 0-1, 2, 3, 4, 5-7, 8-9).
				if (i >= 2 && i <= 5 || i == 8)
				{
					text += "-";
				}
				ushort packed = id[i];
				// Each shift pair isolates one nibble from high to low. The ushort casts drop bits
				// shifted above 16 before the right shift. Convert.ToString of a nibble in base 16
				// is always one digit.
				text += string.Concat(new string[]
				{
					Convert.ToString((byte)(packed >> 12), 16),
					Convert.ToString((byte)((ushort)(packed << 4) >> 12), 16),
					Convert.ToString((byte)((ushort)(packed << 8) >> 12), 16),
					Convert.ToString((byte)((ushort)(packed << 12) >> 12), 16)
				});
				i++;
			}
			while (i < 10);
			return text;
		}
		/// <summary>
		/// Byte counterpart of decompressUniqueId. A null or non-20-byte input gives an empty
		/// string.
		/// </summary>
		public static string decompressUniqueIdFromBytes(byte[] id)
		{
			string text = string.Empty;
			if (id == null)
			{
				return text;
			}
			if (id.Length != 20)
			{
				return text;
			}
			int byteIndex = 0;
			do
			{
				// Hyphens before bytes 4, 6, 8, 10 and 16 match the 8-4-4-4-12-8 digit grouping,
				// two digits per byte.
				if (byteIndex == 4 || byteIndex == 6 || byteIndex == 8 || byteIndex == 10 || byteIndex == 16)
				{
					text += "-";
				}
				byte value = id[byteIndex];
				text += string.Concat(new string[]
				{
					Convert.ToString((byte)(value >> 4), 16),
					Convert.ToString((byte)((byte)(value << 4) >> 4), 16)
				});
				byteIndex++;
			}
			while (byteIndex < 20);
			return text;
		}
		/// <summary>
		/// Delegates to the three-argument overload with the flag set to false.
		/// </summary>
		public static BrxEnums.ResultStatus getLevel(Element elem, ref Level level)
		{
			return BrxUtil.getLevel(elem, false, ref level);
		}
		/// <summary>
		/// Returns a display string: a resource text for a null element, otherwise the level name
		/// or, failing that, a resource text for an unassociated level. If the resource manager is
		/// missing, the result can be null.
		/// </summary>
		public static string getLevelAsString(Element elem)
		{
			string text = null;
			if (elem == null)
			{
				BrxDataManagers.BrxResourceManager fieldResourceManager = BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBrxBase);
				if (fieldResourceManager != null)
				{
					text = fieldResourceManager.getString("FieldValue_DeletedElement");
				}
				return text;
			}
			BrxDataManagers.BrxResourceManager resourceManager = BrxDataManagers.BrxResourceManagerProvider.getResourceManager(BrxEnums.Modules.kBrxBase);
			if (resourceManager != null)
			{
				text = resourceManager.getString("Str_Non_Associated_Level");
			}
			Level level = null;
			// Each matching category branch assigns level outright. If an element matched more
			// than one, a later branch's result, including null, replaces an earlier one.
			if (isStructuralFraming(elem) || isBeamSystem(elem) || isElementTruss(elem))
			{
				getElementLevel(elem, ref level);
			}
			if (isElementGlazingRoof(elem))
			{
				level = getLevelGlazingRoof(elem);
			}
			if (isElementStair(elem) || isElementRamp(elem))
			{
				level = getLevelStairOrRampElement(elem);
			}
			if (isElementRail(elem))
			{
				level = getLevelRailingElement(elem);
			}
			if (level != null)
			{
				return level.Name;
			}
			// Exact type comparison, so only Panel and Mullion themselves match, not derived
			// types. Their level is then taken from the host, or for an unhosted Panel from the
			// first element returned for its reference points.
			if (elem.GetType() == typeof(Autodesk.Revit.DB.Panel) || elem.GetType() == typeof(Mullion))
			{
				FamilyInstance familyInstance = elem as FamilyInstance;
				if (familyInstance != null)
				{
					if (familyInstance.Host != null)
					{
						elem = familyInstance.Host;
					}
					else if (elem.GetType() == typeof(Autodesk.Revit.DB.Panel))
					{
						using (BrxElementIdArray brxElementIdArray = new BrxElementIdArray())
						{
							getPanelHostsFromReferencePoints(elem as Autodesk.Revit.DB.Panel, brxElementIdArray);
							if (brxElementIdArray.Count > 0)
							{
								elem = brxElementIdArray.getElementAt(0);
							}
						}
					}
				}
			}
			// If the category lookups found nothing, this falls back to getLevel on the element or
			// its substituted host. If that fails, the unassociated-level text set above is kept.
			Level elementLevel = null;
			getLevel(elem, ref elementLevel);
			if (elem != null && elementLevel != null)
			{
				text = elementLevel.Name;
			}
			return text;
		}
		/// <summary>
		/// Tries sources in a fixed order and returns kOk at the first hit: own LevelId, structural
		/// lookup, glazing roof lookup, host LevelId, two host parameters, the element's location
		/// height, then the host's location height. It returns kFail if none gives a level, and
		/// pLevel is reset to null up front so a failure never leaves a stale value.
		/// </summary>
		public static BrxEnums.ResultStatus getElementLevel(Element elem, ref Level pLevel)
		{
			if (elem == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			pLevel = null;
			ElementId levelId = elem.LevelId;
			if (levelId != null)
			{
				pLevel = (BrxElementId.getElement(levelId) as Level);
				if (pLevel != null)
				{
					return BrxEnums.ResultStatus.kOk;
				}
			}
			if (isStructuralFraming(elem) || isBeamSystem(elem) || isElementTruss(elem))
			{
				pLevel = getLevelStructures(elem);
				if (pLevel != null)
				{
					return BrxEnums.ResultStatus.kOk;
				}
			}
			if (isElementGlazingRoof(elem))
			{
				pLevel = getLevelGlazingRoof(elem);
				if (pLevel != null)
				{
					return BrxEnums.ResultStatus.kOk;
				}
			}
			Element host = null;
			// getElementHost's returned status is not used. Only whether host came back non-null
			// is checked.
			getElementHost(elem, ref host);
			if (host != null)
			{
				ElementId hostLevelId = host.LevelId;
				Level hostLevel = null;
				if (hostLevelId != null)
				{
					hostLevel = (BrxElementId.getElement(hostLevelId) as Level);
				}
				if (hostLevel != null)
				{
					pLevel = hostLevel;
					return BrxEnums.ResultStatus.kOk;
				}
				// Only the presence of the parameter decides kOk here. pLevel is null if its
				// element id does not resolve to a Level.
				if (host.get_Parameter((BuiltInParameter)(-1001383)) != null)
				{
					pLevel = (BrxElementId.getElement(host.get_Parameter((BuiltInParameter)(-1001383)).AsElementId()) as Level);
					return BrxEnums.ResultStatus.kOk;
				}
				if (host.get_Parameter((BuiltInParameter)(-1001651)) != null)
				{
					pLevel = (BrxElementId.getElement(host.get_Parameter((BuiltInParameter)(-1001651)).AsElementId()) as Level);
					return BrxEnums.ResultStatus.kOk;
				}
			}
			if (elem.Location != null)
			{
				LocationPoint locationPoint = elem.Location as LocationPoint;
				if (locationPoint != null)
				{
					pLevel = getLevelAtHeight(locationPoint.Point.Z);
					if (pLevel != null)
					{
						return BrxEnums.ResultStatus.kOk;
					}
				}
				else
				{
					LocationCurve locationCurve = elem.Location as LocationCurve;
					if (locationCurve != null)
					{
						// For curve-based elements the height is the Z of the curve evaluated at
						// raw parameter 0.0.
						pLevel = getLevelAtHeight(locationCurve.Curve.Evaluate(0.0, false).Z);
						if (pLevel != null)
						{
							return BrxEnums.ResultStatus.kOk;
						}
					}
				}
        }
      if (host != null && host.Location != null)
			{
				LocationPoint hostLocationPoint = host.Location as LocationPoint;
				if (hostLocationPoint != null)
				{
					pLevel = getLevelAtHeight(hostLocationPoint.Point.Z);
					if (pLevel != null)
					{
						return BrxEnums.ResultStatus.kOk;
					}
				}
				else
				{
					LocationCurve hostLocationCurve = host.Location as LocationCurve;
					if (hostLocationCurve != null)
					{
						pLevel = getLevelAtHeight(hostLocationCurve.Curve.Evaluate(0.0, false).Z);
						if (pLevel != null)
						{
							return BrxEnums.ResultStatus.kOk;
						}
					}
				}
			}
			return BrxEnums.ResultStatus.kFail;
		}
		/// <summary>
		/// Unlike getElementLevel, this tries the host first: the host's level through getLevel,
		/// then two host parameters. It then tries the locations of the element and the host, then
		/// getLevel on the element itself, and last the category-specific lookups. The first
		/// non-null Level wins, and it returns null if all fail.
		/// </summary>
		public static Level getLevelForElement(Element inputElement)
		{
			if (inputElement == null)
			{
				return null;
      }
			Element element = null;
			getElementHost(inputElement, ref element);
			if (element != null)
			{
				Level result = null;
        getLevel(element, ref result);
				if (result != null)
				{
					return result;
				}
				if (element.get_Parameter((BuiltInParameter)(-1001383)) != null)
				{
					return BrxElementId.getElement(element.get_Parameter((BuiltInParameter)(-1001383)).AsElementId()) as Level;
				}
				if (element.get_Parameter((BuiltInParameter)(-1001651)) != null)
				{
          return BrxElementId.getElement(element.get_Parameter((BuiltInParameter)(-1001651)).AsElementId()) as Level;
        }
			}
      // The host slot is null when there is no host. It is passed as is to
      // GetElementLevelByLocation.
      Location[] array = new Location[]
			{
				inputElement.Location,
				(element != null) ? element.Location : null
			};
      for (int i = 0; i < array.Length; i++)
			{
				Level elementLevelByLocation = Module1.GetElementLevelByLocation(array[i]);
				if (elementLevelByLocation != null)
				{
					return elementLevelByLocation;
				}
			}
			Level level = null;
			getLevel(inputElement, ref level);
			if (level != null)
			{
				return level;
			}
			if (isStructuralFraming(inputElement) || isBeamSystem(inputElement) || isElementTruss(inputElement))
			{
				Level levelStructures = getLevelStructures(inputElement);
				if (levelStructures != null)
				{
					return levelStructures;
				}
			}
			if (isElementGlazingRoof(inputElement))
			{
				Level levelGlazingRoof = getLevelGlazingRoof(inputElement);
				if (levelGlazingRoof != null)
				{
					return levelGlazingRoof;
				}
			}
			if (isElementStair(inputElement) || isElementRamp(inputElement))
			{
				Level levelStairOrRampElement = getLevelStairOrRampElement(inputElement);
				if (levelStairOrRampElement != null)
				{
					return levelStairOrRampElement;
				}
			}
			if (isElementRail(inputElement))
			{
				Level levelRailingElement = getLevelRailingElement(inputElement);
				if (levelRailingElement != null)
				{
					return levelRailingElement;
				}
			}
			return null;
		}
		/// <summary>
		/// Uses the element's LevelId when it is valid and resolves to a Level. For a glazing roof
		/// whose LevelId is InvalidElementId, it reads the level id from a parameter instead and
		/// returns null if that parameter is absent.
		/// </summary>
		public static Level getLevelGlazingRoof(Element element)
		{
			Level result = null;
			if (element == null)
			{
				return result;
			}
			ElementId levelId = element.LevelId;
			if (levelId != null && levelId != ElementId.InvalidElementId)
			{
				result = (BrxElementId.getElement(levelId) as Level);
				if (result != null)
				{
					return result;
				}
			}
			if (isElementGlazingRoof(element))
			{
				levelId = element.LevelId;
				if (levelId == ElementId.InvalidElementId)
				{
					Parameter parameter = element.get_Parameter((BuiltInParameter)(-1001651));
					if (parameter == null)
					{
						return null;
					}
					levelId = parameter.AsElementId();
				}
				if (levelId != ElementId.InvalidElementId)
				{
					Element levelElement = BrxElementId.getElement(levelId);
					if (levelElement == null)
					{
						return null;
					}
					return levelElement as Level;
				}
			}
			return null;
		}
		/// <summary>
		/// Finds the host of a FamilyInstance, Opening or Panel, in that order. If the host is a
		/// wall inside a stacked wall, it is replaced by the stacked wall found through
		/// BrxCacheManager. The result is only in pHost, and the status returned after a non-null
		/// elem is always kFail.
		/// </summary>
		public static BrxEnums.ResultStatus getElementHost(Element elem, ref Element pHost)
		{
			if (elem == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			pHost = null;
			FamilyInstance familyInstance = elem as FamilyInstance;
			if (familyInstance != null && familyInstance.Host != null)
			{
				pHost = familyInstance.Host;
			}
			if (pHost == null)
			{
				Opening opening = elem as Opening;
				if (opening != null && opening.Host != null)
				{
					pHost = opening.Host;
				}
				if (pHost == null)
				{
					Autodesk.Revit.DB.Panel panel = elem as Autodesk.Revit.DB.Panel;
					if (panel != null && panel.Host != null)
					{
						pHost = panel.Host;
					}
				}
			}
			if (BrxUtil.isWallInsideStackedWall(pHost))
			{
				Element element = null;
				BrxCacheManager.instance().getWallStackedWall(pHost, ref element);
				if (element != null)
				{
					pHost = element;
				}
			}
			return BrxEnums.ResultStatus.kFail;
		}
		/// <summary>
		/// Parses integers separated by spaces or commas into intArray after clearing it. Empty
		/// tokens from repeated separators are skipped, so "1, 2" yields 1 and 2. A null str
		/// returns kOk without touching intArray. A non-numeric token makes int.Parse throw
		/// FormatException.
		/// </summary>
		public static BrxEnums.ResultStatus getIntValuesFromString(string str, BrxIntArray intArray)
		{
			if (str == null)
			{
				return BrxEnums.ResultStatus.kOk;
			}
			if (intArray == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			intArray.Clear();
			foreach (string s in str.Split(new char[]
			{
				' ',
				','
			}))
			{
				if (s.Length != 0)
				{
					int value = int.Parse(s);
					intArray.Add(value);
				}
			}
			return BrxEnums.ResultStatus.kOk;
		}
		/// <summary>
		/// Writes the values joined by ", ", for example [3, 7] as "3, 7", which
		/// getIntValuesFromString reads back. An empty array gives an empty string.
		/// </summary>
		public static BrxEnums.ResultStatus setIntValuesToString(ref string str, BrxIntArray intArray)
		{
			if (intArray == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			str = string.Empty;
			int i = 0;
			int count = intArray.Count;
			if (i < count)
			{
				do
				{
					if (i > 0)
					{
						str += ", ";
					}
					int j = ((List<int>)intArray)[i];
					str += j.ToString();
					i++;
				}
				while (i < count);
			}
			return BrxEnums.ResultStatus.kOk;
		}
		/// <summary>
		/// First deletes every id in one call. If that throws, it retries in batches of 100, and
		/// any batch that throws is deleted one id at a time through deleteElement. With 250 ids
		/// the batches are 0-99, 100-199 and 200-249.
		/// </summary>
		public static BrxEnums.ResultStatus deleteElements(List<ElementId> elems)
		{
			if (elems == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
      }
			if (elems.Count > 0)
			{
				try
				{
					BrxContext.currentContext().document().Delete(elems);
				}
				catch (Exception ex)
				{
          dbgMessage(ex.ToString());
          int i = 0;
          int count = elems.Count;
					int batchSize = 100;
					List<ElementId> list = new List<ElementId>();
					do
					{
						int j = batchSize + i;
						int end;
						// The last batch is clipped to count, so end never exceeds the list size.
						if (j <= count)
						{
							end = j;
						}
						else
						{
							end = count;
						}
						j = end;
						if (i < j)
						{
							do
							{
								list.Add(elems[i]);
								i++;
							}
							while (i < j);
						}
						try
						{
							BrxContext.currentContext().document().Delete(list);
						}
						catch (Exception)
						{
							IEnumerator enumerator = list.GetEnumerator();
							if (enumerator.MoveNext())
							{
								do
								{
									BrxUtil.deleteElement((ElementId)enumerator.Current);
								}
								while (enumerator.MoveNext());
							}
						}
						// The batch list is reused, so it must be emptied before the next group of
						// ids is collected.
						list.Clear();
					}
					while (i < count);
				}
			}
			return BrxEnums.ResultStatus.kOk;
		}
		/// <summary>
		/// Converts to a List&lt;ElementId&gt; and delegates. The status of the list overload is
		/// not passed on.
		/// </summary>
		public static BrxEnums.ResultStatus deleteElements(BrxElementIdArray elems)
		{
			List<ElementId> list = new List<ElementId>();
			if (elems == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			elems.convertToElementIdList(list);
			BrxUtil.deleteElements(list);
			return BrxEnums.ResultStatus.kOk;
		}
		/// <summary>
		/// Deletes each element separately through deleteElement, so no batching applies here.
		/// </summary>
		public static BrxEnums.ResultStatus deleteElements(ElementArray elems)
		{
			if (elems == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			foreach (object obj in elems)
			{
				Element elem = (Element)obj;
				BrxUtil.deleteElement(elem);
			}
			return BrxEnums.ResultStatus.kOk;
    }
		/// <summary>
		/// Writes elem.UniqueId. A null elem either returns kInvalidInput, leaving elemUniqueId
		/// unchanged, or, when null references are allowed, writes a fixed id string so null
		/// entries still produce an id.
		/// </summary>
		public static BrxEnums.ResultStatus convert(Element elem, ref string elemUniqueId, [MarshalAs(UnmanagedType.U1)] bool bAllowNullReferences)
		{
			if (!bAllowNullReferences)
			{
				if (elem == null)
				{
					return BrxEnums.ResultStatus.kInvalidInput;
				}
				elemUniqueId = elem.UniqueId;
      }
			else if (elem == null)
			{
				elemUniqueId = "00000000-0000-0000-0000-000000000000-00000000";
			}
			else
			{
				elemUniqueId = elem.UniqueId;
			}
			return BrxEnums.ResultStatus.kOk;
		}
		/// <summary>
		/// Clears elems and resolves each string entry of elemUniqueIds in document. Entries that
		/// are not strings are skipped. Unresolved elements are appended only when
		/// bAllowNullReferences is set, which keeps positions aligned with the id list.
		/// </summary>
		public static BrxEnums.ResultStatus convert(ArrayList elemUniqueIds, Document document, ElementArray elems, [MarshalAs(UnmanagedType.U1)] bool bAllowNullReferences)
		{
			if (elems == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			if (elemUniqueIds == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			if (document == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
      }
			elems.Clear();
			Element element = null;
			for (int i = 0; i < elemUniqueIds.Count; i++)
			{
				string text = elemUniqueIds[i] as string;
				if (!(text == null))
				{
          convert(text, document, ref element, bAllowNullReferences);
					if (bAllowNullReferences || element != null)
					{
						elems.Append(element);
					}
				}
			}
			return BrxEnums.ResultStatus.kOk;
    }
		/// <summary>
		/// Collects the names of the non-null elements into a BrxArray built with the bSortNames
		/// flag and joins them with "; ". For example, names A and B give "A; B", and an empty
		/// array gives an empty string.
		/// </summary>
		public static BrxEnums.ResultStatus convert(ElementArray elems, ref string str, [MarshalAs(UnmanagedType.U1)] bool bSortNames)
		{
			using (BrxArray brxArray = new BrxArray(bSortNames, true, -1))
			{
				int i = 0;
				if (elems == null)
				{
					return BrxEnums.ResultStatus.kInvalidInput;
				}
				str = string.Empty;
				IEnumerator enumerator = elems.GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						Element element = (Element)enumerator.Current;
						if (element != null)
						{
							BrxEnums.ResultStatus resultStatus = brxArray.add(element.Name);
						}
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				int count = brxArray.size();
				if (i >= count)
				{
					return BrxEnums.ResultStatus.kOk;
				}
				// The separator is added after every name but the last, so the result has no
				// trailing "; ".
				int lastIndex = count - 1;
				do
				{
					str += (brxArray.getAt(i) as string);
					if (i < lastIndex)
					{
						str += "; ";
					}
					i++;
				}
				while (i < count);
			}
			return BrxEnums.ResultStatus.kOk;
		}
		/// <summary>
		/// Clears elemUniqueIds and adds the unique id of each element. A null element is passed on
		/// only when bAllowNullReferences is set, and its id is added only if convert produced a
		/// non-null string.
		/// </summary>
		public static BrxEnums.ResultStatus convert(ElementArray elems, ArrayList elemUniqueIds, [MarshalAs(UnmanagedType.U1)] bool bAllowNullReferences)
		{
			if (elems == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			if (elemUniqueIds == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			elemUniqueIds.Clear();
			IEnumerator enumerator = elems.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					Element element = (Element)enumerator.Current;
					if (bAllowNullReferences || element != null)
					{
            string text = null;
						BrxEnums.ResultStatus resultStatus = BrxUtil.convert(element, ref text, bAllowNullReferences);
						if (text != null)
						{
							elemUniqueIds.Add(text);
            }
          }
        }
        }
			finally
			{
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null)
				{
					disposable.Dispose();
				}
			}
			return BrxEnums.ResultStatus.kOk;
		}
		/// <summary>
		/// Keeps only the entries that isValidElement accepts. elems is changed only when at least
		/// one entry was rejected. It is then cleared, and it stays empty if no entry was valid.
		/// </summary>
		public static BrxEnums.ResultStatus checkElements(ElementArray elems)
		{
			using (ElementArray elementArray = new ElementArray())
			{
				if (elems == null)
				{
					return BrxEnums.ResultStatus.kInvalidInput;
        }
				int i = 0;
				int size = elems.Size;
				if (i < size)
				{
					do
					{
						if (BrxUtil.isValidElement(elems[i]))
						{
							elementArray.Append(elems[i]);
						}
						i++;
					}
					while (i < size);
				}
				if (elementArray.Size != elems.Size)
				{
					elems.Clear();
					if (elementArray.Size <= 0)
					{
						return BrxEnums.ResultStatus.kOk;
					}
					// The filtered array is passed with elems to copy, whose status becomes the
					// result.
					return BrxUtil.copy(elems, elementArray);
				}
			}
			return BrxEnums.ResultStatus.kOk;
		}
		/// <summary>
		/// Makes one pixel colour of the button image transparent and assigns the resulting bitmap
		/// back to button.Image.
		/// </summary>
		public static BrxEnums.ResultStatus makeTransparentBitmapButton(System.Windows.Forms.Button button, int usePixelColorFromX, int usePixelColorFromY)
		{
			if (button == null)
			{
        return BrxEnums.ResultStatus.kInvalidInput;
      }
			System.Drawing.Bitmap bitmap = null;
			BrxUtil.makeTransparentBitmap(button.Image, usePixelColorFromX, usePixelColorFromY, ref bitmap);
			if (bitmap == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			button.Image = bitmap;
			return BrxEnums.ResultStatus.kOk;
    }
		/// <summary>
		/// The explicit cast throws InvalidCastException if img is not a Bitmap. bitmap refers to
		/// the same object as img, so MakeTransparent changes the original image in place. GetPixel
		/// throws if the coordinates lie outside the image. Every pixel with that colour becomes
		/// transparent.
		/// </summary>
		public static BrxEnums.ResultStatus makeTransparentBitmap(System.Drawing.Image img, int usePixelColorFromX, int usePixelColorFromY, ref System.Drawing.Bitmap bitmap)
		{
			if (img == null)
			{
        return BrxEnums.ResultStatus.kInvalidInput;
      }
			System.Drawing.Bitmap imageAsBitmap = (System.Drawing.Bitmap)img;
			bitmap = imageAsBitmap;
			if (imageAsBitmap == null)
			{
				return BrxEnums.ResultStatus.kInvalidInput;
			}
			System.Drawing.Color pixel = imageAsBitmap.GetPixel(usePixelColorFromX, usePixelColorFromY);
			bitmap.MakeTransparent(pixel);
			return BrxEnums.ResultStatus.kOk;
    }
      public static Assembly getCommonAssembly()
		{
      // Returns the assembly that contains this code.
      return Assembly.GetExecutingAssembly();
    }
		public static string getFileNameWithoutExtension(string fileName)
		{
      if (fileName == null)
			{
				return null;
			}
      // Only the last dot counts, so "a.b.txt" gives "a.b". A dot in a folder name also counts, so
      // "dir.v/file" gives "dir".
      int dotIndex = fileName.LastIndexOf('.');
      if (dotIndex < 0)
			{
				return fileName;
      }
			return fileName.Substring(0, dotIndex);
    }
		public static string getFileNameFromPath(string fileName)
		{
      int start;
			if (fileName == null)
			{
				return null;
			}
			// Both slash and backslash are treated as separators, whichever occurs last. A path
			// ending in a separator gives an empty string.
			int separatorIndex = Math.Max(fileName.LastIndexOf('/'), fileName.LastIndexOf('\\'));
			if (separatorIndex >= 0)
			{
				start = separatorIndex + 1;
			}
			else
			{
				start = 0;
			}
			if (start == fileName.Length)
			{
				return string.Empty;
			}
			return fileName.Substring(start);
		}
		/// <summary>
		/// Rounds number to a multiple of roundingFactor. With factor 0.5, 7.2 becomes 14.4 after
		/// scaling, which rounds to 7.0 or takes the ceiling 7.5. Math.Round rounds halves to even,
		/// so 7.25 gives 7.0. A zero factor makes scale infinite and the result NaN.
		/// </summary>
		public static double RoundNumber(double number, double roundingFactor, [MarshalAs(UnmanagedType.U1)] bool bRoundToCeiling)
		{
			double scale = 1.0 / roundingFactor;
			double rounded;
			if (bRoundToCeiling)
			{
				rounded = Math.Ceiling(scale * number);
			}
			else
			{
				rounded = Math.Round(scale * number);
			}
			return rounded / scale;
		}
    public static unsafe string getLengthFormat(bool* isSpecialFormat)
		{
			// Format options are read from the current context's document. getFormatString
			// receives their Accuracy and also sets the flag the caller's pointer refers to.
			double accuracy = BrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Length).Accuracy;
			return BrxUtil.getFormatString(accuracy, isSpecialFormat);
		}
		public static unsafe string getAreaFormat(bool* isSpecialFormat)
		{
			double accuracy = BrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Area).Accuracy;
			return BrxUtil.getFormatString(accuracy, isSpecialFormat);
		}
		public static unsafe string getVolumeFormat(bool* isSpecialFormat)
		{
			double accuracy = BrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Volume).Accuracy;
			return BrxUtil.getFormatString(accuracy, isSpecialFormat);
		}
		/// <summary>
		/// A null document falls back to the current context's document. The method returns
		/// silently if there is none either. Log lines bracket Regenerate so its duration shows in
		/// the log.
		/// </summary>
		public static void documentRegenerate(Document document)
		{
			if (document == null)
			{
        				document = BrxContext.currentContext().document();
				if (document == null)
				{
					return;
				}
			}
			Jalranix.BrxDiagnosis.BrxLogManager.instance().WriteLine("document regenerate start");
			document.Regenerate();
			Jalranix.BrxDiagnosis.BrxLogManager.instance().WriteLine("document regenerate end");
		}
		/// <summary>
		/// Returns null for a null element, a null type id, or any id whose integer value is not
		/// positive, such as InvalidElementId with value -1. Otherwise it returns the resolved
		/// element if it is an ElementType.
		/// </summary>
		public static ElementType getElementType(Element elem)
		{
			ElementType result = null;
			if (elem == null)
			{
				return result;
			}
			ElementId typeId = elem.GetTypeId();
			if (typeId == null)
			{
				return result;
			}
			if (typeId.IntegerValue <= 0)
			{
				return result;
			}
			return BrxElementId.getElement(typeId) as ElementType;
		}
	}
}
