/*
 * Small functor structs, each with one op_FunctionCall that callers invoke as a pluggable step.
 * Two are cosine-threshold tests, each with its own starting reference value. Two return material
 * ids, one for any element and one that looks at the element's type first. The rest are a
 * geometry-instance visitor that gathers transformed bounding boxes into a caller's list, a
 * reducer that keeps the box with the lower bottom, a callback that does nothing, and a test for
 * faces whose normal points up.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Jalranix.BrxDiagnosis;
using Jalranix.BrxGeometry;
using Jalranix.BrxUi;
using Jalranix.BrxUtils;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;

namespace Jalranix.BrxData
{
	/// <summary>
	/// Accepts a cosine only when it is positive and larger than the reference. Starting from
	/// kInitialValue, any positive cosine passes. If each accepted value is fed back as the
	/// reference, the largest cosine wins, which is the smallest angle. With reference 0.5, a
	/// cosine of 0.8 gives true and -0.9 gives false.
	/// </summary>
	internal struct BrxFilterFaceMinAngleToDirectionPredicate
	{
		public static readonly double kInitialValue = double.MinValue;

		public bool op_FunctionCall(double currentCosineAngle, double referenceCosine)
		{
			if (currentCosineAngle > 0.0 && currentCosineAngle > referenceCosine)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Rejects negative cosines first, then accepts values below the reference. Starting from
	/// double.MaxValue, any non-negative cosine passes, including 0 for a perpendicular face. With
	/// reference 0.7, a cosine of 0.2 gives true.
	/// </summary>
	internal struct BrxFilterFaceMaxAngleToDirectionPredicate
	{
		public static readonly double kInitialValue = double.MaxValue;

		public bool op_FunctionCall(double currentCosineAngle, double referenceCosine)
		{
			if (currentCosineAngle < 0.0)
			{
				return false;
			}
			if (currentCosineAngle < referenceCosine)
			{
				return true;
			}
			return false;
		}
	}

	public struct BrxSimpleMaterialRetriever
	{
		public ICollection<ElementId> op_FunctionCall(Element e)
		{
			return e.GetMaterialIds(false);
		}
	}

	/// <summary>
	/// Returns at most one id. If the type's parameter holds a valid ElementId, that id alone is
	/// returned. Otherwise the category's material id is used, and the list stays empty if there is
	/// neither.
	/// </summary>
	public struct BrxRampMaterialsRetriever
	{
		private const BuiltInParameter RampMaterialParameter = (BuiltInParameter)(-1008308);

		public ICollection<ElementId> op_FunctionCall(Autodesk.Revit.DB.Element e)
		{
			ICollection<ElementId> collection = new List<ElementId>();
			Element element = BrxElementId.getElement(e.GetTypeId());
			if (element != null)
			{
				Parameter parameter = element.get_Parameter(RampMaterialParameter);
				if (parameter != null && parameter.StorageType == StorageType.ElementId && parameter.AsElementId() != ElementId.InvalidElementId)
				{
					collection.Add(parameter.AsElementId());
					return collection;
				}
			}
			if (e.Category != null && e.Category.Material != null)
			{
				collection.Add(e.Category.Material.Id);
			}
			return collection;
		}
	}

	/// <summary>
	/// The list is a reference held by the struct, so copies of this struct all append to the
	/// caller's same list.
	/// </summary>
	internal struct BrxComputeAABBGeometryInstance
	{
		private List<BoundingBoxXYZ> mStairRunsMinPoints;

		private bool mIgnoreIfNotStairRunType;

		public BrxComputeAABBGeometryInstance(List<BoundingBoxXYZ> bboxList, bool ignoreIfNotStairRun)
		{
			mStairRunsMinPoints = bboxList;
			mIgnoreIfNotStairRunType = ignoreIfNotStairRun;
		}

		public void op_FunctionCall(Autodesk.Revit.DB.GeometryInstance geomInstance)
		{
			// When the flag is set, only instances whose symbol is a stair run contribute. Each
			// box is moved by the instance transform before it is added.
			if (!mIgnoreIfNotStairRunType || BrxUtil.isElementStairRun(geomInstance.Symbol))
			{
				Element symbol = geomInstance.Symbol;
				mStairRunsMinPoints.Add(BrxGeometryUtils.transformAxisAlignedBoundingBox(symbol.get_BoundingBox(null), geomInstance.Transform));
			}
		}
	}

	internal struct BrxGetBoundingBoxWithZAxisMin
	{
		/// <summary>
		/// Keeps the box with the lower Min.Z, and ties go to the second argument. Folding a list
		/// with this yields its lowest box.
		/// </summary>
		public BoundingBoxXYZ op_FunctionCall(BoundingBoxXYZ prevAABB, BoundingBoxXYZ aabb)
		{
			return (prevAABB.Min.Z < aabb.Min.Z) ? prevAABB : aabb;
		}
	}

	internal struct NullGeometryInstanceCallback
	{
		public void op_FunctionCall(Autodesk.Revit.DB.GeometryInstance geomInstance)
		{
		}
	}

	internal struct BrxFaceUpwardsOrientedPredicate
	{
		/// <summary>
		/// Takes the normal at the centre of the face's UV bounding box. A vertical face, with a Z
		/// component of 0, gives false.
		/// </summary>
		public bool op_FunctionCall(Face inputFace)
		{
			BoundingBoxUV boundingBox = inputFace.GetBoundingBox();
			UV p = 0.5 * (boundingBox.Max + boundingBox.Min);
			inputFace.Evaluate(p);
			if (inputFace.ComputeNormal(p).DotProduct(XYZ.BasisZ) > 0.0)
			{
				return true;
			}
			return false;
		}
	}
}
