// Revit API stand-in: Autodesk.Revit.UI.TaskDialog, shown as a Windows Forms dialog
// (title, main instruction, content, command links and common buttons).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Revit.UI
{
    [Flags] public enum TaskDialogCommonButtons { None = 0, Ok = 1, Yes = 2, No = 4, Cancel = 8, Retry = 16, Close = 32 }
    public enum TaskDialogResult { None = 0, Ok = 1, Cancel = 2, Retry = 4, Yes = 6, No = 7, Close = 8, CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }
    public enum TaskDialogCommandLinkId { CommandLink1 = 1001, CommandLink2 = 1002, CommandLink3 = 1003, CommandLink4 = 1004 }
    public enum TaskDialogIcon { TaskDialogIconNone, TaskDialogIconWarning, TaskDialogIconError, TaskDialogIconInformation, TaskDialogIconShield }

    public partial class TaskDialog : IDisposable
    {
        readonly List<KeyValuePair<TaskDialogCommandLinkId, string>> mLinks = new List<KeyValuePair<TaskDialogCommandLinkId, string>>();
        public TaskDialog(string title) { Title = title; }
        public string Title { get; set; }
        public string Id { get; set; } = "";
        public bool TitleAutoPrefix { get; set; } = true;
        public string MainInstruction { get; set; } = "";
        public string MainContent { get; set; } = "";
        public string ExpandedContent { get; set; } = "";
        public string FooterText { get; set; } = "";
        public string VerificationText { get; set; } = "";
        public bool AllowCancellation { get; set; } = true;
        public TaskDialogIcon MainIcon { get; set; }
        public TaskDialogCommonButtons CommonButtons { get; set; } = TaskDialogCommonButtons.Ok;
        public TaskDialogResult DefaultButton { get; set; } = TaskDialogResult.None;
        bool mVerified;
        public void AddCommandLink(TaskDialogCommandLinkId id, string text) => mLinks.Add(new KeyValuePair<TaskDialogCommandLinkId, string>(id, text));
        public void AddCommandLink(TaskDialogCommandLinkId id, string text, string supportingText) => AddCommandLink(id, text + (string.IsNullOrEmpty(supportingText) ? "" : "\n" + supportingText));
        /// <summary>
        /// Does nothing in this stub; Revit's TaskDialog releases the dialog's resources when
        /// disposed.
        /// </summary>
        public void Dispose() { }

        public static TaskDialogResult Show(string title, string mainInstruction) => new TaskDialog(title) { MainInstruction = mainInstruction }.Show();
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons) => new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons }.Show();
        public static TaskDialogResult Show(string title, string mainInstruction, TaskDialogCommonButtons buttons, TaskDialogResult defaultButton)
            => new TaskDialog(title) { MainInstruction = mainInstruction, CommonButtons = buttons, DefaultButton = defaultButton }.Show();

        /// <summary>
        /// Raises DialogBoxShowing first (as Revit does): a handler that calls OverrideResult dismisses
        /// the dialog with that result; otherwise the dialog is shown as a modal form.
        /// </summary>
        public TaskDialogResult Show()
        {
            var args = new Events.TaskDialogShowingEventArgs { DialogId = Id, Message = MainInstruction, Cancellable = false };
            UIApplication.sCurrent?.RaiseDialogBoxShowing(args);
            if (args.mResult.HasValue) return (TaskDialogResult)args.mResult.Value;
            var result = TaskDialogResult.Cancel;
            // The caption is Title exactly as set: TitleAutoPrefix is ignored here, while Revit
            // puts the add-in's name in front of the title when it is true; MainIcon is not drawn
            // either.
            using (var form = new Form { Text = Title, FormBorderStyle = FormBorderStyle.FixedDialog, MaximizeBox = false, MinimizeBox = false, StartPosition = FormStartPosition.CenterScreen, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, ControlBox = AllowCancellation })
            {
                var flow = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, Padding = new Padding(12), WrapContents = false };
                if (!string.IsNullOrEmpty(MainInstruction)) flow.Controls.Add(new Label { Text = MainInstruction, AutoSize = true, MaximumSize = new Size(480, 0), Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 11f) });
                // ExpandedContent is shown at once as plain text, not behind an expander the user
                // opens as in Revit.
                foreach (var t in new[] { MainContent, ExpandedContent, FooterText })
                    if (!string.IsNullOrEmpty(t)) flow.Controls.Add(new Label { Text = t, AutoSize = true, MaximumSize = new Size(480, 0) });
                foreach (var l in mLinks)
                {
                    var id = (TaskDialogResult)(int)l.Key;
                    var b = new Button { Text = l.Value, AutoSize = true, MinimumSize = new Size(300, 0), TextAlign = ContentAlignment.MiddleLeft };
                    b.Click += (s, e) => { result = id; form.Close(); };
                    flow.Controls.Add(b);
                }
                CheckBox verify = null;
                if (!string.IsNullOrEmpty(VerificationText)) flow.Controls.Add(verify = new CheckBox { Text = VerificationText, AutoSize = true });
                var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom };
                foreach (var (flag, res, text) in new[] { (TaskDialogCommonButtons.Close, TaskDialogResult.Close, "Close"), (TaskDialogCommonButtons.Cancel, TaskDialogResult.Cancel, "Cancel"),
                                                            (TaskDialogCommonButtons.Retry, TaskDialogResult.Retry, "Retry"), (TaskDialogCommonButtons.No, TaskDialogResult.No, "No"),
                                                            (TaskDialogCommonButtons.Yes, TaskDialogResult.Yes, "Yes"), (TaskDialogCommonButtons.Ok, TaskDialogResult.Ok, "OK") })
                    if ((CommonButtons & flag) != 0)
                    {
                        var b = new Button { Text = text, AutoSize = true };
                        var r = res;
                        b.Click += (s, e) => { result = r; form.Close(); };
                        buttons.Controls.Add(b);
                        if (DefaultButton == res) form.AcceptButton = b;
                    }
                flow.Controls.Add(buttons);
                form.Controls.Add(flow);
                form.ShowDialog();
                mVerified = verify?.Checked ?? false;
            }
            return result;
        }
    }
}
