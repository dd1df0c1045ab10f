                 using Jalranix.BrxUtils;
using Jalranix.BrxData;
using Autodesk.Revit.DB.Architecture;
using Jalranix.BrxGeometry;

namespace Jalranix.BrxDataManagers
{
  /// <summary>
  /// Output manager for the building book; a single shared instance is handed out through
  /// instance(), while the public constructor still allows separate instances.
  /// </summary>
  public class BrxOutputManagerInt
    : BrxIBuildingBookOutputManager
  { 
    private static string sFormatLength;
    private static string sFormatArea;
    private bool mbIncludeSketch;
    private bool mbHasOverrides;
    private static BrxIBuildingBookOutputManager mInstance;

    public BrxOutputManagerInt()
    {
      // Sketches are included by default until a caller turns them off.
      mbIncludeSketch = true;
    }

		/// <summary>
		/// Lazily creates the shared instance on first call; not guarded for concurrent first
		/// calls.
		/// </summary>
		public static BrxIBuildingBookOutputManager instance()
		{
			if (mInstance == null)
			{
				mInstance = new BrxOutputManagerInt();

				if (mInstance == null) return null;
			}
			return mInstance;
		}

    public bool IncludeSketch
    {
      get
      {
        return mbIncludeSketch;
      }
      set
      {
        mbIncludeSketch = value;
      }
    }
  }
}
