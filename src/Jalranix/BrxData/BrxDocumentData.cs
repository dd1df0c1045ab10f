using System;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;

namespace Jalranix.BrxData
{
	#region BrxModuleData class
	public class BrxModuleData
	{
		#region Constructor and Destructor
		public BrxModuleData()
		{
			mbAreProjectResourcesChecked = false;
			mbAreProjectResourcesCreated = false;
			mAreProjectResourcesCreatedOnDocumentOpen = YesNo.kNone;
		}
		#endregion

		#region Accessors

		public Modules Module { get { return mModule; } set { mModule = value; } }
		public bool AreProjectResourcesChecked { get { return mbAreProjectResourcesChecked; } }
		public bool AreProjectResourcesCreated { get { return mbAreProjectResourcesCreated; } }
		public YesNo AreProjectResourcesCreatedOnDocumentOpen { get { return mAreProjectResourcesCreatedOnDocumentOpen; } }
		#endregion

		/// <summary>
		/// Records whether the project resources were checked and whether they exist.
		/// </summary>
		public void setProjectResources(bool bChecked, bool bCreated)
		{
			mbAreProjectResourcesChecked = bChecked;
			mbAreProjectResourcesCreated = bCreated;
		}

		#region Private Class Member
		private Modules mModule;
		private bool mbAreProjectResourcesChecked;       // project resources have been checked for creation
		private bool mbAreProjectResourcesCreated;       // project resources have been created for this document
		private YesNo mAreProjectResourcesCreatedOnDocumentOpen; // project resources were created on document opening
		#endregion
	}
	#endregion

	#region BrxModuleDataArray class
	public class BrxModuleDataArray
	{
		#region Constructor and Destructor
		public BrxModuleDataArray()
		{
		}
		#endregion

		#region Methods
		public ResultStatus add(BrxModuleData data)
		{
			if (data == null)
			{
				return ResultStatus.kInvalidInput;
			}

			// Keeps at most one entry per module. A duplicate is refused with AlreadyExists and
			// the list is left unchanged.
			for (int i = mArray.Count - 1; i >= 0; i--)
			{
				BrxModuleData existingData = mArray[i];
				if (existingData != null)
				{
					if (existingData.Module == data.Module)
					{
						return ResultStatus.kAlreadyInList;
					}
				}
			}

			mArray.Add(data);

			return ResultStatus.kOk;
		}

		public BrxModuleData get(Modules module, bool bCreateIfNotExist)
		{
			// Returns the existing entry, or appends a new one for the module only when
			// bCreateIfNotExist is true.
			for (int i = mArray.Count - 1; i >= 0; i--)
			{
				BrxModuleData data = mArray[i];
				if (data != null)
				{
					if (data.Module == module)
					{
						return data;
					}
				}
			}

			if (bCreateIfNotExist)
			{
				BrxModuleData data = new BrxModuleData();
				if (data == null)
				{
					return null;
				}
				data.Module = module;
				mArray.Add(data);
				return data;
			}

			return null;
		}
		#endregion

		#region Private Class Member
		private readonly List<BrxModuleData> mArray = new List<BrxModuleData>();
		#endregion
	}
	#endregion

	#region BrxDocumentData class
	public class BrxDocumentData : BrxICreate
	{
		#region Constructor and Destructor
		public BrxDocumentData()
		{
		}
		#endregion

		#region Virtual Methods from BrxICreate
		public virtual object createNew(NewDataType newDataType)
		{
			return new BrxDocumentData();
		}
		#endregion

		#region Accessors
		public BrxModuleDataArray ModuleDataArray { get { return mModuleDataArray; } }
		#endregion

		#region Private class member
		private readonly BrxModuleDataArray mModuleDataArray = new BrxModuleDataArray();
		#endregion
	}
	#endregion

	#region BrxDocumentId class

	public class BrxDocumentId : IComparable, IDisposable
	{
		#region Constructors

		/// <summary>
		/// The constructor of the document Id passing the document.
		/// </summary>
		public BrxDocumentId(Document document)
		{
			mDocument = document;
		}

		/// <summary>
		/// The default constructor of the document Id.
		/// </summary>
		public BrxDocumentId()
		{
			mDocument = null;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Compares this document id to another and returns an indication of their relative comparisons.
		/// Returns: a negative value if mDocument has a lower unique id than other, a positive value if mDocument has a higher unique id than other.
		/// 0 if they are equal.
		/// </summary>
		public virtual int CompareTo(object obj)
		{
			// for a valid comparison we need two non-null objects, the ids defined for both of them and the type should be either Document or BrxDocumentId.
			Document other = null;
			if (obj == null)
			{
				return 1;
			}
			// Exact type checks: subclasses of BrxDocumentId are treated as null.
			if (obj.GetType() == typeof(BrxDocumentId))
			{
				other = ((BrxDocumentId)obj).mDocument;
			}
			else if (obj.GetType() == typeof(Document))
			{
				other = (Document)obj;
			}

			Document thisDocument = mDocument;
			// case 1: this doc is null (-1, 0)
			if (thisDocument == null)
			{
				return (other == null) ? 0 : -1;
			}
			// case 2: other is null, this is not (1)
			else if (other == null)
			{
				return 1;
			}

			if (thisDocument.ProjectInformation == null)
			{
				return (other.ProjectInformation == null) ? 0 : -1;
			}
			else if (other.ProjectInformation == null)
			{
				return 1;
			}

			// compare one key
			int nComparate = mDocument.ProjectInformation.UniqueId.CompareTo(other.ProjectInformation.UniqueId);

			// if not equal return comparate
			if (nComparate != 0)
			{
				return nComparate;
			}

			// compare other key
			if (thisDocument.PathName == null)
			{
				return (other.PathName == null) ? 0 : -1;
			}
			else if (other.PathName == null)
			{
				return 1;
			}

			// return comparate
			return mDocument.PathName.CompareTo(other.PathName);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets and sets the document
		/// </summary>
		public Document Document { get { return mDocument; } set { mDocument = value; } }
		#endregion

		#region Protected Methods
		protected virtual void Dispose(bool disposing)
		{
		}
		#endregion

		#region IDispose

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region Class Members
		Document mDocument; // Id for the passed document
		#endregion
	}
	#endregion

	#region BrxDocumentMap class

	public class BrxDocumentMap : BrxMap, Jalranix.BrxDataManagers.BrxIEvents, BrxIUpdater
	{
		#region BrxIEvents methods

		/// <summary>
		/// Process an event associated with a particular event handler identifier.
		/// </summary>
		/// <param name="obj">Selection object that sent an event</param>
		/// <param name="args">Event argument specific for the notification sent</param>
		/// <param name="eventType">Type of event sent, specified by the BrxEnums::EventType enumeration</param>
		/// <returns>Success if the event was correctly handled. Anything else otherwise</returns>
		public virtual ResultStatus onEvent(object obj, EventArgs args, EventType eventType)
		{
			ResultStatus resultStatus = ResultStatus.kOk;
			if (eventType == EventType.kDocumentOpened
				|| eventType == EventType.kFileImported
				|| eventType == EventType.kDocumentChanged
				|| eventType == EventType.kJALRANIXCommandExecutedFirstTime)
			{
				Autodesk.Revit.DB.Events.DocumentOpenedEventArgs eventArgs = args as Autodesk.Revit.DB.Events.DocumentOpenedEventArgs;
				Document document = null;
				if (eventArgs != null)
				{
					document = eventArgs.Document;
				}
				else if (eventType == EventType.kJALRANIXCommandExecutedFirstTime)
				{
					// The module raises its first command's event with the document as sender.
					document = obj as Document;
				}

				if (document == null)
				{
					return ResultStatus.kInvalidInput;
				}

				// Without default data there is nothing to clone, so no entry is added.
				if (mDefaultData != null)
				{
					// create a new data
					object data = mDefaultData.createNew(NewDataType.kNewInstance);
					BrxDocumentId documentId = new BrxDocumentId(document);
					if (data == null)
					{
						return ResultStatus.kInvalidInput;
					}
					if (documentId == null)
					{
						return ResultStatus.kInvalidInput;
					}
					resultStatus = add(documentId, data);
				}
			}
			else if (eventType == EventType.kDocumentClosing)
			{
				Autodesk.Revit.DB.Events.DocumentClosingEventArgs eventArgs = args as Autodesk.Revit.DB.Events.DocumentClosingEventArgs;
				int index = -1;
				if (eventArgs == null)
				{
					return ResultStatus.kInvalidInput;
				}

				Document document = eventArgs.Document;
				if (document == null)
				{
					return ResultStatus.kInvalidInput;
				}

				// this document is being closed. Check if temporary information is referencing it.
				if (mActiveDocumentId.Document != null && mActiveDocumentId.CompareTo(document) == 0)
				{
					// the document closing object is the active one.
					mActiveDocumentId.Document = null;
					mActiveData = null;
				}

				// remove this document data from the map
				if (find(document, ref index))
				{
					resultStatus = removeAt(index);
					if (resultStatus != ResultStatus.kOk)
					{
						return resultStatus;
					}
				}
			}
			else if (eventType == EventType.kViewActivated)
			{
				Autodesk.Revit.UI.Events.ViewActivatedEventArgs eventArgs = args as Autodesk.Revit.UI.Events.ViewActivatedEventArgs;
				if (eventArgs == null)
				{
					return ResultStatus.kInvalidInput;
				}
				resultStatus = setActiveDocument(eventArgs.Document);
			}
			else if (eventType == EventType.kDocumentChanged)
			{
				Autodesk.Revit.DB.Events.DocumentChangedEventArgs eventArgs = args as Autodesk.Revit.DB.Events.DocumentChangedEventArgs;
				// Cleared on every change and set only when the change undid a transaction, so the
				// flag reflects the latest operation alone.
				mbIsLastOperationUndo = false;
				if (eventArgs != null && eventArgs.Operation == Autodesk.Revit.DB.Events.UndoOperation.TransactionUndone)
				{
					mbIsLastOperationUndo = true;
				}
			}

			return resultStatus;
		}

		/// <summary>
		/// Retrieve the event handler id.
		/// </summary>
		public virtual Guid getEventHandlerId()
		{
			return mId;
		}
		#endregion

		#region BrXIUpdater methods
		public virtual UpdateStatus getUpdateStatus()
		{
			return mUpdateStatus;
		}

		public virtual void setUpdateStatus(UpdateStatus status)
		{
			mUpdateStatus = status;

			// notify the parent, if any, that an element just got its status set to UpdateStatus::NEEDED
			BrxIUpdater parent = mUpdateParent;
			// Needed is passed upward only when the parent is not already Needed, which stops
			// repeated propagation up the chain.
			if (parent != null && status == UpdateStatus.kNotUpdated && parent.getUpdateStatus() != UpdateStatus.kNotUpdated)
			{
				mUpdateParent.setUpdateStatus(UpdateStatus.kNotUpdated);
			}
		}

		/// <summary>
		/// Updates at most one pending child per call, the active data first. The collection
		/// becomes Current only once no child is pending, so callers must call again until that
		/// happens.
		/// </summary>
		public virtual ResultStatus update(BrxUpdateContextData updateContext)
		{
			// check current active data first
			BrxIUpdater updater = mActiveData as BrxIUpdater;
			if (updater != null && updater.getUpdateStatus() != UpdateStatus.kUpdated)
			{
				return updater.update(updateContext);
			}

			// check the rest of data
			for (int i = 0, size = base.size(); i < size; i++)
			{
				updater = Values[i] as BrxIUpdater;
				if (updater != null && updater.getUpdateStatus() != UpdateStatus.kUpdated)
				{
					return updater.update(updateContext);
				}
			}

			// update the entire collection
			mUpdateStatus = UpdateStatus.kUpdated;

			return ResultStatus.kOk;
		}

		public virtual BrxIUpdater getUpdateParent()
		{
			return mUpdateParent;
		}

		public virtual void setUpdateParent(BrxIUpdater updater)
		{
			mUpdateParent = updater;
		}
		#endregion

		#region methods
		public override ResultStatus removeAt(int index)
		{
			// Values that are arrays are emptied before their entry is removed.
			BrxArray dataWindow = Values[index] as BrxArray;
			if (dataWindow != null)
			{
				dataWindow.deleteAll();
			}

			return base.removeAt(index);
		}

		public void reset()
		{
			removeAll();
			// Marks the emptied map as needing an update.
			mUpdateStatus = UpdateStatus.kNotUpdated;
		}

		/// <summary>
		/// Retrieve a registered data by its document.
		/// @param document The read-only document that was registered with a data.
		/// </summary>
		public object getDocumentValue(Document document)
		{
			if (document == null)
			{
				return null;
			}

			return getValue(document);
		}

		/// <summary>
		/// Set up a data by its document. If the document exists, an error is raised.
		/// @param document The read-only document that will be registered with a data.
		/// @param obj The data to register.
		/// </summary>
		public ResultStatus setDocumentValue(Document document, object obj)
		{
			int index = 0;
			if (document == null)
			{
				return ResultStatus.kInvalidInput;
			}
			if (obj == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// search a value - fail if one is already there.
			if (find(document, ref index))
			{
				// Each document may be registered only once.
				return ResultStatus.kAlreadyInList;
			}
			BrxDocumentId documentId = new BrxDocumentId(document);
			if (documentId == null)
			{
				return ResultStatus.kInvalidInput;
			}
			return add(documentId, obj);
		}


		/// <summary>
		/// Removes a document from the document map.
		/// @param document The read-only document to remove. It will also remove its value.
		/// </summary>
		public ResultStatus removeDocument(Document document)
		{
			if (document == null)
			{
				return ResultStatus.kInvalidInput;
			}
			// is this document going to be removed the current active one?
			if (mActiveDocumentId.CompareTo(document) == 0)
			{
				mActiveDocumentId.Document = null;
				mActiveData = null;
			}

			return remove(document);
		}

		/// <summary>
		/// Retrieve the active document, possibly null.
		/// </summary>
		public Document getActiveDocument()
		{
			return mActiveDocumentId.Document;
		}

		/// <summary>
		/// Update the active document.
		/// @param document The document to set considered as active.
		/// </summary>
		public ResultStatus setActiveDocument(Document document)
		{
			if (document == null)
			{
				return ResultStatus.kInvalidInput;
			}

			// update last document id
			mLastDocumentId.Document = mActiveDocumentId.Document;

			// is this document actually new one?
			if (mActiveDocumentId.CompareTo(document) != 0)
			{
				// search for this document to set the active member variables accordingly.
				// Otherwise just keep the previous, active document.
				object obj = getValue(document);

				// only update document id if there is data
				if (obj != null)
				{
					mActiveDocumentId.Document = document;
					mActiveData = obj;
				}
			}
			return ResultStatus.kOk;
		}

		/// <summary>
		/// Retrieve the data corresponding to the active document.
		/// </summary>
		public object getActiveData()
		{
			return mActiveData;
		}

		/// <summary>
		/// Has the document changed.
		/// </summary>
		public bool hasDocumentChanged()
		{
			// has the document changed
			return mActiveDocumentId.CompareTo(mLastDocumentId) != 0;
		}
		#endregion

		#region Acessors
		public bool IsLastOperationUndo { get { return mbIsLastOperationUndo; } set { mbIsLastOperationUndo = value; } }
		#endregion

		#region Methods
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					// The nested finally blocks dispose both ids even if base disposal throws.
					base.Dispose(true);
				}
				finally
				{
					try
					{
						mLastDocumentId.Dispose();
					}
					finally
					{
						mActiveDocumentId.Dispose();
					}
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion

		#region Protected Class Members
		protected System.Guid mId;
		protected UpdateStatus mUpdateStatus;
		protected BrxIUpdater mUpdateParent;
		protected readonly BrxDocumentId mActiveDocumentId = new BrxDocumentId();
		protected readonly BrxDocumentId mLastDocumentId = new BrxDocumentId();
		protected object mActiveData;
		protected int mnUpdaterIndex;
		protected bool mbIsLastOperationUndo;
		#endregion
	}
	#endregion
}
