/*
 * Declares fixed-size native layouts in the ATL namespace, each exposing only its first field, and
 * an enum that chooses between two drop-down property styles.
 */
using System.Runtime.CompilerServices ;
using System.Runtime.InteropServices ;

namespace ATL
{
	[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=96)]
	internal struct CAtlBaseModule
	{
		private long m_pKeyArr;
	}

	[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=72)]
	internal struct CAtlComModule
	{
		private long m_pObjMap;
	}

	[NativeCppClass, StructLayout(LayoutKind.Sequential, Size=64)]
	internal struct _ATL_OBJMAP_ENTRY110
	{
		private long pCF;
	}
}

namespace Jalranix.BrxUi
{
   public enum BrxUiCustomPropertyFlags
   {
      /// <summary>
      /// kDropDownList is the zero value, so it is the enum's default.
      /// </summary>
      kDropDownList = 0,
      kDropDown     = 1
   } ;
}
