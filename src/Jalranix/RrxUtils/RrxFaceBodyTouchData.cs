/*
 * Holds a Revit face together with an array of RrxBodyTouchData items, each carrying a plane and a
 * profile, plus an optional split face, owner solid and element id. createFaceBodyTouchDataArray
 * wraps each body touch item in its own entry. splitTouchingProfile rebuilds an array of entries.
 * For each entry it merges that entry's profiles, subtracts the subarea profiles whose planes are
 * parallel, and turns each ring of the outer contour into a separate entry. The caller's array is
 * then replaced with these new entries. CompareTo orders entries by face area.
 */
using System;
using Autodesk.Revit.DB;
using Jalranix.RrxGeometry;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUtils
{
  /// <summary>
  /// Instances compare by the area of mFace, and disposing them calls Clean.
  /// </summary>
  public class RrxFaceBodyTouchData : IComparable , IDisposable
  {
    Autodesk.Revit.DB.Face mFace;
    
    Autodesk.Revit.DB.Face mSplitFace;
    
    /// <summary>
    /// Holds RrxBodyTouchData items; splitTouchingProfile reads them with an as-cast and skips
    /// anything of another type or with a null Profile.
    /// </summary>
    RrxArray mBodyTouchDataArray;
    
    Autodesk.Revit.DB.Solid mFaceOwnerSolid;
    
    Autodesk.Revit.DB.ElementId mOwnerElementId;

	  public RrxFaceBodyTouchData()
	  {
      Init();
  	}

    private void Init()
    {
      // Every reference starts null; CompareTo sorts a null face first and splitTouchingProfile
      // skips an entry whose array is null.
      mFace = null;
      mSplitFace = null;
      mBodyTouchDataArray = null;
      mFaceOwnerSolid = null;
      mOwnerElementId = null;
    }

    private void Clean()
    {
	  }

    /// <summary>
    /// A non-RrxFaceBodyTouchData argument sorts before this one, and a null own face returns -1
    /// even when the other face is null too; otherwise RrxUtilDb.compare on the two areas decides.
    /// </summary>
    public virtual int CompareTo( object obj )
    {
      RrxFaceBodyTouchData lhs = obj as RrxFaceBodyTouchData;

      if ( lhs == null )
        return 1;

      if ( mFace == null )
        return -1;

      if ( lhs.mFace == null )
        return 1;

      return (int)RrxUtilDb.compare( mFace.Area, lhs.mFace.Area );
    }

    /// <summary>
    /// mainTouchingProfile is read as RrxFaceBodyTouchData entries and subareaTouchingProfile as
    /// RrxBodyTouchData items; a null for either returns kInvalidInput before anything changes.
    /// </summary>
    public static Jalranix.RrxEnums.ResultStatus splitTouchingProfile( ref RrxArray mainTouchingProfile , RrxArray subareaTouchingProfile )
    {
      if ( mainTouchingProfile == null )
        return Jalranix.RrxEnums.ResultStatus.kInvalidInput;

      if ( subareaTouchingProfile == null )
        return Jalranix.RrxEnums.ResultStatus.kInvalidInput;

      Jalranix.RrxEnums.ResultStatus rStatus = Jalranix.RrxEnums.ResultStatus.kOk;
      
      RrxBodyTouchData bodyTouchData = null;

      int mainArrayCount = mainTouchingProfile.size();
      
      int subareaArrayCount = subareaTouchingProfile.size();

      RrxArray newMainTouchingProfile = new RrxArray( false , false , -1 );

      for ( int i = 0 ; i < mainArrayCount ; i ++ )
      {
        RrxFaceBodyTouchData mainFaceBodyTouchData = mainTouchingProfile.getAt( i ) as RrxFaceBodyTouchData;

        if ( mainFaceBodyTouchData == null )
          continue;

        if ( mainFaceBodyTouchData.mBodyTouchDataArray == null )
          continue;

        Jalranix.RrxGeometry.RrxGeProfile mainProfile = new Jalranix.RrxGeometry.RrxGeProfile();

        RrxArray bodyTouchDataArray = mainFaceBodyTouchData.mBodyTouchDataArray;

        int bodyTouchDataArrayCount = bodyTouchDataArray.size();

        // Taken from the first usable item's plane; every subarea normal is measured against it.
        Autodesk.Revit.DB.XYZ normal = null;

        for ( int ii = 0 ; ii < bodyTouchDataArrayCount ; ii ++ )
        {
          bodyTouchData = bodyTouchDataArray.getAt( ii ) as RrxBodyTouchData;

          if ( bodyTouchData == null )
            continue;

          if ( bodyTouchData.Profile == null )
            continue;

          if ( normal == null )
          {
            normal = bodyTouchData.Plane.Normal;
          }

          // All rings of the entry's profiles go into one profile, so subtraction and contour
          // extraction act on the whole face at once.
          mainProfile.addRingsFrom( bodyTouchData.Profile );
        }

        for ( int j = 0 ; j < subareaArrayCount ; j ++ )
        {
          RrxBodyTouchData subareaBodyTouchData = subareaTouchingProfile.getAt( j ) as RrxBodyTouchData;

          if ( subareaBodyTouchData == null )
            continue;

          if ( subareaBodyTouchData.Profile == null )
            continue;

          double angle = subareaBodyTouchData.Plane.Normal.AngleTo( normal );

          // Within 0.000001 radians of 0 or π the planes count as parallel: normals (0,0,1) and
          // (0,0,-1) give π and are subtracted, while a normal tilted 90° is skipped.
          if ( angle < 0.000001 || Math.Abs( angle - Math.PI ) < 0.000001 )
          {
            // rStatus is overwritten by each subtraction, so the returned status is that of the
            // last subtraction performed.
            rStatus = mainProfile.subtractProfile2( subareaBodyTouchData.Profile );
          }

          
        }

        if ( mainProfile != null )
        {
          // Each outer ring becomes its own entry below: a contour of three rings yields three new
          // RrxFaceBodyTouchData objects sharing the same mFace.
          mainProfile = mainProfile.getOuterContour();

          int count = mainProfile.ringCount();

          for ( int j = 0 ; j < count ; j ++ )
          {
            RrxGeRing ring = mainProfile[ j ];

            if ( ring == null )
              continue;

            RrxArray array = new RrxArray();

            if ( array == null )
              continue;

            RrxGeProfile profile = new RrxGeProfile();

            if ( profile == null )
              continue;

            profile.addRing( ring );

            RrxBodyTouchData newBodyTouchData = new RrxBodyTouchData();

            if ( newBodyTouchData == null )
              continue;

            // Plane, point, transform, direction and elevation come from bodyTouchData, the item
            // last assigned by the inner loop, so every piece split from one entry copies the same
            // plane data.
            newBodyTouchData.setPlane( bodyTouchData.Plane.Normal , bodyTouchData.Plane.Origin );
            newBodyTouchData.Profile = profile;
            newBodyTouchData.PlanePoint = bodyTouchData.PlanePoint;
            newBodyTouchData.Transform = bodyTouchData.Transform;
            newBodyTouchData.PlaneDirection = bodyTouchData.PlaneDirection;
            newBodyTouchData.ProjectedElevation = bodyTouchData.ProjectedElevation;
            array.add( newBodyTouchData );

            RrxFaceBodyTouchData faceBodyTouchData = new RrxFaceBodyTouchData();

            if ( faceBodyTouchData == null )
              continue;

            faceBodyTouchData.mFace = mainFaceBodyTouchData.mFace;
            // Split pieces get no split face, and their owner solid and element id remain null
            // from Init.
            faceBodyTouchData.mSplitFace = null;
            faceBodyTouchData.mBodyTouchDataArray = array;

            newMainTouchingProfile.add( faceBodyTouchData );
          }

        }
      }

      // deleteAll is called on the old array before the ref is pointed at newMainTouchingProfile,
      // which is what the caller's variable holds afterwards.
      mainTouchingProfile.deleteAll();

      mainTouchingProfile = newMainTouchingProfile;
      
      return rStatus;
    }

    /// <summary>
    /// Wraps each RrxBodyTouchData in its own entry with a one-item array and a null Face,
    /// appending to faceBodyTouchDataArray without clearing it; three items in gives three entries
    /// appended, and kOk is returned even when nothing was added.
    /// </summary>
    public static Jalranix.RrxEnums.ResultStatus createFaceBodyTouchDataArray( RrxArray bodyTouchDataArray , RrxArray faceBodyTouchDataArray )
    {
      if ( bodyTouchDataArray == null )
        return Jalranix.RrxEnums.ResultStatus.kInvalidInput;

      if ( faceBodyTouchDataArray == null )
        return Jalranix.RrxEnums.ResultStatus.kInvalidInput;

      int bodyTouchDataCount = bodyTouchDataArray.size();

      for ( int i = 0 ; i < bodyTouchDataCount ; i ++ )
      {
        RrxBodyTouchData bodyTouchData = bodyTouchDataArray.getAt( i ) as RrxBodyTouchData;

        if ( bodyTouchData == null )
          continue;

        RrxFaceBodyTouchData faceBodyTouchData = new RrxFaceBodyTouchData();

        if ( faceBodyTouchData == null )
          continue;

        RrxArray bdArray = new RrxArray();

        if ( bdArray == null )
          continue;

        bdArray.add( bodyTouchData );

        faceBodyTouchData.mBodyTouchDataArray = bdArray;

        faceBodyTouchDataArray.add( faceBodyTouchData );
      }

      return Jalranix.RrxEnums.ResultStatus.kOk;
    }

    public Autodesk.Revit.DB.Face Face
    {
      get { return mFace; }
      set { mFace = value; }
    }
    
    public Autodesk.Revit.DB.Face SplitFace
    {
      get { return mSplitFace; }
      set { mSplitFace = value; }
    }

    public RrxArray BodyTouchDataArray
    {
      get { return mBodyTouchDataArray; }
      set { mBodyTouchDataArray = value; }
    }
    
    public Autodesk.Revit.DB.Solid FaceOwnerSolid
    {
      get { return mFaceOwnerSolid; }
      set { mFaceOwnerSolid = value; }
    }

    public Autodesk.Revit.DB.ElementId OwnerElementId
    {
      get { return mOwnerElementId; }
      set { mOwnerElementId = value; }
    }
    
    /// <summary>
    /// Clean has an empty body, so disposing leaves every field set; the false branch does nothing.
    /// </summary>
    protected virtual void Dispose( bool bDisposing)
    {
      if ( bDisposing )
      {
        Clean();
        return ;
      }
    }

    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }
  }
}
