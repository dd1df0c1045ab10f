/*
 * Maps rooms to their room tags in a sorted array keyed by the room's integer element id, so one
 * room can hold several tags, and owns four tag families. init chooses the room and sub-room tag
 * family files by the current area calculation standard. getRoomTagTypes loads the types of those
 * families, and RoomTagType and SubRoomTagType read the first type of each. reset empties the map
 * and resets all four families, and Dispose releases the map before the families.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Autodesk.Revit.DB.Architecture;
using Jalranix.DrxEnums;
using Jalranix.DrxUtils;
using Jalranix.DrxDataManagers;
using RevitArchitecture = Autodesk.Revit.DB.Architecture;

namespace Jalranix.DrxData
{
	//
	/// <summary>
	/// A Wrapper for a Hash table with Rooms and the related Room-Tags
	/// One Room could have multiple Room-Tags
	/// </summary>
	//
	//-------------------------------------------------------------------------------------
	//
	[DefaultMemberAttribute("Item")]
	public class DrxRoomTagMap : DrxIntInfoSortedArray
	{
		// protected data
		//
		readonly DrxFamily mRoomFamily = new DrxFamily();
		readonly DrxFamily mSubRoomFamily = new DrxFamily();
		/// <summary>
		/// The two ACL families are reset and disposed by this class but are not set up by init;
		/// they are only reachable through their properties.
		/// </summary>
		readonly DrxFamily mRoomFamilyACL = new DrxFamily();				
		readonly DrxFamily mSubRoomFamilyACL = new DrxFamily();	

		///////////////////////////////////////////////////////////////////////
		//
		//---------------------------------------------------------------------
		//
		public DrxEnums.ResultStatus insertRoomTagToMap(RevitArchitecture.RoomTag roomTag)
		{
			// check input
			//
			if(roomTag == null)
				return DrxEnums.ResultStatus.kInvalidInput;
		
			// check Room
			//
			if(roomTag.Room == null)
				return DrxEnums.ResultStatus.kInvalidInput;
		
			// here we sort by Room id, assuming that we have one or more RommTags in the Array per Room
			//
			return insertSorted_ElementArray(roomTag.Room.Id.IntegerValue, roomTag);
		}

		//////////////////////////////////////////////////////////////
		//
		//-------------------------------------------------------------
		//
		public DrxEnums.ResultStatus getRoomTagTypes([MarshalAs(UnmanagedType.U1)] bool getSubRoomType)
		{
			// delegate this one to the correct family instance
			//
			DrxEnums.ResultStatus retStatus = mRoomFamily.getFamilyTypes();
			// The room family's types are always loaded and the sub-room family's only on request;
			// in that case its status replaces the room family's, so the returned status is that
			// of the last call made.
			if(getSubRoomType)
				retStatus = mSubRoomFamily.getFamilyTypes();
			return retStatus;
		}

		///////////////////////////////////////////////////////////////////
		//
		//-------------------------------------------------------------------
		//
		public virtual void reset() 
		{
			// empty the list
			//
			base.reset();

			// reset the families
			//
			mRoomFamily.reset();
			mSubRoomFamily.reset();
			mRoomFamilyACL.reset();
			mSubRoomFamilyACL.reset();
		}

		//////////////////////////////////////////////////////////////////////
		//
		/// <summary>
		/// Initialize
		/// </summary>
		//
		//--------------------------------------------------------------------
		//
		public void init()
		{
			// for certain countries (e.g. Germany) we use DIN standard
			// therefore we need different Room-Tag family
			//
			DrxAreaCalculationOptionsData pData = DrxAreaCalculationInternationalizationManager.instance().AreaCalculationOptionsData;
			// The standard is compared as an int. For example, a project set to DIN 277-2016 gets
			// the DIN room and sub-room tag files, while any other standard, or missing options
			// data, gets the generic ones.
			if(pData != null && (int)AreaCalculationStandard.kDeuDIN277_2016 == pData.CurrentStandard)
			{
				// DIN
				//
				mRoomFamily.init("FileFamilyRoomTagDIN277-2016", "", 
								 DrxFamily.Type.kRoomTagType,
								 DrxEnums.FamilyId.kACIRoom);
				// Sub-room tags are annotation symbols rather than room tags, so this family is
				// given a different type kind and is read through SubRoomTagType.
				mSubRoomFamily.init("FileFamilySubRoomTagDIN277-2016", "", 
									DrxFamily.Type.kAnnotationSymbolType,
									DrxEnums.FamilyId.kACISubRoom);
			}
			else
			{
				// all others
				//
				mRoomFamily.init("FileFamilyRoomTag", "", 
								 DrxFamily.Type.kRoomTagType,
								 DrxEnums.FamilyId.kACIRoom);
				mSubRoomFamily.init("FileFamilySubRoomTag", "", 
									DrxFamily.Type.kAnnotationSymbolType,
									DrxEnums.FamilyId.kACISubRoom);
			}
		}

		#region public properties
		///////////////////////////////////////////////////////////////////////
		//
		public RevitArchitecture.RoomTagType RoomTagType
		{
			// Read-only: the value depends on which family file init chose and on the types loaded
			// for it.
			get { return mRoomFamily.FirstRoomTagType; }
			
		}

		///////////////////////////////////////////////////////////////////////
		//
		public Autodesk.Revit.DB.AnnotationSymbolType SubRoomTagType
		{
			get { return mSubRoomFamily.FirstAnnotationSymbolType; }
		}

		///////////////////////////////////////////////////////////////////////
		//
		public DrxFamily SubRoomFamily
		{
			get { return mSubRoomFamily; }
		}

		///////////////////////////////////////////////////////////////////////
		//
		public DrxFamily RoomFamily
		{
			get { return mRoomFamily; }
		}

		//////////////////////////////////////////////////////////////////////
		//
		public DrxFamily SubRoomFamilyACL
		{
			get { return mSubRoomFamilyACL; }
		}

		//////////////////////////////////////////////////////////////////////
		//
		public DrxFamily RoomFamilyACL
		{
			get { return mRoomFamilyACL; }
		}		
		#endregion

		///////////////////////////////////////////////////////////////////
		//
		/// <summary>
		/// releases the base class first, then the families
		/// </summary>
		//
		//-------------------------------------------------------------------
		//
		protected override void Dispose(bool disposing)
		{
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
						// Every Dispose is attempted even if the base or an earlier family throws,
						// in the order base, sub-room ACL, room ACL, sub-room, room.
						mSubRoomFamilyACL.Dispose();
					}
					finally
					{
						try
						{
							mRoomFamilyACL.Dispose();
						}
						finally
						{
							try
							{
								mSubRoomFamily.Dispose();
							}
							finally
							{
								mRoomFamily.Dispose();
							}
						}
					}
				}
			}
			else
			{
				// On the finalizer path this class releases nothing itself and only forwards to
				// the base class.
				base.Dispose(false);
			}
		}
	}
}
