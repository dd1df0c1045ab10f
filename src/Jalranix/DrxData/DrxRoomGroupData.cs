using System;
using System.Runtime.InteropServices;
using Jalranix.DrxDataManagers;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxParameters;
using DrxParamDataArray = Jalranix.DrxUtils.DrxArray;

namespace Jalranix.DrxData
{
	//-------------------------------------------------------------------------
	//
	[Guid("9B0B908E-4254-49bf-BF9A-017C752F7A4E")]
	public class DrxRoomGroupData : DrxRoomBaseData
	{
		// protected data
		protected string mNumber;					
		/// <summary>
		/// Room group members as element ids, filled by getParameters and copied by copyFrom; the
		/// instance keeps this array for its whole life and only clears and refills it.
		/// </summary>
		protected readonly DrxElementIdArray  mElements = new DrxElementIdArray();

		// these are the results of drawing leaders
		//
		protected YesNo mLeaders = YesNo.kYes;	// a group starts with leaders, as reset leaves it
		protected YesNo mRecreateLeaders;		
		protected readonly DrxElementId mLastSavedElement = new DrxElementId();	
		protected readonly DrxRoomGroupSubRoomDataArray mSubRoomDatas = new DrxRoomGroupSubRoomDataArray();
		protected readonly DrxParamDataArray mLeaderDataArray = new DrxParamDataArray();	

		////////////////////////////////////////////////////////////////
		//
		//------------------------------------------------------------
		//
		public override DrxEnums.ResultStatus getParameters(DrxPersistencyContext context)
		{
			Autodesk.Revit.DB.ElementArray pElements = null;
			DrxEnums.ResultStatus rStatus = DrxEnums.ResultStatus.kOk;

			//
			// validate
			//
			if(context == null)
				return DrxEnums.ResultStatus.kInvalidInput;

			//
			// get the data
			//
			if(context.Type == DrxEnums.PersistencyType.kElementParameters ||
			   context.Type == DrxEnums.PersistencyType.kElementParameters)
			{
				// get the element ids associted with this room group
				//
				using(pElements = new Autodesk.Revit.DB.ElementArray())
				{
					// The element is bound before the manager call, so the manager sees the
					// context's element on this instance while it fills the fields.
					this.Element = context.Element;

					// delegate to the manager
					//
					rStatus = DrxRoomGroupManager.instance().getRoomGroupDataParameters(context,
																						 ref mName,
																						 ref mNumber,
																						 ref mLivingArea,
																						 ref mRealArea,
																						 ref mUnfinishedArea,
																						 ref mCircumference,
																						 pElements,
																						 mLastSavedElement,
																						 mSubRoomDatas,
																						 mScheduleElementId);
				
					// set
					//
					mElements.clear();
					// Clearing first makes the array mirror only what the manager returned this
					// call, so a repeated read never leaves stale members behind.
					mElements.add(pElements);
				}
			}

			// For any other persistency type nothing is read and Succeeded is still returned with
			// all fields unchanged.
			return rStatus;
		}
				
		/// <summary>
		/// Writes the group to its tag: the name and number into the tag's parameters and the ids
		/// of its members (rooms and room groups) into the tag's extended data, where the manager
		/// reads them back for getParameters.
		/// </summary>
		public override DrxEnums.ResultStatus setParameters(DrxPersistencyContext context)
		{
			if(context == null || context.Element == null)
				return DrxEnums.ResultStatus.kInvalidInput;
			if(context.Type == DrxEnums.PersistencyType.kSchedule)
			{
				// The group's row of the area schedules: its tag gets its name and number too.
				Autodesk.Revit.DB.Element tag = null;
				DrxEnums.ResultStatus status = exportToSchedule(context as DrxSurfacePersistencyContext, DrxEnums.AreaBookExportToSchedule.kRoomgroupData,
					DrxEnums.AreaBookScheduleTagType.kRoomGroup, DrxEnums.Parameters.kABRoomGroupID, DrxEnums.Parameters.kABRoomGroupLevel, ref tag);
				DrxParametersManager.instance().setParameter(tag, DrxEnums.Parameters.kABRoomGroupName, mName ?? string.Empty);
				DrxParametersManager.instance().setParameter(tag, DrxEnums.Parameters.kABRoomGroupNumber, mNumber ?? string.Empty);
				return status;
			}
			if(context.Type != DrxEnums.PersistencyType.kElementParameters)
				return DrxEnums.ResultStatus.kOk;
			DrxResourceManager resMgr = DrxResourceManagerProvider.getProjectResourceManager(DrxEnums.Modules.kDrxBase_Project);
			if(resMgr == null)
				return DrxEnums.ResultStatus.kInvalidData;
			DrxParametersManager.instance().setParameter(context.Element, resMgr.getString("ParamRoomGroupTagName"), mName);
			DrxEnums.ResultStatus rStatus = DrxParametersManager.instance().setParameter(context.Element, resMgr.getString("ParamRoomGroupTagNumber"), mNumber);
			System.Collections.Generic.List<int> ids = new System.Collections.Generic.List<int>();
			for(int i = 0; i < mElements.Size; ++i)
				ids.Add(mElements.getElementIdAt(i).IntegerValue);
			DrxParametersManager.instance().setParameter(context.Element, DrxEnums.Parameters.kParACIGenericAnnotationExtendedData, ids);
			return rStatus;
		}
		/// <summary>
		/// The group's areas summed from its members: each room adds itself to the group in the
		/// context while it is computed (PrilavelRoomData.computeArea), each sub-group (computed
		/// before, DrxCacheTreeRoomGroupData.computeArea) adds its areas.
		/// </summary>
		public override DrxEnums.ResultStatus computeArea(DrxAreaCalculationContext context)
		{
			if(context == null)
				return DrxEnums.ResultStatus.kNullReference;
			mLivingArea = mUnfinishedArea = mUnfinishedFixedReductionArea = mRealArea = 0.0;
			context.RoomGroupData = this;
			using(Autodesk.Revit.DB.ElementArray rooms = new Autodesk.Revit.DB.ElementArray())
			{
				foreach(Autodesk.Revit.DB.Element member in mElements)
				{
					DrxRoomGroupData subGroup = null;
					if(member is Autodesk.Revit.DB.Architecture.Room)
						rooms.Append(member);
					else if(DrxRoomGroupManager.instance().getRoomGroupData(member, ref subGroup) == DrxEnums.ResultStatus.kOk)
						addArea(context.AreaCalculationType, subGroup);
				}
				return DrxRoomManager.instance().computeRoomDatas(context, rooms);
			}
		}

		///////////////////////////////////////////////////////////////////////////
		//
		//-------------------------------------------------------------------------
		//
		public override void copyFrom(DrxParametersData data)
		{
			// A data object of another type is still passed to the base class, which copies its
			// share; the fields below are then left alone.
			DrxRoomGroupData o = data as DrxRoomGroupData;

			// the base class first
			//
			base.copyFrom(data);

			// and now this class
			//
			if(o != null)
			{
				// Member ids are copied into this instance's own array rather than sharing the
				// source's, so later changes to one leave the other intact.
				mElements.Clear();
				mElements.add(o.mElements);
				mNumber = o.mNumber;
				// Leader data, sub rooms and the last saved element are not copied here, so a copy
				// keeps its own values for them.
				mLeaders = o.mLeaders;					
				mRecreateLeaders = o.mRecreateLeaders;	
			}
		}


		///////////////////////////////////////////////////////////////////////////
		//
		//-------------------------------------------------------------------------
		//
		public override void reset()
		{	
			// Leaders default to Yes and recreation to No here and again in clone, so a reset
			// group and a trimmed clone start with the same leader flags.
			base.reset();

			// 'reset' values
			//
			mLeaders = DrxEnums.YesNo.kYes;		
			mRecreateLeaders = DrxEnums.YesNo.kNo;				

			// delete stuff
			//
			mElements.Clear();					
		}

		///////////////////////////////////////////////////////////////////////////
		//
		//-------------------------------------------------------------------------
		//
		public DrxRoomGroupData clone(bool bCopyAllData)
		{		
			// init
			//
			DrxRoomGroupData rgData = new DrxRoomGroupData();
			// A constructor never returns null in C#, so this check cannot fire.
			if(rgData == null)
				return null;
		
			// copy from this instance
			//
			rgData.copyFrom(this);

			// for Edit element only - regenerate area values below
			//
			if(!bCopyAllData)
			{
				// Without full copy the area totals start at zero so that editing recomputes them;
				// the number, name and member ids stay as copied.
				rgData.mLivingArea = 0.0;
				rgData.mUnfinishedArea = 0.0;
				rgData.mUnfinishedFixedReductionArea = 0.0;
				rgData.mRealArea = 0.0;
				rgData.mCircumference = 0.0;

				rgData.mLeaders = DrxEnums.YesNo.kYes;					
				rgData.mRecreateLeaders = DrxEnums.YesNo.kNo;			
			}

			return rgData;
		}

		//////////////////////////////////////////////////////////////////////
		//
		/// <summary>
		/// convert from GroupIdArray of Room-Groups to a string containing all the TextAnnotation-Groups 
		/// </summary>
		//
		//--------------------------------------------------------------------
		//
		public static DrxEnums.ResultStatus convert(DrxElementIdArray groupIdArray, ref string sGroupNames)
		{			
			// 'dynamic' properties
			//
			int i;
			string sGroupName = null;
			DrxEnums.ResultStatus rStatus;
			Autodesk.Revit.DB.Element pElement;
			DrxRoomGroupData groupData = null;

			// get the resource manager
			//
			DrxResourceManager resMgr = DrxResourceManagerProvider.getProjectResourceManager
																( 
																	DrxEnums.Modules.kAreaCalculationInternational
																);
		
			// make sure we have a RoomGroupId
			//
			sGroupName = null;
			groupData = null;
			// These checks run before the output string is touched, so on failure the caller's
			// sGroupNames keeps its old value.
			if(groupIdArray == null)
				return DrxEnums.ResultStatus.kInvalidInput;

			if(resMgr == null)
				return DrxEnums.ResultStatus.kInvalidInput;

			// get the TextAnnotationName - this is the Rooms TextAnnotation Group
			// to use as the Legend TextAnnotation Group
			//
			string sTextAnnotationName = resMgr.getString("ParamRoomGroupTagName");
			// An empty or missing tag parameter name is treated as a configuration error, not as
			// an empty result.
			if(string.IsNullOrEmpty(sTextAnnotationName))
				return DrxEnums.ResultStatus.kInvalidData;

			// the output parameter will end up something like:
			//
			// sGroupNames = "Room : Apartments ; Room : Terrace"
			//
			sGroupNames = string.Empty;

			// for all Room-Group ids
			//
			int iSize = groupIdArray.Size;
			for(i = 0; i < iSize; ++i)
			{
				// Ids that do not resolve to an element are skipped without a separator being
				// written.
				pElement = groupIdArray.getElementAt(i);
				if(pElement != null)
				{
					// first try the Room-Groups custom TextAnnotation Category parameter
					//
					rStatus = DrxParametersManager.instance().getParameter(pElement,
																			sTextAnnotationName,
																		ref	sGroupName);
					
					// it could also be linked to an element type - then get the type name
					//
					if(string.IsNullOrEmpty(sGroupName))
					{
						// Only when the tag parameter gave no text does the room group's own name
						// serve as a fallback; if that lookup fails the entry is skipped.
						rStatus = DrxRoomGroupManager.instance().getRoomGroupData(pElement, ref groupData);
						if(rStatus != DrxEnums.ResultStatus.kOk)
							continue;

						if(groupData != null)
							sGroupName = groupData.Name;
					}
					else
					{
						// A value read along with a failed status is discarded.
						if(rStatus != DrxEnums.ResultStatus.kOk)
							continue;
					}					

					// add the Room-Group TextAnnotation-Group to the sGroupNames string
					//
					if(!string.IsNullOrEmpty(sGroupName))
					{
						sGroupNames += sGroupName;
						// The separator depends on the index, not on what was written, so a
						// skipped last entry leaves a trailing "; ", for example "A; B; " when the
						// third of three ids yields no name.
						if(i < iSize - 1)
						{
							sGroupNames += ';';
							sGroupNames += " ";
						}
					}
				}
			}

			// done
			// 
			return DrxEnums.ResultStatus.kOk;
		}
		
		#region public properties
		//////////////////////////////////////////////////////////////
		//
		public string Number
		{
			get { return mNumber; }
			set { mNumber = value;}
		}
		//
		//////////////////////////////////////////////////////////////
		//
		public YesNo Leaders
		{
			get { return mLeaders; }
			set { mLeaders = value; }
		}
		//
		//////////////////////////////////////////////////////////////
		//
		public YesNo RecreateLeaders
		{
			get { return mRecreateLeaders; }
			set { mRecreateLeaders = value; }
		}
		//
		//////////////////////////////////////////////////////////////
		//
		public DrxElementIdArray Elements
		{
			get { return mElements; }
		}
		//
		//////////////////////////////////////////////////////////////
		//
		public DrxElementId LastSavedElement
		{
			get { return mLastSavedElement; }
		}
		//
		//////////////////////////////////////////////////////////////
		//
		public DrxParamDataArray LeaderDataArray
		{
			get { return mLeaderDataArray; }
		}
		//
		//////////////////////////////////////////////////////////////
		//
		public DrxRoomGroupSubRoomDataArray SubRoomDatas
		{
			get { return mSubRoomDatas; }
		}

		#endregion	

		///////////////////////////////////////////////////////////////////////////
		//
		/// <summary>
		/// releases the base class first, then the owned arrays and ids
		/// </summary>
		//
		//-------------------------------------------------------------------------
		//
		protected override void Dispose(bool disposing)
		{
			// Each dispose sits in a finally so one throwing dispose never stops the rest from
			// being released; the order is base, leaders, sub rooms, last saved id, members.
			if(disposing)
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					try
					{
						mLeaderDataArray.Dispose();
					}
					finally
					{
						try
						{
							mSubRoomDatas.Dispose();
						}
						finally
						{
							try
							{
								mLastSavedElement.Dispose();
							}
							finally
							{
								mElements.Dispose();
							}
						}
					}
				}
			}
			else
			{
				// On the finalizer path only the base runs, because the owned arrays may already
				// be finalized.
				base.Dispose(false);
			}
		}
	}
}
