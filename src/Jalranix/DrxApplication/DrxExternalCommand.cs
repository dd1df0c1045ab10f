using System.Windows.Forms;
using Jalranix.DrxUtils;
using Autodesk.Revit.DB;
using DrxE = Jalranix.DrxEnums;
using REA = Autodesk.Revit.Attributes;
using RDB = Autodesk.Revit.DB;
using RU = Jalranix.DrxUtils;
using RUI = Autodesk.Revit.UI;
using System;

namespace Jalranix.DrxApplication
{
	/// <summary>
	/// This base class provides basic member variables and access methods for external commands
	/// </summary>
	public class DrxExternalCommand : System.IDisposable
	{
		protected RUI.ExternalCommandData mCommandData;
		protected string msMessage;
		protected RDB.ElementSet mElements;
		protected DrxExternalApplication mApplication;
		protected RDB.Transaction mTransaction;
		protected RUI.Result mResult;
		protected DrxE.Commands mCommand;
		protected string msSharedParameterFileName;

		/// <summary>
		/// Constructor of basic external command, it init some member variables to null/default
		/// </summary>
		public DrxExternalCommand()
		{
			mCommandData = null;
			msMessage = null;
			mElements = null;
			mApplication = null;
			mTransaction = null;
			mResult = Autodesk.Revit.UI.Result.Succeeded;
			// One below the first command value marks "no command assigned" until a derived
			// command sets its own.
			mCommand = DrxE.Commands.kAreabook_AreaCalculation - 1;
		}

		#region handle disposable items
		private void cleanUp()
		{
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.cleanUp();
			}
		}
		public void Dispose()
		{
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}
		#endregion

		/// <summary>
		/// Runs the command as the host calls it: sets up the context of the project, opens the
		/// command's transaction, tells the applications that a command starts, runs run(),
		/// commits and tells them that it ended.
		/// </summary>
		protected RUI.Result init(DrxE.Projects project, RUI.ExternalCommandData commandData, ref string message, RDB.ElementSet elements)
		{
			mCommandData = commandData;
			msMessage = message;
			mElements = elements;
			mApplication = externalApplication();
			mActiveCommand = this;

			using (DrxContext context = new DrxContext(project, commandData, true))
			{
				// The command's work stands in one transaction under the command's name (the
				// commands commit it and go on in a new one through DrxUtil.transactionComitAndNew).
				DrxUtil.transactionComitAndNew(name());
				DrxApplicationManager.instance().commandStarted(mApplication);
				try
				{
					mResult = run();
				}
				finally
				{
					DrxApplicationManager.instance().commandEnding(mApplication, mResult == RUI.Result.Succeeded);
					if (mTransaction != null && mTransaction.HasStarted())
						mTransaction.Commit();
					mTransaction = null;
					DrxApplicationManager.instance().commandEnded(mApplication);
					mActiveCommand = null;
				}
			}

			message = msMessage;
			return mResult;
		}

		/// <summary>
		/// The base implementation fails on purpose, so a derived command that does not override
		/// run reports Failed.
		/// </summary>
		public virtual Autodesk.Revit.UI.Result run()
		{
			return Autodesk.Revit.UI.Result.Failed;
		}

		public virtual string name()
		{
			return string.Empty;
		}

		public virtual DrxExternalApplication externalApplication()
		{
			return null;
		}

		/// <summary>
		/// Whether the commands' transactions drop warnings (nothing in the Drx family turns it
		/// on).
		/// </summary>
		protected static bool mDisableWarnings = false;

		public static bool isWarningsDisabled()
		{
			return mDisableWarnings;
		}

		/// <summary>
		/// Returns the static active command; it stays null unless a derived class assigns
		/// mActiveCommand.
		/// </summary>
		public static DrxExternalCommand getActiveCommand()
		{
			return mActiveCommand;
		}

		/// <summary>
		/// This method sets/gets the transaction member variable
		/// </summary>
		public RDB.Transaction Transaction
		{
			get
			{
				return mTransaction;
			}
			set
			{
				mTransaction = value;
			}
		}

		/// <summary>
		/// This method gets the result member variable
		/// </summary>
		public RUI.Result Result
		{
			get
			{
				return mResult;
			}
		}

		public DrxE.Commands Command
		{
			get
			{
				return mCommand;
			}
		}


		protected static DrxExternalCommand mActiveCommand = null;
	}
}
