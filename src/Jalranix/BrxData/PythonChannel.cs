/*
 * Defines the support types for a mixed native and managed module, plus data types for building
 * elements. Two exception classes report a module that failed to load; the second also carries a
 * later exception raised while handling the first, and keeps it through serialization. One stack
 * of cleanup callbacks is shared by the whole AppDomain and runs when the domain unloads or the
 * process exits. Fixed-size native-layout structs reserve space for native objects. Enums number
 * element and export categories, and plain structs and an interface carry beam system, body,
 * symbol, stair and building book output data.
 */
using System;

namespace ModuleSupport {
 [Serializable]
 internal class ModuleLoadException : Exception {
  public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";
  // Constructor used when (de)serializing.
  protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
   : base(info, context) {}
  // Constructor for supplying custom message and a primary inner exception.
  public ModuleLoadException(string message, Exception innerException)
   : base(message, innerException) {}
  // Constructor for supplying a custom message without a primary inner
  // exception.
  public ModuleLoadException(string message)
   : base(message) {}
 } // class ModuleLoadException
}
namespace ModuleSupport {
 [Serializable]
 internal class ModuleLoadExceptionHandlerException : ModuleLoadException {
  /// <summary>
  /// Arguments fill the slots in this order: the runtime type, the message, the primary (inner)
  /// exception text and the nested exception text. With no nested exception, that section still
  /// prints its start and end markers around an empty body.
  /// </summary>
  private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
  private Exception nestedExceptionValue;
  // Constructor used when (de)serializing.
  protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
   : base(info, context) {
   string name;
   Type type = typeof(Exception);
   name = "NestedException";
   // Reads back the value that GetObjectData stored under the same key. A key missing from the
   // serialized data makes GetValue throw, so both sides must use the same key.
   NestedException=(Exception)(info.GetValue(name, type));
  }
  // Constructor for supplying an initial exception and a nested one.
  public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
   : base(message, innerException) {
   NestedException=nestedException;
  }
  public Exception NestedException {
   get {
    return nestedExceptionValue;
   }
   set {
    nestedExceptionValue=value;
   }
  }
  /// <summary>
  /// Replaces the base output so that both exceptions appear in full. A null inner exception,
  /// nested exception or message each becomes an empty string before string.Format runs.
  /// </summary>
  public override string ToString() {
   object[] args;
   string nestedText,innerText;
   if (InnerException!=null) {
    innerText=InnerException.ToString();
   } else {
    innerText=string.Empty;
   }
   if (NestedException!=null) {
    nestedText=NestedException.ToString();
   } else {
    nestedText=string.Empty;
   }
   args=new object[4];
   string nestedArg,innerArg,messageArg;
   Type exceptionType=GetType();
   args[0]=exceptionType;
   if (Message!=null) {
    messageArg=Message;
   } else {
    messageArg=string.Empty;
   }
   args[1]=messageArg;
   if (innerText!=null) {
    innerArg=innerText;
   } else {
    innerArg=string.Empty;
   }
   args[2]=innerArg;
   if (nestedText!=null) {
    nestedArg=nestedText;
   } else {
    nestedArg=string.Empty;
   }
   args[3]=nestedArg;
   return string.Format(formatString, args);
  }
  [System.Security.SecurityCritical]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
   base.GetObjectData(info, context);
   Exception nested;
   Type type=typeof(Exception);
   nested=NestedException;
   // Stored with declared type Exception so the deserializing constructor can cast it back without
   // knowing the concrete exception type.
   info.AddValue("NestedException", nested, type);
  }
 } // class ModuleLoadExceptionHandlerException
}
namespace ModuleSupport
{
 /// <summary>
 /// The static constructor creates one instance, which the static field exposes. Derives from the
 /// non-generic Stack, so callbacks are held as objects and cast back to EventHandler when they
 /// run.
 /// </summary>
 internal class
  ModuleUninitializer
   : System.Collections.Stack
 {
  /// <summary>
  /// Guards every push and the whole unload walk, so a handler added during another thread's push
  /// cannot interleave with the walk.
  /// </summary>
  private static
   object
   @lock
    ;
  internal static
   ModuleUninitializer
    _ModuleUninitializer
     ;
  /// <summary>
  /// Pushes a callback under the lock. PrepareDelegate prepares it ahead of time so it can run
  /// inside the constrained region used at unload.
  /// </summary>
  [
   System.Security.SecuritySafeCritical
  ]
   internal
    void AddHandler
     (System.EventHandler handler)
  {
   bool flag=false;
   System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
   try
   {
    System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
    // The ref flag turns true only once the lock is actually taken, so the finally block releases
    // only a lock this call holds.
    System.Threading.Monitor.Enter(@lock, ref flag);
    System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
    Push(handler);
   }
   finally
   {
    if (flag)
    {
     System.Threading.Monitor.Exit(@lock);
    }
   }
  }
  /// <summary>
  /// Assigns the lock before building the instance, so the lock already exists when AddHandler is
  /// first called on the singleton.
  /// </summary>
  [
   System.Security.SecurityCritical
  ]
  static
   ModuleUninitializer
    ()
  {
   @lock=new object();
   _ModuleUninitializer=new ModuleUninitializer();
  }
  [
   System.Security.SecuritySafeCritical
  ]
   private
   ModuleUninitializer
    ()
  {
   // One delegate is subscribed to both DomainUnload and ProcessExit, so either event runs the
   // same walk over the stack.
   System.EventHandler e=new System.EventHandler(SingletonDomainUnload);
   System.AppDomain.CurrentDomain.DomainUnload+=e;
   System.AppDomain.CurrentDomain.ProcessExit+=e;
  }
  /// <summary>
  /// Stack enumeration starts at the most recently pushed item, so handlers run in reverse order of
  /// registration. For example, if A is added and then B, B runs first. If a handler throws, the
  /// loop stops, the enumerator is disposed and the lock is still released.
  /// </summary>
  [
   System.Runtime.ConstrainedExecution.PrePrepareMethod
  ,System.Security.SecurityCritical
  ]
   private
   void SingletonDomainUnload
    (object source, System.EventArgs arguments)
  {
   System.Collections.IEnumerator enumerator;
   System.IDisposable disposable;
   bool flag=false;
   System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
   try
   {
    System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
    System.Threading.Monitor.Enter(@lock, ref flag);
    enumerator=GetEnumerator();
    try
    {
     while (enumerator.MoveNext())
     {
      ((System.EventHandler)(enumerator.Current))(source, arguments);
     }
    }
    finally
    {
     disposable=enumerator as System.IDisposable;
     if (disposable!=null)
     {
      disposable.Dispose();
     }
    }
   }
   finally
   {
    if (flag)
    {
     System.Threading.Monitor.Exit(@lock);
    }
   }
  }
 }
}
namespace ModuleSupport
{
 /// <summary>
 /// Size fixes the managed size at 8 bytes to match the native object, whatever the declared field
 /// is.
 /// </summary>
 [
  System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=8)
 ,System.Runtime.CompilerServices.NativeCppClass
 ]
 internal struct
  LanguageSupport
 {
  private
   long data
    ;
 }
}
/// <summary>
/// Size sets the total to 20 bytes, so the runtime pads beyond the 4-byte field to reach it.
/// </summary>
[
 System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=20)
,System.Runtime.CompilerServices.NativeCppClass
]
internal struct _s__RTTIClassHierarchyDescriptor
{
 private
  int data
   ;
}
/// <summary>
/// Fixed at 36 bytes in total by Size, independent of the single int field.
/// </summary>
[
 System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=36)
,System.Runtime.CompilerServices.NativeCppClass
]
internal struct _s__RTTICompleteObjectLocator2
{
 private
  int data
   ;
}
/// <summary>
/// Public and fixed at 8 bytes by Size, so it can appear in public signatures while its contents
/// stay private.
/// </summary>
[
 System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size=24)
,System.Runtime.CompilerServices.NativeCppClass
]
public struct tagVARIANT
{
 private
  long data
   ;
}
namespace Jalranix.BrxData
{
 public enum
  EElementCategory
   : int
 {
  /// <summary>
  /// kFirst and kBasicWalls share 0. Counting on, kRailingSupports is 30 and kSize is 31, the
  /// number of real categories. kNone (-1) is outside that range, so check it before using a value
  /// as an index.
  /// </summary>
  kNone=-1,kFirst,kBasicWalls= kFirst,kCurtainWalls,kStackedWalls,kWindows,kDoors,kOpenings,
  kCurtainSystems,kCurtainPanels,kCurtainMullions,kMultiElementParts,kFloors,kColumns,kStructuralColumns,
  kStructuralFramings,kTrusses,kBeamSystems,kCeilingsBasic,kCeilingsCompound,kRoofsBasic,
  kRoofsGlazing,kRoofsSoffit,kFoundationSlabs,kIsolatedFoundations,kStairs,kStairsLandings,
  kStairsSupports,kStairsRuns,kStairsStringersCarriage,kRamps,kRailings,kRailingSupports,
  kSize,
  /// <summary>
  /// The building book category handler's names: its tables hold CategoryCount (31) slots, so
  /// these number the same slots 0 to 30 as the categories above.
  /// </summary>
  BUILDING_CATEGORY_GENERAL_DATA_MODULES=0,BUILDING_CATEGORY_GENERAL_DATA_PROPERTIES=1,
  /// <summary>
  /// These names reuse the values 0 to 30. Casting 4 to this enum gives a value equal to both
  /// kDoors and BUILDING_CATEGORY_MAIN_PART, and Enum.ToString may print either name.
  /// </summary>
  BUILDING_CATEGORY_GENERAL_DATA_ELEMENTTYPES=2,BUILDING_CATEGORY_GENERAL_DATA_STRINGTABLES=3,
  BUILDING_CATEGORY_MAIN_PART=4,BUILDING_CATEGORY_MAIN_SURFACE=5,BUILDING_CATEGORY_MAIN_OPENING=6,
  BUILDING_CATEGORY_MAIN_SPACE=7,BUILDING_CATEGORY_TOOLS_SCHEDULE=8,BUILDING_CATEGORY_TOOLS_EXPORT=9,
  BUILDING_CATEGORY_TOOLS_SIZE_HIERARCHY=10,BUILDING_CATEGORY_TOOLS_NUMBERING_OPTIONS=11,
  BUILDING_CATEGORY_TOOLS_NUMBERING=12,BUILDING_CATEGORY_TOOLS_EDIT=13,
  BUILDING_CATEGORY_TOOLS_CONFIG_UPDATE=14,BUILDING_CATEGORY_TOOLS_CHECK=15,
  BUILDING_CATEGORY_TOOLS_QUANTITIES=16,BUILDING_CATEGORY_TOOLS_MATERIALS=17,
  BUILDING_CATEGORY_TOOLS_LEVELS=18,BUILDING_CATEGORY_TOOLS_ZONES=19,BUILDING_CATEGORY_TOOLS_IMPORT=20,
  BUILDING_CATEGORY_VIEWS_MODEL_3D=21,BUILDING_CATEGORY_VIEWS_MODEL=22,
  BUILDING_CATEGORY_VIEWS_SCRIPTS_WALL=23,BUILDING_CATEGORY_VIEWS_SCRIPTS_FLOOR=24,
  BUILDING_CATEGORY_VIEWS_SCRIPTS_OPENING=25,BUILDING_CATEGORY_VIEWS_SCRIPTS_SPACE=26,
  BUILDING_CATEGORY_VIEWS_SCRIPTS_PART=27,BUILDING_CATEGORY_VIEWS_SCRIPT_DIR=28,
  BUILDING_CATEGORY_VIEWS_SCRIPT_LIBRARY=29,BUILDING_CATEGORY_VIEWS_SCRIPT_TEMPLATE=30
 }
}
namespace Jalranix.BrxData
{
 public enum
  EExportCategory
   : int
 {
  /// <summary>
  /// Numbering matches EElementCategory up to kStairs (23) and then diverges: kRamps is 24 here but
  /// 28 there. Casting between the two enums by integer is therefore only correct up to kStairs.
  /// </summary>
  kNone=-1,kWalls,kCurtainWalls,kStackedWalls,kWindows,kDoors,kOpenings,
  kCurtainSystems,kCurtainPanels,kCurtainMullions,kMultiElementParts,kFloors,kColumns,kStructuralColumns,
  kStructuralFramings,kTrusses,kBeamSystems,kCeilingsBasic,kCeilingsCompound,kRoofsBasic,
  kRoofsGlazing,kRoofsSoffit,kFoundationSlabs,kIsolatedFoundations,kStairs,kRamps,
  kRailings,kMaterialTotals
 }
}
namespace BeamSystemSupport
{
 /// <summary>
 /// A value type. Copying it copies the references to the Revit objects and to the ComponentBeams
 /// collection, not the objects themselves.
 /// </summary>
 internal struct
  beamSystemCreationData_t
 {
  public
   double
    Area
  ,Circumference
  ,Height
  ,Width
   ;
  public
   int
    Index
   ;
  public
   Autodesk.Revit.DB.BeamSystem
    BeamSys
   ;
  public
   Autodesk.Revit.DB.ElementId
    BeamSysId
   ;
  public
   Autodesk.Revit.DB.Element
    BeamSysElementType
   ;
  public
   System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId>
    ComponentBeams
   ;
  public
   Autodesk.Revit.DB.Plane
    ProfilePlane
   ;
 }
}
namespace BodyReconstructionSupport
{
 /// <summary>
 /// A value type, so a copy shares the same Face and XYZ/UV references as the original.
 /// </summary>
 internal struct
  BodyReconstructionData
 {
  public
   double
    BodyThickness
   ;
  public
   Autodesk.Revit.DB.Face
    Face
   ;
  public
   Autodesk.Revit.DB.XYZ
    FaceNormal
   ;
  public
   Autodesk.Revit.DB.XYZ
    RayHitPointWCS
   ;
  public
   Autodesk.Revit.DB.UV
    RayHitPointFaceParams
   ;
 }
}
namespace Jalranix.BrxData
{
 public enum
  EFaceType
   : int
 {
  kNone=0,kElementSlice,kWrapSlice,kElementSliceNoSubtract
 }
}
namespace Jalranix.BrxDataManagers
{
 /// <summary>
 /// Pairs an element id with its geometry in world coordinates; as a struct, it is passed by value.
 /// </summary>
 internal struct
  BrxPerSymbolData
 {
  public
   Autodesk.Revit.DB.ElementId
    Id
  ;
  public
   Autodesk.Revit.DB.GeometryElement
    GeometryWCS
   ;
 }
}
namespace Jalranix.BrxDataManagers
{
 /// <summary>
 /// Holds one stair subcomponent, its world-space geometry and the built-in parameter to set,
 /// together with the stair data it belongs to.
 /// </summary>
 internal struct
  BrxStairSubcomponentPostProcessData
 {
  public
   Jalranix.BrxData.BrxStairData
    StairData
  ;
  public
   Autodesk.Revit.DB.Element
    Subcomponent
  ;
  public
   Autodesk.Revit.DB.GeometryElement
    GeometryWCS
  ;
  public
   Autodesk.Revit.DB.BuiltInParameter
    ParamToSet
   ;
 }
}
namespace Jalranix.BrxDataManagers
{
 public interface
  BrxIBuildingBookOutputManager
 {
  void initData();
  /// <summary>
  /// Takes the output file name plus the type and summary calculation data, and reports the outcome
  /// through ResultStatus rather than a return value of the data itself.
  /// </summary>
  Jalranix.BrxEnums.ResultStatus doOutput(string fileName, Jalranix.BrxData.BrxBuildingBookCalculationTypeData typeData, Jalranix.BrxData.BrxCalculationSummaryData summaryData);
 }
}
