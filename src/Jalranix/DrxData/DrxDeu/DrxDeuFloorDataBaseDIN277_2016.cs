/*
 * Holds the R and S sub-areas of a floor total as custom data attached to a parent
 * DrxFloorDataBase, which is reached through mParentStandardData. The total area, percent,
 * selection flag and area type live on that parent, and the properties here forward to it, falling
 * back to defaults when there is no parent. getParameters and setParameters move the two sub-areas
 * between the fields and Revit element parameters, choosing the parameter names from the parent's
 * area type. addAreas, updateEnclosureArea and addAreaByEnclosure recompute or accumulate the
 * sub-areas, and importParameter loads them from numbered parameter types.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.DrxEnums;
using Jalranix.DrxData;
using Jalranix.DrxUtils;
using Jalranix.DrxParameters;
using Jalranix.DrxDataManagers;
using Jalranix.DrxDataManagers.DrxDeu;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Jalranix.DrxData.DrxDeu;




namespace Jalranix.DrxData.DrxDeu
{
  //--------------------
  //----- Geschossfläche-
  //--------------------


  //
  // Class: DrxDeuFloorDataBaseDIN277_2016 
  //
  //
  [Guid("754F6E4A-0CE4-48CD-A411-4A09BBAD2BEA")]
  public class DrxDeuFloorDataBaseDIN277_2016 : DrxCustomData
  {

    // 
    // static data
    // 
    public static DrxDeuFloorDataBaseDIN277_2016  mDefaultData                = new DrxDeuFloorDataBaseDIN277_2016(); // can be overwritten

    // imported parameter types
    private const int                             kFloorAreaEnclosureRDIN277_2016 = 9;
    /// <summary>
    /// With the constant above, these are the parameter-type numbers importParameter compares
    /// against: 9 selects the R field, 10 selects the S field, and any other number leaves both
    /// fields untouched.
    /// </summary>
    private const int                             kFloorAreaEnclosureSDIN277_2016 = 10;


    //
    //  member atributes
    //
    private double                                mdAreaEnclosureR;
    /// <summary>
    /// Together with mdAreaEnclosureR, this holds the R and S sub-areas. Both start at zero, and
    /// getAreaByEnclosure's kTotal is their sum, which nothing here forces to equal the parent's
    /// Area.
    /// </summary>
    private double                                mdAreaEnclosureS;


    ///////////////////////////////////////////////////////////////////////////
    //
    //  construction/destructor
    //
    ///////////////////////////////////////////////////////////////////////////



    /// <summary>Constructor of the DrxDeuFloorDataBaseDIN277_2016 class.</summary>
    public DrxDeuFloorDataBaseDIN277_2016() : base()
    {
    }


    #region Dispose()
    /// <summary>
    /// When disposing, the class's own cleanup runs first and base.Dispose(true) runs in a finally
    /// block, so the base cleanup still happens if _Dispose throws. The finalizer path goes
    /// straight to base.Dispose(false).
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        try
        {

            {
                _Dispose();
            }

        }
        finally
        {
          base.Dispose(true);
        }
      }
      else
        base.Dispose(false);
    }
    #endregion


    #region _Dispose()
    /// <summary>
    /// Empty, because the class owns only two doubles.
    /// </summary>
    private void _Dispose()
    {


    }
    #endregion


    ///////////////////////////////////////////////////////////////////////////
    //
    //  method implementations: manage persistent properties => getParameters, setParameters
    //
    ///////////////////////////////////////////////////////////////////////////
        

    //
    //
    /// <summary>Read all parameters from Revit.</summary>
    /// <param name="context">The persistency context to get Revit parameters from.(e.g. Revit elements)</param>
    //
    public override ResultStatus getParameters(DrxPersistencyContext context)
    {
        {
            // A null context is rejected. A context of any type other than element parameters
            // falls through and returns kOk with both fields unchanged.
            if (context == null)
                return ResultStatus.kInvalidInput;

            //
            // Persistency Context/Element - the result depends from  this setting!
            //
            if (context.Type == PersistencyType.kElementParameters || 
                    context.Type == PersistencyType.kElementParameters)
            {
                // The area type comes from the parent. With no parent, GFAType yields kCFA, so the
                // CFA parameter names are used. kNRA picks the NRA names, kCFA the CFA names, and
                // every other type the GFA names.
                DrxFloorDataBase.EGFAType eGFAType = GFAType;


                // Parameter names are resource keys resolved to project strings through this
                // manager, so without it nothing can be read.
                DrxResourceManager     DrxResMgr = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
                if (DrxResMgr == null)
                    return ResultStatus.kInvalidInput;


                string strEnclosureParameter;
                string strStandardParameter;

                Element             lElement    = context.Element;
                double              dValue = 0.0;

                // resource key of the Revit project parameter
                if (eGFAType == DrxFloorDataBase.EGFAType.kNRA)
                    strEnclosureParameter = "ParamFloorAreaNRARegularCaseRDIN277-2016"; 
                else
                {
		            strEnclosureParameter = (eGFAType == DrxFloorDataBase.EGFAType.kCFA) 
                                            ?  "ParamFloorAreaCFARegularCaseRDIN277-2016"
                                            :  "ParamFloorAreaGFARegularCaseRDIN277-2016";
                }
                // The R value is read into dValue and then copied to the field. The status
                // returned by getParameter is not inspected, so the method still reports kOk.
                DrxParametersManager.instance().getParameter(lElement, DrxResMgr.getString(strEnclosureParameter), ref dValue);
                  
                //
                // set sub area parameter
                //
                mdAreaEnclosureR = dValue; 
                
                
                // resource key of the Revit project parameter
                if (eGFAType == DrxFloorDataBase.EGFAType.kNRA)
                    strStandardParameter  = "ParamFloorAreaNRASpecialCaseSDIN277-2016";
                else
                {
                    strStandardParameter = (eGFAType == DrxFloorDataBase.EGFAType.kCFA) 
                                            ? "ParamFloorAreaCFASpecialCaseSDIN277-2016"
                                            : "ParamFloorAreaGFASpecialCaseSDIN277-2016";
                }
                // The same dValue variable then receives the S value, which is stored in
                // mdAreaEnclosureS.
                DrxParametersManager.instance().getParameter(lElement, DrxResMgr.getString(strStandardParameter), ref dValue);


                //
                // set sub area parameter
                //
                mdAreaEnclosureS = dValue; 
            }
        }

        return ResultStatus.kOk;
    }


    //
    //
    /// <summary>Write all parameters back.</summary>
    /// <param name="context">The persistency context to get Revit parameters to.(e.g. Revit elements)</param>
    //
    public override ResultStatus setParameters(DrxPersistencyContext context)
    {
        {
            // Mirrors getParameters: the same context check and the same area-type-based choice of
            // R and S parameter names, but here the fields are written to the element.
            if (context == null)
                return ResultStatus.kInvalidInput;

            ResultStatus eResultStatus = ResultStatus.kOk;

            // Only element-parameter contexts write anything; other context types return kOk.
            if (context.Type == PersistencyType.kElementParameters)
            {
                DrxResourceManager     DrxResMgr = DrxResourceManagerProvider.getProjectResourceManager(Modules.kDrxBase_Project);
                if (DrxResMgr == null)
                    return ResultStatus.kInvalidInput;


                string strEnclosureParameter;
                string strStandardParameter;

                Element             lElement    = context.Element;
                DrxFloorDataBase.EGFAType eGFAType = GFAType;
                  
                // resource key of the Revit project parameter
                if (eGFAType == DrxFloorDataBase.EGFAType.kNRA)
                    strEnclosureParameter = "ParamFloorAreaNRARegularCaseRDIN277-2016"; 
                else
                {
		            strEnclosureParameter = (eGFAType == DrxFloorDataBase.EGFAType.kCFA) 
                                            ?  "ParamFloorAreaCFARegularCaseRDIN277-2016"
                                            :  "ParamFloorAreaGFARegularCaseRDIN277-2016";
                }
               
                // 
                // Sub area
                //
                DrxParametersManager.instance().setParameter(lElement, DrxResMgr.getString(strEnclosureParameter), mdAreaEnclosureR);


                // resource key of the Revit project parameter
                if (eGFAType == DrxFloorDataBase.EGFAType.kNRA)
                    strStandardParameter  = "ParamFloorAreaNRASpecialCaseSDIN277-2016";
                else
                {
                    strStandardParameter = (eGFAType == DrxFloorDataBase.EGFAType.kCFA) 
                                            ? "ParamFloorAreaCFASpecialCaseSDIN277-2016"
                                            : "ParamFloorAreaGFASpecialCaseSDIN277-2016";
                }


                // The method's status comes from this S write alone; the status of the R write
                // above is discarded.
                eResultStatus = DrxParametersManager.instance().setParameter(lElement, DrxResMgr.getString(strStandardParameter), mdAreaEnclosureS);

            }

            return eResultStatus;
        }
    }



    ///////////////////////////////////////////////////////////////////////////
    //
    //  method implementations: Persistence API 
    //
    ///////////////////////////////////////////////////////////////////////////

    public override int CompareTo(object obj, int context)
    {
        // Returns -10 whatever obj and context are, so this comparison says nothing about the
        // stored values.
        return -10;
    }



    public override int CompareTo(object obj)
    {
        return -10;
    }


    //
    // no Storage (no DOD)
    //
    public override object getDataId(int context)
    {
        return null;
    }



    //
    //
    /// <summary>Creates a new empty DrxDeuFloorDataBaseDIN277_2016</summary>
    /// <returns>the created object</returns>
    //
    public override object createNew()
    {
        // The new object starts with both sub-areas at zero.
        return new DrxDeuFloorDataBaseDIN277_2016();
    }


    /// <summary>copy all members ...same type assumption!</summary>
    /// <param name="obj">the source data</param>
    public override void copyFrom(object obj, int context)
   {
      // A source of another type still goes to base.copyFrom, but the sub-areas are copied only
      // when the cast succeeds. Otherwise they keep their current values.
      DrxDeuFloorDataBaseDIN277_2016    data = obj as DrxDeuFloorDataBaseDIN277_2016;
      base.copyFrom(obj, context);
      if (data != null)
      {
        //
        // copy atributes 
        //
        mdAreaEnclosureR        = data.mdAreaEnclosureR;
        mdAreaEnclosureS        = data.mdAreaEnclosureS;
      }
    }


    public void reset()
    {
        //
        // set default values
        //
        mdAreaEnclosureR        = 0.0;    
        mdAreaEnclosureS        = 0.0;    
    }



    /// <summary>
    /// Accumulates into one field only; kTotal or any other enclosure adds nothing. For example, R
    /// at 40 plus 12 with kRegularCaseR gives 52. The parent's Area is not changed here.
    /// </summary>
    public void addAreaByEnclosure(double area, DrxEnums.RoomEnclosure enclosure)
    {
        //
        // add area based by enclosure
        //
        if (enclosure == RoomEnclosure.kRegularCaseR)
            mdAreaEnclosureR += area;
        else
        if (enclosure == RoomEnclosure.kSpecialCaseS)
            mdAreaEnclosureS += area;
    }


    /// <summary>
    /// Sets this object's values to data1 plus or minus data2: bAdd true adds, false subtracts. The
    /// total is written to this object's parent, not to data1 or data2. Nothing happens if either
    /// input is null or this object has no parent. Example: subtracting data2 (Area 30, R 20, S 10)
    /// from data1 (Area 100, R 60, S 40) gives parent Area 70, R 40 and S 30.
    /// </summary>
    public void addAreas(DrxDeuFloorDataBaseDIN277_2016 data1, DrxDeuFloorDataBaseDIN277_2016 data2, bool bAdd, bool addAllToEnclosureR)
    {
        //
        // add or subtract
        //
        if (data1 != null && data2 != null)
        {
            DrxFloorDataBase lDEUData;
            double lSignFactor;

            // The sign passes through a float before becoming a double. Plus and minus one are
            // exact in both types, so the products are unaffected.
            float  tmpFactor = (bAdd) ? (1.0f) : (-1.0f);
            lSignFactor  = (double)tmpFactor;

            //
            // set total area
            //
            lDEUData = mParentStandardData as DrxFloorDataBase;
            if (lDEUData != null)
            {
                double  deltaAreaEnclosureR;
                double  deltaAreaEnclosureS;

                double  deltaArea = data2.Area * lSignFactor;
                lDEUData.Area = data1.Area + deltaArea;

                // 
                if (addAllToEnclosureR)
                {
                    // With addAllToEnclosureR, the whole new total goes to R and S is cleared,
                    // whatever the inputs' sub-areas were. For example, a total of 70 gives R 70
                    // and S 0.
                    mdAreaEnclosureR = lDEUData.Area;
                    mdAreaEnclosureS = 0.0;
                }
                else
                {
                    //
                    // set sub area
                    //
                    deltaAreaEnclosureR     = data2.AreaEnclosureR * lSignFactor;
                    mdAreaEnclosureR        = data1.AreaEnclosureR + deltaAreaEnclosureR;
                    deltaAreaEnclosureS     = data2.AreaEnclosureS * lSignFactor;
                    mdAreaEnclosureS        = data1.AreaEnclosureS + deltaAreaEnclosureS;
                }
            }
        }
    }


    /// <summary>
    /// Moves the parent's whole Area into one sub-area. kRegularCaseR gives R = Area and S = 0,
    /// kSpecialCaseS does the opposite, and any other enclosure leaves both at zero. Without a
    /// parent, both fields keep their old values.
    /// </summary>
    public void updateEnclosureArea(DrxEnums.RoomEnclosure enclosure)
    {
        DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase;

        if (lDEUData != null)
        {
            // reset area
            mdAreaEnclosureR = 0.0;
            mdAreaEnclosureS = 0.0;

            if (enclosure == RoomEnclosure.kRegularCaseR)
                mdAreaEnclosureR = lDEUData.Area;
            else
            if (enclosure == RoomEnclosure.kSpecialCaseS)
                mdAreaEnclosureS = lDEUData.Area;
        }
    }


    /// <summary>
    /// kTotal returns R + S, so 40 and 30 give 70. An unhandled enclosure returns 0.
    /// </summary>
    public double getAreaByEnclosure(DrxEnums.RoomEnclosure enclosure)
    {
        switch (enclosure)
        {
            case RoomEnclosure.kRegularCaseR: return mdAreaEnclosureR;
            case RoomEnclosure.kSpecialCaseS: return mdAreaEnclosureS;
            case RoomEnclosure.kTotal: return mdAreaEnclosureS + mdAreaEnclosureR;
            default: return 0.0;
        }
    }


    /// <summary>
    /// True when DrxUtilDb.compare gives a non-zero result for R, or else for S, against zero. Only
    /// the two sub-areas count here, not the parent's Area.
    /// </summary>
    public bool hasArea()
    {
        if (0 != DrxUtilDb.compare(mdAreaEnclosureR, 0.0f))
            return true;
 
        return (0 != DrxUtilDb.compare(mdAreaEnclosureS, 0.0f));
    }




    /// <summary>
    /// The value must be a boxed double; unboxing any other boxed type, such as an int, to double
    /// throws InvalidCastException. Unknown parameter types are ignored, and kOk is returned
    /// whenever the method does not throw.
    /// </summary>
    public ResultStatus importParameter(int parameterType, object parameterValue)
    {
      if (parameterType == kFloorAreaEnclosureRDIN277_2016)
          mdAreaEnclosureR  = (double)parameterValue;
      else
      if (parameterType == kFloorAreaEnclosureSDIN277_2016)
          mdAreaEnclosureS  = (double)parameterValue;

      return ResultStatus.kOk;
    }


    //
    // properties
    //
    public double AreaEnclosureR 
    {
        get { return mdAreaEnclosureR; }      
        set { mdAreaEnclosureR = value; }      
    }
    public double AreaEnclosureS 
    {
        get { return mdAreaEnclosureS; }      
        set { mdAreaEnclosureS = value; }      
    }
    /// <summary>
    /// Area, Percent, UseSelection and GFAType store nothing here; each reads and writes the parent
    /// DrxFloorDataBase. With no parent, the getters return 0.0, 0.0, kNone and kCFA, and the
    /// setters drop the value.
    /// </summary>
    public double Area
    {
        get { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; return (lDEUData == null) ? 0.0 : lDEUData.Area; }      
        set { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; if (lDEUData != null) lDEUData.Area = value; }      
    }
    public double Percent
    {
        get { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; return (lDEUData == null) ? 0.0 : lDEUData.Percent; }      
        set { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; if (lDEUData != null) lDEUData.Percent = value; }      
    }
    public YesNo UseSelection
    {
        get { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; return (lDEUData == null) ? YesNo.kNone : lDEUData.UseSelection; }      
        set { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; if (lDEUData != null) lDEUData.UseSelection = value; }      
    }
    public DrxFloorDataBase.EGFAType GFAType
    {
        get { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; return (lDEUData == null) ? DrxFloorDataBase.EGFAType.kCFA : lDEUData.GFAType; }      
        set { DrxFloorDataBase lDEUData = mParentStandardData as DrxFloorDataBase; if (lDEUData != null) lDEUData.GFAType = value; }      
    }

  }






}
