/*
 * Edits how far a sub-room's outline is offset, either by one fixed amount or by a separate amount
 * per edge, and draws the original and offset outlines side by side in a zoomable preview. The
 * constructor loads the sub-room into the controls through showDataInDialog, which also rebuilds
 * the offset profile on the sub-room data, rebuilds the segment-to-row table and redraws the
 * preview. Grid edits, combo box changes and radio button switches write straight into the shared
 * sub-room object and then call showDataInDialog again; mInitialised is cleared during each
 * refresh so that property events raised by the refresh itself are ignored. OK copies the final
 * control values into the sub-room data, and getDataFromDialog hands that same object back. Zoom
 * and pan state lives in mPreviewScale, mPreviewPoint and the scroll bar values, and every redraw
 * goes through updatePreview.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Jalranix.DrxEnums;
using Jalranix.DrxGeometry;
using Jalranix.PrilavelData;
using Jalranix.DrxUtils;
using Jalranix.DrxDataManagers;
using Jalranix.DrxData;
using Jalranix.DrxData.DrxProperties;
using Jalranix.DrxUi;

namespace Jalranix.PrilavelUi
{
    /// <summary>
    /// Implements DrxIDataPropertiesEditor so that the offset grid can call back into the dialog;
    /// onPropertyEvent is the callback that carries edited edge values into the sub-room data.
    /// </summary>
    public class PrilavelUiEditOffset : DrxUiDialog, DrxIDataPropertiesEditor
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolTip toolTipImageButtons;
        private DrxUiInvisibleSplitContainer prilavelUiInvisibleSplitContainer1;
        private DrxUiPropertyGridView grdOffset;
        private System.Windows.Forms.Button Help;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.RadioButton radioButtonEdges;
        private System.Windows.Forms.RadioButton radioButtonGlobal;
        private System.Windows.Forms.PictureBox pictureBoxCtrl;
        private System.Windows.Forms.Button buttonPreview;
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.VScrollBar vScrollBar1;
        private DrxUiComboBoxExtended cmbGlobal;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip_Preview;
        private System.Windows.Forms.ToolStripMenuItem zoomInRegionToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomOutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomToFitToolStripMenuItem;

        /// <summary>
        /// The sub-room being edited, held as the same reference the caller passed in. It is
        /// changed in place while the user edits, not only when OK is pressed.
        /// </summary>
        DrxSubRoomData mSubRoomData;
        /// <summary>
        /// Renders the preview bitmap. Zoom to fit replaces it with a fresh instance, which
        /// discards whatever zoom state it held.
        /// </summary>
        DrxUiDrawPreview drPrew;
        /// <summary>
        /// When false, onPropertyEvent ignores grid events. showDataInDialog saves this flag,
        /// clears it for the length of a refresh and then restores it.
        /// </summary>
        bool mInitialised;
        bool mbUpdating;
        /// <summary>
        /// Set by btnOK_Click and cleared again in FormClosing.
        /// </summary>
        bool mOkClicked;
        /// <summary>
        /// Zoom steps handed to canvasTransformation: +1 from zoom in, -1 from zoom out, or the
        /// signed number of wheel notches.
        /// </summary>
        int mPreviewScale;

        /// <summary>
        /// Zoom centre in picture box client coordinates. updatePreview resets it to Point.Empty
        /// after each redraw, so a given centre is used for only one redraw.
        /// </summary>
        Point mPreviewPoint;
        /// <summary>
        /// Cursor position and scroll bar values captured when the middle button goes down; pan
        /// offsets during a drag are measured from these.
        /// </summary>
        Point mMousePanPosition;
        int mHVal, mVVal;

        /// <summary>
        /// One DrxRoomEditOffsetData per edge, with Tag holding that edge's index in
        /// ByEdgesReduction. It is built only when the grid is recreated in edge mode and stays
        /// null until then.
        /// </summary>
        DrxArray mEdgesOffsetDataArray;
        /// <summary>
        /// Maps a segment index in ProfileWithFixedReduction, counted across all of its rings, to
        /// the grid row (edge index) of the original profile that produced it.
        /// </summary>
        readonly Dictionary<int, int> mOffsetTable = new Dictionary<int, int>();
        RoomState mRoomState;
        /// <summary>
        /// When true, the next FormClosing cancels the close and clears the flag, so exactly one
        /// close attempt is refused.
        /// </summary>
        bool mCancelRetry;

        /// <summary>
        /// Builds the controls, loads the data and fills the combo box with presets. If any step
        /// throws, the finally block disposes the base form so the half-built dialog releases its
        /// resources; completed becomes true only as the last step of the try block. rmData is only
        /// read here.
        /// </summary>
        public PrilavelUiEditOffset(ref DrxSubRoomData rmData, RoomState roomState, DrxIFormatQuantityData prompt) : base("EditOffset", prompt)
        {
            bool completed = false;
            try
            {
                mInitialised = false;
                mOkClicked = false;
                mCancelRetry = false;
                mbUpdating = false;
                mPreviewPoint = Point.Empty;
                mMousePanPosition = Point.Empty;
                mHVal = 0;
                mVVal = 0;
                mEdgesOffsetDataArray = null;
                drPrew = new DrxUiDrawPreview();
                InitializeComponent();
                this.ActiveControl = radioButtonGlobal;

                mSubRoomData = rmData;
                mRoomState = roomState;

                DataGridView grid = grdOffset;
                DrxUiUtil.fixDataGridView(ref grid);

                // This first fill runs while mInitialised is still false, so showDataInDialog
                // restores false and any property events raised while the grid is populated are
                // ignored.
                showDataInDialog(true);
              
                mInitialised = true;

                initValidation(btnOK, btnCancel, Help);

                // These handlers are attached only after the first fill. That way, setting the
                // radio buttons inside showDataInDialog during construction does not trigger
                // radioButtonGlobal_CheckedChanged.
                radioButtonGlobal.CheckedChanged += radioButtonGlobal_CheckedChanged;
                // The wheel handler is attached to the split container; the handler itself checks
                // that the cursor is over the picture box before zooming.
                prilavelUiInvisibleSplitContainer1.MouseWheel += pictureBoxCtrl_MouseWheel;
                pictureBoxCtrl.MouseClick += pictureBoxCtrl_MouseClick;

                string strQty = null;
                cmbGlobal.Items.Clear();                
                // The presets are 0, 1, 2 and 3 cm. Each is converted with
                // convertMeterToFeetLength before being formatted, so the converter receives
                // lengths in the same unit as FixedReduction and the list shows them in the
                // display unit.
                DrxUtilDb.unitConverter.toString(Units.kLength, 0.0, ref strQty);
                cmbGlobal.Items.Add(strQty);
                DrxUtilDb.unitConverter.toString(Units.kLength, DrxContext.currentContext().units().convertMeterToFeetLength(0.01), ref strQty);
                cmbGlobal.Items.Add(strQty);
                DrxUtilDb.unitConverter.toString(Units.kLength, DrxContext.currentContext().units().convertMeterToFeetLength(0.02), ref strQty);
                cmbGlobal.Items.Add(strQty);
                DrxUtilDb.unitConverter.toString(Units.kLength, DrxContext.currentContext().units().convertMeterToFeetLength(0.03), ref strQty);
                cmbGlobal.Items.Add(strQty);

                // Routing grid events to the dialog and applying the column widths both need the
                // grid's property array, so both are skipped when it is absent.
                if (grdOffset.PropertyArrayArray != null)
                {
                    // The dialog receives grid property events through
                    // DrxIDataPropertiesEditor, for example EPropertyItemChanged.
                    grdOffset.PropertyArrayArray.DataPropertyEditor = this;

                    DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
                    if (rm != null)
                    {
                        string defaultColWidths = rm.getString("GRID_Default_RoomEditOffset");
                        grdOffset.DefaultColWidths = defaultColWidths;
                    }
                }
                completed = true;
            }
            finally
            {
                // Runs only when the try block exited through an exception.
                if (!completed)
                    base.Dispose(true);
            }
        }
        /// <summary>
        /// Left empty because the constructor already loads the controls through showDataInDialog.
        /// </summary>
        public override void setDataToDialog()
        {
        }

        /// <summary>
        /// Returns the same sub-room reference the constructor received. Its values were already
        /// written by grid events, combo validation and btnOK_Click, so nothing is copied here, and
        /// the result is always kOk.
        /// </summary>
        public ResultStatus getDataFromDialog(ref DrxSubRoomData srData)
        {
            srData = mSubRoomData;

            return ResultStatus.kOk;
        }
        public override void getDataFromDialog()
        {
        }
        /// <summary>
        /// Sets the preview button caption from the base-module resources once the dialog is on
        /// screen.
        /// </summary>
        public override void dialogShown()
        {     
               
            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            buttonPreview.Text = rm.getString("DLG_OPEN_PREVIEW");

            Size size = this.MinimumSize;           
        }
        
        /// <summary>
        /// Stops early if the resource manager is missing and leaves the outputs as they are.
        /// helpFileName is assigned before its null check, so a null file name is passed back with
        /// helpPage left unchanged.
        /// </summary>
        public override void getHelpPage(ref string helpFileName, ref string helpPage)
        {
            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            if (rm == null)
                return;

            string hfile = rm.getString("HELP_FILENAME");
            helpFileName = hfile;
            if (hfile == (string)null)
                return;

            string hpage = rm.getString("HELP_PAGE_ROOM_EDIT_OFFSET");
            helpPage = hpage;
            if (hpage == (string)null)
                return;
        }
        /// <summary>
        /// Registers the grid and the split container for window-state saving. setSaveCollapseState
        /// is called before the split container is added.
        /// </summary>
        public override void addControlsToWindowState()
        {
            mWindowState.AddControlForAutoSave(grdOffset);
            mWindowState.setSaveCollapseState(true);
            mWindowState.AddControlForAutoSave(prilavelUiInvisibleSplitContainer1);
        }
        /// <summary>
        /// After a grid cell edit ends, refreshes without recreating the grid, so the rows and
        /// selection stay while the profile, offset table and preview are rebuilt.
        /// </summary>
        public override void onPropertyGridViewEvent(DrxUiPropertyGridView propertyGridView, object data, ControlEvent @event)
        {
            if ((@event == ControlEvent.kPropertyGridViewCellEndEdit))
            {
                this.showDataInDialog(false);
            }
        }
        public virtual ResultStatus getCurrentData(ref DrxIDataProperties data)
        {
            return ResultStatus.kOk;
        }
        public virtual ResultStatus startSubdialog(object value)
        {
            return ResultStatus.kOk;
        }
        /// <summary>
        /// Ignored while mInitialised is false. On kPropertyModified it pulls the grid values into
        /// mEdgesOffsetDataArray and copies each OffsetValue into ByEdgesReduction at its Tag. For
        /// example, setting row 2 to 0.1 makes ByEdgesReduction[2] = 0.1, and
        /// showDataInDialog(false) then rebuilds the profile. It returns kNullReference if the
        /// array, the sub-room or its list is missing, and returns kOk without doing anything if
        /// the list is empty.
        /// </summary>
        public virtual ResultStatus onPropertyEvent(Control ctrl, object obj, PropertyEvent propEvent, ref object result)
        {
            if (!mInitialised)
                return ResultStatus.kOk;

            if (propEvent == PropertyEvent.kPropertyModified)
            {
                if (mEdgesOffsetDataArray == null)
                    return ResultStatus.kNullReference;
                if (mSubRoomData == null)
                    return ResultStatus.kNullReference;
                if (mSubRoomData.ByEdgesReduction == null)
                    return ResultStatus.kNullReference;
                if (mSubRoomData.ByEdgesReduction.Count == 0)
                    return ResultStatus.kOk;

                grdOffset.PropertyArrayArray.getDataFromDialog(mEdgesOffsetDataArray);
                for (int i = 0; i < mEdgesOffsetDataArray.size(); i++)
                {
                    DrxRoomEditOffsetData ofstData = mEdgesOffsetDataArray.getAt(i) as DrxRoomEditOffsetData;
                    // Entries whose Tag lies beyond the current list length are skipped rather
                    // than written.
                    if (ofstData != null && ofstData.Tag < mSubRoomData.ByEdgesReduction.Count)
                    {
                        mSubRoomData.ByEdgesReduction[ofstData.Tag] = ofstData.OffsetValue;
                    }
                }
                showDataInDialog(false);
            }
            return ResultStatus.kOk;
        }
        public virtual ResultStatus getSubDataArray(DrxIDataProperties data, ref DrxArray dataArr)
        {
            dataArr = null;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Pushes the sub-room state into the controls and recomputes everything derived from it.
        /// It always rewrites the combo text and the radio and enable states, rebuilds the offset
        /// profile on the sub-room, rebuilds mOffsetTable and redraws. With recreateGrid true it
        /// also clears the grid and rebuilds one row per edge.
        /// </summary>
        ResultStatus showDataInDialog(bool recreateGrid)
        {
            // Property events raised while the controls are reloaded are suppressed by clearing
            // the flag here; the saved value is put back at the end.
            bool status = mInitialised;
            mInitialised = false;
            if (recreateGrid)
                grdOffset.clear();
            
            string offsetStr = null;

            DrxUtilDb.unitConverter.toString(Units.kLength, mSubRoomData.FixedReduction, ref offsetStr);
            cmbGlobal.Text = offsetStr;
            if (mSubRoomData.IsReductionByEdges)           
            {
                radioButtonEdges.Checked = true;
                grdOffset.Enabled = true;
                cmbGlobal.Enabled = false;
                if (recreateGrid)
                {
                    List<double> mByEdgesdata = mSubRoomData.ByEdgesReduction;
                    int cnt = mByEdgesdata.Count;

                    DrxArray elemArr = new DrxArray(false, true, -1);
                    mEdgesOffsetDataArray = elemArr;

                    long i = 0;
                    // Rows are added only when the room state is kInvalid; otherwise the grid is
                    // initialised with an empty array and shows no edges.
                    if (mRoomState == RoomState.kInvalid)
                    {
                        foreach (double ofstVal in mByEdgesdata)
                        {
                            DrxRoomEditOffsetData ofstData = new DrxRoomEditOffsetData();
                            ofstData.OffsetValue = ofstVal;
                            // Tag records the row's position in ByEdgesReduction, so that edits
                            // can be written back and selected rows can be matched to profile
                            // edges.
                            ofstData.Tag = (int)i;
                            mEdgesOffsetDataArray.add(ofstData);
                            i++;
                        }
                    }
                    mEdgesOffsetDataArray.DefaultData = DrxRoomEditOffsetData.mDefaultData;
                    grdOffset.init(mEdgesOffsetDataArray);
                }
            }
            else
            {
                radioButtonGlobal.Checked = true;
                grdOffset.Enabled = false;
                cmbGlobal.Enabled = true;
            }

            // When SignPositive is kNo, only the value passed to the builder is negated; the
            // stored value keeps its sign. For example, a FixedReduction of 0.05 builds the
            // profile with -0.05.
            if (!mSubRoomData.IsReductionByEdges)
            {
                double fixedOffset = mSubRoomData.FixedReduction;
                if (mSubRoomData.SignPositive == YesNo.kNo)
                    fixedOffset *= -1;
                mSubRoomData.createProfileWithFixedReduction(fixedOffset);
            }
            else
            {
                double sign = 1;
                // The signed values go into a new list, so the stored per-edge values are never
                // negated in place.
                List<double> iByEdgesReduction = new List<double>();
                if (iByEdgesReduction == null)
                    return ResultStatus.kNullReference;

                if (mSubRoomData.SignPositive == YesNo.kNo)
                    sign = -1;

                for (int i = 0; i < mSubRoomData.ByEdgesReduction.Count; i++)
                {
                    iByEdgesReduction.Add(mSubRoomData.ByEdgesReduction[i] * sign);
                }
                mSubRoomData.createProfileWithByEdgesReduction(iByEdgesReduction);
            }

            // The offset table reads ProfileWithFixedReduction, so it must be rebuilt after the
            // profile is recreated and before updatePreview uses it for highlighting.
            createOffsetTable();
            updatePreview();
            mInitialised = status;
            return ResultStatus.kOk;
        }

        /// <summary>
        /// Widens or narrows the dialog and its minimum width by 412 pixels and shifts it by half
        /// that amount, 206, so its centre stays put while the preview panel is shown or collapsed.
        /// The button caption is swapped from resources.
        /// </summary>
        void toglePreviewState()
        {
            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);

            Size size = this.MinimumSize;           
            Size dialogSize = this.Size;

            if (prilavelUiInvisibleSplitContainer1.Panel1Collapsed)
            {
                size.Width = size.Width + 412;
                this.MinimumSize = size;

                dialogSize.Width = dialogSize.Width + 412;
                this.Size = dialogSize;

                this.Left = this.Left - 206;

                prilavelUiInvisibleSplitContainer1.Panel1Collapsed = false;
                buttonPreview.Text = rm.getString("DLG_OPEN_PREVIEW");
            }
            else
            {
                size.Width = size.Width - 412;
                this.MinimumSize = size;

                dialogSize.Width = dialogSize.Width - 412;
                this.Size = dialogSize;

                this.Left = this.Left + 206;

                prilavelUiInvisibleSplitContainer1.Panel1Collapsed = true;
                buttonPreview.Text = rm.getString("DLG_CLOSE_PREVIEW");
            }
        }

        /// <summary>
        /// Collects the Tags (edge indices) of the selected grid rows and creates a white canvas
        /// the size of the picture box minus the scroll bars. It then applies the current zoom and
        /// scroll, and in the kInvalid state draws both profiles with the selection highlighted.
        /// mPreviewPoint is reset afterwards, so a zoom centre is used for one redraw only.
        /// </summary>
        void updatePreview()
        {
            if (this.drPrew != null)
            {
                DrxArray profSelection = new DrxArray(false, true, -1);
                if (grdOffset.SelectedCells.Count > 0)
                {
                    DrxArray arr = new DrxArray();
                    grdOffset.getSelectedData(mEdgesOffsetDataArray, arr);

                    for (int i = 0; i < arr.size(); i++)
                    {
                        DrxRoomEditOffsetData offstData = arr.getAt(i) as DrxRoomEditOffsetData;
                        if (offstData != null)
                        {
                            profSelection.add(offstData.Tag);
                        }
                    }
                }
                //update selection's preview               
                DrxArray selection = new DrxArray(false, true, -1);
                Size canvasSize = pictureBoxCtrl.Size;
                canvasSize.Width = canvasSize.Width - vScrollBar1.Size.Width;
                canvasSize.Height = canvasSize.Height - hScrollBar1.Size.Height;
                drPrew.createCanvas(canvasSize, Brushes.White);

                int mvH = hScrollBar1.Value;
                int mvV = vScrollBar1.Value;
                // The scroll values are passed by reference and written back, because the
                // transformation can adjust them.
                drPrew.canvasTransformation(mPreviewScale, ref mvH, ref mvV, mPreviewPoint);
                hScrollBar1.Value = mvH;
                vScrollBar1.Value = mvV;
                if (RoomState.kInvalid == mRoomState)
                {
                    Pen selPen = new Pen(Color.Blue, 1.5f);
                    Pen pen = new Pen(Color.FromArgb(85, 85, 85), 1.0f);

                    DrxGeProfile mProfile = mSubRoomData.Profile;
                    drPrew.checkScale(ref mProfile);
                    DrxGeProfile mProfileWithFixedReduction = mSubRoomData.ProfileWithFixedReduction;
                    drPrew.checkScale(ref mProfileWithFixedReduction);
                    for (int i = 0; i < profSelection.size(); i++)
                    {
                        int selr = (int)profSelection.getAt(i);
                        // Reverse lookup through mOffsetTable, where one edge can own several
                        // offset segments. For example, entries {4→2, 5→2} mean that selecting
                        // edge 2 highlights offset segments 4 and 5.
                        foreach (KeyValuePair<int, int> item in mOffsetTable)
                        {
                            if (item.Value == selr)
                                selection.add(item.Key);
                        }
                    }

                    // The offset profile is drawn first with the blue pen, and the original
                    // profile is drawn after it with the gray pen.
                    drPrew.DrawPen = selPen;
                    DrxGeProfile pr3 = mSubRoomData.ProfileWithFixedReduction;
                    drPrew.drawProfile(ref pr3, selection);

                    drPrew.DrawPen = pen;
                    DrxGeProfile pr = mSubRoomData.Profile;
                    drPrew.drawProfile(ref pr, profSelection);
                }
                pictureBoxCtrl.Image = drPrew.Bitmap;

                mPreviewPoint = Point.Empty;
            }
        }
        /// <summary>
        /// Built only in edge mode with the grid enabled and both profiles present; otherwise the
        /// table stays empty. For each segment i of original ring r, it reads that edge's grid
        /// value and finds the matching offset segments. A match is kept only when the reverse
        /// lookup from that offset segment returns i, so the mapping must hold both ways.
        /// </summary>
        void createOffsetTable()
        {
            mOffsetTable.Clear();
            int ringCnt = 0;
            int rowOffset = 0;
            DrxSubRoomData room = mSubRoomData;
            if (room != null && room.Profile != null && room.ProfileWithFixedReduction != null && radioButtonEdges.Checked && grdOffset.Enabled)
            {
                if (mSubRoomData.Profile.ringCount() > 0 && mSubRoomData.ProfileWithFixedReduction.ringCount() > 0)
                {
                    for (int r = 0; r < mSubRoomData.Profile.ringCount(); r++)
                    {
                        for (int i = 0; i < mSubRoomData.Profile.ring(r).SegmentCount; i++)
                        {
                            double val = 0.0;
                            int rowIndx = i + rowOffset;
                            // Segments with no grid row are skipped. When the grid was built
                            // empty, this leaves the table empty.
                            if (rowIndx < grdOffset.Rows.Count)
                            {
                                // The value is parsed back from the cell's displayed text. For
                                // sub-room types other than manual, main and sub areas it is
                                // negated before the curve lookup.
                                DrxUtilDb.unitConverter.fromString(Units.kLength, grdOffset.Rows[rowIndx].Cells[0].Value.ToString(), ref val);
                                if (mSubRoomData.SubRoomType != SubRoomType.kManualArea && mSubRoomData.SubRoomType != SubRoomType.kMainArea && mSubRoomData.SubRoomType != SubRoomType.kSubArea)
                                    val *= -1;

                                int acumulator = 0;
                                for (int j = 0; j < mSubRoomData.ProfileWithFixedReduction.ringCount(); j++)
                                {
                                    List<long> indxies = new List<long>();
                                    DrxGeRing.getIndexOfCorrespondingOffsetCurveFrom((long)i, mSubRoomData.Profile.ring(r), mSubRoomData.ProfileWithFixedReduction.ring(j), indxies, val);
                                    foreach (long indx in indxies)
                                    {
                                        int indxI = (int)indx;
                                        long rslt = DrxGeRing.getIndexOfCorrespondingOffsetCurve(indxI, mSubRoomData.ProfileWithFixedReduction.ring(j), mSubRoomData.Profile.ring(r), val * -1);
                                        // Dictionary.Add throws on a duplicate key, so the first
                                        // edge that claims an offset segment keeps it.
                                        if ((int)rslt == i && !mOffsetTable.ContainsKey(indxI + acumulator))
                                        { 
                                            mOffsetTable.Add(indxI + acumulator, i + rowOffset);
                                        }
                                    }
                                    acumulator += (int)mSubRoomData.ProfileWithFixedReduction.ring(j).SegmentCount;
                                }
                            }
                        }
                        // Advances by the segment count of ring r, so that rows of the next ring
                        // start after this ring's rows.
                        rowOffset += (int)mSubRoomData.Profile.ring(r).SegmentCount;

                    }
                }
            }
        }
        /// <summary>
        /// Raised when the global button is either checked or unchecked; the mode is taken from its
        /// new state. Both profile builders are then called with zero offsets while the stored
        /// values are kept: FixedReduction is set to 0 and restored, and ByEdgesReduction is
        /// copied, emptied and refilled. A full refresh then rebuilds the grid and the profile for
        /// the chosen mode.
        /// </summary>
        public void radioButtonGlobal_CheckedChanged(object sender, System.EventArgs e)
        {
            mSubRoomData.IsReductionByEdges = radioButtonGlobal.Checked ? false : true;
            
            //recompute areas with new settings and refresh dialog data 
            double ofst = mSubRoomData.FixedReduction;
            mSubRoomData.FixedReduction = 0;
            mSubRoomData.createProfileWithFixedReduction(mSubRoomData.FixedReduction);
            mSubRoomData.FixedReduction = ofst;


            List<double> arr = new List<double>();
            // The copy is needed because the list handed to the builder is the same list that is
            // cleared.
            arr.AddRange(mSubRoomData.ByEdgesReduction);
            mSubRoomData.ByEdgesReduction.Clear(); 
            mSubRoomData.createProfileWithByEdgesReduction(mSubRoomData.ByEdgesReduction);
            mSubRoomData.ByEdgesReduction.AddRange(arr);           
            showDataInDialog(true);
        }

        /// <summary>
        /// Builds the controls. The preview picture box, scroll bars, labels and colored group
        /// boxes go in Panel1; the mode buttons, combo box, grid and dialog buttons go in Panel2.
        /// Both scroll bars start at 50, the same value zoom to fit restores. Escape handling and
        /// several event handlers are wired here.
        /// </summary>
        public void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrilavelUiEditOffset));
            this.toolTipImageButtons = new System.Windows.Forms.ToolTip(this.components);
            this.prilavelUiInvisibleSplitContainer1 = new DrxUiInvisibleSplitContainer();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.pictureBoxCtrl = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip_Preview = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.zoomInRegionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomToFitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmbGlobal = new DrxUiComboBoxExtended();
            this.buttonPreview = new System.Windows.Forms.Button();
            this.grdOffset = new DrxUiPropertyGridView();
            this.Help = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.radioButtonEdges = new System.Windows.Forms.RadioButton();
            this.radioButtonGlobal = new System.Windows.Forms.RadioButton();
            this.prilavelUiInvisibleSplitContainer1.Panel1.SuspendLayout();
            this.prilavelUiInvisibleSplitContainer1.Panel2.SuspendLayout();
            this.prilavelUiInvisibleSplitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCtrl)).BeginInit();
            this.contextMenuStrip_Preview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.grdOffset)).BeginInit();
            this.SuspendLayout();
            // 
            // prilavelUiInvisibleSplitContainer1
            // 
            resources.ApplyResources(this.prilavelUiInvisibleSplitContainer1, "prilavelUiInvisibleSplitContainer1");
            this.prilavelUiInvisibleSplitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.prilavelUiInvisibleSplitContainer1.Name = "prilavelUiInvisibleSplitContainer1";
            this.prilavelUiInvisibleSplitContainer1.Panel1.Controls.Add(this.label3);
            this.prilavelUiInvisibleSplitContainer1.Panel1.Controls.Add(this.groupBox3);
            this.prilavelUiInvisibleSplitContainer1.Panel1.Controls.Add(this.label2);
            this.prilavelUiInvisibleSplitContainer1.Panel1.Controls.Add(this.groupBox2);
            this.prilavelUiInvisibleSplitContainer1.Panel1.Controls.Add(this.label1);
            this.prilavelUiInvisibleSplitContainer1.Panel1.Controls.Add(this.groupBox1);
            this.prilavelUiInvisibleSplitContainer1.Panel1.Controls.Add(this.hScrollBar1);
            this.prilavelUiInvisibleSplitContainer1.Panel1.Controls.Add(this.vScrollBar1);
            this.prilavelUiInvisibleSplitContainer1.Panel1.Controls.Add(this.pictureBoxCtrl);
            this.prilavelUiInvisibleSplitContainer1.Panel2.Controls.Add(this.cmbGlobal);
            this.prilavelUiInvisibleSplitContainer1.Panel2.Controls.Add(this.buttonPreview);
            this.prilavelUiInvisibleSplitContainer1.Panel2.Controls.Add(this.grdOffset);
            this.prilavelUiInvisibleSplitContainer1.Panel2.Controls.Add(this.Help);
            this.prilavelUiInvisibleSplitContainer1.Panel2.Controls.Add(this.btnOK);
            this.prilavelUiInvisibleSplitContainer1.Panel2.Controls.Add(this.btnCancel);
            this.prilavelUiInvisibleSplitContainer1.Panel2.Controls.Add(this.radioButtonEdges);
            this.prilavelUiInvisibleSplitContainer1.Panel2.Controls.Add(this.radioButtonGlobal);
            this.prilavelUiInvisibleSplitContainer1.TabStop = false;
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.BackColor = System.Drawing.Color.Red;
            this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupBox3.ForeColor = System.Drawing.Color.Black;
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.BackColor = System.Drawing.Color.Blue;
            this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupBox2.ForeColor = System.Drawing.Color.Black;
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.BackColor = System.Drawing.Color.Gray;
            this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.groupBox1.ForeColor = System.Drawing.Color.Black;
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // hScrollBar1
            // 
            resources.ApplyResources(this.hScrollBar1, "hScrollBar1");
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.Value = 50;
            this.hScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar1_Scroll);
            // 
            // vScrollBar1
            // 
            resources.ApplyResources(this.vScrollBar1, "vScrollBar1");
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.Value = 50;
            this.vScrollBar1.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar1_Scroll);
            // 
            // pictureBoxCtrl
            // 
            resources.ApplyResources(this.pictureBoxCtrl, "pictureBoxCtrl");
            this.pictureBoxCtrl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pictureBoxCtrl.ContextMenuStrip = this.contextMenuStrip_Preview;
            this.pictureBoxCtrl.Name = "pictureBoxCtrl";
            this.pictureBoxCtrl.TabStop = false;
            this.pictureBoxCtrl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.pictureBoxCtrl_MouseMove);
            this.pictureBoxCtrl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxCtrl_MouseDown);
            // 
            // contextMenuStrip_Preview
            // 
            this.contextMenuStrip_Preview.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zoomInRegionToolStripMenuItem,
            this.zoomOutToolStripMenuItem,
            this.zoomToFitToolStripMenuItem});
            this.contextMenuStrip_Preview.Name = "contextMenuStrip_Preview";
            resources.ApplyResources(this.contextMenuStrip_Preview, "contextMenuStrip_Preview");
            // 
            // zoomInRegionToolStripMenuItem
            // 
            this.zoomInRegionToolStripMenuItem.Name = "zoomInRegionToolStripMenuItem";
            resources.ApplyResources(this.zoomInRegionToolStripMenuItem, "zoomInRegionToolStripMenuItem");
            this.zoomInRegionToolStripMenuItem.Click += new System.EventHandler(this.zoomInRegionToolStripMenuItem_Click);
            // 
            // zoomOutToolStripMenuItem
            // 
            this.zoomOutToolStripMenuItem.Name = "zoomOutToolStripMenuItem";
            resources.ApplyResources(this.zoomOutToolStripMenuItem, "zoomOutToolStripMenuItem");
            this.zoomOutToolStripMenuItem.Click += new System.EventHandler(this.zoomOutToolStripMenuItem_Click);
            // 
            // zoomToFitToolStripMenuItem
            // 
            this.zoomToFitToolStripMenuItem.Name = "zoomToFitToolStripMenuItem";
            resources.ApplyResources(this.zoomToFitToolStripMenuItem, "zoomToFitToolStripMenuItem");
            this.zoomToFitToolStripMenuItem.Click += new System.EventHandler(this.zoomToFitToolStripMenuItem_Click);
            // 
            // cmbGlobal
            // 
            resources.ApplyResources(this.cmbGlobal, "cmbGlobal");
            this.cmbGlobal.FormattingEnabled = true;
            this.cmbGlobal.Name = "cmbGlobal";
            this.cmbGlobal.Validating += new System.ComponentModel.CancelEventHandler(this.cmbGlobal_Validating);
            this.cmbGlobal.SelectedIndexChanged += new System.EventHandler(this.cmbGlobal_SelectedIndexChanged);
            // 
            // buttonPreview
            // 
            resources.ApplyResources(this.buttonPreview, "buttonPreview");
            this.buttonPreview.CausesValidation = false;
            this.buttonPreview.Name = "buttonPreview";
            this.buttonPreview.UseVisualStyleBackColor = true;
            this.buttonPreview.Click += new System.EventHandler(this.buttonPreview_Clicked);
            // 
            // grdOffset
            // 
            resources.ApplyResources(this.grdOffset, "grdOffset");
            this.grdOffset.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.grdOffset.DefaultColWidths = "";
            this.grdOffset.FirstRowDataId = null;
            this.grdOffset.HeaderAlignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.grdOffset.MessageWhenEmpty = "";
            this.grdOffset.Name = "grdOffset";
            this.grdOffset.RowHeightAdjustment = 0;
            this.grdOffset.ShowChangedCells = false;
            this.grdOffset.ShowMessageWhenEmpty = false;
            this.grdOffset.SelectionChanged += new System.EventHandler(this.grdOffset_SelectionChanged);
            // 
            // Help
            // 
            resources.ApplyResources(this.Help, "Help");
            this.Help.CausesValidation = false;
            this.Help.Name = "Help";
            this.Help.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.CausesValidation = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // radioButtonEdges
            // 
            resources.ApplyResources(this.radioButtonEdges, "radioButtonEdges");
            this.radioButtonEdges.Name = "radioButtonEdges";
            this.radioButtonEdges.TabStop = true;
            this.radioButtonEdges.UseVisualStyleBackColor = true;
            // 
            // radioButtonGlobal
            // 
            resources.ApplyResources(this.radioButtonGlobal, "radioButtonGlobal");
            this.radioButtonGlobal.Name = "radioButtonGlobal";
            this.radioButtonGlobal.TabStop = true;
            this.radioButtonGlobal.UseVisualStyleBackColor = true;
            // 
            // PrilavelUiEditOffset
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.CausesValidation = false;
            this.Controls.Add(this.prilavelUiInvisibleSplitContainer1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PrilavelUiEditOffset";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.PrilavelUiEditOffset_Shown);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PrilavelUiEditOffset_FormClosed);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PrilavelUiEditOffset_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.PrilavelUiEditOffset_HelpRequested);
            this.prilavelUiInvisibleSplitContainer1.Panel1.ResumeLayout(false);
            this.prilavelUiInvisibleSplitContainer1.Panel1.PerformLayout();
            this.prilavelUiInvisibleSplitContainer1.Panel2.ResumeLayout(false);
            this.prilavelUiInvisibleSplitContainer1.Panel2.PerformLayout();
            this.prilavelUiInvisibleSplitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxCtrl)).EndInit();
            this.contextMenuStrip_Preview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.grdOffset)).EndInit();
            this.ResumeLayout(false);
        }

        void grdSubareas_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            DrxUiUtil.gridHandler_OnRowPostPaint(grdOffset, sender, e, true);
        }

        /// <summary>
        /// Runs before the dialog closes with OK. In edge mode it pulls the grid values into
        /// ByEdgesReduction by Tag, the same way onPropertyEvent does; otherwise it parses the
        /// combo text into FixedReduction. The profile is not rebuilt here.
        /// </summary>
        void btnOK_Click(object sender, EventArgs e)
        {
            mOkClicked = true;
            mSubRoomData.IsReductionByEdges = radioButtonEdges.Checked;
            if (mSubRoomData.IsReductionByEdges)
            {
                if (mSubRoomData.ByEdgesReduction.Count != 0)
                {
                    grdOffset.PropertyArrayArray.getDataFromDialog(mEdgesOffsetDataArray);
                    for (int i = 0; i < mEdgesOffsetDataArray.size(); i++)
                    {
                        DrxRoomEditOffsetData ofstData = mEdgesOffsetDataArray.getAt(i) as DrxRoomEditOffsetData;
                        if (ofstData != null && ofstData.Tag < mSubRoomData.ByEdgesReduction.Count)
                        {
                            mSubRoomData.ByEdgesReduction[ofstData.Tag] = ofstData.OffsetValue;
                        }
                    }
                }
            }
            else
            {
                double val = 0.0;
                DrxUtilDb.unitConverter.fromString(Units.kLength, cmbGlobal.Text, ref val);
                mSubRoomData.FixedReduction = val;
            }
        }

        /// <summary>
        /// A pending mCancelRetry refuses this one close and clears itself. Otherwise the close
        /// proceeds and mOkClicked is reset.
        /// </summary>
        void PrilavelUiEditOffset_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (mCancelRetry)
            {
                mCancelRetry = false;
                e.Cancel = true;
            }
            else
            {
                if (mOkClicked)
                {
                    mOkClicked = false;
                }
            }
        }

        private void PrilavelUiEditOffset_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            DrxResourceManager rm = DrxResourceManagerProvider.getResourceManager(Modules.kDrxBase);
            if (rm != null)
            {
                String hfile = rm.getString("HELP_FILENAME");
                DrxUtilDb.showHelpPage(this, hfile, (String)rm.getString("HELP_PAGE_ROOM_EDIT_OFFSET"));
            }
        }

        /// <summary>
        /// Escape turns auto-validation off while Cancel is clicked, so combo text that fails
        /// validation cannot keep the dialog open. Validation is put back to Inherit afterwards,
        /// and returning true marks the key as handled.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.Escape)
            {
                AutoValidate = AutoValidate.Disable;
                this.CancelButton.PerformClick();
                AutoValidate = AutoValidate.Inherit;
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        private void PrilavelUiEditOffset_FormClosed(object sender, FormClosedEventArgs e)
        {

        }

        private void PrilavelUiEditOffset_Shown(object sender, EventArgs e)
        {
        }

        private void buttonPreview_Clicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Redraws so that the highlighted edges follow the grid selection.
        /// </summary>
        private void grdOffset_SelectionChanged(object sender, EventArgs e)
        {
            updatePreview();
        }

        /// <summary>
        /// Scroll values are read inside updatePreview, so a redraw is all that a scroll needs.
        /// </summary>
        private void hScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {

            updatePreview();
        }

        private void vScrollBar1_Scroll(object sender, ScrollEventArgs e)
        {
            updatePreview();
        }

        /// <summary>
        /// Zooms only while the preview panel is open and the middle button is not held for
        /// panning. The screen cursor position is converted to picture box coordinates and must
        /// fall inside its bounds, edges included. The scale is Delta divided by
        /// MouseWheelScrollDelta: one notch of 120 gives +1, one notch back gives -1, and a fast
        /// wheel sending 240 gives 2.
        /// </summary>
        private void pictureBoxCtrl_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!prilavelUiInvisibleSplitContainer1.Panel1Collapsed && e.Button != MouseButtons.Middle)
            {
                Size imgSize = pictureBoxCtrl.Size;
                Point mp = Cursor.Position;

                Point pp = pictureBoxCtrl.PointToClient(mp);

                if (pp.X >= 0 && pp.X <= imgSize.Width && pp.Y >= 0 && pp.Y <= imgSize.Height)
                {
                    mPreviewPoint = pp;
                    mPreviewScale = e.Delta / SystemInformation.MouseWheelScrollDelta;
                    updatePreview();
                }
            }
        }
        private void pictureBoxCtrl_MouseClick(object sender, MouseEventArgs e)
        {
            pictureBoxCtrl.Focus();
        }

        /// <summary>
        /// Checks the text against a ±1e6 length range and, on failure, cancels the focus change
        /// and shows the error. A valid value that equals the current FixedReduction exactly
        /// changes nothing; a new value is stored and triggers a full refresh. The do/while(false)
        /// block lets each path break out and still reach Dispose.
        /// </summary>
        private void cmbGlobal_Validating(object sender, CancelEventArgs e)
        {
            DrxDataValidationFloatRange valRange = null;
            if (cmbGlobal.Enabled || mInitialised)
            {
                object resultValue = null;

                string wrkStr = cmbGlobal.Text;
                if (wrkStr != null)
                {
                    DrxDataValidation val = new DrxDataValidationFloatRange(-1e+06, 1e+06, ValidationRangeType.kLeftClosedRightClosed, true, Units.kLength);

                    do
                    {
                        valRange = val as DrxDataValidationFloatRange;
                        valRange.ErrorProvider = new DrxErrorProvider();

                        if (valRange.validateAndProvideError(wrkStr, true, ref resultValue) != ResultStatus.kOk)
                        {
                            e.Cancel = true;
                            break;
                        }

                        double strVal = 0.0;
                        DrxUtilDb.unitConverter.fromString(Units.kLength, cmbGlobal.Text, ref strVal);

                        if (mSubRoomData.FixedReduction == strVal)
                        {
                            break;
                        }
                        mSubRoomData.FixedReduction = strVal;

                        showDataInDialog(true);
                    }
                    while (false);
                    valRange.Dispose();
                }
            }
        }

        /// <summary>
        /// Choosing a preset goes through the same validate-and-apply path, with no event
        /// arguments.
        /// </summary>
        private void cmbGlobal_SelectedIndexChanged(object sender, EventArgs e)
        {
            cmbGlobal_Validating(sender, null);
        }
        
        /// <summary>
        /// Zooms in one step, centred on the cursor, but only if the cursor lies within the picture
        /// box.
        /// </summary>
        private void zoomInRegionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Size imgSize = pictureBoxCtrl.Size;
            Point mp = Cursor.Position;
            Point pp = pictureBoxCtrl.PointToClient(mp);

            if (pp.X >= 0 && pp.X <= imgSize.Width && pp.Y >= 0 && pp.Y <= imgSize.Height)
            {
                mPreviewPoint = pp;
                mPreviewScale = 1;
                updatePreview();
            }
        }

        /// <summary>
        /// Zooms out one step, centred on the cursor, but only if the cursor lies within the
        /// picture box.
        /// </summary>
        private void zoomOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Size imgSize = pictureBoxCtrl.Size;
            Point mp = Cursor.Position;

            Point pp = pictureBoxCtrl.PointToClient(mp);

            if (pp.X >= 0 && pp.X <= imgSize.Width && pp.Y >= 0 && pp.Y <= imgSize.Height)
            {
                mPreviewPoint = pp;
                mPreviewScale = -1;
                updatePreview();
            }
        }

        /// <summary>
        /// Starts again with a new drawing object and puts both scroll bars back to 50, their
        /// starting value.
        /// </summary>
        private void zoomToFitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            drPrew = new DrxUiDrawPreview();
            hScrollBar1.Value = 50;
            vScrollBar1.Value = 50;
            updatePreview();
        }

        /// <summary>
        /// Records where a middle-button pan starts and the scroll values at that moment.
        /// </summary>
        private void pictureBoxCtrl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                Size imgSize = pictureBoxCtrl.Size;
                Point mp = Cursor.Position;

                Point pp = pictureBoxCtrl.PointToClient(mp);
                mMousePanPosition = pp;
                mHVal = hScrollBar1.Value;
                mVVal = vScrollBar1.Value;
            }
        }

        /// <summary>
        /// Converts the drag distance into scroll steps, truncating toward zero, and subtracts it
        /// from the starting values so the picture follows the mouse. Results are clamped to 0–100.
        /// For example, with a step width of 10, dragging 35 pixels right gives 3 steps, so the
        /// horizontal value goes from 50 to 47.
        /// </summary>
        private void pictureBoxCtrl_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Middle)
            {
                Size step = drPrew.getScrollStep();
                Point mp = Cursor.Position;

                Point pp = pictureBoxCtrl.PointToClient(mp);

                int hDelt = pp.X - mMousePanPosition.X;
                int vDelt = pp.Y - mMousePanPosition.Y;
                int hVal = (int)((double)hDelt / (double)step.Width);
                int vVal = (int)((double)vDelt / (double)step.Height);

                if (hVal != 0)
                {
                    int hTmp = mHVal - hVal;
                    if (hTmp < 0)
                        hTmp = 0;
                    else
                        hTmp = hTmp <= 100 ? hTmp : 100;
                    hScrollBar1.Value = hTmp;
                }
                if (vVal != 0)
                {
                    int vTmp = mVVal - vVal;
                    if (vTmp < 0)
                        vTmp = 0;
                    else
                        vTmp = vTmp <= 100 ? vTmp : 100;
                    vScrollBar1.Value = vTmp;
                }
                updatePreview();
            }
        }

        /// <summary>
        /// Disposing the components container also disposes the tooltip and the context menu that
        /// were created with it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
