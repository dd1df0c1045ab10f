using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

[assembly: Jalranix.Tests.Dialogs.EndOfTest]

namespace Jalranix.Tests
{
    // Answers the modal dialogs a command opens, as a user would: each answer, in order, gets the
    // next dialog once it is shown (Load and Shown done, its controls filled), and may fill in
    // values, press buttons (PerformClick) and close it. A dialog that no answer is left for is
    // closed (Cancel), so a test never waits on a window. A dialog still in its Shown (a progress
    // dialog runs its job there, and closes itself) is no one's to answer. An answer that throws,
    // or a dialog its answer leaves open for a minute, is closed and fails the test at its end;
    // the answers a test leaves over end with it.
    public static class Dialogs
    {
        static readonly Queue<Action<Form>> sAnswers = new Queue<Action<Form>>();
        static readonly Dictionary<Form, DateTime> sAnswered = new Dictionary<Form, DateTime>();
        // Mono raises Shown within Visible = true and sets this once its handlers have returned.
        static readonly FieldInfo sShown = typeof(Form).GetField("shown_raised", BindingFlags.Instance | BindingFlags.NonPublic);
        static Timer sTimer;
        static Exception sFault;

        public static void Answer(params Action<Form>[] answers)
        {
            foreach (Action<Form> answer in answers)
                sAnswers.Enqueue(answer);
            start();
        }

        // A fresh timer: Mono's timer does not tick while its tick runs (nor ever again after a
        // tick that threw), so each answer hands on to a new one, which answers what it opens.
        static void start()
        {
            if (sTimer != null)
                sTimer.Dispose();
            sTimer = new Timer { Interval = 100 };
            sTimer.Tick += tick;
            sTimer.Start();
        }

        static void tick(object sender, EventArgs e)
        {
            List<Form> shown = Application.OpenForms.Cast<Form>().Where(f => f.Visible && f.Modal && (sShown == null || (bool)sShown.GetValue(f))).ToList();
            Form left = shown.LastOrDefault(f => sAnswered.ContainsKey(f) && DateTime.Now - sAnswered[f] > TimeSpan.FromMinutes(1));
            if (left != null)
                fail(new TimeoutException(left.GetType().Name + " was left open by its answer"), left);
            Form form = shown.LastOrDefault(f => !sAnswered.ContainsKey(f));
            if (form == null)
                return;
            sAnswered[form] = DateTime.Now;
            form.VisibleChanged += (o, a) => { if (!form.Visible) sAnswered.Remove(form); }; // shown again (after a pick): the next answer
            Action<Form> answer = sAnswers.Count > 0 ? sAnswers.Dequeue() : f => f.DialogResult = DialogResult.Cancel;
            start();
            try
            {
                answer(form);
            }
            catch (Exception x)
            {
                fail(x, form);
            }
        }

        static void fail(Exception fault, Form form)
        {
            if (sFault == null)
                sFault = fault;
            form.DialogResult = DialogResult.Cancel;
        }

        // Each test's end: the answers it left over go, and a fault met in a dialog fails it.
        [AttributeUsage(AttributeTargets.Assembly)]
        public class EndOfTestAttribute : Xunit.Sdk.BeforeAfterTestAttribute
        {
            public override void After(MethodInfo test)
            {
                sAnswers.Clear();
                sAnswered.Clear();
                Exception fault = sFault;
                sFault = null;
                if (fault != null)
                    ExceptionDispatchInfo.Capture(fault).Throw();
            }
        }

        // The first control of type T in the form whose Name is name (any, when name is null).
        public static T Find<T>(Control parent, string name = null) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t && (name == null || c.Name == name))
                    return t;
                T inner = Find<T>(c, name);
                if (inner != null)
                    return inner;
            }
            return null;
        }

        // Presses the button whose Name or Text is name.
        public static void Press(Form form, string name)
        {
            Button button = All<Button>(form).First(b => b.Name == name || b.Text.Replace("&", "") == name);
            button.PerformClick();
        }

        public static IEnumerable<T> All<T>(Control parent) where T : Control
        {
            foreach (Control c in parent.Controls)
            {
                if (c is T t)
                    yield return t;
                foreach (T inner in All<T>(c))
                    yield return inner;
            }
        }
    }
}
