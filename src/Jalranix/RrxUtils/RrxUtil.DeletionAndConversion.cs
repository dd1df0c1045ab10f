/*
 * Static Revit helpers: extracting void-extrusion outlines from a family, converting between
 * elements, unique ids, names and integer lists, deleting elements, making button images
 * transparent, splitting file paths, rounding, reading unit formats, regenerating, testing wall
 * parameters, and measuring rooms. Most methods report success or failure through ResultStatus and
 * return their real output through a ref argument or a collection the caller supplies. Several
 * methods read the active document from RrxContext.currentContext() rather than from their
 * arguments, so they depend on that context being set. None of the methods keeps state between
 * calls.
 */
namespace Jalranix.RrxUtils
{
	using System;
	using System.Reflection;
	using System.Windows.Forms;			// for MessageBox
	using System.Drawing;					// for Image, Bitmap
	using System.Collections;				// for ICollection, ArrayList
	using System.Collections.Generic;
	using System.Runtime.InteropServices;

	using Autodesk.Revit.DB;
	using Autodesk.Revit.UI;

	using Jalranix.RrxApplication;
	using Jalranix.RrxData;
	using Jalranix.RrxEnums;
	using Jalranix.RrxGeometry;
	using Jalranix.RrxUtils;


	/// <summary>Manages static utility functions
	/// </summary>
	/// <remarks><category>RrxUtils</category></remarks>
	public partial class RrxUtil : RrxUtilDb
	{
		public static ResultStatus getVoidExtrusionProfiles(FamilyInstance instance, ref List<Jalranix.RrxGeometry.RrxGeProfile> profiles)
		{
			Extrusion extrusion = null;

			RrxGeProfile profile = null;

			RrxBody body = null;

			Sketch sketch = null;

			List<RrxGeProfile> list = profiles;

			Family family = instance.Symbol.Family;

			// The family is opened as a separate family document so its extrusions can be read; it
			// is closed at the end without saving.
			Document document = family.Document.EditFamily(family);

			ResultStatus resultStatus = ResultStatus.kOk;

			// A caller's list is cleared and reused; a null one is replaced through the ref
			// argument, so on return profiles is never null.
			if (list == null)
			{
				profiles = new List<RrxGeProfile>();
			}
			else
			{
				list.Clear();
			}


			if (document != null && document.IsFamilyDocument == true)
			{
				// All extrusions are collected, and the loop below keeps only visible, non-solid
				// (void) ones.
				ElementClassFilter filter = new ElementClassFilter(typeof(Extrusion));

				ICollection<Element> elements = (new FilteredElementCollector(document)).WherePasses(filter).ToElements();

				double facing = instance.FacingOrientation.AngleTo(XYZ.BasisZ);
				Transform.CreateRotationAtPoint(instance.HandOrientation, facing, XYZ.Zero);

				using (IEnumerator<Element> enumerator = elements.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						extrusion = enumerator.Current as Extrusion;

						if (extrusion == null)
							continue;

						if (extrusion.Visible == false)
							continue;

						if (extrusion.IsSolid == true)
							continue;


						sketch = extrusion.Sketch;

						Plane plane = sketch.SketchPlane.GetPlane();

						body = new RrxBody();

						// The extrusion vector is the sketch plane's unit normal scaled by the
						// extrusion depth; for example, normal (0,0,1) with offsets 0 and 2 gives
						// (0,0,2).
						XYZ basZ = plane.Normal.Normalize();

						basZ = basZ * (extrusion.EndOffset - extrusion.StartOffset);

						body.extrude(sketch.Profile, basZ, 0.0);

						// Each void body is projected onto a plane through the origin whose normal
						// is the instance's facing direction.
						Plane facingPlane = Plane.CreateByNormalAndOrigin(instance.FacingOrientation, XYZ.Zero);

						// Reset before each projection so a projection that yields nothing does
						// not add the previous extrusion's profile again.
						profile = null;

						body.projectOnPlane(facingPlane, ref profile);

						if (profile != null)
						{
							profiles.Add(profile);
						}

					}

				}

				// The result stays kOk throughout, even when the family document could not be
				// opened and the list comes back empty.
				document.Close(false);
			}


			return resultStatus;
		}

		public static ResultStatus getIntValuesFromString(string str, List<int> intArray)
		{
			// A null string counts as success and leaves the list untouched, not cleared.
			if (str == null)
				return ResultStatus.kOk;

			if (intArray == null)
				return ResultStatus.kFail;


			intArray.Clear();

			// Spaces and commas both separate values, so "1, 2,3" splits into "1", "", "2", "3";
			// the empty token is skipped and the list becomes 1, 2, 3. int.Parse throws on any
			// other token.
			char[] separator = new char[] { ' ', ',' };

			IEnumerator enumerator = str.Split(separator).GetEnumerator();

			while (enumerator.MoveNext())
			{
				string text = (string)enumerator.Current;

				if (text.Length == 0) continue;

				int item = int.Parse(text);
				intArray.Add(item);
			}

			return ResultStatus.kOk;
		}

		public static ResultStatus setIntValuesToString(ref string str, List<int> intArray)
		{
			if (intArray == null)
				return ResultStatus.kFail;

			// Produces the format getIntValuesFromString reads back: 1, 2, 3 becomes "1, 2, 3",
			// and an empty list gives an empty string.
			str = string.Empty;


			int i = 0;
			int count = intArray.Count;

			while (i < count)
			{
				if (i > 0)
				{
					str += ", ";
				}

				str += intArray[i].ToString();
				i++;
			}

			return ResultStatus.kOk;
		}

		public static ResultStatus deleteElements(List<ElementId> elems, [MarshalAs(UnmanagedType.U1)] bool bRemoveFromCache)
		{
			if (elems == null)
				return ResultStatus.kFail;


			foreach (var current in elems)
			{
				deleteElement(current, bRemoveFromCache);
			}

			return ResultStatus.kOk;
		}

		public static ResultStatus deleteElements(RrxElementIdArray elems, [MarshalAs(UnmanagedType.U1)] bool bRemoveFromCache)
		{
			if (elems == null)
			{
				return ResultStatus.kFail;
			}


			// Ids are gathered from last to first, and null entries are dropped.
			List<ElementId> list = new List<ElementId>();

			// Iterate through our array from last to first.
			ElementId elementId;

			for (int i = elems.Count - 1; i >= 0; i--)
			{
				elementId = elems.getElementIdAt(i);
				if (elementId != null)
				{
					list.Add(elementId);
				}
			}

			// A batch delete is tried first; if it throws or reports nothing deleted, col stays
			// null or empty and the per-element pass below runs.
			ICollection<ElementId> col = null;

			// First try to delete the whole list
			try
			{
				if (list.Count > 0)
				{
					col = RrxContext.currentContext().document().Delete(list);
				}
			}
			catch (Exception)
			{
			}

			if (col == null || col.Count == 0)
			{
				// Now delete the elements one by one, from last to first
				elementId = null;

				// Each id is deleted on its own, so one failing deletion does not stop the rest.
				// Exceptions are swallowed, and the method returns kOk either way.
				for (int i = elems.Count - 1; i >= 0; i--)
				{
					elementId = elems.getElementIdAt(i);
					if (elementId != null)
					{
						try
						{
							col = RrxContext.currentContext().document().Delete(elementId);
						}
						catch (Exception)
						{
						}

						using (elementId as IDisposable)
						{
						}
					}
				}
			}

			return ResultStatus.kOk;
		}

		public static ResultStatus deleteElements(ElementArray elems, [MarshalAs(UnmanagedType.U1)] bool bRemoveFromCache)
		{
			if (elems == null)
				return ResultStatus.kFail;


			foreach (Element current in elems)
			{
				deleteElement(current, bRemoveFromCache);
			}

			return ResultStatus.kOk;
		}

		public static ResultStatus convert(Element elem, ref string elemUniqueId, [MarshalAs(UnmanagedType.U1)] bool bAllowNullReferences)
		{

			// With nulls disallowed a null element fails; with nulls allowed it succeeds and
			// writes a fixed placeholder id instead.
			if (bAllowNullReferences == false)
			{
				if (elem == null)
				{
					return ResultStatus.kFail;
				}
			}
			else if (elem == null)
			{
				elemUniqueId = "00000000-0000-0000-0000-000000000000-00000000";
				return ResultStatus.kOk;
			}


			elemUniqueId = elem.UniqueId;

			return ResultStatus.kOk;
		}

		public static ResultStatus convert(ArrayList elemUniqueIds, Document document, ElementArray elems, [MarshalAs(UnmanagedType.U1)] bool bAllowNullReferences)
		{
			Element element = null;

			if (elems == null)
				return ResultStatus.kFail;

			if (elemUniqueIds == null)
				return ResultStatus.kFail;

			if (document == null)
				return ResultStatus.kFail;



			elems.Clear();

			int index = 0;
			int count = elemUniqueIds.Count;

			// Non-string entries are skipped. Each string is resolved through the string overload
			// of convert, and a null result is appended only when nulls are allowed.
			while (index < count)
			{
				string item = elemUniqueIds[index] as string;
				if (item != null)
				{
					convert(item, document, ref element, bAllowNullReferences);

					if (bAllowNullReferences || element != null)
					{
						elems.Append(element);
					}
				}

				index++;
			}

			return ResultStatus.kOk;
		}

		public static ResultStatus convert(ElementArray elems, ref string str, [MarshalAs(UnmanagedType.U1)] bool bSortNames)
		{
			// The early return below still disposes stringArray because it sits inside the using
			// block.
			using (RrxArray stringArray = new RrxArray(bSortNames, true, -1))
			{
				int i = 0;
				int num = 0;

				if (elems == null)
				{
					return Jalranix.RrxEnums.ResultStatus.kFail;
				}

				str = string.Empty;


				foreach (Element current in elems)
				{

					if (current == null)
						continue;
					stringArray.add(current.Name);
				}


				num = stringArray.size();
				// Names are joined with "; " and no trailing separator, so A, B and C give "A; B;
				// C".
				while (i < num)
				{
					str += ((stringArray.getAt(i) as string));
					if (i < num - 1)
					{
						str += ';' + " ";
					}

					i++;
				}
			}

			return ResultStatus.kOk;
		}

		public static ResultStatus convert(ElementArray elems, ArrayList elemUniqueIds, [MarshalAs(UnmanagedType.U1)] bool bAllowNullReferences)
		{
			string elemUniqueId = null;
			if (elems == null)
				return ResultStatus.kFail;

			if (elemUniqueIds == null)
				return ResultStatus.kFail;

			elemUniqueIds.Clear();

			foreach (Element current in elems)
			{
				// Null elements are dropped unless nulls are allowed, in which case they reach the
				// single-element convert as its placeholder case.
				if (bAllowNullReferences == false && current == null)
				{
					continue;
				}

				convert(current, ref elemUniqueId, bAllowNullReferences);

				if (elemUniqueId == null)
				{
					continue;
				}

				elemUniqueIds.Add(elemUniqueId);

			}

			return ResultStatus.kOk;
		}

		public static ResultStatus checkElements(ElementArray elems)
		{
			int i = 0;
			int count = 0;

			// Filters elems in place, keeping only the entries isValidElement accepts.
			using (ElementArray validElems = new ElementArray())
			{
				if (elems == null)
				{
					return Jalranix.RrxEnums.ResultStatus.kFail;
				}

				i = 0;
				count = elems.Size;

				while (i < count)
				{
					if (isValidElement(elems[i]))
					{
						validElems.Append(elems[i]);
					}

					i++;
				}


				// If every element is valid, elems is left exactly as it was.
				if (validElems.Size == elems.Size)
				{
					return Jalranix.RrxEnums.ResultStatus.kOk;
				}

				elems.Clear();

				// If nothing is valid, elems stays empty; otherwise it is passed to copy with the
				// valid set, and copy's status is returned.
				if (validElems.Size <= 0)
				{
					return Jalranix.RrxEnums.ResultStatus.kOk;
				}

				return copy(elems, validElems);
			}
		}

		public static ResultStatus makeTransparentBitmapButton(Button button, int usePixelColorFromX, int usePixelColorFromY)
		{
			if (button == null)
			{
				return ResultStatus.kFail;
			}


			Bitmap bitmap = null;

			// The color of the pixel at the given coordinates becomes transparent across the whole
			// image.
			makeTransparentBitmap(button.Image, usePixelColorFromX, usePixelColorFromY, ref bitmap);

			if (bitmap == null)
				return ResultStatus.kFail;

			button.Image = bitmap;

			return ResultStatus.kOk;
		}

		public static ResultStatus makeTransparentBitmap(Image img, int usePixelColorFromX, int usePixelColorFromY, ref Bitmap bitmap)
		{
			if (img == null)
			{
				return ResultStatus.kFail;
			}

	
			// The cast does not copy, so MakeTransparent changes the input image itself and the
			// out bitmap is that same object.
			Bitmap img2 = (Bitmap) img;
			bitmap = img2;
	
			if (img2 == null)
			{
				return ResultStatus.kFail;
			}

			System.Drawing.Color pixelColor = img2.GetPixel(usePixelColorFromX, usePixelColorFromY);

			bitmap.MakeTransparent(pixelColor);

			return ResultStatus.kOk;
		}

		public static Assembly getCommonAssembly()
		{
			return Assembly.GetExecutingAssembly();
		}

		public static string getFileNameWithoutExtension(string fileName)
		{
			if (fileName == null)
			{
				return null;
			}

			// Only the last dot counts, so "C:\dir\file.tar.gz" gives "C:\dir\file.tar", and a
			// name with no dot is returned unchanged.
			int num = fileName.LastIndexOf('.');
			if (num < 0)
			{
				return fileName;
			}

			return fileName.Substring(0, num);
		}

		public static string getFileNameFromPath(string fileName)
		{
			if (fileName == null)
			{
				return null;
			}

			// Both '/' and '\' are treated as separators, and whichever appears last wins;
			// "C:\a/b.txt" gives "b.txt". A path ending in a separator gives an empty string.
			int value = Math.Max(fileName.LastIndexOf('/'), fileName.LastIndexOf('\\'));

			if (value < 0)
			{
				return fileName;
			}

			int startIndex = value + 1;
			if (startIndex == fileName.Length)
			{
				return string.Empty;
			}

			return fileName.Substring(startIndex);
		}

		public static string removeFileNameFromPath(string fileName)
		{
			if (fileName == null)
			{
				return null;
			}

			// Keeps the trailing separator: "C:\a\b.txt" gives "C:\a\". A bare name with no
			// separator gives an empty string.
			int separatorIndex = Math.Max(fileName.LastIndexOf('/'), fileName.LastIndexOf('\\'));

			if (separatorIndex < 0)
			{
				return string.Empty;
			}

			int nameStart = separatorIndex + 1;
			if (nameStart == fileName.Length)
			{
				return fileName;
			}

			return fileName.Substring(0, nameStart);
		}

		public static double RoundNumber(double number, double roundingFactor, [MarshalAs(UnmanagedType.U1)] bool bRoundToCeiling)
		{
			// Works in multiples of the factor; for example, 2.2 with factor 0.5 gives scale 2 and
			// 4.4, which Ceiling makes 5 (2.5) and Round makes 4 (2.0). A zero factor makes scale
			// infinite and the result NaN.
			double scale = 1.0 / roundingFactor;

			double multiples;
			if (bRoundToCeiling == true)
			{
				multiples = Math.Ceiling(scale * number);
			}
			else
			{
				// Math.Round uses banker's rounding, so a midpoint goes to the even multiple: 2.25
				// with factor 0.5 gives 4.5, which rounds to 4 and returns 2.0.
				multiples = Math.Round(scale * number);
			}

			return multiples / scale;
		}
		
		public unsafe static string getLengthFormat(bool* isSpecialFormat)
		{
			// Passes the document's length-unit accuracy, along with the caller's flag pointer, to
			// getFormatString; the area and volume variants below differ only in the unit type.
			return getFormatString(RrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Length).Accuracy, isSpecialFormat);
		}

		public unsafe static string getAreaFormat(bool* isSpecialFormat)
		{
			return getFormatString(RrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Area).Accuracy, isSpecialFormat);
		}

		public unsafe static string getVolumeFormat(bool* isSpecialFormat)
		{
			return getFormatString(RrxContext.currentContext().document().GetUnits().GetFormatOptions(UnitType.UT_Volume).Accuracy, isSpecialFormat);
		}
		public static ResultStatus regenerate()
		{
			// We don't want to do anything if the document isn't marked as "dirty"
			if (RrxContext.currentContext().document().IsModified == true)
			{
				Transaction transaction = null;
				// Regeneration happens only when the document is modified and the active command's
				// transaction has started; otherwise the call does nothing and still returns kOk.
				RrxExternalCommand activeCommand = RrxExternalCommand.getActiveCommand();

				if (activeCommand != null)
				{
					transaction = activeCommand.Transaction;
				}

				if (transaction != null && transaction.HasStarted() == true)
				{
					RrxContext.currentContext().document().Regenerate();
				}
			}

			return ResultStatus.kOk;
		}

		public static ElementType getElementType(Element elem)
		{
			Element element = null;
			ElementType elementType = null;

			if (elem == null)
				return elementType;

			ElementId typeId = elem.GetTypeId();
			if (typeId == null)
				return elementType;

			// Ids of zero or below, such as the invalid id -1, mean the element has no type, so
			// null is returned.
			if (typeId.IntegerValue <= 0)
				return elementType;


			// A lookup result that is not an ElementType becomes null.
			element = RrxElementId.getElement(elem.Document, typeId) as ElementType;

			return element as ElementType;
		}

		public static void dbgShowElementParameters(Element elem)
		{

			if (elem != null && elem.Parameters != null)
			{
				// Builds one line per parameter in the form name | built-in id | storage type |
				// value and shows all the lines in a single message box.
				string str = string.Empty;
				foreach (Parameter current in elem.Parameters)
				{

					if (current == null)
						continue;
					str += current.Definition.Name.ToString() + " | ";


					InternalDefinition internalDefinition = current.Definition as InternalDefinition;
					if (internalDefinition != null)
					{
						str += internalDefinition.BuiltInParameter.ToString() + " | ";
					}

					str += current.StorageType.ToString() + " | ";

					switch (current.StorageType)
					{

						case Autodesk.Revit.DB.StorageType.Integer:
							str += current.AsInteger();
							break;

						case Autodesk.Revit.DB.StorageType.Double:
							str += current.AsDouble();
							break;

						case Autodesk.Revit.DB.StorageType.String:
							str += current.AsString();
							break;

						case Autodesk.Revit.DB.StorageType.ElementId:
							ElementId elementId = current.AsElementId();
							if (elementId != null)
							{
								str += elementId.IntegerValue.ToString();
								// Referenced elements are looked up in the current context's
								// document, not in elem's own document.
								Element element = RrxContext.currentContext().document().GetElement(elementId);
	
								if (element != null)
								{
									str += " | " + element.Name;
								}
							}
							break;

						case Autodesk.Revit.DB.StorageType.None:
							break;

					}

					str += Environment.NewLine;
				}

				MessageBox.Show(str);
			}
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool isWallReplacementOfDemolishedFilling(Element elem)
		{
			Wall wall = elem as Wall;

			if (wall == null)
				return false;


			bool bFound1 = false;
			bool bFound2 = false;
			bool bFound3 = false;
			bool bFound4 = false;
			bool bFound5 = false;


			if (wall.Parameters == null)
				return false;

			// Records which of five specific built-in parameter ids appear among the wall's
			// parameters.
			ParameterSetIterator iterator = wall.Parameters.ForwardIterator();

			if (iterator == null)
				return false;

			iterator.Reset();

			while (iterator.MoveNext())
			{
				Parameter parameter = iterator.Current as Parameter;

				if (parameter == null || parameter.Definition == null)
					continue;

				Autodesk.Revit.DB.InternalDefinition internalDefinition = parameter.Definition as Autodesk.Revit.DB.InternalDefinition;
				if (internalDefinition != null)
				{
					if ((int)internalDefinition.BuiltInParameter == -1001107)
					{
						bFound1 = true;
					}

					if ((int)internalDefinition.BuiltInParameter == -1001108)
					{
						bFound2 = true;
					}
	
					if ((int)internalDefinition.BuiltInParameter == -1001103)
					{
						bFound3 = true;
					}
	
					if ((int)internalDefinition.BuiltInParameter == -1001109)
					{
						bFound4 = true;
					}
	
					if ((int)internalDefinition.BuiltInParameter == -1001007)
					{
						bFound5 = true;
					}
				}
			}


			// True only for a wall that carries none of the five parameters; non-walls and walls
			// with no parameter set give false.
			if (bFound1 == true || bFound2 == true || bFound3 == true || bFound4 == true || bFound5 == true)
			{
				return false;
			}

			return true;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool isWallInsideStackedWall(Element elem)
		{
			Wall wall = elem as Wall;

			if (wall == null)
				return false;


			bool bFound1 = false;
			bool bFound2 = false;
			bool bFound3 = false;
			bool bFound4 = false;
			bool bFound5 = false;


			if (wall.Parameters == null)
				return false;

			ParameterSetIterator iterator = wall.Parameters.ForwardIterator();

			if (iterator == null)
				return false;

			iterator.Reset();

			while (iterator.MoveNext())
			{
				Parameter parameter = iterator.Current as Parameter;

				if (parameter == null || parameter.Definition == null)
					continue;

				Autodesk.Revit.DB.InternalDefinition internalDefinition = parameter.Definition as Autodesk.Revit.DB.InternalDefinition;
				if (internalDefinition != null)
				{
					// Each parameter matches at most one id, so continue just skips the remaining
					// comparisons.
					if ((int)internalDefinition.BuiltInParameter == -1001107)
					{
						bFound1 = true;
						continue;
					}

					if ((int)internalDefinition.BuiltInParameter == -1001108)
					{
						bFound2 = true;
						continue;
					}
	
					if ((int)internalDefinition.BuiltInParameter == -1001103)
					{
						bFound3 = true;
						continue;
					}
	
					if ((int)internalDefinition.BuiltInParameter == -1001109)
					{
						bFound4 = true;
						continue;
					}
	
					if ((int)internalDefinition.BuiltInParameter == -1001007)
					{
						bFound5 = true;
						continue;
					}
				}
			}


			// True only when the first, second and fifth ids are present and the third and fourth
			// are absent.
			if (bFound1 == true && bFound2 == true && bFound3 == false && bFound4 == false && bFound5 == true)
			{
				return true;
			}

			return false;
		}

		public static double getRoomHeight(Autodesk.Revit.DB.Architecture.Room room)
		{
			Level level = null;
			double num = 0.0;

			if (room == null)
				return 0.0;


			// With an upper limit, the height adds the elevation gap between the upper-limit level
			// and the room's own level. For example, levels at 10 and 0 with LimitOffset 1 and
			// BaseOffset 0.5 give 10.5; with no upper limit the result is LimitOffset minus
			// BaseOffset.
			if (room.UpperLimit != null)
			{
				level = null;
				getLevel(room, ref level);

				if (level == null)
					return 0.0;

				num = room.UpperLimit.ProjectElevation - level.ProjectElevation;
			}

			return room.LimitOffset - room.BaseOffset + num;
		}

		public static ResultStatus getRoomSegments(Autodesk.Revit.DB.Element element, Autodesk.Revit.DB.Element room, ref IList<Autodesk.Revit.DB.BoundarySegment> boundaryArray)
		{
			Autodesk.Revit.DB.Architecture.Room revitRoom = room as Autodesk.Revit.DB.Architecture.Room;

			if (room == null)
				return ResultStatus.kFail;

			if (element == null)
				return ResultStatus.kFail;

			// A caller's list is not cleared; matching segments are appended to it.
			if (boundaryArray == null)
			{
				boundaryArray = new List<Autodesk.Revit.DB.BoundarySegment>();
			}

			ResultStatus resultStatus = ResultStatus.kOk;

			Element elem = null;

			SpatialElementBoundaryOptions options = new SpatialElementBoundaryOptions();

			Document document = RrxContext.currentContext().document();

			if (document == null)
				return ResultStatus.kFail;

			if (options == null)
				return ResultStatus.kFail;

			// If room is not a Room, revitRoom is null and this call throws.
			foreach (IList<BoundarySegment> loop in revitRoom.GetBoundarySegments(options))
			{
				if (loop == null)
				{
					// A null loop ends the method with kFail, keeping any segments already
					// appended.
					return ResultStatus.kFail;
				}

				foreach (BoundarySegment segment in loop)
				{

					if (segment == null)
						continue;
					// The status is reset for each segment, so the returned value reflects the
					// last non-null segment processed.
					resultStatus = ResultStatus.kOk;

					elem = document.GetElement(segment.ElementId);

					if (elem == null)
					{
						// When the segment's id resolves to nothing, a helper is asked for the
						// element from the segment and its loop. It reports a wall it found with
						// kInvalidInput or kNotFound, never kOk, so the segment is skipped only
						// when no element came back.
						resultStatus = getBoundarySegmentElement(segment, loop, ref elem);
	
						if (elem == null)
							continue;
					}

					// A segment is kept when its element has the same unique id as the given
					// element.
					if (elem.UniqueId.Equals(element.UniqueId))
					{
						boundaryArray.Add(segment);
					}
				}

			}

			return resultStatus;
		}

		public static double getRoomElevation(Autodesk.Revit.DB.Architecture.Room room)
		{
			if (room == null)
			{
				return 0.0;
			}

			Autodesk.Revit.DB.Level level = null;
			getLevel(room, ref level);

			// The room's elevation is its level's project elevation plus its base offset.
			return level.ProjectElevation + room.BaseOffset;
		}

	}
}
