using Jalranix.BrxDataManagers;
using Jalranix.BrxEnums;
using Jalranix.BrxUtils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Jalranix.BrxUi
{ 
   // dialog subclass for BricsCAD
   public class BrxUiDialog : Form
   {
		/// <summary>
		/// States are bit indexes into mState; the State indexer ignores any value outside 0 to
		/// kSize - 1, so kInvalid can never be read or set.
		/// </summary>
		public enum EState
		{
			kInvalid = -1,
			/// <summary>
			/// kFirst is defined from kNone, so it is 0 and aliases kNone.
			/// </summary>
			kFirst = kNone,

			kNone = 0,
			kButtonOk,
			kButtonCancel,
			kButtonHelp,
			kButtonApply,
			kEnableControlEvents,

			/// <summary>
			/// kSize must stay last, because it is the exclusive upper bound the State indexer
			/// checks against.
			/// </summary>
			kSize
		}

      // system menu id of the "Build History" item
      private const int kBuildMenuId = 678;
      private const int kWmSysCommand = 0x0112;
      /// <summary>
      /// The low four bits of a WM_SYSCOMMAND wParam are reserved by Windows, so the code masks
      /// them off with 0xfff0 before comparing to this value.
      /// </summary>
      private const int kScRestore = 0xF120;
      
		protected readonly BrxBitFlag mState;
      protected object mData;

      // Persist dialog location for each session so that the dialog will
		// go back to the same place after it is opened again
		protected readonly BrxWindowState mWindowState;

      // Prompt
      protected BrxIFormatQuantityData mPrompt;

		// Classic dialogs, where the PropertyGridView sits on the dialog directly, need
		// access to this array. There is no container class like the dbx DialogData class to help
		// dialogs hold on to the PropertyGridView objects.
		protected readonly List<DataGridView> mPropertyGridArray;
      protected BrxIHelpExecutor mHelpExecutor;

      // When Expanded is set, expand the dialog window.  
      // When Expanded is not set, contract the dialog window.
      // For example set Expanded to true when showing advanced settings.
      // Expanded contains additional form controls not visible in collapsed form.
      // Non-controls can be hidden with visible = false
      protected int mnExpandedWidth;
      protected int mnCollapsedWidth;

      // keep dialog minimum width up to date
      protected int mnMinDialogWidthExpanded;
      protected int mnMinDialogWidthCollapsed;

      // Keep track of the dialog height because a size
      // change occures when the user clicks a tile or context help
      // and when they return.
      protected int mnOldDialogHeight;

      // Is the dialog size changing because it is going to a Restore operation?
      protected bool mbRestoringDialog;
      // Keep track of whether the dialog is expanded or collapsed
      protected bool mbExpanded;
      // Is the Collapsed property enabled?
      protected bool mbCollapsible;
      // The dialog can collapse on the right side
      protected SplitContainer mCollapseControl;
      // Set while the dialog resizes itself on expand or collapse
      protected bool mbUpdating;
      /// <summary>
      /// This stack is shared by all dialogs, and its last entry is the current dialog. Each newly
      /// shown dialog is owned by the entry below it, and the stack is emptied only when a dialog
      /// with no owner finishes.
      /// </summary>
      private static readonly List<BrxUiDialog> mStackDialog = new List<BrxUiDialog>();

      public enum EPromptState
      {
         kNone = 0, // no prompt in progress
         kOpenPrompt, // opening a prompt
         kClosePrompt // prompt is done and control is back at the dialog
      }
      /// <summary>
      /// The prompt state and type are static because one prompt hides the whole stack of dialogs
      /// at once, not just one dialog.
      /// </summary>
      static EPromptState mPromptState;
      public enum EPromptType
      {
         kNone = 0,   // no prompt in progress
         kHighlight,  // calling prompts.highlight
         kSelection   // calling prompts.getDatabaseEntity
      }
      static EPromptType mPromptType;

      /// <summary>
      /// name is the dialog's registry key for its saved window state (see BrxWindowState).
      /// The minimum widths start at -1, meaning "not known yet" to checkCollapsedWidth.
      /// </summary>
      public BrxUiDialog(string name, BrxIFormatQuantityData prompt, BrxIHelpExecutor helpExecutor)
      {
         mState = new BrxBitFlag((uint)EState.kSize);
         mPropertyGridArray = new List<DataGridView>();
         mPrompt = prompt;
         mHelpExecutor = helpExecutor;
         mnMinDialogWidthExpanded = -1;
         mnMinDialogWidthCollapsed = -1;
         mWindowState = new BrxWindowState(this, name ?? GetType().Name);
      }

      public BrxUiDialog(string name, BrxIFormatQuantityData prompt) : this(name, prompt, null)
      {
      }

      public BrxUiDialog() : this(null, null, null)
      {
      }

      public void InitializeComponent()
      {
      }

      public virtual void setDataToDialog()
      {
      }


      public virtual void getDataFromDialog() 
      {
      }


      public virtual void dialogShown() 
      {
      }


      public virtual void dialogClosed() 
      {
         if (DialogResult != DialogResult.OK)
         {
            for (int i = 0; i < mPropertyGridArray.Count; i++)
            {
               if (mPropertyGridArray[i] is BrxUiPropertyGridView)
               {
                  BrxUiPropertyGridView propGrid = (BrxUiPropertyGridView)mPropertyGridArray[i];
                  propGrid.onParentDialogClosed(this, DialogResult);
               }
            }
         }
      }


               
      // specific contextHelp values are returned from the dialog instance class
      public virtual string getHelpContextId()
      {
         return null;
      }

      /// <summary>Help file and page of the dialog; none by default.</summary>
      public virtual void getHelpPage(ref string helpFileName, ref string helpPage)
      {
      }

      /// <summary>
      /// This runs the dialog modally. If a highlight or selection prompt closes the dialog chain,
      /// the loop performs the prompt and shows the dialog again. Cleanup and the callbacks to the
      /// owner run only after the dialog has really finished.
      /// </summary>
      public DialogResult showDialog(IWin32Window owner)
      {
         addControlsToWindowState();
         
         // So that designer arrow keys will do property manipulation instead of traversing edit boxes on the dialog
         base.CausesValidation = false;

         DialogResult ret;

         // Dialog strings loaded from resources
         BrxResourceManager acadStrings = BrxResourceManagerProvider.getResourceManager(Modules.kBaseUi, Assembly.GetExecutingAssembly());
         Text = BrxResourceManagerProvider._replaceFirstPlaceholderWithProjectName(Text);

         // add "this" to the stack of dialogs, this allows us to handle the prompts
         if (!mStackDialog.Contains(this))
         {
            if (mStackDialog.Count > 0)
            {
               int nLast = mStackDialog.Count - 1;
               base.Owner = mStackDialog[nLast];
            }
            mStackDialog.Add(this);

            // Control events are disabled while the controls are filled in, so handlers do not
            // treat the loading of data as a user edit.
            mState.setFlag((uint)EState.kEnableControlEvents, false);
            setDataToDialog();
            mState.setFlag((uint)EState.kEnableControlEvents, true);
         }


         // The owner is cast to BrxUiDialog, so the owner here must be a BrxUiDialog or null.
         BrxUiDialog topOwner = (BrxUiDialog)base.Owner;

			while (true)
         {
            BrxUiManagerBase.instanceBase().setCurrentDialog(this);

            // Add "Build..." menu item to show it when needed
				BrxUiManagerBase.instanceBase();
				BrxUiManagerBase.appendSystemMenuItem(base.Handle.ToInt32(), kBuildMenuId, acadStrings.getString("BuildHistory"), true);

				if (owner != null)
					ret = ShowDialog(owner);
				else
					ret = ShowDialog();

				// An open prompt means openPrompt closed the dialog chain with Retry, so this is
				// not a real close.
				if (mPromptState == EPromptState.kOpenPrompt)
            {
               // top level dialog's closing between opening a prompt and closePrompt
               if (topOwner == null)
               {
                  if (mPromptType == EPromptType.kHighlight)
                     getCurrentDialog().doHighlight(null);
                  else if (mPromptType == EPromptType.kSelection)
                     getCurrentDialog().doSelection();

                  closePrompt();
               }
               else break;
            }
            else break;
			}

         // While a prompt is still open, the dialog stays on the stack so it can be shown again.
         if (mPromptState != EPromptState.kOpenPrompt)
         {
            mStackDialog.Remove(this);
            dialogClosed();

            if (DialogResult == DialogResult.OK)
               getDataFromDialog();


            // A dialog with no owner is the bottom of the chain, so clearing the stack resets it
            // for the next top-level dialog.
            if (topOwner == null)
            {
               // clean up the mStackDialog list when done showing dialogs
               mStackDialog.Clear();
            }
            else
            {
               topOwner.subdialogClosed(this, ret);
            }
         }

			// After a dialog is removed, the current dialog falls back to the new top of the
			// stack, or to null when the stack is empty.
			BrxUiManagerBase.instanceBase().setCurrentDialog(getCurrentDialog());
         GC.KeepAlive(this);
         return ret;
     }
      public DialogResult showDialog()
      {
         return showDialog(null);
      }

      // add controls to the automatic window state object
      public virtual void addControlsToWindowState()
		{
		}

      public void addControlToWindowState(Control ctrl)
      {
         if (ctrl != null)
         {
            mWindowState.AddControlForAutoSave(ctrl);
            GC.KeepAlive(this);
         }
		}

      // event notification, you don't own the grid or the data so there
      // are no delete operations on the raw pointers in this callback
      public virtual void onPropertyGridViewEvent(BrxUiPropertyGridView propertyGridView, object data, ControlEvent @event)
		{
		}

      // does not override the method in the base class.
      // it calls the suspendSave method on the private instance mWindowState of BrxWindowState type.
      public void suspendWindowStateSaving()
      {
         mWindowState.suspendSave();
         GC.KeepAlive(this);
      }
      public virtual void doHighlight(object obj)
      {
         BrxUiUtilBase.instance().doHighlight(obj);
         GC.KeepAlive(this);
      }

      public virtual void doSelection()
      {
      }

      public virtual void subdialogClosed(BrxUiDialog dlg, DialogResult res)
      {

      }

		public virtual BrxUiPropertyGridView getPropertyGridView()
		{
			return null;
		}

      public virtual BrxArray getDataArray()
      {
			return mData as BrxArray;
      }


      public void startHighlight()
      {
         openPrompt(EPromptType.kHighlight);
      }

      public void startSelection()
      {
         openPrompt(EPromptType.kSelection);
      }

      /// <summary>
      /// Validation is set up only when there is both an OK and a Cancel button. Then only OK
      /// validates, so Cancel and Help can be clicked even while a field holds invalid input.
      /// </summary>
      public void initValidation(System.Windows.Forms.Button btnOk, System.Windows.Forms.Button btnCancel, System.Windows.Forms.Button btnHelp)
      {
         if (btnOk != null && btnCancel != null)
         {
            base.CausesValidation = false;
            btnCancel.CausesValidation = false;
            if(btnHelp != null)
            {
               btnHelp.CausesValidation = false;
               btnHelp.Click += new EventHandler(OnHelpClick);
            }
            btnOk.CausesValidation = true;
            this.HelpRequested += new HelpEventHandler(HlpRequested);
         }

      }

      /// <summary>
      /// Expand only runs when the dialog is collapsible, has a split container, and is currently
      /// collapsed. The splitter is placed at the current container width or at 40% of the expanded
      /// width minus 25, whichever is smaller. For example, with an expanded width of 800 the cap
      /// is 295.
      /// </summary>
      public void expand()
      {
         if (mbCollapsible && mCollapseControl != null && !mbExpanded)
         {
            Size size;

            // to deal with large DPI, compare the width of the property grid with its containing panel in a multisplitcontainer
            // for determining whether the proposed size is too big
            checkCollapsedWidth();

            int nWidth = mCollapseControl.Width;
            int proposedWidth = (int)((mnExpandedWidth * 0.4) - 25);
            int setWidth;
            if (nWidth <= proposedWidth)
               setWidth = nWidth;
            else
               setWidth = proposedWidth;
            nWidth = setWidth;
            mCollapseControl.SplitterDistance = nWidth;
            
            mCollapseControl.Panel2Collapsed = false;
            mbExpanded = true;

            // Set the minimum size - need to consider DPI
            size = MinimumSize;
            size.Width = mnMinDialogWidthExpanded;
            // The minimum width is at least the splitter position plus 25, so the left panel
            // cannot be squeezed when the user shrinks the dialog.
            int SplitDistanceAdjustment = 25;
            if (mCollapseControl != null)
            {
               int minimumSplitDistanceWidth = mCollapseControl.SplitterDistance + SplitDistanceAdjustment;
               if (size.Width > minimumSplitDistanceWidth)
                  size.Width = size.Width;
               else
                  size.Width = minimumSplitDistanceWidth;
            }
            // mbUpdating stops OnResize from recording these programmatic size changes as user
            // resizes.
            mbUpdating = true;
            MinimumSize = size;
            
            // Set size - better keep expanding the dialog to the right.   
            size = Size;
            size.Width = mnExpandedWidth;
            Size = size;
            mbUpdating = false;
         }
      }

      // save the old size (expanded width) so that we can restore it
      public void collapse()
      {
         if (mbCollapsible && mCollapseControl != null && mbExpanded)
         {
            Size size = new Size();

            // to deal with DPI display, compare the width of the property grid with its containing panel in a multisplitcontainer
            // for determining whether the minimum size to use while the dialog is collapsed
            checkCollapsedWidth();

            // Save the current width in case window is expanded again
            Size currentSize = Size;
            mnExpandedWidth = currentSize.Width;

            mCollapseControl.Panel2Collapsed = true;
            mbExpanded = false;
            
            // Set minimum size - need to consider DPI
            size = MinimumSize;
            size.Width = mnMinDialogWidthCollapsed;
            // The minimum size is lowered before the width is reduced; otherwise the old, larger
            // minimum would block the shrink.
            MinimumSize = size;
            
            // Set size
            size = Size;
            size.Width  = mnCollapsedWidth;
            mbUpdating = true;
            Size = size;
            mbUpdating = false;
         }
      }

      public void toggleCollapse()
      {
         if (mbExpanded)
            collapse();
         else
            expand();
      }

      public static void clearStackDialog()
      {
         mStackDialog.Clear();
      }
      

      // common dialog member functions
      [IndexerName("State")]
      public bool this[EState whichState]
      {
         [return: MarshalAs(UnmanagedType.U1)]
         get
         {
            // The enum value is cast to uint, so negative values such as kInvalid become very
            // large and fail the bounds check.
            if ((uint)whichState < (uint)EState.kSize)
            {
               bool rv = mState.isModified((uint)whichState);

               GC.KeepAlive(this);
               return rv;
            }

            return false;
         }
         [param: MarshalAs(UnmanagedType.U1)]
         set
         {
            if ((uint)whichState < (uint)EState.kSize)
            {
               mState.setModified((uint)whichState, value);
               GC.KeepAlive(this);
            }
         }
      }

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


      public BrxIFormatQuantityData Prompt
      {
         get{
            return mPrompt;
         }
         set
         {
            mPrompt = value;
         }
      }
      public BrxIHelpExecutor HelpExecutor
      {
         get
         {
            return mHelpExecutor;
         }
         set
         {
            mHelpExecutor = value;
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
            if(mbCollapsible)
            {
               if(value)
                  expand();
               else
                  collapse();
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
            if(mCollapseControl != null)
               mCollapseControl.SplitterMoved+= new SplitterEventHandler(mCollapseControl_SplitterMoved);
            GC.KeepAlive(this);
         }
      }

      // for designer serialization exposed for mExpandedWidth
      [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
      [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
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

      [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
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

      /// <summary>
      /// When a prompt has just finished, showing one dialog again chains on to show the next
      /// dialog up the stack, and dialogShown is skipped.
      /// </summary>
      protected override void OnShown(EventArgs e)
      {
         base.OnShown(e);
         
         if (mPromptState == EPromptState.kClosePrompt)
         {
            closePromptShowNextDialog();
         }
         else
         {
            dialogShown();
         }
      }



      protected override void OnResize(EventArgs e)
      {
         base.OnResize (e);

         // Track dialog size when Expansion state changes
         // But don't attempt to track the size while that's occurring
         if (mbCollapsible && !mbUpdating)
         {
            if (mbExpanded)
            {
               Size size = Size;          
               mnExpandedWidth = size.Width;
            }
            else
            {
               Size size = Size;
               int widthOffset = mnExpandedWidth - mnCollapsedWidth;
               mnExpandedWidth = size.Width + widthOffset;

               // don't wind up offscreen
               Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
               if (mnExpandedWidth > workingArea.Width)
               {
                  workingArea = Screen.PrimaryScreen.WorkingArea;
                  mnExpandedWidth = workingArea.Width;
               }

               size = Size;
               mnCollapsedWidth = size.Width;
            }
         }

         // Report the height if the dialog wasn't restored
         // from the maximized state
         if (WindowState == FormWindowState.Normal)        
         {
            if (!mbRestoringDialog)
            {
               Size size = Size;
               mnOldDialogHeight = size.Height;
            }
         }
         GC.KeepAlive(this);
      }




      protected override void OnHelpButtonClicked(System.ComponentModel.CancelEventArgs e)
      {
         base.OnHelpButtonClicked(e);
         OnHelpClick(this, e);
      }

      protected void OnHelpClick(object sender, EventArgs e)
      {
         if (mHelpExecutor != null)
         {
            mHelpExecutor.runHelp(getHelpContextId());
         }
         GC.KeepAlive(this);
      }


      protected BrxUiDialog getCurrentDialog()
      {
         if(mStackDialog.Count == 0)
         {
            GC.KeepAlive(this);
            return null;
         }
         BrxUiDialog dlg = mStackDialog[mStackDialog.Count - 1];
         GC.KeepAlive(this);
         return dlg;
      }

      /// <summary>
      /// The restore flag is set before the default processing so that OnResize, which runs during
      /// the restore, sees it.
      /// </summary>
      protected override void WndProc(ref Message m)
      {
         // detect Restore operation via SysCommand message and flag
         // so that layout in OnResize is not affected
         if (m.Msg == kWmSysCommand && (((int)m.WParam & 0xfff0) == kScRestore))
         {
            mbRestoringDialog = true;
         }

         // Default dialog proceduse needs to see the SysRestore message.
         base.WndProc(ref m);

         if (m.Msg == kWmSysCommand)
         {
            // The Build History menu id is compared against the whole wParam, not the masked
            // value.
            if ((int)m.WParam == kBuildMenuId)
            {
               if (Prompt != null)
                  Prompt.showBuildNumber();
            }
         }
      

         // Get the dialog size after the restore.
         // Used to avoid changing the expanded size when a restore is performed
         // and the dialog didn't resize.
         if (m.Msg == kWmSysCommand)
         {
            if (((int)m.WParam & 0xfff0) == kScRestore)
            {
               Size size = Size;
               size.Height = mnOldDialogHeight;
               Size = size;

               mbRestoringDialog = false;
            }
         }
      }

      /// <summary>
      /// Every dialog on the stack is marked Retry and has window-state saving suspended. Closing
      /// the bottom dialog then closes the whole chain, and showDialog treats that as a prompt, not
      /// as a real close. The stack must not be empty here, because index 0 is used.
      /// </summary>
      protected void openPrompt(EPromptType promptType)
      {
         mPromptType = promptType;
         mPromptState = EPromptState.kOpenPrompt;
         
         for (int i = 0; i < mStackDialog.Count; i++)
         {
            mStackDialog[i].suspendWindowStateSaving();
            mStackDialog[i].DialogResult = DialogResult.Retry;
         }

         mStackDialog[0].DialogResult = DialogResult.Retry;
         mStackDialog[0].Close();

         GC.KeepAlive(this);
      }


      protected void closePrompt()
      {
         mPromptType = EPromptType.kNone;
         mPromptState = EPromptState.kClosePrompt; 
      }

      /// <summary>
      /// Each shown dialog shows the one above it, so the stack is rebuilt from the bottom to the
      /// top. The last dialog ends the prompt state.
      /// </summary>
      protected void closePromptShowNextDialog()
      {
         // show next dialog in the stack
         int nIndex = mStackDialog.IndexOf(this);
         if (nIndex >= 0 && nIndex < mStackDialog.Count - 1)
         {
            mStackDialog[nIndex + 1].showDialog();
         }
         else
         {
            mPromptState = EPromptState.kNone;
         }

         GC.KeepAlive(this);
      }


      // Handle keydown escape
      [return: MarshalAs(UnmanagedType.U1)]
      protected override bool ProcessDialogKey(Keys keyData)
      {
         // KeyData differentiates the Alt+# keys from plain 1 etc
         if(keyData == Keys.Escape)
         {
            if(this.CancelButton != null)
            {
               // Auto-validation is turned off for the Cancel click, so Escape can close the
               // dialog even when a control holds invalid input.
               this.AutoValidate = AutoValidate.Disable;

               CancelButton.PerformClick();

               this.AutoValidate = AutoValidate.Inherit;

               return true;
            }
         }
         return base.ProcessDialogKey(keyData);
      }

      // The cached MinDialogWidthCollapsed and CollapsedWidth values were stored based on
      // zoom for 0 scaling display.  Now that DPI display is available and we're preventing
      // .net form scaling, the cached size doesn't work.
      protected void checkCollapsedWidth()
      {
         // A width of zero or less means no expanded width has been recorded yet, so the current
         // width is used.
         if(mnExpandedWidth <= 0)
         {
            Size size = Size;
            mnExpandedWidth = size.Width;
         }

         // Get Collapsed size -- = Size + space betw. right of split & dialog border
         if ( mbCollapsible && mCollapseControl != null )
         {
            Size prop_ctrl_size = Size;
            Size split_size = mCollapseControl.Size;

            int orig_spacing = mCollapseControl.SplitterDistance - split_size.Width;
            int split_dialog_border = mCollapseControl.Left + orig_spacing;

            mnCollapsedWidth = prop_ctrl_size.Width + split_dialog_border;
         }            
            
            // Get Expand value -- just use Size now that code is different
            if(mnMinDialogWidthExpanded < 0)
         {
            Size size = MinimumSize;
            mnMinDialogWidthExpanded = size.Width;
         }
            
            // Get Collpased Dialog - account for panel2 also so that the display is okay
         if(mnMinDialogWidthCollapsed < 0 && mCollapseControl != null)
         {
            if (mbExpanded)
            {
               Size prop_ctrl_size = Size;
               int spacing = 25 - mCollapseControl.Width;
               int split_dialog_border = mCollapseControl.SplitterDistance + spacing;

               mnMinDialogWidthCollapsed = prop_ctrl_size.Width + split_dialog_border;
            }
            else
            {
               Size size = MinimumSize;
               if (size.Width < mnCollapsedWidth)
               {
                  size = MinimumSize;
                  mnMinDialogWidthCollapsed = size.Width;
               }
               else
               {
                  mnMinDialogWidthCollapsed = mnCollapsedWidth;
               }
            }
         }
      }

   
      private void btnHelp_Click(object sender, EventArgs e)
      {
         OnHelpClick(sender, e);
      }
      private void HlpRequested(object sender, HelpEventArgs hlpevent)
      {
         OnHelpClick(sender, hlpevent);
         // Marking the event handled stops Windows Forms from running its own help display.
         hlpevent.Handled = true; // keep handler from displaying anything
         GC.KeepAlive(this);
      }

      // Keep the minimum dialog width in line with the splitter position while expanded
      void mCollapseControl_SplitterMoved(object sender, SplitterEventArgs e)
      {
         if (this.mbExpanded)
         {
            Size size = MinimumSize;

            // 25 is the same margin expand() uses between the splitter and the minimum dialog
            // width.
            if (e.SplitX + 25 > mnMinDialogWidthExpanded)
               size.Width = e.SplitX + 25;
            else
               size.Width = mnMinDialogWidthExpanded;

            MinimumSize = size;
         }
      }

      /// <summary>
      /// mState is disposed even if the base disposal throws.
      /// </summary>
      protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
      {
         if (disposing)
         {
            try
            {
               base.Dispose(true);
            }
            finally
            {
               ((IDisposable)mState).Dispose();
            }
         }
         else
         {
            base.Dispose(false);
         }
      }
   }
}
