/*
 * Holds seven DrxArray slots for a room-edit properties context, on top of what
 * DrxPropertiesContextRoomEdit already carries. All seven start out null in the constructor, can
 * be read or replaced through matching properties, and are copied together from another instance
 * by op_Assign.
 */
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxUtils;

namespace Jalranix.DrxData
{
  public class DrxPropertiesContextDeuRoomEdit : DrxPropertiesContextRoomEdit
  {
    //members
    protected DrxArray mAreaTypeDIN277_1;
    protected DrxArray mUseTypeDIN277_2;
    protected DrxArray mNFADivisionDIN277_2;
    protected DrxArray mSector;
    protected DrxArray mRoomEnclosure;
    protected DrxArray mAreaTypeDIN277_2016;
    protected DrxArray mNRASubdivisionDIN277_2016;

    /// <summary>
    /// The flag stays true if any assignment throws, so the finally block calls Dispose(true)
    /// before the exception leaves the constructor. On normal completion the flag is cleared and
    /// nothing is disposed.
    /// </summary>
    public DrxPropertiesContextDeuRoomEdit(DrxPropertyArrayArray properties) : base(properties)
    {
      bool isErrorOccured = true;
      try
      {
        mAreaTypeDIN277_1 = null;
        mUseTypeDIN277_2 = null;
        mNFADivisionDIN277_2 = null;
        mSector = null;
        mRoomEnclosure = null;
        mAreaTypeDIN277_2016 = null;
        mNRASubdivisionDIN277_2016 = null;
        isErrorOccured = false;
      }
      finally
      {
        if (isErrorOccured)
          Dispose(true);
      }
    }

    /// <summary>
    /// The base part is copied first, then the seven slots from data. A null source is ignored,
    /// which leaves this object exactly as it was.
    /// </summary>
    public void op_Assign(DrxPropertiesContextDeuRoomEdit data)
    {
      if (data != null)
      {
        base.op_Assign(data);
        mAreaTypeDIN277_1 = data.mAreaTypeDIN277_1;
        mUseTypeDIN277_2 = data.mUseTypeDIN277_2;
        mNFADivisionDIN277_2 = data.mNFADivisionDIN277_2;
        mSector = data.mSector;
        mRoomEnclosure = data.mRoomEnclosure;
        mAreaTypeDIN277_2016 = data.mAreaTypeDIN277_2016;
        mNRASubdivisionDIN277_2016 = data.mNRASubdivisionDIN277_2016;
      }
    }

    /// <summary>
    /// These properties are plain get and set with no checks, so null is accepted and each getter
    /// returns null until a value has been set.
    /// </summary>
    public DrxArray AreaTypeDIN277_1
    {
      get
      {
        return mAreaTypeDIN277_1;
      }
      set
      {
        mAreaTypeDIN277_1 = value;
      }
    }

    public DrxArray UseTypeDIN277_2
    {
      get
      {
        return mUseTypeDIN277_2;
      }
      set
      {
        mUseTypeDIN277_2 = value;
      }
    }

    public DrxArray NFADivisionDIN277_2
    {
      get
      {
        return mNFADivisionDIN277_2;
      }
      set
      {
        mNFADivisionDIN277_2 = value;
      }
    }

    public DrxArray Sector
    {
      get
      {
        return mSector;
      }
      set
      {
        mSector = value;
      }
    }

    public DrxArray RoomEnclosure
    {
      get
      {
        return mRoomEnclosure;
      }
      set
      {
        mRoomEnclosure = value;
      }
    }

    public DrxArray AreaTypeDIN277_2016
    {
      get
      {
        return mAreaTypeDIN277_2016;
      }
      set
      {
        mAreaTypeDIN277_2016 = value;
      }
    }

    public DrxArray NRASubdivisionDIN277_2016
    {
      get
      {
        return mNRASubdivisionDIN277_2016;
      }
      set
      {
        mNRASubdivisionDIN277_2016 = value;
      }
    }
  }
}
