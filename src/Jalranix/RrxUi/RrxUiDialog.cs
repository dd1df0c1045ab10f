using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using Jalranix.RrxDataManagers;
using Jalranix.RrxUtils;
using Jalranix.RrxEnums;

namespace Jalranix.RrxUi{
/**
 Base class of all RWA dialogs.<br/> 
 This class contains support for:<br/> 
 Data management.<br/> 
 Window save and restore.<br/> 
 Data validation.<br/> 
 Dialog prompts.<br/> 
 Help for the dialog.<br/>
<remarks>In a class derived from this class:<br/>
Store all dialog data to Data property.<br/> 
This gives the option of removing changes in the dialog.<br/>
Call <see cref="RrxUiDialog.addControlToWindowState"/> for all controls to save.<br/>
Override <see cref="RrxUiDialog.setDataToDialog"/>; to transfer data between the dialog controls.<br/> 
Override <see cref="RrxUiDialog.getDataFromDialog"/>; to return data from dialog and clear dialog data.<br/> 
Override<see cref="RrxUiDialog.dialogShown"/> to finalize dialog before dialog is fully shown.<br/> 
Override <see cref="RrxUiDialog.dialogClosed"/>, to take cleanup actions.<br/>
Override <see cref="RrxUiDialog.getHelpContextId"/>to return the help topic for the dialog and setup help map.<br/>
Note. To help files should be installed in the application folder.<br/></remarks>
*/
public class RrxUiDialog : System.Windows.Forms.Form
{
	/// <summary>
	/// Stack of open dialogs shared by every dialog in the process. The last entry is the current
	/// dialog and owns any dialog shown after it.
	/// </summary>
	private static readonly List<RrxUiDialog> mStackDialog = new List<RrxUiDialog>();

	public enum EPromptState
	{
		kNone,
		kOpenPrompt,
		kClosePrompt
	}

	public enum EPromptType
	{
		kNone,
		kHighlight,
		kSelection
	}

	public enum EState
	{
		kInvalid = -1,
		kFirst = 0,
		kNone = 0,
		kButtonOk,
		kButtonCancel,
		kButtonHelp,
		kButtonApply,
		kEnableControlEvents,
		kSize
	}


	protected readonly RrxBitFlag mState;
	protected object mData;
	protected readonly RrxWindowState mWindowState;
	protected RrxIFormatQuantityData mPrompt;

	/**
	 Array of property grid views to validate.<p></p>
	 Immutable property.
	<remarks>Handles reset button on any property grid view.<br/> 
	Handles Onclose at property grid views.</remarks>
	*/
	protected readonly List<DataGridView> mPropertyGridArray;
	protected RrxIHelpExecutor mHelpExecutor;
	protected int mnExpandedWidth;
	protected int mnCollapsedWidth;
	protected int mnMinDialogWidthExpanded;
	protected int mnMinDialogWidthCollapsed;
	protected bool mbExpanded;
	protected bool mbCollapsible;
	protected SplitContainer mCollapseControl;
	protected bool mbUpdating;
	/// <summary>
	/// Static, so a prompt opened in a nested dialog is seen by every dialog on the stack while it
	/// unwinds and reopens.
	/// </summary>
	private static EPromptState mPromptState;
	private static EPromptType mPromptType;

	/**
	 Dialog whose window state is kept under registryName; prompt and helpExecutor may be null.
	*/
	public RrxUiDialog(string registryName, RrxIFormatQuantityData prompt, RrxIHelpExecutor helpExecutor)
	{
		mState = new RrxBitFlag((uint)EState.kSize);
		mPropertyGridArray = new List<DataGridView>();
		mPrompt = prompt;
		mHelpExecutor = helpExecutor;
		mWindowState = (registryName != null) ? new RrxWindowState(this, registryName) : new RrxWindowState();
	}

	public RrxUiDialog(string registryName, RrxIFormatQuantityData prompt)
		: this(registryName, prompt, null)
	{
	}

	public RrxUiDialog()
		: this(null, null, null)
	{
	}

	private void ds()
	{
	}

	public void InitializeComponent()
	{
	}


	/**
	 Transfer data to the dialog.
	<remarks>Default behavior is to do nothing.<br/>
	Also used in undo and redo.</remarks>
	*/
	public virtual void setDataToDialog()
	{
	}


	/**
	 Transfer data from dialog.
	<remarks>Default behavior is to do nothing.</remarks>
	*/
	public virtual void getDataFromDialog()
	{
	}


	/**
	 Last thing to do before dialog is showing.
	<remarks>Default behavior is to do nothing.</remarks>
	*/
	public virtual void dialogShown()
	{ 
	}


	/**
	 Last thing to do after dialog is closed.
	<remarks>Default behavior is to do required cleanup.</remarks>
	*/
	public virtual void dialogClosed()
	{
		// The property grids are told of the close only when the dialog was not accepted with OK.
		if (DialogResult != DialogResult.OK)
		{
			int nControl = 0;
			int nPropertyGridSize = mPropertyGridArray.Count;

			while (nControl < nPropertyGridSize)
			{
				RrxUiPropertyGridView propertyGridView = mPropertyGridArray[nControl] as RrxUiPropertyGridView;
				propertyGridView?.onParentDialogClosed(this, DialogResult);

				nControl++;
			}
		}
	}


	/**
	 Get the dialog help topic.<br/>
	 Also used to enable Help button click and <i>F1</i>.
	<remarks>Default behavior return null which gives no help.</remarks>
	*/
	public virtual String getHelpContextId()
	{
		return null;
	}


	/**
	 Show dialog modal, and also handle visibility of prompt if needed.
	<remarks>Will handle stack of dialogs.</remarks>
	*/
	public DialogResult showDialog()
	{
		addControlsToWindowState();
		CausesValidation = false;

		RrxResourceManager rsmgr = RrxResourceManagerProvider.getResourceManager(Modules.kBaseUi, Assembly.GetExecutingAssembly());
		Text = RrxResourceManagerProvider._replaceFirstPlaceholderWithProjectName(Text);

		// A dialog that is already stacked is being reopened after a prompt. It keeps its owner
		// and its edited values, so setDataToDialog is not called again.
		if (!mStackDialog.Contains(this))
		{
			if (mStackDialog.Count > 0)
			{
				int nLatestStackIndex = mStackDialog.Count - 1;
				Owner = mStackDialog[nLatestStackIndex];
			}

			mStackDialog.Add(this);

			// Control events stay off while data is loaded, so handlers do not treat the initial
			// fill as user edits.
			mState.setFlag((uint)EState.kEnableControlEvents, false);
			setDataToDialog();
			mState.setFlag((uint)EState.kEnableControlEvents, true);
		}

		RrxUiDialog parentDialog = (RrxUiDialog)Owner;

		DialogResult dlgRes = DialogResult.None;
		// Each pass shows the dialog once. A prompt closes the whole stack with Retry. The root
		// dialog then runs the highlight or selection and shows itself again.
		while (true)
		{
			RrxUiManagerBase.instanceBase().setCurrentDialog(this);

			RrxUiManagerBase.instanceBase();
			string systemMenuName = "BuildHistory";
			// Menu id 678 must match the id checked in WndProc for the build number entry.
			RrxUiManagerBase.appendSystemMenuItem(Handle.ToInt32(), 678, rsmgr.getString(systemMenuName), true);

			dlgRes = base.ShowDialog();

			if (mPromptState != EPromptState.kOpenPrompt)
			{
				break;
			}
			// A nested dialog returns at once and stays on the stack, so the root can run the
			// prompt and later reshow it from closePromptShowNextDialog.
			if (parentDialog != null)
			{
				RrxUiManagerBase.instanceBase().setCurrentDialog(getCurrentDialog());
				GC.KeepAlive(this);
				return dlgRes;
			}

			if (mPromptType == EPromptType.kHighlight)
			{
				getCurrentDialog().doHighlight(null);
			}
			else if (mPromptType == EPromptType.kSelection)
			{
				getCurrentDialog().doSelection();
			}

			// Sets kClosePrompt, so the next OnShown reopens the stacked child dialogs one after
			// another.
			closePrompt();
		}

		mStackDialog.Remove(this);
		dialogClosed();

		if (DialogResult == DialogResult.OK)
		{
			getDataFromDialog();
		}

		if (parentDialog != null)
		{
			parentDialog.subdialogClosed(this, dlgRes);
		}
		else
		{
			// When the root dialog closes, any stale entries are dropped along with it.
			mStackDialog.Clear();
		}
		RrxUiManagerBase.instanceBase().setCurrentDialog(getCurrentDialog());

		GC.KeepAlive(this);

		return dlgRes;
	}


	/**
	 Override to register controls to be saved in WindowStates.
	 Call <see cref="addControlToWindowState"/> for all controls to be saved.
	 Let sub-dialogs only save non-modal settings.
	<remarks>If window size and location should be saved will save only main dialogs.
	Each dialog is treated individually.</remarks>
	*/
	public virtual void addControlsToWindowState()
	{
	}


	/**
	 Register control to be saved in WindowStates.
	 Let sub-dialogs only save non-modal settings.
	<remarks>If window size and location should be saved will save only main dialogs.
	Each dialog is treated individually</remarks>
	*/
	public void addControlToWindowState(Control ctrl)
	{
		if (ctrl != null)
		{
			mWindowState.AddControlForAutoSave(ctrl);
			GC.KeepAlive(this);
		}
	}


	/**
	 Called on events from a property grid view in the dialog.
	<remarks>Default is do nothing.</remarks>
	*/
	public virtual void onPropertyGridViewEvent(RrxUiPropertyGridView propertyGridView, object data, ControlEvent controlEvent)
	{
	}


	/**
	 Stop saving of window states for this dialog.
	*/
	public void suspendWindowStateSaving()
	{
		mWindowState.suspendSave();
		GC.KeepAlive(this);
	}


	/**
	 Default is just to call <see cref="RrxUiUtilBase.doHighlight"/>
	<param name="obj">
	Data that shall be highlighted. Type in data unknown. Break down into selections.
	</param>
	*/
	public virtual void doHighlight(object obj)
	{
		RrxUiUtilBase.instance()!.doHighlight(obj);
		GC.KeepAlive(this);
	}


	/**
	 Default is do nothing.
	*/
	public virtual void doSelection()
	{
	}


	/**
	 Called after sub-dialog has been closed.
	<param name="dlg">
	Dialog that was closed.
	</param>
	<param name="res">
	Dialog result when closed.
	</param>
	<remarks>Dsafault is do nothing.</remarks>
	*/
	public virtual void subdialogClosed(RrxUiDialog dlg, DialogResult res)
	{
	}


	/**
	 Start highlist specific object. Called in dialogue.
	<remarks>Calls <see cref="doHighlight"/> with null data.<br/> 
	Overwrite <see cref="doHighlight"/> and get objects with a call to a getSelectedObject in dialog.</remarks>
	*/
	public void startHighlight()
	{
		openPrompt(EPromptType.kHighlight);
	}


	/**
	 Start selection of specific object. Called in dialogue.
	<remarks>Calls <see cref="doSelection"/> with null data.<br/>
	Overwrite <see cref="doSelection"/> and get objects with a call to a startSelection%(i.e. getSelectedDocObject) in dialog.</remarks>
	*/
	public void startSelection()
	{
		openPrompt(EPromptType.kSelection);
	}


	/**
	 Initialize automatic value validation.
	<param name="btnOk">
	Dialog's OK button.
	</param>
	<param name="btnCancel">
	Dialog's Cancel button.
	</param>
	<param name="btnHelp">
	Dialog's Help button.
	</param>
	<remarks>Call this from the dialog during initialization, (using a non-null arguments).<br/>
	Validation will then start running when OK is clicked.<br/>
	Also used to enable Help button click and <i>F1</i>.</remarks>
	*/
	public void initValidation(Button btnOk, Button btnCancel, Button btnHelp)
	{
		if ((btnOk != null) && (btnCancel != null))
		{
			CausesValidation = false;
			btnCancel.CausesValidation = false;

			if (btnHelp != null)
			{
				btnHelp.CausesValidation = false;
				btnHelp.Click += OnHelpClick;
			}

			btnOk.CausesValidation = true;
			HelpRequested += HlpRequested;
		}
	}


	/**
	 Expand dialog, if dialog is collapsible.
	<remarks>No action if not collapsible.</remarks>
	*/
	public void expand()
	{
		if (mbCollapsible && mCollapseControl != null && mbExpanded == false)
		{
			Size size = new Size();
			checkCollapsedWidth();
			if (WindowState == FormWindowState.Maximized)
			{
				// When maximized, the splitter is placed at 40% of the width less a 25 pixel
				// margin. For example, a width of 1025 gives a distance of 400.
				int nSplitterDistance = (int)((Width - 25) * 0.4);
				mCollapseControl.SplitterDistance = nSplitterDistance;
			}
			else
			{
				mCollapseControl.SplitterDistance = mCollapseControl.Width;
			}
			mCollapseControl.Panel2Collapsed = false;
			mbExpanded = true;
			size = MinimumSize;
			size.Width = mnMinDialogWidthExpanded;
			var collapseControl = mCollapseControl;
			if (collapseControl != null)
			{
				// The minimum width must leave 25 pixels beyond the splitter, so the second panel
				// cannot be squeezed away.
				int minSplitterWidth = collapseControl.SplitterDistance + 25;
				size.Width = size.Width > minSplitterWidth ? size.Width : minSplitterWidth;
			}
			MinimumSize = size;
			size = Size;
			size.Width = mnExpandedWidth;
			// mbUpdating stops OnResize from treating this programmatic resize as a user resize.
			mbUpdating = true;
			Size = size;
			mbUpdating = false;
		}
	}


	/**
	 Collapse dialog, if dialog is collapsible.
	<remarks>No action if not collapsible.</remarks>
	*/
	public void collapse()
	{
		if (mbCollapsible && mCollapseControl != null && mbExpanded)
		{
			Size size = new Size();
			checkCollapsedWidth();
			mCollapseControl.Panel2Collapsed = true;
			mbExpanded = false;
			size = MinimumSize;
			size.Width = mnMinDialogWidthCollapsed;
			MinimumSize = size;
			size = Size;
			size.Width = mnCollapsedWidth;
			mbUpdating = true;
			Size = size;
			mbUpdating = false;
		}
	}


	/**
	 Toggle expand collapse state of dialog.
	<remarks>No action if not collapsible.</remarks>
	*/
	public void toggleCollapse()
	{
		if (mbExpanded)
		{
			collapse();
		}
		else
		{
			expand();
		}
	}

	/**
	 Clear dialog stack.
	<remarks>Called after main dialog is closed, or when show dialog closes with an exception other
	than a prompt.</remarks>
	*/
	public static void clearStackDialog()
	{
		mStackDialog.Clear();
	}

	[IndexerName("State")]
	public bool this[EState state]
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			// Only states up to kButtonApply are kept. kEnableControlEvents, kSize and kInvalid
			// always read false, and writes to them are ignored.
			if ((uint)state <= 5u)
			{
				bool result = mState.isModified((uint)state);
				GC.KeepAlive(this);
				return result;
			}
			return false;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if ((uint)state <= 5u)
			{
				mState.setModified((uint)state, value);

				GC.KeepAlive(this);
			}
		}
	}

	/**
	 Dialog data. Property can be read or written.
	<remarks>This pointer need not to be managed by dialog. Could be for example a pointer to your
	main logic module.<br/>The dialog owner is responseible of setup of data.<br/>
	Derived classes should implement definition of data.</remarks>
	*/
	public object Data
	{
		get
		{
			return mData;
		}
		set
		{
			mData = value;
		}
	}

	public RrxIFormatQuantityData Prompt
	{
		get
		{
			return mPrompt;
		}
		set
		{
			mPrompt = value;
		}
	}

	public bool Collapsible
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return mbCollapsible;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			mbCollapsible = value;
		}
	}

	public bool Expanded
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			return mbExpanded;
		}
		[param: MarshalAs(UnmanagedType.U1)]
		set
		{
			if (mbCollapsible)
			{
				if (value)
				{
					expand();
				}
				else
				{
					collapse();
				}
			}
		}
	}

	public SplitContainer CollapseControl
	{
		get
		{
			return mCollapseControl;
		}
		set
		{
			mCollapseControl = value;
			if (value != null)
			{
				mCollapseControl.SplitterMoved += mCollapseControl_SplitterMoved;
			}
			GC.KeepAlive(this);
		}
	}


	/**
	 Seeing width of dialog in expanded state. No handling of margins, only width.<br/>
	 Initialized with 0, which will leave this properties uninitialized.<br/>
	 Initialized during first resize without checking mbExpanded flag.
	 Will only include full height of register control in collapsed state.
	<remarks>Can be initialized during creation as the highest required width.<br/>
	Can be initialized with Width property.</remarks>
	*/
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public int ExpandedWidth
	{
		get
		{
			return mnExpandedWidth;
		}
		set
		{
			mnExpandedWidth = value;
		}
	}


	/**
	 Seeing width of dialog in collapsed state.<br/>	 
	 Initialized with 0, which will leave this properties uninitialized.<br/>
	 Initialized during first resize without checking mbExpanded flag.<remarks>
	 Can be customized during creation as the required height and minimum width.<br/>
	 Can be initialized with Width property.</remarks>
	*/
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public int CollapsedWidth
	{
		get
		{
			return mnCollapsedWidth;
		}
		set
		{
			mnCollapsedWidth = value;
		}
	}


	/**
	 In auto-expand in collapsed state.<br/>
	 Initialized with -1. Will then be set to low water mark in checkCollapsedWidth.<br/>
	 contentSplitContainer spliter distance as key.
	*/
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public int MinDialogWidthExpanded
	{
		get
		{
			return mnMinDialogWidthExpanded;
		}
		set
		{
			mnMinDialogWidthExpanded = value;
		}
	}

	/**
	 Minimum window width.<br/>
	 Will decide manually the minimum width of the window.<br/> 
	 Initialized with -1. Will then be set to low water mark in checkCollapsedWidth.
	<remarks>Will be based on absolute width or relative to the collapsedWidth.<br/>
	For general window will be absolute value. ContentSplitContainer's splitter distance
	 as initial value.<br/>
	As the beginning will use the main window basis.<br/>
	Used for collapsing Auto expanding window.
	Width of customed/detailed aread should be deducted from parent's width.</remarks>
	*/
	[EditorBrowsable(EditorBrowsableState.Never)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	public int MinDialogWidthCollapsed
	{
		get
		{
			return mnMinDialogWidthCollapsed;
		}
		set
		{
			mnMinDialogWidthCollapsed = value;
		}
	}

	protected override void OnShown(EventArgs e)
	{
		base.OnShown(e);

		checkCollapsedWidth();
		if (mPromptState == EPromptState.kClosePrompt)
		{
			closePromptShowNextDialog();
		}
		else
		{
			dialogShown();
		}
	}


	/**
	 In auto-expand checks start width of form and update expanded width
	*/
	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);

		if (mbCollapsible && !mbUpdating)
		{
			if (mbExpanded)
			{
				mnExpandedWidth = Size.Width;
			}
			else
			{
				// While collapsed, a user resize keeps the expanded width exactly that far apart.
				// For example, with expanded 800, collapsed 500 and a new width of 550, expanded
				// becomes 850.
				int nWidthDiff = mnExpandedWidth - mnCollapsedWidth;
				mnExpandedWidth = Size.Width + nWidthDiff;
				mnCollapsedWidth = Size.Width;
			}
		}

		GC.KeepAlive(this);
	}

	protected override void OnHelpButtonClicked(CancelEventArgs e)
	{
		base.OnHelpButtonClicked(e);
		OnHelpClick(this, e);
	}

	protected void OnHelpClick(object sender, EventArgs e)
	{
		string sHelpContextId = getHelpContextId();
		if (sHelpContextId == null)
		{
			GC.KeepAlive(this);
			return;
		}
		
		mHelpExecutor?.runHelp(sHelpContextId);
		GC.KeepAlive(this);
	}

	protected RrxUiDialog getCurrentDialog()
	{
		if (mStackDialog.Count == 0)
		{
			GC.KeepAlive(this);
			return null;
		}

		int latestStackIndex = mStackDialog.Count - 1;
		RrxUiDialog r_dlg = mStackDialog[latestStackIndex];
		GC.KeepAlive(this);

		return r_dlg;
	}

	protected override void WndProc(ref Message m)
	{
		base.WndProc(ref m);
		// 0x0112 is WM_SYSCOMMAND. Item 678 is the system menu entry added in showDialog.
		if (m.Msg == 0x0112)
		{
			IntPtr menuItemId = m.WParam;
			if (menuItemId.ToInt32() == 678 && mPrompt!=null)
			{
				mPrompt.showBuildNumber();
			}
		}
		GC.KeepAlive(this);
	}

	protected void openPrompt(EPromptType promptType)
	{
		mPromptType = promptType;
		mPromptState = EPromptState.kOpenPrompt;

		// Every stacked dialog gets Retry and stops saving its window state, so the geometry is
		// not saved while dialogs are hidden for the prompt.
		int kSlDlg = 0;
		if (kSlDlg < mStackDialog.Count)
		{
			do
			{
				mStackDialog[kSlDlg].suspendWindowStateSaving();
				mStackDialog[kSlDlg].DialogResult = DialogResult.Retry;
				kSlDlg++;
			}
			while (kSlDlg < mStackDialog.Count);
		}

		// This indexes the root entry and assumes the stack is not empty. Closing the root unwinds
		// the nested modal loops.
		mStackDialog[0].DialogResult = DialogResult.Retry;
		mStackDialog[0].Close();

		GC.KeepAlive(this);
	}

	protected void closePrompt()
	{
		mPromptType = EPromptType.kNone;
		mPromptState = EPromptState.kClosePrompt;
	}

	protected void closePromptShowNextDialog()
	{
		int nThisDlgIndex = mStackDialog.IndexOf(this);
		// Only the dialog directly above this one is shown. That dialog then chains to the next
		// through its own OnShown. The topmost dialog ends the prompt by resetting the state to
		// kNone.
		if ((nThisDlgIndex >= 0) && (nThisDlgIndex < mStackDialog.Count - 1))
		{
			mStackDialog[nThisDlgIndex + 1].showDialog();
		}
		else
		{
			mPromptState = EPromptState.kNone;
		}

		GC.KeepAlive(this);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected override bool ProcessDialogKey(Keys keyData)
	{
		if (keyData == Keys.Escape && CancelButton != null)
		{
			// Validation is turned off for Escape, so Cancel still closes while a field holds
			// invalid input.
			AutoValidate = AutoValidate.Disable; 
			CancelButton.PerformClick();
			AutoValidate = AutoValidate.Inherit;

			return true;
		}
		else
		{
		return base.ProcessDialogKey(keyData);
		}
	}

	protected void checkCollapsedWidth()
	{
		Size dialogSize;
		Size minDialogSize;
		Size collapseSize;
		// A width of zero or less counts as unset and takes the current form width.
		if (mnExpandedWidth <= 0)
		{
			mnExpandedWidth = Size.Width;
		}
		if (mbCollapsible && mCollapseControl != null)
		{
			dialogSize = Size;
			collapseSize = mCollapseControl.Size;
			int nMarginsDiff = mCollapseControl.SplitterDistance - collapseSize.Width;
			int nCollapseRight = mCollapseControl.Left + nMarginsDiff;

			mnCollapsedWidth = dialogSize.Width + nCollapseRight;
		}
		// Negative minimum widths mean unset, so they are filled once from the current layout.
		if (mnMinDialogWidthExpanded < 0)
		{

			minDialogSize = MinimumSize;
			mnMinDialogWidthExpanded = minDialogSize.Width;
		}
		if (mnMinDialogWidthCollapsed < 0 && mCollapseControl != null)
		{
			if (mbExpanded)
			{
				dialogSize = Size;
				// Collapsed minimum is the dialog width less the space right of the splitter plus
				// a 25 pixel margin. For example, width 900, control width 600 and distance 300
				// give 625.
				int nSplitterMargin = 25 - mCollapseControl.Width;
				int nCollapsedDiff = mCollapseControl.SplitterDistance + nSplitterMargin;
				mnMinDialogWidthCollapsed = dialogSize.Width + nCollapsedDiff;
			}
			else
			{
				minDialogSize = MinimumSize;
				int nCollapsedWidth = mnCollapsedWidth;
				mnMinDialogWidthCollapsed = ((minDialogSize.Width < nCollapsedWidth) ? minDialogSize.Width : nCollapsedWidth);
			}
		}
	}

	private void HlpRequested(object sender, HelpEventArgs hlpevent)
	{
		OnHelpClick(sender, hlpevent);
		hlpevent.Handled = true;
		GC.KeepAlive(this);
	}


	private void mCollapseControl_SplitterMoved(object sender, SplitterEventArgs e)
	{
		if (mbExpanded)
		{
			Size minSize = MinimumSize;
			// The minimum width keeps 25 pixels past the splitter, but is never less than the
			// configured expanded minimum.
			int nMinSplitterWidth = e.SplitX + 25;
			minSize.Width = ((nMinSplitterWidth > mnMinDialogWidthExpanded) ? (e.SplitX + 25) : mnMinDialogWidthExpanded);
			MinimumSize = minSize;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	protected unsafe bool IsScalingNeeds(float* scale)
	{
		// The screen DPI is compared to 96, the 100% baseline. For example, 144 DPI gives a scale
		// of 1.5.
		float dpiX = Graphics.FromHwnd(IntPtr.Zero).DpiX;
		const float baseDpi = 96.0f;
		float scaleFactor = dpiX / baseDpi;

		*scale = scaleFactor;

		if (Math.Abs(scaleFactor - 1.0) < 0.00001)
		{
			GC.KeepAlive(this);
			return false;
		}

		return true;
	}

	/**
	 Get help executor.
	<return>help executor associated with the dialog.</return>
	*/
	public RrxIHelpExecutor getHelpExecutor()
	{
		return mHelpExecutor;
	}

	protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			// Nested finally blocks make sure mState is disposed even when the base Dispose
			// throws.
			try
			{
				this.ds();
			}
			finally
			{
				try
				{
					base.Dispose(true);
				}
				finally
				{
					mState.Dispose();
				}
			}
		}
		else
		{
			base.Dispose(false);
		}
	}

}

}
