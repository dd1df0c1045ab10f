/*
 * Holds working state for one stair element: its Stairs cast, geometry instance counts, height,
 * footprint profile, multistory top level and profile elevations.
 */
using System.Collections.Generic;
using Jalranix.BrxGeometry;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace BrxFaceHitUtils
{
	class BrxStairProcessData
	{
		public BrxStairProcessData(Element e)
		{
			StairElement = e;
			// Stair is null when the element is not a Stairs instance.
			Stair = e as Stairs;
			GeometryInstancesSingleStair = 1;
			GeometryInstancesMultistoryStair = 1;
			ProfileElevations = new List<double>();
		}
		public Element StairElement;
		public Stairs Stair;
		public int GeometryInstancesSingleStair;
		public int GeometryInstancesMultistoryStair;
		public double Height;
		public BrxGeProfile FootprintProfile;
		public Level MultistoryTopLevel;
		public List<double> ProfileElevations;
	}
}
